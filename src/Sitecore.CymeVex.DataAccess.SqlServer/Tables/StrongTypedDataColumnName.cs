using System;

namespace Sitecore.CymeVex.DataAccess.SqlServer.Tables {
	/// <summary>
	/// Base class for strongly typed column names.
	/// </summary>
	[Serializable]
	public abstract class StrongTypedDataColumnName {
		/// <summary>
		/// Initializes a new instance of the <see cref="StrongTypedDataColumnName"/> class.
		/// </summary>
		/// <param name="columnName">Column Name</param>
		protected StrongTypedDataColumnName(string columnName) {
			// The name never changes after construction; hashing and equality in derived classes
			// depend on that.
			this.ColumnName = columnName;
		}

		/// <summary>
		/// Gets the column name.
		/// </summary>
		public string ColumnName { get; private set; }

		/// <summary>
		/// The hashcode of the column name.
		/// </summary>
		/// <returns>The integer hash code value.</returns>
		public override int GetHashCode() {
			// Ignores case, so "Id" and "ID" hash alike; derived Equals must ignore case the same
			// way. A null ColumnName throws ArgumentNullException.
			return StringComparer.InvariantCultureIgnoreCase.GetHashCode(ColumnName);
		}

		/// <summary>
		/// Returns the column name.
		/// </summary>
		/// <returns>The column name.</returns>
		public override string ToString() {
			return ColumnName;
		}
	}
}
