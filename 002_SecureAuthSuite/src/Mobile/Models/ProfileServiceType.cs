/*
 * Profile service kinds, SCEP enrollment or Wi-Fi, each with a display label.
 */
using System.ComponentModel;

namespace Secure.Auth.Suite.Mobile.Models
{
    public enum ProfileServiceType
    {
        [Description("Device Enrollment")]
        SCEP,

        [Description("Wifi")]
        Wifi
    }
}
