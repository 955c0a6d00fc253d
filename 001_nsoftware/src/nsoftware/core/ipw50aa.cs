using nsoftware.core.j2cs;
namespace nsoftware.core
{
	/// <summary>
	/// Splits text on a delimiter string, one token per call to a(). b() returns the unread rest.
	/// </summary>
	internal class ipw50aa : ipw50q
	{
		private ipw50v text;
		private ipw50v delimiter;
		private int tokenStart;
		private int tokenEnd = -1;
		internal ipw50aa(ipw50v source, ipw50v separator)
		{
			text = (source != null ? source : ipw50q.l);
			delimiter = (separator != null ? separator : ipw50q.l);
		}
		internal ipw50v a()
		{
			// tokenEnd starts at -1, so the first token begins at index 0. Past the end, an empty
			// token is returned each time.
			tokenStart = tokenEnd + 1;
			ipw50v token;
			if (tokenStart < text.d())
			{
				tokenEnd = text.b(ipw50v.a(delimiter), tokenStart);
				if (tokenEnd == -1)
				{
					tokenEnd = text.d();
				}
				token = ipw50v.a(text.a(tokenStart, tokenEnd));
			}
			else
			{
				token = ipw50v.a("");
			}
			return token;
		}
		internal ipw50v b()
		{
			ipw50v remainder;
			if (tokenEnd + 1 < text.d())
			{
				remainder = ipw50v.a(text.a(tokenEnd + 1));
			}
			else
			{
				remainder = ipw50v.a("");
			}
			return remainder;
		}
	}
}
