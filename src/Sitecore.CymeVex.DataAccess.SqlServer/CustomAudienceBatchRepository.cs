/*
 * Reads and maintains custom-audience batches in SQL Server. Each method opens its own connection
 * from the configured connection string, runs one stored procedure class and disposes the
 * connection before returning. Batching runs per audience in two passes, DeltaPlus then
 * DeltaMinus, on a partition resolved once per call. It splits a newly created batch when that
 * batch holds more entries than the requested size. Batch entry reads pass stored FacebookUid
 * values through the crypto service before returning them.
 */
namespace Sitecore.CymeVex.DataAccess.SqlServer
{
    using System.Linq;
    using Sitecore.CymeVex.DataAccess.SqlServer.Scaling;
    using global::Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures;
    using global::Sitecore.CymeVex.Domain.Model;
    using global::Sitecore.CymeVex.Domain.Repositories;
    using global::Sitecore.CymeVex.Infrastructure.Scalability;
    using global::Sitecore.CymeVex.Infrastructure.Security.Cryptography;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.SqlClient;

    public class CustomAudienceBatchRepository : ICustomAudienceBatchRepository
    {
        /// <summary>
        /// The connection setting is looked up by name once here and reused by every method; if no
        /// entry has that name the indexer returns null and each later call fails when it reads
        /// ConnectionString.
        /// </summary>
        public CustomAudienceBatchRepository(IEnvironmentSetup environmentSetup, ICryptoService cryptoService, ICustomAudiencePartitionResolver customAudiencePartitionResolver)
        {
            CryptoService = cryptoService;
            ConnectionStringSettings = ConfigurationManager.ConnectionStrings[environmentSetup.CymeVexDatabaseConnectionStringName];
            CustomAudiencePartitionResolver = customAudiencePartitionResolver;
        }

        protected ICryptoService CryptoService { get; private set; }

        protected ICustomAudiencePartitionResolver CustomAudiencePartitionResolver { get; private set; }

        protected ConnectionStringSettings ConnectionStringSettings { get; private set; }

        public int GetBatchesCount(Guid customAudienceId, bool isSent)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                // The nested initializer sets CommandTimeout on the command the procedure already
                // created rather than replacing it; 120 seconds is used for plain reads and
                // deletes, 300 for batching and splitting. The connection is opened after the
                // command is built because only execution needs it open.
                var procedure = new GetCustomAudienceBatchesCountProcedure(connection) { InnerCommand = { CommandTimeout = 120 }};

                connection.Open();

                return procedure.Execute(customAudienceId, isSent);
            }
        }

        public IEnumerable<CustomAudienceEntryData> GetBatchEntriesData(CustomAudienceBatch customAudienceBatch)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new GetCustomAudienceBatchEntriesProcedure(customAudienceBatch, connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                // ToList runs the whole read while the connection is still open and yields one
                // list whose items are updated in place below and then returned.
                var customAudienceEntriesData = procedure.Execute().ToList();

                // Null or empty FacebookUid values are skipped, so the crypto service only
                // receives non-empty strings.
                foreach (var customAudienceEntryData in customAudienceEntriesData.Where(customAudienceEntryData => !string.IsNullOrEmpty(customAudienceEntryData.FacebookUid)))
                {
                    customAudienceEntryData.FacebookUid = CryptoService.ConvertFromBase64StringAndDecrypt(customAudienceEntryData.FacebookUid);
                }

                return customAudienceEntriesData;
            }
        }

        public CustomAudienceBatch GetBatch(Guid customAudienceId, CustomAudienceBatchType batchType, CustomAudienceBatchSchema batchSchema, bool isSent)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new GetCustomAudienceBatchProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                return procedure.Execute(customAudienceId, batchType, batchSchema, isSent);
            }
        }

        public void UpdateBatch(CustomAudienceBatch customAudienceBatch)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new UpdateCustomAudienceBatchProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                // Only the batch's Id, IsSent and EntriesSent are sent; any other field changed on
                // the object is not written by this call.
                procedure.Execute(customAudienceBatch.Id, customAudienceBatch.IsSent, customAudienceBatch.EntriesSent);
            }
        }

        public void DeleteBatches(Guid customAudienceId)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new DeleteCustomAudienceBatchesProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                procedure.Execute(customAudienceId);
            }
        }

        public void BatchEntries(Guid customAudienceId, CustomAudienceBatchSchema batchSchema, int batchSize)
        {
            // The partition is resolved once and shared by both passes, so the DeltaPlus and
            // DeltaMinus batches for the audience use the same value.
            var partition = CustomAudiencePartitionResolver.Resolve(customAudienceId);

            BatchEntries(customAudienceId, CustomAudienceBatchType.DeltaPlus, batchSchema, batchSize, partition);
            BatchEntries(customAudienceId, CustomAudienceBatchType.DeltaMinus, batchSchema, batchSize, partition);
        }

        protected void BatchEntries(Guid customAudienceId, CustomAudienceBatchType batchType, CustomAudienceBatchSchema batchSchema, int batchSize, int partition)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new BatchCustomAudienceEntriesProcedure(batchType, batchSchema, connection) { InnerCommand = { CommandTimeout = 300 } };

                connection.Open();

                Guid? batchId;

                var entriesBatched = procedure.Execute(customAudienceId, partition, out batchId);

                // No split happens when the procedure created no batch or returned a count within
                // the limit: with batchSize 1000, 800 entries keep one batch, while 2500 entries
                // with a batch id lead to a split request for that batch with size 1000.
                if (!batchId.HasValue || entriesBatched <= batchSize)
                {
                    return;
                }

                // The split runs on the same open connection, after the batching procedure has
                // finished.
                var splitProcedure = new SplitCustomAudienceBatchProcedure(connection) { InnerCommand = { CommandTimeout = 300 } };

                splitProcedure.Execute(batchId.Value, batchSize);
            }
        }
    }
}
