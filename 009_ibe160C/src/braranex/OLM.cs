/*
 * Settings holder with two separator characters, an offset, a count, a start, an end and a text.
 * Each field has a getter and setter pair.
 */
namespace braranex
{
	sealed internal class OLM : Lz
	{
		private char separator;
		private char secondSeparator;
		private int offset;
		private int count;
		private int start;
		private int end;
		private braranex.dk text = new braranex.dk();
		public OLM()
		{
			this.offset = 0;
			this.count = 1;
			this.start = -1;
			this.end = -1;
			this.separator = '\0';
			this.secondSeparator = '\0';
		}
		public char R() {
			return this.separator;
		}
		public void d( char value) {
			this.separator = value;
		}
		public char F() {
			return this.secondSeparator;
		}
		public void M( char value) {
			this.secondSeparator = value;
		}
		public string a() {
			return this.text.h();
		}
		public void a( string value) {
			this.text.d(value);
		}
		public int I() {
			return this.offset;
		}
		public void w( int value) {
			this.offset = value;
		}
		public int L() {
			return this.start;
		}
		public void n( int value) {
			this.start = value;
		}
		public int v() {
			return this.end;
		}
		public void Q( int value) {
			this.end = value;
		}
		public int h() {
			return this.count;
		}
		public void F( int value) {
			this.count = value;
		}
	} // End class
} // End namespace
