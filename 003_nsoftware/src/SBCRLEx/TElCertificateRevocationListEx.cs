/*
 * Builds, signs and serializes a certificate revocation list with the private key of an issuing
 * certificate, as DER or PEM, to a buffer or a stream. SaveToBuffer picks a signature algorithm
 * from the certificate's key algorithm and the preferred hash setting, copies the certificate's
 * subject into the issuer, encodes the list body through SaveCertList and signs it with
 * SignCertList. Every output path ends in that buffer method: the out overloads pass a size of -1
 * to get an exactly sized array, while the stream methods call twice, first to learn the size and
 * then to fill it. A real signing run keeps the signed bytes and the signature in fields, so
 * GetTBS later returns exactly what was signed.
 */
using System;
using System.IO;
using SBBaseClasses;
using SBTypes;
using SBUtils;

#pragma warning disable 1591

namespace SBCRLEx
{
	[PopulateAsyncMethods(true)]
	public class TElCertificateRevocationListEx : SBCRL.TElCertificateRevocationList
	{
		/// <summary>
		/// Preferred hash setting, read only by SaveToBuffer when the key algorithm is 0, 4 or 21;
		/// values matching no case there fall to that branch's default.
		/// </summary>
		internal int FPreferredHashAlg;
		
		/// <summary>
		/// Exact bytes signed in the last full signing run; empty until then, and left untouched by
		/// size-only runs.
		/// </summary>
		internal byte[] TbsBytes;


