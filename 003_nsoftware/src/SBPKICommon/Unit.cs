using SBX509;
using SBSRP;
using SBTypes;
using SBUtils;

namespace SBPKICommon
{
	/// <summary>
	/// @exclude
	/// </summary>
	public class Unit : SBPKICommon.__Global
	{
	}
}
