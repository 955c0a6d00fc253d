// Stands in for the platform's ToastMessage (absent from the repo; a short toast on the phone): the message is printed.
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class ToastMessage : IToastMessage
    {
        public void ShortAlert(string message)
        {
            Console.WriteLine("[toast] " + message);
        }
    }
}
