/*
 * Binds the name "deleteCustomAudience" to the shared pipeline runner, which then takes typed
 * delete args.
 */
using Sitecore.Abstractions;

namespace Sitecore.CymeVex.Pipelines.DeleteCustomAudience
{
  public class DeleteCustomAudiencePipeline : CymeVexPipeline<DeleteCustomAudiencePipelineArgs>
  {
    public DeleteCustomAudiencePipeline(ICorePipeline corePipeline) 
      : base("deleteCustomAudience", corePipeline)
    {
    }
  }
}
