using SBX509;
using SBPGP;
using SBPGPComponents;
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
