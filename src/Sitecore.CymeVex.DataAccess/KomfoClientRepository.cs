/*
 * Stores and loads Komfo client records as Sitecore items under a fixed root item in the content
 * management database named by the environment setup. Reads take that root's children and map each
 * item to a KomfoClient through CreateKomfoClientFrom, which decrypts the credential fields.
 * Writes go through UpdateKomfoClientItemFrom inside an EditContext, which encrypts those fields
 * and stores them as Base64 text. Single lookups that find nothing return KomfoClient.Empty rather
 * than null. Creating a client writes the new item's ID back onto the passed object, and updates
 * find the item by that Id.
 */
namespace Sitecore.CymeVex.DataAccess
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using Sitecore.CymeVex.DataAccess.Common;
  using Sitecore.CymeVex.DataAccess.CustomItems;
  using Sitecore.CymeVex.Domain.Model;
  using Sitecore.CymeVex.Domain.Repositories;
  using Sitecore.CymeVex.Infrastructure.Scalability;
  using Sitecore.CymeVex.Infrastructure.Security.Cryptography;
  using Sitecore.Common;
  using Sitecore.Data;
  using Sitecore.Data.Items;
  using Sitecore.Data.Managers;
  using Sitecore.Diagnostics;

  public class KomfoClientRepository : IKomfoClientRepository
  {
    /// <summary>
    /// The crypto service encrypts credentials on every write and decrypts them on every read; the
    /// environment setup supplies the database name, which each method looks up again on each call.
    /// </summary>
    public KomfoClientRepository(IEnvironmentSetup environmentSetup, ICryptoService cryptoService)
    {
      this.EnvironmentSetup = environmentSetup;
      this.CryptoService = cryptoService;
    }

    protected ICryptoService CryptoService { get; private set; }

    protected IEnvironmentSetup EnvironmentSetup { get; private set; }

    /// <summary>
    /// Because this is an iterator, the asserts and the database lookup run only when enumeration
    /// starts, not when the method is called. A missing root yields an empty sequence, and children
    /// built from any other template are skipped.
    /// </summary>
    public IEnumerable<KomfoClient> GetKomfoClients()
    {
      Assert.IsNotNullOrEmpty(this.EnvironmentSetup.ContentManagementDatabaseName, "Content management database name should not be NULL or empty");
      Database database = Database.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName);
      Assert.IsNotNull(database, "Database is null");

      var komfoClientsRoot = database.GetItem(ItemIDs.KomfoClientsRoot);

      if (komfoClientsRoot == null)
      {
        yield break;
      }

      foreach (var komfoClientItem in komfoClientsRoot.GetChildren().Where(x => x.TemplateID == TemplateIDs.KomfoClient).Select(x => new KomfoClientItem(x)))
      {
        yield return CreateKomfoClientFrom(komfoClientItem);
      }
    }

    public KomfoClient GetKomfoClient(Guid komfoClientId)
    {
      Assert.IsNotNullOrEmpty(this.EnvironmentSetup.ContentManagementDatabaseName, "Content management database name should not be NULL or empty");
      Database database = Database.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName);
      Assert.IsNotNull(database, "Database is null");

      // The Guid is converted to a Sitecore ID for the lookup.
      var komfoClientItem = (KomfoClientItem)database.GetItem(komfoClientId.ToID());

      // An item that exists but uses another template counts as not found, so the caller gets
      // KomfoClient.Empty.
      if (komfoClientItem == null || komfoClientItem.InnerItem.TemplateID != TemplateIDs.KomfoClient)
      {
        return KomfoClient.Empty;
      }

      return CreateKomfoClientFrom(komfoClientItem);
    }

    public KomfoClient GetKomfoClient(string komfoClientName)
    {
      Assert.ArgumentNotNullOrEmpty(komfoClientName, "komfoClientName");
      Assert.IsNotNullOrEmpty(this.EnvironmentSetup.ContentManagementDatabaseName, "Content management database name should not be NULL or empty");
      Database database = Database.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName);
      Assert.IsNotNull(database, "Database is null");

      var komfoClientsRoot = database.GetItem(ItemIDs.KomfoClientsRoot);

      if (komfoClientsRoot == null)
      {
        return KomfoClient.Empty;
      }

      // Matches on the Name field value, not the item name, ignoring case, so "main" finds a
      // stored "MAIN". If several children share the name, the first in child order wins.
      var matchingItem = komfoClientsRoot.GetChildren().FirstOrDefault(x => string.Equals(
        x[TemplateFieldIDs.KomfoClient.Name],
        komfoClientName,
        StringComparison.OrdinalIgnoreCase));

      if (matchingItem != null)
      {
        var komfoClientItem = (KomfoClientItem)matchingItem;
        return CreateKomfoClientFrom(komfoClientItem);
      }

      return KomfoClient.Empty;
    }

    /// <summary>
    /// The name must be a valid item name because it becomes the new item's name. Both credential
    /// objects must be non-null because UpdateKomfoClientItemFrom reads their members.
    /// </summary>
    public void CreateKomfoClient(KomfoClient komfoClient)
    {
      Assert.ArgumentNotNull(komfoClient, "komfoClient");
      Assert.ArgumentCondition(komfoClient.ApplicationCredentials != null, "komfoClient", "Application credentials should not be null");
      Assert.ArgumentCondition(komfoClient.AccountCredentials != null, "komfoClient", "Account credentials should not be null");
      Assert.ArgumentCondition(ItemUtil.IsItemNameValid(komfoClient.Name), "komfoClient", "Komfo client name should be a valid item name");
      Assert.IsNotNullOrEmpty(this.EnvironmentSetup.ContentManagementDatabaseName, "Content management database name should not be NULL or empty");
      Database database = Database.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName);
      Assert.IsNotNull(database, "Database is null");

      var komfoClientsRoot = database.GetItem(ItemIDs.KomfoClientsRoot);
      // Unlike the read methods, a missing root fails an assert here instead of returning quietly.
      Assert.IsNotNull(komfoClientsRoot, "Komfo clients root item could not be found.");

      // The item is created first and filled in afterwards; the field writes happen inside the
      // EditContext, which covers editing the item for the duration of the using block.
      var komfoClientItem = (KomfoClientItem)ItemManager.CreateItem(komfoClient.Name, komfoClientsRoot, TemplateIDs.KomfoClient);
      using (new EditContext(komfoClientItem.InnerItem))
      {
        UpdateKomfoClientItemFrom(komfoClient, komfoClientItem);
      }

      // Any Id already set on the input is replaced with the new item's ID once the fields are
      // written.
      komfoClient.Id = komfoClientItem.ID.ToGuid();
    }

    public void UpdateKomfoClient(KomfoClient komfoClient)
    {
      Assert.ArgumentNotNull(komfoClient, "komfoClient");
      Assert.ArgumentCondition(komfoClient.ApplicationCredentials != null, "komfoClient", "Application credentials should not be null");
      Assert.ArgumentCondition(komfoClient.AccountCredentials != null, "komfoClient", "Account credentials should not be null");
      Assert.IsNotNullOrEmpty(this.EnvironmentSetup.ContentManagementDatabaseName, "Content management database name should not be NULL or empty");
      Database database = Database.GetDatabase(this.EnvironmentSetup.ContentManagementDatabaseName);
      Assert.IsNotNull(database, "Database is null");

      // The item is located by komfoClient.Id, so the object must carry the ID set by
      // CreateKomfoClient or returned by a read; an unknown ID fails the assert.
      var komfoClientItem = (KomfoClientItem)database.GetItem(komfoClient.Id.ToID());
      Assert.IsNotNull(komfoClientItem, string.Format(
        CultureInfo.InvariantCulture, 
        "Komfo client item with ID = {0} could not be found", 
        komfoClient.Id));

      using (new EditContext(komfoClientItem.InnerItem))
      {
        UpdateKomfoClientItemFrom(komfoClient, komfoClientItem);
      }
    }

    /// <summary>
    /// Callers must wrap this in an EditContext, as CreateKomfoClient and UpdateKomfoClient do. A
    /// null or empty secret is stored as an empty string rather than encrypted. ApiThrottling is
    /// dereferenced, so it must not be null.
    /// </summary>
    protected void UpdateKomfoClientItemFrom(KomfoClient komfoClient, KomfoClientItem komfoClientItem)
    {
      komfoClientItem.KomfoClientName = komfoClient.Name;
      komfoClientItem.EncryptedApplicationId = string.IsNullOrEmpty(komfoClient.ApplicationCredentials.ApplicationId) ? string.Empty : this.CryptoService.EncryptAndConvertToBase64String(komfoClient.ApplicationCredentials.ApplicationId);
      komfoClientItem.EncryptedApplicationSecret = string.IsNullOrEmpty(komfoClient.ApplicationCredentials.ApplicationSecret) ? string.Empty : this.CryptoService.EncryptAndConvertToBase64String(komfoClient.ApplicationCredentials.ApplicationSecret);
      komfoClientItem.CallsPerMinute = komfoClient.ApplicationCredentials.ApiThrottling.CallsPerMinute;
      komfoClientItem.EncryptedAccessToken = string.IsNullOrEmpty(komfoClient.AccountCredentials.AccessToken) ? string.Empty : this.CryptoService.EncryptAndConvertToBase64String(komfoClient.AccountCredentials.AccessToken);
      komfoClientItem.ExpiresIn = komfoClient.AccountCredentials.ExpiresIn;
      komfoClientItem.RequestedDate = komfoClient.AccountCredentials.RequestedDate;
    }

    /// <summary>
    /// Reverse of UpdateKomfoClientItemFrom: an empty stored field is passed through unchanged
    /// instead of decrypted. For example, a client saved with a null access token reads back with
    /// an empty token. The item's ID becomes the client's Id.
    /// </summary>
    protected KomfoClient CreateKomfoClientFrom(KomfoClientItem komfoClientItem)
    {
      if (komfoClientItem == null)
      {
        return KomfoClient.Empty;
      }

      return new KomfoClient(
        komfoClientItem.KomfoClientName,
        new ApplicationCredentials(
          string.IsNullOrEmpty(komfoClientItem.EncryptedApplicationId) ? komfoClientItem.EncryptedApplicationId : this.CryptoService.ConvertFromBase64StringAndDecrypt(komfoClientItem.EncryptedApplicationId),
          string.IsNullOrEmpty(komfoClientItem.EncryptedApplicationSecret) ? komfoClientItem.EncryptedApplicationSecret : this.CryptoService.ConvertFromBase64StringAndDecrypt(komfoClientItem.EncryptedApplicationSecret),
          new ApiThrottling(komfoClientItem.CallsPerMinute)),
        new AccountCredentials(
          string.IsNullOrEmpty(komfoClientItem.EncryptedAccessToken) ? komfoClientItem.EncryptedAccessToken : this.CryptoService.ConvertFromBase64StringAndDecrypt(komfoClientItem.EncryptedAccessToken),
          komfoClientItem.ExpiresIn,
          komfoClientItem.RequestedDate)) { Id = komfoClientItem.ID.ToGuid() };
    }
  }
}
