namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// The host-wide network parameters that IpHelperApi.GetNetworkParameters reads.
	/// </summary>
	public class NetworkParameters
	{
		public string hostName = "";
		public string domainName = "";
		public int nodeType;
		public string dnsServer = "";
		public string otherDNSServers = "";
		public string scopeId = "";
		public bool routingEnabled;
		public bool proxyEnabled;
		public bool dnsEnabled;
	}
}
