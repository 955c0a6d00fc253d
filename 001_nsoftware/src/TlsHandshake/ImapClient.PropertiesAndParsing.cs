/*
 * Holds the client's simple property accessors and the helpers that turn IMAP response text into
 * client state. Untagged lines in ResponseText are split with ImapResponseParser, and counts and
 * UIDVALIDITY text go into existsCount, recentCount and pendingTag. Envelope, address, MIME-header
 * and literal data from fetch results are decoded into per-message fields, and ResetState clears
 * those fields between messages. DecodeBytes and DecodeHeaderValue are the shared path from parser
 * bytes to strings. Other helpers build flag and fetch command text, and the shared codec field
 * serves both part decoding and message-text conversion.
 */
using System;
using System.Globalization;
using System.IO;

using Common;

namespace TlsHandshake
{
  /*
   * IMAP4 component implementation class.
   */
  internal partial class ImapClient : TransferSession, IMailSession
  {
    /// <summary>
    /// A null argument is treated as empty. While the text still begins with '(', each pass calls
    /// _Cad from index 1, ending one character earlier when the last character is ')'. Text that
    /// never started with '(' is stored unchanged.
    /// </summary>
    public void SetCommandText(String text)
    {
      if (text == null)
      {
        text = "";
      }
      while (text.StartsWith("(", StringComparison.Ordinal))
      {
        int end = text.Length;
        if (text[end - 1] == ')')
        {
          end--;
        }
        text = StringUtil._Cad(text, 1, end);
      }
      commandText = text;
    }

    public bool IsOpen()
    {
      return isLoggedIn;
    }

    /// <summary>
    /// Returns the text that ParseSelectResponse extracts from an OK line carrying UIDVALIDITY.
    /// </summary>
    public String GetUidValidity()
    {
      return pendingTag;
    }

    public void SetOpen(bool value)
    {
      isLoggedIn = value;
    }

    public String GetSearchCriteria()
    {
      return lastResponse;
    }

    public void SetSearchCriteria(String value)
    {
      // Null is stored as "", so GetSearchCriteria returns null after a set only if the field was
      // never set.
      lastResponse = value != null ? value : "";
    }

    public String GetServerGreeting()
    {
      return capabilities;
    }

    public void SetServerGreeting(String value)
    {
      capabilities = value;
    }

    public String GetLoginUser()
    {
      return loginUser;
    }

    public void SetLoginUser(String value)
    {
      loginUser = value;
    }

    public String GetPassword()
    {
      return namespacePrefix;
    }

    public void SetPassword(String value)
    {
      namespacePrefix = value;
    }

    public String GetHost()
    {
      return authMethod;
    }

    public void SetHost(String value)
    {
      authMethod = value;
    }

    public String GetMailboxFilter()
    {
      return gmailRawQuery;
    }

    public void SetMailboxFilter(String value)
    {
      gmailRawQuery = value;
    }

    public String GetDecodedBody()
    {
      return authToken;
    }

    public void SetDecodedBody(String value)
    {
      authToken = value;
    }

    public String GetTagPrefix()
    {
      return certificate;
    }

    public void SetTagPrefix(String value)
    {
      certificate = value;
    }

    protected internal override int GetMaxLineLength()
    {
      return 0;
    }

    /// <summary>
    /// Any parse failure returns 0, including null, non-numeric text or a value outside the Int32
    /// range, so callers cannot tell a failure from a real zero.
    /// </summary>
    internal static int ParseInt(String text)
    {
      try
      {
        return Int32.Parse(text);
      }
      catch (Exception)
      {
        return 0;
      }
    }

    /// <summary>
    /// Same fallback as ParseInt, but over the Int64 range.
    /// </summary>
    internal static long ParseLong(String text)
    {
      try
      {
        return Int64.Parse(text);
      }
      catch (Exception)
      {
        return 0;
      }
    }

    /// <summary>
    /// Treats the data as a flat list of alternating keys and values. It returns the decoded value
    /// of the first key that _f4b matches to name. If a key has no value after it, or no key
    /// matches, it returns "".
    /// </summary>
    private String FindHeaderValue(byte[] data, String name)
    {
      ImapResponseParser parser = new ImapResponseParser(data, true);
      while (parser.HasMore())
      {
        String key = DecodeBytes(parser.ReadNextValue());
        if (!parser.HasMore())
        {
          return "";
        }
        String value = DecodeBytes(parser.ReadNextValue());
        if (StringUtil._f4b(key, name))
        {
          return DecodeHeaderValue(value);
        }
      }
      return "";
    }

