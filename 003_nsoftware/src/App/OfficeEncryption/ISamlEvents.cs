/*
 * Callbacks for a server that handles SAML sign-on, logout and resource requests over network
 * connections. Every method except FireAccept and FireNotification carries the ConnectionID it
 * concerns, and most also a SessionID, so one implementation can serve many clients. Session
 * identity and state storage are handed to the implementer. Decisions return through array
 * parameters, chiefly int Action arrays whose codes are not defined here.
 */
using System;
namespace App.OfficeEncryption {

public interface ISamlEvents {
	/// <summary>
	/// Unlike the single-connection contracts, an error here carries the connection, the session,
	/// and Fatal and Remote flags besides the code.
	/// </summary>
	void FireError(long ConnectionID, string SessionID, int ErrorCode, bool Fatal, bool Remote, string Description);
	void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
	void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
	void FireDisconnect(long ConnectionID);
	void FireSessionDestroyed(long ConnectionID, string SessionID);
	void FireSessionCreated(long ConnectionID, string SessionID);
	void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	/// <summary>
	/// The implementer chooses among SupportedAuths by writing SelectedAuth and returns a code in
	/// Action.
	/// </summary>
	void FireUserAuthStart(long ConnectionID, string SessionID, string SP, string SupportedAuths, string[] SelectedAuth, int[] Action);
	/// <summary>
	/// On completion the implementer may overwrite NameID, its format, the session index and
	/// AssertionTTL, all passed as arrays.
	/// </summary>
	void FireUserAuthCompleted(long ConnectionID, string SessionID, string SP, string Auth, string Username, string[] NameID, string[] NameIDFormat, string[] SessionIndex, int[] AssertionTTL);
	void FireUserAuthFailed(long ConnectionID, string SessionID, string SP, string Auth, string Username, bool CanRetry, bool[] TryAgain);
	/// <summary>
	/// Credential check: the implementer sets Accept and may write the resolved account name into
	/// Username.
	/// </summary>
	void FireUserAuthVerifyCredentials(long ConnectionID, string SessionID, string SP, string ClaimedUsername, string ClaimedPassword, string ClaimedBody, bool[] Accept, string[] Username);
	void FireUserLogoutCompleted(long ConnectionID, string SessionID, string SP, string Username, string NameID, string SessionIndex, bool Partial);
	void FireUserLogoutStart(long ConnectionID, string SessionID, string SP, string Username, string NameID, string SessionIndex, bool Secondary, int[] Action);
	void FireNotification(string EventID, string EventParam);
	/// <summary>
	/// The prepared body is passed as an array, so the implementer can replace it and report
	/// Success.
	/// </summary>
	void FireSAMLMessagePrepared(long ConnectionID, string SessionID, string MessageID, string Destination, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string[] MessageBody, bool[] Success);
	void FireSAMLMessageReceived(long ConnectionID, string SessionID, string MessageID, string Issuer, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string MessageBody, bool IsSigned, int[] Action);
	/// <summary>
	/// These three hooks leave session bookkeeping to the implementer: it supplies a SessionID,
	/// returns stored SessionState, and keeps the state the server hands over.
	/// </summary>
	void FireSessionInfoNeeded(long ConnectionID, string[] SessionID);
	void FireSessionStateRetrieve(long ConnectionID, string SessionID, string[] SessionState);
	void FireSessionStateSave(long ConnectionID, string SessionID, string SessionState);
	void FireSessionEvent(long ConnectionID, string Session, string Stage);
	void FireSignOnPagePrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Request, string[] PageData, bool[] Redirect);
	void FireAssertionPrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Body, string Auth, string NameID, string NameIDFormat, string SessionIndex, string Attributes, string ValidFrom, string ValidTo);
	/// <summary>
	/// For an incoming request the implementer can change the NameID format and the ForceAuthn,
	/// NonInteractive and Authenticated flags before choosing an Action.
	/// </summary>
	void FireAuthnRequestReceived(long ConnectionID, string SessionID, string RequestID, string SP, bool IsEncrypted, bool IsSigned, string[] NameIDFormat, bool[] ForceAuthn, bool[] NonInteractive, bool[] Authenticated, int[] Action);
	void FireSignOnResponseReceived(long ConnectionID, string SessionID, string RequestID, string[] ResponseData, int[] Action);
	void FireLogoutRequestReceived(long ConnectionID, string SessionID, string RequestID, string SP, bool IsEncrypted, bool IsSigned, string NameID, string NameIDFormat, string SessionIndex, int[] Action);
	void FireLogoutResponsePrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Body, string NameID, string NameIDFormat, string SessionIndex);
	void FireProcessingCompleted(long ConnectionID, string SessionID, string Tag, int ProcessingResult, string Response, bool Redirect);
	void FireSignatureFound(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string TargetType, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, bool CertFound, bool[] Validate);
	/// <summary>
	/// ValidationResult is an array, so the implementer can overwrite the outcome the server
	/// computed.
	/// </summary>
	void FireSignatureValidated(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string Target, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, int[] ValidationResult);
	void FireResourceRequest(long ConnectionID, string SessionID, string URL, string HttpMethod, bool[] ResProtected, bool[] ResSpecial, bool[] AllowWriting, int[] Action);
	void FireResourceClose(long ConnectionID, string SessionID, string Handle);
	/// <summary>
	/// ResourceOpen returns a Handle through an array; ResourceRead, ResourceWrite and
	/// ResourceClose take that Handle back, and each reports through OperationStatus except Close.
	/// </summary>
	void FireResourceOpen(long ConnectionID, string SessionID, string URL, string HttpMethod, int[] OperationStatus, string[] Handle);
	void FireResourceRead(long ConnectionID, string SessionID, string Handle, int Size, int[] OperationStatus);
	void FireResourceWrite(long ConnectionID, string SessionID, string Handle, int[] OperationStatus);
}

} // end of namespace App.OfficeEncryption
