/*
 * Implements the service-provider half of SAML login and logout: it resets the provider to
 * defaults, sends SOAP queries to the identity provider, runs raw HTTP requests through a private
 * in-memory HTTPS server, starts authentication and logout, and handles the identity provider's
 * answers. InitiateAuth, InitiateLogout, ProcessAssertion and ProcessLogoutRequest share one
 * pattern. They resolve a session from the caller's ID or from the OnSessionInfoNeeded event, and
 * they set FCurrentSession. They then allocate FCurrentResponse for the lower-level send and load
 * helpers and free it again in a finally block. Each of them reports its outcome as a
 * TSBSAMLRequestProcessingResult. Endpoint lists, bindings, flags and certificates are held in
 * fields and exposed through the properties at the end.
 */
using System;
using System.IO;
using SBXMLCore;
using SBHTTPSServer;
using SBXMLSAMLProtocol;
using SBXMLSAMLCore;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;
using SBUtils;
using SBX509;
using SBPublicKeyCrypto;
using SBStringList;
using SBXMLSAMLBind;
using SBHTTPSClient;

namespace SBSAMLServiceProvider
{
	/// <summary>
    /// Implements the SAML Service Provider role.
    /// </summary>
    public partial class TElSAMLServiceProvider : TElSAMLBaseProvider
    {
        /// <summary>
        /// Restores every setting to its default, calling the base class first so these
        /// provider-specific values are applied last and win over anything the base reset.
        /// </summary>
        public override void Clear() {
            base.Clear();
            // Both buffers are truncated rather than replaced, so stream objects held elsewhere
            // stay valid but empty.
            FData.SetLength(0);
            FResponse.SetLength(0);
            FHTTPSServer.SendForbiddenAuto = false;
            // 1048576 is 1024 × 1024.
            FSendBufferSize = 1048576;
            FServerName = "SecureBlackbox SAML SP";
            FHTTPSServer.SSLMode = false;
            FProtectedResources.Clear();
            // FOwnLists is read here before it is set back to true further down, so the choice
            // between FreeList and plain Clear follows the ownership mode that was in force before
            // the reset.
            if (FOwnLists)
            {
                SBXMLSAMLCore.__Global.FreeList(FIDPSingleSignOnServices);
                SBXMLSAMLCore.__Global.FreeList(FIDPSingleLogoutServices);
                SBXMLSAMLCore.__Global.FreeList(FIDPArtifactResolutionServices);
                SBXMLSAMLCore.__Global.FreeList(FIDPAttributeQueryServices);
            }
            else
            {
                // With borrowed lists only the list contents are dropped, and the endpoint objects
                // are left to whoever supplied them.
                FIDPSingleSignOnServices.Clear();
                FIDPSingleLogoutServices.Clear();
                FIDPArtifactResolutionServices.Clear();
                FIDPAttributeQueryServices.Clear();
            }
            // These service paths are relative. ProcessLogoutRequest, for example, joins FSLS with
            // FURL through ComposeEndpointURL to get the full address.
            FACS = "/sp/AssertionConsumerService";
            FSLS = "/sp/SingleLogoutService";
            FARS = "/sp/ArtifactResolutionService";
            FLogoutPage = "/sp/logout";
            FMetadataURL = "/sp/metadata";
            FRedirectOnLogoutPage = SBStrUtils.__Global.EmptyString;

            // Both source IDs are emptied. With FAutoIDPSourceID set true just below, the identity
            // provider's ID can be filled in again from metadata.
            FIDPSourceID = SBUtils.__Global.EmptyArray<byte >();
            FArtifact = SBStrUtils.__Global.EmptyString;
            FSourceID = SBUtils.__Global.EmptyArray<byte >();
            FRequestedPath = SBStrUtils.__Global.EmptyString;
            FAutoIDPSourceID = true;
            FRedirectToSuppliedResource = true;
            FURL = SBStrUtils.__Global.EmptyString;
            FSessionCookieName = "SBBSESSION";
            FSAMLSessionCookieName = "SBBSAMLSESSION";

            // The name-ID format list is reset to exactly one entry, and FIDPNameIDFormatIndex is
            // set to 0 so that the index points at that entry.
            FIDPNameIDFormats.Clear();
            FIDPNameIDFormats.Add("urn:oasis:names:tc:SAML:2.0:nameid-format:transient");
            FIDPNameIDFormatIndex = 0;
            FIDPPreferredNameIDFormat = "urn:oasis:names:tc:SAML:2.0:nameid-format:transient";

            // The binding and binding-set values below are flag values defined elsewhere. They are
            // restored verbatim here.
            FPreferredIDPToSPBinding = 16;
            FAccessLevel = TSBSAMLAccessLevel.salDomain;
            FSessionTTL = 7200000;
            FMaxIssueInstantTimeDiff = 30000;
            FSLSBindings = 56;
            FACSBindings = 56;
            FARSBindings = 2;
            FRequireAuthnContextClass = SBStrUtils.__Global.EmptyString;
            FSignMetadata = false;
            FSignAuthnRequests = false;
            FSignLogoutRequests = false;
            FSignArtifactResolveRequests = false;
            FWantAssertionsSigned = false;
            FIDPAllowCreateIdentifier = true;
            FOwnMetadata = false;
            FOwnLists = true;
            FCacheMetadata = true;
            FUseZeroIndexForDefaultServices = false;
            // Clears the body kept from the last request, which ProcessLogoutRequest hands to
            // OnSAMLMessageReceived.
            FCurrentRequestBody = "";
        }

