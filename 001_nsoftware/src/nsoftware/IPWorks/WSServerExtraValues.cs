using System;
using System.ComponentModel;
using System.Text;
using CertificateTools;

namespace nsoftware.IPWorks {
	#region Event Definitions

	#region ConnectedEventArgs

	/// <summary>Provides data for the Connected event.</summary>
    public class WSServerConnectedEventArgs : System.EventArgs {
		
		/// <summary>
		/// Set by the Fire method after construction, never by the constructor. Every args class
		/// carries one for lazy text decoding.
		/// </summary>
		internal string Charset;
		internal string _ConnectionId;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		
		internal WSServerConnectedEventArgs(string connectionid) {
			this._ConnectionId = connectionid;
		}
	}
	#endregion

	#region ConnectionRequestEventArgs

	/// <summary>Provides data for the ConnectionRequest event.</summary>
    public class WSServerConnectionRequestEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _Address;
		internal int _Port;
		/// <summary>
		/// Public Accept writes here. The Fire method copies it back to the caller after the
		/// handler returns.
		/// </summary>
		internal bool _Accept;
		
		/// <summary>The address of the client that is requesting a connection.</summary>
		public string Address { get { return _Address; } }
		/// <summary>The port of the client that is requesting a connection.</summary>
		public int Port { get { return _Port; } }
		/// <summary>This parameter allows the application to reject connections from hosts the user does not wish to honor requests from.</summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
		internal WSServerConnectionRequestEventArgs(string address, int port, bool accept) {
			this._Address = address;
			this._Port = port;
			this._Accept = accept;
		}
	}
	#endregion

	#region DataInEventArgs

	/// <summary>Provides data for the DataIn event.</summary>
    public class WSServerDataInEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		internal int _DataFormat;
		/// <summary>
		/// The array is stored and returned by reference. Changes made through TextB are visible to
		/// later reads of Text.
		/// </summary>
		internal byte[] _TextB;
		internal bool _EOM;
		internal bool _EOL;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>Indicates whether the value of Text is BINARY or TEXT data.</summary>
		public int DataFormat { get { return _DataFormat; } }
		/// <summary>The message contents.</summary>
		public string Text { get { return EventTextDecoder.Decode(_TextB, Charset); } }
		/// <summary>The message contents as bytes.</summary>
		public byte[] TextB { get { return _TextB; } }
		/// <summary>Indicates whether this is the final fragment of the message.</summary>
		public bool EOM { get { return _EOM; } }
		/// <summary>Reserved.</summary>
		public bool EOL { get { return _EOL; } }
		
		/// <summary>
		/// EOM and EOL are stored as given. Decoding of Text is deferred until the property is
		/// read.
		/// </summary>
		internal WSServerDataInEventArgs(string connectionId, int dataFormat, byte[] text, bool EOM, bool EOL) {
			this._ConnectionId = connectionId;
			this._DataFormat = dataFormat;
			this._TextB = text;
			this._EOM = EOM;
			this._EOL = EOL;
		}
	}
	#endregion

	#region DisconnectedEventArgs

	/// <summary>Provides data for the Disconnected event.</summary>
    public class WSServerDisconnectedEventArgs : System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		internal int _StatusCode;
		internal string _Description;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>The WebSocket closure status code contained in the incoming close frame.</summary>
		public int StatusCode { get { return _StatusCode; } }
		/// <summary>Additional information about the WebSocket closure.</summary>
		public string Description { get { return _Description; } }
		
		internal WSServerDisconnectedEventArgs(string connectionId, int statusCode, string description) {
			this._ConnectionId = connectionId;
			this._StatusCode = statusCode;
			this._Description = description;
		}
	}
	#endregion

	#region ErrorEventArgs

	/// <summary>Provides data for the Error event.</summary>
    public class WSServerErrorEventArgs : System.EventArgs {
		
		/// <summary>
		/// Left null when built by ReportEventError, so Description is taken as given with no
		/// charset involved.
		/// </summary>
		internal string Charset;
		internal string _ConnectionId;
		internal int _ErrorCode;
		internal string _Description;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>The WebSocket 4xy or 5xy error code.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>Text describing the error.</summary>
		public string Description { get { return _Description; } }
		
		internal WSServerErrorEventArgs(string connectionId, int errorCode, string description) {
			this._ConnectionId = connectionId;
			this._ErrorCode = errorCode;
			this._Description = description;
		}

		/// <summary>
		/// Used only for handler-error reports, which fill _ErrorCode and _Description directly.
		/// </summary>
		internal WSServerErrorEventArgs() {
		}
	}
	#endregion

	#region LogEventArgs

	/// <summary>Provides data for the Log event.</summary>
    public class WSServerLogEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		
		/// <summary>The ConnectionId of the affected connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>The level of detail that is logged.</summary>
		public int LogLevel { get { return _LogLevel; } }
		/// <summary>The logged message.</summary>
		public string Message { get { return _Message; } }
		/// <summary>The type of entry being logged.</summary>
		public string LogType { get { return _LogType; } }
		
		internal WSServerLogEventArgs(string connectionId, int logLevel, string message, string logType) {
			this._ConnectionId = connectionId;
			this._LogLevel = logLevel;
			this._Message = message;
			this._LogType = logType;
		}
	}
	#endregion

	#region PingEventArgs

	/// <summary>Provides data for the Ping event.</summary>
    public class WSServerPingEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		internal byte[] _PayloadB;
		internal bool _Response;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>The ping or pong message.</summary>
		public string Payload { get { return EventTextDecoder.Decode(_PayloadB, Charset); } }
		/// <summary>The ping or pong message as bytes.</summary>
		public byte[] PayloadB { get { return _PayloadB; } }
		/// <summary>Whether the message is a listener response.</summary>
		public bool Response { get { return _Response; } }
		
		internal WSServerPingEventArgs(string connectionId, byte[] payload, bool response) {
			this._ConnectionId = connectionId;
			this._PayloadB = payload;
			this._Response = response;
		}
	}
	#endregion

	#region ReadyToSendEventArgs

	/// <summary>Provides data for the ReadyToSend event.</summary>
    public class WSServerReadyToSendEventArgs : System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		
		internal WSServerReadyToSendEventArgs(string connectionId) {
			this._ConnectionId = connectionId;
		}
	}
	#endregion

	#region SSLClientAuthenticationEventArgs

	/// <summary>Provides data for the SSLClientAuthentication event.</summary>
    public class WSServerSSLClientAuthenticationEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		/// <summary>
		/// Kept as raw bytes. CertEncoded decodes them with Charset on each read.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		/// <summary>
		/// Backs the settable Accept, which the Fire method returns to its caller.
		/// </summary>
		internal bool _Accept;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>The certificate to be accepted.</summary>
		public string CertEncoded { get { return EventTextDecoder.Decode(_CertEncodedB, Charset); } }
		/// <summary>The certificate to be accepted, as bytes.</summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>The subject of the certificate.</summary>
		public string CertSubject { get { return _CertSubject; } }
		/// <summary>The name of the certificate issuer.</summary>
		public string CertIssuer { get { return _CertIssuer; } }
		/// <summary>The status of the certificate.</summary>
		public string Status { get { return _Status; } }
		/// <summary>This parameter allows the application to accept or reject the client connection based on its credentials.</summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		
		internal WSServerSSLClientAuthenticationEventArgs(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool accept) {
			this._ConnectionId = connectionId;
			this._CertEncodedB = certEncoded;
			this._CertSubject = certSubject;
			this._CertIssuer = certIssuer;
			this._Status = status;
			this._Accept = accept;
		}
	}
	#endregion

	#region SSLConnectionRequestEventArgs

	/// <summary>Provides data for the SSLConnectionRequest event.</summary>
    public class WSServerSSLConnectionRequestEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		internal string _SupportedCipherSuites;
		internal string _SupportedSignatureAlgs;
		internal int _CertStoreType;
		internal string _CertStore;
		internal string _CertPassword;
		/// <summary>
		/// CertStoreType, CertStore, CertPassword and CertSubject are all settable and copied back
		/// by the Fire method.
		/// </summary>
		internal string _CertSubject;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>A pipe-separated list of cipher suites that the client supports.</summary>
		public string SupportedCipherSuites { get { return _SupportedCipherSuites; } }
		/// <summary>A pipe-separated list of signature algorithms that the client supports.</summary>
		public string SupportedSignatureAlgs { get { return _SupportedSignatureAlgs; } }
		/// <summary>The type of the certificate store for CertStore.</summary>
		public int CertStoreType { get { return _CertStoreType; } set { _CertStoreType = value; } }
		/// <summary>The name of the certificate store for the client certificate.</summary>
		public string CertStore { get { return _CertStore; } set { _CertStore = value; } }
		/// <summary>The password for the client certificate's certificate store, if required.</summary>
		public string CertPassword { get { return _CertPassword; } set { _CertPassword = value; } }
		/// <summary>Location of certificate with given certificate subject.</summary>
		public string CertSubject { get { return _CertSubject; } set { _CertSubject = value; } }
		
		internal WSServerSSLConnectionRequestEventArgs(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int certStoreType, string certStore, string certPassword, string certSubject) {
			this._ConnectionId = connectionId;
			this._SupportedCipherSuites = supportedCipherSuites;
			this._SupportedSignatureAlgs = supportedSignatureAlgs;
			this._CertStoreType = certStoreType;
			this._CertStore = certStore;
			this._CertPassword = certPassword;
			this._CertSubject = certSubject;
		}
	}
	#endregion

	#region SSLStatusEventArgs

	/// <summary>Provides data for the SSLStatus event.</summary>
    public class WSServerSSLStatusEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		internal string _Message;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>The text of the status code.</summary>
		public string Message { get { return _Message; } }
		
		internal WSServerSSLStatusEventArgs(string connectionId, string message) {
			this._ConnectionId = connectionId;
			this._Message = message;
		}
	}
	#endregion

	#region WebSocketOpenRequestEventArgs

	/// <summary>Provides data for the WebSocketOpenRequest event.</summary>
    public class WSServerWebSocketOpenRequestEventArgs: System.EventArgs {
		
		internal string Charset;
		internal string _ConnectionId;
		internal string _RequestURI;
		internal string _HostHeader;
		internal string _OriginHeader;
		/// <summary>
		/// Settable together with _StatusCode and _ResponseHeaders. These three are the only values
		/// the Fire method returns.
		/// </summary>
		internal string _SubProtocols;
		internal string _Extensions;
		internal string _RequestHeaders;
		internal int _StatusCode;
		internal string _ResponseHeaders;
		
		/// <summary>Identifies the individual WebSocket connection.</summary>
		public string ConnectionId { get { return _ConnectionId; } }
		/// <summary>The requested URI.</summary>
		public string RequestURI { get { return _RequestURI; } }
		/// <summary>The Host header value in the open request.</summary>
		public string HostHeader { get { return _HostHeader; } }
		/// <summary>The Origin header value in the open request.</summary>
		public string OriginHeader { get { return _OriginHeader; } }
		/// <summary>Provides a strigified JSON array of the requested WebSocket subprotocols.</summary>
		public string SubProtocols { get { return _SubProtocols; } set { _SubProtocols = value; } }
		/// <summary>The pipe-delimited list of extensions that the listener wants to use.</summary>
		public string Extensions { get { return _Extensions; } }
		/// <summary>Provides a stringified JSON object with all of the provided request headers as key/value pairs.</summary>
		public string RequestHeaders { get { return _RequestHeaders; } }
		/// <summary>The WebSocket HTTP code to send to the client.</summary>
		public int StatusCode { get { return _StatusCode; } set { _StatusCode = value; } }
		/// <summary>Provides a stringified JSON array of the requested WebSocket subprotocols.</summary>
		public string ResponseHeaders { get { return _ResponseHeaders; } set { _ResponseHeaders = value; } }
		
		internal WSServerWebSocketOpenRequestEventArgs(string connectionId, string requestURI, string hostHeader, string originHeader, string subProtocols, string extensions, string requestHeaders, int statusCode, string responseHeaders) {
			this._ConnectionId = connectionId;
			this._RequestURI = requestURI;
			this._HostHeader = hostHeader;
			this._OriginHeader = originHeader;
			this._SubProtocols = subProtocols;
			this._Extensions = extensions;
			this._RequestHeaders = requestHeaders;
			this._StatusCode = statusCode;
			this._ResponseHeaders = responseHeaders;
		}
	}
	#endregion

	#endregion

	#region Text Decoding

	/// <summary>
	/// Shared decoder for every byte-backed string property on the event args.
	/// </summary>
	internal static class EventTextDecoder {

		/// <summary>
		/// Null data yields an empty string, never null. A null or empty charset falls back to
		/// UTF-8.
		/// </summary>
		internal static string Decode(byte[] data, string charset) {
			if (data == null) {
				return "";
			}
			Encoding encoding;
			// For example, charset "" decodes bytes 0x48 0x69 as "Hi" using UTF-8.
			try {
				encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
			} catch (ArgumentException) {
				encoding = Encoding.UTF8;
			}
			// Decoding is repeated on every call, so each read of Text, Payload or CertEncoded
			// allocates a new string.
			return encoding.GetString(data);
		}
	}
	#endregion

}
