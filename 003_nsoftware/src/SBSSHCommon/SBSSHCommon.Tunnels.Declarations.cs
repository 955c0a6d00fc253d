// Minimal declarations: SBSSHCommon types the built SSH units name but that are absent from the first commit and
// not used on the built path (the tunnel descriptions a client asks for; the user-auth handler, which claims no key).
// TElCustomSSHTunnel moved here from SBSSHCommon.Declarations.cs, which SBSSHCommon.cs (now built) replaces.
namespace SBSSHCommon
{
	public partial class TElCustomSSHTunnel : SBBaseClasses.TSBDisposableBase
	{
	}

	/// <summary>A handler that may claim a user-auth key: none is registered on the built path, so the base claims none.</summary>
	public partial class TElSSHAuthHandler : SBBaseClasses.TSBDisposableBase
	{
		protected internal virtual bool ServerValidateClientSignature(byte[] Algorithm, byte[] KeyBlob, byte[] Signature, byte[] Hash, ref bool Valid)
		{
			return false;
		}
	}
}
