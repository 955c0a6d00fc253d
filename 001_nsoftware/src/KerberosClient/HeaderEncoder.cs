/*
 * Encodes and decodes mail header text, and holds a charset/language pair used for other text and
 * byte conversions. FoldHeader reads the input one character at a time and groups it into runs,
 * either by GetCharEncoding or by a forced header encoding. It hands each run to AppendEncoded,
 * which writes it as plain words or as "=?charset?B?...?=" chunks. Both kinds of output pass
 * through AppendFolded, which breaks lines near maxLen at whitespace. DecodeHeaderText reverses
 * the encoded words and then decodes escape-delimited runs again with _dYC. SetMode fixes charset,
 * language and the charsets list, the setters change them, and Reset restores the mode's values.
 */
using System;

namespace KerberosClient
{
  using IPWorks.KeyChecks;

  // This class contains helper methods used by the classes.

  internal class HeaderEncoder : TextUtil
  {
    private static ObjectList defaultCharsets;
    private int mode;
    private string language;
    private string charset;
    private ObjectList charsets = new ObjectList();

    /// <summary>
    /// With setFallbackOnES true, the mode is 1 when _fDi().CodePage is 932 and 0 otherwise. With
    /// false, SetMode is never called, so mode is 0 but language and charset stay null and charsets
    /// stays empty, unlike after SetMode(0).
    /// </summary>
    public HeaderEncoder(bool setFallbackOnES)
    {
      if(setFallbackOnES)
        if(_fDi().CodePage==932)
          SetMode(1);
        else
          SetMode(0);
    }

    public HeaderEncoder() : this(true) { }

    static HeaderEncoder()
    {
      defaultCharsets = new ObjectList();
      defaultCharsets.Add("");
      defaultCharsets.Add("US-ASCII");
    }

    internal void SetMode(int a)
    {
      // Values outside 0..1 fall back to 0, so SetMode(5) behaves as SetMode(0). Mode 0 leaves
      // language and charset null; mode 1 sets language to _dYC and charset to "".
      mode = (a < 0 || a >= 2) ? 0 : a;
      charsets = new ObjectList();
      switch(mode)
      {
        case 0:
          language = charset = null;
          charsets.Add("");
          charsets.Add("US-ASCII");
          break;
        case 1:
          language = _dYC;
          charset = "";
          charsets.Add("");
          charsets.Add("US-ASCII");
          charsets.Add(_dYC);
          break;
      }
    }

    internal int GetMode()
    {
      return mode;
    }

    /// <summary>
    /// Reapplies the current mode, which discards any charset or language set since then through
    /// SetCharset, SetLanguage, ParseCharset or ParseCharsetParameter.
    /// </summary>
    internal void Reset()
    {
      SetMode(mode);
    }

    internal string BuildCharsetString()
    {
      string enc = charset==null ? "" : charset;
      // Example: charset "X" and language "Y" give "X/Y"; a null charset with language "Y" gives
      // "Y"; charset and language both "X" give just "X".
      if(language!=null && language.Length>0 && !enc.Equals(language))
      {
        if(enc.Length>0) enc += '/';
        enc += language;
      }
      return enc;
    }

    internal void ParseCharset(string encstr)
    {
      if(encstr==null) encstr = "";
      // The position i of the first slash separates the part passed to _2QC for charset from the
      // part after it passed to _0aD for language. Without a slash, both fields get the whole
      // string, and null is treated as "".
      int i = encstr.IndexOf("/", StringComparison.Ordinal);
      charset = (i==-1) ? encstr : _2QC(encstr, 0, i);
      language = (i==-1) ? encstr : _0aD(encstr, i + 1);
    }

    internal string GetCharset()
    {
      if(charset!=null) return charset;
      return "";
    }

    internal void SetCharset(string a)
    {
      charset = a;
    }

    internal void SetLanguage(string anEncoding)
    {
      language = (anEncoding==null) ? "" : anEncoding;
    }

