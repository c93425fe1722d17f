// Stand-in for Sitecore CMS (Sitecore.Kernel): assertions and the log file.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Sitecore.Diagnostics
{
    public static class Assert
    {
        public static void ArgumentNotNull(object argument, string argumentName)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        public static void ArgumentNotNullOrEmpty(string argument, string argumentName)
        {
            ArgumentNotNull(argument, argumentName);
            ArgumentCondition(argument.Length > 0, argumentName, "Empty strings are not allowed.");
        }

        public static void ArgumentCondition(bool condition, string argumentName, string message)
        {
            if (!condition)
            {
                throw new ArgumentException(message, argumentName);
            }
        }

        public static void IsNotNull(object value, string message)
        {
            IsTrue(value != null, message);
        }

        public static void IsNotNullOrEmpty(string value, string message)
        {
            IsTrue(!string.IsNullOrEmpty(value), message);
        }

        public static void IsTrue(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }

        public static void IsFalse(bool condition, string message)
        {
            IsTrue(!condition, message);
        }

        public static void IsFalse(bool condition, string format, params object[] args)
        {
            IsTrue(!condition, string.Format(CultureInfo.InvariantCulture, format, args));
        }
    }

    public static class Log
    {
        private static readonly object Sync = new object();

        internal static string FilePath { get; set; }

        public static void Debug(string message)
        {
            Write("DEBUG", message, null, null);
        }

        public static void Info(string message, object owner)
        {
            Write("INFO", message, null, owner);
        }

        public static void Warn(string message, Exception exception, object owner)
        {
            Write("WARN", message, exception, owner);
        }

        public static void Error(string message, Exception exception, Type owner)
        {
            Write("ERROR", message, exception, owner);
        }

        public static void Fatal(string message, Exception exception, Type owner)
        {
            Write("FATAL", message, exception, owner);
        }

        /// <summary>
        /// Entries go straight to the file at FilePath, or to standard error when it is unset,
        /// unlike Sitecore, whose Log passes them to its log4net appenders.
        /// </summary>
        private static void Write(string level, string message, Exception exception, object owner)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0} {1:yyyy-MM-dd HH:mm:ss} {2} {3}{4}{5}", Thread.CurrentThread.ManagedThreadId, DateTime.Now, level,
                owner == null ? "" : "[" + (owner as Type ?? owner.GetType()).Name + "] ", message, exception == null ? "" : Environment.NewLine + exception) + Environment.NewLine;
            lock (Sync)
            {
                if (FilePath == null)
                {
                    Console.Error.Write(line);
                }
                else
                {
                    File.AppendAllText(FilePath, line);
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }
}
