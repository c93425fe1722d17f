/*
 * Stores the external custom audience ID from the pipeline args on the saved custom audience. On a
 * resumed failed posting, it loads the stored audience and returns early if a non-empty ID equal
 * to the args' one is already saved. Otherwise it writes the args' external data.
 */
using System;
using System.Globalization;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Pipelines.PostNewCustomAudience.Processors
{
    public class SaveExternalCustomAudienceId
    {
        public SaveExternalCustomAudienceId(ICustomAudienceManager customAudienceManager)
        {
            CustomAudienceManager = customAudienceManager;
        }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        public void Process(PostNewCustomAudiencePipelineArgs args)
        {
            // Only the resume path reads the stored audience. A first posting goes straight to the
            // update.
            if (args.ResumeFailedPosting)
            {
                Domain.Model.CustomAudience existingCustomAudience = CustomAudienceManager.GetCustomAudience(args.CustomAudience.Id);

                // A resume assumes the audience was created earlier. An empty lookup fails here.
                Assert.IsFalse(
                    existingCustomAudience.IsEmpty,
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Custom audience {0} is not found.",
                        args.CustomAudience.Id));

                // The skip needs both a non-empty stored ID and an invariant-culture match. A null
                // or empty stored ID always leads to the write below.
                if (!string.IsNullOrEmpty(existingCustomAudience.ExternalData.ExternalCustomAudienceId) &&
                    string.Compare(
                        existingCustomAudience.ExternalData.ExternalCustomAudienceId,
                        args.CustomAudience.ExternalData.ExternalCustomAudienceId,
                        StringComparison.InvariantCulture) == 0)
                {
                    ExecutingContext.Current.Log.LogMessage(
                        "Resume posting: external custom audience ID is saved already.",
                        LogLevel.Debug,
                        this);

                    return;
                }                
            }

            // The complete ExternalData from the args replaces the stored external data. Unlike
            // the campaign-ID step, no log message follows.
            CustomAudienceManager.UpdateExternalData(
                args.CustomAudience.Id,
                args.CustomAudience.ExternalData);
        }
    }
}
