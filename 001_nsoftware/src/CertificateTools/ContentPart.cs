using System;
using System.IO;
using Asn1Support;

namespace CertificateTools {
  // Absent MIME part, written from its callers (MimeEngine, the form and upload requests, FormData,
  // FormDataPart, MimeAttachment, the MIMEPart wrapper). A part holds its headers as fields (content
  // type, disposition, id, transfer encoding, the "name" and "filename" parameters), the other header
  // lines (_ALJ), and its decoded content as bytes, a stream or a file to read (source name).
  // Encodings are numbered as MIMEPartEncodings: 0 7bit, 1 quoted-printable, 2 base64, 3 8bit,
  // 4 binary, 5 uuencode.
  internal class ContentPart : ICloneable {
    internal static readonly string[] EncodingNames = { "7bit", "quoted-printable", "base64", "8bit", "binary", "x-uuencode" };

    protected internal string contentType = "";
    protected internal ObjectList _ALJ = new ObjectList();
    private string contentTypeAttr = "";
    private string disposition = "";
    private string dispositionAttr = "";
    private string contentId = "";
    private string partName = "";
    private string contentName = "";
    private string sourceName = "";
    private string transferEncoding = null;
    private string charset = "";
    private int encoding = 0;
    private byte[] data;
    private ByteStream stream;

    public ContentPart() {
    }

    public ContentPart(string decodedFile) {
      SetSourceName(decodedFile);
    }

    public ContentPart(byte[] decoded) {
      SetData(decoded);
    }

    public ContentPart(ByteStream input) {
      AttachStream(input);
    }

    public ContentPart(ByteStream input, string encodingName) {
      if (encodingName != null && encodingName.Length > 0) {
        SetTransferEncoding(encodingName);
      }
      AttachStream(input);
    }

    public virtual object Clone() {
      return MemberwiseClone();
    }

    // Content type ("type/subtype"; text after ';' replaces the attributes, which are kept otherwise).
    public virtual void SetName(string value) {
      string attr;
      SplitValue(value, out contentType, out attr);
      if (attr.Length > 0) {
        contentTypeAttr = attr;
        charset = ParamValue(contentTypeAttr, "charset");
      }
    }

    public virtual string GetContentType() {
      return contentType;
    }

    public string GetContentTypeAttr() {
      return contentTypeAttr;
    }

    public void SetContentTypeAttr(string value) {
      contentTypeAttr = value == null ? "" : value.Trim();
      charset = ParamValue(contentTypeAttr, "charset");
    }

    // The "name" parameter (form field name, or the name of an attachment).
    public virtual void SetFileName(string value) {
      partName = value == null ? "" : value;
    }

    public void _7xF(string value) {
      SetFileName(value);
    }

    public string GetName() {
      return partName;
    }

    // The "filename" parameter of the disposition.
    public virtual void SetContentName(string value) {
      contentName = value == null ? "" : value;
    }

    public string GetContentName() {
      return contentName;
    }

    // The file name shown in the disposition, set without the subclasses' handling.
    public void SetDisplayName(string value) {
      contentName = value == null ? "" : value;
    }

    public string GetMediaType() {
      return GetContentType();
    }

    public void SetMediaType(string value) {
      SetName(value);
    }

    public void SetDisposition(string value) {
      SplitValue(value, out disposition, out dispositionAttr);
    }

    public void _wvH(string value) {
      SetDisposition(value);
    }

    public string GetDisposition() {
      return disposition;
    }

    // A file the decoded content is read from (or was written to).
    public void SetSourceName(string value) {
      sourceName = value == null ? "" : value;
    }

    public void SetSourcePath(string value) {
      SetSourceName(value);
    }

