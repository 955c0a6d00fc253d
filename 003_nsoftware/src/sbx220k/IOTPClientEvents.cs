/*
 * Minimal callback interface with one error callback and one notification callback.
 */
namespace sbx220k
{
	public interface IOTPClientEvents
	{
		void FireError(int p0, string p1);
		void FireNotification(string p0, string p1);
	}
}
