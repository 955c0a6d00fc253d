using System;
using System.IO;
using System.Text;
using SBLists;

// Written from their callers (TElMessage, Core.MailWriter2/MailLoader, Core.CommonHelpers): the body parts of the SBMIME unit,
// absent from the first commit. A part owns its header; a single part holds its decoded content (bytes, or text for text
// parts), a multipart list its child parts between boundary lines (RFC 2045/2046). Parse and Assemble return 0 on success;
// Parse returns 8 for a multipart body without its boundary.
namespace SBMIME
{
	/// <summary>A handler on a part writes the part in its place (OnAssemble) and, when the parser activates handlers, is made
	/// from the registered handler classes for a part it handles (CanHandle) and decodes it after the part is parsed (OnParse,
	/// pstDecode); an error of the decode (not a licence refusal) is kept in IsError/ErrorCode (its supplementary code when there is one).</summary>
	public class TElMessagePartHandler : SBBaseClasses.TSBDisposableBase
	{
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			public virtual Type ActualType() { return typeof(TElMessagePartHandler); }

			public virtual object @new(object aParams) { return new TElMessagePartHandler(); }

			public virtual string GetDescription() { return ""; }
		}

		protected internal TElMessagePart fElMessagePart;
		protected internal bool fIsError;
		protected internal int fErrorCode;
		protected internal string fErrorText = "";

		public virtual MetaClass GetMetaClass() { return MetaClass.Instance; }

		protected internal virtual bool CanHandle(TElMessagePart Part) { return false; }

		public bool IsBody()
		{
			return fElMessagePart != null && (fElMessagePart.fData.Length > 0 || (fElMessagePart.Stream != null && fElMessagePart.BodyLen > 0));
		}

		protected internal virtual int OnParse(Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers, TElOnParseState State, int Item, ref bool bIsHandled, ref bool bStopParse)
		{
			return 0;
		}

		/// <summary>Writes the part as it is without the handler.</summary>
		protected internal virtual int OnAssemble(TElMessagePart Part, Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding)
		{
			Part.fMessagePartHandler = null;
			try { return Part.Assemble(Destination, Charset, HeaderEncoding, BodyEncoding, AttachEncoding); }
			finally { Part.fMessagePartHandler = this; }
		}

		/// <summary>The decode step (result 0, 1 or 9; 9 also when it raised).</summary>
		protected internal int RunDecode(Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
		{
			bool handled = false, stop = false;
			fIsError = false;
			fErrorCode = 0;
			try
			{
				return OnParse(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers, TElOnParseState.pstDecode, 0, ref handled, ref stop);
			}
			catch (SBBaseClasses.ESecureBlackboxError E) when (!(E is SBBaseClasses.EElLicenseError))
			{
				fIsError = true;
				fErrorCode = E.SupplErrorCode != 0 ? E.SupplErrorCode : E.ErrorCode;
				fErrorText = E.Message;
				return 9;
			}
		}

		/// <summary>The first registered handler class that handles the parsed part is put on it and decodes it.</summary>
		protected internal static int ActivateHandler(TElMessagePart Part, int Result, Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short AOptions, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset)
		{
			for (int i = 0; Result == TElMessagePart.PARSE_OK && i < __Global.RegisteredMessagePartHandlers.GetHandlersCount(); i++)
			{
				TElMessagePartHandler h = __Global.RegisteredMessagePartHandlers.GetHandlerClass(i).@new(null) as TElMessagePartHandler;
				if (h == null || !h.CanHandle(Part)) continue;
				h.fElMessagePart = Part;
				Part.fMessagePartHandler = h;
				return h.RunDecode(Source, Boundary, HeaderCharset, BodyCharset, AOptions, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, true);
			}
			return Result;
		}
	}

	public partial class TElMessagePart : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElMessage fMessage;
		protected internal TElMessagePart fParent;
		protected internal TElMessageHeader fHeader;
		protected internal byte[] fData = new byte[0];
		protected internal string fText;
		protected internal TElMessagePartHandler fMessagePartHandler;

