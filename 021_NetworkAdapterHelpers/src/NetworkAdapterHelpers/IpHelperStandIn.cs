// Stand-in for iphlpapi.dll (a Windows host library) on hosts without it, e.g. Mono on Linux.
// On Windows every call goes to iphlpapi as declared in IpHelperApi. Elsewhere the answers come from
// this machine's own interfaces (System.Net.NetworkInformation), /etc/resolv.conf (DNS servers) and
// /proc/net/arp (neighbour table; nothing is sent on the network), written into the caller's buffer
// in the Windows record layout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace NetworkAdapterHelpers {
	internal static class IpHelperStandIn
	{
		private static readonly bool OnWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
		private const int ERROR_BUFFER_OVERFLOW = 111, ERROR_BAD_NET_NAME = 67;

		internal static int GetNetworkParams(IntPtr pFixedInfo, ref int pOutBufLen)
		{
			if (OnWindows)
				return IpHelperApi.GetNetworkParams(pFixedInfo, ref pOutBufLen);
			string domain;
			List<string> servers = NameServers(out domain);
			IPGlobalProperties host = IPGlobalProperties.GetIPGlobalProperties();
			return Fill(pFixedInfo, ref pOutBufLen, layout =>
			{
				IntPtr at = layout.Take(Marshal.SizeOf(typeof(FIXED_INFO)));
				FIXED_INFO info = new FIXED_INFO();
				info.HostName = host.HostName;
				info.DomainName = domain;
				info.ScopeId = "";
				info.DnsServerList = layout.List(servers.Select(s => new IP_ADDR_STRING { IpAddress = s }));
				info.NodeType = (uint)host.NodeType;
				info.EnableRouting = host.GetIPv4GlobalStatistics().ForwardingEnabled ? 1u : 0u;
				info.EnableProxy = host.IsWinsProxy ? 1u : 0u;
				info.EnableDns = servers.Count > 0 ? 1u : 0u;
				layout.Write(info, at);
			});
		}

		internal static uint GetAdaptersAddresses(uint family, uint flags, IntPtr pReserved, IntPtr pAdapterAddresses, ref uint pOutBufLen)
		{
			if (OnWindows)
				return IpHelperApi.GetAdaptersAddresses(family, flags, pReserved, pAdapterAddresses, ref pOutBufLen);
			NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
			int size = (int)pOutBufLen;
			int ret = Fill(pAdapterAddresses, ref size, layout => layout.Chain(nics, 8, nic => Adapter(nic, layout)));
			pOutBufLen = (uint)size;
			return (uint)ret;
		}

		internal static int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutBufLen)
		{
			if (OnWindows)
				return IpHelperApi.GetAdaptersInfo(pAdapterInfo, ref pOutBufLen);
			NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
			return Fill(pAdapterInfo, ref pOutBufLen, layout => layout.Chain(nics, 0, nic => LegacyAdapter(nic, layout)));
		}

		//IP_INTERFACE_INFO; the release and renew calls themselves are not stood in (they stay Windows-only)
		internal static int GetInterfaceInfo(IntPtr pIfTable, ref int pOutBufLen)
		{
			if (OnWindows)
				return IpHelperApi.GetInterfaceInfo(pIfTable, ref pOutBufLen);
			NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
			return Fill(pIfTable, ref pOutBufLen, layout =>
			{
				IntPtr at = layout.Take(4 + nics.Length * InterfaceTable.EntrySize);
				if (at == IntPtr.Zero)
					return;
				Marshal.WriteInt32(at, nics.Length);
				for (int i = 0; i < nics.Length; i++)
				{
					IntPtr entry = at + 4 + i * InterfaceTable.EntrySize;
					byte[] name = Encoding.Unicode.GetBytes(@"\DEVICE\TCPIP_" + nics[i].Id + "\0");
					Marshal.WriteInt32(entry, nics[i].GetIPProperties().GetIPv4Properties().Index);
					Marshal.Copy(name, 0, entry + 4, Math.Min(name.Length, InterfaceTable.EntrySize - 4));
				}
			});
		}

		internal static int ResolveIpNetEntry2(IntPtr netRow, IntPtr pSourceAddr)
		{
			if (OnWindows)
				return IpHelperApi.ResolveIpNetEntry2(netRow, pSourceAddr);
			byte[] mac = NeighborAddress(AddressMarshaller.FromSockAddr(netRow));
			if (mac == null)
				return ERROR_BAD_NET_NAME;
			Marshal.Copy(mac, 0, netRow + MacResolver.PhysicalAddressOffset, mac.Length);
			Marshal.WriteInt32(netRow, MacResolver.PhysicalAddressLengthOffset, mac.Length);
			return 0;
		}

		internal static int SendARP(int destIp, int srcIp, byte[] pMacAddr, ref int phyAddrLen)
		{
			if (OnWindows)
				return IpHelperApi.SendARP(destIp, srcIp, pMacAddr, ref phyAddrLen);
			byte[] mac = NeighborAddress(new IPAddress((long)(uint)destIp));
			if (mac == null)
				return ERROR_BAD_NET_NAME;
			Array.Copy(mac, pMacAddr, mac.Length);
			phyAddrLen = mac.Length;
			return 0;
		}

		private static IP_ADAPTER_ADDRESSES Adapter(NetworkInterface nic, Layout layout)
		{
			IPInterfaceProperties props = nic.GetIPProperties();
			IPv4InterfaceProperties v4 = props.GetIPv4Properties();
			byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
			IP_ADAPTER_ADDRESSES a = new IP_ADAPTER_ADDRESSES();
			a.Length = (uint)Marshal.SizeOf(typeof(IP_ADAPTER_ADDRESSES));
			a.IfIndex = v4.Index;
			a.AdapterName = layout.Text(Encoding.ASCII, nic.Id);
			a.Description = layout.Text(Encoding.Unicode, nic.Description);
			a.FriendlyName = layout.Text(Encoding.Unicode, nic.Name);
			a.PhysicalAddress = new byte[8];
			a.PhysicalAddressLength = (uint)Math.Min(mac.Length, 8);
			Array.Copy(mac, a.PhysicalAddress, a.PhysicalAddressLength);
			a.Flags = v4.IsDhcpEnabled ? 4u : 0u;
			a.IfType = (int)nic.NetworkInterfaceType;
			a.OperStatus = (OperStatus)nic.OperationalStatus;
			a.Ipv6IfIndexAndZoneId = new int[17];
			a.Ipv6IfIndexAndZoneId[0] = a.IfIndex;
			a.Luid = ((long)a.IfType << 48) | ((long)a.IfIndex << 24);
			// Mono gives no DAD state or lifetimes here: the addresses count as preferred and infinite, as static ones are.
			a.FirstUnicastAddress = layout.Chain(props.UnicastAddresses, 8, u => new IP_ADAPTER_UNICAST_ADDRESS
			{
				Length = (uint)Marshal.SizeOf(typeof(IP_ADAPTER_UNICAST_ADDRESS)), Address = layout.SocketAddress(u.Address),
				DadState = DadState.IpDadStatePreferred, ValidLifetime = uint.MaxValue, PreferredLifetime = uint.MaxValue,
				LeaseLifetime = uint.MaxValue, OnLinkPrefixLength = MaskBits(u.IPv4Mask)
			});
			a.FirstDnsServerAddress = layout.Nodes(props.DnsAddresses);
			a.FirstGatewayAddress = layout.Nodes(props.GatewayAddresses.Select(g => g.Address));
			a.FirstWinsServerAddress = layout.Nodes(props.WinsServersAddresses);
			if (props.DhcpServerAddresses.Count > 0)
				a.Dhcpv4Server = layout.SocketAddress(props.DhcpServerAddresses[0]);
			return a;
		}

		private static IP_ADAPTER_INFO LegacyAdapter(NetworkInterface nic, Layout layout)
		{
			IPInterfaceProperties props = nic.GetIPProperties();
			IPv4InterfaceProperties v4 = props.GetIPv4Properties();
			byte[] mac = nic.GetPhysicalAddress().GetAddressBytes();
			IPAddress[] wins = props.WinsServersAddresses.ToArray();
			IP_ADAPTER_INFO a = new IP_ADAPTER_INFO();
			a.ComboIndex = a.Index = v4.Index;
			a.AdapterName = nic.Id;
			a.Description = nic.Description;
			a.Address = new byte[8];
			a.AddressLength = (uint)Math.Min(mac.Length, 8);
			Array.Copy(mac, a.Address, a.AddressLength);
			a.Type = (int)nic.NetworkInterfaceType;
			a.DhcpEnabled = v4.IsDhcpEnabled ? 1u : 0u;
			a.IpAddressList = layout.List(props.UnicastAddresses.Where(u => u.Address.AddressFamily == AddressFamily.InterNetwork)
				.Select(u => new IP_ADDR_STRING { IpAddress = u.Address.ToString(), IpMask = u.IPv4Mask.ToString() }));
			a.GatewayList = layout.List(props.GatewayAddresses.Select(g => new IP_ADDR_STRING { IpAddress = g.Address.ToString() }));
			a.DhcpServer = layout.List(props.DhcpServerAddresses.Select(d => new IP_ADDR_STRING { IpAddress = d.ToString() }));
			a.HaveWins = wins.Length > 0 ? 1 : 0;
			a.PrimaryWinsServer = layout.List(wins.Take(1).Select(w => new IP_ADDR_STRING { IpAddress = w.ToString() }));
			a.SecondaryWinsServer = layout.List(wins.Skip(1).Take(1).Select(w => new IP_ADDR_STRING { IpAddress = w.ToString() }));
			return a;
		}

		private static byte MaskBits(IPAddress mask)
		{
			byte bits = 0;
			foreach (byte b in mask == null ? new byte[0] : mask.GetAddressBytes())
				for (int v = b; (v & 0x80) != 0; v = (v << 1) & 0xFF)
					bits++;
			return bits;
		}

		//IPv4 name servers and the domain (or first search suffix) of /etc/resolv.conf
		private static List<string> NameServers(out string domain)
		{
			List<string> servers = new List<string>();
			domain = "";
			IPAddress address;
			if (!File.Exists("/etc/resolv.conf"))
				return servers;
			foreach (string line in File.ReadAllLines("/etc/resolv.conf"))
			{
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length < 2)
					continue;
				if (words[0] == "nameserver" && IPAddress.TryParse(words[1], out address)
					&& address.AddressFamily == AddressFamily.InterNetwork)
					servers.Add(words[1]);
				else if ((words[0] == "domain" || words[0] == "search") && domain.Length == 0)
					domain = words[1];
			}
			return servers;
		}

		//The hardware address of a complete entry in the kernel's ARP table, or null
		private static byte[] NeighborAddress(IPAddress address)
		{
			if (address == null || !File.Exists("/proc/net/arp"))
				return null;
			foreach (string line in File.ReadAllLines("/proc/net/arp").Skip(1))
			{
				string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length > 3 && words[0] == address.ToString() && (Convert.ToInt32(words[2], 16) & 2) != 0)
					return words[3].Split(':').Select(h => Convert.ToByte(h, 16)).ToArray();
			}
			return null;
		}

		//Lays the records out once to measure them, then again into the caller's buffer if it is big enough
		private static int Fill(IntPtr buffer, ref int size, Action<Layout> write)
		{
			Layout measure = new Layout(IntPtr.Zero);
			write(measure);
			if (buffer == IntPtr.Zero || size < measure.Used)
			{
				size = measure.Used;
				return ERROR_BUFFER_OVERFLOW;
			}
			write(new Layout(buffer));
			return 0;
		}

		private sealed class Layout
		{
			private readonly IntPtr start;
			internal int Used;

			internal Layout(IntPtr start) { this.start = start; }

			internal IntPtr Take(int size)
			{
				IntPtr at = start == IntPtr.Zero ? IntPtr.Zero : start + Used;
				Used += (size + 7) & ~7;
				return at;
			}

			internal void Write(object record, IntPtr at)
			{
				if (at != IntPtr.Zero)
					Marshal.StructureToPtr(record, at, false);
			}

			//Records of type R linked through the pointer at nextOffset; returns the first
			internal IntPtr Chain<T, R>(IEnumerable<T> items, int nextOffset, Func<T, R> build) where R : struct
			{
				IntPtr first = IntPtr.Zero, last = IntPtr.Zero;
				foreach (T item in items)
				{
					IntPtr at = Take(Marshal.SizeOf(typeof(R)));
					Write(build(item), at);
					if (first == IntPtr.Zero)
						first = at;
					else
						Marshal.WriteIntPtr(last, nextOffset, at);
					last = at;
				}
				return first;
			}

			//An IP_ADDR_STRING list: the head is held in the record, the rest follow through Next
			internal IP_ADDR_STRING List(IEnumerable<IP_ADDR_STRING> entries)
			{
				IP_ADDR_STRING[] all = entries.ToArray();
				IP_ADDR_STRING head = all.Length > 0 ? all[0] : new IP_ADDR_STRING();
				head.Next = Chain(all.Skip(1), 0, e => e);
				return head;
			}

			internal IntPtr Nodes(IEnumerable<IPAddress> addresses)
			{
				return Chain(addresses, 8, a => new IP_ADAPTER_DNS_SERVER_ADDRESS
				{
					Length = (uint)Marshal.SizeOf(typeof(IP_ADAPTER_DNS_SERVER_ADDRESS)), Address = SocketAddress(a)
				});
			}

			internal SOCKET_ADDRESS SocketAddress(IPAddress address)
			{
				IntPtr at = Take(AddressMarshaller.SockAddrSize);
				if (at != IntPtr.Zero)
					AddressMarshaller.WriteSockAddr(address, at);
				return new SOCKET_ADDRESS { lpSockaddr = at,
					iSockaddrLength = address.AddressFamily == AddressFamily.InterNetwork ? 16 : 28 };
			}

			internal IntPtr Text(Encoding encoding, string text)
			{
				byte[] bytes = encoding.GetBytes((text ?? "") + "\0");
				IntPtr at = Take(bytes.Length);
				if (at != IntPtr.Zero)
					Marshal.Copy(bytes, 0, at, bytes.Length);
				return at;
			}
		}
	}
}
