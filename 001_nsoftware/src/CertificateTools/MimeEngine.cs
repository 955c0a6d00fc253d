using System;
using System.IO;
using System.Text;
using Asn1Support;

namespace CertificateTools {
  // Absent MIME engine, written from its callers: the MIME component, the form and upload requests
  // and the HTML mailer. It builds a multipart body from its parts (ContentPart) and parses one back
  // into parts. The message is kept as bytes (the body, or the name of a file for the file actions);
  // its headers are kept apart. Actions: 1 decode from file, 2 decode from memory, 3 encode to file,
  // 4 encode to memory, 5 clear the data. Header, progress and error events go to an owner that
  // implements IMimePartListener.
  internal class MimeEngine : ByteConstants {
    public const int ActionDecodeFile = 1;
    public const int ActionDecodeMemory = 2;
    public const int ActionEncodeFile = 3;
    public const int ActionEncodeMemory = 4;
    public const int ActionResetData = 5;

    private IMimePartListener listener;
    private ObjectList parts = new ObjectList();
    private ObjectList messageHeaders = new ObjectList();
    private byte[] message = new byte[0];
    private string boundary = "";
    private string contentType = "";
    private string contentTypeAttr = "";
    private string outputFile = "";
    private bool includeHeaders = false;
    private bool dontFoldHeaders;
    private int messageLimit = -1;
    private int maxParts;
    private string productName = "";
    private string productCode = "";

    public MimeEngine(object owner, object context) : base(owner) {
      listener = owner as IMimePartListener;
      if (context != null) {
        SyncRoot = context;
      }
    }

    public ObjectList GetParts() { return parts; }
    public ObjectList _cJc() { return parts; }
    public ObjectList _LMD() { return messageHeaders; }

    public string GetBoundary() { return boundary; }
    public string _KxG() { return boundary; }
    public void SetBoundary(string value) { boundary = value == null ? "" : value; }
    public void _vHb(string value) { SetBoundary(value); }

    public string GetContentType() { return contentType; }
    public string _Zui() { return contentType; }
    public void SetContentType(string value) {
      ContentPart.SplitValue(value, out contentType, out string attr);
      if (attr.Length > 0) {
        contentTypeAttr = attr;
      }
    }
    public void _yyj(string value) { SetContentType(value); }
    public string _jvj() { return contentTypeAttr; }
    public void _GSc(string value) { contentTypeAttr = value == null ? "" : value.Trim(); }

    public byte[] GetMessageBytes() { return message; }
    public byte[] _oC() { return message; }
    public void SetMessage(byte[] value) { message = value == null ? new byte[0] : value; }
    public void _Oli(byte[] value) { SetMessage(value); }

    public string _gEb() { return GetCharset(); }
    public object _1IC() { return GetSyncRoot(); }
    public void _aZI(object value) { SetSyncRoot(value); }
    public void _FhA(string value) { productName = value; }
    public void _6mc(string value) { productCode = value; }

    // An error from an event handler of the owner; thrown once the event returns.
    public void _N0G(NativeException e) { SetPendingException(e); }

    public void SetMessageLimit(int value) { messageLimit = value; }
    public void SetIncludeHeaders(bool value) { includeHeaders = value; }
    public bool GetDontFoldHeaders() { return dontFoldHeaders; }
    public void SetDontFoldHeaders(bool value) { dontFoldHeaders = value; }
    public void SetOutputFile(byte[] fileName) { outputFile = StringUtil.BytesToString(fileName); }
    // The mailers' calls (as their async twin MessageComposer names them: SetMaxParts, RemovePart): the part
    // limit, and dropping the parts from an index on (the attachments of the previous message).
    public void SetOptions(int value) { maxParts = value; }
    public void _x6F(int value) { SetOptions(value); }
    public void SetMode(int index) {
      while (parts.Count > index) {
        parts.RemoveAt(parts.Count - 1);
      }
    }

    public string _sjA(string text) { return Config(text); }

    protected internal override string ApplyConfigSetting(PropertyRequest request) {
      return HandleProperty(request);
    }

