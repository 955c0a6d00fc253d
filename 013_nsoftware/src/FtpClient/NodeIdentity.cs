using System;
using System.Net.NetworkInformation;

namespace FtpClient {
	/// <summary>This machine's node id, as Config("NodeID") reports it: its first network adapter's address.</summary>
	internal static class NodeIdentity {
		public static string q() {
			return GetNodeId();
		}

		public static string GetNodeId() {
			foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
				string address = adapter.GetPhysicalAddress().ToString();
				if (address.Length > 0 && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback) return address;
			}
			return Environment.MachineName;
		}
	}
}
