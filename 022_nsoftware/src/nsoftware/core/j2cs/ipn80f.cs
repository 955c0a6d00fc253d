/*
 * Resolves a host name to one IP address and turns an IPv4 address into four bytes.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace nsoftware.core.j2cs
{
    internal class ipn80f
    {
        /// <summary>
        /// A null or empty host means the local machine's name.
        /// </summary>
        internal static IPAddress a(String host)
        {
            if (host == null || host.Length == 0)
            {
                host = Dns.GetHostName();
            }

            return a(host, false);
        }

        /// <summary>
        /// IP literals are parsed without a lookup. Otherwise the first address of the preferred
        /// family wins, falling back to the first one listed; no addresses at all throws ipn80k.
        /// </summary>
        private static IPAddress a(String host, bool preferIpv6)
        {
            IPAddress parsed;
            if (IPAddress.TryParse(host, out parsed))
            {
                return parsed;
            }

            IPHostEntry entry = Dns.Resolve(host);
            if (entry.AddressList.Length > 0)
            {
                IPAddress[] addresses = entry.AddressList;
                for (int index = 0; index < addresses.Length; index++)
                {
                    IPAddress address = addresses[index];
                    if (address.AddressFamily == (preferIpv6
                            ? AddressFamily.InterNetworkV6
                            : AddressFamily.InterNetwork))
                    {
                        return address;
                    }

                } 

                return entry.AddressList[0];
            }
            else
            {
                throw new ipn80k();
            }

        }

        /// <summary>
        /// Writes the low 32 bits of Address, least significant byte first. For example, 0x0201A8C0
        /// gives C0, A8, 01, 02.
        /// </summary>
        internal static byte[] a(IPAddress address)
        {
            byte[] bytes = new byte[4];
            uint value = (uint) address.Address;
            for (int index = 0; index < 4; index++)
            {
                bytes[index] = (byte) value;
                value >>= 8;
            } 

            return bytes;
        }

    }

}
