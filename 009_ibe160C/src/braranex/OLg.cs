/*
 * Holds two separator characters, an offset, a length, a minimum and a maximum. The fields are set
 * only by the six-argument constructor and have getters but no setters. The empty constructor
 * zeroes the numbers and sets both separators to '\0'.
 */
namespace braranex
{
	sealed internal class OLg : Lz
	{
		private char firstSeparator;
		private char secondSeparator;
		private int offset;
		private int length;
		private int minimum;
		private int maximum;
		public OLg()
		{
			this.firstSeparator = '\0';
			this.secondSeparator = '\0';
			this.offset = 0;
			this.length = 0;
			this.minimum = 0;
			this.maximum = 0;
		}
		public OLg( char firstSeparator,  char secondSeparator,  int offset,  int length,  int minimum,  int maximum)
		{
			this.firstSeparator = firstSeparator;
			this.secondSeparator = secondSeparator;
			this.offset = offset;
			this.length = length;
			this.minimum = minimum;
			this.maximum = maximum;
		}
		public char I() {
			return this.firstSeparator;
		}
		public char v() {
			return this.secondSeparator;
		}
		public int u() {
			return this.offset;
		}
		public int e() {
			return this.length;
		}
		public int c() {
			return this.minimum;
		}
		public int Q() {
			return this.maximum;
		}
	} // End class
} // End namespace
