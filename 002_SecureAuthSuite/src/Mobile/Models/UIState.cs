/*
 * UI states passed to ISharedAction.OnNavigation; HOME is the default value.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum UIState
    {
        HOME,
        AUTHENTICATION,
        ACCOUNT_DETAILS,
        DEVICE_DETAILS,
        ACTIVATE_PROCESS,
        SETTINGS
    }
}
