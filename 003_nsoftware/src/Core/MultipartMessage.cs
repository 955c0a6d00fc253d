/*
 * Parses and builds MIME multipart bodies, and also offers name/value pair, encoding, date and
 * network helper methods. Loading runs through LoadParts, which clears the message fields, parses
 * the body with the SBMIME classes and fills Parts with one MessagePartData per part. Small bodies
 * are kept in memory and larger ones are copied to temp files under TempPath. Saving runs through
 * WriteMultipart, which writes each part between generated boundary lines and only afterwards sets
 * ContentType, so GetContentType throws until a save or a successful load fills it. NameValues is
 * shared by the pair methods and by the DN helpers that convert it to and from an RDN object.
 * ResetDefaults2 restores the settings both at construction and in ClearState.
 */
using System;

namespace Core {
	[TypeInfo("Utils", 0x9100, "")]
	public class MultipartMessage : ProviderSettings {
		/// <summary>
		/// Set only when the constructor's owner implements IMessageEvents3; otherwise it stays
		/// null.
		/// </summary>
		protected internal IMessageEvents3 Owner;

		/// <summary>
		/// Shared by the pair methods (Get/Set/Remove/IndexOf, Load/SaveNameValuePairs) and by
		/// LoadFromDN/SaveToDN, which translate between this list and RDN entries.
		/// </summary>
		protected internal StringNameValuePairCollection NameValues;

		/// <summary>
		/// Holds the loaded or added parts; WriteMultipart requires at least one entry.
		/// </summary>
		protected internal PartList Parts;

		/// <summary>
		/// Threshold compared with each part's BodyLen in LoadParts; bodies at or below it stay in
		/// memory even when TempPath is set.
		/// </summary>
		protected internal int MaxInMemoryPartSize;

		/// <summary>
		/// Regenerated on every WriteMultipart call, so it describes the last save, not a value the
		/// caller can fix in advance.
		/// </summary>
		protected internal string Boundary;

		protected internal string Charset;

		protected internal string ContentType;

		protected internal string RelatedStart;

		protected internal string RelatedStartInfo;

		protected internal string RelatedType;

		protected internal string TempPath;

		/// <summary>
		/// Must run after NameValues and Parts exist, since it clears them; the constructor creates
		/// both first. The size default 0x19000 is 102400.
		/// </summary>
		internal void ResetDefaults2() {
			NameValues.Clear();
			Parts.Clear();
			MaxInMemoryPartSize = 0x19000;
			Boundary = ValueUtilities.Empty();
			Charset = ValueUtilities.Empty();
			ContentType = ValueUtilities.Empty();
			RelatedStart = ValueUtilities.Empty();
			RelatedStartInfo = ValueUtilities.Empty();
			RelatedType = ValueUtilities.Empty();
			TempPath = ValueUtilities.Empty();
			// ListDelimiterValue is the separator GetLocalIPs and GetRemoteIPs place between
			// addresses, so by default each address is on its own line.
			ListDelimiterValue = "\r\n";
		}

