// Stand-in for Sitecore CMS (Sitecore.Kernel): marketing definitions, taxonomy and the Experience Analytics link.
using System;
using System.Globalization;
using Sitecore.Data;
using Sitecore.Marketing.Definitions.Campaigns;
using Sitecore.Marketing.Taxonomy.Model;
using Sitecore.StandIn;

namespace Sitecore.Marketing.Definitions
{
    public class DefinitionManagerFactory
    {
        public static DefinitionManagerFactory Default { get; } = new DefinitionManagerFactory();

        public IDefinitionManager<T> GetDefinitionManager<T>() where T : class => new DefinitionManager<T>();
    }

    public interface IDefinitionManager<T>
    {
        T Get(ID id, CultureInfo culture);
    }

    internal class DefinitionManager<T> : IDefinitionManager<T> where T : class
    {
        public T Get(ID id, CultureInfo culture)
        {
            lock (MarketingStore.Sync)
            {
                CampaignActivityDefinition campaign;
                return id != null && MarketingStore.Campaigns.TryGetValue(id, out campaign) ? campaign as T : null;
            }
        }
    }
}

namespace Sitecore.Marketing.Definitions.Campaigns
{
    public interface ICampaignActivityDefinition
    {
        ID Id { get; }
        string Name { get; }
        string Description { get; }
        string CreatedBy { get; }
        DateTime CreatedDate { get; }
        DateTime? StartDate { get; }
        DateTime? EndDate { get; }
        TaxonUri ChannelUri { get; }
        TaxonUri CampaignGroupUri { get; }
    }

    internal class CampaignActivityDefinition : ICampaignActivityDefinition
    {
        public ID Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public TaxonUri ChannelUri { get; set; }
        public TaxonUri CampaignGroupUri { get; set; }
    }
}

namespace Sitecore.Marketing.Taxonomy
{
    using Sitecore.Marketing.Taxonomy.Model.Channel;

    public static class TaxonomyManager
    {
        public static TaxonomyProvider Provider { get; } = new TaxonomyProvider();
    }

    public class TaxonomyProvider
    {
        public T GetManager<T>() where T : new() => new T();
    }

    public class ChannelTaxonomyManager
    {
        public Channel GetChannel(TaxonUri uri, CultureInfo culture) => MarketingStore.Taxon<Channel>(uri);

        public ChannelGroup GetChannelGroup(TaxonUri uri, CultureInfo culture) => MarketingStore.Taxon<ChannelGroup>(uri);
    }

    public class CampaignGroupTaxonomyManager
    {
        public CampaignGroup GetCampaignGroup(TaxonUri uri, CultureInfo culture)
        {
            try
            {
                return MarketingStore.Taxon<CampaignGroup>(uri);
            }
            catch (InvalidTaxonUriException)
            {
                return null;
            }
        }
    }

    [Serializable]
    public class InvalidTaxonUriException : Exception
    {
        internal InvalidTaxonUriException(string message) : base(message)
        {
        }
    }
}

namespace Sitecore.Marketing.Taxonomy.Model
{
    public class TaxonUri
    {
        internal TaxonUri(ID id)
        {
            Id = id;
        }

        internal ID Id { get; }
    }

    public class Taxon
    {
        public string Name { get; internal set; }
    }

    public class CampaignGroup : Taxon
    {
    }
}

namespace Sitecore.Marketing.Taxonomy.Model.Channel
{
    public class Channel : Taxon
    {
    }

    public class ChannelGroup : Taxon
    {
    }
}

namespace Sitecore.ExperienceAnalytics.Client
{
    public class LinkBuilder
    {
        public string GetReportLink(ICampaignActivityDefinition campaign)
        {
            return "/sitecore/client/Applications/ExperienceAnalytics/Dashboard/Campaigns/Campaign?campaignId=" + campaign.Id.Guid.ToString("D");
        }
    }
}
