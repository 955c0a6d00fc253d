/*
 * Defines the argument objects that a DTLS server hands to its event handlers, with one class for
 * each event kind: connected, connection request, incoming data, disconnected, error, log, client
 * certificate check and TLS status. Public properties are read-only views of internal fields, so
 * only code in this assembly can fill them. Each constructor passes its cancellation token on to
 * AsyncEventArgs. Byte payloads are stored raw and turned into text only when a string property is
 * read.
 */
namespace nsoftware.async.IPWorks {
using System.IO.Compression;
using System.Threading;

	public class DTLSServerConnectedEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionId;
		public string ConnectionId { get { return _ConnectionId; } }

		internal string _SourceAddr;
		public string SourceAddr { get { return _SourceAddr; } }

		internal int _SourcePort;
		public int SourcePort { get { return _SourcePort; } }

		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

		public DTLSServerConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerConnectedEventArgs

	public class DTLSServerConnectionRequestEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _Address;
		public string Address { get { return _Address; } }

		internal int _Port;
		public int Port { get { return _Port; } }

		/// <summary>
		/// Unlike the other fields, this flag has a setter, so a handler can write its decision
		/// back into the same object. It stays false, the default for a bool field, unless assembly
		/// code sets it first.
		/// </summary>
		internal bool _Accept;
		public bool Accept { 
			get {
				return _Accept;
			} set {
				_Accept = value;
			}
		}

		public DTLSServerConnectionRequestEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerConnectionRequestEventArgs

	public class DTLSServerDataInEventArgs : AsyncEventArgs {
		/// <summary>
		/// This encoding name is what Datagram passes to the text codec. Because it is internal, a
		/// handler cannot change how the bytes are decoded.
		/// </summary>
		internal string Charset;
		internal string _ConnectionId;
		public string ConnectionId { get { return _ConnectionId; } }

		internal byte[] _DatagramB;
		/// <summary>
		/// The getter returns the stored array itself, not a copy, so a handler that writes into it
		/// also changes what Datagram decodes afterwards.
		/// </summary>
		public byte[] DatagramB { get { return _DatagramB; } }

		/// <summary>
		/// The text is decoded again from DatagramB on every read and is never cached. Each read
		/// therefore repeats the decoding work and picks up any change made to the array in the
		/// meantime.
		/// </summary>
		public string Datagram {
			get {
				return Common.TextCodec.DecodeText(DatagramB, Charset);
			} 
		}

		public DTLSServerDataInEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerDataInEventArgs

	public class DTLSServerDisconnectedEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionId;
		public string ConnectionId { get { return _ConnectionId; } }

		internal int _StatusCode;
		public int StatusCode { get { return _StatusCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

		public DTLSServerDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerDisconnectedEventArgs

	public class DTLSServerErrorEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionId;
		public string ConnectionId { get { return _ConnectionId; } }

		internal int _ErrorCode;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description;
		public string Description { get { return _Description; } }

		public DTLSServerErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerErrorEventArgs

	public class DTLSServerLogEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionId;
		public string ConnectionId { get { return _ConnectionId; } }

		internal int _LogLevel;
		public int LogLevel { get { return _LogLevel; } }

		internal string _Message;
		public string Message { get { return _Message; } }

		internal string _LogType;
		public string LogType { get { return _LogType; } }

		public DTLSServerLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerLogEventArgs

	public class DTLSServerSSLClientAuthenticationEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionId;
		public string ConnectionId { get { return _ConnectionId; } }

		internal byte[] _CertEncodedB;
		/// <summary>
		/// As with DatagramB, the getter returns the internal array itself, so changes made through
		/// it also change the CertEncoded text.
		/// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }

		/// <summary>
		/// The certificate bytes are decoded with Charset each time this property is read. The
		/// result is only as meaningful as the encoding matches the bytes.
		/// </summary>
		public string CertEncoded {
			get {
				return Common.TextCodec.DecodeText(CertEncodedB, Charset);
			} 
		}

		internal string _CertSubject;
		public string CertSubject { get { return _CertSubject; } }

		internal string _CertIssuer;
		public string CertIssuer { get { return _CertIssuer; } }

		internal string _Status;
		public string Status { get { return _Status; } }

		internal bool _Accept;
		/// <summary>
		/// A handler sets this to give its verdict on the client certificate, after reading the
		/// Status, Subject and Issuer values held in the same object.
		/// </summary>
		public bool Accept { 
			get {
				return _Accept;
			} set {
				_Accept = value;
			}
		}

		public DTLSServerSSLClientAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerSSLClientAuthenticationEventArgs

	public class DTLSServerSSLStatusEventArgs : AsyncEventArgs {
		internal string Charset;
		internal string _ConnectionId;
		public string ConnectionId { get { return _ConnectionId; } }

		internal string _Message;
		public string Message { get { return _Message; } }

		public DTLSServerSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
	} // DTLSServerSSLStatusEventArgs
} // end of namespace nsoftware.async.IPWorks
