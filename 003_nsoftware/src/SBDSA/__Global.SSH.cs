// Written from its caller (TElSSHServer.SSH2ValidateUserauthSignature, which names the unit ElDSAAux): the DSA
// signature encoder under the name the SSH server calls, the unit's EncodeSignature (two-pass size convention).
namespace SBDSA
{
	public partial class __Global
	{
		public static bool EncodeDSASignature(byte[] R, byte[] S, ref byte[] Sig, ref int SigSize)
		{
			return EncodeSignature(R, S, ref Sig, ref SigSize);
		}
	}
}
