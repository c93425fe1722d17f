/*
 * Initialize pipeline processor that registers the Web API routes under sitecore/api/cymevex.
 * Routes are tried in the order they are added, so the GUID-constrained customaudience routes come
 * before the general customaudience/{action} route, which would otherwise capture the same URLs.
 * Each route that takes an ID also pins one HTTP method, so the same path resolves to different
 * actions by verb.
 */
namespace Sitecore.CymeVex.Client.Pipelines.Initialize
{
  using Sitecore.Pipelines;
  using System.Web.Http;
  using System.Web.Http.Routing.Constraints;
  using System.Net.Http;

  public class RegisterHttpRoutes
  {
    /// <summary>
    /// Route names must be unique in the route table, so this processor must run only once per
    /// application start.
    /// </summary>
    public void Process(PipelineArgs args)
    {
      GlobalConfiguration.Configure(config =>
      {
        // The trailing segment picks the wizard action; with no segment, Index is used.
        config.Routes.MapHttpRoute("CymeVexCreateClientWizard", "sitecore/api/cymevex/createclient/{action}", new { controller = "CymeVexCreateClientWizard", action = "Index" });

        // GET only, and the second segment must be a GUID: .../customaudience/{guid} runs Index,
        // and .../customaudience/{guid}/status would run an action named status.
        config.Routes.MapHttpRoute("CymeVexExistingCustomAudience", "sitecore/api/cymevex/customaudience/{customAudienceId}/{action}", new { controller = "CymeVexCustomAudience", action = "Index" }, new { customAudienceId = new GuidRouteConstraint(), httpMethod = new System.Web.Http.Routing.HttpMethodConstraint(HttpMethod.Get) });

        // Same path as the GET route but for DELETE. The GET route's method constraint rejects
        // DELETE, so the request falls through to this route and runs Delete.
        config.Routes.MapHttpRoute("CymeVexDeleteExistingCustomAudience", "sitecore/api/cymevex/customaudience/{customAudienceId}", new { controller = "CymeVexCustomAudience", action = "Delete" }, new { customAudienceId = new GuidRouteConstraint(), httpMethod = new System.Web.Http.Routing.HttpMethodConstraint(HttpMethod.Delete) });

        // PUT to .../{guid}/cancel/delete. These three-segment paths can match only the literal
        // routes here, not the two-segment {customAudienceId}/{action} route.
        config.Routes.MapHttpRoute("CymeVexCancelCustomAudienceDelete", "sitecore/api/cymevex/customaudience/{customAudienceId}/cancel/delete", new { controller = "CymeVexCustomAudience", action = "CancelDelete" }, new { customAudienceId = new GuidRouteConstraint(), httpMethod = new System.Web.Http.Routing.HttpMethodConstraint(HttpMethod.Put) });

        // Cancel, pause, resume and push each use a literal verb segment followed by sync, allow
        // PUT only, and go to the CymeVexCustomAudience controller.
        config.Routes.MapHttpRoute("CymeVexCancelCustomAudienceSync", "sitecore/api/cymevex/customaudience/{customAudienceId}/cancel/sync", new { controller = "CymeVexCustomAudience", action = "CancelSync" }, new { customAudienceId = new GuidRouteConstraint(), httpMethod = new System.Web.Http.Routing.HttpMethodConstraint(HttpMethod.Put) });

        config.Routes.MapHttpRoute("CymeVexPauseCustomAudienceSync", "sitecore/api/cymevex/customaudience/{customAudienceId}/pause/sync", new { controller = "CymeVexCustomAudience", action = "PauseSync" }, new { customAudienceId = new GuidRouteConstraint(), httpMethod = new System.Web.Http.Routing.HttpMethodConstraint(HttpMethod.Put) });

        config.Routes.MapHttpRoute("CymeVexResumeCustomAudienceSync", "sitecore/api/cymevex/customaudience/{customAudienceId}/resume/sync", new { controller = "CymeVexCustomAudience", action = "ResumeSync" }, new { customAudienceId = new GuidRouteConstraint(), httpMethod = new System.Web.Http.Routing.HttpMethodConstraint(HttpMethod.Put) });

        config.Routes.MapHttpRoute("CymeVexPushCustomAudienceSync", "sitecore/api/cymevex/customaudience/{customAudienceId}/push/sync", new { controller = "CymeVexCustomAudience", action = "PushSync" }, new { customAudienceId = new GuidRouteConstraint(), httpMethod = new System.Web.Http.Routing.HttpMethodConstraint(HttpMethod.Put) });

        // Fallback for customaudience URLs without a GUID: a GET to .../customaudience/abc fails
        // the GUID constraint above and ends here with action abc.
        config.Routes.MapHttpRoute("CymeVexCustomAudience", "sitecore/api/cymevex/customaudience/{action}", new { controller = "CymeVexCustomAudience", action = "Index" });

        // The plural customaudiences path goes to its own controller, again with Index as the
        // default action.
        config.Routes.MapHttpRoute("CymeVexCustomAudiences", "sitecore/api/cymevex/customaudiences/{action}", new { controller = "CymeVexCustomAudiences", action = "Index" });
      });
    }
  }
}
