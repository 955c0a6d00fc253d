/*
 * Implements two XML signature components. XMLVerifierImpl loads a document once, runs step U over
 * every entry of fby, and forwards each verification event to dxj or, failing that, to the
 * listener taken from its owner. Its Unsign removes one or all signatures and closes through IB.
 * XAdESSignerImpl attaches XAdES processors to the signers and verifiers it prepares, can build a
 * counter-signature container over an existing signature, and offers operations that reopen the
 * document, act on one signature's XAdES data, and close it again. Each class has a singleton
 * Factory, which Ly returns.
 */
using System;
using System.ComponentModel;

 
 
namespace sbx220w{
	[zO("XMLVerifier", 1796, "")]
	public class XMLVerifierImpl : Qcw {
		/// <summary>
		/// Set only when the owner given to the constructor is a Qcc; it receives events only while
		/// dxj is null.
		/// </summary>
		protected Qcc listener;

		protected virtual void AttachListener(object owner) { 
			if (owner is Qcc) this.listener = (Qcc)owner;
		}

		/// <summary>
		/// dwh counts nested passes. Loading through Y, b and O happens only on the outermost call,
		/// when dwh is zero, and the finally decrements it and calls i even if a step throws.
		/// </summary>
		protected void DoVerify(bool detached) {
			XMLVerifierImpl self = this;
			dzs = false;
			if (dwh == 0) {
				self.Y();
				try {
					self.b();
					self.O();
				} catch (zi) {
					throw;
				} catch (Exception ex) {					
					Qys.H(ex, "Failed to load the file");
				} 
			}
			dwh++;
			try {
				// dzs records whether any entries exist. With an empty fby the loop does not run
				// and dzs stays false.
				dzs = fby.Count > 0;
				int r;
				int last = fby.Count - 1;
				for (r = 0; r <= last; r++) { 
					self.U(r, detached);
				}
			} finally {
				dwh--;
				self.i();
				// fca is taken from zE.d() when zE.l(fbz) is false or N is non-null.
				if (!zE.l(fbz) || N != null) fca = zE.d();
			} 
		}
  
		protected override void II(bool[] reload) {
			// Each event goes to dxj, cast to QcG, when it is set, and only otherwise to the
			// listener. With neither set, nothing is raised.
			if (dxj != null) ((QcG)dxj).FireDocumentLoaded(reload); else if (listener != null) listener.FireDocumentLoaded(reload);
		}

		protected override void m(int referenceIndex, string id, string uri, string refType, bool digestValid) {
			if (dxj != null) ((QcG)dxj).FireReferenceValidated(referenceIndex, id, uri, refType, digestValid); else if (listener != null) listener.FireReferenceValidated(referenceIndex, id, uri, refType, digestValid);
		}

		protected override void I(int signatureIndex, string entityLabel, byte[] issuerRDN, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain) {
			if (dxj != null) ((QcG)dxj).FireSignatureFound(signatureIndex, entityLabel, issuerRDN, serialNumber, certFound, validateSignature, validateChain); else if (listener != null) listener.FireSignatureFound(signatureIndex, entityLabel, issuerRDN, serialNumber, certFound, validateSignature, validateChain);
		}

		protected override void w(int signatureIndex, string entityLabel, byte[] issuerRDN, byte[] serialNumber, int validationResult) {
			if (dxj != null) ((QcG)dxj).FireSignatureValidated(signatureIndex, entityLabel, issuerRDN, serialNumber, validationResult); else if (listener != null) listener.FireSignatureValidated(signatureIndex, entityLabel, issuerRDN, serialNumber, validationResult);
		}

		protected override void LI(int referenceIndex, string uri) {
			if (dxj != null) ((QcG)dxj).FireResolveReference(referenceIndex, uri); else if (listener != null) listener.FireResolveReference(referenceIndex, uri);
		}

		protected override void ke(string eventId, string eventParam) {
			if (dxj != null) dxj.FireNotification(eventId, eventParam);
			else if (listener != null) listener.FireNotification(eventId, eventParam);
		}

		protected override void kP(int errorCode, string description) {
			if (dxj != null) dxj.FireError(errorCode, description);
			else if (listener != null) listener.FireError(errorCode, description);
		}

		protected override string km(string key) {
			XMLVerifierImpl self = this;
			// Only the key "SignatureCompliance" is answered here, through the factory's LB
			// applied to p(); every other key falls back to the base lookup.
			if (zE.K(key, "SignatureCompliance")) return Ly().LB(self.p()); else return base.km(key);
		}

