using System;
using System.Diagnostics;
using System.Threading;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    // The host's sample marketing data (stubs/SitecoreHost/App_Data/marketing.xml) and the module's managers as the config joins them.
    public static class Scenario
    {
        /// <summary>
        /// These ids must match the campaign and contact list in the host's marketing data.
        /// </summary>
        public static readonly Guid SpringSale = new Guid("3E4F5A6B-7C8D-4E9F-A0B1-C2D3E4F50A01");
        public static readonly Guid NewsletterList = new Guid("7A8B9C0D-1E2F-4A3B-8C4D-5E6F7A8B9C01");

        public static ICustomAudienceManager Audiences
        {
            get { return ExecutingContext.Current.IoC.Get<ICustomAudienceManager>(); }
        }

        public static IKomfoClientManager Clients
        {
            get { return ExecutingContext.Current.IoC.Get<IKomfoClientManager>(); }
        }

        /// <summary>
        /// Blocks on the manager's async create, so callers get a stored client with its account
        /// credentials.
        /// </summary>
        public static KomfoClient CreateClient(string name = "Acme")
        {
            return Clients.CreateKomfoClientAsync(name, new ApplicationCredentials("app-" + name, "secret-" + name, new ApiThrottling(60))).Result;
        }

        /// <summary>
        /// A null campaign falls back to SpringSale.
        /// </summary>
        public static CustomAudience CreateAudience(KomfoClient client, CustomAudienceSyncFields fields = CustomAudienceSyncFields.Email, Guid? campaignId = null, string name = "Newsletter readers")
        {
            var audience = new CustomAudience
            {
                Name = name, Description = "Readers of the newsletter", KomfoClientId = client.Id, ContactListId = NewsletterList,
                CampaignId = campaignId ?? SpringSale, UpdateFrequency = TimeSpan.FromHours(1), FieldsToBeMatched = fields
            };
            Audiences.CreateCustomAudience(audience);
            return audience;
        }

        /// <summary>
        /// Posts every audience of the client, fails the test unless this one reached Posted, and
        /// re-reads it so the caller gets the state as stored after posting.
        /// </summary>
        public static CustomAudience CreatePostedAudience(KomfoClient client, CustomAudienceSyncFields fields = CustomAudienceSyncFields.Email)
        {
            var audience = CreateAudience(client, fields);
            Audiences.PostCustomAudiences(client.Id, client.AccountCredentials);
            Assert.Equal(CustomAudiencePostingState.Posted, Audiences.GetPostingStatus(audience.Id).PostingState);
            return Audiences.GetCustomAudience(audience.Id);
        }

        /// <summary>
        /// Polls every 50 ms and fails the test once 20 seconds have passed.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "The condition was not met in time.");
                Thread.Sleep(50);
            }
        }
    }
}
