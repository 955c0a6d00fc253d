/*
 * Exposes the SBCAST128 routines as an 8-byte-block cipher with a fixed 16-byte key, reachable
 * through algorithm number 28691 or the SB_OID_CAST5_CBC OID. The nested metaclass te acts as the
 * single factory and support oracle returned by GetMetaClass. SetKeyMaterial checks lengths,
 * either expansion method fills the schedule Y from FKeyMaterial, and the block methods pass Y by
 * reference on every call.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltInSym;

#pragma warning disable 1718
#pragma warning disable 219
#pragma warning disable 649

namespace sbx240K
{
	
	internal sealed class dwO : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Expanded key schedule written by ExpandKey through an out parameter; null until a key
		/// has been expanded.
		/// </summary>
		protected internal uint[] Y;

		
		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
			var ivLength = (key.IV != null ? ((Array) key.IV).Length : 0);
			// IV may be empty or exactly 8 bytes.
			if ((ivLength == 0 ? false : ivLength != 8))
			{
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			// Only an exact 16-byte key passes, so a null or 15-byte key throws.
			if ((key.Value != null ? ((Array) key.Value).Length : 0) != 16)
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			base.SetKeyMaterial(key);
		}
		

		
		protected internal override void EncryptBlock8(ref uint left, ref uint right)
		{
			// Y is passed by reference, so the CAST routine may reassign the field.
			SBCAST128.__Global.Encrypt16(ref left, ref right, ref Y);
		}

		
		protected internal override void DecryptBlock8(ref uint left, ref uint right)
		{
			SBCAST128.__Global.Decrypt16(ref left, ref right, ref Y);
		}
		

		
		protected internal override void ExpandKeyForEncryption()
		{
			SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out Y);
		}

		
		/// <summary>
		/// Same schedule as for encryption; direction is chosen only by which block routine runs.
		/// </summary>
		protected internal override void ExpandKeyForDecryption()
		{
			SBCAST128.__Global.ExpandKey(FKeyMaterial.Value, out Y);
		}
		

		
		public dwO(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28691)
			{
				FBlockSize = 8;
				FKeySize = 16;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
		}
		

		
		public dwO(byte[] oid, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(oid, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_CAST5_CBC))
			{
				// Modes other than default and CBC are refused for this OID.
				switch (mode)
				{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
				{
					FOID = oid;
					FBlockSize = 8;
					FKeySize = 16;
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
		
		public dwO(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28691, mode)
		{
		}
		

		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return te.C;
		}
		
		public sealed class te : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Singleton built in the static constructor and returned by J and dwO.GetMetaClass.
			/// </summary>
			internal static readonly te C;
			
			public te()
			{
			}
			
			public static te J()
			{
				return C;
			}

			public override Type get_ActualType()
			{
                return typeof(dwO);
			}

            static te()
			{
                C = new te();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				return algorithm == 28691;
			}
			
			protected internal override bool IsAlgorithmSupported(int algorithm, int parameter)
			{
				return algorithm == 28691;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				return SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_CAST5_CBC);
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
				return new dwO(algorithm, mode);
			}
			
			public override object @new(byte[] oid, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwO(oid, mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwO(mode);
			}
		}
	}
}
