using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security.Permissions;
using FtpClient;

namespace nsoftware.GardeLia {
	/// <summary>
	/// Serialization exception for the Wsserver Component
	/// </summary>
	[Serializable]
	public class GardeLiaWsserverException : GardeLiaException {
		/// <summary>
		/// These constructors only forward to the base exception, so messages and inner exceptions
		/// behave exactly as in GardeLiaException.
		/// </summary>
		public GardeLiaWsserverException() : base() {}
		public GardeLiaWsserverException(string msg) : base(msg) {}
		public GardeLiaWsserverException(string msg, Exception e) : base(msg, e) {}
		/// <summary>
		/// Required for deserialization; it has no fields of its own to restore.
		/// </summary>
		protected GardeLiaWsserverException(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Nothing is added to the serialized state, but the override keeps the base data written
		/// under the same security attribute.
		/// </summary>
		[System.Security.SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}
		/// <summary>
		/// Wraps an internal engine error so callers only see the public exception type.
		/// </summary>
		internal GardeLiaWsserverException(EngineException2 e) : base(e) {}
	}

	/// <summary>
	///  The WsserverConnectedEventArgs type represents the ConnectionId, a value that uniquely identifies the connection that generated the Connected event of the Wsserver component.
	/// </summary>
	public class WsserverConnectedEventArgs : EventArgs {
		/// <summary>
		/// Charset is carried on every argument type so text can be decoded from raw bytes on
		/// demand.
		/// </summary>
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

	} /* WsserverConnectedEventArgs */

	/// <summary>
	///  The WsserverConnectionRequestEventArgs type represents parameters of the ConnectionRequest event of the Wsserver component.
	/// </summary>
	public class WsserverConnectionRequestEventArgs : EventArgs {
		/// <summary>
		/// Address, Port and the accept decision are filled in before the handler runs; only Accept
		/// is writable.
		/// </summary>
		internal String Charset;
		internal string _Address;
		internal int _Port;
		/// <summary>
		/// The handler's final value of Accept is what the component reads back to decide whether
		/// to keep the connection.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		///  The IP Address of the incoming connection.
		/// </summary>
		public string Address {
			get { return _Address; }
		} /* Address */

		/// <summary>
		///  The TCP port for the incoming connection.
		/// </summary>
		public int Port {
			get { return _Port; }
		} /* Port */

		/// <summary>
		///  Set this to false by default. If set to true, the connection with the client being connected will be accepted. Otherwise, the connection will be rejected.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		} /* Accept */

	} /* WsserverConnectionRequestEventArgs */

	/// <summary>
	///  The WsserverDataInEventArgs type represents parameters of the DataIn event of the Wsserver component.
	/// </summary>
	public class WsserverDataInEventArgs : EventArgs {
		/// <summary>
		/// The raw bytes are kept and decoded to text only when Text is read.
		/// </summary>
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// DataFormat tells whether Text holds ASCII or hex, so consumers must check it before
		/// parsing.
		/// </summary>
		internal int _DataFormat;
		internal byte[] _TextB;
		internal bool _EOM;
		internal bool _EOL;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  The format in which the data is received.
		/// </summary>
		public int DataFormat {
			get { return _DataFormat; }
		} /* DataFormat */

		/// <summary>
		/// Returns the stored array itself, so changes made by a handler are visible to anyone else
		/// holding it.
		/// </summary>
		public byte[] TextB {
			get { return _TextB; }
		} /* TextB */

		/// <summary>
		///  The data received. This parameter can be expressed in ASCII or Hex depending on the value of DataFormat.
		/// </summary>
		public string Text {
			// Decoded with the connection's Charset on every read; cache the result if Text is
			// used repeatedly.
			get { return FtpClient.StringConverter.F(TextB, Charset);}
		} /* Text */

		/// <summary>
		/// EOM marks the last fragment of a message; data may arrive over several events before it
		/// is set.
		/// </summary>
		public bool EOM {
			get { return _EOM; }
		} /* EOM */

		/// <summary>
		/// EOL marks the end of a line within the received data.
		/// </summary>
		public bool EOL {
			get { return _EOL; }
		} /* EOL */


	} /* WsserverDataInEventArgs */

