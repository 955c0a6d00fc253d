namespace Secure.Auth.Suite.Mobile.Services
{
    /// <summary>
    /// ToastMessage interface
    /// </summary>
    public interface IToastMessage
    {
        /// <summary>
        /// ShortAlert
        /// </summary>
        /// <param name="message">message to be displayed in toast</param>
        void ShortAlert(string message);
    }
}
