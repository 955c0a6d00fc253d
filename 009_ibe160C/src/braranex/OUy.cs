/*
 * Static helpers used across the parser. They test strings for null or empty, compare strings, and
 * map data type codes to and from numbers. They also normalise hash algorithm names and dotted
 * identifiers, split, pad and sanitise strings, and generate unique names from a counter table. A
 * set of builders creates Mz exceptions with fixed error codes.
 */
using System;
using System.Collections;
using System.IO;
using System.Web.UI;


namespace braranex {
internal sealed class OUy {
    public OUy() {
    }

    public static bool d(String t) {
        return t == null || t.Length == 0;
    }

    // Exactly string compare without case normalization and
    // cultural specific interpretation.
    public static bool h(String s1, String s2) {
        // Two nulls are equal, null never equals a non-null value, and non-null strings use
        // String.Equals, which is ordinal.
        if (s1 == null) {
            return s2 == null;
        }
        else {
            return s1.Equals(s2);
        }
    }

    // Exactly string compare without case normalization and
    // cultural specific interpretation.
    public static bool L(String s1, String s2) {
        if (s1 == null) {
            return s2 == null;
        }
        else {
            return Mq.Wa(s1, s2);
        }
    }

    // throws FormatException if not a number
    public static int k(String num) {
        // Convert.ToInt32 returns 0 for a null string and throws FormatException or
        // OverflowException for bad or out-of-range text.
        return Convert.ToInt32(num);
    }

    // 0 for cu_undef
    // 1 for cu_identifier
    // 2 for cu_alpha
    // 3 for cu_alpha_numeric
    // 4 for cu_numeric
    // 5 for cu_date
    // 6 for cu_time
    // 7 for cu_release_character
    // 8 for cu_binary
    public static int e(String code) {
        // The first matching test wins and unmatched text gives 0. Numeric is tested with S rather
        // than R, unlike the other codes.
        dk buf = new dk();
        buf.d(code);
        buf.n();
        if (buf.R("DT")) {    // EDITcu_date
            return 5;
        }
        if (buf.R("TM")) {    // EDITcu_time
            return 6;
        }
        if (buf.R("R")) {    // EDITcu_release_character
            return 7;
        }
        if (buf.R("ID")) {    // EDITcu_identifier
            return 1;
        }
        if (buf.R("AN")) {    // EDITcu_alpha_numeric
            return 3;
        }
        if (buf.R("A")) {    // EDITcu_alpha
            return 2;
        }
        if (buf.R("B")) {    // EDITcu_binary
            return 8;
        }
        if (buf.S("N")) {    // cu_numeric
            return 4;
        }
        return 0;    // cu_undef
    }

   // 0 for cu_undef
    // 1 for cu_identifier
    // 2 for cu_alpha
    // 3 for cu_alpha_numeric
    // 4 for cu_numeric
    // 5 for cu_date
    // 6 for cu_time
    // 7 for cu_release_character
    // 8 for cu_binary
    // 9 for cu_composite
    public static String j(int t) {
        // The inverse of e, plus "None" for 0 and "Composite" for 9; any other number gives "".
        switch (t) {
            case 2:
                return "A";
            case 3:
                return "AN";
            case 1:
                return "ID";
            case 4:
                return "N";
            case 7:
                return "R";
            case 5:
                return "DT";
            case 6:
                return "TM";
            case 8:
                return "B";
            case 0:
                return "None";
            case 9:
                return "Composite";
            default:
                return "";
        }
    }

    public static String L(String oid_) {
        String alg = null;
        // Null is treated as empty, and empty returns "". Names and dotted identifiers are
        // lowercased and mapped to one canonical name, so "SHA256" becomes "sha-256"; anything
        // else throws Mz 1099.
        if (oid_ == null) {
            oid_ = "";
        }
        oid_ = oid_.ToLower();
        if (oid_.Equals("")) {
            alg = "";
        }
        else if (oid_.Equals ("sha1") ||oid_.Equals("sha-1") || oid_.Equals("1.3.14.3.2.26")) {
            alg = "sha1";
        }
        else if (oid_.Equals("md5") || oid_.Equals("1.2.840.113549.2.5")) {
            alg = "md5";
        }
        else if (oid_.Equals("sha-256") || oid_.Equals("sha256") || oid_.Equals("2.16.840.1.101.3.4.2.1")) {
            alg = "sha-256";
        }
        else if (oid_.Equals("sha-384") || oid_.Equals("sha384") || oid_.Equals("2.16.840.1.101.3.4.2.2")) {
            alg = "sha-384";
        }
        else if (oid_.Equals("sha-512") || oid_.Equals("sha512") || oid_.Equals("2.16.840.1.101.3.4.2.3")) {
            alg = "sha-512";
        }
        else if (oid_.Equals("sha-224") || oid_.Equals("sha224") || oid_.Equals("2.16.840.1.101.3.4.2.4")) {
            alg = "sha-224";
        }
        else {
            throw new Mz(1099, "Unsupported hash algorithm.");
        }
        return alg;
    }



    // splits "str" into array nfields
    public static void I(String s, char d, dR l) {
        // The list is emptied first. Each delimiter adds the text before it, and the remainder is
        // added with its length, so "a,b" yields "a" then "b". A trailing delimiter adds no final
        // empty field.
        l.e();
        int len = s.Length;
        if (len <= 0) {
            return;    // empty string
        }
        int start = 0;
        for (int index = 0; index < len; index++) {
            char p = s[index];
            if (p == d) {    // actually matches delimiter
                l.d(Mq.p(s, start, index));
                start = index + 1;
            }
        }    // for

        // copy last segment
        if (start < len) {
            l.y(Mq.WJ(s, start), len - start);
        }
    }

