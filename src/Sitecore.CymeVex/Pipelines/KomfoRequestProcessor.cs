/*
 * Base for processors that call the gateway. It holds the gateway factory, a priority and a
 * timeout for each call. The string properties let text values replace the priority and timeout
 * given to the constructor after the object is built.
 */
using System;
using System.Globalization;
using Sitecore.CymeVex.KomfoGateway;

namespace Sitecore.CymeVex.Pipelines
{
  public abstract class KomfoRequestProcessor
  {
    protected KomfoRequestProcessor(IKomfoGatewayFactory komfoGatewayFactory, KomfoRequestPriority komfoRequestPriority, TimeSpan komfoRequestTimeout)
    {
      KomfoGatewayFactory = komfoGatewayFactory;
      KomfoRequestPriority = komfoRequestPriority;
      KomfoRequestTimeout = komfoRequestTimeout;
    }

    /// <summary>
    /// The setter parses the name case-insensitively, so "medium" sets Medium; a name that is not a
    /// member throws.
    /// </summary>
    public string Priority
    {
      get { return KomfoRequestPriority.ToString(); }
      set { KomfoRequestPriority = (KomfoRequestPriority) Enum.Parse(typeof(KomfoRequestPriority), value, true); }
    }

    /// <summary>
    /// Parsing uses the invariant culture. "00:00:30" sets 30 seconds, while a bare "30" sets 30
    /// days.
    /// </summary>
    public string Timeout
    {
      get { return KomfoRequestTimeout.ToString(); }
      set { KomfoRequestTimeout = TimeSpan.Parse(value, CultureInfo.InvariantCulture); }
    }

    protected IKomfoGatewayFactory KomfoGatewayFactory { get; private set; }

    protected KomfoRequestPriority KomfoRequestPriority { get; private set; }

    protected TimeSpan KomfoRequestTimeout { get; private set; }
  }
}