    private String ExtractBodyText(byte[] data)
    {
      byte[] value = null;
      ByteBuffer buffer = new ByteBuffer();
      // Starts with value null so that at least one value is read. It keeps reading while each
      // value begins with '(', which skips parenthesized lists, and stops at the first other value
      // or when the parser runs out.
      for (ImapResponseParser parser = new ImapResponseParser(data, true); parser.HasMore() && (value == null || value[0] == '('); value = parser.ReadValue(false)) { }
      if (value != null)
      {
        ImapResponseParser.ReadQuotedBody(value, 0, buffer);
      }
      return buffer.ToStringDefault();
    }

    private String DecodeBytes(byte[] data)
    {
      // Which decoder is used depends only on whether EncodingHelper._d7B() is non-empty.
      if (EncodingHelper._d7B().Length > 0)
      {
        return EncodingHelper._YJe(data, 0, data.Length);
      }
      return StringUtil._PQG(data);
    }

    /// <summary>
    /// Reads the tag, then two tokens. For "* 12 EXISTS" the item is "12" and the data is "EXISTS",
    /// so existsCount becomes 12. For a FLAGS line the item is the keyword and the data is stored
    /// in lastMessageId.
    /// </summary>
    private void ParseSelectResponse()
    {
      ImapResponseParser parser = new ImapResponseParser(StringUtil.EncodeLabel(ResponseText));
      // tag
      parser.ReadNextValue();
      // item
      String item = DecodeBytes(parser.ReadNextValue());
      // data
      String data = DecodeBytes(parser.ReadNextValue());
      if (StringUtil._f4b(item, "FLAGS"))
      {
        lastMessageId = data;
      }
      else if (StringUtil._f4b(data, "EXISTS"))
      {
        existsCount = ParseInt(item);
      }
      else if (StringUtil._f4b(data, "RECENT"))
      {
        recentCount = ParseInt(item);
      }
      else if (StringUtil._f4b(item, "OK"))
      {
        // The keyword is searched in a lowercased copy, so any casing matches. The offsets found
        // are then used on the original ResponseText.
        int start = ResponseText.ToLower(CultureInfo.InvariantCulture).IndexOf("uidvalidity", StringComparison.Ordinal);
        if (start == -1)
        {
          return;
        }
        start += "uidvalidity".Length;
        int end = ResponseText.IndexOf("]", start, StringComparison.Ordinal);
        if (end == -1)
        {
          return;
        }
        // The offset just past the keyword and the offset of the next ']' go to _Cad, and the
        // trimmed result is kept. If either marker is missing, pendingTag is left as it was.
        pendingTag = StringUtil._Cad(ResponseText, start, end).Trim();
      }
    }

    private void ParseKeyValuePairs(String text)
    {
      // Text that _Hch accepts, or text without '=', clears the mapping, so MapKeyValue and
      // BuildKeyValueString fall back to their empty behaviour.
      if (StringUtil._Hch(text) || !text.Contains("="))
      {
        headerLines = null;
        return;
      }
      String[] pairs = StringUtil._F2g(text, ",", true, false);
      // Keys sit at even indexes and values at the odd index after them. Entries that fail the
      // check below leave both slots null. For example "a=1,b" yields a, 1, b, "".
      headerLines = new String[pairs.Length * 2];
      for (int i = 0; i < pairs.Length; i++)
      {
        String[] parts = StringUtil._F2g(pairs[i], "=", true, false);
        if ((parts.Length == 2) || ((parts.Length == 1) && !StringUtil._Hch(parts[0])))
        {
          headerLines[i * 2] = parts[0];
          headerLines[i * 2 + 1] = parts.Length == 2 ? parts[1] : "";
        }
      }
    }

    private String BuildKeyValueString()
    {
      if ((headerLines == null) || (headerLines.Length < 2))
      {
        return "";
      }
      String result = "";
      // A comma is added before every pair after the first, even when that pair's key is skipped
      // by the _Hch check.
      for (int i = 0; i < headerLines.Length - 1; i += 2)
      {
        if (result.Length > 0)
        {
          result = result + ",";
        }
        if (!StringUtil._Hch(headerLines[i]))
        {
          result = result + headerLines[i] + "=" + headerLines[i + 1];
        }
      }
      return result;
    }

