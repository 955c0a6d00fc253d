/*
 * Loads certificates and private keys into this certificate object from byte buffers in PEM,
 * PFX/PKCS#12, SPC/PKCS#7, MS key blob, PVK and PKCS#8 form, and picks a loader from a detected
 * format code. Most loaders first turn the input into DER or raw key bytes, by PEM or Base64
 * decoding or by opening a container, and then pass the result to the shared LoadFromBuffer or
 * LoadKeyFromBuffer overloads. Most loaders report failure as a numeric result code rather than by
 * throwing. Caught exceptions go to DefaultExceptionHandler, which decides whether they are
 * rethrown or turned into a code. Several variable-length outputs are sized by calling a routine
 * twice: once to learn the length, then again into a buffer of that size.
 */
namespace SBX509 {
	using System;

	using SBCustomCertStorage;
	using SBX509Ext;
	using SBPKCS8;
	using SBPublicKeyCrypto;
	using SBPKCS7;
	using SBPKCS12;
	using SBRC4;
	using SBBaseClasses;
	public partial class TElX509Certificate : TSBControlBase {
		/// <summary>
		/// Cuts the first PEM block out of the slice and decodes it with PassPhrase. The block runs
		/// from the begin line through the five dashes that close the end line. The result stays
		/// 7425 when no complete block is found and 7427 when Count is zero.
		/// </summary>
		public int LoadKeyFromBufferPEM(byte[] Buffer, int StartIndex, int Count, string PassPhrase) {
			TElX509Certificate info = this;
			int beginPos;
			int endPos;
			int keyLength;
			byte[] pemBlock;
			byte[] keyData;
			string header;
			int result;
			if (Count == 0) {
				result = 7427;
			} else {
				result = 7425;
				pemBlock = SBUtils.__Global.EmptyArray();
				keyData = SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Count);
				beginPos = SBStrUtils.__Global.SBPos(SBConstants.__Global.BeginLineByteArray, keyData, 0);
				// The end line is searched first in its LF form and then in its CR form, so files
				// with either line ending are accepted.
				endPos = SBStrUtils.__Global.SBPos(SBConstants.__Global.LFEndLineByteArray, keyData, 0);
				if (endPos < 0) {
					endPos = SBStrUtils.__Global.SBPos(SBConstants.__Global.CREndLineByteArray, keyData, 0);
				}
				if (beginPos >= 0 && endPos >= 0) {
					// Searches for the five dashes past the start of the end line, so the match is
					// the dashes that close the end line and not the ones that open it.
					endPos = SBStrUtils.__Global.SBPos(SBConstants.__Global.FiveDashesByteArray, keyData, endPos + SBUtils.__Global.ConstLength(SBConstants.__Global.LFEndLineByteArray));
					if (endPos >= 0) {
						pemBlock = SBStrUtils.__Global.SBCopy(keyData, beginPos, (endPos + SBUtils.__Global.ConstLength(SBConstants.__Global.FiveDashesByteArray)) - beginPos);
						SBUtils.__Global.ReleaseArray(ref keyData);
						int pemLength;
						if (pemBlock != null) {
							pemLength = pemBlock.Length;
						} else {
							pemLength = 0;
						}
						if (pemLength != 0) {
							keyLength = Count;
							// Count is an upper bound for the decoded size, because PEM decoding
							// only shrinks its input. Decode then lowers keyLength to the real
							// length.
							SBUtils.__Global.SetLength(ref keyData, keyLength);
							header = SBStrUtils.__Global.EmptyString;
							result = SBPEM.__Global.Decode(pemBlock, ref keyData, PassPhrase, ref keyLength, ref header);
							if (result == 0) {
								SBUtils.__Global.SetLength(ref keyData, keyLength);
								// Nothing is loaded when no key material object exists or the
								// decoded key is empty. In that case the method still returns 0.
								if (SBUtils.__Global.IsAlive(FKeyMaterial) && keyLength != 0) {
									FKeyMaterial.ClearSecret();
									try {
										// The passphrase is given to the concrete key material
										// type before LoadSecret, so the key can use it if it is
										// still encrypted. Types not listed here get no
										// passphrase.
										if (FKeyMaterial is TElRSAKeyMaterial) {
											(FKeyMaterial as TElRSAKeyMaterial).Passphrase = PassPhrase;
										} else if (FKeyMaterial is TElDSAKeyMaterial) {
											(FKeyMaterial as TElDSAKeyMaterial).Passphrase = PassPhrase;
										} else if (FKeyMaterial is TElECKeyMaterial) {
											(FKeyMaterial as TElECKeyMaterial).Passphrase = PassPhrase;
										} else if (FKeyMaterial is TElEdDSAKeyMaterial) {
											(FKeyMaterial as TElEdDSAKeyMaterial).Passphrase = PassPhrase;
										} else if (FKeyMaterial is TElMLDSAKeyMaterial) {
											(FKeyMaterial as TElMLDSAKeyMaterial).Passphrase = PassPhrase;
										} else if (FKeyMaterial is TElMLKEMKeyMaterial) {
											(FKeyMaterial as TElMLKEMKeyMaterial).Passphrase = PassPhrase;
										}

										FKeyMaterial.LoadSecret(keyData, 0, keyLength);
									} catch (Exception e) {
										// When the handler does not ask for a rethrow, a failure
										// in LoadSecret becomes result 7426.
										if (SBBaseClasses.__Global.DefaultExceptionHandler(e, info.InternalObjectID)) {
											throw;
										}

										result = 7426;
									}
								}

								SBUtils.__Global.ReleaseArray(ref keyData);
							}
						}
					}
				}
			}