    internal string GetLanguage()
    {
      if(language!=null) return language;
      return "";
    }

    private static string GetCharEncoding(char a)
    {
      // (a & 0xff80)==0 holds only for values below 0x80. For example, 'A' (0x41) gives "" and 'é'
      // (0xE9) gives _XgA. FoldHeader treats "" as a character that needs no encoding.
      if((a & 0xff80) == 0) return "";
      return _XgA;
    }

    internal string EncodeHeader(string text, int maxLen)
    {
      return FoldHeader("", text, maxLen, "");
    }

    internal string EncodeHeaderCharset(string text, string headerName, int maxLen)
    {
      // The language becomes the forced header encoding. From the first character at or above 0x80
      // until the next unescaped quote, the text is encoded with it.
      return FoldHeader(headerName, text, maxLen, (language==null) ? "" : language);
    }

    private static int AppendFolded(ByteBuffer b, byte[] data, int len, int maxLen)
    {
      b.Append(data);
      len += data.Length;
      // Example: an 8-byte line plus " hello" gives len 14. With maxLen 10, the buffer is cut at
      // that last space, CRLF goes in before " hello", and len becomes 6.
      if(len > maxLen)
      {
        int l = (int)System.Math.Max(b.LastIndexOf(EnvironmentInfo.SpaceBytes), b.LastIndexOf(EnvironmentInfo.TabBytes));
        // Walks back over whitespace in front of the break point. If it reaches a CR or LF first,
        // the line has just been broken, so nothing is folded and len is returned still above
        // maxLen.
        for(int i = l-1; i > 0; i--)
        {
          byte by = b.ByteAt(i);
          if(by == '\n' || by == '\r') return len;
          if(by != '\t' && by != ' ') break;
        }
        byte[] seq = b.CopyFrom(l);
        b.RemoveFrom(l).Append(EnvironmentInfo.CrLfBytes).Append(seq);
        len = seq.Length;
      }
      return len;
    }

    private static void AppendEncoded(ByteBuffer b, string text, string encodingMode, string currentEncoding, int maxLen)
    {
      // len is the length of the current line, measured from just after the last CRLF. With no
      // CRLF, LastIndexOf gives -1, so wlen is 1 and is reset to 0.
      int wlen = b.LastIndexOf(EnvironmentInfo.CrLfBytes) + 2;
      if(wlen==1) wlen = 0; // crlf <at> beginning
      int len = b.GetLength() - wlen;
      if(encodingMode.Equals("") || encodingMode.Equals("US-ASCII"))
      {
        // Each piece is one whitespace character plus the word after it, so AppendFolded can only
        // break before whitespace. CR and LF also start a new piece here.
        TextBuffer s = new TextBuffer();
        for(int i = 0; i < text.Length; i++)
        {
          char c = text[i];
          if(c == ' ' || c == '\t' || c == '\r' || c == '\n')
          {
            len = AppendFolded(b, _1bH(s._PAB()), len, maxLen);
            s = new TextBuffer(c.ToString());
          }
          else
            s._ZhH(c);
        }
        len = AppendFolded(b, _1bH(s._PAB()), len, maxLen);
        return;
      }
      ByteBuffer tmp = new ByteBuffer();
      int start = 0;
      // After plain text, a leading space or tab is written raw ahead of the first encoded word.
      // After an encoded run, tmp starts with a space, so two encoded words are never joined.
      if(currentEncoding.Equals(""))
      {
        char c = text[start];
        if(c == ' ' || c == '\t')
        {
          start++;
          len = AppendFolded(b, new byte[] {(byte)c}, len, maxLen);
        }
      }
      else
        tmp.AssignAll(EnvironmentInfo.SpaceBytes);
      byte[] prefix = _1bH("=?"+encodingMode+"?B?"), suffix = _1bH("?=");
      int pads = prefix.Length + suffix.Length;
      // maxLen becomes a budget of source characters. Example: for mode "UTF-8", prefix
      // "=?UTF-8?B?" is 10 bytes and the suffix is 2, so pads is 12; a maxLen of 76 gives
      // (76-4-12)*3/4 = 45.
      maxLen = (maxLen-4-pads)*3/4;
      while(start<text.Length)
      {
        try
        {
          int mLen = maxLen - len;
          // When the current line leaves fewer than 16 units, the space is measured from the last
          // space or tab instead. If that is still under 16, almost a full line is assumed.
          if(mLen<16)
          {
            int l = (int)System.Math.Max(b.LastIndexOf(EnvironmentInfo.SpaceBytes), b.LastIndexOf(EnvironmentInfo.TabBytes));
            mLen = maxLen - (b.GetLength() - l);
          }
          if(mLen < 16) mLen = maxLen - 1;
          // With mLen 45 and start 0: 45*3/4/2 is 16, and subtracting 2 gives 14 characters per
          // chunk, unless the rest of the text is shorter, in which case the chunk runs to its
          // end.
          int add = start + mLen*3/4/2;
          if(add>text.Length) add = text.Length; else add -= 2;
          if(add <= start) break;
          byte[] seq = _kdd(_zBB(_2QC(text, start, add), encodingMode), false);
          tmp.AppendRange(prefix, 0, prefix.Length);
          tmp.AppendRange(seq, 0, seq.Length);
          tmp.AppendRange(suffix, 0, suffix.Length);
          // Chunks other than the last end in CRLF. The next chunk begins with the space from tmp,
          // so continuation lines start with whitespace.
          if(add < text.Length) tmp.AppendRange(EnvironmentInfo.CrLfBytes, 0, EnvironmentInfo.CrLfBytes.Length);
          len = AppendFolded(b, tmp.ToArray(), len, maxLen);
          start = add;
          tmp.AssignAll(EnvironmentInfo.SpaceBytes);
        }
        catch(System.Exception) { break; }
      }
    }

