/*
 * Implements AES on 16-byte blocks for the built-in symmetric provider, with 16-, 24- or 32-byte
 * keys. A constructor fixes FKeySize from either a numeric algorithm identifier or a CBC algorithm
 * OID. SetKeyMaterial checks the key and IV lengths before passing them to the base class. The
 * expansion methods fill the key-schedule array that matches FKeySize, and the block methods read
 * that same array, so a key must be expanded before any block is processed with it. AESMetaClass
 * is a singleton factory that reports which identifiers and OIDs are supported and their default
 * lengths, and builds instances.
 */
namespace taltalin {
internal class BuiltInAESCrypto: SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto {
	/// <summary>
	/// Primary key schedules. Only the array matching FKeySize is filled or read; the other two
	/// stay unset. ExpandKeyForDecryption overwrites the matching array with a decryption schedule.
	/// </summary>
	protected internal uint[] expandedKey128;
	protected internal uint[] expandedKey192;
	protected internal uint[] expandedKey256;
	/// <summary>
	/// Schedules built from the same FKeyMaterial by ExpandSecondaryKeyForEncryption.
	/// EncryptBlock16 uses them instead of the primary arrays while useSecondaryKey is set.
	/// </summary>
	protected internal uint[] secondaryKey128;
	protected internal uint[] secondaryKey192;
	protected internal uint[] secondaryKey256;
	/// <summary>
	/// Set to true only by ExpandSecondaryKeyForEncryption, and set to false by
	/// ExpandKeyForEncryption and the constructors. DecryptBlock16 does not read it.
	/// </summary>
	protected internal bool useSecondaryKey;
	/// <summary>
	/// A null IV counts as length 0 and passes, as does a 16-byte IV. Any other IV length, or a key
	/// whose length is not 16, 24 or 32 (null counting as 0), raises 88070 before the base class
	/// sees the key. For example, a 20-byte key falls to the default branch and throws.
	/// </summary>
	protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key) {
		int num;
		if (key.IV != null) num = key.IV.Length;
		else {
			num = 0;
		}
		bool validIV;
		switch (num) {
			case 0:
			case 16:
				validIV = true;
				break;
			default:
				validIV = false;
				break;
		}
		if (!validIV) throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
		int num2;
		if (key.Value != null) num2 = key.Value.Length;
		else {
			num2 = 0;
		}
		bool validKey;
		switch (num2) {
			case 16:
			case 24:
			case 32:
				validKey = true;
				break;
			default:
				validKey = false;
				break;
		}
		if (!validKey) throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
		base.SetKeyMaterial(key);
	}
	/// <summary>
	/// Encrypts one block, held as four words, in place. The routine is picked by FKeySize and the
	/// schedule by useSecondaryKey. If FKeySize is none of 16, 24 or 32, no routine runs and the
	/// words are returned unchanged.
	/// </summary>
	protected internal override void EncryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3) {
		if (!useSecondaryKey) {
			if (FKeySize == 16) SBAES.__Global.Encrypt128(ref b0, ref b1, ref b2, ref b3, expandedKey128);
			else if (FKeySize == 24) SBAES.__Global.Encrypt192(ref b0, ref b1, ref b2, ref b3, expandedKey192);
			else if (FKeySize == 32) SBAES.__Global.Encrypt256(ref b0, ref b1, ref b2, ref b3, expandedKey256);
		}else if (FKeySize == 16) SBAES.__Global.Encrypt128(ref b0, ref b1, ref b2, ref b3, secondaryKey128);
		else if (FKeySize == 24) SBAES.__Global.Encrypt192(ref b0, ref b1, ref b2, ref b3, secondaryKey192);
		else if (FKeySize == 32) SBAES.__Global.Encrypt256(ref b0, ref b1, ref b2, ref b3, secondaryKey256);
	}
	/// <summary>
	/// Decrypts in place using only the primary arrays, so these must hold the schedule produced by
	/// ExpandKeyForDecryption.
	/// </summary>
	protected internal override void DecryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3) {
		if (FKeySize == 16) SBAES.__Global.Decrypt128(ref b0, ref b1, ref b2, ref b3, expandedKey128);
		else if (FKeySize == 24) SBAES.__Global.Decrypt192(ref b0, ref b1, ref b2, ref b3, expandedKey192);
		else if (FKeySize == 32) SBAES.__Global.Decrypt256(ref b0, ref b1, ref b2, ref b3, expandedKey256);
	}
	/// <summary>
	/// Builds the encryption schedule from FKeyMaterial.Value into the primary array for the
	/// current key size, and switches EncryptBlock16 back to the primary arrays.
	/// </summary>
	protected internal override void ExpandKeyForEncryption() {
		if (FKeySize == 16) SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out expandedKey128);
		else if (FKeySize == 24) SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out expandedKey192);
		else if (FKeySize == 32) SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out expandedKey256);
		useSecondaryKey = false;
	}
	/// <summary>
	/// Each branch first expands the key for encryption, then converts that same array in place
	/// into the decryption schedule, because the conversion works on an existing encryption
	/// schedule. Afterwards the primary array no longer holds an encryption schedule, so encrypting
	/// again needs ExpandKeyForEncryption first.
	/// </summary>
	protected internal override void ExpandKeyForDecryption() {
		if (FKeySize == 16) {
			SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out expandedKey128);
			SBAES.__Global.ExpandKeyForDecryption128(ref expandedKey128);
		} else if (FKeySize == 24) {
			SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out expandedKey192);
			SBAES.__Global.ExpandKeyForDecryption192(ref expandedKey192);
		} else if (FKeySize == 32) {
			SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out expandedKey256);
			SBAES.__Global.ExpandKeyForDecryption256(ref expandedKey256);
		}
	}
	/// <summary>
	/// Fills the secondary arrays from the same key material and routes later EncryptBlock16 calls
	/// to them. The primary arrays are left as they were.
	/// </summary>
	protected internal override void ExpandSecondaryKeyForEncryption() {
		if (FKeySize == 16) SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out secondaryKey128);
		else if (FKeySize == 24) SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out secondaryKey192);
		else if (FKeySize == 32) SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out secondaryKey256);
		useSecondaryKey = true;
	}
	/// <summary>
	/// Maps the identifier to a key size: 28677 gives 16 bytes, 28678 gives 24 and 28679 gives 32.
	/// Any other value throws 88081 with the value in the message. The block size is 16 in every
	/// accepted case.
	/// </summary>
	public BuiltInAESCrypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode) {
		if (algorithm == 28677) FKeySize = 16;
		else if (algorithm == 28678) FKeySize = 24;
		else if (algorithm == 28679) FKeySize = 32;
		else
			throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		FBlockSize = 16;
		useSecondaryKey = false;
	}
	/// <summary>
	/// Accepts only the three CBC OIDs, compared by content, and only with cmDefault or cmCBC. A
	/// recognised OID with any other mode throws 88076, and an unknown OID throws 88081 with its
	/// text form. FOID is stored only for a recognised OID.
	/// </summary>
	public BuiltInAESCrypto(byte[] algOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode) {
		if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES128_CBC)) {
			switch (mode) {
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault:
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = algOID;
			FKeySize = 16;
		} else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES192_CBC)) {
			switch (mode) {
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault:
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = algOID;
			FKeySize = 24;
		} else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES256_CBC)) {
			switch (mode) {
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault:
				case SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = algOID;
			FKeySize = 32;
		} else
			throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
		FBlockSize = 16;
		useSecondaryKey = false;
	}
	/// <summary>
	/// With no identifier given, uses the 16-byte key size by calling the numeric constructor with
	/// 28677.
	/// </summary>
	public BuiltInAESCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28677, mode) {
	}
	public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() {
		return BuiltInAESCrypto.AESMetaClass.Instance;
	}
	/// <summary>
	/// Singleton factory and capability table for BuiltInAESCrypto. Instance is created once, in
	/// the static constructor.
	/// </summary>
	public class AESMetaClass: SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass {
		internal static readonly AESMetaClass Instance;
		public AESMetaClass(){}
		public static AESMetaClass GetInstance() {
			return Instance;
		}
		public override System.Type get_ActualType() {
			return typeof(BuiltInAESCrypto);
		}
		static AESMetaClass() {
			Instance = new AESMetaClass();
		}
		protected internal override bool IsAlgorithmSupported(int algorithm) {
			// The nested conditionals reduce to: algorithm is 28677, 28678 or 28679.
			if (!(algorithm != 28677? algorithm == 28678: true) ? algorithm == 28679: true) return true;
			else return false;
		}
		protected internal override bool IsAlgorithmSupported(int algorithm, int mode) {
			// The mode argument is not read, so the same three identifiers are accepted with any
			// mode.
			if (!(algorithm != 28677? algorithm == 28678: true) ? algorithm == 28679: true) return true;
			else return false;
		}
		protected internal override bool IsAlgorithmSupported(byte[] algOID) {
			// Same pattern as the numeric check: true when algOID matches any of the three CBC
			// OIDs by content.
			if (!(!SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES128_CBC) ? SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES192_CBC): true) ? SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES256_CBC): true) return true;
			else return false;
		}
		/// <summary>
		/// Unknown identifiers yield 0 for both lengths rather than an error.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen) {
			switch (algorithm) {
				case 28677:
					keyLen = 16;
					blockLen = 16;
					break;
				case 28678:
					keyLen = 24;
					blockLen = 16;
					break;
				case 28679:
					keyLen = 32;
					blockLen = 16;
					break;
				default:
					keyLen = 0;
					blockLen = 0;
					break;
			}
		}
		/// <summary>
		/// Gives the same lengths as the numeric overload, looked up by OID. An unmatched OID gives
		/// 0 and 0.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLen, ref int blockLen) {
			if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES128_CBC)) {
				keyLen = 16;
				blockLen = 16;
			} else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES192_CBC)) {
				keyLen = 24;
				blockLen = 16;
			} else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_AES256_CBC)) {
				keyLen = 32;
				blockLen = 16;
			} else {
				keyLen = 0;
				blockLen = 0;
			}
		}
		public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) {
			return new BuiltInAESCrypto(algorithm, mode);
		}
		public override object @new(byte[] algOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) {
			return new BuiltInAESCrypto(algOID, mode);
		}
		public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) {
			return new BuiltInAESCrypto(mode);
		}
	}
}
}
