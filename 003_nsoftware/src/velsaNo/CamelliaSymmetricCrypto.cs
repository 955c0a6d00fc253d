/*
 * Three block ciphers, Camellia and single DES with Triple DES and RC2, are plugged into the
 * built-in symmetric crypto framework by subclassing TElBuiltInSymmetricCrypto and overriding its
 * key checks, key expansion and single-block hooks. Each constructor fixes block and key size from
 * a numeric algorithm id or an OID. The base class supplies the chaining mode. Each cipher also
 * has a nested metaclass singleton. Callers can use it to ask which ids and OIDs are supported,
 * read default key and block lengths, and create instances without naming the concrete type.
 */
using System;
using System.Runtime.CompilerServices;
using SBUtils;
using SBConstants;
using SBBufferUtils;
using SBCamellia;
using SBCryptoProvBuiltInSym;

namespace velsaNo
{
	/// <summary>
	/// Camellia always works on 16-byte blocks and accepts 128-, 192- or 256-bit keys.
	/// </summary>
	internal sealed class CamelliaSymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Round-key material is built by one of the two expand methods from FKeyMaterial.Value and
		/// is read by both block methods.
		/// </summary>
		protected internal TSBCamelliaExpandedKey ExpandedKey;

		/// <summary>
		/// Rejects bad lengths before the base class stores the key. The IV must be absent or 16
		/// bytes, and a null IV or value counts as length 0. The key must be 16, 24 or 32 bytes.
		/// For example, a 20-byte key, or a 16-byte key with an 8-byte IV, throws 88070.
		/// </summary>
		protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey key)
		{
			int ivLength = key.IV != null ? key.IV.Length : 0;
			if (ivLength == 0 || ivLength == 16)
			{
				int keyLength = key.Value != null ? key.Value.Length : 0;
				if (keyLength == 16 || keyLength == 24 || keyLength == 32)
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
		
		/// <summary>
		/// The last argument is true only when FKeySize is above 16. For example, 24 or 32 gives
		/// true and 16 gives false.
		/// </summary>
		protected internal override void EncryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3) => SBCamellia.__Global.EncryptBlock(ref block0, ref block1, ref block2, ref block3, ExpandedKey, (FKeySize > 16));

		/// <summary>
		/// Calls the same library routine as encryption. The direction depends only on which expand
		/// method last filled ExpandedKey.
		/// </summary>
		protected internal override void DecryptBlock16(ref uint block0, ref uint block1, ref uint block2, ref uint block3) => SBCamellia.__Global.EncryptBlock(ref block0, ref block1, ref block2, ref block3, ExpandedKey, (FKeySize > 16));

		protected internal override void ExpandKeyForEncryption() => SBCamellia.__Global.ExpandKeyForEncryption(FKeyMaterial.Value, out ExpandedKey);

		protected internal override void ExpandKeyForDecryption() => SBCamellia.__Global.ExpandKeyForDecryption(FKeyMaterial.Value, out ExpandedKey);

		/// <summary>
		/// Maps each accepted numeric id to a 16-byte block and a fixed key size. Any other id
		/// throws 88081 with the id in the message.
		/// </summary>
		public CamelliaSymmetricCrypto(int algorithm, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(mode)
		{
			if (algorithm == 28690)
			{
				// Key size 0 leaves the length unfixed for this generic id. SetKeyMaterial still
				// limits keys to 16, 24 or 32 bytes.
				FKeySize = 0;
				FBlockSize = 16;
			}
			else if (algorithm == 28697)
			{
				FBlockSize = 16;
				FKeySize = 16;
			}
			else if (algorithm == 28698)
			{
				FBlockSize = 16;
				FKeySize = 24;
			}
			else if (algorithm == 28699)
			{
				FBlockSize = 16;
				FKeySize = 32;
			}
			else
			{
				throw new EElSymmetricCryptoError(88081, "Unsupported algorithm ({0})", algorithm);
			}
		}

		/// <summary>
		/// Accepts only the three Camellia CBC OIDs. The mode must be cmDefault or cmCBC, otherwise
		/// 88076 is thrown. An unknown OID throws 88081 with the OID rendered as text.
		/// </summary>
		public CamelliaSymmetricCrypto(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(algorithmOID, mode)
		{
			if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC))
			{
				if (mode == TSBBuiltInSymmetricCryptoMode.cmDefault || mode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				{
					FOID = algorithmOID;
					FBlockSize = 16;
					FKeySize = 16;
				}
				else
				{
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC))
			{
				if (mode == TSBBuiltInSymmetricCryptoMode.cmDefault || mode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				{
					FOID = algorithmOID;
					FBlockSize = 16;
					FKeySize = 24;
				}
				else
				{
					throw new EElSymmetricCryptoError(88076, "Invalid cipher mode of operation");
				}
			}
			else if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC))
			{
				if (mode == TSBBuiltInSymmetricCryptoMode.cmDefault || mode == TSBBuiltInSymmetricCryptoMode.cmCBC)
				{
					FOID = algorithmOID;
					FBlockSize = 16;
					FKeySize = 32;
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

		/// <summary>
		/// Uses the generic Camellia id, so key size starts at 0.
		/// </summary>
		public CamelliaSymmetricCrypto(TSBBuiltInSymmetricCryptoMode mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : this(28690, mode)
		{
		}

		public override MetaClass GetMetaClass() => CamelliaMetaClass.Instance;

		/// <summary>
		/// A stateless singleton that answers support queries and builds CamelliaSymmetricCrypto
		/// instances through the matching constructors.
		/// </summary>
		public sealed class CamelliaMetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			static internal readonly CamelliaMetaClass Instance;
			public CamelliaMetaClass()
			{
			}

			public static CamelliaMetaClass GetInstance()
			{
				return Instance;
			}

			public override Type get_ActualType()
			{
				return typeof(CamelliaSymmetricCrypto);
			}

			/// <summary>
			/// Creates the only instance held by Instance, which both GetMetaClass and GetInstance
			/// return.
			/// </summary>
			static CamelliaMetaClass()
			{
				Instance = new CamelliaMetaClass();
			}

			protected internal override bool IsAlgorithmSupported(int algorithm)
			{
				if (algorithm == 28690 || algorithm == 28697 || algorithm == 28698 || algorithm == 28699)
				{
					return true;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// The mode argument is not examined, so the answer depends only on the algorithm id.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int algorithm, int mode)
			{
				if (algorithm == 28690 || algorithm == 28697 || algorithm == 28698 || algorithm == 28699)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			protected internal override bool IsAlgorithmSupported(byte[] algorithmOID) => SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC) || SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC) || SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC);
			/// <summary>
			/// Block length is always 16. The key length is 0 for the generic id and for unknown
			/// ids.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(int algorithm, ref int keyLength, ref int blockLength)
			{
				if (algorithm == 28697)
					keyLength = 16;
				else if (algorithm == 28698)
					keyLength = 24;
				else if (algorithm == 28699)
					keyLength = 32;
				else
					keyLength = 0;
				blockLength = 16;
			}

			/// <summary>
			/// Unknown OIDs still yield block length 16 with key length 0.
			/// </summary>
			protected internal override void GetDefaultKeyAndBlockLengths(byte[] algorithmOID, ref int keyLength, ref int blockLength)
			{
				if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA128_CBC))
					keyLength = 16;
				else if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA192_CBC))
					keyLength = 24;
				else if (SBBufferUtils.__Global.CompareContent(algorithmOID, SBConstants.__Global.SB_OID_CAMELLIA256_CBC))
					keyLength = 32;
				else
					keyLength = 0;
				blockLength = 16;
			}

			public override object @new(int algorithm, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new CamelliaSymmetricCrypto(algorithm, mode);
			}

			public override object @new(byte[] algorithmOID, TSBBuiltInSymmetricCryptoMode mode)
			{
				return new CamelliaSymmetricCrypto(algorithmOID, mode);
			}

			public override object @new(TSBBuiltInSymmetricCryptoMode mode)
			{
				return new CamelliaSymmetricCrypto(mode);
			}
		}
	}
}
