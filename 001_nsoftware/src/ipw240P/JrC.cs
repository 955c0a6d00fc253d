/*
 * Parses raw header text into a list of JMd name/value entries and writes such a list back as
 * text. An instance keeps the raw text and its own list: the string constructor stores the text
 * with D(string) and parses it with D(), and l, y and k read the count, names and values. The
 * static l does all the parsing; the other static methods work on single lines, given lists or
 * folded text.
 */
using System;

using ipw240p;

namespace ipw240p {
internal sealed class JrC {
  internal JrC() {}
  internal JrC(string data) {
    D(data);
    D();
  }

  private string rawHeaders = "";
  private dqi headers = new dqi();

  public void D(string data) {
    rawHeaders = data;
  }

  private static bool isWhitespace(char c) {
    return c == ' ' || c == '\x0009';
  }

  public int l() {
    return headers.Count;
  }

  public string y(int index) {
    return ((JMd) headers[index]).r();
  }

  public string k(int index) {
    return ((JMd) headers[index]).D();
  }

  public void D() {
    s(headers, rawHeaders);
  }

  /// <summary>
  /// Returns the part before the first colon, or the whole line when there is no colon; an empty
  /// line or a line starting with space or tab gives empty.
  /// </summary>
  internal static string x(string line) {
    if(line == null || line.Length == 0 || isWhitespace(line[0])) {
      return "";
    }

    int colon = line.IndexOf(':');
    if(colon == -1) {
      colon = line.Length;
    }

    return dqp.s(line, 0, colon);
  }

  internal static string M(string line) {
    if(line == null || line.Length == 0 || isWhitespace(line[0])) {
      return dqp.qL(line,0);
    }
    else {
      // A colon followed by a space is preferred and both characters are skipped; otherwise only
      // the first bare colon is skipped, and a line with no colon yields empty.
      int i = line.IndexOf(": ", System.StringComparison.Ordinal);
      if(i != -1) {
        return dqp.qL(line, i + 2);
      }
      i = line.IndexOf(':');
      if (i == -1) return "";
      return dqp.qL(line,i + 1);
    }
  }

  public static void s(dqi list, string text) {
    l(list, text, null);
  }

  /* Parse headers and sets up a Header collection, adding to the given list */
  public static void l(dqi list, string text, string[] error) {
    list.Clear();

    if (text == null || text.Length == 0)
      return;

    int pos = 0, idx;
    bool inQuotes;
    string name, value;

    while (pos < text.Length) {
      string val = "";
      // Builds one logical header by joining physical lines with CRLF while the next line starts
      // with space or tab, e.g. lines "A: 1", " 2", "B:3" give header A with value 1, CRLF, " 2"
      // and then header B with value 3.
      while (pos < text.Length) {
        // find end of line
        int end = text.IndexOf("\r\n", pos, System.StringComparison.Ordinal);
        if (end == -1) {
          int beg = pos;
          pos = text.Length;
          val += dqp.qL(text, beg);
          break;
        }
        else {
          val += dqp.s(text, pos, end);
          pos = end + 2;
          if (pos == text.Length || !isWhitespace(text[pos]))
            // end of header
            break;
        }
        val += "\r\n";
      }
      if (val.Length == 0)
        continue;

      idx = 0;
      inQuotes = false;

      // The split is at the first colon outside double quotes, so a quoted name may hold colons.
      for (; idx < val.Length; idx++) {
        char c = val[idx];
        if (c == '"')
          inQuotes = !inQuotes;
        if (c == ':' && !inQuotes) {
          break;
        }
      }

      if (idx == val.Length) {
        // no ':'
        if(error != null) error[0] = "Invalid header line '" + val + "'.";
        continue;
      }

      name = dqp.s(val, 0, idx++);
      name = name.Trim();
      while(idx < val.Length && isWhitespace(val[idx])) ++idx;
      value = dqp.qL(val, idx);
      value = value.Trim();

      // An empty name attaches the value to the header that was added last, when there is one.
      if(name.Length == 0 && list.Count > 0) {
        ((JMd) dqf.k(list)).I(value); // append continuation line to last appended header
        continue;
      }

      list.Add(new JMd(name, value));
    }
  }

  public static string A(dqi list) {
    string result = "";

    // Host and x give "Host: x" plus CRLF; an entry with an empty name is written as a line
    // starting with a space, which l reads back as a continuation.
    for (int i = 0; i < list.Count; i++) {
      JMd header = (JMd) list[i];
      if(header.r().Length > 0) {
        result += header.r() + ":";
      }
      result += " " + header.D() + "\r\n";
    }
    return result;
  }

  public static bool x(dqi list, string name) {
    for (int i = 0; i < list.Count; i++) {
      JMd header = (JMd) list[i];
      if(header.M(name)) return true;
    }
    return false;
  }

  public static JMd B(dqi list, string name) {
    if (list == null) return null;

    for (int i = 0; i < list.Count; i++) {
      JMd header = (JMd) list[i];
      if(header.M(name)) return header;
    }
    return null;
  }

  public static string t(string text) {
    string result = "";
    int pos = 0;
    // Drops each CRLF followed by space or tab, keeping the whitespace, and any trailing CRLF:
    // "a", " b", "c" become "a b", CRLF, "c".
    while(pos < text.Length) {
      int end = text.IndexOf("\r\n", pos, System.StringComparison.Ordinal);
      if(end < 0) {
        result += dqp.qL(text, pos);
        pos = text.Length;
      }
      else {
        result += dqp.s(text, pos, end);
        pos = end + 2;
        // keep line breaks that do not precede a continuation line
        if(pos < text.Length && !isWhitespace(text[pos])) result += "\r\n";
      }
    }

    return result;
  }
}

} // end namespace
