/*
 * Presents a zip writer as a DGm stream: the four-argument constructor builds a Dbf over a Dbw
 * feeding the given output and listener, and each method forwards to it.
 */
namespace ipz220c
{
sealed class DbH : DGm, DbL {
	protected internal Dbf r;
	
	
	// sets the start offset of the archive.
	public void MK(long a) {
		r.W(a);
	}


	public DbH() {
	}
	
	
	public DbH(DGm output, DDS options, string encoding, DOQ listener) {
		r = new Dbf(new Dbw(output, listener), options, encoding);
	}


	public void ME(bool a) {
		r.r(a);
	}


	public void Ma(int a) {
		r.Q(a);
	}


	public void Mw(bool a) {
		((DOV) r).k().Mh(a);
	}
	
	
	public void MX(DbA entry) {
		r.L(entry);
	}
	
	
	public void MZ() {
		r.H();
	}
	
	
	// Writes an array of bytes into the zip archive.
	public override void Iq(byte[] buffer, int offset, int count) {
		r.Ib(buffer, offset, count);
	}


	/// <summary>
	/// Wraps the byte in a one-byte array so it follows the same path as Iq.
	/// </summary>
	public override void YD(int a) {
		byte[] b = new byte[1];
		b[0] = (byte) a;
		Iq(b, 0, 1);
	}

	
	public void jO() {
		r.Mj();
	}

	
	public override void Yb() {
		r.MF();
	}


	public void Mc(string comment) {
		r.C(comment);
	}
}
}
