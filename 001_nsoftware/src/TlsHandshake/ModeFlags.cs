/*
 * Holds the integer values of a two-state mode: 0 disabled, 1 enabled.
 */
using nsoftware.IPWorks;

namespace TlsHandshake  {
    internal class ModeFlags
    {
        internal const int Disabled = 0;
        internal const int Enabled = 1;
    }
}
