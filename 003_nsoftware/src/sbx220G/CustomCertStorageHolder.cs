/*
 * Holder pairing a crypto provider with an oVb, whose Xr override builds a new oVY from c and G.
 */
namespace sbx220G
{
    internal sealed class CustomCertStorageHolder : oVA
    {
        protected internal override oVV Xr() => new oVY(this.c, G);
		/// <summary>
		/// The as cast yields null rather than throwing when f is not an oVY.
		/// </summary>
		protected internal oVY GetStorage() => (f as oVY);
		[System.Runtime.CompilerServices.SpecialName]
		public oVY Storage()
		{
			return this.GetStorage();
		}

        public CustomCertStorageHolder(SBCryptoProv.TElCustomCryptoProvider provider, oVb info): base(provider, info)
        {

        }
    }

}
