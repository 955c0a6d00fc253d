/*
 * Same members as IPasswordEvents: a password request, errors and notifications.
 */
namespace App.Events
{
    public interface IPasswordPromptEvents
    {
        void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
}
