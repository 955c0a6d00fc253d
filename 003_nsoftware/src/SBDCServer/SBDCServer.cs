/*
 * Declares the signing server's callbacks. Sign-request events receive the data, hash algorithm,
 * requested certificates option and four name lists: the before event returns Allow, the sign
 * event returns SignResult by ref, and the complete event gets SignResult by value. Other
 * callbacks supply certificates, keys and handlers.
 */
using System;
using SBRDN;
using SBX509;
using SBStringList;
using SBCustomCertStorage;
using Messaging;

namespace SBDCServer
{
	/// <summary>
	/// Setting Allow through ref decides whether the request proceeds.
	/// </summary>
	public delegate void TSBDCBeforeSignRequestEvent(object Sender, byte[] Data, byte[] HashAlg, Messaging.TSBDCRequestedCertificatesOption RequestedCertificates, SBRDN.TElRelativeDistinguishedName SigningCertInfo, SBRDN.TElRelativeDistinguishedName InputPars, SBRDN.TElRelativeDistinguishedName Keys, SBRDN.TElRelativeDistinguishedName OutputPars, ref bool Allow);

	public delegate void TSBDCCertificatesFoundEvent(object Sender, SBX509.TElX509Certificate SigningCert, SBCustomCertStorage.TElCustomCertStorage OtherCerts);

	/// <summary>
	/// Receives the hash and returns the signed value through ref SignedHash.
	/// </summary>
	public delegate void TSBDCRemoteSignEvent(object Sender, byte[] Hash, ref byte[] SignedHash);

	/// <summary>
	/// The handler returns the certificate and sets FreeOnFinish through ref.
	/// </summary>
	public delegate void TSBDCServerCertificateNeededEvent(object Sender, System.Object CertID, ref SBX509.TElX509Certificate Certificate, ref bool FreeOnFinish);

	/// <summary>
	/// The handler reports the certificate's validity through ref Valid.
	/// </summary>
	public delegate void TSBDCServerCertificateValidateEvent(object Sender, SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElMemoryCertStorage OtherCertificates, ref bool Valid);

	public delegate void TSBDCServerParametersReceivedEvent(object Sender, SBRDN.TElRelativeDistinguishedName Params);

	public delegate void TSBDCServerPSKRequestSignatureHandlerKeySecretFoundEvent(object Sender, string KeyID);

	/// <summary>
	/// The handler returns the secret for KeyID through ref KeySecret.
	/// </summary>
	public delegate void TSBDCServerPSKRequestSignatureHandlerKeySecretNeededEvent(object Sender, string KeyID, ref string KeySecret);

	/// <summary>
	/// Accept is set through ref for the given signature type and parameters.
	/// </summary>
	public delegate void TSBDCServerSignatureFoundEvent(object Sender, string SigType, SBStringList.TElStringList Params, ref bool Accept);

	/// <summary>
	/// The handler returns a handler object for the signature type through ref.
	/// </summary>
	public delegate void TSBDCServerSignatureHandlerNeededEvent(object Sender, string SigType, SBStringList.TElStringList Params, ref SBDCServer.TElDCServerRequestSignatureHandler Handler);

	public delegate void TSBDCSignRequestCompleteEvent(object Sender, byte[] Data, byte[] HashAlg, Messaging.TSBDCRequestedCertificatesOption RequestedCertificates, SBRDN.TElRelativeDistinguishedName SigningCertInfo, SBRDN.TElRelativeDistinguishedName InputPars, SBRDN.TElRelativeDistinguishedName Keys, SBRDN.TElRelativeDistinguishedName OutputPars, byte[] SignResult);

	public delegate void TSBDCSignRequestEvent(object Sender, byte[] Data, byte[] HashAlg, Messaging.TSBDCRequestedCertificatesOption RequestedCertificates, SBRDN.TElRelativeDistinguishedName SigningCertInfo, SBRDN.TElRelativeDistinguishedName InputPars, SBRDN.TElRelativeDistinguishedName Keys, SBRDN.TElRelativeDistinguishedName OutputPars, ref byte[] SignResult);
}
