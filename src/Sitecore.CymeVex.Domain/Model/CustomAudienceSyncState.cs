namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  /// Represents a Komfo Custom Audience sync status.
  /// </summary>
  [Serializable]
  public class CustomAudienceSyncState : IEquatable<CustomAudienceSyncState>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CustomAudienceSyncState" /> class.
    /// </summary>
    /// <param name="customAudienceSyncStateId">The custom audience sync state identifier.</param>
    public CustomAudienceSyncState(Guid customAudienceSyncStateId)
    {
      // The identifier is the only state this type holds, and equality, hashing and ToString all
      // depend on it alone.
      Id = customAudienceSyncStateId;
    }

    /// <summary>
    /// Gets the custom audience sync state identifier.
    /// </summary>
    /// <value>
    /// The custom audience sync state identifier.
    /// </value>
    public Guid Id { get; private set; }

    #region Operators

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>
    ///   The result of the operator.
    /// </returns>
    public static bool operator ==(CustomAudienceSyncState left, CustomAudienceSyncState right)
    {
      // The casts to object keep these null tests from calling this operator again, which would
      // recurse without end.
      if ((object)left == null)
      {
        // Two null references compare equal; a null and a non-null never do.
        return (object)right == null;
      }

      // Two instances with the same Id are equal even when they are different objects.
      return (object)right != null && left.Equals(right);
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="left">The left.</param>
    /// <param name="right">The right.</param>
    /// <returns>
    ///   The result of the operator.
    /// </returns>
    public static bool operator !=(CustomAudienceSyncState left, CustomAudienceSyncState right)
    {
      // Defined through == so the two operators can never disagree.
      return !(left == right);
    }

    /// <summary>
    /// Performs an implicit conversion from <see cref="Guid"/> to <see cref="CustomAudienceSyncState"/>.
    /// </summary>
    /// <param name="customAudienceSyncStateId">The custom audience sync state identifier.</param>
    /// <returns>
    /// The result of the conversion.
    /// </returns>
    public static implicit operator CustomAudienceSyncState(Guid customAudienceSyncStateId)
    {
      // Each conversion allocates a new instance. Code that compares converted values must use ==
      // or Equals, not reference identity.
      return new CustomAudienceSyncState(customAudienceSyncStateId);
    }

    /// <summary>
    /// Performs an implicit conversion from <see cref="CustomAudienceSyncState"/> to <see cref="Guid"/>.
    /// </summary>
    /// <param name="customAudienceSyncState">State of the custom audience sync.</param>
    /// <returns>
    /// The result of the conversion.
    /// </returns>
    public static implicit operator Guid(CustomAudienceSyncState customAudienceSyncState)
    {
      // Converting a null reference throws NullReferenceException rather than yielding a Guid.
      return customAudienceSyncState.Id;
    }

    #endregion

    #region Equality

    /// <summary>
    /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
    /// </summary>
    /// <param name="other">The object.</param>
    /// <returns>
    ///   <c>true</c> if this instance is equal to the comparand; otherwise, <c>false</c>.
    /// </returns>
    public bool Equals(CustomAudienceSyncState other)
    {
      // This goes through the overloaded == operator. With a null right side it returns false
      // before calling Equals, so there is no recursion.
      if (other == null)
      {
        return false;
      }

      if (object.ReferenceEquals(Id, other.Id))
      {
        return true;
      }

      // Guid equality compares the full value, so this is the effective identity check.
      return Id == other.Id;
    }

    /// <summary>
    /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
    /// </summary>
    /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    public override bool Equals(object obj)
    {
      // Anything that is not a CustomAudienceSyncState, including a boxed Guid, compares unequal
      // here despite the implicit conversion.
      return Equals(obj as CustomAudienceSyncState);
    }

    /// <summary>
    /// Returns a hash code for this instance.
    /// </summary>
    /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. </returns>
    public override int GetHashCode()
    {
      // Hashing uses only Id, the same field Equals uses, so equal instances always hash alike in
      // dictionaries and sets.
      return Id.GetHashCode();
    }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public override string ToString()
    {
      return Id.ToString();
    }
    #endregion
  }
}
