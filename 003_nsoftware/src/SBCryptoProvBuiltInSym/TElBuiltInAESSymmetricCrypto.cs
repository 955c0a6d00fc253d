/*
 * Provides the built-in AES cipher for the symmetric crypto framework on top of
 * TElBuiltInSymmetricCrypto, covering key validation, key-schedule expansion and single-block
 * encryption and decryption. Constructors take the key size (16, 24 or 32 bytes) from a numeric
 * algorithm ID or from one of three AES CBC OIDs, and they fix the block size at 16. The expand
 * methods must run before the block methods, because EncryptBlock16 and DecryptBlock16 read the
 * round-key arrays those methods fill and choose among them by FKeySize. The nested MetaClass and
 * the static helpers answer support and default-length queries through the same Check and Fill
 * functions, so both paths give the same answers.
 */
using System;
using SBAES;
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBStrUtils;
using SBSymmetricCrypto;
namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// Summary description for TElBuiltInAESSymmetricCrypto.
	/// </summary>
	internal class TElBuiltInAESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Factory and query object for the class. Each override forwards to a constructor or to a
		/// static Check/Fill helper and passes itself as the metaClass argument, which those
		/// helpers never read.
		/// </summary>
		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Single shared instance, returned by GetMetaClass and used by the static query
			/// methods.
			/// </summary>
			public static readonly TElBuiltInAESSymmetricCrypto.MetaClass Instance = new TElBuiltInAESSymmetricCrypto.MetaClass();
			
			protected internal MetaClass()
				:
				base()
			{
			}
			public override Type ActualType()
			{
				Type result;
				result = typeof(TElBuiltInAESSymmetricCrypto);
				return result;
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				bool result;
				result = TElBuiltInAESSymmetricCrypto.CheckAlgorithmId((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID);
				return result;
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				bool result;
				result = TElBuiltInAESSymmetricCrypto.CheckAlgorithmIdAndMac((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, MacAlgID);
				return result;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool result;
				result = TElBuiltInAESSymmetricCrypto.CheckAlgorithmOid((TElBuiltInSymmetricCrypto.MetaClass)this, AlgOID);
				return result;
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				TElBuiltInAESSymmetricCrypto.FillDefaultLengthsById((TElBuiltInSymmetricCrypto.MetaClass)this, AlgID, ref KeyLen, ref BlockLen);
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				TElBuiltInAESSymmetricCrypto.FillDefaultLengthsByOid((TElBuiltInSymmetricCrypto.MetaClass)this, OID, ref KeyLen, ref BlockLen);
			}
			
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				object result;
				result = new TElBuiltInAESSymmetricCrypto(AlgID, Mode);
				return result;
			}
			
			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				object result;
				result = new TElBuiltInAESSymmetricCrypto(AlgOID, Mode);
				return result;
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				object result;
				result = new TElBuiltInAESSymmetricCrypto(Mode);
				return result;
			}
		}
		
		/// <summary>
		/// Round-key schedules from the primary expansion, one array per key size; only the array
		/// matching FKeySize is filled and read.
		/// </summary>
		protected internal uint[] FKey128;
		protected internal uint[] FKey192;
		protected internal uint[] FKey256;
		/// <summary>
		/// Schedules from ExpandSecondaryKeyForEncryption, held separately so the primary schedules
		/// stay intact.
		/// </summary>
		protected internal uint[] FSecKey128;
		protected internal uint[] FSecKey192;
		protected internal uint[] FSecKey256;
		/// <summary>
		/// Picks which schedule set EncryptBlock16 uses. ExpandSecondaryKeyForEncryption sets it to
		/// true, while ExpandKeyForEncryption and the constructors set it to false.
		/// </summary>
		protected internal bool FSecKeyUsed;
		
		/// <summary>
		/// Rejects bad lengths before the base class receives the material. A null or empty IV
		/// passes as length 0, and any other IV must be exactly 16 bytes, so a 12-byte IV throws
		/// 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			// AES IV MUST be 16 bytes long
			byte[] tmp1;
			int tmp2;
			if (Material.IV != null)
			{
				tmp1 = Material.IV;
				tmp2 = (tmp1 != null ? tmp1.Length : 0);
			}
			else
				tmp2 = 0;
			int tmp3 = tmp2;
			int tmp4 = 16;
			if ((tmp3 != tmp4) && (tmp3 != 0))
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			// Key material MUST be 16, 24 or 32 bytes long
			byte[] tmp5;
			int tmp6;
			if (Material.Value != null)
			{
				tmp5 = Material.Value;
				tmp6 = (tmp5 != null ? tmp5.Length : 0);
			}
			else
				tmp6 = 0;
			// A null Value counts as length 0 and falls to the default branch, so it throws just
			// as a 20-byte key would.
			switch (tmp6)
			{
				case 16:
				case 24:
				case 32:
					break;
				default:
					throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
			// Reached only when both lengths are valid, so invalid material is never passed to the
			// base class.
			base.SetKeyMaterial(Material);
		}
		
		/// <summary>
		/// Encrypts one 16-byte block, held as four 32-bit words, in place. It uses the primary or
		/// the secondary schedule according to FSecKeyUsed. If FKeySize is not 16, 24 or 32, the
		/// words are left unchanged.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			if (!FSecKeyUsed)
			{
				switch (FKeySize)
				{
					case 16:
						SBAES.__Global.Encrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
						break;
					case 24:
						SBAES.__Global.Encrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
						break;
					case 32:
						SBAES.__Global.Encrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
						break;
				}
			}
			else
			{
				switch (FKeySize)
				{
					case 16:
						SBAES.__Global.Encrypt128(ref B0, ref B1, ref B2, ref B3, FSecKey128);
						break;
					case 24:
						SBAES.__Global.Encrypt192(ref B0, ref B1, ref B2, ref B3, FSecKey192);
						break;
					case 32:
						SBAES.__Global.Encrypt256(ref B0, ref B1, ref B2, ref B3, FSecKey256);
						break;
				}
			}
		}
		
		/// <summary>
		/// Decrypts in place with the primary schedule only. That schedule has to come from
		/// ExpandKeyForDecryption, not from ExpandKeyForEncryption.
		/// </summary>
		protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
		{
			int tmp1 = FKeySize;
			switch (tmp1)
			{
				case 16:
					SBAES.__Global.Decrypt128(ref B0, ref B1, ref B2, ref B3, FKey128);
					break;
				case 24:
					SBAES.__Global.Decrypt192(ref B0, ref B1, ref B2, ref B3, FKey192);
					break;
				case 32:
					SBAES.__Global.Decrypt256(ref B0, ref B1, ref B2, ref B3, FKey256);
					break;
			}
		}
		
		/// <summary>
		/// Builds the encryption schedule for the current key size from FKeyMaterial.Value, so key
		/// material must already be set. It also switches block encryption back to the primary
		/// schedule.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			switch (FKeySize)
			{
				case 16:
					SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
					break;
				case 24:
					SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
					break;
				case 32:
					SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
					break;
			}
			FSecKeyUsed = false;
		}
		
		/// <summary>
		/// Builds the decryption schedule in two steps: the encryption schedule is expanded first
		/// and then converted in place by the matching ExpandKeyForDecryption call, which takes it
		/// by ref. FSecKeyUsed keeps its current value.
		/// </summary>
		protected internal override void ExpandKeyForDecryption()
		{
			switch (FKeySize)
			{
				case 16:
					SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
					SBAES.__Global.ExpandKeyForDecryption128(ref FKey128);
					break;
				case 24:
					SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
					SBAES.__Global.ExpandKeyForDecryption192(ref FKey192);
					break;
				case 32:
					SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
					SBAES.__Global.ExpandKeyForDecryption256(ref FKey256);
					break;
			}
		}
		
		/// <summary>
		/// Fills the secondary schedule from FKeyMaterial.Value and makes EncryptBlock16 use it
		/// until ExpandKeyForEncryption clears the flag.
		/// </summary>
		protected internal override void ExpandSecondaryKeyForEncryption()
		{
			switch (FKeySize)
			{
				case 16:
					SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FSecKey128);
					break;
				case 24:
					SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FSecKey192);
					break;
				case 32:
					SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FSecKey256);
					break;
			}
			FSecKeyUsed = true;
		}
		
		/// <summary>
		/// Static forms of the MetaClass queries, routed through the shared Instance so both forms
		/// answer the same way.
		/// </summary>
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			bool result;
			result = TElBuiltInAESSymmetricCrypto.CheckAlgorithmId((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgID);
			return result;
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			bool result;
			result = TElBuiltInAESSymmetricCrypto.CheckAlgorithmIdAndMac((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
			return result;
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			bool result;
			result = TElBuiltInAESSymmetricCrypto.CheckAlgorithmOid((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgOID);
			return result;
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInAESSymmetricCrypto.FillDefaultLengthsById((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInAESSymmetricCrypto.FillDefaultLengthsByOid((TElBuiltInSymmetricCrypto.MetaClass)TElBuiltInAESSymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
		}
		
		#pragma warning disable 109
		/// <summary>
		/// Maps the three accepted IDs to key sizes: 28677 gives 16 bytes, 28678 gives 24 and 28679
		/// gives 32. Any other ID throws 88081 with the ID in the message. Mode is passed to the
		/// base here without any check.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			:
			base(Mode)
		{
			switch (AlgID)
			{
				case 28677:
					FKeySize = 16;
					break;
				case 28678:
					FKeySize = 24;
					break;
				case 28679:
					FKeySize = 32;
					break;
				default:
					throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
			}
			// The block size is 16 bytes for every key size.
			FBlockSize = 16;
			FSecKeyUsed = false;
		}
		#pragma warning restore 109
		
		#pragma warning disable 109
		/// <summary>
		/// Accepts only the AES-128, AES-192 and AES-256 CBC OIDs, each only with cmCBC or
		/// cmDefault mode. Any other mode throws 88076, and an unknown OID throws 88081 with the
		/// OID's text form. A matched OID is stored in FOID.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			:
			base(Mode)
		{
			if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 24;
			}
			else if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC))
			{
				switch (Mode)
				{
					case TSBBuiltInSymmetricCryptoMode.cmCBC:
					case TSBBuiltInSymmetricCryptoMode.cmDefault:
						break;
					default:
						throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				FOID = AlgOID;
				FKeySize = 32;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
			FBlockSize = 16;
			FSecKeyUsed = false;
		}
		#pragma warning restore 109
		
		#pragma warning disable 109
		/// <summary>
		/// Defaults to the 16-byte key by delegating with ID 28677.
		/// </summary>
		public TElBuiltInAESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
			:
			this(28677, Mode)
		{
		}
		#pragma warning restore 109
		
		/// <summary>
		/// Returns the shared instance, so every object of this class reports the same MetaClass.
		/// </summary>
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			TElBuiltInSymmetricCrypto.MetaClass result;
			result = TElBuiltInAESSymmetricCrypto.MetaClass.Instance;
			return result;
		}
		
		/// <summary>
		/// True only for the three IDs the ID constructor accepts, so a true result means that
		/// constructor will not throw on the ID.
		/// </summary>
		protected internal static bool CheckAlgorithmId(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID)
		{
			bool result;
			if ((AlgID == 28677) || (AlgID == 28678) || (AlgID == 28679))
				result = true;
			else
				result = false;
			return result;
		}
		
		/// <summary>
		/// Gives the same answer as CheckAlgorithmId; MacAlgID has no effect on the result.
		/// </summary>
		protected internal static bool CheckAlgorithmIdAndMac(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, int MacAlgID)
		{
			bool result;
			if ((AlgID == 28677) || (AlgID == 28678) || (AlgID == 28679))
				result = true;
			else
				result = false;
			return result;
		}
		
		/// <summary>
		/// Compares by content against the three CBC OIDs and ignores mode, so the OID constructor
		/// can still throw for a mode other than CBC.
		/// </summary>
		protected internal static bool CheckAlgorithmOid(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] AlgOID)
		{
			bool result;
			if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES128_CBC) || SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES192_CBC) || SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_AES256_CBC))
				result = true;
			else
				result = false;
			return result;
		}
		
		/// <summary>
		/// Writes the key and block lengths that the ID constructor would set. An unknown ID yields
		/// 0 for both instead of throwing.
		/// </summary>
		protected internal static void FillDefaultLengthsById(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, ref int KeyLen, ref int BlockLen)
		{
			switch (AlgID)
			{
				case 28677:
					KeyLen = 16;
					BlockLen = 16;
					break;
				case 28678:
					KeyLen = 24;
					BlockLen = 16;
					break;
				case 28679:
					KeyLen = 32;
					BlockLen = 16;
					break;
				default:
					KeyLen = 0;
					BlockLen = 0;
					break;
			}
		}
		
		/// <summary>
		/// Works like FillDefaultLengthsById but is keyed by OID; an unmatched OID gives 0 and 0.
		/// </summary>
		protected internal static void FillDefaultLengthsByOid(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES128_CBC))
			{
				KeyLen = 16;
				BlockLen = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES192_CBC))
			{
				KeyLen = 24;
				BlockLen = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_AES256_CBC))
			{
				KeyLen = 32;
				BlockLen = 16;
			}
			else
			{
				KeyLen = 0;
				BlockLen = 0;
			}
		}
	}
}
