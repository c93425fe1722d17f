/*
 * Builds the SettingsConfiguration from named Sitecore settings. Each setting is read with a
 * default that applies when it is absent.
 */
using Sitecore.Configuration;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Managers
{
	public class SettingsConfigurationManager : ConfigurationManager
	{
		public override ConfigurationData GetConfigurationData()
		{
			// Defaults are page size 20, posting timeout 15 minutes, 10 sync failures, minimum
			// update frequency 15 as a plain count of minutes, sync timeout 1 hour, 15 minutes for
			// an empty update frequency, 20 API calls per minute, 500 custom audiences per client,
			// and both flags off. A new object is built on every call, and ConfigurationFactory
			// caches it. The object is never the static Empty, so IsEmpty is false for it even
			// when every value is a default.
			return new SettingsConfiguration
			{
				CustomAudiencesListPageSize = Settings.GetIntSetting(
					"Sitecore.CymeVex.CustomAudiencesList.PageSize", 20),
				CustomAudiencePostingTimeoutPeriod = Settings.GetTimeSpanSetting(
					"Sitecore.CymeVex.CustomAudiencePosting.TimeoutPeriod", System.TimeSpan.FromMinutes(15)),
				CustomAudienceSyncMaxNumberOfFailures = Settings.GetIntSetting(
					"Sitecore.CymeVex.CustomAudienceSync.MaxNumberOfFailures", 10),
				CustomAudienceSyncMinUpdateFrequencyMinutes = Settings.GetIntSetting(
					"Sitecore.CymeVex.CustomAudienceSync.MinUpdateFrequencyMinutes", 15),
                CustomAudienceSyncTimeoutPeriod = Settings.GetTimeSpanSetting(
                    "Sitecore.CymeVex.CustomAudienceSync.TimeoutPeriod", System.TimeSpan.FromHours(1)),
                TimeSpanForEmptyUpdateFrequency = Settings.GetTimeSpanSetting(
                    "Sitecore.CymeVex.CustomAudienceSync.TimeSpanForEmptyUpdateFrequency", System.TimeSpan.FromMinutes(15)),
                KomfoApiDefaultNumberOfCallsPerMinute = Settings.GetIntSetting(
                    "Sitecore.CymeVex.KomfoApi.DefaultNumberOfCallsPerMinute", 20),
				MaxCustomAudiencesCountPerKomfoClient = Settings.GetIntSetting(
					"Sitecore.CymeVex.MaxCustomAudiencesCountPerKomfoClient", 500),
                LoggingTraceToLog = Settings.GetBoolSetting(
                    "Sitecore.CymeVex.Logging.TraceToLog", false),
                DataAccessSqlServerPartitioningEnabled = Settings.GetBoolSetting(
                    "Sitecore.CymeVex.DataAccess.SqlServer.Partitioning.Enabled", false)
			};
		}
	}
}
