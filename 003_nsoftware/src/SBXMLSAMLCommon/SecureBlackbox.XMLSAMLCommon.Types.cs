/*
 * Declares the callbacks and enums shared by the SAML components. These cover HTTP credential
 * challenges, state changes, hooks before a binding or an HTTPS client or server object is used,
 * errors, logout, message preparation and receipt, and redirect-signature checks. Several
 * callbacks return decisions through ref parameters such as TargetURL, Success, Action, GoAhead
 * and Res. The final enum classifies what processing a request produced.
 */
using System;
namespace SBXMLSAMLCommon
{
    public delegate void TSBHTTPSAMLCredentialsChallenge(object Sender, String URL, byte[] Body, ref String TargetURL, SBStringList.TElStringList Fields);
    public delegate void TSBHTTPSAMLStateChanged(object Sender, Int16 State);
    public enum TSBSAMLAccessLevel
    {
        salDomain = 0,
        salExactURL = 1,
    }
    public delegate void TSBSAMLBeforeBindingUseEvent(object Sender, SBXMLSAMLBind.TElSAMLBinding Binding, TSBSAMLBindingMode BindingMode);
    /// <summary>
    /// The HTTPS client and server are typed as Object here, so a handler must cast them to the
    /// concrete class before configuring them.
    /// </summary>
    public delegate void TSBSAMLBeforeHTTPSClientUseEvent(object Sender, Object HTTPSClient);
    public delegate void TSBSAMLBeforeHTTPSServerUseEvent(object Sender, Object HTTPSServer);
    /// <summary>
    /// The four modes combine direction with message kind: incoming or outgoing, request or
    /// response.
    /// </summary>
    public enum TSBSAMLBindingMode
    {
        sbmIncomingRequest = 0,
        sbmOutgoingResponse = 1,
        sbmOutgoingRequest = 2,
        sbmIncomingResponse = 3,
    }
    public delegate void TSBSAMLErrorEvent(object Sender, int ErrorCode, String Description, bool Fatal, bool Remote);
    public delegate void TSBSAMLLogoutEvent(object Sender, TElSAMLSession Session, SBHTTPSServer.TElHTTPServerResponseParams ResponseParams, String RelayState);
    public delegate void TSBSAMLMessagePreparedEvent(object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType PriorRequest, SBXMLSAMLCore.TElSAMLElement SAMLMessage, ref String Response, ref bool Success);
    public delegate void TSBSAMLMessageReceivedEvent(object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType SAMLRequest, SBXMLSAMLProtocol.TElSAMLStatusResponseType SAMLResponse, String Body, ref int Action);
    /// <summary>
    /// Setting GoAhead through ref lets the handler decide whether processing continues once a
    /// redirect signature is found.
    /// </summary>
    public delegate void TSBSAMLRedirectSignatureFoundEvent(object Sender, String Issuer, SBXMLSAMLBind.TElSAMLRedirectBinding Binding, ref bool GoAhead);
    /// <summary>
    /// Res is ref, so the handler can replace the verification outcome it was given.
    /// </summary>
    public delegate void TSBSAMLRedirectSignatureValidatedEvent(object Sender, String Issuer, SBXMLSAMLBind.TElSAMLRedirectBinding Binding, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, ref SBPublicKeyCrypto.TSBPublicKeyVerificationResult Res);
    public delegate void TSBSAMLRequestPreparedEvent(object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request);
    /// <summary>
    /// srprUnknown is 0, so a default-initialised result reads as unknown, not as success.
    /// </summary>
    public enum TSBSAMLRequestProcessingResult
    {
        srprUnknown = 0,
        srprSuccess = 1,
        srprSAMLMessage = 2,
        srprLoginForm = 3,
        srprResource = 4,
        srprSAMLError = 5,
        srprTransportError = 6,
    }
}
