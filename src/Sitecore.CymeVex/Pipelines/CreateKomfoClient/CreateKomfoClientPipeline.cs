/*
 * Binds the name "createKomfoClient" to the shared pipeline runner, which then takes typed
 * client-creation args.
 */
using Sitecore.Abstractions;

namespace Sitecore.CymeVex.Pipelines.CreateKomfoClient
{
  public class CreateKomfoClientPipeline : CymeVexPipeline<CreateKomfoClientPipelineArgs>
  {
    public CreateKomfoClientPipeline(ICorePipeline corePipeline) 
      : base("createKomfoClient", corePipeline)
    {
    }
  }
}
