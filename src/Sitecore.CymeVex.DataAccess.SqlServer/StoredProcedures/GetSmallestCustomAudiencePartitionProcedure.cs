/*
 * Asks the database for the smallest custom audience partition number through a parameterless
 * stored procedure.
 */
using System;
using System.Data.SqlClient;
using System.Transactions;

using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures;
using Sitecore.CymeVex.DataAccess.SqlServer.UserDefinedTypes;
using Sitecore.CymeVex.DataAccess.SqlServer.Tables;
namespace Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures
{
	public class GetSmallestCustomAudiencePartitionProcedure : StrongTypedStoredProcedure
	{
		public const string StoredProcedureName = "[dbo].[GetSmallestCustomAudiencePartition]";
		public GetSmallestCustomAudiencePartitionProcedure(SqlConnection sqlConnection) : base(StoredProcedureName, sqlConnection)
		{
		}

		/// <summary>
		/// Both valueless outcomes become null: ExecuteScalar returns null when there is no row and
		/// DBNull when the value is NULL. Any non-int scalar throws at the cast.
		/// </summary>
		public int? Execute()
		{
			var result = InnerCommand.ExecuteScalar();
			if (result == null) return null;
			if (result is DBNull) return null;
			return (int)result;
		}
	}
}
