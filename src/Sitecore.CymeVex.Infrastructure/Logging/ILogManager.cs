using System;
using System.Collections.Generic;

namespace Sitecore.CymeVex.Infrastructure.Logging
{
    /// <summary>
    /// Provides convenience API over ILogProvider.
    /// </summary>
    /// <remarks>
    /// LogObject, LogEnumerable and LogStatic methods will pass JSON-like representation of objects to ILogProvider. 
    /// <see cref="ILogMessageFormatter.FormatMessage(string)"/> and 
    /// <see cref="ILogMessageFormatter.FormatMessageWithObject(string, string, string)"/> for details.
    /// </remarks>
    public interface ILogManager
    {
        /// <summary>
        /// Logs the message for the object to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// </summary>
        /// <param name="obj">The object to be serialized and logged.</param>
        /// <param name="message">The message to log.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        void LogObject(object obj, String message, LogLevel logLevel, Object owner);

        /// <summary>
        /// Logs the message for the object to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// </summary>
        /// <param name="obj">The object to be serialized and logged.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="exception">The exception.</param>
        void LogObject(object obj, String message, LogLevel logLevel, Object owner, Exception exception);

        /// <summary>
        /// Logs the message for the object to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// </summary>
        /// <param name="obj">The object to be serialized and logged.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        void LogObject(object obj, String message, LogLevel logLevel, Object owner, bool audit);
        
        /// <summary>
        /// Logs the message for the object to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// </summary>
        /// <param name="obj">The object to be serialized and logged.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        /// <param name="exception">The exception.</param>
        void LogObject(object obj, String message, LogLevel logLevel, Object owner, bool audit, Exception exception);

        /// <summary>
        /// Logs the message for the enumerable to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with enumerable passed.
        /// </summary>
        /// <typeparam name="T">Type of elements in enumerable</typeparam>
        /// <param name="enumerable">The enumerable to be serialized and logged.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        void LogEnumerable<T>(IEnumerable<T> enumerable, String message, LogLevel logLevel, Object owner);

        /// <summary>
        /// Logs the message for the enumerable to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with enumerable passed.
        /// </summary>
        /// <typeparam name="T">Type of elements in enumerable</typeparam>
        /// <param name="enumerable">The enumerable to be serialized and logged.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="exception">The exception.</param>
        void LogEnumerable<T>(IEnumerable<T> enumerable, String message, LogLevel logLevel, Object owner, Exception exception);

        /// <summary>
        /// Logs the message for the enumerable to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with enumerable passed.
        /// </summary>
        /// <typeparam name="T">Type of elements in enumerable</typeparam>
        /// <param name="enumerable">The enumerable to be serialized and logged.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        void LogEnumerable<T>(IEnumerable<T> enumerable, String message, LogLevel logLevel, Object owner, bool audit);

        /// <summary>
        /// Logs the message for the enumerable to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with enumerable passed.
        /// </summary>
        /// <typeparam name="T">Type of elements in enumerable</typeparam>
        /// <param name="enumerable">The enumerable to be serialized and logged.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        /// <param name="exception">The exception.</param>
        void LogEnumerable<T>(IEnumerable<T> enumerable, String message, LogLevel logLevel, Object owner, bool audit, Exception exception);

        /// <summary>
        /// Logs message for the static class defined by the passed type.
        /// This allows representing static class {class-fullname} in a log message.
        /// E.g. The message {message} for the class {namespace}{class-fullname} with log level {log-level}... 
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        void LogStatic(Type type, String message, LogLevel logLevel, Object owner);

        /// <summary>
        /// Logs message for the static class defined by the passed type.
        /// This allows representing static class {class-fullname} in a log message.
        /// E.g. The message {message} for the class {namespace}{class-fullname} with log level {log-level}... 
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="exception">The exception.</param>
        void LogStatic(Type type, String message, LogLevel logLevel, Object owner, Exception exception);

        /// <summary>
        /// Logs message for the static class defined by the passed type.
        /// This allows representing static class {class-fullname} in a log message.
        /// E.g. The message {message} for the class {namespace}{class-fullname} with log level {log-level}... 
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        void LogStatic(Type type, String message, LogLevel logLevel, Object owner, bool audit);

        /// <summary>
        /// Logs message for the static class defined by the passed type.
        /// This allows representing static class {class-fullname} in a log message.
        /// E.g. The message {message} for the class {namespace}{class-fullname} with log level {log-level}... 
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        /// <param name="exception">The exception.</param>
        void LogStatic(Type type, String message, LogLevel logLevel, Object owner, bool audit, Exception exception);

        /// <summary>
        /// Logs the JSON string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with JSON string object representation.
        /// </summary>
        /// <param name="jsonString">The json string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        void LogJson(String jsonString, String message, LogLevel logLevel, Object owner);

        /// <summary>
        /// Logs the JSON string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with JSON string object representation.
        /// </summary>
        /// <param name="jsonString">The json string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="exception">The exception.</param>
        void LogJson(String jsonString, String message, LogLevel logLevel, Object owner, Exception exception);

        /// <summary>
        /// Logs the JSON string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with JSON string object representation.
        /// </summary>
        /// <param name="jsonString">The json string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        void LogJson(String jsonString, String message, LogLevel logLevel, Object owner, bool audit);

        /// <summary>
        /// Logs the JSON string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with JSON string object representation.
        /// </summary>
        /// <param name="jsonString">The json string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        /// <param name="exception">The exception.</param>
        void LogJson(String jsonString, String message, LogLevel logLevel, Object owner, bool audit, Exception exception);

        /// <summary>
        /// Logs the XML string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with XML string object representation.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        void LogXml(String xmlString, String message, LogLevel logLevel, Object owner);

        /// <summary>
        /// Logs the XML string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with XML string object representation.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="exception">The exception.</param>
        void LogXml(String xmlString, String message, LogLevel logLevel, Object owner, Exception exception);

        /// <summary>
        /// Logs the XML string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with XML string object representation.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        void LogXml(String xmlString, String message, LogLevel logLevel, Object owner, bool audit);

        /// <summary>
        /// Logs the XML string to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// This essentially uses LogMessage method with XML string object representation.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="audit">if set to <c>true</c> [audit].</param>
        /// <param name="exception">The exception.</param>
        void LogXml(String xmlString, String message, LogLevel logLevel, Object owner, bool audit, Exception exception);

        /// <summary>
        /// Logs the message to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        void LogMessage(String message, LogLevel logLevel, Object owner);

        /// <summary>
        /// Logs the message to Sitecore log with the passed log level using Sitecore.Diagnostics.Log.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="logLevel">The log level.</param>
        /// <param name="owner">The owner.</param>
        /// <param name="exception">The exception.</param>
        void LogMessage(String message, LogLevel logLevel, Object owner, Exception exception);

        /// <summary>
        /// Logs the message to Sitecore log with audit log level using Sitecore.Diagnostics.Log.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="owner">The owner.</param>
        void Audit(String message, Object owner);
    }
}
