// Written from their callers (Core/SshSettings.Apply.cs applies the component settings to a server, and
// GetAlgorithmStrings makes one with an owner): the owner constructor and the window sizes (held in the first-commit fields).
namespace SBSSHServer
{
	public partial class TElSSHServer
	{
		public TElSSHServer(SBBaseClasses.Component AOwner) : this()
		{
		}

		public int DefaultWindowSize { get { return FDefaultWindowSize; } set { FDefaultWindowSize = value; } }
		public int MinWindowSize { get { return FMinWindowSize; } set { FMinWindowSize = value; } }
	}
}
