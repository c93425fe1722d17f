using System;

namespace Sitecore.CymeVex.Infrastructure.Security.Cryptography
{
    /// <summary>
    /// Defines a contract for crypto service to encrypt/decrypt data
    /// using a specific encryption algorithm
    /// This contract is made as a stub of a secure encryption/decryption
    /// </summary>
    public interface ICryptoService : IDisposable
    {
        /// <summary>
        /// Encrypts the data using a platform's encryption method
        /// </summary>
        /// <param name="dataToEncrypt">Data to be encrypted</param>
        byte[] Encrypt(byte[] dataToEncrypt);

        /// <summary>
        /// Decrypts the data using a platform's decryption method
        /// </summary>
        /// <param name="encryptedData">Encrypted data</param>
        byte[] Decrypt(byte[] encryptedData);
    }
}
