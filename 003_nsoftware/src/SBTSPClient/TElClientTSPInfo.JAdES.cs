// Written from the JAdES units' callers: a lookup for the token signer's certificate, and the token's signature
// check (over BouncyCastle's CMS, against the signer certificate found in the token or in Storage).
namespace SBTSPClient
{
	public partial class TElClientTSPInfo
	{
		/// <summary>A lookup for the signer's certificate (issuer and serial, else subject key identifier); null when the token names none.</summary>
		public SBCustomCertStorage.TElCertificateLookup CreateSignerCertificateLookup()
		{
			SBCustomCertStorage.TElCertificateLookup Result = new SBCustomCertStorage.TElCertificateLookup(null);
			if (FSignerID.IssuerType == SBPKCS7Utils.TSBPKCS7IssuerType.itIssuerAndSerialNumber && FSignerID.SerialNumber != null && FSignerID.SerialNumber.Length > 0)
			{
				Result.IssuerRDN.Assign(FSignerID.Issuer);
				Result.SerialNumber = FSignerID.SerialNumber;
				Result.Criteria = 1025; // issuer | serial number
			}
			else if (FSignerID.SubjectKeyIdentifier != null && FSignerID.SubjectKeyIdentifier.Length > 0)
			{
				Result.SubjectKeyIdentifier = FSignerID.SubjectKeyIdentifier;
				Result.Criteria = 128; // subject key identifier
			}
			else
			{
				Result.Free();
				return null;
			}
			return Result;
		}

		/// <summary>Checks the token's signature with the signer's certificate: 0 when valid, else SB_TSP_ERROR_NO_CERTIFICATES (no signer
		/// certificate) or SB_TSP_ERROR_WRONG_DATA (the signature does not verify); kept in LastValidationResult.</summary>
		public int Verify(SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			SBX509.TElX509Certificate Cert = GetSignerCertificate(FCertificates) ?? GetSignerCertificate() ?? GetSignerCertificate(Storage);
			if (Cert == null)
				return FLastValidationResult = SBTSPCommon.__Global.SB_TSP_ERROR_NO_CERTIFICATES;
			bool Valid = false;
			try
			{
				Org.BouncyCastle.Cms.CmsSignedData Cms = new Org.BouncyCastle.Cms.CmsSignedData(FCMS);
				Org.BouncyCastle.X509.X509Certificate BcCert = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(Cert.CertificateBinary);
				foreach (Org.BouncyCastle.Cms.SignerInformation Signer in Cms.GetSignerInfos().GetSigners())
					Valid = Valid || Signer.Verify(BcCert);
			}
			catch (System.Exception)
			{
				Valid = false;
			}
			return FLastValidationResult = Valid ? 0 : SBTSPCommon.__Global.SB_TSP_ERROR_WRONG_DATA;
		}
	}
}
