// Written from its callers (Core.MessageVerifierComponent.GetContentType, SBCMS' signature): absent from the first commit.
namespace SBConstants
{
	public partial class __Global
	{
		/// <summary>PKCS#9 contentType attribute, 1.2.840.113549.1.9.3.</summary>
		public static readonly byte[] SB_OID_CONTENT_TYPE = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x03 };
	}
}
