/*
 * Lists the stream seek origins: soBeginning = 0, soCurrent = 1 and soEnd = 2.
 */
using SBMIMEStream;
using SBUtils;

namespace SBMIMEStream
{
    public enum TSeekOrigin : int
    {
        soBeginning,
        soCurrent,
        soEnd,
    }

}
