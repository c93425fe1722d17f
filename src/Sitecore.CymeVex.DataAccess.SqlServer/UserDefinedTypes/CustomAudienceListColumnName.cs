/*
 * Names the columns of a custom audience list as typed values, with five shared instances
 * reachable through static properties. Instances compare by column name, ignoring case under the
 * invariant culture. They convert implicitly to and from string, so they can be passed straight to
 * DataRow accessors that expect a column name. The == and != operators route through Equals.
 * Dictionary keys of this type pair that Equals with the base hash code.
 */
using System;

namespace Sitecore.CymeVex.DataAccess.SqlServer.UserDefinedTypes
{
    [Serializable]
    public class CustomAudienceListColumnName : Tables.StrongTypedDataColumnName, IEquatable<CustomAudienceListColumnName>
    {
        #region Fields

        /// <summary>
        /// Created once per type, so every read of a static property returns the same instance.
        /// </summary>
        private static readonly CustomAudienceListColumnName ContactIdColumnName = new CustomAudienceListColumnName("ContactId");

        private static readonly CustomAudienceListColumnName EmailHashColumnName = new CustomAudienceListColumnName("EmailHash");

        private static readonly CustomAudienceListColumnName PhoneNumberHashColumnName = new CustomAudienceListColumnName("PhoneNumberHash");

        private static readonly CustomAudienceListColumnName FacebookUidColumnName = new CustomAudienceListColumnName("FacebookUid");

        private static readonly CustomAudienceListColumnName FacebookAppIdColumnName = new CustomAudienceListColumnName("FacebookAppId");

        #endregion Fields

        #region Properties

        public static CustomAudienceListColumnName ContactId
        {
            get
            {
                return ContactIdColumnName;
            }
        }

        public static CustomAudienceListColumnName EmailHash
        {
            get
            {
                return EmailHashColumnName;
            }
        }

        public static CustomAudienceListColumnName PhoneNumberHash
        {
            get
            {
                return PhoneNumberHashColumnName;
            }
        }

        public static CustomAudienceListColumnName FacebookUid
        {
            get
            {
                return FacebookUidColumnName;
            }
        }

        public static CustomAudienceListColumnName FacebookAppId
        {
            get
            {
                return FacebookAppIdColumnName;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Public, so the implicit string conversion can create names beyond the five shared ones.
        /// </summary>
        public CustomAudienceListColumnName(string columnName) : base(columnName)
        {
        }

        #endregion Constructors

        #region Type conversion and operators impl.

        /// <summary>
        /// Two nulls are equal and a null is never equal to a non-null. Otherwise Equals decides,
        /// so "emailhash" == EmailHash is true.
        /// </summary>
        public static bool operator ==(CustomAudienceListColumnName left, CustomAudienceListColumnName right)
        {
            if (((object)left) == null)
                // we compare ((object)left) instead of just left because of potential infinite recursion since this method might be called from Equals method
                return (object)right == null;

            return ((object)right != null) && left.Equals(right);
        }

        public static bool operator !=(CustomAudienceListColumnName left, CustomAudienceListColumnName right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Each conversion from a string allocates a new instance rather than reusing a shared one.
        /// </summary>
        public static implicit operator CustomAudienceListColumnName(string columnName)
        {
            return new CustomAudienceListColumnName(columnName);
        }

        /// <summary>
        /// Lets CustomAudienceListRow pass the static names directly to DataRow.Field and SetField,
        /// which take a string column name.
        /// </summary>
        public static implicit operator String(CustomAudienceListColumnName customAudienceListColumn)
        {
            return customAudienceListColumn.ColumnName;
        }

        #endregion Type conversion and operators impl.

        #region Object member impl.

        public bool Equals(CustomAudienceListColumnName other)
        {
            // This calls the overloaded == operator, which returns false for a null right side
            // without calling Equals again.
            if (other == null)
                return false;

            // Fast path for the shared instances, whose names are the same interned literals.
            if (Object.ReferenceEquals(ColumnName, other.ColumnName))
                return true;

            // Compares with invariant culture and ignores case, so "FacebookUid" and "FACEBOOKUID"
            // are equal.
            return String.Compare(ColumnName, other.ColumnName, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public override bool Equals(object obj)
        {
            // Any object of another type, including a plain string, fails the as-cast and compares
            // unequal.
            return this.Equals(obj as CustomAudienceListColumnName);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion Object member impl.
    }
}
