// Written from its caller (Core/SshSession.cs makes the terminal info with an owner): the constructors.
namespace SBSSHTerm
{
	public partial class TElTerminalInfo
	{
		public TElTerminalInfo()
		{
		}

		public TElTerminalInfo(System.ComponentModel.Component AOwner) : this()
		{
		}
	}
}
