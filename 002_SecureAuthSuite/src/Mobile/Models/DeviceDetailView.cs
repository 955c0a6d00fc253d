/*
 * Two device detail views, ABOUT and CERTIFICATE; ABOUT is the default.
 */
namespace Secure.Auth.Suite.Mobile.Models
{
    public enum DeviceDetailView
    {
        ABOUT,
        CERTIFICATE
    }
}
