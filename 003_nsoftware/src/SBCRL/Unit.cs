/*
 * Declares an empty Unit class in the SBCRL namespace, deriving from __Global.
 */
using System.Diagnostics.CodeAnalysis;

using SBUtils;

// unit SBCRL

namespace SBCRL
{
	public class Unit : __Global
	{
	}
}
