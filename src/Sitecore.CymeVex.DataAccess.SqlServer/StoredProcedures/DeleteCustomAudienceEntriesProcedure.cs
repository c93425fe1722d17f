/*
 * Runs the stored procedure that deletes a custom audience's entries, taking only the audience id.
 */
namespace Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures
{
    using System;
    using System.Data;
    using System.Data.SqlClient;

    public class DeleteCustomAudienceEntriesProcedure : StrongTypedStoredProcedure
    {
        public const string StoredProcedureName = "[dbo].[DeleteCustomAudienceEntries]";
        public const string CustomAudienceIdParameterName = "@CustomAudienceId";

        public DeleteCustomAudienceEntriesProcedure(SqlConnection sqlConnection)
            : base(StoredProcedureName, sqlConnection)
        {
            InnerCommand.Parameters.Add(new SqlParameter(CustomAudienceIdParameterName, SqlDbType.UniqueIdentifier));
        }

        /// <summary>
        /// The parameter is set on each call and executed as a non-query on the connection the
        /// caller has opened; no result is read.
        /// </summary>
        public void Execute(Guid customAudienceId)
        {
            InnerCommand.Parameters[CustomAudienceIdParameterName].Value = customAudienceId;

            InnerCommand.ExecuteNonQuery();
        }
    }
}
