// SBRDN's global setting SBPDFSecurity's RDN comparison reads (absent from the unit's files): when true, string tags are
// ignored when two RDN values are compared.
namespace SBRDN
{
	public partial class __Global
	{
		public static bool IgnoreTagsWhenComparingRDNs;
	}
}
