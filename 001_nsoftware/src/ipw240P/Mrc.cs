/*
 * Parses an LDAP-style parenthesized filter held in a byte buffer, such as "(&(cn=a*)(!(sn=b)))",
 * into a tree of MFI nodes. Parent and child parsers share the buffer, and each reads from its own
 * start offset. GetMFI builds the tree on its first call. BuildFilter reads the byte after '(' and
 * then takes one of two paths. A single comparison goes to ParseTerminal. For a compound operator,
 * ParseFilter cuts out each balanced child group as a new Mrc, whose own GetMFI recurses. Every
 * failure met while building, including reads past the end of the buffer, comes out as euS code
 * 335.
 */
using System;
using System.Runtime;
using ipw240P;

namespace ipw240P {
    internal sealed class Mrc {

    /// <summary>
    /// Error code used by every throw in this class.
    /// </summary>
    private const int ZERR_FILTER_FAILED = 335;

    /// <summary>
    /// Operation codes written into the MFI tree: 160 to 162 for compound operators, 163 to 168 and
    /// 135 for comparisons, and 128 to 130 for the parts of a substring match.
    /// </summary>
    private const int FLTR_AND = 160;
    private const int FLTR_OR = 161;
    private const int FLTR_NOT = 162;
    private const int FLTR_EQ_EQUAL = 163;
    private const int FLTR_EQ_SUB = 164;
    private const int FLTR_EQ_GRTHEN = 165;
    private const int FLTR_EQ_LESSTHEN = 166;
    private const int FLTR_EQ_RESERVED = 167;
    private const int FLTR_EQ_APPROX = 168;
    private const int FLTR_EQ_PRESENT = 135;
    private const int FLTR_SUB_INIT = 128;
    private const int FLTR_SUB_ANY = 129;
    private const int FLTR_SUB_FINAL = 130;

    /// <summary>
    /// The buffer is shared with child parsers. start is this parser's read cursor and moves
    /// forward as bytes are consumed. filters caches the built tree.
    /// </summary>
    private byte[] buffer;
    private int start;
    private MFI filters = null;


    internal Mrc(byte[] buffer, int start) {
        this.buffer = buffer;
        this.start = start;
    }

    /// <summary>
    /// Skips leading space and tab through carriage-return bytes. If '(' follows, it scans to the
    /// balancing ')' and returns a child parser positioned at that '(', leaving start just past the
    /// ')'. Any other byte returns null, which ends a compound list. Example for
    /// "(&amp;(a=1)(b=2))" starting at index 2: the first call returns a child at 2 and leaves
    /// start at 7, the second returns one at 7 and leaves 12, and the third sees ')' and returns
    /// null.
    /// </summary>
    private Mrc ParseFilter() {
        while (buffer[start] == (byte)' ' || buffer[start] >= 0x0009 && buffer[start] <= 0x000D) start++;
        int nested = 0;
        int beg = start;
        if (buffer[start] != (byte)'(') return null;
        while (start < buffer.Length) {
            byte b = buffer[start++];
            switch (b) {
                // A backslash skips the byte after it, so escaped parentheses do not change the
                // depth.
                case (byte)'\\' :
                    start++;
                    break;
                case (byte)'(' :
                    nested++;
                    break;
                case (byte)')' :
                    nested--;
                    break;
            }
            // The first byte read is the opening '(', so the depth only returns to zero on its
            // matching ')'.
            if (nested == 0) {
                return new Mrc(buffer, beg);
            }
        }
        // Reached when the buffer ends before the group balances.
        throw new euS(ZERR_FILTER_FAILED, "Error in filter.");
    }