		public XMLVerifierImpl(object owner, object context) :base(owner, context) {
			// The listener is captured from owner before the component name and dzt are set.
			this.AttachListener(owner);
			dxk = "XMLVerifier";
			dzt = true;
		}

		[zf("Open")]
		public void Open() {
			XMLVerifierImpl self = this; 
			self.x();
		}

		[zf("Close")]
		public void Close(bool saveChanges) {
			XMLVerifierImpl self = this; 
			self.IB(saveChanges);
		}

		[zf("Verify")]
		public void Verify() {
			XMLVerifierImpl self = this;
			try {
				// Verify and VerifyDetached differ only in the flag given to DoVerify, which
				// passes it to U for each signature.
				self.DoVerify(false);
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Failed to verify data");
			}
		}

		[zf("VerifyDetached")]
		public void VerifyDetached() {
			XMLVerifierImpl self = this;
			try {
				self.DoVerify(true);
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Failed to verify data");
			}
		}

		[zf("Unsign")]
		public void Unsign(int signatureIndex) {
			XMLVerifierImpl self = this;
			dxq = zE.d();
			try {
				bool saved = false;
				self.x();
				try {
					// Accepted indices run from -1 to fby.Count - 1. A value of -1 selects every
					// signature, so with three signatures the loop removes entries 0, 1 and 2.
					if (signatureIndex < -1 || signatureIndex >= fby.Count) zE.f("Failed to load signature data");
					SBXMLSig.TElXMLVerifier verifier;
					if (signatureIndex >= 0) {
						verifier = fby[signatureIndex] as SBXMLSig.TElXMLVerifier;
						verifier.RemoveSignature();
					} else  {
						int r;
						int last = fby.Count - 1;
						for (r = 0; r <= last; r++) {
							verifier = fby[r] as SBXMLSig.TElXMLVerifier;
							verifier.RemoveSignature();
						} 
					}
					// b runs again only when a verification pass is already in progress, that is
					// when dwh exceeds one.
					if (dwh > 1) self.b();
					saved = true;
				} finally {
					// IB gets true only if every removal and the b step finished; an exception on
					// the way leaves saved false.
					self.IB(saved);
				}
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Operation failed");
			}  
		}

		public override zp.GL Ly() { return XMLVerifierImpl.Factory.Instance; } 

		public class Factory : Qcw.rJ {
			/// <summary>
			/// The one shared instance that Ly returns. kF builds a new implementation for each
			/// owner and context.
			/// </summary>
			internal static readonly Factory Instance = new Factory();
			public Factory() : base() {}
			public override Type Lr() { return typeof(XMLVerifierImpl); }
			public override object kF(object owner, object context) { return new XMLVerifierImpl(owner, context); } 
		}	 

	} 

}


namespace sbx220w
{
	[zO("XAdESSigner", 1795, "")]
	public class XAdESSignerImpl : Qcf {
			
		/// <summary>
		/// These handlers forward only when dxj is set, casting it to QcU. Unlike the verifier,
		/// there is no listener fallback.
		/// </summary>
		protected override void r(string[] text, int textType, int level, string indentText) {
			if (dxj != null) ((QcU)dxj).FireFormatText(text, textType, level, indentText);  
		}

		protected override void o(string[] startTag, string[] endTag, int level, string path, bool hasChildElements) {
			if (dxj != null) ((QcU)dxj).FireFormatElement(startTag, endTag, level, path, hasChildElements);
		}

		protected override void h(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (dxj != null) ((QcU)dxj).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}

		protected override void w(string hashAlgorithm, string requestId, string[] response, bool[] handled) {
			if (dxj != null) ((QcU)dxj).FireTimestampRequest(hashAlgorithm, requestId, response, handled);
		}

		/// <summary>
		/// fce is cleared on every call, but dxj changes only when the owner is a QcU.
		/// </summary>
		protected override void ID(object owner) {       	
			fce = null;
			if (owner is QcU) {
				dxj = (QcU)owner; 
			} 
			
		}
		protected override SBXMLSig.TElXMLSigner Dk() {
			var self = this;
			var signer = base.Dk();
			var settings = (Qcn)(object)eab;
			// XAdES processing is added only when settings.M() holds. The new processor is
			// configured with settings.BD(), then passed to l under the name dxk +
			// ".AfterPrepareSigner.XAdESSigner".
			if (settings.M()) {
				((xr)self).f();
				((xr)self).V();
				signer.XAdESProcessor = new SBXMLAdESIntf.TElXAdESSigner((Component)null);
				self.ko(signer.XAdESProcessor, settings.BD());
				self.l(0, dxk + ".AfterPrepareSigner.XAdESSigner", signer.XAdESProcessor);
			}
			return signer;
		}

