/*
 * Derives a registration key by hashing the product and BBS names, and can encrypt it with
 * EncryptionHelper for RegistrationKeyValidator to compare.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace EvroLio
{
    public class RegistrationKeyGenerator
    {
        public static string GenerateKey(string productName, string bbsName)
        {
            // No separator is added, so "ab"+"c" and "a"+"bc" hash the same. The result is 64
            // lowercase hex characters from the 32-byte SHA-256 digest.
            string rawKey = productName + bbsName;

            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] hashBytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawKey));
                StringBuilder builder = new StringBuilder();
                foreach (byte b in hashBytes)
                    builder.Append(b.ToString("x2")); // Convert byte to hex

                return builder.ToString();
            }
        }

        public static string GenerateAndEncryptKey(string productName, string bbsName, byte[] Key, byte[] IV)
        {
           return EncryptionHelper.Encrypt(RegistrationKeyGenerator.GenerateKey(productName, bbsName), Key, IV);
        }
    }
}
