// Written from its callers (TElPKCS5PBE, TElPKCS8PrivateKey): the SBPKCS5 unit's __Global, its scheme version enum and two of
// its error classes are absent from the first commit (only the members called). The seven supported schemes are the
// PKCS #5 v1.5 PBES1 pairs (MD2/MD5/SHA-1 with DES-CBC, then with RC2-CBC: the two-argument constructor picks index 2 for
// DES and 5 for RC2, both with SHA-1) and PBES2 at index 6; the algorithm codes are the ones SBConstants gives their OIDs.
using System;

namespace SBPKCS5
{
	/// <summary>PBES1 (PKCS #5 v1.5, key derivation KDF1) or PBES2 (PKCS #5 v2, PBKDF2).</summary>
	public enum TSBPKCS5Version
	{
		sbP5v1,
		sbP5v2
	}

	public class __Global
	{
		/// <summary>When set, PBKDF2 keys the PRF with the UTF-8 bytes of the password; by default with its raw bytes.</summary>
		public static bool G_UseUTF8AwarePRF = false;

		public static readonly byte[][] SB_PKCS5_SUPPORTED_OIDs = new byte[][]
		{
			SBConstants.__Global.SB_OID_PBE_MD2_DES, SBConstants.__Global.SB_OID_PBE_MD5_DES, SBConstants.__Global.SB_OID_PBE_SHA1_DES,
			SBConstants.__Global.SB_OID_PBE_MD2_RC2, SBConstants.__Global.SB_OID_PBE_MD5_RC2, SBConstants.__Global.SB_OID_PBE_SHA1_RC2,
			SBConstants.__Global.SB_OID_PBES2
		};

		public static readonly int[] SB_PKCS5_SUPPORTED_ALGs = new int[] { 29217, 29219, 29221, 29218, 29220, 29222, 29250 };

		/// <summary>29249 = PBES1, 29250 = PBES2.</summary>
		public static readonly int[] SB_PKCS5_PBES_FUNCTIONS = new int[] { 29249, 29249, 29249, 29249, 29249, 29249, 29250 };

		public static readonly int[] SB_PKCS5_HASH_FUNCTIONS = new int[]
		{
			SBConstants.__Global.SB_ALGORITHM_DGST_MD2, SBConstants.__Global.SB_ALGORITHM_DGST_MD5, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1,
			SBConstants.__Global.SB_ALGORITHM_DGST_MD2, SBConstants.__Global.SB_ALGORITHM_DGST_MD5, SBConstants.__Global.SB_ALGORITHM_DGST_SHA1,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN
		};

		public static readonly int[] SB_PKCS5_BLOCK_FUNCTIONS = new int[]
		{
			SBConstants.__Global.SB_ALGORITHM_CNT_DES, SBConstants.__Global.SB_ALGORITHM_CNT_DES, SBConstants.__Global.SB_ALGORITHM_CNT_DES,
			SBConstants.__Global.SB_ALGORITHM_CNT_RC2, SBConstants.__Global.SB_ALGORITHM_CNT_RC2, SBConstants.__Global.SB_ALGORITHM_CNT_RC2,
			SBConstants.__Global.SB_ALGORITHM_UNKNOWN
		};

		/// <summary>The PBKDF2 pseudorandom functions the parameter reader accepts: HMAC-SHA1 (29441) and HMAC-SHA256 (29443).</summary>
		public static readonly int[] SB_PKCS5_PR_FUNCTIONS = new int[] { 29441, 29443 };

		/// <summary>Index of OID in SB_PKCS5_SUPPORTED_OIDs, or -1.</summary>
		public static int FindAlgIndexByOID(byte[] OID)
		{
			for (int i = 0; i < SB_PKCS5_SUPPORTED_OIDs.Length; i++)
			{
				if (SBBufferUtils.__Global.CompareContent(OID, SB_PKCS5_SUPPORTED_OIDs[i]))
					return i;
			}
			return -1;
		}
	}

	public class EElPKCS5UnsupportedError : EElPKCS5Error
	{
		public EElPKCS5UnsupportedError(string AMessage) : base(AMessage) { }
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public class EElPKCS5InvalidParameterError : EElPKCS5Error
	{
		public EElPKCS5InvalidParameterError(string AMessage) : base(AMessage) { }
	}
}
