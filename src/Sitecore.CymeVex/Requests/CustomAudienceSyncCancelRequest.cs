using System;

namespace Sitecore.CymeVex.Requests
{
    /// <summary>
    /// The custom audience synchronization Cancel request.
    /// </summary>
    [Serializable]
    public class CustomAudienceSyncCancelRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAudienceSyncCancelRequest" /> class.
        /// </summary>
        /// <param name="customAudienceId">The custom audience id.</param>
        /// <param name="timeoutDate">The timeout date.</param>
        public CustomAudienceSyncCancelRequest(Guid customAudienceId, DateTime timeoutDate)
        {
            // The audience id cannot change after construction. Neither value is validated, so
            // Guid.Empty or any DateTime kind is accepted.
            this.CustomAudienceId = customAudienceId;
            // The timeout has a public setter, so it can be moved after the request is created.
            this.TimeoutDate = timeoutDate;
        }

        /// <summary>
        /// Gets the custom audience id.
        /// </summary>
        /// <value>The custom audience id.</value>
        public Guid CustomAudienceId { get; private set; }

        /// <summary>
        /// Gets or sets the timeout date.
        /// </summary>
        /// <value>
        /// The timeout date.
        /// </value>
        public DateTime TimeoutDate { get; set; }
    }
}
