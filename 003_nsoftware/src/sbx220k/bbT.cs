/*
 * Same two callbacks as bWe, error and notification, and nothing else.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface bbT
	{
		void FireError(int p0, string p1);
		void FireNotification(string p0, string p1);
	}
}
