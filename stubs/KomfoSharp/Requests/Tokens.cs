// Stand-in for KomfoSharp (Komfo client library): OAuth 2.0 tokens request.
using System;
using KomfoSharp.Model;
using KomfoSharp.Provider;
using KomfoSharp.Sessions;

namespace KomfoSharp.Sessions.NonAuthenticated.Requests.OAuth20.Tokens
{
    public interface ITokensRequest : IKomfoRequest<ITokensResponse>
    {
    }

    public interface ITokensResponse
    {
        Token Data { get; }
    }

    public class TokensRequestBuilder
    {
        private readonly TokensRequest request = new TokensRequest();

        internal TokensRequestBuilder()
        {
        }

        public TokensRequestBuilder ClientId(string clientId)
        {
            request.ClientId = clientId;
            return this;
        }

        public TokensRequestBuilder ClientSecret(string clientSecret)
        {
            request.ClientSecret = clientSecret;
            return this;
        }

        public TokensRequestBuilder Scopes(TokenScopes scopes)
        {
            request.Scopes = scopes;
            return this;
        }

        public ITokensRequest Create() => request;
    }

    [Serializable]
    internal class TokensRequest : KomfoRequest<ITokensResponse>, ITokensRequest
    {
        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public TokenScopes Scopes { get; set; }

        internal override bool NeedsToken => false;

        internal override ITokensResponse Execute(KomfoAdAccount account, int maxEntriesPerCall) =>
            new TokensResponse { Data = account.IssueToken(ClientId, ClientSecret) };
    }

    [Serializable]
    internal class TokensResponse : KomfoResponse<Token>, ITokensResponse
    {
    }
}