		/// <summary>
		/// Resets the related fields and Parts, then parses source as a multipart body described by
		/// contentType. Each part becomes a MessagePartData, either holding a byte buffer or owning
		/// a temp-file stream, so no reference to source remains once this returns. Parse failures
		/// throw with code 0x100004, and the SBMIME objects are disposed in finally blocks.
		/// </summary>
		protected internal void LoadParts(string contentType, System.IO.Stream source) {
			int result;
			MessagePartData partData;
			SBStringList.TElStringList extraHeaders;
			SBMIME.TElMessageHeader header;
			SBMIME.TElMessageHeaderField field;
			SBMIME.TElMultiPartList multiPart;
			SBMIME.TElMessagePart part;
			string charset, tempFile;
			string str = "";
			byte[] buffer = null;
			ContentType = ValueUtilities.Empty();
			Charset = ValueUtilities.Empty();
			RelatedStart = ValueUtilities.Empty();
			RelatedStartInfo = ValueUtilities.Empty();
			RelatedType = ValueUtilities.Empty();
			Parts.Clear();
			multiPart = new SBMIME.TElMultiPartList();
			try {
				header = new SBMIME.TElMessageHeader();
				try {
					charset = "utf-8";
					// The content type is wrapped into a one-line header followed by an empty
					// line, so the header parser sees a complete header block.
					result = header.Parse(SBUtils.__Global.AnsiStringOfString("Content-Type: " + contentType + "\r\n\r\n"), ref charset, false);
					if (result != 0)
						ValueUtilities.ThrowWithCode(0x100004, "Failed to parse the header of a multipart message");
					result = multiPart.Parse(header, source, ValueUtilities.Empty(), "utf-8", str, (short)17, false, false, false);
					// When the multipart list keeps this header object, header is cleared so the
					// finally block does not dispose an object the list still uses.
					if (multiPart.Header == header)
						header = null;
					if (result != 0)
						ValueUtilities.ThrowWithCode(0x100004, "Failed to parse the multipart message");
				}
				finally {
					object dummy = header;
					ValueUtilities.DisposeAndNull(ref dummy);
					header = (SBMIME.TElMessageHeader)dummy;
				}
				// The value without parameters is compared here; the start, start-info and type
				// parameters are read only for multipart/related.
				field = multiPart.Header.GetField("Content-Type", 0);
				if (field != null) {
					ContentType = field.Value;
					if (ValueUtilities.EqualsIgnoreCase(ContentType, "multipart/related")) {
						RelatedStart = field.GetParamValue("start");
						RelatedStartInfo = field.GetParamValue("start-info");
						RelatedType = field.GetParamValue("type");
					}
				}
				// One list is reused for every part and cleared after each copy into
				// CustomHeaders2, so headers never carry over between parts.
				extraHeaders = new SBStringList.TElStringList();
				try {
					for (int lastPart = multiPart.PartsCount - 1, partIndex = 0; partIndex <= lastPart; partIndex++) {
						part = multiPart.GetPart(partIndex);
						partData = new MessagePartData();
						Parts.AppendReference(partData);
						for (int lastField = part.Header.FieldsCount - 1, fieldIndex = 0; fieldIndex <= lastField; fieldIndex++) {
							field = part.Header.GetField(fieldIndex);
							// Known fields map to dedicated properties; any other field is kept as
							// "Name: Body" text in CustomHeaders2 so WriteMultipart can merge it
							// back.
							if (ValueUtilities.EqualsIgnoreCase(field.Name, "Content-Description"))
								partData.Description = field.Value;
							else if (ValueUtilities.EqualsIgnoreCase(field.Name, "Content-Disposition")) {
								// For form-data the bare value plus the name and filename
								// parameters are stored separately; any other disposition keeps
								// the full body with its parameters in Disposition2.
								if (ValueUtilities.EqualsIgnoreCase(field.Value, "form-data")) {
									partData.Disposition2 = field.Value;
									partData.FieldName = field.GetParamValue("name");
									partData.FileName2 = field.GetParamValue("filename");
								}
								else
									partData.Disposition2 = field.Body;
							}
							else if (ValueUtilities.EqualsIgnoreCase(field.Name, "Content-ID"))
								partData.ContentId = field.Body;
							else if (ValueUtilities.EqualsIgnoreCase(field.Name, "Content-Transfer-Encoding"))
								partData.TransferEncoding2 = field.Value;
							else if (ValueUtilities.EqualsIgnoreCase(field.Name, "Content-Type"))
								partData.ContentType2 = field.Body;
							else
								extraHeaders.Add(field.Name + ": " + field.Body);
						}
						if (extraHeaders.Count != 0) {
							partData.CustomHeaders2 = extraHeaders.Text;
							extraHeaders.Clear();
						}
						// Example: with the 102400 default and TempPath set, a 200000-byte body
						// goes to a temp file while a 50000-byte body stays in memory; with
						// TempPath empty every body stays in memory.
						if (ValueUtilities.IsNullOrEmptyString(TempPath) || part.BodyLen <= MaxInMemoryPartSize) {
							// A fresh buffer is allocated and filled for each part, and Data2
							// holds that buffer. It is read from the source at the part's
							// recorded offset, so the source must be seekable.
							buffer = null;
							SBUtils.__Global.SetLength(ref buffer, part.BodyLen);
							SBStreams.__Global.SetStreamPosition(source, part.StreamPosBegin);
							SBStreams.__Global.StreamRead(source, buffer);
							partData.Data2 = buffer;
						}
						else {
							// The temp stream is opened read/write and rewound after the copy, so
							// readers of ContentStream start at the part's first byte.
							tempFile = StreamUtils.MakeUniqueFileName(TempPath);
							System.IO.Stream tempStream = new System.IO.FileStream(tempFile, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
							try {
								SBStreams.__Global.CopyStream(source, tempStream, part.StreamPosBegin, part.BodyLen, false);
								SBStreams.__Global.StreamRewind(tempStream);
								partData.ContentStream = tempStream;
								// OwnsStream marks the part as owner of the temp stream, and
								// TempFile2 records its path.
								partData.OwnsStream = true;
								partData.TempFile2 = tempFile;
							}
							catch (System.Exception error) {
								object dummy = tempStream;
								ValueUtilities.DisposeAndNull(ref dummy);
								tempStream = (System.IO.Stream)dummy;
								StreamUtils.RethrowIfError(error);
							}
						}
					}
				}
				finally {
					object dummy = extraHeaders;
					ValueUtilities.DisposeAndNull(ref dummy);
					extraHeaders = (SBStringList.TElStringList)dummy;
				}
			}
			finally {
				object dummy = multiPart;
				ValueUtilities.DisposeAndNull(ref dummy);
				multiPart = (SBMIME.TElMultiPartList)dummy;
			}
		}

		/// <summary>
		/// Mode 0 writes multipart/form-data and mode 1 writes multipart/related; any other value,
		/// a null target or an empty Parts list throws before any byte is written. For boundary B
		/// and one part the output is "--B", CRLF, header lines, an empty line, the body, CRLF,
		/// "--B--", CRLF.
		/// </summary>
		protected internal void WriteMultipart(int mode, System.IO.Stream target) {
			if ((mode != 0) && (mode != 1))
				ValueUtilities.ThrowWithCode(0x100001, "Unsupported HTTP multipart mode");
			if (target == null)
				ValueUtilities.ThrowWithCode(0x100001, "No output stream provided");
			if (Parts.Count == 0)
				ValueUtilities.ThrowWithCode(0x100002, "MultipartMessage does not contain any parts");
			Boundary = SBMIME.TElMultiPartList.MetaClass.Instance.GenerateBoundary();
			string text;
			SBStringList.TElStringList headers;
			MessagePartData partData;
			System.IO.Stream fileStream;
			SBStringList.TElStringList customHeaders;
			for (int lastPart = Parts.Count - 1, partIndex = 0; partIndex <= lastPart; partIndex++) {
				partData = Parts.GetPartAt(partIndex);
				// Only the first delimiter lacks a leading CRLF; for later parts that CRLF ends
				// the previous body, which is written without its own line end.
				if (partIndex == 0)
					text = "--" + Boundary + "\r\n";
				else
					text = "\r\n--" + Boundary + "\r\n";
				SBStreams.__Global.StreamWrite(target, SBUtils.__Global.BytesOfString(text));
				headers = new SBStringList.TElStringList();
				try {
					// In form-data mode a part without a disposition gets one built from FieldName
					// and FileName2, encoded through EncodeHeaderValue when they contain
					// characters outside 32..126.
					if (ValueUtilities.IsNullOrEmptyString(partData.Disposition2) && (mode == 0)) {
						text = "form-data; name=\"" + EncodeHeaderValue(partData.FieldName) + "\"";
						if (!ValueUtilities.IsNullOrEmptyString(partData.FileName2))
							text = text + "; filename=\"" + EncodeHeaderValue(partData.FileName2) + "\"";
						SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(headers, "Content-Disposition", text);
					}
					else if (!ValueUtilities.IsNullOrEmptyString(partData.Disposition2))
						SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(headers, "Content-Disposition", partData.Disposition2);
					if (!ValueUtilities.IsNullOrEmptyString(partData.ContentType2))
						SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(headers, "Content-Type", partData.ContentType2);
					if (!ValueUtilities.IsNullOrEmptyString(partData.ContentId))
						SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(headers, "Content-ID", partData.ContentId);
					if (!ValueUtilities.IsNullOrEmptyString(partData.TransferEncoding2))
						SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(headers, "Content-Transfer-Encoding", partData.TransferEncoding2);
					if (!ValueUtilities.IsNullOrEmptyString(partData.Description))
						SBHTTPSCommon.TElHTTPUtils.SetHeaderByName(headers, "Content-Description", partData.Description);
					// Custom header text is parsed back into a list and merged into the headers
					// built above.
					if (!ValueUtilities.IsNullOrEmptyString(partData.CustomHeaders2)) {
						customHeaders = new SBStringList.TElStringList();
						try {
							customHeaders.Text = partData.CustomHeaders2;
							SBHTTPSCommon.TElHTTPUtils.MergeHeaders(customHeaders, headers);
						}
						finally {
							object dummy = customHeaders;
							ValueUtilities.DisposeAndNull(ref dummy);
							customHeaders = (SBStringList.TElStringList)dummy;
						}
					}
					text = ValueUtilities.Empty();
					for (int lastHeader = headers.Count - 1, headerIndex = 0; headerIndex <= lastHeader; headerIndex++)
						text = text + headers[headerIndex] + "\r\n";
					// The header lines are written as UTF-8 and the extra CRLF forms the empty
					// line that separates the headers from the body.
					SBStreams.__Global.StreamWrite(target, SBStrUtils.__Global.StrToUTF8(text));
					SBStreams.__Global.StreamWrite(target, SBConstants.__Global.CRLFByteArray);
				}
				finally {
					object dummy = headers;
					ValueUtilities.DisposeAndNull(ref dummy);
					headers = (SBStringList.TElStringList)dummy;
				}
				// Body source order: a non-empty Data2, then ContentStream copied from offset 0,
				// then FieldValue as UTF-8 when Extra2 is empty, and otherwise the file named by
				// Extra2, opened only for this copy.
				if (((partData.Data2 != null) ? partData.Data2.Length : 0) != 0)
					SBStreams.__Global.StreamWrite(target, partData.Data2);
				else if (partData.ContentStream != null)
					SBStreams.__Global.CopyStream(partData.ContentStream, target, 0L, SBStreams.__Global.StreamSize(partData.ContentStream), false);
				else if (ValueUtilities.IsNullOrEmptyString(partData.Extra2))
					SBStreams.__Global.StreamWrite(target, SBStrUtils.__Global.StrToUTF8(partData.FieldValue));
				else {
					fileStream = new System.IO.FileStream(partData.Extra2, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
					try {
						SBStreams.__Global.CopyStream(fileStream, target, 0L, SBStreams.__Global.StreamSize(fileStream), false);
					}
					finally {
						object dummy = fileStream;
						ValueUtilities.DisposeAndNull(ref dummy);
						fileStream = (System.IO.Stream)dummy;
					}
				}
			}
			// The closing delimiter adds "--" after the boundary to end the body.
			text = "\r\n--" + Boundary + "--" + "\r\n";
			SBStreams.__Global.StreamWrite(target, SBUtils.__Global.BytesOfString(text));
			// ContentType is set only after the whole body is written, so a failure partway leaves
			// the previous value.
			if (mode == 0)
				ContentType = "multipart/form-data; boundary=\"" + Boundary + "\"";
			else {
				text = "multipart/related; boundary=\"" + Boundary + "\"";
				if (!ValueUtilities.IsNullOrEmptyString(RelatedStart))
					text = text + "; start=\"" + RelatedStart + "\"";
				if (!ValueUtilities.IsNullOrEmptyString(RelatedStartInfo))
					text = text + "; start-info=\"" + RelatedStartInfo + "\"";
				if (!ValueUtilities.IsNullOrEmptyString(RelatedType))
					text = text + "; type=\"" + RelatedType + "\"";
				ContentType = text;
			}
		}

		/// <summary>
		/// Names are matched case-insensitively; unknown names go to the base class.
		/// MultipartBoundary can be read here but has no SetConfig branch.
		/// </summary>
		protected internal override string GetConfig(string name) {
			string result;
			if (ValueUtilities.EqualsIgnoreCase(name, "MaxInMemoryPartSize"))
				result = GetConverter().FormatLong(MaxInMemoryPartSize);
			else if (ValueUtilities.EqualsIgnoreCase(name, "MultipartBoundary"))
				result = GetConverter().FormatString(Boundary);
			else if (ValueUtilities.EqualsIgnoreCase(name, "MultipartCharset"))
				result = GetConverter().FormatString(Charset);
			else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedStart"))
				result = GetConverter().FormatString(RelatedStart);
			else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedStartInfo"))
				result = GetConverter().FormatString(RelatedStartInfo);
			else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedType"))
				result = GetConverter().FormatString(RelatedType);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
				result = GetConverter().FormatString(TempPath);
			else
				result = base.GetConfig(name);
			return result;
		}

		/// <summary>
		/// Every setting except MaxInMemoryPartSize is stored as raw text through FormatRaw;
		/// unknown names go to the base class.
		/// </summary>
		protected internal override void SetConfig(string name, string value) {
			if (ValueUtilities.EqualsIgnoreCase(name, "MaxInMemoryPartSize"))
				MaxInMemoryPartSize = GetConverter().ParseIntValue(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "MultipartCharset"))
				Charset = GetConverter().FormatRaw(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedStart"))
				RelatedStart = GetConverter().FormatRaw(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedStartInfo"))
				RelatedStartInfo = GetConverter().FormatRaw(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "RelatedType"))
				RelatedType = GetConverter().FormatRaw(value);
			else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
				TempPath = GetConverter().FormatRaw(value);
			else
				base.SetConfig(name, value);
		}

		/// <summary>
		/// The base state is cleared first, and then this class restores its own defaults, which
		/// also empties NameValues and Parts.
		/// </summary>
		protected internal override void ClearState() {
			var self = this;
			base.ClearState();
			self.ResetDefaults2();
		}

		/// <summary>
		/// Appends one pair per RDN entry without clearing NameValues. Values with control bytes,
		/// or whose UTF-8 decoding throws, go through _k8b and are marked Format 1; the rest are
		/// decoded as UTF-8 with Format 0. Category holds the tag name from GetTagName.
		/// </summary>
		protected internal void LoadFromDN(SBRDN.TElRelativeDistinguishedName Rdn)
		{
			int index;
			string oid, value;
			int pairIndex, format;
			int lastIndex = Rdn.Count - 1;
			for (index = 0; index <= lastIndex; index++)
			{
				oid = SBStrUtils.__Global.OIDToStr(Rdn.get_OIDs(index));
				if (ContainsNonAscii(Rdn[index]))
				{
					format = 1;
					value = ValueUtilities._k8b(Rdn[index], 0,
						(Rdn[index] != null) ? Rdn[index].Length : 0);
				}
				else
				{
					format = 0;
					try
					{
						value = SBStrUtils.__Global.UTF8ToStr(Rdn[index]);
					}
					catch (Exception)
					{
						format = 1;
						value = ValueUtilities._k8b(Rdn[index], 0,
							(Rdn[index] != null) ? Rdn[index].Length : 0);
					}
				}
				pairIndex = NameValues.AddPair(oid, value);
				NameValues.ItemAt(pairIndex).Format = format;
				NameValues.ItemAt(pairIndex).Category = GetTagName(Rdn.get_Tags(index));
			}
		}

		/// <summary>
		/// Reverses LoadFromDN: Format 1 values go through _VLB; otherwise tag 28 uses wide-string
		/// bytes, tag 19 uses BytesOfString, and all other tags use UTF-8. Names are turned into
		/// OIDs by ConvertNameToOid.
		/// </summary>
		protected internal void SaveToDN(SBRDN.TElRelativeDistinguishedName Rdn)
		{
			int index, tag;
			byte[] oid, value;
			int lastIndex = NameValues.Count - 1;
			for (index = 0; index <= lastIndex; index++)
			{
				tag = GetTagValue(NameValues.ItemAt(index).Category);
				if (NameValues.ItemAt(index).Format == 1)
					value = ValueUtilities._VLB(NameValues.ItemAt(index).ValueText);
				else if (tag == 28)
					value = SBStrUtils.__Global.StrToWideStr(NameValues.ItemAt(index).ValueText);
				else if (tag == 19)
					value = SBUtils.__Global.BytesOfString(NameValues.ItemAt(index).ValueText);
				else
					value = SBStrUtils.__Global.StrToUTF8(NameValues.ItemAt(index).ValueText);
				// An unknown category yields -1 from GetTagValue; it is replaced by 0 only after
				// the value encoding is chosen, and then passed to Rdn.Add as a byte.
				if (tag == -1)
					tag = 0;
				oid = ConvertNameToOid(NameValues.ItemAt(index).Name);
				Rdn.Add(oid, value, (byte)tag);
			}
		}

		/// <summary>
		/// The collections are created before ResetDefaults2 runs, because it clears them.
		/// </summary>
		public MultipartMessage(object owner, object settings) : base(owner, settings) {
			var self = this;
			if (owner is IMessageEvents3)
				Owner = (IMessageEvents3)owner;
			NameValues = new StringNameValuePairCollection();
			Parts = new PartList();
			self.ResetDefaults2();
		}

		/// <summary>
		/// The pair list and part list are disposed before the base class runs its own disposal.
		/// </summary>
		public override void DisposeManaged() {
			object item = NameValues;
			ValueUtilities.DisposeAndNull(ref item);
			NameValues = (StringNameValuePairCollection)item;
			item = Parts;
			ValueUtilities.DisposeAndNull(ref item);
			Parts = (PartList)item;
			base.DisposeManaged();
		}

		public static void Register() {
			RegisterSettings(MultipartMessage.MultipartMessageFactory.Instance7);
		}

		public static void Unregister() {
			UnregisterSettings(MultipartMessage.MultipartMessageFactory.Instance7);
		}

		[MethodInfo("DateToString")]
		public string DateToString(System.DateTime value) {
			string result = ValueUtilities.FormatDateTime(value);
			return result;
		}

		[MethodInfo("StringToDate")]
		public DateTime StringToDate(string value)
		{
			DateTime result;
			if (ValueUtilities.EqualsIgnoreCase(value, "UtcNow"))
				result = SBDateUtils.__Global.DateTimeUtcNow();
			else if (ValueUtilities.EqualsIgnoreCase(value, "Now"))
				result = SBDateUtils.__Global.DateTimeNow();
			else
				result = ValueUtilities.ParseDateTime(value);
			return result;
		}

		[MethodInfo("Base64Encode")]
		public string Base64Encode(byte[] data, bool urlEncoding)
		{
			string result = SBEncoding.__Global.Base64EncodeArray(data, false);
			if (urlEncoding)
				result = SBEncoding.__Global.Base64ToBase64Url(result);
			return result;
		}

		[MethodInfo("Base64EncodeLines")]
		public string Base64EncodeLines(byte[] data, int lineLength)
		{
			byte[] output = null;
			int written, outputSize;
			SBEncoding.TSBBase64Context context, emptyContext;
			emptyContext = default(SBEncoding.TSBBase64Context);
			context = emptyContext;
			SBEncoding.__Global.B64InitializeEncoding(ref context, lineLength, SBTypes.TSBEOLMarker.emNone, false);
			outputSize = SBEncoding.__Global.B64EstimateEncodedSize(context, (data != null) ? data.Length : 0);
			SBUtils.__Global.SetLength(ref output, outputSize);
			written = outputSize;
			SBEncoding.__Global.B64Encode(ref context, data, 0, (data != null) ? data.Length : 0, ref output, 0, ref written);
			// outputSize now holds the room left after the encoded bytes, which
			// B64FinalizeEncoding may fill starting at offset written.
			outputSize -= written;
			SBEncoding.__Global.B64FinalizeEncoding(ref context, ref output, written, ref outputSize);
			outputSize += written;
			SBUtils.__Global.SetLength(ref output, outputSize);
			string result = SBUtils.__Global.StringOfBytes(output);
			return result;
		}

		[MethodInfo("Base64Decode")]
		public byte[] Base64Decode(string data, bool urlEncoding)
		{
			byte[] result;
			if (urlEncoding)
				result = SBEncoding.__Global.Base64DecodeArray(SBEncoding.__Global.Base64UrlToBase64(data));
			else result = SBEncoding.__Global.Base64DecodeArray(data);
			return result;
		}

		[MethodInfo("HexEncode")]
		public string HexEncode(byte[] data)
		{
			string result = ValueUtilities._k8b(data, 0, (data != null) ? data.Length : 0);
			return result;
		}

		[MethodInfo("HexDecode")]
		public byte[] HexDecode(string data)
		{
			byte[] result = ValueUtilities._VLB(data);
			return result;
		}

		[MethodInfo("UrlEncode")]
		public string UrlEncode(string value)
		{
			string result = SBEncoding.__Global.URLEncode(value);
			return result;
		}

		[MethodInfo("UrlDecode")]
		public string UrlDecode(string value)
		{
			string result = SBEncoding.__Global.URLDecode(value, false);
			return result;
		}

		[MethodInfo("OidToString")]
		public string OidToString(byte[] oid)
		{
			string result = SBStrUtils.__Global.OIDToStr(oid);
			return result;
		}

		[MethodInfo("StringToOid")]
		public byte[] StringToOid(string value)
		{
			byte[] result = SBStrUtils.__Global.StrToOID(value);
			return result;
		}

		[MethodInfo("StringEncode")]
		public byte[] StringEncode(string value, string encoding)
		{
			byte[] result = default(byte[]);
			if (ValueUtilities.EqualsIgnoreCase(encoding, "utf-8"))
				result = SBStrUtils.__Global.StrToUTF8(value);
			else if (ValueUtilities.EqualsIgnoreCase(encoding, "utf-16"))
				result = SBStrUtils.__Global.StrToWideStr(value);
			else if (((encoding != null) ? encoding.Length : 0) == 0)
				result = SBUtils.__Global.BytesOfString(value);
			else ValueUtilities.ThrowWithCode(0x100001, "Unsupported text encoding");
			return result;
		}

		[MethodInfo("BytesToString")]
		public string BytesToString(byte[] data, string encoding)
		{
			string result = default(string);
			if (ValueUtilities.EqualsIgnoreCase(encoding, "utf-8"))
				result = SBStrUtils.__Global.UTF8ToStr(data);
			else if (ValueUtilities.EqualsIgnoreCase(encoding, "utf-16"))
				result = SBStrUtils.__Global.WideStrToStr(data);
			else if (((encoding != null) ? encoding.Length : 0) == 0)
				result = SBUtils.__Global.StringOfBytes(data);
			else ValueUtilities.ThrowWithCode(0x100001, "Unsupported text encoding");
			return result;
		}

		[MethodInfo("GetValueByName")]
		public string GetValueByName(string name)
		{
			string result = NameValues.FindValue(name);
			return result;
		}

		[MethodInfo("SetValueByName")]
		public int SetValueByName(string name, string value)
		{
			int result;
			int lastIndex = NameValues.Count - 1;
			for (int index = 0; index <= lastIndex; index++)
			{
				NameValuePairCore pair = NameValues.ItemAt(index);
				if (ValueUtilities.EqualsIgnoreCase(pair.Name, name))
				{
					pair.Value = value;
					result = index;
					return result;
				}
			}
			result = NameValues.AddPair(name, value);
			return result;
		}

		[MethodInfo("RemoveNameValuePair")]
		public bool RemoveNameValuePair(string name)
		{
			bool result = false;
			for (int index = 0, lastIndex = NameValues.Count - 1; index <= lastIndex; index++)
				if (SBStrUtils.__Global.StringEquals(NameValues.ItemAt(index).Name, name, true))
				{
					NameValues.RemoveAt(index);
					result = true;
					break;
				}
			return result;
		}

		[MethodInfo("IndexOfName")]
		public int IndexOfName(string name)
		{
			int result = -1;
			for (int index = 0, lastIndex = NameValues.Count - 1; index <= lastIndex; index++)
				if (SBStrUtils.__Global.StringEquals(NameValues.ItemAt(index).Name, name, true))
				{
					result = index;
					break;
				}
			return result;
		}

		[MethodInfo("LoadNameValuePairs")]
		public void LoadNameValuePairs(string text, string format, string nameValueDelimiter, string pairDelimiter, bool trimValues)
		{
			NameValues.Clear();
			int lastIndex = (text != null) ? text.Length : 0;
			if (lastIndex == 0)
				return;
			if (ValueUtilities.EqualsIgnoreCase(format, "rdn"))
				LoadFromDnString(text);
			else if (ValueUtilities.EqualsIgnoreCase(format, "rdnbinary"))
				LoadFromDnBinary(text);
			else
			{
				lastIndex -= ValueUtilities.One();
				int start = ValueUtilities.Zero();
				while (start <= lastIndex)
				{
					int delimiterPos = ValueUtilities.IndexOfOrdinalFrom(text, pairDelimiter, start);
					string pair;
					// With no further delimiter the rest of the text is the last pair, and the
					// break below ends the loop after it is handled.
					if (delimiterPos < ValueUtilities.Zero())
						pair = ValueUtilities.SubstringFrom(text, start);
					else
						pair = ValueUtilities.SubstringSafe(text, start, delimiterPos - start);
					if (!ValueUtilities.IsNullOrEmptyString(pair))
					{
						int separatorPos = ValueUtilities.IndexOfOrdinal(pair, nameValueDelimiter);
						// A segment without the separator or with a blank name throws with the
						// segment in the message. Names are always trimmed; values only when
						// trimValues is true.
						if (separatorPos < ValueUtilities.Zero())
							ValueUtilities.ThrowFormattedWithCode(0x100001, "Invalid name and value pair: {0}", new object[] { pair });
						string name = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(pair, 0, separatorPos - ValueUtilities.Zero()));
						if (ValueUtilities.IsNullOrEmptyString(name))
							ValueUtilities.ThrowFormattedWithCode(0x100001, "Invalid name and value pair: {0}", new object[] { pair });
						string value = ValueUtilities.SubstringFrom(pair, separatorPos + ((nameValueDelimiter != null) ? nameValueDelimiter.Length : 0));
						if (trimValues)
							value = ValueUtilities.TrimOrEmpty(value);
						NameValues.AddPair(name, value);
					}
					if (delimiterPos < ValueUtilities.Zero())
						break;
					start = delimiterPos + ((pairDelimiter != null) ? pairDelimiter.Length : 0);
				}
			}
		}

		[MethodInfo("SaveNameValuePairs")]
		public string SaveNameValuePairs(string format, string nameValueDelimiter, string pairDelimiter)
		{
			NameValuePairCore pair;
			string result = ValueUtilities.Empty();
			if (ValueUtilities.EqualsIgnoreCase(format, "rdn"))
				result = SaveToDnString();
			else if (ValueUtilities.EqualsIgnoreCase(format, "rdnbinary"))
				result = SaveToDnBinary();
			else
				for (int index = 0, lastIndex = NameValues.Count - 1; index <= lastIndex; index++)
				{
					pair = NameValues.ItemAt(index);
					if (index > 0)
						result = result + pairDelimiter;
					result = result + pair.Name + nameValueDelimiter;
					if (pair.FormatCode == 0)
						result = result + pair.Value;
					else
						result = result + SBStrUtils.__Global.UTF8ToStr(ValueUtilities._VLB(pair.Value));
				}
			return result;
		}

		[MethodInfo("GetLocalIP")]
		public string GetLocalIP(bool ipv6)
		{
			string result = SBSocket.__Global.GetLocalAddress(ipv6);
			return result;
		}

		[MethodInfo("GetLocalIPs")]
		public string GetLocalIPs(bool ipv4, bool ipv6)
		{
			SBStringList.TElStringList addresses = new SBStringList.TElStringList();
			string result;
			try {
				SBSocket.__Global.GetAllLocalAddresses(addresses, ipv4, ipv6);
				if (addresses.Count > 0) {
					result = addresses[0];
					for (int index = 1, lastIndex = addresses.Count - 1; index <= lastIndex; index++)
						result = result + ListDelimiterValue + addresses[index];
				}
				else
					result = "";
			}
			finally {
				object dummy = addresses;
				ValueUtilities.DisposeAndNull(ref dummy);
				addresses = (SBStringList.TElStringList)dummy;
			}
			return result;
		}

		[MethodInfo("GetLocalDNSName")]
		public string GetLocalDNSName() {
			string result = SBSocket.__Global.GetLocalDNSName();
			return result;
		}

		[MethodInfo("GetRemoteIP")]
		public string GetRemoteIP(string host, bool ipv6, int flags, string server, int timeout) {
			SBSocket.TElSocket socket = new SBSocket.TElSocket();
			try {
				return socket.IPFromHost(host, ipv6);
			}
			finally {
				object dummy = socket;
				ValueUtilities.DisposeAndNull(ref dummy);
				socket = (SBSocket.TElSocket)dummy;
			}
		}

		[MethodInfo("GetRemoteIPs")]
		public string GetRemoteIPs(string host, bool ipv4, bool ipv6, int flags, string server, int timeout) {
			SBSocket.TElSocket socket;
			string result = "";
			socket = new SBSocket.TElSocket();
			try {
				if (ipv4)
					result = socket.IPFromHost(host, false);
				if (ipv6) {
					if (((result != null) ? result.Length : 0) > 0)
						result = result + ListDelimiterValue;
					result = result + socket.IPFromHost(host, true);
				}
			}
			finally {
				object dummy = socket;
				ValueUtilities.DisposeAndNull(ref dummy);
				socket = (SBSocket.TElSocket)dummy;
			}
			return result;
		}

#region Multipart

		/// <summary>
		/// Returns the index that Parts.AppendReference gives the new part.
		/// </summary>
		public int AddPartFromBytes(byte[] data)
		{
			MessagePartData partData = new MessagePartData();
			partData.Data2 = ValueUtilities.CloneBytes(data);
			int result = Parts.AppendReference(partData);
			return result;
		}

		/// <summary>
		/// Only the path is stored; the file is opened when the message is written or the part is
		/// read or saved.
		/// </summary>
		public int AddPartFromFile(string fileName)
		{
			MessagePartData partData = new MessagePartData();
			partData.Extra2 = fileName;
			int result = Parts.AppendReference(partData);
			return result;
		}

		/// <summary>
		/// WriteMultipart copies this stream from offset 0 for its full size, so it must support
		/// seeking and length; ownsStream is stored in OwnsStream.
		/// </summary>
		public int AddPartFromStream(System.IO.Stream stream, bool ownsStream)
		{
			MessagePartData partData = new MessagePartData();
			partData.ContentStream = stream;
			partData.OwnsStream = ownsStream;
			int result = Parts.AppendReference(partData);
			return result;
		}

		/// <summary>
		/// Throws when there are no parts or when index is at or past Count. The source order here
		/// is ContentStream, then Extra2, then Data2, which differs from WriteMultipart, where a
		/// non-empty Data2 wins.
		/// </summary>
		public byte[] GetPartBytes(int index)
		{
			if (Parts.Count == 0)
				ValueUtilities.ThrowWithCode(0x100001, "No parts in multipart message");
			if (index >= Parts.Count)
				ValueUtilities.ThrowFormattedWithCode(0x100001, "Part index if out of range: {0}. Max part index is {1}", new object[] { index, Parts.Count - 1 });
			MessagePartData partData = Parts.GetPartAt(index);
			byte[] result;
			if (partData.ContentStream != null)
				result = SBStreams.__Global.StreamReadAll(partData.ContentStream);
			else if (!ValueUtilities.IsNullOrEmptyString(partData.Extra2))
				result = StreamUtils.ReadFileBytes(partData.Extra2);
			else result = ValueUtilities.CloneBytes(partData.Data2);
			return result;
		}

		/// <summary>
		/// Same checks and source order as GetPartBytes; the file path and TempPath are passed to
		/// StreamUtils, and the Extra2 file is closed after the copy.
		/// </summary>
		public void SavePartToFile(int index, string fileName) {
			if (Parts.Count == 0)
				ValueUtilities.ThrowWithCode(0x100001, "No parts in multipart message");
			if (index >= Parts.Count)
				ValueUtilities.ThrowFormattedWithCode(0x100001, "Part index if out of range: {0}. Max part index is {1}", new object[] { index, Parts.Count - 1 });
			MessagePartData partData = Parts.GetPartAt(index);
			if (partData.ContentStream != null)
				StreamUtils.SaveStreamData(partData.ContentStream, fileName, null, TempPath);
			else if (!ValueUtilities.IsNullOrEmptyString(partData.Extra2)) {
				System.IO.Stream fileStream = StreamUtils.OpenReadStream(partData.Extra2);
				try {
					StreamUtils.SaveStreamData(fileStream, fileName, null, TempPath);
				}
				finally {
					object dummy = fileStream;
					ValueUtilities.DisposeAndNull(ref dummy);
					fileStream = (System.IO.Stream)dummy;
				}
			}
			else
				StreamUtils.SaveBytesData(partData.Data2, fileName, null, TempPath);
		}

		/// <summary>
		/// Like SavePartToFile, but passes an empty file name and the target stream to the
		/// StreamUtils save methods.
		/// </summary>
		public void SavePartToStream(int index, System.IO.Stream target) {
			if (Parts.Count == 0)
				ValueUtilities.ThrowWithCode(0x100001, "No parts in multipart message");
			if (index >= Parts.Count)
				ValueUtilities.ThrowFormattedWithCode(0x100001, "Part index if out of range: {0}. Max part index is {1}", new object[] { index, Parts.Count - 1 });
			MessagePartData partData = Parts.GetPartAt(index);
			if (partData.ContentStream != null)
				StreamUtils.SaveStreamData(partData.ContentStream, ValueUtilities.Empty(), target, TempPath);
			else if (!ValueUtilities.IsNullOrEmptyString(partData.Extra2)) {
				System.IO.Stream fileStream = StreamUtils.OpenReadStream(partData.Extra2);
				try {
					StreamUtils.SaveStreamData(fileStream, ValueUtilities.Empty(), target, TempPath);
				}
				finally {
					object dummy = fileStream;
					ValueUtilities.DisposeAndNull(ref dummy);
					fileStream = (System.IO.Stream)dummy;
				}
			}
			else
				StreamUtils.SaveBytesData(partData.Data2, ValueUtilities.Empty(), target, TempPath);
		}

		/// <summary>
		/// The temporary stream is disposed after LoadParts, which is possible because the parts
		/// keep buffers or temp files and no reference to this stream.
		/// </summary>
		public void LoadMultipartFromBytes(string contentType, byte[] data)
		{
			MultipartMessage self = this;
			if (ValueUtilities.IsNullOrEmptyString(contentType))
				ValueUtilities.ThrowWithCode(0x100001, "Content-Type must not be empty");
			System.IO.Stream dataStream = StreamUtils.CreateMemoryStream(data);
			try {
				self.LoadParts(contentType, dataStream);
			}
			finally {
				object dummy = dataStream;
				ValueUtilities.DisposeAndNull(ref dummy);
				dataStream = (System.IO.Stream)dummy;
			}
		}

		/// <summary>
		/// Both arguments must be non-empty; the file is closed after parsing, even on failure.
		/// </summary>
		public void LoadMultipartFromFile(string contentType, string fileName)
		{
			MultipartMessage self = this;
			if (ValueUtilities.IsNullOrEmptyString(contentType))
				ValueUtilities.ThrowWithCode(0x100001, "Content-Type must not be empty");
			if (ValueUtilities.IsNullOrEmptyString(fileName))
				ValueUtilities.ThrowWithCode(0x100001, "The filename is not set");
			System.IO.Stream fileStream = StreamUtils.OpenReadStream(fileName);
			try {
				self.LoadParts(contentType, fileStream);
			}
			finally {
				object dummy = fileStream;
				ValueUtilities.DisposeAndNull(ref dummy);
				fileStream = (System.IO.Stream)dummy;
			}
		}

		/// <summary>
		/// The caller keeps ownership of source, which LoadParts seeks to each part's offset.
		/// </summary>
		public void LoadMultipartFromStream(string contentType, System.IO.Stream source) {
			MultipartMessage self = this;
			if (ValueUtilities.IsNullOrEmptyString(contentType))
				ValueUtilities.ThrowWithCode(0x100001, "Content-Type must not be empty");
			if (source == null)
				ValueUtilities.ThrowWithCode(0x100001, "No input stream provided");
			self.LoadParts(contentType, source);
		}

		/// <summary>
		/// Throws with code 0x100003 while ContentType is empty; WriteMultipart, or a load that
		/// finds a Content-Type field, fills it.
		/// </summary>
		public string GetContentType() {
			if (ValueUtilities.IsNullOrEmptyString(ContentType))
				ValueUtilities.ThrowWithCode(0x100003, "Content-Type is empty. Call SaveMultipartToBytes/SaveMultipartToFile/SaveMultipartToStream first");
			string result = ContentType;
			return result;
		}

		/// <summary>
		/// WriteMultipart fills an in-memory stream, whose bytes are returned before the stream is
		/// disposed.
		/// </summary>
		public byte[] SaveMultipartToBytes(int mode) {
			MultipartMessage self = this;
			System.IO.Stream memoryStream = new System.IO.MemoryStream();
			try {
				self.WriteMultipart(mode, memoryStream);
				return StreamUtils.ReadAllBytes(memoryStream);
			}
			finally {
				object dummy = memoryStream;
				ValueUtilities.DisposeAndNull(ref dummy);
				memoryStream = (System.IO.Stream)dummy;
			}
		}

		/// <summary>
		/// The file is created through StreamUtils.CreateWriteStream and closed after writing, also
		/// on failure.
		/// </summary>
		public void SaveMultipartToFile(int mode, string fileName) {
			MultipartMessage self = this;
			System.IO.Stream fileStream = StreamUtils.CreateWriteStream(fileName);
			try {
				self.WriteMultipart(mode, fileStream);
			}
			finally {
				object dummy = fileStream;
				ValueUtilities.DisposeAndNull(ref dummy);
				fileStream = (System.IO.Stream)dummy;
			}
		}

		public void SaveMultipartToStream(int mode, System.IO.Stream target) {
			MultipartMessage self = this;
			self.WriteMultipart(mode, target);
		}

#endregion Multipart

		public StringNameValuePairCollection GetNameValues() {
			StringNameValuePairCollection result = NameValues;
			return result;
		}

		public PartList GetParts() {
			PartList result = Parts;
			return result;
		}

		/// <summary>
		/// Assigning the current list does nothing, null empties it, and any other list is copied
		/// into the existing Parts object.
		/// </summary>
		public void SetParts(PartList value) {
			if (Parts == value)
				return;
			if (value == null)
				Parts.Clear();
			else
				Parts.CopyFrom(value);
		}

		public string GetErrorDescription(int errorCode) {
			// Errors are registered first so that SBErrors can find a description for errorCode.
			CommonHelpers.RegisterAllErrors();
			string result = SBErrors.__Global.GetErrorDescription(errorCode);
			return result;
		}

		public PartList PartItems { get { var self = this; return self.GetParts(); } set { var self = this; self.SetParts(value); } }

		public StringNameValuePairCollection NameValuePairs { get { var self = this; return self.GetNameValues(); } }

		/// <summary>
		/// Every instance uses the single factory object as its value converter for GetConfig and
		/// SetConfig.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter() {
			return MultipartMessage.MultipartMessageFactory.Instance7;
		}

