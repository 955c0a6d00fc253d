/*
 * Declares a Unit class that exposes this namespace's __Global members by inheritance.
 */
using SBMwc;
using SBConstants;
using SBAlgorithm;
using SBTypes;
namespace SBIDEA
{
	public class Unit : __Global
	{
	}
}
