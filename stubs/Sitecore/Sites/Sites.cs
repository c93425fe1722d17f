// Stand-in for Sitecore CMS (Sitecore.Kernel): sites from the <sites> config and the site switcher.
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Xml;
using Sitecore.Configuration;

namespace Sitecore.Sites
{
    public class SiteContext
    {
        private SiteContext(XmlElement node)
        {
            Properties = new NameValueCollection();
            foreach (XmlAttribute a in node.Attributes)
            {
                Properties[a.Name] = a.Value;
            }
        }

        public string Name
        {
            get { return Properties["name"]; }
        }

        public string LoginPage
        {
            get { return Properties["loginPage"]; }
        }

        internal NameValueCollection Properties { get; }

        public static SiteContext GetSite(string siteName)
        {
            var node = Factory.Root.SelectNodes("sites/site").OfType<XmlElement>().FirstOrDefault(s => s.GetAttribute("name") == siteName);
            return node == null ? null : new SiteContext(node);
        }

        internal static SiteContext Resolve()
        {
            string path;
            try
            {
                path = HttpContext.Current?.Request.Path;
            }
            catch (HttpException)
            {
                path = null;
            }

            var node = path == null ? null : Factory.Root.SelectNodes("sites/site").OfType<XmlElement>()
                .FirstOrDefault(s => s.HasAttribute("virtualFolder") && path.StartsWith(s.GetAttribute("virtualFolder"), StringComparison.OrdinalIgnoreCase));
            return node == null ? null : new SiteContext(node);
        }
    }

    public class SiteContextSwitcher : IDisposable
    {
        private bool disposed;

        public SiteContextSwitcher(SiteContext site)
        {
            Context.SiteStack.Push(site);
        }

        public void Dispose()
        {
            var stack = Context.SiteStack;
            if (!disposed && stack.Count > 0)
            {
                stack.Pop();
            }

            disposed = true;
        }
    }
}
