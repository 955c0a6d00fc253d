using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace NetworkAdapterHelpers {
	/// <summary>
	/// IP addresses to and from the Windows sockaddr_in / sockaddr_in6 layout (SOCKADDR_INET, 28 bytes).
	/// </summary>
	internal static class AddressMarshaller
	{
		internal const int SockAddrSize = 28;
		private const short AF_INET = 2, AF_INET6 = 23;

		//The caller frees the result with Marshal.FreeHGlobal
		internal static IntPtr ToSockAddr(IPAddress address)
		{
			IntPtr p = Marshal.AllocHGlobal(SockAddrSize);
			WriteSockAddr(address, p);
			return p;
		}

		internal static void WriteSockAddr(IPAddress address, IntPtr p)
		{
			bool v6 = address.AddressFamily == AddressFamily.InterNetworkV6;
			byte[] bytes = address.GetAddressBytes();
			Marshal.Copy(new byte[SockAddrSize], 0, p, SockAddrSize);
			Marshal.WriteInt16(p, v6 ? AF_INET6 : AF_INET);
			Marshal.Copy(bytes, 0, p + (v6 ? 8 : 4), bytes.Length);
			if (v6)
				Marshal.WriteInt32(p, 24, (int)address.ScopeId);
		}

		internal static IPAddress FromSockAddr(IntPtr p)
		{
			if (p == IntPtr.Zero)
				return null;
			bool v6 = Marshal.ReadInt16(p) == AF_INET6;
			byte[] bytes = new byte[v6 ? 16 : 4];
			Marshal.Copy(p + (v6 ? 8 : 4), bytes, 0, bytes.Length);
			return v6 ? new IPAddress(bytes, (uint)Marshal.ReadInt32(p, 24)) : new IPAddress(bytes);
		}
	}
}