        /// <summary>
        /// Sends a request to a remote SAML service.
        /// </summary>
        /// <param name="Request">The request to send.</param>
        /// <returns>The response returned by the server.</returns>
        public TElSAMLRequestResult SendRequest(TElSAMLRequestAbstractType Request) {
            // Stays null on every early exit, so a null result means no endpoint was available or
            // the server returned a status outside the accepted range.
            TElSAMLRequestResult result = null;
            TElHTTPSClient client;
            TElSAMLBinding binding;
            TElSAMLStatusResponseType response = null;
            TElSAMLEndpoint endpoint;
            int statusCode;
            string strresp;
            string reqenv;
            string respdata;
            TElXMLDOMDocument doc;
            MemoryStream stream;
            byte[] respbytes;
            // Without a suitable identity-provider endpoint no request is built at all, and the
            // method returns null at once.
            endpoint = GetIDPAQS(2);
            if (endpoint == null) {
                return result;
            }
            doc = new TElXMLDOMDocument();
            
            try {
                // The request is serialised into a temporary DOM, which the SOAP binding then
                // wraps into the envelope string reqenv. The binding and the DOM are both freed
                // before any network traffic happens.
                doc.AppendChild(Request.SaveToXML(doc));
                binding = new TElSAMLSOAPBinding();
                
                try {
                    // Handlers are attached before SaveRequest, so subscribers to
                    // OnBindingXMLPrepared and OnBeforeBindingUse can inspect or change the
                    // outgoing XML.
                    binding.OnXMLPrepared += FOnBindingXMLPrepared;
                    if (FOnBeforeBindingUse != null) {
                        FOnBeforeBindingUse(this,binding,TSBSAMLBindingMode.sbmOutgoingRequest);
                    }
                    reqenv = binding.SaveRequest(doc);
                }
                finally {
                    object o_binding = binding;
                    SBUtils.__Global.FreeAndNil(ref o_binding);
                    binding = (TElSAMLBinding)o_binding;
                }
            }
            finally {
                object o_doc1 = doc;
                SBUtils.__Global.FreeAndNil(ref o_doc1);
                doc = (TElXMLDOMDocument)o_doc1;
            }
            client = new TElHTTPSClient();
            
            try {
                stream = new MemoryStream();
                
                try {
                    client.OnCertificateValidate += DoCertificateValidate;
                    // The response body is collected into this memory stream and is read back
                    // after the POST.
                    client.OutputStream = stream;
                    client.RequestHeaders.Add("SOAPAction: http://www.oasis-open.org/committees/security");
                    client.RequestHeaders.Add("Cache-Control: no-cache, no-store");
                    client.RequestHeaders.Add("Pragma: no-cache");
                    client.RequestParameters.ContentType = "application/soap+xml; charset=utf-8";
                    // Fired after the default headers are set, so a handler can add to them or
                    // override them before the POST.
                    if (FOnBeforeHTTPSClientUse != null) {
                        FOnBeforeHTTPSClientUse(this,client);
                    }
                    statusCode = client.Post(endpoint.Location,reqenv);
                    SBUtils.__Global.ReleaseString(ref reqenv);
                    // The check uses integer division, so any status from 200 to 399 passes. For
                    // example, 200/200 and 399/200 both give 1, 404/200 gives 2 and 199/200 gives
                    // 0. On any other status the finally blocks free the stream and client, and
                    // the method returns null.
                    if (statusCode / 200 != 1) {
                        return result;
                    }
                    binding = new TElSAMLSOAPBinding();
                    
                    try {
                        binding.OnXMLReceived += FOnBindingXMLReceived;
                        if (FOnBeforeBindingUse != null) {
                            FOnBeforeBindingUse(this,binding,TSBSAMLBindingMode.sbmIncomingResponse);
                        }
                        // The stream is rewound because the HTTP client left its position at the
                        // end of the written body.
                        stream.Position = 0;
                        strresp = SBXMLSAMLCore.__Global.StreamToStr(stream);
                        // The SOAP binding strips the envelope and leaves only the inner SAML XML
                        // in respdata.
                        respdata = binding.LoadResponse(strresp);
                        SBUtils.__Global.ReleaseString(ref strresp);
                    }
                    finally {
                        object o_binding1 = binding;
                        SBUtils.__Global.FreeAndNil(ref o_binding1);
                        binding = (TElSAMLBinding)o_binding1;
                    }
                }
                finally {
                    object o_stream = stream;
                    SBUtils.__Global.FreeAndNil(ref o_stream);
                    stream = (MemoryStream)o_stream;
                }
            }
            finally {
                object o_client = client;
                SBUtils.__Global.FreeAndNil(ref o_client);
                client = (TElHTTPSClient)o_client;
            }
            // A second DOM is parsed from the unwrapped XML. On success, this DOM and the typed
            // response are handed to the returned TElSAMLRequestResult and are not freed here.
            doc = new TElXMLDOMDocument();
            
            try {
                stream = new MemoryStream();
                
                try {
                    respbytes = SBStrUtils.__Global.StrToUTF8(respdata);
                    stream.Write(respbytes, 0, respbytes?.Length ?? 0);
                    stream.Position = 0;
                    SBUtils.__Global.ReleaseArray(ref respbytes);
                    SBUtils.__Global.ReleaseString(ref respdata);
                    doc.LoadFromStream(stream);
                    // CreateByRequest chooses the response class that matches the request type, so
                    // LoadFromXML can parse the right element.
                    response = TElSAMLStatusResponseType.CreateByRequest(Request);
                    response.LoadFromXML(doc.DocumentElement);
                    result = new TElSAMLRequestResult(doc,response);
                }
                finally {
                    object o_stream1 = stream;
                    SBUtils.__Global.FreeAndNil(ref o_stream1);
                    stream = (MemoryStream)o_stream1;
                }
            }
            catch (System.Exception) {
                object o_response = response;
                SBUtils.__Global.FreeAndNil(ref o_response);
                response = (TElSAMLStatusResponseType)o_response;
                object o_doc = doc;
                SBUtils.__Global.FreeAndNil(ref o_doc);
                doc = (TElXMLDOMDocument)o_doc;
                object o_result = result;
                SBUtils.__Global.FreeAndNil(ref o_result);
                result = (TElSAMLRequestResult)o_result;
                throw;
            }
            return result;
        }