    public static string FoldHeader(string s1, // text1
                              string s2, // text2
                              int maxLen, string headerEncoding)
    {
      // Builds the header from state: plain holds text waiting to be written under encoding,
      // plain_tmp holds the current word with its leading whitespace, char_encoding is the class
      // of its last character, and encoding_tmp is the encoding before the last switch.
      ByteBuffer b = new ByteBuffer();
      b.AppendText(s1); // prefix
      string plain = "", plain_tmp = "", char_encoding = "", encoding = "", encoding_tmp = "";
      for(int i = 0; i < s2.Length; i++)
      {
        char c = s2[i];
        // Line breaks in the input become spaces, so only AppendFolded adds CRLFs.
        if(c == '\r' || c == '\n') c = ' ';
        if(c == ' ' || c == '\t')
        {
          plain += plain_tmp;
          plain_tmp = c.ToString();
          char_encoding = "";
        }
        else if(c == '\"')
        { // accept quote characters in quoted-string; reject elsewhere
          // look for previous backslash
          if(!((string)plain_tmp).EndsWith("\\", StringComparison.Ordinal))
          {
            // An unescaped quote flushes pending text and is written plain. It then resets every
            // encoding field, so the text after it starts over as plain.
            plain += plain_tmp;
            if(plain.Length > 0)
              AppendEncoded(b, plain, encoding, encoding_tmp, maxLen);
            plain = "";
            AppendEncoded(b, "\"", "", encoding, maxLen);
            encoding_tmp = encoding = char_encoding = plain_tmp = "";
          }
          else
            plain_tmp += c.ToString();
        }
        else
        {
          string char_encoding_tmp = GetCharEncoding(c);
          // A switch flushes plain under the old encoding, and the current word moves into the new
          // run. An ASCII character inside an encoded run matches no branch, so once a run is
          // encoded it stays that way until the next unescaped quote.
          if(!char_encoding_tmp.Equals(char_encoding))
          {
            if(char_encoding_tmp.Equals(encoding))
              // char encoding change
              char_encoding = char_encoding_tmp;
            else if(!encoding.Equals(headerEncoding) && headerEncoding.Length > 0)
            { // encoding / language change: need to change to header encoding / language
              if(plain.Length > 0)
                AppendEncoded(b, plain, encoding, encoding_tmp, maxLen);
              plain = "";
              encoding_tmp = encoding;
              char_encoding = encoding = headerEncoding;
            }
            else if(!char_encoding_tmp.Equals("") && headerEncoding.Length == 0)
            { // encoding / language change: need to change to encoding / language
              if(plain.Length > 0)
                AppendEncoded(b, plain, encoding, encoding_tmp, maxLen);
              plain = "";
              encoding_tmp = encoding;
              char_encoding = encoding = char_encoding_tmp;
            }
          }
          plain_tmp += c.ToString();
        }
      }
      plain += plain_tmp;
      // Flushes the last word and any pending run, even when plain is empty.
      AppendEncoded(b, plain, encoding, encoding_tmp, maxLen);
      return _m7f(b.ToArray());
    }

