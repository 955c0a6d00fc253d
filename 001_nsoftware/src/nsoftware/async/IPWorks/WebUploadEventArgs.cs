using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorks {
	/// <summary>
	///  Class for handling LicenseContext validation.
	/// </summary>
	class WebFormExtraValues : System.ComponentModel.LicenseProvider {
		/// <summary>
		/// Returns null only when context is null. In every other case it returns a ProductLicense,
		/// either one built from a saved key or one built from null.
		/// </summary>
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, 
		System.Type type, object instance, bool allowExceptions)
		{
			TlsHandshake.ProductLicense license = null;

			if (context == null) {
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedKey = null;
				try {
					// Any exception from reading the saved key is swallowed. A failed read then
					// acts like a missing key, and control falls through to the lookup below.
					savedKey = context.GetSavedLicenseKey(type, null);
				} catch {}

				//dynamic licensing
				if (savedKey != null) {
					// The key gets a trailing "\0" before encoding, so the bytes handed over
					// always end in a zero byte. For example, "AB" becomes 0x41 0x42 0x00.
					// Encoding.Default depends on the platform, so non-ASCII keys may encode
					// differently between runtimes.
					license = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
					((WebForm)instance).RuntimeLicense = savedKey;
				}

				// Returning here means a saved runtime key is never replaced by the lookup below.
				if (license != null) {
					return license;
				}
			}

			//static license blob
			if (license == null) {
				string sResult = null;
				int elapsed = 0;
				try {
					// Exceptions are swallowed, so a failed lookup leaves sResult null and nothing
					// is saved.
					sResult = TlsHandshake.LicenseHelper.GetLicenseKey(49, type, ref elapsed);
				} catch {}

				if (sResult != null) {
					// The key is stored in the context so that a later runtime GetSavedLicenseKey
					// call can find it.
					context.SetSavedLicenseKey(type, sResult);
				}
			}

			//unlicensed or development mode
			
			return new TlsHandshake.ProductLicense(null);
		
		}
	}
}

namespace nsoftware.@async.IPWorks {

