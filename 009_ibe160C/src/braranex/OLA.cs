/*
 * Holds one code entry: code and description text plus a minimum and a maximum. All four are set
 * through the four-argument constructor and read back by L, Y, b and j.
 */
namespace braranex
{
	sealed internal class OLA : Lz
	{
		private int minimum;
		private int maximum;
		private braranex.dk code = new braranex.dk();
		private braranex.dk description = new braranex.dk();
		public OLA()
		{
			// The empty constructor passes "0" to the code holder, leaves description as newly
			// built and zeroes both bounds.
			this.code.d("0");
			this.minimum = 0;
			this.maximum = 0;
		}
		public OLA( string code,  string description,  int minimum,  int maximum)
		{
			this.code.d(code);
			this.description.d(description);
			this.minimum = minimum;
			this.maximum = maximum;
		}
		public string L() {
			return this.code.h();
		}
		public string Y() {
			return this.description.h();
		}
		public int b() {
			return this.minimum;
		}
		public int j() {
			return this.maximum;
		}
	} // End class
} // End namespace
