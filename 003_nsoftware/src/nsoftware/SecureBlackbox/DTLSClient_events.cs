/*
 * Event-data classes for a DTLS client, one per event, each exposing read-only properties backed
 * by internal fields that code in the same assembly fills before the event is raised. All but the
 * async-completion class also carry an internal Charset field. A few properties have setters so
 * that a handler can answer back: SignedData for an external signature, Accept for certificate
 * validation, and Abort for the handshake and established events. A handler reads the other values
 * and writes only these outputs.
 */
using System;
using Core;

namespace nsoftware.SecureBlackbox {
  public class DTLSClientErrorEventArgs : EventArgs {
    internal string Charset;

    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    internal int _ErrorCode;

    public bool Fatal {
      get {
        return _Fatal;
      }
    }
    internal bool _Fatal;

    public bool Remote {
      get {
        return _Remote;
      }
    }
    internal bool _Remote;

    public string Description {
      get {
        return _Description;
      }
    }
    internal string _Description;

    public DTLSClientErrorEventArgs() {}
  }

  public class DTLSClientExternalSignEventArgs : EventArgs {
    internal string Charset;

    public string OperationId {
      get {
        return _OperationId;
      }
    }
    internal string _OperationId;

    public string HashAlgorithm {
      get {
        return _HashAlgorithm;
      }
    }
    internal string _HashAlgorithm;

    public string Pars {
      get {
        return _Pars;
      }
    }
    internal string _Pars;

    public string Data {
      get {
        return _Data;
      }
    }
    internal string _Data;

    /// <summary>
    /// The only writable member of the external-sign arguments; its field has no initializer, so it
    /// stays null unless something assigns it.
    /// </summary>
    public string SignedData {
      get {
        return _SignedData;
      }
      set {
        _SignedData = value;
      }
    }
    internal string _SignedData;

    public DTLSClientExternalSignEventArgs() {}
  }

  public class DTLSClientNotificationEventArgs : EventArgs {
    internal string Charset;

    public string EventID {
      get {
        return _EventID;
      }
    }
    internal string _EventID;

    public string EventParam {
      get {
        return _EventParam;
      }
    }
    internal string _EventParam;

    public DTLSClientNotificationEventArgs() {}
  }

  public class DTLSClientTLSCertNeededEventArgs : EventArgs {
    internal string Charset;

    public string Host {
      get {
        return _Host;
      }
    }
    internal string _Host;

    public string CANames {
      get {
        return _CANames;
      }
    }
    internal string _CANames;

    public DTLSClientTLSCertNeededEventArgs() {}
  }

  public class DTLSClientTLSCertValidateEventArgs : EventArgs {
    internal string Charset;

    public string ServerHost {
      get {
        return _ServerHost;
      }
    }
    internal string _ServerHost;

    public string ServerIP {
      get {
        return _ServerIP;
      }
    }
    internal string _ServerIP;

    /// <summary>
    /// Writable so a handler can report its decision on the server certificate; the field has no
    /// initializer, so it reads false until set.
    /// </summary>
    public bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }
    internal bool _Accept;

    public DTLSClientTLSCertValidateEventArgs() {}
  }

  public class DTLSClientTLSEstablishedEventArgs : EventArgs {
    internal string Charset;

    public string Host {
      get {
        return _Host;
      }
    }
    internal string _Host;

    public string Version {
      get {
        return _Version;
      }
    }
    internal string _Version;

    public string Ciphersuite {
      get {
        return _Ciphersuite;
      }
    }
    internal string _Ciphersuite;

    /// <summary>
    /// The getter returns the stored array itself rather than a copy, so a handler that changes its
    /// bytes changes what _ConnectionId holds.
    /// </summary>
    public byte[] ConnectionId {
      get {
        return _ConnectionId;
      }
    }
    internal byte[] _ConnectionId;

    /// <summary>
    /// Settable by the handler; like the other flags here, it starts false because the field has no
    /// initializer.
    /// </summary>
    public bool Abort {
      get {
        return _Abort;
      }
      set {
        _Abort = value;
      }
    }
    internal bool _Abort;

    public DTLSClientTLSEstablishedEventArgs() {}
  }

  public class DTLSClientTLSHandshakeEventArgs : EventArgs {
    internal string Charset;

    public string Host {
      get {
        return _Host;
      }
    }
    internal string _Host;

    /// <summary>
    /// Another handler-writable flag; unlike the established arguments, this class carries only the
    /// host alongside it.
    /// </summary>
    public bool Abort {
      get {
        return _Abort;
      }
      set {
        _Abort = value;
      }
    }
    internal bool _Abort;

    public DTLSClientTLSHandshakeEventArgs() {}
  }

  public class DTLSClientTLSPSKEventArgs : EventArgs {
    internal string Charset;

    public string Host {
      get {
        return _Host;
      }
    }
    internal string _Host;

    public string Hint {
      get {
        return _Hint;
      }
    }
    internal string _Hint;

    public DTLSClientTLSPSKEventArgs() {}
  }

  public class DTLSClientTLSShutdownEventArgs : EventArgs {
    internal string Charset;

    public string Host {
      get {
        return _Host;
      }
    }
    internal string _Host;

    public DTLSClientTLSShutdownEventArgs() {}
  }

  /// <summary>
  /// Unlike the other classes here, it has no Charset field and holds only an error code and a
  /// description.
  /// </summary>
  public class DTLSClientAsyncCompletedEventArgs : EventArgs {
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    internal int _ErrorCode;
    public string Description {
      get {
        return _Description;
      }
    }
    internal string _Description;
    public DTLSClientAsyncCompletedEventArgs() {}
  }
}
