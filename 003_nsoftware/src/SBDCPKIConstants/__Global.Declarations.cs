// Minimal declaration (issue 21): the distributed-crypto OID SBXMLUtils names. It is one of the maker's private OIDs,
// which are absent (empty, as in SBConstants.Tables.cs).
namespace SBDCPKIConstants
{
	public class __Global
	{
		public static readonly byte[] SB_OID_DC_SIGNING_CERTIFICATE = new byte[0];
		// SBCMS' remote-signing completion (TElCMSSignature.CompleteAsyncSign), also a private OID.
		public static readonly byte[] SB_OID_DC_CERTIFICATE = new byte[0];
	}
}
