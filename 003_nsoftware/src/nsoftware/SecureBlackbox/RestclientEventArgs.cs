/*
 * Defines the argument objects passed to handlers of the REST client's events. Values sit in
 * internal fields, so only code inside this assembly can fill them, and most classes expose them
 * through public read-only getters. A few properties also have setters, which lets a handler write
 * an answer into the same object for the raiser to read once the handler returns.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Unlike every other class here, Charset has a public getter and setter, so a handler can read
  /// or replace it; OpId, Id and Obj are read-only, with OpId reading zero until set internally.
  /// </summary>
  public class RestclientSupercoreInterceptEventArgs : EventArgs {
  internal int _opId;
  public int OpId { get {
  return _opId; } }
  public string Id { get {
  return _id; } }
  public object Obj { get {
  return _obj; } }
  public string Charset { get {
  return _charset; }
  set { _charset = value; } }
  internal string _charset = null;
  internal string _id = null;
  internal object _obj = null;
  }
  public class RestclientCookieEventArgs : EventArgs {
  public string CookieText { get {
  return _CookieText; } }
  /// <summary>
  /// Charset is an internal field with no public accessor, so handlers never see it; every class
  /// below repeats this field.
  /// </summary>
  internal string Charset = null;
  internal string _CookieText = null;
  }
  /// <summary>
  /// This class, like DocumentEnd, HeadersPrepared and HeadersReceived below, exposes nothing
  /// beyond EventArgs, so a handler learns only that the event was raised.
  /// </summary>
  public class RestclientDocumentBeginEventArgs : EventArgs {
  internal string Charset = null;
  }
  public class RestclientDocumentEndEventArgs : EventArgs {
  internal string Charset = null;
  }
  public class RestclientDynamicDataNeededEventArgs : EventArgs {
  /// <summary>
  /// Read-only for handlers and zero until assembly code sets it.
  /// </summary>
  public int BytesNeeded { get {
  return _BytesNeeded; } }
  internal string Charset = null;
  internal int _BytesNeeded = 0;
  }
  public class RestclientErrorEventArgs : EventArgs {
  public int ErrorCode { get {
  return _ErrorCode; } }
  public string Description { get {
  return _Description; } }
  internal string Charset = null;
  internal int _ErrorCode = 0;
  internal string _Description = null;
  }
  public class RestclientExternalSignEventArgs : EventArgs {
  public string OperationId { get {
  return _OperationId; } }
  public string HashAlgorithm { get {
  return _HashAlgorithm; } }
  public string Pars { get {
  return _Pars; } }
  public string Data { get {
  return _Data; } }
  /// <summary>
  /// SignedData is the only writable member here; it starts null, so if no handler stores a string
  /// the raiser reads back null.
  /// </summary>
  public string SignedData { get {
  return _SignedData; }
  set { _SignedData = value; } }
  internal string Charset = null;
  internal string _OperationId = null;
  internal string _HashAlgorithm = null;
  internal string _Pars = null;
  internal string _Data = null;
  internal string _SignedData = null;
  }
  public class RestclientHeadersPreparedEventArgs : EventArgs {
  internal string Charset = null;
  }
  public class RestclientHeadersReceivedEventArgs : EventArgs {
  internal string Charset = null;
  }
  public class RestclientNotificationEventArgs : EventArgs {
  public string EventID { get {
  return _EventID; } }
  public string EventParam { get {
  return _EventParam; } }
  internal string Charset = null;
  internal string _EventID = null;
  internal string _EventParam = null;
  }
  public class RestclientProgressEventArgs : EventArgs {
  public long Total { get {
  return _Total; } }
  public long Current { get {
  return _Current; } }
  /// <summary>
  /// Cancel starts false and is the only value a handler can return; Total and Current are
  /// read-only.
  /// </summary>
  public bool Cancel { get {
  return _Cancel; }
  set { _Cancel = value; } }
  internal string Charset = null;
  internal long _Total = 0;
  internal long _Current = 0;
  internal bool _Cancel = false;
  }
  public class RestclientRedirectionEventArgs : EventArgs {
  public string OldURL { get {
  return _OldURL; } }
  public string NewURL { get {
  return _NewURL; }
  set { _NewURL = value; } }
  /// <summary>
  /// AllowRedirection starts false, so it reads false unless a handler sets it; NewURL is also
  /// writable while OldURL is not.
  /// </summary>
  public bool AllowRedirection { get {
  return _AllowRedirection; }
  set { _AllowRedirection = value; } }
  internal string Charset = null;
  internal string _OldURL = null;
  internal string _NewURL = null;
  internal bool _AllowRedirection = false;
  }
  public class RestclientTLSCertNeededEventArgs : EventArgs {
  public string Host { get {
  return _Host; } }
  public string CANames { get {
  return _CANames; } }
  internal string Charset = null;
  internal string _Host = null;
  internal string _CANames = null;
  }
  public class RestclientTLSCertValidateEventArgs : EventArgs {
  public string ServerHost { get {
  return _ServerHost; } }
  public string ServerIP { get {
  return _ServerIP; } }
  /// <summary>
  /// Accept starts false and stays false unless a handler sets it to true.
  /// </summary>
  public bool Accept { get {
  return _Accept; }
  set { _Accept = value; } }
  internal string Charset = null;
  internal string _ServerHost = null;
  internal string _ServerIP = null;
  internal bool _Accept = false;
  }
  public class RestclientTLSEstablishedEventArgs : EventArgs {
  public string Host { get {
  return _Host; } }
  public string Version { get {
  return _Version; } }
  public string Ciphersuite { get {
  return _Ciphersuite; } }
  /// <summary>
  /// The getter returns the stored array itself, not a copy, so writing to its elements changes
  /// what this object holds.
  /// </summary>
  public byte[] ConnectionId { get {
  return _ConnectionId; } }
  /// <summary>
  /// Abort starts false, so leaving it untouched reads as false.
  /// </summary>
  public bool Abort { get {
  return _Abort; }
  set { _Abort = value; } }
  internal string Charset = null;
  internal string _Host = null;
  internal string _Version = null;
  internal string _Ciphersuite = null;
  internal byte[] _ConnectionId = null;
  internal bool _Abort = false;
  }
  public class RestclientTLSHandshakeEventArgs : EventArgs {
  public string Host { get {
  return _Host; } }
  /// <summary>
  /// As in TLSEstablished, Abort starts false and is the only value a handler can set.
  /// </summary>
  public bool Abort { get {
  return _Abort; }
  set { _Abort = value; } }
  internal string Charset = null;
  internal string _Host = null;
  internal bool _Abort = false;
  }
  /// <summary>
  /// Both properties are read-only, so this class gives a handler no way to send a value back.
  /// </summary>
  public class RestclientTLSPSKEventArgs : EventArgs {
  public string Host { get {
  return _Host; } }
  public string Hint { get {
  return _Hint; } }
  internal string Charset = null;
  internal string _Host = null;
  internal string _Hint = null;
  }
  /// <summary>
  /// Carries only the host name, read-only.
  /// </summary>
  public class RestclientTLSShutdownEventArgs : EventArgs {
  public string Host { get {
  return _Host; } }
  internal string Charset = null;
  internal string _Host = null;
  }
}