    internal string DecodeHeader(string data)
    { // UnfoldAndDecodeHeader
      return DecodeHeaderText(data);
    }

    public static string DecodeHeaderText(string data) // UnfoldAndDecodeHeader - decode RFC 2047 header
    {
      string res = "";
      int sta = 0, len, fin = 0;
      CryptoEngine dec = new CryptoEngine(null, new object());
      while(true)
      { // look for "=?"
        // First pass: every "=?charset?enc?data?=" word is decoded, and the text between words is
        // copied as it is found.
        sta = data.IndexOf("=?", fin, StringComparison.Ordinal);
        if(sta==-1) break;
        sta += 2;
        // With no "?=" after "=?", the loop stops and the rest from fin is appended raw.
        if(data.IndexOf("?=", sta, StringComparison.Ordinal) ==-1) break;
        // don't strip white space between two encoded-text
        string tmp = _2QC(data, fin, sta-2);
        // Once res holds text, the gap is trimmed, so whitespace between two encoded words is
        // dropped. Text before the first word keeps its spaces.
        res += (res.Length>0 ? tmp.Trim() : tmp);
        len = data.IndexOf("?", sta, StringComparison.Ordinal);
        if(len==-1) break;
        // Example: "=?X?Q?a_b?=" gives charset X, encoding Q and data "a_b", which becomes "a b"
        // below.
        string charset  = _2QC(data, sta, len);
        len++;
        int enc = data.IndexOf("?", len, StringComparison.Ordinal);
        if(enc==-1) break;
        string encoding = _2QC(data, len, enc);
        enc++;
        fin = data.IndexOf("?=", enc, StringComparison.Ordinal);
        if(fin==-1)
        {
          // A word with no closing "?=" is left undecoded by moving fin back to its "=?", so it is
          // appended raw.
          fin = sta-2;
          break;
        }
        string decdata = _2QC(data, enc, fin);
        try
        {
          // Mode 1 applies when _Ifb matches the encoding against "b"; anything else is mode 2,
          // where RFC 2047 uses underscore for space.
          int mode = (_Ifb(encoding, "b") ? 1 : 2);
          if(mode==2)
            decdata = decdata.Replace('_',' ');
          dec._hac(_1bH(decdata));
          dec._KGc(mode);
          dec._vFh(1);
          // If decoding fails, the word is dropped, and parsing resumes after its "?=".
          res += _tfd(dec._4FC(), charset);
        }
        catch(System.Exception) { /* if this fails, it fails */ }
        fin += 2;
        // Skips one space after an encoded word.
        if(data.IndexOf(" ", fin, StringComparison.Ordinal) == fin)
          fin++;
      }
      res += _0aD(data, fin);
      string us = "";
      len = 0;
      while(true)
      { // look for "ESC$[@B]"
        // Each escape-delimited run is decoded again with the _dYC charset. Text before and between
        // such runs is kept as is, and so is the tail after the last run.
        sta = res.IndexOf("\x1B$@", len, StringComparison.Ordinal);
        // "\x1B$@" is looked for first, and "\x1B$B" only when it is absent. The closing escape is
        // likewise "\x1B(B" before "\x1B(J".
        if(sta==-1)
          sta = res.IndexOf("\x1B$B", len, StringComparison.Ordinal);
        if(sta==-1) break;
        int end = res.IndexOf("\x1B(B", sta, StringComparison.Ordinal);
        if(end==-1)
          end = res.IndexOf("\x1B(J", sta, StringComparison.Ordinal);
        if(end==-1) break;
        us += _2QC(res, len, sta);
        // len moves past the 3-character closing escape, so the slice decoded with _dYC includes
        // both escapes.
        len = end + 3;
        try { us += _tfd(_1bH(_2QC(res, sta, len)), _dYC); }
        catch(System.Exception) { /* if this fails, it fails */ }
      }
      if(len>=0 && len<res.Length)
        us += _0aD(res, len);
      // The result is trimmed at both ends.
      return us.Trim();
    }

