// Written from its callers (replaces TElDCParameters.Declarations.cs): SBDCSec's remote-signing request
// settings (the signer engines fill them for SBDCDef's request factory), the unit's signing error and the PKCS #1 request
// signature handler (the default of TElDCSecurityParameters): it signs a request hash with the first certificate with a
// private key in the security parameters' storage, and sends that certificate (hex DER) as "SigningCertificate", which
// SBDCServer's TElDCServerPKCS1RequestSignatureHandler reads.
using SBStringList;

namespace SBDCSec
{
	public class TElDCParameters : SBBaseClasses.TSBDisposableBase
	{
		public readonly SBRDN.TElRelativeDistinguishedName Parameters = new SBRDN.TElRelativeDistinguishedName();
		public readonly TElDCSecurityParameters SecurityParameters = new TElDCSecurityParameters();
		public Messaging.TSBDCAsyncSignMethod AsyncSignMethod;
		public Messaging.TSBDCRequestedCertificatesOption RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoSigningOnly;
		public int PublicKeyAlgorithm;
		public string DocumentID = "";
	}

	public class EElDCSigningError : SBBaseClasses.ESecureBlackboxError
	{
		public EElDCSigningError(string AMessage) : base(AMessage) { }
	}

	public class TElDCClientPKCS1RequestSignatureHandler : TElDCClientRequestSignatureHandler
	{
		public override byte[] SignHash(byte[] Hash, TElDCParameters Pars, TElStringList SigParams)
		{
			SBCustomCertStorage.TElCustomCertStorage Storage = Pars.SecurityParameters.CertStorage;
			SBX509.TElX509Certificate Cert = null;
			for (int i = 0; Storage != null && i < Storage.Count; i++)
				if (Storage[i].PrivateKeyExists)
				{
					Cert = Storage[i];
					break;
				}
			if (Cert == null)
				throw new EElDCSigningError(__Global.SNoSigningCertificateFound);
			SBPublicKeyCrypto.TElRSAPublicKeyCrypto Crypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto();
			Crypto.KeyMaterial = Cert.KeyMaterial;
			Crypto.InputIsHash = true;
			Crypto.HashAlgorithm = Pars.SecurityParameters.HashAlgorithm;
			byte[] Sig = null;
			int Size = 0;
			Crypto.SignDetached(Hash, 0, Hash.Length, ref Sig, 0, ref Size);
			Sig = new byte[Size];
			Crypto.SignDetached(Hash, 0, Hash.Length, ref Sig, 0, ref Size);
			System.Array.Resize(ref Sig, Size);
			if (Pars.SecurityParameters.IncludeCertificates)
			{
				byte[] Raw = null;
				int Len = 0;
				Cert.SaveToBuffer(ref Raw, ref Len);
				Raw = new byte[Len];
				Cert.SaveToBuffer(ref Raw, ref Len);
				SigParams.Add("SigningCertificate=" + SBBufferUtils.__Global.BinaryToString(Raw, 0, Len));
			}
			return Sig;
		}

		public override string GetName()
		{
			return "pkcs1";
		}
	}
}
