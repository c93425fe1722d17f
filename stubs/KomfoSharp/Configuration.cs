// Stand-in for KomfoSharp (Komfo client library): configuration read from XML.
using System;
using System.Globalization;
using System.Xml;

namespace KomfoSharp.Configuration.Providers
{
    public interface IXmlSource
    {
        XmlNode GetXml();
    }

    public interface IConfigurationProvider
    {
        KomfoSharpConfiguration GetConfiguration();
    }

    public class KomfoSharpConfiguration
    {
        public EndpointsConfiguration EndpointsConfiguration { get; internal set; }
    }

    public class EndpointsConfiguration
    {
        public EndpointConfiguration CustomAudienceUsers { get; internal set; }
    }

    public class EndpointConfiguration
    {
        public int MaxEntriesPerCall { get; internal set; }
    }

    public abstract class XmlConfigurationProviderBase : IConfigurationProvider
    {
        private readonly Lazy<KomfoSharpConfiguration> configuration;

        protected XmlConfigurationProviderBase(IXmlSource xmlSource)
        {
            configuration = new Lazy<KomfoSharpConfiguration>(() => Read(xmlSource.GetXml()));
        }

        public KomfoSharpConfiguration GetConfiguration() => configuration.Value;

        private static KomfoSharpConfiguration Read(XmlNode node)
        {
            var max = node?.SelectSingleNode("endpoints/customAudienceUsers/@maxEntriesPerCall")?.Value;
            var users = new EndpointConfiguration { MaxEntriesPerCall = max == null ? 10000 : int.Parse(max, CultureInfo.InvariantCulture) };
            return new KomfoSharpConfiguration { EndpointsConfiguration = new EndpointsConfiguration { CustomAudienceUsers = users } };
        }
    }
}
