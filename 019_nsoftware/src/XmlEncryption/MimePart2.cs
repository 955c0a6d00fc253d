/*
 * Holds one MIME body part: its content type, disposition, transfer encoding, names, charset and
 * body, which is kept as bytes, as text or behind a pending container. Setters split incoming
 * header values into a main value plus parameters, and BuildHeaders puts the fields back together
 * into Header entries that GetHeaders and GetHeaderText return when no explicit header list is
 * stored. Content can be deferred: a part created with loaded false keeps its IMimeContainer until
 * GetData, GetTextContent or their async forms call Commit, which lets the container fill the part
 * and then drops it. A static extension table supplies a default media type and transfer encoding
 * when a file name is assigned.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace XmlEncryption {

  // MIME content type, charset & params
  internal sealed class MimePart2:KeyContainerBase {

    /// <summary>
    /// Positions in this array are the EncodingIndex values (1 is quoted-printable, 2 is base64, 5
    /// is uuencode), so SetEncodingIndex, SetTransferEncoding and the extension table all depend on
    /// this order.
    /// </summary>
    private static readonly string[] encodingNames = {"7bit", "quoted-printable", "base64", "8bit", "binary", "uuencode"};

    /// <summary>
    /// Characters that SanitizeFileName rewrites to an underscore, in addition to the control range
    /// 0 to 31.
    /// </summary>
    private static readonly char[] badFileNameChars = new char[] {'\\','/','\"', ':', '?', '*', '<', '>', '|'};

    /// <summary>
    /// Maps a lowercase extension without its dot to a two-element array of media type and transfer
    /// encoding name; it is filled once by the static constructor.
    /// </summary>
    private static readonly Hashtable extTypeMap = new Hashtable();

    /// <summary>
    /// Returned by GetHeaders; only when this list is empty is it rebuilt from the fields, so a
    /// list stored through SetHeaders takes precedence over later field changes.
    /// </summary>
    protected internal EntryList MimeHeaders = new EntryList();
    protected internal EntryList OtherHeaders = new EntryList();

    protected internal string ContentType = "";
    protected internal string ExtraParameters = "";
    protected internal string ContentId = "";
    protected internal string Disposition = "";
    protected internal string DispositionParameters = "";
    protected internal string TransferEncoding = "";
    protected internal string FileName = "";
    protected internal string Name = "";
    protected internal string TextContent = "";
    protected internal string Boundary = "";
    protected internal string Charset = "";

    protected internal ByteStream Stream = null;
    protected internal ByteStream PendingStream = null;

    /// <summary>
    /// SetData substitutes the shared empty array for null, so Length checks on Data elsewhere do
    /// not meet null through that path.
    /// </summary>
    public byte[] Data = EmptyBytes.S;
    /// <summary>
    /// -1 means no recognized transfer encoding; any other value is an index into encodingNames.
    /// </summary>
    public int EncodingIndex = -1;
    /// <summary>
    /// False while the body still has to be fetched from container; Commit and SetData set it to
    /// true.
    /// </summary>
    protected internal bool Loaded = true;

    // source of the content, used until the content has been loaded
    private IMimeContainer container = null;

    /// <summary>
    /// Commit resets StreamOffset to 0 and DataLength to Data.Length; while the part is not loaded,
    /// GetSize reports DataLength cast to int, which is -1 if it was never set.
    /// </summary>
    public long StreamOffset = -1L;
    public long DataLength = -1L;
    public long SizeHint = -1L;
    public long LengthHint = -1L;

    private bool prepared = false;

    /// <summary>
    /// Every entry pairs a media type with either quoted-printable (index 1) or base64 (index 2);
    /// keys are lowercase because both lookups lowercase the extension with the invariant culture.
    /// </summary>
    static MimePart2() {
      DictionaryHelper.p(extTypeMap, "avi", new string[]{"video/avi", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "bmp", new string[]{"image/bmp", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "com", new string[]{"application/octet-stream", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "css", new string[]{"text/css", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "doc", new string[]{"application/msword", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "exe", new string[]{"application/octet-stream", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "gif", new string[]{"image/gif", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "gz", new string[]{"application/gzip", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "htm", new string[]{"text/html", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "html", new string[]{"text/html", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "jpg", new string[]{"image/jpeg", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "jpeg", new string[]{"image/jpeg", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "mid", new string[]{"audio/midi", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "midi", new string[]{"audio/midi", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "mjpg", new string[]{"video/x-motion-jpeg", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "mov", new string[]{"video/quicktime", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "mp2", new string[]{"audio/mpeg", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "mp3", new string[]{"audio/mpeg", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "mpeg", new string[]{"video/mpeg", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "mpg", new string[]{"video/mpeg", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "pdf", new string[]{"application/pdf", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "png", new string[]{"image/png", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "ppt", new string[]{"application/mspowerpoint", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "sgm", new string[]{"text/sgml", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "sgml", new string[]{"text/sgml", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "swf", new string[]{"application/x-shockwave-flash", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "tar", new string[]{"application/x-tar", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "tif", new string[]{"image/tiff", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "tiff", new string[]{"image/tiff", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "txt", new string[]{"text/plain", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "wav", new string[]{"audio/wav", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "wma", new string[]{"audio/x-ms-wma", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "wmv", new string[]{"video/x-ms-wmv", encodingNames[2]});
      DictionaryHelper.p(extTypeMap, "xml", new string[]{"text/xml", encodingNames[1]});
      DictionaryHelper.p(extTypeMap, "zip", new string[]{"application/x-compressed", encodingNames[2]});
    }

    #region Constructors and Destructors

    // create empty
    public MimePart2() : this(true, null) {
    }

    // create, perhaps with a container that supplies the content later
    public MimePart2(bool loaded, IMimeContainer source) {
      Loaded = loaded;
      container = source;

      // With a container, the prepared flag and the charset are taken from it at once; Commit
      // takes the charset again if it is still empty by then.
      if(source != null) {
        SetPrepared(source.G());
        Charset = ((Constants)source).f();
      }
    }
    #endregion Constructors and Destructors

    public bool IsPrepared() {
      return prepared;
    }

    public void SetPrepared(bool value) {
      prepared = value;
    }

    #region External Methods

    public string GetBoundary() {
      return Boundary;
    }

    public void SetBoundary(string aBoundary) {
      // Null is stored as empty so the Length check in BuildContentTypeParameters never meets
      // null.
      Boundary = aBoundary != null ? aBoundary : "";
    }

    public void SetDisposition(string aContentDisposition) {
      // Only a semicolon after the first character splits the value; with none, or one at index 0,
      // the whole string becomes Disposition and existing parameters stay. A null argument throws
      // here.
      int sem = aContentDisposition.IndexOf(";", StringComparison.Ordinal);
      if (sem > 0) {
        Disposition = StringUtils.ms(aContentDisposition, 0, sem);
        ParseDispositionParameters(StringUtils.sf(aContentDisposition, sem + 1));
      }
      else {
        Disposition = aContentDisposition;
      }
    }

    public string GetDisposition() {
      return Disposition;
    }

    public void ParseDispositionParameters(string dispositionParams) {
      // Only DispositionParameters is reset; FileName and Name from an earlier call survive when
      // the new list lacks them.
      DispositionParameters = "";
      EntryList pList = HeaderParameter.Q(dispositionParams);
      for (int i = 0; i < pList.Count; i++) {
        HeaderParameter pp = (HeaderParameter) pList[i];
        // filename and name go to their own fields, the file name through AdjustFileName; every
        // other parameter is re-serialized and joined with "; ", and BuildDispositionValue appends
        // that text after name and filename.
        if(pp.c("filename")) {
          FileName = HeaderUtil.l(pp.k());
          FileName = AdjustFileName(FileName);
        }
        else if(pp.c("name")) {
          Name = HeaderUtil.l(pp.k());
        }
        else {
          if(DispositionParameters.Length > 0) {
            DispositionParameters += "; ";
          }
          DispositionParameters += pp.ToString();
        }
      }
    }

    private string AdjustFileName(string filename) {
      // Without a container, or when its Q() call returns false, the name is kept exactly as
      // received.
      if(container == null || !container.Q())
        return filename;
      return SanitizeFileName(filename);
    }

    public static string SanitizeFileName(string filename) {
      TextBuilder ss = new TextBuilder(filename);
      // Each position is checked on its own: a character in 0..31 or listed in badFileNameChars
      // marks it unacceptable, and only those positions are rewritten with '_'.
      for(int i = 0; i < ss.H(); i++) {
        char c = ss.m(i);
        bool unacceptable = false;
        if(c >= 0 && c <= 31) {
          unacceptable = true;
        }
        if (!unacceptable) {
          for (int j = 0; j < badFileNameChars.Length; j++){
            if (badFileNameChars[j] == c){
              unacceptable = true;
              break;
            }
          }
        }
        if(unacceptable) {
          ss.k(i, '_');
        }
      }
      return ss.b();
    }

    public string GetDispositionValue() {
      return BuildDispositionValue();
    }

    public void SetContentId(string aContentId) {
      ContentId = aContentId;
    }

    public string GetContentId() {
      return ContentId;
    }

    public void SetContentType(string aContentType) {
      // Same split rule as SetDisposition; with no semicolon the previous ExtraParameters, Charset
      // and Boundary are left as they were.
      int sem = aContentType.IndexOf(";", StringComparison.Ordinal);
      if (sem > 0) {
        ContentType = StringUtils.ms(aContentType, 0, sem);
        ParseContentTypeParameters(StringUtils.sf(aContentType, sem + 1));
      }
      else {
        ContentType = aContentType;
      }
    }

    public string GetContentType() {
      return ContentType;
    }

    public string GetContentTypeParameters() {
      return BuildContentTypeParameters();
    }

    public void ParseContentTypeParameters(string str) {
      // ExtraParameters and Charset are reset, but Name and Boundary keep earlier values unless
      // the new list names them.
      ExtraParameters = "";
      Charset = "";
      EntryList pList = HeaderParameter.Q(str);
      for (int i = 0; i < pList.Count; i++) {
        HeaderParameter pp = (HeaderParameter) pList[i];
        if(pp.c("name")) {
          Name = HeaderUtil.l(pp.k());
        }
        else if(pp.c("boundary")) {
          Boundary = pp.k();
          // Line breaks are removed so a boundary folded across header lines is stored as one
          // token.
          if(Boundary.Contains("\r\n"))
            Boundary = Boundary.Replace("\r\n", "");
        }
        else {
          if(ExtraParameters.Length > 0) {
            ExtraParameters += "; ";
          }
          // charset stays in ExtraParameters as well as being copied to Charset, so
          // BuildContentTypeParameters re-emits it through ExtraParameters alone.
          ExtraParameters += pp.ToString();
          if(pp.c("charset")) {
            Charset = pp.k();
          }
        }
      }
    }

    public void SetEncodingIndex(int index) {
      EncodingIndex = index;
      // An index outside 0..5 is still stored, but TransferEncoding becomes empty and BuildHeaders
      // then writes no Content-Transfer-Encoding header.
      TransferEncoding = (index >= 0 && index < encodingNames.Length) ? encodingNames[index] : "";
    }

    public int GetEncodingIndex() {
      return EncodingIndex;
    }

    public void SetTransferEncoding(string ContentTransferEncoding) {
      // Surrounding spaces and one trailing semicolon are removed, so " base64; " is stored as
      // "base64".
      ContentTransferEncoding = ContentTransferEncoding.Trim();
      if(ContentTransferEncoding.EndsWith(";", StringComparison.Ordinal))
        ContentTransferEncoding = StringUtils.ms(ContentTransferEncoding, 0, ContentTransferEncoding.Length - 1).Trim();
      TransferEncoding = ContentTransferEncoding;

      EncodingIndex = -1;
      // x-uuencode and x-uue map to index 5; otherwise the first matching name gives the index,
      // and an unknown value leaves -1 while TransferEncoding still keeps its text.
      if(StringUtils.si("x-uuencode", ContentTransferEncoding) ||
          StringUtils.si("x-uue", ContentTransferEncoding)) {
        EncodingIndex = 5;
      } else {
        for(int i = 0; i < encodingNames.Length; i++) {
          if(StringUtils.si(encodingNames[i], ContentTransferEncoding)) {
            EncodingIndex = i;
            return;
          }
        }
      }
    }

    public string GetTransferEncoding() {
      return TransferEncoding;
    }

    public void SetFileName(string theFilename) {
      AssignFileName(theFilename);
    }

    public void AssignFileName(string theFilename) {
      ApplyFileName(theFilename);
    }

    private void ApplyFileName(string inFilename) {
      FileName = inFilename;
      // try to deduce the content type based on the file extension
      int period = inFilename.LastIndexOf('.');
      // The extension is consulted only while no content type is set: "photo.JPG" gives key "jpg",
      // setting image/jpeg and base64; an unknown extension sets application/octet-stream and
      // leaves the encoding alone; a name without a period changes nothing. Exceptions here are
      // swallowed.
      if (ContentType.Length == 0 && period > -1) {
        try {
          string key = (StringUtils.sf(inFilename, period + 1)).ToLower(System.Globalization.CultureInfo.InvariantCulture);
          string[] type;
          if ((type = (string[]) DictionaryHelper.R(extTypeMap, key)) != null) {
            SetContentType(type[0]);
            SetTransferEncoding(type[1]);
          }
          else {
            SetContentType("application/octet-stream");
          }
        }
        catch (System.Exception) {
        }
      }
      // Runs whether or not a type was derived, so a newly assigned file name always drops the old
      // disposition parameters.
      DispositionParameters = "";
    }

    public string GetFileName() {
      return ReadFileName();
    }

    public string ReadFileName() {
      return FileName;
    }

    // The suggested filename when this is an attachment.
    public void SetName(string theSuggFilename) {
      Name = theSuggFilename;
    }

    // Replaces the MIME headers with the given list of headers.
    public void SetHeaders(EntryList list) {
      ApplyHeaders(list, true);
    }

    public void ApplyHeaders(EntryList list, bool alsoSetNamedFields) {
      // Passes false for includeMimeVersion.
      ApplyHeadersWithOptions(list, alsoSetNamedFields, false);
    }

    // Replaces the MIME headers with the given list of headers.
    // If alsoSetNamedFields is true, the named headers also set
    // the matching members.
    public void ApplyHeadersWithOptions(EntryList list, bool alsoSetNamedFields, bool includeMimeVersion) {
      // Both lists are cleared first, so this replaces rather than merges; with alsoSetNamedFields
      // false the named fields keep their previous values.
      OtherHeaders.Clear();
      MimeHeaders.Clear();
      for(int i = 0; i < list.Count; i++) {
        Header ent = (Header) list[i];
        bool other = true;
        if(ent.o("Content-Type")) {
          if(alsoSetNamedFields) {
            SetContentType(ent.S());
          }
        }
        else if(ent.o("Content-ID")) {
          if(alsoSetNamedFields) {
            SetContentId(ent.S());
          }
        }
        else if(ent.o("Content-Disposition")) {
          if(alsoSetNamedFields) {
            SetDisposition(ent.S());
          }
        }
        else if(ent.o("Content-Transfer-Encoding")) {
          if(alsoSetNamedFields) {
            SetTransferEncoding(ent.S());
          }
        }
        else if( !ent.o("MIME-Version") || includeMimeVersion ) {
          other = true;
        }
        if(other) {
          MimeHeaders.Add(ent);
        }
        else {
          OtherHeaders.Add(ent);
        }
      }
    }

    // Get MIME headers as a list of Header objects. If not set,
    // builds them from the fields.
    public EntryList GetHeaders() {
      // Because a non-empty list is returned unchanged, setter calls made after headers were
      // stored or built do not show up here.
      if(MimeHeaders.Count == 0) {
        BuildHeaders();
      }
      return MimeHeaders;
    }

    public void SetHeaderText(string str) {
      // Parses the raw block into a fresh list, then behaves like SetHeaders, including updating
      // the named fields.
      EntryList list = new EntryList();
      HeaderUtil.Y(list, str);
      SetHeaders(list);
    }

    // Returns a string containing the entire MIME header block for this
    // attachment.
    public string GetHeaderText() {
      return HeaderUtil.G(GetHeaders());
    }

    public void SetTextContent(string content) {
      AssignTextContent(content, false);
    }

    public void AssignTextContent(string content, bool force) {
      // Null only clears TextContent. Otherwise a byte body is dropped together with its type and
      // encoding, so the attachment defaults below apply.
      if (content == null) {
        TextContent = "";
      }
      else {
        TextContent = content;
        if (Data.Length != 0) {
          Data = EmptyBytes.S;
          TransferEncoding = "";
          ContentType = "";
        }
        // When forced or nothing is set, the part becomes an attachment named by the ArchiveFile
        // v() result; SetEncodingIndex(2) runs first, and ApplyFileName may then replace that
        // encoding from the extension table if no type is set.
        if (force || TransferEncoding.Length == 0 && ContentType.Length == 0) {
          string shortName = new ArchiveFile(content).v();
          SetEncodingIndex(2);
          SetName(shortName);
          SetDisposition("attachment");
          ApplyFileName(shortName);
        }
      }
    }

    public string GetTextContent() {
      // Fetches deferred content first, so a part created unloaded returns what the container
      // supplied.
      Commit(true);
      return TextContent;
    }

    public async Task<string> GetTextContentAsync() {
      await CommitAsync(true);
      return TextContent;
    }

    public void SetData(byte[] aData) {
      Data = aData != null ? aData : EmptyBytes.S;

      // Switching from text to bytes clears the text-related fields so the type and encoding are
      // derived again below.
      if (TextContent.Length != 0) {
        TextContent = "";
        SetName("");
        SetDisposition("");
        AssignFileName("");
        TransferEncoding = "";
        ContentType = "";
      }

      if (TransferEncoding.Length == 0 && ContentType.Length == 0) {
        bool any8Bit = false;
        bool anyNull = false;

        // Scans from the end: a control byte other than CR, LF or tab stops the scan and gives
        // index 2 with application/octet-stream; otherwise a byte above '~' gives index 1 with
        // text/plain, and all-printable ASCII gives index 2 with text/plain.
        for(int i = Data.Length - 1; i >= 0; i--) {
          char c = (char) Data[i];
          if(c < ' ' && c != '\r' && c != '\n' && c != '\t') {
            any8Bit = false;
            anyNull = true;
            break;
          }
          if(c > '~') {
            any8Bit = true;
          }
        }
        SetEncodingIndex(any8Bit ? 1 : 2);
        ContentType = anyNull ? "application/octet-stream" : "text/plain";
      }
      // Marks the part loaded so a later GetData does not ask the container and overwrite these
      // bytes.
      Loaded = true;
    }

    public byte[] GetData() {
      Commit(false);
      return Data;
    }

    public async Task<byte[]> GetDataAsync() {
      await CommitAsync(false);
      return Data;
    }

    private void Commit(bool wantString) {
      // Runs at most once: after the container's k call fills this part, container is cleared, so
      // later calls return the stored body. Charset falls back to the container's only if still
      // empty, and the offset and length are reset to describe the in-memory Data.
      if(!Loaded && container != null) {
        container.k(this, wantString);
        Loaded = true;
        if(StringUtils.ny(Charset)) {
          Charset = ((Constants)container).f();
        }
        container = null;
        StreamOffset = 0;
        DataLength = Data.Length;
      }
    }

    private async Task CommitAsync(bool wantString) {
      // Same steps as Commit, awaiting the container's w call instead.
      if(!Loaded && container != null) {
        await container.w(this, wantString);
        Loaded = true;
        if(StringUtils.ny(Charset)) {
          Charset = ((Constants)container).f();
        }
        container = null;
        StreamOffset = 0;
        DataLength = Data.Length;
      }
    }

    // if a stream is set, ask it; otherwise the size comes from the
    // file, the data in memory or the known length.
    public int GetSize() {
      // Before loading, DataLength is returned. With a stream, its Vq result is used and any
      // exception yields 0. Otherwise text length comes first, then byte count, then a positive
      // DataLength, else 0; the casts truncate sizes beyond int range.
      if (!Loaded) {
        return (int)DataLength;
      }
      if(Stream != null) {
        try {
          return Stream.Vq();
        } catch(Exception) {
          return 0;
        }
      } else {
        if(TextContent.Length > 0) {
          return (int)new ArchiveFile(TextContent).b();
        } else if(Data != null && Data.Length != 0) {
          return Data.Length;
        } else if(DataLength > 0) {
          return (int)DataLength;
        } else {
          return 0;
        }
      }
    }

    public async Task WriteToStreamAsync(ByteStream target) {
      // The body is fetched through the async commit and written in one call; an IOException is
      // rethrown as an ArchiveException with code 304.
      PendingStream = target;
      try {
        ByteStream output = target;
        byte[] content = await GetDataAsync();
        output.Vq(content);
      }
      catch (System.IO.IOException ex) {
        throw new ArchiveException(304, "Cannot write to file: " + ArchiveException.k(ex));
      }
    }

    protected internal string BuildContentTypeParameters() {
      TextBuilder buf = new TextBuilder();
      // Order is boundary, name, extra parameters, joined by "; "; the boundary is left unquoted
      // only when a container exists and its nP() call returns true, otherwise it is written as
      // boundary="abc".
      if(Boundary.Length > 0) {
        if (container != null && container.nP())
          buf.Rq("boundary=" + Boundary);
        else
          buf.Rq("boundary=\"" + Boundary + "\"");
      }
      if(Name.Length > 0) {
        if(buf.H() > 0) {
          buf.Rq("; ");
        }
        buf.Rq("name=\"" + Name + "\"");
      }
      if(ExtraParameters.Length > 0) {
        if(buf.H() > 0) {
          buf.Rq("; ");
        }
        buf.Rq(ExtraParameters);
      }
      return buf.b();
    }

    // the leading content-disposition (inline/attachment) is not included
    protected internal string BuildDispositionValue() {
      // Result order is name, filename, then other parameters, e.g. name="a.txt";
      // filename="a.txt".
      string name = Name;
      string fileName = FileName;
      TextBuilder buf = new TextBuilder();
      if(name.Length > 0) {
        buf.Rq("name=\"" + name + "\"");
      }
      if(fileName.Length > 0) {
        if(buf.H() > 0) {
          buf.Rq("; ");
        }
        buf.Rq("filename=\"" + fileName + "\"");
      }
      if(DispositionParameters.Length > 0) {
        if(buf.H() > 0) {
          buf.Rq("; ");
        }
        buf.Rq(DispositionParameters);
      }
      return buf.b();
    }

    // Generates MIME headers based on the set values of the
    // basic headers and the other headers
    protected internal void BuildHeaders() {
      // Header order is Content-Id, Content-Disposition, Content-Type, Content-Transfer-Encoding,
      // then OtherHeaders; an empty field yields no header, and parameter strings are added after
      // "; " only when non-empty.
      MimeHeaders.Clear();
      string cid = GetContentId();
      if(cid.Length > 0) {
        MimeHeaders.Add(new Header("Content-Id", cid));
      }
      string cdispo = GetDisposition();
      if(cdispo.Length > 0) {
        string x = GetDispositionValue();
        if(x.Length > 0) {
          cdispo += "; " + x;
        }
        MimeHeaders.Add(new Header("Content-Disposition", cdispo));
      }
      string ctype = GetContentType();
      if(ctype.Length > 0) {
        string x = GetContentTypeParameters();
        if(x.Length > 0) {
          ctype += "; " + x;
        }
        MimeHeaders.Add(new Header("Content-Type", ctype));
      }
      string enc = GetTransferEncoding();
      if(enc.Length > 0) {
        MimeHeaders.Add(new Header("Content-Transfer-Encoding", enc));
      }
      for(int i = 0; i < OtherHeaders.Count; i++) {
        Header entry = (Header) OtherHeaders[i];
        MimeHeaders.Add(entry);
      }
    }

    public ByteStream GetStream() {
      return Stream;
    }

    public override object Clone() {
      // Shallow copy: the clone shares MimeHeaders, OtherHeaders, Data and the container with this
      // part.
      return MemberwiseClone();
    }

    #region Virtual Methods
    public override string GetBodyText() {
      // Only when ny reports the charset and the part is prepared is the data loaded and, if
      // non-empty, passed to StringUtils.n; in every other case Charset itself is returned.
      if (StringUtils.ny(Charset) && IsPrepared()) {
        byte[] data = GetData();
        if (data != null && data.Length != 0) {
          return StringUtils.n(data);
        }
      }

      return Charset;
    }


    #endregion

    public void SetCharset(string charset) {
      Charset = charset;
    }
    #endregion External Methods
    #region Static Methods

    // get media type and transfer encoding based on the file extension
    public static string[] GetMimeTypeByFileName(string filename2) {
      if(StringUtils.ny(filename2)) return null;

      // The key is the text after the last period, lowercased, or the whole name when there is
      // none, so "x.PDF" looks up "pdf" and "README" looks up "readme"; an unlisted key gives
      // null.
      int period = filename2.LastIndexOf(".", StringComparison.Ordinal);
      string key = StringUtils.sf(filename2, period + 1).ToLower(System.Globalization.CultureInfo.InvariantCulture);
      return (string[]) DictionaryHelper.R(extTypeMap, key);
    }
    #endregion Static Methods
  }
}
