/*
 * Signs XML documents and verifies their XML Signature elements while the document is streamed as
 * events. CJo drives both flows. To sign, CJS computes each reference digest, CmY builds the
 * Signature XML, and Cmz streams the document again, computes the signature value at the matching
 * element and inserts the element there. To verify, CmT collects every Signature element, and each
 * one is parsed into the same CmY, its digests are recomputed by CJS and its signature value is
 * checked. CJC holds one reference and the canonicalizer that digests it. The single CmY owned by
 * CJo is reset before each use, so its state lasts for one pass only.
 */
using lorrezo;
namespace lorrezo {
	/// <summary>
	/// Class holding an XML Signature element: parses it and builds its XML.
	/// </summary>
	internal sealed class CmY : Cmo {
		/// <summary>
		/// Scratch buffer shared by GetLocalName and BuildIndexedPath; each call overwrites it, so
		/// a returned string must be used or copied before the next call.
		/// </summary>
		private owz nameBuffer = new owz();
		public owz mhg = new owz();
		public owz mhh = new owz();
		public owz H = new owz();
		public owz mhi = new owz();
		public owz Q = new owz();
		public owz B = new owz();
		public Cwo M = new Cwo();
		/// <summary>
		/// When true, s() writes no enveloped-signature transform and turns the ds-prefixed markup
		/// into default-namespace markup; the WSTrustXMLSig setting reads and writes it.
		/// </summary>
		public bool mhj;
		public Cmm A = new Cmm();
		public CmY() {
			this.kp();
		}
		public override void kp() {
			this.g(false);
		}
		/// <summary>
		/// Resets the signature to its defaults, C14N canonicalization and RSA-SHA1, and drops all
		/// references. With keepKeyInfo true, A keeps its state, which verification relies on when
		/// it reuses this object for the next signature.
		/// </summary>
		public void g(bool keepKeyInfo) {
			this.mhg.s();
			this.mhh.I("C14N");
			this.H.I("RSA-SHA1");
			this.mhi.s();
			this.Q.s();
			this.M.Clear();
			this.B.s();
			if (!keepKeyInfo) {
				this.A.kp();
			}

			this.mhj = false;
		}

		/// <summary>
		/// Parses the Signature XML held in Q into the fields and the reference list, then lets A
		/// handle KeyInfo. References are appended to M, so the caller must clear M first, as g()
		/// does. Q must already hold the whole Signature element.
		/// </summary>
		public void a(Cmu owner, oQm certificate) {
			oTe parser = new oTe(null, new object());
			this.K("Parsing signature element:");
			this.K(this.Q.F());
			parser.z(true);
			parser.Yv(this.Q.F());
			this.K(parser, "/Signature", "id", this.mhg);
			this.K(parser, "/Signature/SignedInfo/CanonicalizationMethod", "Algorithm", this.mhh);
			this.K(parser, "/Signature/SignedInfo/CanonicalizationMethod/InclusiveNamespaces", "PrefixList", this.B);
			this.K(parser, "/Signature/SignedInfo/SignatureMethod", "Algorithm", this.H);
			this.h(parser, "/Signature/SignatureValue", this.mhi);
			// References come before the algorithm URIs are converted, and each reference's own
			// URIs are converted inside ParseReferences.
			this.ParseReferences(parser);
			// The parsed URI is passed back into the same field, so the field ends up holding the
			// converted value that later steps compare against, such as "RSA-SHA1".
			this.qS(this.mhh.F(), this.mhh);
			this.qR(this.H.F(), this.H);
			this.K("Finished parsing signature element:");
			this.K(this.GY("SignatureId            =", this.mhg.F()));
			this.K(this.GY("CanonicalizationMethod =", this.mhh.F()));
			this.K(this.GY("SignatureMethod        =", this.H.F()));
			this.K(this.GY("SignatureValue         =", this.mhi.F()));
			this.e();
			// The last argument is false only for HMAC-SHA1, because an HMAC signature is not tied
			// to a certificate key.
			this.A.o(owner, parser, this.Q.F(), "/Signature", certificate, !Cmo.GM(this.H.F(), "HMAC-SHA1"));
		}

