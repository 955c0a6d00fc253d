/*
 * Represents the SAML 2.0 protocol NameIDPolicy element and its Format, SPNameQualifier and
 * AllowCreate attributes. LoadFromXML resets the state and then copies each attribute that is
 * present. SaveToXML writes only the attributes that carry a value. FUseAllowCreate records
 * whether AllowCreate is written at all, so an AllowCreate of false and a missing AllowCreate stay
 * distinct.
 */
using System.Xml.Serialization;
using System.Xml.Schema;


using SBConstants;
using SBDumper;
using SBStrUtils;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;
using SBHashFunction;



using System.Security;
using System.Diagnostics.CodeAnalysis;
using SBXMLSAMLCore;

#nullable disable
namespace SBXMLSAMLProtocol
{
	public class TElSAMLNameIDPolicyElement : SBXMLSAMLCore.TElSAMLElement
	{
		internal protected string FFormat;
		internal protected string FSPNameQualifier;
		internal protected bool FAllowCreate;
		/// <summary>
		/// Decides whether AllowCreate is written. LoadFromXML sets it when the attribute exists,
		/// or the UseAllowCreate setter sets it; setting AllowCreate alone leaves it unchanged.
		/// </summary>
		internal protected bool FUseAllowCreate;

		/// <summary>
		/// Releases both strings and clears the presence flag; FAllowCreate keeps its old value but
		/// is not written while the flag is false.
		/// </summary>
		internal void Cleanup()
		{
			SBUtils.__Global.ReleaseString(ref FFormat);
			SBUtils.__Global.ReleaseString(ref FSPNameQualifier);
			FUseAllowCreate = false;
		}

		public TElSAMLNameIDPolicyElement()
		{
			FFormat = SBStrUtils.__Global.EmptyString;
			FSPNameQualifier = SBStrUtils.__Global.EmptyString;
			FUseAllowCreate = false;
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

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDPolicyElement", "LoadFromXML", "Element: " + Element.InnerXML);

			if (Element == null)
				throw new SBXMLSAMLCore.EElSAMLError(725003, "No XML element available.");
			// Only the local name is compared, and the error text reports the name that was found.
			if (Element.LocalName != "NameIDPolicy")
				throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.: the element name is " + Element.LocalName + ", expected: NameIDPolicy");

			// Clear goes through Cleanup, so string values and the AllowCreate flag from an
			// earlier load are released before this element's attributes are read.
			Clear();
			FXMLElement = Element;

			SBXMLCore.TElXMLDOMNode attr = Element.Attributes.GetNamedItem("Format");
			if (attr != null)
				FFormat = (attr as SBXMLCore.TElXMLDOMAttr).Value;

			attr = Element.Attributes.GetNamedItem("SPNameQualifier");
			if (attr != null)
				FSPNameQualifier = (attr as SBXMLCore.TElXMLDOMAttr).Value;

			attr = Element.Attributes.GetNamedItem("AllowCreate");
			if (attr != null)
			{
				// The flag is set whatever the parsed value is, so AllowCreate="false" is kept and
				// written back as false.
				FAllowCreate = SBXMLSAMLCore.__Global.XMLStrToBool((attr as SBXMLCore.TElXMLDOMAttr).Value);
				FUseAllowCreate = true;
			}
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDPolicyElement", "SaveToXML", "Document: " + Document.InnerXML);

			SBXMLCore.TElXMLDOMElement result = SBXMLSAMLCore.__Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:protocol", "NameIDPolicy", FCustomPrefix);
			// An empty Format or SPNameQualifier is left out of the output.
			if (Format != SBStrUtils.__Global.EmptyString)
				result.SetAttribute("Format", FFormat);
			if (FSPNameQualifier != SBStrUtils.__Global.EmptyString)
				result.SetAttribute("SPNameQualifier", FSPNameQualifier);
			// While the flag is false, AllowCreate is omitted even if FAllowCreate is true.
			if (FUseAllowCreate)
				result.SetAttribute("AllowCreate", SBXMLSAMLCore.__Global.BoolToXMLStr(FAllowCreate));

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLNameIDPolicyElement", "SaveToXML", "Result: " + result.InnerXML);
			return result;
		}

		public string Format
		{
			get { return FFormat; }
			set { FFormat = value; }
		}

		public string SPNameQualifier
		{
			get { return FSPNameQualifier; }
			set { FSPNameQualifier = value; }
		}

		public bool AllowCreate
		{
			get { return FAllowCreate; }
			set { FAllowCreate = value; }
		}

		/// <summary>
		/// Setting this to true makes SaveToXML write AllowCreate with the current AllowCreate
		/// value.
		/// </summary>
		public bool UseAllowCreate
		{
			get { return FUseAllowCreate; }
			set { FUseAllowCreate = value; }
		}
	}
}
