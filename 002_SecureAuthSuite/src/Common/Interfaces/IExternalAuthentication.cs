using System.Threading.Tasks;

namespace Secure.Auth.Suite.Common.Interfaces
{
    /// <summary>
    /// IExternalAuthentication
    /// </summary>
    public interface IExternalAuthentication
    {
        /// <summary>
        /// GetToken
        /// </summary>
        string GetToken();

        /// <summary>
        /// SignInAsync
        /// </summary>
        Task<bool> SignInAsync();

        /// <summary>
        /// SignOutAsync
        /// </summary>
        Task<bool> SignOutAsync();
    }
}
