/*
 * Adapts three block-level ciphers (Rabbit, single DES and three-key triple DES) to the
 * TElBuiltInSymmetricCrypto base, which drives them through the SetKeyMaterial, ExpandKeyFor* and
 * Encrypt/DecryptBlock hooks. Each SetKeyMaterial checks key and IV lengths and hands the material
 * to the base only once both checks pass. Rabbit keys its stream context right there. The DES
 * classes instead build their schedules later, from FKeyMaterial, inside the expand hooks. Each
 * class has a nested MetaClass singleton that answers support and default-length queries and
 * constructs instances. The class's static IsAlgorithmSupported and GetDefaultKeyAndBlockLengths
 * forward to that singleton, which in turn calls back into the class's static SupportsAlgorithm
 * and FillDefaultLengths.
 */
using System;
using SBCryptoProv;
using SBUtils;
using SBSymmetricCrypto;

namespace SBCryptoProvBuiltInSym {
/// <summary>
/// Rabbit adapted to the 16-byte block interface: a 16-byte key, an optional 8- or 16-byte IV, and
/// identical encrypt and decrypt paths.
/// </summary>
internal class TElBuiltInRabbitSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Keystream state shared by both block directions. Each block call passes it by ref and
	/// advances it, so blocks must arrive in stream order, and mixing encryption and decryption on
	/// one instance advances a single stream.
	/// </summary>
	protected internal SBRabbit.Rabbit_Context FContext = new SBRabbit.Rabbit_Context();

