/*
 * Exposes the inherited stream's length and the base c() result.
 */
namespace nsoftware.core.j2cs
{
    internal class ipn80e : ipn80l
    {
        public long a()
        {
            return fp.Length;
        }

        public byte[] b()
        {
            return c();
        }

        public ipn80e()
        {
        }

    }

}
