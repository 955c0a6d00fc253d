/*
 * Wraps an RC4 context as a built-in stream cipher. SetKeyMaterial accepts keys of 1 to 32 bytes,
 * and the ExpandKey methods key FContext. InitializeEncryption or InitializeDecryption then
 * optionally discards FSkipKeystreamBytes of keystream. Every stream call advances that one
 * context, so data must be fed in order, and the context must be keyed again to restart the
 * keystream. Only cmDefault is allowed, the skip count is the sole context property, and
 * RC4MetaClass matches algorithm code 28673 or the RC4 OID.
 */
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInSym;
using SBCryptoProvUtils;
using SBRC4;
using SBStrUtils;
using SBUtils;

namespace velsaNo
{

internal sealed class RC4SymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Number of leading keystream bytes to throw away after initialization. Zero or a negative
	/// value means none. It must be set before initializing to take effect.
	/// </summary>
	protected internal int FSkipKeystreamBytes;

	/// <summary>
	/// RC4 state shared by every encrypt and decrypt call after keying. Each call moves it forward
	/// by the number of bytes processed.
	/// </summary>
	protected internal TRC4Context FContext;

	protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
	{
		byte[] value = key.Value;
		int length;
		if (value != null)
		{
			length = value.Length;
		}
		else
		{
			length = 0;
		}
		bool invalid;
		// Valid key lengths are 1 through 32 bytes inclusive. A null or empty key fails, and so
		// does a 33-byte key.
		if (length < 1)
		{
			invalid = true;
		}
		else
		{
			byte[] value2 = key.Value;
			int length2;
			if (value2 != null)
			{
				length2 = value2.Length;
			}
			else
			{
				length2 = 0;
			}
			invalid = length2 > 32;
		}
		if (invalid)
		{
			throw new EElSymmetricCryptoError(88070, "Invalid key material");
		}
		base.SetKeyMaterial(key);
	}

	protected internal override void EncryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int length)
	{
		byte[] inBuf = null;
		byte[] outBuf = null;
		try
		{
			// There is no zero-offset shortcut: the slice is always copied into temporary buffers
			// and run through the context. The result is written back into output at outOffset,
			// which must already be large enough.
			SBUtils.__Global.SetLength(ref inBuf, length);
			SBUtils.__Global.SetLength(ref outBuf, length);
			SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, length);
			SBRC4.__Global.Encrypt(ref FContext, inBuf, ref outBuf, (uint)length);
			SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, length);
		}
		finally
		{
			SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
		}
	}

	protected internal override void DecryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int length)
	{
		byte[] inBuf = null;
		byte[] outBuf = null;
		try
		{
			SBUtils.__Global.SetLength(ref inBuf, length);
			SBUtils.__Global.SetLength(ref outBuf, length);
			SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, length);
			// Decryption consumes keystream from the same FContext, so it must follow the same
			// byte order as encryption to produce the original data.
			SBRC4.__Global.Decrypt(ref FContext, inBuf, ref outBuf, (uint)length);
			SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, length);
		}
		finally
		{
			SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
		}
	}

	protected internal override void ExpandKeyForEncryption()
	{
		// Keying FContext from the stored key puts it at the start of that key's keystream, which
		// also undoes any earlier skip or processed data.
		SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value);
	}

	protected internal override void ExpandKeyForDecryption()
	{
		SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value);
	}

	protected internal override bool GetIsStreamCipher()
	{
		return true;
	}

	public RC4SymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		// Only algorithm code 28673 is accepted, and every mode other than cmDefault is rejected
		// with an invalid-mode error.
		if (algorithm != 28673)
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}
		if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
		}
		FBlockSize = 1;
		FSkipKeystreamBytes = 0;
	}

	public RC4SymmetricCrypto(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algOID, mode)
	{
		// The OID form passes the OID to the base constructor, checks it against the RC4 OID,
		// applies the same cmDefault rule, and keeps the OID in FOID.
		if (!SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_RC4))
		{
			throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
		}
		if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
		}
		FOID = algOID;
	}

	public RC4SymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28673, mode)
	{
	}

	public override void InitializeEncryption()
	{
		byte[] inBuf = null;
		byte[] outBuf = null;
		base.InitializeEncryption();
		// Example: with the property set to 768, a 768-byte scratch buffer is encrypted and thrown
		// away, so the first real byte uses keystream position 768. The skip runs after
		// base.InitializeEncryption.
		if (FSkipKeystreamBytes > 0)
		{
			SBUtils.__Global.SetLength(ref inBuf, FSkipKeystreamBytes);
			SBUtils.__Global.SetLength(ref outBuf, FSkipKeystreamBytes);
			try
			{
				SBRC4.__Global.Encrypt(ref FContext, inBuf, ref outBuf, (uint)FSkipKeystreamBytes);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
			}
		}
	}

	public override void InitializeDecryption()
	{
		byte[] inBuf = null;
		byte[] outBuf = null;
		base.InitializeDecryption();
		// Skips the same number of bytes as InitializeEncryption, so decryption lines up with data
		// encrypted under the same skip count.
		if (FSkipKeystreamBytes > 0)
		{
			SBUtils.__Global.SetLength(ref inBuf, FSkipKeystreamBytes);
			SBUtils.__Global.SetLength(ref outBuf, FSkipKeystreamBytes);
			try
			{
				SBRC4.__Global.Decrypt(ref FContext, inBuf, ref outBuf, (uint)FSkipKeystreamBytes);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
			}
		}
	}

	public override bool SupportsContextProp(byte[] propID)
	{
		return SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES);
	}

	public override byte[] GetContextProp(byte[] propID, byte[] defaultValue)
	{
		if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
		{
			return SBCryptoProvUtils.__Global.GetBufferFromInteger(FSkipKeystreamBytes);
		}
		return defaultValue;
	}

	public override void SetContextProp(byte[] propID, byte[] value)
	{
		if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_SKIP_KEYSTREAM_BYTES))
		{
			// The value is only stored here. It is applied on the next InitializeEncryption or
			// InitializeDecryption.
			FSkipKeystreamBytes = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
		}
	}

	public override MetaClass GetMetaClass()
	{
		return RC4SymmetricCrypto.RC4MetaClass.FInstance;
	}

	public sealed class RC4MetaClass : MetaClass
	{
		internal static readonly RC4MetaClass FInstance;

		public RC4MetaClass()
		{
		}

		public static RC4MetaClass GetInstance()
		{
			return FInstance;
		}

		public override System.Type get_ActualType()
		{
			return typeof(RC4SymmetricCrypto);
		}

		static RC4MetaClass()
		{
			FInstance = new RC4MetaClass();
		}

		protected internal override bool StreamCipher()
		{
			return true;
		}

		protected internal override bool IsAlgorithmSupported(int algorithm)
		{
			if (algorithm == 28673)
			{
				return true;
			}
			return false;
		}

		protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
		{
			if (algorithm == 28673)
			{
				return true;
			}
			return false;
		}

		protected internal override bool IsAlgorithmSupported(byte[] algOID)
		{
			if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_RC4))
			{
				return true;
			}
			return false;
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen)
		{
			// Defaults to a 16-byte key and a block length of 0, whatever the algorithm argument.
			keyLen = 16;
			blockLen = 0;
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLen, ref int blockLen)
		{
			keyLen = 16;
			blockLen = 0;
		}

		public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new RC4SymmetricCrypto(algorithm, mode);
		}

		public override object @new(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new RC4SymmetricCrypto(algOID, mode);
		}

		public override object @new(TSBBuiltInSymmetricCryptoMode mode)
		{
			return new RC4SymmetricCrypto(mode);
		}
	}
}
}
