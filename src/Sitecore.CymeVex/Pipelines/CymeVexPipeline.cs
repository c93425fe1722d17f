/*
 * Base for the typed pipeline wrappers. A subclass only supplies a pipeline name and an args type,
 * and Run hands the args to the core pipeline under that name in the "CymeVex" group.
 */
using Sitecore.Abstractions;
using Sitecore.Pipelines;

namespace Sitecore.CymeVex.Pipelines
{
  public abstract class CymeVexPipeline<TPipelineArgs> 
    where TPipelineArgs : PipelineArgs
  {
    public const string GroupName = "CymeVex";

    protected CymeVexPipeline(string pipelineName, ICorePipeline corePipeline)
    {
      PipelineName = pipelineName;
      CorePipeline = corePipeline;
    }

    public string PipelineName { get; private set; }

    protected ICorePipeline CorePipeline { get; private set; }

    public void Run(TPipelineArgs args)
    {
      CorePipeline.Run(PipelineName, args, GroupName, true);
    }
  }
}