        /// <summary>
        /// Silently processes a generic request.
        /// </summary>
        /// <param name="Request">The request to process.</param>
        /// <returns>The response.</returns>
        public byte[] ProcessGenericRequest(byte[] Request) {
            // Stays null if a handler sets FlocalErrorCode during processing, so callers see null
            // instead of a partial reply.
            byte[] result = default;
            TElHTTPSServer control;
            // A private server instance is used instead of FHTTPSServer. Its send and receive
            // handlers read from FInBuffer and write to FOutBuffer, so no socket is involved.
            control = new TElHTTPSServer();
            
            try {
                control.SendForbiddenAuto = false;
                control.SSLMode = false;
                control.OnRequestHeadersReceived += DoRequestHeadersReceived;
                control.OnData += DoData;
                control.OnRequestBodyReceived += DoRequestBodyReceived;
                control.OnOpenConnection += DoOpenConnection;
                control.OnCloseConnection += DoCloseConnection;
                control.OnSend += DoLocalSend;
                control.OnReceive += DoLocalReceive;
                control.OnSSLError += DoLocalSSLError;
                // The input is copied into instance fields that the local receive and send
                // handlers work on. Overlapping calls on the same instance would therefore share
                // this state.
                FInBuffer = SBBufferUtils.__Global.CloneArray(Request);
                FInOffset = 0;
                FOutBuffer = SBUtils.__Global.EmptyArray<byte >();
                FOutOffset = 0;
                FlocalErrorCode = 0;
                control.Open();
                
                try {
                    // The loop changes neither FInOffset nor FlocalErrorCode itself, so it ends
                    // only when the attached handlers consume all input or record an error. An
                    // empty request skips the loop and returns a copy of the empty output buffer.
                    while ((FInOffset < (FInBuffer?.Length ?? 0)) && (FlocalErrorCode == 0)) {
                        control.DataAvailable();
                    }
                    if (FlocalErrorCode == 0) {
                        result = SBBufferUtils.__Global.CloneArray(FOutBuffer);
                    }
                }
                finally {
                    // The connection is closed even when processing throws, before the server
                    // object itself is freed.
                    control.Close(true);
                }
            }
            finally {
                object o_control = control;
                SBUtils.__Global.FreeAndNil(ref o_control);
                control = (TElHTTPSServer)o_control;
            }
            return result;
        }

        /// <summary>
        /// Initiates a login process.
        /// </summary>
        /// <param name="SessionID">The user session ID.</param>
        /// <param name="SSOServiceIndex">The index of the SingleSignOnService to use.</param>
        /// <param name="NameIDFormat">The preferred NameID format to use.</param>
        /// <param name="RelayState">RelayState value to send to the IDP.</param>
        /// <param name="Response">Request processing response (HTTP response stream).</param>
        /// <param name="Redirect">Indicates whether the client should redirect, or not (checks StatusCode=302).</param>
        /// <returns>Request processing code.</returns>
        public TSBSAMLRequestProcessingResult InitiateAuth(ref string SessionID, int SSOServiceIndex,
          string NameIDFormat, string RelayState, ref byte[] Response, ref bool Redirect) {
            TSBSAMLRequestProcessingResult result;
            TElSAMLSPSession session;
            string sess;
            // A negative index is treated as 0. For example, -3 becomes 0, and with no single
            // sign-on services configured 0 >= 0 fails, which reports error 749595 and returns
            // srprTransportError.
            int ri = SSOServiceIndex < 0 ? 0 : SSOServiceIndex;
            if (ri >= IDPSingleSignOnServiceCount) {
                ReportError(749595,"The SSO service index is out of bounds: " + SBStrUtils.__Global.IntToStr(ri),true,false);
                result = TSBSAMLRequestProcessingResult.srprTransportError;
                return result;
            }
            // The session ID comes from the caller when it is non-empty, otherwise from the
            // OnSessionInfoNeeded handler, and otherwise it is the empty string, which FindSession
            // is then asked to resolve.
            sess = "";
            if ((SessionID?.Length ?? 0)>0) {
                sess = SessionID;
            }
            else {
                if (FOnSessionInfoNeeded != null) {
                    FOnSessionInfoNeeded(this,ref sess);
                }
                else {
                    sess = "";
                }
            }
            FCurrentSession = FindSession(sess,false) as TElSAMLSPSession;
            // SendAuthnRequest writes the HTTP status into this object, so it has to exist before
            // the call. It is freed in the finally block, which means CurrentResponse only points
            // at it while this method runs.
            FCurrentResponse = new TElHTTPServerResponseParams();
            
            try {
                if (FCurrentSession == null) {
                    // When no session exists, a new one is generated with FSessionTTL, registered
                    // with the session manager, announced through OnSessionCreate, moved to the
                    // start stage and saved. This gives the outgoing request a session to record
                    // its state in.
                    session = new TElSAMLSPSession();
                    session.Generate(FSessionTTL);
                    session.URL = "";
                    FSessionMgr.Add(session,true);
                    FCurrentSession = session;
                    if (FOnSessionCreate != null) {
                        FOnSessionCreate(this,session);
                    }
                    ChangeSessionStage(TSBSAMLSPStage.spsStart);
                    SaveSessionState(session);
                }
                // The resolved or new session ID is written back, so the caller can store it, for
                // example in a cookie.
                SessionID = FCurrentSession.Session;
                if ((NameIDFormat?.Length ?? 0)>0) {
                    // A non-empty NameIDFormat replaces the whole format list on the instance, not
                    // just for this call, so later requests keep using it until it is changed
                    // again or Clear resets it.
                    FIDPNameIDFormats.Clear();
                    FIDPNameIDFormats.Add(NameIDFormat);
                    FIDPNameIDFormatIndex = 0;
                }
                SendAuthnRequest(ri,RelayState);
                // The HTTP response produced by SendAuthnRequest is in FResponse. It is rewound
                // and copied into a caller array sized to exactly its length.
                FResponse.Position = 0;
                SBUtils.__Global.SetLength(ref Response,(int)FResponse.Length);
                FResponse.Read(Response,0,Response?.Length ?? 0);
                // A 302 status means the authentication request went out as a redirect, so the
                // caller must send the browser to the Location it carries. Any other status means
                // the body itself must be delivered.
                Redirect = FCurrentResponse.StatusCode == 302;
                result = TSBSAMLRequestProcessingResult.srprSAMLMessage;
            }
            finally {
                object o_FCurrentResponse = FCurrentResponse;
                SBUtils.__Global.FreeAndNil(ref o_FCurrentResponse);
                FCurrentResponse = (TElHTTPServerResponseParams)o_FCurrentResponse;
            }
            return result;
        }

