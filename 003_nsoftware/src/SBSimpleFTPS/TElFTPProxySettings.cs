// Written from its callers: the FTP proxy settings TElSimpleFTPSClient.SetupSocketAddress reads (a proxy
// type other than 0 with a host sends the control connection to the proxy).
namespace SBSimpleFTPS
{
	public class TElFTPProxySettings
	{
		public int ProxyType;
		public string Host = "";
		public int Port = 21;
	}
}
