/*
 * Keeps settings made of an integer, a date, several flags, an encryption algorithm name, a hash
 * algorithm name and a format number, with defaults set in c. The setters D and F check names
 * against fixed sets of algorithm identifiers before storing them. r accepts only formats 0 and 1.
 * LQ copies every field from another dxH or resets on null, and fy restores the defaults before
 * the base cleanup.
 */
using System;
using sbx240J;

namespace sbx240J
{
	public class dxH : ai
	{
	protected internal int fbb;
	protected internal DateTime fbc;
	protected internal bool I;
	protected internal string L;
	protected internal string u;
	protected internal bool fbd;
	protected internal int fbe;
	protected internal bool P;
	
	protected internal bool fbf;
	/// <summary>
	/// Defaults: AES128 encryption, SHA256 hash, format 0, P true and all other flags false.
	/// </summary>
	protected internal void c()
	{
		fbb = 0;
		fbc = ap.CW();
		I = false;
		L = "AES128";
		u = "SHA256";
		fbd = false;
		fbe = 0;
		P = true;
		fbf = false;
	}
	
	/// <summary>
	/// True only when algorithm equals one of the ten constants in the chain: 28673 to 28679 or
	/// 29954 to 29956.
	/// </summary>
	protected internal bool e(int algorithm)
	{
		return !(!(!(!(!(!(!(!(algorithm != 28673 ? algorithm == 28674 : true) ? algorithm == 28675 : true) ? algorithm == 28676 : true) ? algorithm == 28677 : true) ? algorithm == 28678 : true) ? algorithm == 28679 : true) ? algorithm == 29954 : true) ? algorithm == 29955 : true) ? algorithm == 29956 : true;
	}
	
	
	/// <summary>
	/// True only when algorithm equals one of the sixteen constants in the chain: 28929, 28930,
	/// 28932 to 28934 or 28944 to 28954.
	/// </summary>
	protected internal bool k(int algorithm)
	{
		return !(!(!(!(!(!(!(!(!(!(!(!(!(!(algorithm != 28930 ? algorithm == 28929 : true) ? algorithm == 28932 : true) ? algorithm == 28933 : true) ? algorithm == 28934 : true) ? algorithm == 28946 : true) ? algorithm == 28944 : true) ? algorithm == 28945 : true) ? algorithm == 28947 : true) ? algorithm == 28948 : true) ? algorithm == 28949 : true) ? algorithm == 28950 : true) ? algorithm == 28951 : true) ? algorithm == 28952 : true) ? algorithm == 28953 : true) ? algorithm == 28954 : true;
	}
	
	
	/// <summary>
	/// Null resets to the defaults instead of copying. The date is cloned rather than shared, and
	/// any other type goes to ap.dL before copying begins.
	/// </summary>
	public override void LQ(ai source)
	{
		dxH self = this;
		if (source == null)
		{
		self.c();
		return;
		}
		if (!(source is dxH))
		  ap.dL();
		base.LQ(source);
		fbb = (source as dxH).fbb;
		fbc = SBDateUtils.__Global.DateTimeClone((source as dxH).fbc);
		I = (source as dxH).I;
		L = (source as dxH).L;
		u = (source as dxH).u;
		fbd = (source as dxH).fbd;
		fbe = (source as dxH).fbe;
		P = (source as dxH).P;
		fbf = (source as dxH).fbf;
	}
	
		public override ai fN()
		{
	        return new dxH();
		}
	
		public dxH()
		{
			dxH self = this;
	        self.c();
	  }
	
		public override void fy()
		{
			dxH self = this;
	        self.c();
	        base.fy();
	  }
	
	
		public string A()
		{
	        return ap.fN(fbc);
	  }
	
		public bool v()
		{
	        return I;
	  }
	
		public string n()
		{
	        return L;
	  }
	
		public string s()
		{
	        return u;
	  }
	
		public bool p()
		{
	        return fbd;
	  }
	
		public int o()
		{
	        return fbe;
	  }
	
		public bool m()
		{
	        return P;
	  }
	
		public bool G()
		{
	        return fbf;
	  }
	  
  	  public void l(string value)
		{
	        fbc = ap.fy(value);
	  }
	
		public void H(bool value)
		{
	        I = value;
	  }
	
		/// <summary>
		/// A value that ap.fb accepts restores AES128. Otherwise the name must map to a known
		/// identifier that e accepts, with 32767 meaning unknown, and the string is stored as
		/// given.
		/// </summary>
		public void D(string value)
		{
			dxH self = this;
		 if (ap.fb(value))
		 {
	            L = "AES128";
	            return;
	  }
		 int algorithmId = dYz.kg(value);
		 if ((algorithmId != 32767) ? !self.e(algorithmId) : true)
	          ap.LS(1048580, "Unsupported encryption algorithm");
		 L = value;
	}
	
		public void F(string value)
		{
			dxH self = this;
		 if (ap.fb(value))
		 {
	            u = "SHA256";
	            return;
	  }
		 // A name that maps to 32767 or fails k raises an error, so only hashes in k's set are
		 // stored.
		 int algorithmId = dYz.kY(value);
		 if ((algorithmId != 32767) ? !self.k(algorithmId) : true)
	          ap.LS(1048580, "Unsupported hash algorithm");
	        u = value;
	  }
	
		public void t(bool value)
		{
	        fbd = value;
	  }
	
		public void r(int format)
		{
		 // Any format other than 0 or 1 raises an error before the field changes.
		 if (((format != 0) ? !(format == 1) : false))
	          ap.LS(1048580, "Unsupported signature format");
	        fbe = format;
	  }
	
		public void q(bool value)
		{
	        P = value;
	  }
	
		public void m(bool value)
		{
	        fbf = value;
		  }
		[System.Runtime.CompilerServices.SpecialName]
		public int x()
		{
	        return fbb;
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public void G(int value)
		{
	        fbb = value;
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public DateTime RI()
		{
	        return fbc;
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public bool RR()
		{
			dxH self = this;
	        return self.v();
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public string Rf()
		{
			dxH self = this;
	        return self.n();
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public string Ru()
		{
			dxH self = this;
	        return self.s();
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public bool Rc()
		{
			dxH self = this;
	        return self.p();
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public int RK()
		{
			dxH self = this;
	        return self.o();
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public bool RA()
		{
			dxH self = this;
	        return self.m();
	  }
		[System.Runtime.CompilerServices.SpecialName]
		public bool Rv()
		{
			dxH self = this;
	        return self.G();
	  }
	}
}
