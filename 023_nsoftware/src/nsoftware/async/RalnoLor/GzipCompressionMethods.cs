/*
 * Same names and values as nsoftware.RalnoLor.GzipCompressionMethods.
 */
namespace nsoftware.async.RalnoLor {
    public enum GzipCompressionMethods
    {
        cmgDeflate = 0,
		cmgLZCCompress = 1,
    }
}