		public const int PARSE_OK = 0;
		public const int PARSE_MALFORMED = 8;

		/// <summary>A new data part is application/octet-stream (the writer then sets its type); text and multipart parts
		/// start as text/plain and multipart/mixed.</summary>
		public TElMessagePart() : base()
		{
			fHeader = new TElMessageHeader();
			fHeader.SetField("Content-Type", DefaultContentType(), 0, false);
		}

		protected virtual string DefaultContentType()
		{
			return "application/octet-stream";
		}

		public TElMessagePart(TElMessage AMessage, TElMessagePart AParent) : this()
		{
			fMessage = AMessage;
			fParent = AParent;
		}

		public TElMessageHeader Header { get { return fHeader; } }

		public TElMessage Message { get { return fMessage; } }

		public TElMessagePart Parent { get { return fParent; } }

		public TElMessagePartHandler MessagePartHandler { get { return fMessagePartHandler; } set { fMessagePartHandler = value; if (value != null) value.fElMessagePart = this; } }

		/// <summary>The Content-Type field (made when absent).</summary>
		public TElMessageHeaderField HeaderContentTypeField
		{
			get { return fHeader.GetField("Content-Type", 0) ?? fHeader.SetField("Content-Type", DefaultContentType(), 0, false); }
		}

		public string ContentType { get { return __Global.GetContentTypePart(FieldValue("Content-Type")); } }

		public string ContentSubtype { get { return SBStrUtils.__Global.StringTrim(__Global.GetContentSubTypePart(FieldValue("Content-Type"))); } }

		public string ContentDisposition { get { return FieldValue("Content-Disposition"); } }

		public string ContentTransferEncoding { get { return FieldValue("Content-Transfer-Encoding"); } }

		public string ContentDescription { get { return FieldValue("Content-Description"); } }

		/// <summary>The Content-ID without its angle brackets.</summary>
		public string ContentID
		{
			get
			{
				string id = FieldValue("Content-ID");
				__Global.DeleteParentheses(ref id);
				return id;
			}
		}

		/// <summary>The part's header field of that name (null when absent).</summary>
		public TElMessageHeaderField this[string FieldName] { get { return fHeader.GetField(FieldName, 0); } }

		public byte[] Data { get { return GetData(); } set { SetData(value ?? new byte[0], 0, value == null ? 0 : value.Length); } }

		public bool IsText()
		{
			return !IsMultipart() && __Global.WideSameText(ContentType, "text");
		}

		public bool IsTextPlain()
		{
			return IsText() && __Global.WideSameText(ContentSubtype, "plain");
		}

		public bool IsTextHtml()
		{
			return IsText() && __Global.WideSameText(ContentSubtype, "html");
		}

		public bool IsApplication()
		{
			return __Global.WideSameText(ContentType, "application");
		}

		/// <summary>The part's text into Text; returns 0 (the loader's result-code form).</summary>
		public int GetText(ref string Text)
		{
			Text = GetText();
			return 0;
		}

		protected string FieldValue(string Name)
		{
			TElMessageHeaderField f = fHeader == null ? null : fHeader.GetField(Name, 0);
			return f == null ? "" : f.Value;
		}

		/// <summary>The media type of Content-Type ("text" of "text/plain"); the subtype and parameters are kept.</summary>
		public void SetContentType(string Value, bool bKeepParams)
		{
			string sub = ContentSubtype;
			fHeader.SetField("Content-Type", string.IsNullOrEmpty(sub) ? Value : Value + "/" + sub, 0, false);
		}

		public void SetContentSubtype(string Value, bool bKeepParams)
		{
			fHeader.SetField("Content-Type", ContentType + "/" + Value, 0, false);
		}

		public void SetContentDisposition(string Value, bool bKeepParams)
		{
			fHeader.SetField("Content-Disposition", Value, 0, false);
		}

