/*
 * Delegate given a host and a CA names string, with no sender.
 */
namespace Core
{
	public delegate void TlsCertificateNeededHandler(string Host, string CANames);
}
