/*
 * Holds one named string pair, plus a second string and an integer, as a list element that the
 * list code in kEk creates and reads. The element can be cloned: of makes an empty instance and vc
 * copies the name and value fields from another kEE. The SpecialName methods at the end forward to
 * the plain accessors, so both sets of methods reach the same four fields.
 */
using SBUtils;
using SBConstants;
using sbx220a;
using SBArrayList;
using SBStrUtils;
using SBX509;
using SBSocket;
using SBPEM;
using SBSSLCommon;
using SBSSLServer;
using SBSSLClient;
using SBPKCS7;
namespace sbx220a
{
	[xJ("StringNameValuePair", 2305, "")]
	public class kEE : xH
	{
		/// <summary>
		/// Name of the pair, returned by E and M; kEk.C matches on this field.
		/// </summary>
		public string ekl;

		/// <summary>
		/// Value of the pair, returned by N and L; kEk.C returns it for the first pair whose name
		/// matches.
		/// </summary>
		public string Y;

		public string ekm;

		public int a;

		public string E()
		{
			return this.ekl;
		}

		public void R(string value)
		{
			this.ekl = value;
		}

		public string N()
		{
			return this.Y;
		}

		public void C(string value)
		{
			this.Y = value;
		}

		public string p()
		{
			return this.ekm;
		}

		public void T(string value)
		{
			this.ekm = value;
		}

		public int i()
		{
			return this.a;
		}

		public void i(int value)
		{
			this.a = value;
		}

		/// <summary>
		/// Copies only the name and value from source; ekm and a keep what this instance already
		/// held.
		/// </summary>
		public override void vc(xH source)
		{
			if (!(source is kEE))
			{
				xx.Q();
			}
			this.ekl = (source as kEE).ekl;
			this.Y = (source as kEE).Y;
		}

		public override xH of()
		{
			return new kEE();
		}

		/// <summary>
		/// Starts name and value as empty strings instead of null, so lookups that read them do not
		/// have to check for null.
		/// </summary>
		public kEE()
			: base()
		{
			this.ekl = "";
			this.Y = "";
		}

		[xS("", true)]
		public kEE(string name, string value)
			: base()
		{
			this.ekl = name;
			this.Y = value;
		}

		public override void oI()
		{
			base.oI();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string M()
		{
			return this.E();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string L()
		{
			return this.N();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void p(string value)
		{
			this.C(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string G()
		{
			return this.p();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void F(string value)
		{
			this.T(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int W()
		{
			return this.i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Q(int value)
		{
			this.i(value);
		}
	}
}
