/*
 * Splits a grammar text stream into tokens and raises parse errors that report the current line
 * and column. ReadToken skips whitespace, then returns either a quoted string without its quotes,
 * a single delimiter character, or a run of non-delimiter characters. PeekChar and ReadChar share
 * a one-character lookahead in peeked and keep line and column current. The parser drives it with
 * ReadToken followed by Expect or CheckNotEmpty, which throw through ThrowParseError.
 */
using System.IO;

namespace braranex {
internal sealed class GrammarTokenizer : Lz {
  private TextReader reader;
  private int column;
  private int line;
  private bool endOfFile;
  /// <summary>
  /// '\0' marks that no character is waiting; ReadChar returns and clears a waiting character
  /// before reading from the stream.
  /// </summary>
  private char peeked;

  public GrammarTokenizer() {
    this.column = -1;
    this.line = 1;
    this.endOfFile = false;
    this.peeked = '\0';
  }

  public GrammarTokenizer(fs stream) {
    this.reader = new StreamReader(stream);
    this.column = -1;
    this.line = 1;
    this.endOfFile = false;
    this.peeked = '\0';
  }

  /// <summary>
  /// Errors while closing are ignored, and clearing reader makes later Close calls do nothing.
  /// </summary>
  public void Close() {
    if(reader != null) {
      try {
        reader.Close();
      } catch (IOException) {
      }
      reader = null;
    }
  }

  public void ReadRequiredToken(string what, dk token) { ReadToken(token); CheckNotEmpty(token.h(), what); }

  public void ReadToken(dk token) {
    try {
      token.w();
      // Callers count on the token left here at end of input to trip the premature-end check in
      // CheckNotEmpty or Expect.
      if(this.IsEndOfFile()) {
        return;
      }
      SkipWhitespace();
      if(this.IsEndOfFile()) {
        return;
      }

      char first = ReadChar();
      if(first == '\'') {
        ReadQuotedString(token);
        return;
      }
      ReadWord(first, token);
    }
    catch (IOException ex) {
      throw new Mz(ex);
    }
  }

  public void SkipWhitespace() {
    while(!this.IsEndOfFile()) {
      char next = PeekChar();
      if(this.IsEndOfFile()) return;

      if(!OUy.u(next)) {
        return;
      }

      this.ReadChar();
    }
  }

  /// <summary>
  /// Any character both OUy checks reject, other than '.', is a delimiter, so '.' stays inside a
  /// word.
  /// </summary>
  public bool IsDelimiter(char c) {
    return !OUy.h(c) && !OUy.S(c) && c != '.';
  }

  public bool TokenEquals(string token, string expected) {
    if(OUy.d(token)) return false;
    return Mq.Wa(token, expected);
  }

  public bool IsEndOfFile() {
    return endOfFile;
  }

  public void CheckNotEmpty(string token, string what) {
    if(OUy.d(token)) {
      this.PrematureEndOfFileError(what);
    }
  }

  /// <summary>
  /// Both error paths throw through ThrowParseError, so the comparison is reached only for a token
  /// CheckNotEmpty would accept.
  /// </summary>
  public void Expect(string token, string expected) {
    if(OUy.d(token)) {
      this.PrematureEndOfFileError(expected);
    }

    if(!Mq.Wa(token, expected)) {
      UnexpectedTokenError(expected, token);
    }
  }

  /// <summary>
  /// The closing quote ends the token and is dropped, with no escape handling; reaching end of
  /// input first raises a parse error.
  /// </summary>
  private void ReadQuotedString(dk token) {
    for(;;) {
      char c = this.ReadChar();

      if(this.IsEndOfFile()) {
        this.PrematureEndOfFileError("quoted string");
      }

      if(c == '\'') {
        return;
      }

      token.Q(c);
    }
  }

  /// <summary>
  /// A delimiter as the first character forms a one-character token such as "[" or ","; otherwise
  /// the word ends before a character SkipWhitespace would skip or before a delimiter, which stays
  /// peeked for the next token.
  /// </summary>
  private void ReadWord(char first, dk token) {
    token.Q(first);

    if(this.IsDelimiter(first)) return;

    for(;;) {
      char next = PeekChar();
      if(this.IsEndOfFile()) {
        return;
      }

      if(OUy.u(next) || this.IsDelimiter(next)) {
        return;
      }

      token.Q(next);

      this.ReadChar();
    }
  }

  private char PeekChar() {
    if(peeked != '\0') return peeked;

    int c = reader.Read();
    if(c < 0) {
      endOfFile = true;
      return '\0';
    }

    // A newline sets column to -1, so consuming it through ReadChar brings column back to 0.
    if(c == '\n') {
      line++;
      column = -1;
    }
    peeked = (char)c;
    return peeked;
  }

  private char ReadChar() {
    char c = peeked;
    peeked = '\0';

    if(c != '\0') {
      column++;
      return c;
    }

    // Once end of input is seen, later calls return '\0' without touching the reader.
    if(endOfFile) return '\0';

    int next = reader.Read();
    if(next < 0) {
      endOfFile = true;
      return '\0';
    }

    if(next == '\n') {
      line++;
      column = -1;
    }

    column++;

    return (char)next;
  }

  private void UnexpectedTokenError(string expected, string found) {
    dk message = new dk();
    message.d("Expected '");
    message.P(expected);
    message.P("' but found '");
    message.P(found);
    message.P("'.");
    ThrowParseError(message.h());
  }

  private void PrematureEndOfFileError(string what) {
    dk message = new dk();

    message.d("Premature end of file while parsing ");
    message.P(what);
    message.P(".");

    ThrowParseError(message.h());
  }

  /// <summary>
  /// The position appended is where reading stopped, which can be past the token in error.
  /// </summary>
  private void ThrowParseError(string text) {
    dk message = new dk();

    message.d(text);
    message.P(" Line ");
    message.a(line);
    message.P(", Column ");
    message.a(column);
    message.P(".");
    throw OUy.R(message.h());
  }
}
}
