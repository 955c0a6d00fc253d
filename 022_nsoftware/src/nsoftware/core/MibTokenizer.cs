/*
 * Splits MIB text from a CharReader into tokens. NextToken returns a numeric type code for each
 * token and puts its text in a caller buffer. It carries one read-ahead character in LastChar and
 * counts lines and characters. PeekToken gives one token of pushback, and StartCapture/EndCapture
 * collect the raw characters read in between. Token text found in the shared Keywords table
 * returns the code stored there. Any other token is 129 when all digits, or 59 otherwise. End of
 * input and read errors both return -1.
 */
using System;
using System.Collections;
using System.IO;
using TextBuffer = nsoftware.core.j2cs.ipn80d;
using CharReader = nsoftware.core.j2cs.ipn80l;
using ObjectList = nsoftware.core.j2cs.ipn80b;
using FilePath = nsoftware.core.j2cs.ipn80h;
namespace nsoftware.core
{
    internal class MibTokenizer {
        /// <summary>
        /// Has no reader; ModuleName is preset to "RFC1155-SMI".
        /// </summary>
        internal MibTokenizer() {
            this.directory = (this.fileName = ipn80bf.d);
            this.ModuleName = "RFC1155-SMI";
        }

        /// <summary>
        /// ModuleName stays null and the path parts keep their defaults.
        /// </summary>
        internal MibTokenizer(CharReader reader) {
            this.Reader = reader;
        }

        internal string GetDirectory() {
            return this.directory;
        }

        /// <summary>
        /// Joins the two parts stored by SetPath.
        /// </summary>
        internal string GetPath() {
            return this.directory + this.fileName;
        }

        internal void SetPath(string value) {
            FilePath path = new FilePath(value);
            this.directory = path.d() + FilePath.a();
            this.fileName = path.e();
        }

        internal static bool IsWhitespace(int value) {
            char c = (char)value;
            return c == ' ' || c == '\t' || c == '\r' || c == '\n';
        }

        /// <summary>
        /// Gives the index of the first character outside 0-9, or -1 if there is none: "123a" gives
        /// 3 and "42" gives -1.
        /// </summary>
        internal static int FindNonDigit(string value) {
            int index = 0;
            while (index < value.Length) {
                char c = value[index];
                if (c >= '0' && c <= '9') {
                    index++;
                    continue;
                }

                return index;
            }

            return -1;
        }

        /// <summary>
        /// Each character read from now on is appended, including whitespace, comments and quotes.
        /// A character already held in LastChar is not.
        /// </summary>
        internal void StartCapture() {
            this.Capture = new TextBuffer();
        }

        internal string EndCapture() {
            // Returns ipn80bf.d if capture was never started; capture stops either way.
            string result = (this.Capture != null) ? this.Capture.a() : ipn80bf.d;
            this.Capture = null;
            return result;
        }

        /// <summary>
        /// The next NextToken returns this token again. Peeking twice returns the same token,
        /// because the inner NextToken consumes the pushed token first.
        /// </summary>
        internal int PeekToken(TextBuffer token) {
            this.PushedType = this.NextToken(token);
            this.PushedToken = token.a();
            return this.PushedType;
        }

