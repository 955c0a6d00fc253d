/*
 * Splits MIB text from a CharSource into tokens, returning an int code for each and putting its
 * text in the caller's OidBuilder. ScanToken keeps one character of lookahead between calls and
 * counts lines and characters as it reads. A space in the lookahead means no character is held. A
 * token saved in PushedBackToken is replayed before anything is read, and NextToken relies on this
 * so that the next scan sees the same token again. Between BeginCapture and EndCapture every
 * character read is also copied into Capture.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.IO;
namespace Records {
    internal sealed class MibLexer {
        private string directoryPath = "";
        internal string ModuleName;
        private string fileName = "";
        /// <summary>
        /// Shared table from token text to boxed int codes; text that is not in it gives null.
        /// </summary>
        internal static Hashtable Keywords = MibParser.TokenCodes;
        /// <summary>
        /// This is a character already read but not yet used. A value of ' ' means nothing is held,
        /// so the next scan reads from Source.
        /// </summary>
        internal char lookahead = ' ';
        internal CharSource Source;
        internal int LineNumber;
        internal string PushedBackToken;
        internal int LastToken;
        internal ObjectList2 Items = new ObjectList2();
        internal ObjectList2 Others = new ObjectList2();
        internal int Position = 0;
        internal OidBuilder Capture;
        internal MibLexer() {
            this.directoryPath = this.fileName = "";
            ModuleName = "RFC1155-SMI";
        }
        internal MibLexer(CharSource source) {
            Source = source;
        }
        internal string GetLeadingComments() {
            return this.directoryPath;
        }
        internal string GetAllComments() {
            return this.directoryPath + this.fileName;
        }
        internal void Load(string path) {
            FileProbe probe;
            probe = new FileProbe(path);
            // This is the directory with a trailing separator. GetAllComments joins it with the
            // file name to give back the full path.
            this.directoryPath = probe.GetDirectory() + FileProbe.GetSeparator();
            this.fileName = probe.GetFileName();
        }
        internal static bool IsWhitespace(int value) {
            char c;
            c = (char)value;
            switch (c) {
            case ' ':
            case '\t':
            case '\r':
            case '\n':
                {
                    return true;
                }
            default:
                return false;
            }
        }
        internal static int FirstNonDigitIndex(string text) {
            int index;
            for (index = 0; index < text.Length; index++) {
                char c;
                c = text[index];
                if (c < '0' || c > '9') return index;
            }
            return -1;
        }
        internal void BeginCapture() {
            Capture = new OidBuilder();
        }
        /// <summary>
        /// Returns what was recorded and stops recording, or returns "" if no capture was started.
        /// A character already in the lookahead at BeginCapture is not included.
        /// </summary>
        internal string EndCapture() {
            string captured;
            captured = Capture != null?Capture.GetText() : "";
            Capture = null;
            return captured;
        }
        /// <summary>
        /// Stores the scanned text as PushedBackToken, so the next ScanToken returns the same text
        /// and code without reading.
        /// </summary>
        internal int NextToken(OidBuilder builder) {
            LastToken = ScanToken(builder);
            PushedBackToken = builder.GetText();
            return LastToken;
        }
        internal int ScanToken(OidBuilder builder) {
            char c;
            bool startsWithColon;
            try {
                builder.SetLength(0);
                // A pushed-back token is returned with LastToken, the code from the scan that
                // produced it.
                if (PushedBackToken != null) {
                    builder.Append(PushedBackToken);
                    PushedBackToken = null;
                    return LastToken;
                }
                c = lookahead;
                while (true) {
                    // (char)-1 is 65535, so a -1 from ReadChar ends the scan with -1.
                    if (c == 65535) {
                        return -1;
                    }
                    if (c == '\n') LineNumber++;
                    if (!IsWhitespace(c)) {
                        break;
                    }
                    c = (char)Source.ReadChar();
                    if (Capture != null) {
                        Capture.Append(c);
                    }
                    Position++;
                }
                // A quoted string returns its contents without the quotes, newlines included, as
                // code 136. An unclosed quote gives -1.
                if (c == '"') {
                    while (true) {
                        c = (char)Source.ReadChar();
                        if (Capture != null) {
                            Capture.Append(c);
                        }
                        Position++;
                        if (c == 65535) {
                            return -1;
                        }
                        if (c == '\n') {
                            LineNumber++;
                        }
                        if (c == '"') {
                            lookahead = ' ';
                            return 136;
                        }
                        builder.Append(c);
                    }
                }
                // Two dashes start a comment that runs to the end of the line and is skipped by
                // scanning again. A single '-' stays in the builder, so "-5" scans as one token.
                if (c == '-') {
                    builder.Append(c);
                    c = (char)Source.ReadChar();
                    if (Capture != null) {
                        Capture.Append(c);
                    }
                    Position++;
                    if (c == '-') {
                        while (true) {
                            c = (char)Source.ReadChar();
                            if (Capture != null) {
                                Capture.Append(c);
                            }
                            Position++;
                            if (c == 65535) {
                                return -1;
                            }
                            if (c == '\n') {
                                LineNumber++;
                                lookahead = ' ';
                                return ScanToken(builder);
                            }
                        }
                    }
                }
                // A token that starts with ':' ends only after a '=' has been read, so "::=x"
                // gives "::=" and leaves 'x' in the lookahead. Any other token ends at a ':'.
                startsWithColon = c == ':';
                while (true) {
                    if (c == '\n') LineNumber++;
                    if (!(!IsWhitespace(c) && c != '(' && c != ')' && c != '{' && c != '}' && c != ',' && c != ';') || (startsWithColon?lookahead == '=' : c == ':')) {
                        // A delimiter met with nothing built becomes a one-character token.
                        // Otherwise the delimiter is held in the lookahead for the next call. The
                        // exception is '\n', which is already counted, so ' ' is held instead to
                        // avoid counting it twice.
                        if (!IsWhitespace(c) && builder.GetLength() == 0) {
                            builder.Append(c);
                            lookahead = ' ';
                        } else if (c == '\n') {
                            lookahead = ' ';
                        } else {
                            lookahead = c;
                        }
                        object keywordCode;
                        keywordCode = Keywords[builder.GetText()];
                        if (keywordCode != null) {
                            int keywordToken;
                            keywordToken = (int)keywordCode;
                            // A keyword with code 60 does not end the token; scanning goes on
                            // appending characters.
                            if (!(keywordToken == 60)) {
                                return keywordToken;
                            }
                        } else {
                            string text;
                            text = builder.GetText();
                            // After dropping one leading '-', text made only of digits gives 129,
                            // as "-42" does, and anything else gives 59.
                            if (text.StartsWith("-", StringComparison.Ordinal)) text = SnmpConvert.SubstringFrom(text, 1);
                            return FirstNonDigitIndex(text) == -1?129 : 59;
                        }
                    } else {
                        builder.Append(c);
                    }
                    lookahead = c;
                    c = (char)Source.ReadChar();
                    if (Capture != null) {
                        Capture.Append(c);
                    }
                    Position++;
                    // At end of input, leftover text is returned only if ArrayUtils.M with
                    // Keywords gives a non-null code.
                    if (c == 65535) {
                        if (builder.GetLength() > 0) {
                            object finalCode;
                            finalCode = ArrayUtils.M(Keywords, builder.GetText());
                            if (finalCode != null) {
                                int finalToken;
                                finalToken = (int)finalCode;
                                return finalToken;
                            }
                        }
                        return -1;
                    }
                }
            }
            catch (IOException) {
                return -1;
            }
        }
    }
}
