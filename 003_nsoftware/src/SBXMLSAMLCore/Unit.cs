/*
 * Declares an empty Unit class that inherits everything from __Global.
 */
namespace SBXMLSAMLCore
{
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
