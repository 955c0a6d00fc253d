/*
 * Toast message kinds; Hidden is declared first, so it is the default.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum ToastMessageType
    {
        Hidden,
        Info,
        Success,
        Error
    }
}
