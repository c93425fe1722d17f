// Stand-in for Sitecore CMS (Sitecore.Kernel): users and roles from the <security> config, security switch, login ticket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Xml;
using Sitecore.Configuration;

namespace Sitecore.Security.Accounts
{
    public class Role
    {
        internal Role(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class User : IPrincipal, IIdentity
    {
        private User(string name, bool isAuthenticated, XmlElement node)
        {
            Name = name;
            IsAuthenticated = isAuthenticated;
            IsAdministrator = node != null && node.GetAttribute("isAdministrator") == "true";
            Roles = node == null ? new List<Role>() : node.SelectNodes("role").OfType<XmlElement>().Select(r => new Role(r.GetAttribute("name"))).ToList();
            Profile = new UserProfile(node);
        }

        public string Name { get; }

        public bool IsAuthenticated { get; }

        public bool IsAdministrator { get; }

        public IEnumerable<Role> Roles { get; }

        public UserProfile Profile { get; }

        string IIdentity.AuthenticationType
        {
            get { return IsAuthenticated ? "Basic" : string.Empty; }
        }

        IIdentity IPrincipal.Identity
        {
            get { return this; }
        }

        public static User FromName(string userName, bool isAuthenticated)
        {
            return new User(userName, isAuthenticated, Find(userName));
        }

        internal static User Authenticate(string userName, string password)
        {
            var node = Find(userName);
            return node != null && node.GetAttribute("password") == password ? new User(node.GetAttribute("name"), true, node) : null;
        }

        private static XmlElement Find(string userName)
        {
            return Factory.Root.SelectNodes("security/users/user").OfType<XmlElement>()
                .FirstOrDefault(u => string.Equals(u.GetAttribute("name"), userName, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsInRole(string role)
        {
            return Roles.Any(r => string.Equals(r.Name, role, StringComparison.OrdinalIgnoreCase));
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

namespace Sitecore.Security
{
    public class UserProfile
    {
        private readonly Dictionary<string, string> properties;

        internal UserProfile(XmlElement node)
        {
            properties = node == null ? new Dictionary<string, string>() : node.SelectNodes("property").OfType<XmlElement>().ToDictionary(p => p.GetAttribute("name"), p => p.GetAttribute("value"));
        }

        public IEnumerable<string> GetCustomPropertyNames()
        {
            return properties.Keys.ToList();
        }

        public string GetCustomProperty(string propertyName)
        {
            return properties.TryGetValue(propertyName, out var v) ? v : string.Empty;
        }
    }
}

namespace Sitecore.SecurityModel
{
    public class SecurityDisabler : IDisposable
    {
        [ThreadStatic]
        private static int depth;

        private bool disposed;

        public SecurityDisabler()
        {
            depth++;
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                depth--;
            }
        }
    }
}

namespace Sitecore.Web.Authentication
{
    public static class TicketManager
    {
        public static bool IsCurrentTicketValid()
        {
            return Context.User.IsAuthenticated;
        }
    }
}
