/*
 * Subclass of TElJAdESCustomCertificateValues that adds no members of its own.
 */
using SBUtils;
using SBJWCrypto;
using SBJAdESCore;

namespace SBJAdESCore
{
	public class TElJAdESAttrCertificateValues : TElJAdESCustomCertificateValues
	{
	}
}
