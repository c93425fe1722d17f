// Stand-in for KomfoSharp (Komfo client library): fluent roots of the authenticated ads requests.
using System;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.Campaign.CustomAudiences;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.Campaigns.New;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Status.Fluent;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Fluent;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.New;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.Fluent;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.Fluent;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Fluent;
using KomfoSharp.Sessions.Fluent;

namespace KomfoSharp.Sessions.Authenticated.Requests.Fluent
{
    public class AuthenticatedRequests
    {
        internal AuthenticatedRequests()
        {
        }

        public AdsRequests Ads => new AdsRequests();
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.Fluent
{
    public class AdsRequests
    {
        internal AdsRequests()
        {
        }

        public CustomAudiencesRequests CustomAudiences => new CustomAudiencesRequests();

        public CampaignsRequests Campaigns => new CampaignsRequests();
    }

    public class CampaignsRequests
    {
        internal CampaignsRequests()
        {
        }

        public RequestCalling<INewCampaignRequest> New(Func<NewCampaignBuilder, NewCampaignBuilder> build) =>
            new RequestCalling<INewCampaignRequest>(build(new NewCampaignBuilder()).Request);

        public CampaignRequests CampaignId(string campaignId) => new CampaignRequests(campaignId);
    }

    public class CampaignRequests
    {
        private readonly string campaignId;

        internal CampaignRequests(string campaignId)
        {
            this.campaignId = campaignId;
        }

        public CampaignCustomAudiencesCalling CustomAudiences => new CampaignCustomAudiencesCalling(campaignId);
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.Fluent
{
    public class CustomAudiencesRequests
    {
        internal CustomAudiencesRequests()
        {
        }

        public RequestCalling<INewCustomAudienceRequest> New(Func<NewCustomAudienceBuilder, NewCustomAudienceBuilder> build) =>
            new RequestCalling<INewCustomAudienceRequest>(build(new NewCustomAudienceBuilder()).Request);

        public CustomAudienceRequests CustomAudienceId(string customAudienceId) => new CustomAudienceRequests(customAudienceId);
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Fluent
{
    public class CustomAudienceRequests
    {
        private readonly string customAudienceId;

        internal CustomAudienceRequests(string customAudienceId)
        {
            this.customAudienceId = customAudienceId;
        }

        public UsersRequests Users => new UsersRequests(customAudienceId);

        public CustomAudienceStatusCalling Status => new CustomAudienceStatusCalling(customAudienceId);

        public RequestCalling<ICustomAudienceDeleteRequest> Delete() =>
            new RequestCalling<ICustomAudienceDeleteRequest>(new CustomAudienceDeleteRequest { CustomAudienceId = customAudienceId });
    }
}
