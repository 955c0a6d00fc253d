/*
 * Zip compression method choices, numbered explicitly from 0 to 2.
 */
namespace nsoftware.RalnoLor {
    public enum ZipCompressionMethods
    {
        cmDeflate = 0,
		cmPPMd = 1,
		cmBzip2 = 2,
    }
}
