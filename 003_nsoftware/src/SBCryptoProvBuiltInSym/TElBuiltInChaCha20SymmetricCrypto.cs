/*
 * Wraps the raw ChaCha20 stream cipher of SBChaCha20 as a built-in symmetric cipher without
 * authentication. Each EncryptStreamBlock or DecryptStreamBlock call runs ChaCha20 with the
 * 32-byte key, the nonce and the current block counter, then advances FCounter. Consecutive calls
 * therefore continue one keystream only while every call except the last covers a whole number of
 * 64-byte blocks. Nonce, tag size and counter can be read and set through context properties,
 * which lets a caller position the keystream before a call. The nested MetaClass singleton answers
 * algorithm lookups and creates instances.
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
	/// ChaCha20 stream cipher implementation for the built-in provider.
	/// </summary>
	internal class TElBuiltInChaCha20SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Starting block counter handed to every ChaCha20 call. The block methods below advance it
		/// after each call by the number of 64-byte blocks consumed, a partial block counting whole.
		/// </summary>
		protected internal uint FCounter;

		/// <summary>
		/// Only 32-byte keys are accepted; other lengths, including empty, throw error 88070 before
		/// the base class stores anything.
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
		/// When Index and OutIndex are both zero, Buffer goes straight to ChaCha20Encrypt and
		/// OutBuffer is replaced by the returned array rather than written into. Otherwise Size
		/// bytes are copied into a scratch array, processed and copied into OutBuffer at OutIndex,
		/// which must then hold OutIndex plus Size bytes.
		/// </summary>
		protected internal override void EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer,
			int OutIndex, int Size)
		{
			byte[] Data = null;
			byte[] OutData = null;

			try
			{
				if (Index != 0 || OutIndex != 0)
				{
					SBUtils.__Global.SetLength(ref Data, Size);
					SBUtils.__Global.SetLength(ref OutData, Size);

					SBBufferUtils.__Global.SBMove(Buffer, Index, Data, 0, Size);
					OutData = SBChaCha20.__Global.ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, Data, Size);
					SBBufferUtils.__Global.SBMove(OutData, 0, OutBuffer, OutIndex, Size);
				}
				else
				{
					OutBuffer = SBChaCha20.__Global.ChaCha20Encrypt(FKeyMaterial.Value, FNonce, FCounter, Buffer, Size);
				}

				// Rounds up to whole 64-byte blocks: Size 100 gives (100 + 63) / 64 = 2, Size 64
				// gives 1, and Size 0 leaves the counter unchanged.
				FCounter += (uint)((Size + 63) / 64);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Data, ref OutData);
			}
		}

		/// <summary>
		/// Takes the same two paths as EncryptStreamBlock with ChaCha20Decrypt and the same counter
		/// step, so decrypting in the same chunk sizes from the same starting counter retraces the
		/// encryption keystream.
		/// </summary>
		protected internal override void DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer,
			int OutIndex, int Size)
		{
			byte[] Data = null;
			byte[] OutData = null;

			try
			{
				if (Index != 0 || OutIndex != 0)
				{
					SBUtils.__Global.SetLength(ref Data, Size);
					SBUtils.__Global.SetLength(ref OutData, Size);

					SBBufferUtils.__Global.SBMove(Buffer, Index, Data, 0, Size);
					OutData = SBChaCha20.__Global.ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, Data, Size);
					SBBufferUtils.__Global.SBMove(OutData, 0, OutBuffer, OutIndex, Size);
				}
				else
				{
					OutBuffer = SBChaCha20.__Global.ChaCha20Decrypt(FKeyMaterial.Value, FNonce, FCounter, Buffer, Size);
				}

				FCounter += (uint)((Size + 63) / 64);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Data, ref OutData);
			}
		}

		/// <summary>
		/// Both key expansion hooks are empty because the raw key goes to every ChaCha20 call.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
		}

		protected internal override void ExpandKeyForDecryption()
		{
		}

		protected internal static /* static */ bool StreamCipher()
		{
			return IsStreamCipherClass(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance);
		}

		protected internal override bool GetIsStreamCipher()
		{
			bool result = true;
			return result;
		}

		protected internal static /* static */ bool IsAlgorithmSupported(int AlgID)
		{
			return CheckAlgorithmIdSupport(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance, AlgID);
		}
		protected internal static /* static */ bool IsAlgorithmSupported(int AlgID, int MacAlgID)
		{
			return CheckAlgorithmAndMacSupport(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance, AlgID, MacAlgID);
		}
		protected internal static /* static */ bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return CheckAlgorithmOidSupport(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance, AlgOID);
		}
		protected internal static /* static */ void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			GetDefaultLengthsById(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance, AlgID, ref KeyLen, ref BlockLen);
		}
		protected internal static /* static */ void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			GetDefaultLengthsByOid(TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance, OID, ref KeyLen, ref BlockLen);
		}

		/// <summary>
		/// All three constructors set a 32-byte key size, a 64-byte block size equal to one
		/// ChaCha20 block, and a counter of zero.
		/// </summary>
		public TElBuiltInChaCha20SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			this.FMode = Mode;
			this.FKeySize = 32;
			this.FBlockSize = 64;
			this.FCounter = 0;
		}

		public TElBuiltInChaCha20SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			this.FMode = Mode;
			this.FKeySize = 32;
			this.FBlockSize = 64;
			this.FCounter = 0;
		}

		public TElBuiltInChaCha20SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			this.FMode = Mode;
			this.FKeySize = 32;
			this.FBlockSize = 64;
			this.FCounter = 0;
		}

		/// <summary>
		/// Reports the nonce, tag-size and counter ids as supported in every mode, without the mode
		/// check the AEAD class applies.
		/// </summary>
		public override bool SupportsContextProp(byte[] CtxProp)
		{
			bool result = SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE) ||
				SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE) ||
				SBBufferUtils.__Global.CompareContent(CtxProp, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER);
			return result;
		}
		
		/// <summary>
		/// An id that matches none of the three branches returns null rather than throwing.
		/// </summary>
		public override byte[] GetContextProp(byte[] PropID, byte[] Default)
		{
			byte[] result = default;

			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				result = this.Nonce;
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
				{
					result = SBCryptoProvUtils.__Global.GetBufferFromInteger(this.TagSize);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
					{
						// The uint counter is cast to int before encoding, so a counter of
						// 2147483648 comes out as -2147483648.
						result = SBCryptoProvUtils.__Global.GetBufferFromInteger((int)(this.Counter));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// None of the branches depends on Mode, and an unmatched id leaves the object unchanged.
		/// </summary>
		public override void SetContextProp(byte[] PropID, byte[] Value)
		{
			if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_NONCE))
			{
				this.Nonce = Value;
			}
			else
			{
				if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_AEAD_TAG_SIZE))
				{
					this.TagSize = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_CHACHA20_COUNTER))
					{
						// The integer is reinterpreted as uint, so a stored -1 sets the counter to
						// 4294967295.
						this.Counter = (uint)SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(Value, 0);
					}
				}
			}
		}
		
		/// <summary>
		/// This is the same field the block methods advance, so setting it moves where the next
		/// call's keystream starts.
		/// </summary>
		public uint Counter {
			get { return FCounter; }
			set { FCounter = value; }
		}

		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInChaCha20SymmetricCrypto.MetaClass.Instance;
		}

		protected internal static bool IsStreamCipherClass(TElBuiltInSymmetricCrypto.MetaClass metaClass)
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Matches exactly one algorithm id, 28708, the same id the AEAD ChaCha20-Poly1305 class
		/// accepts.
		/// </summary>
		protected internal static bool CheckAlgorithmIdSupport(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID)
		{
			bool result = AlgID == 28708;
			return result;
		}

		/// <summary>
		/// Accepts that id with any MacAlgID except 29462, which the AEAD ChaCha20-Poly1305 class
		/// claims instead.
		/// </summary>
		protected internal static bool CheckAlgorithmAndMacSupport(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, int MacAlgID)
		{
			bool result = AlgID == 28708 && MacAlgID != 29462;
			return result;
		}

		protected internal static bool CheckAlgorithmOidSupport(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] AlgOID)
		{
			bool result = SBBufferUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_CHACHA20_MIVAZO);
			return result;
		}

		/// <summary>
		/// Both length helpers ignore the id or OID and report a 32-byte key and a 64-byte block.
		/// </summary>
		protected internal static void GetDefaultLengthsById(TElBuiltInSymmetricCrypto.MetaClass metaClass, int AlgID, ref int KeyLen, ref int BlockLen)
		{
			KeyLen = 32;
			BlockLen = 64;
		}

		protected internal static void GetDefaultLengthsByOid(TElBuiltInSymmetricCrypto.MetaClass metaClass, byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			KeyLen = 32;
			BlockLen = 64;
		}

		public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			public static readonly TElBuiltInChaCha20SymmetricCrypto.MetaClass Instance;

			protected internal MetaClass()
			{
			}

			static MetaClass()
			{
				Instance = new TElBuiltInChaCha20SymmetricCrypto.MetaClass();
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInChaCha20SymmetricCrypto);
			}

			protected internal override bool StreamCipher()
			{
				return TElBuiltInChaCha20SymmetricCrypto.IsStreamCipherClass(this);
			}

			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				return TElBuiltInChaCha20SymmetricCrypto.CheckAlgorithmIdSupport(this, AlgID);
			}

			protected internal override bool IsAlgorithmSupported(int AlgID, int MacAlgID)
			{
				return TElBuiltInChaCha20SymmetricCrypto.CheckAlgorithmAndMacSupport(this, AlgID, MacAlgID);
			}

			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				return TElBuiltInChaCha20SymmetricCrypto.CheckAlgorithmOidSupport(this, AlgOID);
			}

			protected internal override void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				TElBuiltInChaCha20SymmetricCrypto.GetDefaultLengthsById(this, AlgID, ref KeyLen, ref BlockLen);
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				TElBuiltInChaCha20SymmetricCrypto.GetDefaultLengthsByOid(this, OID, ref KeyLen, ref BlockLen);
			}

			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInChaCha20SymmetricCrypto(AlgID, Mode);
			}

			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInChaCha20SymmetricCrypto(AlgOID, Mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInChaCha20SymmetricCrypto(Mode);
			}
		}
	}
}