        /// <summary>
        /// Initiates a logout process.
        /// </summary>
        /// <param name="SessionID">The user session ID.</param>
        /// <param name="SLOServiceIndex">The index of the SingleLogoutService to use.</param>
        /// <param name="RelayState">RelayState value to send to the IDP.</param>
        /// <param name="NameID">The NameID to be included into the logout request.</param>
        /// <param name="SessionIndex">The SessionIndex to be included into the logout request.</param>
        /// <param name="Response">Request processing response (HTTP response stream).</param>
        /// <param name="Redirect">Indicates whether the client should redirect (StatusCode=302), or not.</param>
        public TSBSAMLRequestProcessingResult InitiateLogout(ref string SessionID, int SLOServiceIndex,
          string RelayState, string NameID, string SessionIndex, ref byte[] Response, ref bool Redirect) {
            TSBSAMLRequestProcessingResult result;
            TElSAMLSPSession session;
            string sess;
            // A negative index is treated as 0. Like InitiateAuth, an index at or past
            // IDPSingleLogoutServiceCount reports error 749595 and returns srprTransportError
            // without touching the session.
            int ri = SLOServiceIndex < 0 ? 0 : SLOServiceIndex;
            if (ri >= IDPSingleLogoutServiceCount) {
                ReportError(749595,"The SLO service index is out of bounds: " + SBStrUtils.__Global.IntToStr(ri),true,false);
                result = TSBSAMLRequestProcessingResult.srprTransportError;
                return result;
            }
            sess = "";
            if ((SessionID?.Length ?? 0)>0) {
                sess = SessionID;
            }
            else {
                if (FOnSessionInfoNeeded != null) {
                    FOnSessionInfoNeeded(this,ref sess);
                }
                else {
                    sess = "";
                }
            }
            FCurrentSession = FindSession(sess,false) as TElSAMLSPSession;
            // SessionID is updated here when an existing session was found. A session created
            // below has its ID copied back into SessionID as well.
            if (FCurrentSession != null) {
                SessionID = FCurrentSession.Session;
            }
            
            FCurrentResponse = new TElHTTPServerResponseParams();
            try {
                // A fresh session is created when none is found, so a logout request can still be
                // sent and its ID recorded even for an unknown user. This mirrors InitiateAuth.
                if (FCurrentSession == null) {
                    session = new TElSAMLSPSession();
                    
                    session.Generate(FSessionTTL);
                    session.URL = "";
                    FSessionMgr.Add(session,true);
                    FCurrentSession = session;
                    if (FOnSessionCreate != null) {
                        FOnSessionCreate(this,session);
                    }
                    ChangeSessionStage(TSBSAMLSPStage.spsStart);
                    SaveSessionState(session);
                    SessionID = session.Session;
                }
                // The caller's NameID and SessionIndex are passed straight into the logout
                // request. The HTTP status and body it produces are read back from
                // FCurrentResponse and FResponse just after.
                SendLogoutRequest(ri,NameID,SessionIndex,RelayState);
                FResponse.Position = 0;
                SBUtils.__Global.SetLength(ref Response,(int)FResponse.Length);
                FResponse.Read(Response,0,Response?.Length ?? 0);
                Redirect = FCurrentResponse.StatusCode == 302;
                result = TSBSAMLRequestProcessingResult.srprSAMLMessage;
            }
            finally {
                object o_FCurrentResponse = FCurrentResponse;
                SBUtils.__Global.FreeAndNil(ref o_FCurrentResponse);
                FCurrentResponse = (TElHTTPServerResponseParams)o_FCurrentResponse;
            }
            return result;
        }

