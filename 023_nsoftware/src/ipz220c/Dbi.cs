namespace ipz220c
{
using System.IO;

sealed class Dbi : DOX {
	private DVG adler = null;
    private bool headerRead = false;
    
	private static int AdlerSize = 4;


	public Dbi(DGm input, bool readHeader) : base(input, new DOu(), 4096) {
		adler = new DVG();
		if (readHeader) // read header bytes and verify some fields
			t();
	}
	
    

	public void t() {
		int cmf = egq.YS();
		if (cmf == -1)
			throw new IOException("The ZLIB header is invalid.");
		int flg = egq.YS();
		if (flg == -1)
			throw new IOException("The ZLIB header is invalid.");
		// The CMF check requires deflate method 8 with a window of at most 32K, and the FLG check
		// rejects preset dictionaries.
		if ((cmf & 0x0f) != 8)
			throw new IOException("Unsupported compression algorithm, or stream is not in zlib format.");
		if (cmf > 0x7f)
			throw new IOException("Unsupported LZ77 window size.");
		if ((flg & 0x20) == 0x20)
			throw new IOException("Dictionaries are not supported.");
		// The CMF and FLG bytes, read as a 16-bit big-endian value, must be a multiple of 31.
		if (((cmf << 8) + flg) % 31 != 0)
	        throw new IOException("FCHECK value is incorrect.");
		// The two header bytes are added to the bytes-read count.
		R += 2; // 1 byte for CMF and 1 byte for FLG
		headerRead = true;
	}
	

	// sets whether the header has already been read.
	public void k(bool a) {
		headerRead = a;
	}
	

	public override int Iv(byte[] buffer, int offset, int count) {
		if (!headerRead) { // read the header bytes first if not available already
			t();
		}
        int read = base.Iv(buffer, offset, count);
        if (read > 0) {
        	adler.IY(buffer, offset, read);
        }
        return read;
	}


	// reads the ADLER32 from the underlying input stream and checks it
	protected internal override void Mb() {
		byte[] trailer = r(AdlerSize);
		byte[] expected = trailer;
		byte[] computed = adler.YU();
		for (int idx = 0; idx < expected.Length; idx++) 
			if (expected[idx] != computed[idx])
				throw new Zy(127, "The Adler-32 checksum is incorrect.");
	}
}
}
