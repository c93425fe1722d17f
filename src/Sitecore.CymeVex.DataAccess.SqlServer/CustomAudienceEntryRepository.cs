/*
 * Writes and maintains custom-audience entries in SQL Server under the partition the resolver
 * assigns to each audience. Inserts build an in-memory table whose New-prefixed columns hold the
 * incoming data and push it with a bulk copy. Merges build a list table and hand it, with the
 * audience id and partition, to one stored procedure. Both paths replace a non-empty FacebookUid
 * with the crypto service's encrypted Base64 form before it leaves the process. The remaining
 * methods each run a single stored procedure for the audience on a connection opened and disposed
 * inside the call.
 */
namespace Sitecore.CymeVex.DataAccess.SqlServer
{
    using System.Data;
    using System.Data.SqlClient;
    using global::Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures;
    using global::Sitecore.CymeVex.DataAccess.SqlServer.Tables;
    using global::Sitecore.CymeVex.DataAccess.SqlServer.UserDefinedTypes;
    using global::Sitecore.CymeVex.Domain.Model;
    using global::Sitecore.CymeVex.Domain.Repositories;
    using global::Sitecore.CymeVex.Infrastructure.Scalability;
    using global::Sitecore.CymeVex.Infrastructure.Security.Cryptography;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using Sitecore.CymeVex.DataAccess.SqlServer.Scaling;

    public class CustomAudienceEntryRepository : ICustomAudienceEntryRepository
    {
        public CustomAudienceEntryRepository(IEnvironmentSetup environmentSetup, ICryptoService cryptoService, ICustomAudiencePartitionResolver customAudiencePartitionResolver)
        {
            CryptoService = cryptoService;
            ConnectionStringSettings = ConfigurationManager.ConnectionStrings[environmentSetup.CymeVexDatabaseConnectionStringName];
            CustomAudiencePartitionResolver = customAudiencePartitionResolver;
        }

        protected ICryptoService CryptoService { get; private set; }

        protected ICustomAudiencePartitionResolver CustomAudiencePartitionResolver { get; private set; }

        protected ConnectionStringSettings ConnectionStringSettings { get; private set; }

        public int GetEntriesCount(Guid customAudienceId)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new GetCustomAudienceEntriesCountProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                return procedure.Execute(customAudienceId);
            }         
        }

        public void InsertEntries(Guid customAudienceId, IEnumerable<CustomAudienceEntry> entries)
        {
            // Every row of this insert carries the same partition, resolved before any row is
            // built; an empty entries sequence still resolves it and sends a table with no rows.
            var partition = CustomAudiencePartitionResolver.Resolve(customAudienceId);

            // Only these seven columns are defined, so the bulk copy below maps exactly these
            // names and writes nothing into other columns of the destination table.
            var customAudienceEntryTable = new CustomAudienceEntryTable(
                CustomAudienceEntryColumnName.Partition,
                CustomAudienceEntryColumnName.CustomAudienceId,
                CustomAudienceEntryColumnName.ContactId,
                CustomAudienceEntryColumnName.NewEmailHash,
                CustomAudienceEntryColumnName.NewPhoneNumberHash,
                CustomAudienceEntryColumnName.NewFacebookUid,
                CustomAudienceEntryColumnName.NewFacebookAppId);

            foreach (var entry in entries)
            {
                // A local per iteration gives the lambda its own captured entry rather than the
                // loop variable.
                var newEntry = entry;

                customAudienceEntryTable.AddRow(row =>
                {
                    row.Partition = partition;
                    row.CustomAudienceId = customAudienceId;
                    row.ContactId = newEntry.ContactId;
                    row.NewEmailHash = newEntry.Data.EmailHash;
                    row.NewPhoneNumberHash = newEntry.Data.PhoneNumberHash;
                    // Null or empty values are stored unchanged, so only real identifiers reach
                    // the crypto service; all others are stored in the service's encrypted Base64
                    // form.
                    row.NewFacebookUid = string.IsNullOrEmpty(newEntry.Data.FacebookUid) ? newEntry.Data.FacebookUid : CryptoService.EncryptAndConvertToBase64String(newEntry.Data.FacebookUid);
                    row.NewFacebookAppId = newEntry.Data.FacebookAppId;
                });
            }

            using (var bulkCopy = new SqlBulkCopy(ConnectionStringSettings.ConnectionString))
            {
                // The bulk copy opens its own connection from the connection string and targets
                // the table named by the in-memory table.
                bulkCopy.DestinationTableName = customAudienceEntryTable.InnerTable.TableName;

                foreach (var column in customAudienceEntryTable.InnerTable.Columns)
                {
                    var columnName = ((DataColumn)column).ColumnName;
                    // Mapping each column to the same name makes the copy match destination
                    // columns by name instead of by position, so the destination's column order
                    // does not matter.
                    bulkCopy.ColumnMappings.Add(columnName, columnName);
                }

                // 300 seconds, matching the timeout of the other large writes.
                bulkCopy.BulkCopyTimeout = 300;
                bulkCopy.WriteToServer(customAudienceEntryTable.InnerTable);
                bulkCopy.Close();
            }
        }

        public void MergeEntries(Guid customAudienceId, IEnumerable<CustomAudienceEntry> entries)
        {
            // Unlike InsertEntries, rows here carry no partition or audience id; both go to the
            // merge procedure as separate arguments.
            var partition = CustomAudiencePartitionResolver.Resolve(customAudienceId);

            var customAudienceListTable = new CustomAudienceListTable();

            foreach (var entry in entries)
            {
                var newEntry = entry;

                customAudienceListTable.AddRow(row =>
                {
                    row.ContactId = newEntry.ContactId;
                    row.EmailHash = newEntry.Data.EmailHash;
                    row.PhoneNumberHash = newEntry.Data.PhoneNumberHash;
                    // The same FacebookUid rule as InsertEntries applies, so both paths store
                    // identifiers in one form.
                    row.FacebookUid = string.IsNullOrEmpty(newEntry.Data.FacebookUid) ? newEntry.Data.FacebookUid : CryptoService.EncryptAndConvertToBase64String(newEntry.Data.FacebookUid);
                    row.FacebookAppId = newEntry.Data.FacebookAppId;
                });
            }

            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new MergeCustomAudienceEntriesProcedure(connection) { InnerCommand = { CommandTimeout = 300 } };

                connection.Open();

                // All rows are sent in one procedure call with a 300-second timeout.
                procedure.Execute(customAudienceId, partition, customAudienceListTable);
            }
        }

        public void MoveNewDataToCurrentData(Guid customAudienceId)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new MoveCustomAudienceEntriesNewDataToCurrentDataProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                procedure.Execute(customAudienceId);
            }
        }

        public void DeleteEmptyEntries(Guid customAudienceId)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new DeleteEmptyCustomAudienceEntriesProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                procedure.Execute(customAudienceId);
            }
        }

        public void DeleteEntries(Guid customAudienceId)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new DeleteCustomAudienceEntriesProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                procedure.Execute(customAudienceId);
            }
        }
    }
}
