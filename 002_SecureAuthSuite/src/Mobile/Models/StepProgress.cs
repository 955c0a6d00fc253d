/*
 * Progress steps from UNREGISTERED through ACTIVATE, valued 0 to 3.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum StepProgress
    {
        UNREGISTERED,
        PENDING,
        ACTIVATING,
        ACTIVATE
    }
}