	/// <summary>
	///  The WsserverDisconnectedEventArgs type represents parameters of the Disconnected event of the Wsserver component.
	/// </summary>
	public class WsserverDisconnectedEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// The status code is set by the closing side and may be absent when the connection simply
		/// dropped.
		/// </summary>
		internal int _StatusCode;
		internal string _Description;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  A status code that may indicate the reason a client closed its connection.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
		} /* StatusCode */
		/// <summary>
		///  A description of StatusCode in human-readable form.
		/// </summary>
		public string Description {
			get { return _Description; }
		} /* Description */

	} /* WsserverDisconnectedEventArgs */

	/// <summary>
	///  The WsserverErrorEventArgs type represents parameters of the Error event of the Wsserver component.
	/// </summary>
	public class WsserverErrorEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// The error code and description describe one failure on the connection named by
		/// ConnectionId.
		/// </summary>
		internal int _ErrorCode;
		internal string _Description;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  An error code denoting the reason this event was fired.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		} /* ErrorCode */
		/// <summary>
		///  A description of the error.
		/// </summary>
		public string Description {
			get { return _Description; }
		} /* Description */

	} /* WsserverErrorEventArgs */

	/// <summary>
	///  The WsserverLogEventArgs type represents parameters of the Log event of the Wsserver component.
	/// </summary>
	public class WsserverLogEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// Handlers can filter on LogLevel, since higher values carry more detail.
		/// </summary>
		internal int _LogLevel;
		internal string _Message;
		internal string _LogType;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  The value indicating how detailed the log message should be.
		/// </summary>
		public int LogLevel {
			get { return _LogLevel; }
		} /* LogLevel */
		/// <summary>
		///  The message to log.
		/// </summary>
		public string Message {
			get { return _Message; }
		} /* Message */
		/// <summary>
		///  The type of log event.
		/// </summary>
		public string LogType {
			get { return _LogType; }
		} /* LogType */

	} /* WsserverLogEventArgs */

	/// <summary>
	///  The WsserverPingEventArgs type represents parameters of the Ping event of the Wsserver component.
	/// </summary>
	public class WsserverPingEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// The payload is raw bytes; Payload decodes them with Charset on each read.
		/// </summary>
		internal byte[] _PayloadB;
		/// <summary>
		/// Response distinguishes a pong, which echoes an earlier ping's payload, from an incoming
		/// ping.
		/// </summary>
		internal bool _Response;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		/// Returns the stored array itself, not a copy.
		/// </summary>
		public byte[] PayloadB {
			get { return _PayloadB; }
		} /* PayloadB */

		/// <summary>
		///  The arbitrary binary data sent along with the Ping, or for a pong, the payload of the originating ping.
		/// </summary>
		public string Payload {
			get { return FtpClient.StringConverter.F(PayloadB, Charset);}
		} /* Payload */

		/// <summary>
		///  True if this is a Pong (if a response to a Ping received), otherwise false (if a Ping received).
		/// </summary>
		public bool Response {
			get { return _Response; }
		} /* Response */

	} /* WsserverPingEventArgs */

	/// <summary>
	///  The WsserverReadyToSendEventArgs type represents parameters of the ReadyToSend event of the Wsserver component.
	/// </summary>
	public class WsserverReadyToSendEventArgs : EventArgs {
		internal String Charset;
		/// <summary>
		/// Raised once the connection can accept more outgoing data.
		/// </summary>
		internal string _ConnectionId;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

	} /* WsserverReadyToSendEventArgs */

	/// <summary>
	///  The WsserverSSLClientAuthenticationEventArgs type represents parameters of the SSLClientAuthentication event of the Wsserver component.
	/// </summary>
	public class WsserverSSLClientAuthenticationEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// The certificate bytes are kept raw; CertEncoded turns them into a string using Charset.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		/// <summary>
		/// The handler's final Accept value decides whether the client certificate is trusted.
		/// </summary>
		internal bool _Accept;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  The client's encoded certificate.
		/// </summary>
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		} /* CertEncodedB */

		/// <summary>
		///  DistinguishedName of the subject of the client certificate.
		/// </summary>
		public string CertSubject {
			get { return _CertSubject; }
		} /* CertSubject */
		/// <summary>
		///  DistinguishedName of the certificate issuer.
		/// </summary>
		public string CertIssuer {
			get { return _CertIssuer; }
		} /* CertIssuer */
		/// <summary>
		///  Status message the SSL/TLS implementation has to return about the chain.
		/// </summary>
		public string Status {
			get { return _Status; }
		} /* Status */
		/// <summary>
		///  Set this to true to tell the component to trust the client certificate.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		} /* Accept */

		/// <summary>
		/// Decoded on every read with the connection's Charset.
		/// </summary>
		public string CertEncoded {
			get { return FtpClient.StringConverter.F(CertEncodedB, Charset);}
		} /* CertEncoded */

	} /* WsserverSSLClientAuthenticationEventArgs */

	/// <summary>
	///  The WsserverSSLConnectionRequestEventArgs type represents parameters of the SSLConnectionRequest event of the Wsserver component.
	/// </summary>
	public class WsserverSSLConnectionRequestEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// Supported cipher suites and signature algorithms are read-only and let the handler
		/// choose a suitable certificate.
		/// </summary>
		internal string _SupportedCipherSuites;
		internal string _SupportedSignatureAlgs;
		/// <summary>
		/// The four certificate fields are writable so the handler can pick a server certificate
		/// per connection; the component reads them after the handler returns.
		/// </summary>
		internal int _CertStoreType;
		internal string _CertStore;
		/// <summary>
		/// The password travels with the store details and is read back together with them.
		/// </summary>
		internal string _CertPassword;
		internal string _CertSubject;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  Comma-separated list of cipher-suites supported by the client to be used for establishing a TLS connection.
		/// </summary>
		public string SupportedCipherSuites {
			get { return _SupportedCipherSuites; }
		} /* SupportedCipherSuites */

		/// <summary>
		///  Comma-separated list of signature-algorithms supported by the client to be used for establishing a TLS connection.
		/// </summary>
		public string SupportedSignatureAlgs {
			get { return _SupportedSignatureAlgs; }
		} /* SupportedSignatureAlgs */

		/// <summary>
		///  This specifies the type of certificate store of the server certificate, maintained in the CertStore property.
		/// </summary>
		public int CertStoreType {
			get { return _CertStoreType; }
			set { _CertStoreType = value; }
		} /* CertStoreType */

		/// <summary>
		///  The location of the certificate store for the certificate to be used to establish SSL/TLS connections.
		/// </summary>
		public string CertStore {
			get { return _CertStore; }
			set { _CertStore = value; }
		} /* CertStore */

		/// <summary>
		///  The password (if any) associated with the certificate to be used for establishing SSL/TLS connections.
		/// </summary>
		public string CertPassword {
			get { return _CertPassword; }
			set { _CertPassword = value; }
		} /* CertPassword */

		/// <summary>
		///  The subject for the certificate to be used for establishing SSL/TLS connections.
		/// </summary>
		public string CertSubject {
			get { return _CertSubject; }
			set { _CertSubject = value; }
		} /* CertSubject */

	} /* WsserverSSLConnectionRequestEventArgs */

	/// <summary>
	///  The WsserverSSLStatusEventArgs type represents parameters of the SSLStatus event of the Wsserver component.
	/// </summary>
	public class WsserverSSLStatusEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		internal string _Message;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  The information message.
		/// </summary>
		public string Message {
			get { return _Message; }
		} /* Message */

	} /* WsserverSSLStatusEventArgs */

	/// <summary>
	///  The WsserverWebSocketOpenRequestEventArgs type represents parameters of the WebSocketOpenRequest event of the Wsserver component.
	/// </summary>
	public class WsserverWebSocketOpenRequestEventArgs : EventArgs {
		internal String Charset;
		internal string _ConnectionId;
		/// <summary>
		/// Request details are read-only; the writable fields form the handshake response.
		/// </summary>
		internal string _RequestURI;
		internal string _HostHeader;
		internal string _OriginHeader;
		/// <summary>
		/// SubProtocols is writable so the handler can set the subprotocol accepted in the reply.
		/// </summary>
		internal string _SubProtocols;
		internal string _Extensions;
		internal string _RequestHeaders;
		/// <summary>
		/// The handler's StatusCode sets the HTTP status of the handshake response, so a
		/// non-success code refuses the upgrade.
		/// </summary>
		internal int _StatusCode;
		/// <summary>
		/// Extra headers set here are added to the handshake response.
		/// </summary>
		internal string _ResponseHeaders;
		/// <summary>
		///  The unique value assigned to the client connection that raised the event.
		/// </summary>
		public string ConnectionId {
			get { return _ConnectionId; }
		} /* ConnectionId */

		/// <summary>
		///  The path from the start of the first line of the WebSocket request.
		/// </summary>
		public string RequestURI {
			get { return _RequestURI; }
		} /* RequestURI */

		/// <summary>
		///  The value of the HTTP Host header.
		/// </summary>
		public string HostHeader {
			get { return _HostHeader; }
		} /* HostHeader */

		/// <summary>
		/// The Origin header as sent by the client, for handlers that check where the request came
		/// from.
		/// </summary>
		public string OriginHeader {
			get { return _OriginHeader; }
		} /* OriginHeader */

		/// <summary>
		///  The subprotocol names for the WebSocket connection.
		/// </summary>
		public string SubProtocols {
			get { return _SubProtocols; }
			set { _SubProtocols = value; }
		} /* SubProtocols */

		/// <summary>
		///  The extensions requested for the WebSocket connection.
		/// </summary>
		public string Extensions {
			get { return _Extensions; }
		} /* Extensions */

		/// <summary>
		///  The HTTP headers received in the WebSocket-Open Request from the client that raised the event.
		/// </summary>
		public string RequestHeaders {
			get { return _RequestHeaders; }
		} /* RequestHeaders */

		/// <summary>
		///  Set this to the HTTP status code to respond with.
		/// </summary>
		public int StatusCode {
			get { return _StatusCode; }
			set { _StatusCode = value; }
		} /* StatusCode */

		/// <summary>
		///  Additional HTTP headers to respond with.
		/// </summary>
		public string ResponseHeaders {
			get { return _ResponseHeaders; }
			set { _ResponseHeaders = value; }
		} /* ResponseHeaders */

	} /* WsserverWebSocketOpenRequestEventArgs */

}
