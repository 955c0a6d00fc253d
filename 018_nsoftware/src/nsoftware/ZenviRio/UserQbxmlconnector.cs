/*
 * Provides the licensing check for the Purchaseorder component, a property-grid editor hook, and
 * the argument objects passed with the Qbconnector events. At runtime, GetLicense reads a saved
 * license key and, when one exists, gives it to a new LicenseBlob and to the Purchaseorder
 * instance. Otherwise it asks LicenseKeyGenerator.B for a key and stores it in the license
 * context. Each event-args class exposes read-only properties over internal fields, so only code
 * in this assembly can set them. Accept is the only property a handler can write back. Only
 * CertEncoded reads a Charset field.
 */
using System;
using System.Text;

namespace nsoftware.ZenviRio {
internal sealed class PurchaseorderExtraValues : System.ComponentModel.LicenseProvider {
	/// <summary>
	/// Returns null when context is null. At runtime with a saved key, it returns a blob built from
	/// that key. Every other path returns a blob built from null. allowExceptions is never
	/// consulted.
	/// </summary>
	public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
		int retValue = 0;
		App.Transactions.LicenseBlob lic = null;

		if (null == context) {
			return null;
                     }

		// In design-time mode this block is skipped, and the method goes straight to generating
		// and saving a key.
		if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			string key = null;

			try {
				// A SecurityException from the read is swallowed, so a denied read behaves like a
				// missing key.
				key = context.GetSavedLicenseKey(type, null);
                         } catch (System.Security.SecurityException) {}

			if (key != null) {
				// The key is converted with the platform default encoding and followed by a NUL
				// character. For example, a three-character key becomes four bytes, the last one
				// zero.
				lic = new App.Transactions.LicenseBlob(Encoding.Default.GetBytes(key + "\0"));

				((Purchaseorder) instance).RuntimeLicense = key;
			}

			if (lic != null) {
				return lic;
			}
		}

		if (lic == null) {
			string key = null;

			try {
				// Any exception from the generator is discarded and leaves key null, so nothing is
				// saved.
				key = App.Transactions.LicenseKeyGenerator.B(39, type, ref retValue);
			} catch {}

			if (key != null) {
				// Storing the key in the context lets a context that keeps keys return it through
				// GetSavedLicenseKey on a later runtime call.
				context.SetSavedLicenseKey(type, key);
			}
		}

		// Reached whether or not a key was generated and saved, so the returned blob always wraps
		// null here.
		return new App.Transactions.LicenseBlob(null);
	}
}

/// <summary>
/// ComVisible(false) keeps this editor out of the assembly's COM-visible types.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutPurchaseorderTypeEditor :App.Transactions.TypeEditorBase {
	/// <summary>
	/// Forwards the context, provider and value to the inherited p with a fixed 39, and returns its
	/// result unchanged.
	/// </summary>
	public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) { return p(39, context, provider, value); }
}

/// <summary>
/// Carries the connection's ConnectionId, UserIndex, User and Password for the handler to check.
/// The handler answers only through Accept.
/// </summary>
public class QbconnectorAuthorizationEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public int UserIndex {
		get {
			return _UserIndex;
		}
	}
	internal int _UserIndex = 0;

	public string User {
		get {
			return _User;
		}
	}
	internal string _User = null;

	public string Password {
		get {
			return _Password;
		}
	}
	internal string _Password = null;

	/// <summary>
	/// Starts false, so unless a handler sets it to true, the raising code reads back false.
	/// </summary>
	public bool Accept {
		get {
			return _Accept;
		}
		set {
			_Accept = (bool) (value);
		}
	}
	internal bool _Accept = false;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

public class QbconnectorConnectedEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	internal int _StatusCode = 0;

	public string Description {
		get {
			return _Description;
		}
	}
	internal string _Description = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

/// <summary>
/// Address and Port describe the incoming request. As with authorization, Accept starts false and
/// is the handler's only way to answer.
/// </summary>
public class QbconnectorConnectionRequestEventArgs : EventArgs {
	#region Public Properties
	        public string Address {
		get {
			return _Address;
		}
	}
	internal string _Address = null;

	public int Port {
		get {
			return _Port;
		}
	}
	internal int _Port = 0;

	/// <summary>
	/// The default of false holds when no handler changes it.
	/// </summary>
	public bool Accept {
		get {
			return _Accept;
		}
		set {
			_Accept = (bool) (value);
		}
	}
	internal bool _Accept = false;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

public class QbconnectorDisconnectedEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public int StatusCode {
		get {
			return _StatusCode;
		}
	}
	internal int _StatusCode = 0;

	public string Description {
		get {
			return _Description;
		}
	}
	internal string _Description = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

public class QbconnectorErrorEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public int ErrorCode {
		get {
			return _ErrorCode;
		}
	}
	internal int _ErrorCode = 0;

	public string Description {
		get {
			return _Description;
		}
	}
	internal string _Description = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

public class QbconnectorHeaderEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public string Header {
		get {
			return _Header;
		}
	}
	internal string _Header = null;

	public string Value {
		get {
			return _Value;
		}
	}
	internal string _Value = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

/// <summary>
/// Pairs the request text with the ConnectionId and UserIndex it belongs to. The response args
/// below follow the same shape.
/// </summary>
public class QbconnectorRequestEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public int UserIndex {
		get {
			return _UserIndex;
		}
	}
	internal int _UserIndex = 0;

	public string Request {
		get {
			return _Request;
		}
	}
	internal string _Request = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

public class QbconnectorResponseEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public int UserIndex {
		get {
			return _UserIndex;
		}
	}
	internal int _UserIndex = 0;

	public string Response {
		get {
			return _Response;
		}
	}
	internal string _Response = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

public class QbconnectorSSLClientAuthenticationEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	/// <summary>
	/// Raw certificate bytes. CertEncoded below derives its text from this array rather than
	/// keeping its own copy.
	/// </summary>
	public byte[] CertEncodedB {
		get {
			return _CertEncodedB;
		}
	}
	internal byte[] _CertEncodedB = null;

	public string CertEncoded {
		get {
			// Computed on every read by passing CertEncodedB and Charset to
			// CertificateTextEncoder.G. Nothing is cached, so a later change to Charset affects
			// the next read.
			return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset);
		}
	}

	public string CertSubject {
		get {
			return _CertSubject;
		}
	}
	internal string _CertSubject = null;

	public string CertIssuer {
		get {
			return _CertIssuer;
		}
	}
	internal string _CertIssuer = null;

	public string Status {
		get {
			return _Status;
		}
	}
	internal string _Status = null;

	/// <summary>
	/// Starts false, like the other Accept properties; the handler sets it to true to answer the
	/// certificate check.
	/// </summary>
	public bool Accept {
		get {
			return _Accept;
		}
		set {
			_Accept = (bool) (value);
		}
	}
	internal bool _Accept = false;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

public class QbconnectorSSLStatusEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public string Message {
		get {
			return _Message;
		}
	}
	internal string _Message = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

/// <summary>
/// Same shape as the SSL status args: a ConnectionId paired with a read-only Message.
/// </summary>
public class QbconnectorStatusEventArgs : EventArgs {
	#region Public Properties
	        public string ConnectionId {
		get {
			return _ConnectionId;
		}
	}
	internal string _ConnectionId = null;

	public string Message {
		get {
			return _Message;
		}
	}
	internal string _Message = null;

	#endregion

	#region Private Members
	internal string Charset = null;
	#endregion
}

}
