/*
 * Registration and activation stages; values rise in declaration order, with ACTIVATED highest at
 * 6.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum ProcessState
    {
        UNREGISTERED,
        REGISTERING,
        REGISTER_ERROR,
        AWAITING,
        ACTIVATING,
        ACTIVATE_ERROR,
        ACTIVATED
    }
}
