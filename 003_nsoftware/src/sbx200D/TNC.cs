/*
 * A gj list whose factories Sv and Sx produce a new TNC list and a new TNB item.
 */
namespace sbx200d
{
	using System.Collections ;
	public class TNC : sbx200d.gj , System.Collections.IList
	{
		public override sbx200d.gj Sv ()
		{
			return new sbx200d.TNC () ;
		}
		public override sbx200d.gH Sx ()
		{
			return new sbx200d.TNB () ;
		}
		public TNC ()
		{
		}
		public override void SU ()
		{
			base.SU () ;
		}
	}
}