    // A part read from a file with no content type (an attachment or an embedded image) is sent as the
    // async twin MimePart sends it: named after the file's leaf name, an attachment unless a disposition is
    // set, with the type (and encoding) its extension gives, else application/octet-stream in base64.
    // Form-data parts keep theirs.
    private static readonly string[] FileTypes = { "bmp image/bmp 1", "css text/css 1", "gif image/gif 1", "htm text/html 1",
      "html text/html 1", "jpg image/jpeg 2", "jpeg image/jpeg 2", "pdf application/pdf 2", "png image/png 2", "tif image/tiff 2",
      "tiff image/tiff 2", "txt text/plain 1", "xml text/xml 1", "zip application/x-compressed 2" };
    internal void ApplyFileDefaults() {
      if (contentType.Length > 0 || sourceName.Length == 0 || data != null || stream != null || StringUtil.EqualsIgnoreCase(disposition, "form-data")) {
        return;
      }
      string leaf = System.IO.Path.GetFileName(sourceName);
      if (partName.Length == 0) partName = leaf;
      if (contentName.Length == 0) contentName = leaf;
      if (disposition.Length == 0) disposition = "attachment";
      string ext = System.IO.Path.GetExtension(leaf).TrimStart('.').ToLowerInvariant();
      SetName("application/octet-stream");
      SetEncoding(2);
      foreach (string entry in FileTypes) {
        string[] f = entry.Split(' ');
        if (f[0] == ext) {
          SetName(f[1]);
          SetEncoding(int.Parse(f[2]));
        }
      }
    }

    public string GetSourceName() {
      return sourceName;
    }
    // The HTML mailer's names of the display name, source name, media type and encoding (MimeMailer's plain names).
    public void _uYg(string value) { SetDisplayName(value); }
    public string _LuB() { return GetSourceName(); }
    public string _h9A() { return GetMediaType(); }
    public void _FGc(string value) { SetMediaType(value); }
    public int _6dI() { return GetEncoding(); }
    public void _V2g(int value) { SetEncoding(value); }

    public void SetEncoding(int value) {
      encoding = value;
      transferEncoding = null;
    }

    public int GetEncoding() {
      return encoding;
    }

    // The Content-Transfer-Encoding text; a known name also selects the encoding.
    public void SetTransferEncoding(string value) {
      transferEncoding = value == null ? "" : value.Trim();
      int index = EncodingIndex(transferEncoding);
      if (index >= 0) {
        encoding = index;
      }
    }

    protected internal virtual string GetTransferEncoding() {
      if (transferEncoding != null) {
        return transferEncoding;
      }
      return encoding >= 0 && encoding < EncodingNames.Length ? EncodingNames[encoding] : "";
    }

    internal static int EncodingIndex(string name) {
      if (StringUtil.EqualsIgnoreCase(name, "uuencode") || StringUtil.EqualsIgnoreCase(name, "x-uue")) {
        return 5;
      }
      for (int i = 0; i < EncodingNames.Length; i++) {
        if (StringUtil.EqualsIgnoreCase(EncodingNames[i], name)) {
          return i;
        }
      }
      return -1;
    }

    public string GetCharset() {
      return charset;
    }

    // Content given as bytes replaces a stream or file.
    public void SetData(byte[] value) {
      data = value == null ? new byte[0] : value;
      stream = null;
      sourceName = "";
    }

    public void SetDecodedString(byte[] value, int offset, int length) {
      SetData(StringUtil._cQj(value, offset, length));
    }

    public void AttachBytes(byte[] value) {
      SetData(value);
    }

    public void AttachBytesRange(byte[] buffer, int offset, int length) {
      SetData(buffer == null ? null : StringUtil._cQj(buffer, offset, length));
    }

    public void AttachStream(ByteStream value) {
      stream = value;
      if (value != null) {
        data = null;
      }
    }

    public ByteStream GetStream() {
      return stream;
    }

    public byte[] GetBytes() {
      return data;
    }

    // The decoded content: the bytes, else the stream read to its end, else the source file.
    public byte[] GetBody() {
      if (data != null) {
        return data;
      }
      if (stream != null) {
        return stream.ReadAllBytes();
      }
      if (sourceName.Length > 0) {
        try {
          return File.ReadAllBytes(sourceName);
        }
        catch (Exception e) {
          throw new NativeException(e, ByteConstants.ErrorCannotOpenFile, "Cannot open file \"" + sourceName + "\": " + e.Message);
        }
      }
      return new byte[0];
    }

