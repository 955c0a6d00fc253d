namespace Core {
	// Written from their callers: the event types Core.CertificateValidator2 declares its
	// BeforeCACertificateDownload, BeforeOCSPDownload, OCSPDownloaded, BeforeCertificateProcessing and
	// AfterCertificateProcessing events with, carrying what ICertificateValidationEvents' Fire* members pass.
	public delegate void CertificateDownloadEvent2(object Sender, string Cert, string Location);
	public delegate void CertificateRequestEvent(object Sender, string Cert, string CACert, string Location);
	public delegate void CertificateLocationEvent2(object Sender, string Cert, string CACert, string Location);
	public delegate void CertValidationEvent(object Sender, string Cert, int Validity, int ValidationDetails);
	public delegate void CertValidityEvent(object Sender, string Cert, int Validity, int ValidationDetails);
}
