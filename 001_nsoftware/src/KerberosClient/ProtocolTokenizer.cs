/*
 * Splits a byte buffer of protocol text into successive values, one per ReadValue call: bare
 * atoms, quoted strings with backslash escapes, {n} literals followed by a line break and n bytes,
 * and nested parenthesized lists. A cursor moves forward through data up to end, and the
 * constructor can pull both in to drop a leading '(' and a trailing ')'. Any exception while
 * reading leaves the tokenizer exhausted instead of throwing. The static helpers copy a quoted
 * string with its escapes removed and build a quoted, escaped string.
 */
using System;
using System.Text;
using IPWorks.KeyChecks;

namespace KerberosClient {
  class ProtocolTokenizer {

    /// <summary>
    /// Only its length, 2, is used: it skips the line break that follows a literal's {n}.
    /// </summary>
    public const String NewLine = "\r\n";

    private byte[] data;
    /// <summary>
    /// position is the next byte to read and end is the exclusive limit; HasMore and IndexOf both
    /// stop at end.
    /// </summary>
    private int position;
    private int end;

    internal ProtocolTokenizer(byte[] data) :
      this(data, false) {
    }

    internal ProtocolTokenizer(byte[] data, bool stripParentheses) {
      this.data = data;
      end = data.Length;

      // Each side is checked on its own, so "(a b)" gives position 1 and end 4 and reads see "a
      // b". The end > 0 guard keeps data[-1] from being read on an empty array.
      if (stripParentheses && end > 0) {
        if (this.data[0] == '(')
          position++;
        if (this.data[end - 1] == ')')
          end--;
      }
    }

    internal byte[] ReadNextValue() {
      return ReadValue(true);
    }

    internal byte[] ReadValue(bool option) {
      if (!HasMore())
        return PlatformInfo._XJD;

      try {
        int valueEnd;
        int start = position;
        // start is taken before any leading spaces are skipped, so list and atom results include
        // those spaces.
        byte current = data[position++];
                
        // If the spaces run off the array, the index error lands in the catch.
        while (current == ' ') {
          current = data[position++];
        }

        byte[] result;
        // For "{3}\r\nabc rest": closeBrace is 2, the digits between 1 and 2 parse as 3, and
        // position becomes 2+1+2+3 = 8. The space there is skipped, and the result is bytes 5 to
        // 8, "abc".
        if (current == '{') { // IMAP literal: {length} followed by a line break and the data
          int closeBrace = IndexOf((byte)'}', position);
          int length = ImapSession.ParseIntSafe(TextUtil._j8f(data, start + 1, closeBrace - start - 1));
          position = closeBrace + 1 + NewLine.Length + length; // skip the line break after the length
          valueEnd = position;
          if (position < end && data[position] == ' ')
            position++;
          result = Slice(closeBrace + 1 + NewLine.Length, valueEnd);
        } else if (current == '"') { // quoted, read until the closing quote
          ByteBuffer buffer = new ByteBuffer();
          // CopyQuotedString stops on the closing quote, and +2 steps past it and the separator
          // after it. For "a b" c the quote is at 4, so reading resumes at 6 on c. The result
          // holds the unescaped content without its quotes.
          position = CopyQuotedString(data, position, buffer) + 2;
          result = buffer.ToArray();
        } else if (current == '(') {
          // depth counts open parentheses, and the loop ends on the byte after the ')' that brings
          // it to 0. Quoted strings and literals are skipped whole, so parentheses inside them are
          // not counted.
          int depth = 1;
          while (position < end) {
            switch ((char)data[position++]) {
              // Quoted string inside a list, i.e.
              // BODY[HEADER.FIELDS ("DATE" "FROM" "SUBJECT")]
              case '"':
                position = IndexOf((byte)'"', position);
                // Account for escaped " quote inside of quoted string
                while (data[position - 1] == '\\') {
                  if (data[position - 1] == '\\') {
                    int escapes = 1; // Count the number of \ escapes
                    while (data[position - 1 - escapes] == '\\')
                      escapes++;

                    // An even count means the backslashes escape each other, not the quote
                    if (escapes % 2 == 0)
                      break;

                    // With an odd count the quote is escaped and the search moves to the next
                    // quote, so in "a\"b" the quote after the single backslash is passed over.
                    position = IndexOf((byte)'"', position + 1);
                  }
                }
                // Steps past the closing quote.
                position++;
                break;
              // Literal inside a list, i.e.
              // BODY[HEADER.FIELDS ({12}\r\nDATE FROM SUBJECT)]
              case '{':
                int closeBrace = IndexOf((byte)'}', position);
                // Unlike the top-level case, the digits run from the current position, just after
                // '{', up to the brace.
                int length = ImapSession.ParseIntSafe(TextUtil._j8f(data, position, closeBrace - position));
                position = closeBrace + 1 + NewLine.Length + length;
                break;
              case '(':
                depth++;
                break;
              case ')':
                depth--;
                break;
            }
            if (depth == 0)
                break;
          }
          valueEnd = position;
          if (position < end && data[position] == ' ')
            position++;
          // The list comes back with its own parentheses, so "(A (B)) C" yields "(A (B))" and
          // leaves position on C.
          result = Slice(start, valueEnd);
        } else {
          // A space ends the atom. With none left, IndexOf gives -1, so position becomes 0 and is
          // then set to end + 1. The slice runs to end, and HasMore turns false.
          position = IndexOf((byte)' ', position) + 1;
          if (position == 0)
            position = end + 1;
          result = Slice(start, position - 1);
        }

        return result;
      } catch (Exception) {
        // Moving position to end makes HasMore false, so callers stop reading after a malformed
        // value.
        position = end;
        return PlatformInfo._XJD;
      }
    }

