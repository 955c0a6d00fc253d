using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
    /// <summary>Windows QoS (qWAVE) for a socket's flow. Windows-only; reached only when a QoS traffic type is set.</summary>
    internal static class NSSystem
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct QOS_VERSION { public ushort MajorVersion; public ushort MinorVersion; }

        [DllImport("qwave.dll", SetLastError = true)]
        private static extern bool QOSCreateHandle(ref QOS_VERSION version, out IntPtr handle);
        [DllImport("qwave.dll", SetLastError = true)]
        private static extern bool QOSAddSocketToFlow(IntPtr handle, IntPtr socket, byte[] destAddr, int trafficType, int flags, ref int flowId);
        [DllImport("qwave.dll", SetLastError = true, EntryPoint = "QOSCloseHandle")]
        private static extern bool CloseHandleNative(IntPtr handle);

        internal static void UpdateQOS(Socket socket, Socket otherSocket, EndPoint endPoint, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
        {
            Socket s = socket ?? otherSocket;
            if (qosHandle == IntPtr.Zero)
            {
                QOS_VERSION v = new QOS_VERSION { MajorVersion = 1, MinorVersion = 0 };
                if (!QOSCreateHandle(ref v, out qosHandle)) throw new SocketException(Marshal.GetLastWin32Error());
            }
            byte[] dest = null;
            if (endPoint != null)
            {
                SocketAddress sa = endPoint.Serialize();
                dest = new byte[sa.Size];
                for (int i = 0; i < sa.Size; i++) dest[i] = sa[i];
            }
            if (!QOSAddSocketToFlow(qosHandle, s.Handle, dest, trafficType, flags, ref flowId))
                throw new SocketException(Marshal.GetLastWin32Error());
        }

        internal static bool QOSCloseHandle(IntPtr qosHandle) { return CloseHandleNative(qosHandle); }
    }
}
