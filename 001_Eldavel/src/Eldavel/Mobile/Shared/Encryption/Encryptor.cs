/*
 * Turns a string into a Base64 token and back with a shared key text; AccountData uses Decrypt
 * with AppSettings.SaltKey to read the stored password. Decrypt takes its IV from the leading
 * bytes that Encrypt writes, so tokens from other schemes will not read back. Encrypt returns null
 * for null text, and Decrypt returns null for null or empty input.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Eldavel.Mobile.Shared.Encryption
{
    /// <summary>
    /// AES-256-CBC; the key is the SHA-256 of the key text, and the random IV leads the Base64
    /// result.
    /// </summary>
    public class Encryptor
    {
        public string Encrypt(string plainText, string key)
        {
            // An empty string still encrypts, giving the IV plus one padding block.
            if (plainText == null)
                return null;

            using (var aes = Aes.Create())
            {
                aes.Key = KeyBytes(key);
                // A fresh random IV per call makes the same text encrypt differently each time.
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    // ToArray below runs only after this CryptoStream is disposed, which writes
                    // the final padded block.
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(bytes, 0, bytes.Length);
                    }
                    // Example: 5 bytes of text give 16 IV bytes plus 16 cipher bytes, so 32 bytes
                    // and 44 Base64 characters.
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public string Decrypt(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText))
                return null;

            // Input that is not Base64 throws FormatException here; this method does not catch it.
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Aes.Create())
            {
                aes.Key = KeyBytes(key);
                // A 128-bit block gives a 16-byte IV, matching what Encrypt wrote first.
                var iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (var input = new MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (var reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static byte[] KeyBytes(string key)
        {
            using (var sha = SHA256.Create())
            {
                // A null key is hashed as empty text; every key becomes 32 bytes, an AES-256 key.
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? string.Empty));
            }
        }
    }
}
