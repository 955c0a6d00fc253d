/*
 * Static wrappers around the NSSystem QOS calls. ApplyQosSettings does nothing when trafficType
 * and optionValue are both zero. CloseQosHandle closes a non-zero handle, then zeroes it so a
 * repeat call does nothing.
 */
using System;
using nsoftware.Sys.Internal.Public;
using System.Net.Sockets;

namespace MibParsing
{
	internal sealed class QosHelper
	{
		public static void ApplyQosSettings(Socket socket, Socket qosSocket, ref IntPtr hQOSSocket, short trafficType, ref int pendingCount, int optionValue)
		{
			if (!(trafficType == 0 && optionValue == 0))
				NSSystem.UpdateQOS(socket, qosSocket, null, ref hQOSSocket, trafficType, ref pendingCount, optionValue);
		}

		public static void CloseQosHandle(ref IntPtr hQOSSocket)
		{
			if (hQOSSocket != (IntPtr)0)
			{
				NSSystem.QOSCloseHandle(hQOSSocket);
				hQOSSocket = (IntPtr)0;
			}
		}

	} // class

} // MibParsing
