// Minimal declaration: the SBSSHKeyStorage unit's __Global is absent from the first commit; the members Core/CommonHelpers.cs
// and Core.SshKeyManager name.
namespace SBSSHKeyStorage
{
	public partial class __Global
	{
		/// <summary>Whether an OpenSSH EdDSA private key carries the public key after the secret (the OpenSSH layout), as
		/// TElSSHKey writes it.</summary>
		public static bool G_DuplicatePublicKeyInOpenSSHEdDSA = true;

		// The unit has no error table to register.
		public static void RegisterErrors()
		{
		}
	}
}
