/*
 * Posts custom audiences for each client returned by the client manager, with at most one run at a
 * time per process. Run first checks that this instance may run scheduling agents, then claims a
 * static flag under a lock, so an overlapping call is logged and skipped; the work then runs on a
 * thread-pool task. Post lists the clients and handles them in parallel as the shell site with
 * security disabled. PostCustomAudiences clears the flag in a finally block, so a failed run never
 * blocks later ones.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

using Sitecore.Diagnostics;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.CymeVex.Infrastructure.Logging;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.Sites;
using Sitecore.SecurityModel;

namespace Sitecore.CymeVex.Schedules
{
  /// <summary>
  /// Post custom audience agent
  /// </summary>
  public class PostCustomAudiencesAgent : SchedulingAgent
  {
    /// <summary>
    /// Creates an instance.
    /// </summary>
    /// <param name="environmentSetup">An environment setup</param>
    /// <param name="komfoClientManager">A Komfo client manager</param>
    /// <param name="customAudienceManager">A custom audience manager</param>
    public PostCustomAudiencesAgent(IEnvironmentSetup environmentSetup, IKomfoClientManager komfoClientManager,
      ICustomAudienceManager customAudienceManager)
      : base(environmentSetup)
    {
      KomfoClientManager = komfoClientManager;
      CustomAudienceManager = customAudienceManager;
    }

    /// <summary>
    /// Gets the custom audience manager
    /// </summary>
    protected ICustomAudienceManager CustomAudienceManager { get; private set; }

    /// <summary>
    /// Gets the komfo client manager
    /// </summary>
    protected IKomfoClientManager KomfoClientManager { get; private set; }

    /// <summary>
    /// Gets this Schedule agent's sync root. 
    /// </summary>
    private static readonly object SyncRoot = new object();
    /// <summary>
    /// Static, so it is shared by every instance of this agent in the process; it is read and
    /// written only under SyncRoot.
    /// </summary>
    private static bool IsRun = false;

    /// <summary>
    /// Executes the run.
    /// </summary>
    public async Task Run()
    {
      if (!EnvironmentSetup.RunSchedulingAgentsAllowed())
      {
        ExecutingContext.Current.Log.LogMessage("The post custom audience agent run is not allowed on the current instance. Skipped", LogLevel.Info, this);
        return;
      }

      var isRunAlready = false;

      // The test and the set happen inside one lock, so two concurrent Run calls cannot both see
      // false and both start posting.
      lock (SyncRoot)
      {
        if (IsRun)
        {
          isRunAlready = true;
        }
        else
        {
          IsRun = true;
        }
      }

      if (isRunAlready)
      {
        ExecutingContext.Current.Log.LogMessage("The post custom audience agent is running already. Skipped.", LogLevel.Warning, this);
        return;
      }

      // From here on only the finally in PostCustomAudiences resets the flag, so any early exit
      // added between the lock and this call must reset it too.
      await Task.Run(() => PostCustomAudiences()).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Post custom audiences
    /// </summary>
    protected void Post()
    {
      using (new SiteContextSwitcher(SiteContext.GetSite("shell")))
      using (new SecurityDisabler())
      {
        try
        {
          var komfoClients = KomfoClientManager.GetKomfoClients().ToList();

          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Komfo Clients count: {0}", komfoClients.Count), LogLevel.Info, this);

          // Clients are handled concurrently, and each iteration opens its own shell site switch
          // and security disabler because it may run on a thread other than the one that opened
          // the outer ones.
          Parallel.ForEach(komfoClients, komfoClient =>
          {
            try
            {
              // A failed assertion throws into the per-client catch below, so a client without
              // credentials or an access token is logged as an error and skipped.
              Assert.IsNotNull(komfoClient.AccountCredentials, "komfoClient.AccountCredentials != null");
              Assert.IsNotNullOrEmpty(komfoClient.AccountCredentials.AccessToken, "komfoClient.AccountCredentials.AccessToken is not null or empty");

              using (new SiteContextSwitcher(SiteContext.GetSite("shell")))
              using (new SecurityDisabler())
              {
                ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Komfo Client: {0} ({1})", komfoClient.Name, komfoClient.Id), LogLevel.Info, this);

                // Credentials must have more than one hour left. If they were requested at 10:00
                // UTC with ExpiresIn of 2 hours, they expire at 12:00. A run at 11:30 compares
                // 12:00 < 12:30 and skips the client, while a run at 10:30 compares 12:00 < 11:30,
                // gets false, and posts.
                if (komfoClient.AccountCredentials.RequestedDate.Add(komfoClient.AccountCredentials.ExpiresIn) < DateTime.UtcNow.AddHours(1))
                {
                  ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "The account credentials are about to expire. Custom audience posting is stopped. Komfo Client: {0}", komfoClient.Id), LogLevel.Warning, this);
                  return;
                }

                CustomAudienceManager.PostCustomAudiences(komfoClient.Id, komfoClient.AccountCredentials);
              }
            }
            catch (Exception exception)
            {
              // Errors are caught per client, so one failing client does not stop the others in
              // the parallel loop.
              ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audiences posting is failed. Komfo Client: {0}", komfoClient.Id), LogLevel.Error, this, exception);
            }
          });
        }
        catch (Exception exception)
        {
          // Reached when listing the clients fails or the parallel loop itself throws, because
          // errors inside each iteration are already handled there.
          ExecutingContext.Current.Log.LogMessage("Custom audiences posting is failed.", LogLevel.Error, this, exception);
        }
      }
    }

    private void PostCustomAudiences()
    {
      try
      {
        ExecutingContext.Current.Log.LogMessage("The post custom audience agent is being started.", LogLevel.Info, this);
        Post();
      }
      finally
      {
        lock (SyncRoot)
        {
          // This uses the same lock as the check in Run, so the next scheduled Run sees the
          // cleared flag.
          IsRun = false;
        }
      }
    }
  }
}
