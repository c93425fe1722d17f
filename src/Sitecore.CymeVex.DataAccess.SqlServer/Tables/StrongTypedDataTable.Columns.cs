using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables
{
    public abstract partial class StrongTypedDataTable<TDataColumnName, TDataRow>
    {
        /// <summary>
        /// Column types come from columns.
        /// </summary>
        protected StrongTypedDataTable(IDictionary<TDataColumnName, Type> columns, TDataColumnName[] createColumnNames)
        {
            this.InnerTable = new DataTable();
            // Columns are added in createColumnNames order. Entries of columns not named there are
            // ignored, and a name missing from columns throws KeyNotFoundException.
            this.InnerTable.Columns.AddRange(
                (from columnName in createColumnNames select new DataColumn(columnName.ColumnName, columns[columnName])).ToArray());
        }
    }
}
