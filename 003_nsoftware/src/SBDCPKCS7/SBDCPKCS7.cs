/*
 * Declares a callback that exposes the prepared message signer, a TSP client request callback, and
 * fixed error messages.
 */
using SBX509;
using Messaging;
using SBMessages;
using SBTSPClient;

namespace SBDCPKCS7
{
	public delegate void TSBDCPKCS7SignerPreparedEvent(object Sender, SBMessages.TElMessageSigner Signer);

	/// <summary>
	/// The handler returns a client through ref TSPClient and reports via Success whether it got
	/// one.
	/// </summary>
	public delegate void TSBDCPKCS7TSPClientNeededEvent(object Sender, byte[] TSPServiceID, ref SBTSPClient.TElCustomTSPClient TSPClient, ref bool Success);
	
	public static class __Global
	{
		public const string SNoSigningCertificate = "No signing certificate"/* Do not localize */,
		SFailedToAcquireTSPClient = "Failed to acquire a TSP client object"/* Do not localize */,
		SSigningFailedInt = "Signing failed (error code: {0})"/* Do not localize */;
	}

}
