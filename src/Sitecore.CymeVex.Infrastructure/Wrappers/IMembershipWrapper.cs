/*
 * Puts user lookup behind an interface, either by provider user name (optionally with an
 * authentication flag) or for the context user.
 */
using Sitecore.Security.Accounts;

namespace Sitecore.CymeVex.Infrastructure.Wrappers
{
    public interface IMembershipWrapper
    {
        User GetUser(string providerUserName);
        User GetUser(string providerUserName, bool isAuthenticated);
        User GetContextUser();
    }
}
