/*
 * Holds a header charset and a fallback charset and encodes header text into lines that are folded
 * and base64-encoded where needed. It also decodes such encoded words and escape-sequence runs
 * back into text. EncodeHeaderValue splits text into runs by the charset each character needs and
 * sends each run to AppendEncodedSegment. AppendEncodedSegment copies ASCII runs word by word and
 * base64-encodes other runs in pieces. Both paths call AppendWrapped, which inserts CRLF at the
 * last space or tab once a line gets too long. Other members pick the charset for plain encode and
 * decode calls and read it from a header value.
 */
using System;
using System.Globalization;
using Common;
using static TlsHandshake.StringUtil;
namespace TlsHandshake {
  internal class MimeEncoding
  {
    private static ObjectList defaultCharsets;
    private int mode;
    private String charset;
    private String fallbackCharset;
    static MimeEncoding()
    {
      defaultCharsets = new ObjectList();
      defaultCharsets.Add("");
      defaultCharsets.Add("US-ASCII");
    }
    private ObjectList supportedCharsets = new ObjectList();
    /// <summary>
    /// When detecting, mode 1 is picked only if the platform default encoding uses code page 932.
    /// </summary>
    public MimeEncoding(bool detectMode)
    {
      if (detectMode)
      {
        if (GetDefaultEncoding().CodePage == 932)
          ApplyMode(1);
        else
          ApplyMode(0);
      }
    }
    public MimeEncoding() : this(true)
    {
    }

    internal void ApplyMode(int newMode)
    {
      // Any value outside 0..1 falls back to mode 0. Mode 0 clears both charsets to null, while
      // mode 1 makes JapaneseCharset the fallback and sets charset to "".
      mode = (newMode < 0 || newMode >= 2) ? 0 : newMode;
      supportedCharsets = new ObjectList();
      switch (mode)
      {
        case 0:
          fallbackCharset = charset = null;
          supportedCharsets.Add("");
          supportedCharsets.Add("US-ASCII");
          break;
        case 1:
          fallbackCharset = JapaneseCharset;
          charset = "";
          supportedCharsets.Add("");
          supportedCharsets.Add("US-ASCII");
          supportedCharsets.Add(JapaneseCharset);
          break;
      }
    }

    internal int GetMode()
    {
      return mode;
    }

    internal void Refresh()
    {
      ApplyMode(mode);
    }

    /// <summary>
    /// Joins charset and fallback as "charset/fallback" and omits empty parts or a repeated
    /// fallback. For example, charset "" with fallback "X" gives "X", and "A" with "B" gives "A/B".
    /// </summary>
    internal String GetCombinedCharset()
    {
      String result = (charset == null) ? "" : charset;
      if (fallbackCharset != null && fallbackCharset.Length > 0 && !(result.Equals(fallbackCharset)))
      {
        if (result.Length > 0)
          result += "/";
        result += fallbackCharset;
      }
      return result;
    }

    /// <summary>
    /// Reverses GetCombinedCharset: "A/B" sets charset A and fallback B, while a value without a
    /// slash sets both to that value.
    /// </summary>
    internal void ParseCharset(String value)
    {
      if (value == null)
        value = "";
      int slash = value.IndexOf("/", StringComparison.OrdinalIgnoreCase);
      charset = (slash == -1) ? value : StringUtil.SubstringRange(value, 0, slash);
      fallbackCharset = (slash == -1) ? value : SubstringFrom(value, slash + 1);
    }

    internal String GetCharset()
    {
      if (charset != null)
        return charset;
      else
        return "";
    }

    internal void SetCharset(String value)
    {
      charset = value;
    }

    internal void SetFallbackCharset(String value)
    {
      fallbackCharset = (value == null) ? "" : value;
    }

    internal String GetFallbackCharset()
    {
      if (fallbackCharset != null)
        return fallbackCharset;
      else
        return "";
    }

