/*
 * Parses comma- or semicolon-separated lists of entries shaped like "keyword" <token> or a bare
 * token, and stores them in an IEE list tagged with a flags value. w replaces every entry carrying
 * the given flags with the pairs parsed from value. d joins the l() text of matching entries with
 * ", ". Each d() call on an instance advances i through the shared char buffer and sets keyword
 * and token for J and V.
 */
using nsoftware.IPWorks;
using System;



namespace ipw240T {
	internal sealed class IXZ {

		public static void w(IEE keys, String value, int flags) {
			// Iterates backwards so RemoveAt does not shift entries not yet checked.
			for (int i = keys.Count - 1; i >= 0; i--) {
				if (((qF) keys[i]).A() == flags) {
					keys.RemoveAt(i);
				}
			}
			IXZ st = new IXZ(value);
			while (st.d()) {
				keys.Add(new qF(st.J(), st.V(), "", flags));
			}
		}

		public static String d(IEE keys, int flags)  {
            IoR ret = new IoR();
			for (int i = 0; i < keys.Count; i++) {
            qF ckey = (qF) keys[i];
            if (ckey.A() == flags) {
                // A separator is added only after something has already been appended, so no
                // leading ", " appears.
                if (ret.w() != 0)
                    ret.cf(", ");
                ret.cf(ckey.l());
            }
        }
			return ret.N();
		}

        /// <summary>
        /// Parser state across calls: 0 means between entries, 1 means reading a keyword or bare
        /// token, 2 means reading the token after '&lt;'.
        /// </summary>
        int index = 0;


        int i = 0;
        int j = 0;
        char[] data = null;
        String token = "";

        String keyword = "";

        internal IXZ(String value) {
            data = value.ToCharArray();
            j = data.Length;
        }

        /// <summary>
        /// Returns the next entry or false at the end. For `"A" &lt;a&gt;, b` the first call gives
        /// keyword A and token a, the second gives token b with an empty keyword, and the third
        /// returns false. Empty or all-whitespace input yields false at once.
        /// </summary>
        public bool d() {
            if (i == j) {
                return false;
            } else {
                keyword = token = "";
                int s = i;
                int e = i;
                bool quoted = false;

                while (i < j) {
                    char c = data[i++];

                    // Whitespace is skipped before e is updated, so trailing spaces never enter
                    // the slice.
                    if (Char.IsWhiteSpace(c)) {
                        continue;
                    }

                    if (index == 0) {
                        // looking for keyword
                        if (c == ',' || c == ';') {
                            continue;
                        }
                        s = i - 1;
                        index = 1;
                    }

                    switch (index) {
                        case 1: {
                                // collecting keyword
                                if ((c == '<') && (e > s) && (!quoted)) {
                                    if (data[s] == '"') {
                                        s++;
                                    }
                                    if (data[e - 1] == '"') {
                                        e--;
                                    }
                                    keyword = new String(data, s, e - s);
                                    s = i - 1;
                                    index = 2;
                                } else if (!Char.IsWhiteSpace(c)) {
                                    if (c == '"') {
                                        quoted = !quoted;
                                    }
                                    // A semicolon ends the entry even inside quotes, while a comma
                                    // does so only outside them.
                                    if ((!quoted && c == ',') || c == ';') {
                                        if (data[s] == '<') {
                                            s++;
                                        }
                                        if (data[e - 1] == '>') {
                                            e--;
                                        }
                                        token = new String(data, s, e - s);
                                        index = 0;
                                        return true;
                                    }  else if (c == '\\' && quoted && i < j) i++;
                                }

                                e = i;
                                break;
                            }
                        case 2: {
                                // collecting token
                                if (!Char.IsWhiteSpace(c)) {
                                    if (c == ',' || c == ';') {
                                        if (data[s] == '<') {
                                            s++;
                                        }
                                        if (data[e - 1] == '>') {
                                            e--;
                                        }
                                        token = new String(data, s, e - s);
                                        index = 0;
                                        return true;
                                    }
                                }
                                e = i;
                                break;
                            }
                    }
                }

                // End of input without a separator still yields the last entry, trimmed of a
                // leading '<' and trailing '>'.
                if (s != e) {
                    if (data[s] == '<') {
                        s++;
                    }
                    if (data[e - 1] == '>') {
                        e--;
                    }
                    token = new String(data, s, e - s);
                }
                return s != e;
            }
        }

        public String V() {
            return token;
        }

        public String J() {
            return keyword;
        }

	}

}
