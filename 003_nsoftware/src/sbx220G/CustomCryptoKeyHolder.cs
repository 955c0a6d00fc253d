/*
 * Holder pairing a crypto provider with an oVb, whose Xr override builds a new oVT from c and G.
 */
namespace sbx220G
{
	internal sealed class CustomCryptoKeyHolder : oVA
	{
		protected internal override oVV Xr()
		{
			return new oVT(this.c, G);
		}

		/// <summary>
		/// Returns null rather than throwing when f holds anything other than an oVT.
		/// </summary>
		protected internal oVT GetKey() => (f as oVT);
		[System.Runtime.CompilerServices.SpecialName]
		public oVT Key()
		{
			return this.GetKey();
		}

		public CustomCryptoKeyHolder(SBCryptoProv.TElCustomCryptoProvider provider, oVb info): base(provider, info)
        {

        }
	}
}
