/*
 * Turns a configuration string naming password-based encryption schemes into four numeric
 * algorithm identifiers: one each for the cipher, the MAC, key derivation and hashing. The
 * constructor and Parse both start from ResetDefaults, so any field that a matched name doesn't
 * set keeps its default. Callers read the results through the read-only Id properties after Parse
 * returns true.
 */
namespace Core
{
    internal class PbeAlgorithmSelector : System.IDisposable
    {
        /// <summary>
        /// Numeric identifiers set only by ResetDefaults and Parse, and exposed through the
        /// matching Id properties.
        /// </summary>
        protected int CipherAlgorithm;
        protected int MacAlgorithm;
        protected int KeyDerivation;
        protected int HashAlgorithm;

        public PbeAlgorithmSelector()
        {
            ResetDefaults();
        }

        public void ResetDefaults()
        {
            this.CipherAlgorithm = 29187;
            this.MacAlgorithm = 29189;
            this.KeyDerivation = 28679;
            this.HashAlgorithm = 28929;
        }

        /// <summary>
        /// Accepts either one name, used for both cipher and MAC, or "cipher;mac", matching names
        /// without regard to case. Returns false at the first unknown name. If the cipher name
        /// failed, the fields keep their defaults; if only the MAC name failed, the new cipher
        /// settings stay.
        /// </summary>
        public bool Parse(string value)
        {
            PbeAlgorithmSelector self = this;
            string[] parts = ValueUtilities.SplitByChar(value, ';', true);
            string cipherName;

            string macName;
            // Any split other than exactly two parts, such as a single name or three names, falls
            // back to using the whole string for both names.
            if (parts != null && parts.Length == 2) {
                cipherName = parts[0];
                macName = parts[1];
            } else {
                cipherName = value;
                macName = value;
            }

            self.ResetDefaults();
            bool result = true;

            if (ValueUtilities.EqualsIgnoreCase(cipherName, "PBE-SHA1-RC4-128")) {
                this.CipherAlgorithm = 29185;
            } else if (ValueUtilities.EqualsIgnoreCase(cipherName, "PBE-SHA1-RC4-40")) {
                this.CipherAlgorithm = 29186;
            } else if (ValueUtilities.EqualsIgnoreCase(cipherName, "PBE-SHA1-3DES") || ValueUtilities.EqualsIgnoreCase(cipherName, "legacy")) {
                this.CipherAlgorithm = 29187;
            } else if (ValueUtilities.EqualsIgnoreCase(cipherName, "PBE-SHA1-RC2-128")) {
                this.CipherAlgorithm = 29188;
            } else if (ValueUtilities.EqualsIgnoreCase(cipherName, "PBE-SHA1-RC2-40")) {
                this.CipherAlgorithm = 29189;
            } else if (ValueUtilities.EqualsIgnoreCase(cipherName, "PBES2-PBKDF2-SHA256-AES256")) {
                this.CipherAlgorithm = 29250;
                this.KeyDerivation = 28679;
                this.HashAlgorithm = 28932;
            } else if (ValueUtilities.EqualsIgnoreCase(cipherName, "PBES2-PBKDF2-SHA1-AES256")) {
                this.CipherAlgorithm = 29250;
                this.KeyDerivation = 28679;
                this.HashAlgorithm = 28929;
            } else {
                result = false;
                return result;
            }

            if (ValueUtilities.EqualsIgnoreCase(macName, "PBE-SHA1-RC4-128")) {
                this.MacAlgorithm = 29185;
            } else if (ValueUtilities.EqualsIgnoreCase(macName, "PBE-SHA1-RC4-40")) {
                this.MacAlgorithm = 29186;
            } else if (ValueUtilities.EqualsIgnoreCase(macName, "PBE-SHA1-3DES")) {
                this.MacAlgorithm = 29187;
            } else if (ValueUtilities.EqualsIgnoreCase(macName, "PBE-SHA1-RC2-128")) {
                this.MacAlgorithm = 29188;
            } else if (ValueUtilities.EqualsIgnoreCase(macName, "PBE-SHA1-RC2-40") || ValueUtilities.EqualsIgnoreCase(macName, "legacy")) {
                this.MacAlgorithm = 29189;
            } else if (ValueUtilities.EqualsIgnoreCase(macName, "PBES2-PBKDF2-SHA256-AES256")) {
                this.MacAlgorithm = 29250;
                this.KeyDerivation = 28679;
                this.HashAlgorithm = 28932;
            } else if (ValueUtilities.EqualsIgnoreCase(macName, "PBES2-PBKDF2-SHA1-AES256")) {
                this.MacAlgorithm = 29250;
                this.KeyDerivation = 28679;
                this.HashAlgorithm = 28929;
            } else {
                result = false;
                return result;
            }

            return result;
        }

        public int CipherAlgorithmId {
            get { return CipherAlgorithm; }
        }

        public int MacAlgorithmId {
            get { return MacAlgorithm; }
        }

        public int KeyDerivationId {
            get { return KeyDerivation; }
        }

        public int HashAlgorithmId {
            get { return HashAlgorithm; }
        }

        /// <summary>
        /// Holds no resources, so the method does nothing.
        /// </summary>
        public void Dispose() { }
    }
}