        internal int NextToken(TextBuffer token) {
            try {
                token.a(0);
                if (this.PushedToken != null) {
                    token.a(this.PushedToken);
                    this.PushedToken = null;
                    return this.PushedType;
                }

                char c = this.LastChar;
                while (true) {
                    if (c == '\uffff') {
                        return -1;
                    }

                    if (c == '\n') {
                        this.Line++;
                    }

                    if (!IsWhitespace((int)c)) {
                        break;
                    }

                    c = (char)this.Reader.q();
                    if (this.Capture != null) {
                        this.Capture.a(c);
                    }

                    this.Position++;
                }

                // Characters up to the next quote go into the token without the quotes. LastChar
                // is reset to ' ' because the closing quote has been consumed.
                if (c == '"') {
                    while (true) {
                        c = (char)this.Reader.q();
                        if (this.Capture != null) {
                            this.Capture.a(c);
                        }

                        this.Position++;
                        if (c == '\uffff') {
                            return -1;
                        }

                        if (c == '\n') {
                            this.Line++;
                        }

                        if (c == '"') {
                            this.LastChar = ' ';
                            return 136;
                        }

                        token.a(c);
                    }
                }

                // A lone '-' stays in the token, and the next character continues it, so "-5"
                // gathers as "-5". "--" starts a comment that runs to the end of the line, after
                // which the call recurses for the next token.
                if (c == '-') {
                    token.a(c);
                    c = (char)this.Reader.q();
                    if (this.Capture != null) {
                        this.Capture.a(c);
                    }

                    this.Position++;
                    if (c == '-') {
                        while (true) {
                            c = (char)this.Reader.q();
                            if (this.Capture != null) {
                                this.Capture.a(c);
                            }

                            this.Position++;
                            if (c == '\uffff') {
                                return -1;
                            }

                            if (c == '\n') {
                                // Line is counted here, and LastChar is reset to ' ' so the
                                // recursive call does not count this newline again.
                                this.Line++;
                                this.LastChar = ' ';
                                return this.NextToken(token);
                            }
                        }
                    }
                }

                // Any other token ends at ':'. A token that starts with ':' ends after '='
                // instead, so "::=5" gives "::=" and leaves '5' in LastChar.
                bool assignment = c == ':';
                while (true) {
                    if (c == '\n') {
                        this.Line++;
                    }

                    bool partOfToken = !IsWhitespace((int)c) && c != '(' && c != ')' && c != '{' && c != '}' && c != ',' && c != ';' && !(assignment ? (this.LastChar == '=') : (c == ':'));
                    if (!partOfToken) {
                        // A delimiter met with an empty token becomes a one-character token such
                        // as "{". Otherwise it is kept in LastChar for the next call. A newline is
                        // stored as ' ' because Line was already counted above.
                        if (!IsWhitespace((int)c) && token.b() == 0) {
                            token.a(c);
                            this.LastChar = ' ';
                        }
                        else if (c == '\n') {
                            this.LastChar = ' ';
                        }
                        else {
                            this.LastChar = c;
                        }

                        object keyword = Keywords[token.a()];
                        if (keyword != null) {
                            int type = (int)keyword;
                            // A keyword coded 60 does not end the token. The loop reads on, and
                            // later characters are added to the same text.
                            if (type != 60) {
                                return type;
                            }
                        }
                        else {
                            string text = token.a();
                            if (text.StartsWith("-")) {
                                text = ipn80m.a(text, 1);
                            }

                            // "12" gives 129; "ifIndex" gives 59, since FindNonDigit returns 0.
                            return (FindNonDigit(text) == -1) ? 129 : 59;
                        }
                    }
                    else {
                        token.a(c);
                    }

                    this.LastChar = c;
                    c = (char)this.Reader.q();
                    if (this.Capture != null) {
                        this.Capture.a(c);
                    }

                    this.Position++;
                    // Returns -1 even when characters were already gathered.
                    if (c == '\uffff') {
                        return -1;
                    }
                }
            }
            catch (IOException) {
                // Read errors are reported like end of input.
                return -1;
            }
        }

        internal string ModuleName;

        internal CharReader Reader;

        /// <summary>
        /// One character of read-ahead carried between calls; ' ' means nothing pending.
        /// </summary>
        internal char LastChar = ' ';

        internal int Position = 0;

        /// <summary>
        /// Counts newlines seen, starting at 0.
        /// </summary>
        internal int Line;

        /// <summary>
        /// When non-null, the next NextToken returns this text with PushedType.
        /// </summary>
        internal string PushedToken;

        internal int PushedType;

        internal ObjectList Files = new ObjectList();

        internal ObjectList Modules = new ObjectList();

        /// <summary>
        /// Non-null only between StartCapture and EndCapture.
        /// </summary>
        internal TextBuffer Capture;

        private string directory = ipn80bf.d;

        private string fileName = ipn80bf.d;

        /// <summary>
        /// Shared by all instances; maps token text to type codes.
        /// </summary>
        internal static Hashtable Keywords = ipn80a5.hp;
    }
}