			return result;
		}
		public int LoadFromBufferPFX(byte[] Buffer, string Password) {
			TElX509Certificate info = this;
			return info.LoadFromBufferPFX(Buffer, 0, (Buffer != null) ? Buffer.Length : 0, Password);
		}
		/// <summary>
		/// Opens the slice as a PKCS#12 message and picks one certificate from it. Its DER is
		/// loaded into this object, and its private key, if it has one, is loaded as well. A
		/// message that parses but holds no certificates throws EElCertificateError and does not
		/// return a code.
		/// </summary>
		public int LoadFromBufferPFX(byte[] Buffer, int StartIndex, int Count, string Password) {
			TElX509Certificate info = this;
			TElPKCS12Message pkcs12Message;
			byte[] keyData = null;
			int result;
			byte[] data = null;
			int foundIndex;
			int keyLength;
			TElCertificateLookup certificateLookup;
			object instance;
			SBUtils.__Global.SetLength(ref data, Count);
			SBBufferUtils.__Global.SBMove(Buffer, StartIndex, data, 0, Count);
			pkcs12Message = new TElPKCS12Message();
			TElX509Certificate certificate;
			int index;
			try {
				pkcs12Message.Password = Password;
				// The crypto provider manager is passed on so the container is decrypted with the
				// same providers this certificate uses.
				pkcs12Message.CryptoProviderManager = FCryptoProviderManager;
				result = pkcs12Message.LoadFromBuffer(data);
				if (result == 0) {
					if (pkcs12Message.Certificates.Count > 0) {
						// Selection order: the only certificate; otherwise the one named by the
						// first chain; otherwise the first one holding a private key; otherwise
						// the first one that issued none of the others; and finally the first one.
						if (pkcs12Message.Certificates.Count == 1) {
							certificate = pkcs12Message.Certificates[0];
						} else {
							certificate = null;
							if (pkcs12Message.Certificates.ChainCount > 0) {
								index = pkcs12Message.Certificates.get_Chains(0);
								if (index > -1) {
									certificate = pkcs12Message.Certificates[index];
								}
							}

							if (!SBUtils.__Global.IsAlive(certificate)) {
								for (index = 0; index < pkcs12Message.Certificates.Count; index++) {
									if (pkcs12Message.Certificates[index].PrivateKeyExists) {
										certificate = pkcs12Message.Certificates[index];
										break;
									}
								}
							}

							if (!SBUtils.__Global.IsAlive(certificate)) {
								certificateLookup = new TElCertificateLookup(null);
								try {
									certificateLookup.Criteria = 1;
									certificateLookup.Options = 3;
									for (index = 0; index < pkcs12Message.Certificates.Count; index++) {
										// With IssuerRDN set to this certificate's subject,
										// FindFirst returning -1 means no certificate in the set
										// names it as issuer, so it is treated as the end of a
										// chain. Example: in a set of root, intermediate and leaf,
										// only the leaf's subject is nobody's issuer.
										certificateLookup.IssuerRDN.Assign(pkcs12Message.Certificates[index].SubjectRDN);
										foundIndex = pkcs12Message.Certificates.FindFirst(certificateLookup);
										if (foundIndex == -1) {
											certificate = pkcs12Message.Certificates[index];
											result = 0;
											break;
										}
									}
								} finally {
									instance = certificateLookup;
									SBUtils.__Global.FreeAndNil(ref instance);
									certificateLookup = (TElCertificateLookup)instance;
								}
							}
						}

						if (!SBUtils.__Global.IsAlive(certificate)) {
							certificate = pkcs12Message.Certificates[0];
						}

						info.LoadFromBuffer(certificate.CertificateBinary);
						keyLength = 0;
						SBUtils.__Global.SetLength(ref keyData, 0);
						// The first call with an empty buffer only reports the key length. The
						// second call fills a buffer of that size. A length of 0 means the chosen
						// certificate has no key, and only the certificate is loaded.
						certificate.SaveKeyToBuffer(ref keyData, ref keyLength);
						if (keyLength > 0) {
							SBUtils.__Global.SetLength(ref keyData, keyLength);
							certificate.SaveKeyToBuffer(ref keyData, ref keyLength);
							info.LoadKeyFromBuffer(keyData);
							SBUtils.__Global.ReleaseArray(ref keyData);
						}
					} else {
						throw new EElCertificateError(20488, "No certificate found");
					}
				}
			} finally {
				// FreeAndNil takes a ref object, so the message is boxed into instance and the
				// nulled value is copied back.
				instance = pkcs12Message;
				SBUtils.__Global.FreeAndNil(ref instance);
				pkcs12Message = (TElPKCS12Message)instance;
			}

			return result;
		}
		public int LoadFromBufferSPC(byte[] Buffer) {
			TElX509Certificate info = this;
			return info.LoadFromBufferSPC(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
		}
		/// <summary>
		/// Reads a PKCS#7 signed-data structure given as raw DER, Base64, UTF-16 Base64 or PEM. It
		/// copies one certificate from it into this object: the leaf when there are several.
		/// </summary>
		public int LoadFromBufferSPC(byte[] Buffer, int StartIndex, int Count) {
			TElPKCS7Message pkcs7Message;
			byte[] source = null;
			byte[] data = null;
			int dataLength;
			int result;
			int foundIndex;
			TElCertificateLookup certificateLookup;
			int index;
			string header = null;
			object instance;
			dataLength = Count;
			// A partial slice is copied out. A whole buffer is cloned, so source never aliases the
			// caller's array and can be released in the finally block.
			if (StartIndex != 0 || Count < ((Buffer != null) ? Buffer.Length : 0)) {
				SBUtils.__Global.SetLength(ref source, Count);
				SBBufferUtils.__Global.SBMove(Buffer, StartIndex, source, 0, Count);
			} else {
				source = SBBufferUtils.__Global.CloneArray(Buffer);
			}
			// UTF-16 Base64 is tested before plain Base64. PEM is decoded with an empty
			// passphrase. Any other input is used as raw DER.
			if (SBPEM.__Global.IsBase64UnicodeSequence(source, 0, (source != null) ? source.Length : 0)) {
				SBUtils.__Global.SetLength(ref data, dataLength);
				SBEncoding.__Global.Base64UnicodeDecode(source, ref data, ref dataLength);
			} else {
				if (SBPEM.__Global.IsBase64Sequence(source, 0, (source != null) ? source.Length : 0)) {
					SBUtils.__Global.SetLength(ref data, dataLength);
					SBEncoding.__Global.Base64Decode(source, ref data, ref dataLength);
				} else if (SBPEM.__Global.IsPEMSequence(source)) {
					SBUtils.__Global.SetLength(ref data, dataLength);
					// A PEM decoding error is returned at once, before any PKCS#7 parsing.
					result = SBPEM.__Global.Decode(source, ref data, "", ref dataLength, ref header);
					if (result != 0) {
						return result;
					}
				} else {
					data = source;
				}
			}

			SBUtils.__Global.SetLength(ref data, dataLength);
			pkcs7Message = new TElPKCS7Message();
			try {
				result = pkcs7Message.LoadFromBuffer(data);
				// A successful parse is changed to 20488 until a certificate is actually copied.
				// So a message without certificates, or one where every certificate issued
				// another, returns 20488. Other parse errors pass through unchanged.
				if (result == 0) {
					result = 20488;
				}

				if (result == 20488 && SBUtils.__Global.IsAlive(pkcs7Message.SignedData.Certificates) && pkcs7Message.SignedData.Certificates.Count >= 1) {
					if (pkcs7Message.SignedData.Certificates.Count > 1) {
						certificateLookup = new TElCertificateLookup(null);
						try {
							certificateLookup.Criteria = 1;
							certificateLookup.Options = 3;
							for (index = 0; index < pkcs7Message.SignedData.Certificates.Count; index++) {
								certificateLookup.IssuerRDN.Assign(pkcs7Message.SignedData.Certificates[index].SubjectRDN);
								foundIndex = pkcs7Message.SignedData.Certificates.FindFirst(certificateLookup);
								if (foundIndex == -1) {
									// Clone writes the found certificate into this object. The
									// false argument is passed as given.
									pkcs7Message.SignedData.Certificates[index].Clone(this, false);
									result = 0;
									break;
								}
							}
						} finally {
							instance = certificateLookup;
							SBUtils.__Global.FreeAndNil(ref instance);
							certificateLookup = (TElCertificateLookup)instance;
						}
					} else {
						pkcs7Message.SignedData.Certificates[0].Clone(this, false);
						result = 0;
					}
				}
			} finally {
				instance = pkcs7Message;
				SBUtils.__Global.FreeAndNil(ref instance);
				pkcs7Message = (TElPKCS7Message)instance;
				SBUtils.__Global.ReleaseArray(ref data);
				SBUtils.__Global.ReleaseArray(ref source);
			}

			return result;
		}
		/// <summary>
		/// Detects the container format and sends the call to a loader: 1 to the DER loader, 2 to
		/// PEM, 3 to PFX and 4 to SPC. Unrecognised formats return 20489.
		/// </summary>
		public int LoadFromBufferAuto(byte[] Buffer, int StartIndex, int Count, string Password) {
			TElX509Certificate info = this;
			int format;
			int result = 20489;
			format = GetMetaClass().DetectCertFileFormat(Buffer, StartIndex, Count);
			if (format == 1) {
				try {
					info.LoadFromBuffer(Buffer, StartIndex, Count);
					result = 0;
				} catch (Exception e) {
					// A DER load reports errors by throwing. When the handler does not rethrow,
					// the exception becomes 20489 so that every branch returns a code.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, info.InternalObjectID)) {
						throw;
					}

					result = 20489;
				}
			} else if (format == 2) {
				result = info.LoadFromBufferPEM(Buffer, StartIndex, Count, Password);
			} else if (format == 3) {
				result = info.LoadFromBufferPFX(Buffer, StartIndex, Count, Password);
			} else if (format == 4) {
				result = info.LoadFromBufferSPC(Buffer, StartIndex, Count);
			}

			return result;
		}
		/// <summary>
		/// Detects the key format with the password available and sends the call to a loader: 1
		/// raw, 2 PEM, 3 PFX, 4 PVK, 5 NET and 6 PKCS#8. For 3 the whole PFX loader runs, so the
		/// certificate is replaced as well as the key.
		/// </summary>
		public int LoadKeyFromBufferAuto(byte[] Buffer, int StartIndex, int Count, string Password) {
			TElX509Certificate info = this;
			int format;
			int result = 20489;
			format = GetMetaClass().DetectKeyFileFormat(Buffer, StartIndex, Count, Password);
			if (format == 1) {
				try {
					info.LoadKeyFromBuffer(Buffer, StartIndex, Count);
					result = 0;
				} catch (Exception e) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(e, info.InternalObjectID)) {
						throw;
					}

					result = 20489;
				}
			} else if (format == 2) {
				result = info.LoadKeyFromBufferPEM(Buffer, StartIndex, Count, Password);
			} else if (format == 3) {
				result = info.LoadFromBufferPFX(Buffer, StartIndex, Count, Password);
			} else if (format == 4) {
				result = info.LoadKeyFromBufferPVK(Buffer, StartIndex, Count, Password);
			} else if (format == 5) {
				result = info.LoadKeyFromBufferNET(Buffer, StartIndex, Count, Password);
			} else if (format == 6) {
				result = info.LoadKeyFromBufferPKCS8(Buffer, StartIndex, Count, Password);
			}

			return result;
		}
		public int LoadKeyFromBufferMS(byte[] Buffer) {
			TElX509Certificate info = this;
			return info.LoadKeyFromBufferMS(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
		}
		/// <summary>
		/// Turns a MS key blob into the key form that LoadKeyFromBuffer takes. The blob is parsed
		/// twice: the first call, whose result is ignored, only sets keyLength, and the second
		/// fills the sized buffer.
		/// </summary>
		public int LoadKeyFromBufferMS(byte[] Buffer, int StartIndex, int Count) {
			TElX509Certificate info = this;
			int keyLength;
			int blobType;
			byte[] keyData = null;
			byte[] blob = null;
			SBUtils.__Global.SetLength(ref blob, Count);
			SBBufferUtils.__Global.SBMove(Buffer, StartIndex, blob, 0, Count);
			keyLength = 0;
			SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keyLength, out blobType);
			SBUtils.__Global.SetLength(ref keyData, keyLength);
			int result = SBMSKeyBlob.__Global.ParseMSKeyBlob(blob, ref keyData, ref keyLength, out blobType);
			// The buffer is trimmed again because the second parse may report a shorter length
			// than the first.
			SBUtils.__Global.SetLength(ref keyData, keyLength);
			if (result == 0) {
				info.LoadKeyFromBuffer(keyData);
			}

			SBUtils.__Global.ReleaseArray(ref keyData);
			return result;
		}
		public int LoadKeyFromBufferNET(byte[] Buffer, string Password) {
			TElX509Certificate info = this;
			return info.LoadKeyFromBufferNET(Buffer, 0, (Buffer != null) ? Buffer.Length : 0, Password);
		}
		public int LoadKeyFromBufferNET(byte[] Buffer, int StartIndex, int Count, string Password) {
			int result;
			result = -1;
			return result;
		}
		public int LoadKeyFromBufferPVK(byte[] Buffer, string Password) {
			TElX509Certificate info = this;
			return info.LoadKeyFromBufferPVK(Buffer, 0, (Buffer != null) ? Buffer.Length : 0, Password);
		}
		/// <summary>
		/// Parses a PVK file: a 24-byte header, an optional 16-byte salt, then a key blob whose
		/// first 8 bytes are never encrypted. When the header marks the key as encrypted and
		/// carries a salt, the rest of the blob is decrypted with RC4 using a key derived from
		/// Password. The result is then parsed as a MS key blob and loaded.
		/// </summary>
		public int LoadKeyFromBufferPVK(byte[] Buffer, int StartIndex, int Count, string Password) {
			TElX509Certificate info = this;
			TPVKHeader header;
			byte[] salt = null;
			byte[] rc4Key;
			TRC4Context rc4Context;
			int offset, remaining;
			byte[] source, keyBlob, parsedKey;
			int blobType, parsedLength;
			byte[] data;
			int dataLength;
			int result;
			rc4Context = default(TRC4Context);
			source = null;
			keyBlob = null;
			parsedKey = null;
			data = null;
			dataLength = Count;
			try {
				if (StartIndex != 0 || Count < ((Buffer != null) ? Buffer.Length : 0)) {
					SBUtils.__Global.SetLength(ref source, Count);
					SBBufferUtils.__Global.SBMove(Buffer, StartIndex, source, 0, Count);
				} else {
					source = SBBufferUtils.__Global.CloneArray(Buffer);
				}

				remaining = Count;
				if (SBPEM.__Global.IsBase64UnicodeSequence(source, 0, (source != null) ? source.Length : 0)) {
					SBUtils.__Global.SetLength(ref data, dataLength);
					SBEncoding.__Global.Base64UnicodeDecode(source, ref data, ref dataLength);
				} else {
					if (SBPEM.__Global.IsBase64Sequence(source, 0, (source != null) ? source.Length : 0)) {
						SBUtils.__Global.SetLength(ref data, dataLength);
						SBEncoding.__Global.Base64Decode(source, ref data, ref dataLength);
					} else {
						data = source;
					}
				}

				// When Base64 decoding produced new bytes, they are parsed by a recursive call on
				// the whole decoded array. Only undecoded input goes on to header parsing.
				SBUtils.__Global.SetLength(ref data, dataLength);
				if (data != source) {
					return info.LoadKeyFromBufferPVK(data, Password);
				}

				result = 20481;
				if (remaining < 24) {
					return result;
				}

				// The header is six 32-bit fields at offsets 0, 4, 8, 12, 16 and 20. Each field is
				// checked against the only values accepted below. Any mismatch returns 20481.
				header.magic = (uint)System.BitConverter.ToInt32(source, 0);
				header.reserved = (uint)System.BitConverter.ToInt32(source, 4);
				header.keytype = (uint)System.BitConverter.ToInt32(source, 8);
				header.encrypted = (uint)System.BitConverter.ToInt32(source, 12);
				header.saltlen = (uint)System.BitConverter.ToInt32(source, 16);
				header.keylen = (uint)System.BitConverter.ToInt32(source, 20);
				if (header.magic != 2964713758u || header.reserved != 0u || (header.keytype != 1u && header.keytype != 2u) || (header.encrypted != 0u && header.encrypted != 1u) || (header.saltlen != 0u && header.saltlen != 16u)) {
					return result;
				}

				// The slice must be exactly header, salt and key. Example: saltlen 16 and keylen
				// 596 require Count to be 636.
				if (remaining != (int)(24u + header.saltlen + header.keylen)) {
					return result;
				}

				SBUtils.__Global.SetLength(ref keyBlob, (int)header.keylen);
				if (header.keylen < 8u) {
					return result;
				}

				offset = 24 + (int)header.saltlen;
				remaining -= 24 + (int)header.saltlen;
				SBBufferUtils.__Global.SBMove(source, offset, keyBlob, 0, 8);
				offset += 8;
				remaining -= 8;
				// Decryption happens only when encrypted is 1 and saltlen is 16. An encrypted flag
				// without a salt falls through to the plain copy.
				if (header.encrypted == 1u && header.saltlen == 16u) {
					SBUtils.__Global.SetLength(ref salt, 16);
					SBBufferUtils.__Global.SBMove(source, 24, salt, 0, (salt != null) ? salt.Length : 0);
					if (remaining < 4) {
						return result;
					}

					// Two key derivations are tried, the false variant first and then the true
					// one. PVK_CheckKey decides which one fits by testing bytes at offset, and it
					// sets up rc4Context, which is passed by ref. Example: when neither derivation
					// passes the check, the method returns 20482.
					rc4Key = __Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), salt, false);
					if (!__Global.PVK_CheckKey(rc4Key, source, offset, ref keyBlob, 8, ref rc4Context)) {
						rc4Key = __Global.PVK_DeriveKey(SBUtils.__Global.BytesOfString(Password), salt, true);
						if (!__Global.PVK_CheckKey(rc4Key, source, offset, ref keyBlob, 8, ref rc4Context)) {
							result = 20482;
							return result;
						}
					}

					// The 4 bytes at offset are handled by PVK_CheckKey. The remaining ciphertext
					// is decrypted in place with the same context and placed in keyBlob from index
					// 12.
					offset += 4;
					remaining -= 4;
					SBUtils.__Global.SetLength(ref data, remaining);
					SBBufferUtils.__Global.SBMove(source, offset, data, 0, (data != null) ? data.Length : 0);
					SBRC4.__Global.Decrypt(ref rc4Context, data, ref data, (uint)remaining);
					SBBufferUtils.__Global.SBMove(data, 0, keyBlob, 12, remaining);
				} else {
					SBBufferUtils.__Global.SBMove(source, offset, keyBlob, 8, ((keyBlob != null) ? keyBlob.Length : 0) - 8);
				}

				parsedLength = 0;
				// The size query and fill pattern from LoadKeyFromBufferMS is used again here.
				SBMSKeyBlob.__Global.ParseMSKeyBlob(keyBlob, ref parsedKey, ref parsedLength, out blobType);
				SBUtils.__Global.SetLength(ref parsedKey, parsedLength);
				result = SBMSKeyBlob.__Global.ParseMSKeyBlob(keyBlob, ref parsedKey, ref parsedLength, out blobType);
				if (result != 0) {
					return result;
				}

				// With FCheckFormatOnly set, a blob that parses successfully is only validated and
				// not loaded.
				if (FCheckFormatOnly) {
					return result;
				}

				SBUtils.__Global.SetLength(ref parsedKey, parsedLength);
				info.LoadKeyFromBuffer(parsedKey);
				// A loaded key without its secret part is reported as 20481, the same code used
				// for a malformed header.
				if (SBUtils.__Global.IsAlive(FKeyMaterial) && !FKeyMaterial.SecretKey) {
					result = 20481;
				}
			} finally {
				// data may be the same array as source in the unencrypted path. source itself is
				// not among the arrays released here.
				SBUtils.__Global.ReleaseArrays(ref data, ref keyBlob, ref parsedKey);
			}

			return result;
		}
		public int LoadKeyFromBufferPKCS8(byte[] Buffer, string Password) {
			TElX509Certificate info = this;
			return info.LoadKeyFromBufferPKCS8(Buffer, 0, (Buffer != null) ? Buffer.Length : 0, Password);
		}
		/// <summary>
		/// TElPKCS8PrivateKey decodes the PKCS#8 structure, decrypting it with Password when
		/// needed. On success its KeyMaterial bytes go to LoadKeyFromBuffer, and any error code is
		/// returned unchanged.
		/// </summary>
		public int LoadKeyFromBufferPKCS8(byte[] Buffer, int StartIndex, int Count, string Password) {
			TElX509Certificate info = this;
			TElPKCS8PrivateKey pkcs8PrivateKey;
			int result;
			object instance;
			pkcs8PrivateKey = new TElPKCS8PrivateKey();
			try {
				result = pkcs8PrivateKey.LoadFromBuffer(Buffer, StartIndex, Count, Password);
				if (result == 0) {
					info.LoadKeyFromBuffer(pkcs8PrivateKey.KeyMaterial, 0, (pkcs8PrivateKey.KeyMaterial != null) ? pkcs8PrivateKey.KeyMaterial.Length : 0);
				}
			} finally {
				instance = pkcs8PrivateKey;
				SBUtils.__Global.FreeAndNil(ref instance);
				pkcs8PrivateKey = (TElPKCS8PrivateKey)instance;
			}
			return result;
		}
	}
}
