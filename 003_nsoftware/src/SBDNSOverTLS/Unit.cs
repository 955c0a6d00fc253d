/*
 * Declares a public Unit class that derives from __Global and adds no members.
 */
namespace SBDNSOverTLS
{
    #region Unit
    public class Unit : __Global
    {
        public Unit()
        {
        }
    }
	#endregion
}
