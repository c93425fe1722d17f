/*
 * Combines a posting state and a posting progress value into named status checks for a custom
 * audience's posting to Komfo.
 */
using Sitecore.CymeVex.Domain.Model;

namespace Sitecore.CymeVex.Extensions
{
    public static class CustomAudiencePostingStatusExtensions
    {
        #region CustomAudiencePostingStatus

        /// <summary>
        /// True only when creation was requested and its progress failed; a failure in any other
        /// state does not count.
        /// </summary>
        public static bool IsCreationFailed(this CustomAudiencePostingStatus postingStatus)
        {
            return postingStatus.PostingState == CustomAudiencePostingState.CreationRequested &&
                   postingStatus.PostingProgress == CustomAudiencePostingProgress.Failed;
        }

        public static bool IsPostedSucceeded(this CustomAudiencePostingStatus postingStatus)
        {
            return postingStatus.PostingState == CustomAudiencePostingState.Posted &&
                   postingStatus.PostingProgress == CustomAudiencePostingProgress.Succeeded;
        }

        public static bool IsDeletionFailed(this CustomAudiencePostingStatus postingStatus)
        {
            return postingStatus.PostingState == CustomAudiencePostingState.DeletionRequested &&
                   postingStatus.PostingProgress == CustomAudiencePostingProgress.Failed;
        }

        /// <summary>
        /// Also requires the recorded Komfo status code to equal the given enum value, compared as
        /// an int; a null status code gives false.
        /// </summary>
        public static bool IsDeletionFailed(this CustomAudiencePostingStatus postingStatus,
            KomfoSharp.Provider.KomfoStatusCode komfoStatusCode)
        {
            return postingStatus.IsDeletionFailed() && postingStatus.KomfoStatusCode != null &&
                   postingStatus.KomfoStatusCode.Value == (int)komfoStatusCode;
        }

        /// <summary>
        /// Deletion was requested and has not completed yet.
        /// </summary>
        public static bool IsDeletionPending(this CustomAudiencePostingStatus postingStatus)
        {
            return postingStatus.PostingState == CustomAudiencePostingState.DeletionRequested &&
                   postingStatus.PostingProgress == CustomAudiencePostingProgress.Pending;
        }
        #endregion
    }
}
