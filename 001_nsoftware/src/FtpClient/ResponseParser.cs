/*
 * Reads IMAP response bytes one value at a time: atoms, quoted strings, parenthesized lists and
 * {N} literals. All reads share a cursor, position, which advances toward end; HasMore tells
 * whether anything is left. Other members quote strings for sending, unescape quoted bytes, or
 * search for bytes only within the range up to end.
 */
using System;

namespace FtpClient {
  internal class ResponseParser {
    public const string LineEnd = "\r\n";
    private const char OpenParen = '(';
    private const char CloseParen = ')';
    private const char Space = ' ';
    private const char OpenBrace = '{';
    private const char CloseBrace = '}';
    private const char Quote = '"';
    private const char Backslash = '\\';

    private byte[] data;
    /// <summary>
    /// Index of the next unread byte.
    /// </summary>
    private int position;
    /// <summary>
    /// Exclusive upper bound of the readable range; it is below data.Length when a trailing ")" was
    /// stripped.
    /// </summary>
    private int end;

    internal ResponseParser(byte[] data) 
      : this(data, false)
    { }

    internal ResponseParser(byte[] data, bool stripParentheses) {
      this.data = data;
      end = data.Length;

      // Trims a leading "(" and a trailing ")" independently, without checking that the two match.
      if (stripParentheses && end > 0) {
        if (this.data[0] == '(') {
          position++;
        }
        if (this.data[end - 1] == ')') {
          end--;
        }
      }
    }

    private static string StripParentheses(string value) {
      int start = 0;
      if (start < value.Length && value[start] == '(') {
        start++;
      }
      int stop = value.Length;
      if (stop > start && value[stop - 1] == ')') {
        stop--;
      }
      return StringUtil._q0h(value, start, stop);
    }

    internal byte[] ReadNext() {
      return ReadValue(true);
    }
  
    internal byte[] ReadValue(bool option) {
      if (!HasMore()) {
        return Defaults._fJg;
      }
  
      try {
        int valueEnd;
        int start = position;
        // start is taken before spaces are skipped, so list and atom slices begin at the original
        // cursor.
        byte current = data[position++];

        // Skip any spaces
        while (current == Space) {
          current = data[position++];
        }
        byte[] result;
        if (current == '{') {
          int braceEnd = IndexOf((byte)'}', position);
          int length = ImapClient._dMe(StringUtil._l1D(data, start + 1, braceEnd - start - 1));
          // For "{5}\r\nhello" read from offset 0, braceEnd is 2, the length is 5, position
          // becomes 3+2+5=10, and the result is bytes 5 to 10, "hello".
          position = (braceEnd + 1) + LineEnd.Length + length;
          valueEnd = position;
          if (position < end && data[position] == Space) {
            position++;
          }
          result = Slice(braceEnd + 1 + LineEnd.Length, valueEnd);
        }
        else if (current == '"') {
          ByteCollector collector = new ByteCollector();
          // ReadQuotedInto returns the index of the closing quote, so adding 2 moves past that
          // quote and the byte after it.
          position = ReadQuotedInto(data, position, collector) + 2; // initial and final quotes
          result = collector._ddF();
        }
        else if (current == '(') {
          int depth = 1;
          while (position < end) {
            switch ((char)data[position++]) {
              case '"': {
                  position = IndexOf((byte)'"', position);
                  // A quote preceded by an even number of backslashes is a real closing quote
                  // because the backslashes escape each other; an odd count means the quote itself
                  // is escaped and the search continues.
                  while (data[position - 1] == '\\') {
                    if (data[position - 1] == '\\') {
                      int backslashes = 1;
                      for (; data[position - 1 - backslashes] == '\\'; backslashes++) {
                      }
                      if (backslashes % 2 == 0) {
                        break;
                      }
                      position = IndexOf((byte)'"', position + 1);
                    }
                  }
                  position++;
                  break;
                }
              case '{': {
                  // Skip the literal
                  int closeBrace = IndexOf((byte)'}', position);
                  int literalLength = ImapClient._dMe(StringUtil._l1D(data, position, closeBrace - position));
                  position = (closeBrace + 1 + LineEnd.Length) + literalLength;
                  break;
                }
              case '(':
                depth++;
                break;
              case ')':
                depth--;
                break;
            }
            if (depth == 0) {
              break;
            }
          }
          // For "(A (B) C) D" depth goes 1, 2, 1, 0, the result is "(A (B) C)", and position lands
          // on "D".
          valueEnd = position;
          if (position < end && data[position] == Space) {
            position++;
          }
          result = Slice(start, valueEnd);
        }
        else {
          position = IndexOf((byte)Space, position) + 1;
          // With no space left, IndexOf gives -1, so position becomes end+1 and the atom runs to
          // end.
          if (position == 0) {
            position = end + 1;
          }
          result = Slice(start, position - 1);
        }
        return result;
      }
      catch (Exception) {
        // Any indexing failure ends parsing: the cursor moves to end and later reads return
        // Defaults._fJg.
        position = end;
        return Defaults._fJg;
      }
    }

    internal byte[] ReadQuoted() {
      if (!HasMore()) {
        return Defaults._fJg;
      }

      try {        
        // The last quoted string in the whole range is found by searching backward, and position
        // is ignored; with fewer than two quotes the indexing fails and Defaults._fJg is returned.
        int closing = LastIndexOf((byte)'"');
        int opening = LastIndexOf((byte)'"', closing - 1);

        // Skip escaped quotes.
        for (; opening != 0 && data[opening - 1] == '\\'; opening = LastIndexOf((byte)'"', opening - 1)) {
        }
        return Slice(opening + 1, closing);
      }
      catch (Exception) {
        return Defaults._fJg;
      }
    }

    internal static int ReadQuotedInto(byte[] data, int index, ByteCollector collector) {
      while (index < data.Length) {
        byte current = data[index];
        if (current == '"') {
          break;
        }
        else if (current == '\\' && index < data.Length - 1) {
          index++;
          byte next = data[index];
          switch (next) {
            case (byte)'"':
            case (byte)'\\':
              break;
            default:
              collector._egc(current);
              break;
          }
          current = next;
        }
        collector._egc(current);
        index++;
      }
      // This is the index of the closing quote, or data.Length if the string is unterminated.
      return index;
    }

    internal static string QuoteString(string value, bool skipEnds) {
      FtpLogging.TextBuilder builder = new FtpLogging.TextBuilder();
      for (int i = 0; i < value.Length; i++) {
        char c = value[i];
        if (c == '\\' || c == '"') {
          // With skipEnds, a quote or backslash in the first or last position is dropped entirely,
          // so "\"ab\"" becomes "\"ab\"" rather than being escaped twice.
          if (skipEnds && (i == 0 || i + 1 == value.Length)) {
            continue;
          }
          builder._Fne((char)0x5C);
        }
        builder._Fne(c);
      }
      return '"' + builder._DHf() + '"';
    }

    internal bool HasMore() {
      return position < end;
    }

    private int IndexOf(byte value, int from) {
      for (int i = from; i < end; i++) {
        if (data[i] == value) {
          return i;
        }
      }
      return -1;
    }

    private int LastIndexOf(byte value) {
      return LastIndexOf(value, end - 1);
    }

    private int LastIndexOf(byte value, int from) {
      for (int i = from; i >= 0; i--) {
        if (data[i] == value) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Copies the half-open range from..to; to must not be less than from.
    /// </summary>
    private byte[] Slice(int from, int to) {
      byte[] result = new byte[to - from];
      Array.Copy(data, from, result, 0, to - from);
      return result;
    }
  }
}
