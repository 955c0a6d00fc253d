/*
 * Models one MIME part: header fields such as type, disposition, ID and transfer encoding, plus a
 * body held as text, bytes or a stream. Parse methods split header values into fields and leftover
 * parameters, and the Build methods join those fields back into header values, so parsing and
 * writing share the same state. A part created with dataReady false gets its body from kdb on the
 * first GetData or GetTextContent call, and kdb is dropped after that. Setting a file name, text
 * or bytes chooses a content type and transfer encoding when none is set, using the static
 * extension table or a scan of the bytes.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace XmlEncryption {
    /*
     * Holds a single MIME part: its headers and its content.
     * */
    internal sealed partial class MimePart : MimeEntityBase {
        static MimePart() {
            //populate tables
            ThreadWaiter.Q(mimeTypes, "avi", new string[] {"video/avi", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "bmp", new string[] {"image/bmp", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "com", new string[] {"application/octet-stream", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "css", new string[] {"text/css", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "doc", new string[] {"application/msword", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "exe", new string[] {"application/octet-stream", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "gif", new string[] {"image/gif", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "gz", new string[] {"application/gzip", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "htm", new string[] {"text/html", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "html", new string[] {"text/html", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "jpg", new string[] {"image/jpeg", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "jpeg", new string[] {"image/jpeg", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "mid", new string[] {"audio/midi", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "midi", new string[] {"audio/midi", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "mjpg", new string[] {"video/x-motion-jpeg", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "mov", new string[] {"video/quicktime", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "mp2", new string[] {"audio/mpeg", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "mp3", new string[] {"audio/mpeg", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "mpeg", new string[] {"video/mpeg", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "mpg", new string[] {"video/mpeg", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "pdf", new string[] {"application/pdf", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "png", new string[] {"image/png", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "ppt", new string[] {"application/mspowerpoint", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "sgm", new string[] {"text/sgml", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "sgml", new string[] {"text/sgml", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "swf", new string[] {"application/x-shockwave-flash", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "tar", new string[] {"application/x-tar", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "tif", new string[] {"image/tiff", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "tiff", new string[] {"image/tiff", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "txt", new string[] {"text/plain", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "wav", new string[] {"audio/wav", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "wma", new string[] {"audio/x-ms-wma", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "wmv", new string[] {"video/x-ms-wmv", encodingNames[2]});
            ThreadWaiter.Q(mimeTypes, "xml", new string[] {"text/xml", encodingNames[1]});
            ThreadWaiter.Q(mimeTypes, "zip", new string[] {"application/x-compressed", encodingNames[2]});
        }

        public MimePart()
            : this(true, null) {
        }

        public MimePart(bool ready, IProgressSink sink) {
            // Every field starts empty or at -1 before ready and sink are applied.
            headers = new AttributeList();
            otherHeaders = new AttributeList();
            contentType = "";
            contentTypeParams = "";
            contentId = "";
            contentDisposition = "";
            dispositionParams = "";
            transferEncodingName = "";
            fileName = "";
            fieldName = "";
            textContent = "";
            boundary = "";
            charset = "";
            contentStream = null;
            sourceStream = null;
            data = EmptyData.Y;
            encodingIndex = -1;
            dataReady = true;
            kdb = null;
            dataOffset = -1;
            dataLength = -1;
            declaredLength = -1;
            streamOffset = -1;
            parsed = false;

            dataReady = ready;
            kdb = sink;

            // With a sink, the parsed flag comes from sink.c() and the charset from the sink cast
            // to CharsetProvider. A sink of another type makes the cast throw.
            if (sink != null) {
                SetParsed(sink.c());
                charset = ((CharsetProvider) sink).S();
            }
        }

        #region Properties...
        public bool IsParsed() {
            return parsed;
        }

        public void SetParsed(bool value) {
            parsed = value;
        }

        /**
         * Returns the Boundary property.
         **/
        public string GetBoundary() {
            return boundary;
        }

        public void SetBoundary(string value) {
            boundary = (value != null) ? value : "";
        }

        /**
         * Sets the Disposition property.
         **/
        public void ParseDisposition(string value) {
            // If ';' is at index 0 or absent, the whole value becomes the disposition. Otherwise
            // the text from index + 1 goes to ParseDispositionParams.
            int index = value.IndexOf(";", StringComparison.Ordinal);

            if (index > 0) {
                contentDisposition = ByteArrayHelper.W(value, 0, index);
                ParseDispositionParams(ByteArrayHelper.Al(value, index + 1));
            } else {
                contentDisposition = value;
            }
        }

        /**
         * Gets/Sets the Disposition property.
         **/
        public string GetDisposition() {
            return contentDisposition;
        }

        /**
         * Sets the DispositionParams property.
         **/
        public void ParseDispositionParams(string value) {
            // filename and name go to their own fields after HeaderCodec.f. Every other parameter
            // is kept in dispositionParams, joined with "; ". fileName and fieldName keep their
            // earlier values when the parameter is absent.
            dispositionParams = "";
            AttributeList entries = ConfigEntry.Parse(value);

            for (int index = 0; index < entries.Count; index++) {
                ConfigEntry entry = (ConfigEntry) entries[index];

                if (entry.MatchesName("filename")) {
                    fileName = HeaderCodec.f(entry.GetValue());
                    fileName = FilterFileName(fileName);
                } else if (entry.MatchesName("name")) {
                    fieldName = HeaderCodec.f(entry.GetValue());
                } else {
                    if (dispositionParams.Length > 0) {
                        dispositionParams += "; ";
                    }

                    dispositionParams += entry.ToString();
                }
            }
        }

        private string FilterFileName(string name) {
            // Names are sanitized only while kdb is set and kdb.G() is true.
            if ((kdb == null) ||
                    !kdb.G()) {
                return name;
            } else {
                return SanitizeFileName(name);
            }
        }

        /// <summary>
        /// Every character from 0 to 0x1F, and each one in invalidFileNameChars, becomes '_'. For
        /// example, "a/b:c.txt" gives "a_b_c.txt".
        /// </summary>
        public static string SanitizeFileName(string name) {
            DnsProtocolLog builder = new DnsProtocolLog(name);

            for (int index = 0; index < builder.S(); index++) {
                char current = builder.n(index);
                bool replace = false;

                if ((current >= '\0') && (current <= 0x1F)) {
                    replace = true;
                }

                if (!replace) {
                    for (int invalid = 0; invalid < invalidFileNameChars.Length; invalid++) {
                        if (invalidFileNameChars[invalid] == current) {
                            replace = true;

                            break;
                        }
                    }
                }

                if (replace) {
                    builder.Y(index, '_');
                }
            }

            return builder.d();
        }

        /**
         * Gets/Sets the DispositionParams property.
         **/
        public string GetDispositionHeader() {
            return BuildDispositionHeader();
        }

        /**
         * Sets the ContentId property.
         **/
        public void SetContentId(string value) {
            contentId = value;
        }

        /**
         * Returns the ID property.
         **/
        public string GetContentId() {
            return contentId;
        }

        /**
         * Sets the Type property.
         **/
        public void ParseContentType(string value) {
            // Uses the same split rule as ParseDisposition.
            int index = value.IndexOf(";", StringComparison.Ordinal);

            if (index > 0) {
                contentType = ByteArrayHelper.W(value, 0, index);
                ParseContentTypeParams(ByteArrayHelper.Al(value, index + 1));
            } else {
                contentType = value;
            }
        }

        /**
         * Returns the Type property.
         **/
        public string GetContentType() {
            return contentType;
        }

        /**
         * Gets/Sets the TypeParams property.
         **/
        public string GetContentTypeParams() {
            return BuildContentTypeParams();
        }

        /**
         * Sets the TypeParams property.
         **/
        public void ParseContentTypeParams(string value) {
            // charset is cleared along with the parameters, and is set again only if a charset
            // parameter appears. name sets fieldName, boundary is stored separately, and the rest,
            // charset included, go into contentTypeParams.
            contentTypeParams = "";
            charset = "";
            AttributeList entries = ConfigEntry.Parse(value);

            for (int index = 0; index < entries.Count; index++) {
                ConfigEntry entry = (ConfigEntry) entries[index];

                if (entry.MatchesName("name")) {
                    fieldName = HeaderCodec.f(entry.GetValue());
                } else if (entry.MatchesName("boundary")) {
                    boundary = entry.GetValue();

                    // Line breaks from a folded header are removed, so "ab\r\ncd" becomes "abcd".
                    if (boundary.Contains("\r\n")) {
                        boundary = boundary.Replace("\r\n", "");
                    }
                } else {
                    if (contentTypeParams.Length > 0) {
                        contentTypeParams += "; ";
                    }

                    contentTypeParams += entry.ToString();

                    if (entry.MatchesName("charset")) {
                        charset = entry.GetValue();
                    }
                }
            }
        }

        /**
         * Sets the Encoding property.
         **/
        public void SetEncoding(int index) {
            encodingIndex = index;
            // An index outside 0..5 is kept in encodingIndex, but the name is left empty.
            transferEncodingName = ((index >= 0) && (index < encodingNames.Length)) ? encodingNames[index] : "";
        }

        /**
         * Returns the Encoding property.
         **/
        public int GetEncoding() {
            return encodingIndex;
        }

        public void SetEncodingName(string name) {
            // Input such as " base64; " becomes "base64". x-uuencode and x-uue map to index 5,
            // other names to the encodingNames entry that Ae matches, and unknown names keep their
            // text with index -1.
            name = name.Trim();

            if (name.EndsWith(";", StringComparison.Ordinal)) {
                name = ByteArrayHelper.W(name, 0, name.Length - 1).Trim();
            }

            transferEncodingName = name;
            encodingIndex = -1;

            if (ByteArrayHelper.Ae("x-uuencode", name) ||
                    ByteArrayHelper.Ae("x-uue", name)) {
                encodingIndex = 5;
            } else {
                for (int index = 0; index < encodingNames.Length; index++) {
                    if (ByteArrayHelper.Ae(encodingNames[index], name)) {
                        encodingIndex = index;

                        return;
                    }
                }
            }
        }

        /**
         * Returns the EncodingText property.
         **/
        public string GetEncodingName() {
            return transferEncodingName;
        }

        /**
         * Sets the File property.
         **/
        public void SetFileName(string name) {
            SetFileNameInternal(name);
        }

        /**
         * Sets the File property.
         **/
        public void SetFileNameInternal(string name) {
            ApplyFileName(name);
        }

        private void ApplyFileName(string name) {
            fileName = name;

            int dot = name.LastIndexOf('.');

            // The extension table is used only when no content type is set yet. "Report.PDF" gives
            // the key "pdf", so application/pdf with base64. An unknown extension gives
            // application/octet-stream, and an exception here leaves the type unset.
            if (contentType.Length == 0 && dot > -1) {
                try {
                    string extension = ByteArrayHelper.Al(name, dot + 1).ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    string[] info;

                    if (null !=
                            ((info = (string[]) ThreadWaiter.Y(mimeTypes, extension)))) {
                        ParseContentType(info[0]);
                        SetEncodingName(info[1]);
                    } else {
                        ParseContentType("application/octet-stream");
                    }
                } catch (Exception) {
                }
            }

            // Disposition parameters are cleared on every call, whether or not a type was found.
            dispositionParams = "";
        }

        /**
         * Returns the name of the file described by the content.
         **/
        public string GetFileNameCopy() {
            return GetFileName();
        }

        /**
         * Returns the name of the file described by the content.
         **/
        public string GetFileName() {
            return fileName;
        }

        /**
         * Sets the Name property.
         **/
        public void SetFieldName(string name) {
            fieldName = name;
        }

        /**
         * Sets the headers.
         **/
        public void LoadHeaders(AttributeList list) {
            LoadHeadersFrom(list, true);
        }

        /**
         * Sets the headers.
         **/
        public void LoadHeadersFrom(AttributeList list, bool apply) {
            ParseHeaders(list, apply, false);
        }

        /**
         * Sets the headers.
         **/
        public void ParseHeaders(
            AttributeList list,
            bool apply,
            bool keepVersion) {
            // Both lists are emptied first. With apply false, the type, ID, disposition and
            // encoding fields keep their current values.
            otherHeaders.Clear();
            headers.Clear();

            for (int index = 0; index < list.Count; index++) {
                NamedValue header = (NamedValue) list[index];
                bool keep = true;

                if (header.MatchesName("Content-Type")) {
                    if (apply) {
                        ParseContentType(header.GetValue());
                    }
                } else if (header.MatchesName("Content-ID")) {
                    if (apply) {
                        SetContentId(header.GetValue());
                    }
                } else if (header.MatchesName("Content-Disposition")) {
                    if (apply) {
                        ParseDisposition(header.GetValue());
                    }
                } else if (header.MatchesName("Content-Transfer-Encoding")) {
                    if (apply) {
                        SetEncodingName(header.GetValue());
                    }
                } else if (!header.MatchesName("MIME-Version") || keepVersion) {
                    keep = true;
                }

                if (keep) {
                    headers.Add(header);
                } else {
                    otherHeaders.Add(header);
                }
            }
        }

        public AttributeList GetHeaders() {
            // BuildHeaders runs only when the list is empty, so a list filled by ParseHeaders is
            // returned as is, even if fields changed afterwards.
            if (headers.Count == 0) {
                BuildHeaders(); //rebuilds the headers
            }

            return headers;
        }

        /**
         * Sets the headers in a string.
         **/
        public void ParseHeaderText(string text) {
            AttributeList list = new AttributeList();
            HeaderCodec.H(list, text);
            LoadHeaders(list);
        }

        /**
         * Returns the headers in a string.
         **/
        public string GetHeaderText() {
            return HeaderCodec.c(GetHeaders());
        }

        /**
         * Sets the Value attribute and its associated properties.
         **/
        public void SetText(string value) {
            SetTextContent(value, false);
        }

        public void SetTextContent(string value, bool asFile) {
            // null clears the text but leaves every other field unchanged.
            if (value == null) {
                textContent = "";
            } else {
                textContent = value;

                // Text replaces any byte content, along with the type and encoding that came with
                // it.
                if (data.Length != 0) {
                    data = EmptyData.Y;
                    transferEncodingName = "";
                    contentType = "";
                }

                // With asFile, or when no type or encoding is set, the part becomes a base64
                // attachment named from MimeEncoder(value).b(). ApplyFileName then picks a type
                // from that name only if none is set.
                if (asFile || (0 == transferEncodingName.Length && 0 == contentType.Length)) {
                    string name =
                        new MimeEncoder(value).b();

                    SetEncoding(2);
                    SetFieldName(name);
                    ParseDisposition("attachment");
                    ApplyFileName(name);
                }
            }
        }

        /**
         * Returns the Value attribute.
         **/
        public string GetTextContent() {
            // Fetches the body from kdb first if it has not been loaded.
            EnsureLoaded(true);

            return textContent;
        }

        /**
         * Sets the Value attribute.
         **/
        public void SetData(byte[] value) {
            // null is stored as EmptyData.Y.
            data = (value != null) ? value : EmptyData.Y;

            // Bytes replace any text content, clearing the name, disposition, file name, encoding
            // and type that came with the text.
            if (textContent.Length != 0) {
                textContent = "";
                SetFieldName("");
                ParseDisposition("");
                SetFileNameInternal("");
                transferEncodingName = "";
                contentType = "";
            }

            if (transferEncodingName.Length == 0 && contentType.Length == 0) {
                bool highChars = false;
                bool binary = false;

                // The scan runs from the last byte. Any byte below ' ' other than LF, CR or tab
                // marks the data as binary and ends the scan, giving application/octet-stream with
                // base64. Otherwise, any byte above '~' selects quoted-printable with text/plain.
                for (int index = data.Length - 1; index >= 0; index--) {
                    char current = (char) data[index];

                    if (current < ' ' && current != 10 & current != 13 && current != '\t') {
                        highChars = false;
                        binary = true;

                        break;
                    }

                    if (current > '~') {
                        highChars = true;
                    }
                }

                SetEncoding(highChars ? 1 : 2);
                ParseContentType((binary) ? "application/octet-stream" : "text/plain");
            }

            // Once bytes are set directly, EnsureLoaded no longer calls kdb.
            dataReady = true;
        }

        /**
         * Returns the Value attribute.
         **/
        public byte[] GetData() {
            EnsureLoaded(false);

            return data;
        }

        #region SeekSupportMethods
        public int GetSize() {
            // Order matters: an unloaded part reports dataLength, then come a stream, text, bytes
            // and dataLength again. A stream whose Og() throws counts as 0.
            if (!dataReady) {
                return (int) dataLength;
            } else if (contentStream != null) {
                try {
                    return contentStream.Og();
                } catch (Exception) {
                    return 0;
                }
            } else if (textContent.Length > 0) {
                return (int) new MimeEncoder(textContent).k();
            } else if (data != null && data.Length > 0) {
                return data.Length;
            } else if (dataLength > 0) {
                return (int) dataLength;
            } else {
                return 0;
            }
        }

        #endregion

        #endregion
        #region Misc...
        private void EnsureLoaded(bool asText) {
            // Runs at most once. kdb fills this part, charset is taken from kdb when kk(charset)
            // holds, and kdb is cleared so later calls do nothing. Clearing kdb also turns off
            // file-name sanitizing and makes BuildContentTypeParams quote the boundary.
            if (!dataReady &&
                    (kdb != null)) {
                kdb.S(this, asText);
                dataReady = true;

                if (ByteArrayHelper.kk(charset)) {
                    charset = ((CharsetProvider) kdb).S();
                }

                kdb = null;
                dataOffset = 0;
                // After loading, dataOffset and dataLength describe the whole of data.
                dataLength = data.Length;
            }
        }

        protected internal string BuildContentTypeParams() {
            DnsProtocolLog builder = new DnsProtocolLog();

            if (boundary.Length > 0) {
                // The boundary is written unquoted only while kdb is set and kdb.AK() is true.
                if (kdb != null &&
                        kdb.AK()) {
                    builder.hq("boundary=" + boundary);
                } else {
                    builder.hq("boundary=\"" + boundary + "\"");
                }
            }

            // Items are joined with "; ". Boundary "b1", fieldName "f" and params "charset=utf-8"
            // give boundary="b1"; name="f"; charset=utf-8.
            if (fieldName.Length > 0) {
                if (builder.S() > 0) {
                    builder.hq("; ");
                }

                builder.hq("name=\"" + fieldName + "\"");
            }

            if (contentTypeParams.Length > 0) {
                if (builder.S() > 0) {
                    builder.hq("; ");
                }

                builder.hq(contentTypeParams);
            }

            return builder.d();
        }

        /// <summary>
        /// Joins like BuildContentTypeParams, in the order name, filename, other parameters. Name
        /// "f" and file "a.txt" give name="f"; filename="a.txt".
        /// </summary>
        protected internal string BuildDispositionHeader() {
            string name = fieldName;
            string file = fileName;
            DnsProtocolLog builder = new DnsProtocolLog();

            if (name.Length > 0) {
                builder.hq("name=\"" + name + "\"");
            }

            if (file.Length > 0) {
                if (builder.S() > 0) {
                    builder.hq("; ");
                }

                builder.hq("filename=\"" + file + "\"");
            }

            if (dispositionParams.Length > 0) {
                if (builder.S() > 0) {
                    builder.hq("; ");
                }

                builder.hq(dispositionParams);
            }

            return builder.d();
        }

        protected internal void BuildHeaders() {
            // Headers are rebuilt in a fixed order: Content-Id, Content-Disposition, Content-Type,
            // Content-Transfer-Encoding, then otherHeaders. Empty fields add no header. A
            // disposition of "attachment" with the example above becomes attachment; name="f";
            // filename="a.txt".
            headers.Clear();

            string id = GetContentId();

            if (id.Length > 0) {
                headers.Add(new NamedValue("Content-Id", id));
            }

            string disposition = GetDisposition();

            if (disposition.Length > 0) {
                string dispositionHeader = GetDispositionHeader();

                if (dispositionHeader.Length > 0) {
                    disposition += "; " + dispositionHeader;
                }

                headers.Add(new NamedValue("Content-Disposition", disposition));
            }

            string type = GetContentType();

            if (type.Length > 0) {
                string typeParams = GetContentTypeParams();

                if (typeParams.Length > 0) {
                    type += "; " + typeParams;
                }

                headers.Add(new NamedValue("Content-Type", type));
            }

            string encoding = GetEncodingName();

            if (encoding.Length > 0) {
                headers.Add(new NamedValue("Content-Transfer-Encoding", encoding));
            }

            for (int index = 0; index < otherHeaders.Count; index++) {
                NamedValue header = (NamedValue) otherHeaders[index];
                headers.Add(header);
            }
        }

        /**
         * Returns the content as a stream.
         **/
        public StreamAdapter GetContentStream() {
            return contentStream;
        }

        public override object Clone() {
            // MemberwiseClone makes a shallow copy, so the clone shares the header lists, data
            // array and streams with this part.
            return this.MemberwiseClone();
        }

        public override string GetCharset() {
            // When kk(charset) holds and the part is parsed, the result comes from
            // ByteArrayHelper.Y over the content. GetData may load the content here.
            if (ByteArrayHelper.kk(charset) &&
                    IsParsed()) {
                byte[] content = GetData();

                if (content != null &&
                        content.Length != 0) {
                    return ByteArrayHelper.Y(content);
                }
            }

            return charset;
        }

        /**
         * Sets the character set.
         **/
        public void SetCharset(string value) {
            charset = value;
        }

        #region Static Methods...
        public static string[] FindMimeInfo(string name) {
            // A name for which kk holds returns null.
            if (ByteArrayHelper.kk(name)) {
                return null;
            }

            // Unlike ApplyFileName, this does not lowercase the extension, and Hashtable string
            // keys are case-sensitive, so "a.PDF" finds nothing. A name with no dot uses the whole
            // name as the key.
            int dot = name.LastIndexOf(".", StringComparison.Ordinal);
            string extension = ByteArrayHelper.Al(name, dot + 1);

            return (string[]) ThreadWaiter.Y(mimeTypes, extension);
        }
        #endregion
        #endregion
        #region Attributes...
        protected internal AttributeList headers;
        protected internal AttributeList otherHeaders;
        protected internal string contentType;
        protected internal string contentTypeParams;
        protected internal string contentId;
        protected internal string contentDisposition;
        protected internal string dispositionParams;
        protected internal string transferEncodingName;
        protected internal string fileName;
        protected internal string fieldName;
        protected internal string textContent;
        protected internal string boundary;
        protected internal string charset;
        protected internal StreamAdapter contentStream;
        protected internal StreamAdapter sourceStream;

        /// <summary>
        /// SetEncoding, SetEncodingName and the mimeTypes table rely on this order: 1 is
        /// quoted-printable, 2 is base64 and 5 is uuencode.
        /// </summary>
        private static string[] encodingNames =
            {
                "7bit", "quoted-printable", "base64", "8bit", "binary", "uuencode"
            };

        public byte[] data;
        public int encodingIndex;
        /// <summary>
        /// False while the body still has to come from kdb; see EnsureLoaded.
        /// </summary>
        protected internal bool dataReady;
        public long dataOffset;
        /// <summary>
        /// Stays -1 until known. GetSize reports it for a part that has not been loaded.
        /// </summary>
        public long dataLength;
        public long declaredLength;
        public long streamOffset;
        private bool parsed;
        /// <summary>
        /// Characters that SanitizeFileName replaces, in addition to control characters.
        /// </summary>
        private static char[] invalidFileNameChars = new char[]{ '\\', '/', '"', ':', '?', '*', '<', '>', '|' };
        /// <summary>
        /// Maps a lowercase extension to {content type, transfer encoding name}; filled by the
        /// static constructor.
        /// </summary>
        private static Hashtable mimeTypes = new Hashtable();
        #endregion
    }
}
