/*
 * Passes the host and CA names with no sender, matching FireTLSCertNeeded's parameters.
 */
namespace Collections {
	public delegate void TlsCertNeededHandler(string Host, string CANames);
}
