/*
 * Holds the numeric, time and flag settings read by SettingsConfigurationManager.
 * ConfigurationFactory finds that manager through the attribute below and caches the result until
 * ten minutes pass without access.
 */
using System;
using Sitecore.CymeVex.Infrastructure.Configuration.Managers;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Model
{
	[ConfigurationManager(ManagerType = typeof(SettingsConfigurationManager))]
	[Serializable]
	public class SettingsConfiguration : ConfigurationData
	{
		public static readonly SettingsConfiguration Empty = new SettingsConfiguration();

		public int CustomAudiencesListPageSize { get; set; }

		public TimeSpan CustomAudiencePostingTimeoutPeriod { get; set; }

		public int CustomAudienceSyncMaxNumberOfFailures { get; set; }

		/// <summary>
		/// Stored as a whole number of minutes, unlike the TimeSpan timeout properties.
		/// </summary>
		public int CustomAudienceSyncMinUpdateFrequencyMinutes { get; set; }

        public TimeSpan CustomAudienceSyncTimeoutPeriod { get; set; }

        public TimeSpan TimeSpanForEmptyUpdateFrequency { get; set; }

        public bool DataAccessSqlServerPartitioningEnabled { get; set; }

        public bool LoggingTraceToLog { get; set; }

        public int KomfoApiDefaultNumberOfCallsPerMinute { get; set; }

		public int MaxCustomAudiencesCountPerKomfoClient { get; set; }

		public override bool IsEmpty
		{
			get
			{
				// True only for the static Empty instance; objects built by the manager never
				// match it.
				return ReferenceEquals(this, Empty);
			}
		}
	}
}
