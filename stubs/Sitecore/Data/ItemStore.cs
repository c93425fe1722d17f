// Stand-in for Sitecore CMS (Sitecore.Kernel): loads item files into the in-memory databases.
// Format of {webRoot}/App_Data/items/{database}/*.xml: <items><item id="{GUID}" name="..." template="{GUID}" templateName="..." parent="{GUID}"><field id="{GUID}" name="optional">value</field><item ...>nested children</item></item></items>; parent only on top-level items (default /sitecore).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sitecore.Data;

namespace Sitecore.StandIn
{
    public static class ItemStore
    {
        public static void Load(string webRoot)
        {
            var all = Database.Create();
            var folder = Path.Combine(webRoot, "App_Data", "items");
            if (Directory.Exists(folder))
            {
                foreach (var dbFolder in Directory.GetDirectories(folder))
                {
                    var name = Path.GetFileName(dbFolder);
                    Database database;
                    if (!all.TryGetValue(name, out database))
                    {
                        all[name] = database = new Database(name);
                    }

                    var topLevel = new List<KeyValuePair<Node, ID>>();
                    foreach (var file in Directory.GetFiles(dbFolder, "*.xml").OrderBy(f => f, StringComparer.Ordinal))
                    {
                        foreach (var element in XDocument.Load(file).Root.Elements("item"))
                        {
                            var parent = (string)element.Attribute("parent");
                            topLevel.Add(new KeyValuePair<Node, ID>(Read(database, element, null), parent == null ? Database.RootId : ID.Parse(parent)));
                        }
                    }

                    foreach (var pair in topLevel)
                    {
                        Node parent;
                        if (!database.Nodes.TryGetValue(pair.Value, out parent))
                        {
                            throw new InvalidDataException("Parent " + pair.Value + " of item " + pair.Key.Id + " not found in database " + name);
                        }

                        pair.Key.Parent = parent;
                        parent.Children.Add(pair.Key);
                    }

                    foreach (var node in database.Nodes.Values.Where(n => n.TemplateName.Length == 0))
                    {
                        string templateName;
                        database.TemplateNames.TryGetValue(node.TemplateId, out templateName);
                        node.TemplateName = templateName ?? string.Empty;
                    }
                }
            }

            Database.All = all;
        }

        private static Node Read(Database database, XElement element, Node parent)
        {
            var templateId = ID.Parse((string)element.Attribute("template"));
            var templateName = (string)element.Attribute("templateName");
            if (templateName != null)
            {
                database.TemplateNames[templateId] = templateName;
            }

            var node = new Node
            {
                Id = ID.Parse((string)element.Attribute("id")),
                Name = (string)element.Attribute("name"),
                TemplateId = templateId,
                TemplateName = templateName ?? string.Empty
            };
            database.Attach(node, parent);
            foreach (var field in element.Elements("field"))
            {
                var fieldId = ID.Parse((string)field.Attribute("id"));
                node.Fields[fieldId] = field.Value;
                var fieldName = (string)field.Attribute("name");
                if (fieldName != null)
                {
                    database.FieldNames[fieldId] = fieldName;
                }
            }

            foreach (var child in element.Elements("item"))
            {
                Read(database, child, node);
            }

            return node;
        }
    }
}
