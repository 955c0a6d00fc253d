using System;
using System.Runtime.InteropServices;

namespace NetworkAdapterHelpers {
	// iphlpapi records as the Windows headers lay them out (fields past the last one read are left off).

	internal enum OperStatus { IfOperStatusUp = 1, IfOperStatusDown, IfOperStatusTesting, IfOperStatusUnknown,
		IfOperStatusDormant, IfOperStatusNotPresent, IfOperStatusLowerLayerDown }

	internal enum DadState { IpDadStateInvalid, IpDadStateTentative, IpDadStateDuplicate, IpDadStateDeprecated,
		IpDadStatePreferred }

	[StructLayout(LayoutKind.Sequential)]
	internal struct SOCKET_ADDRESS { public IntPtr lpSockaddr; public int iSockaddrLength; }

	[StructLayout(LayoutKind.Sequential)]
	internal struct IP_ADAPTER_ADDRESSES
	{
		public uint Length; public int IfIndex; public IntPtr Next; public IntPtr AdapterName;
		public IntPtr FirstUnicastAddress, FirstAnycastAddress, FirstMulticastAddress, FirstDnsServerAddress;
		public IntPtr DnsSuffix, Description, FriendlyName;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] PhysicalAddress;
		public uint PhysicalAddressLength, Flags, Mtu; public int IfType; public OperStatus OperStatus;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)] public int[] Ipv6IfIndexAndZoneId; // Ipv6IfIndex, ZoneIndices[16]
		public IntPtr FirstPrefix; public ulong TransmitLinkSpeed, ReceiveLinkSpeed;
		public IntPtr FirstWinsServerAddress, FirstGatewayAddress; public uint Ipv4Metric, Ipv6Metric;
		public long Luid; public SOCKET_ADDRESS Dhcpv4Server;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct IP_ADAPTER_UNICAST_ADDRESS
	{
		public uint Length, Flags; public IntPtr Next; public SOCKET_ADDRESS Address;
		public int PrefixOrigin, SuffixOrigin; public DadState DadState;
		public uint ValidLifetime, PreferredLifetime, LeaseLifetime; public byte OnLinkPrefixLength;
	}

	// Also the shape of the gateway and WINS server lists.
	[StructLayout(LayoutKind.Sequential)]
	internal struct IP_ADAPTER_DNS_SERVER_ADDRESS { public uint Length, Reserved; public IntPtr Next; public SOCKET_ADDRESS Address; }

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct IP_ADDR_STRING
	{
		public IntPtr Next;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string IpAddress;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string IpMask;
		public uint Context;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct FIXED_INFO
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)] public string HostName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)] public string DomainName;
		public IntPtr CurrentDnsServer; public IP_ADDR_STRING DnsServerList; public uint NodeType;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string ScopeId;
		public uint EnableRouting, EnableProxy, EnableDns;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	internal struct IP_ADAPTER_INFO
	{
		public IntPtr Next; public int ComboIndex;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string AdapterName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)] public string Description;
		public uint AddressLength; [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public byte[] Address;
		public int Index, Type; public uint DhcpEnabled; public IntPtr CurrentIpAddress;
		public IP_ADDR_STRING IpAddressList, GatewayList, DhcpServer; public int HaveWins;
		public IP_ADDR_STRING PrimaryWinsServer, SecondaryWinsServer; public long LeaseObtained, LeaseExpires;
	}

	[StructLayout(LayoutKind.Sequential)]
	internal struct IP_PER_ADAPTER_INFO { public uint AutoconfigEnabled, AutoconfigActive; public IntPtr CurrentDnsServer; public IP_ADDR_STRING DnsServerList; }
}
