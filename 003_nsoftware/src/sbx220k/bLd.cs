/*
 * Adapts a shared verification base class for XAdES by attaching an XAdES processor when the base
 * prepares an XML verifier, and relays the base's certificate-chain, TLS and timestamp hooks as
 * events to the owner. The owner is kept only when it is a bLe, and every relay checks it for
 * null.
 */
using System;
using System.Drawing.Design;
using System.Resources;

using System.ComponentModel.Design;
using iD;
using iJ;
using iE;
using aC;
using jV;
using jW;


#pragma warning restore

namespace sbx220k {
#pragma warning disable
	[II("XAdESVerifier", 1797, "")]
	public class bLd : bYe {

	#region Design-Time Support

		/// <summary>
		/// Design-time factory that reports bLd as its type and builds instances from an owner and
		/// parent, with DS returning the shared instance J.
		/// </summary>
		public class KE : bYe.nS {
			internal static readonly KE J = new KE();
			public override System.Type Dv() { return typeof(bLd); }
			public override object i(object owner, object parent) { return new bLd(owner, parent); }
		}
		public override CJ DS() {
			return KE.J;
		}
	#endregion

		protected override void Dm(object owner) {
			// Any other owner type leaves A untouched, so the relays below do nothing while A is
			// null.
			if (owner is bLe) A = (owner as bLe);
		}

		protected override void Di(SBXMLSig.TElXMLVerifier verifier) {
			bLd self = this;
			// Base preparation runs first, and the XAdES processor, created with a null argument,
			// is then handed to h and d.
			base.Di(verifier);
			verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier(null);
			self.h(verifier.XAdESProcessor);
			self.d(0, "XAdESVerifier.AfterPrepareVerifier.XAdESVerifier", verifier.XAdESProcessor);
		}

		protected override void P(int level, byte[] data, string[] results) {
			if (A != null)(A as bLe).FireChainElementStore(level, data, results);
		}

		protected override void aU(int level, string url) {
			if (A != null) {
				// This hook has only a level and URL, so the shared download event gets empty
				// subject and issuer strings and an action array from jV.jG(0).
				int[] action = jV.jG(0);
				(A as bLe).FireChainElementDownload(level, "", "", url, action);
			}
		}

		protected override void aG(string host, string address) {
			if (A != null)(A as bLe).FireTLSCertNeeded(host, address);
		}

		/// <summary>
		/// The handler gets the same array object, so whatever it stores in accept reaches the
		/// caller, and the abort, action and validate arrays below work the same way.
		/// </summary>
		protected override void F(string host, string address, bool[] accept) {
			if (A != null)(A as bLe).FireTLSCertValidate(host, address, accept);
		}

		protected override void U(string host, string address, string protocol, byte[] details, bool[] abort) {
			if (A != null)(A as bLe).FireTLSEstablished(host, address, protocol, details, abort);
		}

		protected override void aS(string host, bool[] abort) {
			if (A != null)(A as bLe).FireTLSHandshake(host, abort);
		}

		protected override void DR(string host) {
			if (A != null)(A as bLe).FireTLSShutdown(host);
		}

		protected override void K(int level, string subject, string issuer) {
			if (A != null)(A as bLe).FireChainElementNeeded(level, subject, issuer);
		}

		protected override void G(int level, string subject, string issuer, string url, int[] action) {
			if (A != null)(A as bLe).FireChainElementDownload(level, subject, issuer, url, action);
		}

		protected override void F(int level, string subject, int result, int details) {
			if (A != null)(A as bLe).FireChainValidated(level, subject, result, details);
		}

		protected override void K(string name, string subject, string issuer, int[] action) {
			if (A != null)(A as bLe).FireChainValidationProgress(name, subject, issuer, action);
		}

		protected override void o(int index, string name, byte[] serial, byte[] data, bool validated, bool[] validate, bool[] validateChain) {
			if (A != null)(A as bLe).FireTimestampFound(index, name, serial, data, validated, validate, validateChain);
		}

		protected override void N(int index, string name, byte[] serial, byte[] data, string time, int result, int chainResult, int details) {
			if (A != null)(A as bLe).FireTimestampValidated(index, name, serial, data, time, result, chainResult, details);
		}

		/// <summary>
		/// These accessors and DG only defer to the base.
		/// </summary>
		protected override string aF(string name) { return base.aF(name); }

		protected override void m(string name, string value) { base.m(name, value); }

		public bLd(object owner, object parent) : base(owner, parent) {
			// The owner is captured here, and dsw then takes the component name.
			Dm(owner);
			dsw = "XAdESVerifier";
		}

		public override void DG() {
			base.DG();
		}
	}
#pragma warning restore
}
