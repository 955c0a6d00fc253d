/*
 * Capability values are distinct powers of two, so they combine bitwise: TLS|UPA is 5.
 */
namespace IRP.Common.Enumerator
{
	public enum ServerCapabilities
	{
		TLS = 1,
		SCA = 2,
		UPA = 4,
		GSUITE = 8,
		AAD = 16,
		OIDC = 32,
		KEYESCROW = 64,
		KEYRECOVERY = 128,
		DUALKEYPAIR = 256
	}
}
