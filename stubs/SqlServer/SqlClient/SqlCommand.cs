// Stand-in for System.Data.SqlClient: a command, executed by the in-memory SQL Server engine.
namespace System.Data.SqlClient
{
    using System.Collections.Generic;
    using global::SqlServer.Engine;

    public sealed class SqlCommand
    {
        private readonly SqlConnection connection;

        internal SqlCommand(SqlConnection connection)
        {
            this.connection = connection;
            this.CommandTimeout = 30;
            this.Parameters = new SqlParameterCollection();
        }

        public CommandType CommandType { get; set; }

        public string CommandText { get; set; }

        public int CommandTimeout { get; set; }

        public SqlParameterCollection Parameters { get; private set; }

        /// <summary>
        /// This always returns -1, even after a text delete, unlike SqlCommand, which returns the
        /// number of rows affected by such statements.
        /// </summary>
        public int ExecuteNonQuery()
        {
            this.Execute();
            return -1;
        }

        public object ExecuteScalar()
        {
            var table = this.Execute();
            return table != null && table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return (this.Execute() ?? new DataTable()).CreateDataReader();
        }

        private DataTable Execute()
        {
            if (!this.connection.IsOpen)
            {
                throw new InvalidOperationException("The command requires an open connection.");
            }

            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var parameter in this.Parameters.Items)
            {
                if (parameter.Direction != ParameterDirection.ReturnValue)
                {
                    // A null Value is passed as DBNull here, while SqlClient treats a null input
                    // parameter as not supplied.
                    values[parameter.ParameterName] = parameter.Value == null || parameter.Value is DBNull ? DBNull.Value
                        : parameter.SqlDbType == SqlDbType.TinyInt ? Convert.ToByte(parameter.Value)
                        : parameter.SqlDbType == SqlDbType.Bit ? Convert.ToBoolean(parameter.Value)
                        : parameter.SqlDbType == SqlDbType.Int ? Convert.ToInt32(parameter.Value)
                        : parameter.Value;
                }
            }

            var result = SqlEngine.Execute(this.connection.ConnectionString, this.CommandType, this.CommandText, values);
            foreach (var parameter in this.Parameters.Items)
            {
                if (parameter.Direction == ParameterDirection.ReturnValue)
                {
                    parameter.Value = result.ReturnValue;
                }
                else if (parameter.Direction != ParameterDirection.Input)
                {
                    parameter.Value = values[parameter.ParameterName];
                }
            }

            return result.Table;
        }
    }
}
