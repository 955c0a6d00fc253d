using SBX509;
using Messaging;
using SBCMS;
using SBTSPClient;

namespace SBDCCMS
{
	public delegate void TSBDCCMSPreparedEvent(object Sender, SBCMS.TElSignedCMSMessage Msg);

	/// <summary>
	/// The handler returns a TSP client in TSPClient; leaving Success false results in
	/// SFailedToAcquireTSPClient.
	/// </summary>
	public delegate void TSBDCCMSTSPClientNeededEvent(object Sender, byte[] TSPServiceID, ref SBTSPClient.TElCustomTSPClient TSPClient, ref bool Success);
	
	public static class __Global
	{
		/// <summary>
		/// SSigningFailedInt is a format string whose {0} is filled with a numeric error code.
		/// </summary>
		public const string SNoSigningCertificate = "No signing certificate"/* Do not localize */,
		SFailedToAcquireTSPClient = "Failed to acquire a TSP client object"/* Do not localize */,
		SUnsupportedSignatureForm = "Unsupported signature form"/* Do not localize */,
		SOriginatorCertificateNotFound = "Originator's certificate was not found"/* Do not localize */,
		SInvalidSignature = "Invalid signature"/* Do not localize */,
		SOriginatorCertificateValidationFailed = "Failed to validate the originator's certificate"/* Do not localize */,
		SRemoteSigningFailed = "Remote signing failed"/* Do not localize */,
		SSigningFailedInt = "Signing failed (error code: {0})"/* Do not localize */;
	}

}
