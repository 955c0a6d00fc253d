// Written from its callers: TlsClientSettingsBase.BuildHandshakeInfo fills it, HandleTlsEstablished reports it
// and disposes it through ValueUtilities.DisposeAndNull.
using System;

namespace Core
{
	public class TlsCallContext : IDisposable
	{
		public string PeerAddress = "";
		public string ProtocolVersion = "";
		public string CipherSuiteName = "";
		public byte[] SessionId = new byte[0];

		public void Dispose()
		{
		}
	}
}