        /// <summary>
        /// Processes multiple IDP requests.
        /// </summary>
        /// <param name="SessionID">The user session ID.</param>
        /// <param name="Request">Received HTTP request.</param>
        /// <param name="Response">Response, if needed.</param>
        /// <param name="Redirect">Indicates whether the browser should be redirected (HTTP status code is 302) or not.</param>
        public TSBSAMLRequestProcessingResult ProcessAssertion(ref string SessionID, byte[] Request, ref byte[] Response, ref bool Redirect) {
            TSBSAMLRequestProcessingResult result;
            int code = 0;
            TElSAMLStatusResponseType samlResponse = null;
            string sess = "";
            if ((SessionID?.Length ?? 0)>0) {
                sess = SessionID;
            }
            else {
                if (FOnSessionInfoNeeded != null) {
                    FOnSessionInfoNeeded(this,ref sess);
                }
                else {
                    sess = "";
                }
            }
            // The session is looked up with the second argument true, unlike the logout paths. Its
            // Session value is then read directly, with no null check between the two lines.
            FCurrentSession = FindSession(sess,true) as TElSAMLSPSession;
            SessionID = FCurrentSession.Session;
            FCurrentResponse = new TElHTTPServerResponseParams();
            
            
            try {
                // LoadResponse is given the session's AuthnRequestID and the ACS path, so the
                // incoming response is checked against the request this session sent. code
                // receives an HTTP status when loading fails.
                result = LoadResponse(FCurrentSession.AuthnRequestID,FACS,Request,ref samlResponse,ref code);
                // Anything other than a full Response element, including a null, ends processing
                // here. The HTTP status is set from code, or 400 when code is 0, and Response and
                // Redirect are left as the caller passed them.
                if (samlResponse == null || !(samlResponse is TElSAMLResponseElement)) {
                    if (code > 0) {
                        SetResponseStatus(code);
                    }
                    else {
                        SetResponseStatus(400);
                    }
                    return result;
                }
                TElSAMLResponseElement assertionResponse = samlResponse as TElSAMLResponseElement;
                
                try {
                    result = ProcessAssertions(assertionResponse);
                }
                finally {
                    // The response's Tag object is freed first, then the response itself. Both are
                    // released even if ProcessAssertions throws.
                    if (assertionResponse.Tag != null) {
                        object o_Tag = assertionResponse.Tag;
                        SBUtils.__Global.FreeAndNil(ref o_Tag);
                    }
                    object o_assertionResponse = assertionResponse;
                    SBUtils.__Global.FreeAndNil(ref o_assertionResponse);
                    assertionResponse = (TElSAMLResponseElement)o_assertionResponse;
                }
                // The session advances to the resource-supplied stage only on success. Other
                // results leave the stage unchanged.
                if (result == TSBSAMLRequestProcessingResult.srprSuccess) {
                    ChangeSessionStage(TSBSAMLSPStage.spsResourceSupplied);
                }
                // On this path the reply is carried by the HTTP status and by what
                // ProcessAssertions set up, so the byte output is emptied and no redirect is
                // requested.
                Redirect = false;
                Response = SBUtils.__Global.EmptyArray<byte >();
            }
            finally {
                object o_FCurrentResponse = FCurrentResponse;
                SBUtils.__Global.FreeAndNil(ref o_FCurrentResponse);
                FCurrentResponse = (TElHTTPServerResponseParams)o_FCurrentResponse;
            }
            return result;
        }

