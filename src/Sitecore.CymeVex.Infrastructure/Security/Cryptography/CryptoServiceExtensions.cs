/*
 * String wrappers around ICryptoService. Text is UTF-8 encoded, encrypted and Base64 encoded; the
 * reverse path undoes those steps in the opposite order.
 */
using System;
using System.Text;
using Sitecore.Diagnostics;

namespace Sitecore.CymeVex.Infrastructure.Security.Cryptography
{
    public static class CryptoServiceExtensions
    {
        public static string EncryptAndConvertToBase64String(this ICryptoService cryptoService, string textToEncrypt)
        {
            // Null or empty input fails the assertion before any encryption happens.
            Sitecore.Diagnostics.Assert.IsNotNullOrEmpty(textToEncrypt, "textToEncrypt should not be NULL or empty");
            
            return Convert.ToBase64String(
                cryptoService.Encrypt(Encoding.UTF8.GetBytes(textToEncrypt))
                );
        }

        public static string ConvertFromBase64StringAndDecrypt(this ICryptoService cryptoService, string base64StringToDecrypt)
        {
            Sitecore.Diagnostics.Assert.IsNotNullOrEmpty(base64StringToDecrypt, "base64StringToDecrypt should not be NULL or empty");

            // Input that is not valid Base64 throws a FormatException before decryption is
            // attempted.
            return Encoding.UTF8.GetString(
                cryptoService.Decrypt(Convert.FromBase64String(base64StringToDecrypt))
                );
        }
    }
}
