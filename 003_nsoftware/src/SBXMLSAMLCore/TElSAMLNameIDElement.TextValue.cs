// Written from the callers: the identifier's text, as the SAML IdP host sets a session's NameID from its saved
// state (Core/SamlIdPServerHost.cs). For a NameID it is the element's value.
namespace SBXMLSAMLCore
{
	public partial class TElSAMLNameIDElement
	{
		public string TextValue { get { return FValue; } set { FValue = value; } }
	}
}
