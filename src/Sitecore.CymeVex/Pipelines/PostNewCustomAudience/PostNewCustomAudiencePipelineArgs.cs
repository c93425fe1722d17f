/*
 * Holds the input of the post-new-custom-audience pipeline: the audience, the Komfo account
 * credentials and a flag that marks a retry of an earlier failed posting. The setters are private,
 * so these values are fixed when the args are built, although the CustomAudience object itself can
 * still be changed by processors.
 */
namespace Sitecore.CymeVex.Pipelines.PostNewCustomAudience
{
    using System;
    using Domain.Model;
    using Sitecore.Pipelines;

    [Serializable]
    public class PostNewCustomAudiencePipelineArgs : PipelineArgs
    {
        public PostNewCustomAudiencePipelineArgs(
            CustomAudience customAudience,
            AccountCredentials accountCredentials,
            bool resumeFailedPosting
        )
        {
            CustomAudience = customAudience;
            AccountCredentials = accountCredentials;
            ResumeFailedPosting = resumeFailedPosting;
        }

        /// <summary>
        /// When true, processors such as CreateCampaignInKomfo skip work whose result is already
        /// recorded in the audience's external data.
        /// </summary>
        public bool ResumeFailedPosting { get; private set; }
        public AccountCredentials AccountCredentials { get; private set; }
        public CustomAudience CustomAudience { get; private set; }
    }
}
