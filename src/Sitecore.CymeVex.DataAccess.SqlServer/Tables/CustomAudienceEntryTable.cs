/*
 * Gives a typed in-memory table for rows bound to [dbo].[CustomAudienceEntry]. A fixed map of
 * column names to .NET types is handed to the generic base, which builds the DataTable columns
 * from it. Each inner DataRow is wrapped as a CustomAudienceEntryRow whenever a row is added or
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables
{
    [Serializable]
    public class CustomAudienceEntryTable : StrongTypedDataTable<CustomAudienceEntryColumnName, CustomAudienceEntryRow>
    {
        #region Constants

        /// <summary>
        /// Bracketed, schema-qualified name assigned to InnerTable.TableName by both constructors.
        /// </summary>
        protected const string CustomAudienceEntryTableName = "[dbo].[CustomAudienceEntry]";

        #endregion Constants

        #region Fields

        /// <summary>
        /// Shared by every instance. Id, CustomAudienceId and ContactId are Guid, Partition is
        /// Int32, and every hash, uid and app-id column is String.
        /// </summary>
        protected static readonly IDictionary<CustomAudienceEntryColumnName, Type> Columns = new Dictionary<CustomAudienceEntryColumnName, Type>
        {
            { CustomAudienceEntryColumnName.Id, typeof(Guid) },
            { CustomAudienceEntryColumnName.Partition, typeof(Int32) },
            { CustomAudienceEntryColumnName.CustomAudienceId, typeof(Guid) },
            { CustomAudienceEntryColumnName.ContactId, typeof(Guid) },
            { CustomAudienceEntryColumnName.CurrentEmailHash, typeof(String) },
            { CustomAudienceEntryColumnName.CurrentPhoneNumberHash, typeof(String) },
            { CustomAudienceEntryColumnName.CurrentFacebookUid, typeof(String) },
            { CustomAudienceEntryColumnName.CurrentFacebookAppId, typeof(String) },
            { CustomAudienceEntryColumnName.NewEmailHash, typeof(String) },
            { CustomAudienceEntryColumnName.NewPhoneNumberHash, typeof(String) },
            { CustomAudienceEntryColumnName.NewFacebookUid, typeof(String) },
            { CustomAudienceEntryColumnName.NewFacebookAppId, typeof(String) }
        };

        #endregion Fields

        #region Constructors

        public CustomAudienceEntryTable() : base(CustomAudienceEntryTableName, Columns)
        {
        }

        /// <summary>
        /// Passes the given column names to the base overload that takes them, alongside the full
        /// column map and the table name.
        /// </summary>
        public CustomAudienceEntryTable(params CustomAudienceEntryColumnName[] columnNames)
            : base(CustomAudienceEntryTableName, Columns, columnNames)
        {
        }

        #endregion Constructors

        /// <summary>
        /// Called by the base in AddRow and for each row during enumeration, so a fresh wrapper is
        /// made every time.
        /// </summary>
        protected override CustomAudienceEntryRow CreateStrongTypedDataRow(DataRow innerDataRow)
        {
            return new CustomAudienceEntryRow(innerDataRow);
        }
    }
}
