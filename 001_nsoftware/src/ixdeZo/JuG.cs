/*
 * Reads and writes length-prefixed binary fields on top of Jxo, with four header values written or
 * read in each constructor.
 */
namespace ixdezo
{
	internal sealed class JuG : Jxo
	{
		public JuG() : 
			base()
		{
			vv(0);
		    vv(0);
		    vv(0);
		    vv(0);
		}
		
		public JuG(byte[] b) : base(b)
		{
			Yx();
		    Yx();
		    Yx();
		    Yx();
		}

		public override int YP() {
			return T - 16;
		}

        public bool y()
        {
                return d < T;
        }
	
		/// <summary>
		/// The one-byte length prefix keeps only the low 8 bits, so a 300-byte array is prefixed
		/// with 44.
		/// </summary>
		public override void Kb(byte[] b) {
			B(b.Length & 0xFF); 
			x(b, 0, b.Length);
		}

		public override byte[] Ye() {
			return vo(Q() & 0xFF);
		}

		public void l( int i, byte[] b) {
			g(i);
			g(b.Length);
			x( b, 0, b.Length);
		}

        public void w(int l)
        {
            vt(l);
            d += l;
        }
	}
}