		public static void RegisterSettings(ComponentBase.ValueConverter converter) {
			ProviderSettings.ProviderFactory.Instance.Open2();
		}

		public static void UnregisterSettings(ComponentBase.ValueConverter converter) {
			ProviderSettings.ProviderFactory.Instance.Close2();
		}

		/// <summary>
		/// Returns value unchanged when every character is in 32..126 (null also comes back as
		/// null). Otherwise it builds a MIME encoded word with Base64, using UTF-8 unless Charset
		/// names another charset. Example: "é.txt" becomes "=?utf-8?b?w6kudHh0?=".
		/// </summary>
		internal string EncodeHeaderValue(string value) {
			var needsEncoding = false;
			for (
				int index = 0,
					lastIndex = ((value != null)
						? value.Length
						: 0) - 1;
				index <= lastIndex; index++)
			{
				if ((value[index] < 32) || (value[index] > 126))
				{
					needsEncoding = true;
					break;
				}
			}
			string result;
			if (!needsEncoding)
			{
				result = value;
				return result;
			}
			string charset;
			byte[] encoded;
			if (ValueUtilities.IsNullOrEmptyString(Charset) || ValueUtilities.EqualsIgnoreCase(Charset, "utf-8"))
			{
				charset = "utf-8";
				encoded = SBStrUtils.__Global.StrToUTF8(value);
			}
			else
			{
				charset = Charset;
				encoded = SBStrUtils.__Global.EncodeString(value, charset);
			}
			result = "=?" + charset + "?b?" + SBEncoding.__Global.Base64EncodeArray(encoded, false) + "?=";
			return result;
		}

