using System;
using ipworks;

namespace ipw240P {
    /// <summary>
    /// Two parallel lists in which entry i of keys goes with entry i of values; index picks the
    /// entry that m() and h() return.
    /// </summary>
    internal sealed class MQr {
	private euo keys = new euo();
	private euo values = new euo();

	private int index = 0;

	public MQr() {
	}

	/** Set a key/value pair.  */
	public void b(String k, String v) {
	    keys.k(k);
	    values.k(v);
	}

	/** Retrieve the value for a key.  */
	public String V(String k) {
	    // The first matching key wins, and a missing key returns "" rather than null, so an absent
	    // key and an empty value look the same.
	    for (int i = 0; i < keys.s(); i++) {
		if (euT.JJ(k, keys.V(i)))
		    return values.V(i);
	    }
	    return "";
	}

	/** Set the value for a key.  */
	public void J(String k, String v) {
	    for (int i = 0; i < keys.s(); i++) {
		if (euT.JJ(k, keys.V(i))) {
		    values.g(i, v);
		    return;
		}
	    }

	    this.b(k, v);
	}

	/** Return the displayname */
	public String s() {
	    return this.V("displayname");
	}

	/** Set the displayname */
	public void X(String v) {
	    this.J("displayname", v);
	}

	/** Return the href */
	public String R() {
	    return this.V("href");
	}

	/** Set the href */
	public void k(String v) {
	    this.J("href", v);
	}

	/** Return the getctag */
	public String l() {
	    return this.V("getctag");
	}

	/** Set the getctag */
	public void q(String v) {
	    this.J("getctag", v);
	}

	/** Return the addressbook-description */
	public String c() {
	    return this.V("addressbook-description");
	}

	/** Set the addressbook-description */
	public void P(String v) {
	    this.J("addressbook-description", v);
	}

	/** Return the number of values */
	public int b() {
	    return keys.s();
	}

	public int F() {
	    return index;
	}

	public void n(int v) {
	    index = v;
	}

	/// <summary>
	/// index is not checked against the list size, so callers must keep it in the range 0 to b()-1.
	/// </summary>
	public String m() {
	    return keys.V(index);
	}

	public String h() {
	    return values.V(index);
	}

	public Object n() {
	    return MemberwiseClone();
	}

    }

}
