/*
 * Manages custom audiences through their lifecycle: it reads them from a repository, creates them
 * through a pipeline, posts creation or deletion requests to the provider, keeps them
 * synchronized, and handles delete, cancel, push, pause and resume requests. Each audience has a
 * posting status and a sync status stored in the repository. Most operations read both statuses,
 * check the matching Allowed predicate, then change the statuses and write them back. Posting and
 * syncing first mark the status InProgress with a timeout, run a pipeline, re-read the status, and
 * then record success or failure and rethrow. The batch methods loop over one client's audiences
 * and stop early on communication failures.
 */
namespace Sitecore.CymeVex
{
  #region

  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Net;
  using KomfoSharp.Provider;
  using Sitecore.Abstractions;
  using Sitecore.Diagnostics;
  using Sitecore.CymeVex.Domain;
  using Sitecore.CymeVex.Domain.Model;
  using Sitecore.CymeVex.Domain.Repositories;
  using Sitecore.CymeVex.Events;
  using Sitecore.CymeVex.Extensions;
  using Sitecore.CymeVex.Infrastructure;
  using Sitecore.CymeVex.Infrastructure.Configuration.Model;
  using Sitecore.CymeVex.Infrastructure.Extensions;
  using Sitecore.CymeVex.Infrastructure.Logging;
  using Sitecore.CymeVex.Pipelines.CreateCustomAudience;
  using Sitecore.CymeVex.Pipelines.DeleteCustomAudience;
  using Sitecore.CymeVex.Pipelines.PostDeleteCustomAudience;
  using Sitecore.CymeVex.Pipelines.PostNewCustomAudience;
  using Sitecore.CymeVex.Pipelines.SynchronizeCustomAudience;
  using Sitecore.CymeVex.Requests;

  #endregion

  /// <summary>
  /// Keeps no state beyond the four injected collaborators. Every status it uses is read from and
  /// written to the repository, so callers working on the same audience only see each other's
  /// changes through the store.
  /// </summary>
  public class CustomAudienceManager : ICustomAudienceManager
  {
    #region Constructors and Destructors

