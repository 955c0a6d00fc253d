/*
 * Empty marker class tagged with the DB attribute name WSSEmbedCertificateMethod.
 */
using SBUtils;

namespace sbx200N
{
	[DB("WSSEmbedCertificateMethod")]
	public class WSSEmbedCertificateMethodTag
	{
	}
}
