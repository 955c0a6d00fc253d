/*
 * Subclass of TElJAdESCustomRevocationValues that adds no members of its own.
 */
using SBUtils;
using SBJWCrypto;
using SBJAdESCore;

namespace SBJAdESCore
{
	public class TElJAdESRevocationValues : TElJAdESCustomRevocationValues
	{
	}
}
