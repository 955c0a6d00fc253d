/*
 * Defines a callback type taking a sender and a SAML status response.
 */
using SBXMLSAMLProtocol;

namespace SBXMLSAMLCommon
{
	public delegate void TSBSAMLResponsePreparedEvent(object Sender, TElSAMLStatusResponseType Response);
}
