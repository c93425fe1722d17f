namespace Sitecore.CymeVex.Domain.Model
{
  using System;

  /// <summary>
  ///   Stores information about API calls throttling.
  /// </summary>
  [Serializable]
  public class ApiThrottling
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="ApiThrottling"/> class.
    /// </summary>
    public ApiThrottling()
    {
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="ApiThrottling"/> class.
    /// </summary>
    /// <param name="callsPerMinute">The number of API calls per minute.</param>
    public ApiThrottling(int callsPerMinute)
    {
      // The value is stored as given with no range check, so zero or negative counts are accepted
      // here and any limit must be enforced by whatever reads it.
      CallsPerMinute = callsPerMinute;
    }

    /// <summary>
    /// Gets or sets the number API calls per minute.
    /// </summary>
    /// <value>
    /// The calls per minute.
    /// </value>
    public int CallsPerMinute { get; set; }
  }
}
