/*
 * Empty marker class tagged with the DB attribute name SOAPSignatureType.
 */
using SBUtils;

namespace sbx200N
{
	[DB("SOAPSignatureType")]
	public class SOAPSignatureTypeTag
	{
	}
}
