/*
 * Same six names and values as nsoftware.RalnoLor.SevenZipCompressionMethods.
 */
namespace nsoftware.async.RalnoLor {
    public enum SevenZipCompressionMethods
    {
        cmszLzma = 0,
		cmszBzip2 = 1,
		cmszDelta = 2,
		cmszCopy = 3,
		cmszDeflate = 4,
		cmszLzma2 = 5,
    }
}