		/// <summary>
		/// Builds the full Signature XML from the fields and the references and stores it in Q. It
		/// runs twice while signing: once before the signature value exists, and again from Cmz
		/// after the value is computed. The flag passed to A therefore tells whether a value is
		/// present yet.
		/// </summary>
		public void s() {
			owz xml = new owz();
			owz idAttribute = new owz();
			owz canonMethod = new owz();
			owz signatureMethod = new owz();
			owz keyInfo = new owz();
			// The Id attribute is written only when an id is set; otherwise the tag starts
			// directly with the namespace declaration.
			if (this.mhg.a() > 0) {
				idAttribute.I(Gb("Id=\"{0}\"", this.mhg.F()));
			}

			this.GA(this.mhh.F(), canonMethod);
			this.Gw(this.H.F(), signatureMethod);
			this.A.r(keyInfo, (this.mhi.a() > 0));
			xml.s(this.m("<ds:Signature {0}xmlns:ds=\"{1}\">", idAttribute.F(), "http://www.w3.org/2000/09/xmldsig#"));
			xml.s("<ds:SignedInfo>");
			xml.s(Gb("<ds:CanonicalizationMethod Algorithm=\"{0}\"></ds:CanonicalizationMethod>", canonMethod.F()));
			xml.s(Gb("<ds:SignatureMethod Algorithm=\"{0}\"></ds:SignatureMethod>", signatureMethod.F()));
			// Each reference keeps its transforms and prefix lists as comma-separated strings in
			// matching order. They are split here, and each transform is mapped back to its
			// algorithm URI before being written.
			for (int index = 0; index < this.M.Count; index++) {
				CJC reference = (CJC) this.M[index];
				oeo transforms = new oeo();
				oeo prefixLists = new oeo();
				owz digestMethod = new owz();
				this.J(reference.P(), ",", transforms);
				this.r(reference.a(), ",", prefixLists);
				for (int i = 0; i < transforms.V(); i++) {
					owz uri = new owz();
					this.qv(transforms.g(i), uri);
					transforms.J(i, uri.F());
				}

				this.qZ(reference.N(), digestMethod);
				// A non-empty URI is written unchanged for an external reference and with a
				// leading "#" otherwise, so "body" becomes URI="#body". An empty URI is written as
				// URI="", which means the whole document.
				if (((oeV) this).I(reference.t()) > 0) {
					if (reference.h()) {
						xml.s(Gb("<ds:Reference URI=\"{0}\">", reference.t()));
					} else {
						xml.s(Gb("<ds:Reference URI=\"#{0}\">", reference.t()));
					}
				} else {
					xml.s("<ds:Reference URI=\"\">");
				}

				xml.s("<ds:Transforms>");
				// The enveloped-signature transform is always written first unless mhj is set. Any
				// enveloped entry in the reference's own list is skipped below, so it never
				// appears twice.
				if (!this.mhj) {
					xml.s(Gb("<ds:Transform Algorithm=\"{0}\"></ds:Transform>", "http://www.w3.org/2000/09/xmldsig#enveloped-signature"));
				}
				int t = 0;
				while (t < transforms.V()) {
					if (!Cmo.GM(transforms.g(t), "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) {
						xml.s(Gb("<ds:Transform Algorithm=\"{0}\">", transforms.g(t)));
						// Prefix lists are paired with transforms by position, and only when both
						// lists have the same count. For transforms "A,B" with prefix lists ",p"
						// only B gets an InclusiveNamespaces child; a count mismatch drops all of
						// them.
						if (transforms.V() == prefixLists.V()) {
							owz prefixList = new owz();
							prefixList.I(prefixLists.g(t));
							prefixList.K();
							if (prefixList.a() > 0) {
								xml.s(Gb("<ec:InclusiveNamespaces xmlns:ec=\"http://www.w3.org/2001/10/xml-exc-c14n#\" PrefixList=\"{0}\"/>", prefixLists.g(t)));
							}
						}

						xml.s("</ds:Transform>");
					}

					t++;
				}
				xml.s("</ds:Transforms>");
				xml.s(Gb("<ds:DigestMethod Algorithm=\"{0}\"></ds:DigestMethod>", digestMethod.F()));
				xml.s(Gb("<ds:DigestValue>{0}</ds:DigestValue>", reference.r()));
				xml.s("</ds:Reference>");
			}
			xml.s("</ds:SignedInfo>");
			xml.s(Gb("<ds:SignatureValue>{0}</ds:SignatureValue>", this.mhi.F()));
			xml.s(keyInfo.F());
			xml.s("</ds:Signature>");
			this.Q.I(xml.F());
			// The ds prefix is removed after the whole string is built, so "<ds:Signature
			// xmlns:ds=" comes out as "<Signature xmlns=". Every "ds:" in the text is changed, not
			// only the ones in tag names.
			if (this.mhj) {
				this.Q.iS("xmlns:ds", "xmlns");
				this.Q.iS("ds:", "");
			}
		}
		public void e() {
			this.K(this.Gd("{0} references in the signature:", this.M.Count));
			for (int index = 0; index < this.M.Count; index++) {
				CJC reference = (CJC) this.M[index];
				this.K(this.Gd("Reference {0}:", index));
				this.K(this.GY("XMLElement      =", reference.y()));
				this.K(this.GY("URI             =", reference.t()));
				this.K(this.GY("DigestAlgorithm =", reference.N()));
				this.K(this.GY("DigestValue     =", reference.r()));
				this.K(this.GY("Transforms      =", reference.P()));
			}
		}
		/// <summary>
		/// Walks the children of SignedInfo by position and builds one CJC for every child whose
		/// local name is Reference. Each reference's transforms and prefix lists are joined with
		/// commas, one slot per Transform child, so both strings stay aligned by position for s()
		/// and for CJC.
		/// </summary>
		private void ParseReferences(oTe parser) {

			string signedInfoPath = "/Signature/SignedInfo";
			if (parser.hc(signedInfoPath)) {
				parser.hK(signedInfoPath);
				int childCount = parser.z();
				int index = 0;
				while (index < childCount) {
					// SignedInfo is selected again on every pass because the inner transform loop
					// moves the parser to other elements. Without this, the child at index would
					// come from the wrong element.
					parser.hK(signedInfoPath);
					if (Cmo.GM(this.GetLocalName(parser, index), "Reference")) {
						CJC reference = new CJC();
						owz referencePath = new owz();
						owz uri = new owz();
						owz digestMethod = new owz();
						owz digestValue = new owz();
						owz transforms = new owz();
						owz prefixLists = new owz();
						owz algorithm = new owz();
						owz prefixList = new owz();
						// Paths use a 1-based position, so child index 2 gives
						// "/Signature/SignedInfo/[3]".
						referencePath.I(this.BuildIndexedPath(signedInfoPath, "/", index));
						this.K(parser, referencePath.F(), "URI", uri);
						this.K(parser, this.GY(referencePath.F(), "/DigestMethod"), "Algorithm", digestMethod);
						this.h(parser, this.GY(referencePath.F(), "/DigestValue"), digestValue);
						this.qp(digestMethod.F(), digestMethod);
						string transformsPath = this.GY(referencePath.F(), "/Transforms");
						if (parser.hc(transformsPath)) {
							parser.hK(transformsPath);
							int transformCount = parser.z();
							int transformIndex = 0;
							while (transformIndex < transformCount) {
								parser.hK(this.GY(referencePath.F(), "/Transforms"));
								if (Cmo.GM(this.GetLocalName(parser, transformIndex), "Transform")) {
									owz transformPath = new owz();
									transformPath.I(this.BuildIndexedPath(referencePath.F(), "/Transforms/", transformIndex));
									parser.hK(transformPath.F());
									this.K(parser, transformPath.F(), "Algorithm", algorithm);
									this.qC(algorithm.F(), algorithm);
									// The comma goes before every Transform after the first
									// position, so both joined strings gain exactly one slot for
									// each Transform.
									if (transformIndex > 0) {
										transforms.s(",");
										prefixLists.s(",");
									}

									transforms.s(algorithm.F());
									transformPath.s("/InclusiveNamespaces");
									// The prefix list is cleared before each Transform, so a
									// Transform without an InclusiveNamespaces child adds an empty
									// slot and does not repeat the previous value.
									prefixList.s();
									this.K(parser, transformPath.F(), "PrefixList", prefixList);
									prefixLists.s(prefixList.F());
								}

								transformIndex++;
							}
						}

						reference.V(uri.F());
						reference.m(digestMethod.F());
						reference.U(digestValue.F());
						reference.h(transforms.F());
						reference.F(prefixLists.F());
						this.M.Add((object) reference);
					}

					index++;
				}
			}
		}

		/// <summary>
		/// Returns the name of the index-th child of the current element with any namespace prefix
		/// dropped, so "ds:Reference" gives "Reference". The result is taken from the shared
		/// nameBuffer.
		/// </summary>
		private string GetLocalName(oTe parser, int index) {
			oTG node = (oTG) parser.W()[index];
			this.nameBuffer.I(node.V());
			int colon = this.nameBuffer.z(":");
			if (!(colon < 0)) this.nameBuffer.y(colon + 1);
			return this.nameBuffer.F();
		}
		private string BuildIndexedPath(string parent, string separator, int index) {
			this.nameBuffer.I(parent);
			this.nameBuffer.s(separator);
			this.nameBuffer.s("[");
			this.nameBuffer.t(index + 1);
			this.nameBuffer.s("]");
			return this.nameBuffer.F();
		}
	}

