/*
 * Splits a byte buffer into tokens, one per Read call, moving a shared read position forward. A
 * token is a bare word ending at a space, a double-quoted string with backslash escapes, a
 * brace-enclosed length followed by CRLF and that many raw bytes, or a parenthesized group that
 * may nest and contain the other forms. The parenthesized constructor trims one outer pair of
 * parentheses so that the group's members read as separate tokens.
 */
using System;

namespace FtpClient {
  internal sealed class TokenReader {
    private byte[] data;
    /// <summary>
    /// Exclusive read limit, one less than the buffer length when a trailing ')' was trimmed.
    /// </summary>
    private int end;
    internal TokenReader(byte[] buffer)
      : this(buffer, false) {
    }
    /// <summary>
    /// Index of the next unread byte; HasMore compares it with end.
    /// </summary>
    private int position = 0;
    internal TokenReader(byte[] buffer, bool parenthesized) {
      data = buffer;
      end = buffer.Length;
      // For example, "(a b)" gives position 1 and end 4, so reads see only "a b".
      if (parenthesized) {
        if (end > 0) {
          if (data[0] == (byte)'(') {
            position++;
          }
          if (data[end - 1] == (byte)')') {
            end--;
          }
        }
      }
    }
    internal byte[] Read() {
      return this.ReadValue(true);
    }
    internal byte[] ReadValue(bool option) {
      if (!this.HasMore())
        return ILicenseGate.D;
      try {
        int valueEnd;
        int start = position;
        byte current = data[position++];
        while (current == (byte)' ')
          current = data[position++];
        byte[] result;
        if (current == (byte)'{') {
          int close = IndexOf((byte)'}', position);
          int length = ComponentCore.Dg(ByteSlicer.cm(data, start + 1, close - start - 1));
          // The literal's bytes follow "}\r\n". For "{3}\r\nabc x", close is 2 and the length is
          // 3, so the value spans bytes 5 to 8 ("abc") and position moves to 8, then past the
          // space.
          position = close + 1 + "\r\n".Length + length;
          valueEnd = position;
          if (position < end && data[position] == (byte)' ') {
            position++;
          }
          result = Slice(close + 1 + "\r\n".Length, valueEnd);
        } else if (current == (byte)'\"')
        {
          ByteBuffer buffer = new ByteBuffer();
          // UnescapeInto returns the index of the closing quote; adding 2 skips that quote and the
          // separating space.
          position = TokenReader.UnescapeInto(data, position, buffer) + 2;
          result = buffer.T();
        } else if (current == (byte)'(') {
          int depth = 1;
          while (position < end) {
            switch ((char)data[position++]) {
              case '\"': {
                position = IndexOf((byte)'\"', position);
                // A quote preceded by an odd number of backslashes is escaped, so the search moves
                // on to the next quote. An even number means the backslashes escape each other and
                // the quote ends the string.
                while (data[position - 1] == (byte)'\\') {
                  if (data[position - 1] == (byte)'\\') {
                    int backslashes = 1;
                    while (data[position - 1 - backslashes] == (byte)'\\') {
                      backslashes++;
                    }
                    if (backslashes % 2 == 0) {
                      break;
                    }
                    position = IndexOf((byte)'\"', position + 1);
                  }
                }
                position++;
              } break;
              case '{': {
                int close = IndexOf((byte)'}', position);
                int length = ComponentCore.Dg(ByteSlicer.cm(data, position, close - position));
                position = close + 1 + "\r\n".Length + length;
              } break;
              case '(':
                depth++;
                break;
              case ')':
                depth--;
                break;
            }
            // Depth reaches 0 once the matching ')' is consumed; the returned slice keeps both
            // parentheses.
            if (depth == 0) {
              break;
            }
          }
          valueEnd = position;
          if (position < end && data[position] == (byte)' ') {
            position++;
          }
          result = Slice(start, valueEnd);
        } else {
          position = IndexOf((byte)' ', position) + 1;
          // With no space left, IndexOf gave -1, so position becomes end + 1 and the slice ends at
          // end. For "abc", that is Slice(0, 3).
          if (position == 0) {
            position = end + 1;
          }
          result = Slice(start, position - 1);
        }
        return result;
      } catch (Exception) {
        position = end;
        return ILicenseGate.D;
      }
    }
    internal byte[] ReadLastString() {
      if (!this.HasMore())
        return ILicenseGate.D;
      try {
        // Scans backward from end, skipping opening quotes preceded by a backslash, and returns
        // the raw contents without unescaping.
        int closing = LastIndexOf((byte)'\"');
        int opening = LastIndexOf((byte)'\"', closing - 1);
        for (; opening != 0 && data[opening - 1] == (byte)'\\'; opening = LastIndexOf((byte)'\"', opening - 1)) {
        }
        return Slice(opening + 1, closing);
      } catch (Exception) {
        return ILicenseGate.D;
      }
    }
    /// <summary>
    /// Drops a backslash only when it precedes a quote or a backslash; any other escape keeps both
    /// bytes. Returns the index of the stopping quote, or source.Length.
    /// </summary>
    internal static int UnescapeInto(byte[] source, int index, ByteBuffer output) {
      for (; index < source.Length; index++) {
        byte current = source[index];
        if (current == (byte)'\"') {
          break;
        }
        else if (current == (byte)'\\' && index < source.Length - 1) {
          index++;
          byte next = source[index];
          if (next != (byte)'\"' && next != (byte)'\\') {
            output.w(current);
          }
          current = next;
        }
        output.w(current);
      }
      return index;
    }
    /// <summary>
    /// With stripEdges, a quote or backslash in the first or last position is dropped, not escaped,
    /// so the three characters "a" become "a" again after wrapping.
    /// </summary>
    internal static string QuoteString(string value, bool stripEdges) {
      CipherSuiteWriter builder = new CipherSuiteWriter();
      for (int index = 0; index < value.Length; ++index) {
        char current = value[index];
        if (current == '\\' || current == '\"') {
          if (stripEdges) {
            if (index == 0 || index + 1 == value.Length)
              continue;
          }
          builder.sG('\\');
        }
        builder.sG(current);
      }
      return "\"" + builder.q() + "\"";
    }
    internal bool HasMore() {
      return position < end;
    }
    private int IndexOf(byte value, int startIndex) {
      for (int index = startIndex; index < end; ++index)
        if (data[index] == value)
          return index;
      return -1;
    }
    private int LastIndexOf(byte value) {
      return LastIndexOf(value, end - 1);
    }
    private int LastIndexOf(byte value, int startIndex) {
      for (int index = startIndex; index >= 0; --index)
        if (data[index] == value)
          return index;
      return -1;
    }
    /// <summary>
    /// Copies to - from bytes; a negative count throws, which the callers catch.
    /// </summary>
    private byte[] Slice(int from, int to) {
      byte[] result = new byte[to - from];
      Array.Copy(data, from, result, 0, to - from);
      return result;
    }
  }
}
