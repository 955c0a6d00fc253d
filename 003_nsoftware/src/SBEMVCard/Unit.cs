/*
 * Declares an empty Unit class that derives from __Global and adds no members.
 */
namespace SBEMVCard
{
    public class Unit : __Global {
    }
}
