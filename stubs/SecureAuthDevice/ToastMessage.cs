// Stands in for the platform's ToastMessage (absent from the repo; a short toast on the phone): the messages are recorded
// and printed.
using Secure.Auth.Suite.Mobile.Services;

namespace Secure.Auth.Suite.Mobile.Platforms.Services
{
    public class ToastMessage : IToastMessage
    {
        public readonly List<string> Shown = new List<string>();

        public void ShortAlert(string message)
        {
            lock (Shown) Shown.Add(message);
            Console.WriteLine("[toast] " + message);
        }
    }
}
