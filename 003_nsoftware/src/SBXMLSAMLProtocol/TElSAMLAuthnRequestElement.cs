/*
 * Models a SAML 2.0 protocol AuthnRequest, reading and writing its optional attributes and child
 * elements on top of the request base class. Absence is tracked with markers: empty strings, -1
 * for the two service indexes, and the UseForceAuthn and UseIsPassive flags for the two booleans.
 * LoadFromXML lets the base class read first and then stores only what the element contains.
 * SaveToXML mirrors it: it writes each attribute only when its marker says the value is set,
 * appends the children and finally calls DoAfterSave. Cleanup frees the five child objects and
 * restores the markers.
 */
using SBXMLCore;
using SBXMLSAMLCore;

namespace SBXMLSAMLProtocol {
	public class TElSAMLAuthnRequestElement : TElSAMLRequestAbstractType {
		// internal data
		protected internal bool FForceAuthn;
		/// <summary>
		/// Decides whether ForceAuthn is written; SaveToXML does not look at FForceAuthn on its
		/// own.
		/// </summary>
		protected internal bool FUseForceAuthn;
		protected internal bool FIsPassive;
		protected internal bool FUseIsPassive;
		protected internal string FProtocolBinding;
		/// <summary>
		/// -1 means the attribute is absent; any value that has been set lies in 0..65535.
		/// </summary>
		protected internal int FAssertionConsumerServiceIndex;
		protected internal string FAssertionConsumerServiceURL;
		protected internal int FAttributeConsumingServiceIndex;
		protected internal string FProviderName;
		protected internal SBXMLSAMLCore.TElSAMLSubjectElement FSubject;
		protected internal TElSAMLNameIDPolicyElement FNameIDPolicy;
		protected internal SBXMLSAMLCore.TElSAMLConditionsElement FConditions;
		protected internal TElSAMLRequestedAuthnContextElement FRequestedAuthnContext;
		protected internal TElSAMLScopingElement FScoping;

		/// <summary>
		/// Returns the request to the absent state: the strings are released, the five children
		/// freed, both indexes set back to -1 and both Use flags turned off, so SaveToXML writes
		/// none of them. FForceAuthn and FIsPassive keep their values, but the cleared flags keep
		/// them from being written.
		/// </summary>
		internal void Cleanup() {
			object tempObj;
			SBUtils.__Global.ReleaseString(ref FProtocolBinding);
			SBUtils.__Global.ReleaseString(ref FAssertionConsumerServiceURL);
			SBUtils.__Global.ReleaseString(ref FProviderName);
			tempObj = FSubject;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FSubject = (SBXMLSAMLCore.TElSAMLSubjectElement)tempObj;
			tempObj = FNameIDPolicy;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FNameIDPolicy = (TElSAMLNameIDPolicyElement)tempObj;
			tempObj = FConditions;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FConditions = (SBXMLSAMLCore.TElSAMLConditionsElement)tempObj;
			tempObj = FRequestedAuthnContext;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FRequestedAuthnContext = (TElSAMLRequestedAuthnContextElement)tempObj;
			tempObj = FScoping;
			SBUtils.__Global.FreeAndNil(ref tempObj);
			FScoping = (TElSAMLScopingElement)tempObj;
			FAssertionConsumerServiceIndex = -1;
			FAttributeConsumingServiceIndex = -1;
			FUseForceAuthn = false;
			FUseIsPassive = false;
		}

		/// <summary>
		/// Accepts 0..65535. For example, 70000 or -1 throws, so once set the index returns to -1
		/// only through Cleanup, that is, through Clear or Destroy.
		/// </summary>
		protected internal void SetAssertionConsumerServiceIndex(int Value) {
			if ((Value < 0 || Value > 65535)) {
				throw new SBXMLSAMLCore.EElSAMLError("Invalid attribute value");
			}
			FAssertionConsumerServiceIndex = Value;
		}

		/// <summary>
		/// Same range rule as the assertion consumer service index.
		/// </summary>
		protected internal void SetAttributeConsumingServiceIndex(int Value) {
			if ((Value < 0 || Value > 65535)) {
				throw new SBXMLSAMLCore.EElSAMLError("Invalid attribute value");
			}
			FAttributeConsumingServiceIndex = Value;
		}

		/// <summary>
		/// The empty strings and the -1 indexes are the markers that SaveToXML tests to leave
		/// attributes out.
		/// </summary>
		public TElSAMLAuthnRequestElement() {
			FElementName = "AuthnRequest";
			FProviderName = SBStrUtils.__Global.EmptyString;
			FProtocolBinding = SBStrUtils.__Global.EmptyString;
			FAssertionConsumerServiceURL = SBStrUtils.__Global.EmptyString;
			FAssertionConsumerServiceIndex = -1;
			FAttributeConsumingServiceIndex = -1;
		}

		public override void Destroy() {
			TElSAMLAuthnRequestElement _Self = this;
			_Self.Cleanup();
			base.Destroy();
		}

