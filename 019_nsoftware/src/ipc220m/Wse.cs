/*
 * Passes incoming data to this.l only while the active flag is set, and on a complete chunk
 * beginning with "GET " hands the result to t.H with the connection id. Start goes through Stop
 * first. Stop clears the flag before anything else, so qT ignores data that arrives during
 * shutdown.
 */
using ipc220m.secur;
namespace ipc220m
{
    internal sealed class Wse : WVA
    {
        /// <summary>
        /// Start never sets the flag true, since it calls Stop, so SetActive(true) must follow
        /// before qT acts on data.
        /// </summary>
        public void SetActive(bool active)
        {
            this.V = active;
        }

        public bool IsActive()
        {
            return this.V;
        }

        public void Start(string localHost, int port)
        {
            Stop();
            this.lV();
            if (!Wyf.ve(localHost)) gE(localHost);
            v(true);
            gf(true);
            Rs(true);
        }

        public void Stop()
        {
            this.V = false;
			Rs(false);
            K(false, false);
			// Repeats t.lI() with wh(20) between calls until oa() returns true; gf(false) runs
			// only after that.
			while (!oa()) { t.lI(); wh(20); }
			gf(false);
        }

        protected internal override void qT(string connectionId, byte[] data, bool complete)
        {
            // Empty chunks, and any data while inactive, are dropped without touching l.
            if (this.V && data.Length > 0)
            {
                this.l.i(data);
                if (complete)
                {
                    if (this.l.io("GET "))
                    {
                        // Forwards only when the buffer holds more than five characters and a
                        // space follows the path; otherwise it clears the buffer and returns.
                        if (this.l.F() > 5 && this.l.W(" ", 5) >= 0)
                        {
                            this.l.F(4, this.l.iA(" "));
                            t.H(connectionId, this.l.Y());
                        }
                        else
                        {
                            this.l.S();
                            return;
                        }
                    }
                    // Runs after every complete chunk that reaches it, whether or not it began
                    // with "GET ".
                    this.l.S();
                }
            }
        }

        protected internal override bool lU()
        {
            return true;
        }

        protected internal override void qk(string connectionId, int code, bool[] accept)
        {
            // Sets accept[0] to true whatever code is, so every connection is accepted.
            accept[0] = true;
        }
    }
}