		/// <summary>
		/// Signs Buffer with the certificate's key under FSignatureAlgorithm, which SaveToBuffer
		/// must have set first. With SizeCheck true it returns a zero-filled array of the
		/// signature's length, so the caller can measure the encoded result without keeping a
		/// signature; with SizeCheck false it returns the real signature and copies both it and
		/// Buffer into FSignature and TbsBytes.
		/// </summary>
		protected internal byte[] SignCertList(byte[] Buffer, SBX509.TElX509Certificate Certificate, bool SizeCheck)
		{
			SBPublicKeyCrypto.TElPublicKeyCrypto Crypto;
			SBPublicKeyCrypto.TElPublicKeyMaterial PK;
			object Obj;
			{
				SBPublicKeyCrypto.TElPublicKeyCryptoFactory Factory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					Crypto = Factory.CreateInstance(FSignatureAlgorithm.Algorithm);
					PK = Certificate.KeyMaterial;
				}
				finally
				{
					Obj = Factory;
					// The factory is freed whether or not CreateInstance throws; only the engine
					// it made is kept.
					SBUtils.__Global.FreeAndNil(ref Obj);
				}
			}
			if ((Crypto == null) || (PK == null))
				throw new SBCRL.EElCRLError("Cryptographic engine or Key Material are empty");
			byte[] Sign = null;
			try
			{
				PK.LoadParameters(FSignatureAlgorithm);
				Crypto.KeyMaterial = PK;
				if (Crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
				  (Crypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				Crypto.LoadParameters(FSignatureAlgorithm);
				int Size = 0;
				// Called with a zero size first so the engine reports the length the signature
				// needs; Sign is then sized to it.
				Crypto.SignDetached(Buffer, 0, Buffer != null ? (int)(Buffer.Length) : 0, ref Sign, 0, ref Size);
				SBUtils.__Global.SetLength(ref Sign, Size);
				if (!SizeCheck)
				{
					// Second call fills the now sized array with the actual signature.
					Crypto.SignDetached(Buffer, 0, Buffer != null ? (int)(Buffer.Length) : 0, ref Sign, 0, ref Size);
					SBUtils.__Global.SetLength(ref Sign, Size);
					SBUtils.__Global.SetLength(ref TbsBytes, Buffer != null ? (int)(Buffer.Length) : 0);
					SBUtils.__Global.SetLength(ref FSignature, Size);
					SBBufferUtils.__Global.SBMove(Buffer, 0, TbsBytes, 0, TbsBytes != null ? (int)(TbsBytes.Length) : 0);
					SBBufferUtils.__Global.SBMove(Sign, 0, FSignature, 0, FSignature != null ? (int)(FSignature.Length) : 0);
				}
				else
				{
					// Size-only run: the bytes are zeroed, so the result has the right length but
					// no signature content.
					SBBufferUtils.__Global.FillChar(Sign, Size, 0, 0);
				}
			}
			finally
			{
				Obj = Crypto;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			return Sign;
		}

		/// <summary>
		/// Once a full signing run has stored TbsBytes, returns a copy of them instead of
		/// re-encoding through the base class, so the result matches the signed bytes.
		/// </summary>
		protected internal override byte[] GetTBS()
		{
			byte[] RetVal;
			if ((TbsBytes != null ? TbsBytes.Length : 0) > 0)
				RetVal = SBBufferUtils.__Global.CloneArray(TbsBytes);
			else
				RetVal = base.GetTBS();
			return RetVal;
		}

		public TElCertificateRevocationListEx(SBBaseClasses.TSBComponentBase AOwner)
		{
			// 32767 matches no case in any SaveToBuffer switch, so each key-algorithm branch uses
			// its default until PreferredHashAlgorithm is set.
			FPreferredHashAlg = 32767;
		}

		public TElCertificateRevocationListEx() : this(null)
		{
		}

		/// <summary>
		/// Passes Size -1, which makes the worker allocate Buffer at exactly the encoded length.
		/// </summary>
		public int SaveToBuffer(out byte[] Buffer, SBX509.TElX509Certificate Certificate)
		{
			int Result = 0;
			int Size = (int)(-1);
			Buffer = null;
			Result = SaveToBuffer(ref Buffer, ref Size, Certificate);
			return Result;
		}

		/// <summary>
		/// Size is both input and output: -1 allocates Buffer itself; 0 runs with a placeholder
		/// signature and reports the needed size with 8717; any other value is taken as the room
		/// already in Buffer. Returns 0 on success and writes the encoded list to FCRLBinary too.
		/// </summary>
		public int SaveToBuffer(ref byte[] Buffer, ref int Size, SBX509.TElX509Certificate Certificate)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
				throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			int RetVal;
			int TagSize;
			int hashOID;
			int conIndex;
			object Obj;
			SBASN1Tree.TElASN1ConstrainedTag seqTag = null;
			SBASN1Tree.TElASN1ConstrainedTag pkSeqTag = null;
			SBASN1Tree.TElASN1ConstrainedTag dataTag = null;
			byte[] szTag = null;
			SBASN1Tree.TElASN1SimpleTag sigTag = null;
			try
			{
				// Signing needs the private key; without it 8714 is returned before anything
				// changes.
				if (!Certificate.PrivateKeyExists)
					return 8714;
				if (Certificate.PublicKeyAlgorithm == 0)
				{
					// Example: with key algorithm 0 and the default preference 32767, no case
					// matches and hashOID becomes 8.
					switch (FPreferredHashAlg)
					{
						case 28929:
							hashOID = 3;
							break;
						case 28930:
							hashOID = 2;
							break;
						case 28931:
							hashOID = 1;
							break;
						case 28932:
							hashOID = 8;
							break;
						case 28933:
							hashOID = 9;
							break;
						case 28934:
							hashOID = 10;
							break;
						case 28935:
							hashOID = 7;
							break;
						case 28937:
							hashOID = 13;
							break;
						case 28943:
							hashOID = 48;
							break;
						case 28944:
							hashOID = 50;
							break;
						case 28945:
							hashOID = 51;
							break;
						case 28946:
							hashOID = 49;
							break;
						case 28947:
							hashOID = 62;
							break;
						case 28948:
							hashOID = 63;
							break;
						case 28949:
							hashOID = 64;
							break;
						case 28950:
							hashOID = 65;
							break;
						case 28951:
							hashOID = 66;
							break;
						case 28952:
							hashOID = 67;
							break;
						case 28953:
							hashOID = 68;
							break;
						case 28954:
							hashOID = 69;
							break;
						default:
							hashOID = 8;
							break;
					}
				}
				else if (Certificate.PublicKeyAlgorithm == 11)
				{
					hashOID = 11;
				}
				else if (Certificate.PublicKeyAlgorithm == 4)
				{
					// Example: key algorithm 4 with preference 28937 has no case here, so it falls
					// to the default 5.
					switch (FPreferredHashAlg)
					{
						case 28929:
							hashOID = 5;
							break;
						case 28935:
							hashOID = 34;
							break;
						case 28932:
							hashOID = 35;
							break;
						case 28943:
							hashOID = 60;
							break;
						case 28946:
							hashOID = 61;
							break;
						case 28949:
							hashOID = 86;
							break;
						case 28950:
							hashOID = 87;
							break;
						default:
							hashOID = 5;
							break;
					}
				}
				else if (Certificate.PublicKeyAlgorithm == 21)
				{
					switch (FPreferredHashAlg)
					{
						case 28929:
							hashOID = 15;
							break;
						case 28932:
							hashOID = 18;
							break;
						case 28933:
							hashOID = 19;
							break;
						case 28934:
							hashOID = 20;
							break;
						case 28935:
							hashOID = 17;
							break;
						case 28937:
							hashOID = 32;
							break;
						case 28943:
							hashOID = 56;
							break;
						case 28944:
							hashOID = 58;
							break;
						case 28945:
							hashOID = 59;
							break;
						case 28946:
							hashOID = 57;
							break;
						case 28947:
							hashOID = 78;
							break;
						case 28948:
							hashOID = 79;
							break;
						case 28949:
							hashOID = 80;
							break;
						case 28950:
							hashOID = 81;
							break;
						case 28951:
							hashOID = 82;
							break;
						case 28952:
							hashOID = 83;
							break;
						case 28953:
							hashOID = 84;
							break;
						case 28954:
							hashOID = 85;
							break;
						default:
							hashOID = 18;
							break;
					}
				}
				else if (SBX509.__Global.IsEdDSAPublicKeyAlgorithm(Certificate.PublicKeyAlgorithm))
				{
					hashOID = 93;
				}
				else if (SBX509.__Global.IsMLDSAPublicKeyAlgorithm(Certificate.PublicKeyAlgorithm))
				{
					// For this family the key algorithm value itself is used as the signature
					// algorithm identifier.
					hashOID = Certificate.PublicKeyAlgorithm;
				}
				else if (SBX509.__Global.IsMLKEMPublicKeyAlgorithm(Certificate.PublicKeyAlgorithm))
				{
					// Keys of this family, like any key algorithm not listed, yield 8715 and
					// nothing is signed.
					return 8715;
				}
				else if (Certificate.PublicKeyAlgorithm == 23)
				{
					hashOID = 25;
				}
				else if (Certificate.PublicKeyAlgorithm == 24)
				{
					hashOID = 26;
				}
				else
				{
					return 8715;
				}
				if (FSignatureAlgorithm != null)
				{
					Obj = FSignatureAlgorithm;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FSignatureAlgorithm = null;
				}
				try
				{
					// If creation throws, DefaultExceptionHandler decides between rethrowing and
					// returning 8706.
					FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateByAlgorithm(hashOID);
				}
				catch (Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						throw;
					return 8706;
				}
				// When both sides are PSS identifiers, the certificate's own parameters replace
				// the defaults of the new identifier.
				if ((FSignatureAlgorithm is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier) && (Certificate.PublicKeyAlgorithmIdentifier is SBAlgorithmIdentifier.TElRSAPSSAlgorithmIdentifier))
				{
					FSignatureAlgorithm.Assign(Certificate.PublicKeyAlgorithmIdentifier);
				}
				// The list's issuer is set to the signing certificate's subject, entry by entry
				// with cloned OIDs and values plus their tags and groups.
				FIssuer.Count = Certificate.SubjectRDN.Count;
				for (conIndex = 0; conIndex < Certificate.SubjectRDN.Count; conIndex++)
				{
					FIssuer.set_OIDs(conIndex, SBBufferUtils.__Global.CloneArray(Certificate.SubjectRDN.get_OIDs(conIndex)));
					FIssuer[conIndex] = SBBufferUtils.__Global.CloneArray(Certificate.SubjectRDN[conIndex]);
					FIssuer.set_Tags(conIndex, Certificate.SubjectRDN.get_Tags(conIndex));
					FIssuer.set_Groups(conIndex, Certificate.SubjectRDN.get_Groups(conIndex));
				}
				seqTag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
				// 48 is the ASN.1 SEQUENCE tag; it holds the list body, the algorithm identifier
				// and the signature, in that order.
				seqTag.TagId = 48;
				dataTag = (SBASN1Tree.TElASN1ConstrainedTag)(seqTag.GetField(seqTag.AddField(true)));
				SaveCertList(dataTag, Certificate);
				pkSeqTag = (SBASN1Tree.TElASN1ConstrainedTag)(seqTag.GetField(seqTag.AddField(true)));
				FSignatureAlgorithm.SaveToTag(pkSeqTag);
				sigTag = (SBASN1Tree.TElASN1SimpleTag)(seqTag.GetField(seqTag.AddField(false)));
				// 3 is the ASN.1 BIT STRING tag; the zero byte put before the signature below is
				// its unused-bits count.
				sigTag.TagId = 3;
				TagSize = 0;
				SBUtils.__Global.SetLength(ref szTag, 0);
				// First call with an empty buffer and size 0 gets the encoded length of the body;
				// the second fills the sized buffer.
				dataTag.SaveToBuffer(ref szTag, ref TagSize);
				SBUtils.__Global.SetLength(ref szTag, TagSize);
				dataTag.SaveToBuffer(ref szTag, ref TagSize);
				SBUtils.__Global.SetLength(ref szTag, TagSize);
				try
				{
					// Size 0 means a size query, so only a zero-filled signature of the right
					// length is made.
					sigTag.Content = SBBufferUtils.__Global.SBConcatArrays(0, SignCertList(szTag, Certificate, Size == 0));
				}
				catch (Exception ex)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, InternalObjectID))
						throw;
					return 8715;
				}
				if ((sigTag.Content != null ? sigTag.Content.Length : 0) == 0)
				{
					RetVal = 8716;
				}
				else
				{
					TagSize = 0;
					byte[] SizeBuf = null;
					seqTag.SaveToBuffer(ref SizeBuf, ref TagSize);
					// Example: Size 0 with a 500-byte encoding gives Size 532 and 8717, and
					// nothing is written.
					if ((TagSize > Size) && (Size != -1))
					{
						Size = (int)(TagSize + 32);
						RetVal = 8717;
					}
					else
					{
						if (Size == -1)
						{
							Size = (int)(TagSize);
							SBUtils.__Global.SetLength(ref Buffer, Size);
						}
						seqTag.SaveToBuffer(ref Buffer, ref TagSize);
						Size = (int)(TagSize);
						RetVal = 0;
						// The encoded list is also kept in FCRLBinary.
						SBUtils.__Global.SetLength(ref FCRLBinary, Size);
						SBBufferUtils.__Global.SBMove(Buffer, 0, FCRLBinary, 0, FCRLBinary != null ? (int)(FCRLBinary.Length) : 0);
					}
				}
				Obj = seqTag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				seqTag = null;
			}
			finally
			{
				// Only szTag is released here; seqTag is freed on the normal path above.
				SBUtils.__Global.ReleaseArray(ref szTag);
			}
			return RetVal;
		}

		public int SaveToBufferPEM(out byte[] Buffer, SBX509.TElX509Certificate Certificate, string Passphrase = "")
		{
			int Result = 0;
			int Size = (int)(-1);
			Buffer = null;
			Result = SaveToBufferPEM(ref Buffer, ref Size, Certificate, Passphrase);
			return Result;
		}

		/// <summary>
		/// Encodes to DER through SaveToBuffer first, then wraps the result in PEM with the "X509
		/// CRL" header and Passphrase; a DER failure code is returned unchanged, and a failed PEM
		/// step gives 8716.
		/// </summary>
		public int SaveToBufferPEM(ref byte[] Buffer, ref int Size, SBX509.TElX509Certificate Certificate, string Passphrase = "")
		{
			byte[] hexBuf = null;
			int RetVal;
			try
			{
				RetVal = SaveToBuffer(out hexBuf, Certificate);
				if (RetVal != 0)
					{
						return RetVal;
					}
				if (!SBPEM.__Global.Encode(hexBuf, ref Buffer, ref Size, "X509 CRL", false, Passphrase))
					RetVal = 8716;
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref hexBuf);
			}
			return RetVal;
		}

		public int SaveToStream(System.IO.Stream Stream, SBX509.TElX509Certificate Certificate)
		{
			byte[] szTag = null;
			int SZ;
			int RetVal;
			try
			{
				SZ = 0;
				SBUtils.__Global.SetLength(ref szTag, 0);
				// Size query with SZ 0: on success it answers 8717 and sets SZ to the encoded
				// length plus 32, so the second call fits. On an error SZ stays 0 and the second
				// call returns the same code.
				SaveToBuffer(ref szTag, ref SZ, Certificate);
				SBUtils.__Global.SetLength(ref szTag, SZ);
				RetVal = SaveToBuffer(ref szTag, ref SZ, Certificate);
				if (RetVal == 0)
				{
					// SZ now holds the real encoded length, which may be shorter than the array.
					Stream.Write(szTag, 0, (int)(SZ));
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref szTag);
			}
			return RetVal;
		}

		public int SaveToStreamPEM(System.IO.Stream Stream, SBX509.TElX509Certificate Certificate, string Passphrase = "")
		{
			byte[] szTag = null;
			int SZ;
			int RetVal;
			try
			{
				SZ = 0;
				// First call only learns the PEM size; its result code is ignored and the second
				// call's code decides.
				SaveToBufferPEM(ref szTag, ref SZ, Certificate, Passphrase);
				SBUtils.__Global.SetLength(ref szTag, SZ);
				RetVal = SaveToBufferPEM(ref szTag, ref SZ, Certificate, Passphrase);
				if (RetVal != 0)
					return RetVal;
				Stream.Write(szTag, 0, (int)(SZ));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref szTag);
			}
			return RetVal;
		}

		/// <summary>
		/// Hash preference used when SaveToBuffer picks the signature algorithm; it has no effect
		/// for key algorithms outside the three switch branches.
		/// </summary>
		public int PreferredHashAlgorithm
		{
			get { return FPreferredHashAlg; }
			set { FPreferredHashAlg = value; }
		}
	}

}
