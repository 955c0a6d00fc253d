/*
 * Serves the HTTP entry points of a SAML identity provider: sign-on requests, posted login forms
 * and sign-out requests. It also manages the lists of service providers and IdP-initiated SSO
 * links, and exposes configuration properties and event accessors. Each Process method follows the
 * same path. It resolves a session ID, taken from the caller or else from the OnSessionInfoNeeded
 * callback, and stores the matching session in FCurrentSession. It creates a fresh
 * FCurrentResponse, lets LoadRequest, ProcessAuthnRequest, ProcessChallenge or
 * ProcessLogoutRequest do the work, and copies the FResponse stream into the caller's Response
 * array. Because per-call state lives in instance fields (FCurrentSession, FCurrentResponse,
 * FResponse, FData), every call reads and overwrites the same shared fields.
 */
using System;

using SBTypes;
using SBUtils;
using SBStringList;
using SBX509;
using SBCustomCertStorage;
using SBXMLSAMLCommon;
using SBXMLSAMLBind;
using SBHTTPSServer;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;

namespace SBSAMLIdentityProvider
{
	public partial class TElSAMLIdentityProvider : TElSAMLBaseProvider
	{
		/// <summary>
		/// Handles one sign-on HTTP request. SessionID is both input and output, and Response and
		/// Redirect are filled only on the normal path. On the early rejection return they keep
		/// whatever the caller passed in.
		/// </summary>
		public TSBSAMLRequestProcessingResult ProcessSignOnRequest(long ConnectionID , ref string SessionID , byte[] Request , ref byte[] Response , ref bool Redirect)
		{
			TElSAMLIdentityProvider self = this;

			string[] expTags = null;
			int httpStatus;
			TElSAMLRequestAbstractType requestObj;
			TSBSAMLRequestProcessingResult result;
			string currentTag;
			string session;

			session = "";

			// A non-empty SessionID from the caller wins. Otherwise the OnSessionInfoNeeded
			// handler may supply one, and with no handler the lookup uses the empty string.
			if (!(SessionID != null && SessionID.Length > 0))
			{
				if (FOnSessionInfoNeeded != null)
				{
					FOnSessionInfoNeeded(this, ref session);
				}
				else
				{
					session = "";
				}
			}
			else
				session = SessionID;

			// FindSession is called with true here, while ProcessLoginForm passes false and checks
			// for null. The next line dereferences the result at once, so this path depends on the
			// lookup returning a session.
			FCurrentSession = self.FindSession(session, true) as TElSAMLIDPSession;

			// Writes back the ID of the session actually in use, so a caller that passed an empty
			// ID learns which session FindSession returned.
			SessionID = FCurrentSession.Session;

			// Collects the status code and other response settings made during this call. The
			// finally block frees it, so it exists only for the duration of the call.
			FCurrentResponse = new TElHTTPServerResponseParams();

			try
			{
				// LoadRequest is told to expect only the configured SingleSignOnService tag
				// (FSSO).
				SBUtils.__Global.SetLength(ref expTags, 1);
				expTags[0] = FSSO;
				requestObj = null;
				httpStatus = 0;
				result = self.LoadRequest(expTags, Request, ref requestObj, ref httpStatus);
				// Rejects the request when LoadRequest produced no object or CorrectRequestType
				// refuses it. This is answered with an HTTP error status rather than a SAML
				// response.
				if (requestObj == null || (!self.CorrectRequestType(requestObj)))
				{
                    if (requestObj != null)
                        currentTag = requestObj.ElementName;
                    else
                        currentTag = "<NULL>";

					self.ReportError(749574, "Unexpected request received: " + currentTag, true, false);
					// Prefers the status chosen by LoadRequest. For example, an httpStatus of 405
					// is sent as 405, while 0 falls back to 400.
					if (httpStatus > 0)
					{
						self.SetResponseStatus(httpStatus);
					}
					else
					{
						self.SetResponseStatus(400);
					}
					// An undetermined outcome is turned into a transport error, so the caller
					// always sees a definite failure for a rejected request.
					if (result == TSBSAMLRequestProcessingResult.srprUnknown)
					{
						result = TSBSAMLRequestProcessingResult.srprTransportError;
					}
					// Returning here still runs the finally block that frees FCurrentResponse.
					return result;
				}

				// Only AuthnRequest is handled. Any other accepted request type gets a SAML
				// response with the Responder and RequestUnsupported status codes instead of an
				// HTTP error.
				if (requestObj is TElSAMLAuthnRequestElement)
				{
					result = self.ProcessAuthnRequest(null, requestObj as TElSAMLAuthnRequestElement);
				}
				else
				{
					self.ReportError(749574, "Unexpected request received: " + requestObj.ElementName, true, false);
					result = self.CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported");
				}

				// FResponse has just been written, so it is rewound before StreamToArray copies it
				// into the caller's buffer.
				FResponse.Position = 0;
                Response = SBXMLSAMLCore.__Global.StreamToArray(FResponse);

				// Redirect is read from the status code before the finally block frees
				// FCurrentResponse. A 302 means the caller should send a redirect.
				Redirect = FCurrentResponse.StatusCode == 302;
			}
			finally
			{
				// FreeAndNil takes a ref object, so the field goes through a local of type object
				// and is cast back afterwards.
				object responseObj = FCurrentResponse;
				SBUtils.__Global.FreeAndNil(ref responseObj);
				FCurrentResponse = responseObj as TElHTTPServerResponseParams;
			}
			return result;
		}

