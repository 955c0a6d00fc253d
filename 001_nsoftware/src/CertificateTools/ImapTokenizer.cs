using System;
namespace CertificateTools
{
	/// <summary>
	/// Walks an IMAP reply held as bytes from position up to end and hands back one value at a
	/// time. Absent in this namespace; ported from its twin TlsHandshake.ImapResponseParser, with the
	/// names ImapClient calls it by (_ivC, _eji, _RBi, _9ji, _sHI, _qV).
	/// </summary>
	internal class ImapTokenizer
	{

		public const string NewLine = "\r\n";

		#region Constants
		private const char OpenParen = '(';
		private const char CloseParen = ')';
		private const char Space = ' ';
		private const char OpenBrace = '{';
		private const char CloseBrace = '}';
		private const char Quote = '\"';
		private const char Backslash = '\\';
		#endregion

		// SOURCE
		private byte[] data;
		private int position = 0;
		private int end;

		/// <summary>
		/// Removes at most one leading '(' and one trailing ')', so "(a b)" gives "a b" and "("
		/// gives "".
		/// </summary>
		private static string StripParentheses(string source)
		{
			int start = 0;
			int stop;

			if((start < source.Length) && (source[start] == OpenParen))
				start++;
			stop = source.Length;
			if((stop > start) && (source[stop - 1] == CloseParen))
				stop--;
			return StringUtil.Substring(source, start, stop);
		}

		internal ImapTokenizer(byte[] source) : this(source, false)
		{
		}

		/// <summary>
		/// Stripping only moves position and end. The data array is kept as given.
		/// </summary>
		internal ImapTokenizer(byte[] source, bool stripParentheses)
		{
			data = source; end = source.Length;
			if(stripParentheses && (end > 0)) 
			{
				if(data[0] == OpenParen) 
				{
					position++;
				}
				if(data[end - 1] == CloseParen) 
				{
					end--;
				}
			}
		}

		internal byte[] ReadNextValue()
		{
         return ReadValue(true);
		}

      /// <summary>
      /// Returns the next value and steps past one trailing space. Any exception moves position to
      /// end, so HasMore() turns false and Empty is returned.
      /// </summary>
      internal byte[] ReadValue(bool unwrap)
      {
         if (!HasMore())
            return ByteConstants.Empty;
         try
         {
            int stop;
            int start = position;
            byte current = data[position++];
            while (current == Space)
            {
               current = data[position++];
            }
            start = position - 1;
            byte[] value;
            if (current == OpenBrace)
            {
               // For "{5}\r\nhello rest" the value is "hello". This assumes CRLF comes right after
               // '}'.
               int closeBrace = IndexOf(CloseBrace, position);
               int literalLength = ImapClient.ParseInt(StringUtil.BytesToString(StringUtil.SubArray(data, start + 1, closeBrace - start - 1)));
               position = closeBrace + 1 + NewLine.Length + literalLength;
               stop = position;
               if ((position < end) && (data[position] == Space))
               {
                  position++;
               }
               value = Slice(closeBrace + 1 + NewLine.Length, stop);
            }
            else if (current == Quote)
            {
               ByteBuffer2 buffer = new ByteBuffer2();
               // ReadQuotedBody returns the index of the closing quote, and +2 steps past it and
               // one separator. The value comes back unescaped.
               position = ReadQuotedBody(data, position, buffer) + 2;
               value = buffer.ToArray();
            }
            else if (current == OpenParen)
            {
               // The list is returned whole, outer parentheses included. Quoted strings and
               // literals are skipped, so parentheses inside them never change depth.
               int depth = 1;
               while (position < end)
               {
                  switch ((char)(data[position++]))
                  {
                     case Quote:
                        position = IndexOf(Quote, position);       
                        //look for an escapable quote
                        while((data[position-1])==Backslash) 
                        {
                           if((data[position-1])==Backslash) 
                           {//an even run of backslashes escapes itself, so the quote ends the string
                              int i=1;
                              while((data[position-1-i])==Backslash)
                                 i++;
                              if((i%2)==0)
                                 break;
                           }
                           position = IndexOf(Quote, position+1);   
			}
                        position++;
                        break;
                     case OpenBrace:
                        int closeBrace = IndexOf(CloseBrace, position);
                        int literalLength = ImapClient.ParseInt(StringUtil.BytesToString(StringUtil.SubArray(data, position, closeBrace - position)));
                        position = closeBrace + 1 + NewLine.Length + literalLength;
                        break;
                     case OpenParen:
                        depth++;
                        break;
                     case CloseParen:
                        depth--;
                        break;
                  }
                  if (depth == 0)
                  {
                     break;
                  }
               }
               stop = position;
               if ((position < end) && (data[position] == Space))
               {
                  position++;
               }
               value = Slice(start, stop);
            }
            else
            {
               // An atom runs to the next space. With no space, IndexOf gives -1, position becomes
               // end + 1, the slice runs to end, and HasMore() turns false.
               position = IndexOf(Space, position) + 1;
               if (position == 0)
                  position = end + 1;
               value = Slice(start, position - 1);
            }
            return value;
         }
         catch (Exception)
         {
            position = end;
            return ByteConstants.Empty;
         }
      }

