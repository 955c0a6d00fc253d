// Written from their caller (Core.MultipartMessage, the Utils component's engine): the SBSocket unit's address helpers,
// absent from the first commit, over the system resolver. An address not found gives "" (the callers join the results).
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using SBStringList;

namespace SBSocket
{
	public partial class __Global
	{
		internal static AddressFamily FamilyOf(bool IPv6)
		{
			return IPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
		}

		/// <summary>The addresses of the machine's interfaces that are up, loopback last.</summary>
		public static void GetAllLocalAddresses(TElStringList Addresses, bool IPv4, bool IPv6)
		{
			TElStringList loopback = new TElStringList();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
			{
				if (nic.OperationalStatus != OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					continue;
				foreach (UnicastIPAddressInformation a in nic.GetIPProperties().UnicastAddresses)
				{
					if (!((IPv4 && a.Address.AddressFamily == AddressFamily.InterNetwork) || (IPv6 && a.Address.AddressFamily == AddressFamily.InterNetworkV6)))
						continue;
					if (IPAddress.IsLoopback(a.Address)) loopback.Add(a.Address.ToString());
					else Addresses.Add(a.Address.ToString());
				}
			}
			for (int i = 0; i < loopback.Count; i++)
				Addresses.Add(loopback[i]);
		}

		/// <summary>The first local address of the family (a non-loopback one when there is one).</summary>
		public static string GetLocalAddress(bool IPv6)
		{
			TElStringList list = new TElStringList();
			GetAllLocalAddresses(list, !IPv6, IPv6);
			return list.Count > 0 ? list[0] : "";
		}

		public static string GetLocalDNSName()
		{
			return Dns.GetHostName();
		}
	}

	public partial class TElSocket
	{
		/// <summary>The first address of Host in the family (Host itself when it is an address already).</summary>
		public string IPFromHost(string Host, bool IPv6)
		{
			IPAddress ip;
			if (IPAddress.TryParse(Host, out ip))
				return ip.AddressFamily == FamilyOf(IPv6) ? ip.ToString() : "";
			IPAddress found = Array.Find(Dns.GetHostAddresses(Host), a => a.AddressFamily == FamilyOf(IPv6));
			return found == null ? "" : found.ToString();
		}

		static AddressFamily FamilyOf(bool IPv6)
		{
			return __Global.FamilyOf(IPv6);
		}
	}
}
