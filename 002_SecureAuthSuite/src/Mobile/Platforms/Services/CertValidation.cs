/*
 * Decides whether a certificate has been revoked, trying OCSP first and falling back to a
 * downloaded CRL. ValidateSMIMECertificate drives the flow. CheckOCSP queries each OCSP responder
 * listed in the certificate's authority information access entries, first downloading the issuer
 * certificate when no chain is attached. It sets reason to 256 when no definite answer came back,
 * and that value alone triggers CheckCRL. Both checks report through ref parameters, and only
 * STATUS_INVALID makes the public methods treat the certificate as revoked.
 */
using NLog;
using Secure.Auth.Suite.Mobile.Extensions;
using Secure.Auth.Suite.Mobile.Services;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Java.Net;
using SBCRL;
using SBCustomCertStorage;
using SBHTTPOCSPClient;
using SBHTTPSClient;
using SBOCSPClient;
using SBX509;
using SBX509Ext;
using X509Certificate2 = System.Security.Cryptography.X509Certificates.X509Certificate2;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class CertValidation : ICertValidation
    {
        private readonly ILogger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Reason codes written by the checks. A final reason of STATUS_UNKNOWN still makes
        /// ValidateSMIMECertificate return true, because only STATUS_INVALID counts as failure.
        /// </summary>
        const int STATUS_VALID = 0;
        const int STATUS_INVALID = 2;
        const int STATUS_UNKNOWN = -99;

        public bool IsCertValid(X509Certificate2 cert)
        {
            int validationReason = STATUS_VALID;
            var telCert = cert.X509ToTelX509();
            return ValidateSMIMECertificate(telCert, ref validationReason);
        }

        public bool IsCertRevoked(TElX509Certificate telCert, string certPass)
        {
            int validationReason = STATUS_VALID;
            bool isValid = ValidateSMIMECertificate(telCert, ref validationReason);
            // True only for a definite revoked result. An unknown status or failed checks give
            // false here, because ValidateSMIMECertificate then returns true.
            return !isValid && validationReason == STATUS_INVALID;
        }

        /// <summary>
        /// Checks the revocation status of the certificate. OCSP responses are requested from the responder
        /// extracted from the certificate; if that gives no answer, the CRL is downloaded from the location
        /// extracted from the certificate.
        /// </summary>
        private bool ValidateSMIMECertificate(TElX509Certificate certificate, ref int reason)
        {
            // Starts as cvInvalid, so an exception thrown before CheckOCSP assigns anything still
            // leaves a non-OK validity for the fallback test in finally.
            TSBCertificateValidity validity = TSBCertificateValidity.cvInvalid;

            try
            {
                //first, try OCSP. In case of an unknown status or an error, CRL will be checked
                CheckOCSP(certificate, ref validity, ref reason);
            }
            catch (Exception e)
            {
                // Any exception from CheckOCSP, including a failed issuer download, gets the same
                // 256 reason as a missing OCSP answer, so the CRL is still tried.
                reason = 256;
                Log.Error(e);
            }
            finally
            {
                // Runs for both a normal return and a caught exception. Reason is reset to
                // STATUS_VALID, so if CheckCRL throws before writing to it, the result is valid.
                if (validity != TSBCertificateValidity.cvOk && reason == 256)
                {
                    validity = TSBCertificateValidity.cvInvalid;
                    reason = STATUS_VALID;
                    try
                    {
                        CheckCRL(certificate, ref validity, ref reason);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                }
            }

            // Worked cases: OCSP good gives reason 0 and true; OCSP revoked gives 2 and false; no
            // responder and no usable CRL gives 256, then -99, and true.
            return !(reason == STATUS_INVALID);
        }

        private void CheckOCSP(TElX509Certificate cert, ref TSBCertificateValidity validity, ref int reason)
        {
            // Compared byte for byte with each access method below; only entries equal to this
            // array are queried as responders.
            byte[] ocspUri = { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01 };
            TElMemoryCertStorage certStorage = new TElMemoryCertStorage();
            // With no chain attached, the downloaded issuer is placed in the OCSP client's storage
            // next to the certificate itself.
            if (cert.Chain == null)
            {
                var caCert = DownloadCaCert(cert);
                //downloaded cachain raises an exception other than empty chain. Process only valid ones.
                if (!string.IsNullOrEmpty(caCert?.SubjectName.CommonName))
                {
                    certStorage.Add(caCert, false);
                }
                //else go ahead and proceed for revocation check
            }
            certStorage.Add(cert, false);

            for (int i = 0; i < cert.Extensions.AuthorityInformationAccess.Count; i++)
            {
                TElAccessDescription ad = cert.Extensions.AuthorityInformationAccess[i];
                if (ad.AccessMethod.SequenceEqual(ocspUri))
                {
                    string ocspUrl = ad.AccessLocation.UniformResourceIdentifier;
                    TElHTTPOCSPClient ocspClient = new TElHTTPOCSPClient();
                    TElHTTPSClient httpClient = new TElHTTPSClient();
                    ocspClient.HTTPClient = httpClient;
                    ocspClient.URL = ocspUrl;

                    ocspClient.CertStorage = certStorage;
                    // Preset to a non-zero value so that only a status PerformRequest sets to 0 is
                    // taken as a successful response.
                    short status = 2;
                    byte[] ocspResponse = null;
                    ocspClient.PerformRequest(ref status, ref ocspResponse);
                    if (status == 0) //successful response
                    {
                        // Reads the status of the first certificate in the response. Any value
                        // other than 0 or 1 falls through to the next access entry.
                        var ocspStatus = ocspClient.get_CertStatus(0);
                        if (ocspStatus == 1) //revoked
                        {
                            validity = TSBCertificateValidity.cvInvalid;
                            reason = STATUS_INVALID;
                            return;
                        }
                        else if (ocspStatus == 0) //good
                        {
                            validity = TSBCertificateValidity.cvOk;
                            reason = STATUS_VALID;
                            return;
                        }
                    }
                }
            }

            //ocsp is not available, try CRL
            validity = TSBCertificateValidity.cvInvalid;
            // Reached when no listed responder gave a good or revoked answer.
            // ValidateSMIMECertificate tests for this 256 to start the CRL fallback.
            reason = 256;
        }

        /// <summary>
        /// Downloads the issuing certificate of the given certificate.
        /// </summary>
        /// <param name="cert">The certificate to get the issuing certificate of.</param>
        /// <returns>The issuing certificate, or <c>null</c>
        /// if the issuing certificate could not be found.</returns>
        private TElX509Certificate DownloadCaCert(TElX509Certificate cert)
        {
            // Only the first access description equal to this array is downloaded. A download
            // failure propagates from DownloadData instead of moving on to later entries.
            byte[] caIssuer = { 0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x02 };
            for (int i = 0; i < cert.Extensions.AuthorityInformationAccess.Count; i++)
            {
                TElAccessDescription ad = cert.Extensions.AuthorityInformationAccess[i];
                if (ad.AccessMethod.SequenceEqual(caIssuer))
                {
                    string caUrl = ad.AccessLocation.UniformResourceIdentifier;
                    byte[] caCert = DownloadData(caUrl);

                    //no need for contain checks because "We cannot uniquely identify certificates except by the entire certificate itself",
                    //https://groups.google.com/g/mozilla.dev.security.policy/c/0gK-aCo8Cmc?pli=1
                    TElX509Certificate result = new TElX509Certificate();
                    result.LoadFromBufferAuto(caCert, 0, caCert.Length, "");
                    return result;
                }
            }
            return null;
        }

        private byte[] DownloadData(string caUrl)
        {
            // Serves both issuer certificates and CRLs, though every log line says CRL.
            Log.Info("Download CRL: " + caUrl);
            try
            {
                HttpURLConnection connection = GetConnection(caUrl);
                connection.Connect();
                Log.Info($"Download CRL: response code: {connection.ResponseCode}");
                Stream stream = connection.InputStream;

                // Buffers the whole response body and returns it as one array. Any error is logged
                // and rethrown, so callers decide whether to skip or fall back.
                using var memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Log.Error("Download CRL", ex);
                throw;
            }

        }


        /// <summary>
        /// Get connection instance to the endpoint.
        /// </summary>
        private HttpURLConnection GetConnection(string endpoint)
        {

            var urlconnection = new URL(endpoint).OpenConnection() as HttpURLConnection;

            // Both limits are 5000 ms, so a stalled server costs about five seconds to connect
            // plus up to five seconds per blocked read.
            urlconnection.ConnectTimeout = 5000; //5 seconds
            urlconnection.ReadTimeout = 5000; //5 seconds

            // Set request to GET
            urlconnection.RequestMethod = "GET";

            return urlconnection;
        }

        private void CheckCRL(TElX509Certificate cert, ref TSBCertificateValidity validity, ref int reason)
        {
            // Walks the distribution points in order. A point whose download or parse fails is
            // skipped, and the first CRL that loads decides the result.
            for (int i = 0; i < cert.Extensions.CRLDistributionPoints.Count; i++)
            {
                TElGeneralNames name = cert.Extensions.CRLDistributionPoints[i].Name;
                if (name.Count >= 1)
                {
                    string crlFilename = name[0].UniformResourceIdentifier; //only use the first CRL URI for now
                    try
                    {
                        byte[] crl = DownloadData(crlFilename);

                        var telCrl = new TElCertificateRevocationList();
                        // Tries DER first, then PEM. A non-zero return from both means the data is
                        // unreadable, and the next distribution point is tried.
                        if (telCrl.LoadFromBuffer(crl, 0, crl.Length) != 0 && telCrl.LoadFromBufferPEM(crl, "") != 0)
                        {
                            continue; //invalid
                        }
                        // Presence in the list means revoked and returns at once. Absence sets
                        // valid and returns through the statement after the try.
                        if (telCrl.IsPresent(cert))
                        {
                            validity = TSBCertificateValidity.cvInvalid;
                            reason = STATUS_INVALID;
                            return;
                        }
                        else
                        {
                            validity = TSBCertificateValidity.cvOk;
                            reason = STATUS_VALID;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                        continue; //not found, malformed, etc.
                    }
                    return;
                }
            }
            // Reached only when no distribution point gave a loadable CRL. STATUS_UNKNOWN is not
            // STATUS_INVALID, so the certificate is still reported valid.
            validity = TSBCertificateValidity.cvInvalid;
            reason = STATUS_UNKNOWN;
        }
    }
}
