/*
 * Provides an 8-byte-block symmetric cipher over SBRC2 for the built-in crypto framework,
 * selectable either by algorithm number 28676 or by the SB_OID_RC2_CBC object identifier. The
 * nested metaclass td is the single factory returned by GetMetaClass: it answers support queries,
 * reports a default 16-byte key and 8-byte block, and constructs instances. SetKeyMaterial
 * validates lengths before handing the key to the base class. Either expansion method then derives
 * the 64-word schedule l from FKeyMaterial, and both EncryptBlock8 and DecryptBlock8 read that
 * same l.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltInSym;

#pragma warning disable 1718
#pragma warning disable 219
#pragma warning disable 649

namespace sbx240K
{
	
	internal sealed class dwJ : TElBuiltInSymmetricCrypto
	{
		
		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
			// An IV is optional: length 0 passes, otherwise it must be exactly 8 bytes, one block.
			var ivLength = (key.IV != null ? ((Array) key.IV).Length : 0);
			if ((ivLength == 0 ? false : ivLength != 8))
			{
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			int invalidKey;
			// Key length must lie between 1 and 16 bytes inclusive; a null or empty key and a
			// 17-byte key both throw.
			if ((key.Value != null ? ((Array) key.Value).Length : 0) < 1)
			{
                invalidKey = 1;
			}
			else
			{
				invalidKey = ((key.Value != null ? ((Array) key.Value).Length : 0)) > 16 ? 1 : 0;
			}
			if (invalidKey != 0)
			{
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			base.SetKeyMaterial(key);
		}


		
		protected internal override void EncryptBlock8(ref uint left, ref uint right)
		{
			SBRC2.__Global.Encrypt(ref left, ref right, this.l);
		}
		

		
		protected internal override void DecryptBlock8(ref uint left, ref uint right)
		{
			SBRC2.__Global.Decrypt(ref left, ref right, this.l);
		}
		

		
		protected internal override void ExpandKeyForEncryption()
		{
			// Encrypt and Decrypt both read the same l, so the two expansion methods do identical
			// work.
			object expandedKey = this.l;
			SBUtils.__Global.SetLength(ref expandedKey, 64);
            l = (ushort[])expandedKey;
			SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out this.l);
		}

		
		protected internal override void ExpandKeyForDecryption()
		{
			object expandedKey = this.l;
			SBUtils.__Global.SetLength(ref expandedKey, 64);
            l = (ushort[])expandedKey;
			SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out this.l);
		}
		

		/// <summary>
		/// Expanded key schedule of 64 16-bit words, filled by the expansion methods and read by
		/// the block methods.
		/// </summary>
		protected internal ushort[] l = new ushort[64];
		
		public dwJ(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			// Only algorithm 28676 is accepted; the key length is not fixed here and is checked
			// later in SetKeyMaterial.
			if (algorithm == 28676)
			{
				FBlockSize = 8;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
		}
		
		public dwJ(byte[] oid, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(oid, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_RC2_CBC))
			{
				// Only the default and CBC modes are allowed for this OID; any other mode throws
				// before FOID is stored.
				switch (mode)
				{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
				{
					FOID = oid;
					FBlockSize = 8;
					break;
				}
				default:
				{
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				}
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
			}
		}
		
		/// <summary>
		/// Parameterless form delegates to the numeric constructor with 28676.
		/// </summary>
		public dwJ(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28676, mode)
		{
		}
		

		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return td.D;
		}
		
		public sealed class td : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Singleton created in the static constructor and returned both by pU and by
			/// dwJ.GetMetaClass.
			/// </summary>
			internal static readonly td D;
			
			public td()
			{
			}
			
			public static td pU()
			{
				return D;
			}

			public override Type get_ActualType()
			{
                return typeof(dwJ);
			}

            static td()
			{
                D = new td();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				return algorithm == 28676;
			}
			
			/// <summary>
			/// The second argument is ignored; only the algorithm number decides.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int parameter)
			{
				return algorithm == 28676;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				return SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_RC2_CBC);
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keySize, ref int blockSize)
			{
				keySize = 16;
				blockSize = 8;
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keySize, ref int blockSize)
			{
				keySize = 16;
				blockSize = 8;
			}
			
			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwJ(algorithm, mode);
			}
			
			public override object @new(byte[] oid, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwJ(oid, mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwJ(mode);
			}
		}
	}
}
