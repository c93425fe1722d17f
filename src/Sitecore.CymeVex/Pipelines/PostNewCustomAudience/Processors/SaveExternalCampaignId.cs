/*
 * Records the external campaign ID from the pipeline args on the stored custom audience during
 * posting. When a failed posting is being resumed, it first loads the stored audience and skips
 * the write if the same non-empty campaign ID is already there. Otherwise it writes the args'
 * external data and logs a debug message.
 */
using System;
using System.Globalization;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Logging;

namespace Sitecore.CymeVex.Pipelines.PostNewCustomAudience.Processors
{
    public class SaveExternalCampaignId
    {
        public SaveExternalCampaignId(ICustomAudienceManager customAudienceManager)
        {
            CustomAudienceManager = customAudienceManager;
        }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        public void Process(PostNewCustomAudiencePipelineArgs args)
        {
            // The stored copy is read only on resume. On a first posting the write happens
            // unconditionally.
            if (args.ResumeFailedPosting)
            {
                Domain.Model.CustomAudience existingCustomAudience = CustomAudienceManager.GetCustomAudience(args.CustomAudience.Id);

                // A resumed posting needs the audience to exist already. An empty result fails
                // this assertion instead of creating data.
                Assert.IsFalse(
                    existingCustomAudience.IsEmpty,
                    string.Format(
                        CultureInfo.InvariantCulture, 
                        "Custom audience {0} is not found.",
                        args.CustomAudience.Id));

                // The write is skipped only when the stored ID is non-empty and equal under
                // invariant-culture comparison. For example, stored "123" and args "123" return
                // early, while stored "" or "122" fall through to the update.
                if (!string.IsNullOrEmpty(existingCustomAudience.ExternalData.ExternalCampaignId) &&
                    string.Compare(
                        existingCustomAudience.ExternalData.ExternalCampaignId,
                        args.CustomAudience.ExternalData.ExternalCampaignId,
                        StringComparison.InvariantCulture) == 0)
                {
                    ExecutingContext.Current.Log.LogMessage(
                        "Resume posting: external campaign ID is saved already.",
                        LogLevel.Debug,
                        this);

                    return;
                }
            }

            // The whole ExternalData object from the args is passed, not just the campaign ID, so
            // any other external values it carries are written too.
            CustomAudienceManager.UpdateExternalData(
                args.CustomAudience.Id,
                args.CustomAudience.ExternalData);

            ExecutingContext.Current.Log.LogMessage(
                "External Campaign ID is saved.",
                LogLevel.Debug,
                this);
        }
    }
}