		public void SetContentID(string Value, bool bKeepParams)
		{
			fHeader.SetField("Content-ID", __Global.IsInParentheses(Value) ? Value : "<" + Value + ">", 0, false);
		}

		public void SetContentDescription(string Value, bool bKeepParams)
		{
			fHeader.SetField("Content-Description", Value, 0, false);
		}

		public void SetFieldValue(string Name, string Value, bool bKeepParams)
		{
			fHeader.SetField(Name, Value, 0, false);
		}

		/// <summary>The Content-Type/-Disposition parameter FileName or name ("" when none).</summary>
		public string GetFileName()
		{
			TElMessageHeaderField f = fHeader.GetField("Content-Disposition", 0);
			string r = f == null ? "" : f.GetParamValue("filename");
			if (string.IsNullOrEmpty(r))
			{
				f = fHeader.GetField("Content-Type", 0);
				r = f == null ? "" : f.GetParamValue("name");
			}
			return r ?? "";
		}

		public virtual bool IsMultipart()
		{
			return false;
		}

		/// <summary>A part marked "attachment", or one that names a file.</summary>
		public virtual bool IsAttachment()
		{
			if (IsMultipart()) return false;
			return __Global.WideSameText(ContentDisposition, "attachment") || !string.IsNullOrEmpty(GetFileName());
		}

		public virtual int PartsCount { get { return 0; } }

		public virtual TElMessagePart GetPart(int Index)
		{
			return null;
		}

		public virtual TElMessagePart AddPart(TElMessagePart Part, bool bMakeCopy = false, int Index = -1)
		{
			throw new NotSupportedException("Only a multipart part holds parts");
		}

