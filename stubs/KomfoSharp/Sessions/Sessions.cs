// Stand-in for KomfoSharp (Komfo client library): sessions, request base types and fluent calling.
using System;
using System.Threading.Tasks;
using KomfoSharp.Model;
using KomfoSharp.Provider;
using KomfoSharp.Sessions.Authenticated.Requests.Fluent;
using KomfoSharp.Sessions.Configuration;
using KomfoSharp.Sessions.Fluent;
using KomfoSharp.Sessions.NonAuthenticated.Requests.OAuth20.Tokens;

namespace KomfoSharp.Sessions
{
    public interface IKomfoRequest<TResponse>
    {
    }

    [Serializable]
    internal abstract class KomfoRequest
    {
        public PollingConfiguration Polling { get; internal set; }
    }

    [Serializable]
    internal abstract class KomfoRequest<TResponse> : KomfoRequest, IKomfoRequest<TResponse>
    {
        internal virtual bool NeedsToken => true;

        internal abstract TResponse Execute(KomfoAdAccount account, int maxEntriesPerCall);
    }

    [Serializable]
    internal abstract class KomfoResponse<TData>
    {
        public TData Data { get; internal set; }
    }
}

namespace KomfoSharp.Sessions.Configuration
{
    [Serializable]
    public class PollingConfiguration
    {
        public int MaxAttempts { get; set; } = 10;

        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(5);
    }
}

namespace KomfoSharp.Sessions.Fluent
{
    public interface ICreateCalling<out T>
    {
        T Create();
    }

    public class Calling<T> : ICreateCalling<T>
    {
        private readonly Func<T> create;

        internal Calling(Func<T> create)
        {
            this.create = create;
        }

        public T Create() => create();
    }

    public class RequestCalling<T> : Calling<T>
    {
        private readonly KomfoRequest request;

        internal RequestCalling(KomfoRequest request)
            : base(() => (T)(object)request)
        {
            this.request = request;
        }

        public ICreateCalling<T> WithPolling() => WithPolling(polling => polling);

        public ICreateCalling<T> WithPolling(Func<PollingConfiguration, PollingConfiguration> configure)
        {
            request.Polling = configure(new PollingConfiguration()) ?? new PollingConfiguration();
            return this;
        }
    }
}

namespace KomfoSharp.Sessions.Authenticated
{
    public interface IAuthenticatedSession
    {
        AuthenticatedRequests Requests { get; }

        Task<TResponse> ExecuteAsync<TResponse>(IKomfoRequest<TResponse> request);
    }

    public class AuthenticatedSessions
    {
        private readonly IKomfoProvider provider;

        internal AuthenticatedSessions(IKomfoProvider provider)
        {
            this.provider = provider;
        }

        public ICreateCalling<IAuthenticatedSession> Token(Token token) => new Calling<IAuthenticatedSession>(() => new AuthenticatedSession(provider, token));
    }

    internal class AuthenticatedSession : IAuthenticatedSession
    {
        private readonly IKomfoProvider provider;
        private readonly Token token;

        internal AuthenticatedSession(IKomfoProvider provider, Token token)
        {
            this.provider = provider;
            this.token = token;
        }

        public AuthenticatedRequests Requests { get; } = new AuthenticatedRequests();

        public Task<TResponse> ExecuteAsync<TResponse>(IKomfoRequest<TResponse> request) => provider.ExecuteAsync(request, token?.AccessToken);
    }
}

namespace KomfoSharp.Sessions.NonAuthenticated
{
    public class NonAuthenticatedSession : IDisposable
    {
        private readonly IKomfoProvider provider;
        private bool disposed;

        internal NonAuthenticatedSession(IKomfoProvider provider)
        {
            this.provider = provider;
        }

        public NonAuthenticatedRequests Requests { get; } = new NonAuthenticatedRequests();

        public Task<ITokensResponse> ExecuteAsync(ITokensRequest request) =>
            disposed ? throw new ObjectDisposedException(nameof(NonAuthenticatedSession)) : provider.ExecuteAsync(request, null);

        public void Dispose() => disposed = true;
    }

    public class NonAuthenticatedRequests
    {
        internal NonAuthenticatedRequests()
        {
        }

        public OAuth20Requests OAuth20 => new OAuth20Requests();
    }

    public class OAuth20Requests
    {
        internal OAuth20Requests()
        {
        }

        public TokensRequestBuilder Tokens => new TokensRequestBuilder();
    }
}
