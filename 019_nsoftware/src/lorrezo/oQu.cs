/*
 * Holds a name, a byte array and a flag, which s, e and t return and r, V and W replace.
 */
using nsoftware.Async;
using nsoftware.IPWorksEncrypt;

namespace lorrezo {
  internal sealed class oQu : owT {
  
		private string name = "";
	  private byte[] data = new byte[0];
	  private bool flag = false;

	  public oQu() {}

		public oQu(string name, byte[] data, bool flag) {
			this.name = name;
			this.data = data;
			this.flag = flag;
			
		}
    
    public string s() {
      return name;
    }
	  public byte[] e() {
	  	return data;
	  }
	  public bool t() {
	  	return flag;
	  }

	  public void V(byte[] v) {
	  	data = oeu.N(v);
	  }
    public void W(bool v) {
    	flag = v;
    }
    public void r(string v) {
    	name = v;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so the clone and the original share one byte array
    /// until either object's V call replaces its own field.
    /// </summary>
    public override object Clone() {
       return MemberwiseClone();
    }

	}
}
