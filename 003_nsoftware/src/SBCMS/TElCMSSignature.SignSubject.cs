/*
 * Produces a CMS signer's signature value and assembles the signed attributes it covers.
 * SignSubject first digests what is being signed: either the subject signer's encrypted digest, or
 * the message content, reusing a cached hash when allowed. It places that digest in the
 * message-digest attribute and, when signed attributes are in use, re-digests their encoded form.
 * It then signs locally through a public-key crypto object, remotely through a callback, or by
 * building an asynchronous distributed-signing request whose ID is stored as an unsigned
 * attribute. AdjustAttributes rebuilds the signed attribute list from the signer's settings and
 * custom attributes, and CalculateDigest is the shared hashing helper that reports progress and
 * can be cancelled.
 */
using System;

using SBUtils;
using SBPublicKeyCrypto;
using SBX509;
using SBCMSUtils;
using SBDCSec;
using SBDC;
using SBConstants;
using SBStrUtils;
using SBDCDef;
using SBPKCS7;
using SBDateUtils;
using SBHashFunction;
using SBBufferUtils;
using SBASN1;
using SBASN1Tree;
using SBLists;
using SBCryptoProv;
using SBRandom;
using SBPKCS7Utils;
using SBPKCS12;
using SBAlgorithmIdentifier;

namespace SBCMS
{

