/*
 * Holds an algorithm value and a digest value, both set only by the constructor.
 */
namespace sbx240J
{
    internal sealed class EvpDigestInfo
    {
        protected dko algorithm;
        protected dkV digest;

        public EvpDigestInfo(dko algorithmValue, dkV digestValue)
        {
            this.algorithm = algorithmValue;
            this.digest = digestValue;
        }
    }
}
