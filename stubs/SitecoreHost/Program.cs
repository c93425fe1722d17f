// Stand-in for Sitecore's and IIS's part: builds the web root and serves it on 127.0.0.1 through HttpListener and System.Web.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Web.Hosting;
using System.Xml.Linq;

namespace SitecoreHost
{
    public static class Program
    {
        private static readonly string[] ConnectionStringNames = { "cymevex.database", "cymevex.cryptokeys", "cymevex.cryptokeys.expired" };

        public static void Main(string[] args)
        {
            var exe = Assembly.GetExecutingAssembly().Location;
            var dir = Path.GetDirectoryName(exe);
            var port = 8080;
            var root = Path.Combine(dir, "webroot");
            for (var i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--root")
                {
                    root = Path.GetFullPath(args[++i]);
                }
            }

            BuildWebRoot(exe, dir, root);
            var worker = (Worker)ApplicationHost.CreateApplicationHost(typeof(Worker), "/", root);
            var start = worker.Process(new Call { Method = "GET", Path = "/", Query = string.Empty, Version = "HTTP/1.1", Headers = new string[0][], Body = new byte[0], LocalPort = port });
            if (start.Status >= 500)
            {
                Console.Error.WriteLine("Start-up request failed: " + start.Status + " " + System.Text.Encoding.UTF8.GetString(start.Body));
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("CymeVex host listening on http://127.0.0.1:" + port + "/");
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Serve(worker, context));
            }
        }

        private static void Serve(Worker worker, HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var request = context.Request;
                var body = new MemoryStream();
                request.InputStream.CopyTo(body);
                var url = request.RawUrl;
                var q = url.IndexOf('?');
                var reply = worker.Process(new Call
                {
                    Method = request.HttpMethod,
                    Path = Uri.UnescapeDataString(q < 0 ? url : url.Substring(0, q)),
                    Query = q < 0 ? string.Empty : url.Substring(q + 1),
                    Version = "HTTP/" + request.ProtocolVersion,
                    Headers = request.Headers.AllKeys.Select(k => new[] { k, request.Headers[k] }).ToArray(),
                    Body = body.ToArray(),
                    RemotePort = request.RemoteEndPoint.Port,
                    LocalPort = request.LocalEndPoint.Port
                });
                response.StatusCode = reply.Status;
                response.StatusDescription = reply.StatusText ?? string.Empty;
                foreach (var header in reply.Headers)
                {
                    switch (header[0].ToLowerInvariant())
                    {
                        case "content-length":
                        case "transfer-encoding":
                        case "connection":
                        case "keep-alive":
                            break;
                        case "content-type":
                            response.ContentType = header[1];
                            break;
                        default:
                            response.AppendHeader(header[0], header[1]);
                            break;
                    }
                }

                response.ContentLength64 = reply.Body.Length;
                response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try
                {
                    response.StatusCode = 500;
                }
                catch (InvalidOperationException)
                {
                }
            }
            finally
            {
                response.Close();
            }
        }

        private static void BuildWebRoot(string exe, string dir, string root)
        {
            if (Directory.Exists(root))
            {
                if (Directory.EnumerateFileSystemEntries(root).Any() && !File.Exists(Path.Combine(root, "Global.asax")))
                {
                    throw new InvalidOperationException("Not a web root made by this host, refusing to replace it: " + root);
                }

                Directory.Delete(root, true);
            }

            var bin = Directory.CreateDirectory(Path.Combine(root, "bin")).FullName;
            foreach (var file in Directory.GetFiles(dir, "*.dll").Concat(new[] { exe }))
            {
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            }

            CopyFolder(Path.Combine(dir, "App_Config"), Path.Combine(root, "App_Config"), "*");
            CopyFolder(Path.Combine(dir, "App_Data"), Path.Combine(root, "App_Data"), "*");
            CopyFolder(Path.Combine(dir, "sitecore", "admin"), Path.Combine(root, "sitecore", "admin"), "*.aspx");
            File.WriteAllText(Path.Combine(root, "Global.asax"), "<%@ Application Language=\"C#\" Inherits=\"SitecoreHost.HostApplication\" %>\n");
            var runtime = XDocument.Load(exe + ".config").Root.Element("runtime");
            new XDocument(new XElement(
                "configuration",
                new XElement("connectionStrings", ConnectionStringNames.Select(n => new XElement("add", new XAttribute("name", n), new XAttribute("connectionString", ConfigurationManager.ConnectionStrings[n].ConnectionString)))),
                new XElement(
                    "system.web",
                    new XElement("compilation", new XAttribute("debug", "true")),
                    new XElement("customErrors", new XAttribute("mode", "Off")),
                    new XElement("authentication", new XAttribute("mode", "None")),
                    new XElement("httpModules", new XElement("add", new XAttribute("name", "SitecoreBasicAuthentication"), new XAttribute("type", "Sitecore.StandIn.BasicAuthenticationModule, Sitecore.Kernel")))),
                runtime)).Save(Path.Combine(root, "Web.config"));
        }

        private static void CopyFolder(string source, string target, string pattern)
        {
            if (!Directory.Exists(source))
            {
                return;
            }

            foreach (var file in Directory.GetFiles(source, pattern, SearchOption.AllDirectories))
            {
                var copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
        }
    }
}
