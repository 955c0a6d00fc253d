/*
 * String and date helpers for IMAP. They quote and unquote strings, read the size out of literal
 * tokens such as {12}, and format a date for IMAP. QuoteString escapes backslashes and the quote
 * character, then wraps the value in quotes; UnQuoteString undoes both steps.
 */
using System;
using SBConstants;
using SBDateUtils;
using SBStrUtils;
using System.Text;
using System.Runtime.CompilerServices;
namespace SBIMAPUtils
{
	public class __Global
	{
		
		/// <summary>
		/// The loop bound is re-read on each pass because every insert grows the string, and the
		/// extra i++ steps over the character just escaped. With a double quote, a"b becomes
		/// "a\"b".
		/// </summary>
		public static string QuoteString(string Value, char Quote)
		{
			int i;
			string result = Value;
			for (i = 0; i < (result != null ? result.Length : 0); i++)
			{
				if ((result[i] == '\\') || (result[i] == Quote))
				{
					result = SBStrUtils.__Global.StringInsert(result, i, '\\');
					i++;
				}
			}
			result = SBStrUtils.__Global.StringInsert(result, 0, Quote);
			result = SBStrUtils.__Global.StringInsert(result, (result != null ? result.Length : 0) + 0, Quote);
			return result;
		}
		
		public static string QuoteStringIfNeed(string Value)
		{
			int i;
			string result = Value;
			if (SBStrUtils.__Global.StringIsEmpty(Value))
			{
				// An empty value becomes two double quotes.
				result = "\"\"";
				return result;
			}
			
			for (i = 0; i < (Value != null ? Value.Length : 0) + 0; i++)
			{
				// Only the characters ( ) { % * " \ ] and space trigger quoting. For example, My
				// Folder becomes "My Folder", while INBOX is returned as is.
				int pos = SBStrUtils.__Global.StringIndexOf("(){%*\"\\] ", Value[i]);
				if (pos >= 0)
				{
					SBUtils.__Global.ReleaseString(ref result);
					result = QuoteString(Value, '"');
					break;
				}
			}
			return result;
		}
		
		public static string UnQuoteString(string Value, bool QuotesRemoved)
		{
			string result;
			int i;
			result = Value;
			// Drops the first and last characters, which are taken to be the quotes.
			if (! QuotesRemoved)
				result = SBStrUtils.__Global.StringSubstring(result, 1, (result != null ? result.Length : 0) - 2);
			i = 0;
			while (i < (result != null ? result.Length : 0))
			{
				// After a backslash is removed, i++ skips the character that moved into its place,
				// so \\ becomes \ and \" becomes ".
				if (result[i] == '\\')
					result = SBStrUtils.__Global.StringRemove(result, i, 1);
				i++;
			}
			return result;
		}
		
		/// <summary>
		/// Returns the count from a literal token: {5} or {5}\r\n gives 5. It returns -1 when the
		/// token is two characters or shorter, lacks a leading {, or has a non-digit before }. It
		/// also returns -1 when anything other than exactly CRLF follows the }.
		/// </summary>
		public static int IsLiteralToken(string Token)
		{
			int result;
			string s;
			int brush, e;
			char c;
			brush = 1;
			e = brush;
			bool isLiteral = (Token != null ? Token.Length : 0) + 0 > 2;
			if (isLiteral)
				isLiteral = Token[0] == '{';
			while (isLiteral && (brush < (Token != null ? Token.Length : 0) + 0))
			{
				c = Token[brush];
				if ((c >= 48) && (c <= 57))
				{
					brush++;
					continue;
				}
				if (c == '}')
				{
					isLiteral = brush == (Token != null ? Token.Length : 0) - 1;
					isLiteral = isLiteral || (brush == (Token != null ? Token.Length : 0) - 3) && (Token[brush + 1] == '\r') && (Token[brush + 2] == '\n');
				}
				else isLiteral = false;
				break;
			}
			if (isLiteral)
			{
				s = SBStrUtils.__Global.StringSubstring(Token, e, brush - e);
				result = SBStrUtils.__Global.StrToIntDef(s, -1);
			}
			else
				result = -1;
			return result;
		}
		
		public static string EncodeInternalDate(System.DateTime DT)
		{
			string result;
			StringBuilder sb;
			// An empty DateTime yields an empty string.
			if (SBDateUtils.__Global.IsEmptyDateTime(DT))
			{
				result = SBStrUtils.__Global.EmptyString;
				return result;
			}
			
			// Builds day-Mon-year hour:minute:second +0000, with the day padded by a space to two
			// places and the year padded with zeros to four. DT is not converted, so its fields
			// are written as they are under a +0000 offset.
			sb = new StringBuilder(30);
			sb.Append(SBStrUtils.__Global.IntToStrPadLeft(DT.Day, 2, ' '));
			sb.Append('-');
			sb.Append(MonthStr[DT.Month - 1]);
			sb.Append('-');
			sb.Append(SBStrUtils.__Global.IntToStrPadLeft(DT.Year, 4, '0'));
			sb.Append(' ');
			sb.Append(SBStrUtils.__Global.IntToStrPadLeft(DT.Hour, 2, '0'));
			sb.Append(':');
			sb.Append(SBStrUtils.__Global.IntToStrPadLeft(DT.Minute, 2, '0'));
			sb.Append(':');
			sb.Append(SBStrUtils.__Global.IntToStrPadLeft(DT.Second, 2, '0'));
			sb.Append(" +0000");
			result = sb.ToString();
			return result;
		}
		internal static readonly string[] MonthStr = {"Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec"};
	}
}
