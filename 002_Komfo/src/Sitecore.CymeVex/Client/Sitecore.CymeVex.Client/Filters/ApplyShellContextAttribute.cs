namespace Sitecore.CymeVex.Client.Filters
{
    using System;
    using System.Web.Http.Controllers;
    using System.Web.Http.Filters;

    using Sitecore.Sites;

    [AttributeUsage(AttributeTargets.Method)]
    public class ApplyShellContextAttribute : ActionFilterAttribute
    {
        private SiteContextSwitcher siteContextSwitcher;

        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            Context.Items["sc_Language"] = null;
            this.siteContextSwitcher = new SiteContextSwitcher(SiteContext.GetSite("shell"));
        }

        public override void OnActionExecuted(HttpActionExecutedContext actionExecutedContext)
        {
            this.siteContextSwitcher.Dispose();
        }
    }
}
