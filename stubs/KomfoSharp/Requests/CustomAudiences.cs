// Stand-in for KomfoSharp (Komfo client library): custom audience requests (new, delete, status).
using System;
using KomfoSharp.Provider;
using KomfoSharp.Sessions.Fluent;

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.New
{
    public interface INewCustomAudienceRequest : IKomfoRequest<INewCustomAudienceResponse>
    {
    }

    public interface INewCustomAudienceResponse
    {
        NewCustomAudienceResponseData Data { get; }
    }

    [Serializable]
    public class NewCustomAudienceResponseData
    {
        public string CustomAudienceId { get; internal set; }
    }

    public class NewCustomAudienceBuilder
    {
        internal NewCustomAudienceBuilder()
        {
        }

        internal NewCustomAudienceRequest Request { get; } = new NewCustomAudienceRequest();

        public NewCustomAudienceBuilder Name(string name)
        {
            Request.Name = name;
            return this;
        }

        public NewCustomAudienceBuilder Description(string description)
        {
            Request.Description = description;
            return this;
        }
    }

    [Serializable]
    internal class NewCustomAudienceRequest : KomfoRequest<INewCustomAudienceResponse>, INewCustomAudienceRequest
    {
        public string Name { get; set; }

        public string Description { get; set; }

        internal override INewCustomAudienceResponse Execute(KomfoAdAccount account, int maxEntriesPerCall) =>
            new NewCustomAudienceResponse { Data = new NewCustomAudienceResponseData { CustomAudienceId = account.AddAudience(Name, Description).Id } };
    }

    [Serializable]
    internal class NewCustomAudienceResponse : KomfoResponse<NewCustomAudienceResponseData>, INewCustomAudienceResponse
    {
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience
{
    public interface ICustomAudienceDeleteRequest : IKomfoRequest<ICustomAudienceDeleteResponse>
    {
    }

    public interface ICustomAudienceDeleteResponse
    {
    }

    [Serializable]
    internal class CustomAudienceDeleteRequest : KomfoRequest<ICustomAudienceDeleteResponse>, ICustomAudienceDeleteRequest
    {
        public string CustomAudienceId { get; set; }

        internal override ICustomAudienceDeleteResponse Execute(KomfoAdAccount account, int maxEntriesPerCall)
        {
            account.DeleteAudience(CustomAudienceId);
            return new CustomAudienceDeleteResponse();
        }
    }

    [Serializable]
    internal class CustomAudienceDeleteResponse : ICustomAudienceDeleteResponse
    {
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Status
{
    public interface ICustomAudienceStatusRequest : IKomfoRequest<ICustomAudienceStatusResponse>
    {
    }

    public interface ICustomAudienceStatusResponse
    {
        CustomAudienceStatusResponseData Data { get; }
    }

    [Serializable]
    public class CustomAudienceStatusResponseData
    {
        public int ApproximateSize { get; internal set; }

        public int InvalidEntries { get; internal set; }
    }

    [Serializable]
    internal class CustomAudienceStatusRequest : KomfoRequest<ICustomAudienceStatusResponse>, ICustomAudienceStatusRequest
    {
        public string CustomAudienceId { get; set; }

        internal override ICustomAudienceStatusResponse Execute(KomfoAdAccount account, int maxEntriesPerCall)
        {
            var audience = account.Audience(CustomAudienceId);
            return new CustomAudienceStatusResponse { Data = new CustomAudienceStatusResponseData { ApproximateSize = audience.Count(true), InvalidEntries = audience.Count(false) } };
        }
    }

    [Serializable]
    internal class CustomAudienceStatusResponse : KomfoResponse<CustomAudienceStatusResponseData>, ICustomAudienceStatusResponse
    {
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Status.Fluent
{
    public class CustomAudienceStatusCalling : RequestCalling<ICustomAudienceStatusRequest>
    {
        internal CustomAudienceStatusCalling(string customAudienceId)
            : base(new CustomAudienceStatusRequest { CustomAudienceId = customAudienceId })
        {
        }
    }
}
