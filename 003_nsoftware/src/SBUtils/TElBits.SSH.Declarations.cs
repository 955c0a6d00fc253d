// Minimal declaration: the bit list SBSSHServer's keyboard-interactive events name (echo flags); absent from the
// first commit. A name only: the built server offers no keyboard-interactive authentication.
namespace SBUtils
{
	public class TElBits
	{
	}
}
