// Declared from the callers: the fields and events TElSAMLIdentityProvider's first-commit methods use, absent
// from every file. Types as the class's own properties and event accessors give them.
using System.IO;
using SBUtils;
using SBX509;
using SBXMLSAMLCommon;

namespace SBSAMLIdentityProvider
{
	public partial class TElSAMLIdentityProvider
	{
		protected internal SBHTTPSServer.TElHTTPSServer FHTTPSServer;
		protected internal SBHTTPSServer.TElHTTPServerRequestParams FCurrentRequest;
		protected internal SBHTTPSServer.TElHTTPServerResponseParams FCurrentResponse;
		protected internal TElSAMLIDPSession FCurrentSession;
		protected internal TElSAMLServiceProviderInfo FCurrentSP;
		protected internal MemoryStream FData;
		protected internal MemoryStream FResponse;
		protected internal string FCurrentRequestBody;
		protected internal SBLists.ArrayList FSPList;
		protected internal SBLists.ArrayList FIdPSSOLinks;
		protected internal SBStringList.TElStringList FNameIDFormats;
		protected internal SBStringList.TElStringList FSupportedAuthnContextClasses;
		protected internal TElSAMLIDPCustomAuthSource FAuthSource;
		protected internal SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		protected internal TElX509Certificate FConfirmationCertificate;
		protected internal byte[] FSourceID;
		protected internal string FSSO;
		protected internal string FAQS;
		protected internal string FIDPSSOPage;
		protected internal string FAuthFormTemplate;
		protected internal string FArtifact;
		protected internal string FDefaultPassiveAuthnContextClassRef;
		protected internal string FSubjectConfirmationMethod;
		protected internal string FDefaultNameIDPolicyFormat;
		protected internal short FSSOBindings;
		protected internal short FPreferredSingleSignOnResponseBinding;
		protected internal short FPreferredSingleLogoutResponseBinding;
		protected internal int FLoginAttemptsLimit;
		protected internal int FAssertionsTTL;
		protected internal int FNotBeforeTimeout;
		protected internal int FCompatibilityOptions;
		protected internal bool FAllowIDPSSO;
		protected internal bool FAllowWriting;
		protected internal bool FAssertionsOneTimeUse;
		protected internal bool FSignResponse;
		protected internal bool FSignAssertions;
		protected internal bool FEncryptAssertions;
		protected internal bool FBlockedClientIP;
		protected internal bool FWantAuthnRequestsSigned;
		protected internal bool FOwnLists;
		// ProcessGenericRequest's local server state.
		protected internal byte[] FInBuffer;
		protected internal int FInOffset;
		protected internal byte[] FOutBuffer;
		protected internal int FOutOffset;
		protected internal int FlocalErrorCode;

		protected internal TSBSAMLSessionEvent FOnSessionCreate;
		protected internal TSBSAMLSessionEvent FOnSessionDestroy;
		protected internal TSBSAMLSessionEvent FOnSessionChanged;
		protected internal TSBSAMLLogoutEvent FOnLogout;
		protected internal TSBSAMLBeforeHTTPSServerUseEvent FOnBeforeHTTPSServerUse;
		protected internal TSBSAMLRequestPreparedEvent FOnRequestPrepared;
		protected internal TSBSAMLResponseReceivedEvent FOnResponseReceived;
		protected internal TSBSAMLResponsePreparedEvent FOnResponsePrepared;
		protected internal TSBSAMLRequestReceivedEvent FOnRequestReceived;
		protected internal TSBSAMLChangeIDPSessionStageEvent FOnChangeSessionStage;
		protected internal TSBSAMLMetadataPreparedEvent FOnMetadataPrepared;
		protected internal TSBSendEvent FOnSend;
		protected internal TSBReceiveEvent FOnReceive;
		protected internal TSBOpenConnectionEvent FOnOpenConnection;
		protected internal TSBErrorEvent FOnSSLError;
		protected internal TSBCloseConnectionEvent FOnCloseConnection;
		protected internal TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal TSBSAMLChooseAuthnContextEvent FOnChooseAuthnContext;
		protected internal TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse;
		protected internal SBXMLSAMLBind.TSBSAMLBindingXMLPreparedEvent FOnBindingXMLPrepared;
		protected internal SBXMLSAMLBind.TSBSAMLBindingXMLReceivedEvent FOnBindingXMLReceived;
		protected internal TSBSAMLBeforeBindingUseEvent FOnBeforeBindingUse;
		protected internal TSBSAMLChooseNameIDPolicyFormatEvent FOnChooseNameIDPolicyFormat;
		protected internal TSBSAMLResponseStatusCodeEvent FOnResponseStatusCode;
		protected internal TSBSAMLVerifyCredentialsEvent FOnVerifyCredentials;
		protected internal TSBSAMLAuthnContextAttemptFailedEvent FOnAuthnContextAttemptFailed;
		protected internal TSBSAMLAuthnContextAttemptSucceededEvent FOnAuthnContextAttemptSucceeded;
		protected internal TSBSAMLPageContentEvent FOnPageContentEvent;
		protected internal TSBSAMLMessageReceivedEvent FOnSAMLMessageReceived;
		protected internal TSBSAMLMessagePreparedEvent FOnSAMLMessagePrepared;
		protected internal TSBSAMLRetrieveSessionStateEvent FOnRetrieveSessionState;
		protected internal TSBSAMLSaveSessionStateEvent FOnSaveSessionState;
		protected internal TSBSAMLSessionInfoNeededEvent FOnSessionInfoNeeded;
		protected internal TSBSAMLIdPLoginFormPreparedEvent FOnLoginFormPrepared;
		protected internal TSBSAMLIdPAssertionPreparedEvent FOnAssertionPrepared;
		protected internal TSBSAMLIdPAuthnRequestReceivedEvent FOnAuthnRequestReceived;
		protected internal TSBSAMLIdPLoginFormReceivedEvent FOnLoginFormReceived;
		protected internal TSBSAMLIdPServiceProviderInfoUpdateEvent FOnServiceProviderInfoUpdate;
		protected internal TSBSAMLIdPLogoutRequestReceivedEvent FOnLogoutRequestReceived;
		protected internal TSBSAMLIdPLogoutResponsePreparedEvent FOnLogoutResponsePrepared;
		protected internal TSBSAMLIdPLogoutCompletedEvent FOnLogoutCompleted;
	}
}
