// Written from its caller (SBPKCS12's PFX reader/writer): SBConstants members absent from the first commit. The PBE lookups read
// the first-commit PBE OID table (SBConstants.Tables.cs) by the codes its known-OID list gives them.
namespace SBConstants
{
	public partial class __Global
	{
		/// <summary>PKCS#7 data content type, 1.2.840.113549.1.7.1.</summary>
		public static readonly byte[] SB_OID_PKCS7_DATA = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x07, 0x01 };
		/// <summary>PKCS#9 friendlyName attribute, 1.2.840.113549.1.9.20.</summary>
		public static readonly byte[] SB_OID_FRIENDLY_NAME = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x14 };

		/// <summary>The PBE OID of a PBE algorithm code; empty for any other code.</summary>
		public static byte[] GetOIDByPBEAlgorithm(int Algorithm)
		{
			switch (Algorithm)
			{
				case 29185: return SB_OID_PBE_SHA1_RC4_128;
				case 29186: return SB_OID_PBE_SHA1_RC4_40;
				case 29187: return SB_OID_PBE_SHA1_3DES;
				case 29188: return SB_OID_PBE_SHA1_RC2_128;
				case 29189: return SB_OID_PBE_SHA1_RC2_40;
				case 29217: return SB_OID_PBE_MD2_DES;
				case 29218: return SB_OID_PBE_MD2_RC2;
				case 29219: return SB_OID_PBE_MD5_DES;
				case 29220: return SB_OID_PBE_MD5_RC2;
				case 29221: return SB_OID_PBE_SHA1_DES;
				case 29222: return SB_OID_PBE_SHA1_RC2;
				case 29250: return SB_OID_PBES2;
				default: return SBUtils.__Global.EmptyArray();
			}
		}

		/// <summary>The PBE algorithm code of a PBE OID (GetOIDByPBEAlgorithm backwards); 32767 when none.</summary>
		public static int GetPBEAlgorithmByOID(byte[] OID)
		{
			foreach (int Algorithm in new int[] { 29185, 29186, 29187, 29188, 29189, 29217, 29218, 29219, 29220, 29221, 29222, 29250 })
				if (SBBufferUtils.__Global.CompareContent(GetOIDByPBEAlgorithm(Algorithm), OID))
					return Algorithm;
			return 32767;
		}
	}
}
