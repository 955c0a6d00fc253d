/*
 * Provides ChaCha20-Poly1305 authenticated encryption as a stream cipher on the built-in
 * symmetric-cipher base class. Each encrypt or decrypt call copies the input slice into a scratch
 * buffer and runs a whole AEAD operation over it, using the 32-byte key, the base class's nonce,
 * the stored AAD and the Poly1305 mode. Encryption writes the 16-byte tag into FTag, and
 * decryption checks the stored FTag against the data. AAD, tag, tag size, nonce and Poly1305 mode
 * are exchanged through byte-buffer context properties, so the AAD, and before decrypting the tag,
 * must be set before the stream call.
 */
namespace SBBuiltInCiphers
{
	internal sealed class ChaCha20Poly1305Crypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Holds a private copy of the additional authenticated data. It starts as an empty array
		/// and is released in Destroy.
		/// </summary>
		protected internal byte[] FAad;
		/// <summary>
		/// Allocated at 16 bytes by every constructor. AEADEncrypt receives it by ref and may
		/// replace it, and AEADDecrypt reads it as the expected tag.
		/// </summary>
		protected internal byte[] FTag;
		protected internal SBPoly1305.TSBPoly1305Mode FPoly1305Mode;

		protected internal byte[] GetAadValue() => FAad;

		protected internal void SetAadValue(byte[] value) => FAad = SBBufferUtils.__Global.CloneArray(value);

		/// <summary>
		/// Returns a fresh 16-byte copy, so callers cannot change FTag through the result.
		/// </summary>
		protected internal byte[] GetTagValue()
		{
			byte[] result = default;

			SBUtils.__Global.SetLength(ref result, 16);

			for (int i = 0; i < 16; i++)
				result[i] = FTag[i];

			return result;
		}

		/// <summary>
		/// Copies exactly the first 16 bytes. A longer value has its extra bytes ignored, and a
		/// shorter one throws an index error partway through the copy.
		/// </summary>
		protected internal void SetTagValue(byte[] value)
		{
			for (int i = 0; i < 16; i++)
				FTag[i] = value[i];
		}

		/// <summary>
		/// Only a 32-byte key is accepted. A null key counts as length 0 and throws 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
		{
			byte[] value = key.Value;
			int length;

			if (value != null)
				length = value.Length;
			else
			{
				length = 0;
			}

			if (length != 32)
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");

			base.SetKeyMaterial(key);
		}

