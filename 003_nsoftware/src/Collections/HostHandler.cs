/*
 * Unlike most handlers here, this one receives no Sender argument, only the host string.
 */
namespace Collections {
	public delegate void HostHandler(string Host);
}
