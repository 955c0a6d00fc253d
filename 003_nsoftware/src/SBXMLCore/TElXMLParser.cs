// Written from its callers (absent from the first commit): the reader/writer the DOM nodes' ParseFromStream
// and InternalSaveToStream work through (TElXMLDOMNode.Parser()). Reading: sPos is the offset of the next character,
// NextChar loads it into Last (at LastPos); CheckFor/GetNMtok/GetWhile/UntilString consume from Last on. PushData
// inserts an entity's text as input until it is read through (TPushedData). Writing: Write appends to the output.
using System;
using System.Collections.Generic;
using System.Text;
using SBXMLCharsets;

namespace SBXMLCore
{
	public class TElXMLParser : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElXMLDOMDocument FOwner;
		protected internal bool FWriting;
		protected internal bool FNormalizeNewLines;
		protected internal string FEncoding;
		public TElXMLCodec fDocEnc;
		public long sPos;
		public long LastPos;
		public char Last;
		protected internal bool FEOF;
		internal List<TPushedData> FPushed = new List<TPushedData>();
		protected internal StringBuilder FOutput = new StringBuilder();

		// GetWhile masks: name-token characters, decimal digits, hex digits, anything but ' or ".
		public const int pmNMToken = 128;
		public const int pmNotApos = 1024;
		public const int pmNotQuote = 2048;
		public const int pmDigits = 4096;
		public const int pmHexDigits = 8192;

		public TElXMLParser(TElXMLDOMDocument AOwner, bool AWriting, string AEncoding, bool ANormalizeNewLines)
		{
			FOwner = AOwner;
			FWriting = AWriting;
			FEncoding = AEncoding;
			FNormalizeNewLines = ANormalizeNewLines;
			fDocEnc = AOwner != null ? AOwner.fEnc : null;
		}

		int RawChar(long pos)
		{
			return fDocEnc == null ? -1 : fDocEnc.GetChar(pos);
		}

		// Loads the character at sPos into Last. A CR (and CR LF) is read as LF when new lines are normalized.
		public void NextChar()
		{
			if (FPushed.Count > 0)
			{
				TPushedData top = FPushed[FPushed.Count - 1];
				if (top.Pos < top.Data.Length)
				{
					LastPos = top.Pos;
					Last = top.Data[top.Pos++];
					FEOF = false;
					return;
				}
				FPushed.RemoveAt(FPushed.Count - 1);
				if (top.StoredPos >= 0)
					sPos = top.StoredPos;
				NextChar();
				return;
			}
			LastPos = sPos;
			int c = RawChar(sPos);
			if (c < 0)
			{
				FEOF = true;
				Last = '\0';
				return;
			}
			FEOF = false;
			sPos++;
			if (c == '\r' && FNormalizeNewLines)
			{
				if (RawChar(sPos) == '\n')
					sPos++;
				c = '\n';
			}
			Last = (char)c;
		}

		public bool sEOF()
		{
			return FEOF;
		}

		// Offset just after the current character.
		protected internal long AfterLast()
		{
			return FPushed.Count > 0 ? FPushed[FPushed.Count - 1].Pos : sPos;
		}

		int PeekAt(int ahead)
		{
			if (ahead == 0)
				return FEOF ? -1 : Last;
			if (FPushed.Count > 0)
			{
				TPushedData top = FPushed[FPushed.Count - 1];
				int p = top.Pos + ahead - 1;
				return p < top.Data.Length ? top.Data[p] : -1;
			}
			return RawChar(sPos + ahead - 1);
		}

		// True when the input continues with S (from Last on); unless Peek, S is consumed.
		public bool CheckFor(string S, bool Peek)
		{
			if (FEOF || string.IsNullOrEmpty(S))
				return false;
			for (int i = 0; i < S.Length; i++)
				if (PeekAt(i) != S[i])
					return false;
			if (!Peek)
				for (int i = 0; i < S.Length; i++)
					NextChar();
			return true;
		}

		public void ExpectString(string S)
		{
			if (!CheckFor(S, false))
				RaiseExc("\"" + S + "\" expected");
		}

		public static bool IsBlank(char c)
		{
			return c == ' ' || c == '\t' || c == '\n' || c == '\r';
		}

		public static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_' || c == ':' || c == '-' || c == '.' || c > 0xB6;
		}

		public void SkipBlank()
		{
			while (!FEOF && IsBlank(Last))
				NextChar();
		}

		public bool GetNMtok(ref string S)
		{
			StringBuilder sb = new StringBuilder();
			while (!FEOF && IsNameChar(Last))
			{
				sb.Append(Last);
				NextChar();
			}
			S = sb.ToString();
			return sb.Length > 0;
		}

		bool Matches(int Mask, char c)
		{
			switch (Mask)
			{
				case pmNMToken: return IsNameChar(c);
				case pmNotApos: return c != '\'';
				case pmNotQuote: return c != '"';
				case pmDigits: return c >= '0' && c <= '9';
				case pmHexDigits: return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
				default: return false;
			}
		}

		public string GetWhile(int Mask)
		{
			StringBuilder sb = new StringBuilder();
			while (!FEOF && Matches(Mask, Last))
			{
				sb.Append(Last);
				NextChar();
			}
			return sb.ToString();
		}

		// The text up to S; S is consumed and, when Include, returned with it. Raises at the end of input.
		public string UntilString(string S, bool Include)
		{
			StringBuilder sb = new StringBuilder();
			while (!CheckFor(S, false))
			{
				if (FEOF)
					RaiseExc("\"" + S + "\" expected");
				sb.Append(Last);
				NextChar();
			}
			if (Include)
				sb.Append(S);
			return sb.ToString();
		}

		public void UntilStringSkip(string S)
		{
			UntilString(S, false);
		}

		// Reads Data as input (an entity's replacement text) before continuing; false if Name is being read already.
		public bool PushData(string Data, string Name)
		{
			foreach (TPushedData p in FPushed)
				if (p.Marker == Name)
					return false;
			TPushedData d = new TPushedData();
			d.Data = Data;
			d.Marker = Name;
			d.Pos = 0;
			// The current character is read again once the pushed text is through.
			if (FPushed.Count > 0 && !FEOF)
			{
				FPushed[FPushed.Count - 1].Pos--;
				d.StoredPos = -1;
			}
			else
				d.StoredPos = (int)LastPos;
			FPushed.Add(d);
			NextChar();
			return true;
		}

		public void RaiseExc(string Msg)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_PARSE_FAILED_AT_POSITION, "XML parse error at position " + LastPos.ToString() + ": " + Msg);
		}

		public void Write(string S)
		{
			FOutput.Append(S);
		}

		public void Write(char C)
		{
			FOutput.Append(C);
		}

		public string Output { get { return FOutput.ToString(); } }
	}
}
