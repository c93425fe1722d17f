// Stand-in for Sitecore CMS (Sitecore.Kernel): in-memory item databases.
using System;
using System.Collections.Generic;
using Sitecore.Data.Items;

namespace Sitecore.Data
{
    public class Database
    {
        internal static readonly ID RootId = ID.Parse("{11111111-1111-1111-1111-111111111111}");
        internal static Dictionary<string, Database> All = Create();
        internal readonly object Sync = new object();
        internal readonly Dictionary<ID, Node> Nodes = new Dictionary<ID, Node>();
        internal readonly Dictionary<ID, string> TemplateNames = new Dictionary<ID, string>();
        internal readonly Dictionary<ID, string> FieldNames = new Dictionary<ID, string>();
        internal readonly Node Root;

        internal Database(string name)
        {
            Name = name;
            Root = new Node { Id = RootId, Name = "sitecore", TemplateId = ID.Null, TemplateName = string.Empty };
            Nodes.Add(RootId, Root);
        }

        public string Name { get; }

        public RemoteEvents RemoteEvents { get; } = new RemoteEvents();

        /// <summary>
        /// Only master and core exist here, kept in memory and holding just the root item at start,
        /// whereas Sitecore configures its databases and reads their items through data providers.
        /// </summary>
        internal static Dictionary<string, Database> Create()
        {
            var all = new Dictionary<string, Database>(StringComparer.OrdinalIgnoreCase);
            all["master"] = new Database("master");
            all["core"] = new Database("core");
            return all;
        }

        public static Database GetDatabase(string name)
        {
            Database database;
            return name != null && All.TryGetValue(name, out database) ? database : null;
        }

        public Item GetItem(ID id)
        {
            lock (Sync)
            {
                Node node;
                return id != null && Nodes.TryGetValue(id, out node) ? new Item(this, node) : null;
            }
        }

        internal Node Attach(Node node, Node parent)
        {
            if (Nodes.ContainsKey(node.Id))
            {
                throw new InvalidOperationException("Duplicate item ID " + node.Id + " in database " + Name);
            }

            Nodes.Add(node.Id, node);
            node.Parent = parent;
            parent?.Children.Add(node);
            return node;
        }

        internal void Remove(Node node)
        {
            node.Parent.Children.Remove(node);
            node.Parent = null;
            Unregister(node);
        }

        private void Unregister(Node node)
        {
            Nodes.Remove(node.Id);
            node.Children.ForEach(Unregister);
        }
    }

    internal class Node
    {
        internal ID Id;
        internal string Name;
        internal ID TemplateId;
        internal string TemplateName;
        internal int Versions = 1;
        internal Node Parent;
        internal readonly List<Node> Children = new List<Node>();
        internal readonly Dictionary<ID, string> Fields = new Dictionary<ID, string>();
    }

    public class RemoteEvents
    {
        public EventQueue Queue { get; } = new EventQueue();
    }

    public class EventQueue
    {
        public void QueueEvent<TEvent>(TEvent evt) => Sitecore.Eventing.EventManager.QueueEvent(evt);
    }
}