		/// <summary>
		/// Returns true on the first byte below 32 or equal to 127; bytes above 127 do not set it,
		/// and a null or empty array gives false.
		/// </summary>
		internal static bool ContainsNonAscii(byte[] data)
		{
			int index;
			var result = false;
			for (index = 0; index <= (((data != null)
				? data.Length
				: 0) - 1); index++)
				if ((data[index] < 32) || (data[index] == 127))
				{
					result = true;
					break;
				}
			return result;
		}

		/// <summary>
		/// Tags 0..49 are looked up in SB_ASN1_TAG_NAMES; any tag outside that range, or one with
		/// an empty name, is returned as its decimal text.
		/// </summary>
		internal static string GetTagName(int tag)
		{
			string result;
			if ((tag >= 0) && (tag < 50))
				result = CommonHelpers.SB_ASN1_TAG_NAMES[tag];
			else result = "";
			if (ValueUtilities.IsNullOrEmptyString(result))
				result = ValueUtilities.IntToString(tag);
			return result;
		}

		/// <summary>
		/// Inverse of GetTagName: first a case-insensitive name lookup over the 50 entries, then
		/// decimal parsing, and -1 for an empty or unparsable name.
		/// </summary>
		internal static int GetTagValue(string tagName)
		{
			int index;
			var result = -1;
			if (!ValueUtilities.IsNullOrEmptyString(tagName))
			{
				for (index = 0; index <= 49; index++)
					if (ValueUtilities.EqualsIgnoreCase(tagName, CommonHelpers.SB_ASN1_TAG_NAMES[index]))
					{
						result = index;
						break;
					}
				if (result == -1)
					result = (int)ValueUtilities.ParseLongOrDefault(tagName, -1L);
			}
			return result;
		}