    protected internal virtual string HandleProperty(PropertyRequest request) {
      if (request.Is("DontFoldHeaders")) {
        if (request.IsGet()) {
          return dontFoldHeaders.ToString();
        }
        dontFoldHeaders = request.GetBool();
        return "";
      }
      if (request.Is("IncludeHeaders")) {
        if (request.IsGet()) {
          return includeHeaders.ToString();
        }
        includeHeaders = request.GetBool();
        return "";
      }
      if (request.Is("MaxParts")) {
        if (request.IsGet()) {
          return maxParts.ToString();
        }
        maxParts = request.GetInt();
        return "";
      }
      return GetFeature(request);
    }

    // The message headers as text, each line ending in CRLF.
    public string _zxE() {
      TextBuffer text = new TextBuffer();
      for (int i = 0; i < messageHeaders.Count; i++) {
        Header2 h = (Header2)messageHeaders[i];
        ContentPart.AppendLine(text, h.GetHeaderName() + ": " + h.GetHeaderValue(), !dontFoldHeaders);
      }
      return text.ToText();
    }

    public void _YaG(string value) {
      HeaderParser.ParseInto(messageHeaders, value);
    }

    // The names the mailer engine uses.
    public void AddHeaders(string text) {
      ObjectList list = new ObjectList();
      HeaderParser.ParseInto(list, text);
      messageHeaders.AddRange(list);
    }
    public string GetHeaders() { return _zxE(); }
    public void EncodeToMemory() { DoAction(ActionEncodeMemory); }
    public byte[] GetMessage() { return message; }
    public ContentPart GetPart(int index) { return Part(index); }
    public void SetPartBody(int index, byte[] body) { _I4B(index, body); }
    public void SetPartContentType(int index, string type) { _DWE(index, type); }
    public void SetPartContentTypeAttr(int index, string attr) { _KZe(index, attr); }
    public void SetPartEncoding(int index, int encoding) { _Hnf(index, encoding); }

    // Part setters of the HTML mailer.
    private ContentPart Part(int index) {
      if (index < 0 || index >= parts.Count) {
        throw new NativeException(280, "Invalid part index.");
      }
      if (parts[index] == null) {
        parts[index] = new ContentPart();
      }
      return (ContentPart)parts[index];
    }
    public void _I4B(int index, byte[] body) { Part(index).SetData(body); }
    public void _DWE(int index, string type) { Part(index).SetName(type); }
    public void _Hnf(int index, int encoding) { Part(index).SetEncoding(encoding); }
    public void _KZe(int index, string attr) { Part(index).SetContentTypeAttr(attr); }
    public void _JMd(int index, string headers) { Part(index).SetHeaders(headers); }
    public void _mSb(int index, string file) { Part(index).set_DecodedFile(file); }
    public void _lLH(int index, string id) { Part(index).SetContentId(id); }
    public void _W6e(int index, string disposition) { Part(index).SetDisposition(disposition); }

    public void DoAction(int action) {
      lock (SyncRoot) {
        switch (action) {
          case ActionDecodeFile:
            DecodeFile(StringUtil.BytesToString(message));
            break;
          case ActionDecodeMemory:
            Decode(message);
            break;
          case ActionEncodeFile:
            EncodeFile(outputFile.Length > 0 ? outputFile : StringUtil.BytesToString(message));
            break;
          case ActionEncodeMemory:
            MemoryStream ms = new MemoryStream();
            Encode(ms, false);
            if (messageLimit > 0 && ms.Length > messageLimit) {
              throw new NativeException(287, "The message is larger than the message limit.");
            }
            message = ms.ToArray();
            break;
          case ActionResetData:
            message = new byte[0];
            messageHeaders.Clear();
            parts.Clear();
            break;
        }
      }
    }

    public void _Xph() { DoAction(ActionDecodeFile); }
    public void _amc() { DoAction(ActionDecodeMemory); }
    public void _KeF() { DoAction(ActionEncodeFile); }
    public void _zde() { DoAction(ActionEncodeMemory); }
    public void _rqb() { DoAction(ActionResetData); }

    public void _wqD() {
      DoAction(ActionResetData);
      boundary = "";
      contentType = "";
      contentTypeAttr = "";
      outputFile = "";
    }

