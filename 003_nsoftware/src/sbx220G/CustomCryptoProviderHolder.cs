/*
 * Holder pairing a crypto provider with an oVb, whose Xr override builds a new oVU from c and G.
 */
namespace sbx220G
{
	internal sealed class CustomCryptoProviderHolder : oVA
	{
		protected internal override oVV Xr()
		{
			return new oVU(this.c, G);
		}

		/// <summary>
		/// Because as does not throw, this returns null when f is not an oVU.
		/// </summary>
		protected internal oVU GetProvider() => (f as oVU);
		[System.Runtime.CompilerServices.SpecialName]
		public oVU Provider()
		{
			return this.GetProvider();
		}

		public CustomCryptoProviderHolder(SBCryptoProv.TElCustomCryptoProvider provider, oVb info)
		: base(provider, info)
        {

        }
	}
}
