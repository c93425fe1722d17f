// Stand-in for System.Data.SqlClient: command parameters.
namespace System.Data.SqlClient
{
    using System.Collections.Generic;

    public sealed class SqlParameter
    {
        public SqlParameter(string parameterName, SqlDbType dbType)
        {
            this.ParameterName = parameterName;
            this.SqlDbType = dbType;
            this.Direction = ParameterDirection.Input;
        }

        /// <summary>
        /// The name can only be set through the constructor here, while SqlParameter also lets
        /// callers set ParameterName later.
        /// </summary>
        internal string ParameterName { get; private set; }

        internal SqlDbType SqlDbType { get; private set; }

        public ParameterDirection Direction { get; set; }

        public object Value { get; set; }
    }

    public sealed class SqlParameterCollection
    {
        internal readonly List<SqlParameter> Items = new List<SqlParameter>();

        public SqlParameter this[string parameterName]
        {
            get
            {
                var parameter = this.Items.Find(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                {
                    throw new IndexOutOfRangeException("An SqlParameter with ParameterName '" + parameterName + "' is not contained by this SqlParameterCollection.");
                }

                return parameter;
            }
        }

        public SqlParameter Add(SqlParameter value)
        {
            this.Items.Add(value);
            return value;
        }
    }
}