    public void _neg(ByteStream input) {
      if (input == null) {
        throw new NativeException(289, "No input stream.");
      }
      lock (SyncRoot) {
        Decode(input.ReadAllBytes());
      }
    }

    public void _a3j(ByteStream output) {
      if (output == null) {
        throw new NativeException(287, "No output stream.");
      }
      lock (SyncRoot) {
        Encode(ByteStream.ToStream(output), false);
      }
    }

    public byte[] _MDd(int index) {
      return Part(index).GetBody();
    }

    // Writes the decoded part to its file (the part's file name in the temporary folder when it
    // has none) and returns the file's path.
    public string _FoB(int index) {
      ContentPart part = Part(index);
      byte[] body = part.GetBody();
      string file = (string)part.get_DecodedFile();
      if (file.Length == 0) {
        string name = part.GetContentName().Length > 0 ? part.GetContentName() : part.GetName();
        name = name.Length > 0 ? Path.GetFileName(name) : "part" + index + ".dat";
        file = Path.Combine(Path.GetTempPath(), name);
      }
      try {
        File.WriteAllBytes(file, body);
      }
      catch (Exception e) {
        throw new NativeException(e, FileWriteErrorCode, "Cannot write file \"" + file + "\": " + e.Message);
      }
      return file;
    }

    public void _oki(int index, ByteStream output) {
      byte[] body = Part(index).GetBody();
      output.WriteRange(body, 0, body.Length);
      output.Flush();
    }