	/// <summary>
	/// The key length is checked before the IV. A null key, or one of any length other than 16
	/// bytes (say 32), throws 88070 before any state changes.
	/// </summary>
	protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		if ((Material.Value?.Length ?? 0) != 16)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		// The IV is optional. It must be either absent, null or empty, or exactly 8 or 16 bytes. Any
		// other length is rejected before the context is touched.
		var ivLength = (Material.IV?.Length ?? 0);
		var ivLengthValid = false;
		switch (ivLength)
		{
			case 0:
				ivLengthValid = true;
				break;
			case 8:
				ivLengthValid = true;
				break;
			case 16:
				ivLengthValid = true;
				break;
		}
		if (!ivLengthValid)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		// Keying runs first and the IV step is then applied to the keyed context. With a null or
		// empty IV the context is left keyed only.
		SBRabbit.__Global.Rabbit_Init(ref FContext, Material.Value);
		if ((Material.IV?.Length ?? 0) != 0)
		{
			SBRabbit.__Global.Rabbit_IVInit(ref FContext, Material.IV);
		}
		// Reached only after both checks pass, so rejected material never reaches the context or
		// the base.
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// Packs the four words into a fresh 16-byte buffer, runs one 16-byte keystream step into a
	/// second buffer, unpacks the result back into the same ref words, and releases both buffers on
	/// every call.
	/// </summary>
	protected internal override void EncryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		var cipher = this;
		byte[] inBlock = null;
		byte[] outBlock = null;
		SBUtils.__Global.SetLength(ref inBlock, 16);
		SBUtils.__Global.SetLength(ref outBlock, 16);
		cipher.UIntsToBlock16(B0, B1, B2, B3, inBlock);
		SBRabbit.__Global.Rabbit_Cipher(ref FContext, inBlock, ref outBlock);
		cipher.BlockToUints16(outBlock, ref B0, ref B1, ref B2, ref B3);
		SBUtils.__Global.ReleaseArray(ref inBlock);
		SBUtils.__Global.ReleaseArray(ref outBlock);
	}

	/// <summary>
	/// Same steps as EncryptBlock16: Rabbit is a stream cipher whose keystream is combined with the
	/// data, so the same operation reverses it, provided the context is at the stream position used
	/// for encryption.
	/// </summary>
	protected internal override void DecryptBlock16(ref uint B0, ref uint B1, ref uint B2, ref uint B3)
	{
		var cipher = this;
		byte[] inBlock = null;
		byte[] outBlock = null;
		SBUtils.__Global.SetLength(ref inBlock, 16);
		SBUtils.__Global.SetLength(ref outBlock, 16);
		cipher.UIntsToBlock16(B0, B1, B2, B3, inBlock);
		SBRabbit.__Global.Rabbit_Cipher(ref FContext, inBlock, ref outBlock);
		cipher.BlockToUints16(outBlock, ref B0, ref B1, ref B2, ref B3);
		SBUtils.__Global.ReleaseArray(ref inBlock);
		SBUtils.__Global.ReleaseArray(ref outBlock);
	}

	/// <summary>
	/// Rabbit needs no schedule here because the context was keyed in SetKeyMaterial, so both
	/// expand hooks do nothing.
	/// </summary>
	protected internal override void ExpandKeyForEncryption()
	{
	}

	protected internal override void ExpandKeyForDecryption()
	{
	}

	/// <summary>
	/// Static entry points forward to the MetaClass singleton, whose overrides end in
	/// SupportsAlgorithm and FillDefaultLengths below.
	/// </summary>
	protected internal static new bool IsAlgorithmSupported(int AlgID)
	{
		var result = TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID);
		return result;
	}

	protected internal static new bool IsAlgorithmSupported(int AlgID, int MacAlgID)
	{
		var result = TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID);
		return result;
	}

	protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
	{
		var result = TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgOID);
		return result;
	}

	protected internal static new void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
	{
		TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
	}

	protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
	}

	/// <summary>
	/// Accepts only the identifier 28705 and sets a 16-byte block and key. Any other value throws
	/// 88081 with the number in the message. Mode goes to the base unchecked.
	/// </summary>
	public TElBuiltInRabbitSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
	{
		if (AlgID == 28705)
		{
			FBlockSize = 16;
			FKeySize = 16;
		}
		else
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
	}

	/// <summary>
	/// The OID must match SB_OID_RABBIT byte for byte. Only cmDefault or cmCBC are allowed after
	/// that; any other mode throws 88076. The OID is stored in FOID.
	/// </summary>
	public TElBuiltInRabbitSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
	{
		if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RABBIT))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 16;
			FKeySize = 16;
		}
		else
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
	}

	/// <summary>
	/// Chains to the numeric constructor with 28705. It then replaces the field-initialized context
	/// with one whose running and master instances each get eight-word working, counter and key
	/// state arrays. Only this constructor allocates those arrays.
	/// </summary>
	public TElBuiltInRabbitSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28705, Mode)
	{
		FContext = new SBRabbit.Rabbit_Context();
		FContext.Rabbit = new SBRabbit.Rabbit_Instance();
		FContext.Rabbit.WorkingState = new uint[8];
		FContext.Rabbit.CounterState = new uint[8];
		FContext.Rabbit.KeyState = new uint[8];
		FContext.Rabbit_Master = new SBRabbit.Rabbit_Instance();
		FContext.Rabbit_Master.WorkingState = new uint[8];
		FContext.Rabbit_Master.CounterState = new uint[8];
		FContext.Rabbit_Master.KeyState = new uint[8];
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID)
	{
		var result = AlgID == 28705;
		return result;
	}

	/// <summary>
	/// MacAlgID is ignored, so the answer depends only on AlgID.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, int MacAlgID)
	{
		var result = AlgID == 28705;
		return result;
	}

	/// <summary>
	/// Compares byte content, so a separately built array with the same bytes also matches.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] AlgOID)
	{
		var result = SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RABBIT);
		return result;
	}

	/// <summary>
	/// Both overloads ignore the identifier and always report 16 and 16.
	/// </summary>
	protected internal static void FillDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 16;
	}

	protected internal static void FillDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 16;
		BlockLen = 16;
	}

	/// <summary>
	/// Type descriptor for this class. The static constructor creates the single Instance, and the
	/// protected constructor leaves derived types as the only other way to make one.
	/// </summary>
	public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public readonly static TElBuiltInRabbitSymmetricCrypto.MetaClass Instance;

		protected internal MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElBuiltInRabbitSymmetricCrypto.MetaClass();
		}

		public override Type ActualType()
		{
			var result = typeof(TElBuiltInRabbitSymmetricCrypto);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(int AlgID)
		{
			var result = TElBuiltInRabbitSymmetricCrypto.SupportsAlgorithm(this, AlgID);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			var result = TElBuiltInRabbitSymmetricCrypto.SupportsAlgorithm(this, AlgID, MacAlgID);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			var result = TElBuiltInRabbitSymmetricCrypto.SupportsAlgorithm(this, AlgOID);
			return result;
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInRabbitSymmetricCrypto.FillDefaultLengths(this, AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInRabbitSymmetricCrypto.FillDefaultLengths(this, OID, ref KeyLen, ref BlockLen);
		}

		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltInRabbitSymmetricCrypto(AlgID, Mode);
			return result;
		}

		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltInRabbitSymmetricCrypto(AlgOID, Mode);
			return result;
		}

		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltInRabbitSymmetricCrypto(Mode);
			return result;
		}
	}

	/// <summary>
	/// Returns the shared singleton, never a new descriptor.
	/// </summary>
	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		var result = TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance;
		return result;
	}
}
}

