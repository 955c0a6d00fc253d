/*
 * Supplies the HTTP server's event-argument types, its exception type, and a license provider that
 * works with the Httpclient component. At runtime the license provider turns a saved license key
 * into a K built from the key's bytes and stores the key on the Httpclient instance. On any other
 * path it fetches a key through sbx220w.f.S, saves it into the license context, and returns a K
 * built from null. Each event-args class holds internal fields, starting at null, 0 or false, that
 * only code in this assembly can fill; they are exposed through read-only properties plus a few
 * writable ones a handler can set.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
 using sbx220w;
  /// <summary>
  /// Derives from System.ComponentModel.LicenseProvider, so it can be named in a
  /// LicenseProviderAttribute and then be asked for a license through LicenseManager.
  /// </summary>
  internal sealed class HttpclientExtraValues : LicenseProvider {
    /// <summary>
    /// Returns null only when context is null. A runtime context with a saved key yields the
    /// key-based K, and every other path ends in K(null).
    /// </summary>
    public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      int e = 0;
      K license = null;
      if (null == context)
        return null;
      // Runtime mode means the hosting program is running rather than being designed, and only
      // then is a previously saved key looked up.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        // A SecurityException from the lookup is swallowed, which leaves key null so the method
        // falls through to the fetch below.
        try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
        if (key != null) {
          // Appends a NUL character before encoding with the system default code page, so the
          // bytes given to K end in a zero byte; for example, key "AB" becomes 0x41 0x42 0x00
          // under an ASCII-compatible code page.
          license = new sbx220w.K(System.Text.Encoding.Default.GetBytes(key + "\x00"));
          // The cast ties this provider to Httpclient instances, and the raw key string is kept on
          // the instance as RuntimeLicense.
          Httpclient ctl = (Httpclient)instance;
          ctl.RuntimeLicense = key;
        }
        // Returns as soon as a saved key has produced a license, which skips the fetch-and-save
        // step below.
        if (license != null) return license;
      }
      // Reached whenever no saved key was found at runtime, and on every design-time call.
      if (license == null) {
        string key = null;
        try {
          // Any exception from the fetch is swallowed, so a failed lookup leaves key null and
          // nothing is saved.
          key = sbx220w.f.S(601, type, ref e);
        } catch (System.Exception) { }
        if (key != null) {
          // On the standard design-time license context this records the key so that
          // GetSavedLicenseKey can return it later at runtime.
          context.SetSavedLicenseKey(type, key);
        }
      }
      // Even when a key was just fetched and saved, the result here is a K built from null rather
      // than from that key.
      return new K(null);
    }
  }

	/// <summary>
	/// Marks the exception as serializable; the protected constructor and GetObjectData below carry
	/// its state.
	/// </summary>
	[System.SerializableAttribute()]

  public class SecureBlackboxHttpserverException : SecureBlackboxException
  {
    public SecureBlackboxHttpserverException() {}
    public SecureBlackboxHttpserverException(string msg) : base(msg) {}
    public SecureBlackboxHttpserverException(string msg, System.Exception e) : base(msg, e) {}
    /// <summary>
    /// Serialization constructor that restores state only through the base class, because this type
    /// adds no fields.
    /// </summary>
    protected SecureBlackboxHttpserverException(System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context) : base (info, context) {}
    /// <summary>
    /// Writes only what the base class writes, which matches the serialization constructor that
    /// reads only through the base.
    /// </summary>
    [System.Security.SecurityCritical]

    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
      System.Runtime.Serialization.StreamingContext context) {
      base.GetObjectData (info, context);
    }
    /// <summary>
    /// Lets assembly code build the exception from a zi value, leaving the conversion to the base
    /// SecureBlackboxException.
    /// </summary>
    internal SecureBlackboxHttpserverException(zi e): base(e) { }
  }
  /// <summary>
  /// Unlike the other args classes here, Charset is a public read-write property, while OpId, Id
  /// and Obj are read-only to handlers.
  /// </summary>
  public class HttpserverSupercoreInterceptEventArgs : EventArgs {
    internal string _charset = null; internal string _id = null;
    internal object _obj = null;

    internal int _opId = 0;
    public int OpId { get { return _opId; } }

    public string Id { get { return _id; } }
    public object Obj { get { return _obj; } }
    public string Charset { get { return _charset; } set { _charset = value; } }
  }
  /// <summary>
  /// Accept starts false and stays so unless a handler sets it.
  /// </summary>
  public class HttpserverAcceptEventArgs : EventArgs {
    /// <summary>
    /// In this and every class below, Charset is an internal field that handlers cannot see.
    /// </summary>
    internal string Charset = null; internal string _RemoteAddress = null;
    internal int _RemotePort = 0;
    internal bool _Accept = false;

    public string RemoteAddress { get { return _RemoteAddress; } }
    public int RemotePort { get { return _RemotePort; } }
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
  }
  /// <summary>
  /// Username and Password arrive read-only, and Allow is the one writable value, starting false.
  /// </summary>
  public class HttpserverAuthAttemptEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _HTTPMethod = null;
    internal string _URI = null; internal string _AuthMethod = null;
    internal string _Username = null; internal string _Password = null;
    internal bool _Allow = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string HTTPMethod { get { return _HTTPMethod; } }
    public string URI { get { return _URI; } }
    public string AuthMethod { get { return _AuthMethod; } }
    public string Username { get { return _Username; } }
    public string Password { get { return _Password; } }
    public bool Allow { get { return _Allow; } set { _Allow = value; } }
  }
  /// <summary>
  /// Carries only read-only connection details, so a handler cannot change anything through it.
  /// </summary>
  public class HttpserverConnectEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _RemoteAddress = null;
    internal int _RemotePort = 0;

    public long ConnectionID { get { return _ConnectionID; } }
    public string RemoteAddress { get { return _RemoteAddress; } }
    public int RemotePort { get { return _RemotePort; } }
  }
  /// <summary>
  /// Handled starts false. The per-method request classes below share this ConnectionID, URI and
  /// Handled shape, and only this class also carries HTTPMethod.
  /// </summary>
  public class HttpserverCustomRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal string _HTTPMethod = null; internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public string HTTPMethod { get { return _HTTPMethod; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  /// <summary>
  /// Buffer returns the internal array itself, so any change a handler makes to its contents acts
  /// on that same array.
  /// </summary>
  public class HttpserverDataEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal byte[] _Buffer = null;

    public long ConnectionID { get { return _ConnectionID; } }
    public byte[] Buffer { get { return _Buffer; } }
  }
  public class HttpserverDeleteRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  public class HttpserverDisconnectEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0;

    public long ConnectionID { get { return _ConnectionID; } }
  }
  /// <summary>
  /// ErrorCode and Description are read-only, and ErrorCode defaults to 0.
  /// </summary>
  public class HttpserverErrorEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal int _ErrorCode = 0;
    internal string _Description = null;

    public long ConnectionID { get { return _ConnectionID; } }
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }
  /// <summary>
  /// Only SignedData is writable, and it stays null unless a handler sets it after reading
  /// HashAlgorithm, Pars and Data.
  /// </summary>
  public class HttpserverExternalSignEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _OperationId = null;
    internal string _HashAlgorithm = null; internal string _Pars = null; internal string _Data = null;
    internal string _SignedData = null;

    public long ConnectionID { get { return _ConnectionID; } }
    public string OperationId { get { return _OperationId; } }
    public string HashAlgorithm { get { return _HashAlgorithm; } }
    public string Pars { get { return _Pars; } }
    public string Data { get { return _Data; } }
    public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
  }
  /// <summary>
  /// Reports a file name with an int error code, both read-only alongside the connection id.
  /// </summary>
  public class HttpserverFileErrorEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _FileName = null;
    internal int _ErrorCode = 0;

    public long ConnectionID { get { return _ConnectionID; } }
    public string FileName { get { return _FileName; } }
    public int ErrorCode { get { return _ErrorCode; } }
  }
  public class HttpserverGetRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  public class HttpserverHeadersPreparedEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0;

    public long ConnectionID { get { return _ConnectionID; } }
  }
  public class HttpserverHeadRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  /// <summary>
  /// Has no ConnectionID, unlike most classes here, and describes an event only by the EventID and
  /// EventParam strings.
  /// </summary>
  public class HttpserverNotificationEventArgs : EventArgs {
    internal string Charset = null; internal string _EventID = null; internal string _EventParam = null;

    public string EventID { get { return _EventID; } }
    public string EventParam { get { return _EventParam; } }
  }
  public class HttpserverOptionsRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  public class HttpserverPatchRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  public class HttpserverPostRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  public class HttpserverPutRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
  /// <summary>
  /// Has two writable values: Allow, which starts false, and RedirectURI, which starts null.
  /// </summary>
  public class HttpserverResourceAccessEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _HTTPMethod = null;
    internal string _URI = null; internal bool _Allow = false;
    internal string _RedirectURI = null;

    public long ConnectionID { get { return _ConnectionID; } }
    public string HTTPMethod { get { return _HTTPMethod; } }
    public string URI { get { return _URI; } }
    public bool Allow { get { return _Allow; } set { _Allow = value; } }
    public string RedirectURI { get { return _RedirectURI; } set { _RedirectURI = value; } }
  }
  /// <summary>
  /// Accept starts false, and nothing apart from the connection id is exposed besides it.
  /// </summary>
  public class HttpserverTLSCertValidateEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal bool _Accept = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
  }
  /// <summary>
  /// Like the HeadersPrepared, Disconnect and TLSShutdown classes, carries only the connection id.
  /// </summary>
  public class HttpserverTLSEstablishedEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0;

    public long ConnectionID { get { return _ConnectionID; } }
  }
  /// <summary>
  /// Abort starts false and is the only writable value, while ServerName is read-only.
  /// </summary>
  public class HttpserverTLSHandshakeEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _ServerName = null;
    internal bool _Abort = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string ServerName { get { return _ServerName; } }
    public bool Abort { get { return _Abort; } set { _Abort = value; } }
  }
  /// <summary>
  /// PSK and Ciphersuite are both writable and start null, while Identity is read-only.
  /// </summary>
  public class HttpserverTLSPSKEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _Identity = null;
    internal string _PSK = null; internal string _Ciphersuite = null;

    public long ConnectionID { get { return _ConnectionID; } }
    public string Identity { get { return _Identity; } }
    public string PSK { get { return _PSK; } set { _PSK = value; } }
    public string Ciphersuite { get { return _Ciphersuite; } set { _Ciphersuite = value; } }
  }
  public class HttpserverTLSShutdownEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0;

    public long ConnectionID { get { return _ConnectionID; } }
  }
  /// <summary>
  /// Has the same shape as the other per-method request classes: read-only ConnectionID and URI,
  /// plus a writable Handled that starts false.
  /// </summary>
  public class HttpserverTraceRequestEventArgs : EventArgs {
    internal string Charset = null; internal long _ConnectionID = 0; internal string _URI = null;
    internal bool _Handled = false;

    public long ConnectionID { get { return _ConnectionID; } }
    public string URI { get { return _URI; } }
    public bool Handled { get { return _Handled; } set { _Handled = value; } }
  }
}
