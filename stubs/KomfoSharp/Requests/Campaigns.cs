// Stand-in for KomfoSharp (Komfo client library): campaign requests (new, custom audiences list and add).
using System;
using System.Collections.Generic;
using System.Linq;
using KomfoSharp.Provider;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.Campaign.CustomAudiences.Update.Add;
using KomfoSharp.Sessions.Fluent;

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.New
{
    public interface INewCampaignRequest : IKomfoRequest<INewCampaignResponse>
    {
    }

    public interface INewCampaignResponse
    {
        NewCampaignResponseData Data { get; }
    }

    [Serializable]
    public class NewCampaignResponseData
    {
        public string CampaignId { get; internal set; }
    }

    public class NewCampaignBuilder
    {
        internal NewCampaignBuilder()
        {
        }

        internal NewCampaignRequest Request { get; } = new NewCampaignRequest();

        public NewCampaignBuilder ExternalCampaignKey(string key)
        {
            Request.ExternalCampaignKey = key;
            return this;
        }

        public NewCampaignBuilder ExternalCampaignId(string id)
        {
            Request.ExternalCampaignId = id;
            return this;
        }

        public NewCampaignBuilder Name(string name)
        {
            Request.Name = name;
            return this;
        }

        public NewCampaignBuilder Description(string description)
        {
            Request.Description = description;
            return this;
        }
    }

    [Serializable]
    internal class NewCampaignRequest : KomfoRequest<INewCampaignResponse>, INewCampaignRequest
    {
        public string ExternalCampaignKey { get; set; }

        public string ExternalCampaignId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        internal override INewCampaignResponse Execute(KomfoAdAccount account, int maxEntriesPerCall) =>
            new NewCampaignResponse { Data = new NewCampaignResponseData { CampaignId = account.AddCampaign(ExternalCampaignKey, ExternalCampaignId, Name, Description).Id } };
    }

    [Serializable]
    internal class NewCampaignResponse : KomfoResponse<NewCampaignResponseData>, INewCampaignResponse
    {
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.Campaign.CustomAudiences
{
    public interface ICampaignCustomAudiencesRequest : IKomfoRequest<ICampaignCustomAudiencesResponse>
    {
    }

    public interface ICampaignCustomAudiencesResponse
    {
        IEnumerable<CampaignCustomAudience> Data { get; }
    }

    [Serializable]
    public class CampaignCustomAudience
    {
        public string Id { get; internal set; }
    }

    public class CampaignCustomAudiencesCalling : RequestCalling<ICampaignCustomAudiencesRequest>
    {
        private readonly string campaignId;

        internal CampaignCustomAudiencesCalling(string campaignId)
            : base(new CampaignCustomAudiencesRequest { CampaignId = campaignId })
        {
            this.campaignId = campaignId;
        }

        public RequestCalling<IAddCustomAudienceToCampaignRequest> Add(Func<AddCustomAudienceToCampaignBuilder, AddCustomAudienceToCampaignBuilder> build) =>
            new RequestCalling<IAddCustomAudienceToCampaignRequest>(build(new AddCustomAudienceToCampaignBuilder(campaignId)).Request);
    }

    [Serializable]
    internal class CampaignCustomAudiencesRequest : KomfoRequest<ICampaignCustomAudiencesResponse>, ICampaignCustomAudiencesRequest
    {
        public string CampaignId { get; set; }

        internal override ICampaignCustomAudiencesResponse Execute(KomfoAdAccount account, int maxEntriesPerCall) =>
            new CampaignCustomAudiencesResponse { Data = account.Campaign(CampaignId).CustomAudienceIds.Select(id => new CampaignCustomAudience { Id = id }).ToList() };
    }

    [Serializable]
    internal class CampaignCustomAudiencesResponse : KomfoResponse<IEnumerable<CampaignCustomAudience>>, ICampaignCustomAudiencesResponse
    {
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.Campaign.CustomAudiences.Update.Add
{
    public interface IAddCustomAudienceToCampaignRequest : IKomfoRequest<IAddCustomAudienceToCampaignResponse>
    {
    }

    public interface IAddCustomAudienceToCampaignResponse
    {
    }

    public class AddCustomAudienceToCampaignBuilder
    {
        internal AddCustomAudienceToCampaignBuilder(string campaignId)
        {
            Request = new AddCustomAudienceToCampaignRequest { CampaignId = campaignId };
        }

        internal AddCustomAudienceToCampaignRequest Request { get; }

        public AddCustomAudienceToCampaignBuilder CustomAudienceId(string customAudienceId)
        {
            Request.CustomAudienceId = customAudienceId;
            return this;
        }
    }

    [Serializable]
    internal class AddCustomAudienceToCampaignRequest : KomfoRequest<IAddCustomAudienceToCampaignResponse>, IAddCustomAudienceToCampaignRequest
    {
        public string CampaignId { get; set; }

        public string CustomAudienceId { get; set; }

        internal override IAddCustomAudienceToCampaignResponse Execute(KomfoAdAccount account, int maxEntriesPerCall)
        {
            var campaign = account.Campaign(CampaignId);
            var audience = account.Audience(CustomAudienceId);
            if (!campaign.CustomAudienceIds.Contains(audience.Id))
            {
                campaign.CustomAudienceIds.Add(audience.Id);
            }

            return new AddCustomAudienceToCampaignResponse();
        }
    }

    [Serializable]
    internal class AddCustomAudienceToCampaignResponse : IAddCustomAudienceToCampaignResponse
    {
    }
}
