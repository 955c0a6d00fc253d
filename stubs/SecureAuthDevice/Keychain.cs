// Stands in for the device keychain (the platform's Keychain, absent from the repo), which MauiProgram registers: the app
// calls none of its members.
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class Keychain : IKeychain
    {
        public bool Set(string key, string value) => throw new NotSupportedException("Not called by the app.");

        public string Get(string key) => throw new NotSupportedException("Not called by the app.");
    }
}
