/*
 * Declares an empty Unit class that inherits everything from __Global.
 */
using System.Runtime.CompilerServices;

using SBBigNumber;
using SBBigNumber.Internal;

namespace SBBCrypt
{
	public class Unit : __Global
	{
	}
}
