/*
 * Argument objects for the TLS server events. The library fills the internal fields, and handlers
 * read them through get-only properties. A few properties, such as Accept, Abort, SignedData, PSK
 * and Ciphersuite, also have setters so a handler can return a decision or value to the raiser.
 * Most classes carry the ConnectionID of the client connection involved; the notification, accept,
 * intercept and async-completed arguments do not.
 */
using System;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Carries an operation id, a string id and an arbitrary object; unlike the other classes, it
  /// exposes Charset publicly with a setter.
  /// </summary>
  public class TLSServerSupercoreInterceptEventArgs : System.EventArgs {
    
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    public int OpId { get { return _opId; } }
    public string Id { get { return _id; } }
    public object Obj { get { return _obj; } }
    public string Charset {
      get {
        return this._charset; 
      }
      set {
        this._charset = value;
      }
    }
    public TLSServerSupercoreInterceptEventArgs() {}
  }

  /// <summary>
  /// Describes an incoming connection by remote address and port; a handler sets Accept to decide
  /// whether the connection is admitted.
  /// </summary>
  public class TLSServerAcceptEventArgs : System.EventArgs {
    internal string Charset;
    internal string _RemoteAddress;
    internal int _RemotePort;
    internal bool _Accept;

    public string RemoteAddress { get { return _RemoteAddress; } }
    public int RemotePort { get { return _RemotePort; } }
    public bool Accept {
      get {
        return this._Accept;
      }
      set {
        this._Accept = value;
      }
    }
    public TLSServerAcceptEventArgs() {}
  }

  public class TLSServerConnectEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _RemoteAddress;
    internal int _RemotePort;

    public long ConnectionID { get { return _ConnectionID; } }
    public string RemoteAddress { get { return _RemoteAddress; } }
    public int RemotePort { get { return _RemotePort; } }
    public TLSServerConnectEventArgs() {}
  }

  /// <summary>
  /// Buffer exposes the internal array directly as the event's data payload.
  /// </summary>
  public class TLSServerDataEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal byte[] _Buffer;

    public long ConnectionID { get { return _ConnectionID; } }
    public byte[] Buffer { get { return _Buffer; } }
    public TLSServerDataEventArgs() {}
  }

  public class TLSServerDisconnectEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;

    public long ConnectionID { get { return _ConnectionID; } }
    public TLSServerDisconnectEventArgs() {}
  }

  /// <summary>
  /// Mirrors the client-side error callback, adding the connection ID and a description.
  /// </summary>
  public class TLSServerErrorEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal int _ErrorCode;
    internal bool _Fatal;
    internal bool _Remote;
    internal string _Description;

    public long ConnectionID { get { return _ConnectionID; } }
    public int ErrorCode { get { return _ErrorCode; } }
    public bool Fatal { get { return _Fatal; } }
    public bool Remote { get { return _Remote; } }
    public string Description { get { return _Description; } }
    public TLSServerErrorEventArgs() {}
  }

  /// <summary>
  /// Exposes the operation, hash algorithm, parameters and data to sign; a handler puts the
  /// signature into SignedData.
  /// </summary>
  public class TLSServerExternalSignEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _OperationId;
    internal string _HashAlgorithm;
    internal string _Pars;
    internal string _Data;
    internal string _SignedData;

    public long ConnectionID { get { return _ConnectionID; } }
    public string OperationId { get { return _OperationId; } }
    public string HashAlgorithm { get { return _HashAlgorithm; } }
    public string Pars { get { return _Pars; } }
    public string Data { get { return _Data; } }
    public string SignedData {
      get {
        return this._SignedData;
      }
      set {
        this._SignedData = value;
      }
    }
    public TLSServerExternalSignEventArgs() {}
  }

  public class TLSServerNotificationEventArgs : System.EventArgs {
    internal string Charset;
    internal string _EventID;
    internal string _EventParam;

    public string EventID { get { return _EventID; } }
    public string EventParam { get { return _EventParam; } }
    public TLSServerNotificationEventArgs() {}
  }

  /// <summary>
  /// A handler sets Accept to give its verdict on the connection's certificate validation.
  /// </summary>
  public class TLSServerTLSCertValidateEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal bool _Accept;

    public long ConnectionID { get { return _ConnectionID; } }
    public bool Accept {
      get {
        return this._Accept;
      }
      set {
        this._Accept = value;
      }
    }
    public TLSServerTLSCertValidateEventArgs() {}
  }

  public class TLSServerTLSEstablishedEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;

    public long ConnectionID { get { return _ConnectionID; } }
    public TLSServerTLSEstablishedEventArgs() {}
  }

  /// <summary>
  /// Raised with the requested server name; a handler sets Abort to stop the handshake.
  /// </summary>
  public class TLSServerTLSHandshakeEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _ServerName;
    internal bool _Abort;

    public long ConnectionID { get { return _ConnectionID; } }
    public string ServerName { get { return _ServerName; } }
    public bool Abort {
      get {
        return this._Abort;
      }
      set {
        this._Abort = value;
      }
    }
    public TLSServerTLSHandshakeEventArgs() {}
  }

  /// <summary>
  /// Gives the client's PSK identity; a handler supplies the key in PSK and may set the
  /// Ciphersuite.
  /// </summary>
  public class TLSServerTLSPSKEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;
    internal string _Identity;
    internal string _PSK;
    internal string _Ciphersuite;

    public long ConnectionID { get { return _ConnectionID; } }
    public string Identity { get { return _Identity; } }
    public string PSK {
      get {
        return this._PSK;
      }
      set {
        this._PSK = value;
      }
    }
    public string Ciphersuite {
      get {
        return this._Ciphersuite;
      }
      set {
        this._Ciphersuite = value;
      }
    }
    public TLSServerTLSPSKEventArgs() {}
  }

  public class TLSServerTLSShutdownEventArgs : System.EventArgs {
    internal string Charset;
    internal long _ConnectionID;

    public long ConnectionID { get { return _ConnectionID; } }
    public TLSServerTLSShutdownEventArgs() {}
  }

  /// <summary>
  /// Holds only an error code and a description, with no connection ID or charset.
  /// </summary>
  public class TLSServerAsyncCompletedEventArgs : System.EventArgs {
    internal int _ErrorCode;
    internal string _Description;

    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
    public TLSServerAsyncCompletedEventArgs() {}
  }

}