		/// <summary>
		/// Copies size bytes from inOffset into a scratch buffer, encrypts them in one AEAD call,
		/// and writes size bytes at outOffset. The scratch buffers are released in finally, even
		/// when the call throws.
		/// </summary>
		protected internal override void EncryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int size)
		{
			byte[] inBuf = null;
			byte[] outBuf = null;

			try
			{
				SBUtils.__Global.SetLength(ref inBuf, size);
				SBUtils.__Global.SetLength(ref outBuf, size);
				SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, size);
				outBuf = SBChaCha20.__Global.AEADEncrypt(FKeyMaterial.Value, FNonce, inBuf, size, FAad, FPoly1305Mode, ref FTag);
				SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
			}
		}

		/// <summary>
		/// Output is written only when tag verification succeeds. On failure it throws 88074 and
		/// leaves output untouched.
		/// </summary>
		protected internal override void DecryptStreamBlock(byte[] input, int inOffset, ref byte[] output, int outOffset, int size)
		{
			byte[] inBuf = null;
			byte[] outBuf = null;

			try
			{
				SBUtils.__Global.SetLength(ref inBuf, size);
				SBUtils.__Global.SetLength(ref outBuf, size);
				SBBufferUtils.__Global.SBMove(input, inOffset, inBuf, 0, size);

				if (SBChaCha20.__Global.AEADDecrypt(FKeyMaterial.Value, FNonce, inBuf, size, FAad, FTag, FPoly1305Mode, ref outBuf))
					SBBufferUtils.__Global.SBMove(outBuf, 0, output, outOffset, size);
				else
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88074, "Decryption failed");
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref inBuf, ref outBuf);
			}
		}

		/// <summary>
		/// ChaCha20 uses the key bytes directly on every call, so there is no schedule to prepare
		/// for either direction.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
		}

		protected internal override void ExpandKeyForDecryption()
		{
		}

		protected internal override bool GetIsStreamCipher() => true;

		/// <summary>
		/// All three constructors set the same state: the mode, a 32-byte key, a 16-byte block, an
		/// empty AAD, a 16-byte tag buffer and the default Poly1305 mode.
		/// </summary>
		public ChaCha20Poly1305Crypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(mode)
		{
			FMode = mode;
			FKeySize = 32;
			FBlockSize = 16;
			FAad = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public ChaCha20Poly1305Crypto(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(mode)
		{
			FMode = mode;
			FKeySize = 32;
			FBlockSize = 16;
			FAad = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		public ChaCha20Poly1305Crypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(mode)
		{
			FMode = mode;
			FKeySize = 32;
			FBlockSize = 16;
			FAad = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref FTag, 16);
			FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		/// <summary>
		/// Releases the AAD buffer before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FAad);
			base.Destroy();
		}

		/// <summary>
		/// Nonce and tag size count as supported only in cmAEADChaCha20Poly1305 mode. AAD, tag and
		/// Poly1305 mode are reported in any mode, even though setting the last two outside that
		/// mode throws.
		/// </summary>
		public override bool SupportsContextProp(byte[] propId)
		{
			return (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				|| (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) && Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				|| SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD)
				|| SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)
				|| SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE);
		}

		/// <summary>
		/// Matches propId in the same order as SupportsContextProp. An unrecognised id, or a nonce
		/// or tag-size request outside the AEAD mode, throws 88076.
		/// </summary>
		public override byte[] GetContextProp(byte[] propId, byte[] defaultValue)
		{
			byte[] tag = null;
			byte[] result = default;

			if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				result = Nonce;
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) && Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(TagSize);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
				result = SBBufferUtils.__Global.CloneArray(get_AAD());
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
			{
				// Returns a new 16-byte array filled from a copy of the tag.
				SBUtils.__Global.SetLength(ref result, 16);
				SBUtils.__Global.SetLength(ref tag, 16);
				tag = get_Tag();

				for (int i = 0; i < 16; i++)
					result[i] = tag[i];
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
			{
				int modeValue;

				// Encodes the enum as an integer buffer: pmSSL is 2, pmOpenSSH is 1, and anything
				// else is 0. SetContextProp decodes with the same table.
				switch (get_Poly1305Mode())
				{
					case SBPoly1305.TSBPoly1305Mode.pmSSL:
						modeValue = 2;
						break;
					case SBPoly1305.TSBPoly1305Mode.pmOpenSSH:
						modeValue = 1;
						break;
					default:
						modeValue = 0;
						break;
				}

				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(modeValue);
			}
			else
				throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");

			return result;
		}

		/// <summary>
		/// Unrecognised property ids fall through every branch and are silently ignored, unlike
		/// GetContextProp, which throws.
		/// </summary>
		public override void SetContextProp(byte[] propId, byte[] value)
		{
			byte[] tag = null;

			if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				Nonce = value;
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) && Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
				set_AAD(SBBufferUtils.__Global.CloneArray(value));
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
			{
				// The tag is settable only in AEAD mode. Its first 16 bytes are copied into a new
				// buffer, so a value shorter than 16 bytes throws.
				if (Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					SBUtils.__Global.SetLength(ref tag, 16);

					for (int i = 0; i < 16; i++)
						tag[i] = value[i];

					set_Tag(tag);
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
			}
			else if (SBBufferUtils.__Global.CompareContent(propId, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
			{
				if (Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					// The integer is read from offset 0 of value. For example, 1 selects
					// pmOpenSSH, and an unmapped value such as 5 falls back to pmDefault.
					int modeValue = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);

					switch (modeValue)
					{
						case 2:
							set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode.pmSSL);
							break;
						case 1:
							set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode.pmOpenSSH);
							break;
						default:
							set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode.pmDefault);
							break;
					}
				}
				else
					throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
			}
		}

		/// <summary>
		/// Returns the FAad reference itself, not a copy. The setter below does clone its input.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_AAD()
		{
			return GetAadValue();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_AAD(byte[] value)
		{
			SetAadValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] get_Tag()
		{
			return GetTagValue();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Tag(byte[] value)
		{
			SetTagValue(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public SBPoly1305.TSBPoly1305Mode get_Poly1305Mode() => FPoly1305Mode;

		[System.Runtime.CompilerServices.SpecialName]
		public void set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode value) => FPoly1305Mode = value;

		public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() => ChaCha20Poly1305Crypto.CipherMetaClass.Instance;

		/// <summary>
		/// Singleton descriptor that reports ChaCha20-Poly1305 as a stream cipher and creates
		/// instances for the provider.
		/// </summary>
		public sealed class CipherMetaClass : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly ChaCha20Poly1305Crypto.CipherMetaClass Instance;

			public CipherMetaClass()
			{
			}

			public static ChaCha20Poly1305Crypto.CipherMetaClass GetInstance() => Instance;

			public override System.Type get_ActualType() => typeof(ChaCha20Poly1305Crypto);

			static CipherMetaClass() => Instance = new ChaCha20Poly1305Crypto.CipherMetaClass();

			protected internal override bool StreamCipher() => true;

			protected internal override bool IsAlgorithmSupported(int algorithm) => algorithm == 28708;

			/// <summary>
			/// Requires both the algorithm id 28708 and the mode 29462. Either alone is rejected.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode) => algorithm == 28708 && mode == 29462;

			protected internal override bool IsAlgorithmSupported(byte[] oid) => SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_CHACHA20_MIVAZO);

			/// <summary>
			/// Both overloads report 32 and 16 whatever the algorithm or OID, without checking it.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 32;
				blockLength = 16;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
				keyLength = 32;
				blockLength = 16;
			}

			public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) => new ChaCha20Poly1305Crypto(algorithm, mode);

			public override object @new(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) => new ChaCha20Poly1305Crypto(oid, mode);

			public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) => new ChaCha20Poly1305Crypto(mode);
		}
	}
}
