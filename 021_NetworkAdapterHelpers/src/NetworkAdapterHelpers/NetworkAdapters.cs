/*
 * Wraps Windows IP Helper calls to release or renew an adapter's DHCP address, resolve a remote
 * host's MAC address, read host-wide DNS and network parameters, and list adapters. Adapter
 * listing walks one of two native linked lists of records, chosen by OS version or a caller flag.
 * AdapterInfoConverter turns each record into an AdapterInfo whose fields are text, such as
 * dash-separated MACs and space-separated address lists. ResolveMacAddress reuses FillAdapterList
 * to find the interface that owns a given local address before asking Windows to resolve the
 * remote one. Native failures surface as CSystemException carrying the returned error code.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using nsoftware.Sys.Internal.Public;

namespace NetworkAdapterHelpers {
	#pragma warning disable 1591

    /// <summary>
    /// Static helpers plus the raw IP Helper imports they rely on; every method here is static and
    /// keeps no state between calls.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class IpHelperApi {
		/***************************
			PINVOKE Declaration
		***************************/

		#region PINVOKE Declarations

		[DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern int GetNetworkParams(IntPtr pFixedInfo, ref int pOutBufLen);

		/// <summary>
		/// The buffer-taking imports follow the Win32 convention of reporting the required size
		/// through the ref length argument when the supplied buffer is too small.
		/// </summary>
		[DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutBufLen);

		[DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern uint GetAdaptersAddresses(uint family, uint flags, IntPtr pReserved, IntPtr pAdapterAddresses, ref uint pOutBufLen);

		[DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern int IpReleaseAddress(IntPtr pAdapterIndexMap);

        [DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern int GetPerAdapterInfo(int iface, IntPtr pPerAdapterInfo, ref int pOutBufLen);

		[DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern int IpRenewAddress(IntPtr pAdapterIndexMap);

		[DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern int SendARP(int destIp, int srcIp, byte[] pMacAddr, ref int phyAddrLen);

		[DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
		internal static extern int ResolveIpNetEntry2(IntPtr netRow, IntPtr pSourceAddr);

        [DllImport("IPHlpAPI.dll", CharSet = CharSet.Auto)]
        internal static extern int GetInterfaceInfo(IntPtr pIfTable, ref int pOutBufLen);
        #endregion PINVOKE Declarations

		/***************************
		   Non-PINVOKE Internal code
		***************************/

		#region Shared (internal)

		internal static void ReleaseOrRenewAdapter(string adapterName, bool release)
		{
			// A fresh interface table is read on each call, so adapters added since the last call
			// are seen.
			InterfaceTable interfaces = new InterfaceTable();
			// Both sides are upper-cased before the ordinal search, which makes the name match
			// case-insensitive.
			adapterName = adapterName.ToUpper();
			for (int i = 0; i < interfaces.Count(); i++)
			{
				//Is the adapter we are looking for in here?
				if (interfaces.Adapters()[i].Name().ToUpper().IndexOf(adapterName, StringComparison.Ordinal) > 0)
				{
					// Only the first matching adapter is acted on; the return below skips any
					// later matches.
					int ret = 0;
					// The adapter entry is passed as a native pointer through its StructBase
					// conversion, since both APIs take a pointer to an adapter index map.
					if (release)
						ret = IpReleaseAddress((IntPtr)(StructBase)interfaces.Adapters()[i]);
					else
						ret = IpRenewAddress((IntPtr)(StructBase)interfaces.Adapters()[i]);

					if(ret != 0)
					{
						// A nonzero result is the Win32 error code, wrapped unchanged.
						throw new nsoftware.Sys.Internal.Public.CSystemException(ret);
					}

                    return;
				}
			}

			// Reached only when no interface name contains the given text.
			throw new Exception("Could not find an adapter matching the given name.");
		}

		//Return a preformatted MAC address based on the family of the remoteIp
		internal static string ResolveMacAddress(string remoteIp, string localIp)
		{
			// remoteIp may be an address literal or a host name; a failed parse leaves RemoteAddr
			// null so the DNS lookup below runs.
			System.Net.IPAddress RemoteAddr = null;
			if (!System.Net.IPAddress.TryParse(remoteIp, out RemoteAddr))
				RemoteAddr = null;
			System.Net.IPAddress LocalAddr = null;
			// A null or empty localIp means no source address, and an unparsable one is treated
			// the same way.
			if ((localIp != null) && (localIp.Length > 0))
			{
				if (!System.Net.IPAddress.TryParse(localIp, out LocalAddr))
					LocalAddr = null;
			}

			if (RemoteAddr == null)
			{
				// Host names are resolved through DNS and the first returned address is used,
				// whatever its family.
				System.Net.IPHostEntry IpInfo = System.Net.Dns.Resolve(remoteIp);
				if (IpInfo.AddressList.Length == 0)
				{
					throw new Exception("Cannot resolve IP address \"" + remoteIp + "\".");
				}
				RemoteAddr = IpInfo.AddressList[0];
			}

			// 32 bytes is the buffer capacity; macLength is later replaced by the real length
			// reported by the resolving call.
			int macLength = 32;
			byte[] bPhysAddr = new byte[macLength];
			int ret = 0;
			// Major version above 5 uses ResolveIpNetEntry2, which handles IPv4 and IPv6; older
			// systems fall back to SendARP, IPv4 only.
			if(Environment.OSVersion.Version.Major > 5)
			{
				MacResolver netTable = new MacResolver();
				System.Collections.ArrayList adapters = new ArrayList();
				// false selects the adapter-addresses list on these versions, whose records carry
				// both IPv4 and IPv6 addresses to match against.
				FillAdapterList(adapters, false);
				IEnumerator adapterInfos = adapters.GetEnumerator();
				while(adapterInfos.MoveNext())
				{
					AdapterInfo info = (AdapterInfo)adapterInfos.Current;
					// Without a local address the first adapter in the list is taken; with one,
					// adapters whose address of the same family differs are skipped.
					if((LocalAddr != null))
					{
						//Check to see what the address of the adapter is in.
						if (LocalAddr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
						{
							// Only the adapter's first IPv4 (or, below, first IPv6) address is
							// compared, as text.
							if(!info.IpAddress.Equals(LocalAddr.ToString()))
								continue;
						}
						else
						{
							if(!info.IpV6Address.Equals(LocalAddr.ToString()))
								continue;
						}
					}

					// The first adapter that passes the filter sets the interface index and ends
					// the loop; if none passes, the index is never set.
					netTable.SetInterfaceIndex((int)(short)info.Index);
					break;
				}


				//Set the remote IP
				netTable.SetIpAddress(RemoteAddr);

				// Stays IntPtr.Zero when there is no local address, so the native call chooses the
				// source itself.
				IntPtr pLocalAddr = IntPtr.Zero;

				if((LocalAddr != null))
				{
					// ToSockAddr allocates unmanaged memory that this method owns and frees with
					// FreeHGlobal right after the call.
					pLocalAddr = AddressMarshaller.ToSockAddr(LocalAddr);
				}

				//Call ResolveIpNetEntry2 to get Phys Addr
				ret = IpHelperStandIn.ResolveIpNetEntry2(netTable.Pointer, pLocalAddr);
				if(pLocalAddr != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(pLocalAddr);
				}
				if(ret == 0)
				{
					// Only the reported number of bytes is copied, so trailing bytes of the
					// 32-byte buffer stay zero and are not printed.
					macLength = (int) netTable.PhysicalAddressLength();	//Real Mac Addr length
					Array.Copy(netTable.PhysicalAddress(), bPhysAddr, macLength);
				}
			}
            else
			{
				if(RemoteAddr.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
				{
					throw new Exception("IPv6 MAC address resolution is only supported in Windows 6 (Vista) " +
                        "and higher.");
				}			
                // IPAddress.Address holds the IPv4 bytes in network order, the form SendARP takes.
                int destIp = (int)RemoteAddr.Address;
                // A zero source lets the system pick the sending interface.
                int srcIp = 0;
                if ((LocalAddr != null))
                {
                    srcIp = (int)LocalAddr.Address;
                }
				ret = IpHelperStandIn.SendARP(destIp, srcIp, bPhysAddr, ref macLength);
			}
            
            // Both branches report failure as a nonzero code, turned into CSystemException here.
            if (ret != 0)
            {
				throw new nsoftware.Sys.Internal.Public.CSystemException(ret);
			}

			//translate bytes into sting rep: "XX-XX-XX-XX-XX-XX"
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // {1:X} does not pad, so bytes below 16 get a leading "0": bytes 0, 26, 43 become
            // "00-1A-2B". A zero length yields an empty string.
            if (macLength > 0)
            {
	            sb.Append(string.Format("{0}{1:X}", bPhysAddr[0] < 16 ? "0" : "", bPhysAddr[0]));
	            for (int i = 1; i < macLength; i++)
	            {
		            sb.Append(string.Format("-{0}{1:X}", bPhysAddr[i] < 16 ? "0" : "", bPhysAddr[i]));
	            }
            }
			return sb.ToString();
        }
        /// <summary>
        /// Prefers the current DNS server, then the head of the server list, and returns null when
        /// neither exists.
        /// </summary>
        internal static string GetDnsServerAddress()
        {
            HostNetworkInfo info = new HostNetworkInfo();
            if (info.CurrentDnsServer() != null)
                return info.CurrentDnsServer().IpAddress().Text();
            else if (info.DnsServerList() != null)
                return info.DnsServerList().IpAddress().Text();
            else
                return null;
        }

		internal static NetworkParameters GetNetworkParameters()
		{
			HostNetworkInfo info = new HostNetworkInfo();

			NetworkParameters np = new NetworkParameters();
			np.hostName = info.HostName();
			np.domainName = info.DomainName();
			np.nodeType = info.NodeType();

			// When a current server exists it becomes dnsServer and the whole server list, head
			// included, goes to otherDNSServers.
			IpAddressEntry addresses = info.CurrentDnsServer();
			if (addresses != null)
			{
				np.dnsServer = addresses.IpAddress().Text();
				addresses = info.DnsServerList();
			}
			else
			{
				// Otherwise the head of the list becomes dnsServer and only the entries after it
				// go to otherDNSServers.
				addresses = info.DnsServerList();
				if(addresses != null)
				{
					np.dnsServer = addresses.IpAddress().Text();
				}
				addresses = addresses.Next();
			}
			// JoinAddresses returns "" for a null list, so otherDNSServers is never null.
			np.otherDNSServers = JoinAddresses(addresses);
			np.scopeId = info.ScopeId();
			np.routingEnabled = info.RoutingEnabled();
			np.proxyEnabled	= info.ProxyEnabled();
			np.dnsEnabled = info.DnsEnabled();
			return np;
		}

		/// <summary>
		/// Clears the caller's list and refills it, so repeated calls replace rather than append.
		/// </summary>
		internal static void FillAdapterList(IList adapters, bool XPMethod)
		{
            // Major version 4 or lower, or a true XPMethod, uses the legacy adapter-info records;
            // anything else uses the adapter-addresses records.
            if (Environment.OSVersion.Version.Major <= 4 || XPMethod)
            {
                LegacyAdapterRecord infos = new LegacyAdapterRecord();
                adapters.Clear();
                LegacyAdapterRecord Info = infos;
                // Each record links to the next through Next(), which returns null after the last
                // one.
                while (Info != null)
                {
                    adapters.Add(AdapterInfoConverter.ToAdapterInfo(Info));
                    Info = Info.Next();
                }
            }
            else
            {
                AdapterAddressRecord infos = new AdapterAddressRecord();
                adapters.Clear();
                AdapterAddressRecord addresses = infos;
                while (addresses != null)
                {
                    adapters.Add(AdapterInfoConverter.ToAdapterInfo(addresses));
                    addresses = addresses.Next();
                }
            }
		}

		/// <summary>
		/// Includes the head entry's own address, unlike ConcatAddresses called with false.
		/// </summary>
		internal static string JoinAddresses(IpAddressEntry addrString)
		{
			return ConcatAddresses(addrString, true);
		}

		//The boolean refers to whether or not an address should be synthesized with the head information
		internal static string ConcatAddresses(IpAddressEntry addrString, bool synthesize)
		{
            // A null entry or one with a zero native pointer stands for an empty list and yields
            // "".
            if (addrString == null || addrString.Pointer == IntPtr.Zero)
            {
                return "";
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			if (synthesize && (addrString.IpAddress() != null))
			{
				sb.Append(addrString.IpAddress().Text());
			}
			// Stops at a null Next or at a node whose Next points back to itself, so a self-linked
			// tail cannot loop forever.
			while (addrString.Next() != null && addrString.Next().Pointer != addrString.Pointer)
			{
				addrString = addrString.Next();
				if (addrString.IpAddress() != null)
				{
					// A space is added only between addresses, never before the first one
					// appended.
					if(sb.Length > 0)
					{
						sb.Append(" ");
					}
					sb.Append(addrString.IpAddress().Text());
				}
			}

            return sb.ToString();
		}
	
		#endregion
	}
		
	/// <summary>
	/// Maps native adapter records of either kind onto the managed AdapterInfo, formatting every
	/// value as text.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class AdapterInfoConverter
	{
        //
        // Utility routines
        //

        internal static AdapterInfo ToAdapterInfo(object Info)
        {
            // Dispatches on the runtime type; any other object, null included, yields a default
            // AdapterInfo.
            if (Info is LegacyAdapterRecord)
            {
                return FromLegacyRecord((LegacyAdapterRecord)Info);
            }
            else if (Info is AdapterAddressRecord)
            {
                return FromAddressRecord((AdapterAddressRecord)Info);
            }
            else
            {
                return new AdapterInfo();
            }
        }

        //Convert from the adapter addresses record to .NET bindings
        private static AdapterInfo FromAddressRecord(AdapterAddressRecord Info)
        {
            AdapterInfo adapter = new AdapterInfo();
            adapter.AdapterName = Info.AdapterName();

            // The codes are IANA interface types; unlisted ones fall back to their decimal text,
            // e.g. 53 gives "53".
            switch (Info.Type())
            {
                case 1:
                    adapter.AdapterType = "OTHER";
                    break;
                case 6:
                    adapter.AdapterType = "ETHERNET";
                    break;
                case 9:
                    adapter.AdapterType = "TOKENRING";
                    break;
                case 23:
                    adapter.AdapterType = "PPP";
                    break;
                case 24:
                    adapter.AdapterType = "LOOPBACK";
                    break;
                case 37:
                    adapter.AdapterType = "ATM";
                    break;
                case 71:
                    adapter.AdapterType = "WIRELESS";
                    break;
                case 131:
                    adapter.AdapterType = "TUNNEL";
                    break;
                case 144:
                    adapter.AdapterType = "FIREWIRE";
                    break;
                default:
                    adapter.AdapterType = Info.Type().ToString();
                    break;
            }

            adapter.Description = Info.Description();
            adapter.OperStatus = GetOperationalStatus(Info.OperStatus());
            byte[] addr = Info.AddressAsBytes();
            StringBuilder addrStr = new StringBuilder();
            // Same zero-padded, dash-separated hex as ResolveMacAddress, limited to the record's
            // reported address length.
            for (int i = 0; i < (int)Info.AddressLength(); i++)
            {
                addrStr.Append(String.Format("{0}{1}{2:X}", i > 0 ? "-" : "",
                    (addr[i] < 16) ? "0" : "", addr[i]));
            }
            adapter.PhysicalAddress = addrStr.ToString();
            adapter.Index = Info.Index();
            adapter.Luid = Info.Luid();
            UnicastAddressNode addresses = Info.IpAddressList();

            while (addresses != null)
            {
                // Only the first IPv4 address fills IpAddress, DAD state, lease times and mask;
                // later IPv4 addresses fall through to OtherIPAddresses.
                if (adapter.IpAddress.Length == 0 && addresses.IpAddress().AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    adapter.IpAddress = addresses.IpAddress().ToString();
                    adapter.DadState = GetDadState(addresses.DadState());

                    // Lease times are made absolute from the current clock: expiry is now plus the
                    // lifetime value, and obtained is expiry minus the elapsed value.
                    DateTime CurrentLease = DateTime.Now.AddSeconds(addresses.LifetimeAfterInitialization());
                    adapter.LeaseExpires = CurrentLease.ToString();
                    adapter.LeaseObtained = CurrentLease.Subtract(TimeSpan.FromSeconds(addresses.TimeSinceInitialization())).ToString();
                    if (adapter.SubnetMask.Length == 0 && addresses.PrefixLength() < 32)
                    {
                        uint bitmask = 0xFFFFFFFF >> (int)addresses.PrefixLength();
                        bitmask = ~bitmask;

                        adapter.SubnetMask = adapter.SubnetMask + ((bitmask >> 24) & 0xFF).ToString() + ".";
                        adapter.SubnetMask = adapter.SubnetMask + ((bitmask >> 16) & 0xFF).ToString() + ".";
                        adapter.SubnetMask = adapter.SubnetMask + ((bitmask >> 8) & 0xFF).ToString() + ".";
                        adapter.SubnetMask += ((bitmask) & 0xFF).ToString();
                    }
                }
                else if (addresses.IpAddress().AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6
                    && addresses.IpAddress().IsIPv6LinkLocal)
                {
                    // Link-local IPv6 has no empty check, so a later link-local address overwrites
                    // an earlier one.
                    adapter.IpV6LinkLocalAddress = addresses.IpAddress().ToString();
                    adapter.IpV6LinkLocalDadState = GetDadState(addresses.DadState());
                }
                else if (adapter.IpV6Address.Length == 0 && addresses.IpAddress().AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                {
                    adapter.IpV6Address = addresses.IpAddress().ToString();
                    adapter.IpV6DadState = GetDadState(addresses.DadState());
                }
                else
                {
                    // OtherIPAddresses and OtherDadStates grow in step, so the nth state belongs
                    // to the nth address.
                    if (adapter.OtherIPAddresses.Length > 0)
                    {
                        adapter.OtherIPAddresses += " ";
                        adapter.OtherDadStates += " ";
                    }
                    adapter.OtherIPAddresses += addresses.IpAddress().ToString();
                    adapter.OtherDadStates += GetDadState(addresses.DadState());
                }

                addresses = addresses.Next();
            }

            // When no non-link-local IPv6 address was found, the link-local one and its state are
            // reported as the adapter's IPv6 address.
            if (adapter.IpV6Address.Length == 0 && adapter.IpV6LinkLocalAddress.Length > 0)
            {
                adapter.IpV6Address = adapter.IpV6LinkLocalAddress;
                adapter.IpV6DadState = adapter.IpV6LinkLocalDadState;
            }
            // Tests bit value 4 of the record's flags.
            adapter.DhcpEnabled = (Info.DHCPEnabled() & 4) == 4;
            DnsAddressNode DnsServers = Info.DnsServerList();

            while (DnsServers != null)
            {
                if (adapter.DnsServers.Length > 0)
                {
                    adapter.DnsServers += " ";
                }
                adapter.DnsServers += DnsServers.IpAddress().ToString();
                DnsServers = DnsServers.Next();
            }

            // Takes the entry at position 1 of the index-and-zone array.
            adapter.ZoneId = Info.Ipv6IfIndexAndZoneId()[1u];
            // The fields read below lie past the base record, so they are read only when the
            // record's reported length reaches ExtendedLength; otherwise they keep their defaults.
            if (Info.Length() >= AdapterAddressRecord.ExtendedLength)
            {
                //Dhcp leasing should be available
                if (Info.DhcpServer() != null)
                {
                    adapter.DhcpServers = Info.DhcpServer().ToString();
                }

                adapter.UsesWINS = Info.PrimaryWINSServerList() != null;
                if (adapter.UsesWINS)
                {
                    // The first WINS list entry is primary and the second, if any, is secondary.
                    adapter.PrimaryWINSServer = Info.PrimaryWINSServerList().IpAddress().ToString();
                    if (Info.PrimaryWINSServerList().Next() != null)
                    {
                        adapter.SecondaryWINSServer = Info.PrimaryWINSServerList().Next().IpAddress().ToString();
                    }
                }


                DnsAddressNode gateways = Info.Gateways();
                while (gateways != null)
                {
                    if (adapter.Gateways.Length > 0)
                    {
                        adapter.Gateways += " ";
                    }
                    adapter.Gateways += gateways.IpAddress().ToString();

                    gateways = gateways.Next();
                }
            }

            return adapter;
        }

        //Convert from the legacy adapter info record to .NET bindings
        private static AdapterInfo FromLegacyRecord(LegacyAdapterRecord Info)
		{
            AdapterInfo adapter = new AdapterInfo();
            adapter.AdapterName = Info.AdapterName();
            // ComboIndex is set only for legacy records.
            adapter.ComboIndex = Info.ComboIndex();

            // Also IANA interface type numbers, with a different set of named cases from the
            // addresses record; others become decimal text.
            switch (Info.Type())
            {
                case 1:
                    adapter.AdapterType = "OTHER";
                    break;
                case 6:
                    adapter.AdapterType = "ETHERNET";
                    break;
                case 9:
                    adapter.AdapterType = "TOKENRING";
                    break;
                case 15:
                    adapter.AdapterType = "FDDI";
                    break;
                case 23:
                    adapter.AdapterType = "PPP";
                    break;
                case 24:
                    adapter.AdapterType = "LOOPBACK";
                    break;
                case 28:
                    adapter.AdapterType = "SLIP";
                    break;
                default:
                    adapter.AdapterType = Info.Type().ToString();
                    break;
            }

            adapter.Description = Info.Description();
            byte[] addr = Info.PhysicalAddress();
            StringBuilder addrStr = new StringBuilder();

            for (int i = 0; i < (int) Info.AddressLength(); i++)
            {
                addrStr.Append(String.Format("{0}{1}{2:X}", i > 0 ? "-" : "",
                    (addr[i] < 16) ? "0" : "", addr[i]));
            }
            adapter.PhysicalAddress = addrStr.ToString();
            adapter.Index = Info.Index();
            adapter.DhcpEnabled = Info.DhcpEnabled();
            // The head of the IP list supplies the address and mask; the remaining entries become
            // OtherIPAddresses.
            IpAddressEntry Ip = Info.IpList();
            if (Ip != null)
            {
                //This adapter might apply to many IP Addresses
                if (Ip.IpAddress() != null)
                {
                    adapter.IpAddress = Ip.IpAddress().Text();
                }
                if (Ip.IpMask() != null)
                {
                    adapter.SubnetMask = Ip.IpMask().Text();
                }
                adapter.OtherIPAddresses = IpHelperApi.ConcatAddresses(Ip, false);
            }

			// Both lists include their head entries, space-separated, or "" when absent.
			adapter.Gateways = IpHelperApi.JoinAddresses(Info.GatewayList());
			adapter.DhcpServers = IpHelperApi.JoinAddresses(Info.DhcpServerList());
            // DNS servers come from a per-adapter lookup by index; if it throws for any reason,
            // the host-wide primary and other servers are used, joined by a space.
            try
            {
				DnsServerLookup lookup = new DnsServerLookup(adapter.Index);
                adapter.DnsServers = IpHelperApi.JoinAddresses(lookup.DnsServerList());
            }
            catch
            {
                NetworkParameters param = IpHelperApi.GetNetworkParameters();
                adapter.DnsServers = param.dnsServer + " "
                     + param.otherDNSServers;
            }

            adapter.UsesWINS = Info.HasWins();
            if (adapter.UsesWINS)
            {
                if (Info.PrimaryWinsServerList() != null)
                {
                    adapter.PrimaryWINSServer = Info.PrimaryWinsServerList().IpAddress().Text();
                }
                if (Info.SecondaryWinsServerList() != null)
                {
                    adapter.SecondaryWINSServer = Info.SecondaryWinsServerList().IpAddress().Text();
                }
            }

            // Lease times come from the record and are formatted with the current culture.
            adapter.LeaseObtained = Info.LeaseObtained().ToString();
            adapter.LeaseExpires = Info.LeaseExpires().ToString();

            return adapter;
		}

		/// <summary>
		/// Unknown states map to "", as do unknown values in GetOperationalStatus below.
		/// </summary>
		private static string GetDadState(DadState dadState)
		{
			switch (dadState)
			{
				case DadState.IpDadStateInvalid:
					return "Invalid";
				case DadState.IpDadStateTentative:
					return "Tentative";
				case DadState.IpDadStateDuplicate:
					return "Duplicate";
				case DadState.IpDadStateDeprecated:
					return "Deprecated";
				case DadState.IpDadStatePreferred:
					return "Preferred";
				default:
					return "";
			}
		}

		private static string GetOperationalStatus(OperStatus operStatus)
		{
			switch (operStatus)
			{
				case OperStatus.IfOperStatusUp:
					return "Up";
				case OperStatus.IfOperStatusDown:
					return "Down";
				case OperStatus.IfOperStatusTesting:
					return "Testing";
				case OperStatus.IfOperStatusUnknown:
					return "Unknown";
				case OperStatus.IfOperStatusDormant:
					return "Dormant";
				case OperStatus.IfOperStatusNotPresent:
					return "NotPresent";
				case OperStatus.IfOperStatusLowerLayerDown:
					return "LowerLayerDown";
				default:
					return "";
			}
		}
	}
}
