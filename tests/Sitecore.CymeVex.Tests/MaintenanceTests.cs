using System;
using System.Collections.Generic;
using System.Configuration;
using Sitecore.CymeVex.DataAccess;
using Sitecore.CymeVex.DataAccess.Common;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Domain.Repositories;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.CymeVex.Infrastructure.Security.Cryptography;
using Sitecore.CymeVex.Maintenance.Client.Model;
using Sitecore.Data;
using Sitecore.Shell.Framework.Commands;
using SqlServer.Engine;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    [Collection("Module")]
    public class MaintenanceTests
    {
        /// <summary>
        /// A crypto service for the keys in the named connection string, separate from the one the
        /// container uses.
        /// </summary>
        private static AesManagedCryptoService KeysOf(string connectionStringName)
        {
            return new AesManagedCryptoService(new CryptoKeysConnectionStringReader(connectionStringName).ParseAll());
        }

        /// <summary>
        /// The repository is given the expired keys, so the stored fields are encrypted under the
        /// key set the tool has to replace.
        /// </summary>
        private static KomfoClient SaveClientUnderExpiredKeys()
        {
            var setup = ExecutingContext.Current.IoC.Get<IEnvironmentSetup>();
            var client = new KomfoClient("Acme", new ApplicationCredentials("app-id", "app-secret", new ApiThrottling(20)),
                new AccountCredentials("old-token", TimeSpan.FromDays(60), DateTime.UtcNow));
            new KomfoClientRepository(setup, KeysOf(setup.CymeVexCryptoKeysExpiredConnectionStringName)).CreateKomfoClient(client);
            return client;
        }

        private static int Rows(string table)
        {
            return SqlEngine.Select(ConfigurationManager.ConnectionStrings["cymevex.database"].ConnectionString, table).Rows.Count;
        }

        [Fact]
        public void CryptoToolReEncryptsClientsWithCurrentKeysAndEmptiesTheDatabase()
        {
            ModuleFixture.Start();
            var client = SaveClientUnderExpiredKeys();
            var audienceId = Guid.NewGuid();
            // Entry and batch rows exist only so the test can check that the tool empties both
            // tables.
            ExecutingContext.Current.IoC.Get<ICustomAudienceEntryRepository>().InsertEntries(audienceId,
                new[] { new CustomAudienceEntry { ContactId = Guid.NewGuid(), Data = new CustomAudienceEntryData { EmailHash = "e" } } });
            ExecutingContext.Current.IoC.Get<ICustomAudienceBatchRepository>().BatchEntries(audienceId, CustomAudienceBatchSchema.Emails, 10);
            var progress = new List<string>();
            var process = new CryptoToolProcess();
            process.OnProgressChanged += p => progress.Add(p.Description + " " + p.Current + "/" + p.Total);

            process.Run();

            // Cleaning is the final step reported, and re-encryption reports 1/1 for the single
            // client.
            Assert.Equal("Cleaning the CymeVex database. 1/1", progress[progress.Count - 1]);
            Assert.Contains("Re-encrypting Komfo Clients credentials. 1/1", progress);
            // The manager decrypts with the current keys, so reading "old-token" shows the client
            // was re-encrypted.
            Assert.Equal("old-token", Scenario.Clients.GetKomfoClient(client.Id).AccountCredentials.AccessToken);
            var stored = Database.GetDatabase("master").GetItem(new ID(client.Id))[TemplateFieldIDs.KomfoClient.EncryptedApplicationSecret];
            Assert.Equal("app-secret", KeysOf("cymevex.cryptokeys").ConvertFromBase64StringAndDecrypt(stored));
            Assert.Equal(0, Rows("CustomAudienceEntry"));
            Assert.Equal(0, Rows("CustomAudienceBatch"));
        }

        [Fact]
        public void CryptoToolRefusesWithoutKeyConnectionStrings()
        {
            // Points the expired-keys setting at cymevex.cryptokeys.missing; with no key set
            // behind it, the tool must raise OnFatalError instead of running.
            ModuleFixture.Start("<cymeVex><managers><environmentSetup><CymeVexCryptoKeysExpiredConnectionStringName>cymevex.cryptokeys.missing</CymeVexCryptoKeysExpiredConnectionStringName></environmentSetup></managers></cymeVex>");
            var process = new CryptoToolProcess();
            var failed = false;
            process.OnFatalError += () => failed = true;

            process.Run();

            Assert.True(failed);
        }

        [Fact]
        public void CreateClientCommandOpensTheWizardAndRefreshesTheFolder()
        {
            ModuleFixture.Start();
            var folder = Database.GetDatabase("master").GetItem(ItemIDs.KomfoClientsRoot);

            // The command only opens the wizard and waits for its response; no refresh messages
            // are sent until the post-back.
            CommandManager.GetCommand("cymevex:createclient").Execute(new CommandContext(folder));
            var dialog = Assert.Single(Context.ClientPage.Dialogs);
            Assert.Equal("/sitecore/client/Applications/CymeVex/Dialogs/CreateClientWizard", dialog.Url);
            Assert.Equal("1000", dialog.Width);
            Assert.True(dialog.Response);
            Assert.Empty(Context.ClientPage.Messages);

            // After the wizard closes, the folder is loaded first and its children refreshed
            // second, in that order.
            Context.ClientPage.PostBack();
            Assert.Equal(new[] { "item:load(id=" + folder.ID + ")", "item:refreshchildren(id=" + folder.ID + ")" }, Context.ClientPage.Messages);
        }
    }
}
