/*
 * Wraps the Rabbit routines in SBRabbit as a built-in symmetric crypto with a 16-byte key and a
 * 16-byte block, chosen by algorithm code 28705 or by SB_OID_RABBIT. SetKeyMaterial checks the key
 * and the optional IV, then sets up FContext with Rabbit_Init and, when an IV is given,
 * Rabbit_IVInit. The block methods then pass each 16-byte block through Rabbit_Cipher using that
 * same context. The nested metaclass is the factory the base class uses to test support and to
 * build instances.
 */
using System;
using SBCryptoProv;
using SBCryptoProvBuiltInSym;
using SBSymmetricCrypto;

namespace sbx240k
{
	internal sealed class RabbitSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Rabbit state shared by SetKeyMaterial and both block methods. The int and OID
		/// constructors keep the instance created here, while the parameterless constructor
		/// replaces it and allocates its arrays.
		/// </summary>
		protected internal SBRabbit.Rabbit_Context FContext = new SBRabbit.Rabbit_Context();
		/// <summary>
		/// The key must be 16 bytes, and the IV must be absent, 8 or 16 bytes. Both are checked before
		/// Rabbit_Init changes any state.
		/// </summary>
		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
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
			if (keyLength != 16)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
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
			if (ivLength != 0 && ivLength != 8 && ivLength != 16)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			// Rabbit_IVInit is called only after this, on the context that Rabbit_Init has just
			// set up from the 16-byte key.
			SBRabbit.__Global.Rabbit_Init(ref this.FContext, key.Value);
			byte[] currentIV = key.IV;
			int currentIVLength;
			if (currentIV != null)
			{
				currentIVLength = currentIV.Length;
			}
			else
			{
				currentIVLength = 0;
			}
			// An absent or empty IV skips IV setup, so the cipher runs from the key state alone.
			// IVs of 8 and 16 bytes both reach Rabbit_IVInit.
			if (currentIVLength != 0)
				SBRabbit.__Global.Rabbit_IVInit(ref this.FContext, key.IV);
			// The base call comes after the Rabbit context is ready, so a rejected key or IV never
			// reaches the base class.
			base.SetKeyMaterial(key);
		}
		protected internal override void EncryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3)
		{
			// Packs the four words into a 16-byte buffer and runs it through Rabbit_Cipher with
			// the shared context. It then unpacks the output back into the same four words and
			// releases both temporary buffers.
			byte[] input = null;
			byte[] output = null;
			SBUtils.__Global.SetLength(ref input, 16);
			SBUtils.__Global.SetLength(ref output, 16);
			this.UIntsToBlock16(b0, b1, b2, b3, input);
			SBRabbit.__Global.Rabbit_Cipher(ref this.FContext, input, ref output);
			this.BlockToUints16(output, ref b0, ref b1, ref b2, ref b3);
			SBUtils.__Global.ReleaseArray(ref input);
			SBUtils.__Global.ReleaseArray(ref output);
		}
		/// <summary>
		/// Matches EncryptBlock16 step for step: both directions make the same Rabbit_Cipher call
		/// on FContext.
		/// </summary>
		protected internal override void DecryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3)
		{
			byte[] input = null;
			byte[] output = null;
			SBUtils.__Global.SetLength(ref input, 16);
			SBUtils.__Global.SetLength(ref output, 16);
			this.UIntsToBlock16(b0, b1, b2, b3, input);
			SBRabbit.__Global.Rabbit_Cipher(ref this.FContext, input, ref output);
			this.BlockToUints16(output, ref b0, ref b1, ref b2, ref b3);
			SBUtils.__Global.ReleaseArray(ref input);
			SBUtils.__Global.ReleaseArray(ref output);
		}
		/// <summary>
		/// Nothing to expand, because all key setup happens in SetKeyMaterial through Rabbit_Init
		/// and Rabbit_IVInit.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
		}
		protected internal override void ExpandKeyForDecryption()
		{
		}
		public RabbitSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			// 28705 is the only accepted code. Any other code raises error 88081 with the code in
			// the message.
			if (algorithm == 28705)
			{
				this.FBlockSize = 16;
				this.FKeySize = 16;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}
		public RabbitSymmetricCrypto(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algOID, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_RABBIT))
			{
				// With the Rabbit OID, only the default and CBC modes pass. Any other mode raises
				// error 88076.
				if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				this.FOID = algOID;
				this.FBlockSize = 16;
				this.FKeySize = 16;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
		}
		/// <summary>
		/// This constructor also allocates the context arrays: eight words each for X, C and K in
		/// both the working and master instances.
		/// </summary>
		public RabbitSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28705, mode)
		{
			this.FContext = new SBRabbit.Rabbit_Context();
			this.FContext.Rabbit = new SBRabbit.Rabbit_Instance();
			this.FContext.Rabbit.WorkingState = new uint[8];
			this.FContext.Rabbit.CounterState = new uint[8];
			this.FContext.Rabbit.KeyState = new uint[8];
			this.FContext.Rabbit_Master = new SBRabbit.Rabbit_Instance();
			this.FContext.Rabbit_Master.WorkingState = new uint[8];
			this.FContext.Rabbit_Master.CounterState = new uint[8];
			this.FContext.Rabbit_Master.KeyState = new uint[8];
		}
		public override MetaClass GetMetaClass() => RabbitMetaClass.Instance;
		public sealed class RabbitMetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly RabbitMetaClass Instance;
			public RabbitMetaClass()
			{
			}
			public static RabbitMetaClass GetInstance() => Instance;
			public override Type ActualType() => typeof(RabbitSymmetricCrypto);
			static RabbitMetaClass() => Instance = new RabbitMetaClass();
			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28705)
					return true;
				else
					return false;
			}
			/// <summary>
			/// The mode argument is ignored, so support depends on the algorithm code alone.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28705)
					return true;
				else
					return false;
			}
			protected internal override bool IsAlgorithmSupported(byte[] algOID) => SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_RABBIT);
			/// <summary>
			/// Both overloads report 16 and 16 whatever algorithm code or OID is passed.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 16;
			}
			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode) => new RabbitSymmetricCrypto(algorithm, mode);
			public override object @new(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode) => new RabbitSymmetricCrypto(algOID, mode);
			public override object @new(TSBBuiltInSymmetricCryptoMode mode) => new RabbitSymmetricCrypto(mode);
		}
	}
}
