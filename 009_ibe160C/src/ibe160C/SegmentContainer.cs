/*
 * Carries the layout settings of one segment container: a delimiter character, a qualifier
 * character, an offset, a length, an occurrence count and an optional flag. A new container starts
 * with one occurrence, zero offset and length, and optional set to false. The delimiter and
 * qualifier stay '\0' until they are set.
 */
namespace ibe160C
{
	/// <summary>
	/// Summary description for neXSegContainer.
	/// </summary>
	internal sealed partial class SegmentContainer : ICA
	{
		private char delimiter;
		private int offset;
		private int length;
		private char qualifier;
		private int occurrences;
		private bool optional;

		public SegmentContainer()
		{
			occurrences = 1;
			offset = 0;
			length = 0;
			optional = false;
		}

		public char GetDelimiter()
		{
			return delimiter;
		}

		public void SetDelimiter(char value)
		{
			delimiter = value;
		}

		public char GetQualifier()
		{
			return qualifier;
		}

		public void SetQualifier(char value)
		{
			qualifier = value;
		}

		public int GetOffset()
		{
			return offset;
		}

		public void SetOffset(int value)
		{
			offset = value;
		}

		public int GetLength()
		{
			return length;
		}

		public void SetLength(int value)
		{
			length = value;
		}

		public int GetOccurrences()
		{
			return occurrences;
		}

		public void SetOccurrences(int value)
		{
			occurrences = value;
		}

		public void SetOptional(bool value)
		{
			optional = value;
		}
	}
}
