/*
 * Maps a metadata element that carries a required xml:lang attribute and a text value. The
 * element's local name is not fixed; it is taken from FElementName, which both LoadFromXML and
 * SaveToXML use. Loading clears Lang and Value, requires the lang attribute, and stores the
 * element's TextContent. Saving writes the same three parts back.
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

	public class TElSAMLLocalizedNameType : TElSAMLElement
	{
	#pragma warning restore 1591

		/// <summary>
		/// The constructor does not set this field, so ElementName must be assigned before
		/// LoadFromXML or SaveToXML. Cleanup leaves it untouched, so Clear keeps the name and only
		/// Destroy releases it.
		/// </summary>
		protected internal string FElementName;

		protected internal string FLang;

		protected internal string FValue;

		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref this.FLang);
			SBUtils.__Global.ReleaseString(ref this.FValue);
		}

		public TElSAMLLocalizedNameType()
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
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedNameType", "LoadFromXML", "Element: " + Element.InnerXML);
			if (Element == null)
				throw new EElSAMLError(725003, "No XML element available.");
			// Only the local name is compared with FElementName, not the namespace. The check runs
			// before Clear, so a rejected element leaves the earlier values intact.
			if (Element.LocalName != this.FElementName)
				throw new EElSAMLError(725009, "Invalid XML element.");
			this.Clear();
			this.FXMLElement = Element;
			// The attribute is found by the XML namespace URI plus the local name "lang". A
			// missing attribute throws after the object has already been cleared.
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
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedNameType", "SaveToXML", "Document: " + Document.InnerXML);
			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:metadata", this.FElementName, this.FCustomPrefix);
			// Written with the "xml:" qualified name in the XML namespace, so it round-trips
			// through the namespace-based lookup used in loading.
			result.SetAttributeNS("http://www.w3.org/XML/1998/namespace", "xml:lang", this.FLang);
			result.TextContent = this.FValue;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (result != null))
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLMetadata", "TElSAMLLocalizedNameType", "SaveToXML", "Result: " + result.InnerXML);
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

		public string ElementName
		{
			get { return FElementName; }
			set { FElementName = value; }
		}
	}
}
