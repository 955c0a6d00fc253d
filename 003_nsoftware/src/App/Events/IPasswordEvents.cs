/*
 * Requests a password for NeededFor; the implementer writes Password or sets Cancel.
 */
namespace App.Events
{
    public interface IPasswordEvents
    {
        void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
}
