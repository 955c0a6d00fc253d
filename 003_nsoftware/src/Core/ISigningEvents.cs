// Core.SigningService (the DCAuth engine) and DCAuth name Core.ISigningEvents; the interface is in the tree as
// Collections.ISigningEvents (first commit, the same ten events). Joined here under the name the callers use.
namespace Core
{
	public interface ISigningEvents : Collections.ISigningEvents
	{
	}
}
