// Minimal declaration (issue 21): the remote-signing state the MessageSigner engine (Core.SignerComponent's async sign) saves
// and reads back. The distributed-cryptography units are not in the build: a declared state cannot be saved.
namespace Messaging
{
	// Derives from SBDC's declared state, which SBCMS' signatures take (Core.CadesSigner hands this one over).
	public class TElDCAsyncState : SBDC.TElDCAsyncState
	{
		public void SaveToStream(System.IO.Stream Stream, object Encoding)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Distributed cryptography (async states) is not supported");
		}

		// The state the Authenticator engine reads back (ContinueDcAuthentication): a declared state cannot be loaded.
		public void LoadFromStream(System.IO.Stream Stream, object Encoding)
		{
			throw new SBBaseClasses.ESecureBlackboxError("Distributed cryptography (async states) is not supported");
		}
	}
}
