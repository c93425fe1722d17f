/*
 * Resolves Sitecore users, preferring the current context user and otherwise looking the name up
 * through ASP.NET Membership.
 */
using System.Web.Security;
using Sitecore.Security.Accounts;

namespace Sitecore.CymeVex.Infrastructure.Wrappers
{
    public class MembershipWrapper : IMembershipWrapper
    {
        public User GetUser(string providerUserName)
        {
            return GetUser(providerUserName, false);
        }

        public User GetUser(string providerUserName, bool isAuthenticated)
        {
            var sitecoreUser = GetContextUser();

            // An exact, case-sensitive name match returns the context user as is, ignoring
            // isAuthenticated.
            if (sitecoreUser.Name == providerUserName)
            {
                return sitecoreUser;
            }

            var user = System.Web.Security.Membership.GetUser(providerUserName);
            
            // A name unknown to the membership provider yields null; a found user is rebuilt via
            // User.FromName with the given flag.
            if (user == null)
            {
                return null;
            }

            return User.FromName(user.UserName, isAuthenticated);
        }

        public User GetContextUser()
        {
            return Sitecore.Context.User;
        }
    }
}
