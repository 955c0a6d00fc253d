/*
 * Looks up a license for the OAuth component and defines the argument objects passed to OData
 * event handlers. At runtime the license provider first tries a key saved in the license context
 * and hands it to the component instance. If no saved key is found, it asks LicenseHelper for a
 * runtime key and saves that key into the context. Each event-args class passes a cancellation
 * token to its base and exposes internal fields through read-only getters. Each class also keeps a
 * Charset, which the two classes with raw byte fields use to decode those bytes into strings when
 * read.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using TlsHandshake;
using Common;

namespace nsoftware.async.IPWorks{

/// <summary>
/// License provider that either loads a saved key into the component or records a runtime key in
/// the context so a later lookup can find it.
/// </summary>
internal class OAuthExtraValues:LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
    License l = null;
	
    // Without a context there is nothing to read or save, so no license is returned.
    if (context == null)
      return null;

    // Saved keys are read only at runtime; at design time control goes straight to the runtime-key
    // lookup below.
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string key = null;
      // Any exception from the context is swallowed and treated as no saved key.
      try {
        key = context.GetSavedLicenseKey(type, null);
      } catch {
      }
      if (key != null) {
        // The key is encoded with the system default encoding plus a trailing NUL, so a
        // three-character key becomes four bytes ending in zero. The key is also copied onto the
        // instance, which must be an OAuth object or the cast throws.
        l = new ProductLicense(Encoding.Default.GetBytes(key + "\0"));
        ((OAuth)instance).RuntimeLicense = key;
      }

      if (l != null)
        return l;
    }

    // Reached at design time, or at runtime when no saved key was found.
    if (l == null) {
      string key = null;
      int res = 0;
      try {
        // A failed lookup is swallowed and leaves key null, so nothing is saved.
        key = LicenseHelper.GetRuntimeKey(75, type, ref res);
      } catch {
      }
      if (key != null) {
        // Saving the key here is what lets a later runtime call find it through GetSavedLicenseKey
        // above.
        context.SetSavedLicenseKey(type, key);
      }
    }

    // This path returns a license built from no key data, even when a runtime key was just saved.
    return new ProductLicense(null);
  }
}
/// <summary>
/// Connection result handed to handlers as a status code and description.
/// </summary>
public class ODataConnectedEventArgs : AsyncEventArgs {

	internal string Charset;
	internal int _StatusCode;
	internal string _Description;

	public ODataConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	public string Description {
		get {
			return _Description;
		}
	}
}

public class ODataDisconnectedEventArgs : AsyncEventArgs {

	internal string Charset;
	internal int _StatusCode;
	internal string _Description;

	public ODataDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	public string Description {
		get {
			return _Description;
		}
	}
}

/// <summary>
/// Marks the end of a transfer in the direction given by Direction.
/// </summary>
public class ODataEndTransferEventArgs : AsyncEventArgs {

	internal string Charset;
	internal int _Direction;

	public ODataEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public int Direction {
		get {
			return _Direction;
		}
	}
}

public class ODataEntityEventArgs : AsyncEventArgs {

	internal string Charset;
	internal string _Name;

	public ODataEntityEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public string Name {
		get {
			return _Name;
		}
	}
}

/// <summary>
/// Describes one parsed entry, including its ETag.
/// </summary>
public class ODataEntryEventArgs : AsyncEventArgs {

	internal string Charset;
	internal string _Id;
	internal string _Title;
	internal string _Summary;
	internal string _ETag;

	public ODataEntryEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public string Id {
		get {
			return _Id;
		}
	}
	public string Title {
		get {
			return _Title;
		}
	}
	public string Summary {
		get {
			return _Summary;
		}
	}
	public string ETag {
		get {
			return _ETag;
		}
	}
}

/// <summary>
/// Error details passed to handlers as a numeric code and a description.
/// </summary>
public class ODataErrorEventArgs : AsyncEventArgs {

	internal string Charset;
	internal int _ErrorCode;
	internal string _Description;

	public ODataErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public int ErrorCode {
		get {
			return _ErrorCode;
		}
	}
	public string Description {
		get {
			return _Description;
		}
	}
}

public class ODataHeaderEventArgs : AsyncEventArgs {

	internal string Charset;
	internal string _Field;
	internal string _Value;

	public ODataHeaderEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public string Field {
		get {
			return _Field;
		}
	}
	public string Value {
		get {
			return _Value;
		}
	}
}

public class ODataLogEventArgs : AsyncEventArgs {

	internal string Charset;
	internal int _LogLevel;
	internal string _Message;
	internal string _LogType;

	public ODataLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public int LogLevel {
		get {
			return _LogLevel;
		}
	}
	public string Message {
		get {
			return _Message;
		}
	}
	public string LogType {
		get {
			return _LogType;
		}
	}
}

/// <summary>
/// Describes one property: its name, type name and whether it may be null.
/// </summary>
public class ODataPropertyEventArgs : AsyncEventArgs {

	internal string Charset;
	internal string _Name;
	internal string _TypeName;
	internal bool _Nullable;

	public ODataPropertyEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public string Name {
		get {
			return _Name;
		}
	}
	public string TypeName {
		get {
			return _TypeName;
		}
	}
	public bool Nullable {
		get {
			return _Nullable;
		}
	}
}

/// <summary>
/// One cookie received from the server, split into its attributes.
/// </summary>
public class ODataSetCookieEventArgs : AsyncEventArgs {

	internal string Charset;
	internal string _Name;
	internal string _Value;
	internal string _Expires;
	internal string _Domain;
	internal string _Path;
	internal bool _Secure;

	public ODataSetCookieEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public string Name {
		get {
			return _Name;
		}
	}
	public string Value {
		get {
			return _Value;
		}
	}
	public string Expires {
		get {
			return _Expires;
		}
	}
	public string Domain {
		get {
			return _Domain;
		}
	}
	public string Path {
		get {
			return _Path;
		}
	}
	public bool Secure {
		get {
			return _Secure;
		}
	}
}

/// <summary>
/// Server certificate details passed to a handler that decides whether to accept the certificate.
/// </summary>
public class ODataSSLServerAuthenticationEventArgs : AsyncEventArgs {

	internal string Charset;
	internal byte[] _CertEncodedB;
	internal string _CertSubject;
	internal string _CertIssuer;
	internal string _Status;
	internal bool _Accept;

	public ODataSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public byte[] CertEncodedB {
		get {
			return _CertEncodedB;
		}
	}

	/// <summary>
	/// Decoded again on every read from CertEncodedB using Charset, so both must be set before a
	/// handler reads it.
	/// </summary>
	public string CertEncoded {
		get {
			return TextCodec.DecodeText(CertEncodedB, Charset);
		}
	}

	public string CertSubject {
		get {
			return _CertSubject;
		}
	}
	public string CertIssuer {
		get {
			return _CertIssuer;
		}
	}
	public string Status {
		get {
			return _Status;
		}
	}
	/// <summary>
	/// The only settable member in these classes; a handler writes its accept decision here.
	/// </summary>
	public bool Accept {
		get {
			return _Accept;
		}
		set {
			_Accept = value;
		}
	}
}

public class ODataSSLStatusEventArgs : AsyncEventArgs {

	internal string Charset;
	internal string _Message;

	public ODataSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public string Message {
		get {
			return _Message;
		}
	}
}

public class ODataStartTransferEventArgs : AsyncEventArgs {

	internal string Charset;
	internal int _Direction;

	public ODataStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public int Direction {
		get {
			return _Direction;
		}
	}
}

/// <summary>
/// Status line details: HTTP version, status code and description.
/// </summary>
public class ODataStatusEventArgs : AsyncEventArgs {

	internal string Charset;
	internal string _HTTPVersion;
	internal int _StatusCode;
	internal string _Description;

	public ODataStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public string HTTPVersion {
		get {
			return _HTTPVersion;
		}
	}
	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	public string Description {
		get {
			return _Description;
		}
	}
}

/// <summary>
/// Progress of a transfer: byte count, percent done and the chunk of data.
/// </summary>
public class ODataTransferEventArgs : AsyncEventArgs {

	internal string Charset;
	internal int _Direction;
	internal long _BytesTransferred;
	internal int _PercentDone;
	internal byte[] _TextB;

	public ODataTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	public int Direction {
		get {
			return _Direction;
		}
	}
	public long BytesTransferred {
		get {
			return _BytesTransferred;
		}
	}
	public int PercentDone {
		get {
			return _PercentDone;
		}
	}
	public byte[] TextB {
		get {
			return _TextB;
		}
	}

	/// <summary>
	/// Decoded on each read from TextB using Charset, while TextB still gives the raw bytes.
	/// </summary>
	public string Text {
		get {
			return TextCodec.DecodeText(TextB, Charset);
		}
	}
}
}
