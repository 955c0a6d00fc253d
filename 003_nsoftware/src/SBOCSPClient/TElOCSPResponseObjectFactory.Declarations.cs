// Minimal declaration: the first-commit TElOCSPResponseObjectFactory.cs (response caching) stays out: it rests on
// the shared-resource unit, which is not built. Only the setting Core.ProviderSettings holds; responses load uncached.
namespace SBOCSPClient
{
	public class TElOCSPResponseObjectFactory
	{
		public bool UseObjectCaching;
	}
}
