/*
 * Refreshes the stored access token of each Komfo client whose token expires within a configurable
 * window, one day by default. Run skips instances not allowed to run scheduling agents, then uses
 * a static flag guarded by a static lock so only one renewal pass runs at a time across all agent
 * instances in the process. The pass runs on a thread-pool task: Renew loads the clients in the
 * shell site with security disabled and processes them in parallel. ProcessKomfoClient requests a
 * new token from the application credentials and saves it through the client manager. Errors are
 * logged rather than rethrown.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using KomfoSharp;
using KomfoSharp.Model;
using KomfoSharp.Sessions.NonAuthenticated.Requests.OAuth20.Tokens;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Logging;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.SecurityModel;
using Sitecore.Sites;

namespace Sitecore.CymeVex.Schedules
{
    /// <summary>
    /// The agent is responsible for renewing Komfo client credentials in the background.
    /// </summary>
    public class RenewKomfoClientsCredentialsAgent : SchedulingAgent
    {
        /// <summary>
        /// <c>true</c> if the agent is running, otherwise <c>false</c>.
        /// </summary>
        private static bool IsRun;

        /// <summary>
        /// The sync root.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="RenewKomfoClientsCredentialsAgent" /> class.
        /// </summary>
        /// <param name="environmentSetup">The environment setup.</param>
        /// <param name="komfoClientManager">The Komfo Client manager.</param>
        /// <param name="komfoSessions">The Komfo sessions.</param>
        public RenewKomfoClientsCredentialsAgent(
            IEnvironmentSetup environmentSetup,
            IKomfoClientManager komfoClientManager, 
            IKomfoSessions komfoSessions)
            : this(environmentSetup, komfoClientManager, komfoSessions, TimeSpan.FromDays(1))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RenewKomfoClientsCredentialsAgent" /> class.
        /// </summary>
        /// <param name="environmentSetup">The environment setup.</param>
        /// <param name="komfoClientManager">The komfo client manager.</param>
        /// <param name="komfoSessions">The komfo sessions.</param>
        /// <param name="remainedTimeToExpire">The remained time to expire.</param>
        public RenewKomfoClientsCredentialsAgent(
            IEnvironmentSetup environmentSetup,
            IKomfoClientManager komfoClientManager, 
            IKomfoSessions komfoSessions, 
            TimeSpan remainedTimeToExpire)
            : base(environmentSetup)
        {
            this.KomfoClientManager = komfoClientManager;
            this.KomfoSessions = komfoSessions;
            this.RemainedTimeToExpire = remainedTimeToExpire;
        }

        /// <summary>
        /// Sets the time to renew the credentials (format to use hh:mm:ss).
        /// </summary>
        /// <value>The time left toward expired date.</value>
        public string RenewIfExpiresIn
        {
            // TimeSpan.ToString uses the constant format, so the default one-day window reads back
            // as "1.00:00:00".
            get => this.RemainedTimeToExpire.ToString();

            // Parsing with the invariant culture accepts values such as "12:00:00" (twelve hours)
            // or "2.00:00:00" (two days); a string that is not a valid TimeSpan throws
            // FormatException.
            set => this.RemainedTimeToExpire = TimeSpan.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the komfo sessions.
        /// </summary>
        /// <value>
        /// The komfo sessions.
        /// </value>
        protected IKomfoSessions KomfoSessions { get; private set; }

        /// <summary>
        /// Gets the remains time to expire.
        /// </summary>
        /// <value>The remains time to expire.</value>
        protected TimeSpan RemainedTimeToExpire { get; private set; }

        /// <summary>
        /// Gets the komfo client manager.
        /// </summary>
        /// <value>
        /// The komfo client manager.
        /// </value>
        protected IKomfoClientManager KomfoClientManager { get; private set; }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        public async Task Run()
        {
            // This check comes before the flag is touched, so a disallowed instance never marks a
            // run as active.
            if (!this.EnvironmentSetup.RunSchedulingAgentsAllowed())
            {
                ExecutingContext.Current.Log.LogMessage("The renew Komfo Clients credentials agent run is not allowed on the current instance. Skipped", LogLevel.Debug, this);
                return;
            }

            var isRunAlready = false;
            // Test and set happen under one lock, so two overlapping calls cannot both see the
            // flag as false and start two passes.
            lock (SyncRoot)
            {
                if (IsRun)
                {
                    isRunAlready = true;
                }
                else
                {
                    IsRun = true;
                }
            }

            if (isRunAlready)
            {
                ExecutingContext.Current.Log.LogMessage("The renew Komfo Clients credentials agent is running already. Skipped.", LogLevel.Info, this);
                return;
            }

            // The finally block clears the flag even if the pass throws, so a failed run does not
            // block every later run.
            await Task.Run(() =>
            {
                try
                {
                    ExecutingContext.Current.Log.LogMessage("The renew Komfo Clients credentials agent is being started.", LogLevel.Debug, this);
                    this.Renew();
                }
                finally
                {
                    lock (SyncRoot)
                    {
                        IsRun = false;
                    }
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Renews the credentials.
        /// </summary>
        protected void Renew()
        {
            try
            {
                System.Collections.Generic.List<KomfoClient> komfoClients;
                // ToList runs the query while the shell site and disabled security are still in
                // effect, and gives a count for the log below.
                using (new SiteContextSwitcher(SiteContext.GetSite("shell")))
                {
                    using (new SecurityDisabler())
                    {
                        komfoClients = this.KomfoClientManager.GetKomfoClients().ToList();
                    }
                }

                ExecutingContext.Current.Log.LogMessage($"Komfo Clients count: {komfoClients.Count}", LogLevel.Debug, this);
                // Each client's async work is blocked on with Wait, so Renew returns only after
                // every client is handled; per-client errors are caught inside ProcessKomfoClient
                // and do not stop the other clients.
                Parallel.ForEach(komfoClients, komfoClient => this.ProcessKomfoClient(komfoClient).Wait());
            }
            catch (Exception ex)
            {
                // Catches failures from loading the clients and anything escaping the parallel
                // loop, so Run's task still completes normally.
                ExecutingContext.Current.Log.LogMessage("Cannot renew account credentials.", LogLevel.Error, this, ex);
            }
        }

        /// <summary>
        /// Processes the Komfo Client.
        /// </summary>
        /// <param name="komfoClient">The Komfo Client.</param>
        protected async Task ProcessKomfoClient(KomfoClient komfoClient)
        {
            try
            {
                // A failed assertion throws into the catch below, so a client without credentials
                // or an access token is logged and skipped.
                Assert.IsNotNull(komfoClient.AccountCredentials, "komfoClient.AccountCredentials != null");
                Assert.IsNotNullOrEmpty(komfoClient.AccountCredentials.AccessToken, "komfoClient.AccountCredentials.AccessToken is not null or empty");

                ExecutingContext.Current.Log.LogMessage($"Komfo Client: {komfoClient.Name} ({komfoClient.Id})", LogLevel.Debug, this);
                // RequestedDate is compared with UtcNow, so it must hold UTC; renewal writes it
                // that way below.
                var expiresAtDate = komfoClient.AccountCredentials.RequestedDate.Add(komfoClient.AccountCredentials.ExpiresIn);
                var remains = expiresAtDate.Subtract(DateTime.UtcNow);
                // Example: requested at 10:00 with ExpiresIn of two hours gives 12:00; at 11:00
                // one hour remains, which is within the one-day default, so the token is renewed.
                // An already expired token gives a negative remainder and is renewed too.
                if (remains <= this.RemainedTimeToExpire)
                {
                    ITokensResponse tokensResponse;
                    // The session is disposed once the response arrives; only the response data is
                    // used afterwards.
                    using (var komfoSession = this.KomfoSessions.NonAuthenticated.Create())
                    {
                        // The request authenticates with the application id and secret alone and
                        // asks for both read and write scopes.
                        var tokensRequest = komfoSession.Requests
                                                        .OAuth20
                                                        .Tokens
                                                        .ClientId(komfoClient.ApplicationCredentials.ApplicationId)
                                                        .ClientSecret(komfoClient.ApplicationCredentials.ApplicationSecret)
                                                        .Scopes(TokenScopes.Read | TokenScopes.Write)
                                                        .Create();
                        ExecutingContext.Current.Log.LogMessage($"Executing the tokens request.", LogLevel.Debug, this);
                        tokensResponse = await komfoSession.ExecuteAsync(tokensRequest);
                    }

                    ExecutingContext.Current.Log.LogMessage($"Received the tokens response.", LogLevel.Debug, this);

                    // The in-memory credentials are updated first and then persisted as a whole by
                    // UpdateKomfoClient.
                    komfoClient.AccountCredentials.AccessToken = tokensResponse.Data.AccessToken;
                    komfoClient.AccountCredentials.ExpiresIn = tokensResponse.Data.ExpiresIn;
                    // Expiry is measured from when the response was received, not from when the
                    // request was sent.
                    komfoClient.AccountCredentials.RequestedDate = DateTime.UtcNow;

                    // Saving uses the same shell site and disabled security as loading, since this
                    // runs on a background thread without a request context.
                    using (new SiteContextSwitcher(SiteContext.GetSite("shell")))
                    {
                        using (new SecurityDisabler())
                        {
                            this.KomfoClientManager.UpdateKomfoClient(komfoClient);
                        }
                    }

                    ExecutingContext.Current.Log.LogMessage($"The account credentials are renewed.", LogLevel.Debug, this);
                }
                else
                {
                    ExecutingContext.Current.Log.LogMessage("Account credentials are up-to-date.", LogLevel.Debug, this);
                }
            }
            catch (Exception ex)
            {
                // Only the client id is logged here, because a failure may have happened before
                // the name was logged.
                ExecutingContext.Current.Log.LogMessage($"Cannot renew account credentials. Komfo Client: {komfoClient.Id}", LogLevel.Error, this, ex);
            }
        }
    }
}
