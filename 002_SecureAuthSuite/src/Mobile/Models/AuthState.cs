/*
 * Authentication stages from credential entry to success, failure or cancellation.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum AuthState
    {
        CREDENTIAL,
        PROCESS,
        SUCCESS,
        FAILED,
        CANCELLED
    }
}
