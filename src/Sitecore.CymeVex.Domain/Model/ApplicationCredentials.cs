namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Stores application Komfo credentials.
  /// </summary>
  [Serializable]
  public class ApplicationCredentials
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="ApplicationCredentials"/> class.
    /// </summary>
    public ApplicationCredentials()
    {
      // The parameterless form always starts with a non-null throttling object, so callers can set
      // its members directly.
      ApiThrottling = new ApiThrottling();
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="ApplicationCredentials"/> class.
    /// </summary>
    /// <param name="applicationId">The application identifier.</param>
    /// <param name="applicationSecret">The application secret.</param>
    /// <param name="apiThrottling">The API throtling.</param>
    public ApplicationCredentials(string applicationId, string applicationSecret, ApiThrottling apiThrottling)
    {
      ApplicationId = applicationId;
      ApplicationSecret = applicationSecret;
      // Here apiThrottling is stored as passed and may be null, unlike with the parameterless
      // constructor.
      ApiThrottling = apiThrottling;
    }

    /// <summary>
    /// Gets or sets the application identifier.
    /// </summary>
    /// <value>
    /// The application identifier.
    /// </value>
    public string ApplicationId { get; set; }

    /// <summary>
    /// Gets or sets the application secret.
    /// </summary>
    /// <value>
    /// The application secret.
    /// </value>
    public string ApplicationSecret { get; set; }

    /// <summary>
    /// Gets or sets the API calls throttling.
    /// </summary>
    /// <value>
    /// The API throtling.
    /// </value>
    public ApiThrottling ApiThrottling { get; set; }
  }
}
