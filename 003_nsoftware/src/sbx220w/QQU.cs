/*
 * Copies a simple SSL client's ConnectionInfo into a QQr through QO.
 */
using System.Net.Sockets;
namespace sbx220w
{
	public class QQU
	{
		public static void V(SBSimpleSSL.TElCustomSimpleSSLClient a, QQr d)
		{
			d.QO(a.ConnectionInfo);
		}
	}
}
