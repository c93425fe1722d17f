/*
 * Runs one stored procedure for a single custom audience id and reads no result. The constructor
 * declares the parameter and Execute fills it, so one instance can be called repeatedly.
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
	public class MoveCustomAudienceEntriesNewDataToCurrentDataProcedure : StrongTypedStoredProcedure
	{
		public const string StoredProcedureName = "[dbo].[MoveCustomAudienceEntriesNewDataToCurrentData]";
		public const string CustomAudienceIdParameterName = "@CustomAudienceId";
		public MoveCustomAudienceEntriesNewDataToCurrentDataProcedure(SqlConnection sqlConnection) : base(StoredProcedureName, sqlConnection)
		{
			InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceIdParameterName, SqlDbType.UniqueIdentifier));
		}

		/// <summary>
		/// The affected-row count is dropped, so a call that changes no rows looks the same to the
		/// caller as one that changes many.
		/// </summary>
		public void Execute(Guid customAudienceId)
		{
			InnerCommand.Parameters[CustomAudienceIdParameterName].Value =  customAudienceId;
			InnerCommand.ExecuteNonQuery();
		}
	}
}