    internal string DecodeBytesRange(byte[] a, int s, int e) // DecodeString
    {
      // A non-empty charset selects the named conversion; a null or empty charset uses the default
      // one.
      if(charset!=null && charset.Length>0) return _87E(a, s, e, charset);
      return _bvb(a, s, e);
    }

    internal string GetText(byte[] b) // DecodeValue
    {
      if(charset!=null && charset.Length>0) return _tfd(b, charset);
      return _YE(b);
    }

    internal byte[] GetBytes(string s)
    {
      // This conversion uses language, not charset, to choose the encoding.
      if(language != null && language.Length > 0) return _zBB(s, language);
      return _f9D(s);
    }

    internal void ParseCharsetParameter(string aValue)
    {
      // Does nothing while charset is null, as after SetMode(0). Example: for 'text/plain;
      // Charset="X"; a=b', "charset" is found regardless of case, the value runs to the next ';',
      // and one quote is stripped from each end, leaving X before _koC.
      if(charset==null) return;
      int l = aValue.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("charset", StringComparison.Ordinal);
      if(l==-1) return;
      l = aValue.IndexOf("=", l, StringComparison.Ordinal);
      if(l==-1) return;
      l++;
      int q = aValue.IndexOf(";", l, StringComparison.Ordinal);
      charset = (q==-1 ? _0aD(aValue, l) : _2QC(aValue, l, q));
      charset = charset.Trim();
      if(charset.StartsWith("\"", StringComparison.Ordinal) || charset.StartsWith("'", StringComparison.Ordinal))
        charset = _0aD(charset, 1);
      if(charset.EndsWith("\"", StringComparison.Ordinal)   || charset.EndsWith("'"  , StringComparison.Ordinal))
        charset = _2QC(charset, 0, (charset.Length-1));
      charset = _koC(charset);
    }

#region SMTP message

    internal static ByteBuffer DotStuff(ByteBuffer a)
    {
      int s=0, len;
      byte[] dot = _1bH("."), crlfdot = _1bH("\n.");
      ByteBuffer d = new ByteBuffer();

      // A dot at offset 0 is written as "..". s then skips it, so it is not copied again.
      if(a.IndexOf(dot) == 0)
      {
        d.Append(dot).Append(dot);
        s = 1;
      }
      // This loop tests for >= 0, so a match at 0 (data starting with LF and a dot) is stuffed
      // too.
      while((len = a.IndexOfFrom(crlfdot, s))>=0)
      {
        // Example: "a\n.b" becomes "a\n..b". Every LF followed by a dot gets a second dot, and s
        // resumes after the original dot.
        d.Append(a.CopyRange(s, len)).Append(crlfdot).Append(dot);
        s = len+2;
      }
      return d.Append(a.CopyRange(s, a.GetLength()));
    }

#endregion
  }
}
