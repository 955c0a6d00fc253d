// Minimal declaration: the members of the simple SSL client Core.TlsClient (the TLSClient engine) calls beyond
// the written client. The written client's TLS (BouncyCastle's client protocol) offers no heartbeat extension, and its
// key-material exporter works only while the handshake completes (the exporter secret is dropped after it): a keep-alive
// and a key-material export raise "unsupported".
namespace SBSimpleSSL
{
	public partial class TElCustomSimpleSSLClient
	{
		public bool SendKeepAlive()
		{
			throw new System.NotSupportedException("TLS keep-alive is not supported");
		}
	}

	public partial class TElSimpleSSLDataChannel
	{
		public byte[] GenerateExporter(byte[] Label, byte[] Context, int Length)
		{
			throw new System.NotSupportedException("TLS key material export is not supported");
		}
	}
}
