/*
 * Declares the callbacks an identity-provider web server raises for each connection: accept and
 * connect, session creation, destruction, state and events, user sign-on and logout, SAML messages
 * prepared and received, signatures, and resource access. Every method returns void, so the
 * handler returns verdicts, status codes and content by writing into array parameters, while plain
 * parameters are input only. Most methods take ConnectionID first; FireAccept and FireNotification
 * do not.
 */
namespace velsaNo {
  public interface ISAMLIdPServerEvents {
    /// <summary>
    /// Unlike the base server FireError, this one also carries ProviderId.
    /// </summary>
    void FireError(long ConnectionID, string ProviderId, int ErrorCode, bool Fatal, bool Remote, string ErrorDescription);
    void FireAccept(string Address, int Port, bool[] Accept);
    void FireConnect(long ConnectionID, string Address, int Port);
    void FireDisconnect(long ConnectionID);
    void FireSessionDestroyed(long ConnectionID, string SessionID);
    void FireSessionCreated(long ConnectionID, string SessionID);
    void FireExternalSign(long ConnectionID, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    /// <summary>
    /// PasswordPolicy and EnabledAuthMethods are writable, so the handler can set both before
    /// authentication proceeds.
    /// </summary>
    void FireUserAuthStart(long ConnectionID, string UserId, string RelayState, string UAExtensions, string[] PasswordPolicy, int[] EnabledAuthMethods);
    /// <summary>
    /// UserAccount, UAUpdates, ResponseExtensions and ManageSessionViaHttp are the handler's
    /// outputs; ManageSessionViaHttp is an int array even though the logout methods take it as a
    /// plain bool.
    /// </summary>
    void FireUserAuthCompleted(long ConnectionID, string UserId, string Username, string SessionID, string RelayState, string[] UserAccount, string[] UAUpdates, string[] ResponseExtensions, int[] ManageSessionViaHttp);
    /// <summary>
    /// CredentialsRequired is the only writable slot; UserInteractionRequired and ErrorDescription
    /// are input.
    /// </summary>
    void FireUserAuthFailed(long ConnectionID, string UserId, string RelayState, string UAExtensions, string ErrorDescription, bool UserInteractionRequired, bool[] CredentialsRequired);
    /// <summary>
    /// Receives the submitted Username and Password; NewPassword and Extensions are arrays the
    /// handler can write.
    /// </summary>
    void FireUserAuthVerifyCredentials(long ConnectionID, string UserId, string Username, string Password, string SessionId, string RelayState, bool[] NewPassword, string[] Extensions);
    void FireUserLogoutCompleted(long ConnectionID, string UserId, string Username, string SessionId, string RelayState, string ExtensionData, bool ManageSessionViaHttp);
    void FireUserLogoutStart(long ConnectionID, string UserId, string Username, string SessionID, string RelayState, string ExtensionData, bool ManageSessionViaHttp, int[] EnabledAuthMethods);
    void FireNotification(string EventID, string EventParam);
    /// <summary>
    /// Content is writable, so the handler can replace the prepared message; FullContentPostback is
    /// a writable flag.
    /// </summary>
    void FireSAMLMessagePrepared(long ConnectionID, string UserId, string UUID, string RelayState, string RequestID, string MessageType, string IssueInstant, string Name, string[] Content, bool[] FullContentPostback);
    /// <summary>
    /// Content arrives as plain text with HasSignature; Result is the handler's writable code.
    /// </summary>
    void FireSAMLMessageReceived(long ConnectionID, string UserId, string UUID, string RelayState, string RequestID, string MessageType, string IssueInstant, string Name, string Content, bool HasSignature, int[] Result);
    /// <summary>
    /// SessionID is writable so the handler can supply an identifier; FireSessionStateRetrieve
    /// fills SessionState the same way, and FireSessionStateSave hands the state over as input.
    /// </summary>
    void FireSessionInfoNeeded(long ConnectionID, string[] SessionID);
    void FireSessionStateRetrieve(long ConnectionID, string SessionID, string[] SessionState);
    void FireSessionStateSave(long ConnectionID, string SessionID, string SessionState);
    void FireSessionEvent(long ConnectionID, string SessionID, string EventType);
    void FireSignOnPagePrepared(long ConnectionID, string UserId, string UUID, string UserName, string Destination, string[] Content, bool[] FullContentPostback);
    /// <summary>
    /// All parameters are input, so this method can report an assertion but cannot change it.
    /// </summary>
    void FireAssertionPrepared(long ConnectionID, string AssertionID, string Subject_NameIdentifier, string Subject_NameIdentifierFormat, string Subject_SubjectConfirmationMethod, string Subject_SubjectConfirmationData, string Subject_ConfirmationKeyInfo, string SessionID, string Content, string Recipient, string Audience, string Destination);
    /// <summary>
    /// ContentType, NeedSessionEstablished, SSO, Cancel and StatusCode are all writable arrays, so
    /// the handler sets several parts of the reply in one call.
    /// </summary>
    void FireAuthnRequestReceived(long ConnectionID, string UserID, string UUID, string DestinationService, bool IsPassive, bool RequireSignature, string[] ContentType, bool[] NeedSessionEstablished, bool[] SSO, bool[] Cancel, int[] StatusCode);
    void FireSignOnResponseReceived(long ConnectionID, string UserId, string UUID, string[] TargetList, int[] StatusCode);
    /// <summary>
    /// Status is the only writable slot; IsPartial and RequireSignature are input flags.
    /// </summary>
    void FireLogoutRequestReceived(long ConnectionID, string SPUUID, string SessionID, string UserName, bool IsPartial, bool RequireSignature, string DestinationService, string Subject_NameIdentifier, string Subject_NameIdentifierFormat, int[] Status);
    void FireLogoutResponsePrepared(long ConnectionID, string UserId, string UUID, string UserName, string TargetList, string Subject_NameIdentifier, string Subject_NameIdentifierFormat, string SessionID);
    void FireProcessingCompleted(long ConnectionID, string UserId, string UserName, int StatusCode, string ContentType, bool AppEventRequired);
    /// <summary>
    /// IsValid is input and Tampered is writable; FireSignatureValidated instead returns
    /// ValidationResult through an int array.
    /// </summary>
    void FireSignatureFound(long ConnectionID, string SignedObjectID, int SignedObjectType, string SourceProviderType, string SourceProviderId, string DestinationProviderType, string DestinationProviderId, byte[] Certificate, byte[] SigningTime, string ConstraintParty, string PKeyAlgorithm, bool IsValid, bool[] Tampered);
    void FireSignatureValidated(long ConnectionID, string SignedObjectID, int SignedObjectType, string SourceProviderType, string SourceProviderId, string DestinationProviderType, string DestinationProviderId, byte[] Certificate, byte[] SigningTime, string ConstraintParty, string PKeyAlgorithm, int[] ValidationResult);
    /// <summary>
    /// PermanentMove, SetSessionIdentifier, Handled and StatusCode are writable, so one call can
    /// both mark the request handled and set its status.
    /// </summary>
    void FireResourceRequest(long ConnectionID, string Resource, string Host, string ClientIP, bool[] PermanentMove, bool[] SetSessionIdentifier, bool[] Handled, int[] StatusCode);
    void FireResourceClose(long ConnectionID, string Resource, string SessionID);
    /// <summary>
    /// StatusCode and ErrorText let the handler reject the open with a code and message.
    /// </summary>
    void FireResourceOpen(long ConnectionID, string Resource, string SessionID, string ClientIP, int[] StatusCode, string[] ErrorText);
    /// <summary>
    /// RequestedBytes says how much is wanted, and Result is the writable slot for the handler's
    /// answer.
    /// </summary>
    void FireResourceRead(long ConnectionID, string Resource, string SessionID, int RequestedBytes, int[] Result);
    void FireResourceWrite(long ConnectionID, string Resource, string SessionID, int[] Result);
  }
}
