/*
 * Triggers a sync of one custom audience to Komfo, running it only on an instance allowed to run
 * scheduling agents. It uses the same forwarding scheme as the cancel event: a disallowed instance
 * queues a remote event on the content management database, and the remote handler runs the sync
 * where it is received. The sync loads the audience and its Komfo client, then passes the client's
 * account credentials to the audience manager. It runs in the shell site with security disabled
 * and logs failures instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.Data;
using Sitecore.Eventing;
using Sitecore.Events;
using Sitecore.Diagnostics;
using System.Runtime.Serialization;
using Sitecore.CymeVex.Domain;

namespace Sitecore.CymeVex.Events
{
    using System.Globalization;

    using Sitecore.Sites;

    [Serializable]
    public class CustomAudienceSyncPushingEventArgs : EventArgs, IPassNativeEventArgs
    {
        /// <summary>
        /// Holds only the audience id; the audience itself is reloaded when the sync runs.
        /// </summary>
        public CustomAudienceSyncPushingEventArgs(Guid customAudienceId)
        {
            CustomAudienceId = customAudienceId;
        }

        #region Args

        public Guid CustomAudienceId { get; private set; }

        #endregion
    }

    public class CustomAudienceSyncPushingEventHandler
    {
        #region Properties

        protected IEnvironmentSetup EnvironmentSetup { get; private set; }

        protected ICustomAudienceManager CustomAudienceManager { get; private set; }

        protected IKomfoClientManager KomfoClientManager { get; private set; }
        #endregion

        #region Constructors

        public CustomAudienceSyncPushingEventHandler(
            IEnvironmentSetup environmentSetup,
            IKomfoClientManager komfoClientManager,
            ICustomAudienceManager customAudienceManager)
        {
            EnvironmentSetup = environmentSetup;

            this.KomfoClientManager = komfoClientManager;

            this.CustomAudienceManager = customAudienceManager;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Either forwards the push to other instances or starts the sync here, depending on
        /// RunSchedulingAgentsAllowed.
        /// </summary>
        public void OnPushing(object sender, EventArgs args)
        {
            CustomAudienceSyncPushingEventArgs pushingArgs = args as CustomAudienceSyncPushingEventArgs;

            Assert.IsNotNull(pushingArgs, "pushingArgs != null");

            if (!EnvironmentSetup.RunSchedulingAgentsAllowed())
            {
                // With remote events disabled, the push is dropped on this instance without any
                // sync.
                if (EnvironmentSetup.TriggerRemoteEvents)
                {
                    Assert.IsNotNullOrEmpty(EnvironmentSetup.ContentManagementDatabaseName,
                        "Content Management database name should not be NULL or empty");

                    Database contentManagementDatabase =
                        Database.GetDatabase(EnvironmentSetup.ContentManagementDatabaseName);

                    Assert.IsNotNull(contentManagementDatabase, "contentManagementDatabase != null");

                    // The remote event goes onto the content management database's queue;
                    // receiving instances turn it back into the remote Sitecore event.
                    contentManagementDatabase.RemoteEvents.Queue.QueueEvent(
                        new CustomAudienceSyncPushingRemoteEvent(pushingArgs));
                }

                return;
            }

            // The sync starts on a thread-pool task that is not awaited, so the event handler
            // returns at once.
            System.Threading.Tasks.Task.Run(() => PushSync(pushingArgs.CustomAudienceId)).ConfigureAwait(false);
        }

        /// <summary>
        /// Never re-queues, so a received push cannot be forwarded again.
        /// </summary>
        public void OnPushingRemote(object sender, EventArgs args)
        {
            CustomAudienceSyncPushingEventArgs pushingArgs = args as CustomAudienceSyncPushingEventArgs;

            Assert.IsNotNull(pushingArgs, "pushingArgs != null");

            if (!EnvironmentSetup.RunSchedulingAgentsAllowed())
            {
                return;
            }

            System.Threading.Tasks.Task.Run(() => PushSync(pushingArgs.CustomAudienceId)).ConfigureAwait(false);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Every exception, including the failed assertions below, is caught and logged with the
        /// audience id, so a failed sync does not escape the background task.
        /// </summary>
        protected void PushSync(Guid customAudienceId)
        {
            // The sync runs under the shell site context, with item security switched off for the
            // inner block.
            SiteContext site = SiteContext.GetSite("shell");

            using (new SiteContextSwitcher(site))
            {
                using (new Sitecore.SecurityModel.SecurityDisabler())
                {
                    try
                    {
                        Domain.Model.CustomAudience customAudience =
                            CustomAudienceManager.GetCustomAudience(customAudienceId);

                        // An unknown id is expected to come back as an empty audience rather than
                        // null; that case fails here and is logged.
                        Assert.IsFalse(customAudience.IsEmpty, "customAudience.IsEmpty");

                        // An audience with no client id cannot be synced because there would be no
                        // credentials to use.
                        Assert.IsFalse(customAudience.KomfoClientId == Guid.Empty,
                            "customAudience.KomfoClientId == Guid.Empty");

                        Domain.Model.KomfoClient komfoClient =
                            KomfoClientManager.GetKomfoClient(customAudience.KomfoClientId);

                        Assert.IsFalse(komfoClient.IsEmpty, "komfoClient.IsEmpty");

                        // Uses the client's account credentials, not its application credentials.
                        CustomAudienceManager.SyncCustomAudience(customAudience, komfoClient.AccountCredentials);
                    }
                    catch (Exception ex)
                    {
                        Infrastructure.ExecutingContext.Current.Log.LogMessage(
                            string.Format(CultureInfo.InvariantCulture, "Custom audience {0} sync is failed.",
                                customAudienceId), Infrastructure.Logging.LogLevel.Error, this, ex);
                    }
                }
            }
        }

        #endregion
    }

    #region Defines

    /// <summary>
    /// The push args are the only serialized member of this remote event payload.
    /// </summary>
    [DataContract]
    public class CustomAudienceSyncPushingRemoteEvent
    {
        public CustomAudienceSyncPushingRemoteEvent(CustomAudienceSyncPushingEventArgs args)
        {
            EventArgs = args;
        }

        #region Args

        [DataMember]
        public CustomAudienceSyncPushingEventArgs EventArgs { get; set; }

        #endregion
    }

    #endregion
}
