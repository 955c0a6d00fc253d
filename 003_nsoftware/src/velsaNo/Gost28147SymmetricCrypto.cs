/*
 * Adapts the TElGOST block cipher to the built-in symmetric crypto base, which drives it one
 * 8-byte block at a time through EncryptBlock8 and DecryptBlock8. SetKeyMaterial validates key and
 * IV lengths. ExpandKeyForEncryption or ExpandKeyForDecryption then loads them into FGost through
 * InitializeCipher and restarts the meshing count. The substitution block can be replaced through
 * context properties, either from a named parameter-set OID or from 128 raw bytes. Optional key
 * meshing runs f every 128 blocks in cmCFB8 mode. Gost28147MetaClass is the factory that matches
 * algorithm code 28707 or the GOST 28147-89 OID.
 */
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInSym;
using SBCryptoProvUtils;
using SBGOST2814789;
using SBStrUtils;
using SBUtils;

namespace velsaNo
{

internal sealed partial class Gost28147SymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Engine created by every constructor and reused by InitializeCipher. Destroy releases it.
	/// </summary>
	protected internal TElGOST FGost;

	/// <summary>
	/// Blocks processed since the last key expansion or meshing step. It is counted only while
	/// FUseKeyMeshing is set.
	/// </summary>
	protected internal int FMeshingCounter;

	/// <summary>
	/// Off after construction. It changes only through SetUseKeyMeshing or the key-meshing context
	/// property.
	/// </summary>
	protected internal bool FUseKeyMeshing;

	protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
	{
		byte[] iv = key.IV;
		int ivLength;
		if (iv != null)
		{
			ivLength = iv.Length;
		}
		else
		{
			ivLength = 0;
		}
		int valid;
		// The IV may be null, empty, or exactly 8 bytes. Any other length throws before the key
		// length is even checked.
		switch (ivLength)
		{
		default:
			valid = 0;
			break;
		case 0:
		case 8:
			valid = 1;
			break;
		}
		if (valid == 0)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		byte[] value = key.Value;
		int keyLength;
		if (value != null)
		{
			keyLength = value.Length;
		}
		else
		{
			keyLength = 0;
		}
		// The key must match the engine's own key size exactly. A null key counts as length 0 and
		// fails.
		if (keyLength != TElGOST.MetaClass.Instance.KeySize())
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		base.SetKeyMaterial(key);
	}