namespace SBCryptoProvBuiltInSym {
/// <summary>
/// Single DES with an 8-byte key, an optional 8-byte IV, and 64-bit blocks carried as two words.
/// </summary>
internal class TElBuiltInDESSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Expanded key schedule. Whichever expand hook ran last decides whether the block calls
	/// encrypt or decrypt.
	/// </summary>
	protected internal uint[] FKey;

	/// <summary>
	/// The IV is checked before the key here. Only null, empty or 8 bytes pass, so a 16-byte IV
	/// that Rabbit accepts throws 88070 here.
	/// </summary>
	protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		var ivLength = (Material.IV?.Length ?? 0);
		var ivLengthValid = false;
		switch (ivLength)
		{
			case 0:
				ivLengthValid = true;
				break;
			case 8:
				ivLengthValid = true;
				break;
		}
		if (!ivLengthValid)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		// The key must be exactly 8 bytes. Null or any other length throws the same 88070 as a bad
		// IV.
		if ((Material.Value?.Length ?? 0) != 8)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// Runs the DES rounds with whatever schedule is in FKey.
	/// </summary>
	protected internal override void EncryptBlock8(ref uint B0, ref uint B1)
	{
		SBDES.__Global.Encrypt(ref B0, ref B1, FKey);
	}

	/// <summary>
	/// Calls the same routine as EncryptBlock8. The direction comes only from the schedule
	/// ExpandKeyForDecryption placed in FKey.
	/// </summary>
	protected internal override void DecryptBlock8(ref uint B0, ref uint B1)
	{
		SBDES.__Global.Encrypt(ref B0, ref B1, FKey);
	}

	/// <summary>
	/// Reads FKeyMaterial.Value, so key material must already be in place. Overwrites FKey through
	/// ref.
	/// </summary>
	protected internal override void ExpandKeyForEncryption()
	{
		SBDES.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref FKey);
	}

	protected internal override void ExpandKeyForDecryption()
	{
		SBDES.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, ref FKey);
	}

	protected internal static new bool IsAlgorithmSupported(int AlgID)
	{
		var result = TElBuiltInDESSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID);
		return result;
	}

	protected internal static new bool IsAlgorithmSupported(int AlgID, int MacAlgID)
	{
		var result = TElBuiltInDESSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID);
		return result;
	}

	protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
	{
		var result = TElBuiltInDESSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgOID);
		return result;
	}

	protected internal static new void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
	{
		TElBuiltInDESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
	}

	protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		TElBuiltInDESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
	}

	/// <summary>
	/// Accepts only the identifier 28674 and sets an 8-byte block and key. Anything else throws
	/// 88081.
	/// </summary>
	public TElBuiltInDESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
	{
		if (AlgID == 28674)
		{
			FBlockSize = 8;
			FKeySize = 8;
		}
		else
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
	}

	/// <summary>
	/// The OID must match SB_OID_DES_CBC, and the mode must be cmDefault or cmCBC; otherwise 88076
	/// is thrown.
	/// </summary>
	public TElBuiltInDESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
	{
		if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_CBC))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 8;
			FKeySize = 8;
		}
		else
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
	}

	/// <summary>
	/// Chains to the numeric constructor with 28674. No extra state is prepared.
	/// </summary>
	public TElBuiltInDESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28674, Mode)
	{
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID)
	{
		var result = AlgID == 28674;
		return result;
	}

	/// <summary>
	/// MacAlgID is ignored.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, int MacAlgID)
	{
		var result = AlgID == 28674;
		return result;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] AlgOID)
	{
		var result = SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_CBC);
		return result;
	}

	/// <summary>
	/// Both overloads always report an 8-byte key and an 8-byte block.
	/// </summary>
	protected internal static void FillDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 8;
		BlockLen = 8;
	}

	protected internal static void FillDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 8;
		BlockLen = 8;
	}

	/// <summary>
	/// Singleton descriptor, built in the same way as the Rabbit one but constructing DES
	/// instances.
	/// </summary>
	public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public readonly static TElBuiltInDESSymmetricCrypto.MetaClass Instance;

		protected internal MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElBuiltInDESSymmetricCrypto.MetaClass();
		}

		public override Type ActualType()
		{
			var result = typeof(TElBuiltInDESSymmetricCrypto);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(int AlgID)
		{
			var result = TElBuiltInDESSymmetricCrypto.SupportsAlgorithm(this, AlgID);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			var result = TElBuiltInDESSymmetricCrypto.SupportsAlgorithm(this, AlgID, MacAlgID);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			var result = TElBuiltInDESSymmetricCrypto.SupportsAlgorithm(this, AlgOID);
			return result;
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInDESSymmetricCrypto.FillDefaultLengths(this, AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInDESSymmetricCrypto.FillDefaultLengths(this, OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Each overload maps to the matching constructor, so its checks and exceptions apply.
		/// </summary>
		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltInDESSymmetricCrypto(AlgID, Mode);
			return result;
		}

		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltInDESSymmetricCrypto(AlgOID, Mode);
			return result;
		}

		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltInDESSymmetricCrypto(Mode);
			return result;
		}
	}

	/// <summary>
	/// Returns the shared DES descriptor.
	/// </summary>
	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		var result = TElBuiltInDESSymmetricCrypto.MetaClass.Instance;
		return result;
	}
}
}

