/*
 * Web API endpoints for a wizard that registers a Komfo client. AccountCredentials exchanges an
 * application id and secret for an OAuth access token and returns it encrypted as base64. Index
 * then receives the full client model with that encrypted token, decrypts it and stores the new
 * client through the client manager, so the token step must come first. ClientExists lets the UI
 * check whether a name is already taken. Every call must come from an administrator with a valid
 * anti-forgery token, and exceptions are logged and turned into error responses by the class
 * filters.
 */
namespace Sitecore.CymeVex.Client.Dialogs.CreateClientWizard.Controllers
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web.Http;

    using KomfoSharp;
    using KomfoSharp.Model;
    using KomfoSharp.Sessions.NonAuthenticated.Requests.OAuth20.Tokens;

    using Sitecore.CymeVex.Client.Dialogs.CreateClientWizard.Models;
    using Sitecore.CymeVex.Client.Filters;
    using Sitecore.CymeVex.Client.Model;
    using Sitecore.CymeVex.Domain;
    using Sitecore.CymeVex.Domain.Model;
    using Sitecore.CymeVex.Infrastructure;
    using Sitecore.CymeVex.Infrastructure.Extensions;
    using Sitecore.CymeVex.Infrastructure.Security.Cryptography;
    using Sitecore.SecurityModel;
    using Sitecore.Web.Http.Filters;

    [SitecoreAuthorize(AdminsOnly = true)]
    [ValidateHttpAntiForgeryToken]
    [LogExceptions]
    public class CymeVexCreateClientWizardController : ApiController
    {
        /// <summary>
        /// Web API uses this parameterless constructor and resolves both services from the
        /// executing context's IoC container; the other constructor allows the services to be
        /// supplied directly.
        /// </summary>
        public CymeVexCreateClientWizardController()
            : this(ExecutingContext.Current.IoC.Get<IKomfoClientManager>(), ExecutingContext.Current.IoC.Get<ICryptoService>())
        {
        }

        public CymeVexCreateClientWizardController(IKomfoClientManager komfoClientManager, ICryptoService cryptoService)
        {
            this.KomfoClientManager = komfoClientManager;
            this.CryptoService = cryptoService;
        }

        protected IKomfoClientManager KomfoClientManager { get; private set; }

        protected ICryptoService CryptoService { get; private set; }

        [HttpPost]
        public async Task<DataResponse<AccountCredentialsModel>> AccountCredentials([FromBody] ApplicationCredentialsModel applicationCredentials)
        {
            // Invalid input produces a 400 response carrying the model state errors; it is thrown
            // because the action's declared return type cannot carry an error response.
            if (!this.ModelState.IsValid)
            {
                var errorResponse = this.Request.CreateErrorResponse(HttpStatusCode.BadRequest, this.ModelState);
                throw new HttpResponseException(errorResponse);
            }

            // A new non-authenticated session is created for each call and disposed once the token
            // response has been read.
            var komfoSessions = ExecutingContext.Current.IoC.Get<IKomfoSessions>();
            using (var nonAuthenticatedSession = komfoSessions.NonAuthenticated.Create())
            {
                var tokensRequest = nonAuthenticatedSession.Requests.OAuth20.Tokens
                    .ClientId(applicationCredentials.ApplicationId)
                    .ClientSecret(applicationCredentials.ApplicationSecret)
                    .Scopes(TokenScopes.Write | TokenScopes.Offline)
                    .Create();

                // Any exception from the token call, including a Komfo provider failure, reaches
                // the class-level LogExceptions filter, which builds the error response.
                var tokensResponse = await nonAuthenticatedSession.ExecuteAsync(tokensRequest).ConfigureAwait(true);
                // The token is encrypted before it is returned, so the browser only holds
                // ciphertext, and Index decrypts it with the same crypto service; the model
                // converts implicitly to DataResponse.
                return new AccountCredentialsModel
                {
                    EncryptedAccessToken = this.CryptoService.EncryptAndConvertToBase64String(tokensResponse.Data.AccessToken), 
                    ExpiresIn = tokensResponse.Data.ExpiresIn
                };
            }            
        }

        [HttpPost]
        [ApplyShellContext]
        public DataResponse<Guid> Index([FromBody] ClientModel client)
        {
            if (!this.ModelState.IsValid)
            {
                var errorResponse = this.Request.CreateErrorResponse(HttpStatusCode.BadRequest, this.ModelState);
                throw new HttpResponseException(errorResponse);
            }

            // The decrypted token, the lifetime reported by the token step and the current UTC
            // time form the account credentials, and the calls-per-minute value becomes the
            // client's API throttling.
            var komfoClient = new KomfoClient(
                client.Name,
                new ApplicationCredentials(client.ApplicationCredentials.ApplicationId, client.ApplicationCredentials.ApplicationSecret, new ApiThrottling(client.CallsPerMinute)),
                new Domain.Model.AccountCredentials(this.CryptoService.ConvertFromBase64StringAndDecrypt(client.AccountCredentials.EncryptedAccessToken), client.AccountCredentials.ExpiresIn, DateTime.UtcNow));
            // Item security checks are suspended only around the write; the caller has already
            // passed the admin-only authorization filter.
            using (new SecurityDisabler())
            {
                this.KomfoClientManager.CreateKomfoClient(komfoClient);
            }

            return komfoClient.Id;
        }

        [HttpGet]
        [ApplyShellContext]
        public DataResponse<bool> ClientExists(string clientName)
        {
            // True when a lookup by name returns a non-empty client.
            return !this.KomfoClientManager.GetKomfoClient(clientName).IsEmpty;
        }
    }
}
