/*
 * Signs, verifies and RSA-encrypts using the key from a certificate or from key material. Public
 * Data and Hash variants differ only in the last argument: Data variants pass true so RSA, DSA and
 * ECDSA hash the input with hashAlgorithm first, while Hash variants pass false and expect a
 * digest. Signing failures surface as MailException, whereas verification catches every exception
 * and reports false. SignPkcs11 instead sends the work to a token through Pkcs11Provider and
 * releases the provider when it finishes.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

namespace TlsHandshake {
    internal partial class MessageSigner {
        // Signature Creation
        public static byte[] SignData(Certificate2 certificate, byte[] data, string hashAlgorithm) { return SignWithCertificate(certificate, data, hashAlgorithm, false, true, 0, true); }
        /// <summary>
        /// SignData and SignHash fix usePss false, rsaFlag true and signatureFormat 0; the options
        /// and key variants let the caller set these.
        /// </summary>
        public static byte[] SignDataWithOptions(Certificate2 certificate, byte[] data, string hashAlgorithm, bool usePss, bool rsaFlag, int signatureFormat) { return SignWithCertificate(certificate, data, hashAlgorithm, usePss, rsaFlag, signatureFormat, true); }
        public static byte[] SignDataWithKey(KeyMaterial2 key, byte[] data, string hashAlgorithm, bool usePss, bool rsaFlag, int signatureFormat) { return SignWithKey(key, data, hashAlgorithm, usePss, rsaFlag, signatureFormat, true); }
        public static byte[] SignHash(Certificate2 certificate, byte[] hash, string hashAlgorithm) { return SignWithCertificate(certificate, hash, hashAlgorithm, false, true, 0, false); }
        public static byte[] SignHashWithOptions(Certificate2 certificate, byte[] hash, string hashAlgorithm, bool usePss, bool rsaFlag, int signatureFormat) { return SignWithCertificate(certificate, hash, hashAlgorithm, usePss, rsaFlag, signatureFormat, false); }
        public static byte[] SignHashWithKey(KeyMaterial2 key, byte[] hash, string hashAlgorithm, bool usePss, bool rsaFlag, int signatureFormat) { return SignWithKey(key, hash, hashAlgorithm, usePss, rsaFlag, signatureFormat, false); }
        /// <summary>
        /// Checks run in order: private key present, SHA1 policy, then key type, where the first
        /// matching type wins. RSA, DSA and ECDSA hash the input first when hashFirst is set; EdDSA
        /// signs the message itself, so it accepts only unhashed data.
        /// </summary>
        private static byte[] SignWithKey(KeyMaterial2 key, byte[] data, string hashAlgorithm, bool usePss, bool rsaFlag, int signatureFormat, bool hashFirst) {
            if (key == null || !key.HasPrivateKey()) throw new MailException("Signing Error: Cannot get the private key from the certificate.");
            // The SHA1 test compares case-insensitively and skips EdDSA keys, whose path never
            // uses hashAlgorithm.
            if (!CryptoProvider.IsSha1SigningAllowed() && !key.IsEdDsa() && hashAlgorithm.ToUpper(CultureInfo.InvariantCulture).Equals("SHA1"))
            { throw new MailException("Signing Error: SHA1 is disallowed in digital signature generation in FIPS compliant mode."); }
            CryptoProvider provider = new CryptoProvider();
            try {
                if (key.IsRsa()) {
                    provider.SetRsaParameters(key.RsaParameters);
                    if (hashFirst) data = CryptoProvider.ComputeHash(hashAlgorithm, data);
                    return provider.RsaSignHashCore(data, hashAlgorithm, usePss, hashAlgorithm, -1, rsaFlag);
                } else if (key.IsDsa()) {
                    provider.SetDsaParameters(key.DsaParameters);
                    if (hashFirst) data = CryptoProvider.ComputeHash(hashAlgorithm, data);
                    return provider.DsaSignHash(data, hashAlgorithm, signatureFormat);
                } else if (key.IsEcdsa()) {
                    provider.SetEccKey(key.EcdsaKey);
                    if (hashFirst) data = CryptoProvider.ComputeHash(hashAlgorithm, data);
                    return provider.EcdsaSignHash(data, signatureFormat);
                } else if (key.IsEdDsa()) {
                    if (!hashFirst) throw new MailException("Signing Error: Hashed data is not supported with EdDSA.");
                    provider.SetEccKey(key.EdDsaKey);
                    return provider.EdDsaSign(data);
                }
                // Reached only when the key matches none of the four types; this MailException is
                // not a CryptographicException, so it leaves the method unwrapped.
                throw new MailException("Unsupported private key algorithm.");
            } catch (CryptographicException ex) { throw new MailException(ex); }
        }

        /// <summary>
        /// Signs through a PKCS#11 token located from the certificate. Key algorithm code 1 sends
        /// data as given, with session flags picked by an exact, case-sensitive hash name; code 3
        /// hashes data here and signs the digest; any other code throws.
        /// </summary>
        public static byte[] SignPkcs11(Certificate2 certificate, byte[] data, string hashAlgorithm, bool usePss, int signatureFormat) {
            // Released in the finally block on every exit path, including throws, with a logout
            // first only if the session is logged in.
            Pkcs11Provider provider = new Pkcs11Provider(null, new object());
            try {
                provider.ImportCertificate(certificate);
                if (certificate.GetKeyAlgorithm() == 1) {
                    provider.SetPublicKeyData(data);
                    if (usePss) {
                        int hashMechanism = 0; int mgf = 0;
                        if (hashAlgorithm.Equals("SHA1")) { hashMechanism = 544; mgf = 1; provider.SetSessionFlags(14); }
                        else if (hashAlgorithm.Equals("SHA224")) { hashMechanism = 597; mgf = 5; provider.SetSessionFlags(71); }
                        else if (hashAlgorithm.Equals("SHA256")) { hashMechanism = 592; mgf = 2; provider.SetSessionFlags(67); }
                        else if (hashAlgorithm.Equals("SHA384")) { hashMechanism = 608; mgf = 3; provider.SetSessionFlags(68); }
                        else if (hashAlgorithm.Equals("SHA512")) { hashMechanism = 624; mgf = 4; provider.SetSessionFlags(69); }
                        else throw new MailException("Signing Error: Cannot sign with the hash algorithm: " + hashAlgorithm + " in PKCS#11.");
                        // The PSS salt length equals the digest size of the chosen hash.
                        int saltLength = CryptoProvider.GetHashSizeByName(hashAlgorithm);
                        byte[] pssParameters;
                        // The parameter block holds three native long values in order: hash
                        // mechanism, mask generation value, salt length. Each takes 8 bytes where
                        // the platform long is 8 bytes, giving 24 bytes at offsets 0, 8 and 16,
                        // and 4 bytes otherwise, giving 12 bytes at 0, 4 and 8.
                        if (Pkcs11Provider.IsCLongEightBytes()) {
                            pssParameters = new byte[24];
                            Array.Copy(Pkcs11Provider.ToNativeLongBytes(hashMechanism), 0, pssParameters, 0, 8);
                            Array.Copy(Pkcs11Provider.ToNativeLongBytes(mgf), 0, pssParameters, 8, 8);
                            Array.Copy(Pkcs11Provider.ToNativeLongBytes(saltLength), 0, pssParameters, 16, 8);
                        } else {
                            pssParameters = new byte[12];
                            Array.Copy(Pkcs11Provider.ToNativeLongBytes(hashMechanism), 0, pssParameters, 0, 4);
                            Array.Copy(Pkcs11Provider.ToNativeLongBytes(mgf), 0, pssParameters, 4, 4);
                            Array.Copy(Pkcs11Provider.ToNativeLongBytes(saltLength), 0, pssParameters, 8, 4);
                        }
                        provider.SetAlgorithmParameter(pssParameters);
                    } else if (hashAlgorithm.Equals("SHA1")) provider.SetSessionFlags(6);
                    else if (hashAlgorithm.Equals("SHA224")) provider.SetSessionFlags(70);
                    else if (hashAlgorithm.Equals("SHA256")) provider.SetSessionFlags(64);
                    else if (hashAlgorithm.Equals("SHA384")) provider.SetSessionFlags(65);
                    else if (hashAlgorithm.Equals("SHA512")) provider.SetSessionFlags(66);
                    else if (hashAlgorithm.Equals("MD5")) provider.SetSessionFlags(5);
                    else throw new MailException("Signing Error: Cannot sign with the hash algorithm: " + hashAlgorithm + " in PKCS#11.");
                    // The input goes in through SetPublicKeyData and the signature comes back from
                    // GetPrivateKeyData.
                    provider.Sign();
                    return provider.GetPrivateKeyData();
                } else if (certificate.GetKeyAlgorithm() == 3) {
                    byte[] hash = CryptoProvider.ComputeHash(hashAlgorithm, data);
                    provider.SetSessionFlags(4161);
                    provider.SetPublicKeyData(hash);
                    provider.Sign();
                    // signatureFormat 1 passes the token output through
                    // AlgorithmParameters.EncodeSignature; any other value returns it unchanged.
                    if (signatureFormat == 1) return AlgorithmParameters.EncodeSignature(provider.GetPrivateKeyData()); return provider.GetPrivateKeyData();
                }
                throw new MailException("Signing Error: Cannot sign with this key algorithm: " + certificate.GetKeyAlgorithmName() + " in PKCS#11.");
            } finally { if (provider.IsLoggedIn()) provider.Logout(); provider.Release(); provider = null; }
        }

        // Signature Validation
        public static bool VerifyData(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm) { return VerifyWithCertificate(certificate, signature, data, hashAlgorithm, false, -1, true, true); }
        /// <summary>
        /// VerifyData and VerifyHash fix usePss false, rsaOption −1 and rsaFlag true.
        /// </summary>
        public static bool VerifyDataWithOptions(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int rsaOption, bool rsaFlag) { return VerifyWithCertificate(certificate, signature, data, hashAlgorithm, usePss, rsaOption, rsaFlag, true); }
        public static bool VerifyDataWithKey(KeyMaterial2 key, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int rsaOption, bool rsaFlag) { return VerifyWithKey(key, signature, data, hashAlgorithm, usePss, rsaOption, rsaFlag, true); }
        public static bool VerifyHash(Certificate2 certificate, byte[] signature, byte[] hash, string hashAlgorithm) { return VerifyWithCertificate(certificate, signature, hash, hashAlgorithm, false, -1, true, false); }
        public static bool VerifyHashWithOptions(Certificate2 certificate, byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, int rsaOption, bool rsaFlag) { return VerifyWithCertificate(certificate, signature, hash, hashAlgorithm, usePss, rsaOption, rsaFlag, false); }
        public static bool VerifyHashWithKey(KeyMaterial2 key, byte[] signature, byte[] hash, string hashAlgorithm, bool usePss, int rsaOption, bool rsaFlag) { return VerifyWithKey(key, signature, hash, hashAlgorithm, usePss, rsaOption, rsaFlag, false); }
        /// <summary>
        /// Any failure, including extracting the key from the certificate, is caught and reported
        /// as false, so an unreadable certificate gives the same result as a signature that does
        /// not match.
        /// </summary>
        private static bool VerifyWithCertificate(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int rsaOption, bool rsaFlag, bool hashFirst) {
            try { return VerifyWithKey(certificate.ExportCertificateBuilder().GetKeyMaterial(), signature, data, hashAlgorithm, usePss, rsaOption, rsaFlag, hashFirst); } catch (Exception) { }
            return false;
        }
        /// <summary>
        /// Follows SignWithKey's type order and hashing but never throws: a null key, an unknown
        /// key type, hashed input with an EdDSA key, or any exception from the provider all give
        /// false.
        /// </summary>
        private static bool VerifyWithKey(KeyMaterial2 key, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int rsaOption, bool rsaFlag, bool hashFirst) {
            CryptoProvider provider = new CryptoProvider();
            try {
                if (key.IsRsa()) {
                    provider.SetRsaParameters(key.RsaParameters);
                    if (hashFirst) data = CryptoProvider.ComputeHash(hashAlgorithm, data);
                    return provider.RsaVerifyHashCore(signature, data, hashAlgorithm, usePss, hashAlgorithm, rsaOption, rsaFlag);
                } else if (key.IsDsa()) {
                    provider.SetDsaParameters(key.DsaParameters);
                    if (hashFirst) data = CryptoProvider.ComputeHash(hashAlgorithm, data);
                    return provider.DsaVerify(signature, data, hashAlgorithm);
                } else if (key.IsEcdsa()) {
                    if (hashFirst) data = CryptoProvider.ComputeHash(hashAlgorithm, data);
                    provider.SetEccKey(key.EcdsaKey);
                    return provider.VerifyEdDsaSignature(data, signature);
                } else if (key.IsEdDsa()) {
                    if (!hashFirst) return false;
                    provider.SetEccKey(key.EdDsaKey);
                    return provider.EdDsaVerify(data, signature);
                }
            } catch (Exception) { }
            return false;
        }
        /// <summary>
        /// Only RSA keys are accepted; another key type throws MailException before a provider is
        /// built, and a CryptographicException during encryption is rewrapped as MailException.
        /// </summary>
        public static byte[] EncryptPublicKey(Certificate2 certificate, byte[] data) {
            KeyMaterial2 key = certificate.ExportCertificateBuilder().GetKeyMaterial();
            if (!key.IsRsa()) throw new MailException("Public Key Encryption only supported with RSA certificates");
            CryptoProvider provider = new CryptoProvider();
            try { provider.SetRsaParameters(key.RsaParameters); return provider.RsaEncrypt(data); }
            catch (CryptographicException ex) { throw new MailException(ex); }
        }
        public static byte[] EncryptWithDefaults(Certificate2 certificate, byte[] data) { return EncryptCore(certificate, data, false, null, null, null); }
    }
}
