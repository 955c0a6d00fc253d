/*
 * Thin wrappers over the platform QOS calls: r applies traffic settings to a socket pair, and O
 * releases a QOS handle.
 */
using System;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace ipw240x
{
	sealed class QosUtils	// Utility methods related to QOS extension
	{
		internal static void r(Socket socket, Socket peerSocket, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
		{
			// Nothing is applied when both values are zero.
			if (trafficType != 0 || flags != 0)
				NSSystem.UpdateQOS(socket, peerSocket, null, ref qosHandle, trafficType, ref flowId, flags);
		}
		
		internal static void O(ref IntPtr qosHandle)
		{
			if (qosHandle != IntPtr.Zero)
			{
				NSSystem.QOSCloseHandle(qosHandle);
				qosHandle = IntPtr.Zero;
			}
		}
	}
}
