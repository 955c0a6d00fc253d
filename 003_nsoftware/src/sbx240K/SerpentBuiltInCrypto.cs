/*
 * Adapts the Serpent block cipher, with 16-byte blocks and 16-, 24- or 32-byte keys, to the
 * built-in symmetric crypto base. SetKeyMaterial only validates lengths before handing the key to
 * the base. The expand hooks build keySchedule from FKeyMaterial.Value, and the block methods run
 * the SBSerpent routines against it in place on four words. Encryption and decryption share one
 * schedule. The nested Meta singleton maps algorithm codes 28693, 28700, 28701 and 28702 and three
 * CBC OIDs to key and block sizes and builds instances.
 */
using System;
using SBUtils;
using SBConstants;
using SBSerpent;
using SBBufferUtils;

namespace sbx240K
{
	internal sealed class SerpentBuiltInCrypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Expanded round keys, filled by either expand hook and read by both block methods.
		/// </summary>
		protected internal uint[,] keySchedule;
		
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
		{
			byte[] iv = key.IV;
			int ivLength;
			if (iv != null)
				ivLength = iv.Length;
			else
			{
				ivLength = 0;
			}
			// The IV is checked before the key, so a bad IV is reported when both are wrong. Only
			// an absent IV or one of 16 bytes, the block size, passes.
			if (ivLength != 0 && ivLength != 16)
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
			byte[] value = key.Value;
			int valueLength;
			if (value != null)
				valueLength = value.Length;
			else
			{
				valueLength = 0;
			}
			// Any of the three Serpent key sizes passes here, independent of FKeySize; a null key
			// value counts as 0 bytes and throws 88070.
			if (valueLength != 16 && valueLength != 24 && valueLength != 32)
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");
			base.SetKeyMaterial(key);
		}
		
		protected internal override void EncryptBlock16(ref uint word0, ref uint word1, ref uint word2, ref uint word3)
		{
			// Transforms the four words in place using the schedule built by an expand hook.
			SBSerpent.__Global.EncryptBlock(ref word0, ref word1, ref word2, ref word3, keySchedule);
		}
		
		protected internal override void DecryptBlock16(ref uint word0, ref uint word1, ref uint word2, ref uint word3)
		{
			SBSerpent.__Global.DecryptBlock(ref word0, ref word1, ref word2, ref word3, keySchedule);
		}
		
		/// <summary>
		/// Both hooks build the same schedule, and DecryptBlock16 reads it as it is, so it makes no
		/// difference which of the two hooks ran last.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref keySchedule);
		}
		
		protected internal override void ExpandKeyForDecryption()
		{
			SBSerpent.__Global.ExpandKey(FKeyMaterial.Value, ref keySchedule);
		}
		
		public SerpentBuiltInCrypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			// Code 28693 leaves FKeySize at 0, so no key length is fixed here. Codes 28700, 28701
			// and 28702 fix 16, 24 and 32 bytes, and all four codes use 16-byte blocks.
			if (algorithm == 28693)
			{
				FKeySize = 0;
				FBlockSize = 16;
			}
			else if (algorithm == 28700)
			{
				FKeySize = 16;
				FBlockSize = 16;
			}
			else if (algorithm == 28701)
			{
				FKeySize = 24;
				FBlockSize = 16;
			}
			else if (algorithm == 28702)
			{
				FKeySize = 32;
				FBlockSize = 16;
			}
			else
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", new object[]{ algorithm });
		}
		
		/// <summary>
		/// Each OID is matched by content and admits only the default or CBC mode, otherwise error
		/// 88076. The three OIDs differ only in key size: 16, 24 or 32 bytes.
		/// </summary>
		public SerpentBuiltInCrypto(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(oid, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT128_CBC))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FKeySize = 16;
				FBlockSize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT192_CBC))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FKeySize = 24;
				FBlockSize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT256_CBC))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FKeySize = 32;
				FBlockSize = 16;
			}
			else
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", new object[]{ SBStrUtils.__Global.OIDToStr(oid)});
		}
		
		/// <summary>
		/// Defaults to code 28700, which sets a 16-byte key.
		/// </summary>
		public SerpentBuiltInCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28700, mode)
		{
		}
		
		public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return SerpentBuiltInCrypto.Meta.Instance;
		}
		/// <summary>
		/// Singleton metaclass, created once in the static constructor, which answers support and
		/// size queries and builds instances.
		/// </summary>
		public sealed class Meta : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly SerpentBuiltInCrypto.Meta Instance;
			
			public Meta() : base()
			{
			}
			
			public static SerpentBuiltInCrypto.Meta GetInstance()
			{
				return SerpentBuiltInCrypto.Meta.Instance;
			}
			
			public override System.Type get_ActualType()
			{
				return typeof(SerpentBuiltInCrypto);
			}
			static Meta()
			{
				SerpentBuiltInCrypto.Meta.Instance = new SerpentBuiltInCrypto.Meta();
			}
			
			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28693 || algorithm == 28700 || algorithm == 28701 || algorithm == 28702)
					return true;
				return false;
			}
			
			/// <summary>
			/// The mode argument is ignored; the same four codes pass as in the single-argument
			/// overload.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28693 || algorithm == 28700 || algorithm == 28701 || algorithm == 28702)
					return true;
				return false;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				return SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT128_CBC) || SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT192_CBC) || SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT256_CBC);
			}
			
			/// <summary>
			/// For example, code 28701 gives key 24 and block 16, code 28693 falls to the default
			/// branch and gives key 0 with block 16, and any unknown code gives 0 and 0.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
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
			/// An OID matching none of the three yields 0 for both lengths instead of throwing.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
				if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT128_CBC))
				{
					keyLength = 16;
					blockLength = 16;
				}
				else if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT192_CBC))
				{
					keyLength = 24;
					blockLength = 16;
				}
				else if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_SERPENT256_CBC))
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
			
			/// <summary>
			/// The factory overloads forward to the constructors, so an unsupported code or OID
			/// throws 88081 there.
			/// </summary>
			public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SerpentBuiltInCrypto(algorithm, mode);
			}
			
			public override object @new(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SerpentBuiltInCrypto(oid, mode);
			}
			
			public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new SerpentBuiltInCrypto(mode);
			}
		}
	}
}
