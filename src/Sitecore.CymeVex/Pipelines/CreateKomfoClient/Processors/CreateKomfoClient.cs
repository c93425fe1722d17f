/*
 * Pipeline processor that saves the client from the args through the client repository, with no
 * checks of its own.
 */
using Sitecore.CymeVex.Domain.Repositories;

namespace Sitecore.CymeVex.Pipelines.CreateKomfoClient.Processors
{
  public class CreateKomfoClient
  {
    public CreateKomfoClient(IKomfoClientRepository komfoClientRepository)
    {
      KomfoClientRepository = komfoClientRepository;
    }
    
    protected IKomfoClientRepository KomfoClientRepository { get; private set; }

    public void Process(CreateKomfoClientPipelineArgs args)
    {
      KomfoClientRepository.CreateKomfoClient(args.KomfoClient);
    }
  }
}
