/*
 * Specializes QHy so that Dw builds a Qaz from G and y.
 */
namespace sbx220w
{
	internal sealed class QHO : QHy
	{
		protected internal override Qam Dw()
		{
			return new Qaz(G, y);
		}
		
		protected internal Qaz De()
		{
			// Yields null when fty is not a Qaz.
			return fty as Qaz;
		}
		
		public Qaz Context
		{
			get { return De(); }
		}
		
		public QHO(SBCryptoProv.TElCustomCryptoProvider a, QaE d) : base(a, d)
		{
		}
		
	}
}
