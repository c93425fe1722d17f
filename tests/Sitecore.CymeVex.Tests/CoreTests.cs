using System;
using KomfoSharp.Provider;
using Sitecore.CymeVex.Domain.Model;
using Sitecore.CymeVex.Events;
using Sitecore.CymeVex.Extensions;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Extensions;
using Sitecore.CymeVex.Requests;
using Sitecore.Configuration;
using Sitecore.Eventing;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    [Collection("Module")]
    public class CoreTests
    {
        /// <summary>
        /// Names "agents" as the only instance that runs scheduling agents. The push test starts
        /// once as "cm" and once as "agents".
        /// </summary>
        private const string ScaledSetup =
            "<cymeVex><managers><environmentSetup type=\"Sitecore.CymeVex.Infrastructure.Scalability.OnPremiseScaledSetup, Sitecore.CymeVex.Infrastructure\">" +
            "<InstanceNameToRunSchedulingAgents>agents</InstanceNameToRunSchedulingAgents></environmentSetup></managers></cymeVex>";

        private static ICustomAudienceSyncCancelRequests CancelRequests
        {
            // Built from config on each access, so it reflects the host started last.
            get { return (ICustomAudienceSyncCancelRequests)Factory.CreateObject("cymeVex/managers/customAudienceSyncCancelRequests", true); }
        }

        [Fact]
        public void CreatedAudienceAwaitsPostingAndSyncUpToTheMaximumPerClient()
        {
            // With at most one audience per client, a second creation must throw and the count
            // must stay at one.
            ModuleFixture.Start(ModuleFixture.Setting("Sitecore.CymeVex.MaxCustomAudiencesCountPerKomfoClient", "1"));
            var client = Scenario.CreateClient();
            var audience = Scenario.CreateAudience(client);

            var posting = Scenario.Audiences.GetPostingStatus(audience.Id);
            Assert.Equal(CustomAudiencePostingState.CreationRequested, posting.PostingState);
            Assert.Equal(CustomAudiencePostingProgress.Pending, posting.PostingProgress);
            var sync = Scenario.Audiences.GetSyncStatus(audience.Id);
            Assert.Equal(CustomAudienceSyncProgress.Pending, sync.SyncProgress);
            Assert.Equal(CustomAudienceSyncSchedule.Active, sync.SyncSchedule);

            Assert.Throws<CustomAudiencesCountExceedsMaxValueException>(() => Scenario.CreateAudience(client, name: "Second"));
            Assert.Single(Scenario.Audiences.GetCustomAudiences(client.Id));
        }

        [Fact]
        public void DeleteOfPostedAudienceIsRequestedAndCanBeCancelledWhenKomfoRefuses()
        {
            ModuleFixture.Start();
            var client = Scenario.CreateClient();
            var audience = Scenario.CreatePostedAudience(client);

            // A delete on a posted audience pauses sync and leaves the deletion pending.
            // Cancelling is refused while it is only pending.
            Scenario.Audiences.DeleteCustomAudience(audience.Id);
            Assert.Equal(CustomAudienceSyncSchedule.Paused, Scenario.Audiences.GetSyncStatus(audience.Id).SyncSchedule);
            var posting = Scenario.Audiences.GetPostingStatus(audience.Id);
            Assert.Equal(CustomAudiencePostingState.DeletionRequested, posting.PostingState);
            Assert.Equal(CustomAudiencePostingProgress.Pending, posting.PostingProgress);
            Assert.Throws<InvalidOperationException>(() => Scenario.Audiences.CancelCustomAudienceDelete(audience.Id));

            // Marking the audience as used by an active ad set makes the fake refuse deletion with
            // DependencyExists. Only that refusal allows a cancel (see the
            // CancelCustomAudienceDeleteAllowed checks).
            KomfoAdAccount.Current.CustomAudiences[audience.ExternalData.ExternalCustomAudienceId].UsedByActiveAdSet = true;
            Scenario.Audiences.PostCustomAudiences(client.Id, client.AccountCredentials);
            posting = Scenario.Audiences.GetPostingStatus(audience.Id);
            Assert.Equal(CustomAudiencePostingProgress.Failed, posting.PostingProgress);
            Assert.Equal((int)KomfoStatusCode.DependencyExists, posting.KomfoStatusCode);

            // Cancelling restores Posted/Succeeded and keeps the audience.
            Scenario.Audiences.CancelCustomAudienceDelete(audience.Id);
            posting = Scenario.Audiences.GetPostingStatus(audience.Id);
            Assert.Equal(CustomAudiencePostingState.Posted, posting.PostingState);
            Assert.Equal(CustomAudiencePostingProgress.Succeeded, posting.PostingProgress);
            Assert.False(Scenario.Audiences.GetCustomAudience(audience.Id).IsEmpty);
        }

        [Fact]
        public void AudienceWhoseCreationFailedIsDeletedAtOnce()
        {
            ModuleFixture.Start();
            var client = Scenario.CreateClient();
            // A campaign id that matches no campaign makes posting fail. An audience never created
            // in Komfo is then removed at once, without waiting for an agent run.
            var audience = Scenario.CreateAudience(client, campaignId: Guid.NewGuid());
            Scenario.Audiences.PostCustomAudiences(client.Id, client.AccountCredentials);
            Assert.Equal(CustomAudiencePostingProgress.Failed, Scenario.Audiences.GetPostingStatus(audience.Id).PostingProgress);

            Scenario.Audiences.DeleteCustomAudience(audience.Id);
            Assert.True(Scenario.Audiences.GetCustomAudience(audience.Id).IsEmpty);
        }

        [Fact]
        public void ControlsAreAllowedOnlyInTheirStates()
        {
            ModuleFixture.Start();
            var manager = Scenario.Audiences;
            // These statuses exist only in memory and share one id. The *Allowed checks take them
            // directly and do not read the store.
            var id = Guid.NewGuid();
            Func<CustomAudiencePostingState, CustomAudiencePostingProgress, int?, CustomAudiencePostingStatus> posting =
                (state, progress, code) => new CustomAudiencePostingStatus(id) { PostingState = state, PostingProgress = progress, KomfoStatusCode = code };
            Func<CustomAudienceSyncProgress, CustomAudienceSyncSchedule, CustomAudienceSyncStatus> sync =
                (progress, schedule) => new CustomAudienceSyncStatus(id) { SyncState = CustomAudienceSync.States.Synchronized(), SyncProgress = progress, SyncSchedule = schedule };
            var posted = posting(CustomAudiencePostingState.Posted, CustomAudiencePostingProgress.Succeeded, null);
            var creationPending = posting(CustomAudiencePostingState.CreationRequested, CustomAudiencePostingProgress.Pending, null);
            var creationFailed = posting(CustomAudiencePostingState.CreationRequested, CustomAudiencePostingProgress.Failed, 404);
            var deletionRefused = posting(CustomAudiencePostingState.DeletionRequested, CustomAudiencePostingProgress.Failed, (int)KomfoStatusCode.DependencyExists);
            var deletionFailed = posting(CustomAudiencePostingState.DeletionRequested, CustomAudiencePostingProgress.Failed, (int)KomfoStatusCode.CommunicationFailure);
            var deletionPending = posting(CustomAudiencePostingState.DeletionRequested, CustomAudiencePostingProgress.Pending, null);
            var synced = sync(CustomAudienceSyncProgress.Succeeded, CustomAudienceSyncSchedule.Active);
            var running = sync(CustomAudienceSyncProgress.InProgress, CustomAudienceSyncSchedule.Active);
            var paused = sync(CustomAudienceSyncProgress.Succeeded, CustomAudienceSyncSchedule.Paused);

            // Delete is allowed after a failed creation or once posted, and after a refused
            // deletion only while sync is paused. It is refused while creation is pending or after
            // a deletion that failed for another reason.
            Assert.True(manager.DeleteCustomAudienceAllowed(creationFailed, synced));
            Assert.True(manager.DeleteCustomAudienceAllowed(posted, running));
            Assert.True(manager.DeleteCustomAudienceAllowed(deletionRefused, paused));
            Assert.False(manager.DeleteCustomAudienceAllowed(deletionRefused, synced));
            Assert.False(manager.DeleteCustomAudienceAllowed(creationPending, synced));
            Assert.False(manager.DeleteCustomAudienceAllowed(deletionFailed, paused));

            // Cancelling a delete is allowed only after Komfo refused it with DependencyExists.
            Assert.True(manager.CancelCustomAudienceDeleteAllowed(deletionRefused));
            Assert.False(manager.CancelCustomAudienceDeleteAllowed(deletionFailed));
            Assert.False(manager.CancelCustomAudienceDeleteAllowed(deletionPending));

            // Pause and push need a posted or deletion-pending audience whose sync is active and
            // not running. Resume needs a posted audience whose sync is paused.
            Assert.True(manager.PauseCustomAudienceSyncAllowed(posted, synced));
            Assert.True(manager.PauseCustomAudienceSyncAllowed(deletionPending, synced));
            Assert.False(manager.PauseCustomAudienceSyncAllowed(posted, running));
            Assert.False(manager.PauseCustomAudienceSyncAllowed(posted, paused));
            Assert.False(manager.PauseCustomAudienceSyncAllowed(creationPending, synced));

            Assert.True(manager.ResumeCustomAudienceSyncAllowed(posted, paused));
            Assert.False(manager.ResumeCustomAudienceSyncAllowed(posted, synced));
            Assert.False(manager.ResumeCustomAudienceSyncAllowed(deletionPending, paused));

            Assert.True(manager.PushCustomAudienceSyncAllowed(posted, synced));
            Assert.False(manager.PushCustomAudienceSyncAllowed(posted, running));
            Assert.False(manager.PushCustomAudienceSyncAllowed(posted, paused));
            Assert.False(manager.PushCustomAudienceSyncAllowed(creationPending, synced));

            // Cancel needs a running sync on a posted audience. A pending deletion blocks it.
            Assert.True(manager.CancelCustomAudienceSyncAllowed(posted, running));
            Assert.False(manager.CancelCustomAudienceSyncAllowed(posted, synced));
            Assert.False(manager.CancelCustomAudienceSyncAllowed(deletionPending, running));

            // A newly created audience is still CreationRequested/Pending, so pause, push and
            // delete must all throw.
            var audience = Scenario.CreateAudience(Scenario.CreateClient());
            Assert.Throws<InvalidOperationException>(() => manager.PauseCustomAudienceSync(audience.Id));
            Assert.Throws<InvalidOperationException>(() => manager.PushCustomAudienceSync(audience.Id));
            Assert.Throws<InvalidOperationException>(() => manager.DeleteCustomAudience(audience.Id));
        }

        [Fact]
        public void PauseResumePushAndCancelSync()
        {
            ModuleFixture.Start();
            var audience = Scenario.CreatePostedAudience(Scenario.CreateClient());
            var manager = Scenario.Audiences;

            manager.PauseCustomAudienceSync(audience.Id);
            // Pausing clears the next update. Resuming schedules it about an hour ahead.
            Assert.Null(manager.GetSyncStatus(audience.Id).ApproximateNextUpdate);
            manager.ResumeCustomAudienceSync(audience.Id);
            var sync = manager.GetSyncStatus(audience.Id);
            Assert.Equal(CustomAudienceSyncSchedule.Active, sync.SyncSchedule);
            Assert.InRange(sync.ApproximateNextUpdate.Value, DateTime.UtcNow.AddMinutes(59), DateTime.UtcNow.AddMinutes(61));

            manager.PushCustomAudienceSync(audience.Id);
            // The push runs the sync in the background, hence the wait. A size of 4 is one email
            // per contact.
            Scenario.WaitFor(() => manager.GetSyncStatus(audience.Id).IsSynchronizedSucceeded());
            Assert.Equal(4, manager.GetSyncStatus(audience.Id).ApproximateSize);

            sync = manager.GetSyncStatus(audience.Id);
            // Forced to InProgress because cancel is allowed only while a sync is running. The
            // cancel request then shows up asynchronously.
            sync.SyncProgress = CustomAudienceSyncProgress.InProgress;
            manager.UpdateSyncStatus(sync);
            manager.CancelCustomAudienceSync(audience.Id);
            Scenario.WaitFor(() => CancelRequests.Exists(audience.Id));
        }

        [Fact]
        public void ScaledContentManagementInstanceHandsPushToTheAgentsInstance()
        {
            // On the "cm" instance a push is only queued as a remote event. Still being pending
            // after half a second shows it did not sync locally.
            ModuleFixture.Start(ScaledSetup, ModuleFixture.Setting("InstanceName", "cm"));
            var audience = Scenario.CreatePostedAudience(Scenario.CreateClient());
            CustomAudienceSyncPushingRemoteEvent queued = null;
            EventManager.Subscribe<CustomAudienceSyncPushingRemoteEvent>(e => queued = e);

            Scenario.Audiences.PushCustomAudienceSync(audience.Id);
            Assert.Equal(audience.Id, queued.EventArgs.CustomAudienceId);
            System.Threading.Thread.Sleep(500);
            Assert.True(Scenario.Audiences.GetSyncStatus(audience.Id).IsPending());

            // Restarting as "agents" lets the same remote event be handled here, which then runs
            // the sync.
            ModuleFixture.Start(ScaledSetup, ModuleFixture.Setting("InstanceName", "agents"));
            audience = Scenario.CreatePostedAudience(Scenario.CreateClient());
            var sync = Scenario.Audiences.GetSyncStatus(audience.Id);
            sync.ApproximateNextUpdate = DateTime.UtcNow;
            Scenario.Audiences.UpdateSyncStatus(sync);
            EventManager.QueueEvent(new CustomAudienceSyncPushingRemoteEvent(new CustomAudienceSyncPushingEventArgs(audience.Id)));
            Scenario.WaitFor(() => Scenario.Audiences.GetSyncStatus(audience.Id).IsSynchronizedSucceeded());
        }
    }
}
