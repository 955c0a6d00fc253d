// Written from its callers (SBPEM.TElPEMProcessor calls SBUtils.Unit.SetLength): the unit's holder class, absent from the first
// commit, after the pattern of the other units' Unit classes (SBPEM.Unit): it names the __Global members and declares nothing.
namespace SBUtils
{
	public class Unit : SBUtils.__Global
	{
	}
}
