/*
 * Declares SAML callback types and the signature validation policy. Values a handler must hand
 * back, such as Accept, Handle, Buf, Size or Session, are ref parameters that the caller reads
 * after the handler returns.
 */
using System;

namespace SBXMLSAMLCommon {
	public delegate void TSBSAMLRequestReceivedEvent(Object Sender, SBXMLSAMLProtocol.TElSAMLRequestAbstractType Request, ref bool Accept);
	public delegate void TSBSAMLResourceCloseEvent(Object Sender, Object Handle);
	/// <summary>
	/// Handle is an untyped Object that the handler assigns here. The Read, Write and Close
	/// delegates each take an Object Handle, so its meaning is up to the handler.
	/// </summary>
	public delegate void TSBSAMLResourceOpenEvent(Object Sender, String URL, SBHTTPSCommon.TSBHTTPMethod HttpMethod, ref Object Handle);
	/// <summary>
	/// Both Buf and Size are ref, so the handler may replace the buffer and reports through Size
	/// how many bytes it placed there.
	/// </summary>
	public delegate void TSBSAMLResourceReadEvent(Object Sender, Object Handle, ref byte[] Buf, ref Int32 Size);
	public delegate void TSBSAMLResourceRequestedEvent(Object Sender, String URL, SBHTTPSCommon.TSBHTTPMethod HttpMethod, ref bool ResourceProtected,
	  ref bool ResourceSpecial, ref bool AllowWriting, ref Int32 Action);
	public delegate void TSBSAMLResourceWriteEvent(Object Sender, Object Handle, byte[] Buf);
	public delegate void TSBSAMLResponderErrorEvent(Object Sender, SBXMLSAMLProtocol.TElSAMLStatusElement Status, ref Int32 StatusCode, ref String RedirectLocation);
	public delegate void TSBSAMLResponseReceivedEvent(Object Sender, SBXMLSAMLProtocol.TElSAMLStatusResponseType Response, ref bool Accept);
	public delegate void TSBSAMLResponseStatusCodeEvent(Object Sender, ref Int32 StatusCode, ref String ErrorMessage, ref bool DestroySession);
	/// <summary>
	/// Session is ref so the handler can return a stored TElSAMLSession for SessionID;
	/// TSBSAMLSaveSessionStateEvent is the matching save side.
	/// </summary>
	public delegate void TSBSAMLRetrieveSessionStateEvent(Object Sender, String SessionID, ref TElSAMLSession Session);
	public delegate void TSBSAMLSaveSessionStateEvent(Object Sender, TElSAMLSession Session);
	public delegate void TSBSAMLSessionEvent(Object Sender, TElSAMLSession Session);
	public delegate void TSBSAMLSessionInfoNeededEvent(Object Sender, ref String ID);
	public delegate void TSBSAMLSignatureHandlerPreparedEvent(Object Sender, SBXMLSAMLCore.TElSAMLSignatureHandler Handler, bool VerifyingHandler);

/// <summary>
/// svpAuto is 0, so a policy field left at its default value is svpAuto.
/// </summary>
public enum TSBSAMLSignatureValidationPolicy : int {
	svpAuto = 0,
	svpRequire = 1,
	svpValidate = 2,
	svpIgnore = 3,
}

	public delegate void TSBSAMLVerifyCredentialsEvent(Object Sender, String Username, String Password, String Body, ref bool Accept, ref String CustomUsername);
}
