// Stand-in for Sitecore CMS (Sitecore.Kernel): configuration factory and settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;

namespace Sitecore.Configuration
{
    public static class Factory
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<XmlNode, object> Singletons = new Dictionary<XmlNode, object>();
        private static XmlElement root;

        internal static XmlElement Root
        {
            get { return root ?? throw new InvalidOperationException("The Sitecore stand-in is not started."); }
        }

        internal static void Load(string webRoot)
        {
            var configDir = Path.Combine(webRoot, "App_Config");
            var doc = new XmlDocument();
            doc.Load(Path.Combine(configDir, "Sitecore.config"));
            var baseNode = SitecoreNode(doc);
            var includeDir = Path.Combine(configDir, "Include");
            if (Directory.Exists(includeDir))
            {
                // Only *.config files directly in App_Config/Include are merged, in file name
                // order, whereas Sitecore also reads its subfolders.
                foreach (var file in Directory.GetFiles(includeDir, "*.config").OrderBy(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase))
                {
                    var include = new XmlDocument();
                    include.Load(file);
                    Merge(baseNode, SitecoreNode(include));
                }
            }

            lock (Sync)
            {
                Singletons.Clear();
                root = baseNode;
            }
        }

        private static XmlElement SitecoreNode(XmlDocument doc)
        {
            return doc.DocumentElement.LocalName == "sitecore" ? doc.DocumentElement : (XmlElement)doc.DocumentElement.SelectSingleNode("sitecore")
                ?? throw new InvalidOperationException("No <sitecore> element in " + doc.BaseURI);
        }

        // Elements of a list are appended; any other element patches its namesake (same tag and name attribute).
        private static readonly string[] ListElements = { "processor", "handler", "hook", "agent" };

        /// <summary>
        /// Attributes in the patch namespace are copied like any other attribute and are not acted
        /// on, so patch:before, patch:after, patch:delete and patch:instead have no effect here,
        /// unlike in Sitecore's include patching.
        /// </summary>
        private static void Merge(XmlElement target, XmlElement source)
        {
            foreach (XmlAttribute a in source.Attributes)
            {
                target.SetAttribute(a.LocalName, a.NamespaceURI, a.Value);
            }

            var elements = source.ChildNodes.OfType<XmlElement>().ToList();
            if (elements.Count == 0 && source.InnerText.Trim().Length > 0)
            {
                target.InnerText = source.InnerText;
            }

            foreach (var child in elements)
            {
                var match = ListElements.Contains(child.LocalName) ? null : target.ChildNodes.OfType<XmlElement>()
                    .FirstOrDefault(e => e.LocalName == child.LocalName && e.GetAttribute("name") == child.GetAttribute("name"));
                if (match != null)
                {
                    Merge(match, child);
                }
                else
                {
                    target.AppendChild(target.OwnerDocument.ImportNode(child, true));
                }
            }
        }

        public static XmlNode GetConfigNode(string path)
        {
            return GetConfigNode(path, false);
        }

        public static XmlNode GetConfigNode(string path, bool assert)
        {
            var p = path.Trim();
            p = p.StartsWith("/sitecore/", StringComparison.Ordinal) ? p.Substring(10) : p == "/sitecore" ? "." : p.TrimStart('/');
            XmlNode node;
            lock (Sync)
            {
                node = Root.SelectSingleNode(p);
            }

            if (node == null && assert)
            {
                throw new InvalidOperationException("Could not find configuration node: " + path);
            }

            return node;
        }

        public static object CreateObject(string configPath, bool assert)
        {
            var node = GetConfigNode(configPath, assert);
            return node == null ? null : CreateObject(node);
        }

        internal static object CreateObject(XmlNode node)
        {
            if (((XmlElement)node).GetAttribute("singleInstance") != "true")
            {
                return Build(node);
            }

            lock (Sync)
            {
                if (!Singletons.TryGetValue(node, out var instance))
                {
                    Singletons[node] = instance = Build(node);
                }

                return instance;
            }
        }

        internal static Type GetType(string name)
        {
            return Type.GetType(name.Trim(), LoadAssembly, null, true);
        }

