/*
 * Defines the event argument types for a SAML service-provider server, one EventArgs subclass per
 * event, each carrying connection, session, message, resource or TLS details. Every field is
 * internal, so only code inside this assembly can fill it in. Handlers see the values through
 * public getters. A few properties also have setters, which let a handler write a value or
 * decision back into the same object it was given, such as an Action code, a Skip flag, a session
 * state or a PSK. No class here does any work beyond storing and returning its values.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
	using nsoftware;

#region SAMLSPServerLogoutResponseReceivedEventArgs
/// <summary>
/// Describes a received logout response for one connection and session. Every member is read-only
/// except Action, which a handler may overwrite with an int code.
/// </summary>
public class SAMLSPServerLogoutResponseReceivedEventArgs : System.EventArgs {
/// <summary>
/// Charset has no public property, so handlers cannot see it. Only code in this assembly can read
/// or assign it. The same holds in every class below that declares it.
/// </summary>
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _RequestID;
internal string _Issuer;
internal bool _IsEncrypted;
internal bool _IsSigned;
internal string _NameID;
internal string _NameIDFormat;
internal string _SessionIndex;
internal string _RelayState;
/// <summary>
/// Like any int field, _Action starts at zero unless assembly code assigns it before the args reach
/// a handler.
/// </summary>
internal int _Action;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String RequestID { get {
return _RequestID;
}
}
public String Issuer { get {
return _Issuer;
}
}
public bool IsEncrypted { get {
return _IsEncrypted;
}
}
public bool IsSigned { get {
return _IsSigned;
}
}
public String NameID { get {
return _NameID;
}
}
public String NameIDFormat { get {
return _NameIDFormat;
}
}
public String SessionIndex { get {
return _SessionIndex;
}
}
public String RelayState { get {
return _RelayState;
}
}
/// <summary>
/// This is the only writable member of the class. The value a handler stores is kept in _Action and
/// returned by any later read of the property.
/// </summary>
public int Action { get {
return _Action;
}
set {
_Action = value;
}
}
}

#endregion

#region SAMLSPServerNotificationEventArgs
/// <summary>
/// A generic notification made of two strings, an event identifier and a parameter. This class
/// gives neither a fixed meaning.
/// </summary>
public class SAMLSPServerNotificationEventArgs : System.EventArgs {
internal string Charset;
internal string _EventID;
internal string _EventParam;
public String EventID { get {
return _EventID;
}
}
public String EventParam { get {
return _EventParam;
}
}
}

#endregion

#region SAMLSPServerProcessingCompletedEventArgs
/// <summary>
/// Entirely read-only. It reports a processing outcome as an int, along with the response text and
/// a redirect flag, so a handler can observe the result but not change it.
/// </summary>
public class SAMLSPServerProcessingCompletedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _Tag;
internal int _ProcessingResult;
internal string _Response;
internal bool _Redirect;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String Tag { get {
return _Tag;
}
}
public int ProcessingResult { get {
return _ProcessingResult;
}
}
public String Response { get {
return _Response;
}
}
public bool Redirect { get {
return _Redirect;
}
}
}

#endregion

#region SAMLSPServerReadArtifactEventArgs
/// <summary>
/// A handler reads the connection, session, request, issuer and artifact strings. It may write back
/// Value and Skip, the only two settable members.
/// </summary>
public class SAMLSPServerReadArtifactEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _RequestID;
internal string _Issuer;
internal string _Artifact;
/// <summary>
/// String fields default to null, so Value reads as null until someone assigns it.
/// </summary>
internal string _Value;
/// <summary>
/// _Skip is false unless it is assigned, either before the event is raised or by a handler.
/// </summary>
internal bool _Skip;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String RequestID { get {
return _RequestID;
}
}
public String Issuer { get {
return _Issuer;
}
}
public String Artifact { get {
return _Artifact;
}
}
public String Value { get {
return _Value;
}
set {
_Value = value;
}
}
public bool Skip { get {
return _Skip;
}
set {
_Skip = value;
}
}
}

#endregion

#region SAMLSPServerResourceCloseEventArgs
/// <summary>
/// Names the resource Handle being closed. Nothing here is writable, so a handler can only observe
/// it.
/// </summary>
public class SAMLSPServerResourceCloseEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _Handle;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String Handle { get {
return _Handle;
}
}
}

#endregion

#region SAMLSPServerResourceOpenEventArgs
/// <summary>
/// The handler receives URL and HttpMethod and can answer through the settable OperationStatus and
/// Handle. ResourceRead, ResourceWrite and ResourceClose also carry a Handle, but it is read-only
/// there.
/// </summary>
public class SAMLSPServerResourceOpenEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _URL;
internal string _HttpMethod;
internal int _OperationStatus;
/// <summary>
/// _Handle is null until assigned, because string fields default to null.
/// </summary>
internal string _Handle;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String URL { get {
return _URL;
}
}
public String HttpMethod { get {
return _HttpMethod;
}
}
public int OperationStatus { get {
return _OperationStatus;
}
set {
_OperationStatus = value;
}
}
public String Handle { get {
return _Handle;
}
set {
_Handle = value;
}
}
}

#endregion

#region SAMLSPServerResourceReadEventArgs
/// <summary>
/// Reports a read of Size against a Handle. OperationStatus is the only member a handler can set.
/// </summary>
public class SAMLSPServerResourceReadEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _Handle;
/// <summary>
/// Size is a 32-bit int, so it can never exceed int.MaxValue, which is 2,147,483,647.
/// </summary>
internal int _Size;
internal int _OperationStatus;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String Handle { get {
return _Handle;
}
}
public int Size { get {
return _Size;
}
}
public int OperationStatus { get {
return _OperationStatus;
}
set {
_OperationStatus = value;
}
}
}

#endregion

#region SAMLSPServerResourceRequestEventArgs
/// <summary>
/// Four members are writable here: ResProtected, ResSpecial, AllowWriting and Action. A handler can
/// therefore flip any of the three flags whatever value it arrived with. URL and HttpMethod stay
/// read-only.
/// </summary>
public class SAMLSPServerResourceRequestEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _URL;
internal string _HttpMethod;
internal bool _ResProtected;
internal bool _ResSpecial;
internal bool _AllowWriting;
internal int _Action;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String URL { get {
return _URL;
}
}
public String HttpMethod { get {
return _HttpMethod;
}
}
public bool ResProtected { get {
return _ResProtected;
}
set {
_ResProtected = value;
}
}
public bool ResSpecial { get {
return _ResSpecial;
}
set {
_ResSpecial = value;
}
}
public bool AllowWriting { get {
return _AllowWriting;
}
set {
_AllowWriting = value;
}
}
public int Action { get {
return _Action;
}
set {
_Action = value;
}
}
}

#endregion

#region SAMLSPServerResourceWriteEventArgs
/// <summary>
/// Has the same shape as ResourceRead but without Size. OperationStatus is again the only settable
/// member.
/// </summary>
public class SAMLSPServerResourceWriteEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _Handle;
internal int _OperationStatus;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String Handle { get {
return _Handle;
}
}
public int OperationStatus { get {
return _OperationStatus;
}
set {
_OperationStatus = value;
}
}
}

#endregion

#region SAMLSPServerSAMLMessagePreparedEventArgs
/// <summary>
/// Describes an outgoing SAML message. Its identifying values are read-only, while MessageBody,
/// RelayState and Success can be replaced by a handler.
/// </summary>
public class SAMLSPServerSAMLMessagePreparedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _MessageID;
internal string _Destination;
internal string _IssueInstant;
internal string _InResponseTo;
internal string _RequestBody;
internal string _MessageType;
internal string _MessageBody;
internal string _RelayState;
/// <summary>
/// _Success is false if nothing assigns it before the event is raised.
/// </summary>
internal bool _Success;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String MessageID { get {
return _MessageID;
}
}
public String Destination { get {
return _Destination;
}
}
public String IssueInstant { get {
return _IssueInstant;
}
}
public String InResponseTo { get {
return _InResponseTo;
}
}
public String RequestBody { get {
return _RequestBody;
}
}
public String MessageType { get {
return _MessageType;
}
}
/// <summary>
/// Because of this setter, the body string a handler leaves here is the value later reads of
/// MessageBody return. It does not have to be the body that was first assigned.
/// </summary>
public String MessageBody { get {
return _MessageBody;
}
set {
_MessageBody = value;
}
}
public String RelayState { get {
return _RelayState;
}
set {
_RelayState = value;
}
}
public bool Success { get {
return _Success;
}
set {
_Success = value;
}
}
}

#endregion

#region SAMLSPServerSAMLMessageReceivedEventArgs
/// <summary>
/// Covers incoming messages and mirrors the prepared-message args. It adds Issuer and IsSigned and
/// has no Destination. Here MessageBody and RelayState are read-only, and only Action can be
/// written.
/// </summary>
public class SAMLSPServerSAMLMessageReceivedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _MessageID;
internal string _Issuer;
internal string _IssueInstant;
internal string _InResponseTo;
internal string _RequestBody;
internal string _MessageType;
internal string _MessageBody;
internal bool _IsSigned;
internal string _RelayState;
internal int _Action;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String MessageID { get {
return _MessageID;
}
}
public String Issuer { get {
return _Issuer;
}
}
public String IssueInstant { get {
return _IssueInstant;
}
}
public String InResponseTo { get {
return _InResponseTo;
}
}
public String RequestBody { get {
return _RequestBody;
}
}
public String MessageType { get {
return _MessageType;
}
}
public String MessageBody { get {
return _MessageBody;
}
}
public bool IsSigned { get {
return _IsSigned;
}
}
public String RelayState { get {
return _RelayState;
}
}
public int Action { get {
return _Action;
}
set {
_Action = value;
}
}
}

#endregion

#region SAMLSPServerSessionCreatedEventArgs
/// <summary>
/// Holds only a connection ID and a session ID, both read-only. SessionDestroyed has exactly the
/// same shape.
/// </summary>
public class SAMLSPServerSessionCreatedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
}

#endregion

#region SAMLSPServerSessionDestroyedEventArgs
/// <summary>
/// Same members as SessionCreated, both read-only.
/// </summary>
public class SAMLSPServerSessionDestroyedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
}

#endregion

#region SAMLSPServerSessionEventEventArgs
/// <summary>
/// Adds free-form EventText to the connection and session pair. All three members are read-only.
/// </summary>
public class SAMLSPServerSessionEventEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _EventText;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String EventText { get {
return _EventText;
}
}
}

#endregion

#region SAMLSPServerSessionInfoNeededEventArgs
/// <summary>
/// Unlike every other class here that has a SessionID, this one gives it a setter, so a handler can
/// supply or replace the session identifier. It reads as null until assigned.
/// </summary>
public class SAMLSPServerSessionInfoNeededEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
set {
_SessionID = value;
}
}
}

#endregion

#region SAMLSPServerSessionStateRetrieveEventArgs
/// <summary>
/// SessionState is writable, so a handler can supply stored state for the given SessionID. It is
/// null until set.
/// </summary>
public class SAMLSPServerSessionStateRetrieveEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _SessionState;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String SessionState { get {
return _SessionState;
}
set {
_SessionState = value;
}
}
}

#endregion

#region SAMLSPServerSessionStateSaveEventArgs
/// <summary>
/// The counterpart of the retrieve args, but SessionState has no setter here. The handler receives
/// the state and cannot replace it.
/// </summary>
public class SAMLSPServerSessionStateSaveEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _SessionState;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String SessionState { get {
return _SessionState;
}
}
}

#endregion

#region SAMLSPServerSignatureFoundEventArgs
/// <summary>
/// Identifies a signature by scope, signer, target, algorithms, and the certificate references
/// IssuerRDN, SerialNumber and SubjectKeyID. CertFound is read-only, and Validate is the only
/// member a handler can set.
/// </summary>
public class SAMLSPServerSignatureFoundEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal int _Scope;
internal string _Signer;
internal string _TargetID;
internal string _TargetType;
internal string _IssuerRDN;
internal byte[] _SerialNumber;
internal byte[] _SubjectKeyID;
internal string _SigMethod;
internal string _DigestMethod;
internal bool _CertFound;
internal bool _Validate;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public int Scope { get {
return _Scope;
}
}
public String Signer { get {
return _Signer;
}
}
public String TargetID { get {
return _TargetID;
}
}
public String TargetType { get {
return _TargetType;
}
}
public String IssuerRDN { get {
return _IssuerRDN;
}
}
/// <summary>
/// The getter returns the stored array reference, not a copy. A handler that changes its elements
/// therefore changes the contents of _SerialNumber itself. SubjectKeyID behaves the same way.
/// </summary>
public byte[] SerialNumber { get {
return _SerialNumber;
}
}
public byte[] SubjectKeyID { get {
return _SubjectKeyID;
}
}
public String SigMethod { get {
return _SigMethod;
}
}
public String DigestMethod { get {
return _DigestMethod;
}
}
public bool CertFound { get {
return _CertFound;
}
}
public bool Validate { get {
return _Validate;
}
set {
_Validate = value;
}
}
}

#endregion

#region SAMLSPServerSignatureValidatedEventArgs
/// <summary>
/// Carries the same identifying members as SignatureFound. In place of CertFound and Validate it
/// has an int ValidationResult, which a handler may overwrite.
/// </summary>
public class SAMLSPServerSignatureValidatedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal int _Scope;
internal string _Signer;
internal string _TargetID;
internal string _TargetType;
internal string _IssuerRDN;
internal byte[] _SerialNumber;
internal byte[] _SubjectKeyID;
internal string _SigMethod;
internal string _DigestMethod;
internal int _ValidationResult;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public int Scope { get {
return _Scope;
}
}
public String Signer { get {
return _Signer;
}
}
public String TargetID { get {
return _TargetID;
}
}
public String TargetType { get {
return _TargetType;
}
}
public String IssuerRDN { get {
return _IssuerRDN;
}
}
/// <summary>
/// As in SignatureFound, this returns the stored array, so changes to its elements are visible
/// through _SerialNumber.
/// </summary>
public byte[] SerialNumber { get {
return _SerialNumber;
}
}
public byte[] SubjectKeyID { get {
return _SubjectKeyID;
}
}
public String SigMethod { get {
return _SigMethod;
}
}
public String DigestMethod { get {
return _DigestMethod;
}
}
public int ValidationResult { get {
return _ValidationResult;
}
set {
_ValidationResult = value;
}
}
}

#endregion

#region SAMLSPServerTLSCertValidateEventArgs
/// <summary>
/// Accept is the only writable member. Like any bool field, it is false unless assigned.
/// </summary>
public class SAMLSPServerTLSCertValidateEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal bool _Accept;
public long ConnectionID { get {
return _ConnectionID;
}
}
public bool Accept { get {
return _Accept;
}
set {
_Accept = value;
}
}
}

#endregion

#region SAMLSPServerTLSEstablishedEventArgs
/// <summary>
/// Carries nothing but the connection ID, read-only.
/// </summary>
public class SAMLSPServerTLSEstablishedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
public long ConnectionID { get {
return _ConnectionID;
}
}
}

#endregion

#region SAMLSPServerTLSHandshakeEventArgs
/// <summary>
/// Exposes the read-only ServerName and an Abort flag that a handler can set. Abort is false unless
/// assigned.
/// </summary>
public class SAMLSPServerTLSHandshakeEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _ServerName;
internal bool _Abort;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String ServerName { get {
return _ServerName;
}
}
public bool Abort { get {
return _Abort;
}
set {
_Abort = value;
}
}
}

#endregion

#region SAMLSPServerTLSPSKEventArgs
/// <summary>
/// Identity is read-only. PSK and Ciphersuite are both plain strings that a handler can write.
/// </summary>
public class SAMLSPServerTLSPSKEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _Identity;
internal string _PSK;
internal string _Ciphersuite;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String Identity { get {
return _Identity;
}
}
public String PSK { get {
return _PSK;
}
set {
_PSK = value;
}
}
public String Ciphersuite { get {
return _Ciphersuite;
}
set {
_Ciphersuite = value;
}
}
}

#endregion

#region SAMLSPServerTLSShutdownEventArgs
/// <summary>
/// Holds only the connection ID, the same shape as TLSEstablished.
/// </summary>
public class SAMLSPServerTLSShutdownEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
public long ConnectionID { get {
return _ConnectionID;
}
}
}

#endregion

#region SAMLSPServerUserAuthCompletedEventArgs
/// <summary>
/// Entirely read-only. ValidFrom and ValidTo are held as strings, so a reader who wants to compare
/// times has to parse them first.
/// </summary>
public class SAMLSPServerUserAuthCompletedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _AssertionBody;
internal string _Auth;
internal string _NameID;
internal string _NameIDFormat;
internal string _SessionIndex;
internal string _ValidFrom;
internal string _ValidTo;
internal string _RelayState;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String AssertionBody { get {
return _AssertionBody;
}
}
public String Auth { get {
return _Auth;
}
}
public String NameID { get {
return _NameID;
}
}
public String NameIDFormat { get {
return _NameIDFormat;
}
}
public String SessionIndex { get {
return _SessionIndex;
}
}
public String ValidFrom { get {
return _ValidFrom;
}
}
public String ValidTo { get {
return _ValidTo;
}
}
public String RelayState { get {
return _RelayState;
}
}
}

#endregion

#region SAMLSPServerUserAuthFailedEventArgs
/// <summary>
/// Holds only connection, session and RelayState values, all read-only.
/// </summary>
public class SAMLSPServerUserAuthFailedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _RelayState;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String RelayState { get {
return _RelayState;
}
}
}

#endregion

#region SAMLSPServerUserAuthStartEventArgs
/// <summary>
/// IdPServiceIndex is a read-only int. RelayState is the one value a handler can replace.
/// </summary>
public class SAMLSPServerUserAuthStartEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal int _IdPServiceIndex;
internal string _RelayState;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public int IdPServiceIndex { get {
return _IdPServiceIndex;
}
}
public String RelayState { get {
return _RelayState;
}
set {
_RelayState = value;
}
}
}

#endregion

#region SAMLSPServerUserLogoutCompletedEventArgs
/// <summary>
/// Reports NameID, SessionIndex and RelayState for a finished logout. None of them can be changed
/// by a handler.
/// </summary>
public class SAMLSPServerUserLogoutCompletedEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal string _NameID;
internal string _SessionIndex;
internal string _RelayState;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public String NameID { get {
return _NameID;
}
}
public String SessionIndex { get {
return _SessionIndex;
}
}
public String RelayState { get {
return _RelayState;
}
}
}

#endregion

#region SAMLSPServerUserLogoutStartEventArgs
/// <summary>
/// Secondary and IdPServiceIndex are read-only, and RelayState is again the only settable member.
/// Secondary defaults to false when not assigned.
/// </summary>
public class SAMLSPServerUserLogoutStartEventArgs : System.EventArgs {
internal string Charset;
internal long _ConnectionID;
internal string _SessionID;
internal int _IdPServiceIndex;
internal string _NameID;
internal string _SessionIndex;
internal bool _Secondary;
internal string _RelayState;
public long ConnectionID { get {
return _ConnectionID;
}
}
public String SessionID { get {
return _SessionID;
}
}
public int IdPServiceIndex { get {
return _IdPServiceIndex;
}
}
public String NameID { get {
return _NameID;
}
}
public String SessionIndex { get {
return _SessionIndex;
}
}
public bool Secondary { get {
return _Secondary;
}
}
public String RelayState { get {
return _RelayState;
}
set {
_RelayState = value;
}
}
}

#endregion

#region SAMLSPServerAsyncCompletedEventArgs
/// <summary>
/// The only class here with neither a Charset field nor a ConnectionID. It reports an int ErrorCode
/// and a Description string, both read-only.
/// </summary>
public class SAMLSPServerAsyncCompletedEventArgs : System.EventArgs {
internal int _ErrorCode;
internal string _Description;
public int ErrorCode { get {
return _ErrorCode;
}
}
public String Description { get {
return _Description;
}
}
}

#endregion

}
