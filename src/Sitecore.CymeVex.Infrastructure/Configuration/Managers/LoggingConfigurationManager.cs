/*
 * Reads the cymeVex/logging node of Sitecore configuration into a LoggingConfiguration that lists
 * the assemblies to scan for entity formatters.
 */
using System.Xml;
using Sitecore.Configuration;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;
using Sitecore.CymeVex.Infrastructure.Configuration.Model.Logging;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Managers
{
	public class LoggingConfigurationManager : ConfigurationManager
	{
		public override ConfigurationData GetConfigurationData()
		{
            const string nodePath = "cymeVex/logging";

			var node = Factory.GetConfigNode(nodePath, false);
			if (node == null)
			{
				// A missing node returns the shared Empty instance, which callers detect with
				// IsEmpty. A node without assembly entries instead returns a new, non-empty object
				// with an empty list.
				return LoggingConfiguration.Empty;
			}

			var settings = new LoggingConfiguration();
			var assemblyNodes = node.SelectNodes("entityFormatterAssemblies/assembly");
			if (assemblyNodes == null || assemblyNodes.Count == 0)
			{
				return settings;
			}

			foreach (XmlNode assemblyNode in assemblyNodes)
			{
				settings.EntityFormatterAssemblies.Add(this.GetAssemblySettings(assemblyNode));
			}

			return settings;
		}

		protected AssemblySettings GetAssemblySettings(XmlNode assemblyNode)
		{
			var settings = new AssemblySettings();
			if (assemblyNode.Attributes != null)
			{
				// A missing name attribute gives an empty Name, and null Attributes leaves it
				// null; AttributeEntityFormatterMapper skips both.
				settings.Name = this.GetAttribute(assemblyNode, "name");
			}
			return settings;
		}
	}
}