	/// <summary>
	/// Class for scanning through an XML document to find the Signature element.
	/// </summary>
	internal sealed class CmT : Cmk {
		/// <summary>
		/// True between the opening and the closing Signature events. While it is set, every
		/// event's raw text is added to buffer.
		/// </summary>
		private bool inSignature;
		/// <summary>
		/// Each entry is one complete Signature element, in document order.
		/// </summary>
		private oeo signatures = new oeo();
		private owz buffer = new owz();
		public CmT() : base(null, new object()) {
		}
		/// <summary>
		/// Clears the state from any earlier scan, streams the whole document through wj, and then
		/// copies every collected Signature element into result. result is cleared first, so it
		/// holds only this scan's finds; an empty result is left for the caller to reject.
		/// </summary>
		public void r(oeo result) {
			this.h("Finding all signature elements.");
			this.buffer.s();
			this.signatures.W();
			this.inSignature = false;
			result.W();
			this.GE(0, 0);
			this.h();
			this.GE(100, 0);
			this.h(this.Gd("{0} signature elements found.", this.signatures.V()));
			for (int i = 0; i < this.signatures.V(); i++) {
				result.r(this.signatures.g(i));
				this.K(this.Gd("Signarue {0}:", i));
				this.K(this.signatures.g(i));
			}

			this.h("Finished finding signature elements.");
		}
		/// <summary>
		/// The closing check comes before the inSignature branch so the closing tag's raw text is
		/// added and the element is stored. A Signature nested inside another Signature would close
		/// the capture at its own end event.
		/// </summary>
		protected internal override void wj(int eventType, string rawText, string info, string elementName, string data) {
			this.Gj(oeu.aT(rawText).Length, 0);
			if (eventType == 2 && this.e(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
				this.inSignature = false;
				this.buffer.s(rawText);
				this.signatures.r(this.buffer.F());
				this.buffer.s();
			} else if (this.inSignature) {
				this.buffer.s(rawText);
			} else if (eventType == 1) {
				if (this.e(elementName, "Signature", "http://www.w3.org/2000/09/xmldsig#")) {
					this.inSignature = true;
					owz startTag = new owz();
					this.K("Found Signature element, starting to normalize");
					// The start tag is rebuilt rather than copied from the raw text. This way it
					// carries the namespace declarations in scope from ancestors, and the stored
					// fragment can be parsed and canonicalized on its own.
					this.BuildStartTag(elementName, startTag);
					this.buffer.s(startTag.F());
					this.K("Normalize succeeded.");
					this.I(Gb("Signature value with ancestor namespace: {0}", startTag.F()));
				}
			}
		}

		/// <summary>
		/// Writes the element's own namespace declarations first, then the ancestor ones returned
		/// by Q, then the ordinary attributes. A value that cannot be looked up is written as an
		/// empty string, so names and values stay aligned by index.
		/// </summary>
		private void BuildStartTag(string elementName, owz output) {
			oeo attributeNames = new oeo();
			oeo attributeValues = new oeo();
			oeo namespaceNames = new oeo();
			oeo namespaceValues = new oeo();
			oeo ancestorNames = new oeo();
			oeo ancestorValues = new oeo();
			Cur element = this.Q();
			element.c(attributeNames);
			element.Q(namespaceNames);
			this.Q(ancestorNames);
			for (int i = 0; i < ancestorNames.V(); i++) {
				ancestorValues.r(this.K(ancestorNames.g(i), false));
			}
			owz value = new owz();
			for (int i = 0; i < attributeNames.V(); i++) {
				value.s();
				if (element.c(attributeNames.g(i), value)) {
					attributeValues.r(value.F());
				} else {
					attributeValues.r("");
				}
			}

			for (int i = 0; i < namespaceNames.V(); i++) {
				value.s();
				if (element.r(namespaceNames.g(i), value)) {
					namespaceValues.r(value.F());
				} else {
					namespaceValues.r("");
				}
			}

			output.s("<");
			output.s(elementName);
			this.AppendAttributes(namespaceNames, namespaceValues, output);
			this.AppendAttributes(ancestorNames, ancestorValues, output);
			this.AppendAttributes(attributeNames, attributeValues, output);
			output.s(">");
		}
		/// <summary>
		/// Entries with an empty name are skipped. names and values must have the same count,
		/// because values are read by the names' index.
		/// </summary>
		private void AppendAttributes(oeo names, oeo values, owz output) {
			int i = 0;
			while (i < names.V()) {
				if (!Cmo.GM(names.g(i), "")) {
					output.s(" ");
					output.s(names.g(i));
					output.s("=\"");
					output.s(values.g(i));
					output.s("\"");
				}

				i++;
			}
		}
	}

