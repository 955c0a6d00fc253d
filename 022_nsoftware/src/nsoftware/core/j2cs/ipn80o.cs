/*
 * Stream-backed reader over a MemoryStream built on a whole buffer or on count bytes starting at
 * offset.
 */
namespace nsoftware.core.j2cs
{
    internal class ipn80o : ipn80l
    {
        internal ipn80o(byte[] buffer) : base(new System.IO.MemoryStream(buffer))
        {
        }

        internal ipn80o(byte[] buffer, int offset, int count) : base(
                    new System.IO.MemoryStream(buffer, offset, count))
        {
        }

    }

}
