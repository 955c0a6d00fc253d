/*
 * Holds a flat set of request values, each stored as its own ibp50bt holder: nineteen text values,
 * two byte values, two ints and two flags. Each one-letter method either forwards a new value to
 * its holder, returning that holder's result, or reads the value back. b() resets every value, and
 * the constructor calls it, so a new instance starts at the same state as a reset one. The int and
 * flag setters always return 0.
 */
namespace nsoftware.core
{
	using System;
	using nsoftware.core.j2cs;

	internal class ibp50n8 : ICloneable
	{
		private int numberB = 0;
		private int numberA = 0;
		private bool flagB;
		private bool flagA;

		private ibp50bt textD = new ibp50bt();
		private ibp50bt textI = new ibp50bt();
		private ibp50bt textH = new ibp50bt();
		private ibp50bt textB = new ibp50bt();
		private ibp50bt textF = new ibp50bt();
		private ibp50bt textK = new ibp50bt();
		private ibp50bt textJ = new ibp50bt();
		private ibp50bt textP = new ibp50bt();
		private ibp50bt textL = new ibp50bt();
		private ibp50bt textO = new ibp50bt();
		private ibp50bt textM = new ibp50bt();
		private ibp50bt textS = new ibp50bt();
		private ibp50bt textA = new ibp50bt();
		private ibp50bt textE = new ibp50bt();
		private ibp50bt textN = new ibp50bt();
		private ibp50bt textC = new ibp50bt();
		private ibp50bt textQ = new ibp50bt();

		private ibp50bt bytesA = new ibp50bt();
		private ibp50bt bytesB = new ibp50bt();

		private ibp50bt textR = new ibp50bt();
		private ibp50bt textG = new ibp50bt();

		public ibp50n8()
		{
			flagB = true;
			flagA = true;
			b();
		}

		public int r(string value)
		{
			return textR.d(value);
		}

		public int g(string value)
		{
			return textG.d(value);
		}

		public int d(string value)
		{
			return textD.d(value);
		}

		public int i(string value)
		{
			return textI.d(value);
		}

		public int h(string value)
		{
			return textH.d(value);
		}

		public int b(string value)
		{
			return textB.d(value);
		}

		public int f(string value)
		{
			return textF.d(value);
		}

		public int k(string value)
		{
			return textK.d(value);
		}

		public int j(string value)
		{
			return textJ.d(value);
		}

		public int p(string value)
		{
			return textP.d(value);
		}

		public int l(string value)
		{
			return textL.d(value);
		}

		public int o(string value)
		{
			return textO.d(value);
		}

		/// <summary>
		/// Setters for the two ints and the two flags have no holder to report back, so they return
		/// 0.
		/// </summary>
		public int b(int value)
		{
			numberB = value;
			return 0;
		}

		public int m(string value)
		{
			return textM.d(value);
		}

		public int a(int value)
		{
			numberA = value;
			return 0;
		}

		public int s(string value)
		{
			return textS.d(value);
		}

		public int a(string value)
		{
			return textA.d(value);
		}

		public int e(string value)
		{
			return textE.d(value);
		}

		public int n(string value)
		{
			return textN.d(value);
		}

		public int c(string value)
		{
			return textC.d(value);
		}

		public int q(string value)
		{
			return textQ.d(value);
		}

		public int b(bool value)
		{
			this.flagB = value;
			return 0;
		}

		public int a(bool value)
		{
			this.flagA = value;
			return 0;
		}

		/// <summary>
		/// Each byte value has a whole-array setter and a range setter; the range setter sends the
		/// given range through ibp50eb.i before storing it.
		/// </summary>
		public int a(byte[] value)
		{
			return bytesA.b(value);
		}

		public int a(byte[] value, int offset, int length)
		{
			return bytesA.b(ibp50eb.i(value, offset, length));
		}

		public int b(byte[] value)
		{
			return this.bytesB.b(value);
		}

		public int b(byte[] value, int offset, int length)
		{
			return this.bytesB.b(ibp50eb.i(value, offset, length));
		}

		public string f()
		{
			return textR.b();
		}

		public string a()
		{
			return textG.b();
		}

		public string o()
		{
			return textD.b();
		}

		public string g()
		{
			return textI.b();
		}

		public byte[] n()
		{
			return bytesA.d();
		}

		public string d()
		{
			return textH.b();
		}

		public string ab()
		{
			return textB.b();
		}

		public string c()
		{
			return textF.b();
		}

		public string w()
		{
			return textK.b();
		}

		public string x()
		{
			return textJ.b();
		}
		
		public string s()
		{
			return textP.b();
		}

		public string k()
		{
			return textL.b();
		}

		public byte[] y()
		{
			return this.bytesB.d();
		}

		public string l()
		{
			return textO.b();
		}

		public int r()
		{
			return numberB;
		}

		public string t()
		{
			return textM.b();
		}

		public int z()
		{
			return numberA;
		}

		public string e()
		{
			return textS.b();
		}

		public string v()
		{
			return textA.b();
		}

		public string q()
		{
			return textE.b();
		}

		public string j()
		{
			return textN.b();
		}

		public string u()
		{
			return textC.b();
		}

		public string h()
		{
			return textQ.b();
		}

		public bool m()
		{
			return flagB;
		}

		public bool p()
		{
			return flagA;
		}

		/// <summary>
		/// Reports the byte holders' g() results, one for each byte value.
		/// </summary>
		public int aa()
		{
			return bytesA.g();
		}

		public int i()
		{
			return bytesB.g();
		}

		/// <summary>
		/// Sets every text value to emptyText, numberB to 1, numberA to 0 and both flags to true,
		/// and clears both byte holders with c(). numberB resets to 1, not 0.
		/// </summary>
		public int b()
		{
			r(emptyText);
			g(emptyText);
			d(emptyText);
			i(emptyText);
			h(emptyText);
			b(emptyText);
			f(emptyText);
			k(emptyText);
			j(emptyText);
			p(emptyText);
			l(emptyText);
			o(emptyText);
			b(1);
			m(emptyText);
			a(0);
			s(emptyText);
			a(emptyText);
			e(emptyText);
			n(emptyText);
			c(emptyText);
			q(emptyText);
			b(true);
			a(true);
			bytesA.c();
			bytesB.c();
			return 0;
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly, so a clone shares the same ibp50bt holders, and
		/// a text or byte setter called on either copy changes what both read.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Shared by reset so that every text holder starts at the same ibp50h5.d value.
		/// </summary>
		private static string emptyText = ibp50h5.d;
	}
}
