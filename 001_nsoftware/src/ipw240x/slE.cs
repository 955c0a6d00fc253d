/*
 * Pairs one parsed key bag's two attribute strings with its key object.
 */
namespace ipw240x
{
    internal sealed class slE
    {
        internal string X = "";
        internal string Q = "";
        internal sRw l = null;
        internal sRo y = null;

        public slE() { }
    }
}
