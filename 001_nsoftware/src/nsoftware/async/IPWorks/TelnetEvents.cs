/*
 * Defines the event-argument classes raised by a Telnet component. Each class holds values in
 * internal fields that the raiser fills in before raising, exposes them through getters, and
 * passes the cancellation token to the AsyncEventArgs base. Byte-array payloads have string
 * counterparts that are decoded on every read using the Charset field, so Charset must be set
 * before those properties are read. Accept is the only value a handler can change.
 */
using System.Threading;
using nsoftware.@async.IPWorks;
namespace nsoftware.@async.IPWorks {

#region TelnetCommandEventArgs


public class TelnetCommandEventArgs : AsyncEventArgs {
  /// <summary>
  /// Internal, so only code in this assembly can set the character set used by the decoding
  /// properties.
  /// </summary>
  internal string Charset;

  internal int _CommandCode;

public int CommandCode { get { return _CommandCode; } }public TelnetCommandEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetConnectedEventArgs


public class TelnetConnectedEventArgs : AsyncEventArgs {
  internal string Charset;

  internal int _StatusCode;
  internal string _Description;

public int StatusCode { get { return _StatusCode; } }
/// <summary>
/// Both values are whatever the raiser stored; left unset they read as 0 and null.
/// </summary>
public string Description { get { return _Description; } }public TelnetConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetConnectionStatusEventArgs


public class TelnetConnectionStatusEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionEvent;
  internal int _StatusCode;
  internal string _Description;

public string ConnectionEvent { get { return _ConnectionEvent; } }
public int StatusCode { get { return _StatusCode; } }
public string Description { get { return _Description; } }public TelnetConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetDataInEventArgs


public class TelnetDataInEventArgs : AsyncEventArgs {
  internal string Charset;

  internal byte[] _TextB;

  public byte[] TextB { get { return _TextB; } }

  /// <summary>
  /// Decoded afresh on every access from TextB with Charset; TextB keeps the raw bytes, which is
  /// the form to use when the data is not text in that charset.
  /// </summary>
  public string Text { get { return Common.TextCodec.DecodeText(TextB, this.Charset); } }

public TelnetDataInEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetDisconnectedEventArgs


public class TelnetDisconnectedEventArgs : AsyncEventArgs {
  internal string Charset;

  internal int _StatusCode;
  internal string _Description;

public int StatusCode { get { return _StatusCode; } }
public string Description { get { return _Description; } }public TelnetDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetDoEventArgs


/// <summary>
/// TelnetDoEventArgs, TelnetDontEventArgs, TelnetWillEventArgs and TelnetWontEventArgs share this
/// shape: a single read-only OptionCode.
/// </summary>
public class TelnetDoEventArgs : AsyncEventArgs {
  internal string Charset;

  internal int _OptionCode;

public int OptionCode { get { return _OptionCode; } }public TelnetDoEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetDontEventArgs


public class TelnetDontEventArgs : AsyncEventArgs {
  internal string Charset;

  internal int _OptionCode;

public int OptionCode { get { return _OptionCode; } }public TelnetDontEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetErrorEventArgs


public class TelnetErrorEventArgs : AsyncEventArgs {
  internal string Charset;

  internal int _ErrorCode;
  internal string _Description;

/// <summary>
/// ErrorCode and Description are read-only to handlers and default to 0 and null if the raiser sets
/// nothing.
/// </summary>
public int ErrorCode { get { return _ErrorCode; } }
public string Description { get { return _Description; } }public TelnetErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetReadyToSendEventArgs


public class TelnetReadyToSendEventArgs : AsyncEventArgs {
  internal string Charset;
/// <summary>
/// Carries no data beyond Charset and the base cancellation token.
/// </summary>
public TelnetReadyToSendEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetSSLServerAuthenticationEventArgs


public class TelnetSSLServerAuthenticationEventArgs : AsyncEventArgs {
  internal string Charset;

  internal byte[] _CertEncodedB;
  internal string _CertSubject;
  internal string _CertIssuer;
  internal string _Status;
  internal bool _Accept;

  public byte[] CertEncodedB { get { return _CertEncodedB; } }

  /// <summary>
  /// Decoded with Charset from the same bytes CertEncodedB returns, again on every read.
  /// </summary>
  public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, this.Charset); } }

public string CertSubject { get { return _CertSubject; } }
public string CertIssuer { get { return _CertIssuer; } }
public string Status { get { return _Status; } }
/// <summary>
/// Accept starts as the value the raiser stored in _Accept, or false if none was stored.
/// </summary>
public bool Accept { get { return _Accept; } set { _Accept = value; } }public TelnetSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetSSLStatusEventArgs


public class TelnetSSLStatusEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _Message;
public string Message { get { return _Message; } }public TelnetSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetSubOptionEventArgs


public class TelnetSubOptionEventArgs : AsyncEventArgs {
  internal string Charset;

  internal byte[] _SubOptionB;

  public byte[] SubOptionB { get { return _SubOptionB; } }

  /// <summary>
  /// Decoded from SubOptionB with Charset on each access; the byte form keeps values that may not
  /// map to characters.
  /// </summary>
  public string SubOption { get { return Common.TextCodec.DecodeText(SubOptionB, this.Charset); } }

public TelnetSubOptionEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetWillEventArgs


public class TelnetWillEventArgs : AsyncEventArgs {
  internal string Charset;

  internal int _OptionCode;

/// <summary>
/// The option code is copied in by the raiser and cannot be changed by a handler.
/// </summary>
public int OptionCode { get { return _OptionCode; } }public TelnetWillEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion

#region TelnetWontEventArgs


public class TelnetWontEventArgs : AsyncEventArgs {
  internal string Charset;

  internal int _OptionCode;

public int OptionCode { get { return _OptionCode; } }public TelnetWontEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}
}
#endregion
}
