/*
 * Base for the stored procedure wrappers: it creates a stored-procedure command on the caller's
 * connection without opening it, and subclasses add their parameters to InnerCommand.
 */
namespace Sitecore.CymeVex.DataAccess.SqlServer.StoredProcedures
{
    using System.Data;
    using System.Data.SqlClient;

    public abstract class StrongTypedStoredProcedure
    {
        public const string ReturnValueParameterName = "@ReturnVal";

        protected StrongTypedStoredProcedure(string storedProcedureName, SqlConnection sqlConnection)
        {
            InnerCommand = sqlConnection.CreateCommand();
            InnerCommand.CommandType = CommandType.StoredProcedure;
            InnerCommand.CommandText = storedProcedureName;
        }

        public SqlCommand InnerCommand { get; private set; }
    }
}
