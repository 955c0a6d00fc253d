/*
 * Provides three-key Triple DES (encrypt-decrypt-encrypt with 8-byte blocks and a 24-byte key) to
 * the built-in symmetric crypto base. SetKeyMaterial checks the IV and key lengths, and the expand
 * hooks split the key into three 8-byte DES keys and build three schedules. Encryption and
 * decryption both run SBDES EncryptEDE. The decryption hook reverses the key order and swaps each
 * stage's direction, so the same routine undoes the encryption. The nested Meta singleton
 * recognises algorithm code 28675 and the DES-EDE3-CBC OID.
 */
using System;
using SBUtils;
using SBConstants;
using SBDES;
using SBBufferUtils;

namespace sbx240K
{
	internal sealed class TripleDesBuiltInCrypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Schedules for the three EDE stages, in the order EncryptEDE applies them. Which key and
		/// direction each one holds depends on which expand hook ran last.
		/// </summary>
		protected internal uint[] key1Schedule;
		protected internal uint[] key2Schedule;
		protected internal uint[] key3Schedule;
		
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
			// The IV is checked first. Only an absent IV or one of 8 bytes, one DES block, passes,
			// so a 16-byte IV throws 88070.
			if (ivLength != 0 && ivLength != 8)
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
			byte[] value = key.Value;
			int valueLength;
			if (value != null)
				valueLength = value.Length;
			else
			{
				valueLength = 0;
			}
			// Only the full 24-byte three-key form is accepted, so 16-byte material is rejected
			// here.
			if (valueLength != 24)
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88070, "Invalid key material");
			base.SetKeyMaterial(key);
		}
		
		protected internal override void EncryptBlock8(ref uint left, ref uint right)
		{
			SBDES.__Global.EncryptEDE(ref left, ref right, key1Schedule, key2Schedule, key3Schedule);
		}
		
		/// <summary>
		/// Calls the same EDE routine as encryption. It decrypts only because
		/// ExpandKeyForDecryption has loaded reversed, direction-swapped schedules, so that hook
		/// must run before this.
		/// </summary>
		protected internal override void DecryptBlock8(ref uint left, ref uint right)
		{
			SBDES.__Global.EncryptEDE(ref left, ref right, key1Schedule, key2Schedule, key3Schedule);
		}
		
		/// <summary>
		/// Key bytes 0-7, 8-15 and 16-23 become keys 1, 2 and 3. Stage one encrypts with key 1,
		/// stage two decrypts with key 2 and stage three encrypts with key 3.
		/// </summary>
		protected internal override void ExpandKeyForEncryption()
		{
			byte[] key1 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 0, 8);
			byte[] key2 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 8, 8);
			byte[] key3 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 16, 8);
			SBDES.__Global.ExpandKeyForEncryption(key1, ref key1Schedule);
			SBDES.__Global.ExpandKeyForDecryption(key2, ref key2Schedule);
			SBDES.__Global.ExpandKeyForEncryption(key3, ref key3Schedule);
		}
		
		protected internal override void ExpandKeyForDecryption()
		{
			byte[] key1 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 0, 8);
			byte[] key2 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 8, 8);
			byte[] key3 = SBBufferUtils.__Global.CloneArray(FKeyMaterial.Value, 16, 8);
			// Reverses the EDE stages: stage one decrypts with key 3, stage two encrypts with key
			// 2 and stage three decrypts with key 1, undoing the encryption stages in reverse
			// order.
			SBDES.__Global.ExpandKeyForDecryption(key3, ref key1Schedule);
			SBDES.__Global.ExpandKeyForEncryption(key2, ref key2Schedule);
			SBDES.__Global.ExpandKeyForDecryption(key1, ref key3Schedule);
		}
		
		/// <summary>
		/// Accepts only algorithm code 28675, with 8-byte blocks and a 24-byte key; any other code
		/// throws 88081.
		/// </summary>
		public TripleDesBuiltInCrypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28675)
			{
				FBlockSize = 8;
				FKeySize = 24;
			}
			else
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
		}
		
		/// <summary>
		/// The base is always constructed in CBC mode; the mode argument only has to be default or
		/// CBC to pass the check below.
		/// </summary>
		public TripleDesBuiltInCrypto(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : base(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
		{
			if (SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_DES_EDE3_CBC))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBSymmetricCrypto.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				FOID = oid;
				FBlockSize = 8;
				FKeySize = 24;
			}
			else
				throw new SBSymmetricCrypto.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));
		}
		
		/// <summary>
		/// Defaults to code 28675.
		/// </summary>
		public TripleDesBuiltInCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28675, mode)
		{
		}
		
		public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TripleDesBuiltInCrypto.Meta.Instance;
		}
		/// <summary>
		/// Singleton metaclass, created once in the static constructor, which answers support and
		/// size queries and builds instances.
		/// </summary>
		public sealed class Meta : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly TripleDesBuiltInCrypto.Meta Instance;
			
			public Meta() : base()
			{
			}
			
			public static TripleDesBuiltInCrypto.Meta GetInstance()
			{
				return TripleDesBuiltInCrypto.Meta.Instance;
			}
			
			public override System.Type ActualType()
			{
				return typeof(TripleDesBuiltInCrypto);
			}
			static Meta()
			{
				TripleDesBuiltInCrypto.Meta.Instance = new TripleDesBuiltInCrypto.Meta();
			}
			
			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28675)
					return true;
				return false;
			}
			
			/// <summary>
			/// The mode argument is ignored; only code 28675 passes.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28675)
					return true;
				return false;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				return SBBufferUtils.__Global.CompareContent(oid,  SBConstants.__Global.SB_OID_DES_EDE3_CBC);
			}
			
			/// <summary>
			/// Returns 24 and 8 whatever the argument, including unsupported codes.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				keyLength = 24;
				blockLength = 8;
			}
			
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
				keyLength = 24;
				blockLength = 8;
			}
			
			/// <summary>
			/// The factory overloads forward to the constructors, so the constructors' checks and
			/// exceptions apply.
			/// </summary>
			public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new TripleDesBuiltInCrypto(algorithm, mode);
			}
			
			public override object @new(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new TripleDesBuiltInCrypto(oid, mode);
			}
			
			public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode)
			{
				return new TripleDesBuiltInCrypto(mode);
			}
		}
	}
}
