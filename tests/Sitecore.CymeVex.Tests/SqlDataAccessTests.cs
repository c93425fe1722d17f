using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using Sitecore.Configuration;
using Sitecore.CymeVex.DataAccess.SqlServer.Scaling;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using SqlServer.Engine;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    [Collection("Module")]
    public class SqlDataAccessTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test works on its own audience id.
        /// </summary>
        private readonly Guid audienceId = Guid.NewGuid();
        private readonly Guid a = Guid.NewGuid(), b = Guid.NewGuid(), c = Guid.NewGuid();

        private static ICustomAudienceEntryRepository Entries
        {
            get { return ExecutingContext.Current.IoC.Get<ICustomAudienceEntryRepository>(); }
        }

        private static ICustomAudienceBatchRepository Batches
        {
            get { return ExecutingContext.Current.IoC.Get<ICustomAudienceBatchRepository>(); }
        }

        /// <summary>
        /// FacebookAppId is set only together with a uid, so the uid schema reads back as "uid/app"
        /// pairs.
        /// </summary>
        private static CustomAudienceEntry Entry(Guid contactId, string email, string phone = null, string facebookUid = null)
        {
            return new CustomAudienceEntry
            {
                ContactId = contactId,
                Data = new CustomAudienceEntryData { EmailHash = email, PhoneNumberHash = phone, FacebookUid = facebookUid, FacebookAppId = facebookUid == null ? null : "app" }
            };
        }

        // Reads every unsent batch of the type and schema as the sync sends them, marking each one sent.
        private List<string> Send(CustomAudienceBatchType type, CustomAudienceBatchSchema schema, List<int> sizes = null)
        {
            var values = new List<string>();
            // GetBatch with false returns the next unsent batch, and an empty one ends the loop.
            for (var batch = Batches.GetBatch(this.audienceId, type, schema, false); !batch.IsEmpty; batch = Batches.GetBatch(this.audienceId, type, schema, false))
            {
                var data = Batches.GetBatchEntriesData(batch).ToList();
                values.AddRange(data.Select(d => schema == CustomAudienceBatchSchema.Emails ? d.EmailHash : schema == CustomAudienceBatchSchema.PhoneNumbers ? d.PhoneNumberHash : d.FacebookUid + "/" + d.FacebookAppId));
                if (sizes != null) sizes.Add(data.Count);
                // Marking the batch sent is what lets the next GetBatch move on to another batch.
                batch.IsSent = true;
                batch.EntriesSent = data.Count;
                Batches.UpdateBatch(batch);
            }

            // Ordinal sort, so the assertions do not depend on the order the batches came out in.
            values.Sort(StringComparer.Ordinal);
            return values;
        }

        /// <summary>
        /// Order matters: batches go first, then new data becomes current, and only then are
        /// entries with no data left removed.
        /// </summary>
        private void Cleanup()
        {
            Batches.DeleteBatches(this.audienceId);
            Entries.MoveNewDataToCurrentData(this.audienceId);
            Entries.DeleteEmptyEntries(this.audienceId);
        }

        [Fact]
        public void FirstSyncBatchesAddsPerSchemaSplitByBatchSize()
        {
            ModuleFixture.Start();
            Entries.InsertEntries(this.audienceId, new[] { Entry(a, "ea", "pa", "1001"), Entry(b, "eb"), Entry(c, "ec", "pc") });
            Assert.Equal(3, Entries.GetEntriesCount(this.audienceId));

            // At size 2, three emails give batches of 2 and 1, two phones give 1 and one uid gives
            // 1, so 4 in all.
            Batches.BatchEntries(this.audienceId, CustomAudienceBatchSchema.Emails, 2);
            Batches.BatchEntries(this.audienceId, CustomAudienceBatchSchema.PhoneNumbers, 2);
            Batches.BatchEntries(this.audienceId, CustomAudienceBatchSchema.FacebookUids, 2);
            Assert.Equal(4, Batches.GetBatchesCount(this.audienceId, false));

            var sizes = new List<int>();
            Assert.Equal(new[] { "ea", "eb", "ec" }, Send(CustomAudienceBatchType.DeltaPlus, CustomAudienceBatchSchema.Emails, sizes));
            Assert.Equal(new[] { 2, 1 }, sizes);
            Assert.Equal(new[] { "pa", "pc" }, Send(CustomAudienceBatchType.DeltaPlus, CustomAudienceBatchSchema.PhoneNumbers));
            Assert.Equal(new[] { "1001/app" }, Send(CustomAudienceBatchType.DeltaPlus, CustomAudienceBatchSchema.FacebookUids));
            // A first sync has no removals, so it has no minus batches.
            Assert.Empty(Send(CustomAudienceBatchType.DeltaMinus, CustomAudienceBatchSchema.Emails));
            Assert.Equal(4, Batches.GetBatchesCount(this.audienceId, true));

            var stored = SqlEngine.Select(ConfigurationManager.ConnectionStrings["cymevex.database"].ConnectionString, "CustomAudienceEntry");
            // After sending, the uid is not left in the NewFacebookUid column.
            Assert.DoesNotContain(stored.AsEnumerable(), row => row.Field<string>("NewFacebookUid") == "1001");
        }

        [Fact]
        public void NextSyncRemovesContactsThatLeftAndReplacesChangedValues()
        {
            ModuleFixture.Start();
            Entries.InsertEntries(this.audienceId, new[] { Entry(a, "ea", "pa"), Entry(b, "eb"), Entry(c, "ec") });
            Batches.BatchEntries(this.audienceId, CustomAudienceBatchSchema.Emails, 10);
            Send(CustomAudienceBatchType.DeltaPlus, CustomAudienceBatchSchema.Emails);
            this.Cleanup();
            Assert.Equal(0, Batches.GetBatchesCount(this.audienceId, true));

            // a is unchanged, b's email changes and c is gone, so eb and ec are removed and eb2 is
            // added, while phones produce nothing.
            Entries.MergeEntries(this.audienceId, new[] { Entry(a, "ea", "pa"), Entry(b, "eb2") });
            Batches.BatchEntries(this.audienceId, CustomAudienceBatchSchema.Emails, 10);
            Batches.BatchEntries(this.audienceId, CustomAudienceBatchSchema.PhoneNumbers, 10);
            Assert.Equal(new[] { "eb", "ec" }, Send(CustomAudienceBatchType.DeltaMinus, CustomAudienceBatchSchema.Emails));
            Assert.Equal(new[] { "eb2" }, Send(CustomAudienceBatchType.DeltaPlus, CustomAudienceBatchSchema.Emails));
            Assert.Empty(Send(CustomAudienceBatchType.DeltaPlus, CustomAudienceBatchSchema.PhoneNumbers));

            this.Cleanup();
            // Cleanup dropped c's entry, leaving a and b.
            Assert.Equal(2, Entries.GetEntriesCount(this.audienceId));
            Entries.DeleteEntries(this.audienceId);
            Assert.Equal(0, Entries.GetEntriesCount(this.audienceId));
        }

        [Fact]
        public void PartitionIsDefaultUnlessPartitioningIsEnabled()
        {
            ModuleFixture.Start();
            // Built from config, so it has to be created again after each Start.
            var resolver = (ICustomAudiencePartitionResolver)Factory.CreateObject("cymeVex/managers/customAudiencePartitionResolver", true);
            Entries.InsertEntries(this.audienceId, new[] { Entry(a, "ea") });
            // Without partitioning, every audience, even an unknown one, resolves to 1.
            Assert.Equal(1, resolver.Resolve(this.audienceId));
            Assert.Equal(1, resolver.Resolve(Guid.NewGuid()));

            // A second start with partitioning on; the resolver must then tell audiences apart and
            // keep the same audience stable.
            ModuleFixture.Start(ModuleFixture.Setting("Sitecore.CymeVex.DataAccess.SqlServer.Partitioning.Enabled", "true"));
            resolver = (ICustomAudiencePartitionResolver)Factory.CreateObject("cymeVex/managers/customAudiencePartitionResolver", true);
            Entries.InsertEntries(this.audienceId, new[] { Entry(a, "ea") });
            var first = resolver.Resolve(this.audienceId);
            Assert.NotEqual(first, resolver.Resolve(Guid.NewGuid()));
            Assert.Equal(first, resolver.Resolve(this.audienceId));
        }
    }
}
