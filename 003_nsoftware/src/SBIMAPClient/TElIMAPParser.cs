// Written from its callers: the IMAP response tokenizer of the SBIMAPClient unit, absent from every file of
// the repo. TElIMAPClient reads a response line token by token (RFC 3501 section 9 syntax):
// - an atom runs to the next space; a bracketed part inside it ("BODY[HEADER.FIELDS (FROM)]") is kept whole;
// - a quoted string gives its text without the quotes, backslash escapes kept (callers apply UnQuoteString(.., true));
// - "( ... )" gives the inner text with IsParenthesized set, "[ ... ]" the inner text with IsSection set, so a caller
//   parses it with a sub-parser; an opening bracket without its closing one (a line cut at a literal "{n}") is a token
//   of its own, so the literal marker stays the line's last token.
// CurrentPosition is where the next token starts (spaces are skipped after each token).
namespace SBIMAPClient
{
	public class TElIMAPParser : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FSource = "";
		protected internal int FPosition;
		protected internal string FCurrentToken = "";
		protected internal bool FIsParenthesized;
		protected internal bool FIsSection;

		public TElIMAPParser() : base()
		{
		}

		public TElIMAPParser(string Source) : base()
		{
			this.Source = Source;
		}

		protected internal void SkipSpaces()
		{
			while (FPosition < FSource.Length && FSource[FPosition] == ' ')
				FPosition++;
		}

		// Index of the quote closing the quoted string that opens at Start, or -1.
		protected internal int FindQuoteEnd(int Start)
		{
			for (int i = Start + 1; i < FSource.Length; i++)
			{
				if (FSource[i] == '\\')
					i++;
				else if (FSource[i] == '"')
					return i;
			}
			return -1;
		}

		// Index of the bracket closing the one at Start, with nested brackets and quoted strings skipped, or -1.
		protected internal int FindClose(int Start, char Open, char Close)
		{
			int depth = 0;
			for (int i = Start; i < FSource.Length; i++)
			{
				char c = FSource[i];
				if (c == '"')
				{
					i = FindQuoteEnd(i);
					if (i < 0)
						return -1;
				}
				else if (c == Open)
					depth++;
				else if (c == Close && --depth == 0)
					return i;
			}
			return -1;
		}

		public bool HasMoreTokens()
		{
			return FPosition < FSource.Length;
		}

		public string NextToken()
		{
			FIsParenthesized = false;
			FIsSection = false;
			FCurrentToken = "";
			if (FPosition >= FSource.Length)
				return FCurrentToken;
			int start = FPosition;
			char c = FSource[start];
			int end;
			if (c == '"' && (end = FindQuoteEnd(start)) > 0)
			{
				FCurrentToken = FSource.Substring(start + 1, end - start - 1);
				FPosition = end + 1;
			}
			else if ((c == '(' || c == '[') && (end = FindClose(start, c, c == '(' ? ')' : ']')) > 0)
			{
				FCurrentToken = FSource.Substring(start + 1, end - start - 1);
				FIsParenthesized = c == '(';
				FIsSection = c == '[';
				FPosition = end + 1;
			}
			else if (c == '(' || c == '[' || c == '"')
			{
				FCurrentToken = new string(c, 1);
				FPosition = start + 1;
			}
			else
			{
				int i = start;
				while (i < FSource.Length && FSource[i] != ' ')
				{
					if (FSource[i] == '[' && (end = FindClose(i, '[', ']')) > 0)
						i = end;
					i++;
				}
				FCurrentToken = FSource.Substring(start, i - start);
				FPosition = i;
			}
			SkipSpaces();
			return FCurrentToken;
		}

		public string GetRemainderString()
		{
			return FSource.Substring(FPosition);
		}

		public string Source
		{
			get { return FSource; }
			set
			{
				FSource = value ?? "";
				FPosition = 0;
				FCurrentToken = "";
				FIsParenthesized = false;
				FIsSection = false;
				SkipSpaces();
			}
		}

		public int CurrentPosition
		{
			get { return FPosition; }
		}

		public string CurrentToken
		{
			get { return FCurrentToken; }
		}

		public bool IsParenthesized
		{
			get { return FIsParenthesized; }
		}

		public bool IsSection
		{
			get { return FIsSection; }
		}
	}
}
