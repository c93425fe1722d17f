/*
 * Carries only the id of the audience to delete, so the processors of this pipeline work from the
 * id alone.
 */
using System;
using Sitecore.Pipelines;

namespace Sitecore.CymeVex.Pipelines.DeleteCustomAudience
{
  [Serializable]
  public class DeleteCustomAudiencePipelineArgs : PipelineArgs
  {
    public DeleteCustomAudiencePipelineArgs(Guid customAudienceId)
    {
      CustomAudienceId = customAudienceId;
    }

    public Guid CustomAudienceId { get; private set; }
  }
}
