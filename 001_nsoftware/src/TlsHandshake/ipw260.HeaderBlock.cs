/*
 * Turns CRLF-delimited header text into an ordered list of name/value Directive entries, then
 * offers static helpers to search that list by name, write it back out, split a single line into
 * name and value, and unfold continuation lines. Physical lines that begin with a space or tab are
 * joined to the line before them, and each joined line is split at its first colon that is not
 * inside double quotes. An instance holds the raw text and its parsed list, so SetText must be
 * followed by Parse before FieldCount, GetName and GetValue reflect the new text. IntBounds is a
 * separate inclusive upper/lower range check.
 */
using System;
using Common;

namespace TlsHandshake {
    internal class HeaderBlock {
        internal HeaderBlock() {
        }

        /// <summary>
        /// Parses straight away, so the accessors are ready as soon as the constructor returns.
        /// </summary>
        internal HeaderBlock(string text) {
            SetText(text);
            Parse();
        }
        private string headerText = "";
        private ObjectList fields = new ObjectList();
        public void SetText(string text) {
            headerText = text;
        }
        public int FieldCount() {
            return fields.Count;
        }
        public string GetName(int index) {
            return ((Directive)fields[index]).GetName11();
        }
        public string GetValue(int index) {
            return ((Directive)fields[index]).GetValue();
        }
        /// <summary>
        /// ParseInto clears the list first, so calling Parse again replaces the fields rather than
        /// adding duplicates.
        /// </summary>
        public void Parse() {
            ParseInto(fields, headerText);
        }

        private static bool IsWhitespace(char c) {
            return (((c == ' ') || (c == '\t')));
        }

        /// <summary>
        /// Returns everything before the first colon, or the whole line if it has none; for example
        /// "Host:x" gives "Host". A line that starts with whitespace is a continuation and has no
        /// name.
        /// </summary>
        internal static string ExtractName(string text) {
            if (text == null || text.Length == 0 || IsWhitespace(text[0])) {
                return "";
            }
            int colon = text.IndexOf(':');
            if (colon == -1) colon = text.Length;
            return StringUtil.SubstringRange(text, 0, colon);
        }

        /// <summary>
        /// Prefers ": " so that "A: b" and "A:b" both give "b". A line with no colon gives "", and
        /// a continuation line is returned whole.
        /// </summary>
        internal static string ExtractValue(string text) {
            if (text == null || text.Length == 0 || IsWhitespace(text[0])) return StringUtil.SubstringFrom(text, 0);
            int pos;
            if ((pos = text.IndexOf(": ", StringComparison.Ordinal)) != -1) return StringUtil.SubstringFrom(text, pos + 2);
            if ((pos = text.IndexOf(':')) == -1) return "";
            return StringUtil.SubstringFrom(text, pos + 1);
        }

        public static void ParseInto(ObjectList list, string text) {
            ParseIntoWithErrors(list, text, null);
        }

