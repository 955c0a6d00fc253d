/*
 * Adapts the SEED routine SeedCoding to the built-in symmetric crypto base for algorithm code
 * 28704 or SB_OID_SEED, with 16-byte keys and blocks. SetKeyMaterial moves the key into FKey. Each
 * block call then hands FKey to SeedCoding with a direction flag, so no expanded key is kept
 * between calls.
 */
using System;
using SBCryptoProv;
using SBCryptoProvBuiltInSym;

namespace sbx240k
{
	internal sealed class SeedSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Rejects a key that is absent or not exactly 16 bytes with error 88070. No IV length is
		/// checked here.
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
			// Moves the 16 key bytes into FKey, which is the only key both block methods read.
			SBBufferUtils.__Global.SBMove(key.Value, 0, this.FKey, 0, 16);
			base.SetKeyMaterial(key);
		}
		/// <summary>
		/// The last argument selects the direction: 0 here and 1 in DecryptBlock16. The four words
		/// are transformed in place.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3) => SBSeed.__Global.SeedCoding(ref b0, ref b1, ref b2, ref b3, this.FKey, 0);
		protected internal override void DecryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3) => SBSeed.__Global.SeedCoding(ref b0, ref b1, ref b2, ref b3, this.FKey, 1);
		/// <summary>
		/// Both expand methods are empty because SeedCoding takes the raw 16-byte FKey on every
		/// block.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
		}
		protected internal override void ExpandKeyForDecryption()
		{
		}
		/// <summary>
		/// Raw key storage. Both this initializer and the parameterless constructor allocate 16
		/// bytes, which matches the only key length SetKeyMaterial accepts.
		/// </summary>
		protected internal byte[] FKey = new byte[16];
		public SeedSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			// Only code 28704 is accepted. Any other code raises error 88081 with the code in the
			// message.
			if (algorithm == 28704)
			{
				this.FBlockSize = 16;
				this.FKeySize = 16;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}
		public SeedSymmetricCrypto(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algOID, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SEED))
			{
				// With the SEED OID, only the default and CBC modes pass. Any other mode raises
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
		public SeedSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28704, mode) => this.FKey = new byte[16];
		public override MetaClass GetMetaClass() => SeedMetaClass.Instance;
		public sealed class SeedMetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly SeedMetaClass Instance;
			public SeedMetaClass()
			{
			}
			public static SeedMetaClass GetInstance() => Instance;
			public override Type get_ActualType() => typeof(SeedSymmetricCrypto);
			static SeedMetaClass() => Instance = new SeedMetaClass();
			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28704)
					return true;
				else
					return false;
			}
			/// <summary>
			/// The mode argument is ignored, so support depends on the algorithm code alone.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28704)
					return true;
				else
					return false;
			}
			protected internal override bool IsAlgorithmSupported(byte[] algOID) => SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SEED);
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
			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode) => new SeedSymmetricCrypto(algorithm, mode);
			public override object @new(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode) => new SeedSymmetricCrypto(algOID, mode);
			public override object @new(TSBBuiltInSymmetricCryptoMode mode) => new SeedSymmetricCrypto(mode);
		}
	}
}
