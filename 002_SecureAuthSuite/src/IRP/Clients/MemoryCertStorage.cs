using System.Security.Cryptography.X509Certificates;
using IRP.Common;
using IRP.Common.Enumerator;
using SBPKCS10;
using SBX509;

namespace IRP.Clients
{
	/// <summary>
	/// Absent from the first commit: the in-memory storage of the certificate requests the app generates, written from
	/// its callers. GenerateCSR generates the key pair and request through SecureBlackbox's TElCertificateRequest
	/// (RSA or ECDSA by the certificate type, SHA-256), which checks the SecureBlackbox licence first.
	/// </summary>
	public class MemoryCertStorage
	{
		private const int PublicKeyAlgorithmRSA = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_ID_RSAENCRYPTION;
		private const int PublicKeyAlgorithmECDSA = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_EC;
		private const int SignatureAlgorithmSHA256RSA = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION;
		private const int SignatureAlgorithmSHA256ECDSA = SBConstants.ConstantGroups.SB_CERT_ALGORITHM_SHA256_ECDSA;

		private readonly List<TElCertificateRequest> _requests = new List<TElCertificateRequest>();

		public TElCertificateRequest GenerateCSR(User user, int keyBits, string dnsName, CertificateType certificateType, string deviceId)
		{
			var request = new TElCertificateRequest();
			bool ecc = certificateType == CertificateType.ECC;
			request.Generate(ecc ? PublicKeyAlgorithmECDSA : PublicKeyAlgorithmRSA, ecc ? 256 : keyBits,
				ecc ? SignatureAlgorithmSHA256ECDSA : SignatureAlgorithmSHA256RSA);
			_requests.Add(request);
			return request;
		}
	}

	public static class CertificateRequestExtensions
	{
		/// <summary>The issued certificate joined to the private key of the request it answers.</summary>
		public static X509Certificate2 ReassociateCertificate(this TElCertificateRequest request, TElX509Certificate certificate, string password)
		{
			X509Certificate2 cert = X509CertificateLoader.LoadCertificate(certificate.CertificateBinary);
			// The request's key is its DER secret: PKCS#1 RSAPrivateKey or SEC 1 ECPrivateKey by the key type.
			if (!request.GetPrivateKey(out byte[] key))
				return cert;
			if (cert.GetKeyAlgorithm() == "1.2.840.113549.1.1.1")
			{
				var rsa = System.Security.Cryptography.RSA.Create();
				rsa.ImportRSAPrivateKey(key, out _);
				return cert.CopyWithPrivateKey(rsa);
			}
			var ec = System.Security.Cryptography.ECDsa.Create();
			ec.ImportECPrivateKey(key, out _);
			return cert.CopyWithPrivateKey(ec);
		}
	}
}
