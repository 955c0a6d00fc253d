/*
 * Orders name-server entries of the form text=address so that entries whose address contains a
 * colon come before those without one. Only that colon test decides the order.
 */
namespace SBDNSSEC {
using System;
using System.Collections;

internal class NameServersComparer : IComparer {
    public int Compare(Object X,
                       Object Y) {
        string sX = X as string;
        int Delim = SBStrUtils.__Global.StringIndexOf(sX, '=');
        // An entry without '=' is given an empty address, which has no colon and so sorts with the
        // colon-free entries.
        if (Delim < 0) {
            sX = SBStrUtils.__Global.EmptyString;
        }
        else {
            sX = SBStrUtils.__Global.StringSubstring(sX, Delim + 1);
        }

        string sY = Y as string;
        Delim = SBStrUtils.__Global.StringIndexOf(sY, '=');
        if (Delim < 0) {
            sY = SBStrUtils.__Global.EmptyString;
        }
        else {
            sY = SBStrUtils.__Global.StringSubstring(sY, Delim + 1);
        }

        int Result;
        if ((sX == null ? 0 : sX.Length) == 0 && (sY == null ? 0 : sY.Length) == 0) {
            Result = 0;
        }
        else {
            bool XIsIPv6 = SBStrUtils.__Global.StringIndexOf(sX, ':') >= 0;
            bool YIsIPv6 = SBStrUtils.__Global.StringIndexOf(sY, ':') >= 0;
            if (XIsIPv6 == YIsIPv6)
                Result = 0;
            else if (XIsIPv6)
                Result = -1;
            else
                Result = 1;
        }

        SBUtils.__Global.ReleaseString(ref sX);
        SBUtils.__Global.ReleaseString(ref sY);

        return Result;
    }
}
}
