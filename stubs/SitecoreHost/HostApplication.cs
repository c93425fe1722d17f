// Stand-in for Sitecore's Global.asax application: starts the Sitecore stand-in and its scheduler, and sets up Web API's
// JSON formatter to read and write the module's models by their properties ([Serializable] ignored, DataMember names kept).
using System;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json.Serialization;
using Sitecore.StandIn;

namespace SitecoreHost
{
    public class HostApplication : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            ((DefaultContractResolver)GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.ContractResolver).IgnoreSerializableAttribute = true;
            SitecoreStandIn.Start(HttpRuntime.AppDomainAppPath);
            SitecoreStandIn.StartScheduler();
        }
    }
}
