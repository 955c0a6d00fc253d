namespace nsoftware.InEDI {
  /// <summary>
  ///   The argument to the AckIn event.
  /// </summary>
  public class MllpclientAckInEventArgs : System.EventArgs {
    /// <summary>
    /// Charset is used by the string accessors in these classes that decode byte fields; null
    /// leaves the choice to the decoder.
    /// </summary>
    internal string Charset = null;
    internal bool _Accepted = default(bool);

    /// <summary>
    /// Read-only for handlers; only internal code sets _Accepted.
    /// </summary>
    public bool Accepted {
      get { return _Accepted; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientAckInEventArgs.
    /// </summary>
    public MllpclientAckInEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the AckOut event.
  /// </summary>
  public class MllpclientAckOutEventArgs : System.EventArgs {
    internal string Charset = null;
    internal bool _Accept = default(bool);

    /// <summary>
    /// Writable so the handler can choose the outcome; the client reads _Accept after the event
    /// returns.
    /// </summary>
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientAckOutEventArgs.
    /// </summary>
    public MllpclientAckOutEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the Connected event.
  /// </summary>
  public class MllpclientConnectedEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _StatusCode = default(int);
    internal string _Description = default(string);

    public int StatusCode {
      get { return _StatusCode; }
    }
    public string Description {
      get { return _Description; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientConnectedEventArgs.
    /// </summary>
    public MllpclientConnectedEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the ConnectionStatus event.
  /// </summary>
  public class MllpclientConnectionStatusEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _ConnectionEvent = default(string);
    internal int _StatusCode = default(int);
    internal string _Description = default(string);

    /// <summary>
    /// Read-only text naming the connection step being reported, paired with a status code and
    /// description.
    /// </summary>
    public string ConnectionEvent {
      get { return _ConnectionEvent; }
    }
    public int StatusCode {
      get { return _StatusCode; }
    }
    public string Description {
      get { return _Description; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientConnectionStatusEventArgs.
    /// </summary>
    public MllpclientConnectionStatusEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the Disconnected event.
  /// </summary>
  public class MllpclientDisconnectedEventArgs : System.EventArgs {
    internal string Charset = null;
    internal int _StatusCode = default(int);
    internal string _Description = default(string);

    public int StatusCode {
      get { return _StatusCode; }
    }
    public string Description {
      get { return _Description; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientDisconnectedEventArgs.
    /// </summary>
    public MllpclientDisconnectedEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the EndTransfer event.
  /// </summary>
  public class MllpclientEndTransferEventArgs : System.EventArgs {
    internal string Charset = null;

    /// <summary>
    ///   Creates a new instance of MllpclientEndTransferEventArgs.
    /// </summary>
    public MllpclientEndTransferEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the Error event.
  /// </summary>
  public class MllpclientErrorEventArgs : System.EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Read-only for handlers; the code and description are filled in internally before the event
    /// is raised.
    /// </summary>
    internal int _ErrorCode = default(int);
    internal string _Description = default(string);

    public int ErrorCode {
      get { return _ErrorCode; }
    }
    public string Description {
      get { return _Description; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientErrorEventArgs.
    /// </summary>
    public MllpclientErrorEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the Log event.
  /// </summary>
  public class MllpclientLogEventArgs : System.EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Read-only level of the entry; Message and LogType describe it.
    /// </summary>
    internal int _LogLevel = default(int);
    internal string _Message = default(string);
    internal string _LogType = default(string);

    public int LogLevel {
      get { return _LogLevel; }
    }
    public string Message {
      get { return _Message; }
    }
    public string LogType {
      get { return _LogType; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientLogEventArgs.
    /// </summary>
    public MllpclientLogEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the SSLServerAuthentication event.
  /// </summary>
  public class MllpclientSSLServerAuthenticationEventArgs : System.EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Raw certificate bytes; CertEncoded decodes the same array as text on every read.
    /// </summary>
    internal byte[] _CertEncodedB = default(byte[]);
    internal string _CertSubject = default(string);
    internal string _CertIssuer = default(string);
    internal string _Status = default(string);
    internal bool _Accept = default(bool);

    public byte[] CertEncodedB {
      get { return _CertEncodedB; }
    }
    public string CertEncoded {
      // Decoded on every access from CertEncodedB using Charset, so it always matches the bytes.
      get { return ibe160C.Kb.U(CertEncodedB, Charset); }
    }
    public string CertSubject {
      get { return _CertSubject; }
    }
    public string CertIssuer {
      get { return _CertIssuer; }
    }
    public string Status {
      get { return _Status; }
    }
    /// <summary>
    /// Set by the handler to accept or reject the server certificate; the initial value is false.
    /// </summary>
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientSSLServerAuthenticationEventArgs.
    /// </summary>
    public MllpclientSSLServerAuthenticationEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the SSLStatus event.
  /// </summary>
  public class MllpclientSSLStatusEventArgs : System.EventArgs {
    internal string Charset = null;
    internal string _Message = default(string);

    public string Message {
      get { return _Message; }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientSSLStatusEventArgs.
    /// </summary>
    public MllpclientSSLStatusEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the StartTransfer event.
  /// </summary>
  public class MllpclientStartTransferEventArgs : System.EventArgs {
    internal string Charset = null;

    /// <summary>
    ///   Creates a new instance of MllpclientStartTransferEventArgs.
    /// </summary>
    public MllpclientStartTransferEventArgs() : base() {}
  }

  /// <summary>
  ///   The argument to the Transfer event.
  /// </summary>
  public class MllpclientTransferEventArgs : System.EventArgs {
    internal string Charset = null;
    /// <summary>
    /// A long count, so totals above int.MaxValue bytes do not overflow.
    /// </summary>
    internal long _BytesTransferred = default(long);
    internal byte[] _DataB = default(byte[]);

    public long BytesTransferred {
      get { return _BytesTransferred; }
    }
    /// <summary>
    /// Raw bytes for this transfer; Data gives the same bytes decoded as text.
    /// </summary>
    public byte[] DataB {
      get { return _DataB; }
    }
    public string Data {
      // Decoded on each read from DataB with Charset; use DataB when binary content must not go
      // through text decoding.
      get { return ibe160C.Kb.U(DataB, Charset); }
    }

    /// <summary>
    ///   Creates a new instance of MllpclientTransferEventArgs.
    /// </summary>
    public MllpclientTransferEventArgs() : base() {}
  }
}
