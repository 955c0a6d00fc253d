/*
 * Lists callbacks for certificate checking: requests for a missing CRL or CA certificate, before
 * and after pairs for CRL, CA certificate and OCSP downloads, and before and after pairs for
 * certificate processing and validation. Error, notification and a TLS certificate check complete
 * the set. Only the TLS check returns a value, through its Accept array; every other member here
 * takes input-only strings and integers.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface ICertificateEvents
    {


        void FireCRLNeeded(string Cert, string CACert);

        void FireCACertificateNeeded(string Cert);

        void FireBeforeCRLDownload(string Cert, string CACert, string Location);

        void FireCRLDownloaded(string Cert, string CACert, string Location);

        void FireBeforeCACertificateDownload(string Cert, string Location);

        void FireCACertificateDownloaded(string Cert, string Location);

        void FireBeforeOCSPDownload(string Cert, string CACert, string Location);

        void FireOCSPDownloaded(string Cert, string CACert, string Location);

        /// <summary>
        /// Validity and ValidationDetails are passed as plain integers both before and after
        /// processing, so an implementer can compare the two calls.
        /// </summary>
        void FireBeforeCertificateProcessing(string Cert, int Validity, int ValidationDetails);

        void FireAfterCertificateProcessing(string Cert, int Validity, int ValidationDetails);

        void FireBeforeCertificateValidation(string Cert, string CACert);

        void FireAfterCertificateValidation(string Cert, string CACert, int Validity, int ValidationDetails);

        void FireError(int ErrorCode, string Description);

        void FireNotification(string EventID, string EventParam);

        void FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept);
    }

};
