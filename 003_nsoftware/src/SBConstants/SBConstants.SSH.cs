// Written from its caller (TElSSHServer.SendIdentificationString): the dash byte the identification line's
// software name is cut at.
namespace SBConstants
{
	public partial class __Global
	{
		public static readonly byte[] DashByteArray = new byte[] { 0x2D }; // "-"
	}
}
