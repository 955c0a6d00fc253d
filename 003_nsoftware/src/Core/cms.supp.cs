/*
 * Turns two kinds of signature validity values, one for ASiC container signatures and one for
 * CAdES ones, into integer codes through two independent static switches. Neither method keeps any
 * state, so they can be called in any order. Both map the NotValid value to 0, but they split the
 * other states differently.
 */
namespace Core
{
    internal class SignatureOptionsConverter
    {
        public static int ConvertSignatureValidity(SBASiCContainer.TSBASiCSignatureValidity Validity)
        {
            int result;
            switch (Validity) {
                case SBASiCContainer.TSBASiCSignatureValidity.asvNotValid:
                    result = 0;
                    break;

                // These three states all give the same code 2, so a caller cannot tell Broken,
                // Invalid and Unknown apart from the result; any value not listed here falls to
                // the default and gives 1.
                case SBASiCContainer.TSBASiCSignatureValidity.asvBroken:
                case SBASiCContainer.TSBASiCSignatureValidity.asvInvalid:
                case SBASiCContainer.TSBASiCSignatureValidity.asvUnknown:
                    result = 2;
                    break;

                default:
                  result = 1;
                  break;
            }

            return result;
        }

        /// <summary>
        /// Unlike the ASiC mapping, each failure kind keeps its own code here: Broken gives 2,
        /// Invalid 3 and Unknown 4. Values not listed also give 4, so they read the same as
        /// Unknown.
        /// </summary>
        public static int ConvertCAdESSignatureValidity(SBPKICommon.TSBCMSSignatureValidity Validity)
        {
            int result;
            switch (Validity) 
            {
                case SBPKICommon.TSBCMSSignatureValidity.csvNotValid:
                    result = 0;
                    break;

                case SBPKICommon.TSBCMSSignatureValidity.csvBroken:
                    result = 2;
                    break;

                case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
                    result = 3;
                    break;

                case SBPKICommon.TSBCMSSignatureValidity.csvUnknown:
                    result = 4;
                    break;

                default:
                    result = 4;
                    break;
            }

            return result;
        }

        // ParseSignatureOptions and FormatSignatureOptions moved unchanged to SignatureOptionsConverter.
    }
}
