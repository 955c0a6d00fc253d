/*
 * Holds the values of one connection event as a plain property bag. It stores a byte payload, a
 * connection ID, local and remote addresses and ports, a tag, an ID, a dSJ object, security
 * association fields and two ECN-related values. Every member is a direct get or set over one
 * private field, with no validation and no required call order. Several methods share a name with
 * an unrelated method of different arity, so b, m, t, u and V each read one field but write a
 * different one.
 */
using System;

#pragma warning disable      
namespace ipw240P {

/// <summary>
///  Encapsulates the data for an IPWORKS socket connection event
/// </summary>
internal sealed class dFI {
		/// <summary>
		/// Starts as the shared Md.bfx value, so l returns that same array until w is called.
		/// </summary>
		private System.Byte[] j = Md.bfx;
		/// <summary>
		/// Local port, the only numeric field; the remote port in mlz is kept as a string.
		/// </summary>
		private System.Int32 x = 0;
		/// <summary>
		/// Connection ID, read by c and written by V(string). Like every string field here it
		/// starts empty rather than null, so getters return null only after a setter is given null.
		/// </summary>
		private System.String Q = "";
		private System.String mlx = "";
		private System.String mly = "";
		private System.String I = "";
		private System.String mlz = "";
		private System.String mma = "";
		private System.String mmb = "";
		private System.String mmc = "";
		private System.String a = "";
		private System.String mmd = "";
		private System.String K = "";
		private System.String mme = "";
		private System.String mmf = "";
		private System.Boolean mmg = false;
		private System.String mmh = "";
		private System.String mmi = "";
		/// <summary>
		/// Each instance gets its own dSJ. m(dSJ) replaces it, and F hands back the live object, so
		/// changes made through the returned value show up in this event.
		/// </summary>
		private dSJ f = new dSJ();

		/// <summary>
		///  Creates a new <code>dFI</code> instance.
		/// </summary>
		internal dFI() {
		}

		/// <summary>
		/// Returns the tag; b() with no argument returns the remote host, not this tag.
		/// </summary>
		public System.String s() {
			return mmh;
		}
		
		public void b(System.String pTag) {
			mmh = pTag;
		}

		/// <summary>
		/// Returns the ID.
		/// </summary>
		/// <returns>Returns the ID</returns>
		public System.String R() {
			return mmi;
		}

		/// <summary>
		/// Sets the ID.
		/// </summary>
		public void J(System.String pID) {
			mmi = pID;
		}

		/// <summary>
		/// Returns the byte array contained in the
		/// current instance of <code>dFI</code>.
		/// </summary>
		/// <returns>Returns the byte array.</returns>
		public System.Byte[] l()
		{
			return j;
		}

		/// <summary>
		/// Set the byte array contained in the
		/// current instance of <code>dFI</code>.
		/// </summary>
		/// <param name="pData">The byte array our event is going to encapsulate.</param>
		public void w(System.Byte[] pData)
		{
			// Stores the value returned by dxa.c for pData rather than the argument itself, so l
			// yields that result.
			j = dxa.c(pData);
		}

		/// <summary>
		/// Returns the ConnID.
		/// </summary>
		/// <returns>Returns the ConnID</returns>
		public System.String c() {
			return this.Q;
		}

		/// <summary>
		/// Sets the ConnID.
		/// </summary>
		public void V(System.String pConnID) {
			this.Q = pConnID;
		}

		/// <summary>
		/// Returns the remote host.
		/// </summary>
		/// <returns>Returns a <code>String</code> representing the remote host's address.</returns>
		public System.String b() {
			// b() reads the remote host in mlx, while b(string) writes the tag in mmh.
			return mlx;
		}

		/// <summary>
		/// Sets the remote host.
		/// </summary>
		public void X(System.String pHost) {
			mlx = pHost;
		}

		public dSJ F() {
			return this.f;
		}

		public void m(dSJ hash) {
			this.f = hash;
		}


		/// <summary>
		/// Returns the connection's local (source) address.
		/// </summary>
		/// <returns>Returns a <code>String</code> representing the local host's address.</returns>
		public System.String m() {
			// m() reads the local address, whereas m(dSJ) replaces the dSJ field.
			return mly;
		}

