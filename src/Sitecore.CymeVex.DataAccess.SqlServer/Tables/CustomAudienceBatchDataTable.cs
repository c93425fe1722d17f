using System;
using System.Diagnostics.Contracts;
using System.Data.Common;
 
namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables {
	/// <summary>
	/// Column name class is a strongly typed representation of the column names of the table CustomAudienceBatch.
	/// </summary>
	[Serializable]
	public class CustomAudienceBatchColumnName : StrongTypedDataColumnName, IEquatable< CustomAudienceBatchColumnName > {
		/// <summary>
		/// Id
		/// </summary>
		private static readonly CustomAudienceBatchColumnName IdColumnName = new CustomAudienceBatchColumnName("Id");
		/// <summary>
		/// Partition
		/// </summary>
		private static readonly CustomAudienceBatchColumnName PartitionColumnName = new CustomAudienceBatchColumnName("Partition");
		/// <summary>
		/// CustomAudienceId
		/// </summary>
		private static readonly CustomAudienceBatchColumnName CustomAudienceIdColumnName = new CustomAudienceBatchColumnName("CustomAudienceId");
		/// <summary>
		/// BatchType
		/// </summary>
		private static readonly CustomAudienceBatchColumnName BatchTypeColumnName = new CustomAudienceBatchColumnName("BatchType");
		/// <summary>
		/// BatchSchema
		/// </summary>
		private static readonly CustomAudienceBatchColumnName BatchSchemaColumnName = new CustomAudienceBatchColumnName("BatchSchema");
		/// <summary>
		/// IsSent
		/// </summary>
		private static readonly CustomAudienceBatchColumnName IsSentColumnName = new CustomAudienceBatchColumnName("IsSent");
		/// <summary>
		/// EntriesSent
		/// </summary>
		private static readonly CustomAudienceBatchColumnName EntriesSentColumnName = new CustomAudienceBatchColumnName("EntriesSent");
		/// <summary>
		/// Class Constructor.
		/// </summary>
		/// <param name="columnName">Column Name</param>
		public CustomAudienceBatchColumnName(string columnName) : base(columnName) {
		}

		/// <summary>
		///Gets a CustomAudienceBatchColumnName instance representing the Id column.
		 /// </summary>
		public static CustomAudienceBatchColumnName Id {
			// Each getter returns one shared static instance, so reading the same column twice
			// gives the same object.
			get { return IdColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceBatchColumnName instance representing the Partition column.
		 /// </summary>
		public static CustomAudienceBatchColumnName Partition {
			get { return PartitionColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceBatchColumnName instance representing the CustomAudienceId column.
		 /// </summary>
		public static CustomAudienceBatchColumnName CustomAudienceId {
			get { return CustomAudienceIdColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceBatchColumnName instance representing the BatchType column.
		 /// </summary>
		public static CustomAudienceBatchColumnName BatchType {
			get { return BatchTypeColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceBatchColumnName instance representing the BatchSchema column.
		 /// </summary>
		public static CustomAudienceBatchColumnName BatchSchema {
			get { return BatchSchemaColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceBatchColumnName instance representing the IsSent column.
		 /// </summary>
		public static CustomAudienceBatchColumnName IsSent {
			get { return IsSentColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceBatchColumnName instance representing the EntriesSent column.
		 /// </summary>
		public static CustomAudienceBatchColumnName EntriesSent {
			get { return EntriesSentColumnName; }
		}

		/// <summary>
		/// Compares two instances of CustomAudienceBatchColumnName to see if they are equal to each other.
		/// </summary>
		/// <param name="left">CustomAudienceBatchColumnName</param>
		/// <param name="right">CustomAudienceBatchColumnName</param>
		/// <returns>True if both column names are to considered equal.</returns>
		public static bool operator ==( CustomAudienceBatchColumnName left, CustomAudienceBatchColumnName right ) {
			// Handle null values.
			if( (object)left == null ) {
				// The casts to object compare references, so this null check does not call the
				// operator again.
				return (object)right == null;
			}
			// Case-insensitive, so "id" and "Id" compare equal.
			return (object)right != null && left.Equals( right );
		}
		/// <summary>
		/// Compares two instances of CustomAudienceBatchColumnName to see if they are not equal to each other.
		/// </summary>
		/// <param name="left">CustomAudienceBatchColumnName</param>
		/// <param name="right">CustomAudienceBatchColumnName</param>
		/// <returns>True if both column names are not to considered equal.</returns>
		public static bool operator !=( CustomAudienceBatchColumnName left, CustomAudienceBatchColumnName right ) {
			// Defined in terms of ==, so both operators always agree.
			return !(left == right);
		}
		/// <summary>
		/// Converts a string value to a strongly  typed column name.
		/// </summary>
		/// <param name="columnName">The string value.</param>
		/// <returns>The column name.</returns>
		public static implicit operator CustomAudienceBatchColumnName( string columnName ) {
			// Allows a plain string wherever a column name is expected. Each conversion builds a
			// new instance.
			return new CustomAudienceBatchColumnName( columnName );
		}
		/// <summary>
		/// Converts a strongly-typed column name to a string value.
		/// </summary>
		/// <param name="customAudienceBatchColumn">The column name.</param>
		/// <returns>The string value.</returns>
		public static implicit operator string( CustomAudienceBatchColumnName customAudienceBatchColumn ) {
			// A null column name here throws NullReferenceException instead of producing null.
			return  customAudienceBatchColumn.ColumnName;
		}

		#region IEquatable<CustomAudienceBatchColumnName> Members 
		/// <summary>
		/// Compares a CustomAudienceBatchColumnName call to the current CustomAudienceBatchColumnName instance for equality.
		/// </summary>
		/// <param name="other">The CustomAudienceBatchColumnName instance to compare.</param>
		/// <returns>True, if the CustomAudienceBatchColumnName instances to be equal.</returns>
		public bool Equals( CustomAudienceBatchColumnName other ) {
			// This goes through the overloaded ==. That operator checks for null by reference
			// before it calls Equals, so the call does not recurse.
			if( other == null ) {
				return false;
			}

			//Use default comparison first - this handles the simple reference equals scenario.  We don't want to do a string
			//comparison unless we have too.
			if( Object.ReferenceEquals( this.ColumnName, other.ColumnName ) ) {
				return true;
			}

			//Actually do a string comparison. - ignore case.
			return string.Compare( this.ColumnName, other.ColumnName, StringComparison.InvariantCultureIgnoreCase ) == 0;
		}
		/// <summary>
		/// Compares a System.Object instance instance to the current CustomAudienceBatchColumnName instance for equality.
		/// </summary>
		/// <param name="obj">The System.Object to compare.</param>
		/// <returns>True, if the System.Object instances to be equal.</returns>
		public override bool Equals( object obj ) {
			// A null or another type fails the "as" cast, so the typed Equals returns false.
			return Equals( obj as CustomAudienceBatchColumnName );
		}
		/// <summary>
		/// The hashcode for this strongly typed column name.
		/// </summary>
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		#endregion
	}

}
