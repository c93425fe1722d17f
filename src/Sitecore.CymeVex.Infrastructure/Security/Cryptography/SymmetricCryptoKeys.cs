/*
 * Holds an AES key and IV, either given directly or derived with PBKDF2 from a password, salt and
 * iteration count.
 */
using System;
using System.Security.Cryptography;

namespace Sitecore.CymeVex.Infrastructure.Security.Cryptography
{
    [Serializable]
    public class SymmetricCryptoKeys
    {
        /// <summary>
        /// Rfc2898DeriveBytes throws when the salt is shorter than eight bytes.
        /// </summary>
        public SymmetricCryptoKeys(string key, byte[] salt, int iterations = 1000, int keyBytesLength = 32, int ivBytesLength = 16)
            : this(new Rfc2898DeriveBytes(key, salt, iterations), keyBytesLength, ivBytesLength)
        {
        }

        /// <summary>
        /// Key and IV are taken in order from one derivation stream, so the IV is the next
        /// ivBytesLength bytes after the key.
        /// </summary>
        public SymmetricCryptoKeys(DeriveBytes deriveBytes, int keyBytesLength, int ivBytesLength)
            : this(deriveBytes.GetBytes(keyBytesLength), deriveBytes.GetBytes(ivBytesLength))
        {
        }

        public SymmetricCryptoKeys(byte[] key, byte[] iv)
        {
            this.Key = key;
            this.IV = iv;
        }

        public byte[] Key { get; private set; }

        public byte[] IV { get; private set; }
    }
}
