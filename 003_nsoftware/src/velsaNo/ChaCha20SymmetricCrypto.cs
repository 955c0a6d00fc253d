/*
 * Wraps the ChaCha20 routine as a built-in stream cipher. SetKeyMaterial accepts only 32-byte
 * keys. Each EncryptStreamBlock or DecryptStreamBlock call hands the raw key, the base class's
 * FNonce and FCounter to a single ChaCha20 call, then moves FCounter forward. The nonce, tag size
 * and counter can be read or set through context properties, so a caller can position the
 * keystream before processing. ChaCha20MetaClass is the singleton factory and capability record
 * the provider queries for this cipher.
 */
using SBBufferUtils;
using SBChaCha20;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltInSym;
using SBCryptoProvUtils;
using SBUtils;

namespace velsaNo
{

/// <summary>
/// ChaCha20 stream cipher. Every call starts from FCounter with the current nonce, and FCounter is
/// then advanced by the number of 64-byte blocks consumed, a partial block counting whole.
/// </summary>
internal sealed class ChaCha20SymmetricCrypto : TElBuiltInSymmetricCrypto
{
	/// <summary>
	/// Block counter handed to every ChaCha20 call. It persists between calls so that consecutive
	/// calls continue the keystream rather than restarting it. GetCounter, SetCounter and the
	/// counter context property read and write it.
	/// </summary>
	protected internal uint FCounter;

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
		// A null key value counts as length 0, so a null key is rejected along with any key that
		// is not exactly 32 bytes, before the base class stores anything.
		if (length != 32)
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
			// With both offsets zero, the library result replaces output directly. Otherwise the
			// slice is copied into a temporary buffer, processed, and copied back into output at
			// outOffset, so output must already hold outOffset + length bytes.
			if (inOffset != 0 || outOffset != 0)
			{
				SBUtils.__Global.SetLength(ref inBuf, length);
				SBUtils.__Global.SetLength(ref outBuf, length);
				SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, length);
				outBuf = SBChaCha20.__Global.ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, inBuf, length);
				SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, length);
			}
			else
			{
				output = SBChaCha20.__Global.ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, input, length);
			}
			// Example: length 100 gives (100 + 63) / 64 = 2, so the next call starts two blocks
			// on. The last 28 bytes of the second block's keystream are never used. A length of 0
			// leaves FCounter unchanged.
			FCounter += (uint)((length + 63) / 64);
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
			if (inOffset != 0 || outOffset != 0)
			{
				SBUtils.__Global.SetLength(ref inBuf, length);
				SBUtils.__Global.SetLength(ref outBuf, length);
				SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, length);
				outBuf = SBChaCha20.__Global.ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, inBuf, length);
				SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, length);
			}
			else
			{
				output = SBChaCha20.__Global.ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, input, length);
			}
			// Advances the counter exactly as the encrypt path does, so decrypting call by call
			// with the same lengths reaches the same counter values used during encryption.
			FCounter += (uint)((length + 63) / 64);
		}
		finally
		{
			SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
		}
	}

	/// <summary>
	/// No key schedule is kept: the raw key goes to every ChaCha20 call, so there is nothing to
	/// prepare in either direction.
	/// </summary>
	protected internal override void ExpandKeyForEncryption()
	{
	}

	protected internal override void ExpandKeyForDecryption()
	{
	}

	protected internal override bool GetIsStreamCipher()
	{
		return true;
	}

	/// <summary>
	/// None of the three constructors examines its algorithm or OID argument. Each sets a 32-byte
	/// key size, a 64-byte block size and a zero counter.
	/// </summary>
	public ChaCha20SymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		FMode = mode;
		FKeySize = 32;
		FBlockSize = 64;
		FCounter = 0;
	}

	public ChaCha20SymmetricCrypto(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		FMode = mode;
		FKeySize = 32;
		FBlockSize = 64;
		FCounter = 0;
	}

	public ChaCha20SymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
	{
		FMode = mode;
		FKeySize = 32;
		FBlockSize = 64;
		FCounter = 0;
	}

	public override bool SupportsContextProp(byte[] propID)
	{
		// Returns true for the AEAD nonce, AEAD tag size and ChaCha20 counter IDs, and false for
		// any other ID.
		if (!SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && !SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
		{
			return SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER);
		}
		return true;
	}

	public override byte[] GetContextProp(byte[] propID, byte[] defaultValue)
	{
		ChaCha20SymmetricCrypto self = this;
		byte[] result = null;
		if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
		{
			result = self.Nonce;
		}
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
		{
			result = SBCryptoProvUtils.__Global.GetBufferFromInteger(self.TagSize);
		}
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
		{
			// The uint counter is cast to int for the buffer encoding, so counter values above
			// int.MaxValue are passed on as negative ints.
			result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)self.GetCounter());
		}
		// For any ID other than the three handled above, the result stays null.
		return result;
	}

	public override void SetContextProp(byte[] propID, byte[] value)
	{
		ChaCha20SymmetricCrypto self = this;
		if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
		{
			self.Nonce = value;
		}
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
		{
			self.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
		}
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
		{
			// Setting the counter here decides which keystream block the next EncryptStreamBlock
			// or DecryptStreamBlock call starts from.
			self.SetCounter((uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0));
		}
	}

	public uint GetCounter()
	{
		return FCounter;
	}

	public void SetCounter(uint value)
	{
		FCounter = value;
	}

	public override MetaClass GetMetaClass()
	{
		return ChaCha20SymmetricCrypto.ChaCha20MetaClass.FInstance;
	}

	/// <summary>
	/// Singleton metaclass the provider uses to test algorithm support, read default key and block
	/// sizes, and construct instances.
	/// </summary>
	public sealed class ChaCha20MetaClass : MetaClass
	{
		internal static readonly ChaCha20MetaClass FInstance;

		public ChaCha20MetaClass()
		{
		}

		public static ChaCha20MetaClass GetInstance()
		{
			return FInstance;
		}

		public override System.Type get_ActualType()
		{
			return typeof(ChaCha20SymmetricCrypto);
		}

		static ChaCha20MetaClass()
		{
			FInstance = new ChaCha20MetaClass();
		}

		protected internal override bool StreamCipher()
		{
			return true;
		}

		protected internal override bool IsAlgorithmSupported(int algorithm)
		{
			if (algorithm == 28708)
			{
				return true;
			}
			return false;
		}

		protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
		{
			// Algorithm 28708 is reported as supported in every mode except 29462.
			if (algorithm == 28708 && mode != 29462)
			{
				return true;
			}
			return false;
		}

		protected internal override bool IsAlgorithmSupported(byte[] algOID)
		{
			return SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_CHACHA20_MIVAZO);
		}

		protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen)
		{
			keyLen = 32;
			// Returns the same 32-byte key and 64-byte block lengths that the constructors set,
			// whatever the algorithm argument.
			blockLen = 64;
		}

		protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLen, ref int blockLen)
		{
			keyLen = 32;
			blockLen = 64;
		}

		public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new ChaCha20SymmetricCrypto(algorithm, mode);
		}

		public override object @new(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode)
		{
			return new ChaCha20SymmetricCrypto(algOID, mode);
		}

		public override object @new(TSBBuiltInSymmetricCryptoMode mode)
		{
			return new ChaCha20SymmetricCrypto(mode);
		}
	}
}
}
