/*
 * Maps a metadata element that carries a required xml:lang attribute and a text value, under an
 * element name held in FElementName. LoadFromXML checks the name, clears Lang and Value, requires
 * the lang attribute and stores the TextContent. SaveToXML emits the same name, attribute and
 * text. No public property sets the element name, so FElementName can only be assigned by a
 * subclass or by code in the same assembly.
 */
using SBUtils;
using SBXMLCore;
using SBCustomCertStorage;
using SBStrUtils;
using SBAlgorithmIdentifier;
using SBXMLSAMLCore;

namespace SBXMLSAMLMetadata
{
	#pragma warning disable 1591

	public class TElSAMLLocalizedURIType : TElSAMLElement
	{
	#pragma warning restore 1591

		/// <summary>
		/// The constructor leaves this field unassigned, and both loading and saving depend on it.
		/// Cleanup does not release it, so it survives Clear; Destroy releases it.
		/// </summary>
		protected internal string FElementName;

		protected internal string FLang;

		protected internal string FValue;

		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref this.FLang);
			SBUtils.__Global.ReleaseString(ref this.FValue);
		}

		public TElSAMLLocalizedURIType()
		{
			this.FLang = SBStrUtils.__Global.EmptyString;
			this.FValue = SBStrUtils.__Global.EmptyString;
		}

		public override void Destroy()
		{
			this.Cleanup();
			SBUtils.__Global.ReleaseString(ref this.FElementName);
			base.Destroy();
		}

		public override void Clear()
		{
			this.Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Element != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedURIType", "LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			// The check compares only the local name and runs before Clear. A mismatch therefore
			// leaves the earlier Lang and Value in place.
			if (Element.LocalName != this.FElementName)
				throw new EElSAMLError(725009, "Invalid XML element.");
			this.Clear();
			this.FXMLElement = Element;
			// A missing xml:lang attribute makes loading fail, but only after Clear has already
			// emptied Lang and Value.
			SBXMLCore.TElXMLDOMNode langNode = Element.Attributes.GetNamedItemNS("http://www.w3.org/XML/1998/namespace", "lang");
			if (langNode != null)
				this.FLang = ((SBXMLCore.TElXMLDOMAttr)langNode).Value;
			else
				throw new EElSAMLError(725009, "Invalid XML element.");
			this.FValue = Element.TextContent;
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (Document != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedURIType", "SaveToXML", "Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", this.FElementName, this.FCustomPrefix);
			// The qualified name "xml:lang" in the XML namespace matches the lookup used by
			// LoadFromXML.
			result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", this.FLang);
			result.TextContent = this.FValue;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (result != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedURIType", "SaveToXML", "Result: " + result.InnerXML);
			return result;
		}

		public string Lang
		{
			get { return FLang; }
			set { FLang = value; }
		}

		public string Value
		{
			get { return FValue; }
			set { FValue = value; }
		}
	}
}
