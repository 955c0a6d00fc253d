/*
 * A stream adapter that picks its engine from the source type. An ipz60aq gets an ipz60r and an
 * ipz60ay gets an ipz60bo, and any other type throws ArgumentException. Every write and control
 * call then forwards to ho. The base receives null, so the adapter holds no stream of its own.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.Runtime.CompilerServices;

    internal class ipz60au : ipz60m, ipz60ab
    {
        protected internal ipz60e ho;

        public ipz60au(ipz60m source) : base(null)
        {
            if (source is ipz60aq)
            {
                this.ho = new ipz60r((ipz60aq) source);
            }
            else
            {
                if (!(source is ipz60ay))
                {
                    throw new ArgumentException();
                }
                this.ho = new ipz60bo((ipz60ay) source);
            }
        }

        public void a(int value)
        {
            this.ho.b(value);
        }

        /// <summary>
        /// Casts ho to ipz60bp, and throws InvalidCastException when the chosen engine is not one.
        /// </summary>
        public void a(bool value)
        {
            ((ipz60bp) this.ho).e.a(value);
        }

        public void a(ipz60x value)
        {
            this.ho.b(value);
        }

        public void b()
        {
            this.ho.e();
        }

        void ipz60ab.a()
        {
            this.b();
        }

        public override void b(byte[] buffer, int offset, int count)
        {
            this.ho.a(buffer, offset, count);
        }

        public override void b(int value)
        {
            // Only the low 8 bits are kept, so 0x1FF writes 0xFF.
            byte[] single = new byte[] { (byte) value };
            this.b(single, 0, 1);
        }

        public void Finish()
        {
            this.ho.c();
        }

        public override void d()
        {
            this.ho.b();
        }

        public void b(byte[] data)
        {
            this.ho.a(data);
        }

        void ipz60ab.a(byte[] data)
        {
            this.b(data);
        }

        public void a(ipz60c value)
        {
            this.ho.b(value);
        }
    }
}