		/// <summary>Attachments among the parts below this one (a single part: itself when it is one).</summary>
		public int AttachmentsCount
		{
			get
			{
				if (!IsMultipart()) return IsAttachment() ? 1 : 0;
				int n = 0;
				for (int i = 0; i < PartsCount; i++) n += GetPart(i).AttachmentsCount;
				return n;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElMessagePart get_Attachments(int Index)
		{
			if (!IsMultipart()) return Index == 0 && IsAttachment() ? this : null;
			for (int i = 0; i < PartsCount; i++)
			{
				TElMessagePart p = GetPart(i);
				int n = p.AttachmentsCount;
				if (Index < n) return p.get_Attachments(Index);
				Index -= n;
			}
			return null;
		}

		public virtual void SetData(byte[] Buffer, int Offset, int Count)
		{
			fText = null;
			fData = new byte[Count];
			if (Count > 0) Array.Copy(Buffer, Offset, fData, 0, Count);
		}

		/// <summary>Text content, UTF-8 encoded.</summary>
		public virtual void SetData(string wsData)
		{
			byte[] b = Encoding.UTF8.GetBytes(wsData ?? "");
			SetData(b, 0, b.Length);
		}

		/// <summary>Up to DataSize bytes from the stream's position.</summary>
		public virtual void SetData(Stream Stream, int DataSize, bool bMakeCopy)
		{
			byte[] b = ReadAll(Stream, DataSize);
			SetData(b, 0, b.Length);
		}

		public byte[] GetData()
		{
			return fText == null ? (byte[])fData.Clone() : TextEncoding(CharsetOf(fMessage == null ? "" : fMessage.Charset)).GetBytes(fText);
		}

		/// <summary>The size of the data (set along with Data by the S/MIME handler; the data itself gives it).</summary>
		public int DataSize { get { return GetData().Length; } set { } }

		public virtual void SetText(string Text)
		{
			fText = Text ?? "";
			fData = new byte[0];
		}

		public virtual string GetText()
		{
			return fText ?? TextEncoding(CharsetOf("")).GetString(fData);
		}

		public string Text { get { return GetText(); } set { SetText(value); } }

		public virtual TElMessagePart Clone()
		{
			TElMessagePart p = (TElMessagePart)Activator.CreateInstance(GetType());
			p.fMessage = fMessage;
			p.fParent = fParent;
			p.Assign(this);
			return p;
		}

		public virtual void Assign(TElMessagePart Source)
		{
			fHeader = Source.fHeader.Clone();
			fData = (byte[])Source.fData.Clone();
			fText = Source.fText;
		}

		protected string CharsetOf(string Default)
		{
			TElMessageHeaderField f = fHeader.GetField("Content-Type", 0);
			string cs = f == null ? "" : f.GetParamValue("charset");
			return string.IsNullOrEmpty(cs) ? Default : cs;
		}

		protected static Encoding TextEncoding(string Charset)
		{
			return SBChSConv.TPlConverter.GetCharsetEncoding(string.IsNullOrEmpty(Charset) ? "us-ascii" : Charset);
		}

		protected static byte[] ReadAll(Stream Source, int Max)
		{
			MemoryStream m = new MemoryStream();
			byte[] buf = new byte[8192];
			int left = Max < 0 ? int.MaxValue : Max, n;
			while (left > 0 && (n = Source.Read(buf, 0, Math.Min(buf.Length, left))) > 0)
			{
				m.Write(buf, 0, n);
				left -= n;
			}
			return m.ToArray();
		}

		/// <summary>Writes the header, the empty line and the body in its transfer encoding: the part's own
		/// Content-Transfer-Encoding, else AttachEncoding for attachments and BodyEncoding for others; with neither, text goes
		/// as 7bit when it is short-lined ASCII and quoted-printable otherwise, other data as base64. Text is written in the
		/// Content-Type charset, else Charset (us-ascii text that needs more: UTF-8), which is then named there.</summary>
		public virtual int Assemble(Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource = false)
		{
			if (fMessagePartHandler != null) return fMessagePartHandler.OnAssemble(this, Destination, Charset, HeaderEncoding, BodyEncoding, AttachEncoding);
			byte[] body;
			bool isText = fText != null;
			if (isText)
			{
				string cs = CharsetOf(Charset);
				if (string.IsNullOrEmpty(cs)) cs = "us-ascii";
				if (__Global.WideSameText(cs, "us-ascii") && __Global.IsEncodingRequired(fText.Replace("\r\n", ""))) cs = "utf-8";
				fHeader.GetField("Content-Type", 0).SetParamValue("charset", cs);
				body = TextEncoding(cs).GetBytes(fText);
			}
			else body = fData;
			string enc = ContentTransferEncoding;
			if (string.IsNullOrEmpty(enc)) enc = IsAttachment() ? AttachEncoding : BodyEncoding;
			if (string.IsNullOrEmpty(enc)) enc = !isText ? "base64" : Is7Bit(body) ? "7bit" : "quoted-printable";
			fHeader.SetField("Content-Transfer-Encoding", enc, 0, false);
			int r = fHeader.Assemble(Destination, Charset, HeaderEncoding);
			Destination.Write(SBConstants.__Global.CRLFByteArray, 0, 2);
			byte[] encoded = EncodeBody(body, enc);
			Destination.Write(encoded, 0, encoded.Length);
			return r;
		}

		/// <summary>Reads the body from Source's position to its end (the multipart parent cuts each part out first), decoding
		/// its transfer encoding; text parts are read in their charset (BodyCharset when they name none or with
		/// IgnoreBodyNativeCharset).</summary>
		public virtual int Parse(TElMessageHeader Header, Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short Options, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
		{
			fHeader = Header;
			byte[] raw = DecodeBody(ReadAll(Source, -1), ContentTransferEncoding);
			if (this is TElPlainTextPart)
			{
				string cs = IgnoreBodyNativeCharset ? BodyCharset : CharsetOf(BodyCharset);
				fText = TextEncoding(cs).GetString(raw);
				fData = new byte[0];
			}
			else
			{
				fText = null;
				fData = raw;
			}
			return bActivatePartHandlers ? TElMessagePartHandler.ActivateHandler(this, PARSE_OK, Source, Boundary, HeaderCharset, BodyCharset, Options, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset) : PARSE_OK;
		}

		protected static bool Is7Bit(byte[] b)
		{
			int line = 0;
			foreach (byte x in b)
			{
				if (x > 126 || x == 0) return false;
				line = x == 0x0a ? 0 : line + 1;
				if (line > 998) return false;
			}
			return true;
		}

		protected static byte[] EncodeBody(byte[] b, string Encoding)
		{
			if (__Global.WideSameText(Encoding, "base64"))
			{
				string s = Convert.ToBase64String(b);
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < s.Length; i += 76) sb.Append(s, i, Math.Min(76, s.Length - i)).Append("\r\n");
				return System.Text.Encoding.ASCII.GetBytes(sb.ToString());
			}
			if (__Global.WideSameText(Encoding, "quoted-printable")) return EncodeQP(b);
			return b;
		}

		protected static byte[] DecodeBody(byte[] b, string Encoding)
		{
			if (__Global.WideSameText(Encoding, "base64"))
			{
				StringBuilder sb = new StringBuilder(b.Length);
				foreach (byte x in b) if (x > 32) sb.Append((char)x);
				return Convert.FromBase64String(sb.ToString());
			}
			if (__Global.WideSameText(Encoding, "quoted-printable")) return DecodeQP(b);
			return b;
		}

		protected static byte[] EncodeQP(byte[] b)
		{
			MemoryStream m = new MemoryStream();
			int line = 0;
			for (int i = 0; i < b.Length; i++)
			{
				byte x = b[i];
				if (x == 0x0d && i + 1 < b.Length && b[i + 1] == 0x0a) { m.WriteByte(0x0d); m.WriteByte(0x0a); i++; line = 0; continue; }
				bool lineEnd = i + 1 == b.Length || (b[i + 1] == 0x0d && i + 2 < b.Length && b[i + 2] == 0x0a);
				string t = (x >= 33 && x <= 126 && x != '=') || ((x == 0x20 || x == 0x09) && !lineEnd) ? ((char)x).ToString() : "=" + x.ToString("X2");
				if (line + t.Length > 75) { m.WriteByte((byte)'='); m.WriteByte(0x0d); m.WriteByte(0x0a); line = 0; }
				foreach (char c in t) m.WriteByte((byte)c);
				line += t.Length;
			}
			return m.ToArray();
		}

		protected static byte[] DecodeQP(byte[] b)
		{
			MemoryStream m = new MemoryStream();
			for (int i = 0; i < b.Length; i++)
			{
				if (b[i] != '=') { m.WriteByte(b[i]); continue; }
				if (i + 2 < b.Length && b[i + 1] == 0x0d && b[i + 2] == 0x0a) { i += 2; continue; } // soft break
				if (i + 1 < b.Length && b[i + 1] == 0x0a) { i += 1; continue; }
				int h;
				if (i + 2 < b.Length && int.TryParse(((char)b[i + 1]).ToString() + (char)b[i + 2], System.Globalization.NumberStyles.HexNumber, null, out h))
				{
					m.WriteByte((byte)h); i += 2;
				}
				else m.WriteByte(b[i]);
			}
			return m.ToArray();
		}

		public partial class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			/// <summary>The part class for a parsed header: multipart/* a list, text/* (not marked "attachment") a text part,
			/// anything else a data part. The part takes the header.</summary>
			public TElMessagePart CreatePartForHeader(TElMessageHeader Header, TElMessage AMessage, TElMessagePart AParent)
			{
				TElMessageHeaderField ct = Header.GetField("Content-Type", 0);
				TElMessageHeaderField cd = Header.GetField("Content-Disposition", 0);
				string value = ct == null ? (AMessage == null ? "text/plain" : AMessage.DefaultContentType) : ct.Value;
				string type = __Global.GetContentTypePart(value);
				TElMessagePart p;
				if (__Global.WideSameText(type, "multipart")) p = new TElMultiPartList();
				else if (__Global.WideSameText(type, "text") && !(cd != null && __Global.WideSameText(cd.Value, "attachment"))) p = new TElPlainTextPart();
				else p = new TElMessagePart();
				p.fMessage = AMessage;
				p.fParent = AParent;
				p.fHeader = Header;
				return p;
			}
		}
	}

