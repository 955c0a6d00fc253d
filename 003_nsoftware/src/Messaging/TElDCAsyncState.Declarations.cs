// Written: the remote-signing state under the name the signer engines (Core.SignerComponent's async sign,
// Core.CadesSigner, PdfSigner, XmlSignerComponent) use; it is the first-commit SBDC state, which SBCMS' signatures take.
namespace Messaging
{
	public class TElDCAsyncState : SBDC.TElDCAsyncState
	{
	}
}
