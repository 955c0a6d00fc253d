/*
 * Wraps ipz60l output in a framed format. b() writes a fixed 2-byte header, every written chunk
 * also updates an ipz60t checksum, and a() appends the checksum bytes as a trailer.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;

    internal class ipz60aq : ipz60l
    {
        private ipz60t checksum;

        static ipz60aq()
        {
            byte[] buffer1 = new byte[2];
            buffer1[0] = 120;
            buffer1[1] = 0x9c;
            header = buffer1;
        }

        public ipz60aq(ipz60m output) : base(output)
        {
            this.checksum = new ipz60t();
        }

        public override void b(byte[] buffer, int offset, int count)
        {
            // The checksum covers the caller's bytes as they are written, before the base class
            // processes them.
            base.b(buffer, offset, count);
            this.checksum.a(buffer, offset, count);
        }

        protected internal override void b()
        {
            this.dw.a(header, 0, 2);
        }

        protected internal override void a()
        {
            byte[] buffer = this.checksum.b();
            this.dw.a(buffer, 0, buffer.Length);
        }

        private static byte[] header;
    }
}