    public long GetSize() {
      if (data != null) {
        return data.Length;
      }
      if (sourceName.Length > 0 && File.Exists(sourceName)) {
        return new FileInfo(sourceName).Length;
      }
      return 0;
    }

    public void SetContentId(string value) {
      contentId = value == null ? "" : value;
    }

    public string GetContentId() {
      return contentId;
    }

    // Header text: the known headers set the fields, the others are kept as they are.
    public void SetHeaders(string text) {
      ObjectList list = new ObjectList();
      HeaderParser.ParseInto(list, text);
      SetHeaderList(list, null, -1);
    }

    internal void SetHeaderList(ObjectList list, IMimePartListener listener, int partIndex) {
      _ALJ.Clear();
      for (int i = 0; i < list.Count; i++) {
        Header2 h = (Header2)list[i];
        string value = HeaderParser.UnfoldHeader(h.GetHeaderValue());
        if (listener != null) {
          listener.FireHeader(partIndex, h.GetHeaderName(), StringUtil.GetBytes(value));
        }
        if (h.IsNamed("Content-Type")) {
          SetName(value);
          if (partName.Length == 0) {
            partName = ParamValue(contentTypeAttr, "name");
          }
          contentTypeAttr = RemoveParam(contentTypeAttr, "name");
        }
        else if (h.IsNamed("Content-Disposition")) {
          SetDisposition(value);
          string n = ParamValue(dispositionAttr, "name");
          if (n.Length > 0) {
            partName = n;
          }
          contentName = ParamValue(dispositionAttr, "filename");
          dispositionAttr = RemoveParam(RemoveParam(dispositionAttr, "name"), "filename");
        }
        else if (h.IsNamed("Content-Transfer-Encoding")) {
          SetTransferEncoding(value);
        }
        else if (h.IsNamed("Content-ID")) {
          contentId = value;
        }
        else {
          _ALJ.Add(new Header2(h.GetHeaderName(), value));
        }
      }
    }

    // The header block of this part, each line ending in CRLF.
    public string GetHeaders() {
      return BuildHeaders(true);
    }

    internal string BuildHeaders(bool fold) {
      TextBuffer text = new TextBuffer();
      bool formData = StringUtil.EqualsIgnoreCase(disposition, "form-data");
      string type = GetContentType();
      if (type.Length > 0) {
        string line = "Content-Type: " + type + Attr(contentTypeAttr);
        if (!formData && partName.Length > 0) {
          line += "; name=\"" + partName + "\"";
        }
        AppendLine(text, line, fold);
      }
      string disp = disposition;
      if (disp.Length == 0 && contentName.Length > 0) {
        disp = "attachment";
      }
      if (disp.Length > 0) {
        string line = "Content-Disposition: " + disp;
        if (formData) {
          line += "; name=\"" + partName + "\"";
        }
        if (contentName.Length > 0) {
          line += "; filename=\"" + contentName + "\"";
        }
        AppendLine(text, line + Attr(dispositionAttr), fold);
      }
      if (contentId.Length > 0) {
        AppendLine(text, "Content-ID: " + contentId, fold);
      }
      string cte = GetTransferEncoding();
      if (cte.Length > 0) {
        AppendLine(text, "Content-Transfer-Encoding: " + cte, fold);
      }
      for (int i = 0; i < _ALJ.Count; i++) {
        Header2 h = (Header2)_ALJ[i];
        AppendLine(text, h.GetHeaderName() + ": " + h.GetHeaderValue(), fold);
      }
      return text.ToText();
    }

    private static string Attr(string attr) {
      return attr.Length > 0 ? "; " + attr : "";
    }

