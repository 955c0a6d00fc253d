/*
 * Empty class with only a parameterless constructor, carrying the ZF name "CertFileFormat".
 */
namespace sbx220v
{
    /*
     * Specifies certificate format.
     */
    [ZF("CertFileFormat")]
    public class CertFileFormatTag
	{
        public CertFileFormatTag()
        {
        }
	}
}
