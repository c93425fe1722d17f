// Stand-in for Sitecore CMS (Sitecore.Kernel): sign-in of the host, HTTP Basic against the <security> users.
using System;
using System.Text;
using System.Threading;
using System.Web;
using Sitecore.Security.Accounts;

namespace Sitecore.StandIn
{
    public class BasicAuthenticationModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += (sender, e) => Authenticate(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        private static void Authenticate(HttpContext context)
        {
            var header = context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            string pair;
            try
            {
                pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return;
            }

            var colon = pair.IndexOf(':');
            var user = colon < 0 ? null : User.Authenticate(pair.Substring(0, colon), pair.Substring(colon + 1));
            if (user != null)
            {
                context.User = user;
                Thread.CurrentPrincipal = user;
            }
        }
    }
}
