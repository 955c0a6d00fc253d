/*
 * Adapts the Serpent routines in SBSerpent to the built-in symmetric crypto base, with a 16-byte
 * block and keys of 16, 24 or 32 bytes. The algorithm code, or one of three CBC OIDs, fixes
 * FKeySize, and SetKeyMaterial checks the actual lengths. The ExpandKey methods build FExpandedKey
 * from FKeyMaterial.Value, and the block methods run each block through that schedule. The nested
 * metaclass reports supported algorithms and default lengths and builds instances.
 */
using System;
using SBCryptoProv;
using SBCryptoProvBuiltInSym;

namespace sbx240k
{
	internal sealed class SerpentSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Key schedule written by ExpandKey and read by both block methods. It stays null until
		/// one of the expand methods runs.
		/// </summary>
		protected internal uint[,] FExpandedKey;
		/// <summary>
		/// The IV must be absent or 16 bytes, and the key must be 16, 24 or 32 bytes. Either
		/// failure raises 88070; the IV is checked first, and base.SetKeyMaterial is reached only
		/// when both pass.
		/// </summary>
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
			if (ivLength != 0 && ivLength != 16)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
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
			if (keyLength != 16 && keyLength != 24 && keyLength != 32)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			base.SetKeyMaterial(key);
		}
		/// <summary>
		/// Both directions read the same FExpandedKey and differ only in which SBSerpent routine
		/// they call.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3) => SBSerpent.__Global.EncryptBlock(ref b0, ref b1, ref b2, ref b3, this.FExpandedKey);
		protected internal override void DecryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3) => SBSerpent.__Global.DecryptBlock(ref b0, ref b1, ref b2, ref b3, this.FExpandedKey);
		/// <summary>
		/// Both expand methods build the same schedule from FKeyMaterial.Value, so that field must
		/// already hold the key when either one is called.
		/// </summary>
		protected internal override void ExpandKeyForEncryption() => SBSerpent.__Global.ExpandKey(this.FKeyMaterial.Value, ref this.FExpandedKey);
		protected internal override void ExpandKeyForDecryption() => SBSerpent.__Global.ExpandKey(this.FKeyMaterial.Value, ref this.FExpandedKey);
		public SerpentSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			// Code 28693 sets FKeySize to 0 and leaves the key length to the check in
			// SetKeyMaterial. Codes 28700, 28701 and 28702 fix the key size at 16, 24 and 32
			// bytes. For example, code 28701 gives FKeySize 24 and FBlockSize 16.
			if (algorithm == 28693)
			{
				this.FKeySize = 0;
				this.FBlockSize = 16;
			}
			else if (algorithm == 28700)
			{
				this.FKeySize = 16;
				this.FBlockSize = 16;
			}
			else if (algorithm == 28701)
			{
				this.FKeySize = 24;
				this.FBlockSize = 16;
			}
			else if (algorithm == 28702)
			{
				this.FKeySize = 32;
				this.FBlockSize = 16;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}
		public SerpentSymmetricCrypto(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algOID, mode)
		{
			// Each of the three OIDs accepts only the default or CBC mode, then fixes the key size
			// at 16, 24 or 32 bytes. This constructor leaves FOID unset.
			if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT128_CBC))
			{
				if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				this.FKeySize = 16;
				this.FBlockSize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT192_CBC))
			{
				if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				this.FKeySize = 24;
				this.FBlockSize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT256_CBC))
			{
				if (mode != TSBBuiltInSymmetricCryptoMode.cmDefault && mode != TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				this.FKeySize = 32;
				this.FBlockSize = 16;
			}
			else
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algOID));
		}
		/// <summary>
		/// Defaults to code 28700, which fixes a 16-byte key.
		/// </summary>
		public SerpentSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28700, mode)
		{
		}
		public override MetaClass GetMetaClass() => SerpentSymmetricCrypto.SerpentMetaClass.Instance;
		public sealed class SerpentMetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly SerpentMetaClass Instance;
			public SerpentMetaClass()
			{
			}
			public static SerpentMetaClass GetInstance() => Instance;
			public override Type get_ActualType() => typeof(SerpentSymmetricCrypto);
			static SerpentMetaClass() => Instance = new SerpentMetaClass();
			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28693 || algorithm == 28700 || algorithm == 28701 || algorithm == 28702)
					return true;
				else
					return false;
			}
			/// <summary>
			/// The mode argument is ignored, so support depends on the algorithm code alone.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28693 || algorithm == 28700 || algorithm == 28701 || algorithm == 28702)
					return true;
				else
					return false;
			}
			protected internal override bool IsAlgorithmSupported(byte[] algOID) => SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT128_CBC) || SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT192_CBC) || SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT256_CBC);
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				// For example, 28702 yields a key of 32 and a block of 16. Code 28693 falls to the
				// default branch and yields key 0 with block 16, while any unsupported code yields
				// 0 and 0.
				switch (algorithm)
				{
					case 28700:
						keyLength = 16;
						blockLength = 16;
						break;
					case 28701:
						keyLength = 24;
						blockLength = 16;
						break;
					case 28702:
						keyLength = 32;
						blockLength = 16;
						break;
					default:
						keyLength = 0;
						if (algorithm == 28693)
							blockLength = 16;
						else
							blockLength = 0;
						break;
				}
			}
			/// <summary>
			/// An unknown OID yields 0 and 0 rather than raising an error.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] algOID, ref int keyLength, ref int blockLength)
			{
				if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT128_CBC))
				{
					keyLength = 16;
					blockLength = 16;
				}
				else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT192_CBC))
				{
					keyLength = 24;
					blockLength = 16;
				}
				else if (SBBufferUtils.__Global.CompareContent(algOID, SBConstants.__Global.SB_OID_SERPENT256_CBC))
				{
					keyLength = 32;
					blockLength = 16;
				}
				else
				{
					keyLength = 0;
					blockLength = 0;
				}
			}
			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode) => new SerpentSymmetricCrypto(algorithm, mode);
			public override object @new(byte[] algOID, TSBBuiltInSymmetricCryptoMode mode) => new SerpentSymmetricCrypto(algOID, mode);
			public override object @new(TSBBuiltInSymmetricCryptoMode mode) => new SerpentSymmetricCrypto(mode);
		}
	}
}
