/*
 * Adapts the built-in AES block routines to the symmetric-cipher base class. A constructor fixes
 * the key size at 16, 24 or 32 bytes, either from a numeric algorithm id or from one of three CBC
 * OIDs. SetKeyMaterial checks the key and IV lengths before passing them to the base class. The
 * Expand methods turn the key bytes into a round-key schedule stored in the array that matches
 * FKeySize. EncryptBlock16 and DecryptBlock16 then use the same FKeySize to pick both the routine
 * and the array, so a block call needs the matching expand call first, because until then that
 * array is null.
 */
namespace SBBuiltInCiphers
{
	internal class AesCrypto : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Primary round-key schedules, one array per key size. Each expand method fills only the
		/// array that matches FKeySize, so the other two stay null.
		/// </summary>
		protected internal uint[] FKey128;
		protected internal uint[] FKey192;
		protected internal uint[] FKey256;
		/// <summary>
		/// Encryption schedules filled by ExpandSecondaryKeyForEncryption, kept apart from the
		/// primary ones so that both can exist at once.
		/// </summary>
		protected internal uint[] FSecondaryKey128;
		protected internal uint[] FSecondaryKey192;
		protected internal uint[] FSecondaryKey256;
		/// <summary>
		/// Set true by ExpandSecondaryKeyForEncryption and cleared by ExpandKeyForEncryption and
		/// the constructors. Only EncryptBlock16 reads it.
		/// </summary>
		protected internal bool FUseSecondaryKey;

		/// <summary>
		/// A null IV or key counts as length 0. The IV must be empty or 16 bytes, and the key must
		/// be 16, 24 or 32 bytes. For example, a 20-byte key throws 88070 before the base class
		/// stores anything.
		/// </summary>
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

			if (ivLength != 0 && ivLength != 16)
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");

			byte[] value = key.Value;
			int keyLength;

			if (value != null)
				keyLength = value.Length;
			else
			{
				keyLength = 0;
			}