		protected override void Lq(SBXMLSig.TElXMLVerifier verifier) {
			XAdESSignerImpl self = this;
			base.Lq(verifier);
			// Unlike the signer, every prepared verifier gets a XAdES verifier, without any
			// settings check.
			verifier.XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier((Component)null);
			self.J(verifier.XAdESProcessor);
			self.l(0, dxk + ".AfterPrepareVerifier.XAdESVerifier", verifier.XAdESProcessor);
		}

		protected override void DL() {
			base.DL();
		}

		protected override SBXMLCore.TElXMLDOMElement y(SBXMLCore.TElXMLDOMDocument document, string id, QGU options) {
			XAdESSignerImpl self = this;
			Qcn settings = (Qcn)(object)eab;
			SBXMLCore.TElXMLDOMElement container;
			// Counter-signature mode is chosen from dzr; any other value uses the base container.
			if (SBStrUtils.__Global.StringEquals(dzr, "XAdES.CounterSignature", true)) {
				container = null;
				SBXMLCore.TElXMLNodeSet nodes = null;
				SBXMLSig.TElXMLVerifier verifier = null;
				SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = null;
				try {
					// When zE.l(settings.i()) is true, nodes come from QGH.Gl(dwg); otherwise
					// QGH.d selects them from settings.i() and dwm.
					if (zE.l(settings.i())) nodes = QGH.Gl(dwg); else nodes = QGH.d(dwg, settings.i(), dwm);
					if (nodes != null) {
						int r;
						int last = nodes.Count - 1;
						for (r = 0; r <= last; r++) {					
							SBXMLCore.TElXMLDOMNode node = nodes[r];
							// Non-element nodes are skipped, and the break below ends the loop
							// after the first element. Only one signature is therefore
							// counter-signed, and container stays null when no element is found.
							if (!(node is SBXMLCore.TElXMLDOMElement)) continue;
							verifier = new SBXMLSig.TElXMLVerifier((Component)null);
							xadesVerifier = new SBXMLAdESIntf.TElXAdESVerifier((Component)null);
							verifier.XAdESProcessor = xadesVerifier;
							try {
								verifier.Load(node as SBXMLCore.TElXMLDOMElement);
								// Failures here, including a signature without XAdES data, are
								// caught below and handed to Qys.H.
								if (!xadesVerifier.IsEnabled) throw new SBXMLDefs.EElXMLAdESError("Signature doesn't contain XAdES info");
								container = xadesVerifier.AddCounterSignatureContainer(null);
								// A reference to the SignatureValue element is added only when
								// CountUnassignedItems gives zero and fcf has no references yet.
								if (self.CountUnassignedItems() == 0 && fcf.References.Count == 0)  {
									string valueId = QGH.o(verifier.Signature.SignatureValue.XMLElement, B, fbx);
									if (valueId == null || valueId.Length <= 0) {
										// An id already present on SignatureValue is kept.
										// Otherwise settings.n() is used once and then cleared
										// with PA(""), so a later call will not reuse it. Failing
										// both, "SignatureValue-" plus a generated number is used.
										if (!zE.l(settings.n())) {
											valueId = settings.n();
											settings.PA("");
										} else valueId = "SignatureValue-" + zE.Gv(SBRandom.__Global.SBRndGenerate(2147483647));
										QGH.R(verifier.Signature.SignatureValue.XMLElement, valueId, B, fbx);
									}
									var reference = new SBXMLSec.TElXMLReference();
									fcf.References.Add(reference);
									reference.URI = "#" + valueId;
									reference.URINode = verifier.Signature.SignatureValue.XMLElement;
								}
							} catch (Exception ex) {
								Qys.H(ex, "Failed to load signature data");
							}
							break;
						}
					}
				} finally {
					// The finally passes all three locals through zE.J by reference, even when
					// loading failed.
					object temp = nodes; zE.J(ref temp); nodes = (SBXMLCore.TElXMLNodeSet)temp;
					temp = verifier; zE.J(ref temp); verifier = (SBXMLSig.TElXMLVerifier)temp;
					temp = xadesVerifier; zE.J(ref temp); xadesVerifier = (SBXMLAdESIntf.TElXAdESVerifier)temp;
				}
			} else container = base.y(document, id, options);
			return container;
		}

