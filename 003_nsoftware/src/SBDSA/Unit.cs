/*
 * Declares an empty Unit class derived from __Global, adding only a parameterless constructor.
 */
namespace SBDSA
{
	public class Unit : __Global
	{

		public Unit()
		{
		}

	}
}
