using System;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// One network adapter as AdapterInfoConverter fills it from an adapter record.
	/// </summary>
	public class AdapterInfo
	{
		public int ComboIndex = 0;
		public string AdapterName = "";
		public string Description = "";
		public string PhysicalAddress = "";
		public int Index = 0;
		public long Luid = 0;
		public string AdapterType = "";
		public bool DhcpEnabled = false;
		public string IpAddress = "";
		public string IpV6Address = "";
		public string IpV6LinkLocalAddress = "";
		public string SubnetMask = "";
		public string OtherIPAddresses = "";
		public string Gateways = "";
		public string DhcpServers = "";
		public string DnsServers = "";
		public bool UsesWINS = false;
		public string PrimaryWINSServer = "";
		public string SecondaryWINSServer = "";
		public string LeaseObtained = new DateTime(621355968000000000).ToString();
		public string LeaseExpires = new DateTime(621355968000000000).ToString();
		public int ZoneId = 0;
		public string DadState = "";
		public string IpV6DadState = "";
		public string IpV6LinkLocalDadState = "";
		public string OtherDadStates = "";
		public string OperStatus = "";
	}
}
