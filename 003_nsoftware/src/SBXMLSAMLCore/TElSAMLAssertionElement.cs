/*
 * Holds a SAML assertion in memory and converts it to and from an XML DOM element. LoadFromXML
 * accepts both the SAML 1.0 and 2.0 dialects. It fills the scalar fields, the optional Issuer,
 * Signature, Subject, Conditions and Advice objects and the statement list, and it calls the
 * signature handler's Unprotect when a signature is present. SaveToXML always writes the 2.0 form,
 * appends the children in a fixed order and calls Protect last when Signed is set. The instance
 * owns its child objects and statements: Cleanup frees them, and Clear, Destroy and a clearing
 * load all go through it.
 */
using System;
using SBXMLCore;
using SBXMLSig;

namespace SBXMLSAMLCore {
	public class TElSAMLAssertionElement : TElSAMLAssertionType {
		// internal data
		protected internal bool FSigned;
		protected internal string FVersion;
		protected internal string FID;
		protected internal DateTime FIssueInstant;
		protected internal TElSAMLIssuerElement FIssuer;
		/// <summary>
		/// Read-only from outside; only LoadFromXML creates it.
		/// </summary>
		protected internal SBXMLSig.TElXMLSignature FSignature;
		protected internal TElSAMLSubjectElement FSubject;
		protected internal TElSAMLConditionsElement FConditions;
		protected internal TElSAMLAdviceElement FAdvice;
		/// <summary>
		/// Holds TElSAMLStatementAbstractType objects in document order. The list is owned here:
		/// Destroy frees the list, while Cleanup frees only its entries.
		/// </summary>
		protected internal SBLists.ArrayList FStatements;

		/// <summary>
		/// Frees the owned child objects and statements and resets the flag and the strings. It
		/// keeps the statement list itself, so the instance can be loaded again. Objects passed in
		/// through the setters or AddStatement are freed here too.
		/// </summary>
		internal void Cleanup() {
			TElSAMLStatementAbstractType Statement;
			object tempObj;
			int i;
			tempObj = FIssuer;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FIssuer = (TElSAMLIssuerElement)tempObj;
			tempObj = FSignature;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FSignature = (SBXMLSig.TElXMLSignature)tempObj;
			tempObj = FSubject;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FSubject = (TElSAMLSubjectElement)tempObj;
			tempObj = FConditions;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FConditions = (TElSAMLConditionsElement)tempObj;
			tempObj = FAdvice;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FAdvice = (TElSAMLAdviceElement)tempObj;
			FSigned = false;
			SBUtils.__Global.ReleaseString(ref FVersion);
			SBUtils.__Global.ReleaseString(ref FID);
			int lastIndex = FStatements.Count - 1;
			i = 0;
			// Guards the do-while so that an empty list (lastIndex -1) runs no iterations.
			if (i <= lastIndex) {
				do {
					Statement = (TElSAMLStatementAbstractType)(FStatements[i]);
					tempObj = Statement;
					// Only the local copy is set to nil; the list still holds the freed references
					// until the Clear call below empties it.
					SBUtils.__Global.FreeAndNil(ref tempObj);
					Statement = (TElSAMLStatementAbstractType)tempObj;
					i++;
				} while (i != lastIndex + 1);
			}
			FStatements.Clear();
		}

		/// <summary>
		/// Returns null instead of throwing for an out-of-range index, for example Index 3 on a
		/// list of two items.
		/// </summary>
		protected internal TElSAMLStatementAbstractType GetStatement(int Index) {
			TElSAMLStatementAbstractType result;
			if (Index >= 0 && Index < FStatements.Count) {
				result = (TElSAMLStatementAbstractType)(FStatements[Index]);
			} else {
				result = null;
			}
			return result;
		}

		protected internal int GetStatementCount() {
			int result = FStatements.Count;
			return result;
		}

		public TElSAMLAssertionElement() {
			FStatements = new SBLists.ArrayList();
			// New assertions default to version 2.0, which matches the namespace that SaveToXML
			// writes.
			FVersion = "2.0";
			FSigned = false;
		}

