/*
 * Product kinds with explicit hexadecimal values and display labels. The values are not contiguous
 * (0, 4, 7, 8, 9), so casting integers such as 5 gives an undeclared member.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Common.Models.Data
{
    public enum Product
    {
        [Description("Unknown Product")]
        UNKNOWN            = 0x0,

        [Description("Smartcard Logon")]
        SMARTCARD_LOGON    = 0x4,

        [Description("Passwordless Workstation Logon")]
        PASSWORDLESS_WORKSTATION_LOGON = 0x7,

        [Description("Strong Device Authentication")]
        STRONG_DEVICE_AUTHENTICATION = 0x8,

        [Description("Wifi Authentication")] 
        WIFI_AUTHENTICATION = 0x9,
    }
}
