/*
 * Splits text into comma-separated entries and ignores commas inside double quotes. When an entry
 * contains angle brackets, only the text between '<' and '>' is returned and the rest of that
 * entry is skipped. Otherwise the entry is returned as written, quotes and spaces included. One
 * token is read ahead, so a() can report whether b() has another.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ipw50b6 : nsoftware.core.j2cs.ipw50q
	{
		private const int StateAfterAngle = 4;
		private const int StateQuoted = 1;
		private const int StateAngle = 2;
		private const int StateText = 3;
		private int state = StateText;
		private int tokenStart = 0;
		private int position = 0;
		private int length;
		private object nextToken;
		private ipw50v text;
		internal ipw50b6(ipw50v source)
		{
			text = source;
			length = source.d();
			nextToken = c();
		}
		/// <summary>
		/// Scans from position until a token is complete, e.g. "Doe, J" &lt;j@x&gt;, k@y yields j@x
		/// and then " k@y". Returns null when the text runs out.
		/// </summary>
		private object c()
		{
			while (position != length)
			{
				char current = text.b(position++);
				switch (state)
				{
					case StateQuoted:
						if (current == '"')
						{
							state = StateText;
						}
						break;
					case StateAngle:
						if (current == '>')
						{
							state = StateAfterAngle;
							return text.a(tokenStart, position - 1);
						}
						// A comma before '>' abandons the bracketed part and starts a new entry.
						if (current == ',')
						{
							state = StateText;
							tokenStart = position;
						}
						break;
					case StateAfterAngle:
						if (current == ',')
						{
							state = StateText;
							tokenStart = position;
						}
						break;
					case StateText:
						switch (current)
						{
							case '"':
								state = StateQuoted;
								break;
							case '<':
								state = StateAngle;
								tokenStart = position;
								break;
							// A comma outside quotes and brackets ends the entry, leaving the
							// comma out; two commas in a row give an empty token.
							case ',':
								state = StateText;
								int token = tokenStart;
								tokenStart = position;
								return text.a(token, position - 1);
						}
						break;
				}
			}
			// The last entry is returned only if it is non-empty and not inside an unclosed quote
			// or bracket, so a trailing comma adds no empty token.
			if (state == StateText && tokenStart < position)
			{
				int remainder = tokenStart;
				tokenStart = position;
				return text.a(remainder, position);
			}
			return null;
		}
		public override object b()
		{
			object current = nextToken;
			nextToken = c();
			object result = current;
			return result;
		}
		public override bool a()
		{
			bool result = nextToken != null;
			return result;
		}
	}
}
