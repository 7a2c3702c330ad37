/*
 * Encrypt and Decrypt both get their AES instance from CreateAes, so Decrypt reverses Encrypt only
 * while the CommonBCKey setting stays the same. Encrypt turns text into UTF-8 bytes, runs AES in
 * its default CBC mode with PKCS7 padding, and returns Base64; Decrypt runs those steps in
 * reverse.
 */
using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace Common.Business.Components
{
    /// <summary>
    /// The reversible encryption of stored user passwords: AES with the key and IV drawn from
    /// the "CommonBCKey" setting, as Base64 text.
    /// </summary>
    public static class CommonBC
    {
        public static string Encrypt(string text)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                // Null is encrypted like the empty string, so decrypting the result gives ""
                // rather than null.
                byte[] plain = Encoding.UTF8.GetBytes(text ?? "");
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(string text)
        {
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                byte[] cipher = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }

        private static Aes CreateAes()
        {
            using (SHA256 sha = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, so the key is AES-256; a missing setting makes GetBytes
                // throw ArgumentNullException.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["CommonBCKey"]));
                Aes aes = Aes.Create();
                aes.Key = hash;
                byte[] iv = new byte[16];
                // The IV is the first 16 bytes of a second SHA-256, taken over the key.
                Array.Copy(sha.ComputeHash(hash), iv, iv.Length);
                aes.IV = iv;
                return aes;
            }
        }
    }
}
