using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace InstUtil
{
    /// <summary>
    /// Encrypts the settings text stored in the local database: AES, the output is Base64 of the IV followed by the
    /// cipher text. GetSymAlg gives the algorithm with this user's key on this machine.
    /// </summary>
    internal static class Cryptography
    {
        internal static string Encrypt(string plainText, SymmetricAlgorithm key)
        {
            key.GenerateIV();
            using (var output = new MemoryStream())
            {
                output.Write(key.IV, 0, key.IV.Length);
                using (var crypto = new CryptoStream(output, key.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(plainText);
                    crypto.Write(data, 0, data.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        /// <summary>
        /// id, when given, names the decrypted item in the error.
        /// </summary>
        internal static string Decrypt(string cipherText, SymmetricAlgorithm key, string id)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                byte[] iv = new byte[key.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                key.IV = iv;
                using (var decryptor = key.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception ex) when (id != null)
            {
                throw new CryptographicException("Failed decrypting " + id + ".", ex);
            }
        }

        internal static SymmetricAlgorithm GetSymAlg()
        {
            var aes = Aes.Create();
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "\\" + Environment.UserName));
            }
            return aes;
        }
    }
}
