/*
 * Declares a public class deriving from __Global that adds only a parameterless constructor.
 */
namespace SBOCSPClient
{
	public class Unit : __Global
	{
		public Unit() : base()
		{
		}
	}
}
