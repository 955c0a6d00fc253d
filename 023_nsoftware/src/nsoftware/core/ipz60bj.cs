/*
 * A buffered byte sink that sends data to an optional output stream and an optional listener,
 * either of which may be null. Single bytes collect in hr, with hs as the count. Block writes
 * flush any pending bytes first and then forward the block itself. c() flushes and calls
 * output.f(). b() flushes and closes the output only when closeOutput was enabled through a(bool).
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;

    internal class ipz60bj : ipz60bl
    {
        /// <summary>
        /// A 1000-byte buffer for single-byte writes, and hs is the number of bytes pending in it.
        /// </summary>
        internal byte[] hr = new byte[0x3e8];
        internal int hs = 0;
        private ipz60m output;
        private ipz60ac listener;
        private bool closeOutput = false;

        public ipz60bj(ipz60m output, ipz60ac listener)
        {
            this.output = output;
            this.listener = listener;
        }

        public void a(byte[] buffer, int offset, int count)
        {
            // Pending single bytes are sent before the block, so output keeps the order of the
            // calls.
            if (this.hs != 0)
            {
                if (this.output != null)
                {
                    this.output.b(this.hr, 0, this.hs);
                }
                if (this.listener != null)
                {
                    this.listener.a(this.hr, 0, this.hs);
                }
                this.hs = 0;
            }
            // A zero count makes this a pure flush, which is how c() and b() use it.
            if (count != 0)
            {
                if (this.output != null)
                {
                    this.output.b(buffer, offset, count);
                }
                if (this.listener != null)
                {
                    this.listener.a(buffer, offset, count);
                }
            }
        }

        public void a(int value)
        {
            // A full buffer is flushed before storing. The 1001st byte sends 1000 bytes and is
            // then stored at index 0.
            if (this.hs == this.hr.Length)
            {
                if (this.output != null)
                {
                    this.output.b(this.hr, 0, this.hr.Length);
                }
                if (this.listener != null)
                {
                    this.listener.a(this.hr, 0, this.hr.Length);
                }
                this.hs = 0;
            }
            byte[] buffer = this.hr;
            int index = this.hs++;
            buffer[index] = (byte) value;
        }

        public void b(ipz60c value)
        {
        }

        public void c()
        {
            this.a(null, 0, 0);
            if (this.output != null)
            {
                this.output.f();
            }
        }

        void ipz60bl.a()
        {
            this.c();
        }

        public void b()
        {
            this.a(null, 0, 0);
            // closeOutput defaults to false, so b() leaves the output open unless a(true) was
            // called.
            if ((this.output != null) && this.closeOutput)
            {
                this.output.d();
            }
        }

        void ipz60bl.a(ipz60c value)
        {
            this.b(value);
        }

        public bool a(ipz60c value)
        {
            return false;
        }

        public void d()
        {
        }

        void ipz60bl.c()
        {
            this.d();
        }

        public bool a()
        {
            return true;
        }

        public void a(bool value)
        {
            this.closeOutput = value;
        }
    }
}
