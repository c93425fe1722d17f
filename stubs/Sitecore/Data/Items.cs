// Stand-in for Sitecore CMS (Sitecore.Kernel): items, fields and editing over the in-memory databases.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sitecore.Data;
using Sitecore.Data.Fields;
using Sitecore.Data.Items;

namespace Sitecore.Data.Items
{
    public class Item
    {
        internal readonly Node Node;
        internal int Editing;

        internal Item(Database database, Node node)
        {
            Database = database;
            Node = node;
        }

        public Database Database { get; }

        public ID ID => Node.Id;

        public string Name
        {
            get { return Node.Name; }
            set
            {
                CheckEditing();
                Node.Name = ItemUtil.CheckName(value);
            }
        }

        /// <summary>
        /// Always the item name in this stub, whereas Sitecore returns the value of the __Display
        /// name field when that is set.
        /// </summary>
        public string DisplayName => Node.Name;

        public ID TemplateID => Node.TemplateId;

        public string TemplateName => Node.TemplateName;

        public Version Version => new Version(Node.Versions);

        public ItemVersions Versions => new ItemVersions(this);

        public Item Parent
        {
            get
            {
                lock (Database.Sync)
                {
                    return Node.Parent == null ? null : new Item(Database, Node.Parent);
                }
            }
        }

        public bool HasChildren
        {
            get
            {
                lock (Database.Sync)
                {
                    return Node.Children.Count > 0;
                }
            }
        }

        public IEnumerable<Item> Children => GetChildren();

        public FieldCollection Fields => new FieldCollection(this);

        public ItemAxes Axes => new ItemAxes(this);

        public ItemPath Paths => new ItemPath(this);

        public string this[ID fieldId]
        {
            get
            {
                lock (Database.Sync)
                {
                    string value;
                    return Node.Fields.TryGetValue(fieldId, out value) ? value : string.Empty;
                }
            }

            set
            {
                CheckEditing();
                lock (Database.Sync)
                {
                    Node.Fields[fieldId] = value ?? string.Empty;
                }
            }
        }

        public IEnumerable<Item> GetChildren()
        {
            lock (Database.Sync)
            {
                return Node.Children.Select(child => new Item(Database, child)).ToArray();
            }
        }

        public Item CopyTo(Item destination, string copyName)
        {
            CheckSameDatabase(destination);
            lock (Database.Sync)
            {
                return new Item(Database, Copy(Node, destination.Node, ItemUtil.CheckName(copyName)));
            }
        }

        public void MoveTo(Item destination)
        {
            CheckSameDatabase(destination);
            lock (Database.Sync)
            {
                for (var node = destination.Node; node != null; node = node.Parent)
                {
                    if (node == Node)
                    {
                        throw new InvalidOperationException("An item cannot be moved below itself.");
                    }
                }

                Node.Parent.Children.Remove(Node);
                Node.Parent = destination.Node;
                destination.Node.Children.Add(Node);
            }
        }

        public void Delete()
        {
            lock (Database.Sync)
            {
                if (Node == Database.Root)
                {
                    throw new InvalidOperationException("The root item cannot be deleted.");
                }

                if (Node.Parent != null)
                {
                    Database.Remove(Node);
                }
            }
        }

        private Node Copy(Node source, Node parent, string name)
        {
            var children = source.Children.ToArray();
            var copy = Database.Attach(new Node { Id = new ID(Guid.NewGuid()), Name = name, TemplateId = source.TemplateId, TemplateName = source.TemplateName, Versions = source.Versions }, parent);
            foreach (var field in source.Fields)
            {
                copy.Fields.Add(field.Key, field.Value);
            }

            foreach (var child in children)
            {
                Copy(child, copy, child.Name);
            }

            return copy;
        }

        private void CheckSameDatabase(Item destination)
        {
            if (destination == null || destination.Database != Database)
            {
                throw new ArgumentException("The destination must be an item of database " + Database.Name, nameof(destination));
            }
        }

        private void CheckEditing()
        {
            if (Editing == 0)
            {
                throw new InvalidOperationException("Item " + Node.Id + " is not in editing mode: use an EditContext.");
            }
        }
    }

    public class ItemVersions
    {
        private readonly Item item;

        internal ItemVersions(Item item)
        {
            this.item = item;
        }

        public int Count => item.Node.Versions;

        /// <summary>
        /// Returns nothing here, unlike Sitecore, where AddVersion returns the new version as an
        /// Item; versions are also counted once per item here, not per language.
        /// </summary>
        public void AddVersion()
        {
            lock (item.Database.Sync)
            {
                item.Node.Versions++;
            }
        }
    }

    public class ItemPath
    {
        private readonly Item item;

        internal ItemPath(Item item)
        {
            this.item = item;
        }

        public string Path
        {
            get
            {
                lock (item.Database.Sync)
                {
                    var path = string.Empty;
                    for (var node = item.Node; node != null; node = node.Parent)
                    {
                        path = "/" + node.Name + path;
                    }

                    return path;
                }
            }
        }
    }

