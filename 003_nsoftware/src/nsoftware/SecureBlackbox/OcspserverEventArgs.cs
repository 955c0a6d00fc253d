using System;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
/// <summary>
///   The event arguments for the OcspserverSupercoreIntercept event.
/// </summary>
public class OcspserverSupercoreInterceptEventArgs : EventArgs {

 internal int _opId;
/// <summary>
///   Id of the running operation.
/// </summary>
public int OpId { get { return _opId; } }

 internal String _id = null;
/// <summary>
///   Method identifier.
/// </summary>
public String Id { get { return _id; } }

 /// <summary>
 /// Typed as Object because the parameter shape depends on which method Id names.
 /// </summary>
 internal Object _obj = null;
/// <summary>
///   Method parameters.
/// </summary>
public Object Obj { get { return _obj; } }

 /// <summary>
 /// This is the only property here with a setter that is an input setting rather than a reply.
 /// </summary>
 internal String _charset = null;
/// <summary>
///   Character set to use for encoding and decoding.
/// </summary>
public String Charset { get { return _charset; } set { _charset = value; } }



 public OcspserverSupercoreInterceptEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverAccept event.
/// </summary>
public class OcspserverAcceptEventArgs : EventArgs {
 internal string Charset = null;
 
 internal String _RemoteAddress = null;
/// <summary>
///   Contains the remote peer network address.
/// </summary>
public String RemoteAddress { get { return _RemoteAddress; } }

 internal int _RemotePort = 0;
/// <summary>
///   Contains the peer's TCP port.
/// </summary>
public int RemotePort { get { return _RemotePort; } }

 /// <summary>
 /// Defaults to false; a handler that is attached but never assigns this rejects the peer.
 /// </summary>
 internal bool _Accept = false;
/// <summary>
///   Set this parameter to True to accept the connection and False to reject it.
/// </summary>
public bool Accept { get { return _Accept; } set { _Accept = value; } }



 public OcspserverAcceptEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverAuthAttempt event.
/// </summary>
public class OcspserverAuthAttemptEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Contains the ID of the connection.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }

 internal String _HTTPMethod = null;
/// <summary>
///   Contains the method of the HTTP request.
/// </summary>
public String HTTPMethod { get { return _HTTPMethod; } }

 internal String _URI = null;
/// <summary>
///   Contains the URI of the HTTP request.
/// </summary>
public String URI { get { return _URI; } }

 internal String _AuthMethod = null;
/// <summary>
///   Contains the authentication method chosen by the client.
/// </summary>
public String AuthMethod { get { return _AuthMethod; } }

 internal String _Username = null;
/// <summary>
///   This parameter holds the login name supplied by the client.
/// </summary>
public String Username { get { return _Username; } }

 internal String _Password = null;
/// <summary>
///   This parameter holds the password supplied by the client.
/// </summary>
public String Password { get { return _Password; } }

 /// <summary>
 /// Defaults to false, so authentication fails unless the handler explicitly allows it.
 /// </summary>
 internal bool _Allow = false;
/// <summary>
///   This parameter is used to accept or reject the authentication attempt.
/// </summary>
public bool Allow { get { return _Allow; } set { _Allow = value; } }



 public OcspserverAuthAttemptEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverConnect event.
/// </summary>
public class OcspserverConnectEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Contains the ID of the connection.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }

 internal String _RemoteAddress = null;
/// <summary>
///   Contains the remote peer network address.
/// </summary>
public String RemoteAddress { get { return _RemoteAddress; } }

 internal int _RemotePort = 0;
/// <summary>
///   Contains the peer's TCP port.
/// </summary>
public int RemotePort { get { return _RemotePort; } }



 public OcspserverConnectEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverDisconnect event.
/// </summary>
public class OcspserverDisconnectEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Contains the ID of the connection.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }



 public OcspserverDisconnectEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverError event.
/// </summary>
public class OcspserverErrorEventArgs : EventArgs {
 internal string Charset = null;
 
 /// <summary>
 /// Zero means the error concerns the server as a whole rather than one connection.
 /// </summary>
 internal long _ConnectionId = 0L;
/// <summary>
///   Contains either the ID of the connection, where the error occurred, or 0 if the error relates to OCSP server as a whole.
/// </summary>
public long ConnectionId { get { return _ConnectionId; } }

 internal int _ErrorCode = 0;
/// <summary>
///   A code indicating the error that occurred.
/// </summary>
public int ErrorCode { get { return _ErrorCode; } }

 internal String _Description = null;
/// <summary>
///   A description of the error that occurred.
/// </summary>
public String Description { get { return _Description; } }



 public OcspserverErrorEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverExternalSign event.
/// </summary>
public class OcspserverExternalSignEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Contains the ID of the connection.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }

 /// <summary>
 /// Lets the handler match this request to the signing operation that raised it.
 /// </summary>
 internal String _OperationId = null;
/// <summary>
///   OCSP server-assigned identifier of the signing operation.
/// </summary>
public String OperationId { get { return _OperationId; } }

 internal String _HashAlgorithm = null;
/// <summary>
///   The algorithm used to hash the data to provide their current value.
/// </summary>
public String HashAlgorithm { get { return _HashAlgorithm; } }

 internal String _Pars = null;
