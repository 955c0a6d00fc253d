/*
 * Holds one presence entry: a dFk address in mlt, plus show, status, note and priority values and
 * an optional dFP client. Setting the show value through g also passes the whole object to the
 * client's Qx when a client is attached, while X only stores the status. Clone makes a memberwise
 * copy, so the copy shares the same mlt address object and client.
 */
namespace ipw240P {
using System;
using System.Threading.Tasks;

#pragma warning disable      

/// <summary>
/// Used to update entity presence and availability info. 
/// </summary>
/// <remarks>
/// The <code>dFx</code> class is used to update the status of a particular 
/// address. It contains an instance of a <code>dFk</code>, as well
/// as the other relevant information (e.g. note, priority, show, and status).
/// </remarks>
internal sealed class dFx : dxN {

	/// <summary>
	/// The address information for the presence event. 
	/// </summary>
	internal dFk mlt = null;
	internal String u = "";
	internal String mlu = "";
	internal Int32 mlv = 0;

	/// <summary>
	/// The "show" type for the presence event.
	/// </summary>
	internal String M = "";

	internal String i = "";

	internal Int32 f = 0;

	internal String p = "Available.";
	internal dFP J = null;

	/**
	 *  Instantiates a <code>dFx</code> object.
	 */
	public dFx(dFP pClient) {
		this.M = "";
		this.mlt = null;
		this.mlu = "";
		this.u = "";
		this.mlv = 0;
		this.J = pClient;
	}

	public dFx() : this(null) {
	}

	/**
	 *  Returns whether or not the address of this object
	 *  is equal to the one given.
	 *  @param obj the address to test.
	 */
	public override Boolean Equals(System.Object obj) {
		if (obj is dFx) {
			// Equality delegates to mlt, so it compares bare addresses and needs mlt to be
			// non-null.
			return mlt.Equals(((dFx)(obj)).mlt);
		} else if (obj is dFk) {
			return mlt.Equals(obj);
		} else {
			return false;
		}
	}

	/**
	 *  Returns hash code for this <code>dFx</code> object.
	 */
	public override Int32 GetHashCode() {
		return base.GetHashCode();
	}

	/**
	 *  Returns the availability notice for this address.
	 */
	public String b() {
		return this.M;
	}

	/**
	 *  Returns the full address of this object's
	 *  address component.
	 */
	public String X() {
		return mlt.j;
	}

	/**
	 *  Returns the status of this address.
	 */
	public String h() {
		return this.mlu;
	}

	/**
	 *  Returns the note for this address.
	 */
	public String m() {
		return u;
	}

	/**
	 *  Returns the priority for this address.
	 */
	public Int32 R() {
		return mlv;
	}

	/**
	 *  Sets the availability of this user
	 */
	public async Task g(String pShowValue) {
		this.M = pShowValue;

		// With no client, as after the parameterless constructor, the show value is only stored.
		if (this.J != null) {
			await this.J.Qx(this);
		}
	}

	/**
	 *  Sets the status of this user
	 */
	public void X(String pStatusValue) {
		this.mlu = pStatusValue;
	}


	/**
	 *  Clones this object.
	 */
	public override Object Clone() {
		return this.MemberwiseClone();
	}
}
}
