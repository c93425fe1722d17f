/*
 * Binds PostNewCustomAudiencePipelineArgs to the pipeline registered as "postNewCustomAudience",
 * run through the injected core pipeline.
 */
namespace Sitecore.CymeVex.Pipelines.PostNewCustomAudience
{
    using Sitecore.Abstractions;

    public class PostNewCustomAudiencePipeline : CymeVexPipeline<PostNewCustomAudiencePipelineArgs>
    {
        public PostNewCustomAudiencePipeline(
            ICorePipeline corePipeline
        ) : base("postNewCustomAudience", corePipeline)
        { }
    }
}
