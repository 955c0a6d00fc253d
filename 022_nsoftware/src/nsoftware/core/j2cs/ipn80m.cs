/*
 * Lists the local IPv4 or IPv6 addresses via a socket IOControl call, and wraps byte and string
 * conversion.
 */
using nsoftware.core;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace nsoftware.core.j2cs
{
    internal class ipn80m
    {
        internal static System.Collections.ArrayList a(bool ipv6)
        {
            // The 2048-byte reply is copied into unmanaged memory so that the count and pointers
            // can be read with Marshal.
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(2048);
            System.Collections.ArrayList addresses = new System.Collections.ArrayList();
            System.Net.Sockets.Socket socket = null;
            if (ipv6)
            {
                socket = new System.Net.Sockets.Socket(
                        System.Net.Sockets.AddressFamily.InterNetworkV6,
                        System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.IP);
            }
            else
            {
                socket = new System.Net.Sockets.Socket(
                        System.Net.Sockets.AddressFamily.InterNetwork,
                        System.Net.Sockets.SocketType.Stream,
                        System.Net.Sockets.ProtocolType.IP);
            }

            var output = new byte[2048];
            // output stays pinned until all entries have been read.
            System.Runtime.InteropServices.GCHandle outputHandle = System.Runtime.InteropServices.GCHandle.Alloc(output,
                    System.Runtime.InteropServices.GCHandleType.Pinned);
            socket.IOControl(1207959574, new byte[0],
                    output);
            System.Runtime.InteropServices.Marshal.Copy(output, 0, buffer, output.Length);
            // The first Int32 is the entry count. Entries begin at IntPtr.Size and are two
            // pointers wide, each starting with a pointer to a socket address.
            int count = (int) System.Runtime.InteropServices.Marshal.ReadInt32(buffer, 0);
            for (int index = 0, offset = System.IntPtr.Size; (index < count); index++, 
                    offset += System.IntPtr.Size * 2)
            {
                System.IntPtr sockaddr = System.Runtime.InteropServices.Marshal.ReadIntPtr(buffer,
                        offset);
                System.Net.IPAddress address;
                if (ipv6)
                {
                    byte[] bytes = new byte[16];
                    for (int n = 0; (n < bytes.Length); n++)
                    {
                        // Offsets 8 and 24 match the address and scope id fields of the standard
                        // IPv6 socket address layout.
                        bytes[n] = (byte) System.Runtime.InteropServices.Marshal.ReadByte(sockaddr, 8 + n);
                    } 

                    address = new System.Net.IPAddress(bytes);
                    address.ScopeId = (long) System.Runtime.InteropServices.Marshal.ReadInt32(sockaddr, 24);
                }
                else
                {
                    byte[] bytes = new byte[4];
                    for (int n = 0; (n < bytes.Length); n++)
                    {
                        // Offset 4 is where the standard IPv4 socket address layout keeps the
                        // address.
                        bytes[n] = (byte) System.Runtime.InteropServices.Marshal.ReadByte(sockaddr, 4 + n);
                    } 

                    address = new System.Net.IPAddress(bytes);
                }

                addresses.Add(address);
            } 

            outputHandle.Free();
            System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            return addresses;
        }

    }

    /// <summary>
    /// Static forwarders to nsoftware.core.ipn80m.d and c.
    /// </summary>
    internal class ipn80j
    {
        public static byte[] a(String text)
        {
            return nsoftware.core.ipn80m.d(text);
        }

        public static string a(byte[] bytes)
        {
            return nsoftware.core.ipn80m.c(bytes);
        }

    }

}
