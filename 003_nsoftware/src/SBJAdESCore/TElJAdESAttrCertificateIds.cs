/*
 * Subclass of TElJAdESCustomCertificateIds that adds no members of its own.
 */
using SBUtils;
using SBJAdESCore;
using SBJSON;

namespace SBJAdESCore
{
	public class TElJAdESAttrCertificateIds : TElJAdESCustomCertificateIds
	{
	}
}
