/*
 * Wraps one EccAlgorithm instance behind ICryptoProvider and forwards each call to it unchanged.
 * The one exception is SetKey, which first swaps in a new instance and then imports the key. Key
 * setup, signing, verification and key derivation all run against whatever instance the field
 * holds at the moment of the call.
 */
namespace CertificateTools {
	
    internal class CipherAdapter : ICryptoProvider {
        /// <summary>
        /// A new instance replaces the old one instead of being reused, so anything set on the
        /// previous instance, such as the SetFormatMode value, is dropped before the import.
        /// </summary>
        public void SetKey(CurveParameters key) {
           algorithm = new EccAlgorithm();
           algorithm.ImportParameters(key);
        }
        public void ResetState() {
            algorithm.GetParameters()._MYE();
        }
        public CurveParameters GetKey() {
            return algorithm.GetParameters();
        }
        public CurveParameters GenerateKey(int keySize) {
            algorithm.SetKeySize(keySize);
            CurveParameters parameters = algorithm.ExportParameters(true);
            return parameters;

        }
        /// <summary>
        /// Despite the parameter and method names, the value goes to SetFormatMode, not to the key
        /// size that GenerateKey sets.
        /// </summary>
        public void SetKeySize(int mode) {
            algorithm.SetFormatMode(mode);
        }
        public byte[] Sign(byte[] hash) {
            return algorithm.SignHash(hash);
        }
        public bool VerifySignature(byte[] hash, byte[] signature) {
            return algorithm.VerifyHash(hash, signature);
        }
        public byte[] EncryptData(byte[] data, bool flag, byte[] extra) {
            return algorithm.SignWithCurve(data, flag, extra);
        }
        public bool VerifyHash(byte[] data, byte[] signature, bool flag, byte[] extra) {
            return algorithm.VerifyWithCurve(data, signature, flag, extra);
        }
        public byte[] WrapKey(CurveParameters peerKey, int length, byte[] first, byte[] second, byte[] third) {
            return algorithm.DeriveKeyMaterial(peerKey, length, first, second, third);
        }
        public byte[] DeriveKey(CurveParameters peerKey, string hashAlgorithm, byte[] first, byte[] second, byte[] third, byte[] fourth, byte[] fifth) {
            return algorithm.DeriveKeyConcat(peerKey, hashAlgorithm, first, second, third, fourth, fifth);
        }
        private EccAlgorithm algorithm = new EccAlgorithm();
    }
}
