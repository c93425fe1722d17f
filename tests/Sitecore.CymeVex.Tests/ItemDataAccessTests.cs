using System;
using System.Linq;
using Sitecore.CymeVex.DataAccess.Common;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.CymeVex.Infrastructure.Security.Cryptography;
using Sitecore.Data;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    /// <summary>
    /// Classes in this collection run one after another, which they need because
    /// ModuleFixture.Start resets the process-wide cache, SQL engine and Komfo account that every
    /// test shares.
    /// </summary>
    [Collection("Module")]
    public class ItemDataAccessTests
    {
        /// <summary>
        /// Resolved on every access, so after each ModuleFixture.Start the repository comes from
        /// the newly started container.
        /// </summary>
        private static IKomfoClientRepository Clients
        {
            get { return ExecutingContext.Current.IoC.Get<IKomfoClientRepository>(); }
        }

        private static ICustomAudienceRepository Audiences
        {
            get { return ExecutingContext.Current.IoC.Get<ICustomAudienceRepository>(); }
        }

        /// <summary>
        /// The name is built into the credentials, so a test can check round trips against values
        /// such as "token-" plus the name.
        /// </summary>
        public static KomfoClient CreateClient(string name)
        {
            var client = new KomfoClient(name, new ApplicationCredentials("app-" + name, "secret-" + name, new ApiThrottling(30)),
                new AccountCredentials("token-" + name, TimeSpan.FromDays(60), new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc)));
            Clients.CreateKomfoClient(client);
            return client;
        }

        /// <summary>
        /// Two sync fields are combined so the read-back checks that a flag combination survives
        /// storage.
        /// </summary>
        public static CustomAudience CreateAudience(Guid clientId, string name)
        {
            var audience = new CustomAudience
            {
                Name = name, Description = "d", KomfoClientId = clientId, ContactListId = Guid.NewGuid(), CampaignId = Guid.NewGuid(),
                UpdateFrequency = TimeSpan.FromHours(1), FieldsToBeMatched = CustomAudienceSyncFields.Email | CustomAudienceSyncFields.FacebookUid
            };
            Audiences.CreateCustomAudience(audience);
            return audience;
        }

        [Fact]
        public void KomfoClientIsStoredEncryptedAndReadBackClear()
        {
            ModuleFixture.Start();
            var client = CreateClient("Acme");

            // Reads the raw field straight from the master item, bypassing the repository, to see
            // the value as it is stored.
            var item = Database.GetDatabase("master").GetItem(new ID(client.Id));
            var stored = item[TemplateFieldIDs.KomfoClient.EncryptedAccessToken];
            Assert.NotEqual("token-Acme", stored);
            // The stored value is Base64 ciphertext that only the module's crypto service turns
            // back into the clear token.
            Assert.Equal("token-Acme", ExecutingContext.Current.IoC.Get<ICryptoService>().ConvertFromBase64StringAndDecrypt(stored));
            Assert.NotEqual("secret-Acme", item[TemplateFieldIDs.KomfoClient.EncryptedApplicationSecret]);

            var byName = Clients.GetKomfoClient("Acme");
            Assert.Equal(client.Id, byName.Id);
            Assert.Equal("secret-Acme", byName.ApplicationCredentials.ApplicationSecret);
            Assert.Equal(30, byName.ApplicationCredentials.ApiThrottling.CallsPerMinute);

            byName.AccountCredentials.AccessToken = "renewed";
            Clients.UpdateKomfoClient(byName);
            Assert.Equal("renewed", Clients.GetKomfoClient(client.Id).AccountCredentials.AccessToken);
            // An unknown name gives an empty client, not null.
            Assert.True(Clients.GetKomfoClient("Nobody").IsEmpty);
            // ThrowsAny also accepts subclasses, so any argument exception for a name with a slash
            // passes.
            Assert.ThrowsAny<ArgumentException>(() => CreateClient("bad/name"));
        }

        [Fact]
        public void CustomAudiencesAreStoredPerClientAndSearchedWithPaging()
        {
            ModuleFixture.Start();
            var first = CreateClient("First");
            var second = CreateClient("Second");
            var audience = CreateAudience(first.Id, "Newsletter A");
            CreateAudience(first.Id, "Newsletter B");
            CreateAudience(second.Id, "Newsletter C");
            CreateAudience(second.Id, "Buyers");

            var read = Audiences.GetCustomAudience(audience.Id);
            Assert.Equal("Newsletter A", read.Name);
            Assert.Equal(first.Id, read.KomfoClientId);
            Assert.Equal(audience.ContactListId, read.ContactListId);
            Assert.Equal(TimeSpan.FromHours(1), read.UpdateFrequency);
            Assert.Equal(CustomAudienceSyncFields.Email | CustomAudienceSyncFields.FacebookUid, read.FieldsToBeMatched);

            Assert.Equal(2, Audiences.GetCustomAudiencesCount(first.Id));
            Assert.Equal(4, Audiences.GetCustomAudiences().Count());

            int total;
            // The case-insensitive search matches A, B and C, so the total is 3, and page 2 at 2
            // per page holds only the third match.
            var page = Audiences.SearchByName("newsletter", 2, 2, out total).ToList();
            Assert.Equal(3, total);
            Assert.Single(page);

            Audiences.UpdateExternalData(audience.Id, new CustomAudienceExternalData { ExternalCampaignId = "7", ExternalCustomAudienceId = "9" });
            Assert.Equal("9", Audiences.GetCustomAudience(audience.Id).ExternalData.ExternalCustomAudienceId);

            Audiences.DeleteCustomAudience(audience.Id);
            // A deleted audience reads back empty rather than null, and the client's count drops
            // from 2 to 1.
            Assert.True(Audiences.GetCustomAudience(audience.Id).IsEmpty);
            Assert.Equal(1, Audiences.GetCustomAudiencesCount(first.Id));
        }

        [Fact]
        public void PostingStatusBackupIsRestored()
        {
            ModuleFixture.Start();
            var audience = CreateAudience(CreateClient("Acme").Id, "Buyers");
            Audiences.UpdatePostingStatus(new CustomAudiencePostingStatus(audience.Id)
            {
                PostingState = CustomAudiencePostingState.Posted, PostingProgress = CustomAudiencePostingProgress.Succeeded
            });

            // The restore below brings back Posted and Succeeded and a null status code, so it
            // replaces the whole status with the snapshot taken here.
            Audiences.BackupPostingStatus(audience.Id);
            Audiences.UpdatePostingStatus(new CustomAudiencePostingStatus(audience.Id)
            {
                PostingState = CustomAudiencePostingState.DeletionRequested, PostingProgress = CustomAudiencePostingProgress.Failed, KomfoStatusCode = 409
            });
            Assert.Equal(CustomAudiencePostingState.DeletionRequested, Audiences.GetPostingStatus(audience.Id).PostingState);

            Audiences.RestorePostingStatus(audience.Id);
            var restored = Audiences.GetPostingStatus(audience.Id);
            Assert.Equal(CustomAudiencePostingState.Posted, restored.PostingState);
            Assert.Equal(CustomAudiencePostingProgress.Succeeded, restored.PostingProgress);
            Assert.Null(restored.KomfoStatusCode);
        }

        [Fact]
        public void SyncStatusRoundTrips()
        {
            ModuleFixture.Start();
            var audience = CreateAudience(CreateClient("Acme").Id, "Buyers");
            // A UTC value with no sub-second part, so the read-back must equal it exactly.
            var next = new DateTime(2026, 12, 24, 8, 0, 0, DateTimeKind.Utc);
            Audiences.UpdateSyncStatus(new CustomAudienceSyncStatus(audience.Id)
            {
                SyncState = CustomAudienceSync.States.Synchronized(), SyncProgress = CustomAudienceSyncProgress.Succeeded,
                SyncSchedule = CustomAudienceSyncSchedule.Paused, ApproximateNextUpdate = next, ApproximateSize = 42, NumberOfFailures = 3, KomfoStatusCode = 503
            });

            var read = Audiences.GetSyncStatus(audience.Id);
            Assert.Equal(CustomAudienceSync.States.Synchronized(), read.SyncState);
            Assert.Equal(CustomAudienceSyncProgress.Succeeded, read.SyncProgress);
            Assert.Equal(CustomAudienceSyncSchedule.Paused, read.SyncSchedule);
            Assert.Equal(next, read.ApproximateNextUpdate);
            Assert.Equal(42, read.ApproximateSize);
            Assert.Equal(3, read.NumberOfFailures);
            Assert.Equal(503, read.KomfoStatusCode);
            // Nothing sets PreviousUpdate, so it must come back null rather than take a default
            // date.
            Assert.Null(read.PreviousUpdate);
        }
    }
}
