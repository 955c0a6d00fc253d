using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace MibParsing
{
    /// <summary>The operating system's major version.</summary>
    internal static class PlatformInfo
    {
        internal static int f() { return System.Environment.OSVersion.Version.Major; }
    }

    /// <summary>Addresses of this machine's interfaces.</summary>
    internal static class AddressCollector
    {
        /// <summary>The unicast addresses of every interface; IPv6 ones only when ipv6 is true.</summary>
        internal static ArrayList n(bool ipv6)
        {
            ArrayList list = new ArrayList();
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses)
                    if ((ua.Address.AddressFamily == AddressFamily.InterNetworkV6) == ipv6)
                        list.Add(ua.Address);
            return list;
        }
    }
}
