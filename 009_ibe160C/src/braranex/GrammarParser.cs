/*
 * Reads a grammar file and the records file it imports, both written as bracketed token lists. The
 * grammar file's name supplies the standard, doc type and version. The parser then scans to a
 * "from" import whose name passes the "records" check, parses that file into a table of
 * GrammarRecord keyed by name, then finds "structure = [" and builds the nested GrammarSpan tree.
 * Every parse method reads through a GrammarTokenizer, whose Expect and CheckNotEmpty throw on any
 * mismatch, so malformed input stops the whole parse. Each tokenizer opened here is closed in a
 * finally block.
 */
using System;
using System.IO;
using System.Collections;

namespace braranex {

internal sealed class GrammarParser : Lz {
  internal static AJ X12FileNamePattern = new AJ("(\\d{3,3})(\\d{5,5})\\d\\.py");
  internal static AJ EdifactFileNamePattern = new AJ("(\\w{6,6})([a-zA-Z0-9]{4,4})\\w\\w\\.py");

  /// <summary>
  /// The null check in finally covers a failure while constructing the tokenizer, when there is
  /// nothing to close.
  /// </summary>
  public static GrammarFile ParseGrammarFile(string path) {
    gJ file = new gJ(path);
    GrammarTokenizer tokenizer = null;
    try {
      tokenizer = new GrammarTokenizer(new xf(file));
      return ParseGrammar(tokenizer, file);
    } catch (IOException ex) {
      throw new Mz(ex);
    } finally {
      if(tokenizer != null) tokenizer.Close();
    }
  }

 /**
  * Returns null at end of file.
  */
  protected internal static GrammarElement ParseElement(GrammarTokenizer tokenizer) {
    // A leading "[" is optional, so an element whose bracket the caller already consumed still
    // parses; a "]" in its place ends the enclosing list.
    if(tokenizer.IsEndOfFile()) return null;

    dk token = new dk();

    tokenizer.ReadToken(token);

    if(tokenizer.TokenEquals(token.h(), "[")) {
      tokenizer.ReadToken(token);
    }
    else if(tokenizer.TokenEquals(token.h(), "]")) {
      return null;
    }

    tokenizer.CheckNotEmpty(token.h(), "element name");
    GrammarElement element = new GrammarElement();

    element.SetName(token.h());
    tokenizer.ReadToken(token);

    tokenizer.Expect(token.h(), ",");
    tokenizer.ReadRequiredToken("element usage", token);
    // Only the first character of the usage token is kept.
    element.SetUsage(token.eM(0));

    tokenizer.ReadToken(token);

    tokenizer.Expect(token.h(), ",");
    tokenizer.ReadRequiredToken("element max length, '(' or '['", token);

    // The third field chooses the form: "[" starts sub-elements with no lengths or data type, "("
    // gives min and max, and any other token is the max length with min left at 1.
    if(tokenizer.TokenEquals(token.h(), "[")) {
      ParseSubElements(element, tokenizer);

      tokenizer.ReadToken(token);

      // This "]" closes the composite element itself, after ParseSubElements has consumed the
      // sub-list's closing bracket.
      tokenizer.Expect(token.h(), "]");

      return element;
    }
    else if(tokenizer.TokenEquals(token.h(), "(")) {
      tokenizer.ReadRequiredToken("element min length", token);
      element.SetMinLength(OUy.k(token.h()));

      tokenizer.ReadToken(token);

      tokenizer.Expect(token.h(), ",");
      tokenizer.ReadRequiredToken("element max length", token);
      element.SetMaxLength(OUy.k(token.h()));

      tokenizer.ReadToken(token);

      tokenizer.Expect(token.h(), ")");
    }
    else {
      // Example: "[ 'X' , 'M' , ( 2 , 30 ) , 'AN' ]" gives lengths 2..30 and type AN, while a bare
      // 30 in that place gives 1..30.
      element.SetMaxLength(OUy.k(token.h()));
    }

    tokenizer.ReadToken(token);

    tokenizer.Expect(token.h(), ",");
    tokenizer.ReadToken(token);
    tokenizer.CheckNotEmpty(token.h(), "element data type");
    element.SetDataType(token.h());

    tokenizer.ReadToken(token);

    tokenizer.Expect(token.h(), "]");

    return element;
  }

