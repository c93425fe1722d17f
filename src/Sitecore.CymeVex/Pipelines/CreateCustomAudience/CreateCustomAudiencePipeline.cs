/*
 * Binds the name "createCustomAudience" to the shared pipeline runner, which then takes typed
 * create-audience args.
 */
using Sitecore.Abstractions;

namespace Sitecore.CymeVex.Pipelines.CreateCustomAudience
{
  public class CreateCustomAudiencePipeline : CymeVexPipeline<CreateCustomAudiencePipelineArgs>
  {
    public CreateCustomAudiencePipeline(ICorePipeline corePipeline) 
      : base("createCustomAudience", corePipeline)
    {
    }
  }
}