    /// <summary>
    /// Fills an extensible-match node from the id before ":=" and the value after it. When the id
    /// contains ":dn", the type comes from positions 0 to dnpos and the option from dnpos+4 on. For
    /// example, "cn:dn:x" has dnpos 2, and since its length 7 exceeds 6, the option is read from
    /// index 6 and the dn flag is true.
    /// </summary>
    private void BuildTerminal(MFI crt, string id, string val) {
        int dnpos = id.IndexOf(":dn", StringComparison.Ordinal);
        String Option = "";
        String Type = "";
        Boolean WantsDN = (dnpos >= 0);
        if (WantsDN) {
            Type = euT.Sy(id, 0, dnpos);
            // If the id ends within four characters of dnpos, for example "cn:dn" (length 5, limit
            // 6), the option stays empty.
            Option = id.Length > dnpos + 4 ? euT.JC(id, (dnpos + 4)) : "";
        }
        else {
            // Without ":dn", the first ':' splits the id into type and option; an id with no ':'
            // is all type.
            dnpos = id.IndexOf(":", StringComparison.Ordinal);
            if (dnpos > -1) {
                Type = euT.Sy(id, 0, dnpos);
                Option = euT.JC(id, (dnpos + 1));
            }
            else {
                Type = id;
            }
        }
        // Option (129) and type (130) are written only when non-empty. The value (131) and dn flag
        // (132) are always written, and 169 closes the node.
        if (Option.Length > 0) {
            crt.b(euT.JP(Option), 129);
        }
        if (Type.Length > 0) {
            crt.b(euT.JP(Type), 130);
        }
        crt.b(euT.JP(val), 131);
        crt.q(WantsDN, 132);
        crt.WT(169);
    }

    /// <summary>
    /// Leaves start on the next '=' byte, so any operator byte sits at start-1.
    /// </summary>
    private void SkipOp() {
        while (buffer[start] != (byte)'=') start++;
    }

    /// <summary>
    /// Parses one comparison such as "cn=abc)", "age&gt;=5)", "cn=*)" or "cn=a*b*c)", starting just
    /// after '('. The byte before '=' picks the operator. A plain '=' leaves currentop at 0 until
    /// the first value byte chooses presence, equality or substring. Value bytes collect in su,
    /// which is flushed at each '*' and at the closing ')'.
    /// </summary>
    private MFI ParseTerminal() {
        int srt = start;
        int currentop = 0;
        MFI ret = new MFI();
        MFI newfltr = null;
        try {
            SkipOp();
            // '~', '>' and '<' set their operator and continue on the shared default path; ':'
            // marks an extensible match, handled separately.
            switch (buffer[start - 1]) {
                case (byte)'~' :
                    currentop = FLTR_EQ_APPROX;
                    goto default;
                case (byte)'>' :
                    currentop = FLTR_EQ_GRTHEN;
                    goto default;
                case (byte)'<' :
                    currentop = FLTR_EQ_LESSTHEN;
                    goto default;
                case (byte)':' :
                    // The id is the text from srt up to the ':' and the value is the rest of the
                    // buffer after '='. The value is cut at its first ')' when that lies beyond
                    // index 0. The finished node is wrapped one level deeper in newfltr.
                    String Terminal = euT.Sk(buffer, srt, start - 1 - srt);
                    String Val = euT.Sk(buffer, start + 1, buffer.Length - (start + 1));
                    if (Val.IndexOf(")", StringComparison.Ordinal) > 0) {
                        Val = euT.Sy(Val, 0, Val.IndexOf(")", StringComparison.Ordinal));
                    }
                    BuildTerminal(ret, Terminal, Val);
                    newfltr = new MFI();
                    newfltr.Wf(ret);
                    return newfltr;
                default:
                    // The attribute name ends before the operator byte when there is one,
                    // otherwise right before '='. In "(age>=5)", srt is 1 and '=' is at 5, so size
                    // is 4 and the name is "age".
                    int size = currentop == 0 ? start : start - 1;
                    byte[] str = new byte[size - srt];
                    Array.Copy(buffer, srt, str, 0, size - srt);
                    ret.WO(str);
                    // Steps past '=' to the first value byte.
                    start++;
                    eaS su = new eaS();
                    // Reads value bytes up to ')'. Trace for "cn=ab*cd*ef)": 'a' moves 0 to
                    // equality. The first '*' starts a substring match with initial part "ab". The
                    // second adds middle part "cd". The ')' adds final part "ef".
                    while (true) {
                        byte b = buffer[start++];
                        // A leading '*' means presence. A '*' after text starts a substring match
                        // whose initial part is the text so far. Later stars add middle parts only
                        // when non-empty. With >=, <= or ~=, a '*' raises the filter error. The
                        // collector restarts after each '*'.
                        if (b == (byte)'*') {
                            switch (currentop) {
                                case 0:
                                    currentop = FLTR_EQ_PRESENT;
                                    break;
                                case FLTR_EQ_PRESENT:
                                    currentop = FLTR_EQ_SUB;
                                    break;
                                case FLTR_EQ_EQUAL:
                                    currentop = FLTR_EQ_SUB;
                                    newfltr = new MFI();
                                    newfltr.b(su.R(), FLTR_SUB_INIT);
                                    break;
                                case FLTR_EQ_SUB:
                                    byte[] stmid = su.R();
                                    if (stmid.Length > 0) {
                                        newfltr.b(stmid, FLTR_SUB_ANY);
                                    }
                                    break;
                                default:
                                    throw new euS(ZERR_FILTER_FAILED, "Error in filter.");
                            }
                            su = new eaS();
                            continue;
                        }
                        else if (b == (byte)')') {
                            switch (currentop) {
                                case FLTR_EQ_PRESENT :
                                    ret = new MFI();
                                    ret.b(str, currentop);
                                    return ret;
                                case FLTR_EQ_SUB:
                                    byte[] stlast = su.R();
                                    if (stlast.Length > 0) {
                                        newfltr.b(stlast, FLTR_SUB_FINAL);
                                    }
                                    newfltr.SM();
                                    ret.Wf(newfltr);
                                    break;
                                case FLTR_EQ_EQUAL :
                                case FLTR_EQ_GRTHEN :
                                case FLTR_EQ_LESSTHEN :
                                case FLTR_EQ_APPROX :
                                    ret.WO(su.R());
                                    break;
                                case FLTR_EQ_RESERVED:
                                    break;
                            }
                            ret.WT(currentop);
                            return ret;
                        }
                        // The first non-'*' byte makes the match an equality. Text after a leading
                        // '*', as in "cn=*ab)", turns presence into a substring match with no
                        // initial part.
                        switch (currentop) {
                            case 0:
                                currentop = FLTR_EQ_EQUAL;
                                break;
                            case FLTR_EQ_PRESENT:
                                currentop = FLTR_EQ_SUB;
                                newfltr = new MFI();
                                break;
                        }
                        // When a backslash is followed by a hex digit (0-9, A-F, a-f), the byte
                        // comes from MyN.P and two input bytes are consumed. Any other escaped
                        // byte is kept as is. An escaped byte is never read as '*' or ')', because
                        // those checks ran on the backslash.
                        if (b == (byte)'\\') {
                            if (buffer[start] >= 0x30 && buffer[start] <= 0x39 || buffer[start] >= 0x41 && buffer[start] <= 0x46 || buffer[start] >= 0x61 && buffer[start] <= 0x66) {
                                b = MyN.P(buffer, start);
                                start += 2;
                            }
                            else {
                                b = buffer[start++];
                            }
                        }
                        su.xj(b);
                    }
            }
        }
        catch (Exception e) {
            string strerr = "Error in filter: " + euS.R(e);
            throw new euS(ZERR_FILTER_FAILED, strerr);
        }
    }

