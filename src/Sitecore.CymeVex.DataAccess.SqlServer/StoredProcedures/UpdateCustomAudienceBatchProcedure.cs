/*
 * Writes the sent state of one batch, identified by its id: a sent flag and the number of entries
 * sent. These mirror the IsSent and EntriesSent columns that GetCustomAudienceBatchProcedure reads
 * back.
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
	public class UpdateCustomAudienceBatchProcedure : StrongTypedStoredProcedure
	{
		public const string StoredProcedureName = "[dbo].[UpdateCustomAudienceBatch]";
		public const string BatchIdParameterName = "@BatchId";
		public const string IsSentParameterName = "@IsSent";
		public const string EntriesSentParameterName = "@EntriesSent";
		public UpdateCustomAudienceBatchProcedure(SqlConnection sqlConnection) : base(StoredProcedureName, sqlConnection)
		{
			InnerCommand.Parameters.Add(new SqlParameter(BatchIdParameterName, SqlDbType.UniqueIdentifier));
			InnerCommand.Parameters.Add(new SqlParameter(IsSentParameterName, SqlDbType.Bit));
			InnerCommand.Parameters.Add(new SqlParameter(EntriesSentParameterName, SqlDbType.Int));
		}

		/// <summary>
		/// All three values are overwritten on each call, so nothing from an earlier call carries
		/// over. entriesSent is not range-checked, and no result is read back.
		/// </summary>
		public void Execute(Guid batchId, bool isSent, int entriesSent)
		{
			InnerCommand.Parameters[BatchIdParameterName].Value =  batchId;
			InnerCommand.Parameters[IsSentParameterName].Value =  isSent;
			InnerCommand.Parameters[EntriesSentParameterName].Value =  entriesSent;
			InnerCommand.ExecuteNonQuery();
		}
	}
}
