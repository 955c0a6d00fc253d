/*
 * Specializes AUA: XC creates an AEf from the inherited t and C, and H and P return the inherited
 * fze as an AEf.
 */
using SBCryptoProv;
namespace sbx240k
{
    internal sealed class AUB : AUA
    {
        protected internal override AEM XC()
        {
            return new AEf(t, C);
        }

        protected internal AEf H()
        {
            // Yields null, rather than throwing, when fze is not an AEf.
            return fze as AEf;
        }

        public AEf P() { return H(); }

        public AUB(
            TElCustomCryptoProvider provider,
            AEo source
        ) : base(provider, source) { }
    }
}
