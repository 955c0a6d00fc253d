/*
 * Splits an address string into local name M, host N and resource y, then rebuilds the bare form U
 * and the full form j from those parts. V clears every field through b before parsing. The
 * constructors only call V, passing the default host and resource used when a separator is absent.
 * Equality compares only U.
 */
namespace ipw240P {
using System;

/// <summary>
///  Parses and holds an address of the form "localname@hostname/resource".
/// </summary>
internal sealed class dFk {
	/// <summary>
	/// The bare address: "localname@hostname" (without the resource). 
	/// </summary>
	internal System.String U = "";

	/// <summary>
	/// This full address: "localname@hostname/resource" if resource is defined, otherwise "localname@hostname"). 
	/// </summary>
	internal System.String j = "";

	/// <summary>
	/// The local name for this address. 
	/// </summary>
	internal System.String M = "";

	/// <summary>
	/// The host part of this address. 
	/// </summary>
	internal System.String N = "";

	/// <summary>
	/// The resource identifier for this address.
	/// </summary>
	internal System.String y = "";

	/**
	 *  Creates an instance of <code>dFk</code> and parses
	 *  the address provided
	 *  @param address the address to parse 
	 */
	internal dFk(System.String pAddress) {
		// pAddress must not be null, because V calls IndexOf on it.
		V(pAddress, "", "");
	}

	/**
	 *  Creates an instance of <code>dFk</code> and parses
	 *  the address provided, with default hostname
	 *  @param address the address to parse
	 *  @param defaultHost the default hostname
	 */
	internal dFk(System.String pAddress, String pDefaultHost) {
		V(pAddress, pDefaultHost, "");
	}

	/**
	 *  Creates an instance of <code>dFk</code> and parses
	 *  the address provided, with default hostname and
	 *  resource
	 *  @param address the address to parse
	 *  @param defaultHost the default hostname
	 *  @param defaultResource the default resource
	 */
	internal dFk(System.String pAddress, System.String pDefaultHost, System.String pDefaultResource) {
		V(pAddress, pDefaultHost, pDefaultResource);
	}

	/**
	 *  Initializes all of the instance variables
	 */
	public void b() {
		String lstrEmpty;
		this.y = lstrEmpty = "";
		this.N = lstrEmpty = lstrEmpty;
		this.M = lstrEmpty = lstrEmpty;
		this.j = lstrEmpty = lstrEmpty;
		this.U = lstrEmpty;
	}

	/**
	 *  Initializes all of the instance variables as a
	 *  result of parsing the address provided
	 *  note that if the string doesn't contain the delimiters
	 *  the defaults are used
	 *  @param address the address to parse
	 *  @param defaultHost the default hostname
	 *  @param defaultResource the default resource
	 */
	public void V(System.String pAddress, System.String pDefaultHost, System.String pDefaultResource) {
		b();

		// The first slash splits off the resource, so any later slash stays in y. With no slash,
		// the whole text is the name part and pDefaultResource applies.
		int lii = pAddress.IndexOf("/", StringComparison.Ordinal);
		if (lii >= 0) {
			// resource found
			this.y = dxa.sa(pAddress, lii + 1);
			this.M = dxa.t(pAddress, 0, lii);
		} else {
			this.y = pDefaultResource;
			M = pAddress;
		}
		// we now have resource and the orig address (M)
		lii = M.IndexOf("@", StringComparison.Ordinal);
		if (lii >= 0) {
			this.N = dxa.sa(M, lii + 1);
			this.M = dxa.t(M, 0, lii);
		} else {
			this.N = pDefaultHost;
		}
		// update the address to reflect the host and resource info
		if (M.Length == 0) {
			U = this.N;
		} else if (this.N.Length == 0) {
			U = M;
		} else {
			U = M + "@" + this.N;
		}
		if (this.y.Length == 0) {
			j = U;
		} else {
			j = U + "/" + this.y;
		}
	}

	/// <summary>
	/// Matches another dFk or a plain string against the bare form U, so two addresses that differ
	/// only in resource compare equal.
	/// </summary>
	public override Boolean Equals(System.Object obj) {
		if (obj is dFk) {
			return dxa.sF(U, ((dFk)(obj)).U);
		} else if (obj is System.String) {
			return dxa.sF(U, ((System.String)(obj)));
		} else {
			return false;
		}
	}

	public override Int32 GetHashCode() {
		return base.GetHashCode();
	}

}
}
