/*
 * Provides three built-in block ciphers that wrap the SBBlowfish, SBTwofish and SBCAST128 routines
 * behind the shared TElBuiltInSymmetricCrypto base. Each class follows the same pattern. A
 * constructor accepts an algorithm ID or OID plus a mode, fixes the block and key sizes, and
 * throws on anything else. SetKeyMaterial checks IV and key lengths before handing the key to the
 * base. The ExpandKey methods build a key schedule from FKeyMaterial.Value, so they depend on key
 * material already being stored there. A nested singleton MetaClass lets callers query support and
 * default lengths, and construct instances through @new, without holding an instance.
 */
using System;

using SBConstants;
using SBUtils;
using SBStrUtils;
using SBBufferUtils;
using SBMath;
using SBCustomCertStorage;
using SBX509;
using SBDigitalSignature;
using SBASN1Tree;
using SBASN1;
using SBPKCS8;
using SBX509Crypt;
using SBSharedResource;

using SBRandom;
using SBMD5;
using SBBlowfish;
using SBCryptoProvInt;

namespace SBCryptoProvBuiltInSym
{
/// <summary>
/// Blowfish variant: accepts algorithm ID 28688 or the SB_OID_BLOWFISH_CBC OID, uses an 8-byte
/// block, and keeps its key schedule in FContext.
/// </summary>
internal class TElBuiltInBlowfishSymmetricCrypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Key schedule filled in by SBBlowfish Initialize from the raw key bytes; each expansion call
	/// rebuilds it.
	/// </summary>
	protected internal SBBlowfish.TSBBlowfishContext FContext;

	/// <summary>
	/// Validates lengths before the base sees the key. The IV must be absent or exactly 8 bytes,
	/// one Blowfish block, and the key must be 4 to 56 bytes inclusive. For example, a 16-byte key
	/// with a 12-byte IV fails the IV check, and a 3-byte key fails the range check. Both failures
	/// raise the same error code 88070, so the message does not say which check failed.
	/// </summary>
	protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
	{
		int valid;
		// A null IV is counted as length 0, so it passes the same way an empty one does.
		switch (Material.IV != null ? Material.IV.Length : 0)
		{
			case 0:
			case 8:
				valid = 1;
				break;
			default:
				valid = 0;
				break;
		}
		if (valid == 0)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
		}
		// A null key counts as 0 bytes and therefore falls below the lower bound of 4.
		int keyLen = Material.Value != null ? Material.Value.Length : 0;
		if (keyLen < 4 || keyLen > 56)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
		}
		// Reached only when both checks pass, so the base is never given out-of-range material.
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// Encryption and decryption run the identical Initialize call, so either method leaves
	/// FContext in the same state.
	/// </summary>
	protected internal override void ExpandKeyForEncryption()
	{
		SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
	}

	protected internal override void ExpandKeyForDecryption()
	{
		SBBlowfish.__Global.Initialize(ref FContext, FKeyMaterial.Value);
	}

	/// <summary>
	/// These static entry points forward to the SupportsAlgorithm and ReadDefaultLengths helpers
	/// with the singleton MetaClass as the self argument. Class-level queries and metaclass queries
	/// therefore give the same answers.
	/// </summary>
	protected internal static bool IsAlgorithmSupported(int AlgID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID);
	}

	protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, MacAlgID);
	}

	protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgOID);
	}

	protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
	{
		ReadDefaultLengths((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
	}

	protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		ReadDefaultLengths((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
	}

	/// <summary>
	/// Only ID 28688 is accepted. It sets the 8-byte block size and does not assign FKeySize here.
	/// Any other ID throws 88081, with the ID formatted into the message.
	/// </summary>
	public TElBuiltInBlowfishSymmetricCrypto(int AlgID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
	{
		if (AlgID == 28688)
		{ 
			FBlockSize = 8;
		}
		else
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
	}

	/// <summary>
	/// Matches the OID by content through CompareContent and allows only the default or CBC mode.
	/// Any other mode throws 88076 before FOID or the sizes are set. On success it records the OID
	/// and sets an 8-byte block and a 16-byte key size.
	/// </summary>
	public TElBuiltInBlowfishSymmetricCrypto(byte[] AlgOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
	{
		if (SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_BLOWFISH_CBC))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBSymmetricCrypto.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 8;
			FKeySize = 16;
		}
		else
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
	}

	/// <summary>
	/// Chains to the ID constructor with 28688, so it behaves exactly like constructing with that
	/// ID and the same mode.
	/// </summary>
	public TElBuiltInBlowfishSymmetricCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28688, Mode)
	{
	}

	/// <summary>
	/// Returns the shared singleton, so every instance reports the same metaclass object.
	/// </summary>
	public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID)
	{
		return AlgID == 28688;
	}

	/// <summary>
	/// The MAC ID does not affect the result; support depends only on the cipher ID.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID, int MacAlgID)
	{
		return AlgID == 28688;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, byte[] AlgOID)
	{
		return SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_BLOWFISH_CBC);
	}

	/// <summary>
	/// Reports a 16-byte key and an 8-byte block for every ID, including ones SupportsAlgorithm
	/// rejects.
	/// </summary>
	protected internal static void ReadDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 8;
	}

	protected internal static void ReadDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass _self, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 8;
	}
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public static readonly TElBuiltInBlowfishSymmetricCrypto.MetaClass Instance;
		protected internal MetaClass()
		{
		}

		/// <summary>
		/// Runs once before Instance is first read, so the singleton exists before any query or
		/// GetMetaClass call.
		/// </summary>
		static MetaClass()
		{
			Instance = new TElBuiltInBlowfishSymmetricCrypto.MetaClass();
		}

		public override System.Type ActualType()
		{
			return typeof(TElBuiltInBlowfishSymmetricCrypto);
		}

		protected internal override bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.SupportsAlgorithm(this, AlgID);
		}

		protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.SupportsAlgorithm(this, AlgID, MacAlgID);
		}

		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInBlowfishSymmetricCrypto.SupportsAlgorithm(this, AlgOID);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInBlowfishSymmetricCrypto.ReadDefaultLengths(this, AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInBlowfishSymmetricCrypto.ReadDefaultLengths(this, OID, ref KeyLen, ref BlockLen);
		}

		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInBlowfishSymmetricCrypto(AlgID, Mode);
		}
		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInBlowfishSymmetricCrypto(AlgOID, Mode);
		}
		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInBlowfishSymmetricCrypto(Mode);
		}
	}
}

