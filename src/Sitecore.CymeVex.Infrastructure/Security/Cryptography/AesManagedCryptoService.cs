/*
 * Symmetric AES encryption with one fixed key and IV pair, plus an optional second, expired pair
 * used only for decrypting. The IEnvironmentSetup constructor reads both pairs, through
 * CryptoKeysConnectionStringReader, from the connection strings that the setup names. One
 * AesManaged instance serves all calls and is released by Dispose.
 */
using System;
using System.Security.Cryptography;
using Sitecore.CymeVex.Infrastructure.Scalability;

namespace Sitecore.CymeVex.Infrastructure.Security.Cryptography
{
    public class AesManagedCryptoService : ICryptoService, IDisposable
    {
        private bool disposed;

        /// <summary>
        /// ParseAll returns null for a connection string name that is not configured, so a missing
        /// expired entry simply disables the fallback.
        /// </summary>
        public AesManagedCryptoService(IEnvironmentSetup environmentSetup)
            : this(new CryptoKeysConnectionStringReader(environmentSetup.CymeVexCryptoKeysConnectionStringName).ParseAll(),
                   new CryptoKeysConnectionStringReader(environmentSetup.CymeVexCryptoKeysExpiredConnectionStringName).ParseAll())
        {
        }

        public AesManagedCryptoService(SymmetricCryptoKeys cryptoKeys, SymmetricCryptoKeys expiredCryptoKeys = null)
        {
            this.AesManaged = new AesManaged();
            this.CryptoKeys = cryptoKeys;
            this.ExpiredCryptoKeys = expiredCryptoKeys;
        }

        protected AesManaged AesManaged { get; private set; }

        protected SymmetricCryptoKeys CryptoKeys { get; private set; }

        protected SymmetricCryptoKeys ExpiredCryptoKeys { get; private set; }

        public byte[] Encrypt(byte[] dataToEncrypt)
        {
            using (var encryptor = AesManaged.CreateEncryptor(CryptoKeys.Key, CryptoKeys.IV))
            {
                return encryptor.TransformFinalBlock(dataToEncrypt, 0, dataToEncrypt.Length);
            }
        }

        /// <summary>
        /// Decryption tries the current keys first. A second attempt with the expired pair happens
        /// only after a CryptographicException, and only when that pair is present; exceptions from
        /// the second attempt propagate. Without an expired pair, the original exception is
        /// rethrown.
        /// </summary>
        public byte[] Decrypt(byte[] encryptedData)
        {
            try
            {
                using (var decryptor = AesManaged.CreateDecryptor(CryptoKeys.Key, CryptoKeys.IV))
                {
                    return decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
                }
            }
            catch (CryptographicException)
            {
                if (ExpiredCryptoKeys == null)
                {
                    throw;
                }
            }

            using (var decryptor = AesManaged.CreateDecryptor(ExpiredCryptoKeys.Key, ExpiredCryptoKeys.IV))
            {
                return decryptor.TransformFinalBlock(encryptedData, 0, encryptedData.Length);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: the flag turns repeat calls into no-ops, and the AesManaged is
        /// released only on an explicit Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (AesManaged != null)
                {
                    AesManaged.Dispose();
                }
            }

            disposed = true;
        }
    }
}