		/// <summary>
		/// Continues an authentication flow from a posted login form. Unlike the other two entry
		/// points, it uses FindSession with false and answers a missing session with 404.
		/// </summary>
		public TSBSAMLRequestProcessingResult ProcessLoginForm(long ConnectionID , ref string SessionID , byte[] Request , ref byte[] Response , ref bool Redirect)
		{
			TElSAMLIdentityProvider self = this;

			string session;

			session = "";

			if (SessionID != null && SessionID.Length > 0)
			{
				session = SessionID;
			}
			else if (FOnSessionInfoNeeded != null)
			{
				FOnSessionInfoNeeded(this, ref session);
			}
			else
			{
				session = "";
			}

			// The lookup result may be null here, and the code below handles that case.
			FCurrentSession = self.FindSession(session, false) as TElSAMLIDPSession;

			// The posted body is copied into FData, which is truncated first and rewound
			// afterwards so ProcessChallenge reads it from the start. A null Request writes zero
			// bytes.
			if (FCurrentSession != null)
			{
				SessionID = FCurrentSession.Session;
				FData.SetLength(0);

				FData.Write(Request, 0, Request == null ? 0 : Request.Length);
                FData.Position = 0L;
            }

			FCurrentResponse = new TElHTTPServerResponseParams();
			TSBSAMLRequestProcessingResult result;
			try
			{
				// With no session there is no flow to continue. The method reports the error,
				// sends 404, sets Redirect to false, leaves Response unchanged, and still frees
				// FCurrentResponse in finally.
				if (FCurrentSession == null)
				{
					self.ReportError(749573, "Session context not found, cannot match the request to an authentication flow", true, false);
					self.SetResponseStatus(404);

					result = TSBSAMLRequestProcessingResult.srprTransportError;
					Redirect = false;
					return result;
				}

				// Resumes the authentication flow stored on the session.
				result = self.ProcessChallenge(FCurrentSession.CustomAuthFlow);

				Redirect = FCurrentResponse.StatusCode == 302;
                FResponse.Position = 0L;
                Response = SBXMLSAMLCore.__Global.StreamToArray(FResponse);
			}
			finally
			{
				object responseObj = FCurrentResponse;
				SBUtils.__Global.FreeAndNil(ref responseObj);
				FCurrentResponse = responseObj as TElHTTPServerResponseParams;
			}
			return result;
		}

