/*
 * Declares an empty Unit class in the SBCRC namespace, deriving from __Global.
 */
using System.Diagnostics.CodeAnalysis;

using SBUtils;

// unit SBCRC

namespace SBCRC
{
	public class Unit : __Global
	{
	}
}
