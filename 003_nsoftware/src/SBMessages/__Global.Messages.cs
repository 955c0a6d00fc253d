// Absent from the first commit, written from the callers in SBMessages (the decryptor, verifier and chunked
// encrypting stream): the unit's error class, the certificate/issuer match, the trial tick counter, the AEAD crypto lookup
// and the CMS attribute OIDs (DER content bytes).
namespace SBMessages
{
	public class EElMessageError : SBBaseClasses.ESecureBlackboxError
	{
		public EElMessageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElMessageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
	}

	public partial class __Global
	{
		/// <summary>1.2.840.113549.1.9.4</summary>
		public static readonly byte[] SB_OID_MESSAGE_DIGEST = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x04 };
		/// <summary>1.2.840.113549.1.9.5</summary>
		public static readonly byte[] SB_OID_SIGNING_TIME = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x05 };
		/// <summary>1.2.840.113549.1.9.6</summary>
		public static readonly byte[] SB_OID_COUNTER_SIGNATURE = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x06 };
		/// <summary>id-aa-timeStampToken, 1.2.840.113549.1.9.16.2.14</summary>
		public static readonly byte[] SB_OID_TIMESTAMP_TOKEN = { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x0e };

		internal static long G_TickCounter = 0;

		internal static void TickCounter()
		{
			G_TickCounter++;
		}

		/// <summary>Whether Cert is the one Issuer names: issuer name and serial number, or subject key identifier.</summary>
		public static bool CertCorrespondsToIssuer(SBX509.TElX509Certificate Cert, SBPKCS7Utils.TElPKCS7Issuer Issuer)
		{
			if (Issuer.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
				return (Cert.Extensions.Included & 2) == 2
					&& SBBufferUtils.__Global.CompareContent(Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier, Issuer.SubjectKeyIdentifier);
			return SBRDN.__Global.CompareRDN(Cert.IssuerRDN, Issuer.Issuer) && SBX509.__Global.SerialNumberCorresponds(Cert, Issuer.SerialNumber);
		}

		/// <summary>The AEAD (GCM, CCM, ChaCha20-Poly1305) cryptos are not in the build.</summary>
		internal static SBSymmetricCrypto.TElSymmetricCrypto GetAEADCrypto(SBSymmetricCrypto.TElSymmetricCryptoFactory Factory, int Algorithm)
		{
			throw new EElMessageError(8200, Algorithm, "Unsupported algorithm: {0}", Algorithm);
		}
	}
}