		/// <summary>
		/// Handles one sign-out HTTP request. On success it also removes the matching session and
		/// releases the current one.
		/// </summary>
		public TSBSAMLRequestProcessingResult ProcessSignOutRequest(long ConnectionID , ref string SessionID , byte[] Request , ref byte[] Response , ref bool Redirect)
		{
			TElSAMLIdentityProvider self = this;

			string[] expTags = null;
			int httpStatus;
			TElSAMLRequestAbstractType requestObj = null;
			TSBSAMLRequestProcessingResult result;
			string currentTag;
			TElSAMLSession session;

			httpStatus = 0;
			string SessionIDVal;

			SessionIDVal = "";

			if (SessionID != null && SessionID.Length > 0)
				SessionIDVal = SessionID;
			else if (FOnSessionInfoNeeded != null)
				FOnSessionInfoNeeded(this, ref SessionIDVal);
			else
				SessionIDVal = "";

            // As in ProcessSignOnRequest, the result is dereferenced on the next line without a
            // null check.
            FCurrentSession = self.FindSession(SessionIDVal, true) as TElSAMLIDPSession;

			SessionID = FCurrentSession.Session;

			FCurrentResponse = new TElHTTPServerResponseParams();
			try
			{
				SBUtils.__Global.SetLength(ref expTags, 1);
				// LoadRequest is told to expect only the single logout service tag (FSLS).
				expTags[0] = FSLS;

				// Here an exception from LoadRequest is caught and reported under its own error
				// code. The caller receives a 400 status and a transport error instead of the
				// exception.
				try
				{
					result = self.LoadRequest(expTags, Request, ref requestObj, ref httpStatus);
				}
				catch (Exception ex)
				{
					self.ReportError(749581, ex.Message, true, false);
					self.SetResponseStatus(400);

					result = TSBSAMLRequestProcessingResult.srprTransportError;
					return result;
				}
				
				if (requestObj == null || (!self.CorrectRequestType(requestObj)))
				{
					if (requestObj != null)
						currentTag = requestObj.ElementName;
					else
						currentTag = "<NULL>";

					self.ReportError(749574, "Unexpected request received: " + currentTag, true, false);
					if (httpStatus > 0)
					{
						self.SetResponseStatus(httpStatus);
					}
					else
					{
						self.SetResponseStatus(400);
					}
					if (result == TSBSAMLRequestProcessingResult.srprUnknown)
					{
						result = TSBSAMLRequestProcessingResult.srprTransportError;
					}
					return result;
				}

				// Only LogoutRequest is handled. Other request types get the same
				// Responder/RequestUnsupported SAML response as in sign-on.
				if (requestObj is TElSAMLLogoutRequestElement)
				{
					result = self.ProcessLogoutRequest(null, requestObj as TElSAMLLogoutRequestElement);
					// The session is torn down only when logout processing produced a SAML message
					// or success. On any other result the session stays in place.
					if (result == TSBSAMLRequestProcessingResult.srprSAMLMessage || result == TSBSAMLRequestProcessingResult.srprSuccess)
					{
						// Only the first SessionIndex is used for the lookup. With none, an empty
						// string is passed alongside the NameID.
						if ((requestObj as TElSAMLLogoutRequestElement).SessionIndexes.Count > 0)
						{
							currentTag = (requestObj as TElSAMLLogoutRequestElement).SessionIndexes[0];
						}
						else
						{
							currentTag = "";
						}
						session = self.FindSession((requestObj as TElSAMLLogoutRequestElement).NameID, currentTag);
						// When the NameID lookup finds a session, that session is destroyed,
						// FCurrentSession is released to the session manager, and the field is
						// cleared. CurrentSession then returns null after a successful logout.
						if (session != null)
						{
							self.DestroySession(session);
							FSessionMgr.ReleaseSession(FCurrentSession);
							FCurrentSession = null;
						}
					}
				}
				else
				{
					self.ReportError(749574, "Unexpected request received: " + requestObj.ElementName, true, false);
					result = self.CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported");
				}

				FResponse.Position = 0;
                Response = SBXMLSAMLCore.__Global.StreamToArray(FResponse);

				Redirect = FCurrentResponse.StatusCode == 302;
			}
			finally
			{
				object responseObj = FCurrentResponse;
				SBUtils.__Global.FreeAndNil(ref responseObj);
				FCurrentResponse = responseObj as TElHTTPServerResponseParams;
			}
			return result;
		}

		/// <summary>
		/// Appends without validation and returns the index assigned by FSPList.Add. IdP SSO links
		/// refer to service providers by this index.
		/// </summary>
		public int AddServiceProvider(TElSAMLServiceProviderInfo SPInfo)
        {
            int result;
            result = FSPList.Add(SPInfo);
			return result;
		}

