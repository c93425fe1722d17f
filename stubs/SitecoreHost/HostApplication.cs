// Stand-in for Sitecore's Global.asax application: starts the Sitecore stand-in and its scheduler.
using System;
using System.Web;
using Sitecore.StandIn;

namespace SitecoreHost
{
    public class HostApplication : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            SitecoreStandIn.Start(HttpRuntime.AppDomainAppPath);
            SitecoreStandIn.StartScheduler();
        }
    }
}
