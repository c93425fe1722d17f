/*
 * Loads the single custom audience batch that matches an audience id, batch type, schema and sent
 * flag. The constructor declares four typed parameters once, and each Execute call overwrites
 * their values, so one instance can serve several lookups. Result columns are located through the
 * CustomAudienceBatchColumnName names.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Transactions;

using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures;
using Sitecore.CymeVex.DataAccess.SqlServer.UserDefinedTypes;
using Sitecore.CymeVex.DataAccess.SqlServer.Tables;
namespace Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures
{
	public class GetCustomAudienceBatchProcedure : StrongTypedStoredProcedure
	{
		public const string StoredProcedureName = "[dbo].[GetCustomAudienceBatch]";
		public const string CustomAudienceIdParameterName = "@CustomAudienceId";
		public const string BatchTypeParameterName = "@BatchType";
		public const string IsSentParameterName = "@IsSent";
		public const string BatchSchemaParameterName = "@BatchSchema";
		public GetCustomAudienceBatchProcedure(SqlConnection sqlConnection) : base(StoredProcedureName, sqlConnection)
		{
			InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceIdParameterName, SqlDbType.UniqueIdentifier));
			InnerCommand.Parameters.Add(new SqlParameter(BatchTypeParameterName, SqlDbType.TinyInt));
			InnerCommand.Parameters.Add(new SqlParameter(BatchSchemaParameterName, SqlDbType.TinyInt));
			InnerCommand.Parameters.Add(new SqlParameter(IsSentParameterName, SqlDbType.Bit));
		}

		/// <summary>
		/// The enums are cast to byte to fit the TinyInt parameters. If no row comes back,
		/// CustomAudienceBatch.Empty is returned instead of null.
		/// </summary>
		public CustomAudienceBatch Execute(Guid customAudienceId, CustomAudienceBatchType batchType, CustomAudienceBatchSchema batchSchema, bool isSent)
		{
			InnerCommand.Parameters[CustomAudienceIdParameterName].Value =  customAudienceId;
			InnerCommand.Parameters[BatchTypeParameterName].Value = (byte)batchType;
			InnerCommand.Parameters[BatchSchemaParameterName].Value = (byte)batchSchema;
			InnerCommand.Parameters[IsSentParameterName].Value =  isSent;
			// SingleRow means only the first row is read even if the procedure returns more.
			using(var dr = InnerCommand.ExecuteReader(CommandBehavior.SingleRow))
			{
				if (!dr.Read()) {
				    return CustomAudienceBatch.Empty;
				}
				// Type and schema are read with GetByte, so those columns must be tinyint. A NULL
				// in any of the six columns read here makes its typed getter throw.
				return new CustomAudienceBatch(
					dr.GetGuid(dr.GetOrdinal(CustomAudienceBatchColumnName.CustomAudienceId)), 
					(CustomAudienceBatchType)dr.GetByte(dr.GetOrdinal(CustomAudienceBatchColumnName.BatchType)), 
					(CustomAudienceBatchSchema)dr.GetByte(dr.GetOrdinal(CustomAudienceBatchColumnName.BatchSchema))) {
					Id =  dr.GetGuid(dr.GetOrdinal(CustomAudienceBatchColumnName.Id)),
					IsSent =  dr.GetBoolean(dr.GetOrdinal(CustomAudienceBatchColumnName.IsSent)),
					EntriesSent =  dr.GetInt32(dr.GetOrdinal(CustomAudienceBatchColumnName.EntriesSent)),
					};
			}
		}
	}
}
