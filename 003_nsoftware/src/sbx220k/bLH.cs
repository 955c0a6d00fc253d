/*
 * Implements a XAdES signer component on top of bYm. Most overrides forward signing, chain, TLS
 * and timestamp callbacks to the handler eyx as a bLj, and they do nothing while no handler is
 * set. When settings.M() holds, signer creation attaches a TElXAdESSigner processor and raises an
 * "AfterPrepareSigner" event for it. In counter-signature mode, e loads an existing signature,
 * adds a counter-signature container to it and references its SignatureValue element. Timestamp
 * (Y) and Upgrade (t) share one input check and one load path, and differ only in the final V or O
 * call.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace sbx220k {
	[II("XAdESSigner", 1795, "")]
	public class bLH : bYm {

		protected override void F(int referenceIndex, string id, string uri, string refType, bool digestValid) {
			// Each forwarder checks eyx for null first, so callbacks raised before a handler is
			// attached are dropped. Dz only ever assigns a bLj, which keeps the cast valid for
			// handlers set there.
			if (eyx != null) ((bLj) eyx).FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
		}

		protected override void P(int kind, byte[] body, string[] uri) {
			if (eyx != null) ((bLj) eyx).FireChainElementStore(kind, body, uri);
		}

		protected override void aU(int kind, string location) {
			if (eyx != null) {
				// This callback carries only a kind and a location, so both certificate names go
				// out as empty strings. A fresh action array from jV.jG(0) is supplied for the
				// handler.
				int[] action = jV.jG(0);
				((bLj) eyx).FireChainElementDownload(kind, "", "", location, action);
			}
		}

		protected override void aG(string host, string caNames) {
			if (eyx != null) ((bLj) eyx).FireTLSCertNeeded(host, caNames);
		}

		protected override void F(string serverHost, string serverIP, bool[] accept) {
			// accept and the abort arrays below are passed as arrays, so a value the handler
			// writes into them reaches the caller that holds the same array.
			if (eyx != null) ((bLj) eyx).FireTLSCertValidate(serverHost, serverIP, accept);
		}

		protected override void U(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (eyx != null) ((bLj) eyx).FireTLSEstablished(host, version, ciphersuite, connectionId, abort);
		}

		protected override void aS(string host, bool[] abort) {
			if (eyx != null) ((bLj) eyx).FireTLSHandshake(host, abort);
		}

		protected override void DR(string host) {
			if (eyx != null) ((bLj) eyx).FireTLSShutdown(host);
		}
		protected override void P(string tsa, string timestampRequest, string[] timestampResponse, bool[] suppressDefault) {
			if (eyx != null) ((bLj) eyx).FireTimestampRequest(tsa, timestampRequest, timestampResponse, suppressDefault);
		}

		protected override void K(int kind, string certRdn, string caCertRdn) {
			if (eyx != null) ((bLj) eyx).FireChainElementNeeded(kind, certRdn, caCertRdn);
		}

		protected override void G(int kind, string certRdn, string caCertRdn, string location, int[] action) {
			if (eyx != null) ((bLj) eyx).FireChainElementDownload(kind, certRdn, caCertRdn, location, action);
		}

		protected override void F(int index, string entityLabel, int validationResult, int validationDetails) {
			if (eyx != null) ((bLj) eyx).FireChainValidated(index, entityLabel, validationResult, validationDetails);
		}

		protected override void K(string eventKind, string certRdn, string caCertRdn, int[] action) {
			if (eyx != null) ((bLj) eyx).FireChainValidationProgress(eventKind, certRdn, caCertRdn, action);
		}

		protected override void D(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (eyx != null) ((bLj) eyx).FireSignatureFound(index, issuerRdn, serialNumber, subjectKeyId, certFound, validateSignature, validateChain);
		}

		protected override void S(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, int validationResult) {
			if (eyx != null) ((bLj) eyx).FireSignatureValidated(index, issuerRdn, serialNumber, subjectKeyId, validationResult);
		}

		protected override void o(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
			if (eyx != null) ((bLj) eyx).FireTimestampFound(index, issuerRdn, serialNumber, subjectKeyId, certFound, validateTimestamp, validateChain);
		}

		protected override void N(int index, string issuerRdn, byte[] serialNumber, byte[] subjectKeyId, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
			if (eyx != null) ((bLj) eyx).FireTimestampValidated(index, issuerRdn, serialNumber, subjectKeyId, time, validationResult, chainValidationResult, chainValidationDetails);
		}

		protected override void Dz(object handler) {
			// A handler of any other type is ignored, and the current eyx stays in place.
			if (handler is bLj) eyx = (bLj)handler;
		}

		protected override SBXMLSig.TElXMLSigner oH() {
			// The base builds the plain XML signer first. The XAdES parts are added only when
			// settings.M() is true; otherwise the signer is returned unchanged.
			SBXMLSig.TElXMLSigner signer = base.oH();
			bYN settings = (bYN)dvn;
			if (settings.M()) {
				ox();
				oQ();
				// The processor is created and configured with settings.TR() before d raises the
				// event. The handler therefore receives a ready processor under dsw +
				// ".AfterPrepareSigner.XAdESSigner", and the constructor sets dsw to
				// "XAdESSigner".
				signer.XAdESProcessor = new SBXMLAdESIntf.TElXAdESSigner((Component)null);
				h(signer.XAdESProcessor, settings.TR());
				d(0, dsw + ".AfterPrepareSigner.XAdESSigner", signer.XAdESProcessor);
			}
			return signer;
		}

		protected override void om() {
			base.om();
		}

		protected override SBXMLCore.TElXMLDOMElement e(SBXMLCore.TElXMLDOMDocument document, string location, bYR target) {
			bYN settings = (bYN)dvn;
			SBXMLCore.TElXMLDOMElement container;
			// Only this dvd value loads an existing signature; any other value is handled by the
			// base.
			if (SBStrUtils.__Global.StringEquals(dvd, "XAdES.CounterSignature", true)) {
				// If no element node is found, the method returns null.
				container = null;
				SBXMLCore.TElXMLNodeSet nodes = null;
				SBXMLSig.TElXMLVerifier verifier = null;
				SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = null;
				try {
					// When settings.n() fails jV.V, nodes come from bYf.dd(drs) alone. Otherwise
					// settings.n() and drx narrow the selection through bYf.Y.
					if (jV.V(settings.n())) nodes = bYf.dd(drs); else nodes = bYf.Y(drs, settings.n(), drx);
					if (nodes != null) {
						int count = nodes.Count;
						for (int index = 0; index < count; index++) {
							SBXMLCore.TElXMLDOMNode node = nodes[index];
							// The loop breaks after the first element node, whether loading
							// succeeded or not. At most one verifier pair is created, and the
							// finally block releases exactly that pair.
							if (!(node is SBXMLCore.TElXMLDOMElement)) continue;
							verifier = new SBXMLSig.TElXMLVerifier((Component)null);
							xadesVerifier = new SBXMLAdESIntf.TElXAdESVerifier((Component)null);
							verifier.XAdESProcessor = xadesVerifier;
							try {
								verifier.Load(node as SBXMLCore.TElXMLDOMElement);
								// A signature without XAdES data is rejected here, and the
								// exception goes through the catch below to Hf.b.
								if (!xadesVerifier.IsEnabled) throw new SBXMLDefs.EElXMLAdESError("Signature doesn't contain XAdES info");
								container = xadesVerifier.AddCounterSignatureContainer(null);
								// The SignatureValue reference is added only while drz and
								// eyy.References are both empty, so it is not stacked on
								// references that were already set up.
								if (drz.Count == 0 && eyy.References.Count == 0) {
									string id = bYf.n(verifier.Signature.SignatureValue.XMLElement, eyp, eyq);
									// An element without an id gets one before it is referenced. A
									// value from settings.J() is preferred, and settings.t("") is
									// then called. Otherwise the id is "id-" plus jV.jU of a
									// SBRndGenerate value. The id is written back with eyp and eyq
									// so the "#id" URI can resolve.
									if (string.IsNullOrEmpty(id)) {
										if (!jV.V(settings.J())) {
											id = settings.J();
											settings.t("");
										} else id = "id-" + jV.jU((long) SBRandom.__Global.SBRndGenerate((uint) 2147483647u));
										bYf.L(verifier.Signature.SignatureValue.XMLElement, id, eyp, eyq);
									}
									SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
									eyy.References.Add(reference);
									reference.URI = "#" + id;
									reference.URINode = verifier.Signature.SignatureValue.XMLElement;
								}
							} catch (System.Exception ex) {
								Hf.b(ex, "Failed to load signature data");
							}
							break;
						}
					}
				} finally {
					// Each object goes through an object-typed variable because a ref argument
					// must match its declared type exactly. The result is then cast back.
					object disposable = nodes;
					jV.p(ref disposable);
					nodes = (SBXMLCore.TElXMLNodeSet)disposable;
					disposable = verifier;
					jV.p(ref disposable);
					verifier = (SBXMLSig.TElXMLVerifier)disposable;
					disposable = xadesVerifier;
					jV.p(ref disposable);
					xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)disposable;
				}
			} else container = base.e(document, location, target);
			return container;
		}

		protected override void oi() {
			base.oi();
			J(eyy);
		}

		protected override void oz() {
			base.oz();
			L(eyy);
			t(eyy, eyy.XAdESProcessor);
		}

		protected override void TN() {
			base.TN();
			s(eyy);
		}

		protected override void Ta() {
			// Unlike the neighbouring overrides, oj runs before the base step here.
			oj();
			base.Ta();
		}

		public bYN TD() {
			// dvn must be a bYN, or the cast throws InvalidCastException.
			return (bYN)dvn;
		}
		protected override string aF(string name) {
			return base.aF(name);
		}

		protected override void m(string name, string value) {
			base.m(name, value);
		}

		public bLH(object owner, object context) : base(owner, context) {
			// dsw feeds the event name built in oH.
			dsw = "XAdESSigner";
			((bYd)dvn).p(true);
		}

		public override void DG() {
			base.DG();
		}

		[IZ("Open")]
		public void To() {
			jV.p();
		}

		[IZ("Close")]
		public void t(bool saveChanges) {
			jV.p();
		}

		[IZ("Timestamp")]
		public void Y(int index, int timestampType) {
			bYN settings = TD();
			jV.p();
			bool noInput;
			// noInput is true only when dsx fails jV.V, dsy is null, and dsz is null or
			// zero-length. For example, dsy null with dsz = new byte[0] gives an input length of
			// 0, so noInput is true.
			if (jV.V(dsx) && dsy == null) {
				byte[] inputBytes = dsz;
				int inputLength = inputBytes != null ? inputBytes.Length : 0;
				noInput = inputLength == 0;
			} else noInput = false;
			if (noInput) jV.n(1048578, "Neither input filename nor an input stream have been provided");
			if (!jV.V(dsx) && (dsy != null)) jV.n(1048578, "Either input filename or input stream should be specified, but not both");
			// The existence check runs only when jV.V(dsx) is false, the same condition under
			// which dsx can clash with dsy.
			if (!jV.V(dsx) && !System.IO.File.Exists(dsx)) jV.n(39845889, "The input file does not exist");
			if (!jV.V(dta) && (dtb != null)) jV.n(1048578, "Either output filename or output stream should be specified, but not both");
			J();
			SBXMLSig.TElXMLVerifier verifier = null;
			try {
				SBXMLCore.TElXMLDOMElement signatureElement;
				// The signature element is chosen the same way e chooses its nodes, but as a
				// single element through dR or V.
				if (jV.V(settings.n())) signatureElement = bYf.dR(drs); else signatureElement = bYf.V(drs, settings.n(), drx);
				if (signatureElement == null) jV.h("Failed to load signature data");
				verifier = new SBXMLSig.TElXMLVerifier((Component)null);
				verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((Component)null);
				h(verifier.XAdESProcessor);
				// h and W configure the XAdES verifier before Load, so the settings apply while
				// the signature is parsed.
				W(verifier.XAdESProcessor, (Gd)settings);
				try {
					verifier.Load(signatureElement);
					// The M() test sits inside the try, so a non-XAdES signature is also reported
					// through Hf.b.
					if (!settings.M()) jV.n(1048579, "The signature is not a XAdES signature");
				} catch (System.Exception ex) {
					Hf.b(ex, "Failed to load signature data");
				}
				// This is the only step where Timestamp differs from Upgrade: V receives
				// timestampType, while Upgrade passes targetLevel to O.
				V(verifier.XAdESProcessor, (Gd)settings, timestampType);
				// h runs only when drr is set, and only after V returns.
				if (drr) h();
			} finally {
				object disposable = verifier;
				jV.p(ref disposable);
				verifier = (SBXMLSig.TElXMLVerifier)disposable;
			}
		}

		[IZ("Upgrade")]
		public void t(int index, int targetLevel) {
			bYN settings = TD();
			jV.p();
			bool noInput;
			if (jV.V(dsx) && dsy == null) {
				byte[] inputBytes = dsz;
				int inputLength = inputBytes != null ? inputBytes.Length : 0;
				noInput = inputLength == 0;
			} else noInput = false;
			if (noInput) jV.n(1048578, "Neither input filename nor an input stream have been provided");
			if (!jV.V(dsx) && (dsy != null)) jV.n(1048578, "Either input filename or input stream should be specified, but not both");
			if (!jV.V(dsx) && !System.IO.File.Exists(dsx)) jV.n(39845889, "The input file does not exist");
			if (!jV.V(dta) && (dtb != null)) jV.n(1048578, "Either output filename or output stream should be specified, but not both");
			J();
			SBXMLSig.TElXMLVerifier verifier = null;
			try {
				SBXMLCore.TElXMLDOMElement signatureElement;
				if (jV.V(settings.n())) signatureElement = bYf.dR(drs); else signatureElement = bYf.V(drs, settings.n(), drx);
				if (signatureElement == null) jV.h("Failed to load signature data");
				verifier = new SBXMLSig.TElXMLVerifier((Component)null);
				verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((Component)null);
				h(verifier.XAdESProcessor);
				W(verifier.XAdESProcessor, (Gd)settings);
				try {
					verifier.Load(signatureElement);
					if (!settings.M()) jV.n(1048579, "The signature is not a XAdES signature");
				} catch (System.Exception ex) {
					Hf.b(ex, "Failed to load signature data");
				}
				O(verifier.XAdESProcessor, (Gd)settings, targetLevel);
				if (drr) h();
			} finally {
				object disposable = verifier;
				jV.p(ref disposable);
				verifier = (SBXMLSig.TElXMLVerifier)disposable;
			}
		}

		[IZ("AddValidationDataRefs")]
		public void r(int index) {
			jV.p();
		}

		[IZ("AddValidationDataValues")]
		public void g(int index) {
			jV.p();
		}

		[IZ("AddTimestampValidationData")]
		public void A(int index) {
			jV.p();
		}
		public override jW.CJ DS() {
			// Every call returns the same static KJ instance.
			return KJ.J;
		}

		public class KJ : bYm.nK {

			internal static readonly bLH.KJ J = new bLH.KJ();
			public KJ() {}
			public override System.Type Dv() {
				return typeof(bLH);
			}

			/// <summary>
			/// Each call constructs a new bLH for the given owner and context.
			/// </summary>
			public override object i(object owner, object context) {
				return new bLH(owner, context);
			}
		}
	}
}
