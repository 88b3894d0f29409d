/*
 * Wraps AES for the registration keys. GenerateIV turns a string into key bytes and pairs them
 * with an IV. Encrypt turns text into Base64 ciphertext, and Decrypt reverses it with the same key
 * and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;


namespace EvroLio
{
    public class EncryptionHelper
    {

        /// <summary>
        /// The key string's UTF-8 bytes must be 16, 24 or 32 long, or the Aes key setter throws;
        /// the returned pair is what Encrypt and Decrypt take.
        /// </summary>
        public static (byte[], byte[]) GenerateIV(string key)
        {
            byte[] IV = new byte[16];
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = System.Text.Encoding.UTF8.GetBytes(key); // getting rid of random keys, everyone get's the same key/IV combo.
                aesAlg.IV = IV;
                return (aesAlg.Key, aesAlg.IV);
            }
        }

        public static string Encrypt(string plainText, byte[] Key, byte[] IV)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (var memoryStream = new MemoryStream())
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                using (var streamWriter = new StreamWriter(cryptoStream))
                {
                    streamWriter.Write(plainText);
                    // Closing the writer flushes the CryptoStream, which writes the final padded
                    // block; reading the MemoryStream before this would lose that block.
                    streamWriter.Close();
                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText, byte[] Key, byte[] IV)
        {
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                // Bad Base64 throws FormatException, and a wrong key or altered text can throw
                // CryptographicException; RegistrationKeyValidator turns both into false.
                using (var memoryStream = new MemoryStream(Convert.FromBase64String(cipherText)))
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                using (var streamReader = new StreamReader(cryptoStream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }
    }
}