        /// <summary>
        /// Processes multiple IDP logout requests.
        /// </summary>
        /// <param name="SessionID">The session ID.</param>
        /// <param name="Request">The received HTTP request.</param>
        /// <param name="Response">The logout response, if needed.</param>
        /// <param name="Redirect">True, if a redirect must be performed, false otherwise.</param>
        /// <returns>The logout process status.</returns>
        public TSBSAMLRequestProcessingResult ProcessLogoutRequest(ref string SessionID, byte[] Request, ref byte[] Response, ref bool Redirect) {
            TSBSAMLRequestProcessingResult result;
            string[] arr = null;
            int code = 0;
            TElSAMLStatusResponseType samlResponse = null;
            string sess = "";
            if ((SessionID?.Length ?? 0)>0) {
                sess = SessionID;
            }
            else {
                if (FOnSessionInfoNeeded != null) {
                    FOnSessionInfoNeeded(this,ref sess);
                }
                else {
                    sess = "";
                }
            }
            // Unlike the initiate methods, no session is created here. Without an existing
            // session, error 749573 is reported, Response is emptied, Redirect is cleared and
            // SessionID is set back to the looked-up key.
            FCurrentSession = FindSession(sess,false) as TElSAMLSPSession;
            if (FCurrentSession == null) {
                ReportError(749573,"No session context found, cannot process the logout request",true,false);
                Response = SBUtils.__Global.EmptyArray<byte >();
                Redirect = false;
                result = TSBSAMLRequestProcessingResult.srprTransportError;
                SessionID = sess;
                return result;
            }
            SessionID = FCurrentSession.Session;
            FCurrentResponse = new TElHTTPServerResponseParams();
            
            try {
                SBUtils.__Global.SetLength(ref arr,1);
                // The single logout service URL is passed as the only accepted destination for an
                // incoming request.
                arr[0] = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL,FSLS);
                object newreq = null;
                // The body is first tried as an incoming logout request, with the single logout
                // service URL as its only allowed destination. A non-null newreq means it parsed
                // as a request, so that result is returned as is.
                result = LoadRequest(arr,Request,ref newreq,ref code);
                if (newreq != null) {
                    return result;
                }
                // Otherwise the same body is treated as the identity provider's answer to this
                // session's outstanding LogoutRequestID.
                result = LoadResponse(FCurrentSession.LogoutRequestID,FSLS,Request,ref samlResponse,ref code);
                if (result != TSBSAMLRequestProcessingResult.srprTransportError && result != TSBSAMLRequestProcessingResult.srprSAMLError) {
                    try {
                        if (samlResponse is TElSAMLLogoutResponseElement) {
                            // 1 is the default passed to the handler. After the handler runs, 3
                            // reports error 749582 and answers with a Responder/RequestDenied
                            // status. 2 answers with the same status but passes true, without
                            // reporting an error. Any other value continues.
                            int behaviour = 1;
                            if (FOnSAMLMessageReceived != null) {
                                FOnSAMLMessageReceived(this,FCurrentSession.Request,samlResponse,FCurrentRequestBody,ref behaviour);
                            }
                            if (behaviour == 3) {
                                ReportError(749582,"SAML message rejected by user",true,false);
                                result = CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder","urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
                                return result;
                            }
                            else if (behaviour == 2) {
                                result = CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder","urn:oasis:names:tc:SAML:2.0:status:RequestDenied",true);
                                return result;
                            }
                            // The value is reset to 1 so the second handler starts from the same
                            // default and is not affected by what the first handler returned.
                            behaviour = 1;
                            if (FOnLogoutResponseReceived != null) {
                                FOnLogoutResponseReceived(this,samlResponse as TElSAMLLogoutResponseElement,FRelayState,ref behaviour);
                            }
                            // Only 3 stops processing here, with error 749582, srprTransportError
                            // and HTTP 400. Both 1 and 2 fall through to the InResponseTo check.
                            if (behaviour == 3) {
                                ReportError(749582,"The user has rejected the logout request",true,false);
                                result = TSBSAMLRequestProcessingResult.srprTransportError;
                                SetResponseStatus(400);
                                return result;
                            }
                            // The logout completes only when the response answers this session's
                            // own logout request. The completion event then receives the NameID
                            // value, or an empty string if the session holds no
                            // TElSAMLNameIDElement, before the session is destroyed.
                            if ((samlResponse as TElSAMLLogoutResponseElement).InResponseTo == FCurrentSession.LogoutRequestID) {
                                string nameidentifier;
                                nameidentifier = (FCurrentSession.NameID is TElSAMLNameIDElement) ? (FCurrentSession.NameID as TElSAMLNameIDElement).Value : "";
                                if (FOnLogoutCompleted != null) {
                                    FOnLogoutCompleted(this,nameidentifier,FRelayState);
                                }
                                DestroySession(FCurrentSession);
                                FCurrentSession = null;
                                result = TSBSAMLRequestProcessingResult.srprSuccess;
                            }
                            else {
                                ReportError(749594,"The In-Response-To parameter does not match the original request ID",true,false);
                                result = TSBSAMLRequestProcessingResult.srprSAMLError;
                            }
                        }
                        else {
                            // The message loaded, but it is not a logout response. The HTTP status
                            // is taken from code, or 400 when code is 0, and the result is forced
                            // to srprTransportError.
                            if (code > 0) {
                                SetResponseStatus(code);
                            }
                            else {
                                SetResponseStatus(400);
                            }
                            result = TSBSAMLRequestProcessingResult.srprTransportError;
                        }
                    }
                    finally {
                        // Runs on every exit from the inner try, including the early
                        // CreateResponse returns. It frees the Tag of whichever response type was
                        // loaded, then the response object.
                        object o_Tag = null;
                        if (samlResponse is TElSAMLLogoutResponseElement) {
                            o_Tag = (samlResponse as TElSAMLLogoutResponseElement).Tag;
                        }
                        else if (samlResponse is TElSAMLResponseElement) {
                            o_Tag = (samlResponse as TElSAMLResponseElement).Tag;
                        }
                        SBUtils.__Global.FreeAndNil(ref o_Tag);
                        object o_samlResponse = samlResponse;
                        SBUtils.__Global.FreeAndNil(ref o_samlResponse);
                        samlResponse = (TElSAMLStatusResponseType)o_samlResponse;
                    }
                }
                // Reached only when no inner branch returned early. Rejections through the
                // handlers leave Response and Redirect as the caller passed them.
                Redirect = false;
                Response = SBUtils.__Global.EmptyArray<byte >();
            }
            finally {
                object o_FCurrentResponse = FCurrentResponse;
                SBUtils.__Global.FreeAndNil(ref o_FCurrentResponse);
                FCurrentResponse = (TElHTTPServerResponseParams)o_FCurrentResponse;
            }
            return result;
        }

        /// <summary>
        /// Adds a single sign-on endpoint.
        /// </summary>
        public int AddIDPSingleSignOnService(TElSAMLEndpoint Endpoint) {
            int result;
            // Returns the position the list gives the new endpoint, which is the index that
            // RemoveIDPSingleSignOnService and the IDPSingleSignOnServices indexer accept.
            result = FIDPSingleSignOnServices.Add(Endpoint);
            return result;
        }

        /// <summary>
        /// Adds a single logout endpoint.
        /// </summary>
        public int AddIDPSingleLogoutService(TElSAMLEndpoint Endpoint) {
            int result;
            result = FIDPSingleLogoutServices.Add(Endpoint);
            return result;
        }

