/*
 * Counts the batches of one custom audience that have, or have not, been sent. It does this by
 * running a stored procedure with two parameters and returning its scalar result. The parameters
 * are declared once and refilled on each call.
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
	public class GetCustomAudienceBatchesCountProcedure : StrongTypedStoredProcedure
	{
		public const string StoredProcedureName = "[dbo].[GetCustomAudienceBatchesCount]";
		public const string CustomAudienceIdParameterName = "@CustomAudienceId";
		public const string IsSentParameterName = "@IsSent";
		public GetCustomAudienceBatchesCountProcedure(SqlConnection sqlConnection) : base(StoredProcedureName, sqlConnection)
		{
			InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceIdParameterName, SqlDbType.UniqueIdentifier));
			InnerCommand.Parameters.Add(new SqlParameter(IsSentParameterName, SqlDbType.Bit));
		}

		/// <summary>
		/// The direct int cast needs the first column of the first row to be an int. No row (null)
		/// or a NULL value (DBNull) throws here instead of counting as zero.
		/// </summary>
		public int Execute(Guid customAudienceId, bool isSent)
		{
			InnerCommand.Parameters[CustomAudienceIdParameterName].Value =  customAudienceId;
			InnerCommand.Parameters[IsSentParameterName].Value =  isSent;
			return (int)InnerCommand.ExecuteScalar();
		}
	}
}
