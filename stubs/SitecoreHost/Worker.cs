// Stand-in for IIS: hands one HTTP request to System.Web inside the ASP.NET AppDomain and collects the response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Web;
using Microsoft.Win32.SafeHandles;

namespace SitecoreHost
{
    [Serializable]
    public class Call
    {
        public string Method, Path, Query, Version;
        public string[][] Headers;
        public byte[] Body;
        public int RemotePort, LocalPort;
    }

    [Serializable]
    public class Reply
    {
        public int Status = 200;
        public string StatusText = "OK";
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    public class Worker : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;

        public Reply Process(Call call)
        {
            var request = new WorkerRequest(call);
            HttpRuntime.ProcessRequest(request);
            if (!request.Done.WaitOne(TimeSpan.FromMinutes(5)))
            {
                return new Reply { Status = 504, StatusText = "Gateway Timeout", Body = new byte[0] };
            }

            request.Reply.Body = request.Output.ToArray();
            return request.Reply;
        }
    }

    internal class WorkerRequest : HttpWorkerRequest
    {
        private static readonly HashSet<string> Known = new HashSet<string>(Enumerable.Range(0, RequestHeaderMaximum).Select(GetKnownRequestHeaderName), StringComparer.OrdinalIgnoreCase);
        private readonly Call call;
        private readonly string filePath;
        private readonly string pathInfo = string.Empty;
        internal readonly ManualResetEvent Done = new ManualResetEvent(false);
        internal readonly Reply Reply = new Reply();
        internal readonly MemoryStream Output = new MemoryStream();

        public WorkerRequest(Call call)
        {
            this.call = call;
            filePath = call.Path;
            for (var i = call.Path.IndexOf('/', 1); i > 0; i = call.Path.IndexOf('/', i + 1))
            {
                if (File.Exists(MapPath(call.Path.Substring(0, i))))
                {
                    filePath = call.Path.Substring(0, i);
                    pathInfo = call.Path.Substring(i);
                    break;
                }
            }
        }

        public override string GetUriPath() => call.Path;
        public override string GetQueryString() => call.Query;
        public override byte[] GetQueryStringRawBytes() => Encoding.UTF8.GetBytes(call.Query);
        public override string GetRawUrl() => call.Query.Length == 0 ? call.Path : call.Path + "?" + call.Query;
        public override string GetHttpVerbName() => call.Method;
        public override string GetHttpVersion() => call.Version;
        public override string GetRemoteAddress() => "127.0.0.1";
        public override int GetRemotePort() => call.RemotePort;
        public override string GetLocalAddress() => "127.0.0.1";
        public override int GetLocalPort() => call.LocalPort;
        public override string GetServerName() => "127.0.0.1";
        public override string GetFilePath() => filePath;
        public override string GetFilePathTranslated() => MapPath(filePath);
        public override string GetPathInfo() => pathInfo;
        public override string GetAppPath() => HttpRuntime.AppDomainAppVirtualPath;
        public override string GetAppPathTranslated() => HttpRuntime.AppDomainAppPath;
        public override string MapPath(string virtualPath) => Path.Combine(HttpRuntime.AppDomainAppPath, (virtualPath ?? string.Empty).TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        public override string GetKnownRequestHeader(int index) => GetUnknownRequestHeader(GetKnownRequestHeaderName(index));
        public override string GetUnknownRequestHeader(string name) => call.Headers.FirstOrDefault(h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase))?[1];
        public override string[][] GetUnknownRequestHeaders() => call.Headers.Where(h => !Known.Contains(h[0])).ToArray();
        public override byte[] GetPreloadedEntityBody() => call.Body;
        public override int GetPreloadedEntityBodyLength() => call.Body.Length;
        public override int GetTotalEntityBodyLength() => call.Body.Length;
        public override bool IsEntireEntityBodyIsPreloaded() => true;
        public override int ReadEntityBody(byte[] buffer, int size) => 0;

        public override void SendStatus(int statusCode, string statusDescription)
        {
            Reply.Status = statusCode;
            Reply.StatusText = statusDescription;
        }

        public override void SendKnownResponseHeader(int index, string value) => SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
        public override void SendUnknownResponseHeader(string name, string value) => Reply.Headers.Add(new[] { name, value });
        public override void SendResponseFromMemory(byte[] data, int length) => Output.Write(data, 0, length);

        public override void SendResponseFromMemory(IntPtr data, int length)
        {
            var bytes = new byte[length];
            Marshal.Copy(data, bytes, 0, length);
            Output.Write(bytes, 0, length);
        }

        public override void SendResponseFromFile(string filename, long offset, long length)
        {
            using (var file = File.OpenRead(filename))
            {
                Copy(file, offset, length);
            }
        }

        public override void SendResponseFromFile(IntPtr handle, long offset, long length)
        {
            using (var file = new FileStream(new SafeFileHandle(handle, false), FileAccess.Read))
            {
                Copy(file, offset, length);
            }
        }

        public override void FlushResponse(bool finalFlush)
        {
        }

        public override void EndOfRequest() => Done.Set();

        private void Copy(Stream file, long offset, long length)
        {
            file.Seek(offset, SeekOrigin.Begin);
            var buffer = new byte[length < 0 ? file.Length - offset : length];
            int read, total = 0;
            while (total < buffer.Length && (read = file.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }

            Output.Write(buffer, 0, total);
        }
    }
}
