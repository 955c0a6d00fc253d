using SBX509;
using SBCustomCertStorage;
using Messaging;
using SBDCPKCS7;

namespace SBDCPKI
{
	public static class __Global
	{
		public const string SNoSigningCertificate = "No signing certificate"/* Do not localize */,
		SInvalidSigningCertificate = "Invalid signing certificate"/* Do not localize */,
		SRemoteSigningFailed = "Remote signing failed"/* Do not localize */;
	}
}
