/*
 * Client-certificate types and delegates for the SSL client; handlers supply certificates, keys or
 * choices through ref parameters, and the four session delegates pass a Secure flag.
 */
using System;

namespace SBSSLClient {
/// <summary>
/// A default instance has CertificateType set to ccRSA (0) and both data arrays null.
/// </summary>
public struct TClientCertificate {
	public TClientCertificateType CertificateType;
	public byte[] CertificateData;
	public byte[] PrivateKeyData;
}

public enum TClientCertificateType {
	ccRSA,
	ccDSS,
	ccRSADH,
	ccDSSDH,
	ccECDSA,
	ccRSA_ECDH,
	ccECDSA_ECDH
}

public enum TCloseExplain {
	ceNormal,
	ceBadHandshake,
	ceServerClose
}

/// <summary>
/// Each buffer has its own ref size, so a handler that replaces CertificateBuffer or
/// PrivateKeyBuffer must also set the matching size.
/// </summary>
public delegate void TSBCertificateNeededEvent(System.Object Sender, ref byte[] CertificateBuffer, ref int CertificateSize, ref byte[] PrivateKeyBuffer, ref int PrivateKeySize, TClientCertificateType CertificateType);

public delegate void TSBCertificateNeededExEvent(System.Object Sender, ref SBX509.TElX509Certificate Certificate);

public delegate void TSBCertificateStatusEvent(System.Object Sender, SBSSLCommon.TSBCertificateStatusType StatusType, SBLists.ArrayList Data);

/// <summary>
/// CertificateIndex is ref, so the handler returns its choice as a position in Certificates.
/// </summary>
public delegate void TSBChooseCertificateEvent(System.Object Sender, SBX509.TElX509Certificate[] Certificates, ref int CertificateIndex);

public delegate void TSBClientKeyNeededEvent(System.Object Sender, string Hint, ref byte[] Identity, ref byte[] Key, ref int CipherSuite);

public delegate void TSBClientKeySelectedEvent(System.Object Sender, byte[] Identity);

public delegate void TSBPlainDataEvent(System.Object Sender, byte[] Buffer);

public delegate void TSBRawPublicKeyNeededEvent(System.Object Sender, ref SBPublicKeyCrypto.TElPublicKeyMaterial RawPublicKey);

public enum TSBRole {
	sClient,
	sServer
}

public delegate void TSBSSLCertValidatorFinishedEvent(System.Object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, ref SBX509.TSBCertificateValidity Validity, ref int Reason);

public delegate void TSBSSLCertValidatorPreparedEvent(System.Object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert);

/// <summary>
/// These four delegates share one signature but are distinct types.
/// </summary>
public delegate void TSBSSLCloseSessionEvent(Object Sender, bool Secure);
public delegate void TSBSSLInitSessionEvent(Object Sender, bool Secure);
public delegate void TSBSSLOpenSessionEvent(Object Sender, bool Secure);
public delegate void TSBSSLUpdateSessionEvent(Object Sender, bool Secure);
}