    // Lines past 76 characters are folded after a "; " when folding is on.
    internal static void AppendLine(TextBuffer text, string line, bool fold) {
      if (fold) {
        int start = 0;
        while (line.Length - start > 76) {
          int cut = line.IndexOf("; ", start + 1, StringComparison.Ordinal);
          if (cut < 0) {
            break;
          }
          text.AppendString(line.Substring(start, cut + 1 - start) + "\r\n\t");
          start = cut + 2;
        }
        line = line.Substring(start);
      }
      text.AppendString(line + "\r\n");
    }

    internal static void SplitValue(string value, out string main, out string attr) {
      value = value == null ? "" : value;
      int semi = value.IndexOf(';');
      if (semi > 0) {
        main = value.Substring(0, semi).Trim();
        attr = value.Substring(semi + 1).Trim();
      }
      else {
        main = value.Trim();
        attr = "";
      }
    }

    // The value of one "name=value" parameter in a "; "-separated list, unquoted ("" when absent).
    internal static string ParamValue(string attrs, string name) {
      foreach (string p in SplitParams(attrs)) {
        int eq = p.IndexOf('=');
        if (eq > 0 && StringUtil.EqualsIgnoreCase(p.Substring(0, eq).Trim(), name)) {
          string v = p.Substring(eq + 1).Trim();
          if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"') {
            v = v.Substring(1, v.Length - 2);
          }
          return v;
        }
      }
      return "";
    }

    internal static string RemoveParam(string attrs, string name) {
      string result = "";
      foreach (string p in SplitParams(attrs)) {
        int eq = p.IndexOf('=');
        string key = eq > 0 ? p.Substring(0, eq).Trim() : p.Trim();
        if (key.Length == 0 || StringUtil.EqualsIgnoreCase(key, name)) {
          continue;
        }
        result += (result.Length > 0 ? "; " : "") + p.Trim();
      }
      return result;
    }

    // Splits on ';' outside double quotes.
    private static System.Collections.Generic.List<string> SplitParams(string attrs) {
      System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
      if (attrs == null) {
        return list;
      }
      bool quoted = false;
      int start = 0;
      for (int i = 0; i < attrs.Length; i++) {
        if (attrs[i] == '"') {
          quoted = !quoted;
        }
        else if (attrs[i] == ';' && !quoted) {
          list.Add(attrs.Substring(start, i - start));
          start = i + 1;
        }
      }
      list.Add(attrs.Substring(start));
      return list;
    }

    // The names the MIMEPart wrapper uses.
    public object get_ContentDisposition() { return disposition; }
    public void set_ContentDisposition(string value) { SetDisposition(value); }
    public object get_ContentDispositionAttr() { return dispositionAttr; }
    public void set_ContentDispositionAttr(string value) { dispositionAttr = value == null ? "" : value.Trim(); }
    public object get_ContentId() { return contentId; }
    public void set_ContentId(string value) { SetContentId(value); }
    public object get_ContentType() { return GetContentType(); }
    public void set_ContentType(string value) { SetName(value); }
    public object get_ContentTypeAttr() { return contentTypeAttr; }
    public void set_ContentTypeAttr(string value) { SetContentTypeAttr(value); }
    public object get_Charset() { return charset; }
    public object get_DecodedFile() { return sourceName; }
    public void set_DecodedFile(string value) { data = null; stream = null; SetSourceName(value); }
    public object get_DecodedStringB() { return GetBody(); }
    public void set_DecodedStringB(byte[] value) { SetData(value); }
    public object get_Encoding() { return encoding; }
    public void set_Encoding(int value) { SetEncoding(value); }
    public object get_FileName() { return contentName; }
    public void set_FileName(string value) { SetContentName(value); }
    public object get_Name() { return partName; }
    public void set_Name(string value) { partName = value == null ? "" : value; }
    public object get_Headers() { return BuildHeaders(false); }
    public void set_Headers(string value) { SetHeaders(value); }
    public ByteStream get_PartInputStream() { return stream; }
    public void set_PartInputStream(ByteStream value) { AttachStream(value); }
    public object get_Size() { return (int)GetSize(); }
  }
}