		/// <summary>
		/// An out-of-range index is ignored silently rather than raising an error.
		/// </summary>
		public void RemoveServiceProvider(int Index)
		{
			if ((Index >= 0) && (Index < FSPList.Count))
            {
                FSPList.RemoveAt(Index);
			}
		}

		/// <summary>
		/// SPIndex is checked only while at least one service provider is registered. With two
		/// providers, SPIndex 2 throws. With none registered, any SPIndex, even 5, is accepted.
		/// </summary>
		public int AddIdPSSOLink(TElSAMLIdPSSOLink Link)
		{
			int result;
			if (FSPList.Count > 0)
			{
				if ((Link.SPIndex < 0) || (Link.SPIndex >= FSPList.Count))
				{
					throw new EElSAMLIDPError("Failed to find SP in known list");
				}
			}
			result = FIdPSSOLinks.Add(Link);
			return result;
		}

		/// <summary>
		/// An out-of-range index is ignored silently.
		/// </summary>
		public void RemoveIdPSSOLink(int Index)
		{
			if ((Index >= 0) && (Index < FIdPSSOLinks.Count))
			{
				FIdPSSOLinks.RemoveAt(Index);
			}
		}

		/// <summary>
		/// IndexerName sets the emitted name of this read-only indexer to ServiceProviders.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("ServiceProviders")]
		public TElSAMLServiceProviderInfo this[int Index]
		{
            get
            {
                TElSAMLIdentityProvider self = this;
                return self.GetServiceProvider(Index);
            }
		}

		public int ServiceProviderCount
		{
			get
			{
				TElSAMLIdentityProvider self = this;
				return self.GetServiceProviderCount();
			}
		}

		/// <summary>
		/// Written as a method because a class cannot declare a second indexer with the same int
		/// parameter, and that one is already the ServiceProviders indexer.
		/// </summary>
		public TElSAMLIdPSSOLink get_IdPSSOLinks(int Index)
		{
            TElSAMLIdentityProvider self = this;
            return self.GetIdPSSOLink(Index);
		}

		public int IdPSSOLinkCount
		{
			get
			{
				TElSAMLIdentityProvider self = this;
                return self.GetIdPSSOLinkCount();
			}
		}

		/// <summary>
		/// Returns the embedded HTTPS server object held in FHTTPSServer.
		/// </summary>
		public TElHTTPSServer Control
		{
			get
			{
				return FHTTPSServer;
			}
		}

		public bool Active
		{
			get
			{
				return GetActive();
			}
		}

		public TElStringList SupportedAuthnContextClasses
		{
			get
			{
				return FSupportedAuthnContextClasses;
			}
		}

		/// <summary>
		/// Both accessors go through GetSourceID and SetSourceID rather than touching a field
		/// directly.
		/// </summary>
		public byte[] SourceID
		{
			get
			{
				TElSAMLIdentityProvider self = this;
				return self.GetSourceID();
			}
			set
			{
				TElSAMLIdentityProvider self = this;
				self.SetSourceID(value);
			}
		}

		/// <summary>
		/// Set by each Process method. It is null after a successful logout has released the
		/// session, or after ProcessLoginForm found no session.
		/// </summary>
		public TElSAMLIDPSession CurrentSession
		{
			get
			{
				return FCurrentSession;	
			}
		}

		public TElStringList NameIDFormats
		{
			get
			{
				return FNameIDFormats;
			}
		}

		public bool AllowWriting
		{
			get
			{
				return FAllowWriting;
			}
		}

		public TElHTTPServerRequestParams CurrentRequest
		{
			get
			{
				return FCurrentRequest;
			}
		}

		/// <summary>
		/// Meaningful only while a Process method runs. Each one creates it at the start and passes
		/// it to FreeAndNil in its finally block.
		/// </summary>
		public TElHTTPServerResponseParams CurrentResponse
		{
			get
			{
				return FCurrentResponse;
			}
		}

		/// <summary>
		/// This value becomes the only expected tag when ProcessSignOnRequest calls LoadRequest.
		/// </summary>
		public string SingleSignOnService
		{
			get
			{
				return FSSO;
			}
			set
			{
				FSSO = value;
			}
		}

		public string AttributeQueryService
		{
			get
			{
				return FAQS;
			}
			set
			{
				FAQS = value;
			}
		}

