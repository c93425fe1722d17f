namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Represents Komfo CustomAudience.
  /// </summary>
  [Serializable]
  public class CustomAudience
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="CustomAudience"/> class.
    /// </summary>
    public CustomAudience()
    {
      // A new audience never has null ExternalData, and no fields are matched until
      // FieldsToBeMatched is set.
      ExternalData = new CustomAudienceExternalData();
      FieldsToBeMatched = CustomAudienceSyncFields.None;
    }
    
    #region Properties

    /// <summary>
    /// Gets a value indicating whether this instance is empty.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
    /// </value>
    public bool IsEmpty
    {
      // The class defines no equality operator, so this compares references. Only the shared Empty
      // instance is empty. A fresh new CustomAudience() with the same default values is not.
      get { return (this == Empty); }
    }

    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    /// <value>
    /// The identifier.
    /// </value>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>
    /// The description.
    /// </value>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets the Komfo client identifier.
    /// </summary>
    /// <value>
    /// The Komfo client identifier.
    /// </value>
    public Guid KomfoClientId { get; set; }

    /// <summary>
    /// Gets or sets the contact list identifier.
    /// </summary>
    /// <value>
    /// The contact list identifier.
    /// </value>
    public Guid ContactListId { get; set; }

    /// <summary>
    /// Gets or sets the update frequency.
    /// </summary>
    /// <value>
    /// The update frequency.
    /// </value>
    public TimeSpan UpdateFrequency { get; set; }

    /// <summary>
    /// Gets or sets the fields to be matched.
    /// </summary>
    /// <value>
    /// The fields to be matched.
    /// </value>
    public CustomAudienceSyncFields FieldsToBeMatched { get; set; }

    /// <summary>
    /// Gets or sets the campaign identifier.
    /// </summary>
    /// <value>
    /// The campaign identifier.
    /// </value>
    public Guid CampaignId { get; set; }

    /// <summary>
    /// Gets or sets the external data.
    /// </summary>
    /// <value>
    /// The external data.
    /// </value>
    public CustomAudienceExternalData ExternalData { get; set; }

    #endregion

    #region Static

    /// <summary>
    /// The empty
    /// </summary>
    public static readonly CustomAudience Empty = new CustomAudience();

    #endregion
  }
}
