using System;
using System.IO;

using SBUtils;
using SBStrUtils;
using SBHashFunction;
using SBSymmetricCrypto;
using SBX509Ext;
using SBASN1Tree;
using SBBufferUtils;

namespace SBX509
{
	public partial class TElX509Certificate : SBBaseClasses.TSBControlBase
	{
		/// <summary>
		/// Expects Tag to be the TBSCertificate SEQUENCE; `i` always points at the next unread
		/// child, and optional fields advance it only when present.
		/// </summary>
		internal void ParseTbsCertificate(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElX509Certificate lc = this;
			FtbsCertificate.Clear();
			int i = 0;
			FCertificateOffset = (int)Tag.TagOffset;
			FCertificateSize = (int)Tag.TagSize;
			// Version is optional: only an explicit [0] wrapper holding exactly one INTEGER
			// counts, otherwise version 1 is assumed and `i` stays at 0 so the serial is read from
			// the first child.
			if (Tag.GetField(i).CheckType(0xa0, true) && SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).Count == 1 && SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(0).CheckType(0x02, false))
			{
				byte[] content = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(0)).Content;
				// The stored version is the encoded value plus one, e.g. an encoded 2 gives
				// FVersion 3; an empty INTEGER falls back to 1.
				if ((content != null ? ((System.Array)content).Length : 0) > 0)
				{
					FtbsCertificate.FVersion = (byte)(content[0] + 1);
				}
				else
				{
					FtbsCertificate.FVersion = 1;
				}
				i++;
			}
			else
			{
				FtbsCertificate.FVersion = 1;
			}
			// Every mandatory field repeats this pair of checks: there must be a child left, and
			// it must carry the expected tag.
			if (i >= Tag.Count)
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			if (!Tag.GetField(i).CheckType(0x02, false))
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			byte[] serialContent = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).Content;
			FtbsCertificate.FSerialNumber = SBBufferUtils.__Global.CloneArray(serialContent);
			FNegativeSerial = false;
			// An empty serial INTEGER is normalised to a single zero byte so later code always
			// sees at least one byte.
			if ((FtbsCertificate.FSerialNumber != null ? ((System.Array)FtbsCertificate.FSerialNumber).Length : 0) < 1)
			{
				SBUtils.__Global.SetLength(ref FtbsCertificate.FSerialNumber, 1);
				FtbsCertificate.FSerialNumber[0] = 0;
			}
			// With the workaround on, a serial whose first byte is 0x80 or more gets a 0x00 prefix
			// (0x80 0x01 becomes 0x00 0x80 0x01) and FNegativeSerial records that the prefix was
			// added.
			if ((FtbsCertificate.FSerialNumber != null ? ((System.Array)FtbsCertificate.FSerialNumber).Length : 0) >= 1 && FtbsCertificate.FSerialNumber[0] >= 128 && __Global.NegativeSerialWorkaround)
			{
				FtbsCertificate.FSerialNumber = SBBufferUtils.__Global.SBConcatArrays((byte)0, FtbsCertificate.FSerialNumber);
				FNegativeSerial = true;
			}
			i++;
			if (i >= Tag.Count)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			try
			{
				FtbsCertificate.FSignatureIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)));
			}
			catch (SBAlgorithmIdentifier.EElAlgorithmIdentifierError ex)
			{
				// An algorithm-identifier failure is rethrown only if DefaultExceptionHandler asks
				// for it; otherwise the assignment is skipped and parsing continues with the
				// issuer.
				bool report = SBBaseClasses.__Global.DefaultExceptionHandler(ex, lc.InternalObjectID);
				if (report)
					throw;
			}

			i++;
			if (i >= Tag.Count)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			ParseRdnSequence(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)), FIssuerRDN);
			// The do/while runs k from 0 to Count-1, adding each issuer attribute to FIssuerName
			// by OID; an empty RDN list skips the loop.
			int last = FIssuerRDN.Count - 1;
			int k = 0;
			if (k <= last)
			{
				last++;
				do
				{
					lc.AddFieldByOID(ref FIssuerName, FIssuerRDN.get_OIDs(k), FIssuerRDN.get_Tags(k), FIssuerRDN[k]);
					k++;
				}
				while (k != last);
			}
			// Keeps the exact DER bytes of the issuer Name, copied out of FPData at the tag's
			// offset and size, rather than re-encoding the parsed form.
			SBUtils.__Global.SetLength(ref FEncodedIssuer, (int)SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).TagSize);
			SBBufferUtils.__Global.SBMove(FPData, (int)SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).TagOffset, FEncodedIssuer, 0, (FEncodedIssuer != null ? ((System.Array)FEncodedIssuer).Length : 0));
			i++;
			if (i >= Tag.Count)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			// Validity must hold exactly two children, read in order as NotBefore and NotAfter.
			if (SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).Count != 2)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			FtbsCertificate.FValidity.NotBefore = ReadTimeValue(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(0));
			FtbsCertificate.FValidity.NotAfter = ReadTimeValue(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(1));
			i++;
			if (i >= Tag.Count)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			ParseRdnSequence(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)), FSubjectRDN);
			last = FSubjectRDN.Count - 1;
			k = 0;
			if (k <= last)
			{
				last++;
				do
				{
					lc.AddFieldByOID(ref FSubjectName, FSubjectRDN.get_OIDs(k), FSubjectRDN.get_Tags(k), FSubjectRDN[k]);
					k++;
				}
				while (k != last);
			}
			i++;
			if (i >= Tag.Count)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (!Tag.GetField(i).CheckType(0x30, true))
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			LoadSubjectPublicKeyInfo(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)));
			i++;
			// Unless FIgnoreVersion is set, a version 1 certificate must end right after the
			// public key info, so any further child is rejected.
			if (!FIgnoreVersion && FtbsCertificate.FVersion <= 1 && i < Tag.Count)
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			if (i >= Tag.Count)
			{
				return;
			}
			// Optional [1] issuer unique ID; its content is a BIT STRING, so a leading zero
			// unused-bits byte is stripped when present.
			if (Tag.GetField(i).CheckType(0x81, false))
			{
				FtbsCertificate.FIssuerUniqueID = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).Content;
				if ((FtbsCertificate.FIssuerUniqueID != null ? ((System.Array)FtbsCertificate.FIssuerUniqueID).Length : 0) > 0 && FtbsCertificate.FIssuerUniqueID[0] == 0)
				{
					TElTBSCertificate tbs = FtbsCertificate;
					tbs.FIssuerUniqueID = SBStrUtils.__Global.SBCopy(tbs.FIssuerUniqueID, 1, (FtbsCertificate.FIssuerUniqueID != null ? ((System.Array)FtbsCertificate.FIssuerUniqueID).Length : 0) - 1);
				}
				i++;
			}
			if (i >= Tag.Count)
			{
				return;
			}
			// Optional [2] subject unique ID, handled the same way as the issuer one.
			if (Tag.GetField(i).CheckType(0x82, false))
			{
				FtbsCertificate.FSubjectUniqueID = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).Content;
				if ((FtbsCertificate.FSubjectUniqueID != null ? ((System.Array)FtbsCertificate.FSubjectUniqueID).Length : 0) > 0 && FtbsCertificate.FSubjectUniqueID[0] == 0)
				{
					TElTBSCertificate tbs = FtbsCertificate;
					tbs.FSubjectUniqueID = SBStrUtils.__Global.SBCopy(tbs.FSubjectUniqueID, 1, (FtbsCertificate.FSubjectUniqueID != null ? ((System.Array)FtbsCertificate.FSubjectUniqueID).Length : 0) - 1);
				}
				i++;
			}
			// Extensions need version 3: with version 2 or lower, any child left after the unique
			// IDs is rejected unless FIgnoreVersion is set.
			if (!FIgnoreVersion && FtbsCertificate.FVersion <= 2 && i < Tag.Count)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			if (i >= Tag.Count)
			{
				return;
			}
			if (!Tag.GetField(i).CheckType(0xa3, true))
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			// The [3] wrapper must contain exactly one SEQUENCE, whose children are the individual
			// Extension SEQUENCEs.
			if (!(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).Count == 1 && SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(0).CheckType(0x30, true)))
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
			// The reader writes parsed extensions into FCertificateExtensions and is freed in the
			// finally block even when an extension throws.
			TElExtensionReader ElExtensionReader = new TElExtensionReader(FCertificateExtensions, FStrictMode);
			try
			{
				int lastExt = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(0)).Count - 1;
				int extIndex = 0;
				if (extIndex <= lastExt)
				{
					lastExt++;
					do
					{
						if (!SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(0)).GetField(extIndex).CheckType(0x30, true))
						{
							throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
						}
						int fieldIndex = 0;
						SBASN1Tree.TElASN1ConstrainedTag extTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(i)).GetField(0)).GetField(extIndex));
						byte[] extOid;
						// Each Extension is OID, an optional BOOLEAN critical flag, then the OCTET
						// STRING value; the OID and value are mandatory.
						if (fieldIndex < extTag.Count && extTag.GetField(fieldIndex).CheckType(0x06, false))
						{
							extOid = SBASN1Tree.TElASN1CustomTag.op_Implicit(extTag.GetField(fieldIndex)).Content;
						}
						else
						{
							throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
						}
						fieldIndex++;
						bool? flag;
						if (extTag.Count > fieldIndex && extTag.GetField(fieldIndex).CheckType(0x01, false))
						{
							SBASN1Tree.TElASN1SimpleTag boolTag = SBASN1Tree.TElASN1CustomTag.op_Implicit(extTag.GetField(fieldIndex));
							// Critical is true only for a one-byte BOOLEAN equal to 0xFF; any
							// other content, or a missing BOOLEAN, gives false.
							flag = boolTag.Content != null && ((System.Array)boolTag.Content).Length == 1 && boolTag.Content[0] == 255;
							fieldIndex++;
						}
						else
						{
							flag = false;
						}
						byte[] extValue;
						if (extTag.Count > fieldIndex && extTag.GetField(fieldIndex).CheckType(0x04, false))
						{
							extValue = SBASN1Tree.TElASN1CustomTag.op_Implicit(extTag.GetField(fieldIndex)).Content;
						}
						else
						{
							throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
						}
						// The reader receives the raw OCTET STRING content; decoding the inner
						// value is left to ParseExtension.
						ElExtensionReader.ParseExtension(extOid, flag.Value, extValue);
						extIndex++;
					}
					while (extIndex != lastExt);
				}
			}
			finally
			{
				object o = ElExtensionReader;
				SBUtils.__Global.FreeAndNil(ref o);
				ElExtensionReader = (SBX509Ext.TElExtensionReader)o;
			}
			// Extensions must be the last TBS child; anything after them is rejected.
			i++;
			if (i < Tag.Count)
			{
				throw new SBX509Ext.EElCertificateError(20493, "Invalid certificate data");
			}
		}

		/// <summary>
		/// Replaces the certificate's outer signature algorithm: the old identifier is freed first,
		/// so if creation fails and the handler suppresses the error, the field stays as FreeAndNil
		/// left it.
		/// </summary>
		internal void ParseSignatureAlgorithm(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElX509Certificate lc = this;
			if (SBUtils.__Global.IsAlive(FSignatureAlgorithm))
			{
				object o = FSignatureAlgorithm;
				SBUtils.__Global.FreeAndNil(ref o);
				FSignatureAlgorithm = (SBAlgorithmIdentifier.TElAlgorithmIdentifier)o;
			}
			try
			{
				FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag);
			}
			catch (SBAlgorithmIdentifier.EElAlgorithmIdentifierError ex)
			{
				bool report = SBBaseClasses.__Global.DefaultExceptionHandler(ex, lc.InternalObjectID);
				if (report)
					throw;
			}
		}

		/// <summary>
		/// Computes an HMAC keyed by the password bytes over Salt using hash algorithm 29441, then
		/// frees the hash and key objects before returning the digest.
		/// </summary>
		internal static byte[] ComputeHmacDigest(string Pass, byte[] Salt)
		{
			SBHashFunction.TElHashFunction HashFunction;
			byte[] digest;
			SBHashFunction.TElHMACKeyMaterial HmacKey = new SBHashFunction.TElHMACKeyMaterial(null);
			HmacKey.Key = SBUtils.__Global.BytesOfString(Pass);
			HashFunction = new SBHashFunction.TElHashFunction(29441, HmacKey);
			// A null Salt is hashed as zero bytes.
			HashFunction.Update(Salt, 0, Salt != null ? ((System.Array)Salt).Length : 0);
			digest = HashFunction.Finish();
			object hashObj = HashFunction;
			SBUtils.__Global.FreeAndNil(ref hashObj);
			HashFunction = (TElHashFunction)hashObj;
			object keyObj = HmacKey;
			SBUtils.__Global.FreeAndNil(ref keyObj);
			HmacKey = (TElHMACKeyMaterial)keyObj;
			return digest;
		}

		/// <summary>
		/// PBKDF2-style derivation: each 20-byte block i is the XOR of Iterations chained HMAC
		/// outputs, the first computed over Salt followed by i as a 4-byte big-endian counter.
		/// </summary>
		internal void DeriveKeyPbkdf2(string Pass, byte[] Salt, int Iterations, int Size, ref byte[] Key)
		{
			int iHashSize;
			int lvBlocks;
			int iStart;
			byte[] msk = null;
			byte[] msh = null;
			iHashSize = 20;
			// Block count is Size divided by 20 rounded up, e.g. Size 24 gives (23 / 20) + 1 = 2
			// blocks, 40 bytes, later cut to 24; Size 0 gives one block cut to 0.
			lvBlocks = (Size - 1) / iHashSize + 1;
			SBUtils.__Global.SetLength(ref Key, lvBlocks * iHashSize);
			for (int blockCount = lvBlocks, i = 1; i <= blockCount; i++)
			{
				SBUtils.__Global.SetLength(ref msk, iHashSize);
				SBBufferUtils.__Global.FillChar(msk, iHashSize, (byte)0, 0);
				iStart = (Salt != null ? ((System.Array)Salt).Length : 0);
				// msh is rebuilt for each block as Salt plus a 4-byte slot, so the counter is
				// written after the salt bytes.
				SBUtils.__Global.SetLength(ref msh, iStart + 4);
				SBBufferUtils.__Global.SBMove(Salt, 0, msh, 0, iStart);
				SBBufferUtils.__Global.WriteDWordToByteArrayBE((uint)i, msh, 0 + iStart);
				// Each round feeds the previous HMAC output back in and XORs it into the
				// accumulator; with Iterations 0 the block stays all zeros.
				for (int lastIteration = Iterations - 1, j = 0; j <= lastIteration; j++)
				{
					msh = ComputeHmacDigest(Pass, msh);
					if (msh != null)
					{
						for (int k = 0; k < msh.Length; k++)
						{
							msk[k] = (byte)((uint)msk[k] ^ (uint)msh[k]);
						}
					}
				}
				SBBufferUtils.__Global.SBMove(msk, 0, Key, (i - 1) * iHashSize + 0, iHashSize);
			}
			// Trims the whole-block buffer down to the requested Size.
			SBUtils.__Global.SetLength(ref Key, Size);
		}

		/// <summary>
		/// Decrypts InSize bytes of InBuf from InIndex with 3DES-CBC into OutBuf at OutIndex, using
		/// PKCS#5 padding removal only when UsePadding is true, and returns the produced length.
		/// </summary>
		internal static int DecryptTripleDes(byte[] Key, byte[] IV, byte[] InBuf, int InIndex, int InSize, ref byte[] OutBuf, int OutIndex, bool UsePadding)
		{
			int Result;
			SBSymmetricCrypto.TElSymmetricKeyMaterial KeyMaterial = new SBSymmetricCrypto.TElSymmetricKeyMaterial(null);
			SBSymmetricCrypto.TEl3DESSymmetricCrypto SymmetricProvider = new SBSymmetricCrypto.TEl3DESSymmetricCrypto(SBConstants.__Global.SB_OID_DES_EDE3_CBC, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, null);
			try
			{
				KeyMaterial.Key = Key;
				KeyMaterial.IV = IV;
				SymmetricProvider.KeyMaterial = KeyMaterial;
				if (UsePadding)
				{
					SymmetricProvider.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
				}
				else
				{
					SymmetricProvider.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
				}
				// Result starts as the input size and is passed by ref, so Decrypt reports the
				// actual output length through it.
				Result = InSize;
				SymmetricProvider.Decrypt(InBuf, InIndex, InSize, ref OutBuf, OutIndex, ref Result);
				return Result;
			}
			finally
			{
				// Provider and key material are freed on both the normal and the exception path.
				object providerObj = SymmetricProvider;
				SBUtils.__Global.FreeAndNil(ref providerObj);
				SymmetricProvider = (TEl3DESSymmetricCrypto)providerObj;
				object keyObj = KeyMaterial;
				SBUtils.__Global.FreeAndNil(ref keyObj);
				KeyMaterial = (TElSymmetricKeyMaterial)keyObj;
			}
		}

		/// <summary>
		/// Returns a new 16-byte buffer filled by SBRndGenerate.
		/// </summary>
		internal static byte[] GenerateRandomBlock()
		{
			byte[] buffer = default(byte[]);
			SBUtils.__Global.SetLength(ref buffer, 16);
			SBRandom.__Global.SBRndGenerate(ref buffer, buffer != null ? ((System.Array)buffer).Length : 0);
			return buffer;
		}

		/// <summary>
		/// Applies RC4 with Key to Buffer in place using a fresh context each call; since RC4 is a
		/// keystream XOR, the same call encrypts or decrypts.
		/// </summary>
		internal static void TransformRc4(byte[] Key, ref byte[] Buffer)
		{
			SBRC4.TRC4Context C;
			byte[] D;
			C = default(SBRC4.TRC4Context);
			D = null;
			SBRC4.__Global.Initialize(ref C, Key);
			SBRC4.__Global.Encrypt(ref C, Buffer, ref D, (uint)(Buffer != null ? ((System.Array)Buffer).Length : 0));
			// The cipher output goes to the separate buffer D, and is then copied back over Buffer
			// so the caller's array holds the result.
			SBBufferUtils.__Global.SBMove(D, 0, Buffer, 0, (Buffer != null ? ((System.Array)Buffer).Length : 0));
		}
		/// <summary>
		/// Singleton meta-object for TElX509Certificate: converts implicitly to its System.Type
		/// through virtual ActualType, creates instances, and forwards the format-detection calls
		/// to static methods on TElX509Certificate with itself as the first argument.
		/// </summary>
		public class MetaClass
		{
			public static readonly TElX509Certificate.MetaClass Instance;
			protected internal MetaClass()
			{
			}
			static MetaClass()
			{
				Instance = new TElX509Certificate.MetaClass();
			}
			public virtual System.Type ActualType()
			{
				return typeof(TElX509Certificate);
			}
			public static implicit operator System.Type(TElX509Certificate.MetaClass aInst)
			{
				return aInst.ActualType();
			}
			/// <summary>
			/// Forwards to ProbeCertificateBufferFormat, unlike the public buffer overload of
			/// DetectCertFileFormat, which forwards to DetectCertBufferFormat.
			/// </summary>
			protected internal virtual int DetectCertFileFormatOld(byte[] Buffer, int Index, int Size)
			{
				return SBX509.TElX509Certificate.ProbeCertificateBufferFormat(this, Buffer, Index, Size);
			}
			public object @new(SBBaseClasses.TSBComponentBase AOwner)
			{
				return new TElX509Certificate(AOwner);
			}
			public object @new()
			{
				return new TElX509Certificate();
			}
			public virtual int DetectCertFileFormat(string FileName)
			{
				return SBX509.TElX509Certificate.DetectCertFileFormatByPath(this, FileName);
			}
			public virtual int DetectCertFileFormat(System.IO.Stream Stream)
			{
				return SBX509.TElX509Certificate.DetectCertStreamFormat(this, Stream);
			}
			public virtual int DetectCertFileFormat(byte[] Buffer, int Index, int Size)
			{
				return SBX509.TElX509Certificate.DetectCertBufferFormat(this, Buffer, Index, Size);
			}
			/// <summary>
			/// Key-format detection takes the password as well, passed straight through to the
			/// static detector.
			/// </summary>
			public virtual int DetectKeyFileFormat(System.IO.Stream Stream, string Password)
			{
				return SBX509.TElX509Certificate.DetectKeyStreamFormat(this, Stream, Password);
			}
			public virtual int DetectKeyFileFormat(string FileName, string Password)
			{
				return SBX509.TElX509Certificate.DetectKeyFileFormatByPath(this, FileName, Password);
			}
			public virtual int DetectKeyFileFormat(byte[] Buffer, int Index, int Size, string Password)
			{
				return SBX509.TElX509Certificate.DetectKeyBufferFormat(this, Buffer, Index, Size, Password);
			}
		}
	}
}
