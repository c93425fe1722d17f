using System;
using System.IO;
using System.Runtime.Caching;
using KomfoSharp.Provider;
using Sitecore.StandIn;
using SqlServer.Engine;

namespace Sitecore.CymeVex.Tests
{
    // Starts the Sitecore stand-in on a copy of the web root that the build lays out in the test output (the module's config
    // include, its items and the test marketing data), as the host does; extra include files may override the module config.
    public static class ModuleFixture
    {
        public static readonly object Lock = new object();

        public static string Start(params string[] includes)
        {
            return Start(true, includes);
        }

        /// <summary>
        /// With withModule false, the module's include is deleted, so the host starts without the
        /// module.
        /// </summary>
        public static string Start(bool withModule, params string[] includes)
        {
            // A new directory on every start, so no start sees files or logs from an earlier one.
            var webRoot = Path.Combine(Path.GetTempPath(), "cymevex-tests", Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Config"), Path.Combine(webRoot, "App_Config"));
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"), Path.Combine(webRoot, "App_Data"));
            for (var i = 0; i < includes.Length; i++)
            {
                // The zz. prefix sorts these files after Sitecore.CymeVex.config, so their
                // settings are applied last; the index keeps the names unique.
                File.WriteAllText(Path.Combine(webRoot, "App_Config", "Include", "zz.Tests" + i + ".config"),
                    "<configuration><sitecore>" + includes[i] + "</sitecore></configuration>");
            }

            if (!withModule)
            {
                File.Delete(Path.Combine(webRoot, "App_Config", "Include", "Sitecore.CymeVex.config"));
            }

            // Cached values from an earlier start would otherwise be served to the new one.
            foreach (var entry in MemoryCache.Default)
            {
                MemoryCache.Default.Remove(entry.Key);
            }

            // The database and ad account are emptied before the host starts, so the module starts
            // on empty state.
            SqlEngine.Reset();
            KomfoAdAccount.Current.Reset();
            SitecoreStandIn.Start(webRoot);
            return webRoot;
        }

        public static string Log(string webRoot)
        {
            var path = Path.Combine(webRoot, "App_Data", "logs", "log.txt");
            // Returns an empty string when nothing has been logged yet.
            return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
        }

        public static string Setting(string name, string value)
        {
            // Builds a settings fragment to pass to Start as an include.
            return string.Format("<settings><setting name=\"{0}\" value=\"{1}\" /></settings>", name, value);
        }

        private static void Copy(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Drops the source path and its separator, so ".../App_Config/Include/a.config" is
                // copied to "Include/a.config" under the target.
                var path = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.Copy(file, path, true);
            }
        }
    }
}
