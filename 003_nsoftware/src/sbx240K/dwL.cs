/*
 * Wraps the SBTwofish routines as a 16-byte-block cipher for the built-in crypto framework,
 * accepting four algorithm numbers or three OIDs, most of which fix the key length at 16, 24 or 32
 * bytes. The nested metaclass ta answers support and default-length queries and constructs
 * instances. Key material passes SetKeyMaterial's length checks, is expanded into C by either
 * expansion method, and C is then used by EncryptBlock16 and DecryptBlock16.
 */
using System;

using SBCryptoProv;
using SBCryptoProvBuiltInSym;
using SBTwofish;

#pragma warning disable 1718
#pragma warning disable 219
#pragma warning disable 649

namespace sbx240K
{
	internal sealed class dwL : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Twofish expanded key, filled by ExpandKey and shared by encryption and decryption.
		/// </summary>
		protected internal TTwofishExpandedKey C;

		
		protected internal override void SetKeyMaterial(TElCustomCryptoKey key)
		{
			var ivLength = (key.IV != null ? ((Array) key.IV).Length : 0);
			// IV may be absent or exactly 16 bytes, one block.
			if ((ivLength == 0 ? false : ivLength != 16))
			{
                throw new EElSymmetricCryptoError(88070, "Invalid key material");
            }
			var keyLength = (key.Value != null ? ((Array) key.Value).Length : 0);
			// Only 16, 24 and 32 byte keys pass; the accepted length is not compared with the
			// FKeySize chosen in the constructor.
			switch (keyLength)
			{
				case 16:
				case 24:
				case 32:
					base.SetKeyMaterial(key);
					break;
                default:
                    throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
		}

		
		protected internal override void EncryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3)
		{
			SBTwofish.__Global.EncryptBlock(this.C, ref b0, ref b1, ref b2, ref b3);
		}
		

		
		protected internal override void DecryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3)
		{
			SBTwofish.__Global.DecryptBlock(this.C, ref b0, ref b1, ref b2, ref b3);
		}
		

		
		/// <summary>
		/// Encryption and decryption share one expanded key, so both expansion methods make the
		/// same call.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref C);
		}
		

		
		protected internal override void ExpandKeyForDecryption()
		{
			SBTwofish.__Global.ExpandKey(FKeyMaterial.Value, ref C);
		}
		

		
		public dwL(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			// 28689 sets only the block size, leaving the key length open; 28694, 28695 and 28696
			// also fix the key at 16, 24 and 32 bytes.
			switch (algorithm)
			{
			case 28689:
			{
				FBlockSize = 16;
				return;
			}
			case 28694:
			{
				FKeySize = 16;
				FBlockSize = 16;
				return;
			}
			case 28695:
			{
				FKeySize = 24;
				FBlockSize = 16;
				return;
			}
			case 28696:
			{
				FKeySize = 32;
				FBlockSize = 16;
				return;
			}
			default:
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
			}
		}
		

		public dwL(byte[] oid, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
            : base(TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			// Each of the three OIDs allows only default or CBC mode and sets a 16-byte block with
			// its own key length.
			if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO))
			{
				switch (mode)
				{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
				{
					FOID = oid;
					break;
				}
				default:
				{
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				}
				FBlockSize = 16;
				FKeySize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO))
			{
				switch (mode)
				{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
				{
					FOID = oid;
					break;
				}
				default:
				{
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				}
				FBlockSize = 16;
				FKeySize = 24;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO))
			{
				switch (mode)
				{
				case TSBBuiltInSymmetricCryptoMode.cmDefault:
				case TSBBuiltInSymmetricCryptoMode.cmCBC:
				{
					FOID = oid;
					break;
				}
				default:
				{
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
				}
				FBlockSize = 16;
				FKeySize = 32;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
			}
		}
		
		/// <summary>
		/// Default construction uses 28689, the entry with no fixed key length.
		/// </summary>
		public dwL(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28689, mode)
		{
		}
		

		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return ta.D;
		}
		
		public sealed class ta : TElBuiltInSymmetricCrypto.MetaClass
		{
			/// <summary>
			/// Singleton built in the static constructor and handed out by pU and dwL.GetMetaClass.
			/// </summary>
			internal static readonly ta D;
			
			public ta()
			{
			}
			
			public static ta pU()
			{
				return D;
			}

			public override Type get_ActualType()
			{
                return typeof(dwL);
			}

            static ta()
			{
                D = new ta();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				return (algorithm == 28689) || (algorithm == 28694) || (algorithm == 28695) || (algorithm == 28696);
			}
			
			protected internal override bool IsAlgorithmSupported(int algorithm, int parameter)
			{
				return (algorithm == 28689) || (algorithm == 28694) || (algorithm == 28695) || (algorithm == 28696);
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				return SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH128_MIVAZO) || SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO) || SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO);
			}
			
			/// <summary>
			/// For 28689 the key size comes back as 0 while the block is 16, and an unknown number
			/// gives 0 for both; for example 28695 yields key 24 and block 16.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keySize, ref int blockSize)
			{
				switch (algorithm)
				{
					case 28694:
						keySize = 16;
						blockSize = 16;
						break;
					case 28695:
						keySize = 24;
						blockSize = 16;
						break;
					case 28696:
						keySize = 32;
						blockSize = 16;
						break;
					default:
						keySize = 0;
						blockSize = algorithm == 28689 ? 16 : 0;
						break;
				}
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keySize, ref int blockSize)
			{
				// Every OID reports a 16-byte block; the 192 and 256 bit OIDs report their own key length.
				keySize = 16;
				// An OID matching neither longer variant, including an unsupported one, keeps the
				// 16-byte key.
				if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH192_MIVAZO))
					keySize = 24;
				else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_TWOFISH256_MIVAZO))
					keySize = 32;
				blockSize = 16;
			}
			
			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwL(algorithm, mode);
			}
			
			public override object @new(byte[] oid, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwL(oid, mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new dwL(mode);
			}
		}
	}
}
