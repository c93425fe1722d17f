// Stand-in for Sitecore CMS (Sitecore.Kernel): content editor commands from the <commands> config.
using System;
using System.Linq;
using System.Xml;
using Sitecore.Configuration;
using Sitecore.Data.Items;

namespace Sitecore.Shell.Framework.Commands
{
    [Serializable]
    public abstract class Command
    {
        public abstract void Execute(CommandContext context);
    }

    public class CommandContext
    {
        public CommandContext(params Item[] items)
        {
            Items = items;
        }

        public Item[] Items { get; }
    }

    public static class CommandManager
    {
        public static Command GetCommand(string name)
        {
            var node = Factory.Root.SelectNodes("commands/command").OfType<XmlElement>().FirstOrDefault(c => c.GetAttribute("name") == name);
            return node == null ? null : (Command)Factory.CreateObject(node);
        }
    }
}
