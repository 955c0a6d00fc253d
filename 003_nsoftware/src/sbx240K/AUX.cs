/*
 * Specializes AUA: XC creates an AUp from the inherited t and C, and u and y return the inherited
 * fze as an AUp.
 */
using SBCryptoProv;
namespace sbx240k
{
    internal sealed class AUX : AUA
    {
        protected internal override AEM XC()
        {
            return new AUp(t, C);
        }

        protected internal AUp u()
        {
            // Yields null, rather than throwing, when fze is not an AUp.
            return fze as AUp;
        }

        public AUp y() { return u(); }

        public AUX(
            TElCustomCryptoProvider provider,
            AEo source
        ) : base(provider, source) { }
    }
}
