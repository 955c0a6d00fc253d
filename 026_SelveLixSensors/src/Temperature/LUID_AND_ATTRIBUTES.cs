using System.Runtime.InteropServices;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// A structure for locally unique ids.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LUID_AND_ATTRIBUTES
    {
        /// <summary>
        /// The luid
        /// </summary>
        public LUID pLuid;
        /// <summary>
        /// The attributes
        /// </summary>
        public int Attributes;
    }
}