        internal static Assembly LoadAssembly(AssemblyName name)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name);
            if (loaded != null)
            {
                return loaded;
            }

            var file = Sitecore.StandIn.SitecoreStandIn.WebRoot == null ? null : Path.Combine(Sitecore.StandIn.SitecoreStandIn.WebRoot, "bin", name.Name + ".dll");
            return file != null && File.Exists(file) ? Assembly.LoadFrom(file) : Assembly.Load(name);
        }

        /// <summary>
        /// Objects are built only from ref, type, param children and property children; Sitecore's
        /// factory also substitutes variables such as $(dataFolder) and honours further attributes
        /// such as hint, which this stub ignores.
        /// </summary>
        private static object Build(XmlNode node)
        {
            var e = (XmlElement)node;
            if (e.HasAttribute("ref"))
            {
                return CreateObject(e.GetAttribute("ref"), true);
            }

            if (!e.HasAttribute("type"))
            {
                throw new InvalidOperationException("Configuration node has no type attribute: " + e.OuterXml);
            }

            var type = GetType(e.GetAttribute("type"));
            var args = e.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName == "param")
                .Select(c => c.HasAttribute("ref") || c.HasAttribute("type") ? CreateObject(c) : new Literal { Text = c.InnerText }).ToArray();
            object instance = null;
            foreach (var ctor in type.GetConstructors().Where(c => c.GetParameters().Length == args.Length))
            {
                var values = TryConvert(args, ctor.GetParameters().Select(p => p.ParameterType).ToArray());
                if (values != null)
                {
                    instance = Invoke(() => ctor.Invoke(values));
                    break;
                }
            }

            if (instance == null)
            {
                throw new InvalidOperationException(string.Format("No constructor of {0} takes the {1} configured parameter(s): {2}", type, args.Length, e.OuterXml));
            }

            foreach (var child in e.ChildNodes.OfType<XmlElement>().Where(c => c.LocalName != "param"))
            {
                var prop = type.GetProperty(child.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                    ?? throw new InvalidOperationException(string.Format("{0} has no property {1}", type, child.LocalName));
                var value = child.HasAttribute("ref") || child.HasAttribute("type") ? CreateObject(child) : Convert(child.InnerText, prop.PropertyType);
                prop.SetValue(instance, value);
            }

            return instance;
        }

        private static object[] TryConvert(object[] args, Type[] types)
        {
            var values = new object[args.Length];
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] is Literal literal)
                {
                    try
                    {
                        values[i] = Convert(literal.Text, types[i]);
                    }
                    catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
                    {
                        return null;
                    }
                }
                else if (args[i] == null || types[i].IsInstanceOfType(args[i]))
                {
                    values[i] = args[i];
                }
                else
                {
                    return null;
                }
            }

            return values;
        }

        internal static object Convert(string text, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            text = text.Trim();
            if (t == typeof(string) || t == typeof(object))
            {
                return text;
            }

            if (t == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }

            return t.IsEnum ? Enum.Parse(t, text, true) : System.Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        internal static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        internal static MethodInfo FindMethod(object target, string name, int argCount)
        {
            return target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount)
                ?? throw new InvalidOperationException(string.Format("{0} has no method {1} with {2} parameter(s)", target.GetType(), name, argCount));
        }

        private class Literal
        {
            public string Text;
        }
    }

    public static class Settings
    {
        public static string InstanceName
        {
            get
            {
                var name = GetSetting("InstanceName");
                return name.Length > 0 ? name : Environment.MachineName;
            }
        }

        public static string GetSetting(string name, string defaultValue = "")
        {
            var node = Factory.Root.SelectNodes("settings/setting").OfType<XmlElement>().LastOrDefault(e => e.GetAttribute("name") == name);
            return node != null && node.HasAttribute("value") ? node.GetAttribute("value") : defaultValue;
        }

        public static int GetIntSetting(string name, int defaultValue)
        {
            return int.TryParse(GetSetting(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        }

        public static TimeSpan GetTimeSpanSetting(string name, TimeSpan defaultValue)
        {
            return TimeSpan.TryParse(GetSetting(name), CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
        }

        public static bool GetBoolSetting(string name, bool defaultValue)
        {
            return bool.TryParse(GetSetting(name), out var v) ? v : defaultValue;
        }
    }
}
