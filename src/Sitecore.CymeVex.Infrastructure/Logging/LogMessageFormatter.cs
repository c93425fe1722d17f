/*
 * Builds the final log text. Every method puts the Sitecore.CymeVex: prefix first, then joins the
 * message, an optional payload line and an optional Context user = name line with
 * Environment.NewLine. For example, FormatMessageWithEnumerable("Loaded", ["a", "b"], "u1") yields
 * the prefix and Loaded, then [a, b] on the next line and Context user = u1 on the last.
 */
using System.Collections.Generic;
using Sitecore.Diagnostics;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public class LogMessageFormatter : ILogMessageFormatter
    {
        public string FormatMessage(string message)
        {
            Assert.ArgumentNotNull(message, "message");

            return AddPrefix(message);
        }

        public string FormatMessage(string message, string userName)
        {
            Assert.ArgumentNotNull(message, "message");

            return AddPrefix(message + System.Environment.NewLine + "Context user = " + userName);
        }

        public string FormatMessageWithObject(string message, string objectRepresentation)
        {
            Assert.ArgumentNotNull(message, "message");
            // Unlike the enumerable variants, these methods reject a null objectRepresentation
            // rather than printing it as null.
            Assert.ArgumentNotNull(objectRepresentation, "objectRepresentation");

            return AddPrefix(message + System.Environment.NewLine + objectRepresentation);
        }

        public string FormatMessageWithObject(string message, string objectRepresentation, string userName)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(objectRepresentation, "objectRepresentation");

            // userName is not asserted; a null name formats as empty text.
            return AddPrefix(string.Format("{0}{1}Context user = {2}", message + System.Environment.NewLine,
                                    objectRepresentation + System.Environment.NewLine, userName));
        }

        public string FormatMessageWithEnumerable(string message, IEnumerable<string> objectsEnumerable)
        {
            Assert.ArgumentNotNull(message, "message");
          
            // A null sequence prints as the word null and an empty one as []; elements are joined
            // with a comma and a space.
            string enumerableString = objectsEnumerable != null ? string.Format("[{0}]", string.Join(", ", objectsEnumerable)) : "null";

            return AddPrefix(string.Format("{0}{1}", message + System.Environment.NewLine, enumerableString));
        }

        public string FormatMessageWithEnumerable(string message, IEnumerable<string> objectsEnumerable, string userName)
        {
            Assert.ArgumentNotNull(message, "message");

            string enumerableString = objectsEnumerable != null ? string.Format("[{0}]", string.Join(", ", objectsEnumerable)) : "null";

            return AddPrefix(string.Format("{0}{1}" + System.Environment.NewLine + "Context user = {2}", message + System.Environment.NewLine,
                enumerableString, userName));
        }

        /// <summary>
        /// The prefix is applied last, so it always stands before the full composed text.
        /// </summary>
        private string AddPrefix(string message)
        {
            return "Sitecore.CymeVex: " + message;
        }
    }
}
