/*
 * Turns objects, typed sequences, Type values, JSON text and XML text into log entries. Each
 * public overload chain ends in a six-argument method. That method asserts that message and owner
 * are non-null and turns the payload into a string, either through the IEntityFormatter returned
 * by entityFormatterMapper or by re-parsing the JSON or XML. logMessageFormatter then builds the
 * final text, which is handed to logProvider with the level, owner and optional exception. When
 * audit is true, the context user's name from membershipWrapper is added. Trace-level calls are
 * dropped unless the LoggingTraceToLog setting, read from ExecutingContext.Current on every call,
 * is true.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Sitecore.Diagnostics;
using Sitecore.CymeVex.Infrastructure.Configuration.Model;
using Sitecore.CymeVex.Infrastructure.Logging;
using Sitecore.CymeVex.Infrastructure.Wrappers;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    public class LogManager : ILogManager
    {
        private readonly ILogMessageFormatter logMessageFormatter;
        private readonly ILogProvider logProvider;
        private readonly IEntityFormatterMapper entityFormatterMapper;
        private readonly IMembershipWrapper membershipWrapper;

        /// <summary>
        /// Wires the concrete default implementations of all four collaborators; use the
        /// four-argument constructor to substitute them.
        /// </summary>
        public LogManager() : this(new LogMessageFormatter(), new SitecoreLogProvider(), new AttributeEntityFormatterMapper(), new MembershipWrapper())
        {
        }

        /// <summary>
        /// Arguments are stored without checks, so a null collaborator only fails when a method
        /// that uses it runs.
        /// </summary>
        public LogManager(ILogMessageFormatter logMessageFormatter, ILogProvider logProvider, IEntityFormatterMapper entityFormatterMapper, IMembershipWrapper membershipWrapper)
        {
            this.logMessageFormatter = logMessageFormatter;
            this.logProvider = logProvider;
            this.entityFormatterMapper = entityFormatterMapper;
            this.membershipWrapper = membershipWrapper;
        }

        /// <summary>
        /// Each short overload fills in the missing arguments and forwards: no exception means
        /// null, and no audit flag means false. LogEnumerable, LogStatic, LogJson and LogXml chain
        /// the same way.
        /// </summary>
        public void LogObject(object obj, string message, LogLevel logLevel, object owner)
        {
            LogObject(obj, message, logLevel, owner, null);
        }

        public void LogObject(object obj, string message, LogLevel logLevel, object owner, Exception exception)
        {
            LogObject(obj, message, logLevel, owner, false, exception);
        }

        public void LogObject(object obj, string message, LogLevel logLevel, object owner, bool audit)
        {
            LogObject(obj, message, logLevel, owner, audit, null);
        }

        public void LogObject(object obj, string message, LogLevel logLevel, object owner, bool audit, Exception exception)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(owner, "owner");

            // The formatter is chosen by the runtime type of obj, so a subclass passed as object
            // gets the formatter mapped to its own type. A null obj short-circuits to the literal
            // null text, because GetType would throw on it.
            Func<object, string> formattingFunction = entity =>
            {
                if (entity == null)
                {
                    return "null";
                }

                var entityFormatter = this.entityFormatterMapper.GetEntityFormatter(obj.GetType());

                return entityFormatter.FormatEntity(obj);
            };

            // Formatting is deferred to LogEntity, so a suppressed Trace call never runs the
            // formatter.
            LogEntity(obj, message, logLevel, owner, audit, exception, formattingFunction);
        }

        public void LogEnumerable<T>(IEnumerable<T> enumerable, string message, LogLevel logLevel, object owner)
        {
            LogEnumerable(enumerable, message, logLevel, owner, null);
        }

        public void LogEnumerable<T>(IEnumerable<T> enumerable, string message, LogLevel logLevel, object owner, Exception exception)
        {
            LogEnumerable(enumerable, message, logLevel, owner, false, exception);
        }

        public void LogEnumerable<T>(IEnumerable<T> enumerable, string message, LogLevel logLevel, object owner, bool audit)
        {
            LogEnumerable(enumerable, message, logLevel, owner, audit, null);
        }

        /// <summary>
        /// Formatting happens inline here, after the trace check. The formatter is looked up once
        /// from the static element type T rather than from each element's runtime type, and every
        /// element, null included, is passed to it.
        /// </summary>
        public void LogEnumerable<T>(IEnumerable<T> enumerable, string message, LogLevel logLevel, object owner, bool audit, Exception exception)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(owner, "owner");

            if (logLevel == LogLevel.Trace && !ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().LoggingTraceToLog)
            {
                return;
            }

            List<string> objectsList = null;

            // A null sequence leaves objectsList null, which the message formatter prints as null;
            // an empty one prints as []. For two elements formatted as a and b, the list text is
            // [a, b].
            if (enumerable != null)
            {
                var entityFormatter = this.entityFormatterMapper.GetEntityFormatter(typeof(T));

                objectsList = new List<string>();

                foreach (var enumerableObject in enumerable)
                {
                    objectsList.Add(entityFormatter.FormatEntity(enumerableObject));
                }
            }

            // With audit set, the context user's name is appended after the list.
            var formattedMessage = audit
                ? logMessageFormatter.FormatMessageWithEnumerable(message, objectsList, GetContextUserName())
                : logMessageFormatter.FormatMessageWithEnumerable(message, objectsList);

            logProvider.LogMessage(formattedMessage, logLevel, owner, exception);
        }

        public void LogStatic(Type type, string message, LogLevel logLevel, object owner)
        {
            LogStatic(type, message, logLevel, owner, null);
        }

        public void LogStatic(Type type, string message, LogLevel logLevel, object owner, Exception exception)
        {
            LogStatic(type, message, logLevel, owner, false, exception);
        }

        public void LogStatic(Type type, string message, LogLevel logLevel, object owner, bool audit)
        {
            LogStatic(type, message, logLevel, owner, audit, null);
        }

        public void LogStatic(Type type, string message, LogLevel logLevel, object owner, bool audit, Exception exception)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(owner, "owner");
            Assert.ArgumentNotNull(type, "type");

            // The Type itself is the entity: the mapper is asked for the formatter of that type,
            // which then formats the Type object, so no instance is needed. Because type was
            // asserted non-null, there is no null branch.
            Func<Type, string> formattingFunction = entity =>
            {
                var entityFormatter = this.entityFormatterMapper.GetEntityFormatter(entity);

                return entityFormatter.FormatEntity(entity);
            };

            LogEntity(type, message, logLevel, owner, audit, exception, formattingFunction);
        }

        public void LogJson(string jsonString, string message, LogLevel logLevel, object owner)
        {
            LogJson(jsonString, message, logLevel, owner, null);
        }

        public void LogJson(string jsonString, string message, LogLevel logLevel, object owner, Exception exception)
        {
            LogJson(jsonString, message, logLevel, owner, false, exception);
        }

        public void LogJson(string jsonString, string message, LogLevel logLevel, object owner, bool audit)
        {
            LogJson(jsonString, message, logLevel, owner, audit, null);
        }

        public void LogJson(string jsonString, string message, LogLevel logLevel, object owner, bool audit, Exception exception)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(owner, "owner");

            // Null or empty text is logged as an empty representation, so FormatMessageWithObject
            // always receives a non-null string.
            Func<string, string> formattingFunction = entity =>
            {
                if (string.IsNullOrEmpty(entity))
                {
                    return string.Empty;
                }
                
                JObject parsedJson = null;

                try
                {
                    // JObject.Parse accepts only a JSON object at the top level, so an array or
                    // scalar also lands in the catch and is logged as given.
                    parsedJson = JObject.Parse(jsonString);
                }
                catch (Exception ex)
                {
                    // The warning is written through LogMessage as a separate entry, with this
                    // manager as owner, before the entry carrying the payload.
                    LogMessage("The passed string could not be formatted as JSON. It will be logged unchanged.",
                               LogLevel.Warning, this, ex);
                }

                // A parsed object is re-serialised by JObject.ToString, which indents it.
                return parsedJson == null ? entity : parsedJson.ToString();
            };

            LogEntity(jsonString, message, logLevel, owner, audit, exception, formattingFunction);
        }

        public void LogXml(string xmlString, string message, LogLevel logLevel, object owner)
        {
            LogXml(xmlString, message, logLevel, owner, null);
        }

        public void LogXml(string xmlString, string message, LogLevel logLevel, object owner, Exception exception)
        {
            LogXml(xmlString, message, logLevel, owner, false, exception);
        }

        public void LogXml(string xmlString, string message, LogLevel logLevel, object owner, bool audit)
        {
            LogXml(xmlString, message, logLevel, owner, audit, null);
        }

        public void LogXml(string xmlString, string message, LogLevel logLevel, object owner, bool audit, Exception exception)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(owner, "owner");

            Func<string, string> formattingFunction = entity =>
            {
                if (string.IsNullOrEmpty(entity))
                {
                    return string.Empty;
                }

                XDocument parsedXml = null;

                try
                {
                    // XDocument.Parse needs well-formed XML with a single root. Anything else is
                    // caught, reported in a warning entry and logged unchanged.
                    parsedXml = XDocument.Parse(entity);
                }
                catch (Exception ex)
                {
                    LogMessage("The passed string could not be formatted as XML. It will be logged unchanged.",
                               LogLevel.Warning, this, ex);
                }

                // Re-serialising through XDocument.ToString indents the XML and leaves out any XML
                // declaration the input had.
                return parsedXml == null ? entity : parsedXml.ToString();
            };

            LogEntity(xmlString, message, logLevel, owner, audit, exception, formattingFunction);
        }

        public void LogMessage(string message, LogLevel logLevel, object owner)
        {
            LogMessage(message, logLevel, owner, null);
        }

        /// <summary>
        /// Plain text with no payload and no audit option; Trace messages are filtered here just as
        /// in the entity methods.
        /// </summary>
        public void LogMessage(string message, LogLevel logLevel, object owner, Exception exception)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(owner, "owner");

            if (logLevel == LogLevel.Trace && !ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().LoggingTraceToLog)
            {
                return;
            }

            var formattedMessage = logMessageFormatter.FormatMessage(message);

            logProvider.LogMessage(formattedMessage, logLevel, owner, exception);
        }

        /// <summary>
        /// Always written at Info level, so the Trace filter never drops it, and it always carries
        /// the context user's name; no exception can be attached.
        /// </summary>
        public void Audit(string message, object owner)
        {
            Assert.ArgumentNotNull(message, "message");
            Assert.ArgumentNotNull(owner, "owner");

            var formattedMessage = logMessageFormatter.FormatMessage(message, GetContextUserName());

            logProvider.LogMessage(formattedMessage, LogLevel.Info, owner);
        }

        /// <summary>
        /// Returns an empty string when there is no context user, so the audit line then reads
        /// Context user = with nothing after it.
        /// </summary>
        private string GetContextUserName()
        {
            // get user name from membershipWrapper, membershipWrapper check Sitecore.Context
            var user = membershipWrapper.GetContextUser();

            // if user does not exist
            if (user == null)
            {
                return string.Empty;
            }

            return user.Name;
        }

        /// <summary>
        /// Shared end of LogObject, LogStatic, LogJson and LogXml. The trace check comes before
        /// formatEntity runs, so suppressed Trace calls neither format nor parse the payload. The
        /// null and empty branches of the formatting functions return text rather than null,
        /// because FormatMessageWithObject asserts that its object text is non-null.
        /// </summary>
        private void LogEntity<T>(T entity, string message, LogLevel logLevel, object owner, bool audit, Exception exception, Func<T, string> formatEntity)
        {
            if (logLevel == LogLevel.Trace && !ExecutingContext.Current.Configuration.Get<SettingsConfiguration>().LoggingTraceToLog)
            {
                return;
            }

            var entityRepresentation = formatEntity(entity);

            var formattedMessage = audit
                ? logMessageFormatter.FormatMessageWithObject(message, entityRepresentation, GetContextUserName())
                : logMessageFormatter.FormatMessageWithObject(message, entityRepresentation);

            logProvider.LogMessage(formattedMessage, logLevel, owner, exception);
        }
    }
}