		/// <summary>
		/// Ignores position and leaves it unchanged. Returns the raw bytes between the last quote
		/// and the nearest earlier quote not preceded by a backslash, escapes kept, so `x "a\"b"`
		/// gives `a\"b`.
		/// </summary>
		internal byte[] ReadQuotedString()
		{
			if(!HasMore()) return ByteConstants.Empty;
			try
			{
				int closingQuote = FindLast(Quote);
				int openingQuote = FindLastFrom(Quote, closingQuote - 1);
				while (openingQuote != 0 && data[openingQuote-1]==Backslash) //lets skip escaped quotes
                    openingQuote= FindLastFrom(Quote, openingQuote-1);
				return Slice(openingQuote + 1, closingQuote);
			}
			catch (Exception)
			{
				return ByteConstants.Empty;
			}
		}

      /// <summary>
      /// Copies up to the first unescaped quote and returns its index, or source.Length if there is
      /// none. \" and \\ yield the second byte, and any other escape keeps both, so `a\"b\\c\d"`
      /// gives `a"b\c\d`.
      /// </summary>
      internal static int ReadQuotedBody(byte[] source, int index, ByteBuffer2 buffer)
      {
         while (index < source.Length)
         {
            byte current = source[index];
            if (current == Quote)
            {
               break;
            }
            else if (current == Backslash)
            {
               if (index < source.Length - 1)
               {
                  index++;
                  byte next = source[index];
                  switch ((char)next)
                  {
                     //this switch falls through
                     case Quote:
                     case Backslash:
                        break;
                     default:
                        buffer.AppendByte(current);
                        break;
                  }
                  current = next;
               }
            }
            buffer.AppendByte(current);
            index++;
         }
         return index;
      }

		/// <summary>
		/// With skipOuterQuotes, a quote or backslash in the first or last position is dropped
		/// instead of escaped, so `"a"b"` gives `"a\"b"`.
		/// </summary>
		internal static string QuoteString(string text, bool skipOuterQuotes)
		{
			var builder = new System.Text.StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == Backslash || c == Quote)
				{
					if (skipOuterQuotes && ((i == 0) || ((i + 1) == text.Length)))
					{
						continue;
					}
					builder.Append(Backslash);				
				}
				builder.Append(c);
			}

			return "\"" + builder.ToString() + "\"";
		}

		internal bool _ivC() { return HasMore(); }
		internal byte[] _eji() { return ReadNextValue(); }
		internal byte[] _RBi(bool unwrap) { return ReadValue(unwrap); }
		internal byte[] _9ji() { return ReadQuotedString(); }
		internal static int _sHI(byte[] source, int index, ByteBuffer2 buffer) { return ReadQuotedBody(source, index, buffer); }
		internal static string _qV(string text, bool skipOuterQuotes) { return QuoteString(text, skipOuterQuotes); }

		internal bool HasMore()
		{
			return position < end;
		}

		/// <summary>
		/// Searches only up to end, so a stripped closing parenthesis is never found.
		/// </summary>
		private Int32 IndexOf(char value, int startIndex)
		{
			for(int i = startIndex; i < end; i++)
				if(data[i] == value)
					return i;
			return -1;
		}

		private Int32 FindLast(char value)
		{
			return FindLastFrom(value, end - 1);
		}

		/// <summary>
		/// Scans back to index 0 whatever position is.
		/// </summary>
		private Int32 FindLastFrom(char value, int startIndex)
		{
			for(int i = startIndex; i >= 0; i--)
				if(data[i] == value)
					return i;
			return -1;
		}

		private byte[] Slice(int startIndex, int stop)
		{
			byte[] result = new byte[stop - startIndex];
			System.Array.Copy(data, startIndex, result, 0, stop - startIndex);
			return result;
		}
	}
}
