// Minimal declaration: the members TElBaseSocketClient names. The first-commit TElPortKnock.cs stays out (it
// needs the UDP/TCP client units and more of TElSocket); settings are held and a knock raises "unsupported".
using SBStringList;

namespace SBPortKnock
{
	public class TElPortKnock
	{
		public bool UseSocks;
		public int SocksAuthentication;
		public string SocksPassword;
		public int SocksPort;
		public string SocksServer;
		public string SocksUserCode;
		public int SocksVersion;
		public bool SocksUseIPv6;
		public bool UseWebTunneling;
		public string WebTunnelAddress;
		public int WebTunnelAuthentication;
		public string WebTunnelPassword;
		public int WebTunnelPort;
		public string WebTunnelUserId;
		public readonly TElStringList WebTunnelRequestHeaders = new TElStringList();

		public void Knock(string Address, bool Closing)
		{
			throw new System.NotSupportedException("Port knocking is not supported");
		}
	}
}
