/*
 * Splits a source string into tokens at any character from a delimiter set, keeping a cursor
 * between calls. GetNext, GetAll and GetRest all route through DoGetNext with a different mode, so
 * each one continues from wherever the previous call stopped. Quote characters suspend delimiter
 * matching until the closing quote. Optional trimming strips spaces and surrounding quotes from
 * finished tokens. Every property setter calls Reset, so changing any setting rewinds the cursor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

using SBUtils;
using SBLists;

// unit SBStringList

namespace SBStringList
{
	/// <include file='docs/StringList.xml' path='docs/type[@name="TElStringTokenizer"]/*'/>
	public class TElStringTokenizer 
	{
		/// <summary>
		/// Index of the next character to read. Once the string is used up it reaches Length or
		/// Length + 1, and every read then returns false.
		/// </summary>
		protected internal int FPosition;

		// Is current position within a quoted block?
		protected internal bool FInQuote;

		// Should function return empty tokens?
		protected internal bool FReturnEmptyTokens;

		// Delimiters for a tokenizer
		protected internal string FDelimiters;

		// Character, escaping quotes
		protected internal char FEscapeChar;

		// Character, starting quote
		protected internal char FOpeningQuote;

		// Character, enclosing quote
		protected internal char FClosingQuote;

		// Source string
		protected internal string FSourceString;

		// If set, the leading and trailing quotes will be removed from tokens.
		protected internal bool FTrimQuotes;

		// If set, the leading and trailing spaces will be removed from tokens.
		protected internal bool FTrimSpaces;

		/// <summary>
		/// Gets a next token in source string.
		/// </summary>
		/// <returns>False on end of source string. True if there is more tokens.</returns>
		protected internal bool DoGetNext(TSBTokenizerMode Mode, TElStringList ResultList)
		{
			TElStringTokenizer hs = this;
			bool result = false;
			char[] Token = null;
			int TokenLen = 0;
			int n = 0;
			string st = null;
			StringBuilder sb = null;
			bool flag = false;

			// Quote state never carries over between calls, because a token only ends at a
			// delimiter outside quotes or at the end of the string.
			FInQuote = false;
			TokenLen = 0;
			SBUtils.__Global.SetLength(ref Token, TokenLen);

			// With nothing left, including a null or empty source, the method returns false
			// without touching ResultList.
			if (FPosition > ((FSourceString != null ? FSourceString.Length : 0)-1))
			{
				return result;
			}

			// tRest copies everything from the cursor to the end verbatim, with no delimiter,
			// quote or trim handling. For example, after GetNext took "a" from "a,b,c", the
			// remainder is "b,c".
			if (Mode == TSBTokenizerMode.tRest)
			{
				n = (FSourceString != null ? FSourceString.Length : 0) - 1;
				for (int i = FPosition; i <= n; i++)
				{
					TokenLen++; SBUtils.__Global.SetLength(ref Token, TokenLen); Token[TokenLen - 1] = FSourceString[i];
				}
				sb = new StringBuilder(TokenLen); n = TokenLen - 1;
				for (int i = 0; i <= n; i++)
				{
					sb.Append(Token[i]);
				}
				st = sb.ToString();
				ResultList.Add(st);
				FPosition = (FSourceString != null ? FSourceString.Length : 0) - 1 + 1;
				result = true;
				return result;
			}

			while (true)
			{
				flag = false;
				// Running off the end finishes the last token just like a delimiter does.
				if (FPosition > ((FSourceString != null ? FSourceString.Length : 0)-1))
				{
					flag = true;
				}
				else
				{
					if (!FInQuote)
					{
						// Delimiters are matched only outside a quoted block. With an empty
						// Delimiters string, only the end of the string ends a token.
						n = (FDelimiters != null ? FDelimiters.Length : 0) - 1;
						for (int i = 0; i <= n; i++)
						{
                            if (FSourceString[FPosition] == FDelimiters[i])
                            {
                                flag = true;
                                break;
                            }
						}
					}
				}
				if (flag)
				{
					sb = new StringBuilder(TokenLen); n = TokenLen - 1;
					for (int i = 0; i <= n; i++)
					{
						sb.Append(Token[i]);
					}
					st = sb.ToString();
					if (st != "")
					{
						if (hs.TrimSpaces)
						{
							st = SBStrUtils.__Global.StringTrim(st);
						}
						// The length is rechecked here because trimming spaces may have emptied
						// the token. The trailing closing quote and the leading opening quote are
						// removed independently. With both quotes set to '"', the token "abc"
						// becomes abc, and the unbalanced "abc also becomes abc.
						if (hs.TrimQuotes && (st != null ? st.Length : 0) >= 1)
						{
                            if ((st != null ? st.Length : 0) >= 2)
                            {
                                if (st[(st != null ? st.Length : 0) - 1] == FClosingQuote)
                                {
                                    st = SBStrUtils.__Global.StringSubstring(st, 0, (st != null ? st.Length : 0) - 1);
                                }
                            }
                            if (st[0]==FOpeningQuote)
                            {
                                st = SBStrUtils.__Global.StringSubstring(st, 1, (st != null ? st.Length : 0) - 1);
                            }
                        }
					}

				    TokenLen = 0;
				    SBUtils.__Global.SetLength(ref Token, TokenLen);
				    // This skips the delimiter that ended the token before deciding whether to
				    // emit it.
				    FPosition++;

				    // Empty tokens come from a leading delimiter or adjacent delimiters and are
				    // emitted only when ReturnEmptyTokens is set. For example, ",a" with delimiter
				    // ',' gives "" and "a" in that case, and just "a" otherwise.
				    if ((!hs.ReturnEmptyTokens) ? st != "" : true)
				    {
                        ResultList.Add(st);
                        result = true;
                        if (Mode == TSBTokenizerMode.tNext)
                        {
                            return result;
                        }
                    }
                    // Stopping here means a final delimiter never yields a trailing empty token:
                    // "a," gives only "a", even with ReturnEmptyTokens set.
                    if (FPosition > ((FSourceString != null ? FSourceString.Length : 0)-1))
                    {
                        return result;
                    }
                }
				else
				{
					if (FInQuote)
					{
						// Inside quotes, an escape character followed directly by the closing
						// quote is dropped, and the quote is kept as text without closing the
						// block. For example, with escape '\' the input "a\"b",c gives the token
						// "a"b" before quote trimming.
						if (FSourceString[FPosition] == FEscapeChar)
						{
                            if ((FPosition + 1) <= ((FSourceString != null ? FSourceString.Length : 0)-1) && FSourceString[FPosition + 1] == FClosingQuote)
                            {
                                FPosition++;
                            }
                        }
                        else if (FSourceString[FPosition] == FClosingQuote)
                        {
                            FInQuote = false;
                        }
                    }
					else if (FSourceString[FPosition] == FOpeningQuote && FClosingQuote != (char)0 && FOpeningQuote != (char)0)
					{
						FInQuote = true;
					}

					TokenLen++; SBUtils.__Global.SetLength(ref Token, TokenLen); Token[TokenLen - 1] = FSourceString[FPosition];
					FPosition++;
				}
			}
		}

		/// <summary>
		/// Each setter stores its value and calls Reset, so the next read restarts at position 0
		/// even in the middle of an iteration.
		/// </summary>
		protected internal void SetClosingQuote(char Value)
		{
			TElStringTokenizer a = this;
			FClosingQuote = Value;
			a.Reset();
		}

		protected internal void SetReturnEmptyTokens(bool Value)
		{
			TElStringTokenizer a = this;
			FReturnEmptyTokens = Value;
			a.Reset();
		}

		protected internal void SetDelimiters(string Value)
		{
			TElStringTokenizer a = this;
			FDelimiters = Value;
			a.Reset();
		}

		protected internal void SetEscapeChar(char Value)
		{
			TElStringTokenizer a = this;
			FEscapeChar = Value;
			a.Reset();
		}

		protected internal void SetOpeningQuote(char Value)
		{
			TElStringTokenizer a = this;
			FOpeningQuote = Value;
			a.Reset();
		}

		protected internal void SetSourceString(string Value)
		{
			TElStringTokenizer a = this;
			FSourceString = Value;
			a.Reset();
		}

		protected internal void SetTrimQuotes(bool Value)
		{
			TElStringTokenizer a = this;
			FTrimQuotes = Value;
			a.Reset();
		}

		protected internal void SetTrimSpaces(bool Value)
		{
			TElStringTokenizer a = this;
			FTrimSpaces = Value;
			a.Reset();
		}

		/// <summary>
		/// The quote and escape characters start as (char)0, so quoting is off until they are set.
		/// The empty delimiter set returns the whole source as one token.
		/// </summary>
		public TElStringTokenizer() : base()
		{
            FDelimiters = "";
            FSourceString = "";
        }

        /// <summary>
        /// Source may be null; every length check treats null as empty, so reads simply return
        /// false.
        /// </summary>
        public TElStringTokenizer(string Source) : base()
		{
            FDelimiters = "";

            FSourceString = Source;
		}

		/// <summary>
		/// The cursor is not reset, so tokens already taken by GetNext are not repeated.
		/// </summary>
		public TElStringList GetAll()
		{
			TElStringTokenizer a = this;
			TElStringList __temp_result = new TElStringList();
			a.DoGetNext(TSBTokenizerMode.tAll, __temp_result);
			return __temp_result;
		}

		/// <param name="ResultList"><para>This parameter receives the resulting tokens. It is not cleared before the new tokens added.</para></param>
		public void GetAll(TElStringList ResultList)
		{
			TElStringTokenizer a = this;
			a.DoGetNext(TSBTokenizerMode.tAll, ResultList);
		}

		/// <param name="Value"><para>This parameter receives a next token. </para></param>
		/// <include file='docs/StringList.xml' path='docs/method[@name="TElStringTokenizer.GetNext(var string)/p[@name="Value"]"]/*'/>
		public bool GetNext(ref string Value)
		{
			// Value is left unchanged when no token remains. A temporary list receives the single
			// token and is freed afterwards.
			TElStringTokenizer a = this;
			bool Result = false;

			TElStringList tempList = new TElStringList();
			try
			{
				Result = a.DoGetNext(TSBTokenizerMode.tNext, tempList);
				if (Result)
				{
                    Value = tempList[0];
				}
			}
			finally
			{
				object setter_value = tempList;
				SBUtils.__Global.FreeAndNil(ref setter_value);
				tempList = (TElStringList)setter_value;
			}
			return Result;
		}

		public bool GetRest(ref string Value)
		{
			// The remainder is returned raw, delimiters and quotes included, and the tokenizer is
			// left at the end.
			TElStringTokenizer a = this;
			bool Result = false;

			TElStringList tempList = new TElStringList();
			try
			{
				Result = a.DoGetNext(TSBTokenizerMode.tRest, tempList);
				if (Result)
				{
					Value = tempList[0];
				}
			}
			finally
			{
				object setter_value = tempList;
				SBUtils.__Global.FreeAndNil(ref setter_value);
				tempList = (TElStringList)setter_value;
			}
			return Result;
		}

		public void Reset()
		{
			// Rewinds to the start of the source without changing the source or any setting.
			FPosition = 0;
			FInQuote = false;
        }

        /// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.ClosingQuote"]/*'/>
        public char ClosingQuote
		{
			get { return FClosingQuote; }
			set 
			{
				TElStringTokenizer a = this;
				a.SetClosingQuote(value); }
		}

        /// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.ReturnEmptyTokens"]/*'/>
        public bool ReturnEmptyTokens
		{
			get { return FReturnEmptyTokens; }
			set 
			{
				TElStringTokenizer a = this;
				a.SetReturnEmptyTokens(value); }
		}

		/// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.Delimiters"]/*'/>
        public string Delimiters
		{
			get { return FDelimiters; }
			set 
			{
				TElStringTokenizer a = this;
				a.SetDelimiters(value); }
		}

        /// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.EscapeChar"]/*'/>
        public char EscapeChar
		{
			get { return FEscapeChar; }
			set 
			{
				TElStringTokenizer a = this;
				a.SetEscapeChar(value); }
		}

        /// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.OpeningQuote"]/*'/>
        public char OpeningQuote
		{
			get { return FOpeningQuote; }
			set 
			{
				TElStringTokenizer a = this;
				a.SetOpeningQuote(value); }
		}

        /// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.SourceString"]/*'/>
        public string SourceString
		{
			get { return FSourceString; }
			set 
			{
				TElStringTokenizer a = this;
				// Setting null makes every read return false until another string is assigned.
				a.SetSourceString(value); }
		}

        /// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.TrimQuotes"]/*'/>
        public bool TrimQuotes
		{
			get { return FTrimQuotes; }
			set 
			{
				TElStringTokenizer a = this;
				a.SetTrimQuotes(value); }
		}

        /// <include file='docs/StringList.xml' path='docs/property[@name="TElStringTokenizer.TrimSpaces"]/*'/>
        public bool TrimSpaces
		{
			get { return FTrimSpaces; }
			set 
			{
				TElStringTokenizer a = this;
				a.SetTrimSpaces(value); }
		}
	}
}
