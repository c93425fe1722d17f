/*
 * Carries the client to create through its pipeline; the constructor is the only place it is set.
 */
using System;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.Pipelines;

namespace Sitecore.CymeVex.Pipelines.CreateKomfoClient
{
  [Serializable]
  public class CreateKomfoClientPipelineArgs : PipelineArgs
  {
    public CreateKomfoClientPipelineArgs(KomfoClient komfoClient)
    {
      KomfoClient = komfoClient;
    }

    public KomfoClient KomfoClient { get; private set; }
  }
}
