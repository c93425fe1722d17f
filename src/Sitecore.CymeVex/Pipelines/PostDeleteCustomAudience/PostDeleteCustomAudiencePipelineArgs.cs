/*
 * Carries the deleted audience together with its account credentials, both set only by the
 * constructor. Steps after deletion therefore have the audience data and the credentials that the
 * gateway factory takes.
 */
using System;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.Pipelines;

namespace Sitecore.CymeVex.Pipelines.PostDeleteCustomAudience
{
  [Serializable]
  public class PostDeleteCustomAudiencePipelineArgs : PipelineArgs
  {
    public PostDeleteCustomAudiencePipelineArgs(CustomAudience customAudience, AccountCredentials accountCredentials)
    {
      CustomAudience = customAudience;
      AccountCredentials = accountCredentials;
    }

    public AccountCredentials AccountCredentials { get; private set; }

    public CustomAudience CustomAudience { get; private set; }
  }
}
