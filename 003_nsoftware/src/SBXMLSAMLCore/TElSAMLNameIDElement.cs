/*
 * Holds a SAML name identifier, which is a text value plus optional NameQualifier,
 * SPNameQualifier, Format and SPProvidedID attributes, and converts it to and from an XML DOM
 * element. LoadFromXML accepts an element with either of two local names, clears the object, then
 * reads the attributes and text. SaveToXML writes them back in the SAML 2.0 assertion namespace
 * under the primary name only. Cleanup is shared by Clear, Assign and Destroy. CompareTo matches
 * on the five data fields and ignores the element names.
 */
using SBConstants;
using SBUtils;
using SBXMLDefs;
using SBXMLCore;


namespace SBXMLSAMLCore {
	public partial class TElSAMLNameIDElement : TElSAMLID
	{
		/// <summary>
		/// The constructor sets these two to "NameID" and "NameIdentifier". LoadFromXML accepts
		/// either name, but SaveToXML writes only FElementName.
		/// </summary>
		protected internal string FElementName;
		protected internal string FAltElementName;
		protected internal string FValue;
		protected internal string FNameQualifier;
		protected internal string FSPNameQualifier;
		protected internal string FFormat;
		protected internal string FSPProvidedID;
		
		
		/// <summary>
		/// Passes the five data fields to ReleaseString but leaves the two element names alone, so
		/// Clear and Assign keep the names and only Destroy releases them.
		/// </summary>
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FValue);
			SBUtils.__Global.ReleaseString(ref FNameQualifier);
			SBUtils.__Global.ReleaseString(ref FSPNameQualifier);
			SBUtils.__Global.ReleaseString(ref FFormat);
			SBUtils.__Global.ReleaseString(ref FSPProvidedID);
		}
		
		
		public TElSAMLNameIDElement() : base()
		{
			FElementName = "NameID";
			FAltElementName = "NameIdentifier";
			// LoadFromXML falls back to this same URN when the Format attribute is absent, so a
			// loaded element without Format ends up with the constructor's default.
			FFormat = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
			
			FValue = SBStrUtils.__Global.EmptyString;
			FNameQualifier = SBStrUtils.__Global.EmptyString;
			FSPNameQualifier = SBStrUtils.__Global.EmptyString;
			FSPProvidedID = SBStrUtils.__Global.EmptyString;
		}
		
		public override void Destroy()
		{
			TElSAMLNameIDElement tmp = this;
			tmp.Cleanup();
			SBUtils.__Global.ReleaseString(ref FElementName);
			SBUtils.__Global.ReleaseString(ref FAltElementName);
			base.Destroy();
		}
		
		public override void Assign(TElSAMLElement Other)
		{
			TElSAMLNameIDElement tmp = this;
			TElSAMLNameIDElement t;
			
			// The type is checked before base.Assign runs, so a wrong type throws before any state
			// on this object changes.
			if (!((object) Other is TElSAMLNameIDElement)) {
				throw new EElSAMLError("Invalid type cast");
			}
			
			base.Assign(Other);
			tmp.Cleanup();
			t = (object) Other as TElSAMLNameIDElement;
			FElementName = t.FElementName;
			FAltElementName = t.FAltElementName;
			FValue = t.FValue;
			FNameQualifier = t.FNameQualifier;
			FSPNameQualifier = t.FSPNameQualifier;
			FFormat = t.FFormat;
			FSPProvidedID = t.FSPProvidedID;
		}
		
		public override void Clear()
		{
			TElSAMLNameIDElement tmp = this;
			tmp.Cleanup();
			base.Clear();
		}
		
		/// <summary>
		/// Returns false when Other is null or not a name ID, since the is test fails for both. The
		/// element names are not compared, so two objects with equal data match even if one was
		/// loaded from "NameIdentifier".
		/// </summary>
		public override bool CompareTo(TElSAMLID Other)
		{
			TElSAMLNameIDElement t;
			bool result = false;
			
			if (!((object) Other is TElSAMLNameIDElement)) {
				return result;
			}
			
			t = (object) Other as TElSAMLNameIDElement;
			result = FValue == t.FValue && FNameQualifier == t.FNameQualifier && FSPNameQualifier == t.FSPNameQualifier && FFormat == t.FFormat && FSPProvidedID == t.FSPProvidedID;
			
			return result;
		}
		
		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLNameIDElement", "LoadFromXML", "Element: " + Element.InnerXML);
			}
			
			if (Element == null) {
				throw new EElSAMLError(725003, "No XML element available.");
			}
			
			// For example, a SAML 1.x "NameIdentifier" element passes here, while "Issuer" throws
			// error 725009.
			if (Element.LocalName != FElementName && Element.LocalName != FAltElementName) {
				throw new EElSAMLError(725009, "Invalid XML element.");
			}
			
			// Fields for attributes missing from Element are not assigned below, so they keep
			// whatever Clear leaves. Format is the only one given an explicit default.
			Clear();
			
			FXMLElement = Element;
			
			TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("NameQualifier");
			if (Attr != null) {
				FNameQualifier = (Attr as TElXMLDOMAttr).Value;
			}
			
			Attr = Element.Attributes.GetNamedItem("SPNameQualifier");
			if (Attr != null) {
				FSPNameQualifier = (Attr as TElXMLDOMAttr).Value;
			}
			
			Attr = Element.Attributes.GetNamedItem("Format");
			if (Attr != null) {
				FFormat = (Attr as TElXMLDOMAttr).Value;
			} else {
				FFormat = "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified";
			}
			
			Attr = Element.Attributes.GetNamedItem("SPProvidedID");
			if (Attr != null) {
				FSPProvidedID = (Attr as TElXMLDOMAttr).Value;
			}
			
			// Takes the element's whole text content, including text from any child nodes.
			FValue = Element.TextContent;
		}
		
		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLNameIDElement", "SaveToXML", "Document: " + Document.InnerXML);
			}
			
			TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", FElementName, FCustomPrefix);
			// Each attribute is emitted only when it differs from EmptyString. Format keeps its
			// URN default unless it is set empty, so it is normally written explicitly.
			if (FNameQualifier != SBStrUtils.__Global.EmptyString) {
				Result.SetAttribute("NameQualifier", FNameQualifier);
			}
			
			if (FSPNameQualifier != SBStrUtils.__Global.EmptyString) {
				Result.SetAttribute("SPNameQualifier", FSPNameQualifier);
			}
			
			if (FFormat != SBStrUtils.__Global.EmptyString) {
				Result.SetAttribute("Format", FFormat);
			}
			
			if (FSPProvidedID != SBStrUtils.__Global.EmptyString) {
				Result.SetAttribute("SPProvidedID", FSPProvidedID);
			}
			
			// The value becomes the element's text content and is written even when it is empty.
			Result.TextContent = FValue;
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Result != null) {
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLNameIDElement", "SaveToXML", "Result: " + Result.InnerXML);
			}
			
			return Result;
		}
		
		/// <summary>
		/// None of these setters validate their input. An empty string makes SaveToXML omit the
		/// matching attribute.
		/// </summary>
		public string Value {
			get { return FValue; }
			set { FValue = value; }
		}

		public string NameQualifier {
			get { return FNameQualifier; }
			set { FNameQualifier = value; }
		}

		public string SPNameQualifier {
			get { return FSPNameQualifier; }
			set { FSPNameQualifier = value; }
		}

		public string Format {
			get { return FFormat; }
			set { FFormat = value; }
		}

		public string SPProvidedID {
			get { return FSPProvidedID; }
			set { FSPProvidedID = value; }
		}
	}
}
