/*
 * Carries the custom audience through the create pipeline; every processor reads it from
 * CustomAudience, which only the constructor sets.
 */
using System;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.Pipelines;

namespace Sitecore.CymeVex.Pipelines.CreateCustomAudience
{
  [Serializable]
  public class CreateCustomAudiencePipelineArgs : PipelineArgs
  {
    public CreateCustomAudiencePipelineArgs(CustomAudience customAudience)
    {
      CustomAudience = customAudience;
    }

    public CustomAudience CustomAudience { get; private set; }
  }
}
