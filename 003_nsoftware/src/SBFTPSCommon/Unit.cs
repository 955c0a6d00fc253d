/*
 * Empty subclass exposing the inherited __Global members under the name Unit.
 */
namespace SBFTPSCommon
{
	public class Unit : __Global
	{
	}
}
