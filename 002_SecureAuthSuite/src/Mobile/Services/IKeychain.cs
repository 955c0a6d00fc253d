/*
 * A string key-value store whose Set reports its outcome as a bool.
 */
namespace Secure.Auth.Suite.Mobile.Services
{
    public interface IKeychain
    {
        bool Set(string key,string value);

        string Get(string key);
    }
}
