using System;

namespace ipz220c {
/// <summary>
/// Output over a seekable stream: named marks record positions, and Ml seeks back to the newest
/// mark with a given name.
/// </summary>
sealed class DbC : DbX {
	private DGS output = null;
    private bool closeOutput = false;
	internal long a = 0;
	internal DGp r = new DGp();
	internal DGp g = new DGp();
	
	

	public void Mh(bool close) {
		closeOutput = close;
	}

	
	public DbC(DGS stream) {
		output = stream;
	}
	

	public void Ig(byte[] buffer, int offset, int count) {
		output.o(buffer, offset, count);
	}
	

	public void MR(int b) {
		output.u(b);
	}


	// finishes the output and does not close the stream.
	public void jI() {
	}
	
	
	// Finishes the output to the underlying file or stream and optionally closes it.
	public void jq() {
		
		try {
			output.s(output.u());
		}
		finally {
			if (closeOutput) {
				output.x();
			}
		}

	}
	

	public void MN(string mark) {
		r.Add(mark);
		g.Add(output.u());
	}
	
	
	public bool Ml(string mark) {
		// The current position is saved first so jv can return to it.
		a = output.u();
		
		for (int idx = r.Count - 1; idx >= 0; idx--) {
			if (((string) r[idx]).Equals(mark)) {
				output.Q((long) g.B(idx));
				return true;
			}
		}
		return false;
	}

	
	public void P() {
		// Sets the stream length to the current position, cutting off anything written after it.
		output.s(output.u());
	}
	
	
	public void jv() {
		output.Q(a);
	}

	
	public bool jY() {
		return false;
	}



}
}
