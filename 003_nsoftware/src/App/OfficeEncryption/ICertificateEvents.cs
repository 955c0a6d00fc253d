/*
 * Certificate-checking callbacks that announce a needed CRL or CA certificate and bracket each
 * CRL, CA certificate and OCSP download with a Before and a matching after call. They also bracket
 * processing and validation. Every method returns void and takes only inputs, except
 * FireTLSCertValidate.
 */
namespace App.OfficeEncryption {
public interface ICertificateEvents {
	void FireCRLNeeded(string Cert, string CACert);
	void FireCACertificateNeeded(string Cert);
	void FireBeforeCRLDownload(string Cert, string CACert, string Location);
	void FireCRLDownloaded(string Cert, string CACert, string Location);
	void FireBeforeCACertificateDownload(string Cert, string Location);
	void FireCACertificateDownloaded(string Cert, string Location);
	void FireBeforeOCSPDownload(string Cert, string CACert, string Location);
	void FireOCSPDownloaded(string Cert, string CACert, string Location);
	void FireBeforeCertificateProcessing(string Cert, int Validity, int ValidationDetails);
	void FireAfterCertificateProcessing(string Cert, int Validity, int ValidationDetails);
	void FireBeforeCertificateValidation(string Cert, string CACert);
	void FireAfterCertificateValidation(string Cert, string CACert, int Validity, int ValidationDetails);
	void FireError(int ErrorCode, string Description);
	void FireNotification(string EventID, string EventParam);
	/// <summary>
	/// Accept is an array because the method returns void; the caller sees whatever the implementer
	/// stores in it.
	/// </summary>
	void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
}

} // end of namespace App.OfficeEncryption