		public TElCustomCertStorage CertStorage
		{
			get
			{
				return FCertStorage;
			}
			set
			{
				FCertStorage = value;
			}
		}

		public TElSAMLIDPCustomAuthSource AuthSource
		{
			get
			{
				return FAuthSource;
			}
			set
			{
				FAuthSource = value;
			}
		}

		public bool WantAuthnRequestsSigned
		{
			get
			{
				return FWantAuthnRequestsSigned;
			}
			set
			{
				FWantAuthnRequestsSigned = value;
			}
		}

		/// <summary>
		/// The setter goes through SetConfirmationCertificate, while the getter reads the field
		/// directly.
		/// </summary>
		public TElX509Certificate ConfirmationCertificate
		{
			get
			{
				return FConfirmationCertificate;
			}
			set
			{
				TElSAMLIdentityProvider self = this;
				self.SetConfirmationCertificate(value);
			}
		}

		public short SingleSignOnServiceBindings
		{
			get
			{
				return FSSOBindings;
			}
			set
			{
				FSSOBindings = value;
			}
		}

		public string AuthFormTemplate
		{
			get
			{
				return FAuthFormTemplate;
			}
			set
			{
				FAuthFormTemplate = value;
			}
		}

		public int LoginAttemptsLimit
		{
			get
			{
				return FLoginAttemptsLimit;
			}
			set
			{
				FLoginAttemptsLimit = value;
			}
		}

		public TElSAMLServiceProviderInfo CurrentSP
		{
			get
			{
				return FCurrentSP;
				
			}
		}

		public int AssertionsTTL
		{
			get
			{
				return FAssertionsTTL;
			}
			set
			{
				FAssertionsTTL = value;
			}
		}

		public bool AssertionsOneTimeUse
		{
			get
			{
				return FAssertionsOneTimeUse;
			}
			set
			{
				FAssertionsOneTimeUse = value;
			}
		}

		public bool SignResponse
		{
			get
			{
				return FSignResponse;
			}
			set
			{
				FSignResponse = value;
			}
		}

		public bool SignAssertions
		{
			get
			{
				return FSignAssertions;
			}
			set
			{
				FSignAssertions = value;
			}
		}

		public short PreferredSingleSignOnResponseBinding
		{
			get
			{
				return FPreferredSingleSignOnResponseBinding;
			}
			set
			{
				FPreferredSingleSignOnResponseBinding = value;
			}
		}

		public short PreferredSingleLogoutResponseBinding
		{
			get
			{
				return FPreferredSingleLogoutResponseBinding;
			}
			set
			{
				FPreferredSingleLogoutResponseBinding = value;
			}
		}

		public bool BlockedClientIP
		{
			get
			{
				return FBlockedClientIP;
			}
			set
			{
				FBlockedClientIP = value;
			}
		}

		public bool EncryptAssertions
		{
			get
			{
				return FEncryptAssertions;
			}
			set
			{
				FEncryptAssertions = value;
			}
		}

		/// <summary>
		/// The setter goes through SetDefaultPassiveAuthnContextClassRef rather than assigning the
		/// field, while the getter reads the field directly.
		/// </summary>
		public string DefaultPassiveAuthnContextClassRef
		{
			get
			{
				return FDefaultPassiveAuthnContextClassRef;
			}
			set
			{
				TElSAMLIdentityProvider self = this;
				self.SetDefaultPassiveAuthnContextClassRef(value);
			}
		}

		public string SubjectConfirmationMethod
		{
			get
			{
				return FSubjectConfirmationMethod;
			}
			set
			{
				FSubjectConfirmationMethod = value;
			}
		}

		public string DefaultNameIDPolicyFormat
		{
			get
			{
				return FDefaultNameIDPolicyFormat;
			}
			set
			{
				FDefaultNameIDPolicyFormat = value;
			}
		}

		public int NotBeforeTimeout
		{
			get
			{
				return FNotBeforeTimeout;
			}
			set
			{
				FNotBeforeTimeout = value;
			}
		}

		public bool AllowIDPSSO
		{
			get
			{
				return FAllowIDPSSO;
			}
			set
			{
				FAllowIDPSSO = value;
			}
		}

		public string IDPSSOPage
		{
			get
			{
				return FIDPSSOPage;
			}
			set
			{
				FIDPSSOPage = value;
			}
		}

