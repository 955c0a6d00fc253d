/*
 * Holds nine strings, an active flag that starts true and an event type limited to 0 through 4. LR
 * turns the comma-separated text stored by P into two parallel lists, with names in uzp and values
 * in e. Both lists are rebuilt from scratch on every call.
 */
using System;
using ipworks;

namespace ipw240P {
    internal sealed class MQN {
	private String text1 = "";
	private String text2 = "";
	private String text3 = "";
	private String text4 = "";
	private String text5 = "";
	private String text6 = "";

	private String pairs = "";
	private String text7 = "";
	private String text8 = "";

	public eaa uzp;
	public eaa e;

	private int eventType = 0;
	private bool active = true;

	public MQN() {
	    this.eventType = 0;
	    this.active = true;
	}

	public void b(bool b) { this.active = b; }

	public void J(String s) { this.text1 = s; }

	public void w(String s) { this.text2 = s; }

	public void V(String s) { this.text3 = s; }

	public void X(String s) { this.text4 = s; }

	public void m(String s) { this.text5 = s; }

	public void k(String s) { this.text6 = s; }

	public void P(String s) { this.pairs = s; }

	public void t(String s) { this.text7 = s; }

	public void u(String s) { this.text8 = s; }

        /// <summary>
        /// A value outside 0..4 throws euS with code 222 and leaves the stored type unchanged.
        /// </summary>
        public void Y(int v) {
	    if (v < 0 || v > 4)
		throw new euS(222, "Invalid EventType enumeration.");

	    this.eventType = v;
        }

        public bool R() { return this.active; }

        public String m() { return this.text1; }

        public String V() { return this.text2; }

        public String s() { return this.text3; }

        public String i() { return this.text4; }

        public String n() { return this.text5; }

        public String c() { return this.text6; }

        public String o() { return this.pairs; }

        public String q() { return this.text7; }

        public String t() { return this.text8; }

        public int z() { return this.eventType; }

	/// <summary>
	/// Each piece is cut at its first '=', so "a=1,b" yields names a and b with values 1 and empty.
	/// Both sides are trimmed, and index i in uzp always matches index i in e.
	/// </summary>
	public void LR() {
	    this.uzp = new eaa();
	    this.e = new eaa();

	    eaH st = new eaH(pairs, ",", false);
	    while (st.h()) {
		String pair = st.i();
		int idx = pair.IndexOf("=", StringComparison.Ordinal);
		if (idx == -1) {
		    this.uzp.Add(pair.Trim());
		    this.e.Add("");
		} else {
		    this.uzp.Add(euT.Sy(pair, 0, idx).Trim());
		    this.e.Add(euT.JC(pair, idx + 1).Trim());
		}
	    }
	}

	public Object LL() {
	    return MemberwiseClone();
	}
    }
}
