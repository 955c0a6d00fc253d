/*
 * 7-Zip compression method choices, numbered explicitly from 0 to 5.
 */
namespace nsoftware.RalnoLor {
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
