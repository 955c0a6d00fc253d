// Written from its callers (SBPublicKeyCrypto's PEM test and EC/ECDSA key loading): SBConstants members absent from the first
// commit. The signature lookup reads the first-commit GetOIDBySigAlgorithm table backwards.
namespace SBConstants
{
	public partial class __Global
	{
		/// <summary>The five dashes that open and close a PEM boundary line.</summary>
		public static readonly byte[] FiveDashesByteArray = new byte[] { 0x2d, 0x2d, 0x2d, 0x2d, 0x2d };

		/// <summary>The signature algorithm code whose OID (GetOIDBySigAlgorithm) is OID; 32767 when none is.</summary>
		public static int GetSigAlgorithmByOID(byte[] OID)
		{
			for (int Alg = 0; Alg < 1024; Alg++)
				if (SBBufferUtils.__Global.CompareContent(GetOIDBySigAlgorithm(Alg), OID))
					return Alg;
			// rsaEncryption as a signature algorithm (the usual CMS signer form): code 0, which the message verifier treats as RSA.
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_RSAENCRYPTION))
				return ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION;
			return ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
		}

		/// <summary>The public-key algorithm code of a key OID; 32767 when the OID names no public-key algorithm.</summary>
		public static int GetPKAlgorithmByOID(byte[] OID)
		{
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_RSAENCRYPTION))
				return ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_RSAPSS))
				return ConstantGroups.SB_CERT_ALGORITHM_ID_RSAPSS;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_RSAOAEP))
				return ConstantGroups.SB_CERT_ALGORITHM_ID_RSAOAEP;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_DSA))
				return ConstantGroups.SB_CERT_ALGORITHM_ID_DSA;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_ELGAMAL))
				return ConstantGroups.SB_CERT_ALGORITHM_ID_ELGAMAL;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_EC_KEY))
				return ConstantGroups.SB_CERT_ALGORITHM_EC;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_GOST_R3410_1994))
				return ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_1994;
			if (SBBufferUtils.__Global.CompareContent(OID, SB_OID_GOST_R3410_2001))
				return ConstantGroups.SB_CERT_ALGORITHM_GOST_R3410_2001;
			return ConstantGroups.SB_CERT_ALGORITHM_UNKNOWN;
		}
	}
}