	public class TElPlainTextPart : TElMessagePart
	{
		public TElPlainTextPart() : base()
		{
			fText = "";
		}

		public TElPlainTextPart(TElMessage AMessage, TElMessagePart AParent) : base(AMessage, AParent)
		{
			fText = "";
		}

		protected override string DefaultContentType()
		{
			return "text/plain";
		}
	}

	public class TElMultiPartList : TElMessagePart
	{
		protected internal ArrayList fParts = new ArrayList();

		public TElMultiPartList() : base()
		{
		}

		public TElMultiPartList(TElMessage AMessage, TElMessagePart AParent) : base(AMessage, AParent)
		{
		}

		protected override string DefaultContentType()
		{
			return "multipart/mixed";
		}

		public override bool IsMultipart()
		{
			return true;
		}

		public string Boundary
		{
			get
			{
				TElMessageHeaderField f = fHeader.GetField("Content-Type", 0);
				return f == null ? "" : (f.GetParamValue("boundary") ?? "");
			}
			set
			{
				TElMessageHeaderField f = fHeader.GetField("Content-Type", 0) ?? fHeader.SetField("Content-Type", "multipart/mixed", 0, false);
				f.SetParamValue("boundary", value);
			}
		}

		public override int PartsCount { get { return fParts.Count; } }

