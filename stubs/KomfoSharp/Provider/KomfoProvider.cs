// Stand-in for KomfoSharp (Komfo client library): provider that carries requests to the Komfo platform.
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using KomfoSharp.Configuration.Providers;
using KomfoSharp.Sessions;

namespace KomfoSharp.Provider
{
    public enum KomfoStatusCode
    {
        CommunicationFailure = 1,
        InvalidRequest,
        InvalidClientCredentials,
        InvalidAccessToken,
        TooManyEntries,
        RowNotFound,
        DependencyExists
    }

    public class KomfoProviderException : Exception
    {
        public KomfoProviderException(KomfoStatusCode komfoStatusCode, HttpStatusCode httpStatusCode, string message)
            : base(message)
        {
            KomfoStatusCode = komfoStatusCode;
            HttpStatusCode = httpStatusCode;
        }

        public KomfoStatusCode KomfoStatusCode { get; }

        public HttpStatusCode HttpStatusCode { get; }
    }

    public interface IKomfoProvider
    {
        Task<TResponse> ExecuteAsync<TResponse>(IKomfoRequest<TResponse> request, string accessToken);
    }

    public class KomfoProvider : IKomfoProvider
    {
        private readonly IConfigurationProvider configurationProvider;

        public KomfoProvider(IConfigurationProvider configurationProvider)
        {
            this.configurationProvider = configurationProvider;
        }

        public Task<TResponse> ExecuteAsync<TResponse>(IKomfoRequest<TResponse> request, string accessToken)
        {
            try
            {
                return Task.FromResult(Execute((KomfoRequest<TResponse>)request, accessToken));
            }
            catch (KomfoProviderException ex)
            {
                return Task.FromException<TResponse>(ex);
            }
        }

        private TResponse Execute<TResponse>(KomfoRequest<TResponse> request, string accessToken)
        {
            var account = KomfoAdAccount.Current;
            var max = configurationProvider.GetConfiguration().EndpointsConfiguration.CustomAudienceUsers.MaxEntriesPerCall;
            for (var attempt = 1; ; attempt++)
            {
                if (Monitor.TryEnter(account, request.Polling?.Interval ?? TimeSpan.FromSeconds(30)))
                {
                    try
                    {
                        if (request.NeedsToken)
                        {
                            account.Authorize(accessToken);
                        }

                        return request.Execute(account, max);
                    }
                    finally
                    {
                        Monitor.Exit(account);
                    }
                }

                if (attempt >= (request.Polling?.MaxAttempts ?? 1))
                {
                    throw new KomfoProviderException(KomfoStatusCode.CommunicationFailure, HttpStatusCode.ServiceUnavailable, "The Komfo platform did not answer.");
                }
            }
        }
    }
}