	/// <summary>
	/// Class for scanning through XML document to find an element specified by XPath and to insert a Signature element after it.
	/// </summary>
	internal sealed class Cmz : Cmk {
		private CmC output;
		private CmY signature;
		private oQm certificate = null;
		private bool found;
		private owz xpath = new owz();
		/// <summary>
		/// Where the signature goes relative to the matched element: 0 writes it before the event
		/// that matched, 1 writes it after. Any other value writes nothing, but the match still
		/// counts as found.
		/// </summary>
		private int relationship;
		private bool firstOption;
		private bool secondOption;
		private oeS hmacKey = new oeS();
		public Cmz() : base(null, new object()) {
			this.found = false;
			this.firstOption = false;
			this.secondOption = true;
			this.hmacKey.Q();
			this.relationship = 0;
		}
		/// <summary>
		/// Streams the whole document once. The Signature is computed and written into target when
		/// the XPath matches. If no event matched, error 608 is thrown after the stream ends. The
		/// HMAC key bytes are copied into this object's own key.
		/// </summary>
		public void a(CmC target, string signatureXPath, int signatureRelationship, bool optionA, bool optionB, CmY signatureElement, oQm signingCert, oeS key) {
			this.output = target;
			this.certificate = signingCert;
			this.signature = signatureElement;
			this.found = false;
			this.relationship = signatureRelationship;
			this.firstOption = optionA;
			this.secondOption = optionB;
			this.hmacKey.N(key.e(), key.B());
			this.J(signatureXPath);
			this.F(2);
			this.xpath.I(signatureXPath);
			this.h("Starting to append Signature XML element.");
			this.K(Gb("XPath: {0}", signatureXPath));
			this.GE(0, 0);
			this.h();
			this.GE(100, 0);
			this.h("Append of Signature XML element done.");
			if (!this.found) {
				throw new oeJ(608, "Invalid SignatureXPath value.");
			}
		}
		protected internal override void wj(int eventType, string rawText, string info, string elementName, string data) {
			this.Gj(oeu.aT(rawText).Length, 0);
			if (!this.found) {
				// An empty XPath or "/" is treated as the document root. The signature is written
				// just before the event with type 2 for which F() returns 1, and that event is
				// then passed on at the end of this method.
				if (this.xpath.a() == 0 || this.xpath.K("/")) {
					if (eventType == 2 && this.F() == 1) {
						this.found = true;
						this.K("XPath found, appending signature element.");
						this.ComputeSignature();
						this.K(Gb("Signature element: {0}", this.signature.Q.F()));
						this.qT(0, this.signature.Q.F());
					}
				} else {
					if (eventType == 2) {
						Cur element = this.Q();
						if (element.K()) {
							this.found = true;
							this.K("XPath found, appending signature element.");
							this.ComputeSignature();
							this.K(Gb("Signature element: {0}", this.signature.Q.F()));
							if (this.relationship == 0) {
								this.qT(0, this.signature.Q.F());
								base.wj(eventType, rawText, info, elementName, data);
							} else if (this.relationship == 1) {
								base.wj(eventType, rawText, info, elementName, data);
								this.qT(0, this.signature.Q.F());
							}

							// Returning here keeps the matched event from being passed a second
							// time by the call at the end of the method.
							return;
						}
					}
				}
			}

			base.wj(eventType, rawText, info, elementName, data);
		}
		/// <summary>
		/// Computes the signature value at the moment the insertion point is reached, because only
		/// then are the ancestor namespace declarations known. The current Signature XML is wrapped
		/// in a doc element that declares every namespace in scope, so the signer sees the same
		/// context the inserted element will have.
		/// </summary>
		private void ComputeSignature() {
			oeo namespaceNames = new oeo();
			owz document = new owz();
			Cur element = this.Q();
			this.GE(40, 0);
			this.Q(namespaceNames);
			element.Q(namespaceNames);
			if (namespaceNames.V() > 0) {
				document.s("<doc ");
				for (int i = 0; i < namespaceNames.V(); i++) {
					string name = namespaceNames.g(i);
					string value = this.K(name, true);
					document.s(this.m("{0}=\"{1}\" ", name, value));
				}
				document.s(">");
				document.s(this.signature.Q.F());
				document.s("</doc>");
			} else {
				document.s(this.signature.Q.F());
			}

			owz signatureValue = new owz();
			Cmr signer = new Cmr();
			// The logger's state is turned off for the signer call and restored afterwards. The
			// restore is not in a finally block, so a signer error leaves the state changed.
			Cmn logger = ((Cmo) this).h();
			bool previousState = false;
			if (logger != null) {
				previousState = logger.ET();
				logger.xi(false);
			}

			signer.a(logger);
			signer.n(document.F(), this.signature.mhh.F(), this.firstOption, this.secondOption, this.signature.H.F(), this.certificate, this.hmacKey, signatureValue);
			// Once the value is stored, s() rebuilds the Signature XML so that Q holds the final
			// element, including SignatureValue and KeyInfo.
			this.signature.mhi.I(signatureValue.F());
			this.signature.s();
			this.GE(80, 0);
			if (logger != null) {
				logger.xi(previousState);
			}
		}
		protected internal override void Ek() {
			base.Ek();
			this.output.Ek();
		}
		/// <summary>
		/// Inserted text goes to the caller's output object, not to this scanner.
		/// </summary>
		protected internal override void qT(int position, string text) {
			this.output.qT(position, text);
		}
	}

	/// <summary>
	/// Class for calculating and verifying the digest value of all references using the XPath and XMLElement specified in each reference.
	/// </summary>
	internal sealed class CJS : Cmk {
		private CmY signature;
		/// <summary>
		/// Digest values from the parsed signature, saved by position before the references are
		/// cleared and recomputed.
		/// </summary>
		private oeo expectedDigests = new oeo();
		public CJS() : base(null, new object()) {
		}

