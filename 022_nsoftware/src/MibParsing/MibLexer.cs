/*
 * Turns MIB text, read one character at a time through source.t(), into integer token codes and
 * leaves each token's text in a caller-supplied TextBuffer. Whitespace and "--" comments are
 * skipped. Quoted strings come back as 136, lone separators as one-character tokens, words in
 * Keywords as their mapped code, and other words as 129 when all digits or 59 otherwise.
 * PendingChar carries one character of look-ahead between calls, and PendingToken lets one scanned
 * token be handed out a second time.
 */
using System;
using System.Collections;

namespace MibParsing
{
    internal sealed class MibLexer
    {
        internal string ModuleName;  // toplevel identifier
        internal IMibSource source;
        internal int LineNumber; // line counter
        internal string PendingToken; // used when doing putback

        private string prefix = "";
        private string baseName = "";

        internal NodeList ReferenceList = new NodeList();
        internal NodeList DefinitionList = new NodeList();

        internal char PendingChar = ' ';
        internal int CharCount = 0;
        internal int CurrentToken;

        internal TextBuffer TokenBuffer;

        /// <summary>
        /// Leaves source unset and names the module RFC1155-SMI; the other constructor sets only
        /// source, so ModuleName stays null there.
        /// </summary>
        internal MibLexer()
        {
            prefix = baseName = "";
            ModuleName = "RFC1155-SMI";
        }

        internal MibLexer(IMibSource input)
        {
            source = input;
        }

        internal string GetPrefix()
        {
            return prefix;
        }

        internal string GetFullName()
        {
            return prefix + baseName;
        }

        internal void SplitName(string path)
        {
            FileProbe probe = new FileProbe(path);
            prefix = probe.T() + FileProbe.Q();
            baseName = probe.J();
        }

        internal static bool IsWhitespace(int value)
        {
            // Only space, tab, CR and LF count, so other control characters such as form feed
            // become part of a token.
            char ch = (char)value; return ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n'; 
        }

        /// <summary>
        /// Returns the index of the first character outside '0'..'9', or -1 when there is none:
        /// "12a" gives 2, while "161" and "" both give -1.
        /// </summary>
        internal static int FindFirstNonDigit(string text)
        {
            int index = 0;
            while (index < text.Length) { if (text[index] < '0' || text[index] > '9') return index; index++; }
            return -1;
        }

        /// <summary>
        /// While TokenBuffer exists, ScanToken appends each character it reads from source to it;
        /// the character already held in PendingChar when recording starts is not included.
        /// </summary>
        internal void StartTokenBuffer()
        {
            TokenBuffer = new TextBuffer();
        }

        internal string TakeTokenText()
        {
            string str = TokenBuffer != null ? TokenBuffer.ToText() : "";
            TokenBuffer = null;
            return str;
        }

        /// <summary>
        /// The token text is stored as PendingToken at once, so the next ScanToken returns the same
        /// text and code again instead of reading on, giving one token of look-ahead.
        /// </summary>
        internal int ReadToken(TextBuffer token)
        {
            CurrentToken = this.ScanToken(token); // get token
            PendingToken = token.ToText(); // save token too
            return CurrentToken;
        }

