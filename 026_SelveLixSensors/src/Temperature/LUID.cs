using System.Runtime.InteropServices;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Used to identify a locally unique identifier.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LUID
    {
        /// <summary>
        /// The low part
        /// </summary>
        public int LowPart;
        /// <summary>
        /// The high part
        /// </summary>
        public int HighPart;
    }
}
