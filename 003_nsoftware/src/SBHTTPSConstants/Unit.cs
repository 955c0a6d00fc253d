/*
 * Unit is an empty class with a parameterless constructor that derives from __Global and adds
 * nothing.
 */
namespace SBHTTPSConstants
{
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
	
}