		/// <summary>
		/// Verifies every reference digest. Each expected value is saved and the reference's digest
		/// is cleared, its canonicalizer is set up in verifying mode, and the document is streamed
		/// once through wj and Ek. An empty recomputed digest means the referenced element was
		/// never found. A different digest means a mismatch. Both throw error 603. External
		/// references are not checked.
		/// </summary>
		public void O(CmY signatureElement, bool optionA, bool optionB) {
			this.signature = signatureElement;
			this.expectedDigests.W();
			int i = 0;
			CJC reference;
			while (i < this.signature.M.Count) {
				reference = (CJC) this.signature.M[i];
				this.expectedDigests.r(reference.r());
				reference.U("");
				reference.h(((Cmo) this).h(), true, optionA, optionB);
				i++;
			}

			this.GE(0, 0);
			this.h();
			this.GE(100, 0);
			owz expected = new owz();
			int index = 0;
			while (index < this.signature.M.Count) {
				CJC current = (CJC) this.signature.M[index];
				if (!current.h()) {
					expected.I(this.expectedDigests.g(index));
					if (!expected.K(current.r())) {
						owz message = new owz();
						if (((oeV) this).I(current.r()) == 0) {
							message.I("Cannot find XMLElement \"{1}\" with URI \"{0}\".");
							message.iS("{0}", current.t());
							message.iS("{1}", current.y());
						} else {
							message.I("Failed to match digest value for the reference with URI \"{0}\": Expected \"{1}\" but was \"{2}\".");
							message.iS("{0}", current.t());
							message.iS("{1}", expected.F());
							message.iS("{2}", current.r());
						}

						this.h(this.Gd("Error matching digest {0} value:", index));
						this.h(message.F());
						throw new oeJ(603, message.F());
					}
				}

				index++;
			}
		}
		/// <summary>
		/// Computes digests for signing in the same single pass, with no expected values. A
		/// reference whose digest is still empty after the stream throws error 603, because its
		/// element was not found.
		/// </summary>
		public void y(CmY signatureElement, bool optionA, bool optionB) {
			this.signature = signatureElement;
			int i = 0;
			CJC reference;
			while (i < this.signature.M.Count) {
				reference = (CJC) this.signature.M[i];
				reference.U("");
				reference.h(((Cmo) this).h(), false, optionA, optionB);
				i++;
			}

			this.GE(0, 0);
			this.h();
			this.GE(100, 0);
			owz empty = new owz();
			int index = 0;
			while (index < this.signature.M.Count) {
				CJC current = (CJC) this.signature.M[index];
				if (!current.h()) {
					if (empty.K(current.r())) {
						owz message = new owz();
						message.I("Failed to calculate digest value: Cannot find XMLElement \"{1}\" with URI \"{0}\".");
						message.iS("{0}", current.t());
						message.iS("{1}", current.y());
						throw new oeJ(603, message.F());
					}
				}

				index++;
			}
		}

		/// <summary>
		/// Every event's raw text is fed to every internal reference, so all digests are computed
		/// in one read of the document.
		/// </summary>
		protected internal override void wj(int eventType, string rawText, string info, string elementName, string data) {
			this.Gj(oeu.aT(rawText).Length, 0);
			int i = 0;
			while (i < this.signature.M.Count) {
				CJC reference = (CJC) this.signature.M[i];
				if (!reference.h()) {
					reference.h(rawText, false);
				}

				i++;
			}
		}

		/// <summary>
		/// Finishes each canonicalizer with an empty final chunk. That is when a digest is stored,
		/// so this must run before the digests are read.
		/// </summary>
		protected internal override void Ek() {
			int i = 0;
			while (i < this.signature.M.Count) {
				CJC reference = (CJC) this.signature.M[i];
				if (!reference.h()) {
					reference.h("", true);
				}

				i++;
			}

			base.Ek();
		}
	}

	/// <summary>
	/// Class for generating and verifying digital signatures.
	/// </summary>
	internal sealed class CJo : Cmu {
		/// <summary>
		/// Set to 2 while signing and 1 while verifying, and back to 0 when either ends.
		/// </summary>
		private int state;
		private int relationship;
		private oQm verifyCert;
		private oQm signingCert;
		private bool unusedFlag;
		internal static char[] mht;
		private CmY signature = new CmY();
		private oeo signatureElements = new oeo();
		private owz signatureXPath = new owz();
		private oeS hmacKey = new oeS();
		private Cwo unusedList = new Cwo();
		private Cna owner = null;
		/// <summary>
		/// Events are forwarded to the parent only when the parent is a Cna; with any other parent
		/// they are dropped. Errors thrown by the reset in the constructor are ignored.
		/// </summary>
		public CJo(object parent, object tag) : base(parent, tag) {
			if (parent is Cna) {
				this.owner = (Cna) parent;
			}

			try {
				this.kC();
			} catch (oeJ) {
			}

			this.unusedFlag = false;
		}
		public Cwo e() {
			return this.signature.M;
		}
		public oQm F() {
			return this.verifyCert;
		}
		public void e(oQm value) {
			this.verifyCert = value;
		}
		public oQm Q() {
			return this.signingCert;
		}
		public void F(oQm value) {
			this.signingCert = value;
		}
		public byte[] s() {
			return this.hmacKey.e();
		}
		/// <summary>
		/// Reads a setting when I() is true and writes it otherwise. SignerCertCount and
		/// SignerCertEncoded can only be read. An out-of-range SignerCertEncoded index returns an
		/// empty string. Names not handled here go to the base class.
		/// </summary>
		protected internal override string ub(oei setting) {
			if (setting.e("SignatureID")) {
				if (setting.I()) {
					return this.K();
				}

				this.a(setting.L());
			} else if (setting.e("SignatureXML")) {
				if (setting.I()) {
					return this.I();
				}

				this.h(setting.L());
			} else if (setting.e("KeyInfoXML")) {
				if (setting.I()) {
					return this.signature.A.u.F();
				}

				this.signature.A.u.I(setting.L());
			} else if (setting.e("KeyName")) {
				if (setting.I()) {
					return this.signature.A.mgb.F();
				}

				this.signature.A.mgb.I(setting.L());
			} else if (setting.e("SignatureRelationship")) {
				if (setting.I()) {
					return this.relationship.ToString() ?? "";
				}

				this.relationship = setting.e();
			} else if (setting.e("SignerCertCount") && setting.I()) {
				return this.signature.A.A.V().ToString() ?? "";
			} else if (setting.e("SignerCertEncoded") && setting.I()) {
				int index = setting.s();
				if (index < 0 || !(index < this.signature.A.A.V())) return "";
				return this.signature.A.A.g(index);
			} else if (setting.e("WSTrustXMLSig")) {
				if (setting.I()) return this.signature.mhj.ToString() ?? "";
				this.signature.mhj = setting.y();
			} else {
				return base.ub(setting);
			}

			return "";
		}

