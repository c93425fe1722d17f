// Stand-in for KomfoSharp (Komfo client library): add/remove users of a custom audience.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using KomfoSharp.Provider;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Add;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Remove;
using KomfoSharp.Sessions.Fluent;

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update
{
    public enum UsersSchema
    {
        Emails,
        PhoneNumbers,
        FacebookIds
    }

    [Serializable]
    public class UpdateUsersInCustomAudienceConfiguration
    {
        public UsersSchema Schema { get; internal set; }

        public List<string> Users { get; internal set; }

        public List<string> ApplicationIds { get; internal set; }
    }

    [Serializable]
    public class UpdateUsersInCustomAudienceResponseData
    {
        public int EntriesReceived { get; internal set; }
    }

    [Serializable]
    internal abstract class UpdateUsersRequest<TResponse> : KomfoRequest<TResponse>
    {
        public string CustomAudienceId { get; set; }

        public UpdateUsersInCustomAudienceConfiguration Configuration { get; set; }

        protected UpdateUsersInCustomAudienceResponseData Update(KomfoAdAccount account, int maxEntriesPerCall, bool add)
        {
            var audience = account.Audience(CustomAudienceId);
            var users = Configuration.Users;
            if (users.Count > maxEntriesPerCall)
            {
                throw KomfoAdAccount.Error(KomfoStatusCode.TooManyEntries, HttpStatusCode.RequestEntityTooLarge, $"{users.Count} users sent, at most {maxEntriesPerCall} are allowed per call.");
            }

            if (add)
            {
                audience.Users[Configuration.Schema].UnionWith(users);
                audience.FacebookApplicationIds.UnionWith(Configuration.ApplicationIds.Where(id => !string.IsNullOrEmpty(id)));
            }
            else
            {
                audience.Users[Configuration.Schema].ExceptWith(users);
            }

            return new UpdateUsersInCustomAudienceResponseData { EntriesReceived = users.Count };
        }
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Add
{
    public interface IAddUsersToCustomAudienceRequest : IKomfoRequest<IAddUsersToCustomAudienceResponse>
    {
    }

    public interface IAddUsersToCustomAudienceResponse
    {
        UpdateUsersInCustomAudienceResponseData Data { get; }
    }

    [Serializable]
    internal class AddUsersToCustomAudienceRequest : UpdateUsersRequest<IAddUsersToCustomAudienceResponse>, IAddUsersToCustomAudienceRequest
    {
        internal override IAddUsersToCustomAudienceResponse Execute(KomfoAdAccount account, int maxEntriesPerCall) =>
            new AddUsersToCustomAudienceResponse { Data = Update(account, maxEntriesPerCall, true) };
    }

    [Serializable]
    internal class AddUsersToCustomAudienceResponse : KomfoResponse<UpdateUsersInCustomAudienceResponseData>, IAddUsersToCustomAudienceResponse
    {
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Remove
{
    public interface IRemoveUsersFromCustomAudienceRequest : IKomfoRequest<IRemoveUsersFromCustomAudienceResponse>
    {
    }

    public interface IRemoveUsersFromCustomAudienceResponse
    {
        UpdateUsersInCustomAudienceResponseData Data { get; }
    }

    [Serializable]
    internal class RemoveUsersFromCustomAudienceRequest : UpdateUsersRequest<IRemoveUsersFromCustomAudienceResponse>, IRemoveUsersFromCustomAudienceRequest
    {
        internal override IRemoveUsersFromCustomAudienceResponse Execute(KomfoAdAccount account, int maxEntriesPerCall) =>
            new RemoveUsersFromCustomAudienceResponse { Data = Update(account, maxEntriesPerCall, false) };
    }

    [Serializable]
    internal class RemoveUsersFromCustomAudienceResponse : KomfoResponse<UpdateUsersInCustomAudienceResponseData>, IRemoveUsersFromCustomAudienceResponse
    {
    }
}

namespace KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update.Fluent
{
    public interface IUpdateUsersInCustomAudienceBuilder
    {
        IUsersHashingBuilder Emails(IEnumerable<string> emails);

        IUsersHashingBuilder PhoneNumbers(IEnumerable<string> phoneNumbers);

        IFacebookApplicationsBuilder FacebookIds(IEnumerable<string> facebookIds);
    }

    public interface IUsersHashingBuilder
    {
        ICreateCalling<UpdateUsersInCustomAudienceConfiguration> WithHashing(bool hashed);
    }

    public interface IFacebookApplicationsBuilder
    {
        ICreateCalling<UpdateUsersInCustomAudienceConfiguration> FacebookApplicationsIds(IEnumerable<string> applicationIds);
    }

    public class UsersRequests
    {
        private readonly string customAudienceId;

        internal UsersRequests(string customAudienceId)
        {
            this.customAudienceId = customAudienceId;
        }

        public RequestCalling<IAddUsersToCustomAudienceRequest> Add(Func<IUpdateUsersInCustomAudienceBuilder, ICreateCalling<UpdateUsersInCustomAudienceConfiguration>> build) =>
            new RequestCalling<IAddUsersToCustomAudienceRequest>(new AddUsersToCustomAudienceRequest { CustomAudienceId = customAudienceId, Configuration = Build(build) });

        public RequestCalling<IRemoveUsersFromCustomAudienceRequest> Remove(Func<IUpdateUsersInCustomAudienceBuilder, ICreateCalling<UpdateUsersInCustomAudienceConfiguration>> build) =>
            new RequestCalling<IRemoveUsersFromCustomAudienceRequest>(new RemoveUsersFromCustomAudienceRequest { CustomAudienceId = customAudienceId, Configuration = Build(build) });

        private static UpdateUsersInCustomAudienceConfiguration Build(Func<IUpdateUsersInCustomAudienceBuilder, ICreateCalling<UpdateUsersInCustomAudienceConfiguration>> build) =>
            build(new UpdateUsersBuilder()).Create();
    }

    internal class UpdateUsersBuilder : IUpdateUsersInCustomAudienceBuilder, IUsersHashingBuilder, IFacebookApplicationsBuilder, ICreateCalling<UpdateUsersInCustomAudienceConfiguration>
    {
        private readonly UpdateUsersInCustomAudienceConfiguration configuration = new UpdateUsersInCustomAudienceConfiguration { ApplicationIds = new List<string>() };

        public IUsersHashingBuilder Emails(IEnumerable<string> emails) => Users(UsersSchema.Emails, emails);

        public IUsersHashingBuilder PhoneNumbers(IEnumerable<string> phoneNumbers) => Users(UsersSchema.PhoneNumbers, phoneNumbers);

        public IFacebookApplicationsBuilder FacebookIds(IEnumerable<string> facebookIds) => Users(UsersSchema.FacebookIds, facebookIds);

        public ICreateCalling<UpdateUsersInCustomAudienceConfiguration> WithHashing(bool hashed)
        {
            if (!hashed)
            {
                configuration.Users = configuration.Users.Select(Hash).ToList();
            }

            return this;
        }

        public ICreateCalling<UpdateUsersInCustomAudienceConfiguration> FacebookApplicationsIds(IEnumerable<string> applicationIds)
        {
            configuration.ApplicationIds = applicationIds.ToList();
            return this;
        }

        public UpdateUsersInCustomAudienceConfiguration Create() => configuration;

        private UpdateUsersBuilder Users(UsersSchema schema, IEnumerable<string> users)
        {
            configuration.Schema = schema;
            configuration.Users = users.ToList();
            return this;
        }

        private string Hash(string user)
        {
            if (string.IsNullOrWhiteSpace(user))
            {
                return user;
            }

            var normalized = configuration.Schema == UsersSchema.PhoneNumbers ? new string(user.Where(char.IsDigit).ToArray()) : user.Trim().ToLowerInvariant();
            using (var sha256 = SHA256.Create())
            {
                return string.Concat(sha256.ComputeHash(Encoding.UTF8.GetBytes(normalized)).Select(b => b.ToString("x2", CultureInfo.InvariantCulture)));
            }
        }
    }
}