		/// <summary>
		/// DI, DD and DB each run the base step first and then their own step on fcf.
		/// </summary>
		protected override void DI() {
			XAdESSignerImpl self = this;
			base.DI();
			self.S(fcf);
		}

		protected override void DD() {
			XAdESSignerImpl self = this;
			base.DD();
			self.R(fcf);
			self.LF(fcf, fcf.XAdESProcessor);		
		}

		protected override void DB() {
			XAdESSignerImpl self = this;
			base.DB();
			self.l(fcf);
		}

		protected override void DN() {
			XAdESSignerImpl self = this; 
			self.i();
			// The processor is detached from fcf before zE.J receives it and before base.DN runs.
			if (fcf != null && fcf.XAdESProcessor != null) {
				SBXMLAdESIntf.TElXAdESProcessor processor = fcf.XAdESProcessor;
				fcf.XAdESProcessor = null;
				{ object temp = processor; zE.J(ref temp); processor = (SBXMLAdESIntf.TElXAdESProcessor)temp; };
			}
			base.DN();
		}

		public Qcn GetXAdESSettings() {
			// eab is cast through object to Qcn; the same object is the settings read in Dk and y.
			return (Qcn)(object)eab;
		}

		public XAdESSignerImpl(object owner, object context) : base(owner, context) {
			dxk = "XAdESSigner";
			((iD)(Qcy)(object)eab).J(true);
		}

		public override void Lu() {
			base.Lu();
		}

		[zf("Open")]
		public void Open() {
			XAdESSignerImpl self = this; 
			((Qcw)self).x();
		}

		[zf("Close")]
		public void Close(bool saveChanges) {
			XAdESSignerImpl self = this;
			self.IB(saveChanges);
		}

		[zf("Timestamp")]
		public void Timestamp(int signatureIndex, int timestampType) {
			XAdESSignerImpl self = this;
			// dzm is checked with zE.l before any state changes; code 1048578 belongs to this
			// check.
			if (zE.l(dzm)) zE.R(1048578, "No timestamp server specified" );
			dxq = zE.d();
			try {
				// dwf starts false and is what IB receives in the finally, so the document is
				// closed according to whatever dwf holds when the operation ends.
				dwf = false;
				((Qcw)self).x();
				try {
					// Unlike Unsign, -1 is not accepted here; indices run from 0 to fby.Count - 1.
					if (signatureIndex < 0 || signatureIndex >= fby.Count) zE.f("Failed to load signature data");
					// eac points at this signature's settings for the operation and is set back to
					// eab in the finally.
					eac = eaa.O(signatureIndex);
					var settings = ((QcO)(object)eaa).n(signatureIndex);
					var verifier = fby[signatureIndex] as SBXMLSig.TElXMLVerifier;
					SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
					if (xadesVerifier == null) zE.f("Unsupported signature type");
					if (!settings.M()) zE.R(1048579, "The signature is not a XAdES signature");
					self.J(xadesVerifier);
					self.U(xadesVerifier, settings, timestampType);
					// IX is called for this signature only when dwh is above one.
					if (dwh > 1) self.IX(signatureIndex);
				} finally {
					self.IB(dwf);
					eac = eab;
				}
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Operation failed");
			}
		}

		[zf("Upgrade")]
		public void Upgrade(int signatureIndex, int targetLevel) {
			XAdESSignerImpl self = this;
			dxq = zE.d();
			try {
				dwf = false;
				((Qcw)self).x();
				try {
					if (signatureIndex < 0 || signatureIndex >= fby.Count) zE.f("Failed to load signature data");
					eac = eaa.O(signatureIndex);
					var settings = ((QcO)(object)eaa).n(signatureIndex);
					var verifier = fby[signatureIndex] as SBXMLSig.TElXMLVerifier;
					var xadesVerifier = verifier.XAdESProcessor;
					if (xadesVerifier == null) zE.f("Unsupported signature type");
					if (!settings.M()) zE.R(1048579, "The signature is not a XAdES signature");
					self.J(xadesVerifier);
					((xr)self).V();
					// Here and in the three operations below, V() comes before the work and i()
					// follows in a finally, so i runs even when the step throws.
					try {
						self.J(xadesVerifier, settings, targetLevel);
					} finally { 
						self.i();
					}
					if (dwh > 1) self.IX(signatureIndex);
				} finally {
					self.IB(dwf);
					eac = eab;
				}
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Operation failed");
			}
		}

