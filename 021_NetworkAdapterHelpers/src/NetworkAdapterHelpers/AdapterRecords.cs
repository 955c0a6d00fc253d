using System;
using System.Runtime.InteropServices;
using nsoftware.Sys.Internal.Public;

namespace NetworkAdapterHelpers {
	// Views of the records iphlpapi fills in (through IpHelperStandIn where it stands in for iphlpapi).

	//FIXED_INFO from GetNetworkParams
	internal sealed class HostNetworkInfo : StructBase
	{
		private FIXED_INFO info;

		internal HostNetworkInfo() : base(IntPtr.Zero, null)
		{
			Fill((IntPtr b, ref int s) => IpHelperStandIn.GetNetworkParams(b, ref s));
			info = Read<FIXED_INFO>();
		}

		internal string HostName() { return info.HostName; }
		internal string DomainName() { return info.DomainName; }
		internal int NodeType() { return (int)info.NodeType; }
		internal string ScopeId() { return info.ScopeId; }
		internal bool RoutingEnabled() { return info.EnableRouting != 0; }
		internal bool ProxyEnabled() { return info.EnableProxy != 0; }
		internal bool DnsEnabled() { return info.EnableDns != 0; }
		internal IpAddressEntry CurrentDnsServer() { return IpAddressEntry.At(info.CurrentDnsServer, this); }
		internal IpAddressEntry DnsServerList()
		{
			return new IpAddressEntry(Pointer + (int)Marshal.OffsetOf(typeof(FIXED_INFO), "DnsServerList"), this);
		}
	}

	//IP_ADDR_STRING
	internal sealed class IpAddressEntry : StructBase
	{
		internal IpAddressEntry(IntPtr pointer, StructBase owner) : base(pointer, owner) { }

		internal static IpAddressEntry At(IntPtr pointer, StructBase owner)
		{
			return pointer == IntPtr.Zero ? null : new IpAddressEntry(pointer, owner);
		}

		internal StructBase IpAddress() { return new StructBase(Pointer + IntPtr.Size, this); }
		internal StructBase IpMask() { return new StructBase(Pointer + IntPtr.Size + 16, this); }
		internal IpAddressEntry Next() { return At(Marshal.ReadIntPtr(Pointer), this); }
	}

	//IP_PER_ADAPTER_INFO from GetPerAdapterInfo
	internal sealed class DnsServerLookup : StructBase
	{
		internal DnsServerLookup(int index) : base(IntPtr.Zero, null)
		{
			Fill((IntPtr b, ref int s) => IpHelperApi.GetPerAdapterInfo(index, b, ref s));
		}

		internal IpAddressEntry DnsServerList()
		{
			return new IpAddressEntry(Pointer + (int)Marshal.OffsetOf(typeof(IP_PER_ADAPTER_INFO), "DnsServerList"), this);
		}
	}

	//IP_ADAPTER_INFO list from GetAdaptersInfo
	internal sealed class LegacyAdapterRecord : StructBase
	{
		private IP_ADAPTER_INFO info;

		internal LegacyAdapterRecord() : base(IntPtr.Zero, null)
		{
			Fill((IntPtr b, ref int s) => IpHelperStandIn.GetAdaptersInfo(b, ref s));
			info = Read<IP_ADAPTER_INFO>();
		}

		private LegacyAdapterRecord(IntPtr pointer, StructBase owner) : base(pointer, owner)
		{
			info = Read<IP_ADAPTER_INFO>();
		}

		internal LegacyAdapterRecord Next()
		{
			return info.Next == IntPtr.Zero ? null : new LegacyAdapterRecord(info.Next, this);
		}

		private IpAddressEntry Field(string name)
		{
			return new IpAddressEntry(Pointer + (int)Marshal.OffsetOf(typeof(IP_ADAPTER_INFO), name), this);
		}

		private static DateTime FromTimeT(long seconds)
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
		}

