// Written from its callers (TElSSHServer.SSH2ValidateUserauthSignature): loading a key from its SSH wire blob,
// absent from the first commit. Certificate blobs (the OpenSSH "-cert-" names) go to ParseSSHCert, plain keys to the blob parser.
namespace SBSSHKeyStorage
{
	public partial class TElSSHKey
	{
		public bool LoadPublicKeyFromWire(byte[] Blob, int Size)
		{
			try
			{
				byte[] B = SBBufferUtils.__Global.CloneArray(Blob, 0, Size);
				string Name = SBSSHUtils.__Global.ReadString(B, 0, Size);
				bool Result = Name.Contains("-cert-v0") ? ParseSSHCert(B, Size) : ParsePublicKeyBlob(B);
				if (Result)
				{
					FIsPublic = true;
					FKeyMaterial = TryBuildKeyMaterial();
				}
				return Result;
			}
			catch (SBBaseClasses.ESecureBlackboxError)
			{
				return false;
			}
		}
	}
}
