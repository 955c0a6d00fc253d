/*
 * Extends uA with two attachment callbacks, one taking a bool array.
 */
using System.Security.Cryptography.X509Certificates;
namespace sbx220k
{
	public interface bWN : uA
	{
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] p0);
	}
}
