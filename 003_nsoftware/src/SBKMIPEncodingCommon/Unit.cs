/*
 * Declares an empty Unit class in this namespace that only inherits from __Global.
 */
namespace SBKMIPEncodingCommon
{
	public class Unit : __Global
	{
	}
}