		public override void FireError(int code, string description) {
			if (this.owner != null) this.owner.FireError(code, description);
		}
		public void V(string signatureId, bool certFound) {
			if (this.owner != null) this.owner.FireSignatureInfo(signatureId, certFound);
		}
		public override void FireStatus(string message) {
			if (this.owner != null) this.owner.FireStatus(message);
		}
		public override void FireProgress(long total, int percent, int step, bool[] cancel) {
			if (this.owner != null) this.owner.FireProgress(total, percent, step, cancel);
		}
		public int a() {
			return this.e(this.signature.mhh.F());
		}
		public string h() {
			return this.signature.H.F();
		}
		public string K() {
			return this.signature.mhg.F();
		}
		public string I() {
			return this.signature.Q.F();
		}
		public string N() {
			return this.signatureXPath.F();
		}
		public void Q(int value) {
			this.Gi(value, this.mez);
			this.signature.mhh.I(this.mez.F());
		}

		public void s(string value) {
			this.signature.H.I(value);
		}

		public void a(string value) {
			this.signature.mhg.I(value);
		}
		public void h(string value) {
			this.signature.Q.I(value);
		}
		public void K(string value) {
			this.signatureXPath.I(value);
		}
		public void I(byte[] value) {
			this.hmacKey.B(value);
		}

