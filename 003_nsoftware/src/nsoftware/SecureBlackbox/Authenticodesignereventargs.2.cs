/*
 * Event-argument classes for the Authenticodesigner events. Read-only properties expose internal
 * fields that assembly code fills in before raising an event. Settable properties are the only way
 * a handler can hand a value or a decision back, and the raiser reads them after the handler
 * returns. Every class carries a Charset field that no public member of that class reads.
 */
using System;
using nsoftware.SecureBlackbox;
namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// This is the only class here that makes Charset public and settable, so a handler can change
  /// it. In the other classes, Charset stays internal.
  /// </summary>
  public class AuthenticodesignerSupercoreInterceptEventArgs : EventArgs {
    public int OpId {get{return _opId;}} internal int _opId = 0;
    public string Id {get{return _id;}} internal string _id = null;
    public object Obj {get{return _obj;}} internal object _obj = null;
    public string Charset {get{return _charset;}
      set{_charset = value;}}
    internal string _charset = null;
  }
  
  public class AuthenticodesignerChainElementDownloadEventArgs : EventArgs {
    public int Kind {get{return _Kind;}} internal int _Kind = 0;
    public string CertRDN {get{return _CertRDN;}} internal string _CertRDN = null;
    public string CACertRDN {get{return _CACertRDN;}} internal string _CACertRDN = null;
    public string Location {get{return _Location;}} internal string _Location = null;
    /// <summary>
    /// Action is the one writable value here and starts at 0. Whatever a handler leaves in it is
    /// what the raiser reads back.
    /// </summary>
    public int Action {get{return _Action;}
      set{_Action = value;}}
    internal string Charset = null;
    internal int _Action = 0;
  }
  
  /// <summary>
  /// This class has no writable member, so a handler can read the certificate names here but cannot
  /// return anything through it.
  /// </summary>
  public class AuthenticodesignerChainElementNeededEventArgs : EventArgs {
    public int Kind {get{return _Kind;}} internal int _Kind = 0;
    public string CertRDN {get{return _CertRDN;}} internal string _CertRDN = null;
    public string CACertRDN {get{return _CACertRDN;}} internal string _CACertRDN = null;
    internal string Charset = null;
  }
  
  public class AuthenticodesignerChainValidationProgressEventArgs : EventArgs {
    public string EventKind {get{return _EventKind;}} internal string _EventKind = null;
    public string CertRDN {get{return _CertRDN;}} internal string _CertRDN = null;
    public string CACertRDN {get{return _CACertRDN;}} internal string _CACertRDN = null;
    /// <summary>
    /// Action works as in the download event: it starts at 0, and a handler may overwrite it while
    /// EventKind reports which stage is being signalled.
    /// </summary>
    public int Action {get{return _Action;}
      set{_Action = value;}}
    internal string Charset = null;
    internal int _Action = 0;
  }
  
  public class AuthenticodesignerErrorEventArgs : EventArgs {
    public int ErrorCode {get{return _ErrorCode;}} internal int _ErrorCode = 0;
    public string Description {get{return _Description;}} internal string _Description = null;
    internal string Charset = null;
  }
  
  /// <summary>
  /// A handler receives the operation id, hash algorithm, parameters and data as strings, and
  /// returns its result only through SignedData.
  /// </summary>
  public class AuthenticodesignerExternalSignEventArgs : EventArgs {
    public string OperationId {get{return _OperationId;}} internal string _OperationId = null;
    public string HashAlgorithm {get{return _HashAlgorithm;}} internal string _HashAlgorithm = null;
    public string Pars {get{return _Pars;}} internal string _Pars = null;
    public string Data {get{return _Data;}} internal string _Data = null;
    /// <summary>
    /// SignedData starts null. It stays null unless a handler assigns it.
    /// </summary>
    public string SignedData {get{return _SignedData;}
      set{_SignedData = value;}}
    internal string Charset = null;
    internal string _SignedData = null;
  }
  
  public class AuthenticodesignerNotificationEventArgs : EventArgs {
    public string EventID {get{return _EventID;}} internal string _EventID = null;
    public string EventParam {get{return _EventParam;}} internal string _EventParam = null;
    internal string Charset = null;
  }
  
  public class AuthenticodesignerStartEventArgs : EventArgs {
    public int SpecifiedChecksum {get{return _SpecifiedChecksum;}} internal int _SpecifiedChecksum = 0;
    public int ActualChecksum {get{return _ActualChecksum;}} internal int _ActualChecksum = 0;
    public bool IsSigned {get{return _IsSigned;}} internal bool _IsSigned = false;
    /// <summary>
    /// Cancel starts false. Setting it to true is the handler's only way to answer the start event.
    /// </summary>
    public bool Cancel {get{return _Cancel;}
      set{_Cancel = value;}}
    internal string Charset = null;
    internal bool _Cancel = false;
  }
  
  public class AuthenticodesignerTimestampRequestEventArgs : EventArgs {
    public string TSA {get{return _TSA;}} internal string _TSA = null;
    public string TimestampRequest {get{return _TimestampRequest;}} internal string _TimestampRequest = null;
    /// <summary>
    /// TimestampResponse and SuppressDefault both start as null and false. A handler can supply a
    /// response string and set the flag together.
    /// </summary>
    public string TimestampResponse {get{return _TimestampResponse;}
      set{_TimestampResponse = value;}}
    public bool SuppressDefault {get{return _SuppressDefault;}
      set{_SuppressDefault = value;}}
    internal string Charset = null;
    internal string _TimestampResponse = null;
    internal bool _SuppressDefault = false;
  }
  
  public class AuthenticodesignerTLSCertNeededEventArgs : EventArgs {
    public string Host {get{return _Host;}} internal string _Host = null;
    public string CANames {get{return _CANames;}} internal string _CANames = null;
    internal string Charset = null;
  }
  
  public class AuthenticodesignerTLSCertValidateEventArgs : EventArgs {
    public string ServerHost {get{return _ServerHost;}} internal string _ServerHost = null;
    public string ServerIP {get{return _ServerIP;}} internal string _ServerIP = null;
    /// <summary>
    /// Accept defaults to false, so a handler that does not set it leaves the server certificate
    /// not accepted by this value.
    /// </summary>
    public bool Accept {get{return _Accept;}
      set{_Accept = value;}}
    internal string Charset = null;
    internal bool _Accept = false;
  }
  
  public class AuthenticodesignerTLSEstablishedEventArgs : EventArgs {
    public string Host {get{return _Host;}} internal string _Host = null;
    public string Version {get{return _Version;}} internal string _Version = null;
    public string Ciphersuite {get{return _Ciphersuite;}} internal string _Ciphersuite = null;
    /// <summary>
    /// The getter returns the stored array itself, not a copy, so a caller that changes its
    /// elements changes the array kept in the event arguments.
    /// </summary>
    public byte[] ConnectionId {get{return _ConnectionId;}} internal byte[] _ConnectionId = null;
    /// <summary>
    /// Abort starts false. Only a handler that sets it to true changes what the raiser reads.
    /// </summary>
    public bool Abort {get{return _Abort;}
      set{_Abort = value;}}
    internal string Charset = null;
    internal bool _Abort = false;
  }
  
  public class AuthenticodesignerTLSHandshakeEventArgs : EventArgs {
    public string Host {get{return _Host;}} internal string _Host = null;
    /// <summary>
    /// The handshake event offers only the host and the same Abort flag, which also starts false.
    /// </summary>
    public bool Abort {get{return _Abort;}
      set{_Abort = value;}}
    internal string Charset = null;
    internal bool _Abort = false;
  }
  
  public class AuthenticodesignerTLSShutdownEventArgs : EventArgs {
    public string Host {get{return _Host;}} internal string _Host = null;
    internal string Charset = null;
  }
}
