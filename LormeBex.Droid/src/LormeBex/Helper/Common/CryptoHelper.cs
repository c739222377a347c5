/*
 * Derives an AES-256 key and its IV together from the password and salt, then encrypts or decrypts
 * UTF-8 text in CBC mode. The key and IV depend only on password and salt, so decrypting needs the
 * exact salt used to encrypt. CreateSalt fills that salt from a cryptographic random generator.
 */
using System.Security.Cryptography;
using System.Text;

namespace LormeBex.Helper.Common
{
    /// <summary>
    /// AES encryption of the saved tokens, keyed by a password and salt (PBKDF2).
    /// </summary>
    public static class CryptoHelper
    {
        public static byte[] CreateSalt(int size)
        {
            return RandomNumberGenerator.GetBytes(size);
        }

        public static byte[] EncryptAes(string plainText, string password, byte[] salt)
        {
            using (Aes aes = CreateAes(password, salt))
            {
                // EncryptCbc pads with PKCS7 by default, so 5 UTF-8 bytes give one 16-byte block
                // and 16 bytes give two.
                return aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            }
        }

        public static string DecryptAes(byte[] cipherText, string password, byte[] salt)
        {
            using (Aes aes = CreateAes(password, salt))
            {
                return Encoding.UTF8.GetString(aes.DecryptCbc(cipherText, aes.IV));
            }
        }

        static Aes CreateAes(string password, byte[] salt)
        {
            // PBKDF2 with SHA-256 and 10000 rounds gives 48 bytes: 0 to 31 become the key, 32 to
            // 47 the 16-byte IV.
            byte[] keyAndIv = Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 48);
            Aes aes = Aes.Create();
            aes.Key = keyAndIv[..32];
            aes.IV = keyAndIv[32..];
            return aes;
        }
    }
}
