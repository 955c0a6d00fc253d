/*
 * Models one MIME body part: content type, disposition, transfer encoding, name and file name,
 * plus a body from a byte array, a file path, a ContentStream, or a ContentFilter that fills it on
 * first access. Header values are parsed into these fields through ApplyHeaders and the
 * Set...Params methods, and BuildHeaders turns the fields back into header objects. Setting bytes
 * drops a file source and the reverse. When type and encoding are both unset, they are guessed
 * from the bytes or the file extension, using a static extension table.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Buffers;

namespace TlsHandshake
{
	internal class MimePart : CloneableBase
	{
		public const int Encoding7Bit = 0;

		public const int EncodingQuotedPrintable = 1;

		public const int EncodingBase64 = 2;

		public const int Encoding8Bit = 3;

		public const int EncodingBinary = 4;

		public const int EncodingUuencode = 5;

		/// <summary>
		/// Indexed by the Encoding constants above, so _encodingNames[2] is "base64".
		/// </summary>
		private static string[] _encodingNames;

		private static char[] _invalidFileNameChars;

		/// <summary>
		/// Maps a lowercase extension without its dot to a two-element array: MIME type, then
		/// transfer encoding name.
		/// </summary>
		private static Hashtable _mimeTypes;

		protected internal ContentStream SourceStream;

		protected internal ContentStream OutputStream;

		/// <summary>
		/// Supplies the body lazily; ApplyFilter drops it after its first run.
		/// </summary>
		private ContentFilter _filter;

		private bool _canFilter;

		protected internal ObjectList Headers = new ObjectList();

		protected internal ObjectList OtherHeaders = new ObjectList();

		protected internal string ContentType = "";

		protected internal string ContentTypeParams = "";

		protected internal string ContentId = "";

		protected internal string Disposition = "";

		protected internal string DispositionParams = "";

		protected internal string EncodingName = "";

		protected internal string FileName = "";

		protected internal string Name = "";

		protected internal string SourcePath = "";

		protected internal string Boundary = "";

		protected internal string Charset = "";

		public byte[] Content = EmptyArrays.Bytes;

		public int EncodingIndex = -1;

		/// <summary>
		/// False means the body has yet to be produced by _filter, and GetContentLength then
		/// reports ContentLength.
		/// </summary>
		protected internal bool IsReady = true;

		public long StreamPosition = -1L;

		/// <summary>
		/// Stays -1 until set; after a filter run it holds Content.Length.
		/// </summary>
		public long ContentLength = -1L;

		public long PartStart = -1L;

		public long PartEnd = -1L;

		static MimePart()
		{
			_encodingNames = new string[6] { "7bit", "quoted-printable", "base64", "8bit", "binary", "uuencode" };
			_invalidFileNameChars = new char[9] { '\\', '/', '"', ':', '?', '*', '<', '>', '|' };
			_mimeTypes = new Hashtable();
			DictionaryHelper.Put(_mimeTypes, "avi", new string[2] { "video/avi", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "bmp", new string[2] { "image/bmp", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "com", new string[2] { "application/octet-stream", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "css", new string[2] { "text/css", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "doc", new string[2] { "application/msword", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "exe", new string[2] { "application/octet-stream", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "gif", new string[2] { "image/gif", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "gz", new string[2] { "application/gzip", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "htm", new string[2] { "text/html", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "html", new string[2] { "text/html", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "jpg", new string[2] { "image/jpeg", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "jpeg", new string[2] { "image/jpeg", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "mid", new string[2] { "audio/midi", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "midi", new string[2] { "audio/midi", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "mjpg", new string[2] { "video/x-motion-jpeg", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "mov", new string[2] { "video/quicktime", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "mp2", new string[2] { "audio/mpeg", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "mp3", new string[2] { "audio/mpeg", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "mpeg", new string[2] { "video/mpeg", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "mpg", new string[2] { "video/mpeg", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "pdf", new string[2] { "application/pdf", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "png", new string[2] { "image/png", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "ppt", new string[2] { "application/mspowerpoint", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "sgm", new string[2] { "text/sgml", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "sgml", new string[2] { "text/sgml", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "swf", new string[2] { "application/x-shockwave-flash", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "tar", new string[2] { "application/x-tar", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "tif", new string[2] { "image/tiff", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "tiff", new string[2] { "image/tiff", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "txt", new string[2] { "text/plain", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "wav", new string[2] { "audio/wav", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "wma", new string[2] { "audio/x-ms-wma", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "wmv", new string[2] { "video/x-ms-wmv", _encodingNames[2] });
			DictionaryHelper.Put(_mimeTypes, "xml", new string[2] { "text/xml", _encodingNames[1] });
			DictionaryHelper.Put(_mimeTypes, "zip", new string[2] { "application/x-compressed", _encodingNames[2] });
		}

		public MimePart(string path)
		{
			SetSourcePath(path);
		}

		public MimePart(ContentStream stream)
		{
			SetStream(stream);
		}

		public MimePart(ContentStream stream, string encoding)
		{
			// The encoding is set before SetStream so SetStream keeps it instead of defaulting to
			// base64.
			if (encoding.Length > 0)
			{
				SetContentEncoding(encoding);
			}
			SetStream(stream);
		}

		public MimePart(byte[] content)
			: this("", -1, content)
		{
		}

		public MimePart(string headers, byte[] content)
			: this(headers, -1, content)
		{
		}

		public MimePart(string headers, int encodingIndex, byte[] content)
		{
			// text/plain is a default that the parsed headers may override; with a type already
			// set, SetContent skips its guess of type and encoding.
			SetContentType("text/plain");
			SetHeadersFromText(headers);
			SetEncodingIndex(encodingIndex);
			SetContent(content);
		}

		public MimePart()
			: this(isReady: true, (ContentFilter)null)
		{
		}

		public MimePart(bool isReady, ContentFilter filter)
		{
			// With isReady false and a filter, the body is fetched on the first GetContent,
			// GetContentAsync, GetSourcePath or GetStringAsync.
			IsReady = isReady;
			_filter = filter;
			if (filter != null)
			{
				SetCanFilter(filter.CanFilter());
				Charset = filter.GetCharset();
			}
		}

		public ObjectList GetOtherHeaders()
		{
			return OtherHeaders;
		}

		public bool IsFilterable()
		{
			return _canFilter;
		}

		public void SetCanFilter(bool value)
		{
			_canFilter = value;
		}

		public string GetBoundary()
		{
			return Boundary;
		}

		public void SetBoundary(string value)
		{
			Boundary = ((value != null) ? value : "");
		}

		public void SetDisposition(string value)
		{
			// Splits at the first semicolon: "attachment; filename=a.txt" stores "attachment" and
			// parses " filename=a.txt". A semicolon at index 0 is no split, so the whole value is
			// kept.
			int num = value.IndexOf(";", StringComparison.Ordinal);
			if (num > 0)
			{
				Disposition = ByteArrayUtil.Substring(value, 0, num);
				SetDispositionParams(ByteArrayUtil.Substring(value, num + 1));
			}
			else
			{
				Disposition = value;
			}
		}

		public string GetDisposition()
		{
			return Disposition;
		}

		public void SetDispositionParams(string value)
		{
			// filename and name are decoded into their own fields; the other parameters are kept
			// as text joined with "; ".
			DispositionParams = "";
			ObjectList obj = ContentParameter.Parse(value);
			for (int i = 0; i < obj.Count; i++)
			{
				ContentParameter obj2 = (ContentParameter)obj[i];
				if (obj2.IsNamed("filename"))
				{
					FileName = HeaderCodec.Decode(obj2.GetValue());
					FileName = FilterFileName(FileName);
				}
				else if (obj2.IsNamed("name"))
				{
					Name = HeaderCodec.Decode(obj2.GetValue());
				}
				else
				{
					if (DispositionParams.Length > 0)
					{
						DispositionParams += "; ";
					}
					DispositionParams += obj2.ToString();
				}
			}
		}

		private string FilterFileName(string fileName)
		{
			// The file name is sanitized only when a filter exists and its SanitizeFileNames
			// returns true.
			if (_filter == null)
			{
				return fileName;
			}
			if (!_filter.SanitizeFileNames())
			{
				return fileName;
			}
			return SanitizeFileName(fileName);
		}

		public static string SanitizeFileName(string fileName)
		{
			// Replaces characters 0 to 31 and those in _invalidFileNameChars with underscores, so
			// "a:b?.txt" becomes "a_b_.txt"; the length never changes.
			CommandBuilder obj = new CommandBuilder(fileName);
			for (int i = 0; i < obj.Length; i++)
			{
				char c = obj[i];
				bool flag = false;
				if (c >= '\0' && c <= '\u001f')
				{
					flag = true;
				}
				if (!flag)
				{
					for (int j = 0; j < _invalidFileNameChars.Length; j++)
					{
						if (_invalidFileNameChars[j] == c)
						{
							flag = true;
							break;
						}
					}
				}
				if (flag)
				{
					obj.SetCharAt(i, '_');
				}
			}
			return obj.GetText();
		}

		public string GetDispositionParams()
		{
			return BuildDispositionParams();
		}

		public void SetContentId(string value)
		{
			ContentId = value;
		}

		public string GetContentId()
		{
			return ContentId;
		}

		public virtual void SetContentType(string value)
		{
			// Same split as SetDisposition: "text/plain; charset=utf-8" stores "text/plain" and
			// parses the rest.
			int num = value.IndexOf(";", StringComparison.Ordinal);
			if (num > 0)
			{
				ContentType = ByteArrayUtil.Substring(value, 0, num);
				SetContentTypeParams(ByteArrayUtil.Substring(value, num + 1));
			}
			else
			{
				ContentType = value;
			}
		}

		public string GetContentType()
		{
			return ContentType;
		}

		public string GetContentTypeParams()
		{
			return BuildContentTypeParams();
		}

		public void SetContentTypeParams(string value)
		{
			// Charset is reset so no value from an earlier call survives. charset stays in
			// ContentTypeParams as well as Charset, while name and boundary move into their own
			// fields.
			ContentTypeParams = "";
			Charset = "";
			ObjectList obj = ContentParameter.Parse(value);
			for (int i = 0; i < obj.Count; i++)
			{
				ContentParameter obj2 = (ContentParameter)obj[i];
				if (obj2.IsNamed("name"))
				{
					Name = HeaderCodec.Decode(obj2.GetValue());
				}
				else if (obj2.IsNamed("boundary"))
				{
					Boundary = obj2.GetValue();
					// CRLF pairs inside the boundary value are removed.
					if (Boundary.Contains("\r\n"))
					{
						Boundary = Boundary.Replace("\r\n", "");
					}
				}
				else
				{
					if (ContentTypeParams.Length > 0)
					{
						ContentTypeParams += "; ";
					}
					ContentTypeParams += obj2.ToString();
					if (obj2.IsNamed("charset"))
					{
						Charset = obj2.GetValue();
					}
				}
			}
		}

		public void SetEncodingIndex(int index)
		{
			EncodingIndex = index;
			// An index outside 0 to 5, such as -1, is stored as given but leaves EncodingName
			// empty.
			EncodingName = ((index >= 0 && index < _encodingNames.Length) ? _encodingNames[index] : "");
		}

		public int GetEncodingIndex()
		{
			return EncodingIndex;
		}

		public void SetContentEncoding(string value)
		{
			// The given text is kept as EncodingName even when it matches no known name, and
			// EncodingIndex then stays -1. Matching ignores case, and both x-uuencode and x-uue
			// map to EncodingUuencode.
			EncodingName = value;
			EncodingIndex = -1;
			if (ByteArrayUtil.EqualsIgnoreCase("x-uuencode", value) || ByteArrayUtil.EqualsIgnoreCase("x-uue", value))
			{
				EncodingIndex = 5;
				return;
			}
			for (int i = 0; i < _encodingNames.Length; i++)
			{
				if (ByteArrayUtil.EqualsIgnoreCase(_encodingNames[i], value))
				{
					EncodingIndex = i;
					break;
				}
			}
		}

		public string GetContentEncoding()
		{
			return EncodingName;
		}

		public virtual void SetFileName(string value)
		{
			ApplyFileName(value);
		}

		private void ApplyFileName(string value)
		{
			FileName = value;
			int num = value.LastIndexOf('.');
			// The extension guess runs only when no type is set yet. "report.PDF" is lowercased to
			// "pdf", giving application/pdf with base64; an unknown extension gives
			// application/octet-stream and leaves the encoding as it was. Exceptions from the
			// lookup are swallowed.
			if (ContentType.Length == 0 && num > -1)
			{
				try
				{
					string key = ByteArrayUtil.Substring(value, num + 1).ToLower(CultureInfo.InvariantCulture);
					string[] array;
					if ((array = (string[])DictionaryHelper.Get(_mimeTypes, key)) != null)
					{
						SetContentType(array[0]);
						SetContentEncoding(array[1]);
					}
					else
					{
						SetContentType("application/octet-stream");
					}
				}
				catch (Exception)
				{
				}
			}
			// DispositionParams is cleared each time, even when no guess ran.
			DispositionParams = "";
		}

		public virtual string GetFileName()
		{
			return FileName;
		}

		public virtual void SetName(string value)
		{
			Name = value;
		}

		public string GetName()
		{
			return Name;
		}

		public void SetHeaders(ObjectList headers)
		{
			SetHeaders(headers, apply: true);
		}

		public void SetHeaders(ObjectList headers, bool apply)
		{
			ApplyHeaders(headers, apply, includeMimeVersion: false);
		}

		public void ApplyHeaders(ObjectList headers, bool apply, bool includeMimeVersion)
		{
			// Both lists are emptied first, so the headers given replace earlier ones rather than
			// add to them; with apply false the Content-* values are not parsed into fields.
			OtherHeaders.Clear();
			Headers.Clear();
			for (int i = 0; i < headers.Count; i++)
			{
				Header obj = (Header)headers[i];
				bool flag = true;
				if (obj.IsNamed("Content-Type"))
				{
					if (apply)
					{
						SetContentType(obj.GetValue());
					}
				}
				else if (obj.IsNamed("Content-ID"))
				{
					if (apply)
					{
						SetContentId(obj.GetValue());
					}
				}
				else if (obj.IsNamed("Content-Disposition"))
				{
					if (apply)
					{
						SetDisposition(obj.GetValue());
					}
				}
				else if (obj.IsNamed("Content-Transfer-Encoding"))
				{
					if (apply)
					{
						SetContentEncoding(obj.GetValue());
					}
				}
				else if (!obj.IsNamed("MIME-Version") || includeMimeVersion)
				{
					flag = true;
				}
				if (flag)
				{
					Headers.Add(obj);
				}
				else
				{
					OtherHeaders.Append(obj);
				}
			}
		}

		public ObjectList GetHeaders()
		{
			// Headers are built only while the list is empty, so once it is filled, later field
			// changes do not show until the list is cleared.
			if (Headers.Count == 0)
			{
				BuildHeaders();
			}
			return Headers;
		}

		public void SetHeadersFromText(string text)
		{
			ObjectList obj = new ObjectList();
			HeaderCodec.ParseHeaders(obj, text);
			SetHeaders(obj);
		}

		public string GetHeadersText()
		{
			return HeaderCodec.FormatHeaders(GetHeaders());
		}

		public void SetSourcePath(string path)
		{
			SetSource(path, force: false);
		}

		public void SetSource(string path, bool force)
		{
			// A null path only clears SourcePath and leaves content and metadata alone.
			if (path == null)
			{
				SourcePath = "";
				return;
			}
			SourcePath = path;
			// A byte body and a file source exclude each other, so existing bytes and their type
			// and encoding are dropped.
			if (Content.Length != 0)
			{
				Content = EmptyArrays.Bytes;
				EncodingName = "";
				ContentType = "";
			}
			// When forced, or when neither type nor encoding is set, metadata comes from the file
			// name: base64, the name, an attachment disposition and a type from the extension. A
			// table entry then replaces base64, so "notes.txt" ends up text/plain with
			// quoted-printable.
			if (force || (EncodingName.Length == 0 && ContentType.Length == 0))
			{
				string text = new FileEntry(path).GetName();
				SetEncodingIndex(2);
				SetName(text);
				SetDisposition("attachment");
				ApplyFileName(text);
			}
		}

		public string GetSourcePath()
		{
			// Runs any pending filter with sourceOnly true before the path is read.
			ApplyFilter(sourceOnly: true);
			return SourcePath;
		}

		public async Task<string> GetStringAsync()
		{
			await ApplyFilterAsync(sourceOnly: true);
			return SourcePath;
		}

		public void SetContentRange(byte[] buffer, int offset, int count)
		{
			SetContent(ByteArrayUtil.CopyRange(buffer, offset, count));
		}

		public void SetContent(byte[] content)
		{
			Content = ((content != null) ? content : EmptyArrays.Bytes);
			// Setting bytes drops a file source, along with the name, disposition and file name
			// taken from it.
			if (SourcePath.Length != 0)
			{
				SourcePath = "";
				SetName("");
				SetDisposition("");
				SetFileName("");
				EncodingName = "";
				ContentType = "";
			}
			// With type and encoding both unset, they are guessed by scanning the bytes from the
			// end. A control byte other than CR, LF or tab stops the scan and gives
			// application/octet-stream with base64. Otherwise any byte above '~' gives text/plain
			// with quoted-printable, and printable ASCII alone gives text/plain with base64:
			// "Hi\x01" is octet-stream, "caf\xE9" quoted-printable.
			if (EncodingName.Length == 0 && ContentType.Length == 0)
			{
				bool o = false;
				bool @as = false;
				for (int num = Content.Length - 1; num >= 0; num--)
				{
					char c = (char)Content[num];
					if (c < ' ' && c != '\r' && c != '\n' && c != '\t')
					{
						o = false;
						@as = true;
						break;
					}
					if (c > '~')
					{
						o = true;
					}
				}
				SetEncodingIndex(o ? 1 : 2);
				ContentType = (@as ? "application/octet-stream" : "text/plain");
			}
			// Explicit bytes count as ready, so a pending filter will not overwrite them.
			IsReady = true;
		}

		public byte[] PeekContent()
		{
			// Returns the bytes as they stand without running a pending filter, unlike GetContent.
			return Content;
		}

		public byte[] GetContent()
		{
			ApplyFilter(sourceOnly: false);
			return Content;
		}

		public async Task<byte[]> GetContentAsync()
		{
			await ApplyFilterAsync(sourceOnly: false);
			return Content;
		}

		public byte[] GetRawContent()
		{
			return Content;
		}

		private void ApplyFilter(bool sourceOnly)
		{
			// The filter runs at most once: it is dropped afterwards, the position resets to 0,
			// and ContentLength is set from the bytes produced. A Charset already set wins over
			// the filter's.
			if (!IsReady && _filter != null)
			{
				_filter.Apply(this, sourceOnly);
				IsReady = true;
				if (ByteArrayUtil.IsNullOrEmpty(Charset))
				{
					Charset = _filter.GetCharset();
				}
				_filter = null;
				StreamPosition = 0L;
				ContentLength = Content.Length;
			}
		}

		private async Task ApplyFilterAsync(bool sourceOnly)
		{
			if (!IsReady && _filter != null)
			{
				await _filter.ApplyAsync(this, sourceOnly);
				IsReady = true;
				if (ByteArrayUtil.IsNullOrEmpty(Charset))
				{
					Charset = _filter.GetCharset();
				}
				_filter = null;
				StreamPosition = 0L;
				ContentLength = Content.Length;
			}
		}

		public int GetContentLength()
		{
			// Sources are tried in order: ContentLength while a filter is pending, the stream's
			// Available count (0 if it throws), the file length, the byte array, a positive
			// ContentLength, else 0.
			if (!IsReady)
			{
				return (int)ContentLength;
			}
			if (SourceStream != null)
			{
				try
				{
					return SourceStream.Available();
				}
				catch (Exception)
				{
					return 0;
				}
			}
			if (SourcePath.Length > 0)
			{
				return (int)new FileEntry(SourcePath).Length;
			}
			if (Content != null && Content.Length != 0)
			{
				return Content.Length;
			}
			if (ContentLength > 0)
			{
				return (int)ContentLength;
			}
			return 0;
		}

		public void SetSourceStream(ContentStream stream)
		{
			SourceStream = stream;
		}

		public void SetStream(ContentStream stream)
		{
			// A stream source defaults to base64 unless an encoding is already set.
			SourceStream = stream;
			if (EncodingName.Length == 0)
			{
				SetEncodingIndex(2);
			}
		}

		public async Task WriteToAsync(ContentStream stream)
		{
			OutputStream = stream;
			try
			{
				stream.Write(await GetContentAsync());
			}
			catch (IOException ex)
			{
				// An IOException while writing is rethrown as HandshakeException carrying the
				// original message.
				throw new HandshakeException(304, "Cannot write to file: " + HandshakeException.GetMessage(ex));
			}
		}

		public void WriteTo(ContentStream stream)
		{
			OutputStream = stream;
			try
			{
				stream.Write(GetContent());
			}
			catch (IOException ex)
			{
				throw new HandshakeException(304, "Cannot write to file: " + HandshakeException.GetMessage(ex));
			}
		}

		protected internal virtual string BuildContentTypeParams()
		{
			CommandBuilder obj = new CommandBuilder();
			// Boundary, name, then the remaining parameters, joined with "; ": Boundary "b1" and
			// Name "x" give boundary="b1"; name="x". The boundary goes unquoted only when an
			// attached filter asks for that.
			if (Boundary.Length > 0)
			{
				if (_filter != null && _filter.UnquotedBoundary())
				{
					obj.Append("boundary=" + Boundary);
				}
				else
				{
					obj.Append("boundary=\"" + Boundary + "\"");
				}
			}
			if (Name.Length > 0)
			{
				if (obj.Length > 0)
				{
					obj.Append("; ");
				}
				obj.Append("name=\"" + Name + "\"");
			}
			if (ContentTypeParams.Length > 0)
			{
				if (obj.Length > 0)
				{
					obj.Append("; ");
				}
				obj.Append(ContentTypeParams);
			}
			return obj.GetText();
		}

		protected internal virtual string BuildDispositionParams()
		{
			// Order is name, filename, then the remaining parameters, with name and filename
			// quoted as stored.
			string text = Name;
			string text2 = FileName;
			CommandBuilder obj = new CommandBuilder();
			if (text.Length > 0)
			{
				obj.Append("name=\"" + text + "\"");
			}
			if (text2.Length > 0)
			{
				if (obj.Length > 0)
				{
					obj.Append("; ");
				}
				obj.Append("filename=\"" + text2 + "\"");
			}
			if (DispositionParams.Length > 0)
			{
				if (obj.Length > 0)
				{
					obj.Append("; ");
				}
				obj.Append(DispositionParams);
			}
			return obj.GetText();
		}

		protected internal virtual void BuildHeaders()
		{
			// Headers come out as Content-Id, Content-Disposition, Content-Type and
			// Content-Transfer-Encoding, each only when non-empty, followed by OtherHeaders.
			Headers.Clear();
			string text = GetContentId();
			if (text.Length > 0)
			{
				Header e = new Header("Content-Id", text);
				Headers.Append(e);
			}
			string text2 = GetDisposition();
			if (text2.Length > 0)
			{
				string text3 = GetDispositionParams();
				if (text3.Length > 0)
				{
					text2 = text2 + "; " + text3;
				}
				Header e2 = new Header("Content-Disposition", text2);
				Headers.Append(e2);
			}
			string text4 = GetContentType();
			if (text4.Length > 0)
			{
				string text5 = GetContentTypeParams();
				if (text5.Length > 0)
				{
					text4 = text4 + "; " + text5;
				}
				Header e3 = new Header("Content-Type", text4);
				Headers.Append(e3);
			}
			string text6 = GetContentEncoding();
			if (text6.Length > 0)
			{
				Header e4 = new Header("Content-Transfer-Encoding", text6);
				Headers.Append(e4);
			}
			for (int i = 0; i < OtherHeaders.Count; i++)
			{
				Header header = (Header)OtherHeaders[i];
				Headers.Append(header);
			}
		}

		public ContentStream GetSourceStream()
		{
			return SourceStream;
		}

		public ContentStream GetOutputStream()
		{
			return OutputStream;
		}

		public override object Clone()
		{
			// A shallow copy: the clone shares the Headers lists, the Content array and any
			// streams with this part.
			return MemberwiseClone();
		}

		public override string GetCharset()
		{
			// With no stored charset on a filterable part, the body is fetched, which runs any
			// pending filter. The charset detected from it is returned without being stored.
			if (ByteArrayUtil.IsNullOrEmpty(Charset) && IsFilterable())
			{
				byte[] array = GetContent();
				if (array != null && array.Length != 0)
				{
					return ByteArrayUtil.DetectCharset(array);
				}
			}
			return Charset;
		}

		public void SetCharset(string value)
		{
			Charset = value;
		}

		public static string[] LookupMimeType(string fileName)
		{
			if (ByteArrayUtil.IsNullOrEmpty(fileName))
			{
				return null;
			}
			// The extension is not lowercased, and a name without a dot is used whole as the key;
			// the result is the table's type and encoding pair, or null.
			int num = fileName.LastIndexOf(".", StringComparison.Ordinal);
			string key = ByteArrayUtil.Substring(fileName, num + 1);
			return (string[])DictionaryHelper.Get(_mimeTypes, key);
		}
	}
}
