/*
 * Checks the server's host key and its signature over the key-exchange hash, returning true only
 * when both pass. It first maps the negotiated host key name in FHostAlg to an internal algorithm
 * code, asking registered auth handlers first and then matching built-in names against
 * FSSH2Params.ServerHostKeyAlgorithm. Registered handlers then get the first chance to verify the
 * signature. Only when none accepts does the built-in switch build the key from the wire blob, an
 * X.509 certificate body or an OpenSSH certificate, offer it to DoKeyValidate, and verify
 * Signature with RSA, DSS, ECDSA, EdDSA, ML-DSA or a certificate-based check. Each rejection
 * reports through DoError and CloseByError before returning false, and the outer finally frees the
 * certificate key and releases the working buffers on every exit path.
 */
#pragma warning disable CS3001

#pragma warning disable CS3002

#pragma warning disable CS3003
#pragma warning disable CS0114

using System;
using System.Runtime;

namespace SBSSHClient
{
	public partial class TElSSHClient : SBSSHCommon.TElSSHClass
	{
		/// <summary>
		/// FHostAlg is the negotiated host key name and PubKeyStr the server key blob. CertBody is
		/// read only by the X.509 branches, Signature holds the server's signature blob and HashBuf
		/// the exchange hash. HashAlg decides how many bytes of HashBuf become the digest for the
		/// RSA, DSS and ECDSA checks. A false result always comes after DoError and CloseByError
		/// have been called.
		/// </summary>
		protected internal bool ValidateKex(System.Byte[] FHostAlg, System.Byte[] PubKeyStr, System.Byte[] CertBody, System.Byte[] Signature, System.Byte[] HashBuf, int HashAlg)
		{
			string errorMessage = default(string);
			int index, algorithm, sigOffset;
			SBTypes.TMessageDigest160 digest160;
			SBTypes.TMessageDigest256 digest256;
			SBTypes.TMessageDigest384 digest384;
			SBTypes.TMessageDigest512 digest512;
			System.Boolean handlerResult;
			int errorCode;
			SBSSHCommon.TElSSHAuthHandler handler;
			// keyPart1 to keyPart4 are reused per branch: DSS p, q, g and y; for ECDSA the curve
			// name, the encoded point and the Y coordinate (keyPart4, with eccX as X); for EdDSA
			// and ML-DSA keyPart1 alone holds the public key bytes.
			System.Byte[] rsaExponent, rsaModulus, sigAlgName, sigBlob, tempBuf, digest, keyPart1, keyPart2, keyPart3, eccX, keyPart4, sigR, sigS;
			SBX509.TElX509Certificate cert;
			int modulusLen, exponentLen, pLen, qLen, gLen, yLen;
			SBSSHKeyStorage.TElSSHKey key, certKey;
			System.Boolean keyValid, certValid;
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto rsaCrypto;
			SBPublicKeyCrypto.TElRSAKeyMaterial rsaKeyMaterial;
			int curveId, coordLen;
			string curveName;
			SBCustomCertStorage.TElCustomCertStorage certStorage;
			SBOCSPStorage.TElOCSPResponseStorage ocspStorage;
			digest160 = default(SBTypes.TMessageDigest160);
			digest256 = default(SBTypes.TMessageDigest256);
			digest384 = default(SBTypes.TMessageDigest384);
			digest512 = default(SBTypes.TMessageDigest512);
			rsaExponent = null;
			rsaModulus = null;
			sigAlgName = null;
			sigBlob = null;
			tempBuf = null;
			digest = null;
			keyPart1 = null;
			keyPart2 = null;
			keyPart3 = null;
			eccX = null;
			keyPart4 = null;
			sigR = null;
			sigS = null;
			curveId = 0;
			// Starts true and is set false on every rejection, so the method returns true only
			// when control reaches the end of the try without taking any early return.
			bool result = true;
			// Must start null: the outer finally frees it on every path, and the ECDSA, EdDSA and
			// RSA branches test it to tell a certificate key from a key parsed off the wire.
			certKey = null;
			int selector;
			object tmp;
			try
			{
				// HashBuf is converted once into the digest struct that HashAlg selects; the later
				// copies take 32, 48 or 64 bytes for 0x7104, 0x7105 and 0x7106, and 20 bytes for
				// any other value. Only the RSA, DSS and ECDSA branches read these structs; EdDSA
				// and ML-DSA use HashBuf whole.
				selector = HashAlg;
				switch (selector)
				{
					case 0x7104:
						SBBufferUtils.__Global.ByteArrayToDigest256(HashBuf, 0, ref digest256);
						break;
					case 0x7105:
						SBBufferUtils.__Global.ByteArrayToDigest384(HashBuf, 0, ref digest384);
						break;
					case 0x7106:
						SBBufferUtils.__Global.ByteArrayToDigest512(HashBuf, 0, ref digest512);
						break;
					default:
						SBBufferUtils.__Global.ByteArrayToDigest160(HashBuf, 0, ref digest160);
						break;
				}
				// Asks each registered auth handler, in index order, whether it knows FHostAlg;
				// the loop stops at the first handler that returns a code other than -1, or when
				// GetAuthHandler returns null past the last handler.
				index = 0;
				algorithm = -1;
				do
				{
					handler = GetAuthHandler(index);
					index++;
					if (handler != null)
					{
						algorithm = handler.GetAlgorithmFromClientKexDHReply(FHostAlg);
					}
				}
				while (handler != null && algorithm == -1);
				// The built-in table is consulted only when no handler claimed the name. Most
				// entries need both the name and a matching ServerHostKeyAlgorithm value, so a
				// name that does not fit the negotiated value leaves algorithm at -1.
				if (algorithm == -1)
				{
					// Unpacked, this nested conditional means: FHostAlg equals one of the three
					// plain RSA names, and ServerHostKeyAlgorithm is 1, 39 or 40.
					if (!(!(!SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_ID) ? 
						SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_SHA256_ID) : true) ? 
							SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_SHA512_ID) : true) ? false : 
							!(FSSH2Params.ServerHostKeyAlgorithm != 1 ? FSSH2Params.ServerHostKeyAlgorithm == 39 : true) ? 
								FSSH2Params.ServerHostKeyAlgorithm == 40 : true)
					{
						algorithm = 1;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_DSS_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 0))
					{
						algorithm = 2;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509_SIGN_RSA_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 2))
					{
						algorithm = 3;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509_SIGN_DSS_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 3))
					{
						algorithm = 4;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 49))
					{
						algorithm = 17;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ECDSA_NISTP256_CERT01_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 57))
					{
						algorithm = 18;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 50))
					{
						algorithm = 19;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ECDSA_NISTP384_CERT01_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 58))
					{
						algorithm = 20;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 51))
					{
						algorithm = 21;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ECDSA_NISTP521_CERT01_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 59))
					{
						algorithm = 22;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ED25519_CERT_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 52))
					{
						algorithm = 23;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ED25519_CERT01_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 60))
					{
						algorithm = 24;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ED448_CERT_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 53))
					{
						algorithm = 25;
					}
					else if (SBBufferUtils.__Global.CompareMem(FHostAlg, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
					{
						algorithm = 5;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 21))
					{
						algorithm = 6;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 22))
					{
						algorithm = 7;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 23))
					{
						algorithm = 8;
					}
					else if ((SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID) && (FSSH2Params.ServerHostKeyAlgorithm >= 24)) && (FSSH2Params.ServerHostKeyAlgorithm <= 36))
					{
						algorithm = 9;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ED25519_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 37))
					{
						algorithm = 10;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_ED448_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 38))
					{
						algorithm = 11;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_MLDSA_44_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 41))
					{
						algorithm = 12;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_MLDSA_65_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 42))
					{
						algorithm = 13;
					}
					else if (SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_MLDSA_87_ID) && (FSSH2Params.ServerHostKeyAlgorithm == 43))
					{
						algorithm = 14;
					}
					else if (!(!(!SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_CERT_ID) ? 
						SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_SHA256_CERT_ID) : true) ? 
							SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_SHA512_CERT_ID) : true) ? false : 
							!(FSSH2Params.ServerHostKeyAlgorithm != 46 ? FSSH2Params.ServerHostKeyAlgorithm == 47 : true) ? 
								FSSH2Params.ServerHostKeyAlgorithm == 48 : true)
					{
						// Reached when FHostAlg is one of the three RSA certificate names and
						// ServerHostKeyAlgorithm is 46, 47 or 48.
						algorithm = 15;
					}
					else if (!(!(!SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_CERT01_ID) ? 
						SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_SHA256_CERT01_ID) : true) ? 
							SBBufferUtils.__Global.CompareContent(FHostAlg, SBSSHConstants.__Global.SSH_RSA_SHA512_CERT01_ID) : true) ? false : 
							!(FSSH2Params.ServerHostKeyAlgorithm != 54 ? FSSH2Params.ServerHostKeyAlgorithm == 55 : true) ? 
								FSSH2Params.ServerHostKeyAlgorithm == 56 : true)
					{
						// Same shape as the previous test, for the three RSA cert01 names with
						// ServerHostKeyAlgorithm 54, 55 or 56.
						algorithm = 16;
					}
				}
				// No handler and no built-in entry matched, so key exchange is rejected before any
				// signature work.
				if (algorithm == -1)
				{
					// Every rejection in this method follows the same order: DoError with a
					// numeric code, CloseByError with a message, then return false, which still
					// runs the outer finally.
					DoError(103);
					CloseByError("Key exchange failed");
					result = false;
					return result;
				}
				// Each handler in turn is asked to verify the signature with the chosen code; the
				// first one that returns true ends the loop. A true result with a nonzero
				// errorCode means the handler took the case but rejected it.
				handlerResult = false;
				errorCode = 0;
				errorMessage = "";
				index = 0;
				do
				{
					handler = GetAuthHandler(index);
					index++;
					if (handler != null)
					{
						handlerResult = handler.ValidateServerSignature(algorithm, PubKeyStr, Signature, HashBuf, HashAlg, ref errorCode, ref errorMessage);
					}
				}
				while (handler != null && !handlerResult);
				// When a handler accepted with errorCode 0, the built-in switch is skipped
				// entirely and result stays true.
				if (handlerResult)
				{
					if (errorCode != 0)
					{
						if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Handler reported problem: " + errorMessage);
						}
						DoError(errorCode);
						CloseByError(errorMessage);
						result = false;
						return result;
					}
				}
				else
				{
					// Built-in verification, reached only when no handler returned true. cert
					// starts null so the later key-building code can tell whether a certificate
					// was loaded.
					cert = null;
					selector = algorithm;
					switch (selector)
					{
						case 1:
						case 3:
						case 15:
						case 16:
							// Algorithm 1 parses exponent and modulus straight from PubKeyStr;
							// algorithm 3 takes them from an X.509 certificate, and 15 and 16 from
							// an OpenSSH certificate.
							if (algorithm == 1)
							{
								try
								{
									// Each field is a 4-byte length followed by its bytes, as the
									// offsets show. With a 7-byte host name the exponent is read
									// at 4 + 7 = 11; with a 3-byte exponent the modulus is read at
									// 8 + 7 + 3 = 18.
									rsaExponent = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 4 + (FHostAlg != null ? FHostAlg.Length : 0), PubKeyStr != null ? PubKeyStr.Length : 0);
									rsaModulus = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 8 + (FHostAlg != null ? FHostAlg.Length : 0) + (rsaExponent != null ? rsaExponent.Length : 0), PubKeyStr != null ? PubKeyStr.Length : 0);
								}
								catch (Exception ex)
								{
									// When DefaultExceptionHandler returns true the exception is
									// rethrown; otherwise a short or malformed key blob becomes an
									// Invalid packet rejection. The same pattern guards each
									// parsing step below.
									if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
									{
										throw;
									}
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.3");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							else
							{
								if ((algorithm == 15) || (algorithm == 16))
								{
									// certKey is declared outside this branch, so it lives on
									// after it and is freed only in the outer finally; a failed
									// load is treated as a malformed packet.
									certKey = new SBSSHKeyStorage.TElSSHKey();
									if (!certKey.LoadPublicKeyFromWire(PubKeyStr, (PubKeyStr != null ? PubKeyStr.Length : 0)))
									{
										if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
										{
											SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ParseKexDHGexReply", "Failed to load an OpenSSH certificate");
										}
										DoError(6);
										CloseByError("Invalid packet");
										result = false;
										return result;
									}
								}
								else
								{
									// Algorithm 3 reads the host key from the certificate in
									// CertBody instead of PubKeyStr.
									cert = new SBX509.TElX509Certificate(null);
									try
									{
										cert.LoadFromBuffer(CertBody);
										// The certificate's public key algorithm must be 0. The
										// exception thrown here is caught by the catch below, so
										// the mismatch frees the certificate and becomes Invalid
										// packet unless DefaultExceptionHandler asks for a
										// rethrow.
										if (cert.PublicKeyAlgorithm != 0)
										{
											throw new SBSSHCommon.
												EElSSHSilentException("Certificate algorithm " +
												"does not match the negotiated one");
										}
										// The first GetRSAParams call, with zero lengths, only
										// reports the sizes needed. Zero or negative sizes are
										// rejected; otherwise the buffers are sized and the call
										// repeated to fill them.
										modulusLen = 0;
										exponentLen = 0;
										cert.GetRSAParams(ref rsaModulus, ref modulusLen, ref rsaExponent, ref exponentLen);
										if (modulusLen <= 0 || exponentLen <= 0)
										{
											if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
											{
												SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.10");
											}
											DoError(6);
											CloseByError("Invalid packet");
											result = false;
											return result;
										}
										SBUtils.__Global.SetLength(ref rsaModulus, modulusLen);
										SBUtils.__Global.SetLength(ref rsaExponent, exponentLen);
										cert.GetRSAParams(ref rsaModulus, ref modulusLen, ref rsaExponent, ref exponentLen);
										// Trims each buffer to the length the second call
										// reported, in case it is shorter than the first estimate.
										SBUtils.__Global.SetLength(ref rsaModulus, modulusLen);
										SBUtils.__Global.SetLength(ref rsaExponent, exponentLen);
									}
									catch (Exception ex)
									{
										if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
										{
											throw;
										}
										// The certificate is freed before reporting, since this
										// return skips the code below that would otherwise free
										// it.
										tmp = cert;
										SBUtils.__Global.FreeAndNil(ref tmp);
										cert = (SBX509.TElX509Certificate)tmp;
										if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
										{
											SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.4");
										}
										DoError(6);
										CloseByError("Invalid packet");
										result = false;
										return result;
									}
								}
							}
							// The key is built from exactly one source: the certificate, the
							// OpenSSH certificate key, or the parsed exponent and modulus.
							key = new SBSSHKeyStorage.TElSSHKey();
							try
							{
								if (cert != null)
								{
									// Import copies what the key needs, so the certificate is
									// freed at once and cert is null again.
									key.Import(cert);
									tmp = cert;
									SBUtils.__Global.FreeAndNil(ref tmp);
									cert = (SBX509.TElX509Certificate)tmp;
								}
								if (certKey != null)
								{
									// After Copy, modulus and exponent are taken from the copied
									// key so the RSA verification below uses the certificate's key
									// values.
									certKey.Copy(ref key);
									rsaModulus = SBBufferUtils.__Global.CloneArray(key.RSAPublicModulus);
									rsaExponent = SBBufferUtils.__Global.CloneArray(key.RSAPublicExponent);
								}
								else
								{
									key.Algorithm = 0;
									key.RSAPublicExponent = rsaExponent;
									key.RSAPublicModulus = rsaModulus;
								}
								// keyValid starts true and DoKeyValidate may clear it to reject
								// the host key. The key object is freed in the finally right after
								// the call.
								keyValid = true;
								DoKeyValidate(key, ref keyValid);
							}
							finally
							{
								tmp = key;
								SBUtils.__Global.FreeAndNil(ref tmp);
								key = (SBSSHKeyStorage.TElSSHKey)tmp;
							}
							// key validation and result checking
							if (!keyValid)
							{
								// Code 109 marks a host key refused by DoKeyValidate, as opposed
								// to code 6 for malformed data or a failed signature.
								DoError(109);
								CloseByError("Host key not verifiable");
								result = false;
								return result;
							}
							try
							{
								// The signature blob holds a length-prefixed algorithm name
								// followed by a length-prefixed signature, so the second read
								// starts at 4 + name length.
								sigAlgName = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
								sigBlob = SBSSHUtils.__Global.ReadBuffer(Signature, 4 + (sigAlgName != null ? sigAlgName.Length : 0), Signature != null ? Signature.Length : 0);
							}
							catch (Exception ex)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
								{
									throw;
								}
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.5");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							// The signature name is checked only when ServerHostKeyAlgorithm is 1
							// (one of the three plain RSA names) or 2 (the X.509 RSA name); other
							// values such as 39, 40 or 46 to 48 skip this check.
							if (((FSSH2Params.ServerHostKeyAlgorithm == 1) && 
								!SBBufferUtils.__Global.CompareContent(sigAlgName, SBSSHConstants.__Global.SSH_RSA_ID) && 
									!SBBufferUtils.__Global.CompareContent(sigAlgName, SBSSHConstants.__Global.SSH_RSA_SHA256_ID) && 
										!SBBufferUtils.__Global.CompareContent(sigAlgName, SBSSHConstants.__Global.SSH_RSA_SHA512_ID)) || 
											((FSSH2Params.ServerHostKeyAlgorithm == 2) && 
												!SBBufferUtils.__Global.CompareContent(sigAlgName, SBSSHConstants.__Global.SSH_X509_SIGN_RSA_ID)))
							{
								DoError(103);
								CloseByError("Key exchange failed");
								result = false;
								return result;
							}
							// keyValid is reused here to hold the outcome of the RSA verification.
							keyValid = true;
							try
							{
								// The nested finally blocks free the key material first and then
								// the crypto object, on both success and exception.
								rsaCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(FCryptoProviderManager, null);
								try
								{
									rsaKeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, null);
									try
									{
										rsaKeyMaterial.LoadPublic(rsaModulus, 0, rsaModulus != null ? rsaModulus.Length : 0, rsaExponent, 0, rsaExponent != null ? rsaExponent.Length : 0);
										rsaCrypto.KeyMaterial = rsaKeyMaterial;
										// The digest length passed to VerifyDetached follows
										// HashAlg the same way as the conversion at the top: 32,
										// 48, 64, or 20 for any other value.
										selector = HashAlg;
										switch (selector)
										{
											case 0x7104:
												keyValid = rsaCrypto.VerifyDetached(SBBufferUtils.__Global.DigestToByteArray256(digest256), 0, 32, sigBlob, 0, sigBlob != null ? sigBlob.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
												break;
											case 0x7105:
												keyValid = rsaCrypto.VerifyDetached(SBBufferUtils.__Global.DigestToByteArray384(digest384), 0, 48, sigBlob, 0, sigBlob != null ? sigBlob.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
												break;
											case 0x7106:
												keyValid = rsaCrypto.VerifyDetached(SBBufferUtils.__Global.DigestToByteArray512(digest512), 0, 64, sigBlob, 0, sigBlob != null ? sigBlob.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
												break;
											default:
												keyValid = rsaCrypto.VerifyDetached(SBBufferUtils.__Global.DigestToByteArray160(digest160), 0, 20, sigBlob, 0, sigBlob != null ? sigBlob.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
												break;
										}
									}
									finally
									{
										tmp = rsaKeyMaterial;
										SBUtils.__Global.FreeAndNil(ref tmp);
										rsaKeyMaterial = (SBPublicKeyCrypto.TElRSAKeyMaterial)tmp;
									}
								}
								finally
								{
									tmp = rsaCrypto;
									SBUtils.__Global.FreeAndNil(ref tmp);
									rsaCrypto = (SBPublicKeyCrypto.TElRSAPublicKeyCrypto)tmp;
								}
							}
							catch (Exception ex)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
								{
									throw;
								}
								// Any exception during RSA verification that is not rethrown
								// counts as a failed signature and is reported as Invalid packet
								// below.
								keyValid = false;
							}
							// verify signature
							if (!keyValid)
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.7");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							break;
						case 2:
						case 4:
							// Algorithm 2 reads p, q, g and y from PubKeyStr; algorithm 4 reads
							// them from the X.509 certificate in CertBody.
							if (algorithm == 2)
							{
								try
								{
									tempBuf = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 0, PubKeyStr != null ? PubKeyStr.Length : 0);
									// 3 + name length + 1 is the same as 4 + name length: the
									// first field after the name. Each later offset adds 4 plus
									// the previous field's length.
									keyPart1 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1, PubKeyStr != null ? PubKeyStr.Length : 0);
									keyPart2 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1 + 4 + (keyPart1 != null ? keyPart1.Length : 0), PubKeyStr != null ? PubKeyStr.Length : 0);
									keyPart3 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1 + 4 + (keyPart1 != null ? keyPart1.Length : 0) + 4 + (keyPart2 != null ? keyPart2.Length : 0), PubKeyStr != null ? PubKeyStr.Length : 0);
									keyPart4 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1 + 4 + (keyPart1 != null ? keyPart1.Length : 0) + 4 + (keyPart2 != null ? keyPart2.Length : 0) + 4 + (keyPart3 != null ? keyPart3.Length : 0), PubKeyStr != null ? PubKeyStr.Length : 0);
									SBUtils.__Global.ReleaseArray(ref tempBuf);
								}
								catch (Exception ex)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
									{
										throw;
									}
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.9");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							else if (algorithm == 4)
							{
								// The certificate's public key algorithm must be 4; a mismatch is
								// thrown and handled by the catch below like the RSA case.
								cert = new SBX509.TElX509Certificate(null);
								try
								{
									cert.LoadFromBuffer(CertBody);
									if (cert.PublicKeyAlgorithm != 4)
									{
										throw new SBSSHCommon.
											EElSSHSilentException("Certificate algorithm does " +
											"not match the negotiated one");
									}
									pLen = 0;
									qLen = 0;
									gLen = 0;
									yLen = 0;
									// Same two-call pattern as GetRSAParams: sizes first, reject
									// any non-positive size, then fill the buffers and trim them
									// to the reported lengths.
									cert.GetDSSParams(ref keyPart1, ref pLen, ref keyPart2, ref qLen, ref keyPart3, ref gLen, 
										ref keyPart4, ref yLen);
									if (pLen <= 0 || qLen <= 0 || gLen <= 0 || yLen <= 0)
									{
										tmp = cert;
										SBUtils.__Global.FreeAndNil(ref tmp);
										cert = (SBX509.TElX509Certificate)tmp;
										if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
										{
											SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.10");
										}
										DoError(6);
										CloseByError("Invalid packet");
										result = false;
										return result;
									}
									SBUtils.__Global.SetLength(ref keyPart1, pLen);
									SBUtils.__Global.SetLength(ref keyPart2, qLen);
									SBUtils.__Global.SetLength(ref keyPart3, gLen);
									SBUtils.__Global.SetLength(ref keyPart4, yLen);
									cert.GetDSSParams(ref keyPart1, ref pLen, ref keyPart2, ref qLen, ref keyPart3, ref gLen, 
										ref keyPart4, ref yLen);
									SBUtils.__Global.SetLength(ref keyPart1, pLen);
									SBUtils.__Global.SetLength(ref keyPart2, qLen);
									SBUtils.__Global.SetLength(ref keyPart3, gLen);
									SBUtils.__Global.SetLength(ref keyPart4, yLen);
								}
								catch (Exception ex)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
									{
										throw;
									}
									tmp = cert;
									SBUtils.__Global.FreeAndNil(ref tmp);
									cert = (SBX509.TElX509Certificate)tmp;
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.10");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							key = new SBSSHKeyStorage.TElSSHKey();
							try
							{
								if (cert != null)
								{
									key.Import(cert);
									tmp = cert;
									SBUtils.__Global.FreeAndNil(ref tmp);
									cert = (SBX509.TElX509Certificate)tmp;
								}
								// These assignments run for both DSS sources; after a certificate
								// import they set the key's DSS fields from the values
								// GetDSSParams returned.
								key.Algorithm = 1;
								key.DSSP = keyPart1;
								key.DSSQ = keyPart2;
								key.DSSG = keyPart3;
								key.DSSY = keyPart4;
								keyValid = true;
								DoKeyValidate(key, ref keyValid);
							}
							finally
							{
								tmp = key;
								SBUtils.__Global.FreeAndNil(ref tmp);
								key = (SBSSHKeyStorage.TElSSHKey)tmp;
							}
							// key validation and result checking
							if (!keyValid)
							{
								DoError(109);
								CloseByError("Host key not verifiable");
								result = false;
								return result;
							}
							// Four signature layouts are accepted, each with r and s as the last
							// 40 bytes: total length 55 with offset 15, 63 with offset 23, a bare
							// 40-byte value with offset 0, and 81 with offset 41. Any other shape
							// is rejected.
							if (SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.SSHKEY_PREFIX_DSS, 
								Signature) && (Signature != null ? Signature.Length == 55 : false))
							{
								sigOffset = 15;
							}
							else if (SBBufferUtils.__Global.ArrayStartsWith(SBUtils.__Global.BytesOfString(
								"\u0000\u0000\u0000\u000fx509v3-sign-dss"), Signature) && 
									(Signature != null ? Signature.Length == 63 : false))
							{
								sigOffset = 23;
							}
							else if ((Signature != null ? Signature.Length == 40 : false))
							{
								sigOffset = 0;
							}
							else if (SBBufferUtils.__Global.ArrayStartsWith(SBUtils.__Global.BytesOfString(
								"\u0000\u0000\u0000\fpgp-sign-dss"), Signature) && 
									(Signature != null ? Signature.Length == 81 : false))
							{
								sigOffset = 41;
							}
							else
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.12");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							// DSS verification takes the digest as a byte array, so the struct
							// chosen at the top is copied into a buffer of 32, 48, 64 or 20 bytes.
							selector = HashAlg;
							switch (selector)
							{
								case 0x7104:
									SBUtils.__Global.SetLength(ref digest, 32);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray256(digest256)
										, 0, digest, 0, 32);
									break;
								case 0x7105:
									SBUtils.__Global.SetLength(ref digest, 48);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray384(digest384), 
										0, digest, 0, 48);
									break;
								case 0x7106:
									SBUtils.__Global.SetLength(ref digest, 64);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray512(digest512), 
										0, digest, 0, 64);
									break;
								default:
									SBUtils.__Global.SetLength(ref digest, 20);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray160(digest160)
										, 0, digest, 0, 20);
									break;
							}
							// r and s are fixed 20-byte values at sigOffset and sigOffset + 20;
							// for the 63-byte layout they cover bytes 23 to 42 and 43 to 62.
							SBUtils.__Global.SetLength(ref sigR, 20);
							SBUtils.__Global.SetLength(ref sigS, 20);
							SBBufferUtils.__Global.SBMove(Signature, 0 + sigOffset, sigR, 0, 20);
							SBBufferUtils.__Global.SBMove(Signature, 0 + sigOffset + 20, sigS, 0, 20);
							if (!SSH2ValidateDSS(digest, keyPart1, keyPart2, keyPart3, keyPart4, sigR, sigS))
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.13");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							break;
						case 5:
						case 17:
						case 18:
						case 19:
						case 20:
						case 21:
						case 22:
							// Algorithm 5 parses the curve name and encoded point from PubKeyStr;
							// codes 17 to 22 load an OpenSSH ECDSA certificate into certKey.
							if (algorithm == 5)
							{
								try
								{
									tempBuf = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 0, PubKeyStr != null ? PubKeyStr.Length : 0);
									// keyPart1 receives the curve name and keyPart2 the encoded
									// point, read with the same length-prefixed offsets as the DSS
									// fields.
									keyPart1 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1, PubKeyStr != null ? PubKeyStr.Length : 0);
									keyPart2 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1 + 4 + (keyPart1 != null ? keyPart1.Length : 0), PubKeyStr != null ? PubKeyStr.Length : 0);
									SBUtils.__Global.ReleaseArray(ref tempBuf);
								}
								catch (Exception ex)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
									{
										throw;
									}
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.9");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							else
							{
								certKey = new SBSSHKeyStorage.TElSSHKey();
								if (!certKey.LoadPublicKeyFromWire(PubKeyStr, PubKeyStr != null ? PubKeyStr.Length : 0))
								{
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Failed to load an OpenSSH ECDSA certificate");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							// Only wire keys need a curve lookup: the name is compared with
							// entries 0 to 13 of SSH2CurveIdentifierStrings and the matching index
							// becomes curveId. An unknown name is rejected.
							if (certKey == null)
							{
								curveId = -1;
								curveName = SBUtils.__Global.StringOfBytes(keyPart1);
								for (index = 0; index <= 13; index++)
								{
									if (SBStrUtils.__Global.CompareStr(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[index], curveName) == 0)
									{
										curveId = index;
										break;
									}
								}
								if (curveId == -1)
								{
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							key = new SBSSHKeyStorage.TElSSHKey();
							try
							{
								if (certKey != null)
								{
									certKey.Copy(ref key);
									// For certificate keys, the coordinates and curve id come from
									// the copied key, so SSH2ValidateECDSA below gets them the
									// same way for both sources.
									eccX = SBBufferUtils.__Global.CloneArray(key.ECCQX);
									keyPart4 = SBBufferUtils.__Global.CloneArray(key.ECCQY);
									curveId = key.CurveID;
								}
								else
								{
									key.Algorithm = 2;
									key.CurveID = curveId;
									// The point's first byte must be 4; any other leading byte is
									// rejected as Invalid packet.
									if (keyPart2[0] != 4)
									{
										DoError(6);
										CloseByError("Invalid packet");
										result = false;
										return result;
									}
									// After the leading byte the rest splits evenly into X and Y.
									// A 65-byte point gives (65 - 1) >> 1 = 32, so X is bytes 1 to
									// 32 and Y bytes 33 to 64.
									coordLen = (keyPart2 != null ? keyPart2.Length : 0) - 1 >> 1;
									SBUtils.__Global.SetLength(ref eccX, coordLen);
									SBUtils.__Global.SetLength(ref keyPart4, coordLen);
									SBBufferUtils.__Global.SBMove(keyPart2, 1, eccX, 0, coordLen);
									SBBufferUtils.__Global.SBMove(keyPart2, 1 + coordLen, keyPart4, 0, coordLen);
									key.ECCQX = eccX;
									key.ECCQY = keyPart4;
								}
								keyValid = true;
								DoKeyValidate(key, ref keyValid);
							}
							finally
							{
								tmp = key;
								SBUtils.__Global.FreeAndNil(ref tmp);
								key = (SBSSHKeyStorage.TElSSHKey)tmp;
							}
							// key validation and result checking
							if (!keyValid)
							{
								DoError(109);
								CloseByError("Host key not verifiable");
								result = false;
								return result;
							}
							// The signature must start with one of the two ECDSA prefixes; the
							// prefix decides the offset used below.
							if (!SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA, 
								Signature) && !SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.
									SSHKEY_PREFIX_ECDSA_CURVE25519, Signature))
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.12");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							selector = HashAlg;
							switch (selector)
							{
								case 0x7104:
									SBUtils.__Global.SetLength(ref digest, 32);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray256(digest256)
										, 0, digest, 0, 32);
									break;
								case 0x7105:
									SBUtils.__Global.SetLength(ref digest, 48);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray384(digest384), 
										0, digest, 0, 48);
									break;
								case 0x7106:
									SBUtils.__Global.SetLength(ref digest, 64);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray512(digest512), 
										0, digest, 0, 64);
									break;
								default:
									SBUtils.__Global.SetLength(ref digest, 20);
									SBBufferUtils.__Global.SBMove(SBBufferUtils.__Global.DigestToByteArray160(digest160)
										, 0, digest, 0, 20);
									break;
							}
							// The CURVE25519 prefix puts the inner blob at offset 25, the plain
							// ECDSA prefix at 23.
							if (SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.
								SSHKEY_PREFIX_ECDSA_CURVE25519, Signature))
							{
								sigOffset = 25;
							}
							else
							{
								sigOffset = 23;
							}
							// The inner blob holds r and then s, each length-prefixed, so s starts
							// at 4 + r length. These reads are not inside a catch, so an exception
							// here leaves the method through the outer finally.
							tempBuf = SBSSHUtils.__Global.ReadBuffer(Signature, sigOffset, Signature != null ? Signature.Length : 0);
							sigR = SBSSHUtils.__Global.ReadBuffer(tempBuf, 0, tempBuf != null ? tempBuf.Length : 0);
							sigS = SBSSHUtils.__Global.ReadBuffer(tempBuf, 0 + (sigR != null ? sigR.Length : 0) + 4, tempBuf != null ? tempBuf.Length : 0);
							SBUtils.__Global.ReleaseArray(ref tempBuf);
							if (!SSH2ValidateECDSA(digest, eccX, keyPart4, curveId, sigR, sigS))
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.13");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							break;
						case 6:
						case 7:
						case 8:
						case 9:
							// Both storages are filled by KeyBlob2Key from CertBody and freed in
							// the finally below, OCSP responses first.
							certStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
							ocspStorage = new SBOCSPStorage.TElOCSPResponseStorage();
							try
							{
								key = KeyBlob2Key(CertBody, certStorage, ocspStorage);
								try
								{
									keyValid = true;
									DoKeyValidate(key, ref keyValid);
									certValid = true;
									DoCertificateValidate(certStorage, ocspStorage, ref certValid);
									// The host key is refused if no certificate was stored or
									// either validation event cleared its flag. Returning here
									// runs the inner finally to free the key and then the outer
									// one to free the storages.
									if (certStorage.Count == 0 || !keyValid || !certValid)
									{
										DoError(109);
										CloseByError("Host key not verifiable");
										result = false;
										return result;
									}
								}
								finally
								{
									tmp = key;
									SBUtils.__Global.FreeAndNil(ref tmp);
									key = (SBSSHKeyStorage.TElSSHKey)tmp;
								}
								try
								{
									sigAlgName = SBSSHUtils.__Global.ReadBuffer(Signature, 0, Signature != null ? Signature.Length : 0);
									sigBlob = SBSSHUtils.__Global.ReadBuffer(Signature, 4 + (sigAlgName != null ? sigAlgName.Length : 0), Signature != null ? Signature.Length : 0);
								}
								catch (Exception ex)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
									{
										throw;
									}
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.14");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
								// The signature name must fit the negotiated value: 21 needs the
								// RSA name, 22 the DSS name, 23 the RSA2048 name. For 24 to 36
								// only the leading bytes are compared, up to the length of the
								// ECDSA SHA2 name.
								if (((FSSH2Params.ServerHostKeyAlgorithm == 21) && 
									!SBBufferUtils.__Global.CompareContent(sigAlgName, SBSSHConstants.__Global.SSH_RSA_ID)) || 
										((FSSH2Params.ServerHostKeyAlgorithm == 22) && 
											!SBBufferUtils.__Global.CompareContent(sigAlgName, SBSSHConstants.__Global.SSH_DSS_ID)) || 
												((FSSH2Params.ServerHostKeyAlgorithm == 23) && 
													!SBBufferUtils.__Global.CompareContent(sigAlgName, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID)) || 
														((FSSH2Params.ServerHostKeyAlgorithm >= 24) && (FSSH2Params.ServerHostKeyAlgorithm <= 36) && 
															!SBBufferUtils.__Global.CompareMem(sigAlgName, 0, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID, 
																0, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID != null ? SBSSHConstants.__Global.
																	SSH_X509V3_ECDSA_SHA2_ID.Length : 0)))
								{
									DoError(103);
									CloseByError("Key exchange failed");
									result = false;
									return result;
								}
								// Verification uses the first stored certificate, which the Count
								// check above guarantees exists, together with the raw HashBuf.
								if (!SSH2ValidateSignature(PubKeyStr, sigBlob, HashBuf, certStorage[0]))
								{
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.15");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							finally
							{
								tmp = ocspStorage;
								SBUtils.__Global.FreeAndNil(ref tmp);
								ocspStorage = (SBOCSPStorage.TElOCSPResponseStorage)tmp;
								tmp = certStorage;
								SBUtils.__Global.FreeAndNil(ref tmp);
								certStorage = (SBCustomCertStorage.TElCustomCertStorage)tmp;
							}
							break;
						case 10:
						case 11:
						case 23:
						case 24:
						case 25:
							// Codes 23 to 25 load an OpenSSH EdDSA certificate; 10 and 11 read the
							// raw public key from PubKeyStr.
							if ((algorithm >= 23) && (algorithm <= 25))
							{
								certKey = new SBSSHKeyStorage.TElSSHKey();
								if (!certKey.LoadPublicKeyFromWire(PubKeyStr, PubKeyStr != null ? PubKeyStr.Length : 0))
								{
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "SSH2ValidateKex", "Failed to load an OpenSSH EdDSA certificate");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
							}
							else
							{
								try
								{
									// Only the single field after the algorithm name is read; it
									// becomes the public key bytes.
									tempBuf = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 0, PubKeyStr != null ? PubKeyStr.Length : 0);
									keyPart1 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1, PubKeyStr != null ? PubKeyStr.Length : 0);
									SBUtils.__Global.ReleaseArray(ref tempBuf);
								}
								catch (Exception ex)
								{
									if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
									{
										throw;
									}
									if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
									{
										SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.16");
									}
									DoError(6);
									CloseByError("Invalid packet");
									result = false;
									return result;
								}
								// Algorithm 10 sets curveId 12 and algorithm 11 sets 13; the value
								// goes both to the key's CurveID and to SSH2ValidateEdDSA.
								if (algorithm == 10)
								{
									curveId = 12;
								}
								else
								{
									curveId = 13;
								}
							}
							key = new SBSSHKeyStorage.TElSSHKey();
							try
							{
								if (certKey != null)
								{
									certKey.Copy(ref key);
									// For certificate keys the public key bytes and curve id come
									// from the copied key and replace anything set earlier.
									keyPart1 = SBBufferUtils.__Global.CloneArray(key.EdPublic);
									curveId = key.CurveID;
								}
								else
								{
									key.Algorithm = 3;
									key.CurveID = curveId;
									key.EdPublic = keyPart1;
								}
								keyValid = true;
								DoKeyValidate(key, ref keyValid);
							}
							finally
							{
								tmp = key;
								SBUtils.__Global.FreeAndNil(ref tmp);
								key = (SBSSHKeyStorage.TElSSHKey)tmp;
							}
							// key validation and result checking
							if (!keyValid)
							{
								DoError(109);
								CloseByError("Host key not verifiable");
								result = false;
								return result;
							}
							// The signature prefix decides where the length-prefixed signature
							// starts: offset 15 after the ED25519 prefix, 13 after the ED448
							// prefix.
							if (SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.SSHKEY_PREFIX_ED25519, 
								Signature))
							{
								sigOffset = 15;
							}
							else if (SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.SSHKEY_PREFIX_ED448, 
								Signature))
							{
								sigOffset = 13;
							}
							else
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.17");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							// Unlike the RSA, DSS and ECDSA branches, EdDSA verifies over a copy
							// of the whole HashBuf, not the fixed-size digest chosen at the top.
							digest = SBBufferUtils.__Global.CloneArray(HashBuf);
							sigS = SBSSHUtils.__Global.ReadBuffer(Signature, sigOffset, Signature != null ? Signature.Length : 0);
							if (!SSH2ValidateEdDSA(digest, curveId, keyPart1, sigS))
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.18");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							break;
						case 12:
						case 13:
						case 14:
							// ML-DSA keys come only from the wire: the single field after the
							// algorithm name holds the public key bytes.
							try
							{
								tempBuf = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 0, PubKeyStr != null ? PubKeyStr.Length : 0);
								keyPart1 = SBSSHUtils.__Global.ReadBuffer(PubKeyStr, 3 + (tempBuf != null ? tempBuf.Length : 0) + 1, PubKeyStr != null ? PubKeyStr.Length : 0);
								SBUtils.__Global.ReleaseArray(ref tempBuf);
							}
							catch (Exception ex)
							{
								if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
								{
									throw;
								}
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.16");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							// The code picks the parameter set: 44 for code 12, 65 for code 13,
							// and 87 for code 14. It is stored in MLParamSet and passed to
							// SSH2ValidateMLDSA.
							if (algorithm == 12)
							{
								curveId = 44;
							}
							else if (algorithm == 13)
							{
								curveId = 65;
							}
							else
							{
								curveId = 87;
							}
							key = new SBSSHKeyStorage.TElSSHKey();
							try
							{
								key.Algorithm = 4;
								key.MLParamSet = curveId;
								// The EdPublic field also carries the ML-DSA public key bytes,
								// together with Algorithm 4 and the parameter set.
								key.EdPublic = keyPart1;
								keyValid = true;
								DoKeyValidate(key, ref keyValid);
							}
							finally
							{
								tmp = key;
								SBUtils.__Global.FreeAndNil(ref tmp);
								key = (SBSSHKeyStorage.TElSSHKey)tmp;
							}
							// key validation and result checking
							if (!keyValid)
							{
								DoError(109);
								CloseByError("Host key not verifiable");
								result = false;
								return result;
							}
							// This prefix test is applied to PubKeyStr, not to Signature; the key
							// blob must start with one of the three ML-DSA prefixes.
							if (!SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.
								SSHKEY_PREFIX_MLDSA_44, PubKeyStr) && !SBBufferUtils.__Global.ArrayStartsWith(
									SBSSHConstants.__Global.SSHKEY_PREFIX_MLDSA_65, PubKeyStr) && 
									!SBBufferUtils.__Global.ArrayStartsWith(SBSSHConstants.__Global.
										SSHKEY_PREFIX_MLDSA_87, PubKeyStr))
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.22");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							// The signature is read as a length-prefixed field at fixed offset 16,
							// and verification again uses a copy of the whole HashBuf.
							sigOffset = 16;
							digest = SBBufferUtils.__Global.CloneArray(HashBuf);
							sigS = SBSSHUtils.__Global.ReadBuffer(Signature, sigOffset, Signature != null ? Signature.Length : 0);
							if (!SSH2ValidateMLDSA(digest, curveId, keyPart1, sigS))
							{
								if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SSH", "SBSSHClient", "TElSSHClient", "ValidateKex", "Invalid packet, p.18");
								}
								DoError(6);
								CloseByError("Invalid packet");
								result = false;
								return result;
							}
							break;
						// Reached when a handler claimed FHostAlg with a code this switch does not
						// handle and no handler verified the signature.
						default:
							DoError(6);
							CloseByError("Invalid packet");
							result = false;
							return result;
					}
				}
			}
			finally
			{
				// Runs on every exit, including the early returns and rethrown exceptions: the
				// certificate key is freed and each working buffer and the handler message are
				// released.
				tmp = certKey;
				SBUtils.__Global.FreeAndNil(ref tmp);
				certKey = (SBSSHKeyStorage.TElSSHKey)tmp;
				SBUtils.__Global.ReleaseString(ref errorMessage);
				SBUtils.__Global.ReleaseArray(ref rsaExponent);
				SBUtils.__Global.ReleaseArray(ref rsaModulus);
				SBUtils.__Global.ReleaseArray(ref sigAlgName);
				SBUtils.__Global.ReleaseArray(ref sigBlob);
				SBUtils.__Global.ReleaseArray(ref tempBuf);
				SBUtils.__Global.ReleaseArray(ref digest);
				SBUtils.__Global.ReleaseArray(ref keyPart1);
				SBUtils.__Global.ReleaseArray(ref keyPart2);
				SBUtils.__Global.ReleaseArray(ref keyPart3);
				SBUtils.__Global.ReleaseArray(ref eccX);
				SBUtils.__Global.ReleaseArray(ref keyPart4);
				SBUtils.__Global.ReleaseArray(ref sigR);
				SBUtils.__Global.ReleaseArray(ref sigS);
			}
			// Reached only after the switch or the handler path finished without rejection, so
			// result is still true here.
			return result;
		}

#pragma warning restore CS3001

#pragma warning restore CS3002

#pragma warning restore CS3003
#pragma warning restore CS0114
	}
}
