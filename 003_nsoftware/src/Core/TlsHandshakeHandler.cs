/*
 * Delegate whose bool[] Abort lets a handler signal back for Host.
 */
namespace Core
{
	public delegate void TlsHandshakeHandler(string Host, bool[] Abort);
}
