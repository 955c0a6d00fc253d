/*
 * Implements elliptic-curve integrated encryption (ECIES) as a streaming cipher: the sender makes
 * a fresh key pair on the recipient's curve and writes its public point first, then the symmetric
 * ciphertext, then a MAC tag. The receiver reads that point back and repeats the key agreement
 * with its own private key. Both directions share one path: KeyAgreement produces a shared secret,
 * DeriveKeyKDF stretches it into an encryption key and a MAC key, a CBC cipher from the symmetric
 * factory is set up, and InitializeMAC starts an HMAC over the ciphertext. Calls must run in the
 * order initialize, any number of updates, then finalize. FPubKey, FMAC and FSymmetricCrypto carry
 * state between those calls, and finalizing frees the cipher. Optional Base64 encoding can wrap
 * the input and the output, and each block-level method also has a size-query mode that runs when
 * OutSize is 0.
 */
using System;
using System.Collections.Generic;


using SBECIESCryptoConsts;
using SBSymmetricCrypto;
using SBCryptoProv;
using SBEncoding;
using SBConstants;
using SBHashFunction;
using SBSymmetricCryptoConsts;
using SBECIESCommon;
using SBTypes;
using SBBaseClasses;
using SBUtils;
using SBBufferUtils;
using SBStrUtils;
using SBMath;
using SBECMath;
using SBStreams;
using SBX509;
using SBPublicKeyCrypto;
using SBEncryptedKeyInfo;
using SBECCommon;
using SBAEAD;
using SBCustomCrypto;