        /// <summary>
        /// Adds an artifact resolution service endpoint.
        /// </summary>
        /// <param name="Endpoint">The endpoint to be added.</param>
        /// <returns>The endpoint index.</returns>
        public int AddIDPArtifactResolutionService(TElSAMLEndpoint Endpoint) {
            int result;
            result = FIDPArtifactResolutionServices.Add(Endpoint);
            return result;
        }

        /// <summary>
        /// Adds an attribute query service endpoint.
        /// </summary>
        /// <param name="Endpoint">The endpoint to be added.</param>
        /// <returns>The endpoint index.</returns>
        public int AddIDPAttributeQueryService(TElSAMLEndpoint Endpoint) {
            int result;
            result = FIDPAttributeQueryServices.Add(Endpoint);
            return result;
        }

        /// <summary>
        /// Removes a single sign-on endpoint.
        /// </summary>
        public void RemoveIDPSingleSignOnService(int Index) {
            // An index outside 0 to Count - 1 is ignored silently, with no error. The same rule
            // holds for the other three Remove methods.
            if (Index >= 0 && Index < FIDPSingleSignOnServices.Count) {
                FIDPSingleSignOnServices.RemoveAt(Index);
            }
        }

        /// <summary>
        /// Removes a single logout endpoint.
        /// </summary>
        public void RemoveIDPSingleLogoutService(int Index) {
            if (Index >= 0 && Index < FIDPSingleLogoutServices.Count) {
                FIDPSingleLogoutServices.RemoveAt(Index);
            }
        }

        /// <summary>
        /// Removes an artifact resolution service endpoint.
        /// </summary>
        /// <param name="Index">The endpoint to be removed.</param>
        public void RemoveIDPArtifactResolutionService(int Index) {
            if (Index >= 0 && Index < FIDPArtifactResolutionServices.Count) {
                FIDPArtifactResolutionServices.RemoveAt(Index);
            }
        }

        /// <summary>
        /// Removes an attribute query service endpoint.
        /// </summary>
        /// <param name="Index">The endpoint to be removed.</param>
        public void RemoveIDPAttributeQueryService(int Index) {
            if (Index >= 0 && Index < FIDPAttributeQueryServices.Count) {
                FIDPAttributeQueryServices.RemoveAt(Index);
            }
        }

        /// <summary>
        /// The HTTPS server control to use for tunneling requests.
        /// </summary>
        public TElHTTPSServer Control {
            // This is the provider's own server. ProcessGenericRequest uses a separate temporary
            // instance, so handlers attached here do not see those calls.
            get {
                return FHTTPSServer;
            }
        }

        /// <summary>
        /// A list of requested resource paths, requests for which will cause the provider to initiate authentication.
        /// </summary>
        public TElStringList ProtectedResources {
            // Returns the live list, so adding or removing paths through it changes which requests
            // start authentication. Clear empties it.
            get {
                return FProtectedResources;
            }
        }

        /// <summary>
        /// The collection of SingleSignOnService endpoints accessible on the IDP side.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("IDPSingleSignOnServices")]
        public TElSAMLEndpoint this[int Index] {
            // The IndexerName attribute exposes this indexer as IDPSingleSignOnServices. The other
            // three endpoint lists have no indexer and are reached through the get_ methods below.
            get { return GetIDPSingleSignOnService(Index); }
        }

        /// <summary>
        /// The collection of SingleLogoutService endpoints accessible on the IDP side.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public TElSAMLEndpoint get_IDPSingleLogoutServices(int Index) { return GetIDPSingleLogoutService(Index); }
        /// <summary>
        /// SpecialName marks these as accessor-style methods, so they can be called like indexed
        /// property getters for the artifact resolution and attribute query lists.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public TElSAMLEndpoint get_IDPArtifactResolutionServices(int Index) { return GetIDPArtifactResolutionService(Index); }
        [System.Runtime.CompilerServices.SpecialName]
        public TElSAMLEndpoint get_IDPAttributeQueryServices(int Index) { return GetIDPAttributeQueryService(Index); }

        /// <summary>
        /// The total number of IDP single sign-on endpoints available.
        /// </summary>
        public int IDPSingleSignOnServiceCount {
            get { return GetIDPSingleSignOnServiceCount(); }
        }

        /// <summary>
        /// The total number of IDP single logout endpoints available.
        /// </summary>
        public int IDPSingleLogoutServiceCount {
            get { return GetIDPSingleLogoutServiceCount(); }
        }

        /// <summary>
        /// The total number of IDP artifact resolution endpoints available.
        /// </summary>
        public int IDPArtifactResolutionServiceCount {
            get { return GetIDPArtifactResolutionServiceCount(); }
        }

        /// <summary>
        /// The total number of IDP attribute query endpoints available.
        /// </summary>
        public int IDPAttributeQueryServiceCount {
            get { return GetIDPAttributeQueryServiceCount(); }
        }

        /// <summary>
        /// The SP identifier to use when sending requests.
        /// </summary>
        public byte[] SourceID {
            // Both directions go through accessor methods, unlike IDPSourceID, whose getter
            // returns the field directly.
            get { return GetSourceID(); }
            set { SetSourceID(value); }
        }

        /// <summary>
        /// The identifier of the present IDP. May be altered after parsing metadata.
        /// </summary>
        public byte[] IDPSourceID {
            get { return FIDPSourceID; }
            // Only writes go through SetIDPSourceID. Reads return the stored array as is.
            set { SetIDPSourceID(value); }
        }

        /// <summary>
        /// If set to True, the provider will attempt to determine the present IDPSourceID value automatically, using the present metadata.
        /// </summary>
        public bool AutoIDPSourceID {
            // Clear sets this back to true.
            get { return FAutoIDPSourceID; }
            set { FAutoIDPSourceID = value; }
        }