    private String GetCurrentTag()
    {
      return currentTag;
    }

    /// <summary>
    /// Uses case-sensitive String.Equals and returns the value of the first matching key. With
    /// pairs from "a=1,b=2", "b" maps to "2" and "c" comes back as "c". A null key is returned as
    /// is.
    /// </summary>
    private String MapKeyValue(String key)
    {
      if ((headerLines == null) || (headerLines.Length < 2) || (key == null))
      {
        return key;
      }
      for (int i = 0; i < headerLines.Length - 1; i += 2)
      {
        if (key.Equals(headerLines[i]))
        {
          return headerLines[i + 1];
        }
      }
      return key;
    }

    /// <summary>
    /// Reads the fields of an address list entry in order: the name (header-decoded), a skipped
    /// field, then mailbox and host joined with '@'.
    /// </summary>
    private NamedTag ParseAddress(byte[] data)
    {
      ImapResponseParser parser = new ImapResponseParser(data, true);
      String rawName = DecodeBytes(parser.ReadNextValue());
      String name = DecodeHeaderValue(rawName);
      parser.ReadNextValue();
      String address = DecodeBytes(parser.ReadNextValue()) + "@" + DecodeBytes(parser.ReadNextValue());
      return new NamedTag(name, address, "", 0);
    }

    private String ParseAddressList(byte[] data)
    {
      // Empty data and the literal "()" both produce "" without starting the parser.
      data = EnsureNonEmptyBody(data);
      if ((data.Length == 0) || ((data.Length == 2) && (data[0] == '(') && (data[1] == ')')))
      {
        return "";
      }
      ImapResponseParser parser = new ImapResponseParser(data, true);
      byte[] entry = parser.ReadValue(false);
      TextBuilder builder = new TextBuilder(ParseAddress(entry).Format());
      // The first entry is always parsed. Later entries are read until ReadValue returns an empty
      // array.
      while ((entry = parser.ReadValue(false)).Length != 0)
      {
        builder.AppendString(", ").AppendString(ParseAddress(entry).Format());
      }
      return builder.ToText();
    }

    /// <summary>
    /// Same walk as ParseAddressList, but it keeps the NamedTag objects instead of formatting them
    /// into one string.
    /// </summary>
    private ObjectList ParseAddressCollection(byte[] data)
    {
      ObjectList result = new ObjectList();
      data = EnsureNonEmptyBody(data);
      if ((data.Length == 0) || ((data.Length == 2) && (data[0] == '(') && (data[1] == ')')))
      {
        return result;
      }
      ImapResponseParser parser = new ImapResponseParser(data, true);
      byte[] entry = parser.ReadValue(false);
      result.Add(ParseAddress(entry));
      while ((entry = parser.ReadValue(false)).Length != 0)
      {
        result.Add(ParseAddress(entry));
      }
      return result;
    }

    /// <summary>
    /// Consumes positional fields in a fixed order, so one added or missing read shifts every later
    /// field. The order is two strings, three address lists formatted as strings, three address
    /// lists kept as tags, then two trailing strings.
    /// </summary>
    private void ParseEnvelope(byte[] data)
    {
      ImapResponseParser parser = new ImapResponseParser(data, true);
      envelopeDate = NullIfNil(DecodeBytes(parser.ReadNextValue()));
      dateString = DecodeHeaderValue(DecodeBytes(parser.ReadNextValue()));
      envelopeSubject = ParseAddressList(parser.ReadValue(false));
      contentType = ParseAddressList(parser.ReadValue(false));
      attachmentName = ParseAddressList(parser.ReadValue(false));
      ObjectList first = ParseAddressCollection(parser.ReadValue(false));
      // The three tag lists get ranks 0, 1 and 2 by their position. They are appended to
      // envelopeAddresses, which is only renewed by ResetState.
      for (int i = 0; i < first.Count; i++)
      {
        NamedTag tag = (NamedTag) first[i];
        tag.SetRank(0);
        envelopeAddresses.Add(tag);
      }
      ObjectList second = ParseAddressCollection(parser.ReadValue(false));
      for (int i = 0; i < second.Count; i++)
      {
        NamedTag tag = (NamedTag) second[i];
        tag.SetRank(1);
        envelopeAddresses.Add(tag);
      }
      ObjectList third = ParseAddressCollection(parser.ReadValue(false));
      for (int i = 0; i < third.Count; i++)
      {
        NamedTag tag = (NamedTag) third[i];
        tag.SetRank(2);
        envelopeAddresses.Add(tag);
      }
      htmlBody = NullIfNil(DecodeBytes(parser.ReadNextValue()));
      senderAddress = NullIfNil(DecodeBytes(parser.ReadNextValue()));
    }

