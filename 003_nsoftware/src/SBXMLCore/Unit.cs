/*
 * Declares an empty public Unit class that takes all its members from __Global.
 */
namespace SBXMLCore
{
#pragma warning disable

    public class Unit : __Global
    {
	public Unit() {}
    }
}
