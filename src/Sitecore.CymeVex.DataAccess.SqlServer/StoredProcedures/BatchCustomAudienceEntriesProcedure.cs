/*
 * Wraps the stored procedures that group a custom audience's entries into a batch, picking one of
 * six procedure names by batch type and schema. The constructor prepares every parameter,
 * including the fixed type and schema values, an output batch id and the return value. Execute
 * fills in the audience and partition, runs the procedure and reads both outputs back.
 */
namespace Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using Sitecore.CymeVex.Domain.Model;

    public class BatchCustomAudienceEntriesProcedure : StrongTypedStoredProcedure
    {
        public const string BatchIdParameterName = "@BatchId";
        public const string CustomAudienceIdParameterName = "@CustomAudienceId";
        public const string PartitionParameterName = "@Partition";

        public const string BatchTypeParameterName = "@BatchType";
        public const string BatchSchemaParameterName = "@BatchSchema";

        /// <summary>
        /// Lookup is by type first, then schema: DeltaMinus with PhoneNumbers selects the
        /// DeltaMinus PhoneNumbers procedure. A pair missing from these tables throws
        /// KeyNotFoundException while the base constructor argument is evaluated.
        /// </summary>
        protected static readonly IDictionary<CustomAudienceBatchType, IDictionary<CustomAudienceBatchSchema, string>> StoredProcedureNames = new Dictionary<CustomAudienceBatchType, IDictionary<CustomAudienceBatchSchema, string>>
        {
            {
                CustomAudienceBatchType.DeltaPlus, new Dictionary<CustomAudienceBatchSchema, string>
                {
                    {CustomAudienceBatchSchema.Emails, "[dbo].[BatchCustomAudienceEntriesWithDeltaPlusEmails]" },
                    {CustomAudienceBatchSchema.PhoneNumbers, "[dbo].[BatchCustomAudienceEntriesWithDeltaPlusPhoneNumbers]" },
                    {CustomAudienceBatchSchema.FacebookUids, "[dbo].[BatchCustomAudienceEntriesWithDeltaPlusFacebookUids]" }
                }
            },
            {
                CustomAudienceBatchType.DeltaMinus, new Dictionary<CustomAudienceBatchSchema, string>
                {
                    {CustomAudienceBatchSchema.Emails, "[dbo].[BatchCustomAudienceEntriesWithDeltaMinusEmails]" },
                    {CustomAudienceBatchSchema.PhoneNumbers, "[dbo].[BatchCustomAudienceEntriesWithDeltaMinusPhoneNumbers]" },
                    {CustomAudienceBatchSchema.FacebookUids, "[dbo].[BatchCustomAudienceEntriesWithDeltaMinusFacebookUids]" }
                }
            }
        };

        public BatchCustomAudienceEntriesProcedure(CustomAudienceBatchType batchType, CustomAudienceBatchSchema batchSchema, SqlConnection sqlConnection)
            : base(StoredProcedureNames[batchType][batchSchema], sqlConnection)
        {
            InnerCommand.Parameters.Add(new SqlParameter(BatchIdParameterName, SqlDbType.UniqueIdentifier)
            {
                Direction = ParameterDirection.Output
            });

            InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceIdParameterName, SqlDbType.UniqueIdentifier));
            
            InnerCommand.Parameters.Add(new SqlParameter(PartitionParameterName, SqlDbType.Int));

            InnerCommand.Parameters.Add(new SqlParameter(BatchTypeParameterName, SqlDbType.TinyInt));
            // The enum values are also sent as TinyInt, cast to byte, besides being encoded in the
            // procedure name.
            InnerCommand.Parameters[BatchTypeParameterName].Value = (byte)batchType;

            InnerCommand.Parameters.Add(new SqlParameter(BatchSchemaParameterName, SqlDbType.TinyInt));
            InnerCommand.Parameters[BatchSchemaParameterName].Value = (byte) batchSchema;
            
            InnerCommand.Parameters.Add(new SqlParameter(ReturnValueParameterName, SqlDbType.Int)
            {
                Direction = ParameterDirection.ReturnValue
            });
        }

        public int Execute(Guid customAudienceId, int partition, out Guid? batchId)
        {
            InnerCommand.Parameters[CustomAudienceIdParameterName].Value = customAudienceId;
            InnerCommand.Parameters[PartitionParameterName].Value = partition;

            // Values are set on each call, so one instance can be run again with another audience
            // or partition.
            InnerCommand.ExecuteNonQuery();

            // A DBNull output means no batch was created and becomes null; otherwise the value is
            // unboxed as a Guid.
            batchId = !(InnerCommand.Parameters[BatchIdParameterName].Value is DBNull) ? (Guid?)InnerCommand.Parameters[BatchIdParameterName].Value : null;

            // The procedure's return value is passed back as an int; the batch repository compares
            // it with the batch size to decide whether to split.
            return (int)InnerCommand.Parameters[ReturnValueParameterName].Value;
        }
    }
}
