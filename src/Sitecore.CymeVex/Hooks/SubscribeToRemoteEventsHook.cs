/*
 * Registers handlers that turn queued CymeVex remote events into Sitecore events on this instance.
 * The handlers for those Sitecore events run the sync or cancel work. Nothing is subscribed when
 * remote events are disabled in the environment setup.
 */
using System;
using Sitecore.CymeVex.Events;
using Sitecore.CymeVex.Infrastructure;
using Sitecore.CymeVex.Infrastructure.Logging;
using Sitecore.CymeVex.Infrastructure.Scalability;
using Sitecore.Eventing;
using Sitecore.Events.Hooks;

namespace Sitecore.CymeVex.Hooks
{
    public class SubscribeToRemoteEventsHook : IHook
    {
        #region Properties

        protected IEnvironmentSetup EnvironmentSetup { get; private set; }

        #endregion

        #region Constructors

        public SubscribeToRemoteEventsHook(IEnvironmentSetup environmentSetup)
        {
            EnvironmentSetup = environmentSetup;
        }

        #endregion

        #region IHook Members

        /// <summary>
        /// Runs at hook initialization, so the subscriptions are made at most once per call and
        /// only when remote events are enabled.
        /// </summary>
        void IHook.Initialize()
        {
            // The same TriggerRemoteEvents setting controls whether the event handlers queue
            // remote events at all.
            if (this.EnvironmentSetup.TriggerRemoteEvents)
            {
                EventManager.Subscribe<CustomAudienceSyncPushingRemoteEvent>(OnCustomAudienceSyncPushingRemote);

                EventManager.Subscribe<CustomAudienceSyncCancelingRemoteEvent>(OnCustomAudienceSyncCancelingRemote);

                ExecutingContext.Current.Log.LogMessage(
                    "The subscription to the CymeVex remote events is initialized.", LogLevel.Debug, this);
            }
            else
            {
                ExecutingContext.Current.Log.LogMessage("The CymeVex remote events are disabled.", LogLevel.Debug,
                    this);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Re-raises the received push as the remote event name, which is handled by
        /// OnPushingRemote and cannot be forwarded again.
        /// </summary>
        private void OnCustomAudienceSyncPushingRemote(CustomAudienceSyncPushingRemoteEvent @event)
        {
            Sitecore.Events.Event.RaiseEvent("cymevex:customaudience:sync:pushing:remote",
                @event.EventArgs);
        }

        /// <summary>
        /// Raises the remote cancel event, whose handler records the request without queuing it
        /// again.
        /// </summary>
        private void OnCustomAudienceSyncCancelingRemote(CustomAudienceSyncCancelingRemoteEvent @event)
        {
            Sitecore.Events.Event.RaiseEvent(
                "cymevex:customaudience:sync:canceling:remote", @event.EventArgs);
        }
        #endregion
    }
}
