/*
 * Walks a string from one shared position, splitting it into word tokens and single-character
 * delimiter tokens while skipping characters that IsWhitespace accepts. NextToken, ReadUntil and
 * ReadRun all advance the same position, and PeekToken saves and restores it. Every error raised
 * through ThrowError is stamped with the stored line number and the current position. Expect and
 * RequireToken raise a premature-end error for any token that Iul.w accepts.
 */
namespace ibe160C
{
	/// <summary>
	/// Summary description for neXStringTokenizer.
	/// </summary>
	internal sealed partial class EdiStringTokenizer : uK
	{
		private int position;
		private string text = "";
		private int line;

		public EdiStringTokenizer()
        {
			position = 0;
            line = 0;
        }

        public EdiStringTokenizer(string text)
        {
            this.text = text;
			position = 0;
            line = 0;
        }

        public EdiStringTokenizer(string text, int line)
        {
            this.text = text;
			position = 0;
            this.line = line;
        }

        /// <summary>
        /// A delimiter that follows a word ends the word without being consumed, so it comes back
        /// as its own one-character token on the next call. A delimiter met first is consumed and
        /// returned alone.
        /// </summary>
        public string NextToken()
		{
			string token = "";
			if (AtEnd())
			{
				return "";
			}

			this.SkipWhitespace();
			while (true)
			{
				if (AtEnd())
				{
					break;
				}

				char c = text[position];
				if (this.IsDelimiter(c))
				{
					if (token.Length == 0)
					{
						position++;
						token += c;
					}

					break;
				}

				if (this.IsWhitespace(c))
				{
					break;
				}

				token += c;
				position++;
			}

			return token;
		}

		public char PeekChar()
		{
			if (AtEnd())
			{
				return '\0';
			}

			return text[position];
		}

		/// <summary>
		/// Because the position is restored, repeated peeks return the same token. Whitespace
		/// skipped during the peek is skipped again by the next NextToken.
		/// </summary>
		public string PeekToken()
		{
			int currentIndex = position;
			string result = this.NextToken();
			position = currentIndex;
			return result;
		}

		/// <summary>
		/// The terminator is consumed but not included in the result. If it never appears, the rest
		/// of the text is returned and the tokenizer is left at the end.
		/// </summary>
		public string ReadUntil(char terminator)
		{
			string token = "";
			if (AtEnd())
			{
				return "";
			}

			while (true)
			{
				if (AtEnd())
				{
					break;
				}

				char c = text[position++];
				if (c == terminator)
				{
					break;
				}

				token += c;
			}

			return token;
		}

		/// <summary>
		/// Jumps ahead by skip before collecting. On the first character Iul.wb rejects, it steps
		/// back one so that character is read next. A skip that passes the end yields an empty
		/// string.
		/// </summary>
		public string ReadRun(int skip)
		{
			string token = "";
			if (AtEnd())
			{
				return "";
			}

			position += skip;
			while (true)
			{
				if (AtEnd())
				{
					break;
				}

				char c = text[position++];
				if (!Iul.wb(c))
				{
					position--;
					break;
				}

				token += c;
			}

			return token;
		}

		public void SkipWhitespace()
		{
			while (true)
			{
				if (AtEnd())
				{
					break;
				}

				if (!this.IsWhitespace(text[position]))
				{
					break;
				}

				position++;
			}
		}

		public bool AtEnd()
		{
			return position >= text.Length;
		}

		public bool IsWhitespace(char c)
		{
			return Iul.K(c);
		}

		/// <summary>
		/// Any character not accepted by Iul.wP or Iul.wb counts as a delimiter.
		/// </summary>
		public bool IsDelimiter(char c)
		{
			if (Iul.wP(c) || Iul.wb(c))
			{
				return false;
			}

			return true;
		}

		public bool Matches(string token, string expected)
		{
			if (Iul.w(token))
			{
				return false;
			}

			return Pb.fq(token, expected);
		}

		public bool IsDelimiterToken(string token)
		{
			if (Iul.w(token))
			{
				return false;
			}

			if (token.Length > 1)
			{
				return false;
			}

			return this.IsDelimiter(token[0]);
		}

		/// <summary>
		/// Any token longer than one character counts as a word, whatever characters it holds.
		/// </summary>
		public bool IsWordToken(string token)
		{
			if (Iul.w(token))
			{
				return false;
			}

			if (token.Length > 1)
			{
				return true;
			}

			return !this.IsDelimiter(token[0]);
		}

		public void RequireToken(string token, string context)
		{
			if (Iul.w(token))
			{
				ThrowPrematureEnd(context);
			}
		}

		public void Expect(string token, string expected)
		{
			if (Iul.w(token))
			{
				ThrowPrematureEnd(expected);
			}

			if (!Pb.fq(token, expected))
			{
				this.ThrowExpected(expected, token);
			}
		}

		public void ThrowExpected(string expected, string found)
		{
			this.ThrowError("Expected '" + expected + "' but found '" + found + "'.");
		}

		public void ThrowPrematureEnd(string context)
		{
			this.ThrowError("Premature end of line/file while parsing " + context);
		}

		/// <summary>
		/// The column reported is the position reached so far, as a zero-based index into the text.
		/// </summary>
		public void ThrowError(string message)
		{
			throw Iul.wj(string.Concat(new object[]
			{
				message, 
				" Line ", 
				line, 
				", Column ", 
				position, 
				"."
			}));
        }
    }
}
