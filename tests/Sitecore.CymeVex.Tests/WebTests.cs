using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Sitecore.CymeVex.Tests
{
    // Starts the host program (stubs/SitecoreHost) on a free port of 127.0.0.1 and talks to the module over HTTP.
    public sealed class HostFixture : IDisposable
    {
        private readonly Process process;

        public HostFixture()
        {
            // Binding port 0 makes the OS choose a free port, which is released so the host can
            // bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var root = Path.Combine(Path.GetTempPath(), "cymevex-host", Guid.NewGuid().ToString("N"));
            // The host runs under mono with its own new root directory.
            this.process = Process.Start(new ProcessStartInfo("mono",
                string.Format("\"{0}\" --port {1} --root \"{2}\"", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SitecoreHost.exe"), port, root))
            {
                UseShellExecute = false, RedirectStandardOutput = true
            });
            // Reads stdout until the host reports it is listening, or until the stream ends.
            for (var line = this.process.StandardOutput.ReadLine(); line != null && !line.StartsWith("CymeVex host listening"); line = this.process.StandardOutput.ReadLine())
            {
            }

            this.BaseAddress = "http://127.0.0.1:" + port;
        }

        public string BaseAddress { get; private set; }

        /// <summary>
        /// user is "name:password", sent as Basic. Cookies and redirects are off, so the Cookie
        /// header below is used as written and tests see 302 responses.
        /// </summary>
        public HttpResponseMessage Send(string user, HttpMethod method, string path, object json = null, bool antiForgery = true)
        {
            using (var client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false }))
            {
                var request = new HttpRequestMessage(method, this.BaseAddress + path);
                if (user != null)
                {
                    request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user)));
                }

                // For every verb except GET, the same token goes in the header and the cookie.
                // Passing antiForgery false lets a test check for the 403 rejection.
                if (antiForgery && method != HttpMethod.Get)
                {
                    request.Headers.Add("__RequestVerificationToken", "token");
                    request.Headers.Add("Cookie", "__RequestVerificationToken=token");
                }

                if (method != HttpMethod.Get && method != HttpMethod.Delete)
                {
                    // HttpContent such as a form is sent as it is. Any other object is sent as
                    // JSON, and null is sent as "{}".
                    request.Content = json as HttpContent ?? new StringContent(JsonConvert.SerializeObject(json ?? new object()), Encoding.UTF8, "application/json");
                }

                return client.SendAsync(request).Result;
            }
        }

        public void Dispose()
        {
            this.process.Kill();
        }
    }

    /// <summary>
    /// One host serves every test in this class, so each test uses its own client name.
    /// </summary>
    public class WebTests : IClassFixture<HostFixture>
    {
        /// <summary>
        /// Credentials in "user:password" form for Basic authentication.
        /// </summary>
        private const string Admin = @"sitecore\admin:b", Editor = @"sitecore\editor:editor";
        private const string Api = "/sitecore/api/cymevex/";
        private readonly HostFixture host;

        public WebTests(HostFixture host)
        {
            this.host = host;
        }

        /// <summary>
        /// On an unexpected status, the failure message shows both the status and the body.
        /// </summary>
        private JToken Json(HttpResponseMessage response, HttpStatusCode expected = HttpStatusCode.OK)
        {
            var body = response.Content.ReadAsStringAsync().Result;
            Assert.True(expected == response.StatusCode, response.StatusCode + " " + body);
            return JToken.Parse(body);
        }

        /// <summary>
        /// The wizard takes two calls: the first returns the encrypted access token, and the second
        /// creates the client with it.
        /// </summary>
        private string CreateClient(string name)
        {
            var credentials = new { ApplicationId = "app-" + name, ApplicationSecret = "secret" };
            var token = this.Json(this.host.Send(Admin, HttpMethod.Post, Api + "createclient/AccountCredentials", credentials))["data"];
            return (string)this.Json(this.host.Send(Admin, HttpMethod.Post, Api + "createclient", new
            {
                Name = name, CallsPerMinute = 30, ApplicationCredentials = credentials,
                AccountCredentials = new { EncryptedAccessToken = (string)token["EncryptedAccessToken"], ExpiresIn = "60.00:00:00" }
            }))["data"];
        }

        private HttpResponseMessage CreateAudience(string clientId, string name, int updateFrequency)
        {
            return this.host.Send(Editor, HttpMethod.Post, Api + "customaudience", new
            {
                Name = name, Description = "d", KomfoClientId = clientId, ContactListId = Scenario.NewsletterList, CampaignId = Scenario.SpringSale,
                UpdateFrequencyEnabled = true, UpdateFrequency = updateFrequency, UpdateFrequencyPeriod = 60, FieldsToBeMatched = 7
            });
        }

        [Fact]
        public void WizardCreatesAKomfoClientForAdminsOnly()
        {
            Assert.False((bool)this.Json(this.host.Send(Admin, HttpMethod.Get, Api + "createclient/ClientExists?clientName=Wizard"))["data"]);
            Guid.Parse(this.CreateClient("Wizard"));
            Assert.True((bool)this.Json(this.host.Send(Admin, HttpMethod.Get, Api + "createclient/ClientExists?clientName=Wizard"))["data"]);

            // An editor is refused like an anonymous caller, and a POST without the anti-forgery
            // token gets 403.
            Assert.Equal(HttpStatusCode.Unauthorized, this.host.Send(Editor, HttpMethod.Get, Api + "createclient/ClientExists?clientName=Wizard").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, this.host.Send(null, HttpMethod.Get, Api + "customaudience/UpdateFrequencyPeriods").StatusCode);
            Assert.Equal(HttpStatusCode.Forbidden, this.host.Send(Admin, HttpMethod.Post, Api + "createclient/AccountCredentials", antiForgery: false).StatusCode);
        }

        [Fact]
        public void EditorCreatesListsAndReadsCustomAudiences()
        {
            var clientId = this.CreateClient("Editors");
            // An update frequency of 0 fails the minimum-frequency check, while 2 passes it.
            var invalid = this.Json(this.CreateAudience(clientId, "Too often", 0), HttpStatusCode.BadRequest);
            Assert.Contains("Minimum update frequency is 15 minutes", invalid.ToString());

            var id = (string)this.Json(this.CreateAudience(clientId, "Web readers", 2))["data"]["id"];
            var list = this.Json(this.host.Send(Editor, HttpMethod.Get, Api + "customaudiences?search=web&pageNumber=0"));
            // Ids are compared ignoring case, since the two sides may format the guid differently.
            Assert.Equal(id, (string)Assert.Single(list["data"])["itemId"], StringComparer.OrdinalIgnoreCase);

            var summary = this.Json(this.host.Send(Editor, HttpMethod.Get, Api + "customaudience/" + id))["data"];
            Assert.Equal("Web readers", (string)summary["CustomAudience"]["Name"]);
            Assert.Equal("Newsletter subscribers", (string)summary["ContactList"]["Name"]);
            this.Json(this.host.Send(Editor, HttpMethod.Get, Api + "customaudience/" + id + "/Status"));
            Assert.Equal(3, this.Json(this.host.Send(Editor, HttpMethod.Get, Api + "customaudience/UpdateFrequencyPeriods"))["data"].Count());
            Assert.Equal(2, this.Json(this.host.Send(Editor, HttpMethod.Get, Api + "customaudience/ValidationMessages"))["data"].Count());
            Assert.Equal(HttpStatusCode.NotFound, this.host.Send(Editor, HttpMethod.Get, Api + "customaudience/" + Guid.NewGuid()).StatusCode);
        }

        [Fact]
        public void ControlsOfAnUnpostedAudienceAreRefused()
        {
            var id = (string)this.Json(this.CreateAudience(this.CreateClient("Controls"), "Unposted", 2))["data"]["id"];
            // An existing but unposted audience gets 403 for every control, while an unknown id
            // gets 404, so the two cases stay distinct.
            Assert.Equal(HttpStatusCode.Forbidden, this.host.Send(Editor, HttpMethod.Delete, Api + "customaudience/" + id).StatusCode);
            foreach (var action in new[] { "cancel/delete", "pause/sync", "resume/sync", "push/sync", "cancel/sync" })
            {
                Assert.Equal(HttpStatusCode.Forbidden, this.host.Send(Editor, HttpMethod.Put, Api + "customaudience/" + id + "/" + action).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, this.host.Send(Editor, HttpMethod.Put, Api + "customaudience/" + Guid.NewGuid() + "/" + action).StatusCode);
            }
        }

        [Fact]
        public void CryptoToolPageIsForAdministrators()
        {
            var page = this.host.Send(Admin, HttpMethod.Get, "/sitecore/admin/CymeVexCryptoTool.aspx");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            var form = page.Content.ReadAsStringAsync().Result;
            Assert.Contains("cymevex.cryptokeys.expired", form);

            var refused = this.host.Send(Editor, HttpMethod.Get, "/sitecore/admin/CymeVexCryptoTool.aspx");
            // Editors are redirected to the login page instead of seeing the form.
            Assert.Equal(HttpStatusCode.Found, refused.StatusCode);
            Assert.StartsWith("/sitecore/login", refused.Headers.Location.OriginalString);

            // An editor's post-back of the Run button is redirected too, and starts no job.
            var fields = new[] { "__VIEWSTATE", "__EVENTVALIDATION" }.ToDictionary(name => name, name => Regex.Match(form, "id=\"" + name + "\" value=\"([^\"]*)\"").Groups[1].Value);
            fields["RunButton"] = "Run";
            Assert.Equal(HttpStatusCode.Found, this.host.Send(Editor, HttpMethod.Post, "/sitecore/admin/CymeVexCryptoTool.aspx", new FormUrlEncodedContent(fields)).StatusCode);
            // The admin page shows nothing disabled, which the test takes as a sign that the
            // editor's post started no job.
            Assert.DoesNotContain("disabled", this.host.Send(Admin, HttpMethod.Get, "/sitecore/admin/CymeVexCryptoTool.aspx").Content.ReadAsStringAsync().Result);
        }
    }
}