        /// <summary>
        /// Only errors[0] is written, so a later invalid line overwrites the message from an
        /// earlier one.
        /// </summary>
        public static void ParseIntoWithErrors(ObjectList list, string text, string[] errors) {
            list.Clear();
            if (text == null || text.Length == 0) {
                return;
            }
            int pos = 0;
            // Each pass of the outer loop builds one logical line, which may span several physical
            // lines.
            while (pos < text.Length) {
                string line = "";
                int i;
                while (pos < text.Length) {
                    int lineEnd;
                    // With no CRLF left, the rest of the text is the last line.
                    if ((lineEnd = text.IndexOf("\r\n", pos, StringComparison.Ordinal)) == -1) {
                        int start = pos;
                        pos = text.Length;
                        line += StringUtil.SubstringFrom(text, start);
                        break;
                    }
                    line += StringUtil.SubstringRange(text, pos, lineEnd);
                    pos = lineEnd + 2;
                    // If the next physical line begins with a space or tab, it is a continuation,
                    // and the CRLF is kept inside the line; for example "A: 1\r\n 2" stays as one
                    // line.
                    if (!(pos != text.Length && IsWhitespace(text[pos]))) {
                        break;
                    }
                    line += "\r\n";
                }

                // Blank lines are skipped rather than ending the parse.
                if (line.Length == 0) {
                    continue;
                }

                i = 0;
                bool inQuotes = false;
                // A colon between double quotes does not split the line, so "\"a:b\":c" gets the
                // name "\"a:b\"".
                for (; i < line.Length; i++) {
                    char ch = line[i];
                    if (ch == '"') {
                        inQuotes = !inQuotes;
                    }
                    if (ch == ':' && !inQuotes) {
                        break;
                    }
                }

                if (i < line.Length) {
                    // The post-increment steps past the colon.
                    string name = StringUtil.SubstringRange(line, 0, i++).Trim();
                    for (; i < line.Length && IsWhitespace(line[i]); i++) ;
                    string value = StringUtil.SubstringFrom(line, i).Trim();
                    // An empty name, from a line starting with a colon or with whitespace, adds
                    // its value to the previous field, when there is one, instead of making a new one.
                    if (name.Length == 0 && list.Count > 0) {
                        ((Directive)ArrayHelper.GetLastObject(list)).AppendValue(value);
                    }
                    else {
                        list.Add(new Directive(name, value));
                    }
                }
                else if (errors != null) {
                    // A line with no unquoted colon is dropped and adds no field.
                    errors[0] = "Invalid header line '" + line + "'.";
                }
            }
        }

        /// <summary>
        /// Named entries are written as "Name: value\r\n" and unnamed ones as " value\r\n", so the
        /// result always ends in CRLF and has no blank terminating line.
        /// </summary>
        public static string Serialize(ObjectList list) {
            string result = "";
            for (int i = 0; i < list.Count; i++) {
                Directive field = (Directive)list[i];
                if (field.GetName11().Length > 0)
                    result += field.GetName11() + ":";
                result += " " + field.GetValue() + "\r\n";
            }
            return result;
        }

        public static bool ContainsField(ObjectList list, string name) {
            for (int i = 0; i < list.Count; i++) {
                Directive field = (Directive)list[i];
                if (field.MatchesName(name)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does a linear scan and returns the first entry whose name matches, or null when the list
        /// is null or nothing matches.
        /// </summary>
        public static Directive FindField(ObjectList list, string name) {
            if (list == null) return null;
            for (int i = 0; i < list.Count; i++) {
                Directive field = (Directive)list[i];
                if (field.MatchesName(name)) {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns "" both when the field is missing and when its value is empty.
        /// </summary>
        public static string GetFieldValue(ObjectList list, string name) {
            Directive field = FindField(list, name);
            if (field != null) {
                return field.GetValue();
            }
            return "";
        }

        /// <summary>
        /// Drops each CRLF that is followed by whitespace but keeps the whitespace itself; for
        /// example "a\r\n b\r\nc" becomes "a b\r\nc". A CRLF at the very end is dropped too.
        /// </summary>
        public static string Unfold(string text) {
            string result = "";
            int pos = 0;
            while (pos < text.Length) {
                int lineEnd = text.IndexOf("\r\n", pos, StringComparison.Ordinal);

                if (lineEnd < 0) {
                    result += StringUtil.SubstringFrom(text, pos);
                    pos = text.Length;
                }
                else {
                    result += StringUtil.SubstringRange(text, pos, lineEnd);
                    pos = lineEnd + 2;
                    if (pos < text.Length && !IsWhitespace(text[pos]))
                        result += "\r\n";
                }

            }

            return result;
        }
    }

    /// <summary>
    /// Both checks are inclusive, and each tests only its own bound.
    /// </summary>
    internal class IntBounds {
        private int upper;
        private int lower;

        /// <summary>
        /// The upper bound comes first in the argument order.
        /// </summary>
        internal IntBounds(int upperBound, int lowerBound) {
            upper = upperBound;
            lower = lowerBound;
        }

        public bool IsAtMost(int value) {
            return value <= upper;
        }

        public bool IsAtLeast(int value) {
            return value >= lower;
        }
    }
}
