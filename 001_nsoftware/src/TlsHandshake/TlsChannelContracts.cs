using System.Collections;
using System.Threading.Tasks;

namespace TlsHandshake
{
	// The TLS reader and transport contracts of the asynchronous TCP channel, moved unchanged out of 2Eg.cs
	// (which stays out of the build with the async crypto layer), plus the reader members the transport and
	// the channel call.
	internal interface ITlsConnection
	{
		bool HasPendingPlaintext();
		/// <summary>
		/// Follows the buffer, offset, count convention: the call works on buffer[offset] through
		/// buffer[offset + count - 1].
		/// </summary>
		int ReadPlaintextBuffer(byte[] buffer,int offset,int count);
		Task WriteAsync(byte[] buffer,int offset,int count);
		Task WriteFragmentAsync(byte[] buffer,int offset,int count,int length);
		object GetApplicationHandler();
		object GetNoneValue();
		Hashtable GetExtensionsTable();
		Task SendHandshakeMessageAsync(HandshakeMessage2 message);
		void SetExpectedHostName(string hostName);
		void SetServerName(string serverName);
		void SetServerMode(bool value);
		void SetKeyProvider(Certificate2 value);
		void SetApplicationHandler(object value);
		void SetCipherOptions(int value);
		void SetCertificateProvider(ConnectionSettings3 value);
		void SetCheckPeerCertificate(bool value);
		void SetSecureRenegotiation(bool value);
		void SetPrivateKeyPem(string value);
		void SetHandlerState(object value);
		Task ReadHandshakeAsync();
		void SetAllowResumption(bool value);
		// Called by the transport (TcpClientSocket) and the channel (ProxyTunnel.HandleSslCompletion).
		bool IsDirect();
		int Consume(byte[] buffer, int offset, int count);
		object GetSessionCredential();
		// The channel whose cancellation token the handshake runs under (the TLS client, ClientHandshake).
		void SetParentContext(HandshakeBase context);
	}
	internal interface HandshakeMessage2
	{
		Task<int> ReadBufferedAsync(byte[] buffer,int offset,int count);
		Task ReadFromSocketAsync(byte[] buffer,int offset,int count,int flags,int timeout);
		void SendPending(byte[] data);
		Task OnEarlyCloseAsync(MailException error);
		Task OnNoOpAsync();
		void ResetReader(bool value);
		Task StopSessionAsync();
	}
}
