/*
 * Error, notification and password callbacks; the password callback takes only a bool array.
 */
namespace sbx220k
{
	public interface IOfficeDecryptorEvents
	{
		void FireError(int p0, string p1);
		void FireDecryptionPasswordNeeded(bool[] p0);
		void FireNotification(string p0, string p1);
	}
}
