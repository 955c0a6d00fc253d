// Minimal declaration: the forwarding session thread SBSimpleSSHServer's forwarding event type names (absent
// from every file). Port forwarding is not served: the SSH server refuses channel types other than "session".
namespace SBSimpleSSHServer
{
	public class TElSimpleSSHServerForwardingSessionThread
	{
	}
}
