/*
 * Provides the license provider for the Tlsclient component and the event-argument classes raised
 * by the TLS server component. GetLicense checks the license context: at runtime it looks for a
 * saved key, and when it finds one it wraps the key in a K and copies it onto the Tlsclient
 * instance. Otherwise it asks f.S for a key, saves any result into the context for later runtime
 * calls, and returns an empty K. Each event-args class keeps its values in internal fields filled
 * by the raising code. Public getters expose them, and a few setters let a handler pass a decision
 * or value back.
 */
using System;
using System.Security;
using System.ComponentModel;
using sbx220w;

namespace nsoftware.SecureBlackbox{
  sealed class TlsclientExtraValues : LicenseProvider
  {
		/// <summary>
		/// Returns null when context is null. At runtime with a saved key it returns that key's K,
		/// and in every other case it returns new K(null).
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
      // Passed by reference to f.S below and not read again in this method.
      int deferral = 0;
			K sbl = null;
      if (null == context)
        return null;

      // Only runtime mode reads a saved key, so at design time the method goes straight to the
      // lookup below.
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string licKey = null;
        try {
          licKey = context.GetSavedLicenseKey(type, null);
        } catch (SecurityException) {
        }
        if (licKey != null) {
          // The '\x00' adds one zero byte after the encoded key, so "AB" gives three bytes.
          // Encoding.Default makes the bytes depend on the system's default code page.
          sbl = new K(System.Text.Encoding.Default.GetBytes(licKey + '\x00'));
		  // The instance must be a Tlsclient. Another type fails the cast, and a null instance
		  // fails when RuntimeLicense is set.
		  Tlsclient ctl = (Tlsclient) (instance);
		  ctl.RuntimeLicense = licKey;
        }
        if (sbl != null)
          return sbl;
      }
      // Reached at design time, or at runtime when no saved key was found.
      if (sbl == null)
      {
        string key = null;
        try {
          key = f.S(859, type, ref deferral);
        } catch (Exception) {
        }
        // Saving the key lets a later runtime call find it through GetSavedLicenseKey.
        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }
      return new K(null);
		}
  }

  /// <summary>
  /// OpId, Id and Obj are read-only to handlers, while Charset can be both read and replaced.
  /// </summary>
  public class TlsserverSupercoreInterceptEventArgs : EventArgs {
    internal int _opId;
    public int OpId {
      get { return _opId; }
    }
    internal string _charset = null;
    public string Id {
      get { return _id; }
    }
    internal string _id = null;
    public object Obj {
      get { return _obj; }
    }
    internal object _obj = null;
    public string Charset {
      get { return _charset; }
      set { _charset = value; }
    }
  }

  /// <summary>
  /// Accept starts false, so a connection is only accepted when a handler sets it to true.
  /// </summary>
  public class TlsserverAcceptEventArgs : EventArgs {
    internal string Charset = null;
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }
    internal string _RemoteAddress = null;
    public int RemotePort {
      get { return _RemotePort; }
    }
    internal int _RemotePort = 0;
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    internal bool _Accept = false;
  }

  public class TlsserverConnectEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
    public string RemoteAddress {
      get { return _RemoteAddress; }
    }
    internal string _RemoteAddress = null;
    public int RemotePort {
      get { return _RemotePort; }
    }
    internal int _RemotePort = 0;
  }

  public class TlsserverDataEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
    public byte[] Buffer {
      get { return _Buffer; }
    }
    internal byte[] _Buffer = null;
  }

  public class TlsserverDisconnectEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
  }

  public class TlsserverErrorEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }
    internal int _ErrorCode = 0;
    public string Description {
      get { return _Description; }
    }
    internal string _Description = null;
  }

  /// <summary>
  /// The handler receives Data, HashAlgorithm and Pars, and returns its result through SignedData,
  /// which stays null if left unset.
  /// </summary>
  public class TlsserverExternalSignEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
    public string OperationId {
      get { return _OperationId; }
    }
    internal string _OperationId = null;
    public string HashAlgorithm {
      get { return _HashAlgorithm; }
    }
    internal string _HashAlgorithm = null;
    public string Pars {
      get { return _Pars; }
    }
    internal string _Pars = null;
    public string Data {
      get { return _Data; }
    }
    internal string _Data = null;
    public string SignedData {
      get { return _SignedData; }
      set { _SignedData = value; }
    }
    internal string _SignedData = null;
  }

  public class TlsserverNotificationEventArgs : EventArgs {
    internal string Charset = null;
    public string EventID {
      get { return _EventID; }
    }
    internal string _EventID = null;
    public string EventParam {
      get { return _EventParam; }
    }
    internal string _EventParam = null;
  }

  public class TlsserverTLSCertValidateEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
    /// <summary>
    /// Starts false, so the certificate is only accepted when a handler sets this to true.
    /// </summary>
    public bool Accept {
      get { return _Accept; }
      set { _Accept = value; }
    }
    internal bool _Accept = false;
  }

  public class TlsserverTLSEstablishedEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
  }

  public class TlsserverTLSHandshakeEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
    public string ServerName {
      get { return _ServerName; }
    }
    internal string _ServerName = null;
    /// <summary>
    /// Starts false, and a handler sets it to true to abort the handshake.
    /// </summary>
    public bool Abort {
      get { return _Abort; }
      set { _Abort = value; }
    }
    internal bool _Abort = false;
  }

  public class TlsserverTLSPSKEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
    public string Identity {
      get { return _Identity; }
    }
    internal string _Identity = null;
    /// <summary>
    /// Both PSK and Ciphersuite start null and are filled in by the handler for the given Identity.
    /// </summary>
    public string PSK {
      get { return _PSK; }
      set { _PSK = value; }
    }
    internal string _PSK = null;
    public string Ciphersuite {
      get { return _Ciphersuite; }
      set { _Ciphersuite = value; }
    }
    internal string _Ciphersuite = null;
  }

  public class TlsserverTLSShutdownEventArgs : EventArgs {
    internal string Charset = null;
    public long ConnectionID {
      get { return _ConnectionID; }
    }
    internal long _ConnectionID = 0;
  }

}
