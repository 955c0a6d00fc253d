/*
 * Specialises Jio for XAdES. It attaches XAdES processors to the XML signers and verifiers the
 * base creates, forwards formatting, external-sign and timestamp callbacks to a JsT handler, and
 * builds counter-signatures. The Timestamp and Upgrade operations open the document with M(), find
 * a signature by id in eqa, take the verifier at the same index in fss, and always close through
 * L(emd) while restoring eqe to eqd. The settings object in eqd is read as Jiq or Gi throughout,
 * and its S field holds the level checked by oe.j and oe.h. Hd is the factory that creates
 * instances.
 */
namespace velsaNo {
	[aU("XAdESSigner", 1795, "")]
	public class Jsq : Jio {
		/// <summary>
		/// This level is written into the settings' S field at construction and again after every
		/// xN reset.
		/// </summary>
		private const int DefaultSignatureLevel = 2;
		/// <summary>
		/// For timestamps of either of these two types, b(verifier, false) is called before the
		/// timestamp is added.
		/// </summary>
		private const int TimestampOptionSignature = 7;
		private const int TimestampOptionSignatureSigValues = 16;

		private void ApplyDefaultLevel() {
			((Gi)((Jic)eqd)).S = DefaultSignatureLevel;
		}
		/// <summary>
		/// Each forwarder does nothing unless kx has stored a JsT handler.
		/// </summary>
		protected override void S(string[] text, int textType, int level, string indent) {
			if (emr != null) ((JsT)emr).FireFormatText(text, textType, level, indent);
		}
		protected override void y(string[] startTagWhitespace, string[] endTagWhitespace, int level, string path, bool hasChildElements) {
			if (emr != null) ((JsT)emr).FireFormatElement(startTagWhitespace, endTagWhitespace, level, path, hasChildElements);
		}
		protected override void u(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (emr != null) ((JsT)emr).FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		protected override void C(string tsa, string timestampRequest, string[] timestampResponse, bool[] successful) {
			if (emr != null) ((JsT)emr).FireTimestampRequest(tsa, timestampRequest, timestampResponse, successful);
		}
		/// <summary>
		/// The handler is cleared first, so passing anything other than a JsT leaves events
		/// disconnected.
		/// </summary>
		protected override void kx(object handler) {
			emr = null;
			if (handler is JsT) {
				emr = (JsT)handler;
			}
		}

		protected override SBXMLSig.TElXMLSigner kZ() {
			Jsq self = this;
			SBXMLSig.TElXMLSigner signer = base.kZ();
			Jiq signature = (Jiq)eqd;
			// The level must satisfy oe.j or oe.h; a level that passes oe.j gets the plain base
			// signer with no XAdES processor attached.
			if (oe.j(signature.S) ? false : !oe.h(signature.S)) aT.Ed(1048578, "Invalid XAdES level");
			if (oe.j(signature.S)) return signer;
			// The oU.e() call made here is later matched by oU.f() in uk.
			self.qq(true);
			((oU)self).e();
			((SBXMLSig.TElXMLSigner)signer).XAdESProcessor = new SBXMLAdESIntf.TElXAdESSigner(null);
			// The new XAdES signer is configured from lw() before U publishes it under the key
			// "<ems>.AfterPrepareSigner.XAdESSigner".
			self.P((SBXMLAdESIntf.TElXAdESProcessor)(((SBXMLSig.TElXMLSigner)signer).XAdESProcessor), signature.lw());
			self.U(0, ems + ".AfterPrepareSigner.XAdESSigner", (object)(((SBXMLSig.TElXMLSigner)signer).XAdESProcessor));

			return signer;
		}

		protected override void kE(SBXMLSig.TElXMLVerifier verifier) {
			Jsq self = this;
			base.kE(verifier);
			((SBXMLSig.TElXMLVerifier)verifier).XAdESProcessor = new SBXMLAdESIntf.TElXAdESVerifier(null);
			self.e((SBXMLAdESIntf.TElXAdESVerifier)(((SBXMLSig.TElXMLVerifier)verifier).XAdESProcessor));
			self.U(0, ems + ".AfterPrepareVerifier.XAdESVerifier", (object)(((SBXMLSig.TElXMLVerifier)verifier).XAdESProcessor));
		}

		protected override SBXMLCore.TElXMLDOMElement S(SBXMLCore.TElXMLDOMDocument document, string location, JVz context) {
			Jsq self = this;
			SBXMLCore.TElXMLDOMElement result = null;
			Jiq signature = (Jiq)eqd;
			// When lh() names a target signature (aT.a returns false), w() must not name an
			// element as well. The index comes from eqa and is used directly in fss, so the two
			// lists must line up.
			if (!aT.a(signature.lh())) {
				if (!aT.a(signature.w())) aT.Ed(1048578, "Either parent entity or XML element should be specified, but not both");
				int index = eqa.q(signature.lh()); if (index < 0) oe.s();
				if ((index < 0) ? true : (index >= fss.Count)) aT.R("Failed to load signature data");
				SBXMLSig.TElXMLVerifier verifier = (SBXMLSig.TElXMLVerifier)(fss[index]);
				SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
				result = self.AddCounterSignature(signature, verifier, xadesVerifier);
			}
			 else {
				// The element-based search only runs when epr is "XAdES.CounterSignature"; any
				// other value goes to the base behaviour.
				if (!SBStrUtils.__Global.StringEquals(epr, "XAdES.CounterSignature", true)) result = base.S(document, location, context);
				else {
					SBXMLCore.TElXMLNodeSet nodes = null;
					try {
						// If w() is not given, the candidate nodes come from JiH.P(eme); otherwise
						// JiH.I selects them using w() and emk.
						if (aT.a(signature.w())) nodes = JiH.P(eme);
						else nodes = JiH.I(eme, signature.w(), emk);
						if (zq.ka(nodes)) {
							int lastNode = (int)((((int)(nodes.Count)) - 1));
							for (int nodeIndex = 0; nodeIndex <= lastNode; nodeIndex++) {
								SBXMLCore.TElXMLDOMNode node = (SBXMLCore.TElXMLDOMNode)(nodes[nodeIndex]);
								// Only element nodes are used, and the first one found ends the
								// scan. A verifier already in fss whose signature element is that
								// node is reused; otherwise a new verifier is loaded on it.
								if (node is SBXMLCore.TElXMLDOMElement) {
									int lastVerifier = (int)((((int)(fss.Count)) - 1));
									for (int verifierIndex = 0; verifierIndex <= lastVerifier; verifierIndex++) {
										SBXMLSig.TElXMLVerifier existingVerifier = (SBXMLSig.TElXMLVerifier)(fss[verifierIndex]);
										SBXMLAdESIntf.TElXAdESVerifier existingXAdESVerifier = existingVerifier.XAdESProcessor;
										if (existingVerifier.Signature.XMLElement == node) {
											result = self.AddCounterSignature(signature, existingVerifier, existingXAdESVerifier);
											break;
										}
									}
									if (zq.ka(result)) break;
									SBXMLSig.TElXMLVerifier newVerifier = new SBXMLSig.TElXMLVerifier(null);
									SBXMLAdESIntf.TElXAdESVerifier newXAdESVerifier = new SBXMLAdESIntf.TElXAdESVerifier(null);
									System.Object disposable;
									try {
										try {
											newVerifier.XAdESProcessor = newXAdESVerifier;
											((SBXMLSig.TElXMLVerifier)newVerifier).Load((SBXMLCore.TElXMLDOMElement)node);
										}
										catch (System.Exception ex) {
											// A load failure is rethrown through zq.Ep with the
											// message "Failed to load signature data".
											zq.Ep(ex, "Failed to load signature data");
										}
										result = self.AddCounterSignature(signature, (SBXMLSig.TElXMLVerifier)newVerifier, (SBXMLAdESIntf.TElXAdESVerifier)newXAdESVerifier);
										break;
									}

									finally {
										// The temporary verifier and its XAdES verifier both go
										// through aT.j once the counter-signature container
										// exists, and each variable takes back whatever aT.j
										// leaves in the ref.
										disposable = newVerifier;
										aT.j(ref disposable);
										newVerifier = (SBXMLSig.TElXMLVerifier)disposable;
										disposable = newXAdESVerifier;
										aT.j(ref disposable);
										newXAdESVerifier = (SBXMLAdESIntf.TElXAdESVerifier)disposable;
									}
								}
							}
						}
					}
					finally {
						// The node set is released the same way, even if the search throws.
						System.Object nodeSet = nodes;
						aT.j(ref nodeSet);
						nodes = (SBXMLCore.TElXMLNodeSet)nodeSet;
					}
				}
			}
			return result;
		}

		protected override void uJ() {
			Jsq self = this;
			base.uJ();
			self.f(self.f);
		}

		protected override void uE() {
			Jsq self = this;
			base.uE();
			self.X(self.f);
			// After the base step, X and kf are applied to signer f together with its XAdES
			// processor.
			self.kf(self.f, (SBXMLAdESIntf.TElXAdESProcessor)(self.f.XAdESProcessor));
		}

		protected override void ux() {
			Jsq self = this;
			base.ux();
			self.P(self.f);
		}

		protected override void uk() {
			Jsq self = this;
			((oU)self).f();
			// The processor is detached from f before it is released, and this happens before
			// base.uk() runs.
			if ((zq.ka(self.f)) && (zq.ka(self.f.XAdESProcessor))) {
				SBXMLAdESIntf.TElXAdESProcessor processor = self.f.XAdESProcessor;
				self.f.XAdESProcessor = null;
				{
					System.Object disposable = processor;
					aT.j(ref disposable);
					processor = (SBXMLAdESIntf.TElXAdESProcessor)disposable;
				}
			}
			base.uk();
		}

		protected override void xN() {
			Jsq self = this;
			base.xN();
			// The level is reapplied because the base reset runs first.
			self.ApplyDefaultLevel();
		}

		public Jiq q() {
			return (Jiq)eqd;
		}

		public Jsq(object owner, object parent) : base(owner, parent) {
			Jsq self = this;
			// ems is the prefix for the keys that U publishes.
			self.ems = "XAdESSigner";
			self.ApplyDefaultLevel();
		}

		public override void xC() {
			base.xC();
		}

		[ae("Open")]
		public void R() {
			Jsq self = this;
			((Jil)self).M();
		}

		[ae("Close")]
		public void K(bool saveChanges) {
			Jsq self = this;
			self.L(saveChanges);
		}

		[ae("Timestamp")]
		public void L(string signatureId, int timestampType) {
			Jsq self = this;
			// A timestamp needs a server in epm; without one the operation fails before the
			// document is opened.
			if (aT.a(epm)) aT.Ed(1048578, "No timestamp server specified");
			self.emy = aT.P();
			try {
				self.emd = false;
				((Jil)self).M();
				try {
					int index = eqa.q(oe.I(signatureId));
					// The id is converted by oe.I and looked up in eqa. A negative index goes to
					// oe.n(), and any index outside fss fails with "Failed to load signature
					// data".
					if (index < 0) oe.n();
					if ((index < 0) ? true : (index >= fss.Count)) aT.R("Failed to load signature data");
					// eqe points at the signature being processed until the finally block resets
					// it to eqd.
					self.eqe = eqa.a(index);
					Jiq signature = ((Jib)eqa).kr(index);
					SBXMLSig.TElXMLVerifier verifier = (SBXMLSig.TElXMLVerifier)(fss[index]);
					SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
					// The signature must have a XAdES verifier and a level that passes oe.h.
					if (!zq.ka(xadesVerifier)) aT.R("Unsupported signature type");
					if (!oe.h(signature.S)) aT.Ed(1048579, "The signature is not a XAdES signature");
					if ((timestampType == TimestampOptionSignature) || (timestampType == TimestampOptionSignatureSigValues)) self.b((SBXMLSig.TElXMLVerifier)(verifier), false);
					self.e((SBXMLAdESIntf.TElXAdESVerifier)(xadesVerifier));
					self.P((SBXMLAdESIntf.TElXAdESVerifier)(xadesVerifier), (Gi)(signature), timestampType);
					// I(index) is called only when emf is above 1.
					if (self.emf > 1) ((Jil)self).I(index);
				}
				finally {
					// The document is saved on close only if emd was set to true during the
					// operation. aY exceptions propagate unchanged, and any other exception is
					// wrapped with "Operation failed".
					self.L(self.emd);
					self.eqe = self.eqd;
				}
			}
			catch (aY) {
				throw;
			}
			catch (System.Exception ex) {
				zq.Ep(ex, "Operation failed");
			}
		}

		[ae("Upgrade")]
		public void q(string signatureId, int upgradeKind) {
			Jsq self = this;
			self.emy = aT.P();
			try {
				self.emd = false;
				((Jil)self).M();
				try {
					int index = eqa.q(oe.I(signatureId));
					if (index < 0) oe.n();
					if ((index < 0) ? true : (index >= fss.Count)) aT.R("Failed to load signature data");
					self.eqe = eqa.a(index);
					Jiq signature = ((Jib)eqa).kr(index);
					SBXMLSig.TElXMLVerifier verifier = (SBXMLSig.TElXMLVerifier)(fss[index]);
					SBXMLAdESIntf.TElXAdESVerifier xadesVerifier = verifier.XAdESProcessor;
					if (!zq.ka(xadesVerifier)) aT.R("Unsupported signature type");
					if (!oe.h(signature.S)) aT.Ed(1048579, "The signature is not a XAdES signature");
					// Only the low byte of upgradeKind is tested with oe.a; for example, 261 gives
					// 5. The full value is still passed to a().
					int targetLevel = upgradeKind & 255;
					if (oe.a(targetLevel)) self.b((SBXMLSig.TElXMLVerifier)(verifier), false);
					self.e((SBXMLAdESIntf.TElXAdESVerifier)(xadesVerifier));
					((oU)self).e();
					try {
						self.a((SBXMLAdESIntf.TElXAdESVerifier)(xadesVerifier), (Gi)(signature), upgradeKind);
					}
					finally {
						((oU)self).f();
					}
					if (self.emf > 1) ((Jil)self).I(index);
				}
				finally {
					self.L(self.emd);
					self.eqe = self.eqd;
				}
			}
			catch (aY) {
				throw;
			}
			catch (System.Exception ex) {
				zq.Ep(ex, "Operation failed");
			}
		}

		public override aN.sd xT() {
			return Jsq.Hd.Instance;
		}

		private SBXMLCore.TElXMLDOMElement AddCounterSignature(Jiq signature, SBXMLSig.TElXMLVerifier verifier, SBXMLAdESIntf.TElXAdESVerifier xadesVerifier) {
			// The target must have a XAdES verifier whose IsEnabled is true.
			if (zq.ka(xadesVerifier) ? !xadesVerifier.IsEnabled : true) aT.Ed(1048579, "The signature is not a XAdES signature");
			SBXMLCore.TElXMLDOMElement container = xadesVerifier.AddCounterSignatureContainer(null);
			// A reference is added only when elf and f.References are both empty, and it points at
			// the target's SignatureValue element.
			if ((elf.Count == 0) && (f.References.Count == 0)) {
				string signatureValueId = JiH.a(verifier.Signature.SignatureValue.XMLElement, fsq, fsr);
				// A null id counts as length 0, which means a new id is needed.
				int idLength; if (signatureValueId != null) idLength = signatureValueId.Length; else idLength = 0;
				if (idLength <= 0) {
					// A name given in w() is used as the id and then cleared with n(""). Otherwise
					// a random "SignatureValue-" id is generated. Either way the id is written
					// onto the element before it is referenced.
					if (!aT.a(((Gi)signature).w())) {
						signatureValueId = ((Gi)signature).w();
						((Gi)signature).n("");
					}
					else signatureValueId = "SignatureValue-" + aT.qj(SBRandom.__Global.SBRndGenerate(2147483647u));
					JiH.c(verifier.Signature.SignatureValue.XMLElement, signatureValueId, fsq, fsr);
				}
				SBXMLSec.TElXMLReference reference = new SBXMLSec.TElXMLReference();
				f.References.Add(reference);
				// The URI is "#" followed by the id, and URINode also binds the reference directly
				// to the element.
				reference.URI = "#" + signatureValueId;
				reference.URINode = verifier.Signature.SignatureValue.XMLElement;
			}
			return container;
		}

		/// <summary>
		/// xT returns the single shared Instance, whose p method builds a Jsq for the given owner
		/// and parent.
		/// </summary>
		public class Hd : Jio.HT {
			public Hd() {
			}

			public override System.Type xH() {
				return typeof(Jsq);
			}

			internal static readonly Jsq.Hd Instance;
			static Hd() {
				Instance = new Jsq.Hd();
			}

			public override object p(object owner, object parent) {
				return new Jsq(owner, parent);
			}
		}
	}

}
