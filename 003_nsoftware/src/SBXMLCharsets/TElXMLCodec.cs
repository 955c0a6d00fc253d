// Written from its callers (absent from the first commit): the document codecs the XML parser reads
// characters through (TElXMLParser.fDocEnc, TElXMLDOMDocument.fEnc). A codec holds the decoded text of its input;
// positions are character offsets into it. TElXMLStringCodec takes the text directly (Data), TElXMLUTF8Codec and the
// named-charset codec decode bytes.
using System;
using System.IO;
using System.Text;

namespace SBXMLCharsets
{
	public class TElXMLCodec : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FText = "";

		// Whether a document saved through this codec starts with a byte-order mark (the office agile descriptor clears it).
		public bool WriteBOM = true;

		// The character at Pos, or -1 past the end.
		public virtual int GetChar(long Pos)
		{
			if (Pos < 0 || Pos >= FText.Length)
				return -1;
			return FText[(int)Pos];
		}

		public long Size { get { return FText.Length; } }

		public string Substring(long Start, long Count)
		{
			return FText.Substring((int)Start, (int)Count);
		}

		protected internal virtual Encoding GetEncoding() { return new UTF8Encoding(false); }

		public virtual void Decode(byte[] Data)
		{
			FText = GetEncoding().GetString(Data);
		}

		public virtual byte[] Encode(string Text)
		{
			return GetEncoding().GetBytes(Text);
		}

		// The codec for a byte stream: a UTF-8/UTF-16 byte-order mark wins, then the encoding named in the XML
		// declaration, then UTF-8. The mark is not part of the decoded text.
		public static TElXMLCodec CreateForData(byte[] Data, string Encoding)
		{
			int skip = 0;
			Encoding enc = null;
			if (Data.Length >= 3 && Data[0] == 0xEF && Data[1] == 0xBB && Data[2] == 0xBF) { enc = new UTF8Encoding(false); skip = 3; }
			else if (Data.Length >= 2 && Data[0] == 0xFF && Data[1] == 0xFE) { enc = new UnicodeEncoding(false, false); skip = 2; }
			else if (Data.Length >= 2 && Data[0] == 0xFE && Data[1] == 0xFF) { enc = new UnicodeEncoding(true, false); skip = 2; }
			if (enc == null)
			{
				string name = Encoding;
				if (string.IsNullOrEmpty(name))
				{
					string head = System.Text.Encoding.ASCII.GetString(Data, 0, Math.Min(Data.Length, 200));
					int p = head.IndexOf("encoding", StringComparison.Ordinal);
					int e = head.IndexOf("?>", StringComparison.Ordinal);
					if (head.StartsWith("<?xml", StringComparison.Ordinal) && p > 0 && (e < 0 || p < e))
					{
						int q = head.IndexOfAny(new char[] { '"', '\'' }, p);
						int q2 = q < 0 ? -1 : head.IndexOf(head[q], q + 1);
						if (q2 > q) name = head.Substring(q + 1, q2 - q - 1);
					}
				}
				if (!string.IsNullOrEmpty(name) && !string.Equals(name, "utf-8", StringComparison.OrdinalIgnoreCase))
				{
					try { enc = System.Text.Encoding.GetEncoding(name); }
					catch (ArgumentException) { throw new EElXMLCharsetError(SBXMLDefs.__Global.SB_XML_ERROR_NO_ENCODING, "Encoding is not set"); }
				}
			}
			TElXMLCodec Result = enc == null || enc is UTF8Encoding ? (TElXMLCodec)new TElXMLUTF8Codec() : new TElXMLEncodingCodec(enc);
			byte[] body = Data;
			if (skip > 0) { body = new byte[Data.Length - skip]; Array.Copy(Data, skip, body, 0, body.Length); }
			Result.Decode(body);
			return Result;
		}
	}

	public class TElXMLUTF8Codec : TElXMLCodec
	{
	}

	// A codec over a named .NET encoding (an XML declaration's encoding other than UTF-8).
	public class TElXMLEncodingCodec : TElXMLCodec
	{
		readonly Encoding FEncoding;
		public TElXMLEncodingCodec(Encoding AEncoding) { FEncoding = AEncoding; }
		protected internal override Encoding GetEncoding() { return FEncoding; }
	}

	public class TElXMLStringCodec : TElXMLCodec
	{
		public string Data
		{
			get { return FText; }
			set { FText = value ?? ""; }
		}
	}

	public class EElXMLCharsetError : SBXMLDefs.EElXMLError
	{
		public EElXMLCharsetError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}
