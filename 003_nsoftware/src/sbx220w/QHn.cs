/*
 * Specializes QHy so that Dw builds a QaD from G and y.
 */
namespace sbx220w
{
	internal sealed class QHn : QHy
	{
		protected internal override Qam Dw()
		{
			return new QaD(G, y);
		}
		
		protected internal QaD O()
		{
			// Yields null when fty is not a QaD.
			return fty as QaD;
		}
		
		public QaD Context
		{
			get { return O(); }
		}
		
		public QHn(SBCryptoProv.TElCustomCryptoProvider a, QaE d) : base(a, d)
		{
		}
		
	}
}
