/*
 * PasswordNeeded lets an implementer fill Password or set Cancel; IServerEvents2's version also
 * passes an ID.
 */
namespace CadesSigning
{
public interface IPasswordEvents2
{
    void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);

    void FireError(int ErrorCode, string Description);

    void FireNotification(string EventID, string EventParam);
}
}
