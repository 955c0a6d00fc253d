/*
 * Empty class inheriting __Global, so its constants are reachable through Unit.
 */
namespace SBArcZip
{
    public class Unit : __Global
    {
    }
}
