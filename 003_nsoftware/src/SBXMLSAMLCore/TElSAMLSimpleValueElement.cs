/*
 * Holds an arbitrary SAML element as three strings: its local name, namespace URI and inner XML.
 * LoadFromXML captures these from a parsed element, and SaveToXML uses them to rebuild an element
 * of the same name in the target document. LoadFromXML clears earlier state before capturing.
 * SaveToXML creates the element with FCustomPrefix and assigns the stored markup as its inner XML.
 * The three properties let callers set these strings directly before saving.
 */
using SBUtils;
using SBConstants;

using SBDumper;
using SBXMLCore;
using SBXMLUtils;

namespace SBXMLSAMLCore 
{
	/// <summary>
	/// A generic SAML element that represents a string value.
	/// </summary>
	public class TElSAMLSimpleValueElement : TElSAMLElement
	{
		protected internal string FTagName;
		protected internal string FTagNamespace;
		protected internal string FTagContent;

		/// <summary>
		/// Shared by Destroy and Clear, so both release the three stored strings before the base
		/// class does its own cleanup.
		/// </summary>
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FTagName);
			SBUtils.__Global.ReleaseString(ref FTagNamespace);
			SBUtils.__Global.ReleaseString(ref FTagContent);
		}

		public override void Destroy()
		{
			Cleanup();
			base.Destroy();
		}

		public override void Clear()
		{
			Cleanup();
			base.Clear();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone) && Element != null)
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSimpleValueElement", "LoadFromXML", "Element: " + Element.InnerXML);

            if (Element == null)
            {
                throw new EElSAMLError(725003,
                "No XML element available.");
            }
            // Clear runs before the new values are captured, so no string from an earlier load
            // survives into this one.
            Clear();
            FXMLElement = Element;
            FTagName = Element.LocalName;
            FTagContent = Element.InnerXML;
            FTagNamespace = Element.NamespaceURI;
        }

		public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
		{ 
			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone) && Document != null)
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSimpleValueElement", "SaveToXML", "Document: " + Document.InnerXML);

            TElXMLDOMElement result = __Global.CreateElementNS(Document, FTagNamespace, FTagName, FCustomPrefix);
            // TagContent is assigned as inner XML, mirroring how LoadFromXML captured it, so a
            // load followed by a save reproduces the same content.
            result.InnerXML = FTagContent;

			if (SBDumper.__Global.Dumper() != null && !(SBDumper.__Global.Dumper().Level == TSBDumperDetailLevel.ddlNone) && result != null)
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLSimpleValueElement", "SaveToXML", "Result: " + result.InnerXML);

            return result;
		}

		public string TagName
		{
			get
			{
				return FTagName;
			}
			set
			{
				FTagName = value;
			}
		}

		public string TagNamespace
		{
			get
			{
				return FTagNamespace;
			}
			set
			{
				FTagNamespace = value;
			}
		}

		public string TagContent
		{
			get
			{
				return FTagContent;
			}
			set
			{
				FTagContent = value;
			}
		}
	}
}
