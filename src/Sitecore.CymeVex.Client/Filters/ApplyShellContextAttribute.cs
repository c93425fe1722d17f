/*
 * Action filter that runs an action inside the shell site context. Before the action it clears the
 * context language item and opens a switcher to the shell site, keeping it in the request
 * properties under a fixed key so the after-action hook can find and dispose it.
 */
namespace Sitecore.CymeVex.Client.Filters
{
    using System;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;

    using Sitecore.Sites;

    [AttributeUsage(AttributeTargets.Method)]
    public class ApplyShellContextAttribute : ActionFilterAttribute
    {
        private const string SiteContextSwitcherKey = "CymeVex.ApplyShellContext.SiteContextSwitcher";

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            Context.Items["sc_Language"] = null;
            actionContext.Request.Properties[SiteContextSwitcherKey] = new SiteContextSwitcher(SiteContext.GetSite("shell"));
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            ((SiteContextSwitcher)actionExecutedContext.Request.Properties[SiteContextSwitcherKey]).Dispose();
        }
    }
}
