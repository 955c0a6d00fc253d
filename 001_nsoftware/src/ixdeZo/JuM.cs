/*
 * Holds a message string and an integer code that can be read and replaced.
 */
using dos = AeadCipher.CloneableBase;
namespace ixdezo 
{
	internal sealed class JuM : dos
	{
		private string u = null;
		private int r = 0;

		public JuM() : this("", 0) {}

		public JuM(string msg) : this(msg, 0) {}


		public JuM(string msg, int op)
		{
			u = msg;
			r = op;
		}

		public string c() {
			return u;
		}

		public int k() {
			return r;
		}

		public void y( string msg) {
			u = msg;
		}

		public void I( int op) {
			r = op;
		}

		/// <summary>
		/// Gives a shallow copy holding the same string and code.
		/// </summary>
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
