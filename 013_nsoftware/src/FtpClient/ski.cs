/*
 * Parses and builds small pieces of text for the client. TokenBuilder collects space-separated
 * text under a key. NameValuePair.ParseParameters splits a parameter string into name=value pairs,
 * joins continuation parts such as name*0 and name*1 into one value, and strips a
 * charset'language' prefix from names that end in '*'. Those marked values are percent-decoded in
 * a final pass, after which ContainsName and FindValue look pairs up by name.
 */
using System;


namespace FtpClient {
        internal sealed class TokenBuilder : SettingsBase {
            public TokenBuilder() : this("", "") {
            }
            private string key = "", text = "";
            public TokenBuilder(string a, string f) {
                this.key = a;
                text = f;
            }
            public void SetKey(string a) {
                key = a;
            }
            public string GetKey() {
                return key;
            }
            public void SetText(string a) {
                text = a;
            }
            public string GetText() {
                return text;
            }
            /// <summary>
            /// A space goes in only between tokens, so the first token is added bare; AppendSpaced
            /// behaves the same way, but adds the space only when f is true.
            /// </summary>
            public void AppendToken(string a) {
                if (text.Length > 0) {
                    text += " ";
                }
                text += a;
            }
            public void AppendSpaced(string a, bool f) {
                if (text.Length > 0 & f) {
                    text += " ";
                }
                text += a;
            }
            public bool MatchesKey(string a) {
                return ByteArrayHelper.Sx(a, this.key);
            }
        }

