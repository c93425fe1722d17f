/*
 * Reads key derivation settings from a connection string in the application configuration and
 * turns them into SymmetricCryptoKeys. DbConnectionStringBuilder parses the string as key=value
 * pairs. A value such as key=...;salt=...;iterations=2000 sets the password, salt and iteration
 * count, while absent entries fall back to defaults.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.Globalization;
using System.Text;

namespace Sitecore.CymeVex.Infrastructure.Security.Cryptography
{
    public class CryptoKeysConnectionStringReader
    {
        /// <summary>
        /// ConfigurationManager.ConnectionStrings returns null for an unknown name. That leaves
        /// InnerBuilder null and makes every property return its default.
        /// </summary>
        public CryptoKeysConnectionStringReader(string cryptoKeysConnectionStringName)
            : this(ConfigurationManager.ConnectionStrings[cryptoKeysConnectionStringName])
        {
        }

        public CryptoKeysConnectionStringReader(ConnectionStringSettings connectionStringSettings)
        {
            this.InnerBuilder = connectionStringSettings == null ? null : new DbConnectionStringBuilder() { ConnectionString = connectionStringSettings.ConnectionString };
        }

        protected DbConnectionStringBuilder InnerBuilder { get; private set; }

        public string Key
        {
            // ReSharper disable once ConvertIfStatementToReturnStatement
            get
            {
                // A missing entry and a missing connection string both yield an empty string; Salt
                // behaves the same way.
                if (InnerBuilder == null || !InnerBuilder.ContainsKey("key"))
                {
                    return string.Empty;
                }

                return (string)InnerBuilder["key"];
            }
        }

        public string Salt
        {
            get
            {
                if (InnerBuilder == null || !InnerBuilder.ContainsKey("salt"))
                {
                    return string.Empty;
                }

                return (string)InnerBuilder["salt"];
            }
        }

        /// <summary>
        /// Defaults to 1000. A present but non-numeric value makes Int32.Parse throw a
        /// FormatException, and the same holds for the two length properties.
        /// </summary>
        public int Iterations
        {
            get
            {
                if (InnerBuilder == null || !InnerBuilder.ContainsKey("iterations"))
                {
                    return 1000;
                }

                return Int32.Parse((string)InnerBuilder["iterations"], NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
        }

        public int KeyBytesLength
        {
            get
            {
                if (InnerBuilder == null || !InnerBuilder.ContainsKey("keyBytesLength"))
                {
                    // 32 bytes gives a 256-bit AES key.
                    return 32;
                }

                return Int32.Parse((string)InnerBuilder["keyBytesLength"], NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
        }

        public int IVBytesLength
        {
            get
            {
                if (InnerBuilder == null || !InnerBuilder.ContainsKey("ivBytesLength"))
                {
                    // 16 bytes matches the 128-bit AES block size that the IV must have.
                    return 16;
                }

                return Int32.Parse((string)InnerBuilder["ivBytesLength"], NumberStyles.Integer, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Returns null when no connection string was found, instead of keys derived from defaults;
        /// the salt text is UTF-8 encoded before derivation.
        /// </summary>
        public SymmetricCryptoKeys ParseAll()
        {
            if (InnerBuilder == null)
            {
                return null;
            }

            return new SymmetricCryptoKeys(
                Key,
                Encoding.UTF8.GetBytes(Salt),
                Iterations,
                KeyBytesLength,
                IVBytesLength
                );
        }
    }
}
