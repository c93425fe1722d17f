/*
 * Maps each custom audience to a database partition number and keeps the answer in a process-wide
 * cache, so the database is asked once per audience while the cache holds it. An audience's stored
 * partition is preferred. If there is none, the smallest partition is used when partitioning is
 * enabled in settings, and partition 1 otherwise.
 */
namespace Sitecore.CymeVex.DataAccess.SqlServer.Scaling
{
    using System;
    using System.Collections.Concurrent;
    using System.Configuration;
    using System.Data.SqlClient;
    using Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures;
    using Sitecore.CymeVex.Infrastructure;
    using Sitecore.CymeVex.Infrastructure.Configuration.Model;
    using Sitecore.CymeVex.Infrastructure.Scalability;

    public class CustomAudiencePartitionResolver : ICustomAudiencePartitionResolver
    {
        /// <summary>
        /// Static, so every instance shares the cache; nothing in this class removes entries, so a
        /// partition stays fixed for an audience for the life of the process.
        /// </summary>
        protected static readonly ConcurrentDictionary<Guid, int> Partitions = new ConcurrentDictionary<Guid, int>();
        public const int DefaultPartition = 1;
        private static readonly object syncRoot = new object();
        public CustomAudiencePartitionResolver(IEnvironmentSetup environmentSetup)
        {
            ConnectionStringSettings = ConfigurationManager.ConnectionStrings[environmentSetup.CymeVexDatabaseConnectionStringName];
        }

        protected ConnectionStringSettings ConnectionStringSettings { get; private set; }

        public int Resolve(Guid customAudienceId)
        {
            // The single static lock makes the check, the database lookups and the add one step,
            // so concurrent callers for the same audience get the same number; it also serializes
            // resolutions for different audiences, including their database calls.
            lock (syncRoot)
            {
                if (Partitions.ContainsKey(customAudienceId))
                {
                    return Partitions[customAudienceId];
                }

                // Try to get the current partition for the given custom audience
                var partition = GetCurrentPartition(customAudienceId);

                // If the partition has not been determined yet and database partitioning is enabled
                if (!partition.HasValue && ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().DataAccessSqlServerPartitioningEnabled)
                {
                    // Try to get the smallest database partition
                    partition = GetSmallestPartition();
                }

                // If the partition has not been determined yet
                if (!partition.HasValue)
                {
                    // Assign the default partition
                    partition = DefaultPartition;
                }

                // Save the partition assigned to the custom audience into memory
                Partitions.TryAdd(customAudienceId, partition.Value);

                // Example: no stored partition and partitioning disabled gives 1; partitioning
                // enabled but no smallest partition found also gives 1.
                return partition.Value;
            }
        }

        protected int? GetCurrentPartition(Guid customAudienceId)
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new GetCurrentCustomAudiencePartitionProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                return procedure.Execute(customAudienceId);
            }
        }

        protected int? GetSmallestPartition()
        {
            using (var connection = new SqlConnection(ConnectionStringSettings.ConnectionString))
            {
                var procedure = new GetSmallestCustomAudiencePartitionProcedure(connection) { InnerCommand = { CommandTimeout = 120 } };

                connection.Open();

                return procedure.Execute();
            }
        }
    }
}
