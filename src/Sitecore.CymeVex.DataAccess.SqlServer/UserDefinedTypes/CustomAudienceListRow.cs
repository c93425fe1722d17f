/*
 * Typed view over one DataRow of a custom audience list table, exposing each of its five columns
 * as a property. Every getter and setter reads or writes the wrapped row directly through
 * DataRow.Field and SetField, passing a static column name that converts implicitly to its string.
 * No value is cached in the wrapper, so changes made through InnerDataRow show up at once.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;

namespace Sitecore.CymeVex.DataAccess.SqlServer.UserDefinedTypes
{
    [Serializable]
    public class CustomAudienceListRow : Tables.StrongTypedDataRow
    {
        /// <summary>
        /// Internal, so callers outside the assembly get rows through CustomAudienceListTable,
        /// which builds them in CreateStrongTypedDataRow.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        internal CustomAudienceListRow(DataRow innerDataRow)
            : base(innerDataRow)
        {
        }

        public Guid ContactId
        {
            get
            {
                // Field<Guid> throws InvalidCastException when the cell holds DBNull, so read
                // ContactId only after it has been set.
                return this.InnerDataRow.Field<Guid>(CustomAudienceListColumnName.ContactId);
            }

            set
            {
                this.InnerDataRow.SetField(CustomAudienceListColumnName.ContactId, value);
            }
        }

        public String EmailHash
        {
            get
            {
                // For String columns, Field returns null for a DBNull cell instead of throwing.
                return this.InnerDataRow.Field<String>(CustomAudienceListColumnName.EmailHash);
            }

            set
            {
                // SetField stores a null value as DBNull.Value.
                this.InnerDataRow.SetField(CustomAudienceListColumnName.EmailHash, value);
            }
        }

        public String PhoneNumberHash
        {
            get
            {
                return this.InnerDataRow.Field<String>(CustomAudienceListColumnName.PhoneNumberHash);
            }

            set
            {
                this.InnerDataRow.SetField(CustomAudienceListColumnName.PhoneNumberHash, value);
            }
        }

        public String FacebookUid
        {
            get
            {
                return this.InnerDataRow.Field<String>(CustomAudienceListColumnName.FacebookUid);
            }

            set
            {
                this.InnerDataRow.SetField(CustomAudienceListColumnName.FacebookUid, value);
            }
        }

        public String FacebookAppId
        {
            get
            {
                return this.InnerDataRow.Field<String>(CustomAudienceListColumnName.FacebookAppId);
            }

            set
            {
                this.InnerDataRow.SetField(CustomAudienceListColumnName.FacebookAppId, value);
            }
        }
    }
}