		public override void Clear() {
			TElSAMLAuthnRequestElement _Self = this;
			_Self.Cleanup();
			base.Clear();
		}

		/// <summary>
		/// Does not clear first: attributes and children that the element lacks keep their current
		/// values.
		/// </summary>
		public override void LoadFromXML(TElXMLDOMElement Element) {
			TElSAMLAuthnRequestElement _Self = this;
			TElXMLDOMNode Node;
			TElXMLDOMElement subTag;
			base.LoadFromXML(Element);
			Node = Element.Attributes.GetNamedItem("ForceAuthn");
			if (Node != null) {
				// The Use flag records that the attribute was present, so a later save writes it
				// back even when its value is false.
				FForceAuthn = SBXMLSAMLCore.__Global.XMLStrToBool(((TElXMLDOMAttr)Node).Value);
				FUseForceAuthn = true;
			}
			Node = Element.Attributes.GetNamedItem("IsPassive");
			if (Node != null) {
				FIsPassive = SBXMLSAMLCore.__Global.XMLStrToBool(((TElXMLDOMAttr)Node).Value);
				FUseIsPassive = true;
			}
			Node = Element.Attributes.GetNamedItem("ProtocolBinding");
			if (Node != null) {
				FProtocolBinding = ((TElXMLDOMAttr)Node).Value;
			}
			Node = Element.Attributes.GetNamedItem("AssertionConsumerServiceIndex");
			if (Node != null) {
				// Goes through the range-checked setter, so a value such as "70000" aborts the
				// load with an error after the earlier attributes have already been stored.
				_Self.SetAssertionConsumerServiceIndex(SBStrUtils.__Global.StrToInt(((TElXMLDOMAttr)Node).Value));
			}
			Node = Element.Attributes.GetNamedItem("AssertionConsumerServiceURL");
			if (Node != null) {
				FAssertionConsumerServiceURL = ((TElXMLDOMAttr)Node).Value;
			}
			Node = Element.Attributes.GetNamedItem("AttributeConsumingServiceIndex");
			if (Node != null) {
				_Self.SetAttributeConsumingServiceIndex(SBStrUtils.__Global.StrToInt(((TElXMLDOMAttr)Node).Value));
			}
			Node = Element.Attributes.GetNamedItem("ProviderName");
			if (Node != null) {
				FProviderName = ((TElXMLDOMAttr)Node).Value;
			}
			// Subject and Conditions are looked up in the assertion namespace and the other three
			// children in the protocol namespace; only the 2.0 namespaces are searched.
			subTag = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (subTag != null) {
				FSubject = new SBXMLSAMLCore.TElSAMLSubjectElement();
				FSubject.LoadFromXML(subTag);
			}
			subTag = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (subTag != null) {
				FNameIDPolicy = new TElSAMLNameIDPolicyElement();
				FNameIDPolicy.LoadFromXML(subTag);
			}
			subTag = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Conditions", "urn:oasis:names:tc:SAML:2.0:assertion");
			if (subTag != null) {
				FConditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
				FConditions.LoadFromXML(subTag);
			}
			subTag = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "RequestedAuthnContext", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (subTag != null) {
				FRequestedAuthnContext = new TElSAMLRequestedAuthnContextElement();
				FRequestedAuthnContext.LoadFromXML(subTag);
			}
			subTag = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Scoping", "urn:oasis:names:tc:SAML:2.0:protocol");
			if (subTag != null) {
				FScoping = new TElSAMLScopingElement();
				FScoping.LoadFromXML(subTag);
			}
		}

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter) {
			TElSAMLAuthnRequestElement _Self = this;
			TElXMLDOMElement subTag;
			TElXMLDOMElement Result;
			// The base class builds the element first; the attributes and children below are added
			// to it.
			Result = base.SaveToXML(Document, Formatter);
			if (FUseForceAuthn) {
				Result.SetAttribute("ForceAuthn", SBXMLSAMLCore.__Global.BoolToXMLStr(FForceAuthn));
			}
			if (FUseIsPassive) {
				Result.SetAttribute("IsPassive", SBXMLSAMLCore.__Global.BoolToXMLStr(FIsPassive));
			}
			// An empty string means not set, so these attributes are never written with an empty
			// value.
			if (FProtocolBinding != SBStrUtils.__Global.EmptyString) {
				Result.SetAttribute("ProtocolBinding", FProtocolBinding);
			}
			if (FAssertionConsumerServiceIndex != -1) {
				Result.SetAttribute("AssertionConsumerServiceIndex", SBStrUtils.__Global.IntToStr(FAssertionConsumerServiceIndex));
			}
			if (FAssertionConsumerServiceURL != SBStrUtils.__Global.EmptyString) {
				Result.SetAttribute("AssertionConsumerServiceURL", FAssertionConsumerServiceURL);
			}
			if (FAttributeConsumingServiceIndex != -1) {
				Result.SetAttribute("AttributeConsumingServiceIndex", SBStrUtils.__Global.IntToStr(FAttributeConsumingServiceIndex));
			}
			if (FProviderName != SBStrUtils.__Global.EmptyString) {
				Result.SetAttribute("ProviderName", FProviderName);
			}
			// Children go in the order Subject, NameIDPolicy, Conditions, RequestedAuthnContext,
			// Scoping, each only when it is assigned.
			if (FSubject != null) {
				subTag = FSubject.SaveToXML(Document, Formatter);
				Result.AppendChild(subTag);
			}
			if (FNameIDPolicy != null) {
				subTag = FNameIDPolicy.SaveToXML(Document, Formatter);
				Result.AppendChild(subTag);
			}
			if (FConditions != null) {
				subTag = FConditions.SaveToXML(Document, Formatter);
				Result.AppendChild(subTag);
			}
			if (FRequestedAuthnContext != null) {
				subTag = FRequestedAuthnContext.SaveToXML(Document, Formatter);
				Result.AppendChild(subTag);
			}
			if (FScoping != null) {
				subTag = FScoping.SaveToXML(Document, Formatter);
				Result.AppendChild(subTag);
			}
			// Called after every attribute and child is in place, so it receives the finished
			// element.
			_Self.DoAfterSave(Document, Result);
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone) && (Result != null)) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAuthnRequestElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			return Result;
		}

		/// <summary>
		/// Changing the value does not set UseForceAuthn; that flag must also be set, or the
		/// attribute is not written.
		/// </summary>
		public bool ForceAuthn {
			get {
				bool result = FForceAuthn;
				return result;
			}
			set {
				FForceAuthn = value;
			}
		}

		/// <summary>
		/// As with ForceAuthn, UseIsPassive must also be true for this value to be written.
		/// </summary>
		public bool IsPassive {
			get {
				bool result = FIsPassive;
				return result;
			}
			set {
				FIsPassive = value;
			}
		}

		public bool UseForceAuthn {
			get {
				bool result = FUseForceAuthn;
				return result;
			}
			set {
				FUseForceAuthn = value;
			}
		}

		public bool UseIsPassive {
			get {
				bool result = FUseIsPassive;
				return result;
			}
			set {
				FUseIsPassive = value;
			}
		}

		public string ProtocolBinding {
			get {
				string result = FProtocolBinding;
				return result;
			}
			set {
				FProtocolBinding = value;
			}
		}

		/// <summary>
		/// The setter applies the 0..65535 check, so assigning -1 throws instead of removing the
		/// attribute.
		/// </summary>
		public int AssertionConsumerServiceIndex {
			get {
				int result = FAssertionConsumerServiceIndex;
				return result;
			}
			set {
				TElSAMLAuthnRequestElement _Self = this;
				_Self.SetAssertionConsumerServiceIndex(value);
			}
		}

		public string AssertionConsumerServiceURL {
			get {
				string result = FAssertionConsumerServiceURL;
				return result;
			}
			set {
				FAssertionConsumerServiceURL = value;
			}
		}

		/// <summary>
		/// Same rule as AssertionConsumerServiceIndex: -1 cannot be assigned here.
		/// </summary>
		public int AttributeConsumingServiceIndex {
			get {
				int result = FAttributeConsumingServiceIndex;
				return result;
			}
			set {
				TElSAMLAuthnRequestElement _Self = this;
				_Self.SetAttributeConsumingServiceIndex(value);
			}
		}

		public string ProviderName {
			get {
				string result = FProviderName;
				return result;
			}
			set {
				FProviderName = value;
			}
		}

		/// <summary>
		/// Assigned children become owned and are freed by Cleanup; the previous object is not
		/// freed on assignment.
		/// </summary>
		public SBXMLSAMLCore.TElSAMLSubjectElement Subject {
			get {
				SBXMLSAMLCore.TElSAMLSubjectElement result = FSubject;
				return result;
			}
			set {
				FSubject = value;
			}
		}

		public TElSAMLNameIDPolicyElement NameIDPolicy {
			get {
				TElSAMLNameIDPolicyElement result = FNameIDPolicy;
				return result;
			}
			set {
				FNameIDPolicy = value;
			}
		}

		public SBXMLSAMLCore.TElSAMLConditionsElement Conditions {
			get {
				SBXMLSAMLCore.TElSAMLConditionsElement result = FConditions;
				return result;
			}
			set {
				FConditions = value;
			}
		}

		public TElSAMLRequestedAuthnContextElement RequestedAuthnContext {
			get {
				TElSAMLRequestedAuthnContextElement result = FRequestedAuthnContext;
				return result;
			}
			set {
				FRequestedAuthnContext = value;
			}
		}

		public TElSAMLScopingElement Scoping {
			get {
				TElSAMLScopingElement result = FScoping;
				return result;
			}
			set {
				FScoping = value;
			}
		}
	}
}
