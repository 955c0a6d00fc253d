/*
 * Signs and verifies data for certificates or raw KeyStore keys by dispatching on the key type to
 * CryptoFacade operations. It also offers a PKCS#11 signing path and RSA public-key encryption.
 * The public Sign and Verify methods only fix option defaults and a hashData flag. When hashData
 * is true the method hashes data itself with the named algorithm, and when it is false data must
 * already be a hash. Signing wraps CryptographicException in NativeException, while verification
 * swallows every exception and reports false.
 */
namespace CertificateTools {
	using System;
	using System.Security.Cryptography;

    internal partial class SignatureService {
        /// <summary>
        /// Defaults are no PSS, padOption true, format 0 and hashData true.
        /// </summary>
        public static byte[] SignData(Certificate2 certificate, byte[] data, string hashAlgorithm) {
            return _ZlF(certificate, data, hashAlgorithm, false, true, 0, true);
        }
        public static byte[] SignDataWithOptions(Certificate2 certificate, byte[] data, string hashAlgorithm, bool usePss, bool padOption, int format) {
            return _ZlF(certificate, data, hashAlgorithm, usePss, padOption, format, true);
        }
        /// <summary>
        /// Takes a KeyStore directly instead of a certificate, with hashData true.
        /// </summary>
        public static byte[] SignDataWithKey(KeyStore key, byte[] data, string hashAlgorithm, bool usePss, bool padOption, int format) {
            return SignWithKey(key, data, hashAlgorithm, usePss, padOption, format, true);
        }
        /// <summary>
        /// Same defaults as SignData but with hashData false, so data must already be the digest.
        /// </summary>
        public static byte[] SignHash(Certificate2 certificate, byte[] data, string hashAlgorithm) {
            return _ZlF(certificate, data, hashAlgorithm, false, true, 0, false);
        }
        public static byte[] SignHashWithOptions(Certificate2 certificate, byte[] data, string hashAlgorithm, bool usePss, bool padOption, int format) {
            return _ZlF(certificate, data, hashAlgorithm, usePss, padOption, format, false);
        }
        public static byte[] SignHashWithKey(KeyStore key, byte[] data, string hashAlgorithm, bool usePss, bool padOption, int format) {
            return SignWithKey(key, data, hashAlgorithm, usePss, padOption, format, false);
        }
        /// <summary>
        /// Checks run in this order: a missing key or private key first, then the SHA1 policy, then
        /// the key type as RSA, DSA, ECDSA, EdDSA. Only CryptographicException is wrapped, and
        /// NativeException or any other exception passes through unchanged.
        /// </summary>
        private static byte[] SignWithKey(KeyStore key, byte[] data, string hashAlgorithm, bool usePss, bool padOption, int format, bool hashData) {
            byte[] signature = null;
            if (key == null || !key.HasPrivateKey()) {
                throw new NativeException("Signing Error: Cannot get the private key from the certificate.");
            }
			// The policy test compares the upper-cased name with "SHA1" only, so a spelling such
			// as "SHA-1" passes it. EdDSA keys skip the test because their branch never uses
			// hashAlgorithm.
			if (!CryptoFacade.IsSha1SignatureAllowed() && !key.IsEdDsa() && hashAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals("SHA1")) {
                throw new NativeException("Signing Error: SHA1 is disallowed in digital signature generation in FIPS compliant mode.");
			}
			CryptoFacade crypto = new CryptoFacade();
            try {
                if (key.IsRsa()) {
                    // RSA
                    crypto.ImportRsaParameters(key.RsaKey);
                    if (hashData) {
                        data = CryptoFacade.ComputeHash(hashAlgorithm, data);
                    }
                    signature = crypto.SignRsaCore(data, hashAlgorithm, usePss, hashAlgorithm, -1, padOption);
                } else if (key.IsDsa()) {
                    // DSA
                    crypto.ImportDsaParameters(key.DsaKey);
                    if (hashData) {
                        data = CryptoFacade.ComputeHash(hashAlgorithm, data);
                    }
					signature = crypto.SignDsaCore(data, hashAlgorithm, format);
                } else if (key.IsEcdsa()) {
                    // ECDSA
                    crypto.ImportEdDsaParameters(key.EcdsaKey);
                    if (hashData) {
                        data = CryptoFacade.ComputeHash(hashAlgorithm, data);
                    }
                    signature = crypto.SignEdDsaWithContext(data, format);
                } else if (key.IsEdDsa()) {
                    // EdDSA
                    if (!hashData) {
						// EdDSA signs the message itself, so a caller passing a precomputed hash
						// gets an exception instead of a signature.
						throw new NativeException("Signing Error: Hashed data is not supported with EdDSA.");
					}
                    crypto.ImportEdDsaParameters(key.EdDsaKey);
                    signature = crypto.SignEd25519(data);
                } else {
                    throw new NativeException("Unsupported private key algorithm.");
                }
                return signature;
            } catch (CryptographicException ex) {
                throw new NativeException(ex);
            }
        }
        /// <summary>
        /// Signs through a PKCS#11 provider built around the certificate. Key algorithm 1 passes
        /// data to the provider as given, with a mode chosen from the hash name, while key
        /// algorithm 3 hashes locally first. Hash names are compared case-sensitively here and must
        /// be upper case. Whether signing succeeds or throws, the finally block logs out if needed
        /// and calls _s9g.
        /// </summary>
        public static byte[] SignWithPkcs11(Certificate2 certificate, byte[] data, string hashAlgorithm, bool usePss, int format) {
            Pkcs11Provider provider = new Pkcs11Provider(null, new object());

            try {
                byte[] result;
                provider.ImportCertificate(certificate);
                // With PSS, each hash name selects a mechanism value, a hash id and a certificate
                // mode, and those three numbers are packed into one parameter block.
                if (certificate.GetKeyAlgorithm() == 1) {
                    provider.SetKeyId(data);
                    if (usePss) {
                        int mechanism = 0;
                        int hashId = 0;
                        if (hashAlgorithm.Equals("SHA1")) {
                            mechanism = 544;
                            hashId = 1;
                            provider.SetCertificateMode(14);
                        } else if (hashAlgorithm.Equals("SHA224")) {
                            mechanism = 597;
                            hashId = 5;
                            provider.SetCertificateMode(71);
                        } else if (hashAlgorithm.Equals("SHA256")) {
                            mechanism = 592;
                            hashId = 2;
                            provider.SetCertificateMode(67);
                        } else if (hashAlgorithm.Equals("SHA384")) {
                            mechanism = 608;
                            hashId = 3;
                            provider.SetCertificateMode(68);
                        } else if (hashAlgorithm.Equals("SHA512")) {
                            mechanism = 624;
                            hashId = 4;
                            provider.SetCertificateMode(69);
                        } else {
                            throw new NativeException("Signing Error: Cannot sign with the hash algorithm: " + hashAlgorithm + " in PKCS#11.");
                        }
                        int hashLength = CryptoFacade.GetHashOutputSizeByName(hashAlgorithm);
                        byte[] parameters;
                        // Each field is 8 bytes when IsLongEightBytes is true, giving 24 bytes,
                        // and 4 bytes otherwise, giving 12. For SHA256 the third field holds 32,
                        // the digest length.
                        if (Pkcs11Provider.IsLongEightBytes()) {
                            parameters = new byte[24];
                            Array.Copy(Pkcs11Provider.ToLongBytes(mechanism), 0, parameters, 0, 8);
                            Array.Copy(Pkcs11Provider.ToLongBytes(hashId), 0, parameters, 8, 8);
                            Array.Copy(Pkcs11Provider.ToLongBytes(hashLength), 0, parameters, 16, 8);
                        } else {
                            parameters = new byte[12];
                            Array.Copy(Pkcs11Provider.ToLongBytes(mechanism), 0, parameters, 0, 4);
                            Array.Copy(Pkcs11Provider.ToLongBytes(hashId), 0, parameters, 4, 4);
                            Array.Copy(Pkcs11Provider.ToLongBytes(hashLength), 0, parameters, 8, 4);
                        }
                        provider.SetAlgorithmParameter(parameters);
                    } else {
                        // Without PSS, MD5 is accepted in addition to the SHA1 and SHA-2 names,
                        // and any other name throws.
                        if (hashAlgorithm.Equals("SHA1")) {
                            provider.SetCertificateMode(6);
                        } else if (hashAlgorithm.Equals("SHA224")) {
                            provider.SetCertificateMode(70);
						} else if (hashAlgorithm.Equals("SHA256")) {
                            provider.SetCertificateMode(64);
                        } else if (hashAlgorithm.Equals("SHA384")) {
                            provider.SetCertificateMode(65);
                        } else if (hashAlgorithm.Equals("SHA512")) {
                            provider.SetCertificateMode(66);
                        } else {
                            if (!hashAlgorithm.Equals("MD5")) {
                                throw new NativeException("Signing Error: Cannot sign with the hash algorithm: " + hashAlgorithm + " in PKCS#11.");
                            }
                            provider.SetCertificateMode(5);
                        }
                    }
                    // The result is read from GetWrappedKeyBytes after _ri has run.
                    provider._ri();
                    result = provider.GetWrappedKeyBytes();
                } else {
                    if (certificate.GetKeyAlgorithm() == 3) {
                        // The provider receives the locally computed digest. With format 1, its
                        // output is passed through CurveParameters._o4G before being returned.
                        byte[] digest = CryptoFacade.ComputeHash(hashAlgorithm, data);
                        provider.SetCertificateMode(4161);
                        provider.SetKeyId(digest);
                        provider._ri();
                        if (format == 1) {
                            return CurveParameters._o4G(provider.GetWrappedKeyBytes());
                        }
                        result = provider.GetWrappedKeyBytes();
                    } else {
                        // Any other key algorithm throws, and the message names the certificate's
                        // key algorithm OID.
                        throw new NativeException("Signing Error: Cannot sign with this key algorithm: " + certificate.GetKeyAlgorithmOid() + " in PKCS#11.");
                    }
                }
                return result;
            } finally {
                // Runs on every exit, including the early format-1 return and any thrown
                // exception.
                if (provider.IsLoggedIn()) {
                    provider.Logout();
                }
                provider._s9g();
                provider = null;
            }
        }
		/// <summary>
		/// Defaults are no PSS, salt length -1, strict true and hashData true.
		/// </summary>
		public static bool VerifyData(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm) {
            return VerifyWithCertificate(certificate, signature, data, hashAlgorithm, false, -1, true, true);
        }
        public static bool VerifyDataWithOptions(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int saltLength, bool strict) {
            return VerifyWithCertificate(certificate, signature, data, hashAlgorithm, usePss, saltLength, strict, true);
        }
        public static bool VerifyDataWithKey(KeyStore key, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int saltLength, bool strict) {
            return VerifyWithKey(key, signature, data, hashAlgorithm, usePss, saltLength, strict, true);
        }
        /// <summary>
        /// The VerifyHash variants pass hashData false, so data must already be the digest.
        /// </summary>
        public static bool VerifyHash(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm) {
            return VerifyWithCertificate(certificate, signature, data, hashAlgorithm, false, -1, true, false);
        }
        public static bool VerifyHashWithOptions(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int saltLength, bool strict) {
            return VerifyWithCertificate(certificate, signature, data, hashAlgorithm, usePss, saltLength, strict, false);
        }
        public static bool VerifyHashWithKey(KeyStore key, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int saltLength, bool strict) {
            return VerifyWithKey(key, signature, data, hashAlgorithm, usePss, saltLength, strict, false);
        }
        /// <summary>
        /// Any failure, including a certificate whose key cannot be read, yields false instead of
        /// an exception.
        /// </summary>
        private static bool VerifyWithCertificate(Certificate2 certificate, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int saltLength, bool strict, bool hashData) {
            try {
                KeyStore key = certificate.GetExportArchive()._6TE();
                return VerifyWithKey(key, signature, data, hashAlgorithm, usePss, saltLength, strict, hashData);
            } catch (System.Exception) {
                // ignore
            }
            return false;
        }
        /// <summary>
        /// Returns false for an unrecognised key type, for EdDSA with hashData false, and for any
        /// exception, including one caused by a null key. Unlike signing, this path makes no SHA1
        /// policy check.
        /// </summary>
        private static bool VerifyWithKey(KeyStore key, byte[] signature, byte[] data, string hashAlgorithm, bool usePss, int saltLength, bool strict, bool hashData) {
            bool result = false;
            CryptoFacade crypto = new CryptoFacade();
            try {
                if (key.IsRsa()) {
                    // RSA
                    crypto.ImportRsaParameters(key.RsaKey);
                    if (hashData) {
                        data = CryptoFacade.ComputeHash(hashAlgorithm, data);
                    }
                    result = crypto.VerifyRsaCore(signature, data, hashAlgorithm, usePss, hashAlgorithm, saltLength, strict);
                } else if (key.IsDsa()) {
                    // DSA
                    crypto.ImportDsaParameters(key.DsaKey);
                    if (hashData) {
                        data = CryptoFacade.ComputeHash(hashAlgorithm, data);
                    }
                    result = crypto.VerifyDsa(signature, data, hashAlgorithm);
                } else if (key.IsEcdsa()) {
                    // ECDSA
                    if (hashData) {
                        data = CryptoFacade.ComputeHash(hashAlgorithm, data);
                    }
                    crypto.ImportEdDsaParameters(key.EcdsaKey);
                    result = crypto.VerifyEdDsa(data, signature);
                } else if (key.IsEdDsa()) {
                    // EdDSA
                    if (!hashData) {
						// EdDSA verifies the message itself, so a precomputed hash always fails
						// here.
						return false;
					} else {
						crypto.ImportEdDsaParameters(key.EdDsaKey);
						result = crypto.VerifyEd25519(data, signature);
					}
                }
            } catch (System.Exception) {
				// ignore
			}
			return result;
        }
        /// <summary>
        /// Only RSA keys are supported. Exceptions from reading the certificate's key are not
        /// caught, and only a CryptographicException from the encryption itself is wrapped in
        /// NativeException.
        /// </summary>
        public static byte[] EncryptWithPublicKey(Certificate2 certificate, byte[] data) {
            KeyStore key = certificate.GetExportArchive()._6TE();
            if (!key.IsRsa()) {
                throw new NativeException("Public Key Encryption only supported with RSA certificates");
            }
            CryptoFacade crypto = new CryptoFacade();
            try {
                crypto.ImportRsaParameters(key.RsaKey);
                byte[] buf = crypto.EncryptRsa(data);
                return buf;
            } catch (CryptographicException ex) {
                throw new NativeException(ex);
            }
        }
        public static byte[] EncryptWithDefaults(Certificate2 certificate, byte[] data) {
            return _f3D(certificate, data, false, null, null, null);
        }
    }
}
