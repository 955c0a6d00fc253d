/*
 * Static helpers that return the current Unix-epoch time in milliseconds and copy a range between
 * arrays.
 */
using System;

namespace nsoftware.core.j2cs
{
	internal class ips80s
	{
		internal static long a()
		{
			// Subtracts the tick count at the Unix epoch, then converts ticks to milliseconds.
			return(DateTime.UtcNow.Ticks-621355968000000000L) / TimeSpan.TicksPerMillisecond;
		}

		internal static void a(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
		{
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}
	}
}
