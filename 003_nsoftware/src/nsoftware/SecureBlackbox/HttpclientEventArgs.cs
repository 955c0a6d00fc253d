/*
 * Holds the data for HTTP client events, one class per event, each deriving from System.EventArgs
 * and keeping its values in internal fields behind public properties. Getter-only properties can
 * change only through those internal fields, from inside the same assembly. Properties that also
 * have setters (Cancel, NewURL, AllowRedirection, Accept, Abort) can be changed by any code
 * holding the object. Every field starts at null, zero or false, and each empty constructor keeps
 * these defaults.
 */
using System;

namespace nsoftware.SecureBlackbox {


public class HttpclientProgressEventArgs : System.EventArgs {
  public long Total {
    get {
      return _Total;
    }
  }
  public long Current {
    get {
      return _Current;
    }
  }
  /// <summary>
  /// Starts false and stays false until something sets it.
  /// </summary>
  public bool Cancel {
    get {
      return _Cancel;
    }
    set {
      _Cancel = value;
    }
  }

  /// <summary>
  /// Each class has this field; it starts null and no public property exposes it.
  /// </summary>
  internal string Charset = null;
  internal long _Total = 0;
  internal long _Current = 0;
  internal bool _Cancel = false;

  public HttpclientProgressEventArgs() {
    
  }
}


public class HttpclientRedirectionEventArgs : System.EventArgs {
  public string OldURL {
    get {
      return _OldURL;
    }
  }
  /// <summary>
  /// Unlike OldURL this has a setter, so the value read back may differ from what was first stored
  /// in _NewURL.
  /// </summary>
  public string NewURL {
    get {
      return _NewURL;
    }
    set {
      _NewURL = value;
    }
  }
  /// <summary>
  /// Defaults to false, so the flag reads false unless something sets it to true.
  /// </summary>
  public bool AllowRedirection {
    get {
      return _AllowRedirection;
    }
    set {
      _AllowRedirection = value;
    }
  }

  internal string Charset = null;
  internal string _OldURL = null;
  internal string _NewURL = null;
  internal bool _AllowRedirection = false;

  public HttpclientRedirectionEventArgs() {
    
  }
}


public class HttpclientTLSCertNeededEventArgs : System.EventArgs {
  public string Host {
    get {
      return _Host;
    }
  }
  public string CANames {
    get {
      return _CANames;
    }
  }

  internal string Charset = null;
  internal string _Host = null;
  internal string _CANames = null;

  public HttpclientTLSCertNeededEventArgs() {
    
  }
}


public class HttpclientTLSCertValidateEventArgs : System.EventArgs {
  public string ServerHost {
    get {
      return _ServerHost;
    }
  }
  public string ServerIP {
    get {
      return _ServerIP;
    }
  }
  /// <summary>
  /// Starts false, so a handler that never assigns it leaves Accept false.
  /// </summary>
  public bool Accept {
    get {
      return _Accept;
    }
    set {
      _Accept = value;
    }
  }

  internal string Charset = null;
  internal string _ServerHost = null;
  internal string _ServerIP = null;
  internal bool _Accept = false;

  public HttpclientTLSCertValidateEventArgs() {
    
  }
}


public class HttpclientTLSEstablishedEventArgs : System.EventArgs {
  public string Host {
    get {
      return _Host;
    }
  }
  public string Version {
    get {
      return _Version;
    }
  }
  public string Ciphersuite {
    get {
      return _Ciphersuite;
    }
  }
  /// <summary>
  /// Returns the stored array itself rather than a copy, so element changes made through it show in
  /// _ConnectionId; null until assigned.
  /// </summary>
  public byte[] ConnectionId {
    get {
      return _ConnectionId;
    }
  }
  public bool Abort {
    get {
      return _Abort;
    }
    set {
      _Abort = value;
    }
  }

  internal string Charset = null;
  internal string _Host = null;
  internal string _Version = null;
  internal string _Ciphersuite = null;
  internal byte[] _ConnectionId = null;
  internal bool _Abort = false;

  public HttpclientTLSEstablishedEventArgs() {
    
  }
}


public class HttpclientTLSHandshakeEventArgs : System.EventArgs {
  public string Host {
    get {
      return _Host;
    }
  }
  /// <summary>
  /// Defaults to false, as in the established-connection arguments.
  /// </summary>
  public bool Abort {
    get {
      return _Abort;
    }
    set {
      _Abort = value;
    }
  }

  internal string Charset = null;
  internal string _Host = null;
  internal bool _Abort = false;

  public HttpclientTLSHandshakeEventArgs() {
    
  }
}


public class HttpclientTLSPSKEventArgs : System.EventArgs {
  public string Host {
    get {
      return _Host;
    }
  }
  public string Hint {
    get {
      return _Hint;
    }
  }

  internal string Charset = null;
  internal string _Host = null;
  internal string _Hint = null;

  public HttpclientTLSPSKEventArgs() {
    
  }
}


public class HttpclientTLSShutdownEventArgs : System.EventArgs {
  public string Host {
    get {
      return _Host;
    }
  }

  internal string Charset = null;
  internal string _Host = null;

  public HttpclientTLSShutdownEventArgs() {
    
  }
}

}
