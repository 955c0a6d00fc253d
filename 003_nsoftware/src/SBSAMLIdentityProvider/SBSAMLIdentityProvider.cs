/*
 * Callback signatures and the stage enum for the SAML identity provider: handlers get the raising
 * object plus request, session or attribute data, and answer through ref parameters that the
 * raiser reads after the call. With several handlers attached to one delegate, each sees the ref
 * values the previous one left, and the last one's values win.
 */
using System;

namespace SBSAMLIdentityProvider {
public delegate void TSBSAMLAuthSourceValidateCredentialEvent(System.Object Sender, string ID, string AuthToken, ref bool Valid);

public delegate void TSBSAMLAuthnContextAttemptFailedEvent(System.Object Sender, string AuthnContextClassRef, bool CanRetry, ref bool TryAgain);

public delegate void TSBSAMLAuthnContextAttemptSucceededEvent(System.Object Sender, string AuthnContextClassRef, string Login, ref string NameIDIdentifier, ref string NameIDFormat);

public delegate void TSBSAMLChangeIDPSessionStageEvent(System.Object Sender, TElSAMLIDPSession Session, TSBSAMLIDPStage Stage);

public delegate void TSBSAMLChooseAuthnContextEvent(System.Object Sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Request, SBStringList.TElStringList AuthList, ref string AuthnContextClassRef);

public delegate void TSBSAMLChooseNameIDPolicyFormatEvent(System.Object Sender, TElSAMLIDPSession Session, ref string NameIDPolicy);

/// <summary>
/// Res is passed by value, so a handler must fill in the given attribute element; assigning a new
/// object to Res is not seen by the raiser.
/// </summary>
public delegate void TSBSAMLIDPGetAttributeEvent(System.Object Sender, string ID, string Format, SBXMLSAMLCore.TElSAMLAttributeElement Attribute, SBXMLSAMLCore.TElSAMLAttributeElement Res);

public delegate void TSBSAMLIDPSetAttributeEvent(System.Object Sender, string ID, string Format, SBXMLSAMLCore.TElSAMLAttributeElement Attribute, ref bool Res);

/// <summary>
/// Ordinals follow declaration order: idpsFinish is 13 and idpsCredentialsRejected is 14, so a
/// check like Stage &lt; idpsFinish treats the rejected stage as coming after finishing.
/// </summary>
public enum TSBSAMLIDPStage {
	idpsStart,
	idpsIdPSSORecv,
	idpsAuthnRequestRecv,
	idpsChallengePrepared,
	idpsCredentialsRecv,
	idpsResponsePrepared,
	idpsLoggedIn,
	idpsLogoutRequestRecv,
	idpsLogoutResponsePrepared,
	idpsArtifactResolveRecv,
	idpsArtifactResponsePrepared,
	idpsAttributeQueryRecv,
	idpsAttributeResponsePrepared,
	idpsFinish,
	idpsCredentialsRejected
}

public delegate void TSBSAMLIdPAssertionPreparedEvent(System.Object Sender, SBXMLSAMLCore.TElSAMLAssertionElement Assertion);

public delegate void TSBSAMLIdPAuthnRequestReceivedEvent(System.Object Sender, SBXMLSAMLProtocol.TElSAMLAuthnRequestElement Request, ref bool ForceAuthn, ref bool IsPassive, ref bool LoggedIn, ref int Action);

public delegate void TSBSAMLIdPLoginFormPreparedEvent(System.Object Sender, ref string Form, ref bool Redirect);

public delegate void TSBSAMLIdPLoginFormReceivedEvent(System.Object Sender, ref string Form, ref int Action);

public delegate void TSBSAMLIdPLogoutCompletedEvent(System.Object Sender, string NameID, bool Partial);

public delegate void TSBSAMLIdPLogoutRequestReceivedEvent(System.Object Sender, SBXMLSAMLProtocol.TElSAMLLogoutRequestElement Request, string NameID, string NameIDFormat, ref int Action);

public delegate void TSBSAMLIdPLogoutResponsePreparedEvent(System.Object Sender, SBXMLSAMLProtocol.TElSAMLLogoutResponseElement Response);

public delegate void TSBSAMLIdPServiceProviderInfoUpdateEvent(System.Object Sender, TElSAMLServiceProviderInfo ProvInfo);

/// <summary>
/// Content and Size are separate ref values, so a handler that swaps in a new array must also set
/// Size to match it; nothing in the signature ties Size to Content.Length.
/// </summary>
public delegate void TSBSAMLPageContentEvent(System.Object Sender, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref byte[] Content, ref int Size);
}
