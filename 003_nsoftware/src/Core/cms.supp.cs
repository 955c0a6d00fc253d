namespace Core
{
    internal class SignatureOptionsConverter
    {
        /// <summary>
        /// Not-valid maps to 0, and broken, invalid and unknown all map to 2. Any other state maps
        /// to 1.
        /// </summary>
        public static int ConvertSignatureValidity(SBASiCContainer.TSBASiCSignatureValidity Validity)
        {
            int result;
            switch (Validity) {
                case SBASiCContainer.TSBASiCSignatureValidity.asvNotValid:
                    result = 0;
                    break;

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
        /// Unlike the ASiC mapping, broken (2) and invalid (3) get separate codes here. Unknown and
        /// any unlisted state both give 4.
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

        /// <summary>
        /// Case-insensitive and ordered freely. For example, "EncodeIRI,
        /// UseP7MExtensionForExtendedCAdES" gives 1|2 = 3, and repeated names just set the same bit
        /// again.
        /// </summary>
        public static int ParseSignatureOptions(string a)
        {
            string s = ValueUtilities.ToLowerSafe(ValueUtilities.TrimOrEmpty(a));
            string ss;
            int p, result;

            // "none" counts only as the whole input. Inside a list, it is rejected as an unknown
            // name.
            if ((ValueUtilities.IsNullOrEmptyString(s)) || (SBStrUtils.__Global.StringEquals(s, "none", true))) 
            {
                result = 0;
                return result;
            }

            result = 0;
            while (!(ValueUtilities.IsNullOrEmptyString(s)))
            {
                p = ValueUtilities.IndexOfOrdinal(s, new string(',', 1));
                if (p >= ValueUtilities.Zero())
                {
                    ss = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(s, ValueUtilities.Zero(), p - ValueUtilities.Zero()));
                    // A trailing comma leaves an empty remainder and ends the loop. An empty item
                    // between or before commas reaches the name checks as "" and throws.
                    s = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(s, p + 1));
                } else
                {
                    ss = s;
                    s = "";
                }

                if (SBStrUtils.__Global.StringEquals(ss, "usep7mextensionforextendedcades", true))
                {
                    result |= 1;
                } else
                {
                    if (SBStrUtils.__Global.StringEquals(ss, "encodeiri", true))
                    {
                        result |= 2;
                    } else
                    {
                        // Any unrecognised name aborts the whole parse, so no partial result is
                        // returned.
                        throw new SecureBlackboxErrorBase(1048580, "Invalid value");
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Bits other than 1 and 2 are ignored. A value of 0 gives "", not "none", and the parser
        /// accepts both. 3 gives "UseP7MExtensionForExtendedCAdES,EncodeIRI".
        /// </summary>
        public static string FormatSignatureOptions(int a)
        {
            string result;
            result = "";
            if ((1 & a) > 0)
            {
                result = "UseP7MExtensionForExtendedCAdES";
            }
            
            if ((2 & a) > 0)
            {
                if (!(ValueUtilities.IsNullOrEmptyString(result)))
                {
                    result += ",";
                }

                result += "EncodeIRI";
            }
            return result;
        }
        
    }
}
