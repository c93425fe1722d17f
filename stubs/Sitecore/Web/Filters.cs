// Stand-in for Sitecore CMS (Sitecore.Kernel): Web API anti-forgery filter (header token must equal cookie token).
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;

namespace Sitecore.Web.Http.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ValidateHttpAntiForgeryTokenAttribute : ActionFilterAttribute
    {
        private const string TokenName = "__RequestVerificationToken";

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var request = actionContext.Request;
            if (request.Method == HttpMethod.Get)
            {
                return;
            }

            var header = request.Headers.TryGetValues(TokenName, out var values) ? values.FirstOrDefault() : null;
            var cookie = request.Headers.GetCookies(TokenName).Select(c => c[TokenName].Value).FirstOrDefault();
            if (string.IsNullOrEmpty(header) || header != cookie)
            {
                actionContext.Response = request.CreateErrorResponse(HttpStatusCode.Forbidden, "The anti-forgery token is missing or invalid.");
            }
        }
    }
}
