/*
 * Parses comma- or semicolon-separated option text into name and value pairs, and converts a list
 * of MailAddress entries to and from that text for one direction at a time. ReplaceEntries drops
 * the existing entries of a direction and adds one entry per token that AdvanceToken yields.
 * JoinValues formats the matching entries back into one comma-separated string. DefaultTftpServer
 * is a DataConnection that only forwards its constructor arguments.
 */
using System;
using Asn1Support;

namespace CertificateTools {
/// <summary>
/// TFTP parser utils.
/// </summary>
internal class OptionParser {

	/// <summary>
	/// Parser states kept between AdvanceToken calls: Skip eats separators, Name collects text up
	/// to an unquoted '&lt;', and Value collects text up to the next ',' or ';'.
	/// </summary>
	private const int StateSkip = 0;
	private const int StateName = 1;
	private const int StateValue = 2;

	private char[] chars;
	private int position  = 0; // parse char index
	private int length = 0;
	private int state = StateSkip;
	private String value = "";
	private String key = "";

	/// <summary>
	/// parse options
	/// </summary>
	/// <param name="entries">options collection</param>
	/// <param name="text">option text</param>
	/// <param name="direction">match direction</param>
	public static void ReplaceEntries(ObjectList entries, String text, int direction)
	{
		// Walks backwards so that RemoveAt never shifts an entry that has not been checked yet.
		for (int i = entries.Count - 1; i >= 0; i--)
			if (((MailAddress)(entries[i])).GetDirection() == direction)
				entries.RemoveAt(i);

		OptionParser parser = new OptionParser(text);
		while (parser.AdvanceToken())
			entries.Add(new MailAddress(parser.Key(), parser.Value(), "", direction));
	}

	/// <summary>
	/// joins the entries of the given direction
	/// </summary>
	public static String JoinValues(ObjectList entries, int direction)
	{
		Asn1Support.TextBuffer result = new Asn1Support.TextBuffer();
		for (int i = 0; i < entries.Count; i++)
		{
			MailAddress entry = ((MailAddress)(entries[i]));
			if (entry.GetDirection() == direction)
			{
				if (result.Length != 0)
					result.AppendString(", ");
				result.AppendString(entry.Format());
			}
		}
		return result.ToText();
	}

	internal OptionParser(String text) 
	{
		chars = text.ToCharArray();
		length = chars.Length;
	}

	public bool AdvanceToken()
	{
		if (position == length)
			return false;

		// Both are reset, so a token without a '<' part returns an empty Key and the whole token
		// as its Value.
		key = value = "";

		int start = position;
		int end = position;
		bool quoted = false;

		while (position < length)
		{
			char ch = chars[position++];
			if (char.IsWhiteSpace(ch))
				continue;

			switch (state)
			{
			// ,=value delimiter
			case StateSkip:
			{
				switch (ch)
				{
				case ',': case ';':
					continue;
				}
				start = position - 1;
				state = StateName; }
				// The first character of the token is handed straight to the Name state so it is
				// counted there.
				goto case StateName;

			case StateName:
			{
				// <=value delimiter
				if (ch == '<' &&  end > start && !quoted)
				{
					if (chars[start] == '"') start++;
					if (chars[end - 1] == '"') end--;
					key = new String(chars, start, end - start);
					start = position - 1;
					state = StateValue;
				}
				else if (!char.IsWhiteSpace(ch))
				{
					if (ch == '"')
						quoted = !quoted;

					// next option
					if (!quoted && ((ch == ',') || (ch == ';')))
					{
						if (chars[start] == '<') start++;
						if (chars[end - 1] == '>') end--;
						value = new String(chars, start, end - start);
						state = StateSkip;
						return true;
					}

					// Inside quotes a backslash skips the next character, so an escaped quote does
					// not toggle quoting.
					if (ch == '\\' && quoted && position < length)
						position++;
				}
				end = position;
				continue;
			}

			case StateValue:
			{
				if (!char.IsWhiteSpace(ch))
				{
					if (ch == ',' || ch == ';')
					{
						if (chars[start] == '<') start++;
						if (chars[end - 1] == '>') end--;
						value = new String(chars, start, end - start);
						state = StateSkip;
						return true;
					}
				}
				end = position;
				continue;
			}

			}
		}

		// The last token needs no trailing separator; false is returned once nothing remains but
		// whitespace or separators.
		if (start != end)
		{
			if (chars[start] == '<') start++;
			if (chars[end - 1] == '>') end--;
			value = new String(chars, start, end - start);
		}

		return (start != end);
	}

	public String Value()
	{
		return value;
	}

	public String Key()
	{
		return key;
	}

}

}
namespace CertificateTools {

using System;

/// <summary>
/// TFTPServer "connection" implementation.
/// </summary>
internal class DefaultTftpServer : DataConnection {

	public DefaultTftpServer(Object e, Object o) : base(e, o) {
	}

}

}
