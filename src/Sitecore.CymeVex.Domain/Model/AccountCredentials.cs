namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Stores user Komfo credentials.
  /// </summary>
  [Serializable]
  public class AccountCredentials
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="AccountCredentials"/> class.
    /// </summary>
    public AccountCredentials()
    {
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="AccountCredentials"/> class.
    /// </summary>
    /// <param name="accessToken">The access token.</param>
    /// <param name="expiresIn">The expires in.</param>
    /// <param name="requestedDate">The requested date.</param>
    public AccountCredentials(string accessToken, TimeSpan expiresIn, DateTime requestedDate)
    {
      // Values are stored as given. Nothing here rejects a null token or a negative ExpiresIn.
      AccessToken = accessToken;
      ExpiresIn = expiresIn;
      RequestedDate = requestedDate;
    }

    /// <summary>
    /// Gets or sets the access token.
    /// </summary>
    /// <value>
    /// The access token.
    /// </value>
    public string AccessToken { get; set; }

    /// <summary>
    /// Gets or sets the expires.
    /// </summary>
    /// <value>
    /// The expires in.
    /// </value>
    public TimeSpan ExpiresIn { get; set; }

    /// <summary>
    /// Gets or sets the date when user credentials were requested.
    /// </summary>
    /// <value>
    /// The requested date.
    /// </value>
    public DateTime RequestedDate { get; set; }
  }
}
