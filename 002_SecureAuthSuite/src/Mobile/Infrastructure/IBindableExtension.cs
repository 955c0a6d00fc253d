/*
 * Reload takes an optional BindableObject model that is null when omitted.
 */
namespace Secure.Auth.Suite.Mobile.Infrastructure
{
    internal interface IBindableExtension
    {
        public void Reload(BindableObject model = null);
    }
}
