/*
 * Declares the callbacks for a SAML service handling many connections and sessions. They cover
 * connection and session lifecycle, resource requests with open, read, write and close, SAML
 * message and assertion traffic, logout exchanges, signature checks, and user sign-on and logout.
 * Most methods take a long ConnectionID and a SessionID string. The implementer answers through
 * array parameters such as Action, RelayState, OperationStatus, SessionState or ValidationResult,
 * which the caller reads back after each void call.
 */
using System;


namespace Collections {
	public interface ISamlServiceEvents {
		void FireError(long ConnectionID, string SessionID, int ErrorCode, bool Fatal, bool Remote, string Description);
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);
		void FireDisconnect(long ConnectionID);
		void FireSessionDestroyed(long ConnectionID, string SessionID);
		void FireSessionCreated(long ConnectionID, string SessionID);
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		/// <summary>
		/// ResProtected, ResSpecial and AllowWriting are arrays, so the implementer can reclassify
		/// the requested URL and also set Action for it.
		/// </summary>
		void FireResourceRequest(long ConnectionID, string SessionID, string URL, string HttpMethod, bool[] ResProtected, bool[] ResSpecial, bool[] AllowWriting, int[] Action);
		void FireResourceClose(long ConnectionID, string SessionID, string Handle);
		/// <summary>
		/// The Handle string placed in this array has the same form that FireResourceRead,
		/// FireResourceWrite and FireResourceClose receive by value.
		/// </summary>
		void FireResourceOpen(long ConnectionID, string SessionID, string URL, string HttpMethod, int[] OperationStatus, string[] Handle);
		void FireResourceRead(long ConnectionID, string SessionID, string Handle, int Size, int[] OperationStatus);
		void FireResourceWrite(long ConnectionID, string SessionID, string Handle, int[] OperationStatus);
		void FireSessionEvent(long ConnectionID, string Session, string Stage);
		void FireNotification(string EventID, string EventParam);
		/// <summary>
		/// MessageBody, RelayState and Success are arrays, letting the implementer replace the
		/// prepared body and relay state and report success.
		/// </summary>
		void FireSAMLMessagePrepared(long ConnectionID, string SessionID, string MessageID, string Destination, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string[] MessageBody, string[] RelayState, bool[] Success);
		/// <summary>
		/// A received message arrives by value with IsSigned and RelayState; only Action can be
		/// set.
		/// </summary>
		void FireSAMLMessageReceived(long ConnectionID, string SessionID, string MessageID, string Issuer, string IssueInstant, string InResponseTo, string RequestBody, string MessageType, string MessageBody, bool IsSigned, string RelayState, int[] Action);
		/// <summary>
		/// Here SessionID is an array, so the implementer supplies the session for the connection.
		/// </summary>
		void FireSessionInfoNeeded(long ConnectionID, string[] SessionID);
		/// <summary>
		/// Retrieval fills SessionState through an array, while FireSessionStateSave hands it over
		/// by value.
		/// </summary>
		void FireSessionStateRetrieve(long ConnectionID, string SessionID, string[] SessionState);
		void FireSessionStateSave(long ConnectionID, string SessionID, string SessionState);
		/// <summary>
		/// The assertion details, validity bounds and flags arrive by value; the implementer
		/// answers only through Action.
		/// </summary>
		void FireAssertionReceived(long ConnectionID, string SessionID, string RequestID, string Issuer, string Body, bool IsEncrypted, bool IsSigned, string Auth, string NameID, string NameIDFormat, string SessionIndex, string Attributes, string ValidFrom, string ValidTo, string RelayState, int[] Action);
		/// <summary>
		/// RelayState is the only writable part of a prepared authentication request.
		/// </summary>
		void FireAuthnRequestPrepared(long ConnectionID, string SessionID, string RequestID, string Destination, string NameIDFormat, bool ForceAuthn, bool NonInteractive, string[] RelayState);
		void FireLogoutRequestPrepared(long ConnectionID, string SessionID, string RequestID, string Destination, string NameID, string NameIDFormat, string SessionIndex, string[] RelayState);
		void FireLogoutResponseReceived(long ConnectionID, string SessionID, string RequestID, string Issuer, bool IsEncrypted, bool IsSigned, string NameID, string NameIDFormat, string SessionIndex, string RelayState, int[] Action);
		void FireProcessingCompleted(long ConnectionID, string SessionID, string Tag, int ProcessingResult, string Response, bool Redirect);
		/// <summary>
		/// Validate lets the implementer choose whether a found signature is checked;
		/// FireSignatureValidated exposes ValidationResult as an int array that may be overwritten.
		/// </summary>
		void FireSignatureFound(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string TargetType, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, bool CertFound, bool[] Validate);
		void FireSignatureValidated(long ConnectionID, string SessionID, int Scope, string Signer, string TargetID, string TargetType, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, string SigMethod, string DigestMethod, int[] ValidationResult);
		void FireUserAuthFailed(long ConnectionID, string SessionID, string RelayState);
		/// <summary>
		/// IdPServiceIndex arrives by value, and RelayState is writable through an array.
		/// </summary>
		void FireUserAuthStart(long ConnectionID, string SessionID, int IdPServiceIndex, string[] RelayState);
		void FireUserAuthCompleted(long ConnectionID, string SessionID, string AssertionBody, string Auth, string NameID, string NameIDFormat, string SessionIndex, string ValidFrom, string ValidTo, string RelayState);
		void FireUserLogoutCompleted(long ConnectionID, string SessionID, string NameID, string SessionIndex, string RelayState);
		/// <summary>
		/// As in FireUserAuthStart, RelayState is the writable array; Secondary arrives by value.
		/// </summary>
		void FireUserLogoutStart(long ConnectionID, string SessionID, int IdPServiceIndex, string NameID, string SessionIndex, bool Secondary, string[] RelayState);
	}
}
