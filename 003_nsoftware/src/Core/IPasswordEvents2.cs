/*
 * Password callbacks; the Password and Cancel arrays carry the implementer's reply back.
 */
namespace Core
{
	public interface IPasswordEvents2
	{
		void FirePasswordNeeded(string NeededFor, string[] Password, bool[] Cancel);
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
	}
}
