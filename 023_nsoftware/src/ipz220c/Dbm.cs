namespace ipz220c
{
/// <summary>
/// Writes zip output to a seekable stream through DbC, or to a DGm through Dbw.
/// </summary>
sealed class Dbm : DbL {
	private Dbf writer;
	
	// adds entries that are already in the archive to the central directory list.
	public void o(DbA[] entries) {
		this.writer.H(entries);
	}

	public void ME(bool a) {
		this.writer.r(a);
	}
	
	public void MK(long a) {
		this.writer.W(a);
	}

	public void Ma(int a) {
		this.writer.Q(a);
	}

	public void Mw(bool a) {
		((DOV) this.writer).k().Mh(a);
	}

	public Dbm(DGS output, DDS options, string encoding) {
		this.writer = new Dbf(new DbC(output), options, encoding);
	}

	public Dbm(DGm output, DDS options, string encoding) {
		this.writer = new Dbf(new Dbw(output, null), options, encoding);
	}

	public void MX(DbA entry) {
		this.writer.L(entry);
	}
	
	public void Q() {
		this.writer.A();
	}

	public void MZ() {
		this.writer.H();
	}
	
	// Writes an array of bytes into the zip archive.
	public void Iq(byte[] buffer, int offset, int count) {
		this.writer.Ib(buffer, offset, count);
	}


	public void YD(int a) {
		byte[] b = new byte[1];
		b[0] = (byte) a;
		Iq(b, 0, 1);
	}

	
	public void jO() {
		this.writer.Mj();
	}

	
	public void Yb() {
		this.writer.MF();
	}


	public void Mc(string comment) {
		this.writer.C(comment);
	}


	// marks the current position as the restore point.
	public void y() {
		this.writer.n();
	}


	// unwinds the destination stream back to the restore point.
	public void d() {
		this.writer.k();
	}
}
}
