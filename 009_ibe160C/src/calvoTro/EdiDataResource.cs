/*
 * Passes data and a standard to the Xuk base with the fixed name "edi.dat"; the default passes
 * empty data and "X12".
 */
namespace calvoTro
{
	internal sealed class EdiDataResource: Xuk
	{
		public EdiDataResource(): base("", "X12", "edi.dat")
		{
		}

		public EdiDataResource(byte[] data, string standard): base(data, standard, "edi.dat")
		{
		}

		public EdiDataResource(string data, string standard): base(data, standard, "edi.dat")
		{
		}
	}
}
