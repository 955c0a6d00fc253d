/*
 * Same three names and values as nsoftware.RalnoLor.ZipCompressionMethods.
 */
namespace nsoftware.async.RalnoLor {
    public enum ZipCompressionMethods
    {
        cmDeflate = 0,
		cmPPMd = 1,
		cmBzip2 = 2,
    }
}
