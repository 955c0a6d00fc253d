// Written from its callers: the marker Core.JAdESVerifier2 tests its owner against (JAdESVerifier implements it);
// no member is named anywhere.
namespace Core
{
	public interface IComponentBase
	{
	}
}
