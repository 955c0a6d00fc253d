/*
 * Verifies PKCS#7/CMS messages that carry either signed data or MAC-authenticated data, in
 * enveloping or detached form. Every public Verify and VerifyDetached overload wraps its input in
 * streams and passes it to InternalVerify, which resets per-run state, loads the message and
 * branches on its content type. For signed data it hashes the content once per signer and hands
 * each signer to VerifySingle through VerifyAllSignatures. VerifySingle finds the signer
 * certificate, checks the signature for that key type, and may go on to check countersignatures
 * and timestamp tokens; VerifyMessageDigests then compares each message-digest attribute with the
 * content. For authenticated data it recovers the MAC key through a recipient certificate that has
 * a private key, then compares MACs and digests. Certificate IDs, attributes, countersignature
 * results, timestamps and signing time build up in fields that Reset clears at the start of every
 * run.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SBASN1Tree;
using SBBaseClasses;
using SBCryptoProv;
using SBCustomCertStorage;
using SBHashFunction;
using SBLists;
using SBPKCS7;
using SBPKCS7Utils;
using SBPublicKeyCrypto;
using SBTSPClient;
using SBTypes;
using SBX509;
using static SBASN1Tree.__Global;
using static SBBaseClasses.__Global;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;
using static SBDateUtils.__Global;
using static SBMessages.__Global;
using static SBPKCS7.__Global;
using static SBPKCS7Utils.__Global;
using static SBStreams.__Global;
using static SBUtils.__Global;
namespace SBMessages
{
	[PopulateAsyncMethods(true)]
	public class TElMessageVerifier : TElMessageProcessor
	{
		/// <summary>
		/// Set to true when VerifySingle takes the PSS branch (signature algorithm 11); Reset does
		/// not clear it.
		/// </summary>
		internal bool FUsePSS;
		/// <summary>
		/// External certificate store. It is searched when option bit 2 is set, and it is the only
		/// source of recipient certificates for MAC keys. The verifier does not own it: Destroy
		/// drops the reference without freeing it.
		/// </summary>
		internal TElCustomCertStorage FCertStorage;
		/// <summary>
		/// Owned store that InternalVerify fills with the certificates embedded in the signed data;
		/// when option bit 1 is set it is searched before FCertStorage.
		/// </summary>
		internal TElMemoryCertStorage FCertificates;
		/// <summary>
		/// Receives both authenticated and unauthenticated attributes of each signer in turn;
		/// FAAttributes gets only the authenticated ones and FUAttributes only the unauthenticated
		/// ones.
		/// </summary>
		internal TElPKCS7Attributes FAttributes;
		internal TElPKCS7Attributes FAAttributes;
		internal TElPKCS7Attributes FUAttributes;
		/// <summary>
		/// Reused slot: VerifySingle first stores the signature algorithm here, then the hash
		/// algorithm, and ReadPSSParams writes into it by reference. Its value after a run is
		/// exposed as HashAlgorithm, and 32767 marks "none".
		/// </summary>
		internal int FAlgorithm;
		internal int FMacAlgorithm;
		internal bool FVerifyCountersignatures;
		internal bool FInputIsDigest;
		/// <summary>
		/// Owned issuer copies, one per signer (or per recipient for MAC data); ClearCertIDs frees
		/// them.
		/// </summary>
		internal ArrayList FCertIDs;
		internal ArrayList FCSCertIDs;
		internal ArrayList FCSAttributes;
		internal ArrayList FTimestamps;
		/// <summary>
		/// One result code per countersignature parsed for the most recent signer that VerifySingle
		/// processed, index-aligned with that signer's parsed list.
		/// </summary>
		internal int[] FCSVerificationResults;
		internal TSBMessageSignatureType FSignatureType;
		/// <summary>
		/// Bit flags tested throughout: 1 search embedded certificates, 2 search CertStorage, 4
		/// check message-digest attributes, 8 check timestamps, 16 parse without an outer
		/// ContentInfo, 32 fall back to resolving hash OIDs through signature-algorithm OIDs, 64
		/// skip the outer SEQUENCE header when hashing content.
		/// </summary>
		internal short FVerificationOptions;
		internal TSBCertIDsEvent FOnCertIDs;
		protected internal DateTime FSigningTime;

		/// <summary>
		/// Verifies one SignerInfo against Digest (the content hash) and returns 0 on success or
		/// the first failing code. With Countersign true it only checks the signature; otherwise it
		/// may also check countersignatures and timestamps. DataSource is not read here.
		/// </summary>
		protected internal int VerifySingle(TElPKCS7Signer Signer, TElPKCS7SignedData Data, byte[] Digest, ASN1DataSource DataSource, bool Countersign = false)
		{
			TElMessageVerifier rs = this;
			int sigAlg;
			int hashAlg;
			TElX509Certificate issuer;
			int i;
			int j;
			int k;
			byte[] decryptedHash = null;
			byte[] attemptDigest;
			byte[] sourceHash;
			int result = 0;
			int paddingMode = 0;
			int hashAlgo = 0;
			int saltLen = 0;
			int trailerField = 0;
			bool rsaSignature;
			bool ecSignature;
			TElHashFunction hash;
			TElPKCS7Signer cs;
			object disposed;
			// The certificate must be found before anything else is checked; without it no key
			// type can be compared.
			issuer = rs.FindSignerCertificate(Signer);
			if (issuer == null)
			{
				result = 8194;
				return result;
			}

			// An OID that is unknown as a signature algorithm but equals the EC key OID is mapped
			// to 21, which falls in the EC group below.
			sigAlg = GetSigAlgorithmByOID(Signer.DigestEncryptionAlgorithm);
			if (sigAlg == 32767 && CompareContent(Signer.DigestEncryptionAlgorithm, SB_OID_EC_KEY))
			{
				sigAlg = 21;
			}

			// Only with option bit 32: a signer whose algorithm resolves to 0 but whose
			// certificate carries key type 21 is treated as algorithm 16. The signer's OID is
			// rewritten, so the change stays visible on the Signer object.
			if (sigAlg == 0 && issuer.PublicKeyAlgorithm == 21 && (32 & rs.VerificationOptions) == 32)
			{
				sigAlg = 16;
				Signer.DigestEncryptionAlgorithm = GetOIDBySigAlgorithm(sigAlg);
			}

			FAlgorithm = sigAlg;

			// Algorithms in this list are checked by decrypting the signature with the RSA key and
			// comparing the recovered hash.
			switch (sigAlg)
			{
				case 0: case 2: case 3: case 7: case 8: case 9: case 10: case 13:
				case 48: case 49: case 50: case 51:
				case 62: case 63: case 64: case 65: case 66: case 67: case 68: case 69:
					rsaSignature = true;
					break;
				default:
					rsaSignature = false;
					break;
			}

			// Algorithms in this list go to VerifyECDSA.
			switch (sigAlg)
			{
				case 15: case 16: case 17: case 18: case 19: case 20: case 21:
				case 27: case 28: case 29: case 30: case 31: case 32:
				case 52: case 53: case 54: case 55: case 56: case 57: case 58: case 59:
				case 70: case 71: case 72: case 73: case 74: case 75: case 76: case 77:
				case 78: case 79: case 80: case 81: case 82: case 83: case 84: case 85:
					ecSignature = true;
					break;
				default:
					ecSignature = false;
					break;
			}

			// The RSA group needs key type 0 and decrypts up front; decryptedHash is compared at
			// the end. Any other pairing must be one of: algorithm 11 with key 0 or 11, algorithm
			// 4 or 5 with key 4, the EC group with key 21, or algorithm 26 with key 24. Anything
			// else, including an RSA-group algorithm on a non-RSA key, returns 8200.
			if (rsaSignature && issuer.PublicKeyAlgorithm == 0)
			{
				// rsa encryption
				if (!rs.DecryptRSAForSigner(issuer, Signer, ref decryptedHash))
				{
					result = 8204;
					return result;
				}
			}
			else if (!(sigAlg == 11 && (issuer.PublicKeyAlgorithm == 0 || issuer.PublicKeyAlgorithm == 11))
				&& !((sigAlg == 4 || sigAlg == 5) && issuer.PublicKeyAlgorithm == 4)
				&& !(ecSignature && issuer.PublicKeyAlgorithm == 21)
				&& !(sigAlg == 26 && issuer.PublicKeyAlgorithm == 24))
			{
				result = 8200;
				return result;
			}

			hashAlg = GetHashAlgorithmByOID(Signer.DigestAlgorithm);

			// With option bit 32, a digest OID that names a signature algorithm is reduced to that
			// algorithm's hash; the result can still be 32767.
			if (hashAlg == 32767 && (32 & rs.VerificationOptions) == 32)
			{
				hashAlg = GetAlgorithmByOID(Signer.DigestAlgorithm, false);
				if (hashAlg != 32767)
				{
					hashAlg = GetHashAlgorithmBySigAlgorithm(hashAlg);
				}
			}

			// When authenticated attributes exist, the signature covers their encoding, so the
			// digest is recomputed over AuthenticatedAttributesPlain and the supplied Digest is
			// ignored. The content is bound through the message-digest attribute, which is checked
			// elsewhere.
			if (Signer.AuthenticatedAttributes.Count > 0)
			{
				try
				{
					hash = new TElHashFunction(hashAlg, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
				}
				catch (Exception E)
				{
					// DefaultExceptionHandler returning true means rethrow; otherwise a hash that
					// cannot be created becomes code 8212.
					if (DefaultExceptionHandler(E, rs.InternalObjectID))
					{
						throw;
					}
					result = 8212;
					return result;
				}

				try
				{
					hash.Update(Signer.AuthenticatedAttributesPlain, 0, (Signer.AuthenticatedAttributesPlain != null ? Signer.AuthenticatedAttributesPlain.Length : 0));
					attemptDigest = hash.Finish();
				}
				finally
				{
					disposed = hash;
					FreeAndNil(ref disposed);
				}
			}
			else
			{
				// Without attributes, the caller's content hash is the value the signature must
				// match.
				attemptDigest = CloneArray(Digest);
			}

			sourceHash = attemptDigest;
			// From here FAlgorithm reports the hash algorithm rather than the signature algorithm.
			FAlgorithm = hashAlg;

			if (sigAlg == 4 || sigAlg == 5)
			{
				if (rs.VerifyDSA(issuer, Signer, sourceHash))
				{
					result = 0;
				}
				else
				{
					result = 8204;
				}
			}
			else if (rsaSignature)
			{
				// Byte comparison of the recomputed hash with the hash recovered from the RSA
				// signature.
				if (CompareContent(sourceHash, decryptedHash))
				{
					result = 0;
				}
				else
				{
					result = 8205;
				}
			}
			else if (sigAlg == 11)
			{
				// ReadPSSParams takes its values from the signer's algorithm parameters and writes
				// the hash algorithm into FAlgorithm. On a parse failure or an empty digest,
				// FAlgorithm is reset to 32767 before returning.
				rs.FUsePSS = true;
				if (!TElRSAKeyMaterial.MetaClass.Instance.ReadPSSParams(Signer.DigestEncryptionAlgorithmParams, 0, (Signer.DigestEncryptionAlgorithmParams != null ? Signer.DigestEncryptionAlgorithmParams.Length : 0), ref FAlgorithm, ref paddingMode, ref hashAlgo, ref saltLen, ref trailerField))
				{
					FAlgorithm = 32767;
					result = 8200;
					return result;
				}

				if ((sourceHash != null ? sourceHash.Length : 0) == 0)
				{
					FAlgorithm = 32767;
					result = 8200;
					return result;
				}

				if (rs.VerifyRSAPSS(issuer, Signer, sourceHash, FAlgorithm, paddingMode))
				{
					result = 0;
				}
				else
				{
					result = 8205;
				}
			}
			else if (ecSignature)
			{
				if (rs.VerifyECDSA(issuer, Signer, sourceHash))
				{
					result = 0;
				}
				else
				{
					result = 8204;
				}
			}
			else if (sigAlg == 26)
			{
				if (rs.VerifyGOST2001(issuer, Signer, sourceHash))
				{
					result = 0;
				}
				else
				{
					result = 8204;
				}
			}
			else
			{
				result = 8200;
			}

			// Recursive calls for countersignatures stop here, so neither nested countersignatures
			// nor timestamps are examined for them.
			if (Countersign)
			{
				return result;
			}

			// Runs only after the main signature passed. Every countersignature attribute value is
			// parsed into a temporary signer first, and then each parsed one is verified.
			if (result == 0 && FVerifyCountersignatures)
			{
				var attributes = new ArrayList();
				try
				{
					// An attribute may hold several values; each must be one DER SEQUENCE that
					// parses as a SignerInfo.
					for (i = 0; i <= Signer.UbribemexatedAttributes.Count - 1; i++)
					{
						if (CompareContent(Signer.UbribemexatedAttributes[i], SB_OID_COUNTER_SIGNATURE))
						{
							for (j = 0; j <= Signer.UbribemexatedAttributes.get_Values(i).Count - 1; j++)
							{
								TElASN1ConstrainedTag tag;
								TElPKCS7FakedIssuer cert;
								TElPKCS7Attributes attr;

								var encoded = Signer.UbribemexatedAttributes.get_Values(i)[j];
								tag = TElASN1ConstrainedTag.CreateInstance();
								try
								{
									// A parse failure sets 8210 and the break leaves only this
									// attribute's value loop; other attributes are still scanned.
									if (!tag.LoadFromBuffer(encoded))
									{
										result = 8210;
										break;
									}

									if (tag.Count != 1 || !tag.GetField(0).CheckType(48, true))
									{
										result = 8210;
										break;
									}

									// A signer that fails to parse is freed here. Parsed signers
									// are owned by the attributes list and freed in the finally
									// below.
									cs = new TElPKCS7Signer();
									if (ProcessSignerInfo(tag.GetField(0), cs) != 0)
									{
										result = 8210;
										disposed = cs;
										FreeAndNil(ref disposed);
										break;
									}
								}
								finally
								{
									disposed = tag;
									FreeAndNil(ref disposed);
								}

								{
									attributes.Add(cs);
									// Copies the countersigner's serial and every issuer RDN (OID,
									// value, tag, group) into a separate object, so FCSCertIDs
									// does not refer to the temporary signer that is freed below.
									cert = new TElPKCS7FakedIssuer();
									cert.SerialNumber = cs.Issuer.SerialNumber;
									cert.Issuer.Count = cs.Issuer.Issuer.Count;
									int stop = cert.Issuer.Count - 1;
									for (k = 0; k <= stop; k++)
									{
										cert.Issuer.set_OIDs(k, cs.Issuer.Issuer.get_OIDs(k));
										cert.Issuer[k] = cs.Issuer.Issuer[k];
										cert.Issuer.set_Tags(k, cs.Issuer.Issuer.get_Tags(k));
										cert.Issuer.set_Groups(k, cs.Issuer.Issuer.get_Groups(k));
									}

									FCSCertIDs.Add(cert);

									// A standalone copy of the countersigner's attributes,
									// authenticated first, so they outlive the temporary signer.
									attr = new TElPKCS7Attributes();
									cs.AuthenticatedAttributes.Copy(attr);
									cs.UbribemexatedAttributes.Copy(attr);
									FCSAttributes.Add(attr);
								}
							}
						}
					}

					// Resized for each signer, so only the latest signer's countersignature
					// results remain.
					SetLength(ref FCSVerificationResults, attributes.Count);
					for (i = 0; i <= attributes.Count - 1; i++)
					{
						int verr;
						byte[] msgDigest;
						byte[] dataDigest;

						verr = 0;
						cs = attributes[i] as TElPKCS7Signer;

						// A countersignature signs the parent's EncryptedDigest. That value is
						// hashed with the countersigner's own digest algorithm to give the Digest
						// for the recursive check. An empty result (for example an unusable
						// algorithm) becomes 8200.
						var encryptedDigest = Signer.EncryptedDigest;
						hashAlg = GetHashAlgorithmByOID(cs.DigestAlgorithm);
						dataDigest = rs.CalculateDigest(encryptedDigest, 0, (encryptedDigest != null ? encryptedDigest.Length : 0), hashAlg, null, null, false, false);
						if ((dataDigest != null ? dataDigest.Length : 0) == 0)
						{
							verr = 8200;
						}

						if (verr == 0)
						{
							// The recursive call with Countersign true checks only the
							// countersigner's certificate and signature.
							verr = rs.VerifySingle(cs, null, dataDigest, null, true);
						}

						if (verr != 0)
						{
							FCSVerificationResults[i] = verr;
							if (result == 0)
							{
								result = 8210;
							}

							continue;
						}

						// When the countersigner has authenticated attributes, its signature
						// covered those attributes rather than dataDigest. A message-digest
						// attribute equal to dataDigest must therefore also be present; starting
						// at 8205 makes a missing attribute a failure.
						if (cs.AuthenticatedAttributes.Count > 0)
						{
							verr = 8205;

							for (j = 0; j <= cs.AuthenticatedAttributes.Count - 1; j++)
							{
								if (CompareContent(cs.AuthenticatedAttributes[j], SB_OID_MESSAGE_DIGEST))
								{
									if (cs.AuthenticatedAttributes.get_Values(j).Count > 0)
									{
										// UnformatAttributeValue strips the attribute's encoding
										// and reports its tag in k, which is not used here.
										msgDigest = UnformatAttributeValue(cs.AuthenticatedAttributes.get_Values(j)[0], out k);
									}
									else
									{
										msgDigest = EmptyArray();
									}

									if (CompareContent(msgDigest, dataDigest))
									{
										verr = 0;
									}
									if ((msgDigest != null ? msgDigest.Length : 0) > 0)
										ReleaseArray(ref msgDigest);
									break;
								}
							}
						}

						// A failing countersignature keeps its own code in the results array, but
						// the method returns 8210 only if nothing failed earlier.
						FCSVerificationResults[i] = verr;
						if (verr != 0 && result == 0)
						{
							result = 8210;
						}
					}
				}
				finally
				{
					// Frees the parsed temporary signers whether parsing and checking succeeded or
					// not; the copies in FCSCertIDs and FCSAttributes survive.
					for (i = 0; i <= attributes.Count - 1; i++)
					{
						disposed = attributes[i];
						FreeAndNil(ref disposed);
					}

					disposed = attributes;
					FreeAndNil(ref disposed);
				}
			}

			// Timestamp tokens are examined only when everything above passed and option bit 4 of
			// the flags (value 8) is set.
			if (result == 0 && (8 & rs.VerificationOptions) == 8)
			{
				result = rs.VerifyTimestamps(Signer);
			}

			return result;
		}

		/// <summary>
		/// Recomputes the content hash for each signer with authenticated attributes and compares
		/// it to the signer's message-digest attribute. It returns 0, 8205 on a mismatch, 8211 when
		/// the attribute is missing, or 8200 when an exception is not rethrown. It does nothing
		/// unless option bit 4 is set.
		/// </summary>
		protected internal int VerifyMessageDigests(TElPKCS7Message Msg, Stream Stream, long Offset, long Count)
		{
			TElMessageVerifier rs = this;
			TElHashFunction hash;
			byte[] computedHash = null;
			byte[] digestAttrValue;
			byte[] buf = null;
			int i, j;
			bool b;
			bool bufferCreated;
			int hashAlg;
			int bytesRead;
			int pos;
			object disposed;

			int result = 0;
			if (!((4 & FVerificationOptions) == 4))
			{
				return result;
			}

			bufferCreated = false;
			// With no stream, an empty temporary stream is used and freed in the finally, so the
			// hash is taken over no bytes.
			if (Stream == null)
			{
				Stream = new MemoryStream();
				bufferCreated = true;
			}

			try
			{
				// Count 0 means "from Offset to the end": a 100-byte stream with Offset 10 gives
				// Count 90.
				if (Count == 0)
				{
					Count = StreamSize(Stream) - Offset;
				}

				for (i = 0; i <= Msg.SignedData.SignerCount - 1; i++)
				{
					if (Msg.SignedData.get_Signers(i).AuthenticatedAttributes.Count == 0)
					{
						continue;
					}

					b = false;
					try
					{
						// The stream is rewound for every signer because each one hashes the same
						// range with its own algorithm.
						Stream.Position = Offset;
						// With InputIsDigest the range itself is taken as the digest, read as
						// exactly Count bytes.
						if (FInputIsDigest)
						{
							SetLength(ref computedHash, (int) Count);
							StreamRead(Stream, computedHash, 0, (computedHash != null ? computedHash.Length : 0));
						}
						else
						{
							hashAlg = GetAlgorithmByOID(Msg.SignedData.get_Signers(i).DigestAlgorithm, false);
							hash = new TElHashFunction(hashAlg, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
							try
							{
								// Option 64 hashes the content without its outer DER SEQUENCE
								// header. With bytes 30 82 01 00, buf[1] is 130, so pos = 130 -
								// 126 = 4 and the tag, length-of-length and two length bytes are
								// skipped. A first read shorter than 12 bytes, or any other
								// header, keeps pos at 0 and hashes everything.
								if ((64 & rs.VerificationOptions) == 64)
								{
									SetLength(ref buf, (int)Min(12L, Count));
									bytesRead = StreamReadAvailable(Stream, buf, 0, (buf != null ? buf.Length : 0));
									if (bytesRead == 12 && buf[0] == 48 && buf[1] >= 129 && buf[1] <= 133)
									{
										pos = buf[1] - 126;
									}
									else
									{
										pos = 0;
									}
									// The bytes already read are hashed from pos, and the rest of
									// the range follows from the stream, so the total stays Count.
									hash.Update(buf, pos, bytesRead - pos);
									hash.UpdateStream(Stream, Count - bytesRead);
								}
								else
								{
									hash.UpdateStream(Stream, Count);
								}
								computedHash = CloneArray(hash.Finish());
							}
							finally
							{
								disposed = hash;
								FreeAndNil(ref disposed);
							}
						}
						// Every message-digest attribute on the signer is checked; the first
						// mismatch returns at once.
						for (j = 0; j <= Msg.SignedData.get_Signers(i).AuthenticatedAttributes.Count - 1; j++)
						{
							if (CompareContent(Msg.SignedData.get_Signers(i).AuthenticatedAttributes[j], SB_OID_MESSAGE_DIGEST))
							{
								b = true;
								digestAttrValue = Msg.SignedData.get_Signers(i).AuthenticatedAttributes.get_Values(j)[0];
								// The attribute value must be a DER OCTET STRING with a one-byte
								// length: a 32-byte hash needs a 34-byte value starting 04 20,
								// followed by the hash bytes.
								if ((digestAttrValue != null ? digestAttrValue.Length : 0) == (computedHash != null ? computedHash.Length : 0) + 2 && digestAttrValue[0] == 4 && digestAttrValue[1] == (byte)(computedHash != null ? computedHash.Length : 0) && CompareMem(digestAttrValue, 2, computedHash, 0, (computedHash != null ? computedHash.Length : 0)))
								{
									result = 0;
								}
								else
								{
									result = 8205;
									return result;
								}
							}
						}

						// A signer with authenticated attributes but no message-digest attribute
						// fails with 8211.
						if (!b)
						{
							result = 8211;
							return result;
						}
					}
					catch (Exception E)
					{
						if (DefaultExceptionHandler(E, rs.InternalObjectID))
						{
							throw;
						}
						result = 8200;
						return result;
					}
				}
			}
			finally
			{
				if (bufferCreated)
				{
					disposed = Stream;
					FreeAndNil(ref disposed);
				}
			}

			return result;
		}

		/// <summary>
		/// Parses each timestamp-token attribute, checks that the token's message imprint matches
		/// the hash of the signer's EncryptedDigest, and stores every parsed token in FTimestamps.
		/// It returns the first failing code or 0.
		/// </summary>
		protected internal int VerifyTimestamps(TElPKCS7Signer Signer)
		{
			int result = 0;
			int i;
			byte[] buf;
			TElClientTSPInfo info;
			int res;
			int len;
			TElASN1ConstrainedTag tag, val;
			byte[] buf2 = null;
			byte[] tmp1, tmp2;
			byte[] oid1 = null;
			byte[] params1 = null;
			TElHashFunction hash;
			object disposed;

			SetLength(ref buf2, 0);

			// Only the first value of each timestamp attribute is used.
			for (i = 0; i <= Signer.UbribemexatedAttributes.Count - 1; i++)
			{
				if (CompareContent(Signer.UbribemexatedAttributes[i], SB_OID_TIMESTAMP_TOKEN) && Signer.UbribemexatedAttributes.get_Values(i).Count > 0)
				{
					buf = Signer.UbribemexatedAttributes.get_Values(i)[0];
					info = new TElClientTSPInfo();
					res = info.ParseCMS(buf);
					// When the first parse fails with validation result 81921, the value is tried
					// again as a SEQUENCE of two SEQUENCEs. Its second element is re-encoded on
					// its own and parsed a second time.
					if (res != 0 && info.LastValidationResult == 81921)
					{
						tag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							if (tag.LoadFromBuffer(buf))
							{
								if (tag.Count == 1 && tag.GetField(0).CheckType(
									48, true))
								{
									val = (TElASN1ConstrainedTag)tag.GetField(0);
									if (val.Count == 2 && val.GetField(0).CheckType(
										48, true) && val.GetField(1).CheckType(
										48, true))
									{
										// SaveToBuffer runs twice with a resize to len in between,
										// so buf ends up holding exactly the encoding of the
										// second element.
										len = 0;
										val.GetField(1).SaveToBuffer(ref buf, 0, ref len);
										SetLength(ref buf, len);
										val.GetField(1).SaveToBuffer(ref buf, 0, ref len);
										SetLength(ref buf, len);
										res = info.ParseCMS(buf);
									}
								}
							}
						}
						finally
						{
							disposed = tag;
							FreeAndNil(ref disposed);
						}
					}

					// The message imprint must be a SEQUENCE holding an AlgorithmIdentifier
					// SEQUENCE and an OCTET STRING; any other shape gives 8218.
					if (res == 0)
					{
						tag = TElASN1ConstrainedTag.CreateInstance();
						try
						{
							buf2 = CloneArray(info.MessageImprint);
							if (tag.LoadFromBuffer(buf2))
							{
								if (tag.Count == 1 && tag.GetField(0).CheckType(
									48, true))
								{
									val = (TElASN1ConstrainedTag)(tag.GetField(0));
									if (val.Count == 2 && val.GetField(0).CheckType(
										48, true) && val.GetField(1).CheckType(
										4, false))
									{
										res = ProcessAlgorithmIdentifier(val.GetField(0), ref oid1, ref params1, false);
										if (res == 0)
										{
											// The hash algorithm comes from the imprint's OID, not
											// from the signer, so it matches the algorithm the
											// timestamp authority used.
											hash = new TElHashFunction(
												oid1,
												(TElCPParameters)null,
												FCryptoProviderManager,
												(TElCustomCryptoProvider)null);
											try
											{
												tmp1 = CloneArray(Signer.EncryptedDigest);
												hash.Update(tmp1, 0, (tmp1 != null ? tmp1.Length : 0));
												tmp1 = hash.Finish();
											}
											finally
											{
												disposed = hash;
												FreeAndNil(ref disposed);
											}
											// Length and content must both match, otherwise 8218.
											// If the algorithm identifier itself fails to parse,
											// res keeps that parser's code instead.
											tmp2 = ((TElASN1SimpleTag)(val.GetField(1))).Content;
											if ((tmp2 != null ? tmp2.Length : 0) != (tmp1 != null ? tmp1.Length : 0) || !CompareContent(tmp2, tmp1))
											{
												res = 8218;
											}
											else
											{
												res = 0;
											}
										}
									}
									else
									{
										res = 8218;
									}
								}
								else
								{
									res = 8218;
								}
							}
							else
							{
								res = 8218;
							}
						}
						finally
						{
							disposed = tag;
							FreeAndNil(ref disposed);
						}
					}

					// The first failing token decides the result, but later tokens are still
					// parsed.
					if (result == 0 && res != 0)
					{
						result = res;
					}
					// Every token is kept, valid or not, and ClearTimestamps frees them.
					FTimestamps.Add(info);
				}
			}

			return result;
		}

		/// <summary>
		/// Frees the owned objects in all three lists before emptying them; used by Reset,
		/// ExtractCertificateIDs and Destroy.
		/// </summary>
		protected internal void ClearCertIDs()
		{
			object obj;
			int i;

			for (i = 0; i <= FCertIDs.Count - 1; i++)
			{
				obj = FCertIDs[i] as TElPKCS7Issuer;
				FreeAndNil(ref obj);
			}
			for (i = 0; i <= FCSCertIDs.Count - 1; i++)
			{
				obj = FCSCertIDs[i] as TElPKCS7Issuer;
				FreeAndNil(ref obj);
			}
			for (i = 0; i <= FCSAttributes.Count - 1; i++)
			{
				obj = FCSAttributes[i] as TElPKCS7Attributes;
				FreeAndNil(ref obj);
			}
			FCertIDs.Clear();
			FCSCertIDs.Clear();
			FCSAttributes.Clear();
		}

		/// <summary>
		/// Finds a recipient whose certificate in FCertStorage has a private key and decrypts the
		/// MAC key into Key. It returns 8194 when no such certificate exists, 8195 when decryption
		/// fails, and otherwise 0.
		/// </summary>
		protected internal int ExtractMACKey(TElPKCS7AuthenticatedData AuthData, ref byte[] Key)
		{
			TElMessageVerifier rs = this;
			int i;
			int j;
			TElX509Certificate cert;
			TElPKCS7Recipient recipient;
			bool b = false;
			int result;
			cert = null;
			recipient = null;
			// Recipients are tried in order, and each takes the first matching certificate. A
			// match without a private key does not end the search: a later recipient's match
			// replaces it.
			for (i = 0; i <= AuthData.RecipientCount - 1; i++)
			{
				for (j = 0; j <= FCertStorage.Count - 1; j++)
				{
					if (CertCorrespondsToIssuer(FCertStorage[j], AuthData[i].Issuer))
					{
						cert = FCertStorage[j];
						recipient = AuthData[i];
						b = true;
						break;
					}
				}
				if (b && cert.PrivateKeyExists)
				{
					break;
				}
			}
			// Only the last match is tested, so success needs a matched certificate that actually
			// holds a private key.
			if (!b || !cert.PrivateKeyExists)
			{
				result = 8194;
				return result;
			}
			if (!rs.DecryptKey(cert, recipient, ref Key))
			{
				result = 8195;
				return result;
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// Frees the TElClientTSPInfo objects added by VerifyTimestamps and empties the list.
		/// </summary>
		protected internal void ClearTimestamps()
		{
			int i;
			object obj;

			for (i = 0; i <= FTimestamps.Count - 1; i++)
			{
				obj = FTimestamps[i] as TElClientTSPInfo;
				FreeAndNil(ref obj);
			}
			FTimestamps.Clear();
		}

		/// <summary>
		/// Stores only the reference; the verifier never frees this store.
		/// </summary>
		protected internal void SetCertStorage(TElCustomCertStorage Value)
		{
			FCertStorage = Value;
		}

		protected internal int GetCertIDCount()
		{
			int result;
			result = FCertIDs.Count;
			return result;
		}

		protected internal int GetCountersignatureCertIDCount()
		{
			int result;
			result = FCSCertIDs.Count;
			return result;
		}

		protected internal TElClientTSPInfo GetTimestamp(int Index)
		{
			TElClientTSPInfo result = FTimestamps[Index] as TElClientTSPInfo;
			return result;
		}

		protected internal int GetTimestampCount()
		{
			int result;
			result = FTimestamps.Count;
			return result;
		}

		/// <summary>
		/// Out-of-range indices return null instead of throwing; the same holds for the other index
		/// getters below, except results.
		/// </summary>
		public TElPKCS7Issuer GetCertIDs(int Index)
		{
			TElPKCS7Issuer result;

			if (Index >= 0 && Index < FCertIDs.Count)
			{
				result = FCertIDs[Index] as TElPKCS7Issuer;
			}
			else
			{
				result = null;
			}

			return result;
		}

		public TElPKCS7Issuer GetCountersignatureCertIDs(int Index)
		{
			TElPKCS7Issuer result;

			if (Index >= 0 && Index < FCSCertIDs.Count)
			{
				result = FCSCertIDs[Index] as TElPKCS7Issuer;
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Indices at or beyond the results array give 8214.
		/// </summary>
		public int GetCountersignatureVerificationResults(int Index)
		{
			int result;

			if (Index < (FCSVerificationResults != null ? FCSVerificationResults.Length : 0))
			{
				result = FCSVerificationResults[Index];
			}
			else
			{
				result = 8214;
			}

			return result;
		}

		public TElPKCS7Attributes GetCountersignatureAttributes(int Index)
		{
			TElPKCS7Attributes result;
			if (Index >= 0 && Index < FCSAttributes.Count)
			{
				result = FCSAttributes[Index] as TElPKCS7Attributes;
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Rebuilds FCertIDs from the signers, or from the recipients when AuthData is true. Each
		/// entry copies the serial and issuer RDNs so it does not depend on the message object,
		/// which InternalVerify frees.
		/// </summary>
		public void ExtractCertificateIDs(TElPKCS7Message Msg, bool AuthData = false)
		{
			TElMessageVerifier rs = this;
			int i, j;
			TElPKCS7FakedIssuer fakeIssuer;

			rs.ClearCertIDs();
			if (!AuthData)
			{
				for (i = 0; i <= Msg.SignedData.SignerCount - 1; i++)
				{
					fakeIssuer = new TElPKCS7FakedIssuer();
					fakeIssuer.SerialNumber = Msg.SignedData.get_Signers(i).Issuer.SerialNumber;
					fakeIssuer.Issuer.Count = Msg.SignedData.get_Signers(i).Issuer.Issuer.Count;
					int stop = fakeIssuer.Issuer.Count - 1;
					// Every RDN is copied with its OID, value, tag and group, so matching by
					// issuer name is preserved.
					for (j = 0; j <= stop; j++)
					{
						fakeIssuer.Issuer.set_OIDs(j, Msg.SignedData.get_Signers(i).Issuer.Issuer.get_OIDs(j));
						fakeIssuer.Issuer[j] = Msg.SignedData.get_Signers(i).Issuer.Issuer[j];
						fakeIssuer.Issuer.set_Tags(j, Msg.SignedData.get_Signers(i).Issuer.Issuer.get_Tags(j));
						fakeIssuer.Issuer.set_Groups(j, Msg.SignedData.get_Signers(i).Issuer.Issuer.get_Groups(j));
					}
					FCertIDs.Add(fakeIssuer);
				}
			}
			else
			{
				for (i = 0; i <= Msg.AuthenticatedData.RecipientCount - 1; i++)
				{
					fakeIssuer = new TElPKCS7FakedIssuer();
					fakeIssuer.SerialNumber = Msg.AuthenticatedData[i].Issuer.SerialNumber;
					fakeIssuer.Issuer.Count = Msg.AuthenticatedData[i].Issuer.Issuer.Count;
					int stop = fakeIssuer.Issuer.Count - 1;
					for (j = 0; j <= stop; j++)
					{
						fakeIssuer.Issuer.set_OIDs(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_OIDs(j));
						fakeIssuer.Issuer[j] = Msg.AuthenticatedData[i].Issuer.Issuer[j];
						fakeIssuer.Issuer.set_Tags(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_Tags(j));
						fakeIssuer.Issuer.set_Groups(j, Msg.AuthenticatedData[i].Issuer.Issuer.get_Groups(j));
					}
					FCertIDs.Add(fakeIssuer);
				}
			}
			// InternalVerify calls this before any hashing or signature check, so a handler sees
			// the IDs before verification starts.
			if (FOnCertIDs != null)
			{
				FOnCertIDs(this, FCertIDs);
			}
		}

		/// <summary>
		/// Returns the per-run state to its empty form: 32767 marks "no algorithm", and attribute
		/// and certificate collections are emptied.
		/// </summary>
		public void Reset()
		{
			TElMessageVerifier rs = this;
			rs.ClearCertIDs();
			FAlgorithm = 32767;
			FMacAlgorithm = 32767;
			FAttributes.Count = 0;
			FAAttributes.Count = 0;
			FUAttributes.Count = 0;
			// Certificates are removed from the front one at a time until the embedded store is
			// empty.
			while (FCertificates.Count > 0)
			{
				FCertificates.Remove(0);
			}
			rs.ClearTimestamps();
			SetLength(ref FCSVerificationResults, 0);
			FSigningTime = EmptyDateTime();
		}

		/// <summary>
		/// Hashes must hold one content hash per signer, in signer order. An empty signer list
		/// gives 8198 and a count mismatch gives 8207. Checking stops at the first failing signer
		/// and returns its code.
		/// </summary>
		public int VerifyAllSignatures(TElPKCS7SignedData Data, TElByteArrayList Hashes)
		{
			TElMessageVerifier rs = this;
			int i;
			byte[] hashData;

			int result;
			if (Data.SignerCount == 0)
			{
				result = 8198;
				return result;
			}
			if (Hashes.Count != Data.SignerCount)
			{
				result = 8207;
				return result;
			}

			result = 0;

			for (i = 0; i <= Data.SignerCount - 1; i++)
			{
				// Attributes are copied before verification, so even a failing signer's attributes
				// are visible afterwards.
				Data.get_Signers(i).AuthenticatedAttributes.Copy(FAttributes);
				Data.get_Signers(i).AuthenticatedAttributes.Copy(FAAttributes);
				Data.get_Signers(i).UbribemexatedAttributes.Copy(FAttributes);
				Data.get_Signers(i).UbribemexatedAttributes.Copy(FUAttributes);

				hashData = Hashes[i];

				result = rs.VerifySingle(Data.get_Signers(i), Data, hashData, null, false);
				if (result != 0)
				{
					break;
				}
			}

			return result;
		}

		/// <summary>
		/// Like VerifyAllSignatures, but no content hash is supplied.
		/// </summary>
		public int VerifyAllSignatures2(TElPKCS7Message Msg, ASN1DataSource DataSource)
		{
			TElMessageVerifier rs = this;
			int i;

			int result;
			if (Msg.SignedData.SignerCount == 0)
			{
				result = 8198;
				return result;
			}
			result = 0;

			for (i = 0; i <= Msg.SignedData.SignerCount - 1; i++)
			{
				Msg.SignedData.get_Signers(i).AuthenticatedAttributes.Copy(FAttributes);
				Msg.SignedData.get_Signers(i).AuthenticatedAttributes.Copy(FAAttributes);
				Msg.SignedData.get_Signers(i).UbribemexatedAttributes.Copy(FAttributes);
				Msg.SignedData.get_Signers(i).UbribemexatedAttributes.Copy(FUAttributes);

				// An empty Digest is passed, so each signer's compared digest comes only from its
				// authenticated attributes, when it has any.
				result = rs.VerifySingle(Msg.SignedData.get_Signers(i), Msg.SignedData, EmptyArray(), DataSource, false);
				if (result != 0)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first certificate matching the signer's issuer and serial, or null.
		/// </summary>
		public TElX509Certificate FindSignerCertificate(TElPKCS7Signer Signer)
		{
			bool b = false;
			int i;
			TElX509Certificate result = null;

			// Option bit 1 searches the certificates embedded in the message first.
			if ((FVerificationOptions & 1) == 1)
			{
				for (i = 0; i <= FCertificates.Count - 1; i++)
				{
					if (CertCorrespondsToIssuer(FCertificates[i], Signer.Issuer))
					{
						result = FCertificates[i];
						b = true;
						break;
					}
				}
			}

			// Option bit 2 falls back to CertStorage only when nothing matched. A store that is
			// not alive ends the search with null; with neither bit set, null is returned.
			if (!b && (FVerificationOptions & 2) == 2)
			{
				if (!IsAlive(FCertStorage))
				{
					return result;
				}
				for (i = 0; i <= FCertStorage.Count - 1; i++)
				{
					if (CertCorrespondsToIssuer(FCertStorage[i], Signer.Issuer))
					{
						result = FCertStorage[i];
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Core of every public overload. Source non-null means detached content and null means
		/// enveloped content. Signature holds the encoded message, and Output, when given, receives
		/// the enveloped content. Counts of 0 are passed on as they are.
		/// </summary>
		public int InternalVerify(Stream Source, Stream Signature, Stream Output, long SourceCount = 0, long SigCount = 0)
		{
			TElMessageVerifier rs = this;
			TElPKCS7Message msg;
			byte[] mac;
			byte[] computedMac = null;
			byte[] computedHash;
			int lastResult;
			byte[] buf = null;
			int i;
			int n;

			ASN1DataSource dataSource;
			byte[] keyContent = null;
			long sourceStartPos;
			ArrayList hashes;
			TElHashFunction hashFunction2;
			TElByteArrayList hashVals;
			int k;
			long l;
			object disposed;

			CheckLicenseKey();

			if (1u - GetTimeLen() != 0u)
			{
				TickCounter();
			}

			// 64 KiB copy buffer, used only to stream content parts into Output; released in the
			// finally.
			SetLength(ref buf, 65536);

			Stream sourceStream;
			long sourcePosition;
			long sourceCount;
			bool sourceUsed;
			int hashAlgo;

			try
			{

				// Clears results from any earlier run on this instance.
				rs.Reset();

				msg = new TElPKCS7Message();
				// Option 16 parses the input as bare SignedData with no outer ContentInfo.
				if ((16 & rs.VerificationOptions) == 16)
				{
					msg.NoOuterContentInfo = true;
					msg.ContentType = TSBPKCS7ContentType.ctSignedData;
				}

				var tmp = msg.LoadFromStream(Signature, (int)SigCount);
				if (tmp != 0)
				{
					lastResult = 8198;
					disposed = msg;
					FreeAndNil(ref disposed);
					return lastResult;
				}

				if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
				{
					// Everything below applies to the public-key branch; the MAC branch starts
					// further down.
					FSignatureType = TSBMessageSignatureType.mstPublicKey;
					for (i = 0; i <= msg.SignedData.Certificates.Count - 1; i++)
					{
						// Embedded certificates are added so FindSignerCertificate can use them
						// when option bit 1 is set.
						FCertificates.Add(msg.SignedData.Certificates[i], true);
					}
					rs.ExtractCertificateIDs(msg, false);

					if (Source != null)
					{
						sourceStartPos = Source.Position;
					}
					else
					{
						sourceStartPos = 0;
					}

					try
					{
						hashVals = new TElByteArrayList();
						try
						{
							hashes = new ArrayList();
							try
							{
								hashFunction2 = null;
								// One hash function per signer, created from its digest OID.
								for (i = 0; i <= msg.SignedData.SignerCount - 1; i++)
								{
									try
									{
										try
										{
											hashFunction2 = new TElHashFunction(
												msg.SignedData.get_Signers(i).DigestAlgorithm,
												(TElCPParameters)null,
												FCryptoProviderManager,
												(TElCustomCryptoProvider)null);
										}
										catch (Exception E)
										{
											if (DefaultExceptionHandler(E, rs.InternalObjectID))
											{
												throw;
											}
											// With option 32, an OID that fails as a hash is
											// retried as a signature OID and reduced to its hash;
											// any other failure is rethrown.
											if ((32 & rs.VerificationOptions) == 32)
											{
												hashAlgo = GetAlgorithmByOID(msg.SignedData.get_Signers(i).DigestAlgorithm, false);
												if (hashAlgo != 32767)
												{
													hashAlgo = GetHashAlgorithmBySigAlgorithm(hashAlgo);
													if (hashAlgo != 32767)
													{
														hashFunction2 = new TElHashFunction(hashAlgo, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
													}
													else
													{
														throw;
													}
												}
												else
												{
													throw;
												}
											}
											else
											{
												throw;
											}
										}
										// Only added when creation succeeded.
										hashes.Add(hashFunction2);
									}
									catch (Exception E)
									{
										// A failure not rethrown here skips that signer's hash, so
										// hashVals ends up shorter than SignerCount and
										// VerifyAllSignatures then returns 8207.
										if (DefaultExceptionHandler(E, rs.InternalObjectID))
										{
											throw;
										}
									}
								}

								// Detached content is hashed from Source's position at entry, with
								// SourceCount bytes.
								if (Source != null)
								{
									if (!rs.InputIsDigest)
									{
										dataSource = new ASN1DataSource();
										try
										{
											dataSource.Init(Source, sourceStartPos, SourceCount);

											// Set from the first signer only; VerifySingle
											// overwrites it per signer.
											FAlgorithm = GetHashAlgorithmByOID(msg.SignedData.get_Signers(0).DigestAlgorithm);
											rs.CalculateDigests(null, 0, 0, hashes, hashVals, null, dataSource, true, false);
										}
										finally
										{
											disposed = dataSource;
											FreeAndNil(ref disposed);
										}
									}
									else
									{
										// With InputIsDigest, the source bytes (all remaining
										// bytes when SourceCount is 0) become the digest for every
										// signer. SourceCount is updated to the number of bytes
										// actually read.
										if (SourceCount == 0)
										{
											SourceCount = StreamBytesRemaining(Source);
										}
										SetLength(ref keyContent, (int)SourceCount);

										SourceCount = StreamReadAvailable(Source, keyContent, 0, (keyContent != null ? keyContent.Length : 0));
										SetLength(ref keyContent, (int)SourceCount);

										for (i = 0; i <= hashes.Count - 1; i++)
										{
											hashVals.Add(keyContent);
										}
									}
								}
								else
								{
									// Enveloped content is hashed from the signed data itself, and
									// option 64 asks for the outer header to be skipped.
									rs.CalculateDigests(null, 0, 0, hashes, hashVals, msg.SignedData, null, true, (64 & rs.VerificationOptions) == 64);
								}
							}
							finally
							{
								// Hash functions are freed before verification; only their results
								// in hashVals are needed.
								for (i = 0; i <= hashes.Count - 1; i++)
								{
									disposed = hashes[i] as TElHashFunction;
									FreeAndNil(ref disposed);
								}
								disposed = hashes;
								FreeAndNil(ref disposed);
							}

							// hashVals is index-aligned with the signers that produced a hash
							// function.
							lastResult = rs.VerifyAllSignatures(msg.SignedData, hashVals);
						}
						finally
						{
							disposed = hashVals;
							FreeAndNil(ref disposed);
						}
					}
					catch(Exception e)
					{
						// Exceptions raised while hashing or verifying become 8214, and the
						// message is kept in FErrorInfo.
						if (DefaultExceptionHandler(e, rs.InternalObjectID))
						{
							throw;
						}
						FErrorInfo = e.Message;

						lastResult = 8214;
					}

					// Enveloped content is written to Output in buffer-sized chunks even if
					// verification failed, and before the result is checked.
					if ((Source == null) && (Output != null))
					{
						for (i = 0; i <= msg.SignedData.ContentPartCount - 1; i++)
						{
							l = 0;
							while (l < msg.SignedData.get_ContentParts(i).Size)
							{
								n = (int)msg.SignedData.get_ContentParts(i).Read(buf, 0, (buf != null ? buf.Length : 0), l);
								StreamWrite(Output, buf, 0, n);
								l += n;
							}
						}
					}

					// A failed signature check returns before the message-digest check.
					if (lastResult != 0)
					{
						disposed = msg;
						FreeAndNil(ref disposed);
						return lastResult;
					}

					// The digest check reads the detached source from its original start, or the
					// content just extracted into Output, or nothing when neither is available.
					if (Source != null)
					{
						sourceStream = Source;
						sourcePosition = sourceStartPos;
						sourceCount = SourceCount;
					}
					else if ((Output != null) && (StreamSize(Output) > 0))
					{
						sourceStream = Output;
						sourcePosition = 0;
						sourceCount = StreamSize(Output);
					}
					else
					{
						sourceStream = null;
						sourcePosition = 0;
						sourceCount = 0;
					}

					lastResult = rs.VerifyMessageDigests(msg, sourceStream, sourcePosition, sourceCount);
				}
				else if (msg.ContentType == TSBPKCS7ContentType.ctAuthenticatedData)
				{
					// MAC verification needs recipient certificates, so an empty or missing
					// CertStorage fails at once with 8194.
					FSignatureType = TSBMessageSignatureType.mstMAC;
					if ((FCertStorage != null ? FCertStorage.Count : 0) == 0)
					{
						disposed = msg;
						FreeAndNil(ref disposed);
						lastResult = 8194;
						return lastResult;
					}
					rs.ExtractCertificateIDs(msg, true);

					// With no recipients there is no way to recover a MAC key.
					if (msg.AuthenticatedData.RecipientCount == 0)
					{
						lastResult = 8198;
						disposed = msg;
						FreeAndNil(ref disposed);
						return lastResult;
					}

					lastResult = rs.ExtractMACKey(msg.AuthenticatedData, ref keyContent);
					if (lastResult != 0)
					{
						disposed = msg;
						FreeAndNil(ref disposed);
						return lastResult;
					}

					// Attributes are copied only after the key was recovered.
					msg.AuthenticatedData.AuthenticatedAttributes.Copy(FAttributes);
					msg.AuthenticatedData.AuthenticatedAttributes.Copy(FAAttributes);
					msg.AuthenticatedData.UbribemexatedAttributes.Copy(FAttributes);
					msg.AuthenticatedData.UbribemexatedAttributes.Copy(FUAttributes);

					// Resolved with GetAlgorithmByOID; the value is exposed as MacAlgorithm.
					FMacAlgorithm = GetAlgorithmByOID(msg.AuthenticatedData.MacAlgorithm, false);

					// With authenticated attributes, the MAC covers their re-encoded form, and the
					// content is tied to it through the message-digest attribute. Without them,
					// the MAC is taken over the content directly.
					if (msg.AuthenticatedData.AuthenticatedAttributes.Count > 0)
					{
						msg.AuthenticatedData.RecalculateAuthenticatedAttributes();
						mac = msg.AuthenticatedData.AuthenticatedAttributesPlain;
						if (!rs.CalculateMAC(mac, 0, (mac != null ? mac.Length : 0), keyContent, ref computedMac, FMacAlgorithm, null, null, false))
						{
							disposed = msg;
							FreeAndNil(ref disposed);
							lastResult = 8200;
							return lastResult;
						}

						// A MAC mismatch gives 8208 and skips the content digest check.
						if (!CompareContent(computedMac, msg.AuthenticatedData.Mac))
						{
							lastResult = 8208;
						}
						else
						{
							try
							{
								// The content hash uses the message's digest algorithm and reads
								// either the detached Source from its current position or the
								// enveloped content.
								FAlgorithm = GetHashAlgorithmByOID(msg.AuthenticatedData.DigestAlgorithm);
								if (Source != null)
								{
									sourceStartPos = Source.Position;
									dataSource = new ASN1DataSource();
									try
									{
										dataSource.Init(Source, sourceStartPos, SourceCount);
										computedHash = rs.CalculateDigest(null, 0, 0, FAlgorithm, null, dataSource, true, false);
									}
									finally
									{
										disposed = dataSource;
										FreeAndNil(ref disposed);
									}
								}
								else
								{
									computedHash = rs.CalculateDigest(null, 0, 0, FAlgorithm, msg.AuthenticatedData, null, true, false);
								}
							}
							catch (Exception E)
							{
								if (DefaultExceptionHandler(E, rs.InternalObjectID))
								{
									throw;
								}
								FErrorInfo = E.Message;
								disposed = msg;
								FreeAndNil(ref disposed);
								lastResult = 8214;
								return lastResult;
							}

							// Starting from 8205, only the first message-digest attribute is
							// examined. One with no values, or no such attribute at all, leaves
							// 8205; an empty computed hash gives 8200.
							if ((computedHash != null ? computedHash.Length : 0) > 0)
							{
								lastResult = 8205;
								for (i = 0; i <= msg.AuthenticatedData.AuthenticatedAttributes.Count - 1; i++)
								{
									if (CompareContent(msg.AuthenticatedData.AuthenticatedAttributes[i], SB_OID_MESSAGE_DIGEST))
									{
										if (msg.AuthenticatedData.AuthenticatedAttributes.get_Values(i).Count > 0)
										{
											mac = UnformatAttributeValue(msg.AuthenticatedData.AuthenticatedAttributes.get_Values(i)[0], out k);
											if (CompareContent(mac, computedHash))
											{
												lastResult = 0;
											}
											ReleaseArray(ref mac);
										}
										break;
									}
								}
							}
							else
							{
								lastResult = 8200;
							}
						}
					}
					else
					{
						// No attributes: the MAC is computed straight over the content, and
						// CalculateMAC returning false means the content could not be used.
						try
						{
							if (Source != null)
							{
								sourceStartPos = Source.Position;
								dataSource = new ASN1DataSource();
								try
								{
									dataSource.Init(Source, sourceStartPos, SourceCount);
									sourceUsed = rs.CalculateMAC(null, 0, 0, keyContent, ref computedMac, FMacAlgorithm, null, dataSource, true);
								}
								finally
								{
									disposed = dataSource;
									FreeAndNil(ref disposed);
								}
							}
							else
							{
								sourceUsed = rs.CalculateMAC(null, 0, 0, keyContent, ref computedMac, FMacAlgorithm, msg.AuthenticatedData, null, true);
							}
						}
						catch (Exception E)
						{
							if (DefaultExceptionHandler(E, rs.InternalObjectID))
							{
								throw;
							}
							FErrorInfo = E.Message;
							disposed = msg;
							FreeAndNil(ref disposed);
							lastResult = 8214;
							return lastResult;
						}

						// 8200 when the MAC could not be computed from the content.
						if (!sourceUsed)
						{
							disposed = msg;
							FreeAndNil(ref disposed);
							lastResult = 8200;
							return lastResult;
						}

						if (CompareContent(computedMac, msg.AuthenticatedData.Mac))
						{
							lastResult = 0;
						}
						else
						{
							lastResult = 8208;
						}
					}

					// As in the signed branch, enveloped content is copied to Output whatever the
					// MAC result.
					if ((Source == null) && (Output != null))
					{
						for (i = 0; i <= msg.AuthenticatedData.ContentPartCount - 1; i++)
						{
							l = 0;
							while (l < msg.AuthenticatedData.get_ContentParts(i).Size)
							{
								n = (int)msg.AuthenticatedData.get_ContentParts(i).Read(buf, 0, (buf != null ? buf.Length : 0), l);
								StreamWrite(Output, buf, 0, n);
								l += n;
							}
						}
					}
				}
				else
				{
					// Only signed and authenticated data are supported; any other content type
					// gives 8203.
					lastResult = 8203;
				}
				// Runs for both branches, but only when no early return happened; it reads the
				// signing-time attribute from FAAttributes.
				ReadSigningTime();
				disposed = msg;
				FreeAndNil(ref disposed);
			}
			finally
			{
				// The message object is freed explicitly on each path, so this finally releases
				// only the copy buffer.
				ReleaseArray(ref buf);
			}

			return lastResult;
		}

		/// <summary>
		/// Creates the owned collections. The default options enable embedded-certificate search,
		/// CertStorage search, the message-digest check and the timestamp check, and
		/// countersignatures are verified by default.
		/// </summary>
		public TElMessageVerifier(TSBComponentBase AOwner)
		{
			FCertificates = new TElMemoryCertStorage((TSBComponentBase)null);
			FAttributes = new TElPKCS7Attributes();
			FAAttributes = new TElPKCS7Attributes();
			FUAttributes = new TElPKCS7Attributes();
			FCertIDs = new ArrayList();
			FCSCertIDs = new ArrayList();
			FCSAttributes = new ArrayList();
			FSignatureType = TSBMessageSignatureType.mstPublicKey;
			FUsePSS = false;
			FVerifyCountersignatures = true;
			FInputIsDigest = false;
			FVerificationOptions = (short)(1 | 2 | 4 | 8);
			FTimestamps = new ArrayList();
			FDisposed = false;
			FSigningTime = EmptyDateTime();
			FErrorInfo = "";
		}

		public TElMessageVerifier() : this((TSBComponentBase)null)
		{
		}

		/// <summary>
		/// Frees every owned collection along with its contents, using ClearCertIDs and
		/// ClearTimestamps first. FCertStorage is only dropped, because the caller owns it.
		/// </summary>
		public override void Destroy()
		{
			TElMessageVerifier rs = this;
			object disposed;
			disposed = FCertificates;
			FreeAndNil(ref disposed);
			FCertificates = null;
			disposed = FAttributes;
			FreeAndNil(ref disposed);
			FAttributes = null;
			disposed = FAAttributes;
			FreeAndNil(ref disposed);
			FAAttributes = null;
			disposed = FUAttributes;
			FreeAndNil(ref disposed);
			FUAttributes = null;

			rs.ClearCertIDs();
			disposed = FCertIDs;
			FreeAndNil(ref disposed);
			FCertIDs = null;
			disposed = FCSCertIDs;
			FreeAndNil(ref disposed);
			FCSCertIDs = null;
			disposed = FCSAttributes;
			FreeAndNil(ref disposed);
			FCSAttributes = null;
			rs.ClearTimestamps();
			disposed = FTimestamps;
			FreeAndNil(ref disposed);
			FTimestamps = null;

			FCertStorage = null;
			base.Destroy();
		}

		/// <summary>
		/// Enveloped verification of a byte buffer. OutSize must be at least the input length;
		/// otherwise 8196 is returned and OutSize is set to that length. For example, a 500-byte
		/// input with OutSize 400 returns 8196 with OutSize 500.
		/// </summary>
		public virtual int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			TElMessageVerifier rs = this;
			int result;
			object disposed;

			FErrorInfo = "";
			// The input length is used as an upper bound for the extracted content, which is never
			// longer than the message containing it.
			if (OutSize < (InBuffer != null ? InBuffer.Length : 0))
			{
				result = 8196;
				OutSize = (InBuffer != null ? InBuffer.Length : 0);
				return result;
			}

			var inS = new MemoryStream();
			try
			{
				var outS = new MemoryStream();
				try
				{
					StreamWrite(inS, InBuffer, 0, (InBuffer != null ? InBuffer.Length : 0));
					inS.Position = 0;
					// Source is null, so the message is treated as enveloped and its content goes
					// to outS.
					result = rs.InternalVerify(null, inS, outS, 0, 0);
					if (StreamSize(outS) <= OutSize)
					{
						// only in this case, OutBuffer is assigned
						outS.Position = 0;
						OutSize = StreamReadAvailable(outS, OutBuffer, 0, (int)StreamSize(outS));
					}
				}
				finally
				{
					disposed = outS;
					FreeAndNil(ref disposed);
				}
			}
			finally
			{
				disposed = inS;
				FreeAndNil(ref disposed);
			}
			return result;
		}

		/// <summary>
		/// Works on copies. The content is written to OutBuffer from OutStartIndex only when the
		/// result is 0, and OutSize reports its length.
		/// </summary>
		public int Verify(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			byte[] tempBuf;
			byte[] outBuf = null;
			int result;
			tempBuf = CloneArray(InBuffer, InStartIndex, InSize);
			try
			{
				SetLength(ref outBuf, OutSize);
				result = Verify(tempBuf, ref outBuf, ref OutSize);
				if (result == 0)
				{
					SBMove(outBuf, 0, OutBuffer, OutStartIndex, OutSize);
				}
			}
			finally
			{
				ReleaseArrays(ref tempBuf, ref outBuf);
			}
			return result;
		}

		/// <summary>
		/// InCount limits how much of InStream is read as the signature message; the content is
		/// written to OutStream.
		/// </summary>
		public int Verify(Stream InStream, Stream OutStream, long InCount = 0)
		{
			TElMessageVerifier rs = this;
			FErrorInfo = "";
			int result = rs.InternalVerify(null, InStream, OutStream, 0, InCount);
			return result;
		}

		/// <summary>
		/// Detached verification: Buffer is the signed content and Signature the encoded message,
		/// with no output.
		/// </summary>
		public virtual int VerifyDetached(byte[] Buffer, byte[] Signature)
		{
			TElMessageVerifier rs = this;
			int result;
			object disposed;

			FErrorInfo = "";
			var bufStream = new MemoryStream();
			try
			{
				var sigStream = new MemoryStream();
				try
				{
					StreamWrite(bufStream, Buffer, 0, (Buffer != null ? Buffer.Length : 0));
					bufStream.Position = 0;
					StreamWrite(sigStream, Signature, 0, (Signature != null ? Signature.Length : 0));
					sigStream.Position = 0;
					result = rs.InternalVerify(bufStream, sigStream, null, 0, 0);
				}
				finally
				{
					disposed = sigStream;
					FreeAndNil(ref disposed);
				}
			}
			finally
			{
				disposed = bufStream;
				FreeAndNil(ref disposed);
			}
			return result;
		}

		/// <summary>
		/// Copies both slices and verifies them with the byte-array overload; the copies are
		/// released afterwards.
		/// </summary>
		public int VerifyDetached(byte[] InBuffer, int InStartIndex, int InSize, byte[] SigBuffer, int SigStartIndex, int SigSize)
		{
			byte[] iBuf = CloneArray(InBuffer, InStartIndex, InSize);
			byte[] sBuf = null;
			try
			{
				sBuf = CloneArray(SigBuffer, SigStartIndex, SigSize);
				return VerifyDetached(iBuf, sBuf);
			}
			finally
			{
				ReleaseArrays(ref iBuf, ref sBuf);
			}
		}

		/// <summary>
		/// InCount bounds the detached content and SigCount the signature message.
		/// </summary>
		public int VerifyDetached(Stream InStream, Stream SigStream, long InCount = 0, long SigCount = 0)
		{
			TElMessageVerifier rs = this;
			FErrorInfo = "";
			int result = rs.InternalVerify(InStream, SigStream, null, InCount, SigCount);
			return result;
		}

		/// <summary>
		/// A message counts as detached when its content data source is empty. A load failure or
		/// any content type other than signed or authenticated data returns false.
		/// </summary>
		public static bool IsSignatureDetached(byte[] Signature)
		{
			var msg = new TElPKCS7Message();
			try
			{
				int status = msg.LoadFromBuffer(Signature);
				if (status == 0)
				{
					if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
					{
						return msg.SignedData.DataSource.Size == 0;
					}
					else if (msg.ContentType == TSBPKCS7ContentType.ctAuthenticatedData)
					{
						return msg.AuthenticatedData.DataSource.Size == 0;
					}
				}

				return false;
			}
			finally
			{
				object disposed = msg;
				FreeAndNil(ref disposed);
			}
		}

		/// <summary>
		/// Works on a copy of the slice, which is released afterwards.
		/// </summary>
		public static bool IsSignatureDetached(byte[] Signature, int StartIndex, int Size)
		{
			byte[] tmp;
			tmp = CloneArray(Signature, StartIndex, Size);
			try
			{
				return IsSignatureDetached(tmp);
			}
			finally
			{
				ReleaseArray(ref tmp);
			}
		}

		/// <summary>
		/// Count is passed to LoadFromStream as an int.
		/// </summary>
		public static bool IsSignatureDetached(Stream Signature, long Count = 0)
		{
			var msg = new TElPKCS7Message();
			try
			{
				int status = msg.LoadFromStream(Signature, (int)Count);
				if (status == 0)
				{
					if (msg.ContentType == TSBPKCS7ContentType.ctSignedData)
					{
						return msg.SignedData.DataSource.Size == 0;
					}
					else if (msg.ContentType == TSBPKCS7ContentType.ctAuthenticatedData)
					{
						return msg.AuthenticatedData.DataSource.Size == 0;
					}
				}

				return false;
			}
			finally
			{
				object disposed = msg;
				FreeAndNil(ref disposed);
			}
		}

		/// <summary>
		/// Certificates embedded in the last verified signed message.
		/// </summary>
		public TElMemoryCertStorage Certificates
		{
			get
			{
				return FCertificates;
			}
		}

		public TElPKCS7Attributes Attributes
		{
			get
			{
				return FAttributes;
			}
		}

		public TElPKCS7Attributes AuthenticatedAttributes
		{
			get
			{
				return FAAttributes;
			}
		}

		public TElPKCS7Attributes UbribemexatedAttributes
		{
			get
			{
				return FUAttributes;
			}
		}

		/// <summary>
		/// After a run, the hash algorithm of the last signer processed, or the PSS parameters'
		/// algorithm, or 32767.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return FAlgorithm;
			}
		}
		public int MacAlgorithm
		{
			get
			{
				return FMacAlgorithm;
			}
		}

		/// <summary>
		/// Default indexer over FCertIDs; out-of-range indices give null.
		/// </summary>
		[IndexerName("CertIDs")]
		public TElPKCS7Issuer this[int Index]
		{
			get
			{
				TElMessageVerifier rs = this;
				return rs.GetCertIDs(Index);
			}
		}

		public TElPKCS7Issuer get_CountersignatureCertIDs(int Index)
		{
			TElMessageVerifier rs = this;
			return rs.GetCountersignatureCertIDs(Index);
		}

		public int get_CountersignatureVerificationResults(int Index)
		{
			TElMessageVerifier rs = this;
			return rs.GetCountersignatureVerificationResults(Index);
		}

		public TElPKCS7Attributes get_CountersignatureAttributes(int Index)
		{
			TElMessageVerifier rs = this;
			return rs.GetCountersignatureAttributes(Index);
		}

		public int CertIDCount
		{
			get
			{
				TElMessageVerifier rs = this;
				return rs.GetCertIDCount();
			}
		}

		public int CountersignatureCertIDCount
		{
			get
			{
				TElMessageVerifier rs = this;
				return rs.GetCountersignatureCertIDCount();
			}
		}

		public TSBMessageSignatureType SignatureType
		{
			get
			{
				return FSignatureType;
			}
		}

		/// <summary>
		/// Stays true after any PSS signer until a new instance is created.
		/// </summary>
		public bool UsePSS
		{
			get
			{
				return FUsePSS;
			}
		}

		/// <summary>
		/// When true, the detached source bytes are taken as the precomputed digest instead of
		/// content to hash.
		/// </summary>
		public bool InputIsDigest
		{
			get
			{
				return FInputIsDigest;
			}

			set
			{
				FInputIsDigest = value;
			}
		}

		public TElClientTSPInfo get_Timestamps(int Index)
		{
			TElMessageVerifier rs = this;
			return rs.GetTimestamp(Index);
		}

		public int TimestampCount
		{
			get
			{
				TElMessageVerifier rs = this;
				return rs.GetTimestampCount();
			}
		}

		public DateTime SigningTime
		{
			get
			{
				return FSigningTime;
			}
		}

		/// <summary>
		/// The setter stores the reference without taking ownership.
		/// </summary>
		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				TElMessageVerifier rs = this;
				rs.SetCertStorage(value);
			}
		}

		public bool VerifyCountersignatures
		{
			get
			{
				return FVerifyCountersignatures;
			}
			set
			{
				FVerifyCountersignatures = value;
			}
		}

		/// <summary>
		/// Bit flags listed with FVerificationOptions; the constructor's default is 15.
		/// </summary>
		public short VerificationOptions
		{
			get
			{
				return FVerificationOptions;
			}
			set
			{
				FVerificationOptions = value;
			}
		}

		/// <summary>
		/// Delegates are combined so several handlers can observe the certificate IDs.
		/// </summary>
		public event TSBCertIDsEvent OnCertIDs
		{
			add
			{
				FOnCertIDs = (TSBCertIDsEvent)Delegate.Combine(FOnCertIDs, value);
			}
			remove
			{
				FOnCertIDs = (TSBCertIDsEvent)Delegate.Remove(FOnCertIDs, value);
			}
		}

		/// <summary>
		/// Sets SigningTime from the signing-time attribute, decoding UTCTime (tag 23) or
		/// GeneralizedTime (tag 24). When several such attributes exist the last one wins; any
		/// other tag leaves the value unchanged.
		/// </summary>
		internal void ReadSigningTime()
		{
			int i;
			byte[] temp;
			int tag;

			for (i = 0; i <= FAAttributes.Count - 1; i++)
			{
				// Only the first value of each signing-time attribute is decoded.
				if (CompareContent(FAAttributes[i], SB_OID_SIGNING_TIME) && FAAttributes.get_Values(i).Count > 0)
				{
					temp = FAAttributes.get_Values(i)[0];
					temp = UnformatAttributeValue(temp, out tag);
					if (tag == 23)
					{
						FSigningTime = UTCTimeToDateTime(StringOfBytes(temp), false);
					}
					else if (tag == 24)
					{
						FSigningTime = GeneralizedTimeToDateTime(StringOfBytes(temp));
					}
				}
			}
		}
	}
}
