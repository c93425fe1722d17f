/*
 * Binds the name "postDeleteCustomAudience" to the shared pipeline runner, which then takes typed
 * post-delete args.
 */
using Sitecore.Abstractions;

namespace Sitecore.CymeVex.Pipelines.PostDeleteCustomAudience
{
  public class PostDeleteCustomAudiencePipeline : CymeVexPipeline<PostDeleteCustomAudiencePipelineArgs>
  {
    public PostDeleteCustomAudiencePipeline(ICorePipeline corePipeline) 
      : base("postDeleteCustomAudience", corePipeline)
    {
    }
  }
}
