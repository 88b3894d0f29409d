namespace EvroLio
{
    /// <summary>
    /// A utility class for validating encrypted registration keys.
    /// It decrypts an encrypted key using the same KEY & IV, and then
    /// compares it against a known "valid" decrypted string.
    /// </summary>
    public class RegistrationKeyValidator
    {
        private string _validEncryptedKey;
        private byte[] _key;
        private byte[] _iv;

        public RegistrationKeyValidator(string validEncryptedKey, byte[] key, byte[] iv)
        {
            // Stored encrypted and decrypted again on every IsValid call.
            _validEncryptedKey = validEncryptedKey;
            _key = key;
            _iv = iv;
        }

        /// <summary>
        /// Verifies whether enteredEncryptedKey is a valid encryption of the expected registration key.
        /// </summary>
        public bool IsValid(string enteredEncryptedKey)
        {
            // Both keys are decrypted with the same key and IV, and their plaintexts are compared.
            // Bad Base64, the wrong key or bad padding in either one counts as invalid and does
            // not throw.
            try
            {
                // Decrypt the known valid key
                string decryptedValidKey = EncryptionHelper.Decrypt(_validEncryptedKey, _key, _iv);

                // Decrypt the user-entered key
                string decryptedUserKey = EncryptionHelper.Decrypt(enteredEncryptedKey, _key, _iv);

                // Compare
                return decryptedValidKey == decryptedUserKey;
            }
            catch
            {
                return false;
            }
        }
    }
}
