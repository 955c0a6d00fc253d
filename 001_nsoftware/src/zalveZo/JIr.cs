/*
 * Fetches the current time from a network time server and exposes it as UTC and local time
 * strings. K and M both go through l into DoAction. DoAction marks the control busy, sends either
 * a 48-byte NTP request or a text request, and waits on lock v until qC parses a reply into
 * timeUtc. M also asks qC to set the system clock. Protocol, port, host and the fraction flag are
 * plain settings that Reset restores.
 */
using zalveZo;

namespace zalveZo
{
    using System;

    /// <summary>
    /// The core Time control is used to retrieve the time.
    /// </summary>
    internal sealed class JIr : KCQ
    {

        #region Private Members

        /// <summary>
        /// Value of x that selects UDP/NTP. x = 0 selects the other protocol, which uses port 37
        /// and a reply holding 4 bytes of seconds.
        /// </summary>
        private const int PROTOCOL_UDP = 1;

        protected internal int x = 1;
        /// <summary>
        /// 0 when idle, otherwise the mode passed to DoAction (1 = query, 2 = query and set the
        /// clock). R and qC read it.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Empty until a reply is parsed. DoAction's wait loop treats an empty value as "no answer
        /// yet".
        /// </summary>
        private string timeUtc = "";
        private string timeLocal = "";
        private int port = 123;
        private string host = "pool.ntp.org";
        private bool returnFraction = false;
        private Jub owner = null;
        #endregion

        /// <summary>
        /// Creates an instance of the control.
        /// </summary>
        public JIr(object sender, object container) : base(sender, container)
        {
            if (sender is Jub)
            {
                owner = (Jub)sender;
            }
            Reset();
		}

        public override void xP()
        {
            Reset();
        }

        private void Reset()
        {
            LI(60);
            x = 1;
            currentAction = 0;
            timeUtc = "";
            timeLocal = "";
            port = 123;
            host = "pool.ntp.org";
            returnFraction = false;            
        }

        #region Public Methods

        /// <summary>
        /// Mode 2 works like K, but qC also tries to set the system clock to the received time.
        /// </summary>
        public void M()
        {
            this.l(2); 
        }

        /// <summary>
        /// Perform a Time request.
        /// </summary>
        public void K()
        {
            this.l(1); 
        }        

        protected internal override string Lm(KQX config)
        {
			// For the config item ReturnSecondsFraction, a true Cq() reads back the flag and a
			// false one stores the bool from Cd(). Other items go to the base.
			if (config.s("ReturnSecondsFraction")) 
			{
                if (config.Cq()) return returnFraction.ToString() ?? "";
                returnFraction = (bool) config.Cd();
				return "";
			} 
			return base.Lm(config);
        }
        internal override void Ub()
        {
            timeUtc = timeLocal = "";
            base.Ub();
        }

        internal override void xE()
        {
            lock (v)
            {
                base.xE();
                timeUtc = timeLocal = "";
                KQd.s(v);
            }
        }
        public bool R()
        {
            return currentAction == 0;
        }

        /// <summary>
        /// Mode 0 cancels through xE instead of sending a request.
        /// </summary>
        public void l(int mode)
        {
            DoAction(mode);
        }

        private void DoAction(int mode)
        {
            if (mode == 0)
            {
                xE();
                return;
            }

            lock (v)
            {
                // The check and the set both happen under v, so of two concurrent calls the second
                // throws error 1000.
                if (currentAction != 0)
                {
                    throw new KQQ(1000,"Control is busy performing current action.");
                }
                Ub();
                currentAction = mode;
            }

            KQS request = new KQS();
            
            try
            {
                JC(port);

                GY(host);
                Cv();
                if (this.x == PROTOCOL_UDP)
                {
                    // NTP client request: 48 bytes, the first byte 0x1b and the rest zero.
                    request.w(0x1b);
                    for (int i = 1; i < 48; i++) request.w(0);
                }
                else
                {
                    request.M(KQJ.ei("time?"));
                }
                CL(true);
                u(request.X());
                // Waits under v and calls xI on each pass until qC fills timeUtc. xE also empties
                // it, so the loop ends only when a reply has been parsed or xI throws.
                lock (v)
                {
                    while (timeUtc.Length == 0) xI();
                }
            }
            finally
            {
                // Runs on success, failure or timeout, so the control is never left busy.
                currentAction = 0;
                CL(false);
            }
        }