        internal sealed class NameValuePair {
            /// <summary>
            /// Returns the characters from e up to f (exclusive) after optional whitespace trimming
            /// (h) and optional removal of one leading and one trailing double quote (j). Example:
            /// '  "abc" ' with both flags set gives abc.
            /// </summary>
            private static string TrimSegment(char[] a, int e, int f, bool h, bool j) {
                if (h) {
                    while (e < a.Length && char.IsWhiteSpace(a[e])) {
                        e++;
                    }
                    while (f > e && char.IsWhiteSpace(a[f - 1])) {
                        f--;
                    }
                }
                if (j) {
                    if (e < f && a[e] == '"') {
                        e++;
                    }
                    if (e < f && a[f - 1] == '"') {
                        f--;
                    }
                }
                return new string(a, e, f - e);
            }
            public static DirEntryList2 ParseList(string a) {
                return ParseParameters(a, ';');
            }
            private static string DecodeValue(string a, string e, string f) {
                byte[] h = ByteArrayHelper.PN(a);
                BodyEncoder j = new BodyEncoder();
                j.j(e);
                int k = 0;
                while (k < h.Length) {
                    byte l = h[k++];
                    // 37 is '%': the next two bytes are read together through AuthSession.q, and k
                    // skips past them; every other byte goes to the encoder unchanged.
                    if (l == 37) {
                        l = AuthSession.q(h, k);
                        k += 2;
                    }
                    j.d(l);
                }
                return j.h();
            }
            /// <summary>
            /// The first pass is a two-state scanner. State 0 collects a name up to '=', and a ';'
            /// met there discards the partial name. State 1 collects a value up to the separator e,
            /// ignoring separators inside double quotes. Example with e = ';': 'a=1; b="x;y"' gives
            /// a = 1 and b = x;y, with the quoted ';' kept.
            /// </summary>
            public static DirEntryList2 ParseParameters(string a, char e) {
                DirEntryList2 f = new DirEntryList2();
                int h = 0;
                int j = 0;
                int k = 0;
                string l = "", r = "";
                bool t = false;
                char[] u = new char[0];
                if (a != null && a.Length > 0) {
                    u = a.ToCharArray();
                }
                j = k = 0;
                string v, w, x;
                NameValuePair z;
                for (; k < u.Length; k++) {
                    char ab = u[k];
                    switch (h) {

                        case 0: 
                            if (ab == ';') {
                                j = k + 1;
                            } else if (ab == '=') {
                                l = TrimSegment(u, j, k, true, false);
                                j = k + 1;
                                h = 1;
                            }
                            break;
                        case 1: 
                            if (ab == '"') {
                                t = !t;
                            } else if (ab == e && !t) {
                                r = TrimSegment(u, j, k, true, true);
                                f.Add((object)new NameValuePair(l, r));
                                j = k + 1;
                                h = 0;
                            }
                            break;
                    }
                }
                // A value still open at the end of the input is kept, so a trailing separator is
                // not required.
                if (h == 1) {
                    r = TrimSegment(u, j, k, true, true);
                    f.Add((object)new NameValuePair(l, r));
                }
                v = "";
                w = "";
                x = "";
                z = null;
                for (int an = 0; an < f.Count; an++) {
                    NameValuePair ao = (NameValuePair)f[an];
                    l = ao.GetName();
                    r = ao.GetValue();
                    // A "*0" after the first character starts a continuation group: the entry
                    // becomes z, its name is cut where "*0" begins, and v holds the prefix that
                    // later parts must start with.
                    int ap = l.IndexOf("*0", StringComparison.Ordinal);
                    if (ap > 0) {
                        v = ByteArrayHelper.Dx(l, 0, ap + 1);
                        z = ao;
                        ao.SetName(ByteArrayHelper.Dx(l, 0, ap));
                    }
                    if (l.EndsWith("*", StringComparison.Ordinal)) {
                        if (ap < 0) {
                            ao.SetName(ByteArrayHelper.Dx(l, 0, l.Length - 1));
                        }
                        // A charset'language' prefix is split off only when the first quote is not
                        // at position 0 and a second quote follows it; otherwise the value stays
                        // whole but is still marked for decoding. Example: us-ascii'en'a%20b gives
                        // charset us-ascii, language en and value a%20b.
                        int @as = r.IndexOf('\'', 0);
                        int at = r.IndexOf('\'', @as + 1);
                        if (@as > 0 && at > @as) {
                            w = ByteArrayHelper.Dx(r, 0, @as);
                            x = ByteArrayHelper.Dx(r, @as + 1, at);
                            r = ByteArrayHelper.SJ(r, at + 1);
                            ao.charset = w;
                            ao.language = x;
                        }
                        ao.isEncoded = true;
                        ao.SetValue(r);
                    }
                    // Entries after the start of a group whose names begin with v are appended to
                    // z's value and removed. The first entry that does not match ends the group
                    // and, through an--, is examined again with z null, so it can start a group of
                    // its own.
                    if (z != null && ap < 0) {
                        if (l.StartsWith(v, StringComparison.Ordinal)) {
                            z.SetValue(z.GetValue() + r);
                            f.RemoveAt(an);
                        } else {
                            z = null;
                            v = "";
                        }
                        an--;
                    }
                }
                // Decoding waits until all parts are joined, so a percent escape split across two
                // parts is decoded as one.
                for (int ba = 0; ba < f.Count; ba++) {
                    NameValuePair bb = (NameValuePair)f[ba];
                    if (bb.isEncoded) bb.ApplyDecoding();
                }
                return f;
            }
            /// <summary>
            /// Both lookups return the first pair that MatchesName accepts.
            /// </summary>
            public static bool ContainsName(DirEntryList2 a, string e) {
                for (int f = 0; f < a.Count; f++) {
                    NameValuePair h = (NameValuePair)a[f];
                    if (h.MatchesName(e)) {
                        return true;
                    }
                }
                return false;
            }
            public static string FindValue(DirEntryList2 a, string e) {
                for (int f = 0; f < a.Count; f++) {
                    NameValuePair h = (NameValuePair)a[f];
                    if (h.MatchesName(e)) {
                        return h.GetValue();
                    }
                }
                // An empty string comes back when no pair matches, which looks the same as an
                // empty value; ContainsName tells the two cases apart.
                return "";
            }
            private string name = "";
            private string value = "";
            private bool isEncoded = false;
            public NameValuePair(string a, string e) {
                this.name = a;
                value = e;
            }
            public void SetName(string a) {
                this.name = a;
            }
            public string GetName() {
                return this.name;
            }
            public void SetValue(string a) {
                value = a;
            }
            public string GetValue() {
                return value;
            }
            public bool MatchesName(string a) {
                return ByteArrayHelper.Sx(a, this.name);
            }
            public override string ToString() {
                return this.name + "=\"" + value + "\"";
            }
            /// <summary>
            /// charset and language are set only when a charset'language' prefix was found;
            /// otherwise they stay null and are still passed to DecodeValue.
            /// </summary>
            private string charset;
            private string language;
            private void ApplyDecoding() {
                if (!isEncoded) return;
                value = DecodeValue(value, charset, language);
            }
        }
}