    /// <summary>
    /// Scans back from end for the last two unescaped quotes and returns the bytes between them,
    /// with escapes left as they are. It neither reads nor moves position.
    /// </summary>
    internal byte[] ReadLastQuoted() {
      if (!HasMore())
        return PlatformInfo._XJD;

      try {
        int closeQuote = LastIndexOf((byte)'"');
        int openQuote = LastIndexOfFrom((byte)'"', closeQuote - 1);
        // openQuote != 0 keeps data[-1] from being read. For x "a\"b" the escaped quote is passed
        // over and a\"b is returned. With fewer than two quotes an index goes negative, and the
        // catch returns _XJD.
        while (openQuote != 0 && data[openQuote - 1] == '\\') // Account for escaped inner quotes
          openQuote = LastIndexOfFrom((byte)'"', openQuote - 1);
        byte[] result = Slice(openQuote + 1, closeQuote);
        return result;
      } catch (Exception) {
        return PlatformInfo._XJD;
      }
    }

    // Returns the index of the closing quote
    internal static int CopyQuotedString(byte[] source, int index, ByteBuffer target) {
      // Copies from index up to the first unescaped quote: \" becomes a quote, \\ becomes one
      // backslash, and any other backslash pair is kept as both bytes. With no closing quote it
      // returns source.Length; it is bounded by the array, not by the tokenizer's end.
      while (index < source.Length) {
        byte current = source[index];
        if (current == '"')
          break;

        // Handle \" and \\ escapes
        if (current == '\\' && index < source.Length - 1) {
          index++;
          byte next = source[index];
          if (next != '"' && next != '\\')
            target.AppendByte(current);
          current = next;
        }

        target.AppendByte(current);
        index++;
      }

      return index;
    }

    // Wraps a string in quotes, escaping the quote and escape chars inside it.
    internal static String QuoteString(String value, bool stripOuterQuotes) {
      // Puts a backslash before each quote and backslash. With stripOuterQuotes, such a character
      // at index 0 or at the last index is dropped whether or not it has a partner, so a value
      // that ends in a lone quote loses it.
      StringBuilder builder = new StringBuilder();

      for (int i = 0; i < value.Length; i++) {
        char current = value[i];
        if (current == '\\' || current == '"') {

          // A value that is already quoted, i.e. ("INBOX"), should only produce "\"INBOX\""
          // NOT "\"\"INBOX\"\"" or "\\"INBOX\\""
          if (stripOuterQuotes && (i == 0 || i + 1 == value.Length)) {
            continue;
          }
          else {
            builder.Append('\\');
          }
        }

        builder.Append(current);
      }
      return "\"" + builder.ToString() + "\"";
    }

    internal bool HasMore() {
      return position < end;
    }

    /// <summary>
    /// Stops at end, so a trailing ')' removed by the constructor is never found; -1 means not
    /// found.
    /// </summary>
    private int IndexOf(byte value, int startIndex) {
      for (int i = startIndex; i < end; i++) {
        if (data[i] == value)
          return i;
      }
      return -1;
    }

    private int LastIndexOf(byte value) {
      return LastIndexOfFrom(value, end - 1);
    }

    /// <summary>
    /// Runs down to index 0, not to position, so it can match bytes already consumed.
    /// </summary>
    private int LastIndexOfFrom(byte value, int startIndex) {
      for (int i = startIndex; i >= 0; i--) {
        if (data[i] == value)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Copies the half-open range [from, to). A negative length throws, which ReadValue and
    /// ReadLastQuoted catch.
    /// </summary>
    private byte[] Slice(int from, int to) {
      byte[] result = new byte[to - from];
      // direct copy
      ArrayHelper._R3B(data, from, result, 0, to - from);
      return result;
    }
  }
}
