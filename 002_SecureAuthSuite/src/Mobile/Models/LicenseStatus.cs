/*
 * License states; VALID is value 0 and is therefore the default.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum LicenseStatus
    {
        VALID,
        INVALID,
        AVAILABLE
    }
}
