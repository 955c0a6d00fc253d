/*
 * Downloads a certificate revocation list over HTTP or HTTPS and parses it, trying the plain
 * LoadFromBuffer format first and PEM second. The constructor sets up one HTTPS client with its
 * automatic certificate checking turned off, so each server certificate goes to
 * HTTPClientCertificateValidate. That handler passes the OCSP responses the client already holds
 * to an optional validator and then validates the leaf certificate with it.
 * HTTPClientCertValidatorPrepared gives validators created by the client the same validation stack
 * as that validator. Supports accepts only URI names with an http or https prefix.
 */
using System;
using System.IO;

using SBCRL;
using SBCRLStorage;
using SBCertRetriever;
using SBHTTPSClient;
using SBUtils;
using SBX509;
using SBX509Ext;

namespace SBHTTPCRL {
public class TElHTTPCRLRetriever : TElCustomCRLRetriever
    {
        protected internal TElHTTPSClient FHTTPClient; // TElHTTPSClient
        /// <summary>
        /// While this is null, HTTPClientCertificateValidate reports every server certificate as
        /// cvInvalid.
        /// </summary>
        protected internal SBCertValidator.TElX509CertificateValidator FValidator; // TElX509CertificateValidator

        protected internal void HTTPClientCertificateValidate(object Sender, TElX509Certificate Certificate, ref TSBCertificateValidity Validity, ref int Reason)
        {
	        // Starts from invalid with reason 0, so a null FValidator leaves the certificate
	        // rejected.
	        Validity = TSBCertificateValidity.cvInvalid;
	        Reason = 0;
	        if (FValidator != null)
	        {
		        // Only the first certificate of the chain, or a certificate with no chain, gets
		        // full validation; any other chain member is reported cvOk without checks.
		        if ((Certificate.Chain != null) ? Certificate.Chain[0].Equals(Certificate) : true)
		        {
			        // Each OCSP response the client has gathered is added to the validator before
			        // ValidateForSSL, so the validator can use it.
			        if (FHTTPClient.KnownOCSPs != null)
			        {
				        int i = 0;
				        int stop = FHTTPClient.KnownOCSPs.Count - 1;
				        if (i <= stop)
				        {
					        do
					        {
						        FValidator.AddKnownOCSPResponses(FHTTPClient.KnownOCSPs[i]);
						        i++;
					        } while (i != stop + 1);
				        }
			        }
			        // Validates in the server role against the current UTC time, passing empty
			        // strings for the two string arguments.
			        FValidator.ValidateForSSL(Certificate, "", "", SBTypes.TSBHostRole.hrServer, null, true, SBDateUtils.__Global.DateTimeUtcNow(), true, ref Validity, ref Reason);
		        }
		        else
		        {
			        Validity = TSBCertificateValidity.cvOk;
		        }
	        }
        }

        protected internal void HTTPClientCertValidatorPrepared(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, TElX509Certificate Cert)
        {
	        if (FValidator != null)
	        {
		        // Both validators then share one validation stack; nothing changes when FValidator
		        // is null.
		        CertValidator.CurrentValidationStack = FValidator.CurrentValidationStack;
	        }
        }

        public TElHTTPCRLRetriever()
        {
            FHTTPClient = new TElHTTPSClient(null);
            FHTTPClient.SocketTimeout = 5000;
            // Turning this off routes every server certificate decision through the
            // OnCertificateValidate handler attached next.
            FHTTPClient.AutoValidateCertificates = false;
            FHTTPClient.OnCertificateValidate += HTTPClientCertificateValidate;
            FHTTPClient.OnCertValidatorPrepared += HTTPClientCertValidatorPrepared;
        }

        public override void Destroy()
        {
            {
                object v1 = FHTTPClient;
                SBUtils.__Global.FreeAndNil(ref v1);
                FHTTPClient = (TElHTTPSClient)v1;
            }
            base.Destroy();
        }

        public override Boolean Supports(TSBGeneralName NameType, String Location)
        {
	        // Directory names and any other scheme return false.
	        return (NameType == TSBGeneralName.gnUniformResourceIdentifier && (
		        SBStrUtils.__Global.StringStartsWith(Location, "http://", true) || 
		        SBStrUtils.__Global.StringStartsWith(Location, "https://", true)));
        }

        public override SBCRL.TElAbstractCRL GetCRL(TElX509Certificate Certificate, TElX509Certificate CACertificate, TSBGeneralName NameType, String Location)
        {
	        MemoryStream MS = null;
	        int StatusCode = 0;
	        byte[] B = null;
	        int L = 0;
	        SBCRL.TElAbstractCRL RetVal = null;

	        // Returns null without any request when the name is not a URI, the location is empty,
	        // or the client has already been freed by Destroy.
	        if ((NameType == TSBGeneralName.gnUniformResourceIdentifier && !SBStrUtils.__Global.StringIsEmpty(Location)) && (FHTTPClient != null))
	        {
		        try
		        {
			        MS = new MemoryStream();
			        {
				        try
				        {
					        FHTTPClient.OutputStream = MS;
					        // Get writes the response body into MS through OutputStream; any
					        // status below 400, 3xx included, counts as success.
					        StatusCode = FHTTPClient.Get(Location);
					        if (StatusCode < 400)
					        {
						        // Rewinds because the download left the position at the end of the
						        // body.
						        MS.Position = 0;
						        RetVal = new TElCertificateRevocationList();
						        {
							        try
							        {
								        SBUtils.__Global.SetLength(ref B, (int)MS.Length);
								        MS.Read(B, 0, (B != null) ? B.Length : 0);
								        // A nonzero result means the binary load failed, so the
								        // same bytes are retried as PEM.
								        L = RetVal.LoadFromBuffer(B, 0, (B != null) ? B.Length : 0);

								        if (L != 0)
								        {
									        // Loading in PEM format
									        L = RetVal.LoadFromBufferPEM(B, "");
									        // If both formats fail the CRL object is freed and
									        // null is returned.
									        if (L != 0)
									        {
										        {
											        object v3 = RetVal;
											        SBUtils.__Global.FreeAndNil(ref v3);
											        RetVal = (SBCRL.TElAbstractCRL)v3;
										        }
									        }
								        }
								        if (RetVal != null)
								        {
									        RetVal.Source = TElCRLSource.csManual;
								        }
								        SBUtils.__Global.ReleaseArray(ref B);
							        }
							        catch (Exception E)
							        {
								        // If the handler does not rethrow, the partly loaded CRL
								        // is freed and the method returns null.
								        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
								        {
									        throw;
								        }
								        {
									        object v5 = RetVal;
									        SBUtils.__Global.FreeAndNil(ref v5);
									        RetVal = (SBCRL.TElAbstractCRL)v5;
								        }
							        }
						        }
					        }
				        }
				        finally
				        {
					        {
						        // The stream is freed whether or not parsing succeeded.
						        object v6 = MS;
						        SBUtils.__Global.FreeAndNil(ref v6);
						        MS = (MemoryStream)v6;
					        }
				        }
			        }
		        }
		        catch (Exception E)
		        {
			        // Errors from Get end here; when not rethrown, the result stays null.
			        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
			        {
				        throw;
			        }
		        }
	        }

	        return RetVal;
        }

        public TElHTTPSClient HTTPClient
        {
            get { return FHTTPClient; }
        }
    }
}
