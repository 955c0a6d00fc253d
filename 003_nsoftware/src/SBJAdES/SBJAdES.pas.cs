/*
 * Declares the callback signatures and enums for JAdES signing and validation. Most callbacks
 * receive the sender and the TElJAdESSignatureInfo being handled. Values the host supplies go back
 * through ref parameters such as Data, Cert, CRL, OCSPResponse, URI or SignedHash, and the caller
 * reads them once the handler returns. The three retrieve callbacks pair each fetched object with
 * a ref bool ReleaseObj. The validation start callbacks expose ref flags ValidateSignature and
 * ValidateChain, and the result callbacks report a bool, a TSBCertificateValidity and an int
 * ChainReason.
 */
using System; using SBJAdES; using System.ComponentModel; using System.Collections.Generic; using System.Runtime.InteropServices; using System.Text; using System.IO;
namespace SBJAdES {
    public delegate void TSBJAdESHTTPHeaderFieldNeededEvent(object Sender, TElJAdESSignatureInfo Signature, string FieldName, SBStringList.TElStringList FieldValues);
    /// <summary>
    /// RequestMethod and RequestURI are both ref strings, so one handler call can set both, and
    /// either one it leaves alone keeps the caller's value.
    /// </summary>
    public delegate void TSBJAdESHTTPHeaderRequestTargetNeededEvent(object Sender, TElJAdESSignatureInfo Signature, ref string RequestMethod, ref string RequestURI);
    /// <summary>
    /// Data and b64 are both ref, so one handler returns the content bytes and the flag that goes
    /// with them for the given URI and AContentType.
    /// </summary>
    public delegate void TSBJAdESObjectNeededEvent(object Sender, TElJAdESSignatureInfo Signature, string URI, string AContentType, ref bool b64, ref byte[] Data);
    public delegate void TSBJAdESObjectValidateEvent(object Sender, TElJAdESSignatureInfo Signature, string URI, string AContentType, int HashAlgorithm, byte[] Hash, bool b64, ref bool Valid);
    /// <summary>
    /// SignedHash is the only output: the handler gets the settings, the certificate and Hash, and
    /// must assign the signed bytes to the ref array.
    /// </summary>
    public delegate void TSBJAdESRemoteSignEvent(object Sender, TElJAdESSignatureSettings Settings, SBX509.TElX509Certificate SigningCert, byte[] Hash, ref byte[] SignedHash);
    public delegate void TSBJAdESRetrieveCRLEvent(object Sender, TElJAdESSignatureInfo Signature, string URI, SBJAdESCore.TElJAdESCRLReference CRLRef, ref SBCRL.TElAbstractCRL CRL, ref bool ReleaseObj);
    public delegate void TSBJAdESRetrieveCertificateEvent(object Sender, TElJAdESSignatureInfo Signature, string URI, SBJAdESCore.TElJAdESCertificateId CertID, ref SBX509.TElX509Certificate Cert, ref bool ReleaseObj);
    public delegate void TSBJAdESRetrieveOCSPResponseEvent(object Sender, TElJAdESSignatureInfo Signature, string URI, SBJAdESCore.TElJAdESOCSPReference OCSPRef, ref SBOCSPClient.TElOCSPResponse OCSPResponse, ref bool ReleaseObj);
    public delegate void TSBJAdESSignatureValidationResultEvent(object Sender, TElJAdESSignatureInfo Signature, TElJAdESSignatureInfo ParentSignature, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason);
    public delegate void TSBJAdESSignatureValidationStartEvent(object Sender, TElJAdESSignatureInfo Signature, TElJAdESSignatureInfo ParentSignature, ref bool ValidateSignature, ref bool ValidateChain);
    /// <summary>
    /// Values run from 0 to 4 in declaration order, so jasdtPayload is 0 and jasdtCustom is 4;
    /// inserting a member shifts every later number.
    /// </summary>
    public enum TSBJAdESSignedDataType:int {jasdtPayload, jasdtHttpHeaders, jasdtObjectIdByURI, jasdtObjectIdByURIHash, jasdtCustom}
    public delegate void TSBJAdESStoreCRLEvent(object Sender, TElJAdESSignatureInfo Signature, SBCRL.TElAbstractCRL CRL, ref string URI);
    public delegate void TSBJAdESStoreCertificateEvent(object Sender, TElJAdESSignatureInfo Signature, SBX509.TElX509Certificate Cert, ref string URI);
    public delegate void TSBJAdESStoreOCSPResponseEvent(object Sender, TElJAdESSignatureInfo Signature, SBOCSPClient.TElOCSPResponse OCSPResponse, ref string URI);
    public delegate void TSBJAdESTimestampValidationResultEvent(object Sender, TElJAdESSignatureInfo Signature, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, bool SignatureValid, SBX509.TSBCertificateValidity ChainValidity, int ChainReason);
    public delegate void TSBJAdESTimestampValidationStartEvent(object Sender, TElJAdESSignatureInfo Signature, SBTSPClient.TElClientTSPInfo TSPInfo, int TimestampType, ref bool ValidateSignature, ref bool ValidateChain);
    /// <summary>
    /// Ordered as jasvInvalid 0, jasvIncomplete 1 and jasvValid 2, so a numeric test such as &gt;=
    /// jasvIncomplete holds only for the last two.
    /// </summary>
    public enum TSBJAdESValidity:int {jasvInvalid, jasvIncomplete, jasvValid}
}
