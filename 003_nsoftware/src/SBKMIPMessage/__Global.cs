/*
 * Declares empty __Global and Unit classes, with Unit deriving from __Global and a TElKMIPNode
 * alias in scope.
 */
namespace SBKMIPMessage
{
	using TElKMIPNode = SBKMIPEncodingCommon.TElKMIPNode;
	public class __Global
	{
	}
	public class Unit : __Global
	{
	}
}
