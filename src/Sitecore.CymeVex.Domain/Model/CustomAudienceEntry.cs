namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents Komfo Custom Audience Entry.
  /// </summary>
  [Serializable]
  public class CustomAudienceEntry
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="CustomAudienceEntry"/> class.
    /// </summary>
    public CustomAudienceEntry()
    {
      // Data is set here so a new entry never starts with null data, and callers can fill in hash
      // fields directly. The setter can still assign null later.
      Data = new CustomAudienceEntryData();
    }

    /// <summary>
    /// Gets or sets the contact identifier.
    /// </summary>
    /// <value>
    /// The contact identifier.
    /// </value>
    public Guid ContactId { get; set; }

    /// <summary>
    /// Gets or sets the custom audience data.
    /// </summary>
    /// <value>
    /// The custom audience data.
    /// </value>
    public CustomAudienceEntryData Data { get; set; }
  }
}
