/*
 * Asks the implementer for a key, either overall or for a named entry, with a Cancel array.
 */
namespace App.Events
{
    public interface IKeyNeededEvents
    {
        void FireKeyNeeded(bool[] Cancel);
        void FireEntryKeyNeeded(string EntryName, bool[] Cancel);
        void FireError(int ErrorCode, string Description);
        void FireNotification(string EventID, string EventParam);
    }
}
