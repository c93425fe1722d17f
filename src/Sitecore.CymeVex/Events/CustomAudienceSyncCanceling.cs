/*
 * Turns a request to cancel a custom audience sync into an entry in a cancel-request store, on
 * whichever instance is allowed to run scheduling agents. If the current instance is not allowed,
 * the local handler queues a remote event on the content management database. The hook replays
 * that event on other instances as the remote Sitecore event, and OnCancelingRemote records the
 * request there.
 */
using System;
using System.Collections.Generic;
using Sitecore.CymeVex.Domain;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.CymeVex.Requests;
using Sitecore.Data;
using Sitecore.Eventing;
using Sitecore.Events;
using Sitecore.Diagnostics;
using System.Runtime.Serialization;

namespace Sitecore.CymeVex.Events
{
    [Serializable]
    public class CustomAudienceSyncCancelingEventArgs : EventArgs, IPassNativeEventArgs
    {
        /// <summary>
        /// Carries only the audience id, so it can be serialized inside the remote event.
        /// </summary>
        public CustomAudienceSyncCancelingEventArgs(Guid customAudienceId)
        {
            CustomAudienceId = customAudienceId;
        }

        #region Args

        public Guid CustomAudienceId { get; private set; }

        #endregion
    }
    
    public class CustomAudienceSyncCancelingEventHandler
    {
        
        #region Properties

        protected ICustomAudienceSyncCancelRequests CustomAudienceSyncCancelRequests { get; private set; }

        protected IEnvironmentSetup EnvironmentSetup { get; private set; }

        #endregion
        
        #region Constructors

        public CustomAudienceSyncCancelingEventHandler(
            IEnvironmentSetup environmentSetup,
            ICustomAudienceSyncCancelRequests customAudienceSyncCancelRequests)
        {
            EnvironmentSetup = environmentSetup;

            CustomAudienceSyncCancelRequests = customAudienceSyncCancelRequests;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the local event: either forwards it to other instances or records the cancel
        /// request itself, never both.
        /// </summary>
        public void OnCanceling(object sender, EventArgs args)
        {
            CustomAudienceSyncCancelingEventArgs cancelingArgs = args as CustomAudienceSyncCancelingEventArgs;

            // Args of any other type fail this assertion, because the as-cast yields null.
            Assert.IsNotNull(cancelingArgs, "cancelingArgs != null");

            if (!EnvironmentSetup.RunSchedulingAgentsAllowed())
            {
                // With remote events disabled, a request raised on an instance that cannot run
                // agents is dropped silently.
                if (EnvironmentSetup.TriggerRemoteEvents)
                {
                    // The database named here must exist; GetDatabase returning null fails the
                    // next assertion.
                    Assert.IsNotNullOrEmpty(EnvironmentSetup.ContentManagementDatabaseName,
                        "Content Management database name should not be NULL or empty");

                    Database contentManagementDatabase =
                        Database.GetDatabase(EnvironmentSetup.ContentManagementDatabaseName);

                    Assert.IsNotNull(contentManagementDatabase, "contentManagementDatabase != null");

                    contentManagementDatabase.RemoteEvents.Queue.QueueEvent(
                        new CustomAudienceSyncCancelingRemoteEvent(cancelingArgs));
                }

                // Returns after forwarding so this instance does not record the request itself.
                return;
            }

            // The request is recorded on a thread-pool task that is not awaited, so the handler
            // returns before the store is updated.
            System.Threading.Tasks.Task.Run(() => CancelSync(cancelingArgs.CustomAudienceId)).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike OnCanceling, this never re-queues, so an event received remotely cannot bounce
        /// between instances.
        /// </summary>
        public void OnCancelingRemote(object sender, EventArgs args)
        {
            CustomAudienceSyncCancelingEventArgs cancelingArgs = args as CustomAudienceSyncCancelingEventArgs;

            Assert.IsNotNull(cancelingArgs, "cancelingArgs != null");

            if (!EnvironmentSetup.RunSchedulingAgentsAllowed())
            {
                return;
            }

            System.Threading.Tasks.Task.Run(() => CancelSync(cancelingArgs.CustomAudienceId)).ConfigureAwait(false);
        }

        #endregion

        #region Utilities

        private void CancelSync(Guid customAudienceId)
        {
            CustomAudienceSyncCancelRequests.Add(customAudienceId);
        }

        #endregion
    }

    #region Defines

    /// <summary>
    /// Wrapper type used as the remote event payload; the args are its single data member.
    /// </summary>
    [DataContract]
    public class CustomAudienceSyncCancelingRemoteEvent
    {
        public CustomAudienceSyncCancelingRemoteEvent(CustomAudienceSyncCancelingEventArgs args)
        {
            EventArgs = args;
        }

        #region Args

        [DataMember]
        public CustomAudienceSyncCancelingEventArgs EventArgs { get; set; }

        #endregion
    }

    #endregion
}
