/*
 * Handles the HTTP reply side of a SAML service provider. It ends sessions, builds signed SAML
 * status responses, and writes the final HTTP answer for the current request. CreateResponse
 * builds a status response to the current session's request, wraps it in a SOAP envelope and
 * appends it to FResponse. It sets FDestroySession when the status is not Success. SendResponse
 * later reads FDestroySession, the session cookie flags and the resource-supply settings to choose
 * one outcome: an error redirect, a redirect to the relay target, streaming a protected resource
 * through the resource events, or sending the buffered FResponse. Both methods, and
 * DestroySession, depend on FCurrentRequest, FCurrentResponse and FCurrentSession being set for
 * the request being handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBPublicKeyCrypto;
using SBHTTPSCommon;
using SBXMLCore;
using SBStreams;
using SBHTTPSServer;
using SBStrUtils;
using SBTypes;
using SBDumper;
using SBDateUtils;
using SBXMLSAMLCommon;
using SBXMLSAMLProtocol;
using SBStringList;
using SBXMLSAMLBind;
using SBXMLSAMLCore;
using SBXMLSAMLMetadata;
using SBLists;
using SBEncoding;
using SBXMLUtils;

namespace SBSAMLServiceProvider
{
	[PopulateAsyncMethodsAttribute(true)]
	public partial class TElSAMLServiceProvider : TElSAMLBaseProvider
	{
		protected internal TElHTTPSServer FHTTPSServer = default(TElHTTPSServer);
		/// <summary>
		/// Request being answered; its Method decides whether the buffered body in FData is passed
		/// to the resource-write handler.
		/// </summary>
		protected internal TElHTTPServerRequestParams FCurrentRequest = default(TElHTTPServerRequestParams);
		/// <summary>
		/// Response being built; cookies, headers, status and Location are all set on this object
		/// before SendResponse sends it, so it must be assigned before DestroySession or
		/// CreateResponse runs.
		/// </summary>
		protected internal TElHTTPServerResponseParams FCurrentResponse = default(TElHTTPServerResponseParams);
		protected internal string FCurrentRequestBody = default(string);
		/// <summary>
		/// Request body buffer; SendResponse replays it in FSendBufferSize chunks to
		/// OnResourceWrite for POST and PUT, then rewinds it to position 0.
		/// </summary>
		protected internal MemoryStream FData = default(MemoryStream);
		/// <summary>
		/// Outgoing body buffer. CreateResponse appends the SOAP message here without clearing it,
		/// and SendResponse sends it, then truncates it to zero length in its finally block.
		/// </summary>
		protected internal MemoryStream FResponse = default(MemoryStream);
		/// <summary>
		/// Chunk size used both for replaying FData to the write handler and as the buffer size
		/// offered to the resource-read handler.
		/// </summary>
		protected internal int FSendBufferSize = default(int);
		protected internal short FPreferredIDPToSPBinding = default(short);
		protected internal TElSAMLCustomOneTimeUseCache FAssertionsOneTimeUseCache = default(TElSAMLCustomOneTimeUseCache);
		/// <summary>
		/// Session for the request in progress; DestroySession() sets it to null, so code after
		/// that call must not rely on it.
		/// </summary>
		protected internal TElSAMLSPSession FCurrentSession = default(TElSAMLSPSession);
		protected internal TElStringList FProtectedResources = default(TElStringList);
		protected internal string FIssuer = default(string);
		protected internal ArrayList FIDPSingleSignOnServices = default(ArrayList);
		protected internal ArrayList FIDPSingleLogoutServices = default(ArrayList);
		protected internal ArrayList FIDPArtifactResolutionServices = default(ArrayList);
		protected internal ArrayList FIDPAttributeQueryServices = default(ArrayList);
		protected internal string FACS = default(string);
		protected internal short FACSBindings = default(short);
		protected internal string FLogoutPage = default(string);
		protected internal bool FProtected = default(bool);
		protected internal bool FAllowWriting = default(bool);
		protected internal TElPublicKeyMaterial FIDPSigningKey = default(TElPublicKeyMaterial);
		protected internal TElX509Certificate FIDPSigningCertificate = default(TElX509Certificate);
		protected internal TElX509Certificate FIDPEncryptionCertificate = default(TElX509Certificate);
		protected internal TElX509Certificate FIDPMetaSigningCertificate = default(TElX509Certificate);
		protected internal TElStringList FIDPNameIDFormats = default(TElStringList);
		protected internal int FIDPNameIDFormatIndex = default(int);
		protected internal string FIDPPreferredNameIDFormat = default(string);
		protected internal bool FSignAuthnRequests = default(bool);
		protected internal bool FSignLogoutRequests = default(bool);
		protected internal bool FSignArtifactResolveRequests = default(bool);
		protected internal bool FWantAssertionsSigned = default(bool);
		protected internal TElSAMLMetadata FMetadata = default(TElSAMLMetadata);
		protected internal bool FOwnMetadata = default(bool);
		protected internal TElCustomCertStorage FCertStorage = default(TElCustomCertStorage);
		/// <summary>
		/// When true, SendResponse serves or redirects to the requested resource instead of sending
		/// the buffered FResponse.
		/// </summary>
		protected internal bool FSupplyResource = default(bool);
		/// <summary>
		/// When true, the first supplied response is a 301 redirect, and the resource itself is
		/// only streamed once the session is marked Redirected.
		/// </summary>
		protected internal bool FRedirectToSuppliedResource = default(bool);
		/// <summary>
		/// Preferred redirect target when redirecting to the supplied resource; when empty the
		/// current request URL is used instead.
		/// </summary>
		protected internal string FRelayState = default(string);
		protected internal bool FIDPAllowCreateIdentifier = default(bool);
		protected internal string FRedirectOnLogoutPage = default(string);
		protected internal string FRequireAuthnContextClass = default(string);
		protected internal byte[] FIDPSourceID = default(byte[]);
		protected internal bool FAutoIDPSourceID = default(bool);
		/// <summary>
		/// Set by CreateResponse on a non-Success or failed message; SendResponse then skips
		/// setting cookies and destroys the session before sending headers.
		/// </summary>
		protected internal bool FDestroySession = default(bool);
		/// <summary>
		/// XML text that CreateResponse parses into the Optional element of an artifact response.
		/// </summary>
		protected internal string FArtifact = default(string);
		protected internal byte[] FSourceID = default(byte[]);
		protected internal string FIDPEntityID = default(string);
		/// <summary>
		/// When non-empty, SendResponse answers with a bare 301 to this location and ends the
		/// session, skipping all other handling.
		/// </summary>
		protected internal string FErrorRedirectLocation = default(string);
		protected internal string FRequestedPath = default(string);
		protected internal byte[] FInBuffer = default(byte[]);
		protected internal int FInOffset = default(int);
		protected internal byte[] FOutBuffer = default(byte[]);
		protected internal int FOutOffset = default(int);
		protected internal int FlocalErrorCode = default(int);
		protected internal TSBSendEvent FOnSend = default(TSBSendEvent);
		protected internal TSBReceiveEvent FOnReceive = default(TSBReceiveEvent);
		protected internal TSBOpenConnectionEvent FOnOpenConnection = default(TSBOpenConnectionEvent);
		protected internal TSBErrorEvent FOnSSLError = default(TSBErrorEvent);
		protected internal TSBCloseConnectionEvent FOnCloseConnection = default(TSBCloseConnectionEvent);
		protected internal TSBSAMLSessionEvent FOnSessionCreate = default(TSBSAMLSessionEvent);
		protected internal TSBSAMLSessionEvent FOnSessionDestroy = default(TSBSAMLSessionEvent);
		protected internal TSBSAMLBeforeHTTPSServerUseEvent FOnBeforeHTTPSServerUse = default(TSBSAMLBeforeHTTPSServerUseEvent);
		protected internal TSBSAMLBeforeHTTPSClientUseEvent FOnBeforeHTTPSClientUse = default(TSBSAMLBeforeHTTPSClientUseEvent);
		protected internal TSBSAMLRequestPreparedEvent FOnRequestPrepared = default(TSBSAMLRequestPreparedEvent);
		/// <summary>
		/// Raised by CreateResponse after the status response is built and signed, and before it is
		/// serialized, so a handler can still change it.
		/// </summary>
		protected internal TSBSAMLResponsePreparedEvent FOnResponsePrepared = default(TSBSAMLResponsePreparedEvent);
		protected internal TSBSAMLResponseReceivedEvent FOnResponseReceived = default(TSBSAMLResponseReceivedEvent);
		protected internal TSBSAMLRequestReceivedEvent FOnRequestReceived = default(TSBSAMLRequestReceivedEvent);
		protected internal TSBSAMLLogoutEvent FOnLogout = default(TSBSAMLLogoutEvent);
		protected internal TSBSAMLChangeSPSessionStageEvent FOnChangeSessionStage = default(TSBSAMLChangeSPSessionStageEvent);
		protected internal TSBSAMLMetadataPreparedEvent FOnMetadataPrepared = default(TSBSAMLMetadataPreparedEvent);
		protected internal TSBSAMLChooseMetadataDescriptorEvent FOnChooseMetadataIDPDescriptor = default(TSBSAMLChooseMetadataDescriptorEvent);
		/// <summary>
		/// Attached to the SOAP binding CreateResponse creates, so it is raised when that binding
		/// prepares its XML.
		/// </summary>
		protected internal TSBSAMLBindingXMLPreparedEvent FOnBindingXMLPrepared = default(TSBSAMLBindingXMLPreparedEvent);
		protected internal TSBSAMLBindingXMLReceivedEvent FOnBindingXMLReceived = default(TSBSAMLBindingXMLReceivedEvent);
		protected internal TSBSAMLBeforeBindingUseEvent FOnBeforeBindingUse = default(TSBSAMLBeforeBindingUseEvent);
		protected internal TSBSAMLChooseNameIDPolicyEvent FOnChooseNameIDPolicy = default(TSBSAMLChooseNameIDPolicyEvent);
		protected internal TSBSAMLResponderErrorEvent FOnResponderError = default(TSBSAMLResponderErrorEvent);
		protected internal TSBSAMLResponseStatusCodeEvent FOnResponseStatusCode = default(TSBSAMLResponseStatusCodeEvent);
		protected internal TSBSAMLRetrieveSessionStateEvent FOnRetrieveSessionState = default(TSBSAMLRetrieveSessionStateEvent);
		protected internal TSBSAMLSaveSessionStateEvent FOnSaveSessionState = default(TSBSAMLSaveSessionStateEvent);
		protected internal TSBSAMLSessionInfoNeededEvent FOnSessionInfoNeeded = default(TSBSAMLSessionInfoNeededEvent);
		protected internal TSBSAMLSPAssertionReceivedEvent FOnAssertionReceived = default(TSBSAMLSPAssertionReceivedEvent);
		protected internal TSBSAMLSPAuthnRequestPreparedEvent FOnAuthnRequestPrepared = default(TSBSAMLSPAuthnRequestPreparedEvent);
		protected internal TSBSAMLSPLogoutRequestPreparedEvent FOnLogoutRequestPrepared = default(TSBSAMLSPLogoutRequestPreparedEvent);
		protected internal TSBSAMLSPLogoutResponseReceivedEvent FOnLogoutResponseReceived = default(TSBSAMLSPLogoutResponseReceivedEvent);
		protected internal TSBSAMLSPLogoutCompletedEvent FOnLogoutCompleted = default(TSBSAMLSPLogoutCompletedEvent);
		protected internal TSBSAMLMessageReceivedEvent FOnSAMLMessageReceived = default(TSBSAMLMessageReceivedEvent);
		/// <summary>
		/// Raised with the serialized response; the handler may replace the XML or clear the
		/// success flag, and CreateResponse re-parses any changed XML.
		/// </summary>
		protected internal TSBSAMLMessagePreparedEvent FOnSAMLMessagePrepared = default(TSBSAMLMessagePreparedEvent);
		protected internal bool FOwnLists = default(bool);
		protected internal bool FCacheMetadata = default(bool);
		protected internal bool FUseZeroIndexForDefaultServices = default(bool);
		/// <summary>
		/// Strips CR and LF so a URL-decoded value stays on one header line when placed into
		/// Location. For example, "a%0D%0Ab" decodes to "a\r\nb" and becomes "ab". A null input is
		/// returned unchanged.
		/// </summary>
		private static string RemoveHeaderLineBreaks(string S)
		{
			if (S == null)
				return S;
			return S.Replace("\r", "").Replace("\n", "");
		}
		
		/// <summary>
		/// Ends the current session and clears FCurrentSession even when the session manager no
		/// longer knew the session, so the field is never left pointing at a released session.
		/// </summary>
		protected internal bool DestroySession()
		{
			TElSAMLServiceProvider Self = this;
			bool __result = DestroySession(FCurrentSession);
			FCurrentSession = null;
			return __result;
		}
		
		/// <summary>
		/// Removes the session from the manager by its Session key. If the key is unknown, it only
		/// releases S and returns false, adding no cookies and raising no event. On success it
		/// overwrites both session cookies with expired copies, moves the stage to spsFinish,
		/// raises OnSessionDestroy with the removed session, and releases both the removed entry
		/// and S.
		/// </summary>
		protected internal bool DestroySession(TElSAMLSession S)
		{
			TElSAMLServiceProvider Self = this;
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DestroySession", "Destroying Session");
			}
			
			TElSAMLSession R = default(TElSAMLSession);
			string ck = "";
			string sk = default(string);
			System.DateTime d = default(System.DateTime);
			bool OK = true;
			// The entry returned by the manager, not S, supplies the SAML session value for the
			// second cookie and is what the destroy event receives.
			R = FSessionMgr.Remove(S.Session);
			if (R == null)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DestroySession", "Result: false");
				}
				
				FSessionMgr.ReleaseSession(S);
				OK = false;
				return OK;
			}
			
			// Unix time 0 gives an Expires in 1970, already in the past, so the browser drops both
			// cookies on receipt; e.g. "name=id; Path=/; Expires=<1970 date>".
			d = SBDateUtils.__Global.UnixTimeToDateTime(0);
			ck = FSessionCookieName + "=" + S.Session + "; Path=/; Expires=" + TElHTTPUtils.DateTimeToHTTPTime(d);
			FCurrentResponse.Cookies.Add(ck);
			sk = FSAMLSessionCookieName + "=" + (R as TElSAMLSPSession).SAMLSession + "; Path=/; Expires=" + TElHTTPUtils.DateTimeToHTTPTime(d);
			FCurrentResponse.Cookies.Add(sk);
			SBUtils.__Global.ReleaseString(ref ck);
			SBUtils.__Global.ReleaseString(ref sk);
			// Stage change and event come after the cookies are queued, so a handler sees a
			// response that already clears the session cookies.
			Self.ChangeSessionStage(TSBSAMLSPStage.spsFinish);
			if (FOnSessionDestroy != null)
				FOnSessionDestroy(this, (R as TElSAMLSPSession) as TElSAMLSession);
			
			FSessionMgr.ReleaseSession(R);
			FSessionMgr.ReleaseSession(S);
			return OK;
		}
		
		/// <summary>
		/// Shorthand for a standard response with an empty sub-status.
		/// </summary>
		protected internal TSBSAMLRequestProcessingResult CreateResponse(string StatusCode)
		{
			TElSAMLServiceProvider Self = this;
			TSBSAMLRequestProcessingResult __result = Self.CreateResponse(StatusCode, SBStrUtils.__Global.EmptyString, false);
			return __result;
		}
		
		/// <summary>
		/// Shorthand for a standard, non-custom response with the given status and sub-status.
		/// </summary>
		protected internal TSBSAMLRequestProcessingResult CreateResponse(string StatusCode, string SubStatusCode)
		{
			TElSAMLServiceProvider Self = this;
			TSBSAMLRequestProcessingResult __result = Self.CreateResponse(StatusCode, SubStatusCode, false);
			return __result;
		}
		
		/// <summary>
		/// Builds the SOAP reply to FCurrentSession.Request and appends it to FResponse. It returns
		/// srprSAMLMessage when the status is Success and the prepared message stays valid, or
		/// srprSAMLError otherwise. With Custom true, no status object is built and the message
		/// starts as empty XML, so only an OnSAMLMessagePrepared handler can supply content and set
		/// the success flag. FCurrentSession and its Request must be non-null: the finally block
		/// frees that request and its Tag unconditionally, so the session's Request must not be
		/// used after this call.
		/// </summary>
		protected internal TSBSAMLRequestProcessingResult CreateResponse(string StatusCode, string SubStatusCode, bool Custom)
		{
			TElSAMLServiceProvider Self = this;
			TElSAMLRequestAbstractType Request = null;
			TElSAMLStatusResponseType R = default(TElSAMLStatusResponseType);
			TElXMLDOMDocument doc = default(TElXMLDOMDocument);
			TElXMLDOMElement el = default(TElXMLDOMElement);
			TElSAMLSignatureHandler SigHandler = default(TElSAMLSignatureHandler);
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CreateResponse", "StatusCode: " + StatusCode);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "CreateResponse", "SubStatusCode: " + SubStatusCode);
			}
			
			TElSAMLBinding Binding = default(TElSAMLBinding);
			string StrResponse = default(string);
			byte[] B = null;
			bool OK = default(bool);
			object TempObj = null;
			string FinalXML = "",  OriginalXML = default(string);
			MemoryStream MS = default(MemoryStream);
			TSBSAMLRequestProcessingResult __result = TSBSAMLRequestProcessingResult.srprSAMLMessage;
			try
			{
				if (!Custom)
				{
					// Only the exact Success URI counts as success; e.g. a Requester status makes
					// OK false, which marks the session for destruction and later yields
					// srprSAMLError.
					OK = SBStrUtils.__Global.StringEquals(StatusCode, "urn:oasis:names:tc:SAML:2.0:status:Success");
					if (!OK)
						FDestroySession = true;
					
					// The response type is derived from the incoming request, and InResponseTo
					// ties it to that request's ID.
					R = TElSAMLStatusResponseType.CreateByRequest(FCurrentSession.Request);
					R.Version = "2.0";
					R.ID = SBXMLSAMLCore.__Global.GenerateID();
					R.InResponseTo = FCurrentSession.Request.ID;
					R.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
					R.Issuer = new TElSAMLIssuerElement();
					R.Issuer.Value = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL);
					R.Status = new TElSAMLStatusElement();
					R.Status.StatusCode = new TElSAMLStatusCodeElement();
					R.Status.StatusCode.Value = StatusCode;
					R.Status.StatusCode.SubValue = SubStatusCode;
					SigHandler = new TElSAMLSignatureHandler();
					// The response is always marked signed with FSigningCertificate; the handler
					// is freed in the outer finally.
					R.Signed = true;
					R.Handler = SigHandler;
					(R.Handler as TElSAMLSignatureHandler).Certificate = FSigningCertificate;
					Self.DoSignatureHandlerPrepared(SigHandler, false);
					if (FOnResponsePrepared != null)
						FOnResponsePrepared(this, R);
					
				} 
				else 
					OK = false;
				
				doc = new TElXMLDOMDocument();
				try
				{
					if (!Custom) 
					{
						// An artifact response carries the XML from FArtifact as its optional
						// element; it is parsed into the same document so it can be attached
						// before serialization.
						if (R is TElSAMLArtifactResponseElement) 
						{
							el = SBXMLUtils.__Global.ParseElementFromXMLString(FArtifact, doc);
							(R as TElSAMLArtifactResponseElement).Optional = el;
						} 
						
						el = R.SaveToXML(doc);
						doc.AppendChild(el);
						// Canonical XML of the document element is what the message handler sees
						// and what the change check below compares against.
						FinalXML = doc.DocumentElement.GetOuterXMLCanonical(1);
					}
					OriginalXML = FinalXML;
					if (FOnSAMLMessagePrepared != null)
						FOnSAMLMessagePrepared(this, FCurrentSession.Request, R, ref FinalXML, ref OK);
					
					// Only a changed message forces a rebuild: the old document is freed, and the
					// new XML is encoded to UTF-8 and loaded into a fresh document that replaces
					// the original as the one sent.
					if (!SBStrUtils.__Global.StringEquals(FinalXML, OriginalXML))
					{
						TempObj = doc;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						doc = null;
						doc = new TElXMLDOMDocument();
						MS = new MemoryStream();
						try
						{
							B = SBStrUtils.__Global.StrToUTF8(FinalXML);
							MS.Write(B, 0, (B != null) ? B.Length : 0);
							MS.Position = 0;
							doc.LoadFromStream(MS);
						}
						catch (Exception)
						{
							TempObj = MS;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							MS = null;
							if (R != null)
							{
								R.Status.StatusCode.Value = "urn:oasis:names:tc:SAML:2.0:status:Responder";
								R.Status.StatusCode.SubValue = "urn:oasis:names:tc:SAML:2.0:status:RequestUnsupported";
							}
							OK = false;
						}
					}
					// A failed message still goes out below as a SOAP reply with HTTP 200; only
					// the return value and FDestroySession mark the failure.
					if (OK) 
						__result = TSBSAMLRequestProcessingResult.srprSAMLMessage;
					else
					{
						__result = TSBSAMLRequestProcessingResult.srprSAMLError;
						FDestroySession = true;
					}
					
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CreateResponse", "FCurrentSession Binding: SOAP");
					}
					
					{
						// The reply always uses the SOAP binding, whatever binding the request
						// used.
						Binding = new TElSAMLSOAPBinding();
						try
						{
							Binding.OnXMLPrepared += FOnBindingXMLPrepared;
							if (FOnBeforeBindingUse != null)
								FOnBeforeBindingUse(this, Binding, TSBSAMLBindingMode.sbmOutgoingResponse);
							
							// The SOAP text is appended to FResponse as UTF-8, with no-cache
							// headers so intermediaries do not store the reply.
							StrResponse = Binding.SaveResponse(doc);
							B = SBStrUtils.__Global.StrToUTF8(StrResponse);
							FResponse.Write(B, 0, (B != null) ? B.Length : 0);
							FCurrentResponse.CustomHeaders.Add("Cache-Control: no-cache, no-store, must-revalidate, private");
							FCurrentResponse.CustomHeaders.Add("Pragma: no-cache");
							FCurrentResponse.ContentType = "application/soap+xml; charset=utf-8";
							Self.SetResponseStatus(200);
						}
						finally
						{
							TempObj = Binding;
							SBUtils.__Global.FreeAndNil(ref TempObj);
							Binding = null;
						}
					}
					SBUtils.__Global.ReleaseString(ref StrResponse);
					SBUtils.__Global.ReleaseArray(ref B);
				}
				finally
				{
					TempObj = doc;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					doc = null;
				}
			}
			finally
			{
				// The signature handler is freed only when a response object exists and still
				// holds a handler.
				if (R != null && R.Handler != null)
				{
					TempObj = SigHandler;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					SigHandler = null;
				}
				
				if (R != null && R.Tag != null)
				{
					TempObj = R.Tag;
					SBUtils.__Global.FreeAndNil(ref TempObj);
				}
				
				TempObj = R;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				R = null;
				// The request belongs to the current session but is freed here together with its
				// Tag, after the response has been written.
				Request = FCurrentSession.Request;
				if (Request.Tag != null)
				{
					TempObj = Request.Tag;
					SBUtils.__Global.FreeAndNil(ref TempObj);
				}
				
				TempObj = Request;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Request = null;
			}
			return __result;
		}
		
		/// <summary>
		/// Sends the HTTP answer for the current request and always completes it through
		/// Server.ResponseComplete, except on the error-redirect path. Session cookies are issued
		/// first if the session survives. After that it picks one outcome: stream the resource,
		/// send a 404, redirect to the resource, or send the buffered FResponse. Each branch may
		/// destroy the session before the headers go out, so the expired cookies are part of those
		/// headers.
		/// </summary>
		protected internal void SendResponse(TElHTTPSServer Server)
		{
			TElSAMLServiceProvider Self = this;
			object sid = null;
			string Cookie = default(string), CookieDate = default(string);
			string T = null;
			int L = default(int);
			byte[] B = null;
			if (FServerName != null && FServerName.Length > 0)
				FCurrentResponse.Server = FServerName;
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FServerName: " + FServerName);
			}
			
			// This path returns before the try block, so the finally block, which truncates
			// FResponse and calls ResponseComplete, does not run for it.
			if (FErrorRedirectLocation != null && FErrorRedirectLocation.Length > 0)
			{
				FCurrentResponse.Location = FErrorRedirectLocation;
				Self.SetResponseStatus(301);
				Self.DestroySession();
				Server.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
				return;
			}
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FDestroySession: " + SBUtils.__Global.SBBoolToStr(FDestroySession));
			}
			
			// Cookies are issued only for a session that survives this request; a session marked
			// for destruction gets none.
			if (!FDestroySession && FCurrentSession != null)
			{
				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession CookieSet: " + SBUtils.__Global.SBBoolToStr(FCurrentSession.CookieSet));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession Stage: " + SBStrUtils.__Global.IntToStr((int)FCurrentSession.Stage));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession SAMLCookieSet: " + SBUtils.__Global.SBBoolToStr(FCurrentSession.SAMLCookieSet));
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentSession SAMLSession: " + FCurrentSession.SAMLSession);
				}
				
				// The session cookie is sent once per session. CookieSet is set first, so an empty
				// session ID still counts as set and is never retried.
				if (!FCurrentSession.CookieSet)
				{
					FCurrentSession.CookieSet = true;
					if (FCurrentSession.Session != null && FCurrentSession.Session.Length > 0)
					{
						Cookie = FSessionCookieName + "=" + FCurrentSession.Session + "; Path=/";
						// With no TTL the cookie has no Expires and lasts only for the browser
						// session; otherwise it expires with the session.
						if (FSessionTTL > 0)
						{
							CookieDate = TElHTTPUtils.DateTimeToHTTPTime(FCurrentSession.Expires);
							Cookie = Cookie + "; Expires=" + CookieDate;
							SBUtils.__Global.ReleaseString(ref CookieDate);
						}
						
						FCurrentResponse.Cookies.Add(Cookie);
						SBUtils.__Global.ReleaseString(ref Cookie);
					}
				}
				
				// The SAML session cookie is issued only after the resource has been supplied, and
				// only once. Its path is "/" for domain-wide access, otherwise the session's URL,
				// which limits it to that path.
				if (FCurrentSession.Stage == TSBSAMLSPStage.spsResourceSupplied && !FCurrentSession.SAMLCookieSet && FCurrentSession.SAMLSession != null && FCurrentSession.SAMLSession.Length > 0)
				{
					FCurrentSession.SAMLCookieSet = true;
					Cookie = FSAMLSessionCookieName + "=" + FCurrentSession.SAMLSession;
					if (FAccessLevel == TSBSAMLAccessLevel.salDomain)
						Cookie = Cookie + "; Path=/";
					else
						Cookie = Cookie + "; Path=" + FCurrentSession.URL;
					if (FSessionTTL > 0)
					{
						CookieDate = TElHTTPUtils.DateTimeToHTTPTime(FCurrentSession.Expires);
						Cookie = Cookie + "; Expires=" + CookieDate;
						SBUtils.__Global.ReleaseString(ref CookieDate);
					}
					
					FCurrentResponse.Cookies.Add(Cookie);
					SBUtils.__Global.ReleaseString(ref Cookie);
				}
			}
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FSupplyResource: " + SBUtils.__Global.SBBoolToStr(FSupplyResource));
			}
			
			try
			{
				if (FSupplyResource)
				{
					// The resource is streamed directly when redirect-first mode is off. Otherwise
					// it is streamed only once an earlier response has redirected the session;
					// until then the else branch redirects.
					if (!FRedirectToSuppliedResource || FCurrentSession.Redirected)
					{
						if (FOnResourceOpen != null)
						{
							T = Self.GetRequestedResourceURL();
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "Supplying resource at  " + T);
							}
							
							// The handler returns an opaque resource handle in sid; null means not
							// found and yields 404.
							FOnResourceOpen(this, T, FCurrentRequest.Method, ref sid);
							if (sid == null)
								Self.SetResponseStatus(404);
							else
								Self.SetResponseStatus(200);
							
							// Integer division makes StatusCode / 300 equal 1 for every code from
							// 300 to 599. So apart from FDestroySession, only a code below 300
							// other than 200, or one of 600 and above, ends the session here. For
							// example, 404 and 500 keep the session, while 204 destroys it.
							if (FDestroySession || (FCurrentResponse.StatusCode != 200 && FCurrentResponse.StatusCode / 300 != 1 && FCurrentResponse.StatusCode != 404))
								Self.DestroySession();
							
							// Uploaded data is handed to the write handler before any response is
							// sent. Each chunk is trimmed to the bytes actually read; e.g. 10000
							// bytes with a 4096 buffer give chunks of 4096, 4096 and 1808, then a
							// read of 0 ends the loop.
							if ((FCurrentRequest.Method == TSBHTTPMethod.hmPost || FCurrentRequest.Method == TSBHTTPMethod.hmPut) && FData.Length > 0 && FAllowWriting && FOnResourceWrite != null)
							{
								FData.Position = 0;
								do
								{
									SBUtils.__Global.SetLength(ref B, FSendBufferSize);
									L = FData.Read(B, 0, (B != null) ? B.Length : 0);
									SBUtils.__Global.SetLength(ref B, L);
									if (L > 0)
										FOnResourceWrite(this, sid, B);
									
								}
								while (!(L == 0));
								FData.Position = 0;
							}
							
							// Chunked transfer is used because the resource length is not known in
							// advance; headers go out even for a 404.
							FCurrentResponse.UseChunkedTransfer = true;
							Server.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
							// No handle means no body; the finally block below still completes the
							// response.
							if (sid == null)
								return;
							
							SBUtils.__Global.SetLength(ref B, FSendBufferSize);
							try
							{
								do
								{
									// L is reset to the buffer size before each call; the handler
									// reports how many bytes it filled, and 0 ends the stream.
									// OnResourceRead and OnResourceClose are called without null
									// checks, so they must be assigned whenever OnResourceOpen is.
									L = FSendBufferSize;
									FOnResourceRead(this, sid, ref B, ref L);
									if (L > 0)
										Server.SendResponseData(B, 0, L);
									
								}
								while (!(L == 0));
							}
							finally
							{
								// The close handler runs even if reading or sending throws, so the
								// resource handle is always released.
								FOnResourceClose(this, sid);
								SBUtils.__Global.ReleaseArray(ref B);
							}
						} 
						else
						{
							// With no open handler there is nothing to serve, so a bodiless 404 is
							// sent.
							Self.SetResponseStatus(404);
							FCurrentResponse.ContentLength = 0;
							if (FDestroySession || (FCurrentResponse.StatusCode != 200 && FCurrentResponse.StatusCode / 300 != 1 && FCurrentResponse.StatusCode != 404))
								Self.DestroySession();
							
							Server.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
						}
						
					} 
					else
					{
						// Redirect target: the relay state if present, otherwise the URL just
						// requested. Marking the session Redirected makes the next request for it
						// stream the resource instead of redirecting again.
						if (FRelayState != null && FRelayState.Length > 0)
							T = FRelayState;
						else
							T = FCurrentRequest.URL;
						if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
						{
							SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "URL: " + T);
						}
						
						Self.SetResponseStatus(301);
						// The target is URL-decoded and then stripped of line breaks before it
						// becomes the Location header.
						FCurrentResponse.Location = RemoveHeaderLineBreaks(SBEncoding.__Global.URLDecode(T, false));
						FCurrentSession.Redirected = true;
						if (FDestroySession || (FCurrentResponse.StatusCode != 200 && FCurrentResponse.StatusCode / 300 != 1 && FCurrentResponse.StatusCode != 404))
							Self.DestroySession();
						
						Server.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					}
					
				} 
				else
				{
					// Sends whatever earlier processing buffered in FResponse, such as a SOAP
					// reply from CreateResponse; the body is sent only when it is non-empty.
					FResponse.Position = 0;
					FCurrentResponse.ContentLength = SBStreams.__Global.StreamSize(FResponse);
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, Self.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendResponse", "FCurrentResponse StatusCode: " + SBStrUtils.__Global.IntToStr(FCurrentResponse.StatusCode));
					}
					
					if (FDestroySession || (FCurrentResponse.StatusCode != 200 && FCurrentResponse.StatusCode / 300 != 1 && FCurrentResponse.StatusCode != 404))
						Self.DestroySession();
					
					Server.SendResponseHeaders(FCurrentRequest, FCurrentResponse);
					if (FCurrentResponse.ContentLength > 0)
						Server.SendResponseData(FResponse);
					
				}
				
			}
			finally
			{
				SBUtils.__Global.ReleaseString(ref T);
				// FResponse is emptied so the next request starts with an empty body buffer.
				FResponse.SetLength(0);
				Server.ResponseComplete();
			}
		}
	}
}
