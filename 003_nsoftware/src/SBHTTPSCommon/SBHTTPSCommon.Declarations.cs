// Minimal declarations: the HTTP common unit's multipart and SAML-adapter classes are absent; only what
// TElHTTPSClient names. The multipart writer list holds the parts TElHTTPSClient.PostMultipart writes itself; the reader
// splits a multipart body at its boundary into parts (headers read: Content-Type, Content-Disposition's filename; no
// transfer decoding); parts by name or file name and the content positions raise "unsupported"; the SAML adapter base is abstract (its first-commit subclass
// TElSAMLAdapter, SBXMLSAMLCommon, is not in the build).
using System;
using SBBaseClasses;

namespace SBHTTPSCommon
{
	public class TElHTTPMultipartWriterList : TSBDisposableBase
	{
		readonly System.Collections.Generic.List<TElHTTPMultipartWriterPart> FItems = new System.Collections.Generic.List<TElHTTPMultipartWriterPart>();

		public int Count { get { return FItems.Count; } }

		public TElHTTPMultipartWriterPart this[int Index] { get { return FItems[Index]; } }

		public int Add(TElHTTPMultipartWriterPart Part)
		{
			FItems.Add(Part);
			return FItems.Count - 1;
		}

		public void Insert(int Index, TElHTTPMultipartWriterPart Part) { FItems.Insert(Index, Part); }

		// SOAP attachments (Core.SoapClient).
		public int AddContentStream(string ContentID, string ContentType, System.IO.Stream Stream, bool CloseStream)
		{
			TElHTTPMultipartWriterPart Part = new TElHTTPMultipartWriterPart();
			Part.ContentID = ContentID;
			Part.ContentType = ContentType;
			Part.Stream = Stream;
			Part.CloseStream = CloseStream;
			return Add(Part);
		}
	}

	public class TElHTTPMultipartReaderPart : TSBDisposableBase
	{
		public bool IsMultipart { get; internal set; }
		public byte[] Content { get; internal set; }
		public string FileName { get; internal set; } = "";
		public long ContentStartPos { get { throw new EElHTTPSError("Multipart responses are not supported"); } }
		public long ContentSize { get { throw new EElHTTPSError("Multipart responses are not supported"); } }
	}

	public class TElHTTPMultipartReaderList : TSBDisposableBase
	{
		readonly System.Collections.Generic.List<TElHTTPMultipartReaderPart> FItems = new System.Collections.Generic.List<TElHTTPMultipartReaderPart>();

		public int Count { get { return FItems.Count; } }

		public TElHTTPMultipartReaderPart get_ValuesByIndex(int Index) { return FItems[Index]; }

		// The HTTP server's request filters (TElSimpleHTTPSServer): declared, raise "unsupported".
		public TElHTTPMultipartReaderPart this[string Name] { get { throw new EElHTTPSError("Multipart responses are not supported"); } }

		public TElHTTPMultipartReaderPart get_ValuesByFileName(string FileName) { throw new EElHTTPSError("Multipart responses are not supported"); }

		// RFC 2046 body: "--boundary" CRLF headers CRLF CRLF content, each part's content ending at CRLF "--boundary",
		// the last delimiter followed by "--". Bytes are held as Latin-1 text, one char a byte.
		public void ParseStream(string ContentType, System.IO.Stream Stream)
		{
			string Boundary = Param(ContentType, "boundary");
			if (Boundary.Length == 0)
				throw new EElHTTPSContentError("No multipart boundary");
			System.IO.MemoryStream Buffer = new System.IO.MemoryStream();
			Stream.CopyTo(Buffer);
			System.Text.Encoding Latin1 = System.Text.Encoding.GetEncoding(28591);
			string Text = Latin1.GetString(Buffer.ToArray()), Delim = "--" + Boundary;
			int Pos = Text.IndexOf(Delim, StringComparison.Ordinal);
			while (Pos >= 0 && string.CompareOrdinal(Text, Pos + Delim.Length, "--", 0, 2) != 0)
			{
				int Start = Pos + Delim.Length, Next = Text.IndexOf("\r\n" + Delim, Start, StringComparison.Ordinal);
				int Body = Text.IndexOf("\r\n\r\n", Start, StringComparison.Ordinal);
				if (Next < 0 || Body < 0 || Body > Next)
					throw new EElHTTPSContentError("Malformed multipart body");
				TElHTTPMultipartReaderPart Part = new TElHTTPMultipartReaderPart();
				foreach (string Line in Text.Substring(Start, Body - Start).Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
				{
					int Colon = Line.IndexOf(':');
					string Name = Colon < 0 ? "" : Line.Substring(0, Colon).Trim(), Value = Line.Substring(Colon + 1).Trim();
					if (string.Equals(Name, "Content-Type", StringComparison.OrdinalIgnoreCase))
						Part.IsMultipart = Value.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase);
					else if (string.Equals(Name, "Content-Disposition", StringComparison.OrdinalIgnoreCase))
						Part.FileName = Param(Value, "filename");
				}
				Part.Content = Latin1.GetBytes(Text.Substring(Body + 4, Next - Body - 4));
				FItems.Add(Part);
				Pos = Next + 2;
			}
			if (Pos < 0)
				throw new EElHTTPSContentError("Malformed multipart body");
		}

		// A header parameter's value ("; Name=value" or "; Name=\"value\""), "" when absent.
		static string Param(string Header, string Name)
		{
			System.Text.RegularExpressions.Match M = System.Text.RegularExpressions.Regex.Match(Header ?? "", ";\\s*" + Name + "\\s*=\\s*(\"([^\"]*)\"|[^;\\s]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			return !M.Success ? "" : M.Groups[2].Success ? M.Groups[2].Value : M.Groups[1].Value;
		}
	}

	public abstract class TElCustomSAMLAdapter : TSBComponentBase
	{
		public abstract void Reset();
		public abstract void HandlePerformExchange(TElHTTPSClientParams Param);
		public abstract void HandleDocumentEnd(TElHTTPSClientParams Param);
		public abstract void HandleRedirection(TElHTTPSClientParams Param);
		public abstract void HandleReadyData(byte[] Buf);
	}
}
