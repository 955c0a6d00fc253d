/*
 * Holds an int, a long and a string, each with a getter and a setter. Dv copies all three from
 * another Iab; given null, it resets them to 0, 0 and Ol.h().
 */
namespace talvilin
{
	public class Iab : OT
	{
		protected internal int H;
		protected internal long O;
		protected internal string N;
		
		protected internal void P()
		{
			H = 0;
			this.O = 0;
			N = Ol.h();
		}
		
		public override void Dv(OT a)
		{
			if (a == null)
			{
				P();
				return;
			}
			
			if (!(a is Iab))
				Ol.x();
			
			base.Dv(a);
			H = ((Iab) a).H;
			this.O = ((Iab) a).O;
			N = ((Iab) a).N;
		}
		
		public override OT aQ()
		{
			return new Iab();
		}
		
		public Iab()
		{
			P();
		}
		
		public override void av()
		{
			base.av();
		}
		public int B()
		{
			return H;
		}
		public long h()
		{
			return this.O;
		}
		public string Y()
		{
			return N;
		}

		/// <summary>
		/// l() returns the same int as B(), and B(int) writes it.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public int l()
		{
			return B();
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void B(int n) 
		{
			H = n;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void n(long r) 
		{
			this.O = r;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void l(string q) 
		{
			N = q;
		}
	}
}
