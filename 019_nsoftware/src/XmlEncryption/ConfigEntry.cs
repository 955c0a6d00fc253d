/*
 * Splits a string of name=value pairs, separated by ';' or a given delimiter, into an
 * AttributeList of ConfigEntry objects, trimming whitespace and one outer quote from each value
 * and ignoring delimiters inside double quotes. When a name ends in '*' or contains "*0", every
 * entry whose name holds a '*' is regrouped by the text before its first '*', ordered by the
 * number after it, joined and passed through DecodeParts, which splits off a charset'language'
 * prefix and handles '%' sequences. ContainsName and GetValueByName then search the result through
 * MatchesName.
 */
using System;
using System.Drawing.Design;

namespace XmlEncryption
{
    /// <summary>
    ///   The MIMEValue class.
    /// </summary>
    /// <remarks>
    /// </remarks>
    internal sealed class ConfigEntry
    {
        /// <summary>
        /// Returns chars from start up to end after the optional trimming; whitespace is trimmed
        /// before quotes, so ` "abc" ` becomes abc, and a quote on only one side is still removed
        /// from that side.
        /// </summary>
        private static String Extract(char[] chars, int start, int end, bool clearwhitespace, bool clearbrackets)
        {
            if (clearwhitespace)
            {
                while (start < chars.Length && Char.IsWhiteSpace(chars[start]))
                {
                    ++start;
                }
                while (end > start && Char.IsWhiteSpace(chars[end-1]))
                {
                    --end;
                }
            }
            if (clearbrackets)
            {
                if (start < end && chars[start] == '"')
                {
                    ++start;
                }
                if (start < end && chars[end-1] == '"')
                {
                    --end;
                }
            }
            return new String(chars, start, end - start);
        }

        public static AttributeList Parse(String h)
        {
            return ParseWithSeparator(h, ';');
        }

        // RFC 2231 parameter continuations:
        // *0="part0";*1="part1"
        // *0*="us-ascii'en'xxx%20%20xxx"

        public static AttributeList ParseWithSeparator(String h, char delim)
        {
            AttributeList mvals = new AttributeList();

            bool continuationsPresent = false;

            // State 0 collects a name up to '=' and state 1 collects a value up to an unquoted
            // delimiter; start marks the first character of the current token.
            int state = 0;
            int start = 0;
            int i = 0; // index of character being processed
            String name = "";
            String val = "";
            bool quoted = false;

            // Null and empty input both leave chars empty, so the loop is skipped and an empty
            // list is returned.
            char[] chars = new char[0]; // in case h is null
            if (h != null && h.Length > 0)
            {
                // convert h to chars so we can access the chars in-place
                chars = h.ToCharArray(); 
            }

            start = i = 0;
            while (i < chars.Length)
            {
                char ch = chars[i];

                switch (state)
                {
                    case 0: // parsing param name
                        if (ch == ';')
                        {
                            start = i+1;
                        }
                        else if (ch == '=')
                        {
                            // The name is everything from start up to '=', trimmed; text with no
                            // '=' never produces an entry, so "a=1;junk" yields only (a, 1).
                            name = Extract(chars, start, i, true, false);
                            start = i+1;

                            state = 1; // parsing value

                            // Marks continuation names such as title*0 or title*.
                            if (name.EndsWith("*", System.StringComparison.Ordinal) || name.Contains("*0"))
                                continuationsPresent = true;
                        }
                        break;

                    case 1: // parsing param value
                        if (ch == '"')
                        {
                            // A quote toggles a flag instead of ending the value, so in b="x;y"
                            // the ';' is kept and the quotes are stripped later by Extract.
                            quoted = !quoted;
                        }
                        else if (ch == delim && !quoted)
                        {
                            // Example: for a=1; b="x;y" the ';' at index 3 ends value "1" and
                            // returns to name state with start 4.
                            val = Extract(chars, start, i, true, true);

                            // Entries keep input order, and duplicate names are all added.
                            mvals.Add(new ConfigEntry(name, val));

                            start = i+1;
                            state = 0; // back to parsing parameter name
                        }
                        break;
                }

                i++;
            }

            // A string ending in state 1 still holds its last value; a trailing delimiter, as in
            // "a=1;", ends in state 0 and adds nothing more.
            if (state == 1)
            {
                // ending while parsing param value (last param)
                val = Extract(chars, start, i, true, true);
                mvals.Add(new ConfigEntry(name, val));
            }

            // Without a continuation marker, names such as x*1 pass through unchanged.
            if (continuationsPresent)
            {
                // handle numbered continuations
                mvals = CombineContinuations(mvals);
            }

            return mvals;
        }

        /// <summary>
        /// Consumes mvals: each pass takes the first remaining entry and either moves it straight
        /// to ret when its name has no '*', or removes every entry sharing its root and adds one
        /// combined entry named by the root, placed where its first part stood relative to the
        /// others.
        /// </summary>
        private static AttributeList CombineContinuations(AttributeList mvals)
        {
            // combines continuations into one value, such as: name*0="..."; name*1="..."

            AttributeList ret = new AttributeList();

            while (mvals.Count > 0)
            {
                ConfigEntry mv = (ConfigEntry) mvals[0];
                String mvname = mv.GetName();

                if (!(mvname.Contains("*")))
                {
                    ret.Add(mv);
                    mvals.RemoveAt(0);
                    continue;
                }

                // look for all parts in current collection
                String nameRoot = GetNameRoot(mvname);

                AttributeList parts = new AttributeList();
                // i holds the shrinking count; after a RemoveAt both i and j step back so the
                // element shifted into slot j is checked. The first entry always matches its own
                // root, so each pass removes at least one entry and the outer loop ends.
                for (int i = mvals.Count, j = 0; j < i; ++j)
                {
                    String mname = ((ConfigEntry)mvals[j]).GetName();

                    if (nameRoot.Equals(GetNameRoot(mname)))
                    {
                        parts.Add(mvals[j]);
                        mvals.RemoveAt(j);
                        --i;
                        --j;
                    }
                }

                // sort parts by number
                SortParts(parts);

                // combine part text
                String combined = DecodeParts(parts);

                ret.Add(new ConfigEntry(nameRoot, combined));
            }

            return ret;
        }

