/*
 * Manages Komfo client records: it reads and updates them through the repository and creates them
 * through the CreateKomfoClient pipeline. The async overload first obtains an OAuth 2.0 access
 * token from Komfo with the application credentials on a non-authenticated session. It then builds
 * the client with both credential sets and runs the pipeline, with Sitecore security disabled by
 * default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.Abstractions;
using Sitecore.Diagnostics;
using KomfoSharp.Model;
using KomfoSharp.Sessions.Fluent;
using KomfoSharp.Sessions.NonAuthenticated.Requests.OAuth20.Tokens;

namespace Sitecore.CymeVex
{
    using Sitecore.CymeVex.Domain.Repositories;
    using Sitecore.CymeVex.Pipelines.CreateKomfoClient;

    using KomfoSharp;

    public class KomfoClientManager : IKomfoClientManager
    {
        #region Properties

        protected ICorePipeline CorePipeline { get; private set; }

        protected IKomfoClientRepository KomfoClientRepository { get; private set; }

        protected IKomfoSessions KomfoSessions { get; private set; }

        #endregion

        #region Constructors

        public KomfoClientManager(IKomfoClientRepository komfoClientRepository, IKomfoSessions komfoSessions, ICorePipeline corePipeline)
        {
            KomfoClientRepository = komfoClientRepository;

            KomfoSessions = komfoSessions;

            CorePipeline = corePipeline;
        }

        #endregion

        #region IKomfoClientManager Members

        /// <summary>
        /// ToList reads the whole result immediately instead of leaving a lazy query to the caller.
        /// </summary>
        public IEnumerable<KomfoClient> GetKomfoClients()
        {
            return KomfoClientRepository.GetKomfoClients().ToList();
        }

        public KomfoClient GetKomfoClient(Guid komfoClientId)
        {
            return KomfoClientRepository.GetKomfoClient(komfoClientId);
        }

        public KomfoClient GetKomfoClient(string komfoClientName)
        {
            return KomfoClientRepository.GetKomfoClient(komfoClientName);
        }

        /// <summary>
        /// Creation always goes through the pipeline, never directly to the repository.
        /// </summary>
        public void CreateKomfoClient(KomfoClient komfoClient)
        {
            var pipelineArgs = new CreateKomfoClientPipelineArgs(komfoClient);

            var pipeline = new CreateKomfoClientPipeline(CorePipeline);

            pipeline.Run(pipelineArgs);
        }

        /// <summary>
        /// The token request must succeed before anything is stored; if it throws, no client is
        /// created.
        /// </summary>
        public async Task<KomfoClient> CreateKomfoClientAsync(
            string komfoClientName,
            ApplicationCredentials applicationCredentials,
            bool disableSecurityCheck = true)
        {
            Assert.ArgumentNotNull(komfoClientName, "komfoClient");
            Assert.ArgumentCondition(applicationCredentials != null, "komfoClient", "Application credentials should not be null");

            using (var session = KomfoSessions.NonAuthenticated.Create())
            {
                // Requests read and write scopes using the application id and secret.
                ITokensRequest tokensRequest = session.Requests.OAuth20.Tokens.ClientId(applicationCredentials.ApplicationId).ClientSecret(applicationCredentials.ApplicationSecret).Scopes(TokenScopes.Read | TokenScopes.Write).Create();

                var tokensResponse = await session.ExecuteAsync(tokensRequest);

                // The expiry is stored with the current UTC time as the issue time, so later code
                // can work out when the token lapses.
                KomfoClient komfoClient = new KomfoClient(komfoClientName, applicationCredentials, new AccountCredentials(tokensResponse.Data.AccessToken, tokensResponse.Data.ExpiresIn, DateTime.UtcNow));

                // Defaults to true, so callers that pass nothing bypass Sitecore item security
                // during creation.
                if (disableSecurityCheck)
                {
                    using (new Sitecore.SecurityModel.SecurityDisabler())
                    {
                        CreateKomfoClient(komfoClient);

                        return komfoClient;
                    }
                }

                // Reached only when the security check is kept, so the pipeline runs under the
                // caller's own rights.
                CreateKomfoClient(komfoClient);

                return komfoClient;
            }
        }

        /// <summary>
        /// Updates go straight to the repository without passing through the pipeline.
        /// </summary>
        public void UpdateKomfoClient(KomfoClient komfoClient)
        {
            KomfoClientRepository.UpdateKomfoClient(komfoClient);
        }

        #endregion
    }
}