namespace SBCryptoProvBuiltInSym {
/// <summary>
/// Triple DES keyed with 24 bytes as three independent 8-byte DES keys, with 64-bit blocks and an
/// optional 8-byte IV.
/// </summary>
internal class TElBuiltIn3DESSymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Schedule for the first of the three stages. Which key and direction it holds depends on the
	/// expand hook that ran last.
	/// </summary>
	protected internal uint[] FKey1;

	protected internal uint[] FKey2;

	protected internal uint[] FKey3;

	/// <summary>
	/// The IV rules match single DES. The key must be exactly 24 bytes, so a 16-byte two-key value
	/// throws 88070.
	/// </summary>
	protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
	{
		var ivLength = (Material.IV?.Length ?? 0);
		var ivLengthValid = false;
		switch (ivLength)
		{
			case 0:
				ivLengthValid = true;
				break;
			case 8:
				ivLengthValid = true;
				break;
		}
		if (!ivLengthValid)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		if ((Material.Value?.Length ?? 0) != 24)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		base.SetKeyMaterial(Material);
	}

	/// <summary>
	/// Chains three DES passes using FKey1, FKey2 and FKey3 in that order.
	/// </summary>
	protected internal override void EncryptBlock8(ref uint B0, ref uint B1)
	{
		SBDES.__Global.EncryptEDE(ref B0, ref B1, FKey1, FKey2, FKey3);
	}

	/// <summary>
	/// Same call as EncryptBlock8. Decryption works because ExpandKeyForDecryption rebuilds all
	/// three schedules in reverse order with inverted directions.
	/// </summary>
	protected internal override void DecryptBlock8(ref uint B0, ref uint B1)
	{
		SBDES.__Global.EncryptEDE(ref B0, ref B1, FKey1, FKey2, FKey3);
	}

