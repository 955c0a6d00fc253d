using System;

namespace nsoftware.async.GardeLia {		



	/// <summary>
	///   The event args object for the OnConnected event.
	/// </summary>
	public partial class WsclientConnectedEventArgs : EventArgs {

		/// <summary>
		///   The HTTP status code that was returned by the server.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		/// <summary>
		/// Public fields are filled by the Fire* methods before the handler runs. Handlers should
		/// read the properties.
		/// </summary>
		public int _StatusCode;
		/// <summary>
		///   The server description of the HTTP status code that was returned.
		/// </summary>
		public String Description { get { return _Description; } }
		public String _Description;
	}
		

	/// <summary>
	///   The event args object for the OnConnectionStatus event.
	/// </summary>
	public partial class WsclientConnectionStatusEventArgs : EventArgs {

		/// <summary>
		///   The type of connection event.
		/// </summary>
		public String ConnectionEvent { get { return _ConnectionEvent; } }
		public String _ConnectionEvent;
		/// <summary>
		///   The status code of the event.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		public int _StatusCode;
		/// <summary>
		///   The description of the event.
		/// </summary>
		public String Description { get { return _Description; } }
		public String _Description;
	}
		

	/// <summary>
	///   The event args object for the OnDataIn event.
	/// </summary>
	public partial class WsclientDataInEventArgs : EventArgs {

		/// <summary>
		///   The format in which data was received.
		/// </summary>
		public int DataFormat { get { return _DataFormat; } }
		public int _DataFormat;
		/// <summary>
		///   The data being received.
		/// </summary>
		public byte[] TextB { get { return _TextB; } }
		public byte[] _TextB;
		/// <summary>
		/// Decodes on every read. A null Charset falls back to the platform default encoding. An
		/// unknown charset name makes GetEncoding throw. A null TextB makes GetString throw.
		/// </summary>
		public String Text { get { return this.Charset == null ? System.Text.Encoding.Default.GetString((Byte[])(TextB)) : System.Text.Encoding.GetEncoding(this.Charset).GetString((Byte[])(TextB)); } }
		/// <summary>
		///   Whether this data completes the message.
		/// </summary>
		public bool EOM { get { return _EOM; } }
		/// <summary>
		/// Data for one message can arrive in several events. Only the last chunk has EOM set to
		/// true.
		/// </summary>
		public bool _EOM;
		/// <summary>
		///   Whether this data completes a line.
		/// </summary>
		public bool EOL { get { return _EOL; } }
		public bool _EOL;
	}
		

	/// <summary>
	///   The event args object for the OnDisconnected event.
	/// </summary>
	public partial class WsclientDisconnectedEventArgs : EventArgs {

		/// <summary>
		///   The status code of the disconnection.
		/// </summary>
		public int StatusCode { get { return _StatusCode; } }
		public int _StatusCode;
		/// <summary>
		///   The description of the disconnection.
		/// </summary>
		public String Description { get { return _Description; } }
		public String _Description;
	}
		

	/// <summary>
	///   The event args object for the OnError event.
	/// </summary>
	public partial class WsclientErrorEventArgs : EventArgs {

		/// <summary>
		///   An error code.
		/// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
		public int _ErrorCode;
		/// <summary>
		///   A description of the accompanying error.
		/// </summary>
		public String Description { get { return _Description; } }
		public String _Description;
	}
		

	/// <summary>
	///   The event args object for the OnHeader event.
	/// </summary>
	public partial class WsclientHeaderEventArgs : EventArgs {

		/// <summary>
		///   The name of the header corresponding to Value.
		/// </summary>
		public String Field { get { return _Field; } }
		public String _Field;
		/// <summary>
		///   The header value corresponding to Field.
		/// </summary>
		public String Value { get { return _Value; } }
		public String _Value;
	}
		

	/// <summary>
	///   The event args object for the OnLog event.
	/// </summary>
	public partial class WsclientLogEventArgs : EventArgs {

		/// <summary>
		///   The level of the log message.
		/// </summary>
		public int LogLevel { get { return _LogLevel; } }
		public int _LogLevel;
		/// <summary>
		///   The content of the log message.
		/// </summary>
		public String Message { get { return _Message; } }
		public String _Message;
		/// <summary>
		///   The type of the log message.
		/// </summary>
		public String LogType { get { return _LogType; } }
		public String _LogType;
	}
		

