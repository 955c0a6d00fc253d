using SBKMIPCommon;

// Written from its callers (the simple server, which makes a server per request, and the built-in server's InitServer):
// the initialisation the base server lacks in the first commit: the protocol version and nonce of its responses.
namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer
	{
		public void InitServer(int MajorProtocolVersion, int MinorProtocolVersion, TElKMIPNonce Nonce = null)
		{
			FResponseMessage.ProtocolVersion.Major = MajorProtocolVersion;
			FResponseMessage.ProtocolVersion.Minor = MinorProtocolVersion;
			if (Nonce != null)
				FResponseMessage.Nonce.Assign(Nonce);
		}
	}
}
