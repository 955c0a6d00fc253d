/*
 * Writes zlib-framed output: a two-byte zlib header first, then the data through the base DOD
 * stream, then the Adler-32 checksum of that data.
 */
namespace ipz220c
{
sealed class DbJ : DOD {
	private static byte[] ZlibHeader = new byte[]{(byte)120, (byte)156};
	private DVG adler = new DVG();
	

	// adds the ADLER32 checksum on the fly
	public DbJ(DGm output) : base(output) { }
	
	
	public override void Iq(byte[] buffer, int offset, int count) {
       	base.Iq(buffer, offset, count); // write out data
       	// The checksum runs over the bytes as passed in.
       	this.adler.IY(buffer, offset, count);
	}
	
	
	protected internal override void YE() {
		this.efy.Ig(ZlibHeader, 0, 2);
	}
	
	
	protected internal override void Yw() {
		byte[] checksum = this.adler.YU();
		this.efy.Ig(checksum, 0, checksum.Length);
	}
  }
}
