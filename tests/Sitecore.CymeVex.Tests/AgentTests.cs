using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using KomfoSharp.Provider;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update;
using Sitecore.Configuration;
using Sitecore.CymeVex.DataAccess.Common;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Schedules;
using Sitecore.Data;
using Sitecore.Data.Items;
using Sitecore.StandIn;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    [Collection("Module")]
    public class AgentTests
    {
        /// <summary>
        /// The four contacts the scenario's newsletter list holds. The sync tests expect exactly
        /// these hashes. The first entry is the contact removed in
        /// SecondSyncRemovesAContactThatLeftTheList.
        /// </summary>
        private static readonly string[] Emails = { "anna.berg@example.com", "ben.olsen@example.com", "carla.diaz@example.com", "dev.patel@example.com" };

        private static KomfoAdAccount Komfo
        {
            get { return KomfoAdAccount.Current; }
        }

        private static T Agent<T>()
        {
            // Picks the first scheduling agent whose type attribute contains the class name. A
            // class name that is part of another agent's type name can therefore match that agent
            // instead.
            return (T)Factory.CreateObject("scheduling/agent[contains(@type,'" + typeof(T).Name + "')]", true);
        }

        private static string Sha256(string value)
        {
            // Lowercase hex, two digits per byte, so every hash is 64 characters. The sync
            // assertions compare against this exact form.
            return string.Concat(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Moves the next update one second into the past so the agent sees the audience as due. It
        /// runs the agent to completion and then re-reads the status, so callers see the result of
        /// this one run.
        /// </summary>
        private static CustomAudienceSyncStatus SyncWhenDue(Guid id)
        {
            var sync = Scenario.Audiences.GetSyncStatus(id);
            sync.ApproximateNextUpdate = DateTime.UtcNow.AddSeconds(-1);
            Scenario.Audiences.UpdateSyncStatus(sync);
            Agent<SyncCustomAudiencesAgent>().Run().Wait();
            return Scenario.Audiences.GetSyncStatus(id);
        }

        private static void SetName(Guid id, string name)
        {
            var item = Database.GetDatabase("master").GetItem(new ID(id));
            using (new EditContext(item))
            {
                item[TemplateFieldIDs.CustomAudience.Name] = name;
            }
        }

        private static void AssertPosted(Guid id)
        {
            var posting = Scenario.Audiences.GetPostingStatus(id);
            Assert.Equal(CustomAudiencePostingState.Posted, posting.PostingState);
            Assert.Equal(CustomAudiencePostingProgress.Succeeded, posting.PostingProgress);
        }

        [Fact]
        public void PostAgentCreatesCampaignAudienceAndLinkThenDeletesOnRequest()
        {
            // Each test starts a fresh host, so the Komfo fake and the stores begin empty.
            ModuleFixture.Start();
            var audience = Scenario.CreateAudience(Scenario.CreateClient());
            Agent<PostCustomAudiencesAgent>().Run().Wait();

            var external = Scenario.Audiences.GetCustomAudience(audience.Id).ExternalData;
            var campaign = Komfo.Campaigns[external.ExternalCampaignId];
            Assert.Equal("Spring Sale", campaign.Name);
            // The campaign's external id is the short-id encoding of the Sitecore campaign item
            // id, not the Guid text.
            Assert.Equal(ShortID.Encode(Scenario.SpringSale), campaign.ExternalCampaignId);
            Assert.Equal("sc_camp", campaign.ExternalCampaignKey);
            Assert.Equal("Newsletter readers", Komfo.CustomAudiences[external.ExternalCustomAudienceId].Name);
            Assert.Equal(new[] { external.ExternalCustomAudienceId }, campaign.CustomAudienceIds);
            AssertPosted(audience.Id);

            // Deleting a posted audience only requests deletion. The next agent run removes it
            // from Komfo and then from the store.
            Scenario.Audiences.DeleteCustomAudience(audience.Id);
            Agent<PostCustomAudiencesAgent>().Run().Wait();
            Assert.Empty(Komfo.CustomAudiences);
            Assert.True(Scenario.Audiences.GetCustomAudience(audience.Id).IsEmpty);
        }

        [Fact]
        public void SyncAgentSendsHashedEntriesPerMatchedFieldAndRefreshesStats()
        {
            ModuleFixture.Start();
            // Three fields give 4 emails + 1 phone + 1 Facebook id = 6, the ApproximateSize
            // asserted below.
            var fields = CustomAudienceSyncFields.Email | CustomAudienceSyncFields.PhoneNumber | CustomAudienceSyncFields.FacebookUid;
            var audience = Scenario.CreatePostedAudience(Scenario.CreateClient(), fields);
            var sync = SyncWhenDue(audience.Id);

            var komfoAudience = Komfo.CustomAudiences[audience.ExternalData.ExternalCustomAudienceId];
            Assert.Equal(Emails.Select(Sha256).OrderBy(h => h), komfoAudience.Users[UsersSchema.Emails].OrderBy(h => h));
            // Phone numbers are hashed like emails, but Facebook ids and application ids are sent
            // as they are.
            Assert.Equal(new[] { Sha256("4520304050") }, komfoAudience.Users[UsersSchema.PhoneNumbers]);
            Assert.Equal(new[] { "100004567890123" }, komfoAudience.Users[UsersSchema.FacebookIds]);
            Assert.Equal(new[] { "471122334455667" }, komfoAudience.FacebookApplicationIds);
            Assert.Equal(CustomAudienceSync.States.Synchronized(), sync.SyncState);
            Assert.Equal(CustomAudienceSyncProgress.Succeeded, sync.SyncProgress);
            Assert.Equal(6, sync.ApproximateSize);
            // A successful sync schedules the next one about an hour ahead. The window allows one
            // minute either way.
            Assert.InRange(sync.ApproximateNextUpdate.Value, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));
        }

        [Fact]
        public void SecondSyncRemovesAContactThatLeftTheList()
        {
            ModuleFixture.Start();
            var audience = Scenario.CreatePostedAudience(Scenario.CreateClient());
            SyncWhenDue(audience.Id);
            MarketingStore.RemoveContact(Scenario.NewsletterList, new Guid("0D1E2F3A-4B5C-4D6E-9F70-8192A3B4C501"));
            var sync = SyncWhenDue(audience.Id);

            Assert.Equal(Emails.Skip(1).Select(Sha256).OrderBy(h => h),
                Komfo.CustomAudiences[audience.ExternalData.ExternalCustomAudienceId].Users[UsersSchema.Emails].OrderBy(h => h));
            // Only emails are synced by default, so size drops from 4 to 3 after one contact
            // leaves.
            Assert.Equal(3, sync.ApproximateSize);
        }

        [Fact]
        public void SyncFailuresAreCountedPausedAtTheMaximumAndResumed()
        {
            // With a maximum of 2, the first failure keeps the schedule active and the second
            // pauses it.
            ModuleFixture.Start(ModuleFixture.Setting("Sitecore.CymeVex.CustomAudienceSync.MaxNumberOfFailures", "2"));
            var audience = Scenario.CreatePostedAudience(Scenario.CreateClient());
            // A locked list makes reading contacts fail, so each sync run fails until it is
            // unlocked.
            MarketingStore.Lock(Scenario.NewsletterList, true);

            var sync = SyncWhenDue(audience.Id);
            Assert.Equal(CustomAudienceSyncProgress.Failed, sync.SyncProgress);
            Assert.Equal(1, sync.NumberOfFailures);
            Assert.Equal(CustomAudienceSyncSchedule.Active, sync.SyncSchedule);
            sync = SyncWhenDue(audience.Id);
            Assert.Equal(2, sync.NumberOfFailures);
            Assert.Equal(CustomAudienceSyncSchedule.Paused, sync.SyncSchedule);

            MarketingStore.Lock(Scenario.NewsletterList, false);
            // The schedule is paused at this point, so it must be resumed first. A success then
            // resets the failure count to 0.
            Scenario.Audiences.ResumeCustomAudienceSync(audience.Id);
            sync = SyncWhenDue(audience.Id);
            Assert.Equal(CustomAudienceSyncProgress.Succeeded, sync.SyncProgress);
            Assert.Equal(0, sync.NumberOfFailures);
            Assert.Equal(4, Komfo.CustomAudiences[audience.ExternalData.ExternalCustomAudienceId].Users[UsersSchema.Emails].Count);
        }

        [Fact]
        public void PostingResumedAfterAFailureSkipsTheStepsAlreadyDone()
        {
            ModuleFixture.Start();
            var audience = Scenario.CreateAudience(Scenario.CreateClient());
            // Komfo rejects an empty name with InvalidRequest after the campaign has already been
            // created. That leaves one campaign and no audience.
            SetName(audience.Id, string.Empty);
            Agent<PostCustomAudiencesAgent>().Run().Wait();

            var posting = Scenario.Audiences.GetPostingStatus(audience.Id);
            Assert.Equal(CustomAudiencePostingProgress.Failed, posting.PostingProgress);
            Assert.Equal((int)KomfoStatusCode.InvalidRequest, posting.KomfoStatusCode);
            Assert.Single(Komfo.Campaigns);
            Assert.Empty(Komfo.CustomAudiences);

            SetName(audience.Id, "Newsletter readers");
            Agent<PostCustomAudiencesAgent>().Run().Wait();
            // Single campaign after the retry: the second run reuses the campaign from the failed
            // run instead of creating another.
            var campaign = Assert.Single(Komfo.Campaigns).Value;
            Assert.Equal(new[] { Assert.Single(Komfo.CustomAudiences).Key }, campaign.CustomAudienceIds);
            Assert.Equal(campaign.Id, Scenario.Audiences.GetCustomAudience(audience.Id).ExternalData.ExternalCampaignId);
            AssertPosted(audience.Id);
        }

        [Fact]
        public void RenewAgentRenewsOnlyTokensAboutToExpireAndStoresThemEncrypted()
        {
            ModuleFixture.Start();
            var expiring = Scenario.CreateClient("Acme");
            var fresh = Scenario.CreateClient("Beta");
            // RequestedDate + ExpiresIn = now + 12 hours, so this token counts as about to expire.
            // The client "Beta" keeps its fresh dates and must not be renewed.
            expiring.AccountCredentials.RequestedDate = DateTime.UtcNow - expiring.AccountCredentials.ExpiresIn + TimeSpan.FromHours(12);
            Scenario.Clients.UpdateKomfoClient(expiring);
            Agent<RenewKomfoClientsCredentialsAgent>().Run().Wait();

            var renewed = Scenario.Clients.GetKomfoClient(expiring.Id).AccountCredentials;
            Assert.NotEqual(expiring.AccountCredentials.AccessToken, renewed.AccessToken);
            Assert.InRange(renewed.RequestedDate, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
            // The item field holds the encrypted token, so it must be non-empty and must differ
            // from the plain token.
            var stored = Database.GetDatabase("master").GetItem(new ID(expiring.Id))[TemplateFieldIDs.KomfoClient.EncryptedAccessToken];
            Assert.NotEmpty(stored);
            Assert.NotEqual(renewed.AccessToken, stored);
            Assert.Equal(fresh.AccountCredentials.AccessToken, Scenario.Clients.GetKomfoClient(fresh.Id).AccountCredentials.AccessToken);
        }

        [Fact]
        public void PostingAfterARenewalUsesTheRenewedToken()
        {
            ModuleFixture.Start();
            var client = Scenario.CreateClient();
            // Komfo refuses this token with InvalidAccessToken. Because it is also near expiry,
            // the renew agent replaces it, and the next post must pick up the renewed credentials.
            client.AccountCredentials.AccessToken = "token-komfo-no-longer-accepts";
            client.AccountCredentials.RequestedDate = DateTime.UtcNow - client.AccountCredentials.ExpiresIn + TimeSpan.FromHours(12);
            Scenario.Clients.UpdateKomfoClient(client);
            var audience = Scenario.CreateAudience(client);
            Agent<PostCustomAudiencesAgent>().Run().Wait();
            Assert.Equal((int)KomfoStatusCode.InvalidAccessToken, Scenario.Audiences.GetPostingStatus(audience.Id).KomfoStatusCode);

            Agent<RenewKomfoClientsCredentialsAgent>().Run().Wait();
            Agent<PostCustomAudiencesAgent>().Run().Wait();
            AssertPosted(audience.Id);
        }
    }
}
