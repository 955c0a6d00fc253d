namespace melnoLor
{
	///<summary>An internal class.</summary>
	internal sealed class RtM: FBB
	{
		/// <summary>
		/// The four zero fields form the header; the parsing constructor reads the same four, so
		/// both constructors must stay in step.
		/// </summary>
		public RtM(): base()
		{
			tr(0);
			tr(0);
			tr(0);
			tr(0);
		}

		public RtM(byte[] c): base(c)
		{
			// Reads past the four header fields so that later reads start at the first data field.
			z();
			z();
			z();
			z();
		}

		public override int xM()
		{
			// Excludes the 16 bytes taken by the four header fields from the payload size.
			return uhf - 16;
		}

		public bool q()
		{
			return Y < uhf;
		}

		///<summary>An internal method.</summary>
		public override void cE(byte[] c)
		{
			// Only the low byte of the length is written, so data longer than 255 bytes gets a
			// wrapped length prefix that no longer matches what follows.
			ty(c.Length & 0xff);
			i(c, 0, c.Length);
		}

		///<summary>An internal method.</summary>
		public override byte[] xZ()
		{
			// Reads the one-byte length prefix written by cE, then that many bytes.
			return tH((F() & 0xff));
		}

		///<summary>An internal method.</summary>
		public void n(int c, byte[] d)
		{
			// Each field is a code, then a length, then the bytes; the reader must use the same
			// order.
			tx(c);
			tx(d.Length);
			i(d, 0, d.Length);
		}

		///<summary>An internal method.</summary>
		public void X(int c)
		{
			// Moves the read position forward by the same count.
			tB(c);
			Y += c;
		}
	}

}
