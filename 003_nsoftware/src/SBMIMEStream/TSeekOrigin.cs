using SBMIMEStream;
using SBRndGen;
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