		[zf("AddValidationDataRefs")]
		public void AddValidationDataRefs(int signatureIndex) {
			XAdESSignerImpl self = this;
			dxq = zE.d();
			try {
				dwf = false;
				((Qcw)self).x();
				try {
					if (signatureIndex < 0 || signatureIndex >= fby.Count) zE.f("Failed to load signature data");
					eac = eaa.O(signatureIndex);
					var settings = ((QcO)(object)eaa).n(signatureIndex);
					var verifier = fby[signatureIndex] as SBXMLSig.TElXMLVerifier;
					var xadesVerifier = verifier.XAdESProcessor;
					if (xadesVerifier == null) zE.f("Unsupported signature type");
					if (!settings.M()) zE.R(1048579, "The signature is not a XAdES signature");
					self.J(xadesVerifier);
					((xr)self).V();
					try {
						self.kc(xadesVerifier, settings);
					} finally { 
						self.i();
					}
					if (dwh > 1) self.IX(signatureIndex);
				} finally {
					self.IB(dwf);
					eac = eab;
				}
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Operation failed");
			}
		}

		[zf("AddValidationDataValues")]
		public void AddValidationDataValues(int signatureIndex) {
			XAdESSignerImpl self = this;
			dxq = zE.d();
			try {
				dwf = false;
				((Qcw)self).x();
				try {
					if (signatureIndex < 0 || signatureIndex >= fby.Count) zE.f("Failed to load signature data");
					eac = eaa.O(signatureIndex);
					var settings = ((QcO)(object)eaa).n(signatureIndex);
					var verifier = fby[signatureIndex] as SBXMLSig.TElXMLVerifier;
					var xadesVerifier = verifier.XAdESProcessor;
					if (xadesVerifier == null) zE.f("Unsupported signature type");
					if (!settings.M()) zE.R(1048579, "The signature is not a XAdES signature");
					self.J(xadesVerifier);
					((xr)self).V();
					try {
						self.kq(xadesVerifier, settings);
					} finally { 
						self.i();
					}
					if (dwh > 1) self.IX(signatureIndex);
				} finally {
					self.IB(dwf);
					eac = eab;
				}
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Operation failed");
			}
		}

		[zf("AddTimestampValidationData")]
		public void AddTimestampValidationData(int signatureIndex) {
			var self = this;
			dxq = zE.d();
			try {
				dwf = false;
				((Qcw)self).x();
				try {
					if (signatureIndex < 0 || signatureIndex >= fby.Count) zE.f("Failed to load signature data");
					eac = eaa.O(signatureIndex);
					var settings = ((QcO)(object)eaa).n(signatureIndex);
					var verifier = fby[signatureIndex] as SBXMLSig.TElXMLVerifier;
					var xadesVerifier = verifier.XAdESProcessor;
					if (xadesVerifier == null) zE.f("Unsupported signature type");
					if (!settings.M()) zE.R(1048579, "The signature is not a XAdES signature");
					self.J(xadesVerifier);
					((xr)self).V();
					try {
						self.kz(xadesVerifier, settings);
					} finally { 
						self.i();
					}
					if (dwh > 1) self.IX(signatureIndex);
				} finally {
					self.IB(dwf);
					eac = eab;
				}
			} catch (zi) {
				throw;
			} catch (Exception ex) {				
				Qys.H(ex, "Operation failed");
			}
		}

		public override zp.GL Ly() { return XAdESSignerImpl.Factory.Instance; }

		/// <summary>
		/// Counts the dwo entries whose VX() returns -1. For entries returning -1, 0 and -1 the
		/// result is 2.
		/// </summary>
		private int CountUnassignedItems() {
			int count = 0;
			int r;
			int last = dwo.get_Count() - 1;
			for (r = 0; r <= last; r++) {
				if (dwo.Lc(r).VX() == -1) count++;
			}
			return count;
		} 

		public class Factory : Qcf.rv  {
			internal static readonly Factory Instance = new Factory();
			public Factory() : base() {}
			public override Type Lr() { return typeof(XAdESSignerImpl); }
			public override object kF(object owner, object context) { return new XAdESSignerImpl(owner, context); }
		}		
	}

}
