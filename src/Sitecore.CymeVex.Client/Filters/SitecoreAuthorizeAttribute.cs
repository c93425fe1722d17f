/*
 * Web API authorization filter that combines the base role and user check with Sitecore's
 * administrator flag and a check of the current login ticket.
 */
namespace Sitecore.CymeVex.Client.Filters
{
    using System;
    using System.Net.Http;
    using System.Web;
    using System.Web.Http;
    using System.Web.Http.Controllers;

    using Sitecore.Diagnostics;
    using Sitecore.Security.Accounts;
    using Sitecore.Web.Authentication;

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class SitecoreAuthorizeAttribute : AuthorizeAttribute
    {
        public bool AdminsOnly { get; set; }

        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            Assert.ArgumentNotNull(actionContext, "actionContext");
            // With AdminsOnly set, the base check is discarded and only administrators pass;
            // otherwise a role match or administrator status is enough. In either case the current
            // Sitecore ticket must also be valid.
            var rolesAuthorized = base.IsAuthorized(actionContext) && !this.AdminsOnly;

            var user = actionContext.ControllerContext.RequestContext.Principal as User;
            var isAdmin = user != null && user.IsAdministrator;
            
            var roleAuthorized = rolesAuthorized || isAdmin;

            return roleAuthorized && TicketManager.IsCurrentTicketValid();
        }
    }
}