    /// <summary>
    /// "" marks a character below 0x80, which needs no encoded word.
    /// </summary>
    private static String CharsetForChar(char c)
    {
      if ((c & 0xff80) == 0)
        return "";
      return NonAsciiCharset;
    }

    internal String EncodeText(String text, int maxLineLength)
    {
      return EncodeHeaderValue("", text, maxLineLength, "");
    }
    internal String EncodeHeaderLine(String header, String text, int maxLineLength)
    {
      // Header lines force the fallback charset onto every non-ASCII run; EncodeText passes "" so
      // each run uses the charset of its own characters.
      return EncodeHeaderValue(header, text, maxLineLength, (fallbackCharset == null) ? "" : fallbackCharset);
    }
    /// <summary>
    /// Appends data and, once the line passes maxLineLength, moves everything from the last space
    /// or tab onto a new line after CRLF. No break is made if there is no space or tab. It also
    /// breaks off when the whitespace just before the break point runs back to a CR or LF, so a
    /// line is not folded twice. Returns the length of the current line.
    /// </summary>
    private static int AppendWrapped(ByteBuffer output, byte[] data, int lineLength, int maxLineLength)
    {
      output.AppendBytes(data);
      lineLength += data.Length;
      if (lineLength > maxLineLength)
      {
        int breakAt = Math.Max(output.LastIndexOfInBuffer(EnvironmentInfo.SpaceBytes), output.LastIndexOfInBuffer(EnvironmentInfo.TabBytes));
        if (breakAt < 0)
          return lineLength;
        byte[] tail;
        for (int i = breakAt - 1; i > 0; i--)
        {
          byte b = output.ByteAt(i);
          if (b == '\n' || b == '\r')
            return lineLength;
          else if (b != '\t' && b != ' ')
            break;
        }
        tail = output.GetRangeFrom(breakAt);
        output.RemoveFrom(breakAt).AppendBytes(EnvironmentInfo.CrLfBytes).AppendBytes(tail);
        lineLength = tail.Length;
      }
      return lineLength;
    }
    private static void AppendEncodedSegment(ByteBuffer output, String text, String segmentCharset, String previousCharset, int maxLineLength)
    {
      // The current line starts just after the last CRLF; when there is none, the search gives -1
      // + 2 = 1, which is mapped to 0.
      int lineStart = output.LastIndexOfInBuffer(EnvironmentInfo.CrLfBytes) + 2;
      if (lineStart == 1)
        lineStart = 0;
      int lineLength = output.GetLength() - lineStart;
      // ASCII runs are copied as words, and each space, tab, CR or LF starts the next word, so
      // AppendWrapped can break before any of them.
      if (segmentCharset.Equals("") || segmentCharset.Equals("US-ASCII"))
      {
        TextBuilder word = new TextBuilder();
        for (int i = 0; i < text.Length; i++)
        {
          char c = text[i];
          if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
          {
            lineLength = AppendWrapped(output, EncodeLabel(word.ToText())
              , lineLength, maxLineLength);
            word = new TextBuilder(c.ToString());
          }
          else
          {
            word.AppendChar(c);
          }
        }
        AppendWrapped(output, EncodeLabel(word.ToText()), lineLength, maxLineLength);
      }
      else
      {
        ByteBuffer chunk = new ByteBuffer();
        int pos = 0;
        // A segment that follows an ASCII segment keeps its leading space or tab outside the
        // encoded word. A segment that follows another encoded segment starts with a space
        // separator.
        if (previousCharset.Equals(""))
        {
          char first = text[pos];
          if (first == ' ' || first == '\t')
          {
            pos++;
            lineLength = AppendWrapped(output, new byte[]{(byte) first}, lineLength, maxLineLength);
          }
        }
        else
          chunk.SetAllContent(EnvironmentInfo.SpaceBytes);
        byte[] prefix = EncodeLabel("=?" + segmentCharset + "?B?");
        byte[] suffix = EncodeLabel("?=");
        int overhead = prefix.Length + suffix.Length;
        // The limit is turned into a byte budget: it reserves 4 bytes and the encoded-word
        // wrapper, then scales by 3/4 for base64 growth. With a limit of 76 and 20 bytes of
        // wrapper, that gives (76 - 4 - 20) * 3 / 4 = 39.
        maxLineLength = ((maxLineLength - 4 - overhead) * 3)/4;
        while (pos < text.Length)
        {
          try
          {
            // When fewer than 16 bytes remain on the line, the room is measured from the last
            // space or tab instead. If that is still under 16, a fresh line's worth is assumed.
            int room = maxLineLength - lineLength;
            if (room < 16)
            {
              int lastSpace = Math.Max(output.LastIndexOfInBuffer(EnvironmentInfo.SpaceBytes), output.LastIndexOfInBuffer(EnvironmentInfo.TabBytes));
              room = maxLineLength - (output.GetLength() - lastSpace);
            }
            if (room < 16)
              room = maxLineLength - 1;
            // The room is cut again by 3/4 and halved to allow for multibyte characters. Unless
            // the text ends first, two more characters are dropped. With room 39, the piece is 14
            // - 2 = 12 characters.
            int end = pos + ((room * 3)/4/2);
            if (end > text.Length)
              end = text.Length;
            else
              end -= 2;
            // A very small line limit leaves no room for a character; the loop stops as on an error.
            if (end <= pos)
              break;
            byte[] encoded = Base64Encode(StringUtil.EncodeInCharset(SubstringRange(text, pos,
              end), segmentCharset), false);
            chunk.AppendRange(prefix, 0, prefix.Length);
            chunk.AppendRange(encoded, 0, encoded.Length);
            chunk.AppendRange(suffix, 0, suffix.Length);
            // Every piece except the last ends with CRLF, so each encoded word sits on its own
            // line.
            if (end < text.Length)
              chunk.AppendRange(EnvironmentInfo.CrLfBytes, 0, EnvironmentInfo.CrLfBytes.Length);
            lineLength = AppendWrapped(output, chunk.ToArray(), lineLength, maxLineLength);
            pos = end;
            chunk.SetAllContent(EnvironmentInfo.SpaceBytes);
          }
          catch(Exception)
          {
            break;
          }
        }
      }
    }
    /// <summary>
    /// Builds the header: characters are gathered into words at spaces and tabs, and words build up
    /// in pending until a character needs a different charset. The run is then flushed with its
    /// charset. A double quote that is not escaped with a preceding backslash flushes the run and
    /// is written alone as plain text, which resets the charset tracking. CR and LF in the input
    /// become spaces.
    /// </summary>
    public static String EncodeHeaderValue(String header, String text, int maxLineLength, String forcedCharset)
    {
      ByteBuffer output = new ByteBuffer();
      output.AppendText(header);
      String pending = "";
      String word = "";
      String wordCharset = "";
      String currentCharset = "";
      String previousCharset = "";
      for (int i = 0; i < text.Length; i++)
      {
        char c = text[i];
        if (c == '\r' || c == '\n')
          c = ' ';
        if (c == ' ' || c == '\t')
        {
          pending += word;
          word = c.ToString();
          wordCharset = "";
        }
        else if (c == '\"')
        {
          if (!(word.ToString().EndsWith("\\", StringComparison.OrdinalIgnoreCase)))
          {
            pending += word;
            if (pending.Length > 0)
              AppendEncodedSegment(output, pending.ToString(), currentCharset, previousCharset, maxLineLength);
            pending = "";
            AppendEncodedSegment(output, "\"", "", currentCharset, maxLineLength);
            previousCharset = currentCharset = wordCharset = word = "";
          }
          else
            word += c.ToString();
        }
        else
        {
          String charCharset = CharsetForChar(c);
          if (!charCharset.Equals(wordCharset))
          {
            if (charCharset.Equals(currentCharset))
              wordCharset = charCharset;
            else if (!currentCharset.Equals(forcedCharset) && forcedCharset.Length > 0)
            {
              if (pending.Length > 0)
                AppendEncodedSegment(output, pending.ToString(), currentCharset, previousCharset, maxLineLength);
              pending = "";
              previousCharset = currentCharset;
              wordCharset = currentCharset = forcedCharset;
            }
            else if (!charCharset.Equals("") && forcedCharset.Length == 0)
            {
              if (pending.Length > 0)
                AppendEncodedSegment(output, pending.ToString(), currentCharset, previousCharset, maxLineLength);
              pending = "";
              previousCharset = currentCharset;
              wordCharset = currentCharset = charCharset;
            }
          }
          word += c.ToString();
        }
      }
      pending += word;
      AppendEncodedSegment(output, pending.ToString(), currentCharset, previousCharset, maxLineLength);
      // The output holds only ASCII bytes at this point, so DecodeLabel turns them back into a
      // string.
      return DecodeLabel(output.ToArray());
    }
    