  /// <summary>
  /// Sub-elements are separated by ",", and a "]" after any of them, or in place of an element,
  /// ends the list.
  /// </summary>
  private static void ParseSubElements(GrammarElement parent, GrammarTokenizer tokenizer) {
    dk token = new dk();
    for(;;) {
      GrammarElement child = ParseElement(tokenizer);
      if(child == null) break;

      parent.AddChild(child);

      tokenizer.ReadToken(token);
      if(tokenizer.TokenEquals(token.h(), "]")) {
        break;
      }

      tokenizer.Expect(token.h(), ",");
    }
  }

  public static Hashtable ParseRecordsFile(gJ file) {
    GrammarTokenizer tokenizer = new GrammarTokenizer(new xf(file));
    try {
      return ParseRecordDefs(tokenizer);
    }
    finally {
      tokenizer.Close();
    }
  }

  /// <summary>
  /// Tokens are skipped until "recorddefs", and CheckNotEmpty throws if input ends first; then "="
  /// and "{" must follow.
  /// </summary>
  public static Hashtable ParseRecordDefs(GrammarTokenizer tokenizer) {
    Hashtable records = new Hashtable();
    dk token = new dk();

    for(;;) {
      tokenizer.ReadToken(token);
      tokenizer.CheckNotEmpty(token.h(), "recorddefs");

      if(tokenizer.TokenEquals(token.h(), "recorddefs")) break;
    }

    tokenizer.ReadToken(token);
    tokenizer.Expect(token.h(), "=");
    tokenizer.ReadToken(token);
    tokenizer.Expect(token.h(), "{");

    for(;;) {
      GrammarRecord record = ParseRecord(tokenizer);

      if(record == null) break;

      At.Y(records, record.GetName(), record);

      // Records are separated by "," and the table is complete at "}".
      tokenizer.ReadRequiredToken(", or }", token);
      if(tokenizer.TokenEquals(token.h(), "}")) break;

      tokenizer.Expect(token.h(), ",");
    }
    return records;
  }

  public static GrammarRecord ParseRecord(GrammarTokenizer tokenizer) {
    if(tokenizer.IsEndOfFile()) return null;

    dk token = new dk();

    tokenizer.ReadToken(token);

    // End of input, a token CheckNotEmpty would reject, or "}" all mean there are no further
    // records.
    if(OUy.d(token.h()) || tokenizer.TokenEquals(token.h(), "}")) {
      return null;
    }

    dk name = new dk();
    name.d(token.h());

    tokenizer.ReadToken(token);
    tokenizer.Expect(token.h(), ":");

    GrammarRecord record = new GrammarRecord(name.h());

    // The token after the colon is passed over unchecked and the next must be "[", which
    // ParseElement then treats as the first element's own opening bracket.
    tokenizer.ReadToken(token);
    tokenizer.ReadToken(token);
    tokenizer.Expect(token.h(), "[");

    for(;;) {
      GrammarElement element = ParseElement(tokenizer);
      if(element == null) break;

      record.AddElement(element);

      tokenizer.ReadRequiredToken(", or ]", token);
      if(tokenizer.TokenEquals(token.h(), "]")) break;

      tokenizer.Expect(token.h(), ",");
    }
    return record;
  }

