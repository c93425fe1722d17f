/*
 * Sends a set of custom audience entries to the database in one call. The call carries the
 * audience id, a partition number and a table-valued parameter taken from a
 * CustomAudienceListTable. The constructor declares the three parameters and Execute refills them,
 * so the instance can be reused on its connection.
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
	public class MergeCustomAudienceEntriesProcedure : StrongTypedStoredProcedure
	{
		public const string StoredProcedureName = "[dbo].[MergeCustomAudienceEntries]";
		public const string CustomAudienceIdParameterName = "@CustomAudienceId";
		public const string PartitionParameterName = "@Partition";
		public const string CustomAudienceListParameterName = "@CustomAudienceList";
		public MergeCustomAudienceEntriesProcedure(SqlConnection sqlConnection) : base(StoredProcedureName, sqlConnection)
		{
			InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceIdParameterName, SqlDbType.UniqueIdentifier));
			InnerCommand.Parameters.Add(new SqlParameter(PartitionParameterName, SqlDbType.Int));
			// Structured marks this as a table-valued parameter, so its value must be a table
			// whose shape matches the type the procedure expects.
			InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceListParameterName, SqlDbType.Structured));
		}

		/// <summary>
		/// customAudienceListTable must not be null, since its InnerTable is read. Nothing is read
		/// back, and the affected-row count from ExecuteNonQuery is discarded.
		/// </summary>
		public void Execute(Guid customAudienceId, int partition, CustomAudienceListTable customAudienceListTable)
		{
			InnerCommand.Parameters[CustomAudienceIdParameterName].Value = customAudienceId;
			InnerCommand.Parameters[PartitionParameterName].Value =  partition;
			InnerCommand.Parameters[CustomAudienceListParameterName].Value = customAudienceListTable.InnerTable;
			InnerCommand.ExecuteNonQuery();
		}
	}
}
