/*
 * Builds the SSH2 public-key authentication signature for one stored client key. The key at
 * KeyIndex is checked first, then signed by the crypto class for its algorithm: RSA, DSS, ECDSA,
 * EdDSA or ML-DSA, or, for security-key types, by the OnRemoteSign handler. In the local branches
 * the raw signature is reshaped for the wire, and the algorithm name and that blob are each passed
 * through WriteString and joined. The branches share the sigR/sigS buffers, which the outer
 * finally releases. An empty array is returned whenever signing cannot proceed.
 */
using System;
using SBTypes;
using SBConstants;
using SBSSHCommon;
using SBPublicKeyCrypto;
using SBBufferUtils;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBUtils;
using SBSessionPool;
#pragma warning disable
namespace SBSSHClient {
	public partial class TElSSHClient : TElSSHClass
	{
		/// <summary>
		/// Hash is signed as given, since InputIsHash is set on each local signer except EdDSA and
		/// ML-DSA, which get no such flag. A null Hash is treated as zero-length through hashLen.
		/// The result is either the joined name and signature blob, the handler's bytes as
		/// returned, or an empty array.
		/// </summary>
		protected internal byte[] SSH2CalculateSignature(byte[] Hash, int KeyIndex)
		{
			// Hash and algorithm identifiers used in this method; they must match the values the
			// crypto classes and the client's algorithm fields use.
			const int HashSHA1 = 28929;
			const int HashSHA256 = 28932;
			const int HashSHA384 = 28933;
			const int HashSHA512 = 28934;
			const int KeyAlgRSA = 0;
			const int KeyAlgDSS = 1;
			const int KeyAlgECDSA = 2;
			const int KeyAlgEdDSA = 3;
			const int KeyAlgMLDSA = 4;
			const int KeyAlgSKECDSA = 5;
			const int KeyAlgSKEd25519 = 6;
			const int CertAlgRSA = 0;
			const int CertAlgDSA = 4;
			const int PKAlgRSA2048 = 23;
			const int PKAlgRSASHA256 = 39;
			const int PKAlgRSASHA512 = 40;
			const int CurveEd25519 = 12;
			const int MaxCurveIndex = 13;
			// Fixed width of each DSS r and s value in the wire blob.
			const int DSSComponentSize = 20;
			// Handler output of this many bytes or more is not used, and the result stays empty.
			const int MaxRemoteSignatureSize = 16384;

			int sigSize = 0;
			byte[] sigR = null;
			byte[] sigS = null;
			int rSize, sSize;
			byte[] algName;
			TElPublicKeyMaterial keyMaterial;
			byte[] tmp = null;
			byte[] encodedName, encodedSig;
			int curveIndex = -1;
			// Starts empty, so every early return before signing hands back a zero-length array.
			byte[] result = SBUtils.__Global.EmptyArray();
			int hashLen = Hash != null ? Hash.Length : 0;

			// An index outside the key storage, or no storage at all, is reported through DoError
			// and the connection is closed.
			if (FKeyStorage == null || KeyIndex >= FKeyStorage.Count || KeyIndex < 0)
			{
				DoError(200);
				CloseByError("Internal error");
				return result;
			}
			// An X.509 RSA certificate whose key is shorter than 2048 bits cannot be used when the
			// negotiated algorithm is RSA2048, so it is refused the same way.
			if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509 && FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm == CertAlgRSA && FPublicKeyAlgorithm == PKAlgRSA2048
				&& (FKeyStorage[KeyIndex].Certificate.KeyMaterial as TElRSAKeyMaterial).Bits < 2048)
			{
				DoError(200);
				CloseByError("Internal error");
				return result;
			}
			try
			{
				// The RSA branch accepts both plain RSA keys and X.509 certificates carrying an
				// RSA key; the certificate's key material is used in that case.
				if (FKeyStorage[KeyIndex].Algorithm == KeyAlgRSA || (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509 && FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm == CertAlgRSA))
				{
					try
					{
						TElRSAPublicKeyCrypto rsa = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
							{
								keyMaterial = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
							}
							else
							{
								keyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
							}
							rsa.KeyMaterial = keyMaterial;
							rsa.InputIsHash = true;
							// Plain keys follow the negotiated or preferred algorithm. Certificate
							// keys use SHA-256 under RSA2048 and SHA-1 otherwise. Keep this choice in
							// step with the name chosen further down, so the name matches the hash.
							if (FKeyStorage[KeyIndex].KeyFormat != TSBSSHKeyFormat.kfX509)
							{
								if (FPublicKeyAlgorithm == PKAlgRSA2048)
								{
									rsa.HashAlgorithm = HashSHA256;
								}
								else if (FPreferredRSAPublicKeyAlg == PKAlgRSASHA512)
								{
									rsa.HashAlgorithm = HashSHA512;
								}
								else if (FPreferredRSAPublicKeyAlg == PKAlgRSASHA256)
								{
									rsa.HashAlgorithm = HashSHA256;
								}
								else
								{
									rsa.HashAlgorithm = HashSHA1;
								}
							}
							else if (IsNewX509Algorithm(FPublicKeyAlgorithm) && FPublicKeyAlgorithm == PKAlgRSA2048)
							{
								rsa.HashAlgorithm = HashSHA256;
							}
							else
							{
								rsa.HashAlgorithm = HashSHA1;
							}
							// Two-pass sizing: the first call, made with sigSize 0, sets sigSize
							// to the length needed; the buffer is then resized and the second call
							// writes the signature, after which the array is cut to the length
							// actually written.
							sigSize = 0;
							rsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
							rsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
						}
						finally
						{
							object obj = rsa;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					catch (Exception ex)
					{
						// When the default handler asks for it the exception is rethrown;
						// otherwise signing fails quietly with an empty result.
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						SBUtils.__Global.SetLength(ref result, 0);
						return result;
					}
					// Applied to every RSA signature before the per-peer padding below, using the
					// length the signer reported.
					__Global.TrimValueEx(ref result, !FWrkArdFSecure1, sigSize);
					// For Tectia peers a leading zero byte is added when the top bit is set, e.g.
					// 9A 01 ... becomes 00 9A 01 ....
					if (FIsTectia)
					{
						int resultLen = result != null ? result.Length : 0;
						if (resultLen > 0 && result[0] >= 128)
						{
							tmp = result;
							result = SBBufferUtils.__Global.SBConcatArrays((byte)0, tmp);
							SBUtils.__Global.ReleaseArray(ref tmp);
						}
					}
					// For OpenSSH peers that same zero byte is removed again: 00 9A 01 ... becomes
					// 9A 01 ..., while 00 1F ... is kept as it is.
					if (FIsOpenSSH)
					{
						int resultLen = result != null ? result.Length : 0;
						if (resultLen > 1 && result[0] == 0 && result[1] >= 128)
						{
							result = SBBufferUtils.__Global.CloneArray(result, 1, resultLen - 1);
						}
					}
					// The name has to match the hash chosen above: certificates under the newer
					// X.509 algorithms use RSA2048 or plain RSA, raw-public-key mode uses plain
					// RSA, and others use the X.509v3 RSA name.
					if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
					{
						if (IsNewX509Algorithm(FPublicKeyAlgorithm))
						{
							if (FPublicKeyAlgorithm == PKAlgRSA2048)
							{
								algName = SBSSHConstants.__Global.SSH_RSA2048_ID;
							}
							else
							{
								algName = SBSSHConstants.__Global.SSH_RSA_ID;
							}
						}
						else if (CertAuthMode == TSBSSHCertAuthMode.camRawPublicKey)
						{
							algName = SBSSHConstants.__Global.SSH_RSA_ID;
						}
						else
						{
							algName = SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA;
						}
					}
					else if (FPreferredRSAPublicKeyAlg == PKAlgRSASHA512)
					{
						algName = SBSSHConstants.__Global.SSH_RSA_SHA512_ID;
					}
					else if (FPreferredRSAPublicKeyAlg == PKAlgRSASHA256)
					{
						algName = SBSSHConstants.__Global.SSH_RSA_SHA256_ID;
					}
					else
					{
						algName = SBSSHConstants.__Global.SSH_RSA_ID;
					}
					// Name first, then signature; the two WriteString outputs are concatenated and
					// the temporary buffers released.
					encodedName = SBSSHUtils.__Global.WriteString(algName, false);
					encodedSig = SBSSHUtils.__Global.WriteString(result, false);
					result = SBBufferUtils.__Global.SBConcatArrays(encodedName, encodedSig);
					SBUtils.__Global.ReleaseArray(ref encodedName);
					SBUtils.__Global.ReleaseArray(ref encodedSig);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgDSS || (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509 && FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm == CertAlgDSA))
				{
					// This branch and the ones after it read the key's Algorithm, CurveID and
					// MLParamSet from the storage entry at FSSH2LastKeyIndex - 1, while the key
					// material is taken from KeyIndex.
					try
					{
						TElDSAPublicKeyCrypto dsa = new TElDSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
							{
								keyMaterial = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
							}
							else
							{
								keyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
							}
							dsa.KeyMaterial = keyMaterial;
							dsa.InputIsHash = true;
							// DSS always signs with SHA-1 here, whatever algorithm was negotiated.
							dsa.HashAlgorithm = HashSHA1;
							sigSize = 0;
							dsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
							dsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);

							rSize = 0;
							sSize = 0;
							// DecodeSignature uses the same two-pass sizing as SignDetached, this
							// time for r and s together.
							dsa.DecodeSignature(result, 0, sigSize, ref sigR, 0, ref rSize, ref sigS, 0, ref sSize);
							SBUtils.__Global.SetLength(ref sigR, rSize);
							SBUtils.__Global.SetLength(ref sigS, sSize);
							dsa.DecodeSignature(result, 0, sigSize, ref sigR, 0, ref rSize, ref sigS, 0, ref sSize);
							SBUtils.__Global.SetLength(ref sigR, rSize);
							SBUtils.__Global.SetLength(ref sigS, sSize);
							tmp = sigR;
							// Leading zeros are trimmed first so that the padding below sets each
							// value to exactly the fixed width.
							sigR = SBBufferUtils.__Global.TrimLeadingZeros(tmp);
							SBUtils.__Global.ReleaseArray(ref tmp);
							tmp = sigS;
							sigS = SBBufferUtils.__Global.TrimLeadingZeros(tmp);
							SBUtils.__Global.ReleaseArray(ref tmp);
							tmp = sigR;
							// Left-padding with zeros: an r of 19 bytes after trimming gets one
							// zero byte, giving 20; r and s together then make a 40-byte blob.
							sigR = SBBufferUtils.__Global.PrefixByteArray(tmp, DSSComponentSize - (sigR != null ? sigR.Length : 0), 0);
							SBUtils.__Global.ReleaseArray(ref tmp);
							tmp = sigS;
							sigS = SBBufferUtils.__Global.PrefixByteArray(tmp, DSSComponentSize - (sigS != null ? sigS.Length : 0), 0);
							SBUtils.__Global.ReleaseArray(ref tmp);
							result = SBBufferUtils.__Global.SBConcatArrays(sigR, sigS);
							SBUtils.__Global.ReleaseArray(ref sigR);
							SBUtils.__Global.ReleaseArray(ref sigS);
						}
						finally
						{
							object obj = dsa;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					catch (Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						SBUtils.__Global.SetLength(ref result, 0);
						return result;
					}
					// X.509 DSS keys use the plain DSS name under the newer algorithms or
					// raw-public-key mode, and the X.509v3 DSS name otherwise.
					if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
					{
						if (IsNewX509Algorithm(FPublicKeyAlgorithm))
						{
							algName = SBSSHConstants.__Global.SSH_DSS_ID;
						}
						else if (CertAuthMode == TSBSSHCertAuthMode.camRawPublicKey)
						{
							algName = SBSSHConstants.__Global.SSH_DSS_ID;
						}
						else
						{
							algName = SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS;
						}
					}
					else
					{
						algName = SBSSHConstants.__Global.SSH_DSS_ID;
					}
					encodedName = SBSSHUtils.__Global.WriteString(algName, false);
					encodedSig = SBSSHUtils.__Global.WriteString(result, false);
					result = SBBufferUtils.__Global.SBConcatArrays(encodedName, encodedSig);
					SBUtils.__Global.ReleaseArray(ref encodedName);
					SBUtils.__Global.ReleaseArray(ref encodedSig);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgECDSA)
				{
					try
					{
						TElECDSAPublicKeyCrypto ecdsa = new TElECDSAPublicKeyCrypto(FCryptoProviderManager, (SBCryptoProv.TElCustomCryptoProvider)null);
						try
						{
							if (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509)
							{
								keyMaterial = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
							}
							else
							{
								keyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
							}
							ecdsa.KeyMaterial = keyMaterial;
							ecdsa.InputIsHash = true;
							// The key's curve is looked up in the conversion table, and its
							// position fixes both the hash and the curve suffix of the name.
							int curve = (keyMaterial as TElECKeyMaterial).Curve;
							curveIndex = -1;
							for (int idx = 0; idx <= MaxCurveIndex; idx++)
							{
								if (curve == SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[idx])
								{
									curveIndex = idx;
									break;
								}
							}
							// A curve missing from the table gives an empty result with no error
							// raised and the connection left open.
							if (curveIndex == -1)
							{
								SBUtils.__Global.SetLength(ref result, 0);
								return result;
							}
							// Table positions 1 and 8 sign with SHA-384; 2, 9, 10 and 11 with
							// SHA-512; every other found position with SHA-256.
							if (curveIndex == 1 || curveIndex == 8)
							{
								ecdsa.HashAlgorithm = HashSHA384;
							}
							else if (curveIndex == 2 || curveIndex == 9 || curveIndex == 10 || curveIndex == 11)
							{
								ecdsa.HashAlgorithm = HashSHA512;
							}
							else
							{
								ecdsa.HashAlgorithm = HashSHA256;
							}
							sigSize = 0;
							ecdsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
							ecdsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);

							rSize = 0;
							sSize = 0;
							ecdsa.DecodeSignature(result, 0, sigSize, ref sigR, 0, ref rSize, ref sigS, 0, ref sSize);
							SBUtils.__Global.SetLength(ref sigR, rSize);
							SBUtils.__Global.SetLength(ref sigS, sSize);
							ecdsa.DecodeSignature(result, 0, sigSize, ref sigR, 0, ref rSize, ref sigS, 0, ref sSize);
							SBUtils.__Global.SetLength(ref sigR, rSize);
							SBUtils.__Global.SetLength(ref sigS, sSize);
							tmp = sigR;
							sigR = SBBufferUtils.__Global.TrimLeadingZeros(tmp);
							SBUtils.__Global.ReleaseArray(ref tmp);
							tmp = sigS;
							sigS = SBBufferUtils.__Global.TrimLeadingZeros(tmp);
							SBUtils.__Global.ReleaseArray(ref tmp);
							// Unlike DSS, the ECDSA values are not padded; each trimmed value is
							// encoded on its own with WriteInt, and the two are joined.
							result = SBBufferUtils.__Global.SBConcatArrays(__Global.WriteInt(sigR), __Global.WriteInt(sigS));
							SBUtils.__Global.ReleaseArray(ref sigR);
							SBUtils.__Global.ReleaseArray(ref sigS);
						}
						finally
						{
							object obj = ecdsa;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					catch (Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						SBUtils.__Global.SetLength(ref result, 0);
						return result;
					}
					// The name is the ECDSA prefix followed by the curve identifier string at the
					// same table position, e.g. position 1 appends the string stored at index 1.
					algName = SBBufferUtils.__Global.SBConcatArrays(SBSSHConstants.__Global.SSH_ECDSA_ID, SBUtils.__Global.BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[curveIndex]));
					encodedName = SBSSHUtils.__Global.WriteString(algName, false);
					encodedSig = SBSSHUtils.__Global.WriteString(result, false);
					result = SBBufferUtils.__Global.SBConcatArrays(encodedName, encodedSig);
					SBUtils.__Global.ReleaseArray(ref encodedName);
					SBUtils.__Global.ReleaseArray(ref encodedSig);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgEdDSA)
				{
					try
					{
						// EdDSA and ML-DSA always take the plain key material, never a
						// certificate's, and they sign without a hash algorithm or InputIsHash
						// setting.
						TElEdDSAPublicKeyCrypto eddsa = new TElEdDSAPublicKeyCrypto();
						try
						{
							keyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
							eddsa.KeyMaterial = keyMaterial;
							sigSize = 0;
							eddsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
							eddsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
						}
						finally
						{
							object obj = eddsa;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					catch (Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						SBUtils.__Global.SetLength(ref result, 0);
						return result;
					}
					// Ed25519 gets its own name, and every other curve ID falls to the Ed448 name.
					if (FKeyStorage[FSSH2LastKeyIndex - 1].CurveID == CurveEd25519)
					{
						algName = SBSSHConstants.__Global.SSH_ED25519_ID;
					}
					else
					{
						algName = SBSSHConstants.__Global.SSH_ED448_ID;
					}
					encodedName = SBSSHUtils.__Global.WriteString(algName, false);
					encodedSig = SBSSHUtils.__Global.WriteString(result, false);
					result = SBBufferUtils.__Global.SBConcatArrays(encodedName, encodedSig);
					SBUtils.__Global.ReleaseArray(ref encodedName);
					SBUtils.__Global.ReleaseArray(ref encodedSig);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgMLDSA)
				{
					try
					{
						TElMLDSAPublicKeyCrypto mldsa = new TElMLDSAPublicKeyCrypto();
						try
						{
							keyMaterial = FKeyStorage[KeyIndex].KeyMaterial;
							mldsa.KeyMaterial = keyMaterial;
							sigSize = 0;
							mldsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
							mldsa.SignDetached(Hash, 0, hashLen, ref result, 0, ref sigSize);
							SBUtils.__Global.SetLength(ref result, sigSize);
						}
						finally
						{
							object obj = mldsa;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
					}
					catch (Exception ex)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						{
							throw;
						}
						SBUtils.__Global.SetLength(ref result, 0);
						return result;
					}
					// The parameter set picks the name, 44, 65 or 87, with any other value getting
					// the generic nonstandard name.
					if (FKeyStorage[FSSH2LastKeyIndex - 1].MLParamSet == 44)
					{
						algName = SBSSHConstants.__Global.SSH_MLDSA_44_ID;
					}
					else if (FKeyStorage[FSSH2LastKeyIndex - 1].MLParamSet == 65)
					{
						algName = SBSSHConstants.__Global.SSH_MLDSA_65_ID;
					}
					else if (FKeyStorage[FSSH2LastKeyIndex - 1].MLParamSet == 87)
					{
						algName = SBSSHConstants.__Global.SSH_MLDSA_87_ID;
					}
					else
					{
						algName = SBSSHConstants.__Global.SSH_MLDSA_GENERIC_NONSTANDARD_ID;
					}
					encodedName = SBSSHUtils.__Global.WriteString(algName, false);
					encodedSig = SBSSHUtils.__Global.WriteString(result, false);
					result = SBBufferUtils.__Global.SBConcatArrays(encodedName, encodedSig);
					SBUtils.__Global.ReleaseArray(ref encodedName);
					SBUtils.__Global.ReleaseArray(ref encodedSig);
				}
				else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgSKECDSA || FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgSKEd25519)
				{
					// Security-key types are not signed locally; the key, algorithm name, curve
					// name, hash algorithm and hash go to the OnRemoteSign handler, which fills
					// remoteSig.
					string algorithmName;
					string curveName;
					int hashAlgorithm = 0;
					byte[] remoteSig = null;
					SBUtils.__Global.SetLength(ref remoteSig, 0);
					if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgSKECDSA)
					{
						algorithmName = SBStrUtils.__Global.UTF8ToStr(SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID);
						hashAlgorithm = HashSHA256;
					}
					else if (FKeyStorage[FSSH2LastKeyIndex - 1].Algorithm == KeyAlgSKEd25519)
					{
						algorithmName = SBStrUtils.__Global.UTF8ToStr(SBSSHConstants.__Global.SSH_SK_SSH_ED25519_ID);
						hashAlgorithm = HashSHA512;
					}
					else
					{
						algorithmName = "";
					}
					// A CurveID outside 0 to MaxCurveIndex passes an empty curve name rather than
					// indexing past the table.
					if (FKeyStorage[FSSH2LastKeyIndex - 1].CurveID >= 0 && FKeyStorage[FSSH2LastKeyIndex - 1].CurveID <= MaxCurveIndex)
					{
						curveName = SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FKeyStorage[FSSH2LastKeyIndex - 1].CurveID];
					}
					else
					{
						curveName = "";
					}
					// With no handler assigned, remoteSig stays empty, so an empty array is
					// returned.
					if (FOnRemoteSign != null)
					{
						FOnRemoteSign(this, FKeyStorage[FSSH2LastKeyIndex - 1], algorithmName, curveName, hashAlgorithm, Hash, ref remoteSig);
					}
					int remoteSigLen = remoteSig != null ? remoteSig.Length : 0;
					// The handler's bytes are copied as they are, without the name and length
					// wrapping done for local keys, so they must already be in wire form.
					if (remoteSigLen < MaxRemoteSignatureSize)
					{
						result = SBBufferUtils.__Global.CloneArray(remoteSig);
					}
				}
			}
			finally
			{
				// Runs on every exit from the branches, including early returns, so the decoded r
				// and s buffers are always released.
				SBUtils.__Global.ReleaseArray(ref sigR);
				SBUtils.__Global.ReleaseArray(ref sigS);
			}
			return result;
		}
	}
}