    private void EncodeFile(string file) {
      if (file.Length == 0) {
        throw new NativeException(ErrorCannotOpenFile, "No output file.");
      }
      try {
        using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write)) {
          Encode(fs, includeHeaders);
        }
      }
      catch (IOException e) {
        throw new NativeException(e, FileWriteErrorCode, "Cannot write file \"" + file + "\": " + e.Message);
      }
    }

    private void DecodeFile(string file) {
      byte[] data;
      try {
        data = File.ReadAllBytes(file);
      }
      catch (Exception e) {
        throw new NativeException(e, ErrorCannotOpenFile, "Cannot open file \"" + file + "\": " + e.Message);
      }
      Decode(data);
    }

    // Builds the message headers, then writes (headers and) the body: each part after a boundary
    // line, then the closing boundary.
    private void Encode(Stream output, bool withHeaders) {
      Fire(0);
      if (boundary.Length == 0) {
        byte[] random = new byte[12];
        new System.Security.Cryptography.RNGCryptoServiceProvider().GetBytes(random);
        boundary = "=_" + StringUtil.ToHex(random);
      }
      string type = contentType.Length > 0 ? contentType : "multipart/mixed";
      string typeLine = type + "; boundary=\"" + boundary + "\"" + (contentTypeAttr.Length > 0 ? "; " + contentTypeAttr : "");
      ObjectList headers = new ObjectList();
      headers.Add(new Header2("MIME-Version", "1.0"));
      headers.Add(new Header2("Content-Type", typeLine));
      for (int i = 0; i < messageHeaders.Count; i++) {
        Header2 h = (Header2)messageHeaders[i];
        if (!h.IsNamed("MIME-Version") && !h.IsNamed("Content-Type")) {
          headers.Add(h);
        }
      }
      messageHeaders = headers;
      if (withHeaders) {
        Write(output, _zxE() + "\r\n");
      }
      for (int i = 0; i < parts.Count; i++) {
        ContentPart part = parts[i] as ContentPart ?? new ContentPart();
        part.ApplyFileDefaults();
        Write(output, "--" + boundary + "\r\n" + part.BuildHeaders(!dontFoldHeaders) + "\r\n");
        byte[] body = EncodeBody(part.GetBody(), part.GetEncoding());
        output.Write(body, 0, body.Length);
        Write(output, "\r\n");
        Fire((i + 1) * 100 / (parts.Count + 1));
      }
      Write(output, "--" + boundary + "--\r\n");
      output.Flush();
      Fire(100);
    }

    private static void Write(Stream output, string text) {
      byte[] b = StringUtil.GetBytes(text);
      output.Write(b, 0, b.Length);
    }

    private void Fire(int percent) {
      if (listener != null) {
        listener.FireProgress(percent);
        CheckPendingException();
      }
    }

    // Parses the headers (kept ones, or those at the start of the data) and splits the body on
    // the boundary into parts, each with its content decoded.
    private void Decode(byte[] data) {
      Fire(0);
      string text = StringUtil.BytesToString(data);
      int bodyStart = 0;
      if (!HasContentType(messageHeaders)) {
        int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
        int colon = text.IndexOf(':');
        if (end > 0 && colon > 0 && colon < end) {
          HeaderParser.ParseInto(messageHeaders, text.Substring(0, end + 2));
          bodyStart = end + 4;
        }
      }
      ContentPart root = new ContentPart();
      root.SetHeaderList(messageHeaders, listener, -1);
      CheckPendingException();
      contentType = root.GetContentType();
      string bound = ContentPart.ParamValue((string)root.get_ContentTypeAttr(), "boundary");
      contentTypeAttr = ContentPart.RemoveParam((string)root.get_ContentTypeAttr(), "boundary");
      parts.Clear();
      if (!contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase)) {
        root.SetData(DecodeBody(StringUtil.GetBytes(text.Substring(bodyStart)), root.GetEncoding()));
        parts.Add(root);
        Fire(100);
        return;
      }
      if (bound.Length == 0) {
        throw new NativeException(282, "No boundary found in the Content-Type header.");
      }
      boundary = bound;
      string delimiter = "--" + bound;
      int pos = FindDelimiter(text, delimiter, bodyStart);
      while (pos >= 0) {
        int lineEnd = text.IndexOf("\r\n", pos, StringComparison.Ordinal);
        if (string.CompareOrdinal(text, pos + delimiter.Length, "--", 0, 2) == 0 || lineEnd < 0) {
          break;
        }
        int next = FindDelimiter(text, delimiter, lineEnd);
        int partEnd = next < 0 ? text.Length : next - 2;
        if (maxParts > 0 && parts.Count >= maxParts) {
          break;
        }
        parts.Add(ParsePart(text.Substring(lineEnd + 2, Math.Max(0, partEnd - lineEnd - 2)), parts.Count));
        Fire(next < 0 ? 99 : next * 100 / text.Length);
        pos = next;
      }
      Fire(100);
    }

    private static bool HasContentType(ObjectList headers) {
      return HeaderParser.FindHeader(headers, "Content-Type") != null;
    }

    // A delimiter starts a line: at the body start or after a CRLF.
    private static int FindDelimiter(string text, string delimiter, int from) {
      if (string.CompareOrdinal(text, from, delimiter, 0, delimiter.Length) == 0) {
        return from;
      }
      int i = text.IndexOf("\r\n" + delimiter, from, StringComparison.Ordinal);
      return i < 0 ? -1 : i + 2;
    }

    private ContentPart ParsePart(string text, int index) {
      string head = "";
      string body = text;
      if (text.StartsWith("\r\n", StringComparison.Ordinal)) {
        body = text.Substring(2);
      }
      else {
        int end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
        if (end >= 0) {
          head = text.Substring(0, end + 2);
          body = text.Substring(end + 4);
        }
      }
      ObjectList list = new ObjectList();
      HeaderParser.ParseInto(list, head);
      ContentPart part = new ContentPart();
      part.SetHeaderList(list, listener, index);
      CheckPendingException();
      int encoding = part.GetEncoding();
      part.SetData(DecodeBody(StringUtil.GetBytes(body), encoding));
      part.SetEncoding(encoding);
      return part;
    }

    internal static byte[] EncodeBody(byte[] data, int encoding) {
      switch (encoding) {
        case 1:
          return EncodeQuotedPrintable(data);
        case 2:
          return StringUtil.GetBytes(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks));
        case 5:
          return EncodeUu(data);
        default:
          return data;
      }
    }

    internal static byte[] DecodeBody(byte[] data, int encoding) {
      try {
        switch (encoding) {
          case 1:
            return DecodeQuotedPrintable(data);
          case 2:
            return Convert.FromBase64String(StringUtil.BytesToString(data).Replace("\r", "").Replace("\n", "").Trim());
          case 5:
            return DecodeUu(data);
          default:
            return data;
        }
      }
      catch (FormatException e) {
        throw new NativeException(e, 286, "Malformed part content: " + e.Message);
      }
    }

    // Quoted-printable (RFC 2045): lines of at most 76 characters, soft breaks "=", CRLF kept.
    private static byte[] EncodeQuotedPrintable(byte[] data) {
      StringBuilder sb = new StringBuilder();
      int lineLength = 0;
      for (int i = 0; i < data.Length; i++) {
        int b = data[i];
        if (b == '\r' && i + 1 < data.Length && data[i + 1] == '\n') {
          sb.Append("\r\n");
          lineLength = 0;
          i++;
          continue;
        }
        bool lineEnds = i + 1 == data.Length || data[i + 1] == '\r';
        string token = (b >= 33 && b <= 126 && b != '=') || ((b == ' ' || b == '\t') && !lineEnds)
          ? ((char)b).ToString() : "=" + b.ToString("X2");
        if (lineLength + token.Length > 75) {
          sb.Append("=\r\n");
          lineLength = 0;
        }
        sb.Append(token);
        lineLength += token.Length;
      }
      return StringUtil.GetBytes(sb.ToString());
    }

    private static byte[] DecodeQuotedPrintable(byte[] data) {
      MemoryStream ms = new MemoryStream();
      for (int i = 0; i < data.Length; i++) {
        if (data[i] != '=') {
          ms.WriteByte(data[i]);
          continue;
        }
        if (i + 2 < data.Length && data[i + 1] == '\r' && data[i + 2] == '\n') {
          i += 2;
        }
        else if (i + 1 < data.Length && data[i + 1] == '\n') {
          i += 1;
        }
        else if (i + 2 < data.Length && Uri.IsHexDigit((char)data[i + 1]) && Uri.IsHexDigit((char)data[i + 2])) {
          ms.WriteByte(Convert.ToByte(StringUtil.BytesToString(new byte[] { data[i + 1], data[i + 2] }), 16));
          i += 2;
        }
        else {
          ms.WriteByte(data[i]);
        }
      }
      return ms.ToArray();
    }

    // uuencode: "begin 644 data", lines of 45 bytes, "`" then "end".
    private static byte[] EncodeUu(byte[] data) {
      StringBuilder sb = new StringBuilder("begin 644 data\r\n");
      for (int i = 0; i < data.Length; i += 45) {
        int n = Math.Min(45, data.Length - i);
        sb.Append((char)(32 + n));
        for (int j = 0; j < n; j += 3) {
          int v = (data[i + j] << 16) | ((j + 1 < n ? data[i + j + 1] : 0) << 8) | (j + 2 < n ? data[i + j + 2] : 0);
          for (int k = 18; k >= 0; k -= 6) {
            int c = (v >> k) & 63;
            sb.Append(c == 0 ? '`' : (char)(32 + c));
          }
        }
        sb.Append("\r\n");
      }
      sb.Append("`\r\nend\r\n");
      return StringUtil.GetBytes(sb.ToString());
    }

    private static byte[] DecodeUu(byte[] data) {
      MemoryStream ms = new MemoryStream();
      foreach (string raw in StringUtil.BytesToString(data).Split('\n')) {
        string line = raw.TrimEnd('\r');
        if (line.Length == 0 || line.StartsWith("begin ", StringComparison.Ordinal)) {
          continue;
        }
        if (line == "end") {
          break;
        }
        int n = (line[0] - 32) & 63;
        for (int j = 1, written = 0; written < n && j + 3 < line.Length + 1; j += 4) {
          int v = 0;
          for (int k = 0; k < 4; k++) {
            v = (v << 6) | (j + k < line.Length ? (line[j + k] - 32) & 63 : 0);
          }
          for (int k = 16; k >= 0 && written < n; k -= 8, written++) {
            ms.WriteByte((byte)(v >> k));
          }
        }
      }
      return ms.ToArray();
    }
  }
}