		public int CompatibilityOptions
		{
			get
			{
				return FCompatibilityOptions;
			}
			set
			{
				FCompatibilityOptions = value;
			}
		}

		/// <summary>
		/// Each event accessor below combines handlers into or removes them from a private
		/// multicast delegate field. Removing a handler that was never added leaves the field
		/// unchanged, and removing the last one leaves it null.
		/// </summary>
		public event TSBSAMLSessionEvent OnSessionCreate
		{
			add
			{
				FOnSessionCreate = Delegate.Combine(FOnSessionCreate, value) as TSBSAMLSessionEvent;
			}
			remove
			{
				FOnSessionCreate = Delegate.Remove(FOnSessionCreate, value) as TSBSAMLSessionEvent;
			}
		}

		public event TSBSAMLSessionEvent OnSessionDestroy
		{
			add
			{
				FOnSessionDestroy = Delegate.Combine(FOnSessionDestroy, value) as TSBSAMLSessionEvent;
			}
			remove
			{
				FOnSessionDestroy = Delegate.Remove(FOnSessionDestroy, value) as TSBSAMLSessionEvent;
			}
		}

		public event TSBSAMLSessionEvent OnSessionChanged
		{
			add
			{
				FOnSessionChanged = Delegate.Combine(FOnSessionChanged, value) as TSBSAMLSessionEvent;
			}
			remove
			{
				FOnSessionChanged = Delegate.Remove(FOnSessionChanged, value) as TSBSAMLSessionEvent;
			}
		}

		public event TSBSAMLLogoutEvent OnLogout
		{
			add
			{
				FOnLogout = Delegate.Combine(FOnLogout, value) as TSBSAMLLogoutEvent;
			}
			remove
			{
				FOnLogout = Delegate.Remove(FOnLogout, value) as TSBSAMLLogoutEvent;
			}
		}

		public event TSBSAMLBeforeHTTPSServerUseEvent OnBeforeHTTPSServerUse
		{
			add
			{
				FOnBeforeHTTPSServerUse = Delegate.Combine(FOnBeforeHTTPSServerUse, value) as TSBSAMLBeforeHTTPSServerUseEvent;
			}
			remove
			{
				FOnBeforeHTTPSServerUse = Delegate.Remove(FOnBeforeHTTPSServerUse, value) as TSBSAMLBeforeHTTPSServerUseEvent;
			}
		}

		public event TSBSAMLRequestPreparedEvent OnRequestPrepared
		{
			add
			{
				FOnRequestPrepared = Delegate.Combine(FOnRequestPrepared, value) as TSBSAMLRequestPreparedEvent;
			}
			remove
			{
				FOnRequestPrepared = Delegate.Remove(FOnRequestPrepared, value) as TSBSAMLRequestPreparedEvent;
			}
		}

		public event TSBSAMLResponseReceivedEvent OnResponseReceived
		{
			add
			{
				FOnResponseReceived = Delegate.Combine(FOnResponseReceived, value) as TSBSAMLResponseReceivedEvent;
			}
			remove
			{
				FOnResponseReceived = Delegate.Remove(FOnResponseReceived, value) as TSBSAMLResponseReceivedEvent;
			}
		}

		public event TSBSAMLResponsePreparedEvent OnResponsePrepared
		{
			add
			{
				FOnResponsePrepared = Delegate.Combine(FOnResponsePrepared, value) as TSBSAMLResponsePreparedEvent;
			}
			remove
			{
				FOnResponsePrepared = Delegate.Remove(FOnResponsePrepared, value) as TSBSAMLResponsePreparedEvent;
			}
		}

		public event TSBSAMLRequestReceivedEvent OnRequestReceived
		{
			add
			{
				FOnRequestReceived = Delegate.Combine(FOnRequestReceived, value) as TSBSAMLRequestReceivedEvent;
			}
			remove
			{
				FOnRequestReceived = Delegate.Remove(FOnRequestReceived, value) as TSBSAMLRequestReceivedEvent;
			}
		}

		public event TSBSAMLChangeIDPSessionStageEvent OnChangeSessionStage
		{
			add
			{
				FOnChangeSessionStage = Delegate.Combine(FOnChangeSessionStage, value) as TSBSAMLChangeIDPSessionStageEvent;
			}
			remove
			{
				FOnChangeSessionStage = Delegate.Remove(FOnChangeSessionStage, value) as TSBSAMLChangeIDPSessionStageEvent;
			}
		}

