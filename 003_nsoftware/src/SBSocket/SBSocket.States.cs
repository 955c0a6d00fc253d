// Written from its caller (Core.WebSocketReaderThread): the SBSocket unit's socket state, in the int form TElSocket.State
// holds (4: connected).
namespace SBSocket
{
	public static class TSBSocketState
	{
		public const int ssConnected = 4;
		// The redirect receiver's names (SBSimpleOAuth2): listening (TElSocket.Listen) and connected.
		public const int lisListening = 5;
		public const int lisConnectedConnected = 4;
	}
}
