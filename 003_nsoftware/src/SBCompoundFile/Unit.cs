/*
 * Declares Unit, an empty subclass of __Global with only a constructor.
 */
namespace SBCompoundFile
{
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
