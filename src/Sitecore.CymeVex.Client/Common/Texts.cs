/*
 * English labels for statuses and errors shown in the client UI. The LocalizationTexts attribute
 * ties them to the Sitecore.CymeVex module for localization.
 */
namespace Sitecore.CymeVex.Client.Common
{
  using Sitecore.Globalization;

  /// <summary>
  /// Each constant's value is the displayed text itself, so editing a value changes the string used
  /// by every caller.
  /// </summary>
  [LocalizationTexts(ModuleName = "Sitecore.CymeVex")]
  public static class Texts
  {
    public const string Unavailable = "Unavailable";

    public const string Unknown = "Unknown";

    public const string CustomAudienceNotFoundError = "The custom audience is deleted or does not exist.";

    public const string CreationPending = "Creation pending";

    public const string CreationInProgress = "Creation in progress";

    public const string CreationFailed = "Creation failed";

    public const string DeletionPending = "Deletion pending";

    public const string DeletionInProgress = "Deletion in progress";

    public const string DeletionFailed = "Deletion failed";

    public const string Posted = "Posted";

    public const string Synchronized = "Synchronized";

    public const string Pending = "Pending";

    public const string InProgress = "In progress";

    public const string Failed = "Failed";

    public const string Paused = "Paused";
  }
}
