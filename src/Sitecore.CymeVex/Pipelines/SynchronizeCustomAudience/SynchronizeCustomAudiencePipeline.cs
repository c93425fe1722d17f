using Sitecore.Abstractions;

namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience
{
    /// <summary>
    /// Defines the synchronize custom audience pipeline.
    /// </summary>
    public class SynchronizeCustomAudiencePipeline : CymeVexPipeline<SynchronizeCustomAudiencePipelineArgs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronizeCustomAudiencePipeline" /> class.
        /// </summary>
        /// <param name="corePipeline">The core pipeline with steps.</param>
        public SynchronizeCustomAudiencePipeline(ICorePipeline corePipeline)
          : base("synchronizeCustomAudience", corePipeline)
        {
        }
    }
}
