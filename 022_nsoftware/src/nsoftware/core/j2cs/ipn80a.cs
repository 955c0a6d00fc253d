/*
 * Static helpers: a millisecond clock and a thin wrapper around Array.Copy.
 */
using System;

namespace nsoftware.core.j2cs
{
    internal class ipn80a
    {
        internal static long a()
        {
            // Ticks are 100 ns each, so dividing by 10000 gives whole milliseconds counted from
            // the fixed offset.
            return (System.DateTime.UtcNow.Ticks - 621355968000000000L)
                    / 10000;
        }

        internal static void a(Array source, int sourceIndex, Array destination, int destinationIndex,
                int length)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }
    }
}
