/*
 * Adapts a DsaEngine2 to IDsaSigner and keeps a copy of the last imported DSAParameters alongside
 * the engine.
 */
namespace CertificateTools {
    using System.Security.Cryptography;
	
    internal class DsaSigner : IDsaSigner {
        private DSAParameters parameters;
        /// <summary>
        /// Each import builds a fresh engine, and the cached copy is what ExportParameters returns.
        /// </summary>
        public void ImportParameters(DSAParameters value) {
           engine = new DsaEngine2();
           engine._mhJ(value);
           parameters = value;
        }
        public DSAParameters ExportParameters() {
            return parameters;
        }
        /// <summary>
        /// The generated parameters are returned but not stored, so ExportParameters still reports
        /// the last imported value.
        /// </summary>
        public DSAParameters GenerateParameters(int keySize) {
            engine.KeySize = keySize;
            return engine._nJI(true, false);
        }
        public void Clear() {
            engine._pTF();
        }
        public byte[] SignHash(byte[] hash, string hashAlgorithm, int format) {
            engine._mYf(format);
            return engine._c5G(hash, hashAlgorithm);
        }
        public bool VerifySignature(byte[] hash, byte[] signature, string hashAlgorithm) {
            return engine._VXA(signature, hashAlgorithm, hash);
        }
        private DsaEngine2 engine = new DsaEngine2();
    }
}
