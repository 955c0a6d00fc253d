/*
 * Defines the exception type for the CAdES signer and the argument classes for its events. Each
 * argument class keeps its values in internal fields, which only code in this assembly can fill,
 * and exposes them through getters. A few properties also have setters: Charset on the intercept
 * arguments, Action, SignedData, TimestampResponse, SuppressDefault, Accept and Abort. These are
 * the only values an event handler can change. Every field starts at null, 0 or false until
 * assembly code assigns it.
 */
using nsoftware.async;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Net.Sockets;
using System.Windows.Forms;

using nsoftware.SecureBlackbox;
using sbx220w;
using System.Runtime.Serialization;
namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Exception raised for signer failures; the protected constructor taking SerializationInfo lets
  /// the runtime rebuild it when a serialized exception is read back.
  /// </summary>
  [Serializable()]
  public class SecureBlackboxCadessignerException : SecureBlackboxException {
    public SecureBlackboxCadessignerException() { }

    public SecureBlackboxCadessignerException(String msg) : base(msg) {}

    public SecureBlackboxCadessignerException(String msg, Exception e) : base(msg, e) {}

    protected SecureBlackboxCadessignerException(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    /// <summary>
    /// The class adds no fields of its own, so passing the call to the base class writes everything
    /// there is to serialize.
    /// </summary>
    [System.Security.SecurityCritical]  // Satisfies FxCop
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Internal constructor that passes a zi value to the base exception; code outside the assembly
    /// cannot call it.
    /// </summary>
    internal SecureBlackboxCadessignerException(zi e) : base(e) { }
  }
  /// <summary>
  /// Unlike the other argument classes, Charset here is a private-style field exposed through a
  /// public property with a setter, so a handler can replace it; Id, Obj and OpId stay read-only.
  /// </summary>
  public class CadessignerSupercoreInterceptEventArgs : EventArgs {
    internal string _charset = null;

    internal string _id = null;
    public string Id {
      get {
        return _id;
      }
    }

    /// <summary>
    /// Obj is typed object, so a handler must cast it to whatever type the assembly code stored
    /// there.
    /// </summary>
    internal object _obj = null;
    public Object Obj {
      get {
        return _obj;
      }
    }

    public string Charset {
      get {
        return _charset;
      }
      set {
        _charset = value;
      }
    }

    internal int _opId = 0;
    public int OpId {
      get {
        return _opId;
      }
    }

  }

  /// <summary>
  /// Arguments where every value is read-only except Action, the one integer a handler may
  /// overwrite.
  /// </summary>
  public class CadessignerChainElementDownloadEventArgs : EventArgs {
    internal string Charset = null;

    /// <summary>
    /// Kind is a raw integer with no mapping shown here, so its values are not interpreted in this
    /// code.
    /// </summary>
    internal int _Kind = 0;
    /* Chain element kind
  
  */
    public int Kind {
      get {
        return _Kind;
      }
    }

    internal string _CertRDN = null;
    /*  The certificate's RDN under Signer.Cert.
  
  */
    public string CertRDN {
      get {
        return _CertRDN;
      }
    }

    internal string _CACertRDN = null;
    /*  The issuing CA certificate's RDN under Signer.Cert.
  
  */
    public string CACertRDN {
      get {
        return _CACertRDN;
      }
    }

    internal string _Location = null;
    /*  The chain element location (i.e. its URL).
  
  */
    public string Location {
      get {
        return _Location;
      }
    }

    /// <summary>
    /// Action starts at 0; a handler that does not assign it leaves it at 0.
    /// </summary>
    internal int _Action = 0;
    public int Action {
      get {
        return _Action;
      }
      set {
        _Action = value;
      }
    }

  }
  /// <summary>
  /// Same fields as the download arguments without Location or Action, so a handler here can read
  /// but not change anything.
  /// </summary>
  public class CadessignerChainElementNeededEventArgs : EventArgs {
    internal string Charset = null;

    internal int _Kind = 0;
    /*  Chain element kind
  
  */
    public int Kind {
      get {
        return _Kind;
      }
    }

    internal string _CertRDN = null;
    /*  The certificate's RDN under Signer.Cert.
  
  */
    public string CertRDN {
      get {
        return _CertRDN;
      }
    }

    internal string _CACertRDN = null;
    /*  The issuing CA certificate's RDN under Signer.Cert.
  
  */
    public string CACertRDN {
      get {
        return _CACertRDN;
      }
    }

  }
  /// <summary>
  /// EventKind is a string here, while the chain-element classes use an integer Kind.
  /// </summary>
  public class CadessignerChainValidationProgressEventArgs : EventArgs {
    internal string Charset = null;

    internal string _EventKind = null;
    public string EventKind {
      get {
        return _EventKind;
      }
    }

    internal string _CertRDN = null;
    public string CertRDN {
      get {
        return _CertRDN;
      }
    }

    internal string _CACertRDN = null;
    public string CACertRDN {
      get {
        return _CACertRDN;
      }
    }

    /// <summary>
    /// Writable like Action on the download arguments, with the same default of 0.
    /// </summary>
    internal int _Action = 0;
    public int Action {
      get {
        return _Action;
      }
      set {
        _Action = value;
      }
    }

  }
  /// <summary>
  /// Read-only pair of code and text for a reported error.
  /// </summary>
  public class CadessignerErrorEventArgs : EventArgs {
    internal string Charset = null;

    internal int _ErrorCode = 0;
    /*  A code for this error.
  
  */
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal string _Description = null;
    /*  A description for this error.
  
  */
    public string Description {
      get {
        return _Description;
      }
    }

  }

  /// <summary>
  /// Handler-facing inputs (OperationId, HashAlgorithm, Pars, Data) are read-only; SignedData is
  /// the only writable member and is null until a handler sets it.
  /// </summary>
  public class CadessignerExternalSignEventArgs : EventArgs {
    internal string Charset = null;

    internal string _OperationId = null;
    public string OperationId {
      get {
        return _OperationId;
      }
    }

    internal string _HashAlgorithm = null;
    public string HashAlgorithm {
      get {
        return _HashAlgorithm;
      }
    }

    internal string _Pars = null;
    public string Pars {
      get {
        return _Pars;
      }
    }

    internal string _Data = null;
    public string Data {
      get {
        return _Data;
      }
    }

    /// <summary>
    /// SignedData is a string, not a byte array, so the handler supplies the result in whatever
    /// string form the assembly code expects.
    /// </summary>
    internal string _SignedData = null;
    public string SignedData {
      get {
        return _SignedData;
      }
      set {
        _SignedData = value;
      }
    }

  }
  /// <summary>
  /// Plain read-only pair of event identifier and parameter strings.
  /// </summary>
  public class CadessignerNotificationEventArgs : EventArgs {
    internal string Charset = null;

    internal string _EventID = null;
    public string EventID {
      get {
        return _EventID;
      }
    }

    internal string _EventParam = null;
    public string EventParam {
      get {
        return _EventParam;
      }
    }

  }
  /// <summary>
  /// TimestampResponse and SuppressDefault are the two values a handler can set; both start empty
  /// or false.
  /// </summary>
  public class CadessignerTimestampRequestEventArgs : EventArgs {
    internal string Charset = null;

    internal string _TSA = null;
    /*  The TSA name
  
  */
    public string TSA {
      get {
        return _TSA;
      }
    }

    internal string _TimestampRequest = null;
    /*  Timestamp request data in hex format
  
  */
    public string TimestampRequest {
      get {
        return _TimestampRequest;
      }
    }

    internal string _TimestampResponse = null;
    /*  Timestamp response data in hex format
  
  */
    public string TimestampResponse {
      get {
        return _TimestampResponse;
      }
      set {
        _TimestampResponse = value;
      }
    }

    /// <summary>
    /// Defaults to false, so leaving it untouched keeps the default behaviour in effect.
    /// </summary>
    internal bool _SuppressDefault = false;
    public bool SuppressDefault {
      get {
        return _SuppressDefault;
      }
      set {
        _SuppressDefault = value;
      }
    }

  }
  /// <summary>
  /// Read-only host and CA names; no member here lets a handler return a certificate.
  /// </summary>
  public class CadessignerTLSCertNeededEventArgs : EventArgs {
    internal string Charset = null;

    internal string _Host = null;
    public string Host {
      get {
        return _Host;
      }
    }

    internal string _CANames = null;
    public string CANames {
      get {
        return _CANames;
      }
    }

  }
  public class CadessignerTLSCertValidateEventArgs : EventArgs {
    internal string Charset = null;

    internal string _ServerHost = null;
    public string ServerHost {
      get {
        return _ServerHost;
      }
    }

    internal string _ServerIP = null;
    public string ServerIP {
      get {
        return _ServerIP;
      }
    }

    /// <summary>
    /// Accept starts false, so a handler that never assigns it leaves the certificate unaccepted as
    /// far as this value goes.
    /// </summary>
    internal bool _Accept = false;
    public bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }

  }
  public class CadessignerTLSEstablishedEventArgs : EventArgs {
    internal string Charset = null;

    internal string _Host = null;
    /*  The host the socket has connected to.
  
  */
    public string Host {
      get {
        return _Host;
      }
    }

    internal string _Version = null;
    /*  The active protocol version.
  
  */
    public string Version {
      get {
        return _Version;
      }
    }

    internal string _Ciphersuite = null;
    /*  The SSL/TLS Ciphersuite used for this connection.
  
  */
    public string Ciphersuite {
      get {
        return _Ciphersuite;
      }
    }

    /// <summary>
    /// The getter returns the stored array itself rather than a copy, so a handler that edits its
    /// elements changes the same array the field holds.
    /// </summary>
    internal byte[] _ConnectionId = null;
    /*  The connection identifier.
  
  */
    public byte[] ConnectionId {
      get {
        return _ConnectionId;
      }
    }

    /// <summary>
    /// Abort starts false; setting it to true is how a handler asks for the connection to be
    /// discontinued.
    /// </summary>
    internal bool _Abort = false;
    /*  Used to discontinue the connection.
  
  */
    public bool Abort {
      get {
        return _Abort;
      }
      set {
        _Abort = value;
      }
    }

  }
  /// <summary>
  /// Only Host and a writable Abort flag, which defaults to false like the one on the
  /// established-connection arguments.
  /// </summary>
  public class CadessignerTLSHandshakeEventArgs : EventArgs {
    internal string Charset = null;

    internal string _Host = null;
    public string Host {
      get {
        return _Host;
      }
    }

    internal bool _Abort = false;
    public bool Abort {
      get {
        return _Abort;
      }
      set {
        _Abort = value;
      }
    }

  }

  /// <summary>
  /// Carries just the host name, with nothing a handler can set.
  /// </summary>
  public class CadessignerTLSShutdownEventArgs : EventArgs {
    internal string Charset = null;

    internal string _Host = null;
    public string Host {
      get {
        return _Host;
      }
    }

  }
}