		internal string AdapterName() { return info.AdapterName; }
		internal int ComboIndex() { return info.ComboIndex; }
		internal int Type() { return info.Type; }
		internal string Description() { return info.Description; }
		internal byte[] PhysicalAddress() { return info.Address; }
		internal uint AddressLength() { return info.AddressLength; }
		internal int Index() { return info.Index; }
		internal bool DhcpEnabled() { return info.DhcpEnabled != 0; }
		internal IpAddressEntry IpList() { return Field("IpAddressList"); }
		internal IpAddressEntry GatewayList() { return Field("GatewayList"); }
		internal IpAddressEntry DhcpServerList() { return Field("DhcpServer"); }
		internal bool HasWins() { return info.HaveWins != 0; }
		internal IpAddressEntry PrimaryWinsServerList() { return Field("PrimaryWinsServer"); }
		internal IpAddressEntry SecondaryWinsServerList() { return Field("SecondaryWinsServer"); }
		internal DateTime LeaseObtained() { return FromTimeT(info.LeaseObtained); }
		internal DateTime LeaseExpires() { return FromTimeT(info.LeaseExpires); }
	}

	//IP_ADAPTER_ADDRESSES list from GetAdaptersAddresses
	internal sealed class AdapterAddressRecord : StructBase
	{
		//Records at least this long carry the WINS, gateway, LUID and DHCPv4 server fields
		internal static readonly int ExtendedLength = Marshal.SizeOf(typeof(IP_ADAPTER_ADDRESSES));
		private const uint GAA_FLAG_INCLUDE_WINS_INFO = 0x40, GAA_FLAG_INCLUDE_GATEWAYS = 0x80, AF_UNSPEC = 0;
		private IP_ADAPTER_ADDRESSES info;

		internal AdapterAddressRecord() : base(IntPtr.Zero, null)
		{
			Fill((IntPtr b, ref int s) =>
			{
				uint size = (uint)s;
				int ret = (int)IpHelperStandIn.GetAdaptersAddresses(AF_UNSPEC,
					GAA_FLAG_INCLUDE_WINS_INFO | GAA_FLAG_INCLUDE_GATEWAYS, IntPtr.Zero, b, ref size);
				s = (int)size;
				return ret;
			});
			info = Read<IP_ADAPTER_ADDRESSES>();
		}

		private AdapterAddressRecord(IntPtr pointer, StructBase owner) : base(pointer, owner)
		{
			info = Read<IP_ADAPTER_ADDRESSES>();
		}

		internal AdapterAddressRecord Next()
		{
			return info.Next == IntPtr.Zero ? null : new AdapterAddressRecord(info.Next, this);
		}

		internal string AdapterName() { return Marshal.PtrToStringAnsi(info.AdapterName); }
		internal int Type() { return info.IfType; }
		internal string Description() { return Marshal.PtrToStringUni(info.Description); }
		internal OperStatus OperStatus() { return info.OperStatus; }
		internal byte[] AddressAsBytes() { return info.PhysicalAddress; }
		internal uint AddressLength() { return info.PhysicalAddressLength; }
		internal int Index() { return info.IfIndex; }
		internal long Luid() { return info.Luid; }
		internal uint DHCPEnabled() { return info.Flags; }
		internal int[] Ipv6IfIndexAndZoneId() { return info.Ipv6IfIndexAndZoneId; }
		internal uint Length() { return info.Length; }
		internal System.Net.IPAddress DhcpServer() { return AddressMarshaller.FromSockAddr(info.Dhcpv4Server.lpSockaddr); }
		internal UnicastAddressNode IpAddressList() { return UnicastAddressNode.At(info.FirstUnicastAddress, this); }
		internal DnsAddressNode DnsServerList() { return DnsAddressNode.At(info.FirstDnsServerAddress, this); }
		internal DnsAddressNode PrimaryWINSServerList() { return DnsAddressNode.At(info.FirstWinsServerAddress, this); }
		internal DnsAddressNode Gateways() { return DnsAddressNode.At(info.FirstGatewayAddress, this); }
	}

	//IP_ADAPTER_UNICAST_ADDRESS
	internal sealed class UnicastAddressNode : StructBase
	{
		private IP_ADAPTER_UNICAST_ADDRESS node;

		private UnicastAddressNode(IntPtr pointer, StructBase owner) : base(pointer, owner)
		{
			node = Read<IP_ADAPTER_UNICAST_ADDRESS>();
		}

		internal static UnicastAddressNode At(IntPtr pointer, StructBase owner)
		{
			return pointer == IntPtr.Zero ? null : new UnicastAddressNode(pointer, owner);
		}

		internal System.Net.IPAddress IpAddress() { return AddressMarshaller.FromSockAddr(node.Address.lpSockaddr); }
		internal DadState DadState() { return node.DadState; }
		internal uint LifetimeAfterInitialization() { return node.ValidLifetime; }
		internal uint TimeSinceInitialization() { return node.LeaseLifetime; }
		internal uint PrefixLength() { return node.OnLinkPrefixLength; }
		internal UnicastAddressNode Next() { return At(node.Next, this); }
	}

	//IP_ADAPTER_DNS_SERVER_ADDRESS (and the gateway and WINS lists of the same shape)
	internal sealed class DnsAddressNode : StructBase
	{
		private IP_ADAPTER_DNS_SERVER_ADDRESS node;

		private DnsAddressNode(IntPtr pointer, StructBase owner) : base(pointer, owner)
		{
			node = Read<IP_ADAPTER_DNS_SERVER_ADDRESS>();
		}

		internal static DnsAddressNode At(IntPtr pointer, StructBase owner)
		{
			return pointer == IntPtr.Zero ? null : new DnsAddressNode(pointer, owner);
		}

		internal System.Net.IPAddress IpAddress() { return AddressMarshaller.FromSockAddr(node.Address.lpSockaddr); }
		internal DnsAddressNode Next() { return At(node.Next, this); }
	}

	//IP_INTERFACE_INFO from GetInterfaceInfo: a count, then IP_ADAPTER_INDEX_MAP { Index; WCHAR Name[128] } entries
	internal sealed class InterfaceTable : StructBase
	{
		internal const int EntrySize = 4 + 256;

		internal InterfaceTable() : base(IntPtr.Zero, null)
		{
			Fill((IntPtr b, ref int s) => IpHelperStandIn.GetInterfaceInfo(b, ref s));
		}

		internal int Count() { return Marshal.ReadInt32(Pointer); }

		internal Entry[] Adapters()
		{
			Entry[] entries = new Entry[Count()];
			for (int i = 0; i < entries.Length; i++)
				entries[i] = new Entry(Pointer + 4 + i * EntrySize, this);
			return entries;
		}

		internal sealed class Entry : StructBase
		{
			internal Entry(IntPtr pointer, StructBase owner) : base(pointer, owner) { }
			internal string Name() { return Marshal.PtrToStringUni(Pointer + 4); }
		}
	}

	//MIB_IPNET_ROW2 for ResolveIpNetEntry2: Address (SOCKADDR_INET) at 0, InterfaceIndex at 28,
	//PhysicalAddress[32] at 40, PhysicalAddressLength at 72; 88 bytes in all
	internal sealed class MacResolver : StructBase
	{
		internal const int PhysicalAddressOffset = 40, PhysicalAddressLengthOffset = 72;

		internal MacResolver() : base(IntPtr.Zero, null)
		{
			Allocate(88);
		}

		internal void SetInterfaceIndex(int index) { Marshal.WriteInt32(Pointer, 28, index); }
		internal void SetIpAddress(System.Net.IPAddress address) { AddressMarshaller.WriteSockAddr(address, Pointer); }
		internal uint PhysicalAddressLength() { return (uint)Marshal.ReadInt32(Pointer, PhysicalAddressLengthOffset); }

		internal byte[] PhysicalAddress()
		{
			byte[] address = new byte[32];
			Marshal.Copy(Pointer + PhysicalAddressOffset, address, 0, address.Length);
			return address;
		}
	}
}
