/*
 * Hashes text to a fixed 64-character hex string; null input is hashed as empty text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Eldavel.Mobile.Shared.Encryption
{
    public static class Sha256HashUtility
    {
        /// <summary>
        /// The SHA-256 of the text's UTF-8 bytes, as lower-case hex.
        /// </summary>
        public static string GetKeyUsingString(string input)
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                // 32 hash bytes at two hex digits each fill exactly 64 characters.
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }
    }
}
