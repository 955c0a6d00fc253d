/*
 * Wraps the ChaCha20-Poly1305 AEAD routines of SBChaCha20 as a built-in symmetric cipher, where
 * each EncryptStreamBlock or DecryptStreamBlock call is one complete AEAD operation over just the
 * bytes it is given. Each call reads the 32-byte key, the nonce, the associated data in FAAD and
 * the Poly1305 mode. Encryption writes the 16-byte tag into FTag and decryption checks against it,
 * so a caller sets AAD, and for decryption Tag, before processing, and reads Tag after encrypting.
 * Context properties expose the same state through byte-buffer ids, and the nested MetaClass
 * singleton answers algorithm lookups and creates instances.
 */
using System;

using SBUtils;
using SBConstants;
using SBBufferUtils;
using SBChaCha20;

using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// ChaCha20-Poly1305 authenticated stream cipher implementation for the built-in provider.
	/// </summary>
	internal class TElBuiltInAEADChaCha20Poly1305SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Associated data authenticated with every block; it starts empty and is released in
		/// Destroy.
		/// </summary>
		protected internal byte[] FAAD;
		/// <summary>
		/// Holds the 16-byte Poly1305 tag: AEADEncrypt writes it after encryption and AEADDecrypt
		/// reads it as the expected tag.
		/// </summary>
		protected internal byte[] FTag;
		/// <summary>
		/// Poly1305 variant passed to both AEAD calls; the context property encodes it as 0, 1 or
		/// 2.
		/// </summary>
		protected internal SBPoly1305.TSBPoly1305Mode FPoly1305Mode;

		/// <summary>
		/// Returns the stored array itself, not a copy, so the AAD getter and FAAD share one array.
		/// </summary>
		protected internal byte[] GetAAD()
		{
			byte[] result = FAAD;
			return result;
		}

		/// <summary>
		/// Stores a CloneArray copy of Value rather than the caller's array.
		/// </summary>
		protected internal void SetAAD(byte[] Value)
		{
			FAAD = SBBufferUtils.__Global.CloneArray(Value);
		}

		/// <summary>
		/// Builds a fresh 16-byte array from the first 16 bytes of FTag, so changes to the returned
		/// array do not reach FTag.
		/// </summary>
		protected internal byte[] GetTag()
		{
			int I = 0;
			byte[] result = default;

			SBUtils.__Global.SetLength(ref result, 16);

			for (I = 0; I <= 15; I++)
			{
				result[I] = FTag[I];
			}

			return result;
		}

		/// <summary>
		/// Copies the first 16 bytes of Value into the existing FTag array and ignores any bytes
		/// past 16; a Value shorter than 16 bytes throws IndexOutOfRangeException once the copy
		/// runs past its end.
		/// </summary>
		protected internal void SetTag(byte[] Value)
		{
			int I = 0;

			for (I = 0; I <= 15; I++)
			{
				FTag[I] = Value[I];
			}
		}

		/// <summary>
		/// Only 32-byte keys are accepted; any other length, including empty, throws error 88070
		/// before the base class stores anything.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (SBUtils.__Global.Length(Material.Value) != 32 /* KeyLen */)
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}

			base.SetKeyMaterial(Material);
		}

		/// <summary>
		/// Copies Size bytes from Buffer at Index into a scratch array, encrypts them in one AEAD
		/// call and copies Size bytes of the result into OutBuffer at OutIndex, so OutBuffer must
		/// already hold OutIndex plus Size bytes. The scratch arrays are released even when the
		/// call throws.
		/// </summary>
		protected internal override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer,
			int OutIndex, int Size)
		{
			byte[] Data = null;
			byte[] OutData = null;

			try
			{
				SBUtils.__Global.SetLength(ref Data, Size);
				SBUtils.__Global.SetLength(ref OutData, Size);

				SBBufferUtils.__Global.SBMove(Buffer, Index, Data, 0, Size);
				// FTag is passed by reference so the call can write the tag for these bytes into
				// it.
				OutData = SBChaCha20.__Global.AEADEncrypt(FKeyMaterial.Value, FNonce, Data, Size, FAAD, FPoly1305Mode, ref FTag);
				SBBufferUtils.__Global.SBMove(OutData, 0, OutBuffer, OutIndex, Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Data, ref OutData);
			}
		}

		/// <summary>
		/// Mirrors EncryptStreamBlock but authenticates before any output: the ciphertext and FAAD
		/// are checked against the tag already in FTag, so Tag must be set before this runs.
		/// </summary>
		protected internal override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer,
			int OutIndex, int Size)
		{
			byte[] Data = null;
			byte[] OutData = null;

			try
			{
				SBUtils.__Global.SetLength(ref Data, Size);
				SBUtils.__Global.SetLength(ref OutData, Size);

				SBBufferUtils.__Global.SBMove(Buffer, Index, Data, 0, Size);
				// On a failed check nothing is copied into OutBuffer and error 88074 is raised;
				// the finally block still releases both scratch arrays.
				if (SBChaCha20.__Global.AEADDecrypt(FKeyMaterial.Value, FNonce, Data, Size, FAAD, FTag, FPoly1305Mode, ref OutData))
				{
					SBBufferUtils.__Global.SBMove(OutData, 0, OutBuffer, OutIndex, Size);
				}
				else
				{
					throw new EElSymmetricCryptoError(88074, "Decryption failed");
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Data, ref OutData);
			}
		}

		/// <summary>
		/// Both key expansion hooks are empty because the raw key is handed to every AEAD call, so
		/// there is no key schedule to build.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
		}

		protected internal override void ExpandKeyForDecryption()
		{
		}

		protected internal static /* static */ bool StreamCipher()
		{
			return IsAeadStreamCipherClass(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance);
		}

		protected internal override bool GetIsStreamCipher()
		{
			bool result = true;
			return result;
		}

		protected internal static /* static */ bool IsAlgorithmSupported(int AlgID)
		{
			return CheckAeadAlgorithmIdSupport(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance, AlgID);
		}
		
		protected internal static /* static */ bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return CheckAeadAlgorithmAndMacSupport(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
		}
		
		protected internal static /* static */ bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return CheckAeadAlgorithmOidSupport(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance, AlgOID);
		}
		
		protected internal static /* static */ void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			GetAeadDefaultLengthsById(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static /* static */ void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			GetAeadDefaultLengthsByOid(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
		}
		
		/// <summary>
		/// All three constructors set the same state: a 32-byte key size, a 16-byte block size,
		/// empty AAD, a 16-byte FTag and the default Poly1305 mode.
		/// </summary>
		public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			this.FMode = Mode;
			this.FKeySize = 32;
			this.FBlockSize = 16;
			this.FAAD = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref this.FTag, 16);
			this.FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}
		
		public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			this.FMode = Mode;
			this.FKeySize = 32;
			this.FBlockSize = 16;
			this.FAAD = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref this.FTag, 16);
			this.FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}
		
		public TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			this.FMode = Mode;
			this.FKeySize = 32;
			this.FBlockSize = 16;
			this.FAAD = SBUtils.__Global.EmptyArray();
			SBUtils.__Global.SetLength(ref this.FTag, 16);
			this.FPoly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
		}

		/// <summary>
		/// Releases only FAAD before handing off to the base Destroy.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FAAD);
			base.Destroy();
		}

		/// <summary>
		/// The nonce and tag-size ids count as supported only in cmAEADChaCha20Poly1305 mode, while
		/// the AAD, tag and Poly1305-mode ids are reported for any mode.
		/// </summary>
		public override bool SupportsContextProp(byte[] CtxProp)
		{
			bool result = (SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305) ||
				(SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) && Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305) ||
				SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD) ||
				SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG) ||
				SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE);
			return result;
		}
		
		/// <summary>
		/// Tests the property ids in order and returns the first match. Unlike SetContextProp, an
		/// id that matches nothing throws error 88076, and outside the AEAD mode the nonce and
		/// tag-size ids also reach that throw.
		/// </summary>
		public override byte[] GetContextProp(byte[] PropID, byte[] Default)
		{
			byte[] TagBuff = null;
			byte[] result = default;

			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
			{
				result = this.Nonce;
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) && Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.TagSize);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
					{
						// The AAD getter returns FAAD itself, so the result here is a CloneArray
						// copy instead of the live array.
						result = SBBufferUtils.__Global.CloneArray(this.AAD);
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
						{
							// The result is a separate 16-byte array filled from the Tag getter's
							// copy of FTag.
							SBUtils.__Global.SetLength(ref result, 16);
							SBUtils.__Global.SetLength(ref TagBuff, 16);
							TagBuff = this.Tag;

							for (int I = 0; I <= 15; I++)
							{
								result[I] = TagBuff[I];
							}
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
							{
								int BuiltInPolyMode;
								// pmSSL encodes as 2, pmOpenSSH as 1, and any other value,
								// including pmDefault, as 0. SetContextProp decodes the same
								// numbers.
								switch (this.Poly1305Mode)
								{
									case SBPoly1305.TSBPoly1305Mode.pmSSL:
										BuiltInPolyMode = 2;
										break;
									case SBPoly1305.TSBPoly1305Mode.pmOpenSSH:
										BuiltInPolyMode = 1;
										break;
									default:
										BuiltInPolyMode = 0;
										break;
								}
								result = SBCryptoProvUtils.__Global.GetBufferFromInteger(BuiltInPolyMode);
							}
							else
							{
								throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Matches ids in the same order as GetContextProp, but an id that matches nothing returns
		/// without changing state instead of throwing.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			byte[] TagBuff = null;

			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) && Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
			{
				this.Nonce = Value;
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) && Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
				{
					// Value is read as an integer starting at offset 0.
					this.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_AAD))
					{
						this.AAD = SBBufferUtils.__Global.CloneArray(Value);
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_TAG))
						{
							// Setting the tag or the Poly1305 mode outside the AEAD mode is
							// refused with error 88076, even though SupportsContextProp reports
							// both ids for every mode.
							if (Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
							{
								// Value must hold at least 16 bytes; only the first 16 reach FTag.
								SBUtils.__Global.SetLength(ref TagBuff, 16);
								for (int I = 0; I <= 15; I++)
								{
									TagBuff[I] = Value[I];
								}
								this.Tag = TagBuff;
							}
							else
							{
								throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
							}
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEADCHACHA20POLY1305_POLY1305MODE))
							{
								if (Mode == TSBBuiltInSymmetricCryptoMode.cmAEADChaCha20Poly1305)
								{
									int BuiltInPolyMode = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
									// Decodes 2 to pmSSL and 1 to pmOpenSSH; every other integer,
									// such as 0 or 7, selects pmDefault.
									switch (BuiltInPolyMode)
									{
										case 2:
											this.Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmSSL;
											break;
										case 1:
											this.Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmOpenSSH;
											break;
										default:
											this.Poly1305Mode = SBPoly1305.TSBPoly1305Mode.pmDefault;
											break;
									}
								}
								else
								{
									throw new EElBuiltInCryptoProviderError(88076, "Invalid cipher mode of operation");
								}
							}
						}
					}
				}
			}
		}
		
		public byte[] AAD {
			get { return GetAAD(); }
			set { SetAAD(value); }
		}
		
		public byte[] Tag {
			get { return GetTag(); }
			set { SetTag(value); }
		}
		
		/// <summary>
		/// Read and written directly with no check, unlike AAD and Tag, which go through copying
		/// accessors.
		/// </summary>
		public SBPoly1305.TSBPoly1305Mode Poly1305Mode {
			get { return FPoly1305Mode; }
			set { FPoly1305Mode = value; }
		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass.Instance;
		}

		/// <summary>
		/// Returns true whatever metaClass is, marking the class as a stream cipher.
		/// </summary>
		protected internal static bool IsAeadStreamCipherClass(TElBuiltInSymmetricCrypto.MetaClass metaClass)
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Matches exactly one algorithm id, 28708.
		/// </summary>
		protected internal static bool CheckAeadAlgorithmIdSupport(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID)
		{
			bool result = AlgID == 28708;
			return result;
		}

		/// <summary>
		/// Needs that same algorithm id plus MacAlgID 29462. The plain ChaCha20 class accepts the
		/// id only with any other MacAlgID, so the MAC id decides which of the two classes handles
		/// it.
		/// </summary>
		protected internal static bool CheckAeadAlgorithmAndMacSupport(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, int MacAlgID)
		{
			bool result = AlgID == 28708 && MacAlgID == 29462;
			return result;
		}

		/// <summary>
		/// Compares against the same OID constant that the plain ChaCha20 class accepts.
		/// </summary>
		protected internal static bool CheckAeadAlgorithmOidSupport(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] AlgOID)
		{
			bool result = SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CHACHA20_MIVAZO);
			return result;
		}

		/// <summary>
		/// Both length helpers ignore the id or OID and report a 32-byte key and a 16-byte block,
		/// matching the constructors.
		/// </summary>
		protected internal static void GetAeadDefaultLengthsById(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, ref int KeyLen, ref int BlockLen)
		{
			KeyLen = 32;
			BlockLen = 16;
		}

		protected internal static void GetAeadDefaultLengthsByOid(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			KeyLen = 32;
			BlockLen = 16;
		}

		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			public static readonly TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInAEADChaCha20Poly1305SymmetricCrypto);
			}

			protected internal override bool StreamCipher()
			{
				return TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.IsAeadStreamCipherClass(this);
			}

			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				return TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.CheckAeadAlgorithmIdSupport(this, AlgID);
			}

			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				return TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.CheckAeadAlgorithmAndMacSupport(this, AlgID, MacAlgID);
			}

			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.CheckAeadAlgorithmOidSupport(this, AlgOID);
			}

			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.GetAeadDefaultLengthsById(this, AlgID, ref KeyLen, ref BlockLen);
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				TElBuiltInAEADChaCha20Poly1305SymmetricCrypto.GetAeadDefaultLengthsByOid(this, OID, ref KeyLen, ref BlockLen);
			}

			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(AlgID, Mode);
			}

			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(AlgOID, Mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInAEADChaCha20Poly1305SymmetricCrypto(Mode);
			}
		}
	}
}