    public static void v(String sS, int iII, dk mNu) {
        mNu.P(sS);
        // Exactly one '0' is prepended when the number is below 10: 7 gives "07" and 12 gives
        // "12".
        if (iII < 10) {
            mNu.Q('0');
        }
        mNu.a(iII);
    }

    // converts a string to IN OUT padded string
    public static void b(int sII, char fC, int l, dk mIu) {
        dk dk = new dk();
        dk.a(sII);
        w(dk.h(), fC, l, mIu);
    }

    // converts a string to IN OUT padded string
    public static void w(String q, char fC, int l, dk mIu) {
        int j = q.Length;
        // At or above width l the buffer gets q through d rather than the appending P. Otherwise
        // l-j fill characters come first: "42" with '0' and width 5 gives "00042".
        if (j >= l) {
            mIu.d(q);
        }
        else {
            for (int i = 0; i < l - j; ++i) {
                mIu.Q(fC);
            }
            mIu.P(q);
        }
    }

    public static void e(String sS, int iII, dk mNu) {
        mNu.P(sS);
        // Pads to at least two digits: 7 gives "07", while 123 stays "123".
        b(iII, '0', 2, mNu);
    }

    public static bool n(char ch) {
        return ch >= '0' && ch <= '9';
    }

    public static bool F(dk sb) {
        for (int i = 0; i < sb.Q(); ++i)
            if (!n (sb.eM (i)))
                return false;
        return true;
    }

    public static void u(String name, dk f) {
        if (d(name)) {
            return;
        }
        char c = name[0];
        // A name not starting with a letter or '_' gets a '_' in front. Characters other than
        // letters, digits, '-', '_' and '.' become '_', so "9 a" gives "_9_a".
        if (c != '_' && !h(c)) {
            f.Q('_');
        }
        f.Q(c);
        for (int i = 1; i < name.Length; ++i) {
            c = name[i];
            if (h(c) || S(c) ||
                c == '-' || c == '_' || c == '.') {
                f.Q(c);
            }
            else {
                f.Q('_');
            }
        }    // for
    }

    public static bool u(char c) {
        return Char.IsWhiteSpace(c);
    }

    /// <summary>
    /// Table q maps a base name to its next counter. With g set, each call increments and appends
    /// the counter: "x1", "x2". Without g, the first call returns a unchanged and stores 2; the
    /// next returns "a_2" and stores 3.
    /// </summary>
    public static String u(Hashtable q, String a, bool g) {
        int l = 0;
        String n = a;
        Object r = q[a];
        if (r != null) {
            l = (int) r;
        }
        if (g) {
            ++l;
            n = a + l;
        }
        else {
            if (l != 0) {
                n = a + "_" + l;
            }
            else {
                l = 1;
            }
            ++l;
        }
        r = l;
        q[a] = r;
        return n;
    }

    /// <summary>
    /// These builders return the exception rather than throwing it. The codes are 1004 for an
    /// unknown tag, 1010 for free text, 1011 for a missing element, component or value, 1020 for a
    /// composite mismatch either way, and 1044.
    /// </summary>
    public static Mz w(String sP) {
        dk dk = new dk();
        dk.d ("The segment with tag ");
        dk.P(sP);
        dk.P(" was not found in the specified schema");
        return new Mz(1004, dk.h());
    }

    public static Mz X(String sS) {
        return new Mz(1010, sS);
    }

    public static Mz t(String sP, int providedPos) {
        dk dk = new dk();
        dk.d("Segment ");
        dk.P(sP);
        dk.P(" does not have an element at position ");
        dk.a(providedPos);
        return new Mz(1011, dk.h());
    }

    public static Mz a(String sP, int dP) {
        dk dk = new dk();
        dk.d("Element at position ");
        dk.a(dP);
        dk.P(" in segment ");
        dk.P(sP);
        dk.P(" is a composite structure.");
        return new Mz(1020, dk.h());
    }

    public static Mz k(String sP, int position) {
        dk dk = new dk();
        dk.d("Element at position ");
        dk.a(position);
        dk.P(" in segment ");
        dk.P(sP);
        dk.P(" is not a composite structure.");
        return new Mz(1020, dk.h());
    }

    public static Mz c(String sN, int dP) {
        dk dk = new dk();
        dk.d("Element ");
        dk.P(sN);
        dk.P(" does not have a component at position ");
        dk.a(dP);
        return new Mz(1011, dk.h());
    }

    public static Mz S(String sP, String je) {
        dk sb = new dk();
        sb.d("Segment ");
        sb.P(sP);
        sb.P(" does not have a value for field ");
        sb.P(je);
        return new Mz(1011, sb.h());
    }


    public static Mz R(String x) {
        return new Mz(1044, (x));
    }

    // boolean
    public static bool M (String b) {
        return new gJ(b).X();
    }

    public static bool h(char c) {
        return char.IsLetter(c);
    }

    public static bool S(char c) {
        return char.IsDigit(c);
    }

    // trim leading an trailing whitespaces
    internal static void z(dk sb) {
        // The four trims are repeated until a pass leaves the length unchanged, so mixed runs such
        // as "\r\n \t" are removed whatever their order.
        int osize = 0;
        while (osize != sb.Q()) {
            osize = sb.Q();
            sb.eO(' ');
            sb.eO('\t');
            sb.eO('\r');
            sb.eO('\n');
        }    // while
    }

    // suppresses a general Exception and throws an Mz instead
    public static Mz Vd(Exception c) {
        // Declared to return Mz but always throws, wrapping the original exception: IOException
        // becomes code 1000 and anything else 1099.
        if (c is IOException) {
            throw new Mz(c, 1000, c.Message);
        }
        else {
            throw new Mz(c, 1099, c.Message);
        }
    }
}
}
