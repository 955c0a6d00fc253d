/*
 * Declares the callbacks through which XAdES signing and verification hand work to application
 * code. These cover certificate validation before and after it runs, saving unsigned properties,
 * and fetching certificates, CRLs, OCSP responses or qualifying properties by URI. Retrieve
 * callbacks return the found object through ref along with a ReleaseObj flag. Store callbacks
 * receive an object and give back a URI through ref. The validity enum orders invalid, incomplete
 * and valid as 0, 1 and 2.
 */
using System;
namespace SBXMLAdESIntf
{
    public delegate void TSBXAdESAfterCertificateValidateEvent(object Sender, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TSBCertificateValidity Validity, int Reason);
    public delegate void TSBXAdESBeforeCertificateValidateEvent(object Sender, SBX509.TElX509Certificate Cert, SBCertValidator.TElX509CertificateValidator CertValidator);
    public delegate void TSBXAdESBeforeSaveUnsignedPropertyEvent(object Sender, SBXMLAdES.TElXMLAdESElement Element);
    public delegate void TSBXAdESCertificateNeededEvent(object Sender, SBCustomCertStorage.TElCertificateLookup Lookup, ref SBX509.TElX509Certificate Cert);
    /// <summary>
    /// CRL, certificate, OCSP and qualifying-property retrieval all pass the object back by ref.
    /// ReleaseObj is a separate ref flag the handler sets alongside it.
    /// </summary>
    public delegate void TSBXAdESRetrieveCRLEvent(object Sender, String URI, SBXMLAdES.TElXMLCRLRef CRLRef, ref SBCRL.TElAbstractCRL CRL, ref bool ReleaseObj);
    public delegate void TSBXAdESRetrieveCertificateEvent(object Sender, String URI, SBXMLAdES.TElXMLCertID CertID, ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj);
    public delegate void TSBXAdESRetrieveCertificateV2Event(object Sender, String URI, SBXMLAdES.TElXMLCertIDV2 CertID, ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj);
    public delegate void TSBXAdESRetrieveOCSPResponseEvent(object Sender, String URI, SBXMLAdES.TElXMLOCSPRef OCSPRef, ref SBOCSPClient.TElOCSPResponse OCSPResponse, ref bool ReleaseObj);
    public delegate void TSBXAdESRetrieveQualifyingPropertiesEvent(object Sender, String URI, ref SBXMLCore.TElXMLDOMDocument Document, ref SBXMLCore.TElXMLDOMElement PropElement, ref bool ReleaseObj);
    public delegate void TSBXAdESStoreCRLEvent(object Sender, SBCRL.TElAbstractCRL CRL, ref String URI);
    public delegate void TSBXAdESStoreCertificateEvent(object Sender, SBX509.TElX509Certificate Cert, ref String URI);
    public delegate void TSBXAdESStoreOCSPResponseEvent(object Sender, SBOCSPClient.TElOCSPResponse OCSPResponse, ref String URI);
    /// <summary>
    /// The result callback reports the signature check and the chain validity with its reason code
    /// for the same TimestampType the start callback saw.
    /// </summary>
    public delegate void TSBXAdESTimestampValidationResultEvent(object Sender, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason);
    /// <summary>
    /// ValidateSignature and ValidateChain are ref, so the handler can switch either check on or
    /// off and the caller sees the new values.
    /// </summary>
    public delegate void TSBXAdESTimestampValidationStartEvent(object Sender, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateSignature, ref bool ValidateChain);
    public enum TSBXAdESValidity
    {
        xsvInvalid = 0,
        xsvIncomplete = 1,
        xsvValid = 2,
    }
}