    public CustomAudienceManager(ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests, ICustomAudienceRepository customAudienceRepository, ICorePipeline corePipeline, IEvent @event)
    {
      this.CustomAudienceSyncCancelRequests = customAudienceSyncCancelRequests;
      this.CustomAudienceRepository = customAudienceRepository;
      this.CorePipeline = corePipeline;
      this.Event = @event;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Checked at the start of each sync run through ThrowIfAdded. After each run the entry is
    /// removed, and if an entry was there, that removal is what triggers a pause.
    /// </summary>
    protected ICustomAudienceSyncCancelRequests CustomAudienceSyncCancelRequests { get; private set; }
    
    /// <summary>
    /// Used only to raise the named canceling and pushing events. Status changes that should follow
    /// those events are not made here.
    /// </summary>
    protected IEvent Event { get; private set; }

    /// <summary>
    /// Passed to each pipeline wrapper this class constructs for create, delete, post-new,
    /// post-delete and synchronize.
    /// </summary>
    protected ICorePipeline CorePipeline { get; private set; }

    protected ICustomAudienceRepository CustomAudienceRepository { get; private set; }

    #endregion

    #region ICustomAudienceManager Members

    /// <summary>
    /// ToList materializes the repository result, so callers get a fixed list rather than a
    /// deferred query.
    /// </summary>
    public IEnumerable<CustomAudience> GetCustomAudiences()
    {
      return this.CustomAudienceRepository.GetCustomAudiences().ToList();
    }

    /// <summary>
    /// Both batch methods use this per-client overload to collect the audience ids they will
    /// process.
    /// </summary>
    public IEnumerable<CustomAudience> GetCustomAudiences(Guid komfoClientId)
    {
      return this.CustomAudienceRepository.GetCustomAudiences(komfoClientId).ToList();
    }

    public CustomAudience GetCustomAudience(Guid customAudienceId)
    {
      return this.CustomAudienceRepository.GetCustomAudience(customAudienceId);
    }

    /// <summary>
    /// Assert throws on a null or empty audience, so the creation pipeline only ever receives a
    /// populated one.
    /// </summary>
    public void CreateCustomAudience(CustomAudience customAudience)
    {
      Assert.ArgumentNotNull(customAudience, nameof(customAudience));
      Assert.ArgumentCondition(!customAudience.IsEmpty, nameof(customAudience), "customAudience should not be empty");

      var args = new CreateCustomAudiencePipelineArgs(customAudience);
      new CreateCustomAudiencePipeline(this.CorePipeline).Run(args);
    }

    /// <summary>
    /// The external data is logged at debug level under the audience id before the repository
    /// write.
    /// </summary>
    public void UpdateExternalData(Guid customAudienceId, CustomAudienceExternalData externalData)
    {
      ExecutingContext.Current.Log.LogObject(externalData, string.Format(CultureInfo.InvariantCulture, "Update external data of the custom audience {0}", customAudienceId), LogLevel.Debug, this);

      this.CustomAudienceRepository.UpdateExternalData(customAudienceId, externalData);
    }

    public CustomAudiencePostingStatus GetPostingStatus(Guid customAudienceId)
    {
      return this.CustomAudienceRepository.GetPostingStatus(customAudienceId);
    }

    /// <summary>
    /// Most posting status writes in this class go through here and are logged.
    /// DeleteCustomAudience writes its new status straight to the repository without this log.
    /// </summary>
    public void UpdatePostingStatus(CustomAudiencePostingStatus postingStatus)
    {
      ExecutingContext.Current.Log.LogObject(postingStatus, "Change posting status", LogLevel.Debug, this);

      this.CustomAudienceRepository.UpdatePostingStatus(postingStatus);
    }

    public CustomAudienceSyncStatus GetSyncStatus(Guid customAudienceId)
    {
      return this.CustomAudienceRepository.GetSyncStatus(customAudienceId);
    }

    /// <summary>
    /// Every sync status write in this class goes through here and is logged at debug level.
    /// </summary>
    public void UpdateSyncStatus(CustomAudienceSyncStatus syncStatus)
    {
      ExecutingContext.Current.Log.LogObject(syncStatus, "Change sync status", LogLevel.Debug, this);

      this.CustomAudienceRepository.UpdateSyncStatus(syncStatus);
    }

    /// <summary>
    /// Posts every audience of one client. A failure in one audience is logged and skipped, except
    /// a communication-level failure, which ends the whole batch.
    /// </summary>
    public void PostCustomAudiences(Guid komfoClientId, AccountCredentials accountCredentials)
    {
      // Ids are collected first and each audience is reloaded inside the loop. An audience that
      // reloads as empty is silently skipped.
      var customAudienceIds = this.GetCustomAudiences(komfoClientId).Select(customAudience => customAudience.Id).ToList();
      if (customAudienceIds.Count == 0)
      {
        ExecutingContext.Current.Log.LogMessage("No custom audiences are found.", LogLevel.Debug, this);

        return;
      }

      ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audiences count: {0}", customAudienceIds.Count), LogLevel.Debug, this);

      foreach (var customAudienceId in customAudienceIds)
      {
        try
        {
          var customAudience = this.GetCustomAudience(customAudienceId);
          if (customAudience.IsEmpty)
          {
            continue;
          }

          this.PostCustomAudience(customAudience, accountCredentials);
        }
        catch (KomfoProviderException ex)
        {
          // A provider CommunicationFailure returns from the method and abandons the remaining
          // audiences. Any other provider status only marks this audience as failed, and the loop
          // continues.
          if (ex.KomfoStatusCode == KomfoStatusCode.CommunicationFailure)
          {
            ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "{0}. Custom audiences posting is stopped.", ex.Message), LogLevel.Warning, this, ex);

            return;
          }

          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audience {0} posting is failed.", customAudienceId), LogLevel.Warning, this, ex);
        }
        catch (WebException ex)
        {
          // The HTTP status decides between stopping and continuing. For example, 503
          // ServiceUnavailable is in the list and stops the batch, while 500 InternalServerError
          // is not and only skips this audience. A WebException with no HttpWebResponse is also
          // treated as a per-audience failure.
          var httpWebResponse = ex.Response as HttpWebResponse;
          if (httpWebResponse != null)
          {
            var httpCommunicationFailureStatusCodes = new[] { HttpStatusCode.BadGateway, HttpStatusCode.Forbidden, HttpStatusCode.GatewayTimeout, HttpStatusCode.NotFound, HttpStatusCode.RequestTimeout, HttpStatusCode.ServiceUnavailable };
            if (httpCommunicationFailureStatusCodes.Contains(httpWebResponse.StatusCode))
            {
              ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "{0}. Custom audiences posting is stopped.", ex.Message), LogLevel.Warning, this, ex);

              return;
            }
          }

          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audience {0} posting is failed.", customAudienceId), LogLevel.Warning, this, ex);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audience {0} posting is failed.", customAudienceId), LogLevel.Warning, this, ex);
        }
      }
    }

    /// <summary>
    /// Posts the pending creation or deletion request of one audience. The steps are: check the
    /// guards, claim the work by writing InProgress with a deadline, run the pipeline, then record
    /// the outcome. A failure is recorded on the status and rethrown.
    /// </summary>
    public void PostCustomAudience(CustomAudience customAudience, AccountCredentials accountCredentials)
    {
      if (customAudience.IsEmpty)
      {
        return;
      }

      ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Post custom audience \"{0}\" ({1}).", customAudience.Name, customAudience.Id), LogLevel.Debug, this);

      // A missing posting or sync status is logged as an error and returns without throwing, so
      // the batch loop treats it as a no-op.
      var currentPostingStatus = this.GetPostingStatus(customAudience.Id);
      if (currentPostingStatus.IsEmpty)
      {
        ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Unknown posting status of the custom audience {0}.", customAudience.Id), LogLevel.Error, this);

        return;
      }

      if (currentPostingStatus.PostingState == CustomAudiencePostingState.Posted)
      {
        ExecutingContext.Current.Log.LogMessage("Custom audience is posted already.", LogLevel.Debug, this);

        return;
      }

      var currentSyncStatus = this.GetSyncStatus(customAudience.Id);
      if (currentSyncStatus.IsEmpty)
      {
        ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Unknown sync status of the custom audience {0}.", customAudience.Id), LogLevel.Error, this);

        return;
      }

      // A deletion request may only be posted once sync is paused. DeleteCustomAudience cancels or
      // pauses sync before writing DeletionRequested, and this check holds the post back until
      // that pause has taken effect.
      if (currentPostingStatus.IsDeletionPending() && !currentSyncStatus.IsSchedulePaused())
      {
        ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Cannot post delete request of the custom audience {0}. The synchronization is not paused.", customAudience.Id), LogLevel.Error, this);

        return;
      }

      // Tells the creation pipeline that an earlier attempt was already started. The deletion
      // pipeline is not given it.
      var resume = false;
      var postingTimeoutPeriod = ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().CustomAudiencePostingTimeoutPeriod;
      // Pending starts a fresh attempt. InProgress means another run has claimed the work, and it
      // is taken over only once that run's deadline has passed. For example, with a deadline of
      // 10:00 UTC and now 10:05, posting resumes; with a deadline of 10:20, or no deadline at all,
      // it returns and leaves the work alone.
      switch (currentPostingStatus.PostingProgress)
      {
        case CustomAudiencePostingProgress.Pending:
          break;

        case CustomAudiencePostingProgress.InProgress:
          // The stored deadline is converted with ToUtc before comparing, because the comparison
          // is against DateTime.UtcNow.
          if (currentPostingStatus.PostingTimeout.HasValue && currentPostingStatus.PostingTimeout.Value.ToUtc() <= DateTime.UtcNow)
          {
            ExecutingContext.Current.Log.LogMessage("Custom audience is being posted. Timeout. Resume posting.", LogLevel.Debug, this);
            resume = true;
            break;
          }

          return;

        case CustomAudiencePostingProgress.Failed:
          // A deletion that failed with DependencyExists is not retried automatically. It stays
          // Failed until CancelCustomAudienceDelete restores the backup, or DeleteCustomAudience
          // re-requests the deletion once sync is paused.
          if (currentPostingStatus.IsDeletionFailed(KomfoStatusCode.DependencyExists))
          {
            ExecutingContext.Current.Log.LogMessage("Custom audience posting was failed previously due to the custom audience participates in active ad set. Skipped.", LogLevel.Debug, this);

            return;
          }

          ExecutingContext.Current.Log.LogMessage("Custom audience posting was failed previously. Resume posting.", LogLevel.Debug, this);
          // Clears the old provider code so it is not carried into the InProgress status written
          // below.
          currentPostingStatus.KomfoStatusCode = null;
          resume = true;
          break;

        default:
          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Unexpected posting progress '{0}' of the custom audience {1}.", currentPostingStatus.PostingProgress, customAudience.Id), LogLevel.Error, this);

          return;
      }

      // Claims the work before calling out. For example, with a 30-minute period, any other run in
      // the next 30 minutes sees InProgress with a future deadline and returns without posting.
      currentPostingStatus.PostingProgress = CustomAudiencePostingProgress.InProgress;
      currentPostingStatus.PostingTimeout = DateTime.UtcNow.Add(postingTimeoutPeriod);
      this.UpdatePostingStatus(currentPostingStatus);

      // The exception is held rather than allowed to propagate, so the Failed status can be
      // persisted before it is rethrown.
      Exception exception = null;
      try
      {
        // Posted states never reach here because they returned earlier. Any state other than
        // CreationRequested or DeletionRequested throws ArgumentOutOfRangeException, which the
        // catch records as an ordinary posting failure.
        switch (currentPostingStatus.PostingState)
        {
          case CustomAudiencePostingState.CreationRequested:
            var postNewCustomAudienceArgs = new PostNewCustomAudiencePipelineArgs(customAudience, accountCredentials, resume);
            new PostNewCustomAudiencePipeline(this.CorePipeline).Run(postNewCustomAudienceArgs);
            break;

          case CustomAudiencePostingState.DeletionRequested:
            var postDeleteCustomAudienceArgs = new PostDeleteCustomAudiencePipelineArgs(customAudience, accountCredentials);
            new PostDeleteCustomAudiencePipeline(this.CorePipeline).Run(postDeleteCustomAudienceArgs);
            // A successful deletion returns here, so the Posted and Succeeded bookkeeping below
            // applies only to creation.
            return;

          default:
            throw new ArgumentOutOfRangeException(nameof(customAudience), string.Format(CultureInfo.InvariantCulture, "Invalid posting state {0}", currentPostingStatus.PostingState));
        }
      }
      catch (Exception ex)
      {
        exception = ex;
      }

      // Re-reads the status instead of reusing the copy from before the pipeline ran. Any change
      // written during the run is kept rather than overwritten.
      currentPostingStatus = this.GetPostingStatus(customAudience.Id);
      Assert.IsFalse(currentPostingStatus.IsEmpty, "currentPostingStatus.IsEmpty");

      if (exception == null)
      {
        currentPostingStatus.PostingTimeout = null;
        // A successful creation becomes Posted and Succeeded with no deadline. The Posted state
        // makes every later call return at the early Posted check.
        currentPostingStatus.PostingState = CustomAudiencePostingState.Posted;
        currentPostingStatus.PostingProgress = CustomAudiencePostingProgress.Succeeded;
        currentPostingStatus.PostedDate = DateTime.UtcNow;
        this.UpdatePostingStatus(currentPostingStatus);

        currentSyncStatus = this.GetSyncStatus(customAudience.Id);
        Assert.IsFalse(currentSyncStatus.IsEmpty, "syncStatus.IsEmpty");
        // Schedules the first sync TimeSpanForEmptyUpdateFrequency from now.
        // SyncCustomAudienceAllowed accepts it once that time is reached.
        currentSyncStatus.ApproximateNextUpdate = DateTime.UtcNow.Add(ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().TimeSpanForEmptyUpdateFrequency);
        this.UpdateSyncStatus(currentSyncStatus);

        return;
      }

      currentPostingStatus.PostingTimeout = null;
      currentPostingStatus.PostingProgress = CustomAudiencePostingProgress.Failed;
      // Stores the first provider status code found in the exception chain, or null if there is
      // none, so later checks such as IsDeletionFailed can see why it failed.
      currentPostingStatus.KomfoStatusCode = this.GetKomfoStatusCode(exception);
      this.UpdatePostingStatus(currentPostingStatus);

      // Rethrown so the batch loop can classify the failure and decide whether to continue.
      throw exception;
    }

    /// <summary>
    /// Same loop as PostCustomAudiences, with the same stop-or-continue rules. It also asserts a
    /// non-empty client id and non-null credentials before loading any audiences.
    /// </summary>
    public void SyncCustomAudiences(Guid komfoClientId, AccountCredentials accountCredentials)
    {
      Assert.IsFalse(komfoClientId == Guid.Empty, "komfoClientId == Guid.Empty");
      Assert.IsNotNull(accountCredentials, "accountCredentials != null");

      var customAudienceIds = this.GetCustomAudiences(komfoClientId).Select(customAudience => customAudience.Id).ToList();
      if (customAudienceIds.Count == 0)
      {
        ExecutingContext.Current.Log.LogMessage("No custom audiences are found.", LogLevel.Debug, this);

        return;
      }

      ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audiences count: {0}", customAudienceIds.Count), LogLevel.Debug, this);

      foreach (var customAudienceId in customAudienceIds)
      {
        try
        {
          var customAudience = this.GetCustomAudience(customAudienceId);
          if (customAudience.IsEmpty)
          {
            continue;
          }

          this.SyncCustomAudience(customAudience, accountCredentials);
        }
        catch (KomfoProviderException ex)
        {
          // A provider CommunicationFailure ends the whole sync batch. Other provider codes only
          // skip this audience.
          if (ex.KomfoStatusCode == KomfoStatusCode.CommunicationFailure)
          {
            ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "{0}. Custom audiences sync is stopped.", ex.Message), LogLevel.Warning, this, ex);

            return;
          }

          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audience {0} sync is failed.", customAudienceId), LogLevel.Warning, this, ex);
        }
        catch (WebException ex)
        {
          // Uses the same six HTTP status codes as the posting loop to decide whether a web
          // failure stops the batch.
          var httpWebResponse = ex.Response as HttpWebResponse;
          if (httpWebResponse != null)
          {
            var httpCommunicationFailureStatusCodes = new[] { HttpStatusCode.BadGateway, HttpStatusCode.Forbidden, HttpStatusCode.GatewayTimeout, HttpStatusCode.NotFound, HttpStatusCode.RequestTimeout, HttpStatusCode.ServiceUnavailable };
            if (httpCommunicationFailureStatusCodes.Contains(httpWebResponse.StatusCode))
            {
              ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "{0}. Custom audiences sync is stopped.", ex.Message), LogLevel.Warning, this, ex);

              return;
            }
          }

          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audience {0} sync is failed.", customAudienceId), LogLevel.Warning, this, ex);
        }
        catch (Exception ex)
        {
          ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Custom audience {0} sync is failed.", customAudienceId), LogLevel.Warning, this, ex);
        }
      }
    }

    /// <summary>
    /// Sync needs a successfully posted audience with an active schedule. It then runs in one of
    /// two cases: the scheduled time has been reached, or nothing is scheduled but an InProgress
    /// run has passed its deadline.
    /// </summary>
    public bool SyncCustomAudienceAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus)
    {
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!postingStatus.IsPostedSucceeded() || !syncStatus.IsScheduleActive())
      {
        return false;
      }

      if (syncStatus.ApproximateNextUpdate != null)
      {
        // Only a future time blocks. A time equal to now is treated as due.
        if (syncStatus.ApproximateNextUpdate.Value.ToUtc() > DateTime.UtcNow)
        {
          return false;
        }
      }
      else
      {
        // No scheduled time and no run in progress means nothing is due. This happens after a
        // successful sync with a zero UpdateFrequency, which leaves ApproximateNextUpdate null.
        if (!syncStatus.IsInProgress())
        {
          return false;
        }

        // An abandoned run is taken over only after its deadline. For example, with a deadline of
        // 09:00 and now 09:30, this returns true; with a null deadline, it returns false.
        if (syncStatus.SyncTimeout == null || syncStatus.SyncTimeout.Value.ToUtc() > DateTime.UtcNow)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Synchronizes one audience. It writes the claim first, then runs the pipeline, then records
    /// the outcome. Failed or canceled runs can lead to a pause before the exception is rethrown.
    /// </summary>
    public void SyncCustomAudience(CustomAudience customAudience, AccountCredentials accountCredentials)
    {
      if (customAudience.IsEmpty)
      {
        return;
      }

      ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Sync custom audience \"{0}\" ({1}).", customAudience.Name, customAudience.Id), LogLevel.Debug, this);

      var currentPostingStatus = this.GetPostingStatus(customAudience.Id);
      if (currentPostingStatus.IsEmpty)
      {
        ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Unknown posting status of the custom audience {0}.", customAudience.Id), LogLevel.Error, this);

        return;
      }

      var currentSyncStatus = this.GetSyncStatus(customAudience.Id);
      if (currentSyncStatus.IsEmpty)
      {
        ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Unknown sync status of the custom audience {0}.", customAudience.Id), LogLevel.Error, this);

        return;
      }

      if (!this.SyncCustomAudienceAllowed(currentPostingStatus, currentSyncStatus))
      {
        ExecutingContext.Current.Log.LogMessage(string.Format(CultureInfo.InvariantCulture, "Sync of the custom audience {0} is not allowed. Skipped.", customAudience.Id), LogLevel.Debug, this);

        return;
      }

      var resume = false;
      CustomAudienceSyncState syncState;
      // When a time was scheduled, the status cannot be InProgress here, and the run resumes only
      // if the last run failed. With no scheduled time, the Allowed check passed only through a
      // timed-out run, so that run is resumed.
      if (currentSyncStatus.ApproximateNextUpdate != null)
      {
        Assert.IsTrue(!currentSyncStatus.IsInProgress(), "!currentSyncStatus.IsInProgress()");
        if (currentSyncStatus.IsFailed())
        {
          ExecutingContext.Current.Log.LogMessage("Custom audience synchronization was failed previously. Resume synchronization.", LogLevel.Debug, this);
          resume = true;
        }
      }
      else
      {
        ExecutingContext.Current.Log.LogMessage("Custom audience is being synchronized. Timeout. Resume synchronization.", LogLevel.Debug, this);
        resume = true;
      }

      // A resumed run hands the stored SyncState to the pipeline so it can continue from there. A
      // fresh run starts from, and persists, an Empty state.
      syncState = resume ? currentSyncStatus.SyncState : CustomAudienceSync.States.Empty();
      if (!resume)
      {
        currentSyncStatus.SyncState = CustomAudienceSync.States.Empty();
      }
      currentSyncStatus.SyncProgress = CustomAudienceSyncProgress.InProgress;
      currentSyncStatus.SyncTimeout = DateTime.UtcNow.Add(ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().CustomAudienceSyncTimeoutPeriod);
      currentSyncStatus.KomfoStatusCode = null;
      // Clearing the scheduled time while claiming the work means this run can only be taken over
      // through the timeout branch of SyncCustomAudienceAllowed.
      currentSyncStatus.ApproximateNextUpdate = null;
      this.UpdateSyncStatus(currentSyncStatus);

      Exception exception = null;
      try
      {
        // A cancel request registered before the run starts makes this call throw. That is
        // recorded as a failure, and the Remove call below then pauses the sync.
        this.CustomAudienceSyncCancelRequests.ThrowIfAdded(customAudience.Id);

        var args = new SynchronizeCustomAudiencePipelineArgs(customAudience, accountCredentials, resume, syncState);
        new SynchronizeCustomAudiencePipeline(this.CorePipeline).Run(args);
      }
      catch (Exception ex)
      {
        exception = ex;
      }

      // Re-read after the pipeline so any change written during the run is kept.
      currentSyncStatus = this.GetSyncStatus(customAudience.Id);
      Assert.IsFalse(currentSyncStatus.IsEmpty, "currentSyncStatus.IsEmpty");

      if (exception == null)
      {
        currentSyncStatus.SyncTimeout = null;
        currentSyncStatus.SyncState = CustomAudienceSync.States.Synchronized();
        currentSyncStatus.SyncProgress = CustomAudienceSyncProgress.Succeeded;
        currentSyncStatus.PreviousUpdate = DateTime.UtcNow;
        // With a zero UpdateFrequency the next update is null, so the audience is not synced again
        // until a push or resume sets a time.
        currentSyncStatus.ApproximateNextUpdate = customAudience.UpdateFrequency == TimeSpan.Zero ? null : (DateTime?)DateTime.UtcNow.Add(customAudience.UpdateFrequency);
        currentSyncStatus.NumberOfFailures = 0;
        currentSyncStatus.KomfoStatusCode = null;
        this.UpdateSyncStatus(currentSyncStatus);

        // A cancel request that arrived during the run is consumed here and still pauses the sync,
        // even though the run succeeded.
        if (this.CustomAudienceSyncCancelRequests.Remove(customAudience.Id))
        {
          this.PauseCustomAudienceSync(customAudience.Id);
        }

        return;
      }

      currentSyncStatus.SyncTimeout = null;
      currentSyncStatus.SyncProgress = CustomAudienceSyncProgress.Failed;
      // After a failure a retry is always scheduled, unlike success. A zero frequency falls back
      // to TimeSpanForEmptyUpdateFrequency.
      currentSyncStatus.ApproximateNextUpdate = customAudience.UpdateFrequency == TimeSpan.Zero ? DateTime.UtcNow.Add(ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().TimeSpanForEmptyUpdateFrequency) : DateTime.UtcNow.Add(customAudience.UpdateFrequency);
      currentSyncStatus.KomfoStatusCode = this.GetKomfoStatusCode(exception);
      currentSyncStatus.NumberOfFailures++;
      this.UpdateSyncStatus(currentSyncStatus);

      // Remove comes first in the condition and so always runs, which consumes any pending cancel
      // request. For example, with a maximum of 3, the third consecutive failure pauses the sync.
      if (this.CustomAudienceSyncCancelRequests.Remove(customAudience.Id) || (exception is OperationCanceledException) || currentSyncStatus.NumberOfFailures >= ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().CustomAudienceSyncMaxNumberOfFailures)
      {
        this.PauseCustomAudienceSync(customAudience.Id);
      }

      // Rethrown after the status and any pause are stored, so the batch loop can classify the
      // failure.
      throw exception;
    }

    /// <summary>
    /// Asserts non-empty search text, then passes paging straight to the repository, which also
    /// supplies totalCount.
    /// </summary>
    public IEnumerable<CustomAudience> SearchByName(string searchText, int pageNumber, int pageSize, out int totalCount)
    {
      Assert.IsNotNullOrEmpty(searchText, "searchText should not be null or empty");

      return this.CustomAudienceRepository.SearchByName(searchText, pageNumber, pageSize, out totalCount).ToList();
    }

    public IEnumerable<CustomAudience> SearchByName(string searchText)
    {
      Assert.IsNotNullOrEmpty(searchText, "searchText should not be null or empty");

      return this.CustomAudienceRepository.SearchByName(searchText).ToList();
    }

    /// <summary>
    /// Deletion is allowed in three cases: after a failed creation, after a successful post, or
    /// after a deletion that failed with DependencyExists while sync is paused.
    /// </summary>
    public bool DeleteCustomAudienceAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus)
    {
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      return postingStatus.IsCreationFailed() || postingStatus.IsPostedSucceeded() || (postingStatus.IsDeletionFailed(KomfoStatusCode.DependencyExists) && syncStatus.IsSchedulePaused());
    }

    public void DeleteCustomAudience(Guid customAudienceId)
    {
      var postingStatus = this.GetPostingStatus(customAudienceId);
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");

      var syncStatus = this.GetSyncStatus(customAudienceId);
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!this.DeleteCustomAudienceAllowed(postingStatus, syncStatus))
      {
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot delete the custom audience {0}: deletion is not allowed.", customAudienceId));
      }

      // After a failed creation, the delete pipeline runs directly and the DeletionRequested
      // posting path is never used.
      if (postingStatus.IsCreationFailed())
      {
        var args = new DeleteCustomAudiencePipelineArgs(customAudienceId);
        new DeleteCustomAudiencePipeline(this.CorePipeline).Run(args);

        ExecutingContext.Current.Log.Audit(string.Format(CultureInfo.InvariantCulture, "The request to delete the custom audience {0} is performed successfully.", customAudienceId), this);

        return;
      }

      if (postingStatus.IsPostedSucceeded())
      {
        if (!syncStatus.IsSchedulePaused())
        {
          // A running sync is asked to cancel through an event rather than being paused here.
          // PostCustomAudience then waits until the schedule is actually paused before posting the
          // deletion.
          if (syncStatus.IsInProgress())
          {
            this.CancelCustomAudienceSync(customAudienceId);
          }
          else
          {
            this.PauseCustomAudienceSync(customAudienceId);
          }
        }

        // Saves the current posting status so that CancelCustomAudienceDelete can restore it. The
        // DependencyExists retry path skips this, so the earlier backup is kept.
        this.CustomAudienceRepository.BackupPostingStatus(customAudienceId);
      }

      // A new status object is written with only the id, state and progress set. Any previous
      // provider code and deadline are dropped, and PostCustomAudience picks this up as a fresh
      // Pending deletion.
      this.CustomAudienceRepository.UpdatePostingStatus(new CustomAudiencePostingStatus(customAudienceId) { PostingState = CustomAudiencePostingState.DeletionRequested, PostingProgress = CustomAudiencePostingProgress.Pending });

      ExecutingContext.Current.Log.Audit(string.Format(CultureInfo.InvariantCulture, "The request to delete the custom audience {0} is performed successfully.", customAudienceId), this);
    }

    public bool CancelCustomAudienceDeleteAllowed(CustomAudiencePostingStatus postingStatus)
    {
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");

      // Cancelling is only possible after a deletion failed with DependencyExists. The restore
      // then returns the status saved by DeleteCustomAudience.
      return postingStatus.IsDeletionFailed(KomfoStatusCode.DependencyExists);
    }

    public void CancelCustomAudienceDelete(Guid customAudienceId)
    {
      var postingStatus = this.GetPostingStatus(customAudienceId);
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");

      if (!this.CancelCustomAudienceDeleteAllowed(postingStatus))
      {
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot cancel deletion of the custom audience {0}: cancel is not allowed.", customAudienceId));
      }

      this.CustomAudienceRepository.RestorePostingStatus(customAudienceId);
    }

    /// <summary>
    /// Only a sync that is running, for a posted audience with an active schedule, can be
    /// cancelled.
    /// </summary>
    public bool CancelCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus)
    {
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!postingStatus.IsPostedSucceeded() || !syncStatus.IsScheduleActive())
      {
        return false;
      }

      return syncStatus.IsInProgress();
    }

    public void CancelCustomAudienceSync(Guid customAudienceId)
    {
      var postingStatus = this.GetPostingStatus(customAudienceId);
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");

      var syncStatus = this.GetSyncStatus(customAudienceId);
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!this.CancelCustomAudienceSyncAllowed(postingStatus, syncStatus))
      {
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot cancel sync of the custom audience {0}: cancel sync is not allowed.", customAudienceId));
      }

      // Only raises the canceling event carrying the id. Neither status is changed here.
      this.Event.RaiseEvent("cymevex:customaudience:sync:canceling", new CustomAudienceSyncCancelingEventArgs(customAudienceId));
    }

    public bool PushCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus)
    {
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!postingStatus.IsPostedSucceeded() || !syncStatus.IsScheduleActive())
      {
        return false;
      }

      // A push is allowed after success or failure, or while pending, but not while a run is in
      // progress.
      return syncStatus.IsSynchronizedSucceeded() || syncStatus.IsFailed() || syncStatus.IsPending();
    }

    public void PushCustomAudienceSync(Guid customAudienceId)
    {
      var postingStatus = this.GetPostingStatus(customAudienceId);
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");

      var syncStatus = this.GetSyncStatus(customAudienceId);
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!this.PushCustomAudienceSyncAllowed(postingStatus, syncStatus))
      {
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot push sync of the custom audience {0}: push is not allowed.", customAudienceId));
      }

      // Setting the next update to now makes SyncCustomAudienceAllowed pass on its next check. The
      // pushing event is raised after this write.
      syncStatus.ApproximateNextUpdate = DateTime.UtcNow;
      this.UpdateSyncStatus(syncStatus);

      this.Event.RaiseEvent("cymevex:customaudience:sync:pushing", new CustomAudienceSyncPushingEventArgs(customAudienceId));
    }

    public bool PauseCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus)
    {
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!syncStatus.IsScheduleActive())
      {
        return false;
      }

      // A pending deletion is accepted alongside a successful post, so a sync can still be paused
      // after DeleteCustomAudience has written its deletion status.
      if (!postingStatus.IsPostedSucceeded() && !postingStatus.IsDeletionPending())
      {
        return false;
      }

      return syncStatus.IsSynchronizedSucceeded() || syncStatus.IsFailed() || syncStatus.IsPending();
    }

    public void PauseCustomAudienceSync(Guid customAudienceId)
    {
      var postingStatus = this.GetPostingStatus(customAudienceId);
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");

      var syncStatus = this.GetSyncStatus(customAudienceId);
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!this.PauseCustomAudienceSyncAllowed(postingStatus, syncStatus))
      {
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot pause synchronization of the custom audience {0}: pause is not allowed.", customAudienceId));
      }

      // Clearing the next update and setting Paused both stop the sync. IsScheduleActive fails,
      // and there is no scheduled time left.
      syncStatus.ApproximateNextUpdate = null;
      syncStatus.SyncSchedule = CustomAudienceSyncSchedule.Paused;
      this.UpdateSyncStatus(syncStatus);
    }

    public bool ResumeCustomAudienceSyncAllowed(CustomAudiencePostingStatus postingStatus, CustomAudienceSyncStatus syncStatus)
    {
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      return postingStatus.IsPostedSucceeded() && syncStatus.IsSchedulePaused();
    }

    /// <summary>
    /// Reactivates the schedule and sets the next sync one UpdateFrequency ahead, or
    /// TimeSpanForEmptyUpdateFrequency ahead when the frequency is zero.
    /// </summary>
    public void ResumeCustomAudienceSync(Guid customAudienceId)
    {
      var customAudience = this.GetCustomAudience(customAudienceId);
      Assert.IsFalse(customAudience.IsEmpty, "customAudience.IsEmpty");

      var postingStatus = this.GetPostingStatus(customAudienceId);
      Assert.IsFalse(postingStatus.IsEmpty, "postingStatus.IsEmpty");

      var syncStatus = this.GetSyncStatus(customAudienceId);
      Assert.IsFalse(syncStatus.IsEmpty, "syncStatus.IsEmpty");

      if (!this.ResumeCustomAudienceSyncAllowed(postingStatus, syncStatus))
      {
        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot resume synchronization of the custom audience {0}: resume is not allowed.", customAudienceId));
      }

      syncStatus.SyncSchedule = CustomAudienceSyncSchedule.Active;
      syncStatus.ApproximateNextUpdate = customAudience.UpdateFrequency == TimeSpan.Zero ? DateTime.UtcNow.Add(ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().TimeSpanForEmptyUpdateFrequency) : DateTime.UtcNow.Add(customAudience.UpdateFrequency);
      // The counter is reset only if it reached the maximum. For example, with a maximum of 3, a
      // count of 3 becomes 0, while a count of 1 after a manual pause stays at 1.
      if (syncStatus.NumberOfFailures >= ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().CustomAudienceSyncMaxNumberOfFailures)
      {
        syncStatus.NumberOfFailures = 0;
      }

      this.UpdateSyncStatus(syncStatus);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Walks the exception and its inner exceptions and returns the first provider status code as
    /// an int. For example, an InvalidOperationException wrapping a KomfoProviderException with
    /// DependencyExists yields that code; a chain without one yields null.
    /// </summary>
    protected int? GetKomfoStatusCode(Exception exception)
    {
      do
      {
        var komfoException = exception as KomfoProviderException;
        if (komfoException != null)
        {
          return (int)komfoException.KomfoStatusCode;
        }

        exception = exception.InnerException;
      }
      while (exception != null);

      return null;
    }

    #endregion
  }
}
