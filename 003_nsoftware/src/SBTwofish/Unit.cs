/*
 * Declares an empty Unit class that picks up the shared SBTypes constants by inheriting __Global.
 */
using SBTypes;

namespace SBTwofish
{
	public class Unit : __Global
	{
	}

}
