/*
 * Declares the exception type for the LDAP component and the argument classes for its events. Each
 * argument class exposes read-only public properties backed by internal underscore fields, which
 * code in the same assembly fills before raising the event. A few properties are also settable, so
 * a handler can pass a decision back through the same object. Where a byte array has a string
 * twin, the string is produced on every read by passing the bytes and the instance's Charset to
 * FtpClient.TextCodec.i.
 */
namespace nsoftware.@async.GardeLia {
using System;
using System.ComponentModel;
using nsoftware.async.GardeLia;

/// <summary>
///   The exception that is thrown when a component operation fails.
/// </summary>
[SerializableAttribute]
public class GardeLiaLdapException : GardeLiaException {
  /// <summary>Initializes a new instance of the GardeLiaLdapException class.</summary>
  public GardeLiaLdapException() : base() {  }

  /// <summary>Initializes a new instance of the GardeLiaLdapException class with a specified error message.</summary>
  public GardeLiaLdapException(string msg) : base(msg) {}

  /// <summary>Initializes a new instance of the GardeLiaLdapException class with a specified error message and a reference to the exception that is the root cause of the error.</summary>
  public GardeLiaLdapException(string msg, Exception e) : base(msg, e) {}
  /// <summary>Initializes a new instance of the GardeLiaLdapException class from serialized data.</summary>
  protected GardeLiaLdapException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
  /// <summary>
  /// Adds no state of its own, so the serialized data holds only what the base class writes.
  /// </summary>
  [System.Security.SecurityCritical]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
    base.GetObjectData(info, context);
  }

  /// <summary>
  /// Only code in this assembly can call this constructor, so only it can turn an
  /// FtpClient.EngineException into this public exception type.
  /// </summary>
  internal GardeLiaLdapException(FtpClient.EngineException e) : base(e) {}
}

/// <summary>
/// Carries one computer entry per event. The fields keep their defaults (null strings, zero count)
/// unless the raising code assigns them.
/// </summary>
public class LdapComputerListEventArgs : System.EventArgs {
  public string name { get { return _name; } }
  public string operatingSystem { get { return _operatingSystem; } }
  public string lastLogon { get { return _lastLogon; } }
  /// <summary>
  /// The count is an int, while lastLogon is kept as a plain string, so the handler must parse it.
  /// </summary>
  public int logonCount { get { return _logonCount; } }
  public string dn { get { return _dn; } }
  internal string Charset = null;
  internal string _name = null;
  internal string _operatingSystem = null;
  internal string _lastLogon = null;
  internal int _logonCount = 0;
  internal string _dn = null;

}

/// <summary>
/// Holds a numeric status and its text for a completed connection attempt; the status defaults to 0
/// if never set.
/// </summary>
public class LdapConnectedEventArgs : System.EventArgs {
  public int StatusCode { get { return _StatusCode; } }
  public string Description { get { return _Description; } }
  internal string Charset = null;
  internal int _StatusCode = 0;
  internal string _Description = null;

}

/// <summary>
/// Like the connected arguments, plus a ConnectionEvent string that names which stage of the
/// connection is being reported.
/// </summary>
public class LdapConnectionStatusEventArgs : System.EventArgs {
  public string ConnectionEvent { get { return _ConnectionEvent; } }
  public int StatusCode { get { return _StatusCode; } }
  public string Description { get { return _Description; } }
  internal string Charset = null;
  internal string _ConnectionEvent = null;
  internal int _StatusCode = 0;
  internal string _Description = null;

}

/// <summary>
/// Same shape as the connected arguments, reported when the connection ends.
/// </summary>
public class LdapDisconnectedEventArgs : System.EventArgs {
  public int StatusCode { get { return _StatusCode; } }
  public string Description { get { return _Description; } }
  internal string Charset = null;
  internal int _StatusCode = 0;
  internal string _Description = null;

}

/// <summary>
/// Pairs an error code with its description; both keep their defaults if the raising code sets only
/// one.
/// </summary>
public class LdapErrorEventArgs : System.EventArgs {
  public int ErrorCode { get { return _ErrorCode; } }
  public string Description { get { return _Description; } }
  internal string Charset = null;
  internal int _ErrorCode = 0;
  internal string _Description = null;

}

/// <summary>
/// MessageId, DN and the result fields match LdapResultEventArgs; the response value is also kept
/// as raw bytes.
/// </summary>
public class LdapExtendedResponseEventArgs : System.EventArgs {
  public int MessageId { get { return _MessageId; } }
  public string DN { get { return _DN; } }
  public int ResultCode { get { return _ResultCode; } }
  public string ResultDescription { get { return _ResultDescription; } }
  public string ResponseName { get { return _ResponseName; } }
  public byte[] ResponseValueB { get { return _ResponseValueB; } }
  /// <summary>
  /// No decoded value is cached: each read decodes ResponseValueB again, and a Charset that was
  /// never assigned is passed on as null.
  /// </summary>
  public string ResponseValue { get { return FtpClient.TextCodec.i(ResponseValueB, Charset); } }
  internal string Charset = null;
  internal int _MessageId = 0;
  internal string _DN = null;
  internal int _ResultCode = 0;
  internal string _ResultDescription = null;
  internal string _ResponseName = null;
  internal byte[] _ResponseValueB = null;

}

