/*
 * Declares Unit, an empty class deriving from __Global in this namespace.
 */
namespace SBKMIPCommon
{
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