		/// <summary>
		/// Tries in turn the dotted OID text, a known RDN name, _VLB and finally the UTF-8 bytes of
		/// the name; exceptions are swallowed so each failed step falls through to the next.
		/// </summary>
		internal static byte[] ConvertNameToOid(string name)
		{
			SBRDN.TElRDNConverter converter;
			var result = ValueUtilities.EmptyBytes();
			try {
				result = SBStrUtils.__Global.StrToOID(name);
			}
			catch (Exception) {
			}
			if ((result != null ? result.Length : 0) == 0)
			{
				converter = new SBRDN.TElRDNConverter();
				try {
					result = converter.GetKnownOIDByName(name);
				}
				finally {
					object dummy = converter;
					ValueUtilities.DisposeAndNull(ref dummy);
					converter = (SBRDN.TElRDNConverter)dummy;
				}
			}
			if ((result != null ? result.Length : 0) == 0)
				try {
					result = ValueUtilities._VLB(name);
				}
				catch (Exception) {
				}
			if ((result != null ? result.Length : 0) == 0)
				try {
					result = SBStrUtils.__Global.StrToUTF8(name);
				}
				catch (Exception) {
				}
			return result;
		}

		/// <summary>
		/// Library errors of type SecureBlackboxErrorBase pass through unchanged; any other
		/// exception is rethrown with code 0x3200002. The pairs are appended, and
		/// LoadNameValuePairs clears the list first.
		/// </summary>
		internal void LoadFromDnString(string dn) {
			var self = this;
			try {
				SBRDN.TElRelativeDistinguishedName rdn = new SBRDN.TElRelativeDistinguishedName();
				try {
					rdn.LoadFromDNString(dn, true);
					self.LoadFromDN(rdn);
				}
				finally {
					object dummy = rdn;
					ValueUtilities.DisposeAndNull(ref dummy);
					rdn = (SBRDN.TElRelativeDistinguishedName)dummy;
				}
			}
			catch (SecureBlackboxErrorBase) {
				throw;
			}
			catch (Exception error) {
				StreamUtils.ThrowWithCode(error, 0x3200002, "Failed to parse DN string");
			}
		}