public class LdapGroupListEventArgs : System.EventArgs {
  public string name { get { return _name; } }
  public string description { get { return _description; } }
  public string dn { get { return _dn; } }
  internal string Charset = null;
  internal string _name = null;
  internal string _description = null;
  internal string _dn = null;

}

/// <summary>
/// Direction is a bare int; this class gives no meaning to its values.
/// </summary>
public class LdapPITrailEventArgs : System.EventArgs {
  public int Direction { get { return _Direction; } }
  public string Description { get { return _Description; } }
  public string Message { get { return _Message; } }
  internal string Charset = null;
  internal int _Direction = 0;
  internal string _Description = null;
  internal string _Message = null;

}

/// <summary>
/// Reports the result of an operation, keyed by MessageId; LdapSearchCompleteEventArgs has the same
/// fields.
/// </summary>
public class LdapResultEventArgs : System.EventArgs {
  public int MessageId { get { return _MessageId; } }
  public string DN { get { return _DN; } }
  public int ResultCode { get { return _ResultCode; } }
  public string ResultDescription { get { return _ResultDescription; } }
  internal string Charset = null;
  internal int _MessageId = 0;
  internal string _DN = null;
  internal int _ResultCode = 0;
  internal string _ResultDescription = null;

}

public class LdapSearchCompleteEventArgs : System.EventArgs {
  public int MessageId { get { return _MessageId; } }
  public string DN { get { return _DN; } }
  public int ResultCode { get { return _ResultCode; } }
  public string ResultDescription { get { return _ResultDescription; } }
  internal string Charset = null;
  internal int _MessageId = 0;
  internal string _DN = null;
  internal int _ResultCode = 0;
  internal string _ResultDescription = null;

}

/// <summary>
/// Reports one page of a search, with the same result fields as a completed search.
/// </summary>
public class LdapSearchPageEventArgs : System.EventArgs {
  public int MessageId { get { return _MessageId; } }
  public string DN { get { return _DN; } }
  public int ResultCode { get { return _ResultCode; } }
  public string ResultDescription { get { return _ResultDescription; } }
  /// <summary>
  /// This is the only writable member here. It starts false, so a handler that never touches it
  /// leaves the field reading false.
  /// </summary>
  public bool CancelSearch { get { return _CancelSearch; } set { _CancelSearch = value; } }
  internal string Charset = null;
  internal int _MessageId = 0;
  internal string _DN = null;
  internal int _ResultCode = 0;
  internal string _ResultDescription = null;
  internal bool _CancelSearch = false;

}

/// <summary>
/// Holds only the message id and DN of one search entry.
/// </summary>
public class LdapSearchResultEventArgs : System.EventArgs {
  public int MessageId { get { return _MessageId; } }
  public string DN { get { return _DN; } }
  internal string Charset = null;
  internal int _MessageId = 0;
  internal string _DN = null;

}

/// <summary>
/// Carries a referral as a plain LDAP URL string, tied to its request by MessageId.
/// </summary>
public class LdapSearchResultReferenceEventArgs : System.EventArgs {
  public int MessageId { get { return _MessageId; } }
  public string LdapUrl { get { return _LdapUrl; } }
  internal string Charset = null;
  internal int _MessageId = 0;
  internal string _LdapUrl = null;

}

/// <summary>
/// Describes the server certificate, both as raw bytes and as decoded text, together with its
/// subject, issuer and status.
/// </summary>
public class LdapSSLServerAuthenticationEventArgs : System.EventArgs {
  public byte[] CertEncodedB { get { return _CertEncodedB; } }
  /// <summary>
  /// Decodes CertEncodedB on every read, in the same way ResponseValue does.
  /// </summary>
  public string CertEncoded { get { return FtpClient.TextCodec.i(CertEncodedB, Charset); } }
  public string CertSubject { get { return _CertSubject; } }
  public string CertIssuer { get { return _CertIssuer; } }
  public string Status { get { return _Status; } }
  /// <summary>
  /// The handler's verdict: the field defaults to false unless the raising code sets _Accept before
  /// the event is raised.
  /// </summary>
  public bool Accept { get { return _Accept; } set { _Accept = value; } }
  internal string Charset = null;
  internal byte[] _CertEncodedB = null;
  internal string _CertSubject = null;
  internal string _CertIssuer = null;
  internal string _Status = null;
  internal bool _Accept = false;

}

/// <summary>
/// Holds a single status message string.
/// </summary>
public class LdapSSLStatusEventArgs : System.EventArgs {
  public string Message { get { return _Message; } }
  internal string Charset = null;
  internal string _Message = null;

}

/// <summary>
/// Adds description and memberOf to the fields that a computer entry has; memberOf is a single
/// string.
/// </summary>
public class LdapUserListEventArgs : System.EventArgs {
  public string name { get { return _name; } }
  public string description { get { return _description; } }
  public string lastLogon { get { return _lastLogon; } }
  public string memberOf { get { return _memberOf; } }
  public string dn { get { return _dn; } }
  internal string Charset = null;
  internal string _name = null;
  internal string _description = null;
  internal string _lastLogon = null;
  internal string _memberOf = null;
  internal string _dn = null;

}

}