	/// <summary>
	/// Arguments for WebUploadConnected event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadConnected event.
	///</summary>
	public class WebUploadConnectedEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		/// <summary>
		/// The cancellation token goes to the AsyncEventArgs base, and the fields are filled in
		/// internally after construction.
		/// </summary>
		public WebUploadConnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The HTTP status code returned in response to a connection attempt.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }}

		/// <summary>
		///The text description that accompanies StatusCode. 
		/// </summary>
		public string Description {
			get { return _Description; }}

	}

	/// <summary>
	/// Arguments for WebUploadConnectionStatus event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadConnectionStatus event.
	///</summary>
	public class WebUploadConnectionStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;

		public WebUploadConnectionStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	
		/// <summary>
		///Connection event string, e.g. RESOLVING, CONNECTING, CONNECTED. 
		/// </summary>
		public string ConnectionEvent {
			get { return _ConnectionEvent; }}

		/// <summary>
		///HTTP status code. 
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }}

		/// <summary>
		///Connection description. 
		/// </summary>
		public string Description {
			get { return _Description; }}

	}

	/// <summary>
	/// Arguments for WebUploadDisconnected event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadDisconnected event.
	///</summary>
	public class WebUploadDisconnectedEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		public WebUploadDisconnectedEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The HTTP status code returned immediately prior to the disconnection. 
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }}

		/// <summary>
		///The text description that accompanies the StatusCode. 
		/// </summary>
		public string Description {
			get { return _Description; }}

	}

	/// <summary>
	/// Arguments for WebUploadEndTransfer event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadEndTransfer event.
	///</summary>
	public class WebUploadEndTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;

		public WebUploadEndTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The direction of transfer (1 ??? receiving, 2 ??? sending). 
		/// </summary>
		public int Direction {
			get { return _Direction; }}

	}

	/// <summary>
	/// Arguments for WebUploadError event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadError event.
	///</summary>
	public class WebUploadErrorEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public WebUploadErrorEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///Error code. 
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }}

		/// <summary>
		///Description of the error. 
		/// </summary>
		public string Description {
			get { return _Description; }}

	}

	/// <summary>
	/// Arguments for WebUploadHeader event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadHeader event.
	///</summary>
	public class WebUploadHeaderEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Field;
		internal string _Value;

		public WebUploadHeaderEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///Field the header applies to. 
		/// </summary>
		public string Field {
			get { return _Field; }}

		/// <summary>
		///Value of the header. 
		/// </summary>
		public string Value {
			get { return _Value; }}

	}

	/// <summary>
	/// Arguments for WebUploadLog event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadLog event.
	///</summary>
	public class WebUploadLogEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;

		public WebUploadLogEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The level of log event detail (0-3). 
		/// </summary>
		public int LogLevel {
			get { return _LogLevel; }}

		/// <summary>
		///The log message. 
		/// </summary>
		public string Message {
			get { return _Message; }}

		/// <summary>
		///The type of log message. 
		/// </summary>
		public string LogType {
			get { return _LogType; }}

	}

	/// <summary>
	/// Arguments for WebUploadRedirect event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadRedirect event.
	///</summary>
	public class WebUploadRedirectEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Location;
		internal bool _Accept;

		public WebUploadRedirectEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The URL the client is redirected to. 
		/// </summary>
		public string Location {
			get { return _Location; }}

		/// <summary>
		///Whether the redirect should be followed. Default is True. 
		/// </summary>
		public bool Accept {
			get { return _Accept; }
		// Accept is the only writable member of this type, so an event handler can change it.
		set {  _Accept = value; }}

	}

	/// <summary>
	/// Arguments for WebUploadSetCookie event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadSetCookie event.
	///</summary>
	public class WebUploadSetCookieEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Name;
		internal string _Value;
		internal string _Expires;
		internal string _Domain;
		internal string _Path;
		internal bool _Secure;

		public WebUploadSetCookieEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The cookie's name. 
		/// </summary>
		public string Name {
			get { return _Name; }}

		/// <summary>
		///The value contained in the cookie. 
		/// </summary>
		public string Value {
			get { return _Value; }}

		/// <summary>
		///The date the cookie expires. 
		/// </summary>
		public string Expires {
			get { return _Expires; }}

		/// <summary>
		///The domain the cookie is sent to. 
		/// </summary>
		public string Domain {
			get { return _Domain; }}

		/// <summary>
		///The domain path the cookie applies to. 
		/// </summary>
		public string Path {
			get { return _Path; }}

		/// <summary>
		///True if the cookie should only be sent over a secure connection, False otherwise. 
		/// </summary>
		public bool Secure {
			get { return _Secure; }}

	}

	/// <summary>
	/// Arguments for WebUploadSSLServerAuthentication event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadSSLServerAuthentication event.
	///</summary>
	public class WebUploadSSLServerAuthenticationEventArgs : AsyncEventArgs {
		internal string Charset;
		/// <summary>
		/// The certificate is held as raw bytes, and CertEncoded gives the decoded string form.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;

		public WebUploadSSLServerAuthenticationEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The certificate sent by the server encoded in Base64. 
		/// </summary>
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }}

		public string CertEncoded {
			// This decodes CertEncodedB with Charset on every read, so each access builds a new
			// string. It always reflects the current bytes and charset.
			get { return Common.TextCodec.DecodeText(CertEncodedB, Charset);}
		}

		/// <summary>
		///The name of the subject of the certificate sent by the server, typically in the form of location, organization, and domain. 
		/// </summary>
		public string CertSubject {
			get { return _CertSubject; }}

		/// <summary>
		///The name of the issuer of the certificate sent by the server. 
		/// </summary>
		public string CertIssuer {
			get { return _CertIssuer; }}

		/// <summary>
		///A value specifying the status of the certificate. 
		/// </summary>
		public string Status {
			get { return _Status; }}

		/// <summary>
		///Whether the connection to the host should be accepted. The default is false. 
		/// </summary>
		public bool Accept {
			get { return _Accept; }
		// Accept and its setter let a handler accept the server certificate. The summary states
		// that it is false by default.
		set {  _Accept = value; }}

	}

	/// <summary>
	/// Arguments for WebUploadSSLStatus event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadSSLStatus event.
	///</summary>
	public class WebUploadSSLStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Message;

		public WebUploadSSLStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The message received from the secure server. 
		/// </summary>
		public string Message {
			get { return _Message; }}

	}

	/// <summary>
	/// Arguments for WebUploadStartTransfer event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadStartTransfer event.
	///</summary>
	public class WebUploadStartTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;

		public WebUploadStartTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The direction of transfer (1 ??? receiving, 2 ??? sending). 
		/// </summary>
		public int Direction {
			get { return _Direction; }}

	}

	/// <summary>
	/// Arguments for WebUploadStatus event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadStatus event.
	///</summary>
	public class WebUploadStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _HTTPVersion;
		internal int _StatusCode;
		internal string _Description;

		public WebUploadStatusEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The HTTP version returned by the server in response. 
		/// </summary>
		public string HTTPVersion {
			get { return _HTTPVersion; }}

		/// <summary>
		///The HTTP status code returned by the remote host.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }}

		/// <summary>
		///The text description that accompanies the StatusCode. 
		/// </summary>
		public string Description {
			get { return _Description; }}

	}

	/// <summary>
	/// Arguments for WebUploadTransfer event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadTransfer event.
	///</summary>
	public class WebUploadTransferEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _Direction;
		/// <summary>
		/// This is a long so that counts past int's maximum of 2,147,483,647 bytes, about 2 GB, do
		/// not overflow.
		/// </summary>
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;

		public WebUploadTransferEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The direction of transfer (1 ??? receiving, 2 ??? sending). 
		/// </summary>
		public int Direction {
			get { return _Direction; }}

		/// <summary>
		///The total number of bytes transferred in the current transaction. 
		/// </summary>
		public long BytesTransferred {
			get { return _BytesTransferred; }}

		/// <summary>
		///The percent of the file transferred so far in the current transaction. 
		/// </summary>
		public int PercentDone {
			get { return _PercentDone; }}

		public byte[] TextB {
			get { return _TextB; }}

		public string Text {
			// This decodes TextB with Charset on each read, like CertEncoded. TextB keeps the raw
			// bytes for data that is not text.
			get { return Common.TextCodec.DecodeText(TextB, Charset);}
		}

	}

	/// <summary>
	/// Arguments for WebUploadUploadProgress event
	/// </summary>
	///<summary>
	///Arguments for the WebUploadUploadProgress event.
	///</summary>
	public class WebUploadUploadProgressEventArgs : AsyncEventArgs {
		internal string Charset;
		internal int _PercentDone;

		public WebUploadUploadProgressEventArgs(System.Threading.CancellationToken cancellationToken) : base(cancellationToken) {
		}
	

		/// <summary>
		///The percent of the file sent so far in the current transaction. 
		/// </summary>
		public int PercentDone {
			get { return _PercentDone; }}

	}
}