	public partial class TElCMSSignature
	{
		/// <summary>
		/// Signs FSubject with Cert along one of three paths chosen by Remote and AsyncOperation.
		/// On the synchronous paths the signature ends up in pars.EncDigest and is passed to
		/// PrepareSignerAlgorithm. The async path only fills State with a request and sets the
		/// signer's algorithm OID. SignCallback and Param matter only for remote signing; DCPars,
		/// AdditionalData and State matter only for async.
		/// </summary>
		protected internal void SignSubject(TElX509Certificate Cert, bool Remote, TSBCMSRemoteSignCallback SignCallback, bool ExternalHashCalculation, object Param, bool AsyncOperation, TElDCParameters DCPars, byte[] AdditionalData, ref TElDCAsyncState State)
		{
			// pars carries the certificate, chosen algorithm, crypto object and signature bytes
			// between this method and helpers such as WrapInOctetString and
			// PrepareSignerAlgorithm.
			SigningParameters pars = new SigningParameters();
			pars.Owner = this;
			pars.Cert = Cert;
			byte[] digest = null;
			byte[] RequestID = null;
			string error = null;
			byte[] ToBeSigned;
			byte[] asyncAdditionalData;
			bool resigned;
			bool signed;
			int encDigestLength;
			int digestIndex;
			int certIndex;
			int baseAlg;
			try
			{
				// For a countersignature the digest covers the subject signer's encrypted digest,
				// hashed with this signer's own digest algorithm.
				if (FSubject is TElCMSSignature)
				{
					digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, (FSubject as TElCMSSignature).FPKCS7Signer.EncryptedDigest);
				}
				else if (FSubject is TElSignedCMSMessage || FSubject is TElSignedAndEnvelopedCMSMessage)
				{
					// With FUseCachedDigests a hash stored earlier for this algorithm is reused;
					// otherwise digest is set empty so the content is hashed below.
					if (FUseCachedDigests)
						digest = (FSubject as TElSignedCMSMessage).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false));
					else
						digest = SBUtils.__Global.EmptyArray();
					// A missing or empty cached hash falls back to hashing FContent, and a
					// non-empty result is stored in FContentHash so a later call with
					// FUseCachedDigests set can reuse it.
					if (digest == null || digest.Length == 0)
					{
						digest = CalculateDigest((FSubject as TElSignedCMSMessage).FContent);
						if (digest != null && digest.Length > 0)
							(FSubject as TElSignedCMSMessage).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), digest);
					}
				}

				// Signed attributes are used when any exist or when bit 1 of SigningOptions is
				// set; the signature then covers the encoded attributes instead of the content
				// digest directly.
				if (FPKCS7Signer.AuthenticatedAttributes.Count > 0 || ((SigningOptions & 1) == 1))
				{
					digestIndex = -1;
					// Looks for an existing message-digest attribute so it is replaced, not
					// duplicated; if none is found, a new slot is appended at the end of the list.
					for (int ripq = 0, ripqu = (int) (FPKCS7Signer.AuthenticatedAttributes.Count - 1); ripq <= ripqu; ripq++)
					{
						if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[ripq], SBMessages.__Global.SB_OID_MESSAGE_DIGEST))
						{
							digestIndex = ripq;
							break;
						}
					}
					if (digestIndex == -1)
					{
						digestIndex = FPKCS7Signer.AuthenticatedAttributes.Count;
						FPKCS7Signer.AuthenticatedAttributes.Count = digestIndex + 1;
					}

					certIndex = -1;
					// Only with bit 64 set is a signing-certificate attribute searched for; its
					// position decides where the message digest goes.
					if ((SigningOptions & 64) == 64)
					{
						for (int rirq = 0, rirqu = (int) (FPKCS7Signer.AuthenticatedAttributes.Count - 1); rirq <= rirqu; rirq++)
						{
							if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.AuthenticatedAttributes[rirq], SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE))
							{
								certIndex = rirq;
								break;
							}
						}
					}
					// Without a signing-certificate slot, the content digest becomes the sole
					// value of the message-digest attribute at digestIndex.
					if (certIndex < 0)
					{
						FPKCS7Signer.AuthenticatedAttributes[digestIndex] = SBMessages.__Global.SB_OID_MESSAGE_DIGEST;
						FPKCS7Signer.AuthenticatedAttributes.get_Values(digestIndex).Clear();

						FPKCS7Signer.AuthenticatedAttributes.get_Values(digestIndex).Add(WrapInOctetString(ref pars, digest));
					}
					else
					{
						// Otherwise the message digest takes the signing certificate's position
						// and the attributes from certIndex to digestIndex-1 shift up one slot.
						// Example: [contentType, signingCert, signingTime, messageDigest] gives
						// certIndex 1 and digestIndex 3. The loop copies slot 2 to slot 3 and slot
						// 1 to slot 2, yielding [contentType, messageDigest, signingCert,
						// signingTime].
						for (int ripq = digestIndex - 1; ripq >= certIndex; ripq--)
						{
							FPKCS7Signer.AuthenticatedAttributes[ripq + 1] = FPKCS7Signer.AuthenticatedAttributes[ripq];
							FPKCS7Signer.AuthenticatedAttributes.get_Values(ripq + 1).Clear();

							FPKCS7Signer.AuthenticatedAttributes.get_Values(ripq + 1).AddRange(FPKCS7Signer.AuthenticatedAttributes.get_Values(ripq));
						}
						FPKCS7Signer.AuthenticatedAttributes[certIndex] = SBMessages.__Global.SB_OID_MESSAGE_DIGEST;
						FPKCS7Signer.AuthenticatedAttributes.get_Values(certIndex).Clear();

						FPKCS7Signer.AuthenticatedAttributes.get_Values(certIndex).Add(WrapInOctetString(ref pars, digest));
					}

					// The encoded attribute set is rebuilt first so that
					// AuthenticatedAttributesPlain contains the new message digest. The digest
					// then becomes the hash of those bytes, and resigned records that the
					// signature covers attributes.
					FPKCS7Signer.RecalculateAuthenticatedAttributes(true);
					digest = CalculateDigest(FPKCS7Signer.DigestAlgorithm, FPKCS7Signer.AuthenticatedAttributesPlain);
					resigned = true;
				}
				else
				{
					// With no signed attributes there are no encoded attribute bytes to hand to an
					// external signer, so this combination is rejected.
					if (Remote && ExternalHashCalculation)
						throw new EElCMSError(9291, "Unsupported signing mode");
					resigned = false;
				}

				if (!AsyncOperation)
				{
					// A value of 32767 in FPublicKeyAlgorithm defers to the certificate's own
					// public-key algorithm.
					if (FPublicKeyAlgorithm == 32767)
						pars.Alg = pars.Cert.PublicKeyAlgorithm;
					else
						pars.Alg = FPublicKeyAlgorithm;

					// When the normalized algorithm is 29698, the digest algorithm must equal the
					// hash algorithm held in the certificate's key material.
					if (SBConstants.__Global.NormalizeAlgorithmConstant(pars.Alg) == 29698 && SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm) != (pars.Cert.KeyMaterial as TElDSAKeyMaterial).HashAlgorithm)
						throw new EElCMSError(9223, "Invalid hash algorithm");

					// Algorithm 21 is replaced by the signature algorithm that pairs it with the
					// signer's digest algorithm.
					if (pars.Alg == 21)
						pars.Alg = SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(pars.Alg, SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm));

					// Algorithm 92 is narrowed to 88 for SHA-512 or to 89 for SHAKE-256; any other
					// digest algorithm fails.
					if (pars.Alg == 92)
					{
						if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestAlgorithm, SBConstants.__Global.SB_OID_SHA512))
							pars.Alg = 88;
						else if (SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestAlgorithm, SBConstants.__Global.SB_OID_SHAKE_256))
							pars.Alg = 89;
						else
							throw new EElCMSError(9223, "Invalid hash algorithm");
					}

					pars.Crypto = null;

					if (!Remote)
					{
						// Local signing: the factory builds a crypto object for pars.Alg, and both
						// the object and the factory are freed in the finally blocks whatever the
						// outcome.
						TElPublicKeyCryptoFactory factory = new TElPublicKeyCryptoFactory((TElCustomCryptoProvider)null);
						try
						{
							pars.Crypto = factory.CreateInstance(pars.Alg);
							if (pars.Crypto == null)
								throw new EElCMSError(9248, pars.Alg, "Unsupported algorithm: {0}", pars.Alg);
							try
							{
								// PSS is forced when the created RSA crypto is already in PSS mode
								// or when FUsePSS is set.
								pars.ForcePSS = (pars.Crypto is TElRSAPublicKeyCrypto && ((pars.Crypto as TElRSAPublicKeyCrypto).CryptoType == TSBRSAPublicKeyCryptoType.rsapktPSS || FUsePSS));
								pars.Crypto.KeyMaterial = pars.Cert.KeyMaterial;
								// EdDSA keys constrain the digest algorithm: Ed25519 variants need
								// SHA-512, Ed448 variants need SHAKE-256, and any other variant is
								// rejected.
								if (pars.Crypto is TElEdDSAPublicKeyCrypto)
								{
									if ((pars.Crypto as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd25519 || (pars.Crypto as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd25519ph)
									{
										if (!SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestAlgorithm, SBConstants.__Global.SB_OID_SHA512))
											throw new EElCMSError(9223, "Invalid hash algorithm");
									}
									else if ((pars.Crypto as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd448 || (pars.Crypto as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd448ph)
									{
										if (!SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestAlgorithm, SBConstants.__Global.SB_OID_SHAKE_256))
											throw new EElCMSError(9223, "Invalid hash algorithm");
									}
									else
										throw new EElCMSError(9248, pars.Alg, "Unsupported algorithm: {0}", pars.Alg);
								}
								// Pure Ed25519 and Ed448 sign the encoded attribute bytes
								// themselves (InputIsHash false), so they cannot work without
								// signed attributes.
								if (pars.Crypto is TElEdDSAPublicKeyCrypto && ((pars.Crypto as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd25519 || (pars.Crypto as TElEdDSAPublicKeyCrypto).Variant == TSBEdDSAAlgorithmVariant.edvEd448))
								{
									if (!resigned)
										throw new EElCMSError(9291, "Unsupported signing mode");

									ToBeSigned = FPKCS7Signer.AuthenticatedAttributesPlain;
									pars.Crypto.InputIsHash = false;
								}
								else if (pars.Crypto is TElMLDSAPublicKeyCrypto && !(pars.Crypto as TElMLDSAPublicKeyCrypto).HashMLDSA)
								{
									// Non-prehash ML-DSA likewise signs the encoded attribute
									// bytes and needs signed attributes; every remaining scheme
									// signs the digest.
									if (!resigned)
										throw new EElCMSError(9291, "Unsupported signing mode");

									ToBeSigned = FPKCS7Signer.AuthenticatedAttributesPlain;
									pars.Crypto.InputIsHash = false;
								}
								else
								{
									// A prehash ML-DSA key accepts the digest only when the digest
									// algorithm matches its HashFuncOID or the OID of its
									// HashAlgorithm.
									if (pars.Crypto is TElMLDSAPublicKeyCrypto && (pars.Crypto as TElMLDSAPublicKeyCrypto).HashMLDSA && !SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestAlgorithm, (pars.Crypto as TElMLDSAPublicKeyCrypto).HashFuncOID)
										&&
										!SBBufferUtils.__Global.CompareContent(FPKCS7Signer.DigestAlgorithm, SBConstants.__Global.GetOIDByAlgorithm((pars.Crypto as TElMLDSAPublicKeyCrypto).HashAlgorithm)))
										throw new EElCMSError(9223, "Invalid hash algorithm");

									ToBeSigned = digest;
									pars.Crypto.InputIsHash = true;
								}

								pars.Crypto.HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false);
								// A PSS-format RSA key supplies all PSS parameters. Any other key
								// supplies only the salt size, with MGF 513 and trailer field 1
								// filled in.
								if (pars.ForcePSS)
								{
									(pars.Crypto as TElRSAPublicKeyCrypto).CryptoType = TSBRSAPublicKeyCryptoType.rsapktPSS;
									if (pars.Crypto.KeyMaterial is TElRSAKeyMaterial && (pars.Crypto.KeyMaterial as TElRSAKeyMaterial).KeyFormat == TSBRSAKeyFormat.rsaPSS)
									{
										(pars.Crypto as TElRSAPublicKeyCrypto).SaltSize = (pars.Crypto.KeyMaterial as TElRSAKeyMaterial).SaltSize;
										(pars.Crypto as TElRSAPublicKeyCrypto).MGFAlgorithm = (pars.Crypto.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm;
										(pars.Crypto as TElRSAPublicKeyCrypto).TrailerField = (pars.Crypto.KeyMaterial as TElRSAKeyMaterial).TrailerField;
									}
									else
									{
										(pars.Crypto as TElRSAPublicKeyCrypto).SaltSize = (pars.Crypto.KeyMaterial as TElRSAKeyMaterial).SaltSize;
										(pars.Crypto as TElRSAPublicKeyCrypto).MGFAlgorithm = 513;
										(pars.Crypto as TElRSAPublicKeyCrypto).TrailerField = 1;

									}
								}

								// FOnBeforeSign receives the crypto object after all settings
								// above are applied and before any signing call.
								if (FOnBeforeSign != null)
									FOnBeforeSign(this, pars.Crypto);

								encDigestLength = 0;
								// The first call runs with a zero length, and the length it leaves
								// in encDigestLength sizes pars.EncDigest for the second call. The
								// final SetLength trims the buffer to the length that second call
								// reports.
								pars.Crypto.SignDetached(ToBeSigned, 0, (ToBeSigned != null ? ToBeSigned.Length : 0), ref pars.EncDigest, 0, ref encDigestLength);
								SBUtils.__Global.SetLength(ref pars.EncDigest, encDigestLength);
								pars.Crypto.SignDetached(ToBeSigned, 0, (ToBeSigned != null ? ToBeSigned.Length : 0), ref pars.EncDigest, 0, ref encDigestLength);
								SBUtils.__Global.SetLength(ref pars.EncDigest, encDigestLength);

								// PrepareSignerAlgorithm receives pars with the finished
								// signature.
								PrepareSignerAlgorithm(ref pars);
							}
							finally
							{
								object _o1_ = pars.Crypto;
								SBUtils.__Global.FreeAndNil(ref _o1_);
								pars.Crypto = (TElPublicKeyCrypto)_o1_;
							}
						}
						finally
						{
							object _o2_ = factory;
							SBUtils.__Global.FreeAndNil(ref _o2_);
							factory = (TElPublicKeyCryptoFactory)_o2_;
						}
					}
					else
					{
						// Remote signing: the callback receives the encoded attributes when
						// ExternalHashCalculation is set, which needs signed attributes, and the
						// digest otherwise. EdDSA algorithms cannot be given a bare digest here.
						pars.ForcePSS = FUsePSS;
						if (ExternalHashCalculation)
						{
							if (!resigned)
								throw new EElCMSError(9291, "Unsupported signing mode");

							ToBeSigned = FPKCS7Signer.AuthenticatedAttributesPlain;
						}
						else
						{
							if (SBX509.__Global.IsEdDSAPublicKeyAlgorithm(pars.Alg))
								throw new EElCMSError(9291, "Invalid ExternalHashCalculation value");

							ToBeSigned = digest;
						}

						// A missing callback, a false return or an empty signature all end in
						// error 9266.
						pars.EncDigest = SBUtils.__Global.EmptyArray();
						if (SignCallback != null)
							signed = SignCallback(this, Param, ToBeSigned, ref pars.EncDigest);
						else
							signed = false;

						if (!signed || pars.EncDigest == null || pars.EncDigest.Length == 0)
							throw new EElCMSError(9266, "Remote signing failed");
						PrepareSignerAlgorithm(ref pars);
					}

					// AdjustIssuerFields runs on both synchronous paths, once a signature has been
					// produced.
					AdjustIssuerFields(pars.Cert);
				}
				else
				{
					// Async algorithm choice is the certificate's algorithm when
					// FPublicKeyAlgorithm is 32767 and a certificate exists. Next comes DCPars'
					// algorithm when it is not 32767, and then FPublicKeyAlgorithm. Only six
					// normalized values pass the check below.
					if (FPublicKeyAlgorithm == 32767 && pars.Cert != null)
						pars.Alg = pars.Cert.PublicKeyAlgorithm;
					else if (DCPars != null && DCPars.PublicKeyAlgorithm != 32767)
						pars.Alg = DCPars.PublicKeyAlgorithm;
					else
						pars.Alg = FPublicKeyAlgorithm;

					baseAlg = SBConstants.__Global.NormalizeAlgorithmConstant(pars.Alg);
					if (baseAlg != 29697 && baseAlg != 29698 && baseAlg != 29701 && baseAlg != 29702 && baseAlg != 29707 && baseAlg != 29708)
						throw new EElCMSError(9248, pars.Alg, "Unsupported algorithm: {0}", pars.Alg);

					// A fresh GUID string becomes the request ID. It is packed with AdditionalData
					// into the request data and is also written below as an unsigned attribute of
					// this signer.
					RequestID = SBUtils.__Global.BytesOfString(SBUtils.__Global.GenerateGUID());
					asyncAdditionalData = EncodeAsyncData(RequestID, AdditionalData);

					TElDCX509SignParameters signParams = new TElDCX509SignParameters();
					try
					{
						signParams.SignatureAlgorithm = baseAlg;
						// For 29697 the PSS settings mirror the local path: they come from a live
						// certificate's RSA key material when present, otherwise salt 20, MGF 513
						// and trailer 1. FixedPSSParams is set in both cases.
						if (baseAlg == 29697)
						{
							signParams.UsePSS = FUsePSS;
							if (FUsePSS)
							{
								if (SBUtils.__Global.IsAlive(pars.Cert) && pars.Cert.KeyMaterial is TElRSAKeyMaterial)
								{
									signParams.SaltSize = (pars.Cert.KeyMaterial as TElRSAKeyMaterial).SaltSize;
									if ((pars.Cert.KeyMaterial as TElRSAKeyMaterial).KeyFormat == TSBRSAKeyFormat.rsaPSS)
									{
										signParams.MGFAlgorithm = (pars.Cert.KeyMaterial as TElRSAKeyMaterial).MGFAlgorithm;
										signParams.TrailerField = (pars.Cert.KeyMaterial as TElRSAKeyMaterial).TrailerField;
									}
									else
									{
										signParams.MGFAlgorithm = 513;
										signParams.TrailerField = 1;
									}
								}
								else
								{
									signParams.SaltSize = 20;
									signParams.MGFAlgorithm = 513;
									signParams.TrailerField = 1;
								}
								signParams.FixedPSSParams = true;
							}
						}
						else if (baseAlg == 29707 || pars.Alg == 96 || pars.Alg == 97 || pars.Alg == 98)
						{
							// Normalized 29707 and algorithms 96, 97 and 98 ask the remote side to
							// hash. They therefore receive the encoded attributes and need signed
							// attributes.
							signParams.ExternalHashCalculation = true;
						}

						if (signParams.ExternalHashCalculation)
						{
							if (!resigned)
								throw new EElCMSError(9291, "Unsupported signing mode");

							ToBeSigned = FPKCS7Signer.AuthenticatedAttributesPlain;
						}
						else
							ToBeSigned = digest;

						// State receives the request built from a copy of ToBeSigned, the digest
						// algorithm, signParams, the packed async data and DCPars, with error
						// passed by reference.
						State = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation", SBBufferUtils.__Global.CloneArray(ToBeSigned, 0, (ToBeSigned != null ? ToBeSigned.Length : 0)), SBConstants.__Global.GetAlgorithmByOID(FPKCS7Signer.DigestAlgorithm, false), signParams, true, asyncAdditionalData, DCPars, ref error);

						// The signature arrives later, so the signer's algorithm OID is set now.
						// With PSS it carries parameters written from signParams; bit 8192 selects
						// the plain RSA encryption OID; otherwise GetRsaSignatureOid picks the
						// OID.
						if (baseAlg == 29697)
						{
							if (FUsePSS)
							{
								FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAPSS;
								FPKCS7Signer.DigestEncryptionAlgorithmParams = TElRSAKeyMaterial.MetaClass.Instance.WritePSSParams(DigestAlgorithm, signParams.SaltSize, signParams.MGFAlgorithm, signParams.TrailerField);
							}
							else if ((SigningOptions & 8192) == 8192)
							{
								FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_RSAENCRYPTION;
							}
							else
								FPKCS7Signer.DigestEncryptionAlgorithm = GetRsaSignatureOid(ref pars, DigestAlgorithm);
						}
						else if (baseAlg == 29698)
						{
							FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_DSA;
						}
						else if (baseAlg == 29701 || baseAlg == 29702)
						{
							// create OID of proper ecdsa-with-<hash algorithm> combination
							FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDBySigAlgorithm(SBConstants.__Global.GetSigAlgorithmByHashAlgorithm(21, SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm)));
						}
						else if (baseAlg == 29707)
						{
							// For 29707, an EdDSA pars.Alg yields its own signature OID. Otherwise
							// the digest algorithm chooses Ed25519 (hash 28934) or Ed448 (hash
							// 28956), and anything else is rejected.
							if (SBX509.__Global.IsEdDSAPublicKeyAlgorithm(pars.Alg))
								FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.GetOIDBySigAlgorithm(pars.Alg);
							else if (SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm) == 28934)
								FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_EDDSA_ED25519;
							else if (SBConstants.__Global.GetHashAlgorithmByOID(FPKCS7Signer.DigestAlgorithm) == 28956)
								FPKCS7Signer.DigestEncryptionAlgorithm = SBConstants.__Global.SB_OID_EDDSA_ED448;
							else
								throw new EElCMSError(9248, pars.Alg, "Unsupported algorithm: {0}", pars.Alg);
						} else if (baseAlg == 29708)
						{
							// For 29708 the OID comes from the certificate's ML-DSA key material;
							// without a live certificate holding such material, the algorithm is
							// rejected.
							if (SBUtils.__Global.IsAlive(pars.Cert) && pars.Cert.KeyMaterial is TElMLDSAKeyMaterial)
							{
								FPKCS7Signer.DigestEncryptionAlgorithm = (pars.Cert.KeyMaterial as TElMLDSAKeyMaterial).AlgorithmOID;
							}
							else
							{
								throw new EElCMSError(9248, pars.Alg, "Unsupported algorithm: {0}", pars.Alg);
							}
						}
					}
					finally
					{
						object _o3_ = signParams;
						SBUtils.__Global.FreeAndNil(ref _o3_);
						signParams = (TElDCX509SignParameters)_o3_;
					}

					// The request ID is appended as a new custom unsigned attribute, its value
					// formatted by FormatAttributeValue with 19.
					int attrIndex = FCustomUnsignedAttributes.Count;
					FCustomUnsignedAttributes.Count = attrIndex + 1;
					FCustomUnsignedAttributes[attrIndex] = __Global.SB_OID_MIVAZO_PKI_CMS_ASYNCID;
					FCustomUnsignedAttributes.get_Values(attrIndex).Add(SBASN1Tree.__Global.FormatAttributeValue(19, RequestID));
				}
			}
			finally
			{
				// The digest, signature and request ID buffers are handed to ReleaseArrays and
				// ReleaseArray on every exit, including errors.
				SBUtils.__Global.ReleaseArrays(ref digest, ref pars.EncDigest);
				SBUtils.__Global.ReleaseArray(ref RequestID);
			}
		}


		/// <summary>
		/// Rebuilds the signer's authenticated attributes from scratch in a fixed order. Built-in
		/// attributes come first, one for each included setting. FCustomSignedAttributes are then
		/// appended, with their values copied one by one, and finally the encoded form is
		/// recalculated.
		/// </summary>
		protected internal void AdjustAttributes()
		{
			CountState countState = new CountState();
			countState.Owner = this;
			byte[] value;
			FPKCS7Signer.AuthenticatedAttributes.Count = 0;

			// Bit 64 puts content type first; without it, content type follows the signing time.
			if ((SigningOptions & 64) == 64)
				AddContentTypeAttribute(ref countState);

			if ((SigningOptions & 2) == 2)
			{
				DateTime signingTime;
				// An empty FSigningTime means the current UTC time is used.
				if (SBDateUtils.__Global.IsEmptyDateTime(FSigningTime))
					signingTime = SBDateUtils.__Global.DateTimeUtcNow();
				else
					signingTime = FSigningTime;

				// UTCTime is written only when bit 8 is clear and the time lies in the OADate
				// range [18264, 54789). Otherwise GeneralizedTime is written as a primitive with
				// tag 24.
				if ((SigningOptions & 8) != 8 && signingTime >= SBDateUtils.__Global.DateTimeFromOADate(18264.0) && signingTime < SBDateUtils.__Global.DateTimeFromOADate(54789.0))
					value = SBASN1.__Global.WriteUTCTime(SBDateUtils.__Global.DateTimeToUTCTime(signingTime, false));
				else
					value = SBASN1.__Global.WritePrimitive(24, SBUtils.__Global.BytesOfString(SBDateUtils.__Global.DateTimeToGeneralizedTime(signingTime)));
				AddAuthenticatedAttribute(ref countState, SBMessages.__Global.SB_OID_SIGNING_TIME, value);
			}

			if ((SigningOptions & 64) != 64)
				AddContentTypeAttribute(ref countState);

			// Only the two ESS signing-certificate types add an attribute; any other type adds
			// none, even when Included.
			if (FSigningCertificate.Included)
			{
				value = FSigningCertificate.GetValue();
				if (FSigningCertificate.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
					AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE, value);
				else if (FSigningCertificate.SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2)
					AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2, value);
			}

			if (FContentHints.Included)
			{
				value = FContentHints.GetValue();
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_CONTENT_HINTS, value);
			}

			if (FMimeType != null && FMimeType.Length > 0)
			{
				value = SBASN1.__Global.WritePrimitive(12, SBStrUtils.__Global.StrToUTF8(FMimeType));
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_MIME_TYPE, value);
			}

			if (FSignaturePolicyStore.Included)
			{
				value = FSignaturePolicyStore.GetValue();
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_SIGNATURE_POLICY_STORE, value);
			}

			if (FContentIdentifier != null && FContentIdentifier.Length > 0)
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_CONTENT_IDENTIFIER, SBASN1.__Global.WriteOctetString(FContentIdentifier));

			if (FContentReference.Included)
			{
				value = FContentReference.GetValue();
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_CONTENT_REFERENCE, value);
			}

			if (FSignaturePolicy.Included)
			{
				value = FSignaturePolicy.GetValue();
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_SIGNATURE_POLICY, value);
			}

			if (FCommitmentTypeIndication.Included)
			{
				// Commitment types may carry several values, so they are collected in a temporary
				// list that is freed afterwards.
				TElByteArrayList vals = new TElByteArrayList();
				try
				{
					FCommitmentTypeIndication.GetValues(vals);
					AddAuthenticatedAttributeValues(ref countState, SBConstants.__Global.SB_OID_COMMITMENT_TYPE, vals);
				}
				finally
				{
					object _o4_ = vals;
					SBUtils.__Global.FreeAndNil(ref _o4_);
					vals = (TElByteArrayList)_o4_;
				}
			}

			if (FSignerLocation.Included)
			{
				value = FSignerLocation.GetValue();
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_SIGNER_LOCATION, value);
			}

			if (FSignerAttributes.Included)
			{
				value = FSignerAttributes.GetValue();
				// Version 2 signer attributes use their own OID; every other version uses
				// SB_OID_SIGNER_ATTRIBUTES.
				if (FSignerAttributes.Version == TSBCMSSignerAttributesVersion.saVersion2)
					AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTESV2, value);
				else
					AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_SIGNER_ATTRIBUTES, value);
			}

			// Each content timestamp is prepared with BeforeSave and saved, then added as its own
			// attribute under the same OID.
			for (int rit = 0, ritu = ContentTimestampCount - 1; rit <= ritu; rit++)
			{
				get_ContentTimestamps(rit).BeforeSave();
				value = get_ContentTimestamps(rit).Save();
				AddAuthenticatedAttribute(ref countState, SBConstants.__Global.SB_OID_CONTENT_TIMESTAMP, value);
			}

			// update signed attributes with custom ones
			countState.OldCount = FPKCS7Signer.AuthenticatedAttributes.Count;
			// Custom attributes go after the built-in ones. The list grows by their count, and
			// each new slot is cleared before its values are copied in.
			FPKCS7Signer.AuthenticatedAttributes.Count = countState.OldCount + FCustomSignedAttributes.Count;
			for (int rit = 0, ritu = (int) (FCustomSignedAttributes.Count - 1); rit <= ritu; rit++)
			{
				FPKCS7Signer.AuthenticatedAttributes[countState.OldCount + rit] = FCustomSignedAttributes[rit];
				FPKCS7Signer.AuthenticatedAttributes.get_Values(countState.OldCount + rit).Clear();

				for (int ripq = 0, ripqu = (int) (FCustomSignedAttributes.get_Values(rit).Count - 1); ripq <= ripqu; ripq++)
				{
					FPKCS7Signer.AuthenticatedAttributes.get_Values(countState.OldCount + rit).Add(FCustomSignedAttributes.get_Values(rit)[ripq]);
				}
			}

			// Recomputes the encoded attribute bytes after the list has changed.
			FPKCS7Signer.RecalculateAuthenticatedAttributes(true);
			countState.OldCount = FPKCS7Signer.UbribemexatedAttributes.Count;
		}


		/// <summary>
		/// Hashes Data with the algorithm named by AlgID, treating null Data as zero bytes.
		/// Progress is reported before and after hashing, and a false result from DoProgress raises
		/// the cancellation exception.
		/// </summary>
		protected internal byte[] CalculateDigest(byte[] AlgID, byte[] Data)
		{
			int dataLength = Data != null ? Data.Length : 0;

			if (!DoProgress(dataLength, 0L))
				RaiseCancelledByUserException();

			// AlgID may be a hash OID or a signature OID, and a signature OID is mapped to its
			// hash algorithm. If neither lookup gives a value other than 32767, the raw OID is
			// passed to TElHashFunction.
			int algID = SBConstants.__Global.GetHashAlgorithmByOID(AlgID);
			if (algID == 32767)
			{
				algID = SBConstants.__Global.GetSigAlgorithmByOID(AlgID);
				if (algID != 32767)
					algID = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(algID);
			}

			TElHashFunction hash;
			if (algID != 32767)
			{
				hash = new TElHashFunction(algID, (TElCustomCryptoProvider)null);
			}
			else
			{
				hash = new TElHashFunction(AlgID, (TElCustomCryptoProvider)null);
			}
			byte[] result;
			try
			{
				hash.Update(Data, 0, dataLength);
				result = hash.Finish();
			}
			finally
			{
				// The hash object is freed even if Update or Finish throws.
				object _o5_ = hash;
				SBUtils.__Global.FreeAndNil(ref _o5_);
				hash = (TElHashFunction)_o5_;
			}

			if (!DoProgress(dataLength, dataLength))
				RaiseCancelledByUserException();
			return result;
		}
	}
}
