/*
 * Subclass of TElJAdESTimestampContainer that adds no members or behaviour.
 */
using SBUtils;
using SBJAdESCore;
using SBJSON;

namespace SBJAdESCore
{
	public class TElJAdESSignedDataTimestamps : TElJAdESTimestampContainer
	{
	}
}
