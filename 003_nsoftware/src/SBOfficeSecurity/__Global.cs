using System;
using SBOfficeCommon;
using SBSymmetricCrypto;

namespace SBOfficeSecurity
{
	/// <summary>
	/// The unit's globals (absent from the first commit, written from the agile encryption handler and its key
	/// encryptor): the [MS-OFFCRYPTO] agile block keys and the algorithm names of the XML encryption descriptor.
	/// </summary>
	public partial class __Global
	{
		public static readonly byte[] AGILE_ENCRYPTED_VERIFIER_HASH_INPUT_BLOCK_KEY = { 0xFE, 0xA7, 0xD2, 0x76, 0x3B, 0x4B, 0x9E, 0x79 };
		public static readonly byte[] AGILE_ENCRYPTED_VERIFIER_HASH_VALUE_BLOCK_KEY = { 0xD7, 0xAA, 0x0F, 0x6D, 0x30, 0x61, 0x34, 0x4E };
		public static readonly byte[] AGILE_ENCRYPTED_KEY_VALUE_BLOCK_KEY = { 0x14, 0x6E, 0x0B, 0xE7, 0xAB, 0xAC, 0xD0, 0xD6 };
		public static readonly byte[] AGILE_ENCRYPTED_HMAC_KEY_BLOCK_KEY = { 0x5F, 0xB2, 0xAD, 0x01, 0x0C, 0xB9, 0xE1, 0xF6 };
		public static readonly byte[] AGILE_ENCRYPTED_HMAC_VALUE_BLOCK_KEY = { 0xA0, 0x67, 0x7F, 0x02, 0xB2, 0x2C, 0x84, 0x33 };

		/// <summary>AES with 128/192/256-bit keys (the descriptor names the cipher and gives keyBits apart).</summary>
		public static string AgileEncryptionCipherAlgorithmToString(int Algorithm)
		{
			if (Algorithm == 28677 || Algorithm == 28678 || Algorithm == 28679)
				return "AES";
			throw new EElOfficeSecurityError(733441, "Unsupported algorithm ({0})", Algorithm);
		}

		public static int AgileEncryptionCipherAlgorithmFromString(string Name, int KeyBits)
		{
			if (Name == "AES" && KeyBits == 128) return 28677;
			if (Name == "AES" && KeyBits == 192) return 28678;
			if (Name == "AES" && KeyBits == 256) return 28679;
			throw new EElOfficeSecurityError(733447, "Invalid encryption algorithm");
		}

		public static string AgileEncryptionCipherChainingToString(TSBSymmetricCryptoMode Mode)
		{
			return Mode == TSBSymmetricCryptoMode.cmCFB8 ? "ChainingModeCFB" : "ChainingModeCBC";
		}

		public static TSBSymmetricCryptoMode AgileEncryptionCipherChainingFromString(string Name)
		{
			if (Name == "ChainingModeCBC") return TSBSymmetricCryptoMode.cmCBC;
			if (Name == "ChainingModeCFB") return TSBSymmetricCryptoMode.cmCFB8;
			throw new EElOfficeSecurityError(733443, "Invalid cipher mode");
		}

		static readonly int[] HashCodes = { 28929, 28932, 28933, 28934, 28930, 28937 };
		static readonly string[] HashNames = { "SHA1", "SHA256", "SHA384", "SHA512", "MD5", "RIPEMD-160" };

		public static string AgileEncryptionHashAlgorithmToString(int Algorithm)
		{
			int i = Array.IndexOf(HashCodes, Algorithm);
			if (i < 0)
				throw new EElOfficeSecurityError(733442, "Unsupported hash algorithm ({0})", Algorithm);
			return HashNames[i];
		}

		public static int AgileEncryptionHashAlgorithmFromString(string Name)
		{
			int i = Array.IndexOf(HashNames, Name);
			if (i < 0)
				throw new EElOfficeSecurityError(733448, "Invalid hash algorithm");
			return HashCodes[i];
		}

		/// <summary>Registers the built Open XML encryption handlers (standard, agile) with the office document, which picks
		/// the one accepting an encrypted document's EncryptionInfo version (written from the callers: Core.OfficeDocumentBase).</summary>
		public static void Initialize()
		{
			SBOffice.TElOfficeDocument.RegisterEncryptionHandler(TElOfficeOpenXMLStandardEncryptionHandler.MetaClass.Instance);
			SBOffice.TElOfficeDocument.RegisterEncryptionHandler(TElOfficeOpenXMLAgileEncryptionHandler.MetaClass.Instance);
			// The Open XML signature handler a loaded package signature is read with, and the relationship transform
			// its relationships-part references use.
			SBOffice.__Global.RegisterSignatureHandler(TElOfficeOpenXMLSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSignatureHandler(TElOfficeOpenXPSSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSignatureHandler(TElOfficeBinaryXMLSignatureHandler.MetaClass.Instance);
			SBOffice.__Global.RegisterSignatureHandler(TElOfficeBinaryCryptoAPISignatureHandler.MetaClass.Instance);
			if (SBXMLTransform.__Global.FindTransform(TElOfficeOpenXMLRelationshipTransform.RelationshipTransformURI) == null)
				SBXMLTransform.__Global.RegisterTransform(new TElOfficeOpenXMLRelationshipTransform());
		}

		/// <summary>The signing certificate an async state carries (named by the signature handler's CompleteAsyncSign).</summary>
		public static SBX509.TElX509Certificate ExtractCertificateFromAsyncState(SBDC.TElDCAsyncState State)
		{
			return SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(State);
		}
	}
}