        /// <summary>
        /// Determines whether the service is active.
        /// </summary>
        public bool Active {
            get { return GetActive(); }
        }

        /// <summary>
        /// The current session object.
        /// </summary>
        public TElSAMLSPSession CurrentSession {
            // Set by each Initiate and Process method above. After a successful logout it becomes
            // null, because ProcessLogoutRequest destroys the session.
            get { return FCurrentSession; }
        }

        /// <summary>
        /// The IDP metadata.
        /// </summary>
        public TElSAMLMetadata Metadata {
            get { return FMetadata; }
            // Assignment goes through SetMetadata, while the getter returns the stored object.
            set { SetMetadata(value); }
        }

        /// <summary>
        /// Indicates whether the component should cache metadata documents or redownload them for each request.
        /// </summary>
        public bool CacheMetadata {
            get { return FCacheMetadata; }
            set { FCacheMetadata = value; }
        }

        /// <summary>
        /// Controls whether catch-all endpoints of the IDP should be referred by index 0, or by index -1.
        /// </summary>
        public bool UseZeroIndexForDefaultServices {
            get { return FUseZeroIndexForDefaultServices; }
            set { FUseZeroIndexForDefaultServices = value; }
        }

        /// <summary>
        /// Indicates whether new objects may be added.
        /// </summary>
        public bool AllowWriting {
            get { return FAllowWriting; }
        }

        /// <summary>
        /// HTTP request being processed at the moment.
        /// </summary>
        public TElHTTPServerRequestParams CurrentRequest {
            get { return FCurrentRequest; }
        }

        /// <summary>
        /// The response object to be sent to client upon completion of event handler.
        /// </summary>
        public TElHTTPServerResponseParams CurrentResponse {
            // Non-null only while one of the Initiate or Process methods is running, because each
            // one frees this object in its finally block before returning.
            get { return FCurrentResponse; }
        }

        /// <summary>
        /// The size of the buffer, used in HTTP server internals.
        /// </summary>
        public int SendBufferSize {
            get { return FSendBufferSize; }
            // Clear restores it to 1048576.
            set { FSendBufferSize = value; }
        }

        /// <summary>
        /// A cache, used to prevent repeated consumption of the same assertion, if specified.
        /// </summary>
        public TElSAMLCustomOneTimeUseCache AssertionsOneTimeUseCache {
            get { return FAssertionsOneTimeUseCache; }
            // The cache is stored as given. This file never creates or frees one.
            set { FAssertionsOneTimeUseCache = value; }
        }

        /// <summary>
        /// IDP-to-SP preferred bindings.
        /// </summary>
        public short PreferredIDPToSPBinding {
            get { return FPreferredIDPToSPBinding; }
            // Holds a binding flag value. Clear restores it to 16.
            set { FPreferredIDPToSPBinding = value; }
        }

        /// <summary>
        /// Assertion Consumer Service preferred bindings (combination of binding flag values).
        /// </summary>
        public short AssertionConsumerServiceBindings {
            // Holds a combination of binding flags. Clear restores it to 56, the same default as
            // the single logout service bindings.
            get { return FACSBindings; }
            set { FACSBindings = value; }
        }

        /// <summary>
        /// The URL of the requests' assertion consumer service.
        /// </summary>
        public string AssertionConsumerService {
            get { return FACS; }
            // Stored as a path, as its default "/sp/AssertionConsumerService" shows.
            // ProcessAssertion passes it to LoadResponse as the expected destination.
            set { FACS = value; }
        }

        /// <summary>
        /// SP's logout page.
        /// </summary>
        public string LogoutPage {
            // Clear resets it to "/sp/logout".
            get { return FLogoutPage; }
            set { FLogoutPage = value; }
        }

        /// <summary>
        /// The Issuer (entityID) value.
        /// </summary>
        public string Issuer {
            get { return FIssuer; }
            set { FIssuer = value; }
        }

        /// <summary>
        /// The setter goes through SetIDPSigningKey, while the getter returns the stored key object
        /// directly.
        /// </summary>
        public TElPublicKeyMaterial IDPSigningKey {
            get { return FIDPSigningKey; }
            set { SetIDPSigningKey(value); }
        }

        /// <summary>
        /// The setter goes through SetIDPSigningCertificate, while reads return the field as is.
        /// </summary>
        public TElX509Certificate IDPSigningCertificate {
            get { return FIDPSigningCertificate; }
            set { SetIDPSigningCertificate(value); }
        }

        /// <summary>
        /// The setter goes through SetIDPEncryptionCertificate, while reads return the field as is.
        /// </summary>
        public TElX509Certificate IDPEncryptionCertificate {
            get { return FIDPEncryptionCertificate; }
            set { SetIDPEncryptionCertificate(value); }
        }

        /// <summary>
        /// The setter goes through SetIDPMetaSigningCertificate, while reads return the field as
        /// is.
        /// </summary>
        public TElX509Certificate IDPMetaSigningCertificate {
            get { return FIDPMetaSigningCertificate; }
            set { SetIDPMetaSigningCertificate(value); }
        }

        /// <summary>
        /// Controls whether the identity provider may create an identity that the SP doesn't recognize.
        /// </summary>
        public bool IDPAllowCreateIdentifier {
            // Clear sets this to true.
            get { return FIDPAllowCreateIdentifier; }
            set { FIDPAllowCreateIdentifier = value; }
        }

    }
}