    /// <summary>
    /// Requires '(' at start. '&amp;', '|' or '!' builds a compound node: each balanced group that
    /// follows becomes a child, parsed through its own GetMFI, and the operator code is written
    /// last. Any other byte is parsed as one comparison.
    /// </summary>
    private void BuildFilter() {
        try {

            if (buffer[start++] != (byte)'(') {
                throw new euS(ZERR_FILTER_FAILED, "Error in filter.");
            }

            filters = new MFI();

            int nestedop;
            switch (buffer[start]) {
                case (byte)'&' :
                    nestedop = FLTR_AND;
                    break;
                case (byte)'|' :
                    nestedop = FLTR_OR;
                    break;
                case (byte)'!' :
                    nestedop = FLTR_NOT;
                    break;
                default:
                    filters.Wf(this.ParseTerminal());
                    return;
            }

            // Steps past the operator byte so that ParseFilter starts at the first child's '('.
            start++;
            Mrc parse;
            while ((parse = ParseFilter()) != null) {
                filters.Wf(parse.GetMFI());
            }
            filters.WT(nestedop);
        }
        catch (Exception e) {
            string strerr = "Error in filter: " + euS.R(e);
            throw new euS(ZERR_FILTER_FAILED, strerr);
        }
    }

    /// <summary>
    /// Builds the tree only on the first call; later calls return the same cached node.
    /// </summary>
    internal MFI GetMFI() {
        if (filters == null) {
            BuildFilter();
        }
        return filters;
    }
    }
}
