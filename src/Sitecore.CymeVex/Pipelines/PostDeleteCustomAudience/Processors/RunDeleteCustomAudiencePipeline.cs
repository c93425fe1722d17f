/*
 * Connects the post-delete flow to the local delete pipeline. The new pipeline args are built from
 * the audience Id alone and run with the same core pipeline that this processor received.
 */
namespace Sitecore.CymeVex.Pipelines.PostDeleteCustomAudience.Processors
{
    using Abstractions;
    using DeleteCustomAudience;
    using Diagnostics;

    public class RunDeleteCustomAudiencePipeline
    {
        public RunDeleteCustomAudiencePipeline(ICorePipeline corePipeline)
        {
            CorePipeline = corePipeline;
        }

        protected ICorePipeline CorePipeline { get; private set; }

        public void Process(PostDeleteCustomAudiencePipelineArgs args)
        {
            // Only the Id is passed on; the credentials and external Komfo data stay behind in the
            // post-delete args.
            var deleteCustomAudienceArgs = new DeleteCustomAudiencePipelineArgs(
                args.CustomAudience.Id
            );

            var pipeline = new DeleteCustomAudiencePipeline(CorePipeline);
            pipeline.Run(deleteCustomAudienceArgs);
        }
    }
}
