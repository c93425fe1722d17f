/*
 * Builds an in-memory table with the five custom audience list columns and hands out its rows as
 * CustomAudienceListRow wrappers. No table name is set on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Sitecore.CymeVex.DataAccess.SqlServer.UserDefinedTypes
{
    [Serializable]
    public class CustomAudienceListTable : Tables.StrongTypedDataTable<CustomAudienceListColumnName, CustomAudienceListRow>
    {
        #region Fields

        /// <summary>
        /// Column map shared by all instances: ContactId is Guid and the other four columns are
        /// String. The keys' names become the DataColumn names that the row properties read.
        /// </summary>
        protected static readonly IDictionary<CustomAudienceListColumnName, Type> Columns = new Dictionary<CustomAudienceListColumnName, Type>
        {
            { CustomAudienceListColumnName.ContactId, typeof(Guid) },
            { CustomAudienceListColumnName.EmailHash, typeof(String) },
            { CustomAudienceListColumnName.PhoneNumberHash, typeof(String) },
            { CustomAudienceListColumnName.FacebookUid, typeof(String) },
            { CustomAudienceListColumnName.FacebookAppId, typeof(String) }
        };

        #endregion Fields

        #region Constructors

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CustomAudienceListTable() : base(Columns)
        {
        }

        #endregion Constructors

        #region Methods impl.

        /// <summary>
        /// Called by the base in AddRow and at each enumeration step.
        /// </summary>
        protected override CustomAudienceListRow CreateStrongTypedDataRow(DataRow innerDataRow)
        {
            return new CustomAudienceListRow(innerDataRow);
        }

        #endregion Methods impl.
    }
}
