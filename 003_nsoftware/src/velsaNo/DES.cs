/*
 * DES and Triple DES are provided as 8-byte block ciphers inside the built-in symmetric framework.
 * Each class checks key and IV lengths in SetKeyMaterial, builds key schedules in the expand
 * hooks, and runs one 64-bit block as two uint halves. Triple DES divides its 24-byte key into
 * three single-DES schedules. It orders those schedules so that one encrypt-decrypt-encrypt
 * routine serves both directions. A nested metaclass singleton per cipher reports support and
 * default lengths and forwards creation to the constructors.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBConstants;
using SBBufferUtils;
using SBDES;
using SBCryptoProvBuiltInSym;

namespace velsaNo
{
	/// <summary>
	/// Single DES always uses exactly one 8-byte key and an 8-byte block.
	/// </summary>
	internal sealed class DESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// The key schedule comes from ExpandKeyForEncryption or ExpandKeyForDecryption and is
		/// passed unchanged to the block routine.
		/// </summary>
		protected internal uint[] KeySchedule;

		/// <summary>
		/// The IV must be null, empty or 8 bytes, and the key must be exactly 8 bytes. Any other
		/// length, such as a 16-byte key, throws 88070 before the base class stores anything.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
		{
			int ivLength = key.IV != null ? key.IV.Length : 0;
			if (ivLength == 0 || ivLength == 8)
			{
				int keyLength = key.Value != null ? key.Value.Length : 0;
				if (keyLength == 8)
				{
					base.SetKeyMaterial(key);
				}
				else
				{
					throw new EElSymmetricCryptoError(88070, "Invalid key material");
				}
			}
			else
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
		}
		
		protected internal override void EncryptBlock8(ref uint block0, ref uint block1) => SBDES.__Global.Encrypt(ref block0, ref block1, KeySchedule);

		/// <summary>
		/// Uses the same Encrypt routine as EncryptBlock8. Which direction runs is set only by the
		/// schedule that ExpandKeyForDecryption built.
		/// </summary>
		protected internal override void DecryptBlock8(ref uint block0, ref uint block1) => SBDES.__Global.Encrypt(ref block0, ref block1, KeySchedule);

		protected internal override void ExpandKeyForEncryption() => SBDES.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, ref KeySchedule);

		protected internal override void ExpandKeyForDecryption() => SBDES.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, ref KeySchedule);

		/// <summary>
		/// Accepts only its single DES id. Any other id throws 88081.
		/// </summary>
		public DESSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28674)
			{
				FBlockSize = 8;
				FKeySize = 8;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
		}

		/// <summary>
		/// Requires the DES CBC OID together with cmDefault or cmCBC mode. A wrong mode throws
		/// 88076, and a wrong OID throws 88081.
		/// </summary>
		public DESSymmetricCrypto(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algorithmOID, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_DES_CBC))
			{
				if (mode == TSBBuiltInSymmetricCryptoMode.cmDefault || mode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				{
					FOID = algorithmOID;
					FBlockSize = 8;
					FKeySize = 8;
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

		public DESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28674, mode)
		{
		}

		public override MetaClass GetMetaClass() => DESMetaClass.Instance;

		/// <summary>
		/// A singleton answering DES support queries and creating DESSymmetricCrypto instances. Its
		/// default lengths are always 8 and 8, whatever id or OID is given.
		/// </summary>
		public sealed class DESMetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			static internal readonly DESMetaClass Instance;
			public DESMetaClass()
			{
			}

			public static DESMetaClass GetInstance()
			{
				return Instance;
			}

			public override Type get_ActualType()
			{
				return typeof(DESSymmetricCrypto);
			}

			static DESMetaClass()
			{
				Instance = new DESMetaClass();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28674)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// The mode parameter has no effect on the result.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28674)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			protected internal override bool IsAlgorithmSupported(byte[] algorithmOID) => SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_DES_CBC);
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 8;
				blockLength = 8;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] algorithmOID, ref int keyLength, ref int blockLength)
			{
				keyLength = 8;
				blockLength = 8;
			}

			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new DESSymmetricCrypto(algorithm, mode);
			}

			public override object @new(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new DESSymmetricCrypto(algorithmOID, mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new DESSymmetricCrypto(mode);
			}
		}
	}

	/// <summary>
	/// Triple DES with a 24-byte key made of three 8-byte DES keys and an 8-byte block.
	/// </summary>
	internal sealed class TripleDESSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// The three schedules are passed in this order to EncryptEDE. The expand methods decide
		/// which key and which direction each one holds.
		/// </summary>
		protected internal uint[] KeySchedule1;
		protected internal uint[] KeySchedule2;
		protected internal uint[] KeySchedule3;

		/// <summary>
		/// The IV must be null, empty or 8 bytes, and the key must be exactly 24 bytes. A 16-byte
		/// two-key value is therefore rejected with 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
		{
			int ivLength = key.IV != null ? key.IV.Length : 0;
			if (ivLength == 0 || ivLength == 8)
			{
				int keyLength = key.Value != null ? key.Value.Length : 0;
				if (keyLength == 24)
				{
					base.SetKeyMaterial(key);
				}
				else
				{
					throw new EElSymmetricCryptoError(88070, "Invalid key material");
				}
			}
			else
			{
				throw new EElSymmetricCryptoError(88070, "Invalid key material");
			}
		}
		
		protected internal override void EncryptBlock8(ref uint block0, ref uint block1) => SBDES.__Global.EncryptEDE(ref block0, ref block1, KeySchedule1, KeySchedule2, KeySchedule3);

		/// <summary>
		/// Calls the same EDE routine as encryption. Decryption works only because
		/// ExpandKeyForDecryption reverses and inverts the schedules.
		/// </summary>
		protected internal override void DecryptBlock8(ref uint block0, ref uint block1) => SBDES.__Global.EncryptEDE(ref block0, ref block1, KeySchedule1, KeySchedule2, KeySchedule3);

		/// <summary>
		/// Slices the key into bytes 0 to 7, 8 to 15 and 16 to 23. Slot 1 gets an encryption
		/// schedule for the first slice, slot 2 a decryption schedule for the middle slice, and
		/// slot 3 an encryption schedule for the last slice. The result is encrypt, decrypt,
		/// encrypt.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			var b1 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 0, 8);
			var b2 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 8, 8);
			var b3 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 16, 8);
			SBDES.__Global.ExpandKeyForEncryption(b1, ref KeySchedule1);
			SBDES.__Global.ExpandKeyForDecryption(b2, ref KeySchedule2);
			SBDES.__Global.ExpandKeyForEncryption(b3, ref KeySchedule3);
		}

		/// <summary>
		/// Reverses the key order and inverts each direction. Slot 1 decrypts with the last slice,
		/// slot 2 encrypts with the middle slice, and slot 3 decrypts with the first slice. Running
		/// EncryptEDE over these schedules in order undoes the encryption path step by step.
		/// </summary>
		protected internal override void ExpandKeyForDecryption()
		{
			var b1 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 0, 8);
			var b2 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 8, 8);
			var b3 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 16, 8);
			SBDES.__Global.ExpandKeyForDecryption(b3, ref KeySchedule1);
			SBDES.__Global.ExpandKeyForEncryption(b2, ref KeySchedule2);
			SBDES.__Global.ExpandKeyForDecryption(b1, ref KeySchedule3);
		}

		public TripleDESSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28675)
			{
				FBlockSize = 8;
				FKeySize = 24;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
		}

		/// <summary>
		/// Only the DES EDE3 CBC OID is accepted, with cmDefault or cmCBC as the mode argument. A
		/// wrong mode throws 88076 and any other OID throws 88081.
		/// </summary>
		public TripleDESSymmetricCrypto(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(TSBBuiltInSymmetricCryptoMode.cmCBC)
		{
			if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC))
			{
				if (mode == TSBBuiltInSymmetricCryptoMode.cmDefault || mode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				{
					FOID = algorithmOID;
					FBlockSize = 8;
					FKeySize = 24;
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

		public TripleDESSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28675, mode)
		{
		}

		public override MetaClass GetMetaClass() => TripleDESMetaClass.Instance;

		/// <summary>
		/// A singleton for Triple DES queries and creation. Default lengths are always a 24-byte
		/// key and an 8-byte block.
		/// </summary>
		public sealed class TripleDESMetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			static internal readonly TripleDESMetaClass Instance;
			public TripleDESMetaClass()
			{
			}

			public static TripleDESMetaClass GetInstance()
			{
				return Instance;
			}

			public override Type get_ActualType()
			{
				return typeof(TripleDESSymmetricCrypto);
			}

			static TripleDESMetaClass()
			{
				Instance = new TripleDESMetaClass();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28675)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// The mode argument is ignored, and only the Triple DES id returns true.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28675)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			protected internal override bool IsAlgorithmSupported(byte[] algorithmOID) => SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_DES_EDE3_CBC);
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 24;
				blockLength = 8;
			}

			protected internal override void GetDefaultKeyAndBlockLengths(byte[] algorithmOID, ref int keyLength, ref int blockLength)
			{
				keyLength = 24;
				blockLength = 8;
			}

			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new TripleDESSymmetricCrypto(algorithm, mode);
			}

			public override object @new(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new TripleDESSymmetricCrypto(algorithmOID, mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new TripleDESSymmetricCrypto(mode);
			}
		}
	}
}
