/*
 * Lists the assemblies searched for entity formatters, and is loaded by
 * LoggingConfigurationManager as its attribute states.
 */
using System;
using System.Collections.Generic;
using Sitecore.CymeVex.Infrastructure.Configuration.Managers;
using Sitecore.CymeVex.Infrastructure.Configuration.Model.Logging;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Model
{
	[ConfigurationManager(ManagerType = typeof(LoggingConfigurationManager))]
	[Serializable]
	public class LoggingConfiguration : ConfigurationData
	{
		public LoggingConfiguration()
		{
			this.EntityFormatterAssemblies = new List<AssemblySettings>();
		}

		public static readonly LoggingConfiguration Empty = new LoggingConfiguration();

		public override bool IsEmpty
		{
			get
			{
				// Emptiness is by reference: a new instance with no assemblies is not Empty, only
				// the static one returned for a missing config node is.
				return ReferenceEquals(this, Empty);
			}
		}

		public List<AssemblySettings> EntityFormatterAssemblies { get; set; }
	}
}
