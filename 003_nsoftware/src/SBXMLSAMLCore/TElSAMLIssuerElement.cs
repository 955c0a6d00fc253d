/*
 * Reuses the SAML name identifier element under the element name Issuer, defaulting its format to
 * the entity format.
 */
using SBUtils;
using SBConstants;

using SBXMLDefs;
using SBXMLUtils;
using SBXMLCore;

namespace SBXMLSAMLCore 
{
	/// <summary>
    /// A SAML element that represents a name identifier.
	/// </summary>
	public class TElSAMLIssuerElement : TElSAMLNameIDElement
	{
		public TElSAMLIssuerElement()
			: base()
		{
			FElementName = "Issuer";
			FFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:entity";
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			base.LoadFromXML(Element);

			// After the base load, an empty or unspecified format falls back to the entity default
			// also set in the constructor.
			if (FFormat == SBStrUtils.__Global.EmptyString || FFormat == "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified")
				FFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:entity";
		}
	}
}