		/// <summary>
		/// The text is turned into bytes with _VLB, then loaded as an RDN buffer, with the same
		/// error handling as LoadFromDnString.
		/// </summary>
		internal void LoadFromDnBinary(string hex) {
			var self = this;
			try {
				byte[] buffer = ValueUtilities._VLB(hex);
				SBRDN.TElRelativeDistinguishedName rdn;
				rdn = new SBRDN.TElRelativeDistinguishedName();
				try {
					rdn.LoadFromBuffer(buffer, 0, (buffer != null) ? buffer.Length : 0, false);
					self.LoadFromDN(rdn);
				}
				finally {
					object dummy = rdn;
					ValueUtilities.DisposeAndNull(ref dummy);
					rdn = (SBRDN.TElRelativeDistinguishedName)dummy;
				}
			}
			catch (SecureBlackboxErrorBase) {
				throw;
			}
			catch (Exception error) {
				StreamUtils.ThrowWithCode(error, 0x3200002, "Failed to parse DN string");
			}
		}

		/// <summary>
		/// Builds an RDN from NameValues through SaveToDN and returns its DN string form.
		/// </summary>
		internal string SaveToDnString() {
			var self = this;
			SBRDN.TElRelativeDistinguishedName rdn;
			string result = default;
			try {
				rdn = new SBRDN.TElRelativeDistinguishedName();
				try {
					self.SaveToDN(rdn);
					result = rdn.SaveToDNString();
				}
				finally {
					object dummy = rdn;
					ValueUtilities.DisposeAndNull(ref dummy);
					rdn = (SBRDN.TElRelativeDistinguishedName)dummy;
				}
			}
			catch (SecureBlackboxErrorBase) {
				throw;
			}
			catch (Exception error) {
				StreamUtils.ThrowWithCode(error, 0x3200002, "Failed to parse DN string");

			}
			return result;
		}

