using System;
using System.Data;
using System.Diagnostics.Contracts;
using System.Data.Common;
using System.Data.SqlClient;

namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables
{
	/// <summary>
	/// Column name class is a strongly typed representation of the column names of the table CustomAudienceEntry.
	/// </summary>
	[Serializable]
	public class CustomAudienceEntryColumnName : StrongTypedDataColumnName, IEquatable<CustomAudienceEntryColumnName>
	{
		/// <summary>
		/// Id
		/// </summary>
		private static readonly CustomAudienceEntryColumnName IdColumnName = new CustomAudienceEntryColumnName("Id");
		/// <summary>
		/// Partition
		/// </summary>
		private static readonly CustomAudienceEntryColumnName PartitionColumnName = new CustomAudienceEntryColumnName("Partition");
		/// <summary>
		/// CustomAudienceId
		/// </summary>
		private static readonly CustomAudienceEntryColumnName CustomAudienceIdColumnName = new CustomAudienceEntryColumnName("CustomAudienceId");
		/// <summary>
		/// ContactId
		/// </summary>
		private static readonly CustomAudienceEntryColumnName ContactIdColumnName = new CustomAudienceEntryColumnName("ContactId");
		/// <summary>
		/// CurrentEmailHash
		/// </summary>
		private static readonly CustomAudienceEntryColumnName CurrentEmailHashColumnName = new CustomAudienceEntryColumnName("CurrentEmailHash");
		/// <summary>
		/// CurrentPhoneNumberHash
		/// </summary>
		private static readonly CustomAudienceEntryColumnName CurrentPhoneNumberHashColumnName = new CustomAudienceEntryColumnName("CurrentPhoneNumberHash");
		/// <summary>
		/// CurrentFacebookUid
		/// </summary>
		private static readonly CustomAudienceEntryColumnName CurrentFacebookUidColumnName = new CustomAudienceEntryColumnName("CurrentFacebookUid");
		/// <summary>
		/// CurrentFacebookAppId
		/// </summary>
		private static readonly CustomAudienceEntryColumnName CurrentFacebookAppIdColumnName = new CustomAudienceEntryColumnName("CurrentFacebookAppId");
		/// <summary>
		/// NewEmailHash
		/// </summary>
		private static readonly CustomAudienceEntryColumnName NewEmailHashColumnName = new CustomAudienceEntryColumnName("NewEmailHash");
		/// <summary>
		/// NewPhoneNumberHash
		/// </summary>
		private static readonly CustomAudienceEntryColumnName NewPhoneNumberHashColumnName = new CustomAudienceEntryColumnName("NewPhoneNumberHash");
		/// <summary>
		/// NewFacebookUid
		/// </summary>
		private static readonly CustomAudienceEntryColumnName NewFacebookUidColumnName = new CustomAudienceEntryColumnName("NewFacebookUid");
		/// <summary>
		/// NewFacebookAppId
		/// </summary>
		private static readonly CustomAudienceEntryColumnName NewFacebookAppIdColumnName = new CustomAudienceEntryColumnName("NewFacebookAppId");
		/// <summary>
		/// Class Constructor.
		/// </summary>
		/// <param name="columnName">Column Name</param>
		public CustomAudienceEntryColumnName(string columnName) : base(columnName)
		{
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the Id column.
		 /// </summary>
		public static CustomAudienceEntryColumnName Id
		{
			// Each property returns one shared instance, so its ColumnName string also matches by
			// reference and Equals returns before any string comparison.
			get {  return IdColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the Partition column.
		 /// </summary>
		public static CustomAudienceEntryColumnName Partition
		{
			get {  return PartitionColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the CustomAudienceId column.
		 /// </summary>
		public static CustomAudienceEntryColumnName CustomAudienceId
		{
			get {  return CustomAudienceIdColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the ContactId column.
		 /// </summary>
		public static CustomAudienceEntryColumnName ContactId
		{
			get {  return ContactIdColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the CurrentEmailHash column.
		 /// </summary>
		public static CustomAudienceEntryColumnName CurrentEmailHash
		{
			get {  return CurrentEmailHashColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the CurrentPhoneNumberHash column.
		 /// </summary>
		public static CustomAudienceEntryColumnName CurrentPhoneNumberHash
		{
			get {  return CurrentPhoneNumberHashColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the CurrentFacebookUid column.
		 /// </summary>
		public static CustomAudienceEntryColumnName CurrentFacebookUid
		{
			get {  return CurrentFacebookUidColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the CurrentFacebookAppId column.
		 /// </summary>
		public static CustomAudienceEntryColumnName CurrentFacebookAppId
		{
			get {  return CurrentFacebookAppIdColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the NewEmailHash column.
		 /// </summary>
		public static CustomAudienceEntryColumnName NewEmailHash
		{
			get {  return NewEmailHashColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the NewPhoneNumberHash column.
		 /// </summary>
		public static CustomAudienceEntryColumnName NewPhoneNumberHash
		{
			get {  return NewPhoneNumberHashColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the NewFacebookUid column.
		 /// </summary>
		public static CustomAudienceEntryColumnName NewFacebookUid
		{
			get {  return NewFacebookUidColumnName; }
		}

		/// <summary>
		///Gets a CustomAudienceEntryColumnName instance representing the NewFacebookAppId column.
		 /// </summary>
		public static CustomAudienceEntryColumnName NewFacebookAppId
		{
			get {  return NewFacebookAppIdColumnName; }
		}

		/// <summary>
		/// Compares two instances of CustomAudienceEntryColumnName to see if they are equal to each other.
		/// </summary>
		/// <param name="left">CustomAudienceEntryColumnName</param>
		/// <param name="right">CustomAudienceEntryColumnName</param>
		/// <returns>True if both column names are to considered equal.</returns>
		public static bool operator == ( CustomAudienceEntryColumnName left, CustomAudienceEntryColumnName right )
		{
			// Handle null values.
			if( (object)left == null )
			{
				// Two nulls compare equal; the casts to object keep these checks from calling this
				// operator again.
				return (object)right == null;
			}
			// Only a non-null right side reaches Equals, which compares the names ignoring case.
			return (object)right != null && left.Equals( right );
		}

		/// <summary>
		/// Compares two instances of CustomAudienceEntryColumnName to see if they are not equal to each other.
		/// </summary>
		/// <param name="left">CustomAudienceEntryColumnName</param>
		/// <param name="right">CustomAudienceEntryColumnName</param>
		/// <returns>True if both column names are not to considered equal.</returns>
		public static bool operator !=( CustomAudienceEntryColumnName left, CustomAudienceEntryColumnName right )
		{
			// Defined through == so the two operators can never disagree.
			return !(left == right);
		}
		/// <summary>
		/// Converts a string value to a strongly  typed column name.
		/// </summary>
		/// <param name="columnName">The string value.</param>
		/// <returns>The column name.</returns>
		public static implicit operator CustomAudienceEntryColumnName( string columnName ) {
			// Builds a new instance on every conversion; it still equals the shared column of the
			// same name, because equality ignores case. For example, "id" equals
			// CustomAudienceEntryColumnName.Id.
			return new CustomAudienceEntryColumnName( columnName );
		}

		/// <summary>
		/// Converts a strongly-typed column name to a string value.
		/// </summary>
		/// <param name="customAudienceEntryColumn">The column name.</param>
		/// <returns>The string value.</returns>
		public static implicit operator string( CustomAudienceEntryColumnName customAudienceEntryColumn ) {
			// This conversion lets the row accessors pass a column name where DataRow.Field
			// expects a string. It dereferences the argument, so converting a null instance throws
			// NullReferenceException.
			return  customAudienceEntryColumn.ColumnName;
		}

		#region IEquatable<CustomAudienceEntryColumnName> Members 
		/// <summary>
		/// Compares a CustomAudienceEntryColumnName call to the current CustomAudienceEntryColumnName instance for equality.
		/// </summary>
		/// <param name="other">The CustomAudienceEntryColumnName instance to compare.</param>
		/// <returns>True, if the CustomAudienceEntryColumnName instances to be equal.</returns>
		public bool Equals( CustomAudienceEntryColumnName other )
		{
			// This calls the overloaded ==, which returns true here only when other is null,
			// without recursing back into Equals.
			if( other == null )
			{
				return false;
			}

			//Use default comparison first - this handles the simple reference equals scenario.  We don't want to do a string
			//comparison unless we have too.
			if( Object.ReferenceEquals( this.ColumnName, other.ColumnName ) )
			{
				return true;
			}

			//Actually do a string comparison. - ignore case.
			return string.Compare( this.ColumnName, other.ColumnName, StringComparison.InvariantCultureIgnoreCase ) == 0;
		}

		/// <summary>
		/// Compares a System.Object instance instance to the current CustomAudienceEntryColumnName instance for equality.
		/// </summary>
		/// <param name="obj">The System.Object to compare.</param>
		/// <returns>True, if the System.Object instances to be equal.</returns>
		public override bool Equals( object obj )
		{
			// A null, or an object of another type, becomes null through the as cast, so the
			// result is false.
			return Equals( obj as CustomAudienceEntryColumnName );
		}

		/// <summary>
		/// The hashcode for this strongly typed column name.
		/// </summary>
		/// <returns>The integer hash code value.</returns>
		public override int GetHashCode()
		{
			// The base hash ignores case with the invariant culture, matching Equals; dictionaries
			// keyed by column name rely on the two agreeing.
			return base.GetHashCode();
		}
		#endregion
	}
}
namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables {
	/// <summary>
	/// The data row.
	/// </summary>
	[Serializable]
	public abstract class StrongTypedDataRow {
		/// <summary>
		/// Initializes a new instance of the <see cref="StrongTypedDataRow"/> class.
		/// </summary>
		/// <param name="innerDataRow">The inner data row.</param>
		protected StrongTypedDataRow(DataRow innerDataRow) {
			// Kept as given; every typed property on derived rows reads and writes through this
			// row.
			this.InnerDataRow = innerDataRow;
		}

		/// <summary>
		/// Gets the inner data row.
		/// </summary>
		/// <value>The inner data row.</value>
		public DataRow InnerDataRow { get; private set; }
	}
}
namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables {
	/// <summary>
	/// The CustomAudienceEntry data row.
	/// </summary>
	[Serializable]
	public class CustomAudienceEntryRow : StrongTypedDataRow {
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomAudienceEntryRow"/> class.
		/// </summary>
		/// <param name="innerDataRow">The inner data row.</param>
		internal CustomAudienceEntryRow(DataRow innerDataRow) : base(innerDataRow) {
		}

		/// <summary>
		/// Field&lt;Guid&gt; throws InvalidCastException when the cell holds DBNull, so Id has to
		/// be set before it is read.
		/// </summary>
		public Guid Id {
			get { return InnerDataRow.Field< Guid >(CustomAudienceEntryColumnName.Id); }
			set { InnerDataRow.SetField< Guid >(CustomAudienceEntryColumnName.Id, value); }
		}

		/// <summary>
		/// Like Id, an int column holding DBNull throws on read rather than returning zero.
		/// </summary>
		public int Partition {
			get { return InnerDataRow.Field< int >(CustomAudienceEntryColumnName.Partition); }
			set { InnerDataRow.SetField< int >(CustomAudienceEntryColumnName.Partition, value); }
		}

		/// <summary>
		/// Same DBNull rule as Id.
		/// </summary>
		public Guid CustomAudienceId {
			get { return InnerDataRow.Field< Guid >(CustomAudienceEntryColumnName.CustomAudienceId); }
			set { InnerDataRow.SetField< Guid >(CustomAudienceEntryColumnName.CustomAudienceId, value); }
		}

		public Guid ContactId {
			get { return InnerDataRow.Field< Guid >(CustomAudienceEntryColumnName.ContactId); }
			set { InnerDataRow.SetField< Guid >(CustomAudienceEntryColumnName.ContactId, value); }
		}

		/// <summary>
		/// Field&lt;string&gt; returns null for DBNull, and SetField stores DBNull when given null,
		/// so the string columns round-trip null.
		/// </summary>
		public string CurrentEmailHash {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.CurrentEmailHash); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.CurrentEmailHash, value); }
		}

		public string CurrentPhoneNumberHash {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.CurrentPhoneNumberHash); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.CurrentPhoneNumberHash, value); }
		}

		public string CurrentFacebookUid {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.CurrentFacebookUid); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.CurrentFacebookUid, value); }
		}

		public string CurrentFacebookAppId {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.CurrentFacebookAppId); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.CurrentFacebookAppId, value); }
		}

		public string NewEmailHash {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.NewEmailHash); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.NewEmailHash, value); }
		}

		public string NewPhoneNumberHash {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.NewPhoneNumberHash); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.NewPhoneNumberHash, value); }
		}

		public string NewFacebookUid {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.NewFacebookUid); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.NewFacebookUid, value); }
		}

		public string NewFacebookAppId {
			get { return InnerDataRow.Field< string >(CustomAudienceEntryColumnName.NewFacebookAppId); }
			set { InnerDataRow.SetField< string >(CustomAudienceEntryColumnName.NewFacebookAppId, value); }
		}
	}
}
