/*
 * Declares OCSP callbacks for looking up one certificate's status, supplying a certificate and
 * validating a signature.
 */
using System;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBEncoding;
using SBOCSPCommon;
using SBUtils;
using SBX509;

namespace SBOCSPCommon
{
    /// <summary>
    /// The inputs are the hash OID, the issuer name and key hashes and the serial. The status,
    /// reason and three DateTime values go back by ref.
    /// </summary>
    public delegate void TSBCertificateOCSPCheckEvent(object Sender, byte[] HashAlgOID, byte[] IssuerNameHash, byte[] IssuerKeyHash, byte[] CertificateSerial, ref short CertStatus, ref int Reason, ref DateTime RevocationTime, ref DateTime ThisUpdate, ref DateTime NextUpdate);
    public delegate void TSBOCSPCertificateNeededEvent(object Sender, ref SBX509.TElX509Certificate Certificate);
    public delegate void TSBOCSPSignatureValidateEvent(object Sender, ref bool Valid);
}