        internal int ScanToken(TextBuffer token)
        {
            try
            {
                token.Truncate(0);
                if (PendingToken != null)
                {
                    token.Append(PendingToken);
                    PendingToken = null;
                    return CurrentToken; // return saved putback token
                }
                // Resumes from the character saved by the previous call; it starts as a space,
                // which the loop below skips.
                char ch = PendingChar;
                // ignore white space 
                while (true)
                {
                    // Any read whose result casts to 0xFFFF is treated as end of input, here and
                    // below.
                    if (ch == (char)0xFFFF) return -1; // EOF
                    if (ch == '\n') LineNumber++;
                    if (!IsWhitespace(ch)) break; // a token begins with this character
                    ch = (char)source.t();
                    if (TokenBuffer != null)
                    {
                        TokenBuffer.Append(ch);
                    }
                    CharCount++;
                }
                // A double quote opens a string: everything up to the next quote, newlines
                // included, goes into token without the quotes, and end of input inside the string
                // returns -1.
                if (ch == '\x22') // an OctectString literal
                {
                    while (true)
                    {
                        ch = (char)source.t();
                        if (TokenBuffer != null)
                        {
                            TokenBuffer.Append(ch);
                        }
                        CharCount++;
                        if (ch == (char)0xFFFF) return -1;
                        if (ch == '\n')
                        {
                            LineNumber++;
                        }
                        if (ch == '\"') // last "
                        {
                            PendingChar = ' ';
                            return 136;
                        }
                        token.Append(ch);
                    }
                }

                // A single '-' stays in token and scanning goes on from the next character, so
                // "-5" is one token; two dashes start a comment.
                if (ch == '-') // possible comment
                {
                    token.Append(ch);
                    ch = (char)source.t();
                    if (TokenBuffer != null)
                    {
                        TokenBuffer.Append(ch);
                    }
                    CharCount++;
                    if (ch == '-') // definitely a comment
                    {
                        while (true)
                        {
                            ch = (char)source.t();
                            if (TokenBuffer != null)
                            {
                                TokenBuffer.Append(ch);
                            }
                            CharCount++;
                            if (ch == (char)0xFFFF) return -1; // EOF
                            if (ch == '\n') // end of line; end of comment
                            {
                                LineNumber++;
                                PendingChar = ' ';
                                // Recursion restarts on the next line; ScanToken clears token
                                // first, so the '-' already appended is dropped.
                                return ScanToken(token);
                            }
                        }
                    }
                }

                // accumulate text up until next white space or ';' or EOF
                bool afterColon = (ch == ':'); // assignmentSymbol ::= '::='
                // A token that starts with ':' ends right after its '=', because PendingChar holds
                // the previous character; "::=x" therefore splits into "::=" and "x". In any other
                // token ':' is a terminator, so "name::=" yields "name" first.
                while (true)
                {
                    if (ch == '\n') LineNumber++;
                    if (IsWhitespace(ch) || ch == '(' || ch == ')' || ch == '{' || ch == '}' || ch == ',' || ch == ';'
                        || (afterColon ? PendingChar == '=' : ch == ':')) // This will include the '=' of ::=
                    {
                        // A separator met with nothing accumulated becomes the token and is
                        // consumed; otherwise the terminator is kept in PendingChar for the next
                        // call.
                        if (token.Length() == 0 && !IsWhitespace(ch))
                        {
                            token.Append(ch);  // separators are tokens too
                            PendingChar = ' ';
                        }
                        else if (ch == '\n')
                        {
                            // The newline was already counted above, and saving a space keeps the
                            // next call from counting it again.
                            PendingChar = ' '; // need not preserve new lines
                        }
                        else
                        {
                            PendingChar = ch;
                        }

                        Object keyword = Keywords[token.ToText()];
                        if (keyword != null) // return an integer constant for String encountered
                        {
                            int type = (int)keyword;
                            if (type != 60) return type;
                            // we have comment token -- ignore it
                        }
                        else
                        {
                            String text = token.ToText();
                            if (text.StartsWith("-")) text = SnmpCodec.T(text, 1);
                            // Text not in Keywords is a number (129) when FindFirstNonDigit finds
                            // only digits, else a name (59): "161" gives 129 and "sysDescr" gives
                            // 59.
                            return (FindFirstNonDigit(text) == -1 ? 129 : 59);
                        }
                    }
                    else
                    {
                        token.Append(ch); // just part of a token
                    }
                    // Keeps the character just handled so the afterColon test can see whether it
                    // was '='.
                    PendingChar = ch;
                    ch = (char)source.t();
                    if (TokenBuffer != null)
                    {
                        TokenBuffer.Append(ch);
                    }
                    CharCount++;
                    // At end of input a pending keyword is still returned; any other pending text,
                    // such as a final name or number, yields -1.
                    if (ch == (char)0xFFFF) // EOF
                    {
                        if (token.Length() > 0)
                        {
                            Object keyword = DictionaryHelper.f(Keywords, token.ToText());
                            if (keyword != null)
                            {
                                int type = (int)keyword;
                                return type;
                            }
                        }
                        return -1;
                    } // end if EOF encountered
                } // end while
            }
            catch (System.IO.IOException )
            {
                return -1;
            }
        }

        /// <summary>
        /// Refers to the same Hashtable object as MibLoader.TokenKeywords, shared by every lexer.
        /// </summary>
        internal static Hashtable Keywords = MibLoader.TokenKeywords;

    } // file
} // MibParsing