		/// <summary>
		/// Like SaveToDnString, but the RDN buffer is passed through _k8b before it is returned.
		/// </summary>
		internal string SaveToDnBinary() {
			var self = this;
			SBRDN.TElRelativeDistinguishedName rdn;
			byte[] buffer;
			string result = default;
			try {
				rdn = new SBRDN.TElRelativeDistinguishedName();
				try {
					self.SaveToDN(rdn);
					buffer = rdn.SaveToBuffer();
					result = ValueUtilities._k8b(buffer, 0, (buffer != null) ? buffer.Length : 0);
				}
				finally {
					object dummy = rdn;
					ValueUtilities.DisposeAndNull(ref dummy);
					rdn = (SBRDN.TElRelativeDistinguishedName)dummy;
				}
			}
			catch (SecureBlackboxErrorBase) {
				throw;
			}
			catch (Exception error) {
				StreamUtils.ThrowWithCode(error, 0x3200002, "Failed to parse DN string");

			}
			return result;
		}

		/// <summary>
		/// Creates MultipartMessage components; one shared instance is built in the static
		/// constructor and used both as the converter and for registration.
		/// </summary>
		public class MultipartMessageFactory : ProviderSettings.ProviderFactory {
			public static readonly MultipartMessage.MultipartMessageFactory Instance7;

			protected internal MultipartMessageFactory() { }

			static MultipartMessageFactory() {
				Instance7 = new MultipartMessage.MultipartMessageFactory();
			}

			public override Type GetComponentType() {
				return typeof(MultipartMessage);
			}

			public override object CreateComponent(object owner, object settings) {
				return new MultipartMessage(owner, settings);
			}

			public override void Open2() {
				MultipartMessage.RegisterSettings(this);
			}

			public override void Close2() {
				MultipartMessage.UnregisterSettings(this);
			}
		}
	}
}
