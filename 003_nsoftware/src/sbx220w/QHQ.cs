/*
 * Specializes QHy so that Dw builds a Qax from G and y.
 */
namespace sbx220w
{
	internal sealed class QHQ : QHy
	{
		protected internal override Qam Dw()
		{
			return new Qax(G, y);
		}
		
		protected internal Qax H()
		{
			// Yields null when fty is not a Qax.
			return fty as Qax;
		}
		
		public Qax Context
		{
			get { return H(); }
		}
		
		public QHQ(SBCryptoProv.TElCustomCryptoProvider a, QaE d) : base(a, d)
		{
		}
		
	}
}
