using System;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.CymeVex.Infrastructure.Logging;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.CymeVex.Infrastructure.Security.Cryptography;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    [Collection("Module")]
    public class InfrastructureTests
    {
        [Fact]
        public void CryptoServiceRoundTripsAndFallsBackToExpiredKeys()
        {
            ModuleFixture.Start();
            // The ciphertext must differ from the text and must decrypt back to it.
            var cryptoService = ExecutingContext.Current.IoC.Get<ICryptoService>();
            var encrypted = cryptoService.EncryptAndConvertToBase64String("access-token");
            Assert.NotEqual("access-token", encrypted);
            Assert.Equal("access-token", cryptoService.ConvertFromBase64StringAndDecrypt(encrypted));

            var setup = ExecutingContext.Current.IoC.Get<IEnvironmentSetup>();
            // Keys from the expired connection string still decrypt. Text encrypted with them must
            // be readable by the current service.
            var expiredKeys = new CryptoKeysConnectionStringReader(setup.CymeVexCryptoKeysExpiredConnectionStringName).ParseAll();
            var encryptedWithExpiredKeys = new AesManagedCryptoService(expiredKeys).EncryptAndConvertToBase64String("access-token");
            Assert.NotEqual(encrypted, encryptedWithExpiredKeys);
            Assert.Equal("access-token", cryptoService.ConvertFromBase64StringAndDecrypt(encryptedWithExpiredKeys));
        }

        [Fact]
        public void SettingsComeFromConfigAndDefaultWhenAbsent()
        {
            // Only the page size is overridden. The per-client maximum keeps its default of 500.
            ModuleFixture.Start(ModuleFixture.Setting("Sitecore.CymeVex.CustomAudiencesList.PageSize", "7"));
            var settings = ExecutingContext.Current.Configuration.Get<SettingsConfiguration>();
            Assert.Equal(7, settings.CustomAudiencesListPageSize);
            Assert.Equal(500, settings.MaxCustomAudiencesCountPerKomfoClient);

            // Restarting without the override shows the defaults: page size 20, a one-hour sync
            // timeout and partitioning off.
            ModuleFixture.Start(false);
            settings = ExecutingContext.Current.Configuration.Get<SettingsConfiguration>();
            Assert.Equal(20, settings.CustomAudiencesListPageSize);
            Assert.Equal(TimeSpan.FromHours(1), settings.CustomAudienceSyncTimeoutPeriod);
            Assert.False(settings.DataAccessSqlServerPartitioningEnabled);
        }

        [Fact]
        public void IsoDatesRoundTrip()
        {
            // Whole seconds and UTC kind, so an exact round trip through the ISO string is
            // expected.
            var utc = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            Assert.Equal(utc, utc.ToUtcIso().IsoToUtc());
            Assert.Equal(utc, utc.ToUtcIso().IsoToNullableUtc());
            // Text that does not parse gives null. A null date gives a string that parses back to
            // null.
            Assert.Null("not a date".IsoToNullableUtc());
            Assert.Null(((DateTime?)null).ToUtcIso().IsoToNullableUtc());
        }

        [Fact]
        public void TraceMessagesAreLoggedOnlyWhenTraceToLogIsOn()
        {
            // The log file lives under the returned web root, and each start gets its own. Trace
            // messages are dropped unless TraceToLog is on.
            var webRoot = ModuleFixture.Start();
            new LogManager().LogMessage("trace marker", LogLevel.Trace, this);
            new LogManager().LogMessage("info marker", LogLevel.Info, this);
            Assert.DoesNotContain("trace marker", ModuleFixture.Log(webRoot));
            Assert.Contains("info marker", ModuleFixture.Log(webRoot));

            webRoot = ModuleFixture.Start(ModuleFixture.Setting("Sitecore.CymeVex.Logging.TraceToLog", "true"));
            new LogManager().LogMessage("trace marker", LogLevel.Trace, this);
            Assert.Contains("trace marker", ModuleFixture.Log(webRoot));
        }
    }
}