		public int GetPartsCount()
		{
			return fParts.Count;
		}

		public override TElMessagePart GetPart(int Index)
		{
			return (TElMessagePart)fParts[Index];
		}

		public override TElMessagePart AddPart(TElMessagePart Part, bool bMakeCopy = false, int Index = -1)
		{
			TElMessagePart p = bMakeCopy ? Part.Clone() : Part;
			p.fParent = this;
			p.fMessage = fMessage;
			if (Index < 0 || Index >= fParts.Count) fParts.Add(p); else fParts.Insert(Index, p);
			return p;
		}

		public void DeletePart(int Index)
		{
			fParts.RemoveAt(Index);
		}

		/// <summary>Data given to a multipart part goes into a new data part added at the end.</summary>
		public override void SetData(byte[] Buffer, int Offset, int Count)
		{
			TElMessagePart p = new TElMessagePart(fMessage, this);
			p.SetData(Buffer, Offset, Count);
			fParts.Add(p);
		}

		public override void SetText(string Text)
		{
			TElPlainTextPart p = new TElPlainTextPart(fMessage, this);
			p.SetText(Text);
			fParts.Add(p);
		}

		public override string GetText()
		{
			for (int i = 0; i < fParts.Count; i++)
			{
				TElMessagePart p = GetPart(i);
				if (!p.IsAttachment() && (p.IsMultipart() || p is TElPlainTextPart)) return p.GetText();
			}
			return "";
		}

		public override void Assign(TElMessagePart Source)
		{
			base.Assign(Source);
			fParts.Clear();
			for (int i = 0; i < Source.PartsCount; i++) AddPart(Source.GetPart(i), true, -1);
		}