    internal String DecodeHeader(String text)
    {
      return DecodeEncodedWords(text);
    }
    /// <summary>
    /// Decodes each =?charset?enc?data?= word: "b" selects format 1 and anything else format 2,
    /// which also turns underscores into spaces. Plain text between words is trimmed once something
    /// has been decoded, so the whitespace between adjacent encoded words disappears. A second pass
    /// decodes runs from ESC $ @ or ESC $ B up to ESC ( B or ESC ( J with JapaneseCharset. A run
    /// without a closing sequence is kept as it is.
    /// </summary>
    public static String DecodeEncodedWords(String text)
    {
      String result = "";
      int start, mark, dataStart;
      int pos = 0;
      Base64Armor decoder = new Base64Armor(null, new object());
      String decoded;
      while ((start = text.IndexOf("=?", pos, StringComparison.OrdinalIgnoreCase)) != -1)
      {
        start += 2;
        if (text.IndexOf("?=", start, StringComparison.OrdinalIgnoreCase) == -1)
          break;
        String plain = SubstringRange(text, pos, start - 2);
        result += result.Length > 0 ? plain.Trim() : plain;
        mark = text.IndexOf("?", start, StringComparison.OrdinalIgnoreCase);
        if (mark == -1)
          break;
        String wordCharset = SubstringRange(text, start, mark);
        mark++;
        dataStart = text.IndexOf("?", mark, StringComparison.OrdinalIgnoreCase);
        if (dataStart == -1)
          break;
        String encodingName = SubstringRange(text, mark, dataStart);
        dataStart++;
        pos = text.IndexOf("?=", dataStart, StringComparison.OrdinalIgnoreCase);
        // With no closing "?=", pos goes back to the "=?", so the rest of the text from there is
        // kept undecoded.
        if (pos == -1)
        {
          pos = start - 2;
          break;
        }
        String data = SubstringRange(text, dataStart, pos);
        try
        {
          int format = (EqualsIgnoreCase(encodingName, "b")) ? 1 : 2;
          if (format == 2)
            data = data.Replace('_', ' ');
          decoder.SetInput(EncodeLabel(data));
          decoder.SetFormat(format);
          decoder.SetAction(1);
          result += DecodeInCharset(decoder.GetOutput(), wordCharset);
        }
        catch(Exception)
        {
          /* Couldn't decode non English language */
        }
        // Skips the "?=" and one following space.
        pos += 2;
        if (text.IndexOf(" ", pos, StringComparison.OrdinalIgnoreCase) == pos)
          pos++;
      }
      result += SubstringFrom(text, pos);
      decoded = "";
      mark = 0;
      // The ESC $ B form is searched only when no ESC $ @ remains after mark.
      while ((start = result.IndexOf("\x1b$@", mark, StringComparison.OrdinalIgnoreCase)) != -1 ||
        (start = result.IndexOf("\x1b$B", mark, StringComparison.OrdinalIgnoreCase)) != -1)
      {
        int segmentStart = mark;
        mark = result.IndexOf("\x1b(B", start, StringComparison.OrdinalIgnoreCase);
        if (mark == -1)
          mark = result.IndexOf("\x1b(J", start, StringComparison.OrdinalIgnoreCase);
        if (mark == -1)
        {
          mark = segmentStart;
          break;
        }
        // Includes the 3-byte closing sequence in the run passed to the decoder.
        mark += 3;
        decoded += SubstringRange(result, segmentStart, start);
        try
        {
          decoded += DecodeInCharset(EncodeLabel(SubstringRange(result, start, mark)), JapaneseCharset);
        }
        catch(Exception)
        {
          /* Couldn't decode non English language */
        }
      }
      if (mark >= 0 && mark < result.Length)
        decoded += SubstringFrom(result, mark);
      return decoded.Trim();
    }

