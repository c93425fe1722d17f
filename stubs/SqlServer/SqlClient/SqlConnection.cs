// Stand-in for System.Data.SqlClient: a connection to the in-memory SQL Server engine.
namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        public SqlConnection(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        internal string ConnectionString { get; private set; }

        internal bool IsOpen { get; private set; }

        /// <summary>
        /// Open only sets a flag, and calling it twice does not throw, unlike SqlConnection.
        /// </summary>
        public void Open()
        {
            this.IsOpen = true;
        }

        public SqlCommand CreateCommand()
        {
            return new SqlCommand(this);
        }

        public void Dispose()
        {
            this.IsOpen = false;
        }
    }
}