        /// <summary>
        /// A name with no '*', or whose first character is '*', is returned unchanged.
        /// </summary>
        private static String GetNameRoot(String name)
        {
            int starPos = name.IndexOf('*');
            if (starPos > 0)
                name = ByteArrayHelper.W(name, 0, starPos);
            return name;
        }

        /// <summary>
        /// Each later position is compared with position k and exchanged when out of order, giving
        /// ascending part numbers with ordinal name order as tie-break; t*2 sorts before t*10
        /// because 2 &lt; 10, though "t*10" is ordinally smaller, and t*0 precedes t*0*.
        /// </summary>
        private static void SortParts(AttributeList parts) {
            // bubblesort on part number, then on string compare
            for (int k = 0; k < parts.Count - 1; ++k) {
                for (int l = k + 1; l < parts.Count; ++l) {
                    String s1 = ((ConfigEntry)parts[k]).GetName();
                    String s2 = ((ConfigEntry)parts[l]).GetName();
                    int p1 = PartIndex(s1);
                    int p2 = PartIndex(s2);

                    if (p1 > p2 || (p1 == p2 && String.Compare(s1, s2, System.StringComparison.Ordinal) > 0)) {
                        Object o = parts[k];
                        parts.k(parts[l], k);
                        parts.k(o, l);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the decimal digits right after the first '*': "t*12*" gives 12, while "t*", "t*x"
        /// and names with no '*' give 0, the last because IndexOf returns -1, making k 0 and
        /// failing k &gt; 0.
        /// </summary>
        private static int PartIndex(String s)
        {
            int n = 0;
            for (int k = s.IndexOf('*') + 1; k > 0 && k < s.Length && s[k] >= '0' && s[k] <= '9'; k++)
                n = n * 10 + (s[k] - '0');
            return n;
        }

        /// <summary>
        /// Part values are joined in sorted order before decoding, so a '%' sequence or the charset
        /// prefix may span parts.
        /// </summary>
        private static String DecodeParts(AttributeList parts)
        {
            String fulltext = "";
            String charset = "";
            String lang = "";
            for (int i = 0; i < parts.Count; ++i)
            {
                fulltext += ((ConfigEntry)parts[i]).GetValue();
            }

            //us-ascii'en-us'text
            int firstApos = fulltext.IndexOf('\'', 0);
            // Example: "us-ascii'en'xxx%20" gives firstApos 8 and lastApos 11; a leading
            // apostrophe, as in "'en'text", makes firstApos 0, so no prefix is split off and the
            // apostrophes stay in the text.
            int lastApos = fulltext.IndexOf('\'', firstApos + 1);
            if (firstApos > 0 && lastApos > firstApos)
            {
                // extract charset name and language, keep the still percent-encoded text
                charset = ByteArrayHelper.W(fulltext, 0, firstApos);
                lang = ByteArrayHelper.W(fulltext, firstApos + 1, lastApos);
                fulltext = ByteArrayHelper.Al(fulltext, lastApos + 1);
            }

            byte[] bs = ByteArrayHelper.nd(fulltext);
            ByteBuffer sb = new ByteBuffer();
            // The charset, empty when no prefix was found, goes to the buffer before any text
            // bytes.
            sb.c(charset);

            for (int i = 0; i < bs.Length; )
            {
                Byte bb = bs[i++];

                // need to decode further?
                if (bb == '%')
                {
                    // The two bytes after a '%' are handed to ProxyPacket.o and then skipped;
                    // every other byte is copied as it is.
                    bb = ProxyPacket.o(bs, i);
                    i += 2;
                }

                sb.T(bb);
            }

            return sb.n();
        }

        /// <summary>
        /// Linear scan that stops at the first match.
        /// </summary>
        public static bool ContainsName(AttributeList mvals, String name)
        {
            for (int i = 0; i < mvals.Count; ++i)
            {
                ConfigEntry mval = (ConfigEntry)mvals[i];
                if (mval.MatchesName(name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first match wins when names repeat; a missing name returns "", the same as a present
        /// empty value, so ContainsName is needed to tell them apart.
        /// </summary>
        public static String GetValueByName(AttributeList mvals, String name)
        {
            for (int i = 0; i < mvals.Count; ++i)
            {
                ConfigEntry mval = (ConfigEntry)mvals[i];
                if (mval.MatchesName(name))
                {
                    return mval.GetValue();
                }
            }
            return "";
        }

        private String name = "";
        private String value = "";

        public ConfigEntry(String n, String v)
        {
            name = n;
            value = v;
        }

        public String GetName()
        {
            return name;
        }

        public String GetValue()
        {
            return value;
        }

        public bool MatchesName(String s)
        {
            return ByteArrayHelper.Ae(s, name);
        }

        /// <summary>
        /// For (b, x;y) this gives b="x;y", which Parse reads back to the same pair because the
        /// quotes protect the ';'.
        /// </summary>
        public override String ToString()
        {
            return name + "=\"" + value + "\"";
        }
    }
}