		/// <summary>Writes the header (with a boundary, made when it has none), the empty line, then each part after a
		/// "--boundary" line and the closing "--boundary--" line.</summary>
		public override int Assemble(Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding, bool bAssembleSource = false)
		{
			if (fMessagePartHandler != null) return fMessagePartHandler.OnAssemble(this, Destination, Charset, HeaderEncoding, BodyEncoding, AttachEncoding);
			string b = Boundary;
			if (string.IsNullOrEmpty(b))
			{
				b = "----=_Part_" + SBStrUtils.__Global.IntToStrPadLeft(__Global.Random.Next(1000000), 6, '0') + "_" + DateTime.UtcNow.Ticks.ToString("x");
				Boundary = b;
			}
			fHeader.DeleteField("Content-Transfer-Encoding", 0);
			int r = fHeader.Assemble(Destination, Charset, HeaderEncoding);
			byte[] open = Encoding.ASCII.GetBytes("\r\n--" + b + "\r\n");
			for (int i = 0; i < fParts.Count; i++)
			{
				Destination.Write(open, 0, open.Length);
				int pr = GetPart(i).Assemble(Destination, Charset, HeaderEncoding, BodyEncoding, AttachEncoding, bAssembleSource);
				if (r == 0) r = pr;
			}
			byte[] close = Encoding.ASCII.GetBytes("\r\n--" + b + "--\r\n");
			Destination.Write(close, 0, close.Length);
			return r;
		}

		/// <summary>Cuts the body at its "--boundary" lines and parses each part (header, then body); text after the closing
		/// line is ignored. Returns 8 when Content-Type names no boundary or the body has no boundary line.</summary>
		public override int Parse(TElMessageHeader Header, Stream Source, string Boundary, string HeaderCharset, string BodyCharset, short Options, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool bActivatePartHandlers)
		{
			fHeader = Header;
			fParts.Clear();
			fStream = Source;
			string b = this.Boundary;
			if (string.IsNullOrEmpty(b)) return PARSE_MALFORMED;
			long srcStart = Source.CanSeek ? Source.Position : 0;
			byte[] body = SBStrUtils.__Global.SBConcatAnsiStrings(SBConstants.__Global.CRLFByteArray, ReadAll(Source, -1));
			byte[] delim = Encoding.ASCII.GetBytes("\r\n--" + b);
			int pos = SBStrUtils.__Global.PosExSafe(delim, body, 0, -1);
			if (pos < 0) return PARSE_MALFORMED;
			int result = PARSE_OK;
			while (true)
			{
				int start = pos + delim.Length;
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break; // closing line
				int eol = SBStrUtils.__Global.PosExSafe(SBConstants.__Global.CRLFByteArray, body, start, -1);
				if (eol < 0) break;
				int next = SBStrUtils.__Global.PosExSafe(delim, body, eol, -1);
				int end = next < 0 ? body.Length : next;
				MemoryStream seg = new MemoryStream(body, eol + 2, Math.Max(0, end - eol - 2), false);
				byte[] hdr = __Global.GetHeaderFromStream(seg, fMessage == null ? 32768 : fMessage.MaxHeaderSize);
				TElMessageHeader h = new TElMessageHeader();
				h.AllowLongLines = Header.AllowLongLines;
				h.CombineParameters = Header.CombineParameters;
				string cs = HeaderCharset;
				h.Parse(hdr, ref cs, IgnoreHeaderNativeCharset);
				// Where the part's (still encoded) body lies in Source, for readers that copy it from there (Core.MultipartMessage).
				h.fStreamPosBegin = (int)srcStart + eol;
				h.fBodyLen = (int)seg.Position;
				TElMessagePart p = MetaClass.Instance.CreatePartForHeader(h, fMessage, this);
				p.fStreamPosBegin = (int)srcStart + eol + (int)seg.Position;
				p.fBodyLen = end - eol - 2 - (int)seg.Position;
				int pr = p.Parse(h, seg, b, HeaderCharset, BodyCharset, Options, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, bActivatePartHandlers);
				fParts.Add(p);
				if (result == PARSE_OK) result = pr;
				if (next < 0) break;
				pos = next;
			}
			return bActivatePartHandlers ? TElMessagePartHandler.ActivateHandler(this, result, Source, Boundary, HeaderCharset, BodyCharset, Options, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset) : result;
		}
	}
}
