namespace Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience
{
    /// <summary>
    /// Contract for steps of the synchronize custom audience pipeline. All steps share one args
    /// instance.
    /// </summary>
    public interface ICustomAudienceSynchronizeProcessor
    {
        void Process(SynchronizeCustomAudiencePipelineArgs args);
    }
}
