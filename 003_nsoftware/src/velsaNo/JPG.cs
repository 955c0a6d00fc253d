/*
 * Holds four strings and two integers with plain getters and setters and SpecialName forwarders. A
 * new JPG has empty strings, 33 and 0, xV produces such a default instance, and ES copies all six
 * values from another JPG.
 */
using SBConstants;
using SBSAMLCommon;
using SBSAMLCore;
using SBSAMLIdentityProvider;
using SBSAMLServiceProvider;
using SBSAMLSettings;
using SBUtils;

namespace velsaNo
{
	public class JPG : aw
	{
		protected internal string b;

		protected internal string ggh;

		protected internal string Q;

		protected internal string n;

		protected internal int ggi;

		protected internal int k;

		public override aw xV()
		{
			JPG result = new JPG();
			return result;
		}

		/// <summary>
		/// Copies all six fields; aT.c is called first when the source is not a JPG, and the casts
		/// below assume one.
		/// </summary>
		public override void ES(aw source)
		{
			if (!(source is JPG))
			{
				aT.c();
			}
			b = (source as JPG).b;
			ggh = (source as JPG).ggh;
			Q = (source as JPG).Q;
			n = (source as JPG).n;
			ggi = (source as JPG).ggi;
			k = (source as JPG).k;
		}

		public string R()
		{
			return b;
		}

		public void I(string value)
		{
			b = value;
		}

		public string Y()
		{
			return ggh;
		}

		public void a(string value)
		{
			ggh = value;
		}

		public string L()
		{
			return Q;
		}

		public void X(string value)
		{
			Q = value;
		}

		public string P()
		{
			return n;
		}

		public void w(string value)
		{
			n = value;
		}

		public int e()
		{
			return ggi;
		}

		public void M(int value)
		{
			ggi = value;
		}

		public int f()
		{
			return k;
		}

		public void c(int value)
		{
			k = value;
		}

		/// <summary>
		/// Defaults: four empty strings, ggi 33 and k 0; xV relies on these for a fresh instance.
		/// </summary>
		public JPG()
		{
			b = "";
			ggh = "";
			Q = "";
			n = "";
			ggi = 33;
			k = 0;
		}

		public override void xC()
		{
			base.xC();
		}

		/// <summary>
		/// Several names here are overloaded across different fields: M() reads b while M(int) sets
		/// ggi, P(string) sets b while P() reads n, w() reads ggh while w(string) sets n, and Y()
		/// reads ggh while Y(int) sets ggi.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string M()
		{
			JPG self = this;
			return self.R();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void P(string value)
		{
			JPG self = this;
			self.I(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string w()
		{
			JPG self = this;
			return self.Y();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void j(string value)
		{
			JPG self = this;
			self.a(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string U()
		{
			JPG self = this;
			return self.L();
		}

		/// <summary>
		/// U() and U(string) both act on Q, through L and X.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void U(string value)
		{
			JPG self = this;
			self.X(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string VS()
		{
			JPG self = this;
			return self.P();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void v(string value)
		{
			JPG self = this;
			self.w(value);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int VV()
		{
			JPG self = this;
			return self.e();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void Y(int value)
		{
			JPG self = this;
			self.M(value);
		}

		/// <summary>
		/// Vx reads k through f; k is written only by c(int).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int Vx()
		{
			JPG self = this;
			return self.f();
		}
	}
}
