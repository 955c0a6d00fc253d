/*
 * Supplies a design-time and runtime license provider for WSClient, plus the event-argument
 * classes for a WebSocket server component. Each argument class holds a Charset and internal
 * backing fields, which code in the same assembly fills before the event is raised. Handlers read
 * them through getter-only properties. A few properties also have setters, so a handler can change
 * those values on the same object. Payload bytes are turned into strings only when asked, by
 * decoding them with the stored Charset.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Extends the LicenseProvider base class from System.ComponentModel, which licensed-component
	/// checks call to get a License for a component type.
	/// </summary>
	internal class WSClientExtraValues : LicenseProvider {
		#region License

		/// <summary>
		/// Looks for a key in two places in turn: first a key already saved in the runtime context,
		/// then the helper's key search, whose result is saved into the context.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			CertificateTools.ComponentLicense l = null;
			// If there is no context, there is nowhere to read a saved key from or store one, so
			// no license is returned.
			if (context == null) {
				return null;
			}
			// A saved key is looked up only at runtime. In other usage modes this step is skipped
			// and control goes to the key search.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string s = null;
				// Any exception from the saved-key lookup is swallowed, and s stays null, so a
				// failed lookup counts the same as having no saved key.
				try {
					s = context.GetSavedLicenseKey(type, null);
				} catch (Exception) { }
				if (s != null) {
					// Encodes the key with the system default encoding and adds a NUL terminator
					// before the license is built. The instance must be a WSClient, because the
					// raw key is also copied into its RuntimeLicense.
					l = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(s + "\0"));
					((WSClient)instance).RuntimeLicense = s;
				}
				if (l != null) {
					return l;
				}
			}
			if (l == null) {
				// location is passed by ref, so FindLicenseKey can report back through it, but
				// this method does not read it after the call.
				string key = null;
				int location = 0;
				try {
					key = CertificateTools.LicenseHelper.FindLicenseKey(20, type, ref location);
				} catch (Exception) { }
				if (key != null) {
					// Saving the key into the context lets a later runtime request find it through
					// GetSavedLicenseKey. Errors from the search are swallowed, and a null key
					// saves nothing.
					context.SetSavedLicenseKey(type, key);
				}
			}
			return new CertificateTools.ComponentLicense(null);
		}

		#endregion
	}

	public class WSServerConnectedEventArgs : EventArgs {
		/// <summary>
		/// Charset is the encoding name used by subclasses with byte fields when they build their
		/// string forms. It has no public accessor.
		/// </summary>
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		public WSServerConnectedEventArgs() {
		}
	}

	public class WSServerConnectionRequestEventArgs : EventArgs {
		internal string Charset;
		
		internal string _Address;
		public string Address {
			get { return _Address; }
		}

		internal int _Port;
		public int Port {
			get { return _Port; }
		}

		/// <summary>
		/// Accept has a setter, so a handler can change the value on this same object.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		public WSServerConnectionRequestEventArgs() {
		}
	}

	public class WSServerDataInEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal int _DataFormat;
		public int DataFormat {
			get { return _DataFormat; }
		}

		internal byte[] _TextB;
		public byte[] TextB {
			get { return _TextB; }
		}

		/// <summary>
		/// Text decodes TextB again on every read, so a change to Charset or _TextB shows up on the
		/// next access.
		/// </summary>
		public string Text {
			get { return Asn1Support.EncodingHelper.ToText(TextB, Charset); }
		}

		internal bool _EOM;
		public bool EOM {
			get { return _EOM; }
		}

		internal bool _EOL;
		public bool EOL {
			get { return _EOL; }
		}

		public WSServerDataInEventArgs() {
		}
	}

	public class WSServerDisconnectedEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

		public WSServerDisconnectedEventArgs() {
		}
	}

	public class WSServerErrorEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal int _ErrorCode;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description;
		public string Description {
			get { return _Description; }
		}

		public WSServerErrorEventArgs() {
		}
	}

	public class WSServerLogEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal int _LogLevel;
		public int LogLevel {
			get { return _LogLevel; }
		}

		internal string _Message;
		public string Message {
			get { return _Message; }
		}

		internal string _LogType;
		public string LogType {
			get { return _LogType; }
		}

		public WSServerLogEventArgs() {
		}
	}

	public class WSServerPingEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal byte[] _PayloadB;
		public byte[] PayloadB {
			get { return _PayloadB; }
		}

		/// <summary>
		/// Payload is found the same way as Text, by decoding PayloadB with Charset at the moment
		/// it is read.
		/// </summary>
		public string Payload {
			get { return Asn1Support.EncodingHelper.ToText(PayloadB, Charset); }
		}

		internal bool _Response;
		public bool Response {
			get { return _Response; }
		}

		public WSServerPingEventArgs() {
		}
	}

	public class WSServerReadyToSendEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		public WSServerReadyToSendEventArgs() {
		}
	}

	public class WSServerSSLClientAuthenticationEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal byte[] _CertEncodedB;
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}

		/// <summary>
		/// CertEncoded is decoded from CertEncodedB with Charset each time it is read. The raw
		/// bytes stay available through CertEncodedB.
		/// </summary>
		public string CertEncoded {
			get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); }
		}

		internal string _CertSubject;
		public string CertSubject {
			get { return _CertSubject; }
		}

		internal string _CertIssuer;
		public string CertIssuer {
			get { return _CertIssuer; }
		}

		internal string _Status;
		public string Status {
			get { return _Status; }
		}

		/// <summary>
		/// Of this class's members, only Accept can be changed by a handler. The certificate fields
		/// and Status are read-only.
		/// </summary>
		internal bool _Accept;
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

		public WSServerSSLClientAuthenticationEventArgs() {
		}
	}

	public class WSServerSSLConnectionRequestEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal string _SupportedCipherSuites;
		public string SupportedCipherSuites {
			get { return _SupportedCipherSuites; }
		}

		internal string _SupportedSignatureAlgs;
		public string SupportedSignatureAlgs {
			get { return _SupportedSignatureAlgs; }
		}

		/// <summary>
		/// The four certificate properties in this class are read-write. A handler can replace the
		/// store type, store, password and subject on this object, while the cipher-suite and
		/// signature lists stay read-only.
		/// </summary>
		internal int _CertStoreType;
		public int CertStoreType {
			get { return _CertStoreType; }
			set { _CertStoreType = value; }
		}

		internal string _CertStore;
		public string CertStore {
			get { return _CertStore; }
			set { _CertStore = value; }
		}

		internal string _CertPassword;
		public string CertPassword {
			get { return _CertPassword; }
			set { _CertPassword = value; }
		}

		internal string _CertSubject;
		public string CertSubject {
			get { return _CertSubject; }
			set { _CertSubject = value; }
		}

		public WSServerSSLConnectionRequestEventArgs() {
		}
	}

	public class WSServerSSLStatusEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal string _Message;
		public string Message {
			get { return _Message; }
		}

		public WSServerSSLStatusEventArgs() {
		}
	}

	public class WSServerWebSocketOpenRequestEventArgs : EventArgs {
		internal string Charset;
		
		internal string _ConnectionId;
		public string ConnectionId {
			get { return _ConnectionId; }
		}

		internal string _RequestURI;
		public string RequestURI {
			get { return _RequestURI; }
		}

		internal string _HostHeader;
		public string HostHeader {
			get { return _HostHeader; }
		}

		internal string _OriginHeader;
		public string OriginHeader {
			get { return _OriginHeader; }
		}

		/// <summary>
		/// SubProtocols, StatusCode and ResponseHeaders can be set by a handler. The request data,
		/// meaning the URI, Host, Origin, extensions and request headers, stays read-only.
		/// </summary>
		internal string _SubProtocols;
		public string SubProtocols {
			get { return _SubProtocols; }
			set { _SubProtocols = value; }
		}

		internal string _Extensions;
		public string Extensions {
			get { return _Extensions; }
		}

		internal string _RequestHeaders;
		public string RequestHeaders {
			get { return _RequestHeaders; }
		}

		internal int _StatusCode;
		public int StatusCode {
			get { return _StatusCode; }
			set { _StatusCode = value; }
		}

		internal string _ResponseHeaders;
		public string ResponseHeaders {
			get { return _ResponseHeaders; }
			set { _ResponseHeaders = value; }
		}

		public WSServerWebSocketOpenRequestEventArgs() {
		}
	}
}
