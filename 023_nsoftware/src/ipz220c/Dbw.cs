using System;

namespace ipz220c
{
using System.IO;

sealed class Dbw : DbX {
	private DGm stream;
    private DOQ listener;
    
    private bool closeStream = false;
	
	internal DGp r = new DGp();
	internal DGp f = new DGp();
	internal long V = 0;
	/// <summary>
	/// MR collects single bytes in this buffer, and each Ig call flushes it before writing its own
	/// data, which keeps the bytes in order.
	/// </summary>
	internal byte[] k = new byte[1000];
	internal int J = 0;



	// Sets whether the underlying stream is closed.
	public void Mh(bool a) {
		closeStream = a;
	}
	

	public Dbw(DGm output, DOQ notify) {
		stream = output;
		listener = notify;
	}
	

	public void Ig(byte[] buffer, int offset, int count) {
		if (this.J != 0) {
			if (stream != null)
				stream.Iq(k, 0, this.J);
            if (listener != null)
            	listener.IM(k, 0, this.J);
			this.J = 0;
		}

        if (count != 0) {
			if (stream != null)
				stream.Iq(buffer, offset, count);
            if (listener != null)
            	listener.IM(buffer, offset, count);
		}
	}
	

	public void MR(int a) {
		if (this.J == k.Length) {
			if (stream != null)
				stream.Iq(k, 0, k.Length);
            if (listener != null)
            	listener.IM(k, 0, k.Length);
			this.J = 0;
		}
        k[this.J++] = (byte) a;
	}


	public void jI() {
		
		// Make sure we flush how ever much we have left.
		Ig(null, 0, 0);
		if (stream != null)
			stream.YF();
	}


	public void jq() {
		// Make sure we flush how ever much we have left.
		Ig(null, 0, 0);
		
		if (stream != null)
			if (closeStream)
				stream.Yb();
	}
	

	public void MN(string a) {
		
		// Only works for seekable destinations.
		if (stream != null && listener == null) {
			if (stream.I.CanSeek) {
        	    // Make sure we flush how ever much we have left.
				Ig(null, 0, 0);
				
                r.Add(a);
                this.f.Add(stream.I.Position);
	        }
		}
	}
	
	
	public bool Ml(string a) {
		
		// Only works for seekable destinations.
		if (listener != null || stream == null)	{
			return false;
        } else {
			if (stream.I.CanSeek) {
				
				// Make sure we flush how ever much we have left.
				Ig(null, 0, 0);
				
				this.V = stream.I.Position;
		        
			    for (int idx = r.V() - 1; idx >= 0; idx--) {
					if (((string) r.B(idx)).Equals(a)) {
						stream.I.Seek((long) this.f.B(idx), System.IO.SeekOrigin.Begin);
					    return true;
				    }
                }
                return false;
		    } else {
		    	return false;
		    }
        }
    }
		

	public void jv() {
		
		// Only works for seekable destinations.
		if (listener != null || stream == null)	{
			return;
		} else {
			if (stream.I.CanSeek) {
				// Make sure we flush how ever much we have left.
				Ig(null, 0, 0);
				
			    stream.I.Seek(this.V, System.IO.SeekOrigin.Begin);
			} else {
				return;
			}
        }
    }
	

	// Returns true if the output can't seek back, so sizes go into a data descriptor.
	public bool jY() {
		// When marks cannot be used, sizes have to go into a data descriptor, which sets flag bit
		// 3.
		return (listener == null && stream != null && stream.I.CanSeek) ? false : true;
	}
}
}
