/*
 * Formats a Sitecore User as one summary line with its name, administrator flag and role names. A
 * Profile section follows, with each custom profile property on its own name = value line.
 */
using System.Linq;
using System.Text;
using Sitecore.Diagnostics;
using Sitecore.Security.Accounts;

namespace Sitecore.CymeVex.Infrastructure.Logging.Formatters
{
    [FormatterForAttribute(typeof(User))]
    public class UserEntityFormatter : IEntityFormatter
    {
        public string FormatEntity(object entity)
        {
            if (entity == null)
            {
                return "null";
            }

            // Anything other than a User fails this assertion; null has already returned "null".
            Assert.ArgumentCondition(entity is User, "entity",
                string.Format("Sitecore.Security.Accounts.User type is expected. The entity type is {0}",
                    entity.GetType()));

            var user = entity as User;
            // A user with no roles shows Roles = [], since string.Join over an empty sequence
            // gives an empty string.
            var result = string.Format("Name = {0}, IsAdministrator = {1}, Roles = [{2}]",
                user.Name, user.IsAdministrator, string.Join(", ", user.Roles.Select(x => x.Name)));

            var profileBuilder = new StringBuilder();
            foreach (var customPropertyName in user.Profile.GetCustomPropertyNames())
            {
                profileBuilder.Append(string.Format("{0} = {1}" + System.Environment.NewLine, customPropertyName,
                    user.Profile.GetCustomProperty(customPropertyName)));
            }

            // Every profile line ends with Environment.NewLine, and removing the last two
            // characters drops the final one, which is two characters ("\r\n") on Windows. With no
            // custom properties the section is empty, so the output ends with "Profile:" and a
            // newline.
            var profileContent = profileBuilder.Length > 0 ? profileBuilder.Remove(profileBuilder.Length - 2, 2).ToString() : string.Empty;

            result += System.Environment.NewLine + "Profile:" + System.Environment.NewLine + profileContent;

            return result;
        }
    }
}
