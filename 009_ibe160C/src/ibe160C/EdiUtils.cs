/*
 * Static helpers for detecting and expanding ranges written as first:last. ExpandRange steps a
 * character array from the first value toward the last like an odometer. ToMaxChar and ToMinChar
 * keep each position inside its own class (A-Z, a-z or 0-9), and TryIncrement advances one
 * position under a limit.
 */
namespace ibe160C
{
	using System;

	/// <summary>
	/// Summary description for neXUtils.
	/// </summary>
	internal sealed partial class EdiUtils : uK
	{
		/// <summary>
		/// A colon at index 0 does not count, so ":5" is not treated as a range.
		/// </summary>
		public static bool IsRange(string value)
		{
			return value.IndexOf(':') > 0;
		}

		/// <summary>
		/// Once the character has reached the limit, this returns false and leaves the array
		/// unchanged.
		/// </summary>
		public static bool TryIncrement(char[] chars, int index, char limit)
		{
			if (chars[index] >= limit)
			{
				return false;
			}

			chars[index] = (char)(chars[index] + '\u0001');
			return true;
		}

		/// <summary>
		/// Characters outside A-Z, a-z and 0-9 map to themselves, so ToMaxChar gives them no room
		/// to grow.
		/// </summary>
		public static char ToMaxChar(char c)
		{
			int code = (int)c;
			if (code >= 65 && code <= 90)
			{
				return 'Z';
			}

			if (code >= 97 && code <= 122)
			{
				return 'z';
			}

			if (code >= 48 && code <= 57)
			{
				return '9';
			}

			return c;
		}

		public static char ToMinChar(char c)
		{
			int code = (int)c;
			if (code >= 65 && code <= 90)
			{
				return 'A';
			}

			if (code >= 97 && code <= 122)
			{
				return 'a';
			}

			if (code >= 48 && code <= 57)
			{
				return '0';
			}

			return c;
		}

		private static bool MatchesLastPrefix(char[] current, char[] lastChars, int count)
		{
			for (int i = 0; i < count; i++)
			{
				if (current[i] != lastChars[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Values of different lengths produce nothing, not even the first value. For first A8 and
		/// last B1: A8 is added, then A9 from the right position, then position 0 steps to B. The
		/// right position resets to 0 and climbs to the capped '1', giving A8, A9, B0, B1.
		/// </summary>
		public static void ExpandRange(string range, EngineArrayList result)
		{
			int separator = range.IndexOf(':');
			string first = Pb.W(range, 0, separator);
			string last = Pb.fE(range, separator + 1);
			if (first.Length != last.Length)
            {
                return;
            }

			char[] firstChars = first.ToCharArray();
			char[] lastChars = last.ToCharArray();
			char[] current = new char[firstChars.Length];
			for (int i = 0; i < current.Length; i++)
			{
				current[i] = firstChars[i];
			}

			result.Add(first);
			// Positions run from rightmost to leftmost. Each step of a position to the left resets
			// everything to its right to the minimum, and the inner loop then counts those
			// positions back up.
			for (int position = current.Length - 1; position >= 0; position--)
			{
				char limit = ToMaxChar(current[position]);
				// A position is capped at the last value's character only while every position
				// before it already matches the last value.
				if (MatchesLastPrefix(current, lastChars, position))
				{
					limit = lastChars[position];
				}

				while (TryIncrement(current, position, limit))
				{
					for (int k = position + 1; k < current.Length; k++)
					{
						current[k] = ToMinChar(current[k]);
					}

					result.Add(new string(current));
					for (int inner = current.Length - 1; inner > position; inner--)
					{
						char innerLimit = ToMaxChar(current[inner]);
						if (MatchesLastPrefix(current, lastChars, inner))
						{
							innerLimit = lastChars[inner];
						}

						while (TryIncrement(current, inner, innerLimit))
						{
							result.Add(new string(current));
						}

						// Resetting to the minimum lets the next increment of a position further
						// left start its right-hand positions from the bottom again.
						for (int k = inner; k < current.Length; k++)
						{
							current[k] = ToMinChar(current[k]);
						}
					}
				}
			}
		}
	}
}