	protected internal override void EncryptBlock8(ref uint b0, ref uint b1)
	{
		Gost28147SymmetricCrypto self = this;
		if (FUseKeyMeshing)
		{
			// Trace after a key expansion: calls 1 to 128 only raise the counter to 128. Call 129
			// sees 128, runs f on the block words, resets the counter to 0 and then counts itself
			// as 1. So f fires before blocks 129, 257 and so on. In any mode other than cmCFB8 the
			// counter keeps rising and f never runs.
			if (FMeshingCounter == 128 && FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
			{
				self.f(ref b0, ref b1);
				FMeshingCounter = 0;
			}
			FMeshingCounter++;
		}
		FGost.EncryptBlock(ref b0, ref b1);
	}

	protected internal override void DecryptBlock8(ref uint b0, ref uint b1)
	{
		Gost28147SymmetricCrypto self = this;
		if (FUseKeyMeshing)
		{
			// Uses the same meshing schedule and counter as EncryptBlock8.
			if (FMeshingCounter == 128 && FMode == TSBBuiltInSymmetricCryptoMode.cmCFB8)
			{
				self.f(ref b0, ref b1);
				FMeshingCounter = 0;
			}
			FMeshingCounter++;
		}
		FGost.DecryptBlock(ref b0, ref b1);
	}

	protected internal override void ExpandKeyForEncryption()
	{
		Gost28147SymmetricCrypto self = this;
		self.InitializeCipher();
		// Resetting the counter here restarts the meshing schedule at every new key setup.
		FMeshingCounter = 0;
	}

	protected internal override void ExpandKeyForDecryption()
	{
		Gost28147SymmetricCrypto self = this;
		self.InitializeCipher();
		FMeshingCounter = 0;
	}

	protected internal void InitializeCipher()
	{
		// Reuses the existing engine after Reset instead of allocating a new one. It then loads
		// mode 0 with the stored key and IV, so key material must already be set when this runs.
		if (FGost != null)
		{
			FGost.Reset();
		}
		else
		{
			FGost = new TElGOST();
		}
		FGost.Mode = 0;
		FGost.Key = FKeyMaterial.Value;
		FGost.IV = FKeyMaterial.IV;
	}

	protected internal void ApplyParamSet(byte[] paramSet)
	{
		// Every constructor creates FGost, so this guard only fires once Destroy has released the
		// engine.
		if (FGost == null)
		{
			throw new EElSymmetricCryptoError(88074, "Invalid context");
		}
		// An OID that matches none of the five known parameter sets throws an invalid-property
		// error before FGost.Init is reached, leaving the current substitution block in place.
		string substBlock;
		if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_TEST))
		{
			substBlock = "4CDE389C2989EFB6FFEB56C55EC29B029875613B113F896003970C798AA1D55DE210AD43375DB38EB42C77E7CD46CAFAD66A201F70F41EA4AB03F22165B844D8";
		}
		else if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_A))
		{
			substBlock = "93EEB31B67475ADA3E6A1D2F292C9C9588BD8170BA31D2AC1FD3F06E70890B08A5C0E78642F245C2E65B2943FCA43459CB0FC8F104787F37DD15AEBD519666E4";
		}
		else if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_B))
		{
			substBlock = "80E7285041C57324B200C2AB1AADF6BE349B94985D265D1305D1AEC79CB2BB3129731C7AE75A4142A38C07D9CFFFDF06DB346A6F686E80FD7619E985FE4835EC";
		}
		else if (SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_C))
		{
			substBlock = "10838CA7B126D994C750BB602D0101859B4548DAD49D5EE205FA122FF2A8240E483B97FC5E7233368FC9C651ECD7E5BBA96E6A4D7AEFF019661CAFC333B47D78";
		}
		else
		{
			if (!SBBufferUtils.__Global.CompareContent(paramSet, SBConstants.__Global.SB_OID_GOST_28147_1989_PARAM_CP_D))
			{
				throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
			}
			substBlock = "FB110831C6C5C00A23BE8F66A40C93F86CFAD21F4FE725EB5E60AE90025DBB2477A671DC9DD23A83E84B64C5D084574915994CB7BA33E9AD897FFD523128167E";
		}
		FGost.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(substBlock));
	}

	protected internal void ApplyParameters(byte[] parameters)
	{
		byte[] data = parameters;
		int length;
		if (parameters != null)
		{
			length = data.Length;
		}
		else
		{
			length = 0;
		}
		// Exactly 128 bytes are required. Null counts as length 0 and is rejected.
		if (length != 128)
		{
			throw new EElBuiltInCryptoProviderError(88077, "Invalid property value");
		}
		// The raw bytes are turned into a string and passed through the same MakeSubstBlock and
		// Init path that the named parameter sets use.
		FGost.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(SBUtils.__Global.StringOfBytes(parameters)));
	}

	public override void Destroy()
	{
		if (FGost != null)
		{
			// FreeAndNil takes an object reference, so FGost is copied into a local and the result
			// is written back before the base class is destroyed.
			object gost = FGost;
			SBUtils.__Global.FreeAndNil(ref gost);
			FGost = (TElGOST)gost;
		}
		base.Destroy();
	}

	public Gost28147SymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		// Only algorithm code 28707 is accepted. Block and key sizes are taken from TElGOST rather
		// than fixed here.
		if (algorithm != 28707)
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}
		FGost = new TElGOST();
		FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
		FKeySize = TElGOST.MetaClass.Instance.KeySize();
		FUseKeyMeshing = false;
	}

	public Gost28147SymmetricCrypto(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		// Only the GOST 28147-89 OID is accepted, and it is kept in FOID.
		if (!SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_GOST_28147_1989))
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
		}
		FGost = new TElGOST();
		FOID = algOID;
		FBlockSize = TElGOST.MetaClass.Instance.BlockSize();
		FKeySize = TElGOST.MetaClass.Instance.KeySize();
		FUseKeyMeshing = false;
	}

	/// <summary>
	/// Delegates to the int constructor with code 28707, so the algorithm check there always
	/// passes.
	/// </summary>
	public Gost28147SymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28707, mode)
	{
	}

	public override bool SupportsContextProp(byte[] propID)
	{
		if (!SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET) && !SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
		{
			return SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING);
		}
		return true;
	}

	public override byte[] GetContextProp(byte[] propID, byte[] defaultValue)
	{
		Gost28147SymmetricCrypto self = this;
		// Only the key-meshing flag is readable. The parameter-set and parameters IDs are accepted
		// by SupportsContextProp for setting, but here they fall through to defaultValue like
		// unknown IDs.
		if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
		{
			return SBCryptoProvUtils.__Global.GetBufferFromBool(self.GetUseKeyMeshing());
		}
		return defaultValue;
	}

	public override void SetContextProp(byte[] propID, byte[] value)
	{
		Gost28147SymmetricCrypto self = this;
		if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMSET))
		{
			self.SetParamSet(value);
		}
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_PARAMETERS))
		{
			self.SetParameters(value);
		}
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING))
		{
			// false is the default value handed to GetBoolFromBuffer for this flag.
			self.SetUseKeyMeshing(SBCryptoProvUtils.__Global.GetBoolFromBuffer(value, false));
		}
	}

	public void SetParamSet(byte[] value)
	{
		Gost28147SymmetricCrypto self = this;
		// Applies at once to FGost through ApplyParamSet, so an unknown OID throws to the caller.
		self.ApplyParamSet(value);
	}

	public void SetParameters(byte[] value)
	{
		Gost28147SymmetricCrypto self = this;
		self.ApplyParameters(value);
	}

	public bool GetUseKeyMeshing()
	{
		return FUseKeyMeshing;
	}

	public void SetUseKeyMeshing(bool value)
	{
		FUseKeyMeshing = value;
	}

	public override MetaClass GetMetaClass()
	{
		return Gost28147SymmetricCrypto.Gost28147MetaClass.FInstance;
	}

	public sealed class Gost28147MetaClass : MetaClass
	{
		internal static readonly Gost28147MetaClass FInstance;

		public Gost28147MetaClass()
		{
		}

		public static Gost28147MetaClass GetInstance()
		{
			return FInstance;
		}

		public override System.Type get_ActualType()
		{
			return typeof(Gost28147SymmetricCrypto);
		}

		static Gost28147MetaClass()
		{
			FInstance = new Gost28147MetaClass();
		}

		protected internal override bool IsAlgorithmSupported(int algorithm)
		{
			if (algorithm == 28707)
			{
				return true;
			}
			return false;
		}

		protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
		{
			// The mode argument is not consulted, so code 28707 is reported as supported in every
			// mode.
			if (algorithm == 28707)
			{
				return true;
			}
			return false;
		}

		protected internal override bool IsAlgorithmSupported(byte[] algOID)
		{
			return SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_GOST_28147_1989);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen)
		{
			keyLen = TElGOST.MetaClass.Instance.KeySize();
			blockLen = TElGOST.MetaClass.Instance.BlockSize();
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLen, ref int blockLen)
		{
			keyLen = TElGOST.MetaClass.Instance.KeySize();
			blockLen = TElGOST.MetaClass.Instance.BlockSize();
		}

		public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new Gost28147SymmetricCrypto(algorithm, mode);
		}

		public override object @new(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new Gost28147SymmetricCrypto(algOID, mode);
		}

		public override object @new(TSBBuiltInSymmetricCryptoMode mode)
		{
			return new Gost28147SymmetricCrypto(mode);
		}
	}
}
}