	/// <summary>
	/// Splits the key into bytes 0-7, 8-15 and 16-23. Stage one encrypts with the first key, stage
	/// two decrypts with the second, and stage three encrypts with the third, giving C =
	/// E3(D2(E1(P))).
	/// </summary>
	protected internal override void ExpandKeyForEncryption()
	{
		var firstKey = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 0, 8);
		var secondKey = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 8, 8);
		var thirdKey = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 16, 8);
		SBDES.__Global.ExpandKeyForEncryption(firstKey, ref FKey1);
		SBDES.__Global.ExpandKeyForDecryption(secondKey, ref FKey2);
		SBDES.__Global.ExpandKeyForEncryption(thirdKey, ref FKey3);
	}

	/// <summary>
	/// Reverses the encryption order stage by stage: decrypt with the third key, encrypt with the
	/// second, then decrypt with the first, giving P = D1(E2(D3(C))). If all three keys are equal,
	/// the stages collapse to single DES.
	/// </summary>
	protected internal override void ExpandKeyForDecryption()
	{
		var firstKey = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 0, 8);
		var secondKey = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 8, 8);
		var thirdKey = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 16, 8);
		SBDES.__Global.ExpandKeyForDecryption(thirdKey, ref FKey1);
		SBDES.__Global.ExpandKeyForEncryption(secondKey, ref FKey2);
		SBDES.__Global.ExpandKeyForDecryption(firstKey, ref FKey3);
	}

	protected internal static new bool IsAlgorithmSupported(int AlgID)
	{
		var result = TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID);
		return result;
	}

	protected internal static new bool IsAlgorithmSupported(int AlgID, int MacAlgID)
	{
		var result = TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgID, MacAlgID);
		return result;
	}

	protected internal static new bool IsAlgorithmSupported(byte[] AlgOID)
	{
		var result = TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance.IsAlgorithmSupported(AlgOID);
		return result;
	}

	protected internal static new void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
	{
		TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
	}

	protected internal static new void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
	}

	/// <summary>
	/// Accepts only the identifier 28675 and sets an 8-byte block and a 24-byte key. Anything else
	/// throws 88081.
	/// </summary>
	public TElBuiltIn3DESSymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
	{
		if (AlgID == 28675)
		{
			FBlockSize = 8;
			FKeySize = 24;
		}
		else
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", AlgID);
		}
	}

	/// <summary>
	/// The base is always built with cmCBC. Mode is only validated, and must be cmDefault or cmCBC
	/// for the OID SB_OID_DES_EDE3_CBC.
	/// </summary>
	public TElBuiltIn3DESSymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(TSBBuiltInSymmetricCryptoMode.cmCBC)
	{
		if (SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC))
		{
			switch (Mode)
			{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
					break;
				default:
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
			}
			FOID = AlgOID;
			FBlockSize = 8;
			FKeySize = 24;
		}
		else
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
		}
	}

	/// <summary>
	/// Chains to the numeric constructor with 28675.
	/// </summary>
	public TElBuiltIn3DESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28675, Mode)
	{
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID)
	{
		var result = AlgID == 28675;
		return result;
	}

	/// <summary>
	/// MacAlgID is ignored.
	/// </summary>
	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, int MacAlgID)
	{
		var result = AlgID == 28675;
		return result;
	}

	protected internal static bool SupportsAlgorithm(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] AlgOID)
	{
		var result = SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC);
		return result;
	}

	/// <summary>
	/// Both overloads always report a 24-byte key and an 8-byte block.
	/// </summary>
	protected internal static void FillDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 24;
		BlockLen = 8;
	}

	protected internal static void FillDefaultLengths(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] OID, ref int KeyLen, ref int BlockLen)
	{
		KeyLen = 24;
		BlockLen = 8;
	}

	/// <summary>
	/// Singleton descriptor that routes queries and construction to the triple DES class.
	/// </summary>
	public new class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
	{
		public readonly static TElBuiltIn3DESSymmetricCrypto.MetaClass Instance;

		protected internal MetaClass() : base()
		{
		}

		static MetaClass()
		{
			Instance = new TElBuiltIn3DESSymmetricCrypto.MetaClass();
		}

		public override Type ActualType()
		{
			var result = typeof(TElBuiltIn3DESSymmetricCrypto);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(int AlgID)
		{
			var result = TElBuiltIn3DESSymmetricCrypto.SupportsAlgorithm(this, AlgID);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			var result = TElBuiltIn3DESSymmetricCrypto.SupportsAlgorithm(this, AlgID, MacAlgID);
			return result;
		}

		protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
		{
			var result = TElBuiltIn3DESSymmetricCrypto.SupportsAlgorithm(this, AlgOID);
			return result;
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltIn3DESSymmetricCrypto.FillDefaultLengths(this, AlgID, ref KeyLen, ref BlockLen);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltIn3DESSymmetricCrypto.FillDefaultLengths(this, OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// Each overload calls the matching constructor, so an OID-built instance gets a CBC base
		/// whatever Mode says.
		/// </summary>
		public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltIn3DESSymmetricCrypto(AlgID, Mode);
			return result;
		}

		public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltIn3DESSymmetricCrypto(AlgOID, Mode);
			return result;
		}

		public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
		{
			var result = new TElBuiltIn3DESSymmetricCrypto(Mode);
			return result;
		}
	}

	/// <summary>
	/// Returns the shared triple DES descriptor.
	/// </summary>
	public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
	{
		var result = TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance;
		return result;
	}
}
}
