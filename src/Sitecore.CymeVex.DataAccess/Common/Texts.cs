/*
 * Groups constant English labels under the LocalizationTexts attribute with module name
 * Sitecore.CymeVex, declaring each localizable text in one place.
 */
namespace Sitecore.CymeVex.DataAccess.Common
{
  using Sitecore.Globalization;

  [LocalizationTexts(ModuleName = "Sitecore.CymeVex")]
  public static class Texts
  {
    public const string CustomAudiences = "Custom audiences";

    public const string PostingStatus = "Posting status";

    public const string PostingStatusBackup = "Posting status backup";

    public const string SyncStatus = "Sync status";
  }
}