        public string o()
        {
            return timeLocal;
        }
        public string D()
        {
            return timeUtc;
        }
        public int e()
        {
            return port;
        }
        public void y(int remotePort)
        {
            port = remotePort;
        }
        public string a()
        {
            return host;
        }
        public void p(string remoteHost)
        {
            host = remoteHost;
        }
        public int H()
        {
            return x;
        }
        public void n(int protocol)
        {
            // Only 0 and 1 are valid. Choosing a protocol also overwrites the port (123 for UDP,
            // 37 otherwise), so a custom port must be set afterwards.
            if (protocol < 0 || protocol > 1)
            {
                throw new KQQ(202,"Invalid Protocol.");
            }
            x = protocol;
            if (protocol == PROTOCOL_UDP)
            {
                y(123);
            }
            else
            {
                y(37);
            }
        }
        #endregion

        #region Event Delegation Methods

        public override void tI(int errorCode, string description)
        {
            if (owner != null) owner.FireError(errorCode, description);
        }

        public override void qC(byte[] response, string remoteHost, int remotePort)
        {
            // Errors from CL(false) are ignored so that parsing still goes ahead.
            try { CL(false); } catch (KQQ) {}

            int secondsOffset = 0;
            int fractionOffset = -1;

            // NTP replies carry the transmit timestamp seconds at byte 40 and its fraction at byte
            // 44. The other protocol's reply holds only seconds, at byte 0.
            if (x == PROTOCOL_UDP)
            {
                secondsOffset = 40;
                fractionOffset = 44;
            }

            // The mask keeps the 32-bit field unsigned, so second counts above 2^31 stay positive.
            long seconds = KQJ.n(response, secondsOffset, 4) & 0xFFFFFFFFL;
            long fraction = 0;

            if (fractionOffset > 0 && response.Length >= fractionOffset + 4)
            {
                fraction = KQJ.n(response, fractionOffset, 4) & 0xFFFFFFFFL;

                // Scales the 32-bit fraction to four rounded digits. For example, 0x80000000 gives
                // a ratio of 0.5, and (0.5 + 0.00005) * 10000 = 5000.5, which truncates to 5000
                // and prints as ".5000".
                double ratio = (double)fraction / 4294967296.0;
                fraction = (long)((ratio + 0.00005) * 10000);
            }

            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US", false);
            // Both protocols count seconds from 1900-01-01 00:00:00.
            DateTime time = new DateTime(1900, 1, 1, 0, 0, 0, 0, culture.Calendar);
            time = time.AddMilliseconds(seconds * 1000);

            DateTime local = time.ToLocalTime();

            try
            {
                // The clock is set only in mode 2 and only when KKz.M() is true. A failure is
                // reported through hI as error 700, and the time strings are still filled in.
                if (currentAction == 2)
                {
                    if (KKz.M())
                    {
                        KQI.V(local);
                    }
                }
            }
            catch (Exception ex)
            {
                string es = "Could not set system time: " + KQQ.Q(ex);
                this.hI(new KQQ(700, es));
            }

            // A non-empty timeUtc is what ends DoAction's wait loop. The fraction suffix is added
            // only when ReturnSecondsFraction is on.
            this.timeUtc = time.ToString("MM/dd/yyyy HH:mm:ss");
            if (returnFraction) this.timeUtc += "." + fraction.ToString("d4");
            this.timeLocal = local.ToString("MM/dd/yyyy HH:mm:ss");
        }
        #endregion
    }
}
