/*
 * Provides ChaCha20-Poly1305 authenticated encryption as a stream cipher with a 32-byte key.
 * EncryptStreamBlock and DecryptStreamBlock each copy their input slice and run the whole slice
 * through one AEAD call. That call uses the key, FNonce, the AAD and the Poly1305 variant, and its
 * result is copied back into the output buffer. The tag buffer is passed by reference to
 * encryption and checked by decryption. Callers set and read the nonce, tag size, AAD, tag and
 * Poly1305 variant through the context-property methods, which map property IDs onto these fields.
 * The AAD, and for decryption the expected tag, must therefore be set before the data call.
 * ChaCha20MetaClass is the singleton factory that reports support and builds instances.
 */
namespace taltalin {
internal sealed class BuiltInChaCha20AEADCrypto: SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto {
	/// <summary>
	/// Associated data passed to every AEAD call. It starts as an empty array and is replaced
	/// through WriteAAD with the result of CloneArray.
	/// </summary>
	protected internal byte[] aad;
	/// <summary>
	/// A 16-byte buffer sized in every constructor. ReadTag and WriteTag move exactly 16 bytes, so
	/// a value given to WriteTag with fewer than 16 bytes causes an index exception.
	/// </summary>
	protected internal byte[] tag;
	/// <summary>
	/// Poly1305 variant passed to both AEAD calls. It starts as pmDefault.
	/// </summary>
	protected internal SBPoly1305.TSBPoly1305Mode poly1305Mode;
	protected internal byte[] ReadAAD() {
		return aad;
	}
	protected internal void WriteAAD(byte[] value) {
		aad = SBBufferUtils.__Global.CloneArray(value);
	}
	/// <summary>
	/// The loop raises the bound from 15 to 16 and copies indices 0 to 15 of tag into the newly
	/// sized result array.
	/// </summary>
	protected internal byte[] ReadTag() {
		byte[] result = null;
		SBUtils.__Global.SetLength(ref result, 16);
		int num = 15;
		int num2 = 0;
		if (num2 <= num) {
			num++;
			do {
				result[num2] = tag[num2];
				num2++;
			}
			while (num2 != num);
		}
		return result;
	}
	/// <summary>
	/// Copies bytes 0 to 15 of value into the existing tag buffer instead of replacing the buffer.
	/// Any bytes past index 15 are ignored.
	/// </summary>
	protected internal void WriteTag(byte[] value) {
		int num = 15;
		int num2 = 0;
		if (num2 <= num) {
			num++;
			do {
				tag[num2] = value[num2];
				num2++;
			}
			while (num2 != num);
		}
	}
	/// <summary>
	/// Only a 32-byte key passes. A null key value counts as length 0 and, like any other length,
	/// raises 88070.
	/// </summary>
	protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key) {
		int num;
		if (key.Value != null) num = key.Value.Length;
		else {
			num = 0;
		}
		if (num != 32) throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
		base.SetKeyMaterial(key);
	}
	/// <summary>
	/// Copies the len bytes at inIndex into a scratch array of exactly len bytes, so the AEAD
	/// routine sees only this slice. Each call is a complete AEAD operation with the current
	/// FNonce, and tag is passed by reference. The result is written to outBuf at outIndex. Both
	/// scratch arrays are released in finally, even when the call throws.
	/// </summary>
	protected internal override void EncryptStreamBlock(byte[] inBuf, int inIndex, ref byte[] outBuf, int outIndex, int len) {
		byte[] array = null;
		byte[] buffer = null;
		try {
			SBUtils.__Global.SetLength(ref array, len);
			SBUtils.__Global.SetLength(ref buffer, len);
			SBBufferUtils.__Global.SBMove(inBuf, inIndex, array, 0, len);
			buffer = SBChaCha20.__Global.AEADEncrypt(FKeyMaterial.Value, FNonce, array, len, aad, poly1305Mode, ref tag);
			SBBufferUtils.__Global.SBMove(buffer, 0, outBuf, outIndex, len);
		}
		finally {
			SBUtils.__Global.ReleaseArrays(ref array, ref buffer);
		}
	}
	/// <summary>
	/// The plaintext reaches outBuf only when AEADDecrypt returns true against the stored tag.
	/// Otherwise 88074 is thrown and outBuf is left untouched.
	/// </summary>
	protected internal override void DecryptStreamBlock(byte[] inBuf, int inIndex, ref byte[] outBuf, int outIndex, int len) {
		byte[] array = null;
		byte[] buffer = null;
		try {
			SBUtils.__Global.SetLength(ref array, len);
			SBUtils.__Global.SetLength(ref buffer, len);
			SBBufferUtils.__Global.SBMove(inBuf, inIndex, array, 0, len);
			if (SBChaCha20.__Global.AEADDecrypt(FKeyMaterial.Value, FNonce, array, len, aad, tag, poly1305Mode, ref buffer)) SBBufferUtils.__Global.SBMove(buffer, 0, outBuf, outIndex, len);
			else
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88074, "Decryption failed");
		}
		finally {
			SBUtils.__Global.ReleaseArrays(ref array, ref buffer);
		}
	}
	/// <summary>
	/// There is nothing to precompute, because each AEAD call receives FKeyMaterial.Value as it is.
	/// </summary>
	protected internal override void ExpandKeyForEncryption() {
	}
	protected internal override void ExpandKeyForDecryption() {
	}
	/// <summary>
	/// Matches ChaCha20MetaClass.StreamCipher, which also returns true.
	/// </summary>
	protected internal override bool GetIsStreamCipher() {
		return true;
	}
	/// <summary>
	/// All three constructors set the same state: Mode, a 32-byte key size, a 16-byte block size,
	/// an empty AAD, a 16-byte tag buffer and pmDefault. None of them reads the identifier or OID
	/// argument.
	/// </summary>
	public BuiltInChaCha20AEADCrypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode) {
		FMode = mode;
		FKeySize = 32;
		FBlockSize = 16;
		aad = SBUtils.__Global.EmptyArray();
		SBUtils.__Global.SetLength(ref tag, 16);
		poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
	}
	public BuiltInChaCha20AEADCrypto(byte[] algOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode) {
		FMode = mode;
		FKeySize = 32;
		FBlockSize = 16;
		aad = SBUtils.__Global.EmptyArray();
		SBUtils.__Global.SetLength(ref tag, 16);
		poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
	}
	public BuiltInChaCha20AEADCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode) {
		FMode = mode;
		FKeySize = 32;
		FBlockSize = 16;
		aad = SBUtils.__Global.EmptyArray();
		SBUtils.__Global.SetLength(ref tag, 16);
		poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
	}
	/// <summary>
	/// Releases the AAD buffer, then continues with the base class teardown.
	/// </summary>
	public override void Destroy() {
		SBUtils.__Global.ReleaseArray(ref aad);
		base.Destroy();
	}
	public override bool SupportsContextProp(byte[] propID) {
		BuiltInChaCha20AEADCrypto obj = this;
		// Unwound, the expression is true when propID is the AEAD nonce or tag-size property and
		// Mode is cmAEADChaCha20Poly1305. It is also true when propID is the AAD, tag or
		// Poly1305-mode property, in any mode.
		return !(!(!(!(SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305) ? SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) && obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305 : true) ? SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD) : true) ? SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG) : true) ? SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE) : true;
	}
	/// <summary>
	/// Tests property IDs in the same order as SupportsContextProp. Nonce and tag size are answered
	/// only in cmAEADChaCha20Poly1305 mode; otherwise they fall through the later tests. Any ID
	/// that matches nothing ends in error 88076.
	/// </summary>
	public override byte[] GetContextProp(byte[] propID, byte[] defaultValue) {
		BuiltInChaCha20AEADCrypto obj = this;
		byte[] array = null;
		byte[] result = null;
		if (!SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) ? false : obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305) result = obj.Nonce;
		else if (!SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) ? false : obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
			result = SBCryptoProvUtils.__Global.GetBufferFromInteger(obj.TagSize);
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
			result = SBBufferUtils.__Global.CloneArray(obj.get_AAD()); else {
			int num;
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)) {
				// The result is a 16-byte copy of the array returned by get_Tag.
				SBUtils.__Global.SetLength(ref result, 16);
				SBUtils.__Global.SetLength(ref array, 16);
				array = obj.get_Tag();
				int num2 = 15;
				int num3 = 0;
				if (num3 <= num2) {
					num2++;
					do {
						result[num3] = array[num3];
						num3++;
					}
					while (num3 != num2);
				}
			} else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE)) {
				// Encodes the variant as an integer: pmSSL is 2, pmOpenSSH is 1 and anything else
				// is 0. SetContextProp decodes the same numbers.
				switch (obj.get_Poly1305Mode()) {
					case SBPoly1305.TSBPoly1305Mode.pmSSL:
						num = 2;
						break;
					case SBPoly1305.TSBPoly1305Mode.pmOpenSSH:
						num = 1;
						break;
					default:
						num = 0;
						break;
				}
				result = SBCryptoProvUtils.__Global.GetBufferFromInteger(num);
			} else throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
		}
		return result;
	}
	/// <summary>
	/// Mirrors GetContextProp. AAD can be set in any mode, but the tag and Poly1305-mode properties
	/// throw 88076 unless Mode is cmAEADChaCha20Poly1305. An unknown ID, or a nonce or tag size
	/// given outside that mode, matches no branch and is ignored without error.
	/// </summary>
	public override void SetContextProp(byte[] propID, byte[] value) {
		BuiltInChaCha20AEADCrypto obj = this;
		byte[] array = null;
		if (!SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) ? false : obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305) obj.Nonce = value;
		else if (!SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) ? false : obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
			obj.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
		else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
			obj.set_AAD(SBBufferUtils.__Global.CloneArray(value)); else {
			int num;
			if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG)){
				// value must hold at least 16 bytes, and only the first 16 are kept. For example,
				// a 20-byte value stores bytes 0 to 15.
				if (obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305) {
					SBUtils.__Global.SetLength(ref array, 16);
					num = 15;
					int num2 = 0;
					if (num2 <= num) {
						num++;
						do {
							array[num2] = value[num2];
							num2++;
						}
						while (num2 != num);
					}
					obj.set_Tag(array);
				}else throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
			}else if (SBBufferUtils.__Global.CompareContent(propID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE)){
				if (obj.Mode == SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305) {
					// Any integer other than 1 or 2, for example 0 or 5, selects pmDefault.
					num = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(value, 0);
					switch (num) {
						case 2:
							obj.set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode.pmSSL);
							break;
						case 1:
							obj.set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode.pmOpenSSH);
							break;
						default:
							obj.set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode.pmDefault);
							break;
					}
				}
				else throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
			}
		}
	}
	/// <summary>
	/// Setting the AAD through SetContextProp passes the value through CloneArray twice: once there
	/// and once more in WriteAAD.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public byte[] get_AAD() {
		BuiltInChaCha20AEADCrypto obj = this;
		return obj.ReadAAD();
	}
	[System.Runtime.CompilerServices.SpecialName]
	public void set_AAD(byte[] value) {
		BuiltInChaCha20AEADCrypto obj = this;
		obj.WriteAAD(value);
	}
	/// <summary>
	/// get_Tag and set_Tag go through ReadTag and WriteTag, so each moves exactly 16 bytes.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public byte[] get_Tag() {
		BuiltInChaCha20AEADCrypto obj = this;
		return obj.ReadTag();
	}
	[System.Runtime.CompilerServices.SpecialName]
	public void set_Tag(byte[] value) {
		BuiltInChaCha20AEADCrypto obj = this;
		obj.WriteTag(value);
	}
	[System.Runtime.CompilerServices.SpecialName]
	public SBPoly1305.TSBPoly1305Mode get_Poly1305Mode() {
		return poly1305Mode;
	}
	[System.Runtime.CompilerServices.SpecialName]
	public void set_Poly1305Mode(SBPoly1305.TSBPoly1305Mode value) {
		poly1305Mode = value;
	}
	public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() {
		return BuiltInChaCha20AEADCrypto.ChaCha20MetaClass.Instance;
	}
	/// <summary>
	/// Singleton factory. It accepts only identifier 28708, and the two-argument check also
	/// requires mode 29462.
	/// </summary>
	public sealed class ChaCha20MetaClass: SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass {
		internal static readonly ChaCha20MetaClass Instance;
		public ChaCha20MetaClass(){}
		public static ChaCha20MetaClass GetInstance() {
			return Instance;
		}
		public override System.Type get_ActualType() {
			return typeof(BuiltInChaCha20AEADCrypto);
		}
		static ChaCha20MetaClass() {
			Instance = new ChaCha20MetaClass();
		}
		protected internal override bool StreamCipher() {
			return true;
		}
		protected internal override bool IsAlgorithmSupported(int algorithm) {
			return algorithm == 28708;
		}
		protected internal override bool IsAlgorithmSupported(int algorithm, int mode) {
			return algorithm == 28708 && mode == 29462;
		}
		protected internal override bool IsAlgorithmSupported(byte[] algOID) {
			// OID support is a content match against a single constant.
			return SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_CHACHA20_MIVAZO);
		}
		/// <summary>
		/// The lengths are fixed at 32 and 16 for any identifier, including unsupported ones. The
		/// OID overload below does the same.
		/// </summary>
		protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLen, ref int blockLen) {
			keyLen = 32;
			blockLen = 16;
		}
		protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLen, ref int blockLen) {
			keyLen = 32;
			blockLen = 16;
		}
		public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) {
			return new BuiltInChaCha20AEADCrypto(algorithm, mode);
		}
		public override object @new(byte[] algOID, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) {
			return new BuiltInChaCha20AEADCrypto(algOID, mode);
		}
		public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) {
			return new BuiltInChaCha20AEADCrypto(mode);
		}
	}
}
}
