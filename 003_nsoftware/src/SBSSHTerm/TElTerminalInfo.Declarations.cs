// Minimal declaration: the terminal description the SSH server's pty events carry; the first-commit SBSSHTerm
// unit holds only its change event. A name only: the built server refuses "pty-req".
namespace SBSSHTerm
{
	public partial class TElTerminalInfo : SBBaseClasses.TSBDisposableBase
	{
	}
}
