// Stand-in for the Komfo ad platform: the one in-process ad account (tokens, custom audiences, campaigns).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using KomfoSharp.Model;
using KomfoSharp.Sessions.Authenticated.Requests.Ads.CustomAudiences.CustomAudience.Users.Update;

namespace KomfoSharp.Provider
{
    public class KomfoAdAccount
    {
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromDays(60);
        private readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, AdCustomAudience> audiences = new Dictionary<string, AdCustomAudience>();
        private readonly Dictionary<string, AdCampaign> campaigns = new Dictionary<string, AdCampaign>();
        private long lastId = 23840000000000;

        public static KomfoAdAccount Current { get; } = new KomfoAdAccount();

        public IReadOnlyDictionary<string, AdCustomAudience> CustomAudiences => audiences;

        public IReadOnlyDictionary<string, AdCampaign> Campaigns => campaigns;

        public void Reset()
        {
            lock (this)
            {
                audiences.Clear();
                campaigns.Clear();
            }
        }

        internal static KomfoProviderException Error(KomfoStatusCode code, HttpStatusCode status, string message) => new KomfoProviderException(code, status, message);

        internal Token IssueToken(string clientId, string clientSecret)
        {
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(clientSecret))
            {
                throw Error(KomfoStatusCode.InvalidClientCredentials, HttpStatusCode.Unauthorized, "The client id and secret are required.");
            }

            var token = new Token { AccessToken = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"), ExpiresIn = TokenLifetime };
            tokens[token.AccessToken] = DateTime.UtcNow + TokenLifetime;
            return token;
        }

        internal void Authorize(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken) || !tokens.TryGetValue(accessToken, out var expires) || expires <= DateTime.UtcNow)
            {
                throw Error(KomfoStatusCode.InvalidAccessToken, HttpStatusCode.Unauthorized, "The access token is invalid or expired.");
            }
        }

        internal AdCustomAudience Audience(string id) => id != null && audiences.TryGetValue(id, out var audience)
            ? audience
            : throw Error(KomfoStatusCode.RowNotFound, HttpStatusCode.NotFound, $"Custom audience '{id}' does not exist.");

        internal AdCampaign Campaign(string id) => id != null && campaigns.TryGetValue(id, out var campaign)
            ? campaign
            : throw Error(KomfoStatusCode.RowNotFound, HttpStatusCode.NotFound, $"Campaign '{id}' does not exist.");

        internal AdCustomAudience AddAudience(string name, string description)
        {
            RequireName(name);
            var audience = new AdCustomAudience(NextId(), name, description);
            audiences.Add(audience.Id, audience);
            return audience;
        }

        internal AdCampaign AddCampaign(string key, string externalId, string name, string description)
        {
            RequireName(name);
            var campaign = new AdCampaign(NextId(), key, externalId, name, description);
            campaigns.Add(campaign.Id, campaign);
            return campaign;
        }

        internal void DeleteAudience(string id)
        {
            if (Audience(id).UsedByActiveAdSet)
            {
                throw Error(KomfoStatusCode.DependencyExists, HttpStatusCode.Conflict, $"Custom audience '{id}' is used by an active ad set.");
            }

            audiences.Remove(id);
            foreach (var campaign in campaigns.Values)
            {
                campaign.CustomAudienceIds.Remove(id);
            }
        }

        private static void RequireName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw Error(KomfoStatusCode.InvalidRequest, HttpStatusCode.BadRequest, "The name is required.");
            }
        }

        private string NextId() => (++lastId).ToString(CultureInfo.InvariantCulture);
    }

    public class AdCustomAudience
    {
        internal AdCustomAudience(string id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public string Id { get; }

        public string Name { get; }

        public string Description { get; }

        public bool UsedByActiveAdSet { get; set; }

        public IReadOnlyDictionary<UsersSchema, HashSet<string>> Users { get; } =
            Enum.GetValues(typeof(UsersSchema)).Cast<UsersSchema>().ToDictionary(schema => schema, schema => new HashSet<string>());

        public HashSet<string> FacebookApplicationIds { get; } = new HashSet<string>();

        internal int Count(bool valid) => Users.Sum(users => users.Value.Count(user => IsValid(users.Key, user) == valid));

        private static bool IsValid(UsersSchema schema, string user) =>
            user != null && Regex.IsMatch(user, schema == UsersSchema.FacebookIds ? @"^\d+\z" : @"^[0-9a-f]{64}\z");
    }

    public class AdCampaign
    {
        internal AdCampaign(string id, string externalCampaignKey, string externalCampaignId, string name, string description)
        {
            Id = id;
            ExternalCampaignKey = externalCampaignKey;
            ExternalCampaignId = externalCampaignId;
            Name = name;
            Description = description;
        }

        public string Id { get; }

        public string ExternalCampaignKey { get; }

        public string ExternalCampaignId { get; }

        public string Name { get; }

        public string Description { get; }

        public List<string> CustomAudienceIds { get; } = new List<string>();
    }
}
