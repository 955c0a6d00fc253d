// Written from their callers: the chain-validation and TLS event delegates Core.CertValidatorBinding raises and
// Core.ValidationSession handles (NotifyChainElementNeeded, NotifyChainValidationProgress, NotifyTlsShutdown,
// NotifyCertificateNeeded, DoTLSClientSetup).
namespace Core
{
	public delegate void ChainElementEvent(int ElementKind, string Cert, string CACert);

	public delegate void ChainValidationProgressEvent(string EventKind, string Cert, string CACert, int[] Action);

	public delegate void TlsHostEvent(string Host);

	public delegate void HostCaNamesEvent(string Host, string CANames);

	public delegate void SslClientHandledEvent(SBSimpleSSL.TElCustomSimpleSSLClient Client, ref bool Handled);
}