		/// <summary>
		/// Resets the component to its initial state. The null checks are needed because the base
		/// constructor can call this before the field initializers of this class have run.
		/// </summary>
		public override void kC() {
			base.kC();
			this.state = 1;
			this.relationship = 0;
			if (this.signature == null) this.signature = new CmY();
			if (this.signatureElements == null) this.signatureElements = new oeo();
			if (this.hmacKey == null) this.hmacKey = new oeS();
			if (this.signatureXPath == null) this.signatureXPath = new owz();
			this.signatureElements.W();
			this.hmacKey.Q();
			this.F(2);
			this.signature.kp();
			this.signature.a(((Cmo) this).h());
			this.signatureXPath.I("/");
		}
		/// <summary>
		/// Signing flow. If no reference was added, one default reference is used for the whole
		/// document and removed again in the finally block. The order matters: digests must exist
		/// before the SignedInfo is built, and the signature value is computed over that SignedInfo
		/// while the document is rewritten.
		/// </summary>
		public void r() {
			this.state = 2;
			base.h("Starting to sign XML.");
			bool addedDefault = false;
			try {
				addedDefault = this.signature.M.Count == 0;
				if (addedDefault) {
					CJC reference = new CJC();
					this.signature.M.Add((object) reference);
				}

				if (this.mfk != null || this.mfx) {
					owz text = new owz();
					this.W(text);
					this.W(text.F());
				}

				this.c(0, 100, 0, 0);
				this.CalculateDigests();
				this.BuildSignature();
				this.AppendSignature();
				this.c(0, 100, 100, 0);
			} finally {
				base.h("Finished signing XML.");
				this.state = 0;
				if (addedDefault) this.signature.M.Clear();
				this.m(base.K());
				this.W("");
			}
		}
		/// <summary>
		/// Verification flow. Finding the signatures uses progress 0 to 50, and the signatures
		/// share 50 to 95 evenly. With three signatures the ranges are 50–65, 65–80 and 80–95. Any
		/// failure throws, so a return means every signature was verified.
		/// </summary>
		public void g() {
			this.state = 1;
			base.h("Starting to verify signature(s).");
			base.Q();
			try {
				if (this.mfk != null || this.mfx) {
					owz text = new owz();
					this.W(text);
					this.W(text.F());
				}

				this.c(0, 100, 0, 0);
				this.FindSignatures();
				this.c(50, 95, 0, 0);
				for (int i = 0; i < this.signatureElements.V(); i++) {
					int start = 50 + 45 * i / this.signatureElements.V();
					int end = 50 + 45 * (i + 1) / this.signatureElements.V();
					base.h(this.Gd("Verifying signature {0}:", i));
					this.xG(start);
					this.xo(end);
					this.VerifySignatureElement(this.signatureElements.g(i));
				}

				this.c(50, 95, 100, 0);
				this.c(0, 100, 100, 0);
			} finally {
				base.h("Finished verify signature(s).");
				this.state = 0;
				this.m(base.K());
				this.W("");
			}
		}
		/// <summary>
		/// Throws error 606 when the document contains no Signature element.
		/// </summary>
		private void FindSignatures() {
			CmT finder = new CmT();
			this.N(5);
			base.r(45);
			finder.a(((Cmo) this).h());
			finder.z(this);
			finder.r(this.signatureElements);
			if (this.signatureElements.V() == 0) throw new oeJ(606, "Cannot find a valid signature in the XML document.");
		}
		/// <summary>
		/// Verifies one Signature element. The signature is reset but its key info state is kept,
		/// then the XML is parsed. The certificate found in KeyInfo replaces verifyCert only when
		/// A.J reports one was found; otherwise the certificate already set is used. Digests take
		/// 35% to 65% of this signature's progress range, so a range of 50–65 gives 55–59.
		/// </summary>
		private void VerifySignatureElement(string signatureXml) {
			int rangeStart = this.c();
			int rangeEnd = ((Cmo) this).K();
			if (this.verifyCert == null) {
				this.verifyCert = new oQm();
			}

			oQm certificate = new oQm();
			this.signature.g(true);
			this.J("");
			this.signature.Q.I(signatureXml);
			this.GE(10, 0);
			this.signature.a(this, certificate);
			this.GE(30, 0);
			if (this.signature.A.J) {
				this.verifyCert = certificate;
			}

			base.K("Firing SignatureInfo event.");
			// The SignatureInfo event runs after parsing and before any check, so a handler can
			// look at the references or set a certificate or key before they are verified.
			this.V(this.K(), this.signature.A.J);
			base.K("SignatureInfo event has returned. The current references are:");
			this.signature.e();

			this.N(rangeStart + (rangeEnd - rangeStart) * 35 / 100);
			base.r(rangeStart + (rangeEnd - rangeStart) * 65 / 100);
			this.VerifyDigests();
			this.N(rangeStart);
			base.r(rangeEnd);
			this.VerifySignatureValue();
		}
		private void VerifyDigests() {
			base.h("Verifying digest value for all references.");
			CJS verifier = new CJS();
			verifier.a(((Cmo) this).h());
			verifier.z(this);
			verifier.O(this.signature, base.e(), base.F());
			base.h("Finished verifying digest value for all references.");
		}
		/// <summary>
		/// Canonicalizes the SignedInfo of the parsed Signature and checks its signature value with
		/// the algorithm named in H. RSA and DSA need a usable verifyCert, or error 611 is thrown.
		/// Unknown algorithm names throw error 602. A failed check throws error 604.
		/// </summary>
		private void VerifySignatureValue() {
			base.h("Starting to verify signature value.");
			Cue rsa = new Cue(null, new object());
			Cax dsa = new Cax(null, new object());
			Cal ecdsa = new Cal(null, new object());
			Cuo hmac = new Cuo(null, new object());
			owz signedInfo = new owz();
			Cmi canonicalizer = new Cmi();
			int kind = -1;
			this.GE(70, 0);
			canonicalizer.a(((Cmo) this).h());
			canonicalizer.a(this.signature.mhh.F(), "SignedInfo", base.e(), base.F(), this.signature.B.F());
			canonicalizer.X(this.signature.Q.F(), true);
			signedInfo.I(canonicalizer.W());
			string algorithm = this.signature.H.F();
			if (Cmo.GM(algorithm, "RSA-SHA256")) {
				rsa.Q(2);
				kind = 0;
			} else if (Cmo.GM(algorithm, "RSA-SHA1")) {
				rsa.Q(0);
				kind = 0;
			} else if (Cmo.GM(algorithm, "RSA-SHA224")) {
				rsa.Q(1);
				kind = 0;
			} else if (Cmo.GM(algorithm, "RSA-SHA384")) {
				rsa.Q(3);
				kind = 0;
			} else if (Cmo.GM(algorithm, "RSA-SHA512")) {
				rsa.Q(4);
				kind = 0;
			} else if (Cmo.GM(algorithm, "RSA-MD5")) {
				rsa.Q(7);
				kind = 0;
			} else if (Cmo.GM(algorithm, "DSA-SHA1")) {
				dsa.K(0);
				kind = 1;
			} else if (Cmo.GM(algorithm, "HMAC-SHA1")) {
				kind = 2;
			} else if (Cmo.GM(algorithm, "ECDSA-SHA1")) {
				ecdsa.r(0);
				kind = 3;
			} else if (Cmo.GM(algorithm, "ECDSA-SHA224")) {
				ecdsa.r(1);
				kind = 3;
			} else if (Cmo.GM(algorithm, "ECDSA-SHA256")) {
				ecdsa.r(2);
				kind = 3;
			} else if (Cmo.GM(algorithm, "ECDSA-SHA384")) {
				ecdsa.r(3);
				kind = 3;
			} else if (Cmo.GM(algorithm, "ECDSA-SHA512")) {
				ecdsa.r(4);
				kind = 3;
			} else {
				throw new oeJ(602, Gb("Signature algorithm '{0}' is not supported.", algorithm));
			}

			byte[] data = oeu.aT(signedInfo.F());
			byte[] signatureBytes = oeu.J(this.signature.mhi.F());
			if (kind == 0 || kind == 1) {
				if (!this.g(this.verifyCert)) {
					throw new oeJ(611, "Failed to parse certificate: KeyInfo does not contain X509Data or KeyValue.");
				}
			}

			if (kind == 0) {
				rsa.P(this.verifyCert);
				rsa.F(signatureBytes);
				rsa.h(data);
				if (!rsa.Ju()) {
					throw new oeJ(604, "Failed to verify signature using SignerCert.");
				}
			} else if (kind == 1) {
				dsa.s(this.verifyCert);
				dsa.c(signatureBytes);
				dsa.P(data);
				if (!dsa.U()) {
					throw new oeJ(604, "Failed to verify signature using SignerCert.");
				}
			} else if (kind == 3) {
				ecdsa.fB(this.verifyCert);
				ecdsa.W(signatureBytes);
				ecdsa.e(data);
				if (!ecdsa.sI()) {
					throw new oeJ(604, "Failed to verify signature using SignerCert.");
				}
			} else {
				// HMAC is checked by computing the value over the canonical SignedInfo with the
				// stored key and comparing its encoded text with the SignatureValue text. If no
				// key is set, error 604 is thrown before anything is computed.
				owz computed = new owz();
				hmac.B(false);
				hmac.m(11);
				hmac.V(data);
				if (this.hmacKey.B() > 0) {
					hmac.J(this.hmacKey.e());
				} else {
					throw new oeJ(604, "Failed to verify signature: no HMAC key specified.");
				}

				hmac.I();
				computed.I(oeu.al(oeu.a(hmac.Q(), false)));
				if (!computed.K(this.signature.mhi.F())) {
					throw new oeJ(604, "Failed to verify signature.");
				}
			}

			base.h("Finished verifying signature value.");
			this.GE(90, 0);
		}

