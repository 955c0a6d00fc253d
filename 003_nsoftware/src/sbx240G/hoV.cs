/*
 * Static conversions from ASiC and CMS validity enumerations to integer status codes. It also
 * holds a pair of functions that parse and print a comma-separated option list as bit flags 1 and
 * 2.
 */
namespace sbx240G {
	internal sealed class hoV
	{
		
		/// <summary>
		/// Converts from SBASiCContainer.TSBASiCSignatureValidity to a validation status code.
		/// </summary>
		public static int Y(SBASiCContainer.TSBASiCSignatureValidity a)
		{
			// Here raw 4 is the value mapped to 0, and 1 to 3 give 2. Anything else, including 0,
			// gives 1, a code that the CMS mapper below never returns.
			switch (((int)(a)))
			{
				case 4:
					return 0;
				case 1:
				case 2:
				case 3:
					{
						return 2;
					}
				default:
					return 1;
			}
		}
		
		
		/// <summary>
		/// Converts from SBPKICommon.TSBCMSSignatureValidity to a validation status code.
		/// </summary>
		public static int A(SBPKICommon.TSBCMSSignatureValidity a)
		{
			// CMS values map 0 to 0, 1 to 2, 2 to 3, and 3 or any other value to 4.
			switch (((int)(a)))
			{
				case 0:
					return 0;
				case 1:
					return 2;
				case 2:
					return 3;
				case 3:
					return 4;
				default:
					return 4;
			}
		}
		
		
        /// <summary>
        /// Converts from string to bit mask.
        /// </summary>
        public static int W(string a)
        {
            // An empty value or none gives 0. Otherwise the string is cut at each comma, and each
            // item must match one of two option names or a YL is thrown. Example:
            // encodeiri,usep7mextensionforextendedcades gives 2 | 1 = 3.
            string b = YF.Cj(YF.S(a));
            int result;
            if ((YF.f(b)) || (SBStrUtils.__Global.StringEquals(b, "none", true)))
            {
                result = 0;
                return result;
            }
            result = 0;
            while (true)
            {
                if (YF.f(b))
                {
                    break;
                }
                int comma = YF.j(b, ",");
                string item;
                if (comma >= YF.f())
                {
                    item = YF.S(YF.X(b, YF.f(), comma - YF.f()));
                    b = YF.S(YF.h(b, comma + 1));
                }
                else
                {
                    item = b;
                    b = "";
                }
                if (SBStrUtils.__Global.StringEquals(item, "usep7mextensionforextendedcades", true))
                {
                    result |= 1;
                }
                else if (SBStrUtils.__Global.StringEquals(item, "encodeiri", true))
                {
                    result |= 2;
                }
                else
                {
                    throw new YL(1048580, "Invalid value");
                }
            }
            return result;
        }


        /// <summary>
        /// Converts from bit mask to string.
        /// </summary>
        public static string i(int a)
        {
            // Inverse of W. Bit 1 and bit 2 produce their names in that order, joined by a comma.
            // Other bits are ignored and 0 gives an empty string. Example: 3 gives
            // UseP7MExtensionForExtendedCAdES,EncodeIRI.
            string result = "";
            if ((1 & a) > 0)
            {
                result = "UseP7MExtensionForExtendedCAdES";
            }
            if ((2 & a) > 0)
            {
                if (!YF.f(result))
                {
                    result += ",";
                }
                result += "EncodeIRI";
            }
            return result;
        }
    }
}