	/// <summary>
	///   The event args object for the OnPing event.
	/// </summary>
	public partial class WsclientPingEventArgs : EventArgs {

		/// <summary>
		///   The binary content of the ping
		/// </summary>
		public byte[] PayloadB { get { return _PayloadB; } }
		public byte[] _PayloadB;
		/// <summary>
		/// Decoded the same way as DataIn Text: Encoding.Default when Charset is null. A null
		/// payload makes the read throw.
		/// </summary>
		public String Payload { get { return this.Charset == null ? System.Text.Encoding.Default.GetString((Byte[])(PayloadB)) : System.Text.Encoding.GetEncoding(this.Charset).GetString((Byte[])(PayloadB)); } }
		/// <summary>
		///   Indicates whether the ping is a response.
		/// </summary>
		public bool Response { get { return _Response; } }
		public bool _Response;
	}


	/// <summary>
	///   The event args object for the OnReadyToSend event.
	/// </summary>
	public partial class WsclientReadyToSendEventArgs : EventArgs {}
		

	/// <summary>
	///   The event args object for the OnRedirect event.
	/// </summary>
	public partial class WsclientRedirectEventArgs : EventArgs {

		/// <summary>
		///   The target URI of the redirect.
		/// </summary>
		public String Location { get { return _Location; } }
		public String _Location;
		/// <summary>
		///   Whether or not the redirect should be accepted.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		/// <summary>
		/// The handler's final value is copied back into the engine's accept array after the
		/// handler returns.
		/// </summary>
		public bool _Accept;
	}
		

	/// <summary>
	///   The event args object for the OnSetCookie event.
	/// </summary>
	public partial class WsclientSetCookieEventArgs : EventArgs {

		/// <summary>
		///   The name of the cookie.
		/// </summary>
		public String Name { get { return _Name; } }
		public String _Name;
		/// <summary>
		///   The value of the cookie.
		/// </summary>
		public String Value { get { return _Value; } }
		public String _Value;
		/// <summary>
		///   The expiration time of the cookie.
		/// </summary>
		public String Expires { get { return _Expires; } }
		public String _Expires;
		/// <summary>
		///   The domain of the cookie.
		/// </summary>
		public String Domain { get { return _Domain; } }
		public String _Domain;
		/// <summary>
		///   The path of the cookie.
		/// </summary>
		public String Path { get { return _Path; } }
		public String _Path;
		/// <summary>
		///   Specifies if the cookie is secure.
		/// </summary>
		public bool Secure { get { return _Secure; } }
		public bool _Secure;
	}
		

	/// <summary>
	///   The event args object for the OnSSLServerAuthentication event.
	/// </summary>
	public partial class WsclientSSLServerAuthenticationEventArgs : EventArgs {

		/// <summary>
		///   The encoded certificate being presented by the server.
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		public byte[] _CertEncodedB;
		/// <summary>
		/// A new Base64 string is produced on every read. For example, the bytes {1,2,3} become
		/// "AQID".
		/// </summary>
		public String CertEncoded { get { return Convert.ToBase64String((Byte[])(CertEncodedB)); } }
		/// <summary>
		///   The name of the certificate being presented by the server.
		/// </summary>
		public String CertSubject { get { return _CertSubject; } }
		public String _CertSubject;
		/// <summary>
		///   The name of the certificate issuer.
		/// </summary>
		public String CertIssuer { get { return _CertIssuer; } }
		public String _CertIssuer;
		/// <summary>
		///   The status of the certificate.
		/// </summary>
		public String Status { get { return _Status; } }
		public String _Status;
		/// <summary>
		///   Indicates if the server's certificate is acceptable (i.e. the source is trusted).
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		/// <summary>
		/// The starting value comes from the engine. Whatever the handler leaves here after
		/// returning decides whether the certificate is accepted.
		/// </summary>
		public bool _Accept;
	}
		

	/// <summary>
	///   The event args object for the OnSSLStatus event.
	/// </summary>
	public partial class WsclientSSLStatusEventArgs : EventArgs {

		/// <summary>
		///   Message concerning the state of the connection.
		/// </summary>
		public String Message { get { return _Message; } }
		public String _Message;
	}
	 
}
