/*
 * Event argument types raised by an asynchronous SOAP component, each passing a cancellation token
 * to its AsyncEventArgs base. Code in the same assembly fills the internal underscore fields and
 * Charset before raising an event, and handlers read them through get-only properties. Only
 * SOAPRedirectEventArgs and SOAPSSLServerAuthenticationEventArgs expose a settable Accept, which
 * is a handler's way to write a value back into the args object.
 */
using System.Threading;

namespace nsoftware.async.IPWorks {
public class SOAPConnectedEventArgs : AsyncEventArgs {
  /// <summary>
  /// Each args type carries Charset, but in this file only CertEncoded reads it.
  /// </summary>
  internal string Charset;
  internal int _StatusCode;
  internal string _Description;
  /// <summary>
  /// Every constructor in this file only forwards the token, so the other fields stay at their
  /// defaults (null, 0 or false) until the raising code assigns them.
  /// </summary>
  public SOAPConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  /// <summary>
  /// Handlers see read-only properties, and the backing fields can be written only from inside the
  /// assembly.
  /// </summary>
  public int StatusCode { get { return _StatusCode; } }
  public string Description { get { return _Description; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPConnectionStatusEventArgs : AsyncEventArgs {
  internal string Charset;
  internal string _ConnectionEvent;
  /// <summary>
  /// StatusCode is a plain int, so any numeric code the raiser stores is passed through unchecked.
  /// </summary>
  internal int _StatusCode;
  internal string _Description;
  public SOAPConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public string ConnectionEvent { get { return _ConnectionEvent; } }
  public int StatusCode { get { return _StatusCode; } }
  public string Description { get { return _Description; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPDisconnectedEventArgs : AsyncEventArgs {
  internal string Charset;
  internal int _StatusCode;
  internal string _Description;
  public SOAPDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public int StatusCode { get { return _StatusCode; } }
  public string Description { get { return _Description; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPEndTransferEventArgs : AsyncEventArgs {
  internal string Charset;
  /// <summary>
  /// Direction is a raw int rather than an enum, so handlers compare it against numeric codes.
  /// </summary>
  internal int _Direction;
  public SOAPEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public int Direction { get { return _Direction; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPErrorEventArgs : AsyncEventArgs {
  internal string Charset;
  internal int _ErrorCode;
  internal string _Description;
  public SOAPErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public int ErrorCode { get { return _ErrorCode; } }
  public string Description { get { return _Description; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPHeaderEventArgs : AsyncEventArgs {
  internal string Charset;
  internal string _Field;
  internal string _Value;
  public SOAPHeaderEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public string Field { get { return _Field; } }
  public string Value { get { return _Value; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPLogEventArgs : AsyncEventArgs {
  internal string Charset;
  internal int _LogLevel;
  internal string _Message;
  /// <summary>
  /// LogType is a free-form string next to the numeric LogLevel, and nothing here restricts either
  /// value.
  /// </summary>
  internal string _LogType;
  public SOAPLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public int LogLevel { get { return _LogLevel; } }
  public string Message { get { return _Message; } }
  public string LogType { get { return _LogType; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPRedirectEventArgs : AsyncEventArgs {
  internal string Charset;
  internal string _Location;
  /// <summary>
  /// If the raising code never sets it, _Accept starts as false.
  /// </summary>
  internal bool _Accept;
  public SOAPRedirectEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public string Location { get { return _Location; } }
  /// <summary>
  /// This setter stores whatever a handler assigns without validation, and a later handler can
  /// overwrite an earlier handler's choice.
  /// </summary>
  public bool Accept { 
    get {
      return _Accept;
    } 
    set {
      _Accept = value;
    }
  }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPSetCookieEventArgs : AsyncEventArgs {
  internal string Charset;
  internal string _Name;
  internal string _Value;
  /// <summary>
  /// Expires is kept as text, and no date parsing happens in this type.
  /// </summary>
  internal string _Expires;
  internal string _Domain;
  internal string _Path;
  /// <summary>
  /// Secure is a bool flag for the cookie, read-only to handlers like the other cookie fields.
  /// </summary>
  internal bool _Secure;
  public SOAPSetCookieEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public string Name { get { return _Name; } }
  public string Value { get { return _Value; } }
  public string Expires { get { return _Expires; } }
  public string Domain { get { return _Domain; } }
  public string Path { get { return _Path; } }
  public bool Secure { get { return _Secure; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPSSLServerAuthenticationEventArgs : AsyncEventArgs {
  internal string Charset;
  /// <summary>
  /// Holds the server certificate as raw bytes, and CertEncoded derives its text form from this
  /// array.
  /// </summary>
  internal byte[] _CertEncodedB;
  internal string _CertSubject;
  internal string _CertIssuer;
  internal string _Status;
  internal bool _Accept;
  public SOAPSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public byte[] CertEncodedB { get { return _CertEncodedB; } }
  /// <summary>
  /// Decodes CertEncodedB anew on every read, using the Charset the raiser stored, and does not
  /// cache the string. The text therefore depends on Charset being set before handlers run.
  /// </summary>
  public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); } }
  public string CertSubject { get { return _CertSubject; } }
  public string CertIssuer { get { return _CertIssuer; } }
  public string Status { get { return _Status; } }
  /// <summary>
  /// Works the same way as the redirect Accept: a handler's assignment goes straight into _Accept.
  /// </summary>
  public bool Accept { 
    get {
      return _Accept;
    } 
    set {
      _Accept = value;
    }
  }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPSSLStatusEventArgs : AsyncEventArgs {
  internal string Charset;
  internal string _Message;
  public SOAPSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public string Message { get { return _Message; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPStartTransferEventArgs : AsyncEventArgs {
  internal string Charset;
  internal int _Direction;
  public SOAPStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  /// <summary>
  /// Start and end transfer args both carry only Direction, so a handler can pair them by that
  /// code.
  /// </summary>
  public int Direction { get { return _Direction; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPStatusEventArgs : AsyncEventArgs {
  internal string Charset;
  internal string _HTTPVersion;
  internal int _StatusCode;
  internal string _Description;
  public SOAPStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public string HTTPVersion { get { return _HTTPVersion; } }
  public int StatusCode { get { return _StatusCode; } }
  public string Description { get { return _Description; } }
}
}
namespace nsoftware.async.IPWorks {
public class SOAPTransferEventArgs : AsyncEventArgs {
  internal string Charset;
  internal int _Direction;
  /// <summary>
  /// A long holds counts beyond the int maximum of 2,147,483,647, for example 3,000,000,000 bytes,
  /// while PercentDone stays an int.
  /// </summary>
  internal long _BytesTransferred;
  internal int _PercentDone;
  public SOAPTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
  public int Direction { get { return _Direction; } }
  public long BytesTransferred { get { return _BytesTransferred; } }
  public int PercentDone { get { return _PercentDone; } }
}
}
