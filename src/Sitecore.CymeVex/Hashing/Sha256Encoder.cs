/*
 * Hashes emails, phone numbers and general strings with SHA-256 after normalizing them. Each input
 * has its whitespace removed and is then encoded as UTF-8 and hashed, and the result is returned
 * as lowercase hex. Null input returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Sitecore.CymeVex.Hashing
{
    public class Sha256Encoder : ISha256Encoder
    {
        #region Properties

        /// <summary>
        /// One SHA256 instance is created per encoder and reused for every hash.
        /// </summary>
        protected SHA256 Sha256 { get; private set; }

        #endregion

        #region Constructors

        public Sha256Encoder()
        {
            this.Sha256 = SHA256.Create();
        }

        #endregion

        #region ISha256Encoder Members

        public string EncodeEmail(string email)
        {
            return this.Encode(email);
        }

        /// <summary>
        /// Phone numbers keep only their digits, so "+1 (234) 56-7" hashes as "1234567". They are
        /// not lowercased.
        /// </summary>
        public string EncodePhoneNumber(string phoneNumber)
        {
            if (phoneNumber == null)
            {
                return null;
            }

            return this.ComputeSha256(phoneNumber,
                new Predicate<char>[] { char.IsWhiteSpace, (c) => !char.IsDigit(c) });
        }

        public string Encode(string inputData)
        {
            if (inputData == null)
            {
                return null;
            }

            return this.ComputeSha256(inputData.ToLowerInvariant(), new Predicate<char>[] { char.IsWhiteSpace });
        }

        #endregion

        #region Utilities

        /// <summary>
        /// The 32-byte hash becomes 64 lowercase hex characters, two per byte.
        /// </summary>
        protected string ComputeSha256(string inputData, Predicate<char>[] excludeFilters)
        {
            StringBuilder result = new StringBuilder(256);

            byte[] hash = this.Sha256.ComputeHash(Encoding.UTF8.GetBytes(Normalize(inputData, excludeFilters)));

            foreach (byte b in hash)
            {
                result.AppendFormat(CultureInfo.InvariantCulture, "{0:x2}", b);
            }

            return result.ToString();
        }

        /// <summary>
        /// A character is dropped if any filter matches it; the order of the filters does not
        /// matter.
        /// </summary>
        protected static string Normalize(string inputData, Predicate<char>[] excludeFilters)
        {
            StringBuilder result = new StringBuilder(inputData.Length);

            foreach (char character in
                inputData.Where(character => !excludeFilters.Any(filter => filter.Invoke(character))))
            {
                result.Append(character);
            }

            return result.ToString();
        }

        #endregion
    }
}
