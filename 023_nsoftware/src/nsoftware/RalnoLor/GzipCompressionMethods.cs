/*
 * Gzip compression choices, numbered explicitly as 0 and 1.
 */
namespace nsoftware.RalnoLor {
    public enum GzipCompressionMethods
    {
        cmgDeflate = 0,
		cmgLZCCompress = 1,
    }
}