/// <summary>
/// Twofish variant with a 16-byte block. It works through EncryptBlock16/DecryptBlock16 on four
/// 32-bit words, using the expanded key held in FKey.
/// </summary>
internal class TElBuiltInTwofishSymmetricCrypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
{
	protected internal SBTwofish.TTwofishExpandedKey FKey;

	/// <summary>
	/// The IV must be absent or 16 bytes, one block. The key must be exactly 16, 24 or 32 bytes.
	/// For example, a 20-byte key fails the second switch even when its IV is valid. Both failures
	/// raise 88070.
	/// </summary>
	protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
	{
		int valid;
		switch (Material.IV != null ? Material.IV.Length : 0)
		{
			case 0:
			case 16:
				valid = 1;
				break;
			default:
				valid = 0;
				break;
		}
		if (valid == 0)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
		}
		// Reuses valid from the IV check. Both switches assign it on every path, so the second
		// result never depends on the first.
		switch (Material.Value != null ? Material.Value.Length : 0)
		{
			case 16:
			case 24:
			case 32:
				valid = 1;
				break;
			default:
				valid = 0;
				break;
		}
		if (valid == 0)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
		}
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// The block arrives as four 32-bit words and is transformed in place with FKey, which must
	/// already hold the expanded key.
	/// </summary>
	protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		SBTwofish.__Global.EncryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
	}

	protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		SBTwofish.__Global.DecryptBlock(FKey, ref B0, ref B1, ref B2, ref B3);
	}

	/// <summary>
	/// Both directions expand into FKey with the same call, so either method prepares the key for
	/// both block routines.
	/// </summary>
	protected internal override void ExpandKeyForEncryption()
	{
		SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
	}

	protected internal override void ExpandKeyForDecryption()
	{
		SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref FKey);
	}

	protected internal static bool IsAlgorithmSupported(int AlgID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID);
	}

	protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, MacAlgID);
	}

	protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgOID);
	}

	protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
	{
		ReadDefaultLengths((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
	}

	protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		ReadDefaultLengths((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
	}

	/// <summary>
	/// ID 28689 sets only the 16-byte block and leaves FKeySize unassigned here. IDs 28694, 28695
	/// and 28696 also fix key sizes of 16, 24 and 32 bytes. Any other ID throws 88081.
	/// </summary>
	public TElBuiltInTwofishSymmetricCrypto(int AlgID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
	{
		if (AlgID == 28689)
		{ 
			FBlockSize = 16;
		}
		else if (AlgID == 28694)
		{ 
			FKeySize = 16;
			FBlockSize = 16;
		}
		else if (AlgID == 28695)
		{ 
			FKeySize = 24;
			FBlockSize = 16;
		}
		else if (AlgID == 28696)
		{ 
			FKeySize = 32;
			FBlockSize = 16;
		}
		else
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
	}

	/// <summary>
	/// Recognises three OIDs, mapping them to key sizes of 16, 24 and 32 bytes with a 16-byte
	/// block. Each branch accepts only the default or CBC mode and records the OID. An unknown OID
	/// throws 88081, with the OID converted to a string for the message.
	/// </summary>
	public TElBuiltInTwofishSymmetricCrypto(byte[] AlgOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(TSBBuiltInSymmetricCryptoMode.cmDefault)
	{
		if (SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBSymmetricCrypto.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 16;
			FKeySize = 16;
		}
		else if (SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBSymmetricCrypto.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 16;
			FKeySize = 24;
		}
		else if (SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBSymmetricCrypto.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 16;
			FKeySize = 32;
		}
		else
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
	}

	/// <summary>
	/// Chains with 28689, the one ID for which the ID constructor sets no key size.
	/// </summary>
	public TElBuiltInTwofishSymmetricCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28689, Mode)
	{
	}

	public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	/// <summary>
	/// Accepts exactly the four IDs that the ID constructor handles, so a true result means
	/// construction with that ID will not throw 88081.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID)
	{
		return AlgID == 28689 || AlgID == 28694 || AlgID == 28695 || AlgID == 28696;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID, int MacAlgID)
	{
		return AlgID == 28689 || AlgID == 28694 || AlgID == 28695 || AlgID == 28696;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, byte[] AlgOID)
	{
		// Compares the content against each of the three OIDs, the same set the OID constructor
		// accepts.
		return SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO) || SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO) || SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO);
	}

	/// <summary>
	/// Mirrors the ID constructor. For example, 28695 yields KeyLen 24 and BlockLen 16. 28689
	/// yields KeyLen 0 and BlockLen 16, because that ID fixes no key size. An unknown ID yields 0
	/// for both values.
	/// </summary>
	protected internal static void ReadDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		if (AlgID == 28694)
		{
			KeyLen = 16;
			BlockLen = 16;
		}
		else if (AlgID == 28695)
		{
			KeyLen = 24;
			BlockLen = 16;
		}
		else if (AlgID == 28696)
		{
			KeyLen = 32;
			BlockLen = 16;
		}
		else
		{
			KeyLen = 0;
			if (AlgID == 28689)
			{
				BlockLen = 16;
			}
			else
			{
				BlockLen = 0;
			}
		}
	}

	/// <summary>
	/// The OID overload always reports a 16-byte block. The key length matches the constructor:
	/// 24 or 32 for the 192-bit and 256-bit Twofish OIDs, and 16 for any other OID.
	/// </summary>
	protected internal static void ReadDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass _self, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		if (SBBufferUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO))
			KeyLen = 24;
		else if (SBBufferUtils.__Global.CompareContent(OID, (byte[])SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO))
			KeyLen = 32;
		else
			KeyLen = 16;
		BlockLen = 16;
	}
	/// <summary>
	/// Same singleton descriptor pattern as the Blowfish metaclass, bound to the Twofish type and
	/// its static helpers.
	/// </summary>
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public static readonly TElBuiltInTwofishSymmetricCrypto.MetaClass Instance;
		protected internal MetaClass()
		{
		}

		/// <summary>
		/// Builds the only instance the protected constructor permits outside derived or
		/// same-assembly code.
		/// </summary>
		static MetaClass()
		{
			Instance = new TElBuiltInTwofishSymmetricCrypto.MetaClass();
		}

		public override System.Type ActualType()
		{
			return typeof(TElBuiltInTwofishSymmetricCrypto);
		}

		protected internal override bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInTwofishSymmetricCrypto.SupportsAlgorithm(this, AlgID);
		}

		protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInTwofishSymmetricCrypto.SupportsAlgorithm(this, AlgID, MacAlgID);
		}

		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInTwofishSymmetricCrypto.SupportsAlgorithm(this, AlgOID);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInTwofishSymmetricCrypto.ReadDefaultLengths(this, AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInTwofishSymmetricCrypto.ReadDefaultLengths(this, OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Construction goes through the constructors, so an unsupported ID, OID or mode throws
		/// instead of returning an object.
		/// </summary>
		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInTwofishSymmetricCrypto(AlgID, Mode);
		}
		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInTwofishSymmetricCrypto(AlgOID, Mode);
		}
		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInTwofishSymmetricCrypto(Mode);
		}
	}
}