			if (keyLength != 16 && keyLength != 24 && keyLength != 32)
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88070, "Invalid key material");

			base.SetKeyMaterial(key);
		}

		/// <summary>
		/// Encrypts one 16-byte block, held as four 32-bit words, in place. The flag picks the
		/// secondary or primary schedule, and FKeySize picks the routine. A key size outside
		/// 16/24/32 leaves the words unchanged.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3)
		{
			if (!FUseSecondaryKey)
			{
				if (FKeySize == 16)
					SBAES.__Global.Encrypt128(ref b0, ref b1, ref b2, ref b3, FKey128);
				else if (FKeySize == 24)
					SBAES.__Global.Encrypt192(ref b0, ref b1, ref b2, ref b3, FKey192);
				else if (FKeySize == 32)
					SBAES.__Global.Encrypt256(ref b0, ref b1, ref b2, ref b3, FKey256);
			}
			else if (FKeySize == 16)
				SBAES.__Global.Encrypt128(ref b0, ref b1, ref b2, ref b3, FSecondaryKey128);
			else if (FKeySize == 24)
				SBAES.__Global.Encrypt192(ref b0, ref b1, ref b2, ref b3, FSecondaryKey192);
			else if (FKeySize == 32)
				SBAES.__Global.Encrypt256(ref b0, ref b1, ref b2, ref b3, FSecondaryKey256);
		}

		/// <summary>
		/// Always uses the primary arrays, which ExpandKeyForDecryption has converted. The
		/// secondary flag is not consulted here.
		/// </summary>
		protected internal override void DecryptBlock16(ref uint b0, ref uint b1, ref uint b2, ref uint b3)
		{
			if (FKeySize == 16)
				SBAES.__Global.Decrypt128(ref b0, ref b1, ref b2, ref b3, FKey128);
			else if (FKeySize == 24)
				SBAES.__Global.Decrypt192(ref b0, ref b1, ref b2, ref b3, FKey192);
			else if (FKeySize == 32)
				SBAES.__Global.Decrypt256(ref b0, ref b1, ref b2, ref b3, FKey256);
		}

		protected internal override void ExpandKeyForEncryption()
		{
			if (FKeySize == 16)
				SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
			else if (FKeySize == 24)
				SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
			else if (FKeySize == 32)
				SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);

			FUseSecondaryKey = false;
		}

		/// <summary>
		/// Builds the encryption schedule and then converts it in place, so afterwards the primary
		/// field holds the decryption schedule rather than the encryption one.
		/// </summary>
		protected internal override void ExpandKeyForDecryption()
		{
			if (FKeySize == 16)
			{
				SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FKey128);
				SBAES.__Global.ExpandKeyForDecryption128(ref FKey128);
			}
			else if (FKeySize == 24)
			{
				SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FKey192);
				SBAES.__Global.ExpandKeyForDecryption192(ref FKey192);
			}
			else if (FKeySize == 32)
			{
				SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FKey256);
				SBAES.__Global.ExpandKeyForDecryption256(ref FKey256);
			}
		}

		protected internal override void ExpandSecondaryKeyForEncryption()
		{
			if (FKeySize == 16)
				SBAES.__Global.ExpandKeyForEncryption128(FKeyMaterial.Value, out FSecondaryKey128);
			else if (FKeySize == 24)
				SBAES.__Global.ExpandKeyForEncryption192(FKeyMaterial.Value, out FSecondaryKey192);
			else if (FKeySize == 32)
				SBAES.__Global.ExpandKeyForEncryption256(FKeyMaterial.Value, out FSecondaryKey256);

			FUseSecondaryKey = true;
		}

		/// <summary>
		/// 28677, 28678 and 28679 select 16-, 24- and 32-byte keys. Any other id throws 88081 with
		/// the id in the message. The block size is 16 for all three.
		/// </summary>
		public AesCrypto(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(mode)
		{
			if (algorithm == 28677)
				FKeySize = 16;
			else if (algorithm == 28678)
				FKeySize = 24;
			else if (algorithm == 28679)
				FKeySize = 32;
			else
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);

			FBlockSize = 16;
			FUseSecondaryKey = false;
		}

		/// <summary>
		/// Only the three AES CBC OIDs are accepted, and for each the mode must be cmDefault or
		/// cmCBC, otherwise 88076 is thrown. An unknown OID throws 88081 with its text form.
		/// </summary>
		public AesCrypto(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault)
			: base(mode)
		{
			if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES128_CBC))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = oid;
				FKeySize = 16;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES192_CBC))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = oid;
				FKeySize = 24;
			}
			else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES256_CBC))
			{
				if (mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault && mode != SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmCBC)
					throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");

				FOID = oid;
				FKeySize = 32;
			}
			else
				throw new SBCryptoProvBuiltInSym.EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(oid));

			FBlockSize = 16;
			FUseSecondaryKey = false;
		}

		/// <summary>
		/// Delegates with 28677, so a cipher built without an algorithm uses a 16-byte key.
		/// </summary>
		public AesCrypto(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode = SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode.cmDefault)
			: this(28677, mode)
		{
		}

		public override SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass GetMetaClass() => AesCrypto.CipherMetaClass.Instance;

		/// <summary>
		/// Singleton descriptor through which the provider asks what AES supports and creates
		/// instances without naming the class.
		/// </summary>
		public class CipherMetaClass : SBCryptoProvBuiltInSym.TElBuiltInSymmetricCrypto.MetaClass
		{
			internal static readonly AesCrypto.CipherMetaClass Instance;

			public CipherMetaClass()
			{
			}

			public static AesCrypto.CipherMetaClass GetInstance() => Instance;

			public override System.Type get_ActualType() => typeof(AesCrypto);

			static CipherMetaClass() => Instance = new AesCrypto.CipherMetaClass();

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28677 || algorithm == 28678 || algorithm == 28679)
					return true;
				else
					return false;
			}

			/// <summary>
			/// The mode argument is not checked, so any mode is reported as supported for the three
			/// AES ids.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28677 || algorithm == 28678 || algorithm == 28679)
					return true;
				else
					return false;
			}

			protected internal override bool IsAlgorithmSupported(byte[] oid)
			{
				if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES128_CBC)
					|| SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES192_CBC)
					|| SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES256_CBC))
					return true;
				else
					return false;
			}

			/// <summary>
			/// Unknown ids report 0 for both lengths instead of throwing, so callers must treat 0
			/// as not supported.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				switch (algorithm)
				{
					case 28677:
						keyLength = 16;
						blockLength = 16;
						break;
					case 28678:
						keyLength = 24;
						blockLength = 16;
						break;
					case 28679:
						keyLength = 32;
						blockLength = 16;
						break;
					default:
						keyLength = 0;
						blockLength = 0;
						break;
				}
			}

			/// <summary>
			/// Same mapping as the id overload, keyed by OID. An unmatched OID also yields 0 and 0.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] oid, ref int keyLength, ref int blockLength)
			{
				if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES128_CBC))
				{
					keyLength = 16;
					blockLength = 16;
				}
				else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES192_CBC))
				{
					keyLength = 24;
					blockLength = 16;
				}
				else if (SBBufferUtils.__Global.CompareContent(oid, SBConstants.__Global.SB_OID_AES256_CBC))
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
			/// Each overload forwards to the constructor with the same parameters, so validation
			/// failures surface as that constructor's exceptions.
			/// </summary>
			public override object @new(int algorithm, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) => new AesCrypto(algorithm, mode);

			public override object @new(byte[] oid, SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) => new AesCrypto(oid, mode);

			public override object @new(SBCryptoProvBuiltInSym.TSBBuiltInSymmetricCryptoMode mode) => new AesCrypto(mode);
		}
	}
}
