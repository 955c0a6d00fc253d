/*
 * Holds public fields and an eight-byte buffer t, which the constructor fills through DVS.L from a
 * three-byte value. P() then adjusts bytes 4 to 6 of t.
 */
using System.Security.Policy;
using System.Security.Cryptography;
using System.Resources;
using nsoftware.Async;
using nsoftware.IPWorks;
using nsoftware.RalnoLor;

namespace ipz220c{
internal sealed class DDy {
	
	public string k;
	public long Q;
	public long u;
	public long s;
	public long V;
	public byte[] t;
	public string I = "";
	public string eef = "";
	public bool eeg = false;
	public bool eeh = false;

	public DDy()
  	{
	    t = new byte[8];
	
	    byte[] mode = new byte[] {54, 52, 52}; 
	    this.C(mode);
	}
	
	internal void C (byte[] id)
  	{
    	DVS.L(id, t);
	}
  
  	/// <summary>
  	/// For each of bytes 4 to 6 above 48, sets bit 0 of the offset above 48. For example, 52
  	/// becomes 48 + (4 | 1) = 53, 53 stays 53, and 48 is left as it is.
  	/// </summary>
  	internal void P()
  	{
  		if (t[4] - 48 > 0) 
  			t[4] = (byte)(48 + ((t[4] - 48) | 1));
	    if (t[5] - 48 > 0) 
	    	t[5] = (byte)(48 + ((t[5] - 48) | 1));
	    if (t[6] - 48 > 0) 
	    	t[6] = (byte)(48 + ((t[6] - 48) | 1));
  	}
}
}
