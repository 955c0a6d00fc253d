/*
 * etQuotedPrintable = 1 and etBase64 = 2, values that do not match TElDataEnc.
 */
using SBMIMEEnc;

namespace SBMIMEEnc
{
    public enum TElEncodingType : int
    {
        etNotEncoded,
        etQuotedPrintable,
        etBase64,
    }

}
