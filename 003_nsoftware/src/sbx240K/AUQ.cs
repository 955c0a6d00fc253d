/*
 * Specializes AUA: XC creates an AEz from the inherited t and C, and u and y return the inherited
 * fze as an AEz.
 */
using SBCryptoProv;
namespace sbx240k
{
    internal sealed class AUQ : AUA
    {
        protected internal override AEM XC()
        {
            return new AEz(t, C);
        }

        protected internal AEz u()
        {
            // Yields null, rather than throwing, when fze is not an AEz.
            return fze as AEz;
        }

        public AEz y() { return u(); }

        public AUQ(
            TElCustomCryptoProvider provider,
            AEo source
        ) : base(provider, source) { }
    }
}
