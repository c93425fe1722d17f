/*
 * Reads and writes custom audience data as Sitecore items in the content management database named
 * by the injected environment setup. Client items sit under a fixed root item, and each may hold a
 * folder of custom audience items. Each audience item may hold a posting status child and a sync
 * status child, and the posting status item may itself hold one backup copy. Lookups find these
 * items by template ID rather than by name, and the protected Create...From helpers turn items
 * into domain objects. Writers change items inside an EditContext and create the audiences folder
 * or status children on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sitecore.Collections;
using Sitecore.Common;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;
using Sitecore.Data.Managers;
using Sitecore.Diagnostics;
using Sitecore.Exceptions;
using Sitecore.Globalization;
using Sitecore.CymeVex.DataAccess.Common;
using Sitecore.CymeVex.DataAccess.CustomItems;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Db = Sitecore.Data.Database;
using Version = Sitecore.Data.Version;

namespace Sitecore.CymeVex.DataAccess
{
  /// <summary>
  /// Gets Komfo Custom Audience items from Sitecore environment
  /// </summary>
  public class CustomAudienceRepository : ICustomAudienceRepository
  {
    /// <summary>
    /// Only stores the setup; the database name is read from it again on every call rather than
    /// cached here.
    /// </summary>
    public CustomAudienceRepository([NotNull] IEnvironmentSetup environmentSetup)
    {
      this.EnvironmentSetup = environmentSetup;
    }

    /// <summary>
    /// Subclasses can read the setup, but only the constructor assigns it.
    /// </summary>
    protected IEnvironmentSetup EnvironmentSetup
    {
      get;
      private set;
    }

    /// <summary>
    /// Gets the custom audiences from all Komfo Clients
    /// </summary>
    /// <returns>The collection of all custom audiences</returns>
    public IEnumerable<CustomAudience> GetCustomAudiences()
    {
      Item root;
      List<CustomAudience> allCustomAudiences = new List<CustomAudience>();
      // Stops with an assertion failure when no database name is configured, before any database
      // is looked up.
      Assert.IsNotNullOrEmpty(
          this.EnvironmentSetup.ContentManagementDatabaseName,
          "Content management database name should not be NULL or empty");
      root = Db.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName).GetItem(ItemIDs.KomfoClientsRoot);
      // An absent root, a root of another template, or a root with no children all yield an empty
      // list rather than an error.
      if (root == null ||
          root.TemplateID != TemplateIDs.KomfoClientFolder ||
          !root.HasChildren)
      {
        return allCustomAudiences;
      }

      // Only children built on the client template are visited, and each client's audiences are
      // gathered by the per-client overload, which resolves the client again by its ID.
      foreach (Guid childItemId in
        root.Children.Where(
          childItem =>
          childItem.TemplateID == TemplateIDs.KomfoClient).
          Select(
            childItem => childItem.ID.Guid))
      {
        // AddRange enumerates the per-client sequence at once, so all audience objects are built
        // before this method returns.
        allCustomAudiences.AddRange(this.GetCustomAudiences(childItemId));
      }

      return allCustomAudiences;
    }

    /// <summary>
    /// Gets the custom audiences from the Komfo Client
    /// </summary>
    /// <param name="komfoClientId">The unique identifier of Komfo client</param>
    /// <returns>Collection of Komfo Client's Audiences</returns>
    public IEnumerable<CustomAudience> GetCustomAudiences(Guid komfoClientId)
    {
      // Null here covers an empty ID, an unknown ID, an item of another template, and a client
      // without an audiences folder.
      Item customAudiencesFolderItem = this.GetCustomAudiencesFolderItem(komfoClientId);

      if (customAudiencesFolderItem == null ||
          !customAudiencesFolderItem.HasChildren)
      {
        return new List<CustomAudience>();
      }

      // The sequence is lazy: children are filtered, cast and mapped only when the caller
      // enumerates it, and again on each enumeration.
      return customAudiencesFolderItem.Children.
        Where(
          childItem =>
          childItem.TemplateID == TemplateIDs.CustomAudience).
        Select(
          childItem =>
          this.CreateCustomAudienceFrom(
            (CustomAudienceItem)childItem));
    }

    /// <summary>
    /// Gets the total number of Komfo Client Audiences
    /// </summary>
    /// <param name="komfoClientId">The unique identifier of Komfo client</param>
    /// <returns>The number of customer audiences of the Komfo Client</returns>
    public int GetCustomAudiencesCount(Guid komfoClientId)
    {
      Item customAudiencesFolderItem = this.GetCustomAudiencesFolderItem(komfoClientId);

      if (customAudiencesFolderItem == null ||
          !customAudiencesFolderItem.HasChildren)
      {
        return 0;
      }

      // Counts only children on the audience template, so other items in the folder are ignored; a
      // folder with three audiences and one other item gives 3.
      return customAudiencesFolderItem.Children.
        Count(
          childItem =>
          childItem.TemplateID == TemplateIDs.CustomAudience);
    }

    /// <summary>
    /// Gets the custom audience by Id
    /// </summary>
    /// <param name="customAudienceId">The custom audience's unique Id</param>
    /// <returns>Found custom audience</returns>
    public CustomAudience GetCustomAudience(Guid customAudienceId)
    {
      // GetCustomAudienceItem returns null for an empty ID, a missing item or an item of another
      // template, and all of these map to CustomAudience.Empty rather than null.
      Item customAudienceItem = this.GetCustomAudienceItem(customAudienceId);
      if (customAudienceItem != null)
      {
        return this.CreateCustomAudienceFrom((CustomAudienceItem)customAudienceItem);
      }

      return CustomAudience.Empty;
    }

    /// <summary>
    /// Creates new Custom audience
    /// </summary>
    /// <param name="customAudience">The custom audience object</param>
    public void CreateCustomAudience(CustomAudience customAudience)
    {
      // Null or empty input is ignored silently, while a missing client below is an error.
      if (customAudience == null ||
          customAudience.IsEmpty)
      {
        return;
      }

      KomfoClientItem komfoClientItem = this.GetKomfoClientItem(customAudience.KomfoClientId);

      if (komfoClientItem == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "The Komfo Client item {0} is not found.",
            customAudience.KomfoClientId));
      }

      // The audiences folder is created on first use, under the translated text "Custom
      // audiences".
      Item audiencesFolder = this.GetCustomAudiencesFolderItem(komfoClientItem);
      if (audiencesFolder == null)
      {
        audiencesFolder = ItemManager.CreateItem(Translate.Text("Custom audiences"), komfoClientItem.InnerItem, TemplateIDs.CustomAudienceFolder);
        using (new EditContext(audiencesFolder))
        {
          // Ensures the new folder has at least one version before an audience is created beneath
          // it.
          if (audiencesFolder.Versions.Count == 0)
          {
            audiencesFolder.Versions.AddVersion();
          }
        }
      }

      // The item name comes from the audience name, which is also stored in its own field below;
      // the name search reads that field, not the item name.
      CustomAudienceItem customAudienceItem = (CustomAudienceItem) ItemManager.CreateItem(customAudience.Name, audiencesFolder, TemplateIDs.CustomAudience);
      using (new EditContext(customAudienceItem.InnerItem))
      {
        customAudienceItem.CustomAudienceName = customAudience.Name;
        customAudienceItem.Description = customAudience.Description;
        // Guids are stored as Sitecore IDs and turned back into Guids by CreateCustomAudienceFrom.
        customAudienceItem.KomfoClientId = customAudience.KomfoClientId.ToID();
        customAudienceItem.CampaignId = customAudience.CampaignId.ToID();
        customAudienceItem.ContactListId = customAudience.ContactListId.ToID();
        customAudienceItem.UpdateFrequency = customAudience.UpdateFrequency;
        customAudienceItem.Match = customAudience.FieldsToBeMatched;
        // ExternalData is read without a null check, so the caller's object must carry one.
        customAudienceItem.ExternalCustomAudienceId = customAudience.ExternalData.ExternalCustomAudienceId;
        customAudienceItem.ExternalCampaignId = customAudience.ExternalData.ExternalCampaignId;
      }

      // Writes the new item's ID back into the caller's object, which is how the caller learns the
      // ID.
      customAudience.Id = customAudienceItem.ID.Guid;
    }

    /// <summary>
    /// Updates the external data of Komfo Custom Audience
    /// </summary>
    /// <param name="customAudienceId">The custom audience's unique Id</param>
    /// <param name="externalData">The external data</param>
    public void UpdateExternalData(Guid customAudienceId, CustomAudienceExternalData externalData)
    {
      CustomAudienceItem customAudienceItem = (CustomAudienceItem)GetCustomAudienceItem(customAudienceId);
      // An empty ID also ends here, since GetCustomAudienceItem returns null for it, and the call
      // throws.
      if (customAudienceItem == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "The custom audience item {0} is not found.",
            customAudienceId));
      }

      // Only the two external fields change; the other fields of the audience item keep their
      // values.
      using (new EditContext(customAudienceItem.InnerItem))
      {
        customAudienceItem.ExternalCustomAudienceId = externalData.ExternalCustomAudienceId;
        customAudienceItem.ExternalCampaignId = externalData.ExternalCampaignId;
      }
    }

    /// <summary>
    /// Updates the posting progress of the Custom Audience
    /// </summary>
    /// <param name="postingStatus">The custom audience posting status object</param>
    public void UpdatePostingStatus(CustomAudiencePostingStatus postingStatus)
    {
      // Null or empty status is ignored, as in CreateCustomAudience.
      if (postingStatus == null ||
          postingStatus.IsEmpty)
      {
        return;
      }

      Item customAudienceItem = this.GetCustomAudienceItem(postingStatus.CustomAudienceId);
      if (customAudienceItem == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "Custom audience item {0} is not found.",
            postingStatus.CustomAudienceId));
      }

      CustomAudiencePostingStatusItem customAudiencePostingStatusItem = null;
      // The first child on the posting status template is taken; the backup made by
      // BackupPostingStatus sits one level lower, under the status item, so it is not picked here.
      if (customAudienceItem.HasChildren)
      {
        customAudiencePostingStatusItem =
          (CustomAudiencePostingStatusItem)customAudienceItem.Children.
            FirstOrDefault(childItem =>
              childItem.TemplateID == TemplateIDs.CustomAudiencePostingStatus.ID);
      }

      // Created on first update, so an audience has no posting status until one is written.
      if (customAudiencePostingStatusItem == null)
      {
        customAudiencePostingStatusItem = (CustomAudiencePostingStatusItem)ItemManager.CreateItem(
          Translate.Text("Posting status"),
          customAudienceItem,
          TemplateIDs.CustomAudiencePostingStatus);
      }

      // Every field is overwritten, so the caller must supply the full status, not only the parts
      // that changed.
      using (new EditContext(customAudiencePostingStatusItem.InnerItem))
      {
        customAudiencePostingStatusItem.PostingState = postingStatus.PostingState;
        customAudiencePostingStatusItem.PostingProgress = postingStatus.PostingProgress;
        customAudiencePostingStatusItem.PostingTimeout = postingStatus.PostingTimeout;
        customAudiencePostingStatusItem.PostedDate = postingStatus.PostedDate;
        customAudiencePostingStatusItem.KomfoStatusCode = postingStatus.KomfoStatusCode;
      }        
    }

    /// <summary>
    /// Creates the backup copy of posting status
    /// </summary>
    public void BackupPostingStatus(Guid customAudienceId)
    {
      // Null covers both an unknown audience and an audience that has no posting status yet.
      Item postingStatusItem = this.GetPostingStatusItem(customAudienceId);
      
      if (postingStatusItem == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "The posting status item for the custom audience {0} is not found.",
            customAudienceId));
      }

      // Earlier backups are removed first, so the status item keeps at most one backup child, the
      // one RestorePostingStatus finds; ToList takes a snapshot so the deletes happen outside the
      // enumeration of the children.
      foreach (Item oldBackup in postingStatusItem.Children.Where(childItem => childItem.TemplateID == TemplateIDs.CustomAudiencePostingStatus.ID).ToList())
      {
        oldBackup.Delete();
      }

      // Copies the status item into itself as a child under the translated backup name; because
      // old backups were deleted first, the copy does not carry an earlier backup along.
      postingStatusItem.CopyTo(postingStatusItem, Translate.Text("Posting status backup"));
    }

    /// <summary>
    /// Restores the posting status from the backup
    /// </summary>
    public void RestorePostingStatus(Guid customAudienceId)
    {
      Item postingStatusItem = this.GetPostingStatusItem(customAudienceId);

      if (postingStatusItem == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "The posting status item for the custom audience {0} is not found.",
            customAudienceId));
      }

      // Takes the first child on the posting status template, which BackupPostingStatus keeps as
      // the only one.
      Item backupPostingStatus = postingStatusItem.Children.
            FirstOrDefault(childItem =>
              childItem.TemplateID == TemplateIDs.CustomAudiencePostingStatus.ID);
      if (backupPostingStatus == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "The posting status backup item for the custom audience {0} is not found.",
            customAudienceId));
      }

      // The backup is moved up to the audience item before the current status item is deleted,
      // because deleting the status item first would also delete the backup beneath it.
      backupPostingStatus.MoveTo(postingStatusItem.Parent);
      postingStatusItem.Delete();

      // Renamed to the name given when the status is first created; lookups in this class go by
      // template, not by name.
      using (new EditContext(backupPostingStatus))
      {
        backupPostingStatus.Name = Translate.Text("Posting status");
      }
    }

    /// <summary>
    /// Gets the custom audience posting progress status
    /// </summary>
    /// <param name="customAudienceId">The custom audience's unique id</param>
    /// <returns>Custom audience posting status object</returns>
    public CustomAudiencePostingStatus GetPostingStatus(Guid customAudienceId)
    {
      // Null from GetPostingStatusItem, for an unknown audience or one with no status child, maps
      // to CustomAudiencePostingStatus.Empty.
      CustomAudiencePostingStatusItem postingStatusItem = (CustomAudiencePostingStatusItem) this.GetPostingStatusItem(customAudienceId);

      if (postingStatusItem != null)
      {
        return
          this.CreatePostingStatusFrom(postingStatusItem, customAudienceId);
      }

      return CustomAudiencePostingStatus.Empty;
    }

    /// <summary>
    /// Gets the custom audience sync status with the external DMP
    /// </summary>
    /// <param name="customAudienceId">The custom audience's unique id</param>
    /// <returns>Custom audience sync status object</returns>
    public CustomAudienceSyncStatus GetSyncStatus(Guid customAudienceId)
    {
      Item customAudienceItem = this.GetCustomAudienceItem(customAudienceId);
      // An audience without children cannot hold a sync status, so Empty is returned without
      // scanning.
      if (customAudienceItem == null ||
          !customAudienceItem.HasChildren)
      {
        return CustomAudienceSyncStatus.Empty;
      }

      CustomAudienceSyncStatusItem customAudienceSyncStatusItem =
        (CustomAudienceSyncStatusItem)customAudienceItem.Children.
          FirstOrDefault(childItem =>
            childItem.TemplateID == TemplateIDs.CustomAudienceSyncStatus);
      if (customAudienceSyncStatusItem != null)
      {
        return
          this.CreateSyncStatusFrom(customAudienceSyncStatusItem, customAudienceId);
      }

      return CustomAudienceSyncStatus.Empty;
    }

    /// <summary>
    /// Updates the custom audience sync status
    /// </summary>
    /// <param name="syncStatus">The custom audience sync status object</param>
    public void UpdateSyncStatus(CustomAudienceSyncStatus syncStatus)
    {
      // Same shape as UpdatePostingStatus: ignore null or empty input, throw for a missing
      // audience, find or create the sync status child, then overwrite every field.
      if (syncStatus == null ||
          syncStatus.IsEmpty)
      {
        return;
      }

      Item customAudienceItem = this.GetCustomAudienceItem(syncStatus.CustomAudienceId);
      if (customAudienceItem == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "Custom audience item {0} is not found.",
            syncStatus.CustomAudienceId));
      }

      CustomAudienceSyncStatusItem customAudienceSyncStatusItem = null;
      if (customAudienceItem.HasChildren)
      {
        customAudienceSyncStatusItem =
          (CustomAudienceSyncStatusItem)customAudienceItem.Children.
            FirstOrDefault(childItem =>
              childItem.TemplateID == TemplateIDs.CustomAudienceSyncStatus.ID);
      }

      if (customAudienceSyncStatusItem == null)
      {
        // Created on first update under the translated text "Sync status".
        customAudienceSyncStatusItem = (CustomAudienceSyncStatusItem)ItemManager.CreateItem(
            Translate.Text("Sync status"),
            customAudienceItem,
            TemplateIDs.CustomAudienceSyncStatus);
      }

      using (new EditContext(customAudienceSyncStatusItem.InnerItem))
      {
        customAudienceSyncStatusItem.SyncState = syncStatus.SyncState;
        customAudienceSyncStatusItem.SyncProgress = syncStatus.SyncProgress;
        customAudienceSyncStatusItem.SyncTimeout = syncStatus.SyncTimeout;
        customAudienceSyncStatusItem.PreviousUpdate = syncStatus.PreviousUpdate;
        customAudienceSyncStatusItem.ApproximateNextUpdate = syncStatus.ApproximateNextUpdate;
        customAudienceSyncStatusItem.SyncSchedule = syncStatus.SyncSchedule;
        customAudienceSyncStatusItem.ApproximateSize = syncStatus.ApproximateSize;
        customAudienceSyncStatusItem.InvalidEntries = syncStatus.InvalidEntries;
        customAudienceSyncStatusItem.TotalEntries = syncStatus.TotalEntries;
        customAudienceSyncStatusItem.KomfoStatusCode = syncStatus.KomfoStatusCode;
        customAudienceSyncStatusItem.NumberOfFailures = syncStatus.NumberOfFailures;
      }        
    }

    /// <summary>
    /// Searches for custom audience by partial or entire name match
    /// </summary>
    /// <param name="searchText">Not null or empty search text</param>
    /// <param name="pageNumber">The page number (1 based).</param>
    /// <param name="pageSize">The page size.</param>
    /// <param name="totalCount">Matching results count</param>
    /// <returns>The collection of matching custom audiences</returns>
    public IEnumerable<CustomAudience> SearchByName(string searchText, int pageNumber, int pageSize, out int totalCount)
    {
      Assert.IsNotNullOrEmpty(searchText, "searchText should not be null or empty");

      // The full match list is built first so that totalCount covers all pages, not only the one
      // returned.
      List<CustomAudienceItem> allAudiences = this.SearchCustomAudienceItemsByName(searchText).ToList();

      totalCount = allAudiences.Count;

      // Pages are 1-based: pageNumber 3 with pageSize 10 skips 20 matches and returns up to the
      // next 10; a page past the end yields an empty sequence while totalCount still reports every
      // match.
      return allAudiences.Skip((pageNumber - 1) * pageSize).Take(pageSize).Select(this.CreateCustomAudienceFrom);
    }

    /// <summary>
    /// Searches for custom audience by partial or entire name match
    /// </summary>
    /// <param name="searchText">Not null or empty search text</param>
    /// <returns>The collection of matching custom audiences</returns>
    public IEnumerable<CustomAudience> SearchByName(string searchText)
    {
      Assert.IsNotNullOrEmpty(searchText, "searchText should not be null or empty");

      // The items are selected when this is called, but filtering, ordering and mapping happen
      // only when the result is enumerated.
      return this.SearchCustomAudienceItemsByName(searchText).Select(this.CreateCustomAudienceFrom);
    }

    /// <summary>
    /// Deletes the custom audience
    /// </summary>
    /// <param name="customAudienceId">The custom audience's unique id</param>
    public void DeleteCustomAudience(Guid customAudienceId)
    {
      Item customAudienceItem = this.GetCustomAudienceItem(customAudienceId);
      if (customAudienceItem == null)
      {
        throw new ItemNotFoundException(
          string.Format(
            CultureInfo.InvariantCulture,
            "Custom audience item {0} is not found.",
            customAudienceId));
      }

      // Deleting the audience item also removes its status children and any backup below them.
      customAudienceItem.Delete();
    }

    /// <summary>
    /// Returns null for an empty ID, a missing item, or an item not on the client template, so
    /// callers can treat all three alike.
    /// </summary>
    protected KomfoClientItem GetKomfoClientItem(Guid komfoClientId)
    {
      Item item;
      Assert.IsNotNullOrEmpty(
          this.EnvironmentSetup.ContentManagementDatabaseName,
          "Content management database name should not be NULL or empty");

      // An empty ID returns before the database is queried.
      if (komfoClientId == Guid.Empty)
      {
        return null;
      }

      item = Db.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName).GetItem(komfoClientId.ToID());
      if (item == null ||
          item.TemplateID != TemplateIDs.KomfoClient)
      {
        return null;
      }

      return (KomfoClientItem)item;
    }

    /// <summary>
    /// Resolves the client first, so the ID of a non-client item yields null here too.
    /// </summary>
    protected Item GetCustomAudiencesFolderItem(Guid komfoClientId)
    {
      KomfoClientItem komfoClientItem = this.GetKomfoClientItem(komfoClientId);
      if (komfoClientItem != null)
      {
        return GetCustomAudiencesFolderItem(komfoClientItem);
      }

      return null;
    }

    /// <summary>
    /// Returns the first child on the folder template; any further folders under the same client
    /// are not read.
    /// </summary>
    protected Item GetCustomAudiencesFolderItem(KomfoClientItem komfoClientItem)
    {
      if (komfoClientItem == null ||
          !komfoClientItem.InnerItem.HasChildren)
      {
        return null;
      }

      return komfoClientItem.InnerItem.Children.FirstOrDefault(childItem => childItem.TemplateID == TemplateIDs.CustomAudienceFolder);
    }

    /// <summary>
    /// Same pattern as GetKomfoClientItem but checks the audience template, so the ID of any other
    /// item resolves to null.
    /// </summary>
    protected Item GetCustomAudienceItem(Guid customAudienceId)
    {
      Item item;
      Assert.IsNotNullOrEmpty(
          this.EnvironmentSetup.ContentManagementDatabaseName,
          "Content management database name should not be NULL or empty");

      if (customAudienceId == Guid.Empty)
      {
        return null;
      }

      item = Db.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName).GetItem(customAudienceId.ToID());
      if (item == null ||
          item.TemplateID != TemplateIDs.CustomAudience)
      {
        return null;
      }

      return item;
    }

    /// <summary>
    /// Only direct children of the audience are searched, so the backup below the status item is
    /// not returned.
    /// </summary>
    protected Item GetPostingStatusItem(Guid customAudienceId)
    {
      Item customAudienceItem = this.GetCustomAudienceItem(customAudienceId);
      if (customAudienceItem != null)
      {
        return customAudienceItem.Children.FirstOrDefault(childItem => childItem.TemplateID == TemplateIDs.CustomAudiencePostingStatus.ID);
      }

      return null;
    }

    protected IEnumerable<CustomAudienceItem> SearchCustomAudienceItemsByName(string searchText)
    {
      Assert.IsNotNullOrEmpty(
          this.EnvironmentSetup.ContentManagementDatabaseName,
          "Content management database name should not be NULL or empty");

      Item root = Db.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName).GetItem(ItemIDs.KomfoClientsRoot);

      if (root == null ||
          root.TemplateID != TemplateIDs.KomfoClientFolder ||
          !root.HasChildren)
      {
        return new List<CustomAudienceItem>();
      }

      // The query walks exactly three levels below the root: client items, then their audience
      // folders, then audience items; audiences placed anywhere else are not found.
      Item[] customAudienceItems = root.Axes.SelectItems(
            string.Format(
              CultureInfo.InvariantCulture,
              "./*[@@templateid='{0}']/*[@@templateid='{1}']/*[@@templateid='{2}']",
              TemplateIDs.KomfoClient,
              TemplateIDs.CustomAudienceFolder,
              TemplateIDs.CustomAudience));

      // Matching is a case-insensitive substring test on the name field under the current culture,
      // and results are ordered by that name; searching "sale" finds both "Summer Sale" and
      // "Resale list".
      return customAudienceItems.Select(item => (CustomAudienceItem)item)
        .Where(
          customAudienceItem =>
          customAudienceItem.CustomAudienceName.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase) !=
          -1).OrderBy(customAudienceItem => customAudienceItem.CustomAudienceName);
    }

    protected CustomAudience CreateCustomAudienceFrom(CustomAudienceItem customAudienceItem)
    {
      // The nested ExternalData initializer has no new, so it sets properties on the instance
      // CustomAudience already holds rather than creating one.
      return
        new CustomAudience
        {
          Id = customAudienceItem.ID.Guid,
          KomfoClientId = customAudienceItem.KomfoClientId.Guid,
          CampaignId = customAudienceItem.CampaignId.Guid,
          ContactListId = customAudienceItem.ContactListId.Guid,
          UpdateFrequency = customAudienceItem.UpdateFrequency,
          FieldsToBeMatched = customAudienceItem.Match,
          Name = customAudienceItem.CustomAudienceName,
          Description = customAudienceItem.Description,
          ExternalData =
            {
              ExternalCustomAudienceId = customAudienceItem.ExternalCustomAudienceId,
              ExternalCampaignId = customAudienceItem.ExternalCampaignId
            }
        };
    }

    /// <summary>
    /// The audience ID comes from the caller rather than from the item, since the status item is a
    /// child of the audience, not the audience itself.
    /// </summary>
    protected CustomAudiencePostingStatus CreatePostingStatusFrom(
      CustomAudiencePostingStatusItem postingStatusItem,
      Guid customAudienceId)
    {
      return new CustomAudiencePostingStatus(customAudienceId)
      {
        PostingState = postingStatusItem.PostingState,
        PostingProgress = postingStatusItem.PostingProgress,
        PostingTimeout = postingStatusItem.PostingTimeout,
        PostedDate = postingStatusItem.PostedDate,
        KomfoStatusCode = postingStatusItem.KomfoStatusCode          
      };
    }

    /// <summary>
    /// Mirrors the fields that UpdateSyncStatus writes, with the audience ID again supplied by the
    /// caller.
    /// </summary>
    protected CustomAudienceSyncStatus CreateSyncStatusFrom(
      CustomAudienceSyncStatusItem syncStatusItem,
      Guid customAudienceId)
    {
      return new CustomAudienceSyncStatus(customAudienceId)
      {
        SyncState = syncStatusItem.SyncState,
        SyncProgress = syncStatusItem.SyncProgress,
        SyncTimeout = syncStatusItem.SyncTimeout,
        PreviousUpdate = syncStatusItem.PreviousUpdate,
        ApproximateNextUpdate = syncStatusItem.ApproximateNextUpdate,
        SyncSchedule = syncStatusItem.SyncSchedule,
        ApproximateSize = syncStatusItem.ApproximateSize,
        TotalEntries = syncStatusItem.TotalEntries,
        InvalidEntries = syncStatusItem.InvalidEntries,
        KomfoStatusCode = syncStatusItem.KomfoStatusCode,
        NumberOfFailures = syncStatusItem.NumberOfFailures
      };
    }
  }
}