		/// <summary>
		/// Sets the connection's local (source) address.
		/// </summary>
		public void k(System.String pAddr) {
			mly = pAddr;
		}

		/// <summary>
		/// Returns the connection's remote (destination) address.
		/// </summary>
		/// <returns>Returns a <code>String</code> representing the remote address.</returns>
		public System.String h() {
			return I;
		}

		/// <summary>
		/// Sets the connection's remote (destination) address.
		/// </summary>
		public void P(System.String pAddr) {
			I = pAddr;
		}

		/// <summary>
		/// Returns the remote port.
		/// </summary>
		/// <returns>Returns a <code>String</code> representing the remote port.</returns>
		public System.String n() {
			// Remote port as text; t() with no argument returns the proposal number instead.
			return mlz;
		}

		/// <summary>
		/// Sets the remote port.
		/// </summary>
		public void t(System.String pPort) {
			mlz = pPort;
		}

		/// <summary>
		/// Returns the local port.
		/// </summary>
		/// <returns>Returns a <code>int</code> representing the local port.</returns>
		public System.Int32 g() {
			return x;
		}

		/// <summary>
		/// Sets the local port.
		/// </summary>
		public void u(System.Int32 port) {
			// u(int) writes the local port, while u() with no argument returns the protocol field
			// a.
			x = port;
		}

		/// <summary>
		/// Returns the security parameter index of current Security Association
		/// </summary>
		public System.String o() {
			return this.mma;
		}


		/// <summary>
		/// Sets the security parameter index of current Security Association
		/// </summary>
		public void Y(System.String pSpi) {
			this.mma = pSpi;
		}

		/// <summary>
		/// Returns the encryption algorithm identifier for current Security Association
		/// </summary>
		public System.String e() {
			return this.mmb;
		}


		/// <summary>
		/// Sets the encryption algorithm identifier for current Security Association
		/// </summary>
		public void Cb(System.String pEncAlg) {
			this.mmb = pEncAlg;
		}


		/// <summary>
		/// Returns the authentication algorithm for current Security Association
		/// </summary>
		public System.String V() {
			// V() reads the authentication algorithm, but V(string) sets the connection ID.
			return this.mmc;
		}


		/// <summary>
		/// Sets the authentication algorithm for current Security Association
		/// </summary>
		public void CC(System.String pAuthAlg) {
			this.mmc = pAuthAlg;
		}

		/// <summary>
		/// Returns the protocol (AH/ESP) for current Security Association
		/// </summary>
		public System.String u() {
			return this.a;
		}


		/// <summary>
		/// Sets the protocol (AH/ESP) for current Security Association
		/// </summary>
		public void CJ(System.String pProtocol) {
			this.a = pProtocol;
		}

		/// <summary>
		/// Returns the proposal number. Proposal is a collection of Security Associations
		/// </summary>
		public System.String t() {
			return mmd;
		}

		/// <summary>
		/// Sets the proposal number. Proposal is a collection of Security Associations
		/// </summary>
		public void Cw(System.String pProposal) {
			mmd = pProposal;
		}

		/// <summary>
		/// Returns the transform number of current Security Association
		/// </summary>
		public System.String z() {
			return K;
		}

		/// <summary>
		/// Sets the transform number of current Security Association
		/// </summary>
		public void CV(System.String pTransform) {
			K = pTransform;
		}

		/// <summary>
		/// Returns state of integrity check
		/// </summary>
		public System.String sQ() {
			return this.mmf;
		}


		/// <summary>
		/// Sets state of integrity check
		/// </summary>
		public void CX(System.String pEcnState) {
			this.mmf = pEcnState;
		}

		/// <summary>
		/// Returns the dynamic routing protocol
		/// </summary>
		public System.String ss() {
			return this.mme;
		}


		/// <summary>
		/// Sets the dynamic routing protocol
		/// </summary>
		public void Cm(System.String pDRProto) {
			this.mme = pDRProto;
		}

		/// <summary>
		/// True if ECN is in use
		/// </summary>
		public System.Boolean sR() {
			// Starts false, so a new event reports no ECN until Ca(true) is called.
			return mmg;
		}

		/// <summary>
		/// True if ECN is in use
		/// </summary>
		public void Ca(System.Boolean pEcn) {
			mmg = pEcn;
		}
	} // end class dFI
} // end package ipw240P
