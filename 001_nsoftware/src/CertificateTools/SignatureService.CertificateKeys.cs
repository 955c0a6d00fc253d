namespace CertificateTools {
	using System.Security.Cryptography;

    // The absent shared paths of SignatureService, written from their callers: signing with a
    // certificate's key and RSA encryption with its public key.
    internal partial class SignatureService {
        /// <summary>
        /// A token certificate (PKCS#11 store) signs on its token, which hashes the message itself;
        /// any other certificate signs with the key of its export archive.
        /// </summary>
        private static byte[] _ZlF(Certificate2 certificate, byte[] data, string hashAlgorithm, bool usePss, bool padOption, int format, bool hashData) {
            if (certificate.IsSmartCard()) {
                if (!hashData) {
                    throw new NativeException("Signing Error: Hashed data is not supported in PKCS#11.");
                }
                return SignWithPkcs11(certificate, data, hashAlgorithm, usePss, format);
            }
            return SignWithKey(certificate.GetExportArchive()._6TE(), data, hashAlgorithm, usePss, padOption, format, hashData);
        }

        /// <summary>
        /// Like EncryptWithPublicKey, with PKCS#1 v1.5 or OAEP (label and hash names as
        /// CryptoFacade.EncryptRsaOaep takes them).
        /// </summary>
        private static byte[] _f3D(Certificate2 certificate, byte[] data, bool useOaep, byte[] label, string hashName, string mgfHashName) {
            KeyStore key = certificate.GetExportArchive()._6TE();
            if (!key.IsRsa()) {
                throw new NativeException("Public Key Encryption only supported with RSA certificates");
            }
            CryptoFacade crypto = new CryptoFacade();
            try {
                crypto.ImportRsaParameters(key.RsaKey);
                return crypto.EncryptRsaOaep(data, useOaep, label, hashName, mgfHashName);
            } catch (CryptographicException ex) {
                throw new NativeException(ex);
            }
        }
    }
}