		public event TSBSAMLMetadataPreparedEvent OnMetadataPrepared
		{
			add
			{
				FOnMetadataPrepared = Delegate.Combine(FOnMetadataPrepared, value) as TSBSAMLMetadataPreparedEvent;
			}
			remove
			{
				FOnMetadataPrepared = Delegate.Remove(FOnMetadataPrepared, value) as TSBSAMLMetadataPreparedEvent;
			}
		}

		public event TSBSendEvent OnSend
		{
			add
			{
				FOnSend = Delegate.Combine(FOnSend, value) as TSBSendEvent;
			}
			remove
			{
				FOnSend = Delegate.Remove(FOnSend, value) as TSBSendEvent;
			}
		}

		public event TSBReceiveEvent OnReceive
		{
			add
			{
				FOnReceive = Delegate.Combine(FOnReceive, value) as TSBReceiveEvent;
			}
			remove
			{
				FOnReceive = Delegate.Remove(FOnReceive, value) as TSBReceiveEvent;
			}
		}

		public event TSBOpenConnectionEvent OnOpenConnection
		{
			add
			{
				FOnOpenConnection = Delegate.Combine(FOnOpenConnection, value) as TSBOpenConnectionEvent;
			}
			remove
			{
				FOnOpenConnection = Delegate.Remove(FOnOpenConnection, value) as TSBOpenConnectionEvent;
			}
		}

		public event TSBErrorEvent OnSSLError
		{
			add
			{
				FOnSSLError = Delegate.Combine(FOnSSLError, value) as TSBErrorEvent;
			}
			remove
			{
				FOnSSLError = Delegate.Remove(FOnSSLError, value) as TSBErrorEvent;
			}
		}

		public event TSBCloseConnectionEvent OnCloseConnection
		{
			add
			{
				FOnCloseConnection = Delegate.Combine(FOnCloseConnection, value) as TSBCloseConnectionEvent;
			}
			remove
			{
				FOnCloseConnection = Delegate.Remove(FOnCloseConnection, value) as TSBCloseConnectionEvent;
			}
		}

		public event TSBCertificateValidateEvent OnCertificateValidate
		{
			add
			{
				FOnCertificateValidate = Delegate.Combine(FOnCertificateValidate, value) as TSBCertificateValidateEvent;
			}
			remove
			{
				FOnCertificateValidate = Delegate.Remove(FOnCertificateValidate, value) as TSBCertificateValidateEvent;
			}
		}

		public event TSBSAMLChooseAuthnContextEvent OnChooseAuthnContext
		{
			add
			{
				FOnChooseAuthnContext = Delegate.Combine(FOnChooseAuthnContext, value) as TSBSAMLChooseAuthnContextEvent;
			}
			remove
			{
				FOnChooseAuthnContext = Delegate.Remove(FOnChooseAuthnContext, value) as TSBSAMLChooseAuthnContextEvent;
			}
		}

		public event TSBSAMLBeforeHTTPSClientUseEvent OnBeforeHTTPSClientUse
		{
			add
			{
				FOnBeforeHTTPSClientUse = Delegate.Combine(FOnBeforeHTTPSClientUse, value) as TSBSAMLBeforeHTTPSClientUseEvent;
			}
			remove
			{
				FOnBeforeHTTPSClientUse = Delegate.Remove(FOnBeforeHTTPSClientUse, value) as TSBSAMLBeforeHTTPSClientUseEvent;
			}
		}

		public event TSBSAMLBindingXMLPreparedEvent OnBindingXMLPrepared
		{
			add
			{
				FOnBindingXMLPrepared = Delegate.Combine(FOnBindingXMLPrepared, value) as TSBSAMLBindingXMLPreparedEvent;
			}
			remove
			{
				FOnBindingXMLPrepared = Delegate.Remove(FOnBindingXMLPrepared, value) as TSBSAMLBindingXMLPreparedEvent;
			}
		}