    public class ItemAxes
    {
        private static readonly Regex Step = new Regex(@"^\*\[@@templateid='([^']+)'\]$", RegexOptions.IgnoreCase);
        private readonly Item item;

        internal ItemAxes(Item item)
        {
            this.item = item;
        }

        public Item[] SelectItems(string query)
        {
            var steps = (query ?? string.Empty).Split('/');
            if (steps.Length < 2 || steps[0] != ".")
            {
                throw new NotSupportedException("Unsupported query: " + query);
            }

            IEnumerable<Item> items = new[] { item };
            foreach (var step in steps.Skip(1))
            {
                var match = Step.Match(step);
                if (!match.Success)
                {
                    throw new NotSupportedException("Unsupported query step: " + step);
                }

                var templateId = ID.Parse(match.Groups[1].Value);
                items = items.SelectMany(parent => parent.GetChildren()).Where(child => child.TemplateID == templateId).ToArray();
            }

            return items.ToArray();
        }
    }

    public class CustomItem
    {
        public CustomItem(Item innerItem)
        {
            InnerItem = innerItem;
        }

        public Item InnerItem { get; }

        public ID ID => InnerItem.ID;

        public string this[ID fieldId]
        {
            get { return InnerItem[fieldId]; }
            set { InnerItem[fieldId] = value; }
        }
    }

    public sealed class EditContext : IDisposable
    {
        private Item item;

        public EditContext(Item item)
        {
            this.item = item;
            lock (item.Database.Sync)
            {
                item.Editing++;
            }
        }

        /// <summary>
        /// Field values and names are written to the node as soon as they are set, so disposing
        /// only leaves editing mode; in Sitecore the changes are saved when editing ends.
        /// </summary>
        public void Dispose()
        {
            if (item != null)
            {
                lock (item.Database.Sync)
                {
                    item.Editing--;
                }

                item = null;
            }
        }
    }

    public static class ItemUtil
    {
        /// <summary>
        /// Fixed rules here; Sitecore takes the forbidden characters, a validation pattern and the
        /// maximum length from the InvalidItemNameChars, ItemNameValidation and MaxItemNameLength
        /// settings.
        /// </summary>
        public static bool IsItemNameValid(string name)
        {
            return !string.IsNullOrEmpty(name) && name.Length <= 100 && name.Trim(' ', '.').Length > 0
                && name.IndexOfAny(@"\/:?""<>|[]".ToCharArray()) < 0;
        }

        internal static string CheckName(string name)
        {
            if (!IsItemNameValid(name))
            {
                throw new ArgumentException("Invalid item name: '" + name + "'");
            }

            return name;
        }
    }
}

namespace Sitecore.Data.Fields
{
    public class FieldCollection : IEnumerable<Field>
    {
        private readonly Item item;

        internal FieldCollection(Item item)
        {
            this.item = item;
        }

        public Field this[ID fieldId] => new Field(item, fieldId);

        public IEnumerator<Field> GetEnumerator()
        {
            lock (item.Database.Sync)
            {
                return item.Node.Fields.Keys.Select(id => new Field(item, id)).ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Field
    {
        private readonly Item item;

        internal Field(Item item, ID id)
        {
            this.item = item;
            ID = id;
        }

        public ID ID { get; }

        public string Name
        {
            get
            {
                lock (item.Database.Sync)
                {
                    string name;
                    return item.Database.FieldNames.TryGetValue(ID, out name) ? name : ID.ToString();
                }
            }
        }

        public string Value
        {
            get { return item[ID]; }
            set { item[ID] = value; }
        }
    }

    public class MultilistField
    {
        private readonly Field source;

        private MultilistField(Field field)
        {
            source = field;
        }

        public ID[] TargetIDs => source.Value.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(ID.Parse).ToArray();

        public static explicit operator MultilistField(Field field) => field == null ? null : new MultilistField(field);

        public void Add(string itemId)
        {
            var id = ID.Parse(itemId);
            if (!TargetIDs.Contains(id))
            {
                source.Value = string.Join("|", TargetIDs.Concat(new[] { id }));
            }
        }
    }
}

namespace Sitecore.Data.Managers
{
    public static class ItemManager
    {
        public static Item CreateItem(string name, Item parent, TemplateID template)
        {
            ItemUtil.CheckName(name);
            var database = parent.Database;
            lock (database.Sync)
            {
                string templateName;
                database.TemplateNames.TryGetValue(template.ID, out templateName);
                var node = new Node { Id = new ID(Guid.NewGuid()), Name = name, TemplateId = template.ID, TemplateName = templateName ?? string.Empty };
                return new Item(database, database.Attach(node, parent.Node));
            }
        }
    }
}

namespace Sitecore.Exceptions
{
    [Serializable]
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string message) : base(message)
        {
        }
    }
}
