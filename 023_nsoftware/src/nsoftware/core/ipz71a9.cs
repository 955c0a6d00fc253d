/*
 * Matches a whole text against a wildcard pattern, moving one index through each. '*' matches any
 * run of characters, '?' matches any single character, and '<...>' matches one character from a
 * set of single characters and ranges. Any other pattern character must equal the text character.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class ipz71a9
	{
		internal static char dj = '^';

		internal static char b = '<';

		internal static char c = '>';

		internal static bool a(ipz71i text, ipz71i pattern)
		{
			int num = 0;
			int num2 = 0;
			for (;;)
			{
				if (pattern.c() == num)
				{
					return text.c() == num2;
				}
				if (text.c() == num2 && pattern.b(num) != '*')
				{
					return false;
				}
				if (pattern.b(num) == '*')
				{
					num++;
					if (pattern.c() == num)
					{
						return true;
					}
					for (;;)
					{
						// Tries the rest of the pattern against each remaining suffix, including
						// the empty one, so "*.txt" matches "a.txt" once the suffix ".txt" is
						// reached.
						if (ipz71a9.a(ipz71i.a(text.a(num2)), ipz71i.a(pattern.a(num))))
						{
							return true;
						}
						if (text.c() == num2)
						{
							return false;
						}
						num2++;
					}
				}
				if (pattern.b(num) == '?')
				{
					num++;
					num2++;
				}
				else if (pattern.b(num) == ipz71a9.b)
				{
					num++;
					for (;;)
					{
						if (pattern.b(num) == ipz71a9.c || pattern.c() == num)
						{
							return false;
						}
						if (pattern.b(num) == text.b(num2))
						{
							break;
						}
						if (pattern.b(num + 1) == '-')
						{
							if (pattern.c() <= num + 2)
							{
								return false;
							}
							char c = pattern.b(num + 2);
							// A range matches in either written order, so "z-a" accepts the same
							// characters as "a-z".
							if (pattern.b(num) <= text.b(num2) && c >= text.b(num2))
							{
								break;
							}
							if (pattern.b(num) >= text.b(num2) && c <= text.b(num2))
							{
								break;
							}
							num += 2;
						}
						num++;
					}
					// After a set member matches, skips to the closing '>'. With no '>', the index
					// stops at the pattern's end.
					while (pattern.b(num) != ipz71a9.c)
					{
						if (pattern.c() == num)
						{
							num--;
							break;
						}
						num++;
					}
					num++;
					num2++;
				}
				else
				{
					if (pattern.b(num) != text.b(num2))
					{
						return false;
					}
					num++;
					num2++;
				}
			}
		}
	}
}
