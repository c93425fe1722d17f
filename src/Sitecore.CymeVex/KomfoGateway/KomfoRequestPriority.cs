/*
 * The declaration order sets the rank; the gateway sorts ascending, so High runs first.
 */
namespace Sitecore.CymeVex.KomfoGateway
{
  public enum KomfoRequestPriority
  {
    High,
    Medium,
    Low,
  }
}
