namespace Core
{
	// Minimal declaration (issue 21): the validator's event and chain-state binding Core.CertValidationSettings holds. The
	// first-commit CertValidatorBinding.cs stays out (it routes the TLS, OCSP and certificate/CRL retriever units' events, which
	// are not built); the chain state is held, and attaching a validator raises "unsupported".
	public class CertValidatorBinding : DisposableBase
	{
		public CertValidatorBinding(SocketSettingsStore clientOptions, ProxyOptions sessionOptions, TlsSettingsData certificateOptions, CertValidationSettings chainCacheStore)
		{
		}

		public int CertificateValidity, ValidationReason;
		public SBX509.TElX509Certificate ChainCurrentCert, ChainCurrentCACert, ChainCurrentOCSPSigner;
		public SBCRL.TElAbstractCRL ChainCurrentCRL;
		public SBOCSPClient.TElOCSPResponse ChainCurrentOCSP;

		public void Attach(SBCertValidator.TElX509CertificateValidator Validator)
		{
			ValueUtilities.ThrowNotSupported();
		}

		public void Detach(SBCertValidator.TElX509CertificateValidator Validator)
		{
		}
	}
}
