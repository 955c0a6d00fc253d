/*
 * Tokenizes the string held in text with a moving position. b returns the next token after
 * skipping characters N accepts, P peeks without moving, and Y and M read raw runs. The checks
 * P(string, string), I, a and H all end in F, which appends the stored line and the position as
 * the column before throwing.
 */
namespace calvoTro {
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;

internal sealed class XaX : fC {
  private int position;
  private int line;
  private fg text = new fg();

  public XaX() {
    position = 0;
    line = 0;
  }
  public XaX(string value) {
    this.text.N(value);
    position = 0;
    line = 0;
  }

  public XaX(string value, int lineNumber) {
    this.text.N(value);
    position = 0;
    line = lineNumber;
  }

  /// <summary>
  /// A character that j accepts ends a token. On its own it is consumed as a one-character token;
  /// otherwise it is left for the next call. With text xy; where x and y fail j and ';' passes it,
  /// calls return "xy" then ";".
  /// </summary>
  public string b() {
    string token = "";
    char ch;
    if (this.O()) return "";
    this.l();
    for (; true; ) {
      if (this.O())	break;
      ch = this.text.bj(position);
      if (j(ch)) {
	if (token.Length == 0) {
	  position++;
	  token += ch;
	}
	break;
      }
      if (this.N(ch)) break;
      token += ch;
      position++;
    }
    return token;
  }

  public void b(fg target) {
    target.N(b());
  }
  
  public char c() {
    if (this.O())	return '\0';
    return this.text.bj(position);
  }
  
  public string P() {
    int saved = position;
    string token = b();
    position = saved;
    return token;
  }

  /// <summary>
  /// Consumes the terminator but leaves it out of the result. If the terminator never appears, the
  /// rest of the text is returned. Unlike b, nothing is skipped first.
  /// </summary>
  public string Y(char terminator) {
    string result = "";
    char ch;
    if (this.O()) return "";
    for (; true; ) {
      if (this.O()) break;
      ch = this.text.bj(position++);
      if (ch == terminator) break;
      result += ch;
    }
    return result;
  }

  /// <summary>
  /// The offset is added only after the end check. The first character failing XHJ.GB is put back
  /// for the next read.
  /// </summary>
  public string M(int offset) {
    string result = "";
    char ch;
    if (this.O()) return "";
    position += offset;
    for (; true; ) {
      if (this.O()) break;
      ch = this.text.bj(position++);
      if (!XHJ.GB(ch)) {
	position--;
	break;
      }
      result += ch;
    }
    return result;
  }

  public void l() {
    bool skip;
    for (; !this.O(); ) {
      skip = this.N(this.text.bj(position));
      if (!skip) {
	return;
      }
      position++;
    }
  }

  public bool O() {
    return position >= this.text.a();
  }

  public bool N(char ch) {
    return XHJ.a(ch);
  }

  public bool j(char ch) {
    if (XHJ.GG(ch) || XHJ.GB(ch)) return false;
    return true;
  }

  public bool e(string token, string expected) {
    if (XHJ.G(token)) return false;
    return Vm.XR(token, expected);
  }

  public bool T(string token) {
    if (XHJ.G(token)) return false;
    if (token.Length > 1) return false;
    return j(token[0]);
  }

  public bool k(string token) {
    if (XHJ.G(token)) return false;
    if (token.Length > 1) return true;
    return !j(token[0]);
  }

  public void P(string token, string context) {	// eof
    if (XHJ.G(token))	H(context);
  }

  /// <summary>
  /// H always ends in F's throw, so the comparison runs only when XHJ.G(found) is false.
  /// </summary>
  public void I(string found, string expected) {
    if (XHJ.G(found))	H(expected);
    if (!Vm.XR(found, expected))	a(expected, found);
  }

  public void a(string expected, string found) {
    fg message = new fg();
    message.N("Expected '");
    message.b(expected);
    message.b("' but found '");
    message.b(found);
    message.b("'.");
    F(message.e());
  }

  public void H(string context) {
    fg message = new fg();
    message.N("Premature end of line/file while parsing ");
    message.b(context);
    F(message.e());
  }

  public void F(string message) {
    fg full = new fg();
    full.N(message);
    full.b(" Line ");
    full.M(line);
    full.b(", Column ");
    full.M(position);
    full.b(".");
    throw XHJ.Z(full.e());
  }
}
}
