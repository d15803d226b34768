// Stand-in for the vendor platform: small cryptography helpers.
using System.Security.Cryptography;
using System.Text;

namespace LanroLia.Utils
{
    /// <summary>Small cryptography helpers.</summary>
    public static class CryptoHelper
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Encrypts <paramref name="text"/> with AES-256-CBC; the key is derived with PBKDF2 (SHA-256) from
        /// <paramref name="key"/> and <paramref name="salt"/>. Returns base64 of IV followed by the cipher text.
        /// </summary>
        public static string EncryptString(string text, string key, string salt)
        {
            ArgumentNullException.ThrowIfNull(text);
            ArgumentNullException.ThrowIfNull(key);
            ArgumentNullException.ThrowIfNull(salt);
            var derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(salt),
                10000, HashAlgorithmName.SHA256, 32);
            using var aes = Aes.Create();
            aes.Key = derived;
            aes.GenerateIV();
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            var output = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(output, 0);
            cipher.CopyTo(output, aes.IV.Length);
            return Convert.ToBase64String(output);
        }

        /// <summary>A cryptographically random string of letters and digits.</summary>
        public static string RandomString(int length)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(length);
            return RandomNumberGenerator.GetString(Alphabet, length);
        }
    }
}
