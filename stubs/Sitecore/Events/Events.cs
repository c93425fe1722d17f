// Stand-in for Sitecore CMS (Sitecore.Kernel): configured events, hooks and the in-process remote event bus.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Sitecore.Configuration;

namespace Sitecore.Events
{
    public interface IPassNativeEventArgs
    {
    }

    public static class Event
    {
        private static readonly ConcurrentDictionary<XmlNode, object> Handlers = new ConcurrentDictionary<XmlNode, object>();

        internal static void Reset()
        {
            Handlers.Clear();
        }

        public static void RaiseEvent(string eventName, params object[] parameters)
        {
            var node = Factory.Root.SelectNodes("events/event").OfType<XmlElement>().FirstOrDefault(e => e.GetAttribute("name") == eventName);
            if (node == null)
            {
                return;
            }

            // Handlers get a null sender and only the first parameter as args, while Sitecore
            // passes all parameters wrapped in a SitecoreEventArgs.
            var args = parameters != null && parameters.Length > 0 ? parameters[0] : EventArgs.Empty;
            foreach (XmlElement h in node.SelectNodes("handler"))
            {
                var target = Handlers.GetOrAdd(h, Factory.CreateObject);
                var method = Factory.FindMethod(target, h.GetAttribute("method"), 2);
                Factory.Invoke(() => method.Invoke(target, new[] { null, args }));
            }
        }
    }
}

namespace Sitecore.Events.Hooks
{
    public interface IHook
    {
        void Initialize();
    }
}

namespace Sitecore.Eventing
{
    public static class EventManager
    {
        private static readonly List<Tuple<Type, Action<object>>> Subscribers = new List<Tuple<Type, Action<object>>>();

        internal static void Reset()
        {
            lock (Subscribers)
            {
                Subscribers.Clear();
            }
        }

        public static void Subscribe<TEvent>(Action<TEvent> handler)
        {
            lock (Subscribers)
            {
                Subscribers.Add(Tuple.Create(typeof(TEvent), (Action<object>)(e => handler((TEvent)e))));
            }
        }

        /// <summary>
        /// Delivered at once, in process, to local subscribers; Sitecore stores queued events for
        /// later processing.
        /// </summary>
        public static void QueueEvent<TEvent>(TEvent @event)
        {
            List<Tuple<Type, Action<object>>> targets;
            lock (Subscribers)
            {
                targets = Subscribers.Where(s => s.Item1.IsInstanceOfType(@event)).ToList();
            }

            foreach (var s in targets)
            {
                s.Item2(@event);
            }
        }
    }
}
