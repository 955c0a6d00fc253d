using System;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using nsoftware.BribeNex;
using CertificateTools;
using Asn1Support;

namespace nsoftware.BribeNex {
	/// <summary>
	/// Supplies the component's license: it reads a saved runtime key, or else looks up a
	/// design-time key and records it in the license context.
	/// </summary>
	internal class WebUploadExtraValues: LicenseProvider {
		/// <summary>
		/// Only a null context yields null. Every other path returns a license object. Exceptions
		/// from the key lookups are swallowed, whatever allowExceptions says.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ComponentLicense license = null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					// A failing lookup is treated the same as having no saved key.
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (Exception) {}
				if (key != null) {
					// The key is encoded with Encoding.Default, followed by a single zero byte.
					// Encoding.Default depends on the platform, so a non-ASCII key may produce
					// different bytes on different machines.
					license = new ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
					((WebUpload)instance).RuntimeLicense = key;
				}
				// Returns early only when a saved runtime key existed. Runtime mode without a key
				// falls through to the design-time lookup below.
				if (license != null) return license;
			}
			if (license == null) {
			   string key = null;
			   int offset = 0;
			   try {
				   // Any exception here leaves key null, so nothing is recorded.
				   key = LicenseHelper.FindDesignTimeKey(51, type, ref offset);
			   }
			   catch (Exception) {}
			   // Recording the key lets a later GetSavedLicenseKey call on this context return it.
			   if (key != null) context.SetSavedLicenseKey(type, key);
			}
			// Reached whenever no saved runtime key was found, in either usage mode. The license
			// carries null data instead of key bytes.
			return new ComponentLicense(null);
		}
	}

	/// <summary>
	///   The event args class for the WebUpload WSClientConnected event.
	/// </summary>
	public class WSClientConnectedEventArgs : EventArgs {
		/// <summary>
		/// Holds the charset name used when decoding byte fields to text. The same field appears in
		/// every event args class, so decoding follows WebUpload.Charset.
		/// </summary>
		internal string Charset;
		internal int _StatusCode;
		/// <summary>
		///   The HTTP response code from the server.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } } 
		internal string _Description;
		/// <summary>
		///   The human-readable interpretation of the response code from the server.
		/// </summary>
		public string Description { get { return _Description; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientConnectionStatus event.
	/// </summary>
	public class WSClientConnectionStatusEventArgs : EventArgs {
		internal string Charset;
		internal string _ConnectionEvent;
		/// <summary>
		///   An uninterrupted string of text (e.g., NTLM, kerberos, etc.).
		/// </summary>
		public string ConnectionEvent { get { return _ConnectionEvent; } } 
		internal int _StatusCode;
		/// <summary>
		///   Contains the HTTP response code. A status code of 000 indicates an unrecognized usage or a low-level connection error.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } } 
		internal string _Description;
		/// <summary>
		///   A human-readable interpretation of the status code.
		/// </summary>
		public string Description { get { return _Description; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientDataIn event.
	/// </summary>
	public class WSClientDataInEventArgs : EventArgs {
		internal string Charset;
		internal int _DataFormat;
		/// <summary>
		///   Indicates the format of the incoming data.
		/// </summary>
		public int DataFormat { get { return _DataFormat; } } 
		/// <summary>
		/// This is the raw form. Text, EOM and EOL are read alongside it to tell how a message
		/// splits across events.
		/// </summary>
		internal byte[] _TextB;
		/// <summary>
		///   Contains the data received from the server.
		/// </summary>
		public byte[] TextB { get { return _TextB; } } 
		/// <summary>
		///   Contains the data received from the server, decoded to a string using the charset specified in [WebUpload.Charset].
		/// </summary>
		public string Text { get { return EncodingHelper.ToText(TextB, Charset); } }
		internal bool _EOM;
		/// <summary>
		///   Indicates the end of a message.
		/// </summary>
		public bool EOM { get { return _EOM; } } 
		internal bool _EOL;
		/// <summary>
		///   Indicates the end of a line.
		/// </summary>
		public bool EOL { get { return _EOL; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientDisconnected event.
	/// </summary>
	public class WSClientDisconnectedEventArgs : EventArgs {
		internal string Charset;
		internal int _StatusCode;
		/// <summary>
		///   The HTTP status code for the response.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } } 
		internal string _Description;
		/// <summary>
		///   A human-readable interpretation of the status code.
		/// </summary>
		public string Description { get { return _Description; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientError event.
	/// </summary>
	public class WSClientErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		/// <summary>
		///   ErrorCode is the code associated with the error.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } } 
		internal string _Description;
		/// <summary>
		///   Description is a description of the error.
		/// </summary>
		public string Description { get { return _Description; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientHeader event.
	/// </summary>
	public class WSClientHeaderEventArgs : EventArgs {
		internal string Charset;
		internal string _Field;
		/// <summary>
		///   Indicates the field whose value is being received.
		/// </summary>
		public string Field { get { return _Field; } } 
		internal string _Value;
		/// <summary>
		///   Contains the value of the field specified in Field.
		/// </summary>
		public string Value { get { return _Value; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientLog event.
	/// </summary>
	public class WSClientLogEventArgs : EventArgs {
		internal string Charset;
		internal int _LogLevel;
		/// <summary>
		///   An indication of the importance of the message.
		/// </summary>
		public int LogLevel { get { return _LogLevel; } } 
		internal string _Message;
		/// <summary>
		///   The content of this line of the log.
		/// </summary>
		public string Message { get { return _Message; } } 
		internal string _LogType;
		public string LogType { get { return _LogType; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientPing event.
	/// </summary>
	public class WSClientPingEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _PayloadB;
		/// <summary>
		///   Contains the payload in the received ping.
		/// </summary>
		public byte[] PayloadB { get { return _PayloadB; } }
                /// <summary>
                ///   Contains the payload in the received ping, decoded to a string using the charset specified in {WebUpload.Charset}.
                /// </summary>
                public string Payload { get { return EncodingHelper.ToText(PayloadB, Charset); } }
		internal bool _Response;
		/// <summary>
		///   Indicates whether the ping is a response to a previously sent ping.
		/// </summary>
		public bool Response { get { return _Response; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientReadyToSend event.
	/// </summary>
	public class WSClientReadyToSendEventArgs : EventArgs {
		internal string Charset;
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientRedirect event.
	/// </summary>
	public class WSClientRedirectEventArgs : EventArgs {
		internal string Charset;
		internal string _Location;
		/// <summary>
		///   Contains a URL evaluted to an absolute path. It specifies where the client should go to next, and should not be escaped.
		/// </summary>
		public string Location { get { return _Location; } } 
		/// <summary>
		/// This is the only field with a setter besides the SSL Accept field. The handler writes
		/// its decision here, and the value is read back once the event returns.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		///   Controls whether to perform the redirection.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientSetCookie event.
	/// </summary>
	public class WSClientSetCookieEventArgs : EventArgs {
		internal string Charset;
		internal string _Name;
		/// <summary>
		///   the name of the cookie
		/// </summary>
		public string Name { get { return _Name; } } 
		internal string _Value;
		/// <summary>
		///   the value of the cookie identified by Name
		/// </summary>
		public string Value { get { return _Value; } } 
		internal string _Expires;
		/// <summary>
		///   the expiration date for name=value
		/// </summary>
		public string Expires { get { return _Expires; } } 
		internal string _Domain;
		/// <summary>
		///   the domain for which the cookie is valid
		/// </summary>
		public string Domain { get { return _Domain; } } 
		internal string _Path;
		/// <summary>
		///   the subset of URLs in a domain for which the cookie is valid
		/// </summary>
		public string Path { get { return _Path; } } 
		internal bool _Secure;
		/// <summary>
		///   indicates whether to transmit the cookie over secure transport (SSL)
		/// </summary>
		public bool Secure { get { return _Secure; } } 
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientSSLServerAuthentication event.
	/// </summary>
	public class WSClientSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset;
		internal byte[] _CertEncodedB;
		/// <summary>
		///   The encoded certificate received from the server.
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
                /// <summary>
                ///   The encoded certificate received from the server, decoded to a string using the charset specified in {WebUpload.Charset}.
                /// </summary>
                public string CertEncoded { get { return EncodingHelper.ToText(CertEncodedB, Charset); } }
		internal string _CertSubject;
		/// <summary>
		///   contains the full subject of the certificate
		/// </summary>
		public string CertSubject { get { return _CertSubject; } } 
		internal string _CertIssuer;
		/// <summary>
		///   holds the full issuer of the certificate
		/// </summary>
		public string CertIssuer { get { return _CertIssuer; } } 
		internal string _Status;
		/// <summary>
		///   holds the status of the certificate
		/// </summary>
		public string Status { get { return _Status; } } 
		/// <summary>
		/// The handler's choice is written back through the setter, so this args object must be the
		/// same instance that is read after the event fires.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		///   indicates whether to accept the server certificate
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
	/// <summary>
	///   The event args class for the WebUpload WSClientSSLStatus event.
	/// </summary>
	public class WSClientSSLStatusEventArgs : EventArgs {
		internal string Charset;
		internal string _Message;
		/// <summary>
		///   contains a message received from the server during the SSL handshake
		/// </summary>
		public string Message { get { return _Message; } } 
	}
}