namespace SBECIESCrypto
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElECIESCrypto : SBCustomCrypto.TElCustomCrypto
	{
		/// <summary>
		/// Identifiers compared against curve, field and algorithm values from the key material and
		/// the providers, plus error codes passed to EElECIESCryptoError; only their names give
		/// their meaning.
		/// </summary>
		private const int CustomCurve = 25088;
		private const int FieldTypeFp = 24577;
		private const int FieldTypeF2m = 24578;
		private const int DefaultEncAlgorithm = 28675;
		private const int Sha1Algorithm = 28929;
		private const int HmacSha1Algorithm = 29441;
		private const int ErrorOutputBufferTooSmall = 88080;
		private const int ErrorInvalidKey = 88098;
		
		/// <summary>
		/// Recipient key. Encryption reads its curve and public point QX/QY, and decryption reads
		/// its private scalar D and its domain parameters. It is held by reference, not copied.
		/// </summary>
		internal SBPublicKeyCrypto.TElECKeyMaterial FKeyMaterial;
		internal SBTypes.TSBProgressEvent FOnProgress;
		internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
		internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		
		internal SBSymmetricCrypto.TSBSymmetricCipherPadding FPadding;
		
		internal int FEncAlgorithm;
		internal int FHashAlgorithm;
		internal int FMACAlgorithm;
		
		internal TSBECIESKAType FKAType;
		internal TSBECIESKDFType FKDFType;
		internal TSBECIESKDFInterpretation FKDFInterpretation;
		/// <summary>
		/// Number of derived bytes used as the HMAC key. It starts equal to FTagSize but can be
		/// changed through MACKeySize.
		/// </summary>
		internal int FMACKeySize;
		/// <summary>
		/// Length in bytes of the MAC tag, which is the MAC algorithm's digest size in bits divided
		/// by 8. Decryption treats that many trailing input bytes as the tag.
		/// </summary>
		internal int FTagSize;
		internal byte[] FKDFOptionalInfo;
		internal byte[] FMACOptionalInfo;
		
		internal bool FUseCofactor;
		internal bool FBCCompatible;
		
		internal SBSymmetricCrypto.TSBSymmetricCryptoEncoding FInputEncoding;
		internal SBSymmetricCrypto.TSBSymmetricCryptoEncoding FOutputEncoding;
		
		internal SBEncoding.TSBBase64Context FInB64Ctx;
		internal SBEncoding.TSBBase64Context FOutB64Ctx;
		
		/// <summary>
		/// On encryption this holds the encoded ephemeral point (0x04 || X || Y) until the first
		/// data write emits it, then it is emptied. On decryption it collects incoming bytes until
		/// it reaches FPubKeySize.
		/// </summary>
		internal byte[] FPubKey;
		internal int FPubKeySize;
		/// <summary>
		/// During decryption this holds the most recent FTagSize bytes of ciphertext input. Those
		/// bytes are kept out of decryption because they may be the trailing tag.
		/// </summary>
		internal byte[] FMAC;
		
		internal byte[] FMacKey;
		
		/// <summary>
		/// Created per message by InitializeEncryption or by the first DecryptUpdate that completes
		/// the public key, and freed by FinalizeEncryption or FinalizeDecryption.
		/// </summary>
		internal SBSymmetricCrypto.TElSymmetricCrypto FSymmetricCrypto;
		/// <summary>
		/// HMAC instance keyed with FMacKey. InitializeMAC creates it and FinalizeMAC frees it.
		/// </summary>
		internal SBHashFunction.TElHashFunction FHashFunction;
		internal SBHashFunction.TElHMACKeyMaterial FHMACKeyMaterial;
		
		internal byte[] FIV;
		
		#region Setters
        internal void SetKDFOptionalInfo(byte[] Value)
        {
           // Stores a copy, so later changes to the caller's array do not alter the KDF input.
           FKDFOptionalInfo = SBBufferUtils.__Global.CloneArray(Value);
        }
        internal void SetMACOptionalInfo(byte[] Value)
        {
           FMACOptionalInfo = SBBufferUtils.__Global.CloneArray(Value);
        }
        internal void SetIV(byte[] Value)
        {
            FIV = SBBufferUtils.__Global.CloneArray(Value);
        }
		#endregion
		
		/// <summary>
		/// Raises OnProgress if it is set. The handler can set its ref flag to request a stop, and
		/// the method returns false in that case. With no handler it always returns true.
		/// </summary>
		protected internal bool DoProgress(long Total, long Current)
		{
			bool v = false;
			var result = default(bool);
			if (this.FOnProgress != null)
			{
				this.FOnProgress(this, Total, Current, ref v);
			}
			result = !v;
			return result;
		}
		
		protected internal void SetKeyMaterial(SBPublicKeyCrypto.TElECKeyMaterial Material)
		{
			FKeyMaterial = Material;
		}
		
		/// <summary>
		/// Multiplies the point (QX, QY) by scalar D on the curve named by FKeyMaterial and forms
		/// the shared secret from the result's coordinates according to FKAType. Encryption passes
		/// the ephemeral D with the recipient's point, and decryption passes the recipient's D with
		/// the sender's point, so both sides reach the same point.
		/// </summary>
		protected internal byte[] KeyAgreement(byte[] D, byte[] QX, byte[] QY)
		{
            TElECIESCrypto LThis = this;
			int i, PSize, VSize;
			TLInt DValue, QXValue, QYValue, AValue, BValue, PValue, Multiplier, RX, RY;
			
			byte[] V = null;
			
			byte[] Z = null;
			
			TElECKeyMaterial Material;
			TElHashFunction HashFunction;
			
			var result = SBUtils.__Global.EmptyArray();
			
			SBMath.__Global.LCreate(out DValue);
			SBMath.__Global.LCreate(out QXValue);
			SBMath.__Global.LCreate(out QYValue);
			SBMath.__Global.LCreate(out AValue);
			SBMath.__Global.LCreate(out BValue);
			SBMath.__Global.LCreate(out PValue);
			SBMath.__Global.LCreate(out Multiplier);
			SBMath.__Global.LCreate(out RX);
			SBMath.__Global.LCreate(out RY);
			
            Material = new TElECKeyMaterial();
			try
			{
				// Named curves are copied by identifier alone. A custom curve needs every
				// parameter, so the whole material is assigned.
				if (FKeyMaterial.Curve != CustomCurve)
				{
					Material.Curve = FKeyMaterial.Curve;
				}
				else
				{
					Material.Assign(FKeyMaterial);
				}
				
				// Coordinate byte length. For Fp it is ceil(bits(P)/8), so a 256-bit prime gives
				// (256+7)>>3 = 32. Otherwise one less bit is counted: P with 164 significant bits
				// gives (164+6)>>3 = 21.
				if (Material.FieldType == FieldTypeFp)
				{
					PSize = (SBBufferUtils.__Global.BufferBitCount(Material.P, 0, (Material.P).Length) + 7) >> 3;
				}
				else
				{
					PSize = (SBBufferUtils.__Global.BufferBitCount(Material.P, 0, (Material.P).Length) + 7 - 1) >> 3;
				}
				
				VSize = PSize;
				
				SBMath.__Global.PointerToLInt(ref PValue, Material.P, (Material.P).Length);
				
				SBECCommon.__Global.BufferToFieldElement(D, ref DValue, PValue);
				SBECCommon.__Global.BufferToFieldElement(QX, ref QXValue, PValue);
				SBECCommon.__Global.BufferToFieldElement(QY, ref QYValue, PValue);
				
				SBECCommon.__Global.BufferToFieldElement(Material.A, ref AValue, PValue);
				SBECCommon.__Global.BufferToFieldElement(Material.B, ref BValue, PValue);
				
				
				// Makes D equal to D times H by adding the original D H-1 more times. For H = 4
				// the loop runs for i = 2, 3, 4 and leaves 4D.
				if ((LThis.UseCofactor) && (Material.H > 1))
				{
					SBMath.__Global.LCopy(ref Multiplier, DValue);
					for (i = 2; i <= Material.H; i++)
						SBMath.__Global.LAdd(DValue, Multiplier, ref DValue);
				}
				
				// The Fp and F2m cases use separate point-multiplication routines. For any other
				// field type RX and RY stay at their created values.
				if (Material.FieldType == FieldTypeFp)
				{
					SBECMath.__Global.ECPFpExpJA(QXValue, QYValue, PValue, AValue, DValue, ref RX, ref RY, Material.Field);
				}
				else if (Material.FieldType == FieldTypeF2m)
				{
					SBECMath.__Global.ECPF2mPExpLDA(QXValue, QYValue, AValue, BValue, PValue, DValue, ref RX, ref RY, Material.Field);
				}

				// V receives the X coordinate and Z the Y coordinate, each in a buffer of the
				// coordinate byte length computed above.
				SBUtils.__Global.SetLength(ref V, PSize);
				SBMath.__Global.LIntToPointerTrunc(RX, ref V, ref PSize);
				
				SBUtils.__Global.SetLength(ref Z, VSize);
				SBMath.__Global.LIntToPointerTrunc(RY, ref Z, ref VSize);
				
				// The key agreement type is matched by ordinal. 0 gives X||Y, 1 gives X alone, 2
				// gives the SHA1Algorithm hash of X||Y, and 3 gives the hash of X alone. Any other
				// value leaves the empty array.
				switch ((int)(FKAType))
				{
					case 0:
						result = SBBufferUtils.__Global.SBConcatArrays((byte[])(V), (byte[])(Z));
						break;
					case 1:
						result = (byte[])(V).Clone();
						break;
					case 2:
						HashFunction = new TElHashFunction(Sha1Algorithm);
						HashFunction.Reset();
						HashFunction.Update(SBBufferUtils.__Global.SBConcatArrays((byte[])(V), (byte[])(Z)), 0, (SBBufferUtils.__Global.SBConcatArrays((byte[])(V), (byte[])(Z))).Length);
						result = HashFunction.Finish();
						break;
					case 3:
						HashFunction = new TElHashFunction(Sha1Algorithm);
						HashFunction.Reset();
						HashFunction.Update(V, 0, V.Length);
						result = HashFunction.Finish();
						break;
				}
				
				
				// In compatibility mode the encoded ephemeral point in FPubKey is placed before
				// the secret, so it goes into the KDF. Both sides hold the same point here: the
				// sender built it and the receiver read it.
				if (FBCCompatible)
				{
					result = SBBufferUtils.__Global.SBConcatArrays((byte[])(FPubKey), (byte[])result);
				}
			}
			finally
			{
				{
					object __tmpMaterial = Material;
					SBUtils.__Global.FreeAndNil(ref __tmpMaterial);
					Material = (SBPublicKeyCrypto.TElECKeyMaterial)__tmpMaterial;
				}
				SBMath.__Global.LDestroy(ref DValue);
				SBMath.__Global.LDestroy(ref Multiplier);
				SBMath.__Global.LDestroy(ref QXValue);
				SBMath.__Global.LDestroy(ref QYValue);
				SBMath.__Global.LDestroy(ref AValue);
				SBMath.__Global.LDestroy(ref BValue);
				SBMath.__Global.LDestroy(ref PValue);
				SBMath.__Global.LDestroy(ref RX);
				SBMath.__Global.LDestroy(ref RY);
				
				SBUtils.__Global.ReleaseArray(ref V);
				SBUtils.__Global.ReleaseArray(ref Z);
			}
			return result;
		}
		
		/// <summary>
		/// Concatenates hash(SharedSecret || counter || FKDFOptionalInfo) over successive 32-bit
		/// big-endian counters, then truncates the result to Size bytes.
		/// </summary>
		protected internal byte[] DeriveKeyKDF(byte[] SharedSecret, int Size)
		{
            TElECIESCrypto LThis = this;
			int i, L, SessionKeysCount;
			
			TElHashFunction HashFunction;
			
			byte[] V = null;
			byte[] R = null;
			var result = default(byte[]);
			if (GetMetaClass().IsHashAlgorithmSupported(FHashAlgorithm))
			{
				HashFunction = new TElHashFunction(FHashAlgorithm);
				try
				{
					try
					{
						// L is the digest length in whole bytes. A 160-bit digest gives
						// ((160-1)>>3)+1 = 20.
						L = (SBHashFunction.TElHashFunction.GetDigestSizeBits(FHashAlgorithm) - 1 >> 3) + 1;
						// Number of hash blocks needed, which is ceil(Size/L). For Size 36 and L
						// 20 it gives (35/20)+1 = 2.
						SessionKeysCount = (Size - 1) / L + 1;
						
						// KDF1 counts from 0 to count-1, and the other type counts from 1 to
						// count. Both loops produce the same number of blocks. With count 2, KDF1
						// hashes counters 0 and 1, while the other type hashes 1 and 2.
						if (LThis.KDFType == TSBECIESKDFType.ktKDF1)
						{
							i = 0;
							SessionKeysCount -= 1;
						}
						else
						{
							i = 1;
						}
						
						SBUtils.__Global.SetLength(ref R, 0);
						for (; i <= SessionKeysCount; i++)
						{
							V = SBBufferUtils.__Global.SBConcatArrays((byte[])(SharedSecret), (byte[])(SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)i)), (byte[])(FKDFOptionalInfo));
							
							HashFunction.Reset();
							HashFunction.Update(V, 0, (V).Length);
							
							R = SBBufferUtils.__Global.SBConcatArrays((byte[])(R), (byte[])(HashFunction.Finish()));
						}
						
						// Trims the concatenated digests to exactly Size bytes. In the example
						// above, 40 bytes become 36.
						SBUtils.__Global.SetLength(ref R, Size);
						
						result = (byte[])(R).Clone();
					}
					finally
					{
						{
							object __tmpHashFunction = HashFunction;
							SBUtils.__Global.FreeAndNil(ref __tmpHashFunction);
							HashFunction = (SBHashFunction.TElHashFunction)__tmpHashFunction;
						}
						SBUtils.__Global.ReleaseArrays(ref V, ref R);
					}
				}
				catch (System.Exception E)
				{
					// Any failure inside is rethrown as-is when the default handler asks for that.
					// Otherwise it is wrapped in an ECIES error that keeps only the message.
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, LThis.InternalObjectID))
						throw;
					throw new SBECIESCrypto.EElECIESCryptoError(E.Message);
				}
			}
			else
			{
				throw new SBECIESCrypto.EElECIESCryptoError(string.Format("Unsupported hash algorithm {0}", SBStrUtils.__Global.IntToStr(FHashAlgorithm)));
			}
			return result;
		}
		
		/// <summary>
		/// Discards any earlier HMAC state and keys a new HMAC of algorithm FMACAlgorithm with the
		/// current FMacKey. The key must already be derived, which is why both initialization paths
		/// call this last.
		/// </summary>
		protected internal void InitializeMAC()
		{
            TElECIESCrypto LThis = this;
			if (FHashFunction != null)
			{
				{
					object __tmpFHashFunction = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref __tmpFHashFunction);
					FHashFunction = (SBHashFunction.TElHashFunction)__tmpFHashFunction;
				}
			}
			
			if (FHMACKeyMaterial != null)
			{
				{
					object __tmpFHMACKeyMaterial = FHMACKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref __tmpFHMACKeyMaterial);
					FHMACKeyMaterial = (SBHashFunction.TElHMACKeyMaterial)__tmpFHMACKeyMaterial;
				}
			}
			
			FHMACKeyMaterial = new TElHMACKeyMaterial();
			FHMACKeyMaterial.Key = FMacKey;
			try
			{
				FHashFunction = new TElHashFunction(FMACAlgorithm, FHMACKeyMaterial, FCryptoProviderManager);
			}
			catch (System.Exception E)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(E, LThis.InternalObjectID))
					throw;
			}
		}
		
		/// <summary>
		/// Compares two tags by OR-ing the XOR of every byte pair without exiting early. The loop
		/// time therefore depends only on the length, not on where the tags differ. Null or unequal
		/// lengths return false.
		/// </summary>
		private static bool TagsEqual(byte[] A, byte[] B)
		{
			if ((A == null) || (B == null) || (A.Length != B.Length))
				return false;
			int Diff = 0;
			for (int i = 0; i < A.Length; i++)
				Diff |= A[i] ^ B[i];
			return Diff == 0;
		}
		
		protected internal void UpdateMAC(byte[] Mes, int MesIndex, int MesSize)
		{
			FHashFunction.Update(Mes, MesIndex, MesSize);
		}
		
		/// <summary>
		/// Closes the HMAC by adding FMACOptionalInfo (or nothing when it is null). In
		/// compatibility mode an 8-byte buffer that is never written is also added. The digest is
		/// returned and the HMAC object is freed, so InitializeMAC must run again before the next
		/// message.
		/// </summary>
		protected internal byte[] FinalizeMAC()
		{
			byte[] Dummy = null;
			var result = default(byte[]);
			FHashFunction.Update(FMACOptionalInfo, 0, (FMACOptionalInfo == null) ? 0 : (FMACOptionalInfo).Length);
			
			if (FBCCompatible)
			{
				SBUtils.__Global.SetLength(ref Dummy, 8);
				FHashFunction.Update(Dummy, 0, (Dummy).Length);
			}
			
			result = (byte[])(FHashFunction.Finish()).Clone();
			{
				object __tmpFHashFunction = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref __tmpFHashFunction);
				FHashFunction = (SBHashFunction.TElHashFunction)__tmpFHashFunction;
			}
			return result;
		}
		
		/// <summary>
		/// Handles the fact that the tag trails the ciphertext. The bytes held in FMAC are joined
		/// with the new input, and everything except the last FTagSize bytes is MACed and
		/// decrypted. Those last bytes go back into FMAC. For example, with a 20-byte tag, 20 held
		/// bytes plus 50 new bytes give 70; 50 are processed and 20 are held again.
		/// </summary>
		protected internal void InnerDecryptUpdate(byte[] Mes, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			var Joined = default(byte[]);
			try
			{
                TElECIESCrypto LThis = this;
				Joined = SBBufferUtils.__Global.SBConcatArrays((byte[])(FMAC), (byte[])(Mes));
				
				// There is not yet more than one tag's worth of data, so all of it is held and no
				// output is produced.
				if ((Joined).Length <= FTagSize)
				{
					FMAC = (byte[])(Joined).Clone();
					OutSize = 0;
					return;
				}
				
				int Size = (Joined).Length - FTagSize;
				
				SBUtils.__Global.SetLength(ref Mes, Size);
				SBBufferUtils.__Global.SBMove(Joined, 0, Mes, 0, Size);
				SBUtils.__Global.SetLength(ref FMAC, FTagSize);
				SBBufferUtils.__Global.SBMove(Joined, Size, FMAC, 0, FTagSize);

                LThis.UpdateMAC(Mes, 0, (Mes).Length);
				FSymmetricCrypto.DecryptUpdate(Mes, 0, (Mes).Length, ref OutBuffer, OutIndex, ref OutSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Mes, ref Joined);
			}
		}
		
		/// <summary>
		/// Checks all three algorithm identifiers against the supported lists before storing
		/// anything, then fills in the defaults: PKCS5 padding, coordinate key agreement, KDF1,
		/// encryption key before MAC key, binary encodings and empty byte arrays.
		/// </summary>
		public TElECIESCrypto(int EncAlgID, int HashAlgID, int MACAlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
		{
			FCryptoProvider = CryptoProvider;
			if (!GetMetaClass().IsEncAlgorithmSupported(EncAlgID)) throw new SBECIESCrypto.EElECIESCryptoError(String.Format("Unsupported encryption algorithm {0}", EncAlgID));
			if (!GetMetaClass().IsHashAlgorithmSupported(HashAlgID)) throw new SBECIESCrypto.EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", HashAlgID));
			if (!GetMetaClass().IsMACAlgorithmSupported(MACAlgID)) throw new SBECIESCrypto.EElECIESCryptoError(String.Format("Unsupported MAC algorithm {0}", MACAlgID));
			
			FEncAlgorithm = EncAlgID;
			FHashAlgorithm = HashAlgID;
			FMACAlgorithm = MACAlgID;
			// The tag is the full HMAC output. A 160-bit MAC digest gives a 20-byte tag and, by
			// default, a 20-byte MAC key.
			FTagSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(FMACAlgorithm) >> 3;
			FMACKeySize = FTagSize;
			
			FPadding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			
			FKAType = TSBECIESKAType.katCoordinate;
			FKDFType = TSBECIESKDFType.ktKDF1;
			FKDFInterpretation = TSBECIESKDFInterpretation.kiEncMac;
			FKDFOptionalInfo = SBUtils.__Global.EmptyArray();
			FMACOptionalInfo = SBUtils.__Global.EmptyArray();
			
			FUseCofactor = false;
			FBCCompatible = false;
			
			FInputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBinary;
			FOutputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBinary;
			
			FPubKey = SBUtils.__Global.EmptyArray();
			FMacKey = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
		}
		
		/// <summary>
		/// Uses HmacSha1Algorithm as the default MAC. The overloads below also fill in
		/// Sha1Algorithm and DefaultEncAlgorithm.
		/// </summary>
		public TElECIESCrypto(int EncAlgID, int HashAlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(EncAlgID, HashAlgID, HmacSha1Algorithm, CryptoProvider)
		{
		}
		
		public TElECIESCrypto(int EncAlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(EncAlgID, Sha1Algorithm, HmacSha1Algorithm, CryptoProvider)
		{
		}
		
		public TElECIESCrypto(SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null) : this(DefaultEncAlgorithm, Sha1Algorithm, HmacSha1Algorithm, CryptoProvider)
		{
		}
		
		/// <summary>
		/// Does the same as the first constructor, but also stores a provider manager. That manager
		/// is passed to the symmetric factory, the key material and the HMAC.
		/// </summary>
		public TElECIESCrypto(int EncAlgID, int HashAlgID, int MACAlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
		{
			FCryptoProvider = CryptoProvider;
			FCryptoProviderManager = Manager;
			
			if (!GetMetaClass().IsEncAlgorithmSupported(EncAlgID)) throw new SBECIESCrypto.EElECIESCryptoError(String.Format("Unsupported encryption algorithm {0}", EncAlgID));
			if (!GetMetaClass().IsHashAlgorithmSupported(HashAlgID)) throw new SBECIESCrypto.EElECIESCryptoError(String.Format("Unsupported hash algorithm {0}", HashAlgID));
			if (!GetMetaClass().IsMACAlgorithmSupported(MACAlgID)) throw new SBECIESCrypto.EElECIESCryptoError(String.Format("Unsupported MAC algorithm {0}", MACAlgID));
			
			FEncAlgorithm = EncAlgID;
			FHashAlgorithm = HashAlgID;
			FMACAlgorithm = MACAlgID;
			FTagSize = SBHashFunction.TElHashFunction.GetDigestSizeBits(FMACAlgorithm) >> 3;
			FMACKeySize = FTagSize;
			
			FPadding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
			
			FKAType = TSBECIESKAType.katCoordinate;
			FKDFType = TSBECIESKDFType.ktKDF1;
			FKDFInterpretation = TSBECIESKDFInterpretation.kiEncMac;
			FKDFOptionalInfo = SBUtils.__Global.EmptyArray();
			FMACOptionalInfo = SBUtils.__Global.EmptyArray();
			
			FUseCofactor = false;
			FBCCompatible = false;
			
			FInputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBinary;
			FOutputEncoding = SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBinary;
			
			FPubKey = SBUtils.__Global.EmptyArray();
			FMacKey = SBUtils.__Global.EmptyArray();
			FIV = SBUtils.__Global.EmptyArray();
		}
		
		public TElECIESCrypto(int EncAlgID, int HashAlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(EncAlgID, HashAlgID, HmacSha1Algorithm, Manager, CryptoProvider)
		{
		}
		
		public TElECIESCrypto(int EncAlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(EncAlgID, Sha1Algorithm, HmacSha1Algorithm, Manager, CryptoProvider)
		{
		}
		
		public TElECIESCrypto(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) : this(DefaultEncAlgorithm, Sha1Algorithm, HmacSha1Algorithm, Manager, CryptoProvider)
		{
		}
		
		/// <summary>
		/// Frees any HMAC left over from an unfinished message and releases the stored byte arrays
		/// before the base class tears down.
		/// </summary>
		public override void Destroy()
		{
			if (FHashFunction != null)
			{
				{
					object __tmpFHashFunction = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref __tmpFHashFunction);
					FHashFunction = (SBHashFunction.TElHashFunction)__tmpFHashFunction;
				}
			}
			
			if (FHMACKeyMaterial != null)
			{
				{
					object __tmpFHMACKeyMaterial = FHMACKeyMaterial;
					SBUtils.__Global.FreeAndNil(ref __tmpFHMACKeyMaterial);
					FHMACKeyMaterial = (SBHashFunction.TElHMACKeyMaterial)__tmpFHMACKeyMaterial;
				}
			}
			
			SBUtils.__Global.ReleaseArrays(ref FKDFOptionalInfo, ref FMACOptionalInfo, ref FPubKey, ref FMacKey, ref FIV);
			base.Destroy();
		}
		
		public static bool 
            IsEncAlgorithmSupported(int AlgID)
        {
            return ValidateEncAlgorithm(TElECIESCrypto.MetaClass.Instance, AlgID);
        }
		
		public static bool 
            IsHashAlgorithmSupported(int AlgID)
        {
            return ValidateHashAlgorithm(TElECIESCrypto.MetaClass.Instance, AlgID);
        }
		
		public static bool 
            IsMACAlgorithmSupported(int AlgID)
        {
            return ValidateMacAlgorithm(TElECIESCrypto.MetaClass.Instance, AlgID);
        }
		
        /// <summary>
        /// Starts encrypting one message. It generates an ephemeral key pair on the recipient's
        /// curve and stores its encoded point in FPubKey. It then agrees a secret with the
        /// recipient's public point, derives the cipher and MAC keys, creates a CBC cipher, and
        /// starts the HMAC. Each call uses a new ephemeral key.
        /// </summary>
        public void InitializeEncryption()
		{
            TElECIESCrypto LThis = this;
			int i, LenPubKey;
			int KeySize = 0, BlockSize = 0;
			
			byte[] PubX = null, PubY = null, Key = null, SessionKey = null, ActualKey = null, ActualIV = null;
			TElECKeyMaterial KeyMaterial = null;
			TElSymmetricKeyMaterial Material = null;
			TElSymmetricCryptoFactory Factory = null;
			
			if (FKeyMaterial == null)
			{
				throw new SBECIESCrypto.EElECIESCryptoError("Key material is not set");
			}
			
			if (FSymmetricCrypto != null)
			{
				{
					object __tmpFSymmetricCrypto = FSymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref __tmpFSymmetricCrypto);
					FSymmetricCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)__tmpFSymmetricCrypto;
				}
			}
			
			KeyMaterial = new TElECKeyMaterial(FCryptoProvider);
			Factory = new TElSymmetricCryptoFactory();
			try
			{
				Factory.CryptoProvider = FCryptoProvider;
				Factory.CryptoProviderManager = FCryptoProviderManager;
				
				
				Factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref KeySize, ref BlockSize);
				// A caller-set IV must match the cipher's block length. With no IV set, an
				// all-zero block is used. Decryption applies the same rule, so both sides agree.
				if ((FIV != null) && ((FIV).Length > 0))
				{
					if ((FIV).Length != BlockSize) throw new SBECIESCrypto.EElECIESCryptoError("Wrong IV length");
					ActualIV = (byte[])SBStrUtils.__Global.SBCopy(FIV);
				}
				else
				{
					SBUtils.__Global.SetLength(ref ActualIV, BlockSize);
					for (i = 0; i <= BlockSize - 1; i++)
						ActualIV[i] = 0;
				}
				
				if (FKeyMaterial.Curve == CustomCurve)
				{
					KeyMaterial.Assign(FKeyMaterial);
				}
				else
				{
					KeyMaterial.Curve = FKeyMaterial.Curve;
				}
				
				// Creates a new random key pair on the recipient's curve. Only its private scalar
				// D and its public point QX/QY are used below.
				KeyMaterial.Generate();

				
				if (KeyMaterial.FieldType == FieldTypeFp)
				{
					LenPubKey = (SBBufferUtils.__Global.BufferBitCount(KeyMaterial.P, 0, (KeyMaterial.P).Length) + 7) >> 3;
				}
				else
				{
					LenPubKey = (SBBufferUtils.__Global.BufferBitCount(KeyMaterial.P, 0, (KeyMaterial.P).Length) + 7 - 1) >> 3;
				}
				
				// Right-aligns QX in a buffer of the coordinate length and zeroes the leading
				// bytes, so the encoded point always has a fixed size. For example, a 31-byte QX
				// in a 32-byte slot gets one leading zero.
				SBUtils.__Global.SetLength(ref PubX, LenPubKey);
				SBBufferUtils.__Global.SBMove(KeyMaterial.QX, 0, PubX, LenPubKey - (KeyMaterial.QX).Length, (KeyMaterial.QX).Length);
				for (i = LenPubKey - (KeyMaterial.QX).Length - 1; i >= 0; i += -1)
					PubX[i] = 0;
				
				SBUtils.__Global.SetLength(ref PubY, LenPubKey);
				SBBufferUtils.__Global.SBMove(KeyMaterial.QY, 0, PubY, LenPubKey - (KeyMaterial.QY).Length, (KeyMaterial.QY).Length);
				for (i = LenPubKey - (KeyMaterial.QY).Length - 1; i >= 0; i += -1)
					PubY[i] = 0;
				
				// Builds the uncompressed point encoding: a 0x04 byte, then X, then Y. This
				// becomes the message's first bytes.
				FPubKey = SBBufferUtils.__Global.SBConcatArrays((byte)04, PubX, PubY);
				
				SessionKey = LThis.KeyAgreement(KeyMaterial.D, FKeyMaterial.QX, FKeyMaterial.QY);
				// Asks for enough bytes to cover both keys. With a 16-byte cipher key and a
				// 20-byte MAC key, 36 bytes are derived.
				ActualKey = LThis.DeriveKeyKDF(SessionKey, KeySize + FMACKeySize);
				
				SBUtils.__Global.SetLength(ref Key, KeySize);
				SBUtils.__Global.SetLength(ref FMacKey, FMACKeySize);
				// The interpretation decides which slice is which. kiEncMac gives bytes 0..15 to
				// the cipher key and 16..35 to the MAC key. The other setting puts the MAC key
				// first.
				if (FKDFInterpretation == TSBECIESKDFInterpretation.kiEncMac)
				{
					SBBufferUtils.__Global.SBMove(ActualKey, 0, Key, 0, KeySize);
					SBBufferUtils.__Global.SBMove(ActualKey, KeySize, FMacKey, 0, FMACKeySize);
				}
				else
				{
					SBBufferUtils.__Global.SBMove(ActualKey, 0, FMacKey, 0, FMACKeySize);
					SBBufferUtils.__Global.SBMove(ActualKey, FMACKeySize, Key, 0, KeySize);
				}
				
				Material = new TElSymmetricKeyMaterial(FCryptoProviderManager);
				Material.Key = Key;
				Material.IV = ActualIV;
				
				FSymmetricCrypto = Factory.CreateInstance(FEncAlgorithm, TSBSymmetricCryptoMode.cmCBC);
				FSymmetricCrypto.Padding = FPadding;
				FSymmetricCrypto.KeyMaterial = Material;
				FSymmetricCrypto.InputEncoding = FInputEncoding;

                FSymmetricCrypto.InitializeEncryption();
				// The HMAC must be set up after FMacKey has been filled in above.
				LThis.InitializeMAC();
			}
			finally
			{
				{
					object __tmpFactory = Factory;
					SBUtils.__Global.FreeAndNil(ref __tmpFactory);
					Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)__tmpFactory;
				}
				{
					object __tmpMaterial = Material;
					SBUtils.__Global.FreeAndNil(ref __tmpMaterial);
					Material = (SBSymmetricCrypto.TElSymmetricKeyMaterial)__tmpMaterial;
				}
				{
					object __tmpKeyMaterial = KeyMaterial;
					SBUtils.__Global.FreeAndNil(ref __tmpKeyMaterial);
					KeyMaterial = (SBPublicKeyCrypto.TElECKeyMaterial)__tmpKeyMaterial;
				}
				
				SBUtils.__Global.ReleaseArrays(ref Key, ref ActualIV, ref SessionKey, ref ActualKey, ref PubX, ref PubY);
			}
			// The Base64 output context starts fresh for each message, with no line breaks.
			if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
			{
				SBEncoding.__Global.B64InitializeEncoding(ref FOutB64Ctx, 0, SBTypes.TSBEOLMarker.emNone, false);
			}
		}
		
		/// <summary>
		/// Encrypts a stream in 16384-byte reads. Encrypted output is written as it is produced,
		/// and the final block with its tag follows the last read.
		/// </summary>
		public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream)
		{
            TElECIESCrypto LThis = this;
			int Count, ToRead, ToWrite;
			long Total, P;
			
			byte[] InBuf = null;
			
			byte[] OutBuf = null;
			try
			{
				Total = SBStreams.__Global.StreamBytesRemaining(InStream);
				P = 0;
				Count = 0;
				
				SBUtils.__Global.SetLength(ref InBuf, 16384);
				InitializeEncryption();
				// Count sizes the output buffer. It is computed from FPubKey.Length, which is
				// nonzero only until the first write has emitted the point.
				Count = FPubKey.Length + 16384;
				
				// Progress is reported as (overall size, bytes done), where Total counts remaining
				// bytes, so Total + P stays constant. A false result stops the work.
				if (!LThis.DoProgress(Total + P, P))
					throw new SBSymmetricCrypto.EElSymmetricCryptoError("Operation interrupted by user");
				while (Total > 0)
				{
					ToRead = InStream.Read(InBuf, 0, (int)SBUtils.__Global.Min(16384, Total));
					Total -= ToRead;
					Count = FPubKey.Length + 16384;
					// Scales the buffer estimate for Base64. For output, 4*ceil(n/3) applies: n =
					// 16449 gives ((16449+2)/3)<<2 = 21932.
					if (FInputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64) Count = ((Count + 3) * 3) >> 2;
					if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64) Count = ((Count + 2) / 3) << 2;
					ToWrite = Count;
					SBUtils.__Global.SetLength(ref OutBuf, ToWrite);
					EncryptUpdate(InBuf, 0, ToRead, ref OutBuf, 0, ref ToWrite);
					OutStream.Write(OutBuf, 0, ToWrite);
					P += ToRead;
					
					if (!LThis.DoProgress(Total + P, P)) throw new SBSymmetricCrypto.EElSymmetricCryptoError("Operation interrupted by user");
				}
				
				ToWrite = Count;
				SBUtils.__Global.SetLength(ref OutBuf, ToWrite);
				FinalizeEncryption(ref OutBuf, 0, ref ToWrite);
				if (ToWrite > 0)
				{
					OutStream.Write(OutBuf, 0, ToWrite);
				}
				
				if (!LThis.DoProgress(P, P))
					throw new SBSymmetricCrypto.EElSymmetricCryptoError("Operation interrupted by user");
			}
			finally
			{
				InBuf = null;
				OutBuf = null;
			}
		}
		
		/// <summary>
		/// Call with OutSize 0 to receive the required size, then call again with a buffer at least
		/// that large. Each call with a nonzero size starts a new message, with a new ephemeral
		/// key.
		/// </summary>
		public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
            TElECIESCrypto LThis = this;
			if (FKeyMaterial == null)
			{
				throw new SBECIESCrypto.EElECIESCryptoError("Key material is not set");
			}
			
			int NeededSize = LThis.EstimatedOutputSize(InSize, true);
			if (OutSize == 0)
			{
				OutSize = NeededSize;
				return;
			}
			
			if (OutSize < NeededSize) throw new SBSymmetricCrypto.EElSymmetricCryptoError("Output buffer too small");
			
			LThis.InitializeEncryption();
			
			int ToWrite, ToRead;
			int PIn = InIndex, POut = OutIndex, Total = InSize;
			
			// Keeps FTagSize bytes of the buffer back for the final block and tag while input is
			// processed in 65536-byte chunks.
			OutSize = OutSize - FTagSize;
			while (InSize > 0)
			{
				ToRead = (int)SBUtils.__Global.Min(65536, InSize);
				ToWrite = OutSize;
				LThis.EncryptUpdate(InBuffer, PIn, ToRead, ref OutBuffer, POut, ref ToWrite);
				PIn += ToRead;
				POut += ToWrite;
				InSize -= ToRead;
				OutSize = OutSize - ToWrite;
				if (!LThis.DoProgress(Total, Total - InSize)) throw new SBSymmetricCrypto.EElSymmetricCryptoError("Operation interrupted by user");
			}
			
			// Gives the remaining room, including the reserved tag space, to FinalizeEncryption,
			// then turns OutSize into the total number of bytes written from OutIndex.
			OutSize = OutSize + FTagSize;
			LThis.FinalizeEncryption(ref OutBuffer, POut, ref OutSize);
			POut += OutSize;
			OutSize = POut - OutIndex;
		}
		
		/// <summary>
		/// Encrypts one chunk and feeds the ciphertext into the HMAC. The first call that carries
		/// data places the ephemeral point before its output. With a null buffer or a zero OutSize
		/// it only reports the output size.
		/// </summary>
		public void EncryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
            TElECIESCrypto LThis = this;
			int Written, WrittenBase64, Len;
			
			byte[] Output = null;
			
			byte[] Data = null;
			
			byte[] CipherBuf = null;
			if (InSize == 0)
			{
				OutSize = 0;
				return;
			}
			
			if ((OutBuffer == null) || (OutSize == 0))
			{
				Len = 0;
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref Len);
				
				// The size estimate includes the point prefix while the prefix is still pending.
				// In Base64 mode it grows to 4*ceil(n/3), so 65 bytes become 88.
				Len = Len + FPubKey.Length;

				
				if (Len == 0)
				{
					// Reports 1 rather than 0, so a caller who passes the reported size back does
					// not land in this size-query branch again.
					OutSize = 1;
				}
				else if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
				{
					OutSize = ((Len + 2) / 3) << 2;
				}
				else
				{
					OutSize = Len;
				}
				
				return;
			}
			
			if ((FPubKey).Length > 0)
			{
				// Room left for ciphertext after the prefix. The MAC covers only the ciphertext,
				// not the point.
				Written = OutSize - (FPubKey).Length;
				
				SBUtils.__Global.SetLength(ref CipherBuf, Written);
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref CipherBuf, 0, ref Written);
				
				SBUtils.__Global.SetLength(ref CipherBuf, Written);
				LThis.UpdateMAC(CipherBuf, 0, (CipherBuf).Length);
				
				Output = SBBufferUtils.__Global.SBConcatArrays((byte[])(FPubKey), (byte[])(CipherBuf));
				
				if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBUtils.__Global.SetLength(ref Data, OutSize);
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Output, 0, (Output).Length, ref Data, 0, ref OutSize);
					SBUtils.__Global.SetLength(ref Data, OutSize);
				}
				else
				{
					Data = (byte[])(Output).Clone();
				}
				
				OutSize = (Data).Length;
				SBBufferUtils.__Global.SBMove(Data, 0, OutBuffer, OutIndex, OutSize);
				
				// Clears the pending point so later updates and FinalizeEncryption do not emit it
				// again.
				SBUtils.__Global.SetLength(ref FPubKey, 0);
				
				SBUtils.__Global.ReleaseArrays(ref CipherBuf, ref Data);
			}
			else if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
			{
				WrittenBase64 = OutSize;
				SBUtils.__Global.SetLength(ref CipherBuf, WrittenBase64);
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref CipherBuf, 0, ref WrittenBase64);
				SBUtils.__Global.SetLength(ref CipherBuf, WrittenBase64);
				
				LThis.UpdateMAC(CipherBuf, 0, (CipherBuf).Length);
				
				SBEncoding.__Global.B64Encode(ref FOutB64Ctx, CipherBuf, 0, (CipherBuf).Length, ref OutBuffer, OutIndex, ref OutSize);
			}
			else
			{
				FSymmetricCrypto.EncryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref OutSize);
				LThis.UpdateMAC(OutBuffer, OutIndex, OutSize);
			}
		}
		
		/// <summary>
		/// Encrypts the last padded block, finishes the HMAC, and writes pending point (if any) ||
		/// last ciphertext || tag. With OutSize 0 it only reports the size. It always frees the
		/// cipher, so a new InitializeEncryption is needed for the next message.
		/// </summary>
		public void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
            TElECIESCrypto LThis = this;
			int Written, WrittenBase64;
			
			byte[] MAC = null;
			
			byte[] Output, Encoded = null;
			
			var CipherText = default(byte[]);
			if (OutSize == 0)
			{
				FSymmetricCrypto.FinalizeEncryption(ref CipherText, 0, ref OutSize);
				

				// The size query adds the pending point and the tag. For Base64 it also adds 4
				// characters for the final encoder flush and an end-of-line when one is
				// configured.
				OutSize = OutSize + (FPubKey).Length + FTagSize;
				if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
				{
					OutSize = ((OutSize + 2) / 3) << 2;
					OutSize = OutSize + 4;
					if (FOutB64Ctx.TrailingEol) OutSize = OutSize + FOutB64Ctx.EOLSize;
				}
				return;
			}
			
			// Space left for the final cipher block after reserving room for the tag. A negative
			// value means even the tag would not fit.
			Written = OutSize - FTagSize;
			if (Written < 0)
			{
				throw new SBECIESCrypto.EElECIESCryptoError(ErrorOutputBufferTooSmall, "Output buffer is too small");
			}
			
			SBUtils.__Global.SetLength(ref CipherText, Written);
			FSymmetricCrypto.FinalizeEncryption(ref CipherText, 0, ref Written);
			SBUtils.__Global.SetLength(ref CipherText, Written);
			try
			{
				LThis.UpdateMAC(CipherText, 0, (CipherText).Length);
				MAC = (byte[])LThis.FinalizeMAC().Clone();
				// FPubKey is empty here if an update has already written the point. If no data was
				// ever encrypted, the point is written now, together with the padding block and
				// the tag.
				Output = SBBufferUtils.__Global.SBConcatArrays((byte[])(FPubKey), (byte[])(CipherText), (byte[])(MAC));
				
				if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
				{
					SBUtils.__Global.SetLength(ref Encoded, OutSize);
					WrittenBase64 = OutSize;
					SBEncoding.__Global.B64Encode(ref FOutB64Ctx, Output, 0, (Output).Length, ref Encoded, 0, ref WrittenBase64);
					
					// Flushes any bytes still held by the Base64 encoder into the space after the
					// bytes already encoded, then adds the two lengths together.
					OutSize = OutSize - WrittenBase64;
					SBEncoding.__Global.B64FinalizeEncoding(ref FOutB64Ctx, ref Encoded, WrittenBase64, ref OutSize);
					OutSize = OutSize + WrittenBase64;
					SBUtils.__Global.SetLength(ref Encoded, OutSize);
				}
				else
				{
					Encoded = (byte[])(Output).Clone();
				}
				
				OutSize = (Encoded).Length;
				SBBufferUtils.__Global.SBMove(Encoded, 0, OutBuffer, OutIndex, OutSize);
			}
			finally
			{
				{
					object __tmpFSymmetricCrypto = FSymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref __tmpFSymmetricCrypto);
					FSymmetricCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)__tmpFSymmetricCrypto;
				}
				SBUtils.__Global.ReleaseArrays(ref CipherText, ref MAC, ref Encoded);
			}
		}
		
        /// <summary>
        /// Decrypts a stream in 16384-byte reads, reading at most InCount bytes when InCount is
        /// nonzero. It returns FinalizeDecryption's result, which is true only when the received
        /// tag matches.
        /// </summary>
        public bool Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int InCount = 0)
		{
            TElECIESCrypto LThis = this;
			int Count, ToRead, ToWrite;
			long Total, P;
			
			byte[] InBuf = null;
			
			byte[] OutBuf = null;
			
            var result = default(bool);
			try
			{
				if (InCount == 0)
				{
					Total = SBStreams.__Global.StreamBytesRemaining(InStream);
				}
				else
				{
					Total = SBUtils.__Global.Min(InCount, SBStreams.__Global.StreamBytesRemaining(InStream));
				}

				SBUtils.__Global.SetLength(ref InBuf, 16384);
				P = 0;
				
				Count = 0;
				
				LThis.InitializeDecryption();
				
				if (!LThis.DoProgress(Total + P, P))
					throw new SBSymmetricCrypto.EElSymmetricCryptoError("Operation interrupted by user");
				
				while (Total > 0)
				{
					ToRead = InStream.Read(InBuf, 0, (int)SBUtils.__Global.Min(16384, Total));
					Total -= ToRead;
					
					Count = FPubKey.Length + 16384;
					if (FInputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64) Count = ((Count + 3) * 3) >> 2;
					if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64) Count = ((Count + 2) / 3) << 2;
					
					ToWrite = Count;
					SBUtils.__Global.SetLength(ref OutBuf, ToWrite);
					LThis.DecryptUpdate(InBuf, 0, ToRead, ref OutBuf, 0, ref ToWrite);
					OutStream.Write(OutBuf, 0, ToWrite);
					
					P += ToRead;
					if (!LThis.DoProgress(Total + P, P))
						throw new SBSymmetricCrypto.EElSymmetricCryptoError("Operation interrupted by user");
				}
				
				ToWrite = Count;
				SBUtils.__Global.SetLength(ref OutBuf, ToWrite);
				result = LThis.FinalizeDecryption(ref OutBuf, 0, ref ToWrite);
				if (ToWrite > 0)
				{
					OutStream.Write(OutBuf, 0, ToWrite);
				}
				
				if (!LThis.DoProgress(P, P))
					throw new SBSymmetricCrypto.EElSymmetricCryptoError("Operation interrupted by user");
			}
			finally
			{
				InBuf = null;
				OutBuf = null;
			}
			return result;
		}
		
        /// <summary>
        /// Call with OutSize 0 to get the needed size, which returns true. Otherwise it decrypts
        /// the whole input in one update and finalizes into the space after it. The return value is
        /// the tag check.
        /// </summary>
        public bool Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
            TElECIESCrypto LThis = this;
			int NeededSize, Len;
			
            var result = true;
			
			NeededSize = LThis.EstimatedOutputSize(InSize, false);
			if (OutSize == 0)
			{
				OutSize = NeededSize;
				return result;
			}
			
			if (OutSize < NeededSize) throw new SBSymmetricCrypto.EElSymmetricCryptoError("Output buffer too small");
			
			LThis.InitializeDecryption();
			
			Len = OutSize;
			LThis.DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref Len);
			// Gives FinalizeDecryption only the room left after the update output. The total
			// written is rebuilt afterwards.
			OutSize = OutSize - Len;
			
			result = LThis.FinalizeDecryption(ref OutBuffer, OutIndex + Len, ref OutSize);
			
			
			OutSize = OutSize + Len;
			
			return result;
		}
		
        /// <summary>
        /// Takes input in any chunking. Leading bytes fill FPubKey until the sender's point is
        /// complete, and at that moment the keys are derived and the cipher and HMAC are created.
        /// Later bytes go through InnerDecryptUpdate, which keeps the trailing tag back. With a
        /// null buffer or zero OutSize it only estimates the output size.
        /// </summary>
        public void DecryptUpdate(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
            TElECIESCrypto LThis = this;
			int r = 0, s = 0, KeyLen = 0, BlockLen = 0, Remainder, Consumed, CntLen, Len;

			byte[] Data = null;
			
			TElSymmetricCryptoFactory Factory;
			
			TElSymmetricKeyMaterial Material;

			SBECCommon.TElECDomainParameters DomainParams;
			
			byte[] K = null, ActualKey = null, ActualKey1 = null, ActualKey2 = null, ActualIV = null, Mes = null, Cnt = null, Tmp = null;

			if (InSize == 0)
			{
				OutSize = 0;
				return;
			}
			
			// Estimate of the ciphertext bytes this call can release. From the input it removes
			// what still goes to the point, adds the held-back bytes, and subtracts the tag. With
			// a 65-byte point still pending, 100 input bytes, nothing held and a 20-byte tag, this
			// gives 100-65+0-20 = 15.
			if ((FPubKey).Length < FPubKeySize)
			{
				Remainder = (int)((InSize) - SBUtils.__Global.Min(InSize, FPubKeySize - (FPubKey).Length) + (FMAC).Length - FTagSize);
			}
			else
			{
				Remainder = InSize + (FMAC).Length - FTagSize;
			}
			
			if (Remainder < 0) Remainder = 0;
			
			if ((OutBuffer == null) || (OutSize == 0))
			{
				Len = 0;
				if (FSymmetricCrypto != null)
				{
					if (FInputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
					{
						CntLen = ((Remainder + 3) * 3) >> 2;
					}
					else
					{
						CntLen = Remainder;
					}
					
					SBUtils.__Global.SetLength(ref Cnt, CntLen);
					
					// Asks the live cipher how much a buffer of that length would produce. The
					// buffer's contents do not matter, only its length.
					FSymmetricCrypto.DecryptUpdate(Cnt, 0, (Cnt).Length, ref OutBuffer, OutIndex, ref Len);
				}
				else
				{
					Factory = new TElSymmetricCryptoFactory();
					try
					{
						Factory.CryptoProvider = FCryptoProvider;
						Factory.CryptoProviderManager = FCryptoProviderManager;
						
						
						Factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref KeyLen, ref BlockLen);
						// Before a cipher exists, the estimate is rounded down to whole blocks.
						// With 15 bytes and 16-byte blocks it becomes 0, which is then reported as
						// 1.
						Len = Remainder - (Remainder % BlockLen);
					}
					finally
					{
						{
							object __tmpFactory = Factory;
							SBUtils.__Global.FreeAndNil(ref __tmpFactory);
							Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)__tmpFactory;
						}
					}
				}
				
				if (FOutputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
				{
					Len = ((Len + 2) / 3) << 2;
				}
				
				if (Len == 0)
				{
					OutSize = 1;
				}
				else
				{
					OutSize = Len;
				}
				return;
			}

			if (FInputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
			{
				s = 0;
				// The first decode, with a zero size, finds the decoded length. The second call
				// fills Data, and it fails only if the input is malformed.
				SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref Data, 0, ref s);
				SBUtils.__Global.SetLength(ref Data, s);
				if ((s > 0) && (!SBEncoding.__Global.B64Decode(ref FInB64Ctx, InBuffer, InIndex, InSize, ref Data, 0, ref s)))
					throw new SBSymmetricCrypto.EElSymmetricCryptoError("Invalid Base64 encoding");
			}
			else
			{
				s = InSize;
				SBUtils.__Global.SetLength(ref Data, s);
				SBBufferUtils.__Global.SBMove(InBuffer, InIndex, Data, 0, s);
			}
			
			if ((FPubKey).Length < FPubKeySize)
			{
				r = (FPubKey).Length;
				// Takes only the bytes the point still needs. Remainder then holds how many bytes
				// of Data this call used for the point.
				Remainder = (int)SBUtils.__Global.Min(s, FPubKeySize - r);
				SBUtils.__Global.SetLength(ref FPubKey, r + Remainder);
				SBBufferUtils.__Global.SBMove(Data, 0, FPubKey, r, Remainder);
				
				
				if ((FPubKey).Length == FPubKeySize)
				{
					// Accepts only the uncompressed form, which starts with 0x04.
					if (FPubKey[0] != 04) throw new SBECIESCrypto.EElECIESCryptoError(ErrorInvalidKey, "Invalid public key");

					Material = null;
					
					Factory = new TElSymmetricCryptoFactory();
					try
					{
						Factory.CryptoProvider = FCryptoProvider;
						Factory.CryptoProviderManager = FCryptoProviderManager;
						
						
						Factory.GetDefaultKeyAndBlockLengths(FEncAlgorithm, ref KeyLen, ref BlockLen);
						if ((FIV != null) && ((FIV).Length > 0))
						{
							if ((FIV).Length != BlockLen) throw new SBECIESCrypto.EElECIESCryptoError("Wrong IV length");
							ActualIV = SBStrUtils.__Global.SBCopy(FIV);
						}
						else
						{
							SBUtils.__Global.SetLength(ref ActualIV, BlockLen);
							for (r = 0; r <= BlockLen - 1; r++)
								ActualIV[r] = 0;
						}
						
						// Splits the encoded point into X and Y halves. A 65-byte encoding gives
						// (65-1)>>1 = 32 bytes each, starting at offsets 1 and 33.
						CntLen = (FPubKeySize - 1) >> 1;
						SBUtils.__Global.SetLength(ref ActualKey1, CntLen);
						SBBufferUtils.__Global.SBMove(FPubKey, 1, ActualKey1, 0, CntLen);
						SBUtils.__Global.SetLength(ref ActualKey2, CntLen);
						SBBufferUtils.__Global.SBMove(FPubKey, 1 + CntLen, ActualKey2, 0, CntLen);
						
						// The sender's point must lie on the recipient's curve and in its subgroup:
						// a point off it, multiplied by the private key, gives bits of that key away.
						DomainParams = new SBECCommon.TElECDomainParameters();
						try
						{
							DomainParams.FieldType = FKeyMaterial.FieldType;
							DomainParams.P = FKeyMaterial.P;
							DomainParams.M = FKeyMaterial.M;
							DomainParams.K1 = FKeyMaterial.K1;
							DomainParams.K2 = FKeyMaterial.K2;
							DomainParams.K3 = FKeyMaterial.K3;
							DomainParams.A = FKeyMaterial.A;
							DomainParams.B = FKeyMaterial.B;
							DomainParams.N = FKeyMaterial.N;
							DomainParams.H = FKeyMaterial.H;
							DomainParams.X = FKeyMaterial.X;
							DomainParams.Y = FKeyMaterial.Y;
							if (!SBECCommon.__Global.ValidateKey(DomainParams, null, ActualKey1, ActualKey2)) throw new SBECIESCrypto.EElECIESCryptoError(ErrorInvalidKey, "Invalid public key");
						}
						finally
						{
							object __tmpDomainParams = DomainParams;
							SBUtils.__Global.FreeAndNil(ref __tmpDomainParams);
							DomainParams = (SBECCommon.TElECDomainParameters)__tmpDomainParams;
						}

						// Uses the recipient's private scalar with the sender's point, then
						// derives and splits the keys exactly as InitializeEncryption does, so
						// both sides get the same keys only when every setting matches.
						K = LThis.KeyAgreement(FKeyMaterial.D, ActualKey1, ActualKey2);
						ActualKey = LThis.DeriveKeyKDF(K, KeyLen + FMACKeySize);
						
						SBUtils.__Global.SetLength(ref Tmp, KeyLen);
						SBUtils.__Global.SetLength(ref FMacKey, FMACKeySize);
						if (FKDFInterpretation == TSBECIESKDFInterpretation.kiEncMac)
						{
							SBBufferUtils.__Global.SBMove(ActualKey, 0, Tmp, 0, KeyLen);
							SBBufferUtils.__Global.SBMove(ActualKey, KeyLen, FMacKey, 0, FMACKeySize);
						}
						else
						{
							SBBufferUtils.__Global.SBMove(ActualKey, 0, FMacKey, 0, FMACKeySize);
							SBBufferUtils.__Global.SBMove(ActualKey, FMACKeySize, Tmp, 0, KeyLen);
						}
						
						Material = new TElSymmetricKeyMaterial(FCryptoProviderManager);
						Material.Key = Tmp;
						Material.IV = ActualIV;
						
						FSymmetricCrypto = Factory.CreateInstance(FEncAlgorithm, TSBSymmetricCryptoMode.cmCBC);
						FSymmetricCrypto.Padding = FPadding;
						FSymmetricCrypto.KeyMaterial = Material;
						FSymmetricCrypto.OutputEncoding = FOutputEncoding;
						FSymmetricCrypto.InitializeDecryption();

						LThis.InitializeMAC();
					}
					finally
					{
						{
							object __tmpFactory = Factory;
							SBUtils.__Global.FreeAndNil(ref __tmpFactory);
							Factory = (SBSymmetricCrypto.TElSymmetricCryptoFactory)__tmpFactory;
						}
						{
							object __tmpMaterial = Material;
							SBUtils.__Global.FreeAndNil(ref __tmpMaterial);
							Material = (SBSymmetricCrypto.TElSymmetricKeyMaterial)__tmpMaterial;
						}
						SBUtils.__Global.ReleaseArrays(ref Tmp, ref ActualIV, ref K, ref ActualKey1, ref ActualKey2);
					}
				}
				
				// Whatever is left of this chunk after the point bytes is ciphertext. A chunk that
				// only finishes the point produces an empty Mes.
				Consumed = Remainder;
				Remainder = s - Remainder;
				SBUtils.__Global.SetLength(ref Mes, Remainder);
				SBBufferUtils.__Global.SBMove(Data, Consumed, Mes, 0, Remainder);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Mes, s);
				SBBufferUtils.__Global.SBMove(Data, 0, Mes, 0, s);
			}
			
			try
			{
				LThis.InnerDecryptUpdate(Mes, ref OutBuffer, OutIndex, ref OutSize);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Mes, ref ActualKey);
			}
		}

        /// <summary>
        /// Ends a message. It flushes any Base64 leftovers, decrypts and removes the final padding,
        /// then compares the HMAC of all ciphertext with the tag held in FMAC. It returns true only
        /// when they match. The size query returns false without checking anything. Outside the
        /// size query the cipher is always freed.
        /// </summary>
        public bool FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
		{
			byte[] Data = null;

			TElECIESCrypto LThis = this;
			int s, Len, P;

			byte[] CipherText = null;

			byte[] plainText = null;

			byte[] finalText;
			
			var result = default(bool);
			
			if (FInputEncoding == SBSymmetricCrypto.TSBSymmetricCryptoEncoding.skeBase64)
			{
				s = 0;
				// A call with a zero size finds out how many decoded bytes the Base64 decoder
				// still holds.
				SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref CipherText, 0, ref s);
				
				if (OutSize == 0)
				{
					Len = 0;
					SBUtils.__Global.SetLength(ref plainText, Len);
					if (s > 0)
					{
						SBUtils.__Global.SetLength(ref CipherText, s);
						
						finalText = SBBufferUtils.__Global.SBConcatArrays((byte[])(FMAC), (byte[])(CipherText));
						// Only the part of the leftovers that is not tag is counted toward the
						// size estimate.
						if ((finalText).Length > FTagSize)
						{
							s = (finalText).Length - FTagSize;
							FSymmetricCrypto.DecryptUpdate(CipherText, 0, s, ref plainText, 0, ref Len);
						}
					}
					
					FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
					OutSize = OutSize + Len;
					return result;
				}
				else
				{
					SBUtils.__Global.SetLength(ref CipherText, s);
					if (!SBEncoding.__Global.B64FinalizeDecoding(ref FInB64Ctx, ref CipherText, 0, ref s))
						throw new SBSymmetricCrypto.EElSymmetricCryptoError("Invalid Base64 encoding");
					
					Len = 0;
					if (s > 0)
					{
						Len = OutSize;
						SBUtils.__Global.SetLength(ref plainText, Len);
						// Leftover decoded bytes go through the same tag-holding path as normal
						// updates, so the final tag ends up in FMAC.
						LThis.InnerDecryptUpdate(CipherText, ref plainText, 0, ref Len);
					}
					
					P = OutSize;
					SBUtils.__Global.SetLength(ref plainText, P);
					// The final padded block is written after any plaintext from the leftovers.
					// Then the combined length is copied to the caller's buffer.
					FSymmetricCrypto.FinalizeDecryption(ref plainText, Len, ref P);
					OutSize = Len + P;
					SBBufferUtils.__Global.SBMove(plainText, 0, OutBuffer, OutIndex, OutSize);
				}
			}
			else
			{
				if (OutSize == 0)
				{
					FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
					return result;
				} 
				else
				{
					FSymmetricCrypto.FinalizeDecryption(ref OutBuffer, OutIndex, ref OutSize);
				}
			}

			
			try
			{
				// Finishing the MAC also frees the HMAC, so this check can run only once per
				// message.
				Data = LThis.FinalizeMAC();
				
				result = TagsEqual(FMAC, Data);
			}
			finally
			{
				{
					object __tmpFSymmetricCrypto = FSymmetricCrypto;
					SBUtils.__Global.FreeAndNil(ref __tmpFSymmetricCrypto);
					FSymmetricCrypto = (SBSymmetricCrypto.TElSymmetricCrypto)__tmpFSymmetricCrypto;
				}
				SBUtils.__Global.ReleaseArray(ref Data);
			}
            return result;
		}
		
		public int EncryptionAlgorithm
		{
			get
			{
				return FEncAlgorithm;
			}
		}
		
		public int HashAlgorithm
		{
			get
			{
				return FHashAlgorithm;
			}
		}
		
		public int MACAlgorithm
		{
			get
			{
				return FMACAlgorithm;
			}
		}
		
		public int TagSize
		{
			get
			{
				return FTagSize;
			}
		}
		
		public SBSymmetricCrypto.TSBSymmetricCipherPadding Padding
		{
			get
			{
				return FPadding;
			}
			
			set
			{
				FPadding = value;
			}
		}
		
		public byte[] IV 
        {
			get
			{
				return this.FIV;
			}
			set
			{
				TElECIESCrypto LThis = this;
                LThis.SetIV(value);
			}
		}
		
		/// <summary>
		/// Changes how many derived bytes are used as the HMAC key. The tag length does not change,
		/// because it is fixed by the MAC algorithm.
		/// </summary>
		public int MACKeySize
		{
			get
			{
				return FMACKeySize;
			}
			set
			{
				FMACKeySize = value;
			}
		}
		
		public TSBECIESKAType KeyAgreementType
		{
			get
			{
				return FKAType;
			}
			set
			{
				FKAType = value;
			}
		}
		
		public TSBECIESKDFType KDFType
		{
			get
			{
				return FKDFType;
			}
			set
			{
				FKDFType = value;
			}
		}
		
		public TSBECIESKDFInterpretation KDFInterpretation
		{
			get
			{
				return FKDFInterpretation;
			}
			set
			{
				FKDFInterpretation = value;
			}
		}
		
        public byte[] KDFOptionalInfo 
        {            
            get
            {
                return this.FKDFOptionalInfo;
            }
            // Stores a copy through SetKDFOptionalInfo. Both sides must use the same value, since
            // it goes into every KDF hash.
            set
			{
				TElECIESCrypto LThis = this;
                LThis.SetKDFOptionalInfo(value);
			}
        }
        
		/// <summary>
		/// Hashed after the ciphertext when the tag is computed. A mismatch between the two sides
		/// makes the tag check fail.
		/// </summary>
		public byte[] MACOptionalInfo 
        {
			get
			{
				return this.FMACOptionalInfo;
			}
			set
			{
				TElECIESCrypto LThis = this;
                LThis.SetMACOptionalInfo(value);
			}
		}
		
		public SBPublicKeyCrypto.TElECKeyMaterial KeyMaterial 
        {
			get
			{
				return this.FKeyMaterial;
			}
			set
			{
				TElECIESCrypto LThis = this;
                LThis.SetKeyMaterial(value);
			}
		}
		
		public SBCryptoProv.TElCustomCryptoProvider CryptoProvider
		{
			get
			{
				return FCryptoProvider;
			}
			set
			{
				FCryptoProvider = value;
			}
		}
		
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}
		
		/// <summary>
		/// When set, the private scalar is multiplied by the curve cofactor H before the point
		/// multiplication. This takes effect only when H &gt; 1.
		/// </summary>
		public bool UseCofactor
		{
			get
			{
				return FUseCofactor;
			}
			set
			{
				FUseCofactor = value;
			}
		}
		
		/// <summary>
		/// When set, the encoded ephemeral point is placed before the shared secret before key
		/// derivation, and 8 extra bytes are added to the MAC input.
		/// </summary>
		public bool BouncyCastleCompatible
		{
			get
			{
				return FBCCompatible;
			}
			set
			{
				FBCCompatible = value;
			}
		}
		
		public SBSymmetricCrypto.TSBSymmetricCryptoEncoding InputEncoding
		{
			get
			{
				return FInputEncoding;
			}
			set
			{
				FInputEncoding = value;
			}
		}
		
		public SBSymmetricCrypto.TSBSymmetricCryptoEncoding OutputEncoding
		{
			get
			{
				return FOutputEncoding;
			}
			set
			{
				FOutputEncoding = value;
			}
		}
		
		public event TSBProgressEvent OnProgress
		{
			add
			{
				FOnProgress = (TSBProgressEvent)System.Delegate.Combine(FOnProgress, value);
			}
			
			remove
			{
				FOnProgress = (TSBProgressEvent)System.Delegate.Remove(FOnProgress, value);
			}
		}

        #region MetaClass

        public virtual TElECIESCrypto.MetaClass GetMetaClass() { return TElECIESCrypto.MetaClass.Instance; }

        /// <summary>
        /// Returns true only if AlgID appears in the global list of supported encryption
        /// algorithms. A null list rejects every identifier. The hash and MAC checks below follow
        /// the same pattern with their own lists.
        /// </summary>
        public static bool ValidateEncAlgorithm(TElECIESCrypto.MetaClass Meta, int AlgID)
        {
            int i;
            bool result = false;
            if (SBECIESCrypto.__Global.SB_ENC_ALGORITHMS != null)
            {
                for (i = 0; i < SBECIESCrypto.__Global.SB_ENC_ALGORITHMS.Length; i++)
                {
                    if (AlgID == SBECIESCrypto.__Global.SB_ENC_ALGORITHMS[i])
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        public static bool ValidateHashAlgorithm(TElECIESCrypto.MetaClass Meta, int AlgID)
        {
            int i;
            bool result = false;
            if (SBECIESCrypto.__Global.SB_HASH_ALGORITHMS != null)
            {
                for (i = 0; i < SBECIESCrypto.__Global.SB_HASH_ALGORITHMS.Length; i++)
                {
                    if (AlgID == SBECIESCrypto.__Global.SB_HASH_ALGORITHMS[i])
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        public static bool ValidateMacAlgorithm(TElECIESCrypto.MetaClass Meta, int AlgID)
        {
            int i;
            bool result = false;
            if (SBECIESCrypto.__Global.SB_MAC_ALGORITHMS != null)
            {
                for (i = 0; i < SBECIESCrypto.__Global.SB_MAC_ALGORITHMS.Length; i++)
                {
                    if (AlgID == SBECIESCrypto.__Global.SB_MAC_ALGORITHMS[i])
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lets callers check algorithm support and create instances through a shared class object,
        /// without naming the constructors directly. Subclasses can override ActualType and the
        /// checks.
        /// </summary>
        public class MetaClass {
            public readonly static TElECIESCrypto.MetaClass Instance = new TElECIESCrypto.MetaClass();

            protected internal MetaClass() { }

            public virtual Type ActualType() { return typeof(TElECIESCrypto); }

            public static implicit operator Type(TElECIESCrypto.MetaClass aInst) { return aInst.ActualType(); }

            public object @new(int EncAlgID, int HashAlgID, int MACAlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(EncAlgID, HashAlgID, MACAlgID, CryptoProvider); }

            public object @new(int EncAlgID, int HashAlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(EncAlgID, HashAlgID, CryptoProvider); }

            public object @new(int EncAlgID, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(EncAlgID, CryptoProvider); }

            public object @new(SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(CryptoProvider); }

            public object @new(int EncAlgID, int HashAlgID, int MACAlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(EncAlgID, HashAlgID, MACAlgID, Manager, CryptoProvider); }

            public object @new(int EncAlgID, int HashAlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(EncAlgID, HashAlgID, Manager, CryptoProvider); }

            public object @new(int EncAlgID, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(EncAlgID, Manager, CryptoProvider); }

            public object @new(SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider) { return new TElECIESCrypto(Manager, CryptoProvider); }

            public virtual bool IsEncAlgorithmSupported(int AlgID)
            {
                return TElECIESCrypto.ValidateEncAlgorithm(this, AlgID);
            }
            
            public virtual bool IsHashAlgorithmSupported(int AlgID)
            {
                return TElECIESCrypto.ValidateHashAlgorithm(this, AlgID);
            }
            
            public virtual bool IsMACAlgorithmSupported(int AlgID)
            {
                return TElECIESCrypto.ValidateMacAlgorithm(this, AlgID);
            }
        }
        #endregion
    }
}
