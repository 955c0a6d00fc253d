/*
 * Reasons passed to ISharedAction calls such as CancelAuthentication.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum AuthReason
    {
        HOME_ADD_ACCOUNT,
        DEVICE_SYNC,
        SETTING_SYNC,
        REGISTER_DEVICE,
        DEVICE_ACTION
    }
}
