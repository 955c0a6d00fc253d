/*
 * Holds a flat record of three integers, two flags, three strings and a timestamp, with defaults
 * set by r both on construction and when Cx receives null. Cx copies every field from another TNB
 * after the base copy, SM supplies a blank instance, and the getters expose the fields, the
 * timestamp as text via ga.w.
 */
namespace sbx200d
{
	using System ;
	public class TNB : sbx200d.gH
	{
		protected internal int i ;
		protected internal int p ;
		protected internal System.DateTime deq ;
		protected internal bool o ;
		protected internal string S ;
		protected internal string J ;
		protected internal int B ;
		protected internal bool der ;
		protected internal string I ;
		/// <summary>
		/// Defaults differ by field: p starts at 3 and B at 1, while i is 0, both flags are false
		/// and all three strings come from ga.j().
		/// </summary>
		protected internal void r ()
		{
			i = 0 ;
			p = 3 ;
			deq = sbx200d.ga.L () ;
			o = false ;
			S = sbx200d.ga.j () ;
			J = sbx200d.ga.j () ;
			B = 1 ;
			der = false ;
			I = sbx200d.ga.j () ;
		}
		public override void Cx ( sbx200d.gH source )
		{
			sbx200d.TNB self = this ;
			if ( source == null )
			{
				self.r () ;
				return ;
			}
			// A source of another type goes to ga.y before the base copy runs.
			if ( ! ( source is sbx200d.TNB ) )
				sbx200d.ga.y () ;
			base.Cx ( source ) ;
			i = ( source as sbx200d.TNB ).i ;
			p = ( source as sbx200d.TNB ).p ;
			// Only deq passes through DateTimeClone; every other field is assigned directly.
			deq = SBUtils.__Global.DateTimeClone ( ( source as sbx200d.TNB ).deq ) ;
			o = ( source as sbx200d.TNB ).o ;
			S = ( source as sbx200d.TNB ).S ;
			J = ( source as sbx200d.TNB ).J ;
			B = ( source as sbx200d.TNB ).B ;
			der = ( source as sbx200d.TNB ).der ;
			I = ( source as sbx200d.TNB ).I ;
		}
		public override sbx200d.gH SM ()
		{
			return new sbx200d.TNB () ;
		}
		public TNB ()
		{
			sbx200d.TNB self = this ;
			self.r () ;
		}
		public override void SU ()
		{
			base.SU () ;
		}
		public int E ()
		{
			return i ;
		}
		public int P ()
		{
			return p ;
		}
		public string b ()
		{
			return sbx200d.ga.w ( deq ) ;
		}
		public bool g ()
		{
			return o ;
		}
		public string Q ()
		{
			return S ;
		}
		public string s ()
		{
			return J ;
		}
		public int d ()
		{
			return B ;
		}
		public bool m ()
		{
			return der ;
		}
		public string X ()
		{
			return I ;
		}
		public int n ()
		{
			sbx200d.TNB self = this ;
			return self.E () ;
		}
		public int c ()
		{
			sbx200d.TNB self = this ;
			return self.P () ;
		}
		public int vU ()
		{
			sbx200d.TNB self = this ;
			return self.d () ;
		}
	}
}
