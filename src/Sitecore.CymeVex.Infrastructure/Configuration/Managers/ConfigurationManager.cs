/*
 * Base for classes that build one ConfigurationData object, with a helper for reading XML
 * attributes.
 */
using System.Xml;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;

namespace Sitecore.CymeVex.Infrastructure.Configuration.Managers
{
	public abstract class ConfigurationManager : IConfigurationManager
	{
	    public abstract ConfigurationData GetConfigurationData();

		protected string GetAttribute(XmlNode node, string attribute)
		{

			// A missing attribute collection or a missing attribute both give an empty string,
			// never null.
			return node.Attributes == null || node.Attributes[attribute] == null ? 
                string.Empty : node.Attributes[attribute].Value;

		}
	}
}
