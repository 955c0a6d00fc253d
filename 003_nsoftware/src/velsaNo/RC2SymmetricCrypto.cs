/*
 * RC2 is plugged into the built-in symmetric framework as an 8-byte block cipher with a
 * variable-length key. SetKeyMaterial limits the IV and key lengths. Both expand hooks run the
 * same RC2 key expansion into a shared table of 16-bit words. Unlike the other ciphers here,
 * separate library routines encrypt and decrypt a block with that one table. The nested metaclass
 * singleton reports support and a 16-byte default key, and forwards creation to the constructors.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBConstants;
using SBBufferUtils;
using SBRC2;
using SBCryptoProvBuiltInSym;

namespace velsaNo
{
	internal sealed class RC2SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// The IV must be null, empty or 8 bytes. The key may be any length from 1 to 16 bytes, so
		/// 1 and 16 pass while 0 or 17 throws 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
		{
			int ivLength = key.IV != null ? key.IV.Length : 0;
			if (ivLength == 0 || ivLength == 8)
			{
				int keyLength = key.Value != null ? key.Value.Length : 0;
				if (keyLength < 1 || keyLength > 16)
				{
					throw new EElSymmetricCryptoError(88070, "Invalid key material");
				}
				
				base.SetKeyMaterial(key);
			}
			else
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
		}
		
		/// <summary>
		/// The table comes from ExpandKey, and encryption and decryption share it.
		/// </summary>
		protected internal override void EncryptBlock8(ref uint block0, ref uint block1) => SBRC2.__Global.Encrypt(ref block0, ref block1, KeyTable);

		protected internal override void DecryptBlock8(ref uint block0, ref uint block1) => SBRC2.__Global.Decrypt(ref block0, ref block1, KeyTable);

		/// <summary>
		/// Encryption and decryption expand the key the same way. ExpandKey supplies KeyTable
		/// through its out parameter.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			object keyTableObject = (object)KeyTable;
			SBUtils.__Global.SetLength(ref keyTableObject, 64);
			KeyTable = (ushort[])keyTableObject;
			SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out KeyTable);
		}

		protected internal override void ExpandKeyForDecryption()
		{
			object keyTableObject = (object)KeyTable;
			SBUtils.__Global.SetLength(ref keyTableObject, 64);
			KeyTable = (ushort[])keyTableObject;
			SBRC2.__Global.ExpandKey(FKeyMaterial.Value, out KeyTable);
		}

		/// <summary>
		/// 64 entries of 16 bits, holding the table that ExpandKey produces.
		/// </summary>
		protected internal ushort[] KeyTable = new ushort[64];

		/// <summary>
		/// Sets only the block size. The key length is not fixed here because SetKeyMaterial
		/// accepts any length from 1 to 16 bytes.
		/// </summary>
		public RC2SymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28676)
			{
				FBlockSize = 8;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
		}

		/// <summary>
		/// Only the RC2 CBC OID with cmDefault or cmCBC mode is accepted. A wrong mode throws 88076
		/// and another OID throws 88081.
		/// </summary>
		public RC2SymmetricCrypto(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algorithmOID, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_RC2_CBC))
			{
				if (mode == TSBBuiltInSymmetricCryptoMode.cmDefault || mode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				{
					FOID = algorithmOID;
					FBlockSize = 8;
				}
				else
				{
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(algorithmOID));
			}
		}

		public RC2SymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28676, mode)
		{
		}

		public override MetaClass GetMetaClass() => RC2MetaClass.Instance;

		/// <summary>
		/// A singleton for RC2 queries and creation. Default lengths are always a 16-byte key and
		/// an 8-byte block, even for unknown ids or OIDs.
		/// </summary>
		public sealed class RC2MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			static internal readonly RC2MetaClass Instance;
			public RC2MetaClass()
			{
			}

			public static RC2MetaClass GetInstance()
			{
				return Instance;
			}

			public override Type get_ActualType()
			{
				return typeof(RC2SymmetricCrypto);
			}

			static RC2MetaClass()
			{
				Instance = new RC2MetaClass();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28676)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// The mode argument does not affect the answer.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28676)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			protected internal override bool IsAlgorithmSupported(byte[] algorithmOID)
			{
				if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_RC2_CBC))
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 8;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] algorithmOID, ref int keyLength, ref int blockLength)
			{
				keyLength = 16;
				blockLength = 8;
			}

			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RC2SymmetricCrypto(algorithm, mode);
			}

			public override object @new(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RC2SymmetricCrypto(algorithmOID, mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new RC2SymmetricCrypto(mode);
			}
		}
	}
}