		/// <summary>
		/// Unlike Clear, this also frees the statement list, so the instance cannot hold statements
		/// afterwards.
		/// </summary>
		public override void Destroy() {
			TElSAMLAssertionElement _Self = this;
			_Self.Cleanup();
			object tempObj;
			tempObj = FStatements;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FStatements = (SBLists.ArrayList)tempObj;
			SBUtils.__Global.ReleaseString(ref FVersion);
			base.Destroy();
		}

		public override void Clear() {
			TElSAMLAssertionElement _Self = this;
			_Self.Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element) {
			TElSAMLAssertionElement _Self = this;
			_Self.LoadFromXML(Element, true);
		}

		/// <summary>
		/// With ClearBefore false, an existing child is replaced only where the element has a
		/// matching child, and the loaded statements are appended to those already held.
		/// </summary>
		public void LoadFromXML(TElXMLDOMElement Element, bool ClearBefore) {
			TElXMLDOMNode Node;
			TElXMLDOMElement tElem;
			object tempObj;
			TElSAMLStatementAbstractType newSt;
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			// These checks run before Clear, so a rejected element leaves the current contents
			// untouched.
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			if (Element.LocalName != "Assertion") {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			if (ClearBefore) {
				Clear();
			}
			FXMLElement = Element;
			// A missing Version is an error only outside the SAML 1.0 namespace; a 1.0 assertion
			// without Version loads without error and FVersion is not taken from the element.
			Node = Element.Attributes.GetNamedItem("Version");
			if (Node != null) {
				FVersion = ((TElXMLDOMAttr)Node).Value;
			} else if (Element.NamespaceURI != "urn:oasis:names:tc:SAML:1.0:assertion") {
				throw new EElSAMLError("Missing required attribute");
			}
			Node = Element.Attributes.GetNamedItem("ID");
			if (Node != null) {
				FID = ((TElXMLDOMAttr)Node).Value;
			} else {
				// SAML 1.0 names the identifier AssertionID. A 1.0 assertion with only
				// AssertionID="a1" gets FID "a1", while a 2.0 assertion without ID throws even if
				// AssertionID is present.
				if (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion") {
					Node = Element.Attributes.GetNamedItem("AssertionID");
				}
				if (Node != null) {
					FID = ((TElXMLDOMAttr)Node).Value;
				} else {
					throw new EElSAMLError("Missing required attribute");
				}
			}
			Node = Element.Attributes.GetNamedItem("IssueInstant");
			if (Node != null) {
				FIssueInstant = SBXMLUtils.__Global.XMLStringToDateTime(((TElXMLDOMAttr)Node).Value);
			} else {
				throw new EElSAMLError("Missing required attribute");
			}
			// The Issuer child is looked up in the 2.0 namespace first, then in 1.0.
			tElem = __Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (tElem == null) {
				tElem = __Global.SamlFindChildElement(Element, "Issuer", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (tElem != null) {
				tempObj = FIssuer;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FIssuer = (TElSAMLIssuerElement)tempObj;
				FIssuer = new TElSAMLIssuerElement();
				FIssuer.LoadFromXML(tElem);
			} else {
				// A 1.0 assertion may carry the issuer as an attribute; it becomes a
				// TElSAMLIssuerElement that holds only the value.
				if (Element.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion") {
					Node = Element.Attributes.GetNamedItem("Issuer");
					if (Node != null) {
						tempObj = FIssuer;
						SBUtils.__Global.FreeAndNil(ref tempObj);
						FIssuer = (TElSAMLIssuerElement)tempObj;
						FIssuer = new TElSAMLIssuerElement();
						FIssuer.Value = ((TElXMLDOMAttr)Node).Value;
					}
				}
				// With ClearBefore false, an Issuer kept from an earlier load satisfies this
				// check.
				if (FIssuer == null) {
					throw new EElSAMLError("Missing required element");
				}
			}
			tElem = __Global.SamlFindChildElement(Element, "Signature", "http://www.w3.org/2000/09/xmldsig#");
			if (tElem != null) {
				FSigned = true;
				tempObj = FSignature;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FSignature = (SBXMLSig.TElXMLSignature)tempObj;
				FSignature = new SBXMLSig.TElXMLSignature();
				FSignature.LoadFromXML(tElem);
				if (FHandler != null && FHandler is TElSAMLSignatureHandler) {
					// Unprotect runs only when the handler is a signature handler. Its out value
					// overwrites tElem, which the Subject lookup below reassigns.
					FHandler.Unprotect(Element.OwnerDocument, Element, out tElem);
				}
			}
			tElem = __Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (tElem == null) {
				tElem = __Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (tElem != null) {
				tempObj = FSubject;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FSubject = (TElSAMLSubjectElement)tempObj;
				FSubject = new TElSAMLSubjectElement();
				FSubject.LoadFromXML(tElem);
			}
			tElem = __Global.SamlFindChildElement(Element, "Conditions", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (tElem == null) {
				tElem = __Global.SamlFindChildElement(Element, "Conditions", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (tElem != null) {
				tempObj = FConditions;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FConditions = (TElSAMLConditionsElement)tempObj;
				FConditions = new TElSAMLConditionsElement();
				FConditions.LoadFromXML(tElem);
			}
			tElem = __Global.SamlFindChildElement(Element, "Advice", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (tElem == null) {
				tElem = __Global.SamlFindChildElement(Element, "Advice", "urn:oasis:names:tc:SAML:1.0:assertion");
			}
			if (tElem != null) {
				tempObj = FAdvice;
				SBUtils.__Global.FreeAndNil(ref tempObj);
				FAdvice = (TElSAMLAdviceElement)tempObj;
				FAdvice = new TElSAMLAdviceElement();
				FAdvice.LoadFromXML(tElem);
			}
			// Only direct children are scanned, so statements keep their document order. Other
			// elements, such as Issuer or Signature, match none of the branches and are skipped.
			Node = Element.FirstChild;
			while (Node != null) {
				if (Node is TElXMLDOMElement) {
					// The authentication and authorization decision statements are named differently
					// in each dialect; the attribute statement shares its name across 1.0 and 2.0.
					if ((((Node.LocalName == "AuthnStatement") && (Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion")) || ((Node.LocalName == "AuthenticationStatement") && (Node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")))) {
						newSt = new TElSAMLAuthnStatementElement();
						newSt.LoadFromXML(Node as TElXMLDOMElement);
						FStatements.Add(newSt);
					} else if ((((Node.LocalName == "AuthzDecisionStatement") && ((Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion") || (Node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion"))) || ((Node.LocalName == "AuthorizationDecisionStatement") && (Node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion")))) {
						newSt = new TElSAMLAuthzDecisionStatementElement();
						newSt.LoadFromXML(Node as TElXMLDOMElement);
						FStatements.Add(newSt);
					} else if ((((Node.LocalName == "AttributeStatement") && ((Node.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion") || (Node.NamespaceURI == "urn:oasis:names:tc:SAML:1.0:assertion"))))) {
						newSt = new TElSAMLAttributeStatementElement();
						newSt.LoadFromXML(Node as TElXMLDOMElement);
						FStatements.Add(newSt);
					}
				}
				Node = Node.NextSibling;
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
			TElXMLDOMElement tElem;
			TElXMLDOMElement Result;
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			// The assertion is always written in the 2.0 namespace with the custom prefix,
			// whichever dialect it was loaded from.
			Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "Assertion", FCustomPrefix);
			Result.SetAttribute("Version", FVersion);
			Result.SetAttribute("ID", FID);
			Result.SetAttribute("IssueInstant", __Global.DateTimeToString(FIssueInstant));
			// An Issuer must be assigned before saving; unlike the other children, it is not
			// treated as optional here.
			FIssuer.CustomPrefix = FCustomPrefix;
			tElem = FIssuer.SaveToXML(Document);
			Result.AppendChild(tElem);
			// Children follow a fixed order: Issuer, Subject, Conditions, Advice, then the
			// statements.
			if (FSubject != null) {
				FSubject.CustomPrefix = FCustomPrefix;
				tElem = FSubject.SaveToXML(Document);
				Result.AppendChild(tElem);
			}
			if (FConditions != null) {
				FConditions.CustomPrefix = FCustomPrefix;
				tElem = FConditions.SaveToXML(Document);
				Result.AppendChild(tElem);
			}
			if (FAdvice != null) {
				FAdvice.CustomPrefix = FCustomPrefix;
				tElem = FAdvice.SaveToXML(Document);
				Result.AppendChild(tElem);
			}
			int lastIndex = FStatements.Count - 1;
			int i = 0;
			if (i <= lastIndex) {
				do {
					// When an attribute statement is present, the xsi and xs namespace
					// declarations are placed on the assertion element. With two such statements
					// the same two attributes are set twice, which leaves one copy of each.
					if ((TElSAMLStatementAbstractType)(FStatements[i]) is TElSAMLAttributeStatementElement) {
						Result.SetAttributeNS("", "xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
						Result.SetAttributeNS("", "xmlns:xs", "http://www.w3.org/2001/XMLSchema");
					}
					(FStatements[i] as TElSAMLStatementAbstractType).CustomPrefix = FCustomPrefix;
					tElem = (FStatements[i] as TElSAMLStatementAbstractType).SaveToXML(Document);
					Result.AppendChild(tElem);
					i++;
				} while (i != lastIndex + 1);
			}
			// Protect runs after every child is appended, so it receives the finished element.
			if (FSigned && FHandler != null && FHandler is TElSAMLSignatureHandler) {
				FHandler.Protect(Document, Result);
			}
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && (Result != null)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}

		/// <summary>
		/// Setting this to true makes SaveToXML sign through the handler; it does not create a
		/// Signature object itself.
		/// </summary>
		public bool Signed {
			get {
				bool result = FSigned;
				return result;
			}
			set {
				FSigned = value;
			}
		}

		public string Version {
			get {
				string result = FVersion;
				return result;
			}
			set {
				FVersion = value;
			}
		}

		public string ID {
			get {
				string result = FID;
				return result;
			}
			set {
				FID = value;
			}
		}

		public DateTime IssueInstant {
			get {
				DateTime result = FIssueInstant;
				return result;
			}
			set {
				FIssueInstant = value;
			}
		}

		/// <summary>
		/// Assigning replaces the reference without freeing the previous object; the new object
		/// becomes owned and is freed by Cleanup.
		/// </summary>
		public TElSAMLIssuerElement Issuer {
			get {
				TElSAMLIssuerElement result = FIssuer;
				return result;
			}
			set {
				FIssuer = value;
			}
		}

		public SBXMLSig.TElXMLSignature Signature {
			get {
				SBXMLSig.TElXMLSignature result = FSignature;
				return result;
			}
		}

		public TElSAMLSubjectElement Subject {
			get {
				TElSAMLSubjectElement result = FSubject;
				return result;
			}
			set {
				FSubject = value;
			}
		}

		public TElSAMLConditionsElement Conditions {
			get {
				TElSAMLConditionsElement result = FConditions;
				return result;
			}
			set {
				FConditions = value;
			}
		}

		public TElSAMLAdviceElement Advice {
			get {
				TElSAMLAdviceElement result = FAdvice;
				return result;
			}
			set {
				FAdvice = value;
			}
		}

		/// <summary>
		/// Returns the new statement's index; the list takes ownership, so Cleanup frees the
		/// statement.
		/// </summary>
		public int AddStatement(TElSAMLStatementAbstractType St) {
			int result = FStatements.Add(St);
			return result;
		}

		/// <summary>
		/// Out-of-range indexes are ignored. The removed statement is not freed and is no longer
		/// owned.
		/// </summary>
		public void RemoveStatement(int Index) {
			if (Index >= 0 && Index < FStatements.Count) {
				FStatements.RemoveAt(Index);
			}
		}

		[System.Runtime.CompilerServices.IndexerName("Statements")]
		public TElSAMLStatementAbstractType this[int Index] {
			get {
				TElSAMLStatementAbstractType result;
				TElSAMLAssertionElement _Self = this;
				result = _Self.GetStatement(Index);
				return result;
			}
		}

		public int StatementCount {
			get {
				int result;
				TElSAMLAssertionElement _Self = this;
				result = _Self.GetStatementCount();
				return result;
			}
		}
	}
}
