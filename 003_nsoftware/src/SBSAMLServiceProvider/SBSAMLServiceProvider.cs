/*
 * Callback signatures and the stage enum for the SAML service provider; ref parameters such as
 * RelayState and Action carry the handler's answer back to the raiser.
 */
using System;

namespace SBSAMLServiceProvider {
public delegate void TSBSAMLChangeSPSessionStageEvent(System.Object Sender, TElSAMLSPSession Session, TSBSAMLSPStage Stage);

/// <summary>
/// NameIDPolicy is passed by value, so a handler changes the given element rather than replacing
/// it.
/// </summary>
public delegate void TSBSAMLChooseNameIDPolicyEvent(System.Object Sender, TElSAMLSPSession Session, SBXMLSAMLProtocol.TElSAMLNameIDPolicyElement NameIDPolicy);

/// <summary>
/// Encrypted, Signed, Assertion and RelayState are inputs only; Action is the one value the handler
/// returns.
/// </summary>
public delegate void TSBSAMLSPAssertionReceivedEvent(System.Object Sender, bool Encrypted, bool Signed, SBXMLSAMLCore.TElSAMLAssertionElement Assertion, string RelayState, ref int Action);

public delegate void TSBSAMLSPAuthnRequestPreparedEvent(System.Object Sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Request, SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint, ref string RelayState);

public delegate void TSBSAMLSPLogoutCompletedEvent(System.Object Sender, string NameID, string RelayState);

public delegate void TSBSAMLSPLogoutRequestPreparedEvent(System.Object Sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Request, SBXMLSAMLMetadata.TElSAMLEndpoint Endpoint, ref string RelayState);

public delegate void TSBSAMLSPLogoutResponseReceivedEvent(System.Object Sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement Response, string RelayState, ref int Action);

/// <summary>
/// Eleven stages numbered 0 to 10; spsStart is the default value and spsFinish the highest.
/// </summary>
public enum TSBSAMLSPStage {
	spsStart,
	spsAuthnRequestPrepared,
	spsResponseReceived,
	spsResourceSupplied,
	spsLogoutRequestPrepared,
	spsLogoutResponseReceived,
	spsLogoutRequestRecv,
	spsLogoutResponsePrepared,
	spsArtifactResolveRecv,
	spsArtifactResponsePrepared,
	spsFinish
}
}
