namespace EvroLio
{
    /// <summary>
    /// An example class that uses RegistrationKeyValidator
    /// to verify key strings and unlock certain features.
    /// </summary>
    public class FeatureUnlocker
    {
        private RegistrationKeyValidator _validator;

        /// <summary>
        /// The reference key and the key/IV pair are fixed for the lifetime of this instance.
        /// </summary>
        public FeatureUnlocker(string validEncryptedKey, byte[] key, byte[] iv)
        {
            _validator = new RegistrationKeyValidator(validEncryptedKey, key, iv);
        }

        /// <summary>
        /// Checks if enteredEncryptedKey is valid.
        /// </summary>
        public bool CheckKeyAndUnlock(string enteredEncryptedKey)
        {
            // Any decryption failure already arrives here as false, so this never sees an
            // exception from a bad entry.
            if (_validator.IsValid(enteredEncryptedKey))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
