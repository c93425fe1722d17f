/*
 * Supplies KomfoSharp's XML configuration from the /sitecore/cymeVex/komfoSharp node of Sitecore
 * configuration. The parameterless constructor reads that node, while the other constructor
 * accepts any IXmlSource.
 */
using System.Xml;
using KomfoSharp.Configuration.Providers;
using Sitecore.Configuration;

namespace Sitecore.CymeVex.Infrastructure.Configuration
{
    public class SitecoreConfigurationProvider : XmlConfigurationProviderBase
    {
        public SitecoreConfigurationProvider()
            : this(new SitecoreConfigurationXmlSource())
        {
        }

        public SitecoreConfigurationProvider(IXmlSource xmlSource)
            : base(xmlSource)
        {
        }

        private class SitecoreConfigurationXmlSource : IXmlSource
        {
            public XmlNode GetXml()
            {
                return Factory.GetConfigNode("/sitecore/cymeVex/komfoSharp");
            }
        }
    }
}
