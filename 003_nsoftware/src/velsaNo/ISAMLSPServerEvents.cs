/*
 * Declares the callbacks a service-provider web server raises for each connection: connection and
 * session lifecycle, resource access, SAML messages prepared and received, received assertions,
 * authentication and logout requests, signatures, and user sign-on and logout. Every method
 * returns void, so array parameters carry the handler's answers back. Many methods match those of
 * the identity-provider interface, but several add a ContentType argument, and some values that
 * are writable there arrive as plain input here.
 */
namespace velsaNo {
  public interface ISAMLSPServerEvents {
    void FireError(long ConnectionID, string ProviderId, int ErrorCode, bool Fatal, bool Remote, string ErrorDescription);
    void FireAccept(string Address, int Port, bool[] Accept);
    void FireConnect(long ConnectionID, string Address, int Port);
    void FireDisconnect(long ConnectionID);
    void FireSessionDestroyed(long ConnectionID, string SessionID);
    void FireSessionCreated(long ConnectionID, string SessionID);
    /// <summary>
    /// Same signature as the external-sign callback in the identity-provider interface, so one
    /// handler body can serve both.
    /// </summary>
    void FireExternalSign(long ConnectionID, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    /// <summary>
    /// PermanentMove, SetSessionIdentifier, Handled and StatusCode are writable flags and codes for
    /// the handler's reply.
    /// </summary>
    void FireResourceRequest(long ConnectionID, string Resource, string Host, string ClientIP, bool[] PermanentMove, bool[] SetSessionIdentifier, bool[] Handled, int[] StatusCode);
    void FireResourceClose(long ConnectionID, string Resource, string SessionID);
    void FireResourceOpen(long ConnectionID, string Resource, string SessionID, string ClientIP, int[] StatusCode, string[] ErrorText);
    void FireResourceRead(long ConnectionID, string Resource, string SessionID, int RequestedBytes, int[] Result);
    void FireResourceWrite(long ConnectionID, string Resource, string SessionID, int[] Result);
    void FireSessionEvent(long ConnectionID, string SessionID, string EventType);
    void FireNotification(string EventID, string EventParam);
    /// <summary>
    /// Compared with the identity-provider version, this adds a writable ContentType array next to
    /// Content.
    /// </summary>
    void FireSAMLMessagePrepared(long ConnectionID, string UserId, string UUID, string RelayState, string RequestID, string MessageType, string IssueInstant, string Name, string[] Content, string[] ContentType, bool[] FullContentPostback);
    /// <summary>
    /// ContentType arrives as plain input here, and Result is the writable slot.
    /// </summary>
    void FireSAMLMessageReceived(long ConnectionID, string UserId, string UUID, string RelayState, string RequestID, string MessageType, string IssueInstant, string Name, string Content, bool HasSignature, string ContentType, int[] Result);
    void FireSessionInfoNeeded(long ConnectionID, string[] SessionID);
    void FireSessionStateRetrieve(long ConnectionID, string SessionID, string[] SessionState);
    void FireSessionStateSave(long ConnectionID, string SessionID, string SessionState);
    /// <summary>
    /// Almost all values are input; DataFeedIndex is the only writable slot.
    /// </summary>
    void FireAssertionReceived(long ConnectionID, string AssertionID, string MessageUUID, string UserName, string UserNameFormat, bool RequireSignedMessage, bool RequireSignedAssertion, string ResponseFrom, string ResponseTo, string UserID, string SourceProviderType, string SourceProviderId, string DestinationProviderType, string DestinationProviderId, string ConstraintParty, int[] DataFeedIndex);
    /// <summary>
    /// ContentType is writable; IsPassive and RequireSignature are input flags.
    /// </summary>
    void FireAuthnRequestPrepared(long ConnectionID, string UserId, string UUID, string RelayState, string RequestID, bool IsPassive, bool RequireSignature, string[] ContentType);
    void FireLogoutRequestPrepared(long ConnectionID, string UserId, string UUID, string RelayState, string RequestID, string UserName, string UserNameFormat, string[] ContentType);
    /// <summary>
    /// StatusCode arrives as a string here, where FireProcessingCompleted uses an int.
    /// </summary>
    void FireLogoutResponseReceived(long ConnectionID, string UserId, string UUID, string RelayState, bool IsPartial, bool RequireSignature, string StatusCode, string ResponseFrom, string ResponseTo, string ContentType, int[] Result);
    void FireProcessingCompleted(long ConnectionID, string UserId, string UserName, int StatusCode, string ContentType, bool AppEventRequired);
    void FireSignatureFound(long ConnectionID, string SignedObjectID, int SignedObjectType, string SourceProviderType, string SourceProviderId, string DestinationProviderType, string DestinationProviderId, byte[] Certificate, byte[] SigningTime, string ConstraintParty, string PKeyAlgorithm, bool IsValid, bool[] Tampered);
    void FireSignatureValidated(long ConnectionID, string SignedObjectID, int SignedObjectType, string SourceProviderType, string SourceProviderId, string DestinationProviderType, string DestinationProviderId, byte[] Certificate, byte[] SigningTime, string ConstraintParty, string PKeyAlgorithm, int[] ValidationResult);
    /// <summary>
    /// Takes only the user and message IDs, with no writable slot, so the handler cannot change the
    /// outcome from here.
    /// </summary>
    void FireUserAuthFailed(long ConnectionID, string UserId, string UUID);
    /// <summary>
    /// EnabledAuthMethods is a plain int input here, while the identity-provider version makes it
    /// writable; PasswordPolicy stays writable.
    /// </summary>
    void FireUserAuthStart(long ConnectionID, string UserId, int EnabledAuthMethods, string[] PasswordPolicy);
    /// <summary>
    /// ExpireIn and IdleIn are passed as strings, so any parsing is left to the handler.
    /// </summary>
    void FireUserAuthCompleted(long ConnectionID, string UserId, string UserName, string SessionID, string ExpireIn, string IdleIn, string SessionUUID, string UUID, string RelayState, string ContentType);
    void FireUserLogoutCompleted(long ConnectionID, string UserId, string UserName, string SessionID, string ContentType);
    /// <summary>
    /// Idp is an input flag, and ContentType is the only writable slot.
    /// </summary>
    void FireUserLogoutStart(long ConnectionID, string UserId, int EnabledAuthMethods, string UserName, string SessionID, bool Idp, string[] ContentType);
  }
}
