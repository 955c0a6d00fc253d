/*
 * Looks up a license key for the TCP client and defines the event argument types that a TCP server
 * raises. The license provider first tries a key saved in the licensing context. If there is none,
 * it asks a helper for a key and saves that key back into the context. Each event-args class keeps
 * its data in internal fields that the component fills in before raising the event. Handlers read
 * the data through getters, and the few settable properties let a handler send values back.
 * Byte-array data is decoded to text on demand, using that event's Charset.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.ComponentModel.Design.Serialization;
using System.Security;
using nsoftware.IPWorks;
using TlsHandshake;
using Common;
namespace nsoftware.@async.IPWorks {
#region TCPClient Class
internal class TCPClientExtraValues : System.ComponentModel.LicenseProvider {
  /// <summary>
  /// Returns null only when there is no context. At runtime with a saved key it returns a license
  /// built from that key. In every other case it returns a license built from null.
  /// </summary>
  public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    ProductLicense license = null;
    if (context == null)
      return null;
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string licstr = null;
      // An exception while reading the saved key is swallowed, so licstr stays null and the check
      // below falls through.
      try {
        licstr = context.GetSavedLicenseKey(type, null);
      }
      catch (Exception ex) {
      }
      if (licstr != null) {
        // The key is converted with the system default encoding and a trailing NUL byte is
        // appended before it is wrapped. The same string is also stored on the instance, which is
        // cast to TCPClient, so this provider expects to be attached to that class.
        license = new ProductLicense(System.Text.Encoding.Default.GetBytes(licstr + "\0"));
        ((TCPClient)instance).RuntimeLicense = licstr;
      }
      if (license != null)
        return license;
    }
    // Reached at design time, or at runtime when no saved key was found.
    if (license == null) {
      string licstr = null;
      int wwid = 0;
      // A failed helper lookup is swallowed and leaves licstr null, so nothing is saved.
      try {
        licstr = LicenseHelper.GetLicenseKey(11, type, ref wwid);
      }
      catch (Exception ex) {
      }
      // Saving the key into the context lets a later runtime call find it through
      // GetSavedLicenseKey.
      if (licstr != null)
        context.SetSavedLicenseKey(type, licstr);
    }
    // The license returned here is built from null even when a key was just found and saved.
    return new ProductLicense(null);
  }
}
#endregion
#region EventArg Classes
/// <summary>
/// Carries a connection id with a status code and description. All three are read-only for
/// handlers.
/// </summary>
public class TCPServerConnectedEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  internal int _StatusCode; public int StatusCode { 
    get { return _StatusCode; } }

  internal string _Description; public string Description { 
    get { return _Description; } }

  public TCPServerConnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerConnectionRequestEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _Address; public string Address { 
    get { return _Address; } }

  internal int _Port; public int Port { 
    get { return _Port; } }

  /// <summary>
  /// The handler can change Accept through this setter, while the internal field lets the component
  /// set its starting value before raising the event.
  /// </summary>
  internal bool _Accept; public bool Accept { 
    get { return _Accept; }
    set { _Accept = value; }
  }

  public TCPServerConnectionRequestEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerDataInEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  internal byte[] _TextB; public byte[] TextB { 
    get { return _TextB; } }
  /// <summary>
  /// Text decodes TextB with Charset on every read instead of caching the result, so it always
  /// matches the stored bytes.
  /// </summary>
  public string Text { get { return TextCodec.DecodeText(TextB, Charset); } }

  internal bool _EOL; public bool EOL { 
    get { return _EOL; } }

  public TCPServerDataInEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerDisconnectedEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  internal int _StatusCode; public int StatusCode { 
    get { return _StatusCode; } }

  internal string _Description; public string Description { 
    get { return _Description; } }

  public TCPServerDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerErrorEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  internal int _ErrorCode; public int ErrorCode { 
    get { return _ErrorCode; } }

  internal string _Description; public string Description { 
    get { return _Description; } }

  public TCPServerErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerReadyToSendEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  public TCPServerReadyToSendEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerSSLClientAuthenticationEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  internal byte[] _CertEncodedB; public byte[] CertEncodedB { 
    get { return _CertEncodedB; } }
  /// <summary>
  /// CertEncoded is decoded from CertEncodedB with Charset each time it is read.
  /// </summary>
  public string CertEncoded { get { return TextCodec.DecodeText(CertEncodedB, Charset); } }

  internal string _CertSubject; public string CertSubject { 
    get { return _CertSubject; } }

  internal string _CertIssuer; public string CertIssuer { 
    get { return _CertIssuer; } }

  internal string _Status; public string Status { 
    get { return _Status; } }

  /// <summary>
  /// Unlike the other certificate members of this class, Accept is writable, so the handler can
  /// change it.
  /// </summary>
  internal bool _Accept; public bool Accept { 
    get { return _Accept; }
    set { _Accept = value; }
  }

  public TCPServerSSLClientAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerSSLConnectionRequestEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  internal string _SupportedCipherSuites; public string SupportedCipherSuites { 
    get { return _SupportedCipherSuites; } }

  internal string _SupportedSignatureAlgs; public string SupportedSignatureAlgs { 
    get { return _SupportedSignatureAlgs; } }

  /// <summary>
  /// These four settable members let the handler supply certificate settings on the args object for
  /// this connection request.
  /// </summary>
  internal int _CertStoreType; public int CertStoreType { 
    get { return _CertStoreType; }
    set { _CertStoreType = value; }
  }

  internal string _CertStore; public string CertStore { 
    get { return _CertStore; }
    set { _CertStore = value; }
  }

  internal string _CertPassword; public string CertPassword { 
    get { return _CertPassword; }
    set { _CertPassword = value; }
  }

  internal string _CertSubject; public string CertSubject { 
    get { return _CertSubject; }
    set { _CertSubject = value; }
  }

  public TCPServerSSLConnectionRequestEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}

public class TCPServerSSLStatusEventArgs : AsyncEventArgs {
  internal string Charset;

  internal string _ConnectionId; public string ConnectionId { 
    get { return _ConnectionId; } }

  /// <summary>
  /// Message is a read-only text value tied to ConnectionId.
  /// </summary>
  internal string _Message; public string Message { 
    get { return _Message; } }

  public TCPServerSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) { }
}
#endregion
}
