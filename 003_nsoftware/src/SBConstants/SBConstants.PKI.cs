// Written from its callers (the built-in RSA public-key crypto, SBCryptoProvBuiltInPKI): SBConstants members absent from the
// first commit.
namespace SBConstants
{
	public partial class __Global
	{
		/// <summary>
		/// A second SHA-1-with-RSA signature OID the RSA crypto and S/MIME capabilities name besides SB_OID_SHA1_RSAENCRYPTION
		/// and SB_OID_SHA1_RSAENCRYPTION2; nothing in the part shows its value, so it is not made up (empty, like the table's
		/// private OIDs).
		/// </summary>
		public static readonly byte[] SB_OID_SHA1_RSA = new byte[0];

		/// <summary>The key OID of a public-key algorithm code (GetPKAlgorithmByOID backwards); empty for any other code.</summary>
		public static byte[] GetOIDByPKAlgorithm(int Alg)
		{
			switch (Alg)
			{
				case ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION: return SB_OID_RSAENCRYPTION;
				case ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS: return SB_OID_RSAPSS;
				case ConstantGroups.SB_CERT_ALGORITHM_ID_RSAOAEP: return SB_OID_RSAOAEP;
				case ConstantGroups.SB_CERT_ALGORITHM_ID_DSA: return SB_OID_DSA;
				case ConstantGroups.SB_CERT_ALGORITHM_ID_ELGAMAL: return SB_OID_ELGAMAL;
				case ConstantGroups.SB_CERT_ALGORITHM_EC: return SB_OID_EC_KEY;
				case ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994: return SB_OID_GOST_R3410_1994;
				case ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001: return SB_OID_GOST_R3410_2001;
				default: return SBUtils.__Global.EmptyArray();
			}
		}
	}
}
