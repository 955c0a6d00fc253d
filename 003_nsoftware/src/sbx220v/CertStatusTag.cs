/*
 * Empty class with only a parameterless constructor, marked with ZF "CertStatus".
 */
namespace sbx220v
{
    [ZF("CertStatus")]
    public class CertStatusTag
	{
        public CertStatusTag()
        {
        }
	}
}
