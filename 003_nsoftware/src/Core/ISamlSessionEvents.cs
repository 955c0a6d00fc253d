// Written from its callers: the event interface the SP server host Core.SamlSpServerHost raises its events
// through (EventSink.Fire*) and SAMLSPServer implements; only the members the host calls, in the forms SAMLSPServer declares.
// (Collections.ISamlSessionEvents of the first commit is another interface: the identity provider's events.)
namespace Core
{
	public interface ISamlSessionEvents
	{
		void FireAccept(string remoteAddress, int remotePort, bool[] accept);
		void FireAssertionReceived(long connectionID, string sessionID, string requestID, string issuer, string body, bool isEncrypted, bool isSigned, string auth, string nameID, string nameIDFormat, string sessionIndex, string attributes, string validFrom, string validTo, string relayState, int[] action);
		void FireAuthnRequestPrepared(long connectionID, string sessionID, string requestID, string destination, string nameIDFormat, bool forceAuthn, bool nonInteractive, string[] relayState);
		void FireConnect(long connectionId, string remoteAddress, int remotePort);
		void FireDisconnect(long connectionID);
		void FireError(long connectionID, string sessionID, int errorCode, bool fatal, bool remote, string description);
		void FireLogoutRequestPrepared(long connectionID, string sessionID, string requestID, string destination, string nameID, string nameIDFormat, string sessionIndex, string[] relayState);
		void FireLogoutResponseReceived(long connectionID, string sessionID, string requestID, string issuer, bool isEncrypted, bool isSigned, string nameID, string nameIDFormat, string sessionIndex, string relayState, int[] action);
		void FireNotification(string eventID, string eventParam);
		void FireProcessingCompleted(long connectionID, string sessionID, string tag, int processingResult, string response, bool redirect);
		void FireResourceClose(long connectionID, string sessionID, string handle);
		void FireResourceOpen(long connectionID, string sessionID, string URL, string httpMethod, int[] operationStatus, string[] handle);
		void FireResourceRead(long connectionID, string sessionID, string handle, int size, int[] operationStatus);
		void FireResourceRequest(long connectionID, string sessionID, string URL, string httpMethod, bool[] resProtected, bool[] resSpecial, bool[] allowWriting, int[] action);
		void FireResourceWrite(long connectionID, string sessionID, string handle, int[] operationStatus);
		void FireSAMLMessagePrepared(long connectionID, string sessionID, string messageID, string destination, string issueInstant, string inResponseTo, string requestBody, string messageType, string[] messageBody, string[] relayState, bool[] success);
		void FireSAMLMessageReceived(long connectionID, string sessionID, string messageID, string issuer, string issueInstant, string inResponseTo, string requestBody, string messageType, string messageBody, bool isSigned, string relayState, int[] action);
		void FireSessionCreated(long connectionID, string sessionID);
		void FireSessionDestroyed(long connectionID, string sessionID);
		void FireSessionEvent(long connectionID, string sessionID, string eventText);
		void FireSessionInfoNeeded(long connectionID, string[] sessionID);
		void FireSessionStateRetrieve(long connectionID, string sessionID, string[] sessionState);
		void FireSessionStateSave(long connectionID, string sessionID, string sessionState);
		void FireSignatureFound(long connectionID, string sessionID, int scope, string signer, string targetID, string targetType, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string sigMethod, string digestMethod, bool certFound, bool[] validate);
		void FireSignatureValidated(long connectionID, string sessionID, int scope, string signer, string targetID, string targetType, string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, string sigMethod, string digestMethod, int[] validationResult);
		void FireUserAuthCompleted(long connectionID, string sessionID, string assertionBody, string auth, string nameID, string nameIDFormat, string sessionIndex, string validFrom, string validTo, string relayState);
		void FireUserAuthStart(long connectionID, string sessionID, int idPServiceIndex, string[] relayState);
		void FireUserLogoutCompleted(long connectionID, string sessionID, string nameID, string sessionIndex, string relayState);
		void FireUserLogoutStart(long connectionID, string sessionID, int idPServiceIndex, string nameID, string sessionIndex, bool secondary, string[] relayState);
	}
}
