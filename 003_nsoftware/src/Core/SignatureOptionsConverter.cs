namespace Core
{
    /// <summary>
    /// The ASiC engines' converter (Core/cms.supp.cs maps another version of the validity enums and stays out of the
    /// build): ConvertSignatureValidity and ConvertCAdESSignatureValidity written over the built enums, the options
    /// parser and formatter moved unchanged.
    /// </summary>
    internal class SignatureOptionsConverter
    {
        /// <summary>
        /// A valid signature with valid hashes maps to 0; an invalid signature, invalid hashes and unknown to 2; a valid
        /// signature whose hashes were not checked to 1.
        /// </summary>
        public static int ConvertSignatureValidity(SBASiCContainer.TSBASiCSignatureValidity Validity)
        {
            switch (Validity)
            {
                case SBASiCContainer.TSBASiCSignatureValidity.asvValidSignatureAndHash:
                    return 0;
                case SBASiCContainer.TSBASiCSignatureValidity.asvInvalidSignature:
                case SBASiCContainer.TSBASiCSignatureValidity.asvInvalidHash:
                case SBASiCContainer.TSBASiCSignatureValidity.asvUnknown:
                    return 2;
                default:
                    return 1;
            }
        }

        /// <summary>As CmsValueConverters.ConvertSignatureValidity: valid 0, corrupted 2, signer not found 3, failure 4.</summary>
        public static int ConvertCAdESSignatureValidity(SBPKICommon.TSBCMSSignatureValidity Validity)
        {
            switch (Validity)
            {
                case SBPKICommon.TSBCMSSignatureValidity.csvValid:
                    return 0;
                case SBPKICommon.TSBCMSSignatureValidity.csvInvalid:
                    return 2;
                case SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound:
                    return 3;
                default:
                    return 4;
            }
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
