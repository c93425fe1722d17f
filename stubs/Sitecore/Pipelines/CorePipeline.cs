// Stand-in for Sitecore CMS (Sitecore.Kernel): pipelines.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Sitecore.Configuration;

namespace Sitecore.Pipelines
{
    public class PipelineArgs
    {
    }

    public static class CorePipeline
    {
        private static readonly ConcurrentDictionary<string, List<Tuple<object, MethodInfo>>> Cache = new ConcurrentDictionary<string, List<Tuple<object, MethodInfo>>>();

        internal static void Reset()
        {
            Cache.Clear();
        }

        public static void Run(string pipelineName, PipelineArgs args, string pipelineGroup = null, bool failIfNotExists = true)
        {
            var path = string.IsNullOrEmpty(pipelineGroup) ? "pipelines/" + pipelineName : string.Format("pipelines/group[@groupName='{0}']/pipelines/{1}", pipelineGroup, pipelineName);
            var processors = Cache.GetOrAdd(path, p =>
            {
                var node = Factory.GetConfigNode(p, failIfNotExists);
                return node == null ? null : node.SelectNodes("processor").OfType<XmlElement>().Select(e =>
                {
                    var target = Factory.CreateObject(e);
                    var name = e.HasAttribute("method") ? e.GetAttribute("method") : "Process";
                    var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(args))
                        ?? throw new InvalidOperationException(string.Format("{0} has no method {1}({2})", target.GetType(), name, args.GetType()));
                    return Tuple.Create(target, method);
                }).ToList();
            });
            if (processors == null)
            {
                Cache.TryRemove(path, out processors);
                return;
            }

            foreach (var p in processors)
            {
                Factory.Invoke(() => p.Item2.Invoke(p.Item1, new object[] { args }));
            }
        }
    }
}