    internal String DecodeRange(byte[] data, int offset, int count)
    {
      if (charset == null || charset.Length <= 0)
        return DecodeDefaultRange(data, offset, count);
      else
        return DecodeRangeInCharset(data, offset, count, charset);
    }
    internal String DecodeBuffer(byte[] data)
    {
      if (charset == null || charset.Length <= 0)
        return DecodeDefault(data);
      else
        return DecodeInCharset(data, charset);
    }
    internal byte[] EncodeString(String text)
    {
      if (fallbackCharset == null || fallbackCharset.Length <= 0)
        return EncodeDefault(text);
      else
        return EncodeInCharset(text, fallbackCharset);
    }

    /// <summary>
    /// Does nothing while charset is null, which is the case in mode 0 unless a charset was set.
    /// Otherwise it takes the text after "charset" and "=" up to ";" or the end. It trims the
    /// value, strips one leading and one trailing quote or apostrophe, and normalizes the name.
    /// </summary>
    internal void ReadCharsetFromHeader(String header)
    {
      if (charset == null)
        return;
      int index = header.ToLower(CultureInfo.InvariantCulture).IndexOf("charset", StringComparison.OrdinalIgnoreCase);
      if (index == -1)
        return;
      index = header.IndexOf("=", index, StringComparison.OrdinalIgnoreCase);
      if (index == -1)
        return;
      int valueStart = index + 1;
      index = header.IndexOf(";", valueStart, StringComparison.OrdinalIgnoreCase);
      charset = (index == -1) ? SubstringFrom(header, valueStart) : SubstringRange(header, valueStart, index);
      charset = charset.Trim();
      if (charset.StartsWith("\"", StringComparison.OrdinalIgnoreCase) || charset.StartsWith("\'", StringComparison.OrdinalIgnoreCase))
        charset = SubstringFrom(charset, 1);
      if (charset.EndsWith("\"", StringComparison.OrdinalIgnoreCase) || charset.EndsWith("\'", StringComparison.OrdinalIgnoreCase))
        charset = SubstringRange(charset, 0, charset.Length - 1);
      charset = NormalizeCharset(charset);
    }

    /// <summary>
    /// Doubles a leading dot and turns every "\n." into "\n..". For "a\n.b", the first match at 1
    /// gives "a\n..", pos moves to 3, and the rest yields "a\n..b".
    /// </summary>
    internal static ByteBuffer DotStuffMessage(ByteBuffer message)
    {
      int pos = 0;
      int found;
      byte[] dot = EncodeLabel(".");
      byte[] newlineDot = EncodeLabel("\n.");

      ByteBuffer result = new ByteBuffer();
      if (message.IndexOfInBuffer(dot) == 0)
      {
        result.AppendBytes(dot).AppendBytes(dot);
        pos = 1;
      }
      while ((found = message.IndexOfFrom(newlineDot, pos)) >= 0)
      {
        result.AppendBytes(message.GetRange(pos, found)).AppendBytes(newlineDot).AppendBytes(dot);
        pos = found + 2;
      }
      return result.AppendBytes(message.GetRange(pos, message.GetLength()));
    }

  }
}
