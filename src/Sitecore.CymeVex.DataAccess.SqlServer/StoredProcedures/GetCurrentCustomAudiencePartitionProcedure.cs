/*
 * Reads the partition already stored for a custom audience through one stored procedure, returning
 * null when it has none.
 */
namespace Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class GetCurrentCustomAudiencePartitionProcedure : StrongTypedStoredProcedure
    {
        public const string StoredProcedureName = "[dbo].[GetCurrentCustomAudiencePartition]";
        public const string CustomAudienceIdParameterName = "@CustomAudienceId";

        public GetCurrentCustomAudiencePartitionProcedure(SqlConnection sqlConnection)
            : base(StoredProcedureName, sqlConnection)
        {
            InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceIdParameterName, SqlDbType.UniqueIdentifier));
        }

        public int? Execute(Guid customAudienceId)
        {
            InnerCommand.Parameters[CustomAudienceIdParameterName].Value = customAudienceId;

            var result = InnerCommand.ExecuteScalar();

            // ExecuteScalar gives null when no row comes back and DBNull when the first column is
            // null; both become null, which the resolver treats as unassigned. Any other value
            // must be a boxed int for the cast to succeed.
            return result != null && !(result is DBNull) ? (int?) result : null;
        }
    }
}
