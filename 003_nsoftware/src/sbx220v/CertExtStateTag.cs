/*
 * Empty class with only a parameterless constructor, marked with ZF "CertExtState".
 */
namespace sbx220v
{
    [ZF("CertExtState")]
    public class CertExtStateTag
	{
        public CertExtStateTag()
        {
        }
	}
}
