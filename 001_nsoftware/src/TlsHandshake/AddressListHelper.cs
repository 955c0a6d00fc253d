using System.Collections;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace TlsHandshake {
	// Absent helper of the asynchronous engines, written from its callers: this machine's unicast
	// addresses (IPAddress items), the IPv6 ones included when asked.
	internal static class AddressListHelper {
		public static ArrayList GetLocalAddresses(bool includeIPv6) {
			ArrayList list = new ArrayList();
			foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
				foreach (UnicastIPAddressInformation info in nic.GetIPProperties().UnicastAddresses) {
					if (info.Address.AddressFamily == AddressFamily.InterNetwork || (includeIPv6 && info.Address.AddressFamily == AddressFamily.InterNetworkV6)) list.Add(info.Address);
				}
			}
			return list;
		}
	}
}