		public event TSBSAMLBindingXMLReceivedEvent OnBindingXMLReceived
		{
			add
			{
				FOnBindingXMLReceived = Delegate.Combine(FOnBindingXMLReceived, value) as TSBSAMLBindingXMLReceivedEvent;
			}
			remove
			{
				FOnBindingXMLReceived = Delegate.Remove(FOnBindingXMLReceived, value) as TSBSAMLBindingXMLReceivedEvent;
			}
		}

		public event TSBSAMLBeforeBindingUseEvent OnBeforeBindingUse
		{
			add
			{
				FOnBeforeBindingUse = Delegate.Combine(FOnBeforeBindingUse, value) as TSBSAMLBeforeBindingUseEvent;
			}
			remove
			{
				FOnBeforeBindingUse = Delegate.Remove(FOnBeforeBindingUse, value) as TSBSAMLBeforeBindingUseEvent;
			}
		}

		public event TSBSAMLChooseNameIDPolicyFormatEvent OnChooseNameIDPolicyFormat
		{
			add
			{
				FOnChooseNameIDPolicyFormat = Delegate.Combine(FOnChooseNameIDPolicyFormat, value) as TSBSAMLChooseNameIDPolicyFormatEvent;
			}
			remove
			{
				FOnChooseNameIDPolicyFormat = Delegate.Remove(FOnChooseNameIDPolicyFormat, value) as TSBSAMLChooseNameIDPolicyFormatEvent;
			}
		}

		public event TSBSAMLResponseStatusCodeEvent OnResponseStatusCode
		{
			add
			{
				FOnResponseStatusCode = Delegate.Combine(FOnResponseStatusCode, value) as TSBSAMLResponseStatusCodeEvent;
			}
			remove
			{
				FOnResponseStatusCode = Delegate.Remove(FOnResponseStatusCode, value) as TSBSAMLResponseStatusCodeEvent;
			}
		}

		public event TSBSAMLVerifyCredentialsEvent OnVerifyCredentials
		{
			add
			{
				FOnVerifyCredentials = Delegate.Combine(FOnVerifyCredentials, value) as TSBSAMLVerifyCredentialsEvent;
			}
			remove
			{
				FOnVerifyCredentials = Delegate.Remove(FOnVerifyCredentials, value) as TSBSAMLVerifyCredentialsEvent;
			}
		}

		public event TSBSAMLAuthnContextAttemptFailedEvent OnAuthnContextAttemptFailed
		{
			add
			{
				FOnAuthnContextAttemptFailed = Delegate.Combine(FOnAuthnContextAttemptFailed, value) as TSBSAMLAuthnContextAttemptFailedEvent;
			}
			remove
			{
				FOnAuthnContextAttemptFailed = Delegate.Remove(FOnAuthnContextAttemptFailed, value) as TSBSAMLAuthnContextAttemptFailedEvent;
			}
		}

		public event TSBSAMLAuthnContextAttemptSucceededEvent OnAuthnContextAttemptSucceeded
		{
			add
			{
				FOnAuthnContextAttemptSucceeded = Delegate.Combine(FOnAuthnContextAttemptSucceeded, value) as TSBSAMLAuthnContextAttemptSucceededEvent;
			}
			remove
			{
				FOnAuthnContextAttemptSucceeded = Delegate.Remove(FOnAuthnContextAttemptSucceeded, value) as TSBSAMLAuthnContextAttemptSucceededEvent;
			}
		}

		/// <summary>
		/// The backing field here is FOnPageContentEvent, whose name differs from the event name.
		/// </summary>
		public event TSBSAMLPageContentEvent OnPageContent
		{
			add
			{
				FOnPageContentEvent = Delegate.Combine(FOnPageContentEvent, value) as TSBSAMLPageContentEvent;
			}
			remove
			{
				FOnPageContentEvent = Delegate.Remove(FOnPageContentEvent, value) as TSBSAMLPageContentEvent;
			}
		}

		public event TSBSAMLMessageReceivedEvent OnSAMLMessageReceived
		{
			add
			{
				FOnSAMLMessageReceived = Delegate.Combine(FOnSAMLMessageReceived, value) as TSBSAMLMessageReceivedEvent;
			}
			remove
			{
				FOnSAMLMessageReceived = Delegate.Remove(FOnSAMLMessageReceived, value) as TSBSAMLMessageReceivedEvent;
			}
		}
	}
}