/// <summary>
///   Contains signing parameters requested by the OCSP server.
/// </summary>
public String Pars { get { return _Pars; } }

 internal String _Data = null;
/// <summary>
///   Contains the data to sign.
/// </summary>
public String Data { get { return _Data; } }

 /// <summary>
 /// Starts null; this setter is the only way the handler returns a signature.
 /// </summary>
 internal String _SignedData = null;
/// <summary>
///   Contains the signed data.
/// </summary>
public String SignedData { get { return _SignedData; } set { _SignedData = value; } }



 public OcspserverExternalSignEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverNotification event.
/// </summary>
public class OcspserverNotificationEventArgs : EventArgs {
 internal string Charset = null;
 
 internal String _EventID = null;
/// <summary>
///   Contains the identifier of the event.
/// </summary>
public String EventID { get { return _EventID; } }

 internal String _EventParam = null;
/// <summary>
///   Contains the event data, as a string.
/// </summary>
public String EventParam { get { return _EventParam; } }



 public OcspserverNotificationEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverStatusRequest event.
/// </summary>
public class OcspserverStatusRequestEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionId = 0L;
/// <summary>
///   Contains the ID of the connection where the status request was received.
/// </summary>
public long ConnectionId { get { return _ConnectionId; } }

 internal String _HashAlgorithm = null;
/// <summary>
///   Hash algorithm used by a client to pseudonymize issuer name and public key
/// </summary>
public String HashAlgorithm { get { return _HashAlgorithm; } }

 /// <summary>
 /// The getter hands back the stored array itself, so changes to its contents are visible to every
 /// reader of these args.
 /// </summary>
 internal byte[] _IssuerNameHash = null;
/// <summary>
///   Hash of the issuer name under the given HashAlgorithm
/// </summary>
public byte[] IssuerNameHash { get { return _IssuerNameHash; } }

 internal byte[] _IssuerKeyHash = null;
/// <summary>
///   Hash of the issuer key under the given HashAlgorithm
/// </summary>
public byte[] IssuerKeyHash { get { return _IssuerKeyHash; } }

 internal byte[] _CertificateSerial = null;
/// <summary>
///   Certificate's serial number
/// </summary>
public byte[] CertificateSerial { get { return _CertificateSerial; } }

 /// <summary>
 /// Starts at 0 unless the handler assigns another status.
 /// </summary>
 internal int _CertStatus = 0;
/// <summary>
///   Certificate status
/// </summary>
public int CertStatus { get { return _CertStatus; } set { _CertStatus = value; } }

 internal int _Reason = 0;
/// <summary>
///   Revocation reason
/// </summary>
public int Reason { get { return _Reason; } set { _Reason = value; } }

 /// <summary>
 /// One field serves as either revocation or issuance time, depending on the status returned.
 /// </summary>
 internal String _RevocationTime = null;
/// <summary>
///   Revocation or issuance time
/// </summary>
public String RevocationTime { get { return _RevocationTime; } set { _RevocationTime = value; } }

 internal String _ThisUpdate = null;
/// <summary>
///   Status "freshness" date: this update time
/// </summary>
public String ThisUpdate { get { return _ThisUpdate; } set { _ThisUpdate = value; } }

 /// <summary>
 /// Together with ThisUpdate, this bounds how long the returned status may be treated as current.
 /// </summary>
 internal String _NextUpdate = null;
/// <summary>
///   Status "freshness" date: next update time
/// </summary>
public String NextUpdate { get { return _NextUpdate; } set { _NextUpdate = value; } }



 public OcspserverStatusRequestEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverTLSCertValidate event.
/// </summary>
public class OcspserverTLSCertValidateEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Identifies the TLS session.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }

 /// <summary>
 /// Defaults to false, so an unchanged value does not accept the certificate.
 /// </summary>
 internal bool _Accept = false;
/// <summary>
///   This parameter can be used to override the default validation logic.
/// </summary>
public bool Accept { get { return _Accept; } set { _Accept = value; } }



 public OcspserverTLSCertValidateEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverTLSEstablished event.
/// </summary>
public class OcspserverTLSEstablishedEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Identifies the TLS session.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }



 public OcspserverTLSEstablishedEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverTLSPSK event.
/// </summary>
public class OcspserverTLSPSKEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Identifies the TLS session.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }

 internal String _Identity = null;
/// <summary>
///   Identifies the PSK or TLS-SRP account.
/// </summary>
public String Identity { get { return _Identity; } }

 /// <summary>
 /// Left null when the handler does not recognise the identity.
 /// </summary>
 internal String _PSK = null;
/// <summary>
///   The pre-shared key corresponding to the given identity.
/// </summary>
public String PSK { get { return _PSK; } set { _PSK = value; } }

 internal String _Ciphersuite = null;
/// <summary>
///   The ciphersuite supported by the PSK account.
/// </summary>
public String Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }



 public OcspserverTLSPSKEventArgs() { } 
}

/// <summary>
///   The event arguments for the OcspserverTLSShutdown event.
/// </summary>
public class OcspserverTLSShutdownEventArgs : EventArgs {
 internal string Charset = null;
 
 internal long _ConnectionID = 0L;
/// <summary>
///   Identifies the TLS session.
/// </summary>
public long ConnectionID { get { return _ConnectionID; } }



 public OcspserverTLSShutdownEventArgs() { } 
}

}