/// <summary>
/// CAST-128 variant: accepts ID 28691 or the SB_OID_CAST5_CBC OID, with an 8-byte block processed
/// as two 32-bit words and a 16-byte key.
/// </summary>
internal class TElBuiltInCAST128SymmetricCrypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Expanded key words. They are produced by SBCAST128 ExpandKey through an out parameter, so
	/// each expansion replaces the array reference held here.
	/// </summary>
	protected internal uint[] FKey;

	/// <summary>
	/// The IV must be absent or 8 bytes, and the key must be exactly 16 bytes, with no range
	/// allowed. A null Value counts as 0 bytes and fails. Both failures raise 88070.
	/// </summary>
	protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
	{
		int valid;
		switch (Material.IV != null ? Material.IV.Length : 0)
		{
			case 0:
			case 8:
				valid = 1;
				break;
			default:
				valid = 0;
				break;
		}
		if (valid == 0)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
		}
		if ((Material.Value != null ? Material.Value.Length : 0) != 16)
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
		}
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// The two words of the 8-byte block are transformed in place by Encrypt16, using the expanded
	/// words in FKey.
	/// </summary>
	protected internal override void EncryptBlock8(ref uint B0, ref uint B1)
	{
		SBCAST128.__Global.Encrypt16(ref B0, ref B1, ref FKey);
	}

	/// <summary>
	/// Inverse of EncryptBlock8 on the same two-word layout, using the same FKey contents.
	/// </summary>
	protected internal override void DecryptBlock8(ref uint B0, ref uint B1)
	{
		SBCAST128.__Global.Decrypt16(ref B0, ref B1, ref FKey);
	}

	/// <summary>
	/// Both directions make the same ExpandKey call, so the schedule is identical whichever method
	/// runs.
	/// </summary>
	protected internal override void ExpandKeyForEncryption()
	{
		SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
	}

	protected internal override void ExpandKeyForDecryption()
	{
		SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out FKey);
	}

	protected internal static bool IsAlgorithmSupported(int AlgID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID);
	}

	protected internal static bool IsAlgorithmSupported(int AlgID, int MacAlgID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, MacAlgID);
	}

	protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
	{
		return SupportsAlgorithm((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgOID);
	}

	protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
	{
		ReadDefaultLengths((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
	}

	protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		ReadDefaultLengths((SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass)MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
	}

	/// <summary>
	/// Only 28691 is accepted, setting an 8-byte block and a 16-byte key. Any other ID throws
	/// 88081.
	/// </summary>
	public TElBuiltInCAST128SymmetricCrypto(int AlgID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
	{
		if (AlgID == 28691)
		{ 
			FBlockSize = 8;
			FKeySize = 16;
		}
		else
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
	}

	/// <summary>
	/// Same sizes as the ID constructor but selected by OID content. Only the default or CBC mode
	/// is allowed, and other modes throw 88076.
	/// </summary>
	public TElBuiltInCAST128SymmetricCrypto(byte[] AlgOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
	{
		if (SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_CAST5_CBC))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBSymmetricCrypto.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 8;
			FKeySize = 16;
		}
		else
		{
			throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
	}

	/// <summary>
	/// Chains with 28691, so the result is the same as constructing by that ID.
	/// </summary>
	public TElBuiltInCAST128SymmetricCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28691, Mode)
	{
	}

	public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		return MetaClass.Instance;
	}

	/// <summary>
	/// The MAC ID in the overload below is likewise ignored; only 28691 is supported.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID)
	{
		return AlgID == 28691;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID, int MacAlgID)
	{
		return AlgID == 28691;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass _self, byte[] AlgOID)
	{
		return SBBufferUtils.__Global.CompareContent(AlgOID, (byte[])SBConstants.__Global.SB_OID_CAST5_CBC);
	}

	/// <summary>
	/// Reports a 16-byte key and an 8-byte block for any ID or OID, which are the only sizes
	/// SetKeyMaterial and the constructors allow.
	/// </summary>
	protected internal static void ReadDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass _self, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 8;
	}

	protected internal static void ReadDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass _self, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 8;
	}
	/// <summary>
	/// Singleton descriptor for the CAST-128 type. It routes metaclass queries to the static
	/// helpers above and construction to the constructors.
	/// </summary>
	public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public static readonly TElBuiltInCAST128SymmetricCrypto.MetaClass Instance;
		protected internal MetaClass()
		{
		}

		static MetaClass()
		{
			Instance = new TElBuiltInCAST128SymmetricCrypto.MetaClass();
		}

		public override System.Type ActualType()
		{
			return typeof(TElBuiltInCAST128SymmetricCrypto);
		}

		protected internal override bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInCAST128SymmetricCrypto.SupportsAlgorithm(this, AlgID);
		}

		protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return TElBuiltInCAST128SymmetricCrypto.SupportsAlgorithm(this, AlgID, MacAlgID);
		}

		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInCAST128SymmetricCrypto.SupportsAlgorithm(this, AlgOID);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInCAST128SymmetricCrypto.ReadDefaultLengths(this, AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInCAST128SymmetricCrypto.ReadDefaultLengths(this, OID, ref KeyLen, ref BlockLen);
		}

		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInCAST128SymmetricCrypto(AlgID, Mode);
		}
		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInCAST128SymmetricCrypto(AlgOID, Mode);
		}
		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			return new TElBuiltInCAST128SymmetricCrypto(Mode);
		}
	}
}

} // namespace
