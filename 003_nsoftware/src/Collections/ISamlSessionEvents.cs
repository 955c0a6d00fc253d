/*
 * Declares the callbacks for a SAML session host. It receives authentication and logout requests,
 * verifies claimed user credentials, prepares sign-on pages, assertions and logout responses, and
 * serves resources. Most methods take a long ConnectionID and a SessionID string. The implementer
 * answers through array parameters such as Action, Accept, Username, PageData or SessionState,
 * which the caller reads back after each void call.
 */
using System;


namespace Collections {
	public interface ISamlSessionEvents {
		void FireError(long ConnectionID, string SessionID, int ErrorCode, bool Fatal, bool Remote, string Description);
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
		void FireDisconnect(long ConnectionID);
		void FireSessionDestroyed(long ConnectionID, string SessionID);
		void FireSessionCreated(long ConnectionID, string SessionID);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		/// <summary>
		/// The SelectedAuth and Action arrays let the implementer answer with a chosen auth method
		/// and an action code.
		/// </summary>
		void FireUserAuthStart(long ConnectionID, string SessionID, string SP, string SupportedAuths, string[] SelectedAuth, int[] Action);
		/// <summary>
		/// NameID, NameIDFormat, SessionIndex and AssertionTTL are arrays the implementer can fill
		/// for the completed user.
		/// </summary>
		void FireUserAuthCompleted(long ConnectionID, string SessionID, string SP, string Auth, string Username, string[] NameID, string[] NameIDFormat, string[] SessionIndex, int[] AssertionTTL);
		/// <summary>
		/// TryAgain is writable, while CanRetry arrives beside it by value.
		/// </summary>
		void FireUserAuthFailed(long ConnectionID, string SessionID, string SP, string Auth, string Username, bool CanRetry, bool[] TryAgain);
		/// <summary>
		/// Credentials arrive as claimed values; the Accept and Username arrays return the decision
		/// and the resulting user name.
		/// </summary>
		void FireUserAuthVerifyCredentials(long ConnectionID, string SessionID, string SP, string ClaimedUsername, string ClaimedPassword, string ClaimedBody, bool[] Accept, string[] Username);
		void FireUserLogoutCompleted(long ConnectionID, string SessionID, string SP, string Username, string NameID, string SessionIndex, bool Partial);
		/// <summary>
		/// Unlike the service-side contract, logout start here answers through Action rather than
		/// RelayState.
		/// </summary>
		void FireUserLogoutStart(long ConnectionID, string SessionID, string SP, string Username, string NameID, string SessionIndex, bool Secondary, int[] Action);
		void FireNotification(string EventID, string EventParam);
		/// <summary>
		/// Unlike the ISamlServiceEvents versions, the message callbacks here carry no RelayState.
		/// </summary>
		void FireSAMLMessagePrepared(long ConnectionID, string SessionID, string MessageID, string Destination, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string[] MessageBody, bool[] Success);
		void FireSAMLMessageReceived(long ConnectionID, string SessionID, string MessageID, string Issuer, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string MessageBody, bool IsSigned, int[] Action);
		void FireSessionInfoNeeded(long ConnectionID, string[] SessionID);
		void FireSessionStateRetrieve(long ConnectionID, string SessionID, string[] SessionState);
		void FireSessionStateSave(long ConnectionID, string SessionID, string SessionState);
		void FireSessionEvent(long ConnectionID, string Session, string Stage);
		/// <summary>
		/// The PageData and Redirect arrays let the implementer supply page content or ask for a
		/// redirect.
		/// </summary>
		void FireSignOnPagePrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Request, string[] PageData, bool[] Redirect);
		void FireAssertionPrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Body, string Auth, string NameID, string NameIDFormat, string SessionIndex, string Attributes, string ValidFrom, string ValidTo);
		/// <summary>
		/// NameIDFormat, ForceAuthn, NonInteractive, Authenticated and Action are arrays, so the
		/// implementer can adjust a received request's options.
		/// </summary>
		void FireAuthnRequestReceived(long ConnectionID, string SessionID, string RequestID, string SP, bool IsEncrypted, bool IsSigned, string[] NameIDFormat, bool[] ForceAuthn, bool[] NonInteractive, bool[] Authenticated, int[] Action);
		/// <summary>
		/// ResponseData is an array the implementer may replace, with Action beside it.
		/// </summary>
		void FireSignOnResponseReceived(long ConnectionID, string SessionID, string RequestID, string[] ResponseData, int[] Action);
		void FireLogoutRequestReceived(long ConnectionID, string SessionID, string RequestID, string SP, bool IsEncrypted, bool IsSigned, string NameID, string NameIDFormat, string SessionIndex, int[] Action);
		void FireLogoutResponsePrepared(long ConnectionID, string SessionID, string RequestID, string SP, string Body, string NameID, string NameIDFormat, string SessionIndex);
		void FireProcessingCompleted(long ConnectionID, string SessionID, string Tag, int ProcessingResult, string Response, bool Redirect);
		void FireSignatureFound(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string TargetType, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, bool CertFound, bool[] Validate);
		void FireSignatureValidated(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string Target, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, int[] ValidationResult);
		/// <summary>
		/// The resource callbacks match those of ISamlServiceEvents signature for signature.
		/// </summary>
		void FireResourceRequest(long ConnectionID, string SessionID, string URL, string HttpMethod, bool[] ResProtected, bool[] ResSpecial, bool[] AllowWriting, int[] Action);
		void FireResourceClose(long ConnectionID, string SessionID, string Handle);
		void FireResourceOpen(long ConnectionID, string SessionID, string URL, string HttpMethod, int[] OperationStatus, string[] Handle);
		void FireResourceRead(long ConnectionID, string SessionID, string Handle, int Size, int[] OperationStatus);
		void FireResourceWrite(long ConnectionID, string SessionID, string Handle, int[] OperationStatus);
	}
}
