// Stand-in for System.Data.SqlClient: bulk copy of a DataTable into the in-memory SQL Server engine.
namespace System.Data.SqlClient
{
    using System.Collections.Generic;
    using global::SqlServer.Engine;

    public sealed class SqlBulkCopy : IDisposable
    {
        private readonly string connectionString;

        public SqlBulkCopy(string connectionString)
        {
            this.connectionString = connectionString;
            this.ColumnMappings = new SqlBulkCopyColumnMappingCollection();
        }

        public string DestinationTableName { get; set; }

        public SqlBulkCopyColumnMappingCollection ColumnMappings { get; private set; }

        /// <summary>
        /// This is stored but never applied, and it starts at 0 here, whereas SqlBulkCopy defaults
        /// to 30 seconds and enforces the limit.
        /// </summary>
        public int BulkCopyTimeout { get; set; }

        public void WriteToServer(DataTable table)
        {
            SqlEngine.BulkCopy(this.connectionString, this.DestinationTableName, table, this.ColumnMappings.Items);
        }

        public void Close()
        {
        }

        void IDisposable.Dispose()
        {
        }
    }

    public sealed class SqlBulkCopyColumnMappingCollection
    {
        internal readonly List<KeyValuePair<string, string>> Items = new List<KeyValuePair<string, string>>();

        public void Add(string sourceColumn, string destinationColumn)
        {
            this.Items.Add(new KeyValuePair<string, string>(sourceColumn, destinationColumn));
        }
    }
}
