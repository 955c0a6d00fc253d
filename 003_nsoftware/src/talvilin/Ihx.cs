/*
 * Empty class whose only content is the WebDAVLockScope attribute.
 */
using System.Net.Sockets;

using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;

namespace talvilin
{
	[Ok("WebDAVLockScope")]
	public class Ihx
	{
	}
}
