using System;

namespace FtpClient {
  /*
   * HeaderParser2 Class
   * 
   * Purpose:
   *   Provides functionality for manipulation of RFC 822/2822 compliant header fields.
   * 
   */
  sealed class HeaderParser2 {
    /*
     * method IsWhiteSpace()
     * 
     * Purpose:
     *   Determines if a character is a space or tab.
     */
    private static bool IsWhiteSpace(char ch) {
      return ch == ' ' || ch == '\t';
    }

    /*
     * Instance variable(s).
     */
    // raw header text
    private string hstr = "";
    // our actual internal list holding our headers
    private DirEntryList2 headers = new DirEntryList2();

    /*
     * Constructor(s).
     */
    internal HeaderParser2() {
    }

    internal HeaderParser2(string headerString) {
      SetText(headerString);
      Parse();
    }

    public void SetText(string val) {
      hstr = val;
    }

    public int GetCount() {
      return headers.Count;
    }

    public string GetName(int i) {
      return ((TokenBuilder)headers[i]).GetKey();
    }

    public string GetValue(int i) {
      return ((TokenBuilder)headers[i]).GetText();
    }

    public void Parse() {
      ParseInto(headers, hstr);
    }

    internal static string ExtractName(string hdr) {
      // A line starting with a space or tab is a continuation line and has no name. A line with no
      // colon is taken whole as the name.
      if (hdr == null || hdr.Length == 0 || IsWhiteSpace(hdr[0])) {
        return "";
      }
      int pos = hdr.IndexOf(':');
      if (pos == -1) {
        pos = hdr.Length;
      }
      return ByteArrayHelper.Mid(hdr, 0, pos);
    }

    internal static string ExtractValue(string hdr) {
      if (hdr == null || hdr.Length == 0 || IsWhiteSpace(hdr[0])) {
        // Continuation and empty lines yield everything from index 0.
        return ByteArrayHelper.RetrieveRight(hdr, 0);
      }
      // ": " is tried before a bare ':'. For example, "A: b" yields "b" and "A:b" yields "b".
      int pos = hdr.IndexOf(": ", StringComparison.Ordinal);
      if (pos != -1) {
        return ByteArrayHelper.RetrieveRight(hdr, pos + 2);
      }
      pos = hdr.IndexOf(':');
      if (pos == -1) return ""; else return ByteArrayHelper.RetrieveRight(hdr, pos + 1);
    }

    public static void ParseInto(DirEntryList2 collection, string rawHeaderString) {
      ParseHeaders(collection, rawHeaderString, null);
    }

    public static void ParseHeaders(DirEntryList2 collection, string rawHeaderString, string[] err) {
      // The collection is always cleared first, so a null or empty input leaves it empty.
      collection.Clear();
      if (rawHeaderString == null || rawHeaderString.Length == 0) {
        return;
      }
      int pos = 0;
      while (pos < rawHeaderString.Length) {
        string outContents = "";
        // This gathers one logical header. A CRLF followed by a space or tab continues it and
        // keeps the CRLF inside outContents.
        for (; pos < rawHeaderString.Length; outContents += "\r\n") {
          int end = rawHeaderString.IndexOf("\r\n", pos, StringComparison.Ordinal);
          if (end == -1) {
            int start = pos;
            pos = rawHeaderString.Length;
            outContents += ByteArrayHelper.RetrieveRight(rawHeaderString, start);
            break;
          }
          outContents += ByteArrayHelper.Mid(rawHeaderString, pos, end);
          pos = end + 2;
          if (pos == rawHeaderString.Length || !IsWhiteSpace(rawHeaderString[pos])) {
            break;
          }
        }
        // Blank lines, such as the empty line that ends a header block, are skipped.
        if (outContents.Length == 0) {
          continue;
        }
        int ch = 0;
        bool inQuote = false;
        for (; ch < outContents.Length; ch++) {
          char c2 = outContents[ch];
          // A colon inside double quotes does not end the name. For example, "\"a:b\": c" gives
          // the name "\"a:b\"".
          if (c2 == '"') inQuote = !inQuote;
          if (c2 == ':' && !inQuote) {
            break;
          }
        }
        if (ch >= outContents.Length) {
          // A line with no colon is reported only through err[0], and parsing goes on with the
          // next header.
          if (err != null) err[0] = "Invalid header line '" + outContents + "'.";
          continue;
        }
        string headerName = ByteArrayHelper.Mid(outContents, 0, ch++);
        headerName = headerName.Trim();
        // trim whitespace
        while (ch < outContents.Length && IsWhiteSpace(outContents[ch])) {
          ch++;
        }
        string headerValue = ByteArrayHelper.RetrieveRight(outContents, ch);
        headerValue = headerValue.Trim();
        // An empty name, as in ": x", appends the value to the previous header when there is one.
        if (headerName.Length == 0 && collection.Count > 0) {
          ((TokenBuilder) CollectionHelper.Last(collection)).AppendToken(headerValue);
        }
        else {
          collection.Add(new TokenBuilder(headerName, headerValue));
        }
      }
    }

    public static string Serialize(DirEntryList2 headers) {
      string retVal = "";

      // loop through headers in list
      for (int i = 0; i < headers.Count; i++) {
        // get header
        TokenBuilder aHeader = (TokenBuilder)headers[i];

        // build header from name value
        // not all headers will have names
        if (aHeader.GetKey().Length > 0) {
          retVal += aHeader.GetKey() + ":";
        }
        // Nameless entries are written as a leading space, which makes them continuation lines
        // again.
        retVal += " " + aHeader.GetText() + "\r\n";
      }

      return retVal;
    }

    public static bool ContainsHeader(DirEntryList2 array, string name) {
      // go through list to find matching name
      for (int i = 0; i < array.Count; i++) {
        TokenBuilder aHeader = (TokenBuilder)array[i];
        if (aHeader.MatchesKey(name)) {
          return true;
        }
      }

      return false;
    }

    public static TokenBuilder FindHeader(DirEntryList2 array, string name) {
      // list might not be initiated
      if (array == null) {
        return null;
      }

      // go through list to find matching name
      for (int i = 0; i < array.Count; i++) {
        TokenBuilder aHeader = (TokenBuilder)array[i];
        if (aHeader.MatchesKey(name)) {
          return aHeader;
        }
      }

      return null;
    }

    /*
     * method Unfold()
     * 
     * Purpose:
     *   Joins continuation lines onto the line they continue.
     */
    public static string Unfold(string hstr) {
      // will store parsed headers
      string retVal = "";
      int start = 0;
      // CRLF is dropped before a continuation line and kept otherwise. For example, "A: b\r\n c"
      // becomes "A: b c".
      while(start < hstr.Length) {
        // get next line
        int end = hstr.IndexOf("\r\n", start, StringComparison.Ordinal);
        // we can't find end of line, use end of string instead
        if(end < 0) {
          retVal += ByteArrayHelper.RetrieveRight(hstr, start);
          start = hstr.Length;
        }
        // found end of line
        else {
          // store line
          retVal += ByteArrayHelper.Mid(hstr, start, end);
          // move to next line
          start = end + 2;
          // the next line isn't a continuation line, so add separator
          if(start < hstr.Length && !IsWhiteSpace(hstr[start])) {
            retVal += "\r\n";
          }
        }
      }

      // return the processed headers
      return retVal;
    }
  }
}
