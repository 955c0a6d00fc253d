/*
 * Declares OIDCBrowser as a public class that has no members or behavior.
 */
namespace Secure.Auth.Suite.Mobile.Droid.Services
{
    public class OIDCBrowser
    {
    }
}
