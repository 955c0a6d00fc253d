/*
 * Wraps the Rabbit stream cipher as a 16-byte-block built-in symmetric crypto so the shared
 * provider machinery can drive it. SetKeyMaterial validates a 16-byte key and an optional 8- or
 * 16-byte IV, then seeds the cipher context directly, so the key-expansion hooks have nothing to
 * do. Each block call packs four words into bytes, runs them through the keystream held in the
 * context and unpacks the result. The context advances with every call, so blocks must go through
 * in stream order. The nested Meta singleton reports support for algorithm code 28705 or the
 * Rabbit OID and builds instances through the matching constructors.
 */
using System;
using SBUtils;
using SBConstants;
using SBRabbit;
using SBBufferUtils;

namespace sbx240K
{
	internal sealed class RabbitBuiltInCrypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Holds the running cipher state and a master copy. Every Rabbit_Init, Rabbit_IVInit and
		/// Rabbit_Cipher call changes it, so one instance can serve only one stream at a time.
		/// </summary>
		protected internal SBRabbit.Rabbit_Context context;
		
		/// <summary>
		/// The key is checked before the IV, so the key-length error takes precedence. The key must
		/// be exactly 16 bytes, and the IV must be absent, 8 or 16 bytes.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
		{
			// A null key value counts as length 0, so it fails the 16-byte check below with error
			// 88070.
			byte[] value = key.Value;
			int valueLength;
			if (value != null)
				valueLength = value.Length;
			else
			{
				valueLength = 0;
			}
			if (valueLength != 16)
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
			byte[] iv = key.IV;
			int ivLength;
			if (iv != null)
				ivLength = iv.Length;
			else
			{
				ivLength = 0;
			}
			// An absent IV (null or empty) is allowed; otherwise only 8 or 16 bytes pass, so a
			// 12-byte IV throws error 88070.
			if (ivLength != 0 && ivLength != 8 && ivLength != 16)
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
			// Keying comes first because the IV setup below works from the state this call leaves,
			// so the IV must be applied after it.
			SBRabbit.__Global.Rabbit_Init(ref context, key.Value);
			byte[] currentIV = key.IV;
			int currentIVLength;
			if (currentIV != null)
				currentIVLength = currentIV.Length;
			else
			{
				currentIVLength = 0;
			}
			// With no IV, the stream runs straight from the key-only state.
			if (currentIVLength != 0)
				SBRabbit.__Global.Rabbit_IVInit(ref context, key.IV);
			// A key or IV rejected above throws before this point and never reaches the base
			// class.
			base.SetKeyMaterial(key);
		}
		
		/// <summary>
		/// Packs the four words into a 16-byte buffer, ciphers it into a second buffer and unpacks
		/// the result back into the same ref words. Two buffers are allocated and released on every
		/// call.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint word0, ref uint word1, ref uint word2, ref uint word3)
		{
			byte[] input = null;
			byte[] output = null;
			SBUtils.__Global.SetLength(ref input, 16);
			SBUtils.__Global.SetLength(ref output, 16);
			UIntsToBlock16(word0, word1, word2, word3, input);
			// Consumes 16 bytes of keystream, so the order in which blocks are passed in matters.
			SBRabbit.__Global.Rabbit_Cipher(ref context, input, ref output);
			BlockToUints16(output, ref word0, ref word1, ref word2, ref word3);
			SBUtils.__Global.ReleaseArray(ref input);
			SBUtils.__Global.ReleaseArray(ref output);
		}
		
		/// <summary>
		/// Identical to EncryptBlock16 because Rabbit combines data with keystream by XOR, which
		/// undoes itself. Decryption only matches if the context is at the same stream position it
		/// had when encrypting.
		/// </summary>
		protected internal override void DecryptBlock16(ref uint word0, ref uint word1, ref uint word2, ref uint word3)
		{
			byte[] input = null;
			byte[] output = null;
			SBUtils.__Global.SetLength(ref input, 16);
			SBUtils.__Global.SetLength(ref output, 16);
			UIntsToBlock16(word0, word1, word2, word3, input);
			SBRabbit.__Global.Rabbit_Cipher(ref context, input, ref output);
			BlockToUints16(output, ref word0, ref word1, ref word2, ref word3);
			SBUtils.__Global.ReleaseArray(ref input);
			SBUtils.__Global.ReleaseArray(ref output);
		}
		
		/// <summary>
		/// Empty because SetKeyMaterial already runs the full Rabbit key and IV setup.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
		}
		
		protected internal override void ExpandKeyForDecryption()
		{
		}
		
		/// <summary>
		/// Accepts only algorithm code 28705 and sets 16-byte block and key sizes; any other code
		/// throws error 88081 with the code in the message.
		/// </summary>
		public RabbitBuiltInCrypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28705)
			{
				FBlockSize = 16;
				FKeySize = 16;
			}
			else
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}
		
		/// <summary>
		/// Matches the OID by content, accepts only the default or CBC mode (otherwise error 88076)
		/// and records the OID. An unknown OID throws 88081 with its text form.
		/// </summary>
		public RabbitBuiltInCrypto(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(oid, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_RABBIT))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBSymmetricCrypto.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FOID = oid;
				FBlockSize = 16;
				FKeySize = 16;
			}
			else
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
		}
		
		/// <summary>
		/// Defaults to code 28705, then allocates eight-word working, counter and key arrays for
		/// both the running and master instances, which the Rabbit routines fill in.
		/// </summary>
		public RabbitBuiltInCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28705, mode)
		{
			context = default(SBRabbit.Rabbit_Context);
			context.Rabbit = default(SBRabbit.Rabbit_Instance);
			context.Rabbit.WorkingState = new uint[8];
			context.Rabbit.CounterState = new uint[8];
			context.Rabbit.KeyState = new uint[8];
			context.Rabbit_Master = default(SBRabbit.Rabbit_Instance);
			context.Rabbit_Master.WorkingState = new uint[8];
			context.Rabbit_Master.CounterState = new uint[8];
			context.Rabbit_Master.KeyState = new uint[8];
		}
		
		public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return RabbitBuiltInCrypto.Meta.Instance;
		}
		/// <summary>
		/// Singleton metaclass, created once in the static constructor, through which the provider
		/// asks about support and default sizes and builds instances.
		/// </summary>
		public sealed class Meta : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly RabbitBuiltInCrypto.Meta Instance;
			
			public Meta() : base()
			{
			}
			
			public static RabbitBuiltInCrypto.Meta GetInstance()
			{
				return RabbitBuiltInCrypto.Meta.Instance;
			}
			
			public override System.Type ActualType()
			{
				return typeof(RabbitBuiltInCrypto);
			}
			static Meta()
			{
				RabbitBuiltInCrypto.Meta.Instance = new RabbitBuiltInCrypto.Meta();
			}
			
			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28705)
					return true;
				return false;
			}
			
			/// <summary>
			/// The mode argument is ignored; only the algorithm code decides.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28705)
					return true;
				return false;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				return SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_RABBIT);
			}
			
			/// <summary>
			/// Returns 16 and 16 for any input, including unsupported codes.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}
			
			/// <summary>
			/// The factory overloads forward to the constructors, so the constructors' validation
			/// and exceptions apply.
			/// </summary>
			public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RabbitBuiltInCrypto(algorithm, mode);
			}
			
			public override object @new(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RabbitBuiltInCrypto(oid, mode);
			}
			
			public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RabbitBuiltInCrypto(mode);
			}
		}
	}
}
