namespace lorrezo
{
    internal sealed class olu : oxT
    {
        public void a(bool enabled) { kzp = enabled; }
        public bool e() { return kzp; }

        public void V(string localHost, int localPort)
        {
            // Stopping first lets V be called again while already listening.
            F();
            bC();
            if (!oeu.az(localHost)) bG(localHost);
            base.a(true);
            bi(true);
            ec(true);
        }

        public void F()
        {
            kzp = false;
            ec(false);

            this.m(false, false);

            // Stopping blocks here, checking eJ every 20 ms until it returns true; kzp is cleared
            // first, so no request path is passed on while this wait runs.
            while (!this.eJ())
            {
                M.bS();
                uE(20);
            }

            bi(false);
        }

        protected internal override void iG(string connectionId, byte[] text, bool endOfLine)
        {
            if (kzp && text.Length != 0)
            {
                R.e(text);

                // Only a complete line is examined; earlier pieces return before the reset below.
                if (!endOfLine) return;

                if (R.m("GET "))
                {
                    if (R.a() > 5 && !(R.il(" ", 5) < 0))
                    {
                        R.iC(4, R.ss(" "));
                        M.h(connectionId, R.F());
                    }
                    else
                    {
                        R.s();
                        return;
                    }
                }

                R.s();
            }
        }

        protected internal override bool Yd() { return true; }

        protected internal override void iq(string connectionId, int remotePort, bool[] accept)
        {
            accept[0] = true;
        }
    }
}
