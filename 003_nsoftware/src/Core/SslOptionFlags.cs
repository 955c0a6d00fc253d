namespace Core {

/// <summary>
/// Each option is its own power of two, so options combine with bitwise OR, e.g. 1 | 16 = 17; a new
/// flag takes 2048.
/// </summary>
[ClassName("SSLOption")]
public class SslOptionFlags
{
#pragma warning restore 1591

	/// <summary>
	/// Expect a Close message from the SSL peer even if the transport is not sending it.
	/// </summary>
	public const int cssloExpectShutdownMessage = 1; 
	public const int cssloOpenSSLDTLSWorkaround = 2; 
	public const int cssloDisableKexLengthAlignment = 4; 
	public const int cssloForceUseOfClientCertHashAlg = 8; 
	public const int cssloAutoAddServerNameExtension = 16; 
	public const int cssloAcceptTrustedSRPPrimesOnly = 32; 
	public const int cssloDisableSignatureAlgorithmsExtension = 64; 
	public const int cssloIntolerateHigherProtocolVersions = 128; 
	public const int cssloStickToPrefCertHashAlg = 256; 
	public const int cssloNoImplicitTLS12Fallback = 512; 
	public const int cssloUseHandshakeBatches = 1024; 

#pragma warning disable 1591
} // SslOptionFlags


#pragma warning restore 1591

} // namespace Core
