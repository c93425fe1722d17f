namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Stores basic information about Komfo client.
  /// </summary>
  [Serializable]
  public class KomfoClient
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="KomfoClient"/> class.
    /// </summary>
    public KomfoClient()
    {
      // Both credential objects are created here so a default client never holds null credentials.
      // The shared Empty instance is built through this constructor.
      ApplicationCredentials = new ApplicationCredentials();
      AccountCredentials = new AccountCredentials();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="KomfoClient"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="applicationCredentials">The application credentials.</param>
    /// <param name="accountCredentials">The account credentials.</param>
    public KomfoClient(string name, ApplicationCredentials applicationCredentials, AccountCredentials accountCredentials)
    {
      // The arguments are stored as given, with no null checks. Null credentials passed here stay
      // null.
      Name = name;
      ApplicationCredentials = applicationCredentials;
      AccountCredentials = accountCredentials;
    }

    /// <summary>
    /// Gets or sets the identifier.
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
    /// Gets or sets the application credentials.
    /// </summary>
    /// <value>
    /// The application credentials.
    /// </value>
    public ApplicationCredentials ApplicationCredentials { get; set; }

    /// <summary>
    /// Gets or sets the account credentials.
    /// </summary>
    /// <value>
    /// The account credentials.
    /// </value>
    public AccountCredentials AccountCredentials { get; set; }

    /// <summary>
    /// Gets a value indicating whether this instance is empty.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
    /// </value>
    public bool IsEmpty
    {
      // This is a reference comparison against the single shared Empty instance. Empty has
      // settable properties, so changing it would change what every caller receives.
      get { return (this == Empty); }
    }

    /// <summary>
    /// The empty
    /// </summary>
    public static readonly KomfoClient Empty = new KomfoClient();
  }
}