    private bool CheckExistsStatus()
    {
      return CheckMailboxStatus("");
    }

    /// <summary>
    /// Handles untagged "* n KEYWORD" lines. EXISTS and RECENT store n, and EXPUNGE is accepted
    /// without storing anything. Any other keyword is accepted only if it occurs in extra. An empty
    /// keyword also matches any non-empty extra, since IndexOf of "" returns 0.
    /// </summary>
    private bool CheckMailboxStatus(String extra)
    {
      ImapResponseParser parser = new ImapResponseParser(StringUtil.EncodeLabel(ResponseText));
      parser.ReadNextValue();
      String number = DecodeBytes(parser.ReadNextValue());
      String keyword = DecodeBytes(parser.ReadNextValue());
      if (StringUtil._f4b(keyword, "EXISTS"))
      {
        existsCount = ParseInt(number);
        return true;
      }
      if (StringUtil._f4b(keyword, "RECENT"))
      {
        recentCount = ParseInt(number);
        return true;
      }
      if (StringUtil._f4b(keyword, "EXPUNGE"))
      {
        return true;
      }
      if (!StringUtil._Hch(extra) && (extra.IndexOf(keyword, StringComparison.Ordinal) >= 0))
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// Bytes 123 and 125 are the ASCII braces around a literal size. If either brace is absent
    /// anywhere, the input array itself is returned.
    /// </summary>
    private byte[] UnescapeLiteral(byte[] data)
    {
      int position = 0;
      byte[] openBrace = new byte[] { 123 };
      byte[] closeBrace = new byte[] { 125 };
      if ((data.Length == 0) || (ByteBuffer.FindIndex(data, openBrace, 0) < 0) || (ByteBuffer.FindIndex(data, closeBrace, 0) < 0))
      {
        return data;
      }
      ByteBuffer result = new ByteBuffer();
      while (position < data.Length)
      {
        int open = ByteBuffer.FindIndex(data, openBrace, position);
        if (open >= position)
        {
          // Bytes before the next '{' are copied through. When no further '{' is found, the else
          // branch copies the rest and ends the loop.
          result.AppendRange(data, position, open);
          int close = ByteBuffer.FindIndex(data, closeBrace, open);
          if (close > open)
          {
            position = close + 1;
            int size = ParseInt(StringUtil._eBe(data, open + 1, close - open - 1));
            // The literal is unwrapped only when the size is positive, fits in the remaining
            // bytes, and CR LF (13, 10) follows the '}'. Otherwise the brace text is copied
            // unchanged and scanning resumes after the '}'.
            if ((size > 0) && (position + 1 < data.Length) && (size <= data.Length - position) && (data[position] == 13) && (data[position + 1] == 10))
            {
              result.AppendRange(data, position + 2, position + size);
            }
            else
            {
              result.AppendRange(data, open, position);
              continue;
            }
            position = position + size;
          }
          else
          {
            // A '{' with no '}' after it is copied as a single byte, and scanning moves one past
            // it.
            result.AppendRange(data, open, open + 1);
            position = open + 1;
          }
        }
        else
        {
          result.AppendRange(data, position, data.Length);
          break;
        }
      }
      return result.ToArray();
    }

    /// <summary>
    /// When the text has two distinct apostrophes, the part before the first is passed to _Cad and
    /// becomes the charset name for _wf. The encoded text then comes from _05G after the last
    /// apostrophe.
    /// </summary>
    private String DecodeQuotedPrintable(String text)
    {
      if (StringUtil._Hch(text))
      {
        return text;
      }
      int first = text.IndexOf("'", StringComparison.Ordinal);
      int last = text.LastIndexOf("'", StringComparison.Ordinal);
      String charsetName = "";
      if ((first != last) && (first != -1) && (last != -1))
      {
        charsetName = StringUtil._Cad(text, 0, first);
        text = StringUtil._05G(text, last + 1);
      }
      if (StringUtil._Hch(text))
      {
        return text;
      }
      byte[] bytes = StringUtil._3hh(text, EncodingHelper._d7B());
      ByteBuffer buffer = new ByteBuffer();
      for (int i = 0; i < bytes.Length; i++)
      {
        byte current = bytes[i];
        // Byte 37 is '%'. It is replaced by one byte from _sQA over the next two characters,
        // masked to 0xFF. A '%' among the last two bytes is copied literally.
        if ((current == 37) && (i + 2 < bytes.Length))
        {
          buffer.AppendByte((byte)((StringUtil._sQA(EncodingHelper._YJe(bytes, i + 1, 2)) & 0xFF)));
          i += 2;
        }
        else
        {
          buffer.AppendByte(current);
        }
      }
      return StringUtil._wf(buffer.ToArray(), charsetName);
    }

    /// <summary>
    /// Reads item and value pairs until an empty item. Headers are used only when isTrashed is set
    /// and the item matches "BODY[" + partNumber + ".MIME]", e.g. "BODY[2.MIME]" for part "2".
    /// </summary>
    private void ParseMimeHeaders(ImapResponseParser parser)
    {
      String item;
      while ((item = DecodeBytes(parser.ReadNextValue())).Length > 0)
      {
        String value = DecodeBytes(parser.ReadValue(false));
        if (isTrashed && StringUtil._f4b(item, "BODY[" + partNumber + ".MIME]"))
        {
          HeaderBlock block = new HeaderBlock(value);
          for (int i = 0; i < block.FieldCount(); i++)
          {
            String name = block.GetName(i);
            if (StringUtil._f4b(name, "Content-Transfer-Encoding"))
            {
              contentTransferEncoding = block.GetValue(i);
            }
            else if (StringUtil._f4b(name, "Content-Type"))
            {
              ObjectList parameters = NameValuePair.ParseList(block.GetValue(i));
              for (int j = 0; j < parameters.Count; j++)
              {
                NameValuePair parameter = (NameValuePair) parameters[j];
                if (parameter.MatchesName("charset"))
                {
                  // A later charset parameter overwrites an earlier one, so the last one in the
                  // header wins.
                  charset2 = parameter.GetValue();
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// messageBuffer and envelopeAddresses are replaced with new objects, while headers and
    /// attachments are cleared in place. References already handed out to the old buffer or list
    /// keep their contents.
    /// </summary>
    private void ResetState()
    {
      bodyText2 = "";
      dateString = "";
      envelopeDate2 = "";
      lastDate = "";
      htmlBody = "";
      senderAddress = "";
      flagsText = "";
      envelopeSubject = "";
      contentType = "";
      attachmentName = "";
      envelopeDate = "";
      bodyStructure = "";
      messageBuffer = new ByteBuffer();
      bodyText = "";
      charset = "";
      envelopeCc = "";
      boundary = "";
      headers.Clear();
      byteCount = 0;
      envelopeAddresses = new ObjectList();
      attachments.Clear();
    }

    /// <summary>
    /// Kind 1 bypasses the shared codec. Any other kind reconfigures codec on every call. A
    /// MailException from _C1D is turned into LicenseChecker.Empty instead of being propagated.
    /// </summary>
    private byte[] ReadPartData(int kind, String text)
    {
      if (kind == 1)
      {
        return StringUtil._djj(text);
      }
      codec._1hF(false);
      codec._7Nf(EncodingHelper._ysG(text));
      codec._fSG(kind);
      try
      {
        codec._C1D(1);
      }
      catch (MailException)
      {
        return LicenseChecker.Empty;
      }
      return codec._8BE();
    }

    /// <summary>
    /// Throws when greeting, which SetSelectedMailbox sets, is empty.
    /// </summary>
    internal void RequireSelectedMailbox()
    {
      if (greeting.Length == 0)
      {
        throw new MailException(FetchHeaderReply, "Please select a mailbox first.");
      }
    }

    private void SetSelectedMailbox(String mailbox, bool readOnly)
    {
      greeting = mailbox;
      // accessMode is 1 for read-only and 0 otherwise.
      accessMode = readOnly ? 1 : 0;
    }

    /// <summary>
    /// Only the first character is checked: "\Seen" becomes "(\Seen)", while "(\Seen" is returned
    /// unchanged.
    /// </summary>
    private String WrapParenthesis(String text)
    {
      if (text.StartsWith("(", StringComparison.Ordinal))
      {
        return text;
      }
      return "(" + text + ")";
    }

    private String BuildFetchItems()
    {
      if (!isDraft)
      {
        return fetchItems;
      }
      // Any occurrence of "UID" counts, so the item is not appended twice.
      if (fetchItems.IndexOf("UID", StringComparison.Ordinal) != -1)
      {
        return fetchItems;
      }
      // A trailing ')' is dropped and " UID)" is added; without one, '(' is prefixed. "(FLAGS)"
      // and "FLAGS" both become "(FLAGS UID)".
      String items = fetchItems;
      if (items.EndsWith(")", StringComparison.Ordinal))
      {
        items = StringUtil._Cad(items, 0, items.Length - 1);
      }
      else
      {
        items = "(" + items;
      }
      items += " UID)";
      return items;
    }

    public bool IsStopped()
    {
      return connectionState == 0;
    }

    internal override void UpdateIpVersionEffective()
    {
      SecurityMode = 3;
    }

    /// <summary>
    /// FlagAddMode adds a '+' prefix, FlagRemoveMode adds a '-' prefix, and other modes add none.
    /// With an empty serverHost, add mode and flagsText "\Seen" give "+FLAGS (\Seen)". Otherwise
    /// serverHost and the wrapped flagValues are used.
    /// </summary>
    private String BuildFlagCommand(int mode)
    {
      String command = "";
      if (mode == FlagAddMode)
      {
        command += "+";
      }
      else if (mode == FlagRemoveMode)
      {
        command += "-";
      }
      if (serverHost.Length == 0)
      {
        command = command + "FLAGS " + WrapParenthesis(flagsText);
      }
      else
      {
        command = command + serverHost + " " + WrapParenthesis(flagValues);
      }
      return command;
    }

    private String DecodeMessageText(String text)
    {
      // Quoting happens before the codec, and every time. The codec step runs only when isBusy is
      // set, and its IOException is rethrown as MailException.
      text = ImapResponseParser.QuoteString(text, true);
      if (isBusy)
      {
        try
        {
          text = codec._utF(text);
        }
        catch (IOException ex)
        {
          throw new MailException(ex);
        }
      }
      return text;
    }

    private String EncodeMessageText(String text)
    {
      // Unlike DecodeMessageText, nothing is quoted here. Text passes through unchanged unless
      // isBusy is set.
      if (isBusy)
      {
        try
        {
          text = codec._vlA(text);
        }
        catch (IOException ex)
        {
          throw new MailException(ex);
        }
      }
      return text;
    }

    internal String BuildHeaderText(bool fold)
    {
      String result = "";
      for (int i = 0; i < headers.Count; i++)
      {
        Directive header = (Directive) headers[i];
        if (fold)
        {
          // Folded mode passes the "Name: " prefix, the value and 72 to EncodingHelper._6h. Each
          // header is followed by _6Li in both modes.
          result = result + EncodingHelper._6h(header.GetName11() + ": ", header.GetValue(), 72) + _6Li;
        }
        else
        {
          result = result + header.GetName11() + ": " + header.GetValue() + _6Li;
        }
      }
      return result;
    }

    private String DecodeHeaderValue(String text)
    {
      // NullIfNil runs first, so its result decides the empty case, which returns "". Non-empty
      // text is decoded and unfolded only when decodeHeaders is set.
      text = NullIfNil(text);
      if (text.Length > 0)
      {
        if (decodeHeaders)
        {
          return HeaderBlock.Unfold(EncodingHelper._7ZC(text));
        }
        return text;
      }

      return "";
    }

    public void AppendData(byte[] data)
    {
      AppendBody(data, true);
    }

    /// <summary>
    /// The data goes to messageBuffer.SetAllContent. bodyText is reset only when clearText is true,
    /// and AppendData always passes true.
    /// </summary>
    public void AppendBody(byte[] data, bool clearText)
    {
      messageBuffer.SetAllContent(data);
      if (clearText)
      {
        bodyText = "";
      }
    }

    public byte[] GetBodyBytes()
    {
      return messageBuffer.ToArray();
    }
  }
}
