/*
 * Generic base that wraps a System.Data.DataTable and exposes its rows as typed wrapper objects.
 * Constructors build InnerTable's columns from a name-to-type map and may also set the table name.
 * Subclasses supply the wrapper through CreateStrongTypedDataRow, which both AddRow and
 * enumeration call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables
{
    [Serializable]
    public abstract partial class StrongTypedDataTable<TDataColumnName, TDataRow> : IEnumerable<TDataRow>
        where TDataColumnName : StrongTypedDataColumnName
        where TDataRow : StrongTypedDataRow
    {
        protected abstract TDataRow CreateStrongTypedDataRow(DataRow innerDataRow);

        /// <summary>
        /// Each key's ColumnName becomes a DataColumn name and the paired Type its DataType, so the
        /// same ColumnName appearing twice makes AddRange throw.
        /// </summary>
        protected StrongTypedDataTable(IDictionary<TDataColumnName, Type> columns)
        {
            this.InnerTable = new DataTable();
            this.InnerTable.Columns.AddRange(
                (from column in columns select new DataColumn(column.Key.ColumnName, column.Value)).ToArray());
        }

        protected StrongTypedDataTable(string tableName, IDictionary<TDataColumnName, Type> columns)
            : this(columns)
        {
            this.InnerTable.TableName = tableName;
        }

        protected StrongTypedDataTable(string tableName, IDictionary<TDataColumnName, Type> columns, params TDataColumnName[] createColumnNames)
            : this(columns, createColumnNames)
        {
            this.InnerTable.TableName = tableName;
        }

        public DataTable InnerTable { get; private set; }

        /// <summary>
        /// The callback fills the detached row before it is added, so column constraints see the
        /// filled values. If the callback throws, nothing is added to Rows.
        /// </summary>
        public TDataRow AddRow(Action<TDataRow> fillRowAction)
        {
            var row = this.CreateStrongTypedDataRow(this.InnerTable.NewRow());
            fillRowAction(row);
            this.InnerTable.Rows.Add(row.InnerDataRow);

            return row;
        }

        /// <summary>
        /// Non-generic enumeration delegates to the typed enumerator below.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<TDataRow> GetEnumerator()
        {
            // Rows are wrapped lazily as the enumerator advances, giving a new wrapper per row on
            // each pass.
            return this.InnerTable.AsEnumerable().Select(this.CreateStrongTypedDataRow).GetEnumerator();
        }
    }
}
