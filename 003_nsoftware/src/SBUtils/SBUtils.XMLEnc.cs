// Written from its callers (SBXMLEnc's licence check): the SBUtils unit's product package codes (absent from the first
// commit); the package check itself (SwSPackageIncluded) refuses like the unit's other licence checks.
namespace SBUtils
{
	public static class TSBProductPackage
	{
		public const int sbppComponents = 4;
	}
}
