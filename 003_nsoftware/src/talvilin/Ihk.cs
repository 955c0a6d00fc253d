/*
 * Empty class whose only content is the WebDAVLockDepth attribute.
 */
using System.Net.Sockets;

using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;

namespace talvilin
{
	[Ok("WebDAVLockDepth")]
	public class Ihk
	{
	}
}
