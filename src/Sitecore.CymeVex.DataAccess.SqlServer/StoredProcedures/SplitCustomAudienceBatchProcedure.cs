/*
 * Runs one stored procedure with a batch id and an integer batch size and reads no result. The
 * parameters are declared once in the constructor and refilled on every call.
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
	public class SplitCustomAudienceBatchProcedure : StrongTypedStoredProcedure
	{
		public const string StoredProcedureName = "[dbo].[SplitCustomAudienceBatch]";
		public const string BatchIdParameterName = "@BatchId";
		public const string BatchSizeParameterName = "@BatchSize";
		public SplitCustomAudienceBatchProcedure(SqlConnection sqlConnection) : base(StoredProcedureName, sqlConnection)
		{
			InnerCommand.Parameters.Add(new SqlParameter(BatchIdParameterName, SqlDbType.UniqueIdentifier));
			InnerCommand.Parameters.Add(new SqlParameter(BatchSizeParameterName, SqlDbType.Int));
		}

		/// <summary>
		/// The size is not validated here, so zero or negative values reach the procedure
		/// unchanged. The affected-row count is discarded.
		/// </summary>
		public void Execute(Guid batchId, int batchSize)
		{
			InnerCommand.Parameters[BatchIdParameterName].Value =  batchId;
			InnerCommand.Parameters[BatchSizeParameterName].Value =  batchSize;
			InnerCommand.ExecuteNonQuery();
		}
	}
}