  /// <summary>
  /// Parses one span's field list; the "{" is optional and a "]" in its place returns null, which
  /// ends the caller's level list.
  /// </summary>
  public static GrammarSpan ParseStructure(GrammarTokenizer tokenizer) {
    if(tokenizer.IsEndOfFile()) return null;

    dk token = new dk();
    tokenizer.ReadToken(token);

    if(tokenizer.TokenEquals(token.h(), "{")) {
      tokenizer.ReadToken(token);
    }
    else if(tokenizer.TokenEquals(token.h(), "]")) {
      return null;
    }

    GrammarSpan span = new GrammarSpan();
    dk field = new dk();
    for(;;) {
      field.d(token.h());
      tokenizer.ReadToken(token);
      tokenizer.Expect(token.h(), ":");

      // Only ID, MIN, MAX and LEVEL are used; any other field has exactly one value token read and
      // dropped, and MIN or MAX left unset keep their default of 0.
      if(field.t("ID")) {
        tokenizer.ReadRequiredToken("segment tag", token);
        span.SetTag(token.h());
      }
      else if(field.t("MIN")) {
        tokenizer.ReadRequiredToken("min occurs", token);
        span.SetMinOccurs(OUy.k(token.h()));
      }
      else if(field.t("MAX")) {
        tokenizer.ReadRequiredToken("max occurs", token);
        span.SetMaxOccurs(OUy.k(token.h()));
      }
      else if(field.t("LEVEL")) {
        ParseLevel(tokenizer, span);
      }
      else {
        tokenizer.ReadRequiredToken("field value", token);
      }

      tokenizer.ReadToken(token);
      if(tokenizer.TokenEquals(token.h(), "}")) break;

      tokenizer.Expect(token.h(), ",");
      tokenizer.ReadRequiredToken("field name", token);
    }
    return span;
  }

  /// <summary>
  /// Child spans follow "[", and any token other than "]" after a child moves on to the next child.
  /// </summary>
  private static void ParseLevel(GrammarTokenizer tokenizer, GrammarSpan parent) {
    dk token = new dk();

    tokenizer.ReadToken(token);
    tokenizer.Expect(token.h(), "[");

    for(;;) {
      GrammarSpan child = ParseStructure(tokenizer);
      if(child == null) break;

      parent.AddChild(child);

      tokenizer.ReadRequiredToken(", or ]", token);
      if(tokenizer.TokenEquals(token.h(), "]")) break;
    }
    return;
  }

  private static GrammarFile ParseGrammar(GrammarTokenizer tokenizer, gJ file) {
    dk token = new dk();

    GrammarFile grammar = new GrammarFile();

    ReadFileName(grammar, file.I());

    // End of input inside this scan already throws from ReadRequiredToken, so the loop ends only
    // through the break or that exception.
    bool imported = false;
    for(;;) {
      tokenizer.ReadRequiredToken("records file name", token);
      if(tokenizer.TokenEquals("from", token.h())) {
        tokenizer.ReadRequiredToken("import file name", token);
        if(token.S("records")) {
          // The records file is opened from the grammar file's L() value and the import name with
          // ".py" appended.
          gJ recordsFile = new gJ(file.L(), token.h() + ".py");
          grammar.SetRecords(ParseRecordsFile(recordsFile));
          imported = true;
          break;
        }
      }
    }

    if(!imported) throw OUy.R("Could not locate import statement for records file.");

    for(;;) {
      tokenizer.ReadToken(token);
      tokenizer.CheckNotEmpty(token.h(), "structure");
      if(tokenizer.TokenEquals(token.h(), "structure")) break;
    }

    tokenizer.ReadToken(token);
    tokenizer.Expect(token.h(), "=");
    tokenizer.ReadToken(token);
    tokenizer.Expect(token.h(), "[");

    grammar.SetStructure(ParseStructure(tokenizer));

    tokenizer.ReadToken(token);
    // A single trailing comma after the root span is accepted before the closing "]".
    if(token.R(",")) {
      tokenizer.ReadToken(token);
    }

    tokenizer.Expect(token.h(), "]");

    return grammar;
  }

  /// <summary>
  /// Example: "850004010.py" fits the first pattern, giving standard 0, doc type "850" and version
  /// "00401". A name that fits neither pattern leaves standard at its default 0.
  /// </summary>
  private static void ReadFileName(GrammarFile grammar, string fileName) {
    AE match;
    // Each static pattern object is used under its own lock, so concurrent parses take turns on
    // it.
    lock(X12FileNamePattern) {
      match = X12FileNamePattern.M(fileName);
      if(match.mK()) {
        grammar.SetStandard(0);
        grammar.SetDocType(match.g(1).ToUpper());
        grammar.SetVersion(match.g(2).ToUpper());
        return;
      }
    }
    lock(EdifactFileNamePattern) {
      match = EdifactFileNamePattern.M(fileName);
      if(match.mK()) {
        grammar.SetStandard(1);
        grammar.SetDocType(match.g(1).ToUpper());
        grammar.SetVersion(match.g(2).ToUpper());
      }
    }
  }
}
}