		private void CalculateDigests() {
			CJS calculator = new CJS();
			this.N(5);
			base.r(45);
			calculator.a(((Cmo) this).h());
			calculator.z(this);
			calculator.y(this.signature, base.e(), base.F());
		}
		/// <summary>
		/// KeyInfo is filled before s() so the first build of the Signature already contains it.
		/// The signature value is added later by Cmz.
		/// </summary>
		private void BuildSignature() {
			this.c(50, 70, 0, 0);
			this.SetKeyInfo();
			this.signature.s();
			this.c(50, 70, 100, 0);
		}
		/// <summary>
		/// The certificate's encoded form has its line breaks removed. Text containing an X509Data
		/// element goes to one KeyInfo field of A and any other text to another. With no signing
		/// certificate, KeyInfo is left as it was.
		/// </summary>
		private void SetKeyInfo() {
			if (this.signingCert != null) {
				owz keyInfo = new owz();
				keyInfo.g(this.signingCert.e(false));
				keyInfo.iS("\r\n", "");
				if (keyInfo.st("<X509Data>")) {
					this.signature.A.k.I(keyInfo.F());
				} else {
					this.signature.A.C.I(keyInfo.F());
				}
			}
		}
		/// <summary>
		/// Streams the document a second time. Cmz computes the signature value and inserts the
		/// Signature element at the XPath, with progress 75 to 95.
		/// </summary>
		private void AppendSignature() {
			Cmz appender = new Cmz();
			this.N(75);
			base.r(95);
			this.xi(true);
			appender.a(((Cmo) this).h());
			appender.z(this);
			appender.a(this, this.signatureXPath.F(), this.relationship, base.e(), base.F(), this.signature, this.signingCert, this.hmacKey);
		}
	}

	/// <summary>
	/// Class describing one reference of a signature and computing its digest value.
	/// </summary>
	internal sealed class CJC : System.ICloneable {
		private owz element = new owz();
		private owz uri = new owz();
		private owz digestAlgorithm = new owz();
		private owz digestValue = new owz();
		private owz transforms = new owz();
		private owz prefixLists = new owz();
		/// <summary>
		/// Set only to false by O(), and never changed in the code shown here. While it is false,
		/// CJS and s() treat the reference as internal.
		/// </summary>
		private bool external;
		private Cma canonicalizer = new Cma();
		/// <summary>
		/// Sets up the canonicalizer pipeline for this reference before a document pass. The digest
		/// algorithm is chosen, then each listed transform is added in order. An enveloped
		/// transform only excludes Signature elements when verifying, because the signature is not
		/// in the document yet while signing. A final C14N step is always added. Without any
		/// non-enveloped transform, the element path is applied directly.
		/// </summary>
		public void h(Cmn logger, bool verifying, bool optionA, bool optionB) {
			oeo transformList = new oeo();
			oeo prefixList = new oeo();
			this.canonicalizer.kp();
			this.canonicalizer.a(logger);
			this.canonicalizer.X(0L);
			this.canonicalizer.r(this.N());
			this.canonicalizer.J(this.P(), ",", transformList);
			this.canonicalizer.r(this.a(), ",", prefixList);
			bool hasTransform = false;
			bool lastEnveloped = false;
			int index = 0;
			while (index < transformList.V()) {
				if (Cmo.GM("ENVELOPED", transformList.g(index))) {
					lastEnveloped = true;
					if (verifying) {
						this.canonicalizer.r("Signature", 1);
					}
				} else {
					lastEnveloped = false;
					hasTransform = true;
					this.canonicalizer.a(transformList.g(index), this.y(), optionA, optionB, prefixList.g(index));
				}

				index++;
			}

			// If the enveloped transform was last, optionA is forced to true for the final C14N
			// step.
			if (lastEnveloped) {
				optionA = true;
			}

			this.canonicalizer.a("C14N", "", optionA, optionB, "");
			if (!hasTransform) this.canonicalizer.r(this.y(), 0);
		}
		public CJC(string elementValue, string uriValue, string digestAlgorithmValue, string digestValueValue, string transformsValue) {
			this.O();
			this.element.I(elementValue);
			this.uri.I(uriValue);
			this.digestAlgorithm.I(digestAlgorithmValue);
			this.digestValue.I(digestValueValue);
			this.transforms.I(transformsValue);
		}
		public CJC() {
			this.O();
		}
		/// <summary>
		/// Defaults: the root path "/", no URI, SHA1 digest, a single C14N transform, no prefix
		/// lists, internal.
		/// </summary>
		public void O() {
			this.element.I("/");
			this.uri.s();
			this.digestAlgorithm.I("SHA1");
			this.digestValue.s();
			this.transforms.I("C14N");
			this.prefixLists.s();
			this.external = false;
		}

		/// <summary>
		/// A digest is stored only on the finishing call, and only if the canonicalizer reported
		/// output. Otherwise the digest stays empty, which CJS reads as the element not being
		/// found.
		/// </summary>
		public void h(string text, bool finished) {
			this.canonicalizer.X(text, finished);
			if (finished) {
				if (this.canonicalizer.e() > 0L) {
					this.U(this.canonicalizer.W());
				}
			}
		}
		public string y() {
			return this.element.F();
		}
		public string t() {
			return this.uri.F();
		}
		public string N() {
			return this.digestAlgorithm.F();
		}
		public string r() {
			return this.digestValue.F();
		}
		public string P() {
			return this.transforms.F();
		}
		public string a() {
			return this.prefixLists.F();
		}
		public bool h() {
			return this.external;
		}
		public void J(string value) {
			this.element.I(value);
		}
		public void V(string value) {
			this.uri.I(value);
		}
		public void m(string value) {
			this.digestAlgorithm.I(value);
		}
		public void U(string value) {
			this.digestValue.I(value);
		}
		public void h(string value) {
			this.transforms.I(value);
		}
		public void F(string value) {
			this.prefixLists.I(value);
		}
		/// <summary>
		/// Prefix lists are copied separately because the constructor does not take them. The copy
		/// is always internal, since O() resets that flag.
		/// </summary>
		public object Clone() {
			CJC copy = new CJC(this.element.F(), this.uri.F(), this.digestAlgorithm.F(), this.digestValue.F(), this.transforms.F());
			copy.F(this.a());
			return copy;
		}
	}
}
