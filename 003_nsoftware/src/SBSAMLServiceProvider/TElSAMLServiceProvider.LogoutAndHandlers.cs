/*
 * Builds and sends a SAML single logout request from the service provider, and adapts the HTTPS
 * server's events to this component. SendLogoutRequest picks the identity provider's logout
 * endpoint, fills and optionally signs the request, and lets event handlers rewrite it. It then
 * emits the request through the endpoint's redirect, POST or artifact binding and records the new
 * session stage. The remaining handlers log traffic through the dumper and forward it to user
 * events. ProcessHeaders resets the per-request state and finds or creates a session from cookies;
 * DoData and DoRequestBodyReceived then collect and process any request body.
 */
using System;
using System.IO;
using SBHTTPSServer;
using SBUtils;
using SBStrUtils;
using SBX509;
using SBDumper;
using SBBaseClasses;

namespace SBSAMLServiceProvider
{
    using SBXMLSAMLBind;
    using SBXMLSAMLCore;
    using SBXMLSAMLCommon;
    using SBXMLSAMLMetadata;
    using SBXMLSAMLProtocol;
    using SBXMLCore;

    public partial class TElSAMLServiceProvider : TElSAMLBaseProvider
    {
        /// <summary>
        /// Writes the outgoing logout message into FResponse and FCurrentResponse, which
        /// ProcessHeaders prepares beforehand, and stores the new request ID in FCurrentSession.
        /// The early returns on errors skip the stage change and session save at the end, so the
        /// session keeps its previous stage.
        /// </summary>
        protected internal void SendLogoutRequest(int SLOServiceIndex, string aNameID, string aSessionIndex, string RelayState)
        {
            TElSAMLServiceProvider pp = this;
            TElSAMLLogoutRequestElement Request;
            TElSAMLSignatureHandler Handler = null;
            TElXMLDOMDocument mDoc;
            TElXMLDOMElement el;
            TElSAMLEndpoint Endpoint;
            TElSAMLNameIDElement nameID;
            int i;
            TElSAMLBinding Result;
            string Url = null;
            byte[] Buf = null;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pp.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "Preparing and sending a LogoutRequest");
            byte[] data;
            TElSAMLArtifact Artifact;
            int position;
            short binding;
            string s;
            string s1;
            string s2;
            bool ss;
            object obj;
            MemoryStream ms = null;
            // The endpoint is looked up with the redirect parameter, but the endpoint's own
            // Binding value chooses the branch further down. A null result leaves the response at
            // status 500 with no body written.
            Endpoint = pp.GetIDPSLO(SLOServiceIndex, (short)8/*sprRedirect*/);
            if (Endpoint == null)
            {
                pp.ReportError(749595, "The SLO service index is bad or cannot be used with redirect binding (" + SBStrUtils.__Global.IntToStr(SLOServiceIndex) + ")", true, false);
                pp.SetResponseStatus(500);
                return;
            }
            binding = Endpoint.Binding;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pp.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendAuthnRequest", "Using endpoint " + Endpoint.Location + " and binding " + SBStrUtils.__Global.IntToStr(binding));
            Request = new TElSAMLLogoutRequestElement();
			try
			{
	            // The generated ID is saved in the session before it is put on the request, so a
	            // later logout response can be matched against it.
	            FCurrentSession.LogoutRequestID = SBXMLSAMLCore.__Global.GenerateID();
	            Request.Version = "2.0";
	            Request.ID = FCurrentSession.LogoutRequestID;
	            Request.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
	            Request.Destination = Endpoint.Location;
	            Request.Issuer = new TElSAMLIssuerElement();
	            // An explicit FIssuer takes precedence; otherwise the issuer is the endpoint URL
	            // composed from FURL and FMetadataURL.
	            if (!string.IsNullOrEmpty(FIssuer))
	                Request.Issuer.Value = FIssuer;
	            else
	                Request.Issuer.Value = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL);
	            // A NameID passed by the caller wins. Otherwise the session's NameID is copied
	            // with Assign, but only when it is a TElSAMLNameIDElement; in any other case the
	            // request carries no NameID.
	            if (!string.IsNullOrEmpty(aNameID))
	            {
	                nameID = new TElSAMLNameIDElement();
	                nameID.Value = aNameID;
	                Request.NameID = nameID;
	            }
	            else
	            {
					if (FCurrentSession.NameID is TElSAMLNameIDElement)
					{
		                nameID = new TElSAMLNameIDElement();
		                nameID.Assign(FCurrentSession.NameID);
		                Request.NameID = nameID;
					}
	            }
	            // Setting Text puts the caller's index into the list first.
	            if (!string.IsNullOrEmpty(aSessionIndex))
	            {
	                Request.SessionIndexes.Text = aSessionIndex;
	            }
	            // Session indexes are then appended, skipping any already present. For example,
	            // aSessionIndex "a" and session indexes ["a","b"] give the list a, b.
	            for (i = 0; i <= FCurrentSession.SessionIndexes.Count - 1; i++)
	            {
	                if (Request.SessionIndexes.IndexOf(FCurrentSession.SessionIndexes[i]) < 0)
	                {
	                    Request.SessionIndexes.Add(FCurrentSession.SessionIndexes[i]);
	                }
                }
				// The handler takes the signing certificate and certificate storage from the
				// provider's fields. DoSignatureHandlerPrepared runs before the handler is
				// attached, so user code can adjust it before the request is saved.
				if (FSignLogoutRequests)
				{
	                Handler = new TElSAMLSignatureHandler();
	                Handler.Certificate = FSigningCertificate;
	                Handler.CertStorage = FCertStorage;
	                
					pp.DoSignatureHandlerPrepared(Handler, false);
	                
					Request.Handler = Handler;
	                Request.Signed = true;
	            }
	            // The generic request event fires first. The logout event follows and gets the
	            // endpoint, and it can change the relay state through s before any binding uses
	            // it.
	            if (FOnRequestPrepared != null)
	                FOnRequestPrepared(this, Request);
	            s = RelayState;
	            if (FOnLogoutRequestPrepared != null)
	                FOnLogoutRequestPrepared(this, Request, Endpoint, ref s);
	            // The request is serialized into a new DOM document, and its canonical XML text is
	            // kept twice: s1 as the original, s2 for the handler to edit.
	            mDoc = new TElXMLDOMDocument();
				try
				{
		            el = Request.SaveToXML(mDoc);
		            mDoc.AppendChild(el);
		            s2 = mDoc.DocumentElement.GetOuterXMLCanonical(1);
		            s1 = s2;
		            ss = true;
		            // A handler can replace the XML text in s2, or clear ss to cancel sending.
		            if (FOnSAMLMessagePrepared != null)
		                FOnSAMLMessagePrepared(this, null, Request, ref s2, ref ss);
		            // The document is rebuilt only when sending is still allowed and the text
		            // actually changed. The new text is encoded as UTF-8 and parsed from a memory
		            // stream. A parse failure is reported and turns into a cancel.
		            if (ss && !(SBStrUtils.__Global.StringEquals(s2, s1)))
		            {
		                data = SBStrUtils.__Global.StrToUTF8(s2);
		                obj = mDoc;
		                SBUtils.__Global.FreeAndNil(ref obj);
		                mDoc = new TElXMLDOMDocument();
		                ms = new MemoryStream();
						try
						{
							ms.Write(data, 0, (data != null)?data.Length:0);
		                    ms.Position = 0;
		                    mDoc.LoadFromStream(ms);
		                }
						catch (Exception E)
						{
		                    pp.ReportError(749595, "The returned document is not a valid SAML message: " + E.Message, true, false);
		                    ss = false;
		                }
		            }
		            // Both cancellation and a parse failure end with status 500 and no body.
		            if (!ss)
		            {
		                pp.SetResponseStatus(500);
		                return;
		            }
		            // Redirect binding: SaveRequest returns the full redirect URL. That URL is
		            // written as the body and also set as the Location header with status 302.
		            if (binding == /*sprRedirect*/8)
		            {
		                Result = new TElSAMLRedirectBinding();
						try
						{
		                    Result.OnXMLPrepared += FOnBindingXMLPrepared;
		                    ((TElSAMLRedirectBinding)Result).URL = Endpoint.Location;
		                    ((TElSAMLRedirectBinding)Result).RelayState = s;
		                    if (FOnBeforeBindingUse != null)
		                        FOnBeforeBindingUse(this, Result, TSBSAMLBindingMode.sbmOutgoingRequest);
		                    Url = Result.SaveRequest(mDoc);
		                    Buf = SBStrUtils.__Global.StrToUTF8(Url);
		                    FResponse.Write(Buf, 0, (Buf != null)?Buf.Length:0);
		                    pp.SetResponseStatus(302);
		                    FCurrentResponse.Location = Url;
		                }
						finally
						{
							obj = Result;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
		            }
		            else if (binding == /*sprPOST */16)
		            {
		                // POST binding in server mode: the string returned by SaveRequest is
		                // written as an HTML page for the browser to submit. Unlike the redirect
		                // branch, no status is set here.
		                Result = new TElSAMLPOSTBinding();
						try
						{
		                    Result.OnXMLPrepared += FOnBindingXMLPrepared;
		                    ((TElSAMLPOSTBinding)Result).URL = Endpoint.Location;
		                    ((TElSAMLPOSTBinding)Result).Mode = TSBSAMLPOSTBindingMode.spmServer;
		                    ((TElSAMLPOSTBinding)Result).RelayState = s;
		                    if (FOnBeforeBindingUse != null)
		                        FOnBeforeBindingUse(this, Result, TSBSAMLBindingMode.sbmOutgoingRequest);
		                    Url = Result.SaveRequest(mDoc);
		                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
		                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pp.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendLogoutRequest", "Res: " + Url);
		                    Buf = SBStrUtils.__Global.StrToUTF8(Url);
		                    FResponse.Write(Buf, 0, (Buf != null)?Buf.Length:0);
		                    FCurrentResponse.ContentType = "text/html";
		                }
						finally
						{
							obj = Result;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
		            }
		            else if (binding == /*sprArtifact*/ 32)
		            {
		                // Artifact binding needs a storage for the document. Without one, a
		                // plain-text error is written, the stream is rewound and status 500 is
		                // returned.
		                if (FArtifactStorage == null)
		                {
		                    pp.ReportError(749584, "Configuration incomplete: artifact storage component is not assigned", true, false);
		                    Buf = SBStrUtils.__Global.StrToUTF8("Configuration incomplete: artifact storage component is not assigned");
		                    FResponse.Write(Buf, 0, (Buf != null)?Buf.Length:0);
		                    FResponse.Position = 0;
		                    pp.SetResponseStatus(500);
		                    FCurrentResponse.ContentType = "text/plain";
		                    return;
		                }
		                // The artifact is initialized from the provider's composed endpoint URL,
		                // with endpoint index 1. It is serialized into data, which SaveArtifact
		                // turns into the redirect URL. In the artifact case the relay state is the
		                // current request's URL composed with FURL, not the value from the events.
		                Artifact = new TElSAMLArtifact();
						try
						{
		                    Artifact.Initialize(SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL));
		                    Artifact.EndPointIndex = 1;
		                    position = 0;
		                    data = SBUtils.__Global.EmptyArray();
		                    Artifact.SaveToBuffer(ref data, ref position);
		                    SBUtils.__Global.SetLength(ref data, position);
		                    Artifact.SaveToBuffer(ref data, ref position);
		                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
		                    {
		                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, pp.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendLogoutRequest", "Artifact Value:");
		                        SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, pp.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendLogoutRequest", data, 0, (data != null)?data.Length:0);
		                    }
		                    Result = new TElSAMLRedirectBinding();
							try
							{
		                        Result.OnXMLPrepared += FOnBindingXMLPrepared;
		                        ((TElSAMLRedirectBinding)Result).URL = Endpoint.Location;
		                        ((TElSAMLRedirectBinding)Result).RelayState = SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FCurrentRequest.URL);
		                        if (FOnBeforeBindingUse != null)
		                            FOnBeforeBindingUse(this, Result, TSBSAMLBindingMode.sbmOutgoingRequest);
		                        Url = Result.SaveArtifact(data);
		                        SBUtils.__Global.ReleaseArray(ref data);
		                        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
		                            SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, pp.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "SendLogoutRequest", "Res: " + Url);
		                        // The serialized document is stored under the artifact's message
		                        // handle. This lets a later artifact resolution return it; the
		                        // browser only receives the artifact in the redirect URL.
		                        FArtifactStorage.Add(Artifact.MessageHandle, SBXMLSAMLCommon.__Global.XMLDocToStr(mDoc));
		                        pp.SetResponseStatus(302);
		                        FCurrentResponse.Location = Url;
		                    }
							finally
							{
								obj = Result;
								SBUtils.__Global.FreeAndNil(ref obj);
							}
		                }
						finally
						{
							obj = Artifact;
							SBUtils.__Global.FreeAndNil(ref obj);
						}
		            }
	                // Url and Buf are released before the document cleanup in the finally block
	                // below.
	                SBUtils.__Global.ReleaseString(ref Url);
	                SBUtils.__Global.ReleaseArray(ref Buf);
		        }
				finally
				{
					// Either document may be null or already freed here, depending on which path
					// was taken. ms is only created when the handler's text had to be parsed
					// again.
					obj = mDoc;
					SBUtils.__Global.FreeAndNil(ref obj);
					obj = ms;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
			}
			finally
			{
				// A signature handler is attached only when FSignLogoutRequests is set, so it is
				// freed only in that case, before the request that references it.
				if ((Request.Handler != null))
				{
					obj = Handler;
					SBUtils.__Global.FreeAndNil(ref obj);
				}
				obj = Request;
				SBUtils.__Global.FreeAndNil(ref obj);
			}
            // The stage change and save run only when no early return happened. This includes the
            // cases where a binding branch wrote the message.
            pp.ChangeSessionStage(TSBSAMLSPStage.spsLogoutRequestPrepared);
            pp.SaveSessionState(FCurrentSession);
        }

        /// <summary>
        /// Called by the HTTPS server when headers arrive. The sender is cast with as, so a sender
        /// that is not a TElHTTPSServer reaches ProcessHeaders as null.
        /// </summary>
        protected internal void DoRequestHeadersReceived(object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
        {
        	TElSAMLServiceProvider me = this;
            me.ProcessHeaders(Sender as TElHTTPSServer, RequestInfo, ref Accepted);
        }

        /// <summary>
        /// Logs the destination buffer up to MaxSize and then lets FOnReceive supply incoming
        /// bytes. Written stays 0 when no handler is assigned.
        /// </summary>
        protected internal void DoReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
        {
            TElSAMLServiceProvider me = this;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoReceive", "Buffer:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoReceive", Buffer, 0, MaxSize);
            }
            Written = 0;
            if (FOnReceive != null)
                FOnReceive(this, ref Buffer, MaxSize, out Written);
        }

        /// <summary>
        /// Logs outgoing bytes and passes them unchanged to FOnSend.
        /// </summary>
        protected internal void DoSend(object Sender, byte[] Buffer)
        {
            TElSAMLServiceProvider me = this;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoSend", "Buffer:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoSend", Buffer, 0, (Buffer != null)?Buffer.Length:0);
            }
            if (FOnSend != null) {
                FOnSend(this, Buffer);
            }
        }

        /// <summary>
        /// Logs the TLS error code and forwards all four values to FOnSSLError.
        /// </summary>
        protected internal virtual void DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
        {
            TElSAMLServiceProvider me = this;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoSSLError", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            if (FOnSSLError != null) {
                FOnSSLError(this, ErrorCode, Fatal, Remote);
            }
        }

        /// <summary>
        /// Feeds the local connection from FInBuffer, starting at FInOffset. For example, with 100
        /// buffered bytes, offset 70 and MaxSize 16, 16 bytes are copied and the offset moves to
        /// 86. Once the buffer is used up, Written becomes 0.
        /// </summary>
        protected internal void DoLocalReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
        {
            TElSAMLServiceProvider me = this;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoLocalReceive", "Buffer:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoLocalReceive", Buffer, 0, MaxSize);
            }
            Written = (FInBuffer != null?FInBuffer.Length:0) - FInOffset;
            if (Written > MaxSize)
                Written = MaxSize;
            // The offset only moves forward, so each buffered byte is delivered exactly once.
            SBBufferUtils.__Global.SBMove(FInBuffer, FInOffset, Buffer, 0, Written);
            FInOffset += Written;
        }

        /// <summary>
        /// Appends each outgoing local chunk to FOutBuffer. For example, 10 bytes at offset 10 plus
        /// a 5-byte chunk gives length 15 and offset 15. The copy lands at the end of the buffer
        /// only while FOutOffset equals the old length.
        /// </summary>
        protected internal void DoLocalSend(object Sender, byte[] Buffer)
        {
            TElSAMLServiceProvider me = this;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoLocalSend", "Buffer:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoLocalSend", Buffer, 0, (Buffer != null)?Buffer.Length:0);
            }
            SBUtils.__Global.SetLength(ref FOutBuffer, (FOutBuffer != null?FOutBuffer.Length:0) + (Buffer != null?Buffer.Length:0));
            SBBufferUtils.__Global.SBMove(Buffer, 0, FOutBuffer, FOutOffset, (Buffer != null)?Buffer.Length:0);
            me.FOutOffset += (Buffer != null)?Buffer.Length:0;
        }

        protected internal void DoLocalSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
        {
            TElSAMLServiceProvider me = this;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoLocalSSLError", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            // The code is kept in FlocalErrorCode as well as being reported, so it can be checked
            // after the local exchange.
            FlocalErrorCode = ErrorCode;
            if (FOnSSLError != null) {
                FOnSSLError(this, ErrorCode, Fatal, Remote);
            }
        }

        /// <summary>
        /// Forwards connection open and close notifications to user events without logging.
        /// </summary>
        protected internal void DoOpenConnection(object Sender)
        {
            if (FOnOpenConnection != null) {
                FOnOpenConnection(this);
            }
        }

        protected internal void DoCloseConnection(object Sender, TSBCloseReason CloseDescription)
        {
            if (FOnCloseConnection != null) {
                FOnCloseConnection(this, CloseDescription);
            }
        }

        /// <summary>
        /// Accumulates each chunk of the request body in FData. ProcessHeaders empties FData for
        /// every request, and DoRequestBodyReceived reads it.
        /// </summary>
        protected internal void DoData(object Sender, byte[] Buffer)
        {
            TElSAMLServiceProvider me = this;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoData", "Buffer:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "DoData", Buffer, 0, (Buffer != null)?Buffer.Length:0);
            }
            FData.Write(Buffer, 0, (Buffer != null)?Buffer.Length:0);
        }

        protected internal void DoRequestBodyReceived(object Sender, TElHTTPServerRequestParams RequestInfo)
        {
        	TElSAMLServiceProvider me = this;
            // FData is rewound so ProcessRequest reads the body from its start, and the response
            // is sent right after processing.
            me.FData.Position = 0;
            me.ProcessRequest();
            me.SendResponse(Sender as TElHTTPSServer);
        }
        
        protected internal void DoCertificateValidate(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
        {
        }

        /// <summary>
        /// Runs for every incoming request before its body arrives. It checks the license, resets
        /// the per-request state and resolves the session. It also handles bodyless requests right
        /// away.
        /// </summary>
        protected internal void ProcessHeaders(TElHTTPSServer Server, TElHTTPServerRequestParams RequestInfo, ref bool Accepted)
        {
            TElSAMLServiceProvider me = this;
            // An exception is thrown when a license key is set but does not include this package.
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(25))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo URL: " + RequestInfo.URL);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo CustomMethod: " + RequestInfo.CustomMethod);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo AuthMethod: " + RequestInfo.AuthMethod);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo Method: " + SBStrUtils.__Global.IntToStr((int)RequestInfo.Method));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo RequireAuth: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireAuth));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "RequestInfo RequireOAuth2: " + SBUtils.__Global.SBBoolToStr(RequestInfo.RequireOAuth2));
            }
            // Without a session manager the request is refused through Accepted=false, and no
            // response object is created.
            if (FSessionMgr == null)
            {
                me.ReportError(749584, "Configuration incomplete: the Session Manager component is not assigned", true, false);
                Accepted = false;
                return;
            }
            // Per-request fields are reset so nothing carries over from the previous request. The
            // path is extracted from the request URL, both streams are emptied, and status 500 is
            // the default until processing sets another.
            FCurrentRequest = RequestInfo;
            FCurrentResponse = new TElHTTPServerResponseParams();
            FCurrentRequest.URL = __Global.URLExtractPath(FCurrentRequest.URL);
            FCurrentResponse.ContentLength = 0;
            FCurrentResponse.UseChunkedTransfer = false;
            FData.SetLength(0);
            FResponse.SetLength(0);
            Accepted = true;
            FCurrentResponse.StatusCode = 500;
            // Protection is decided from the extracted path, not from the full URL.
            FProtected = me.IsResourceProtected(FCurrentRequest.URL);
            FAllowWriting = false;
            FSupplyResource = false;
            FRelayState = SBStrUtils.__Global.EmptyString;
            FErrorRedirectLocation = SBStrUtils.__Global.EmptyString;
            string sessionId, samlSessionId;
            TElSAMLSPSession session;
            // The cookies yield the local session ID, the SAML session ID and the originally
            // requested path. The path goes straight into FRequestedPath.
            me.ProcessCookies(out sessionId, out samlSessionId, out FRequestedPath);
            FCurrentSession = null;
            FDestroySession = false;
            // A SAML session match is tried first. The session manager lookup by local ID runs
            // only if that finds nothing, and a session of another type yields null through the as
            // cast.
            if (samlSessionId != null && samlSessionId.Length > 0)
            {
                FCurrentSession = me.FindBySAMLSession(samlSessionId);
            }
            if (FCurrentSession == null && !string.IsNullOrEmpty(sessionId))
            {
                FCurrentSession = FSessionMgr.Find(sessionId) as TElSAMLSPSession;
            }
            // A session whose Expires time lies before the current UTC time is destroyed, so the
            // check below creates a fresh one.
            if (FCurrentSession != null && SBDateUtils.__Global.DateTimeCompare(SBDateUtils.__Global.UTCNow(), FCurrentSession.Expires) > 0)
            {
                me.DestroySession();
            }
            // A new session gets an ID and expiry from FSessionTTL and remembers the current path.
            // It is registered, set to the start stage, announced through FOnSessionCreate and
            // saved.
            if (FCurrentSession == null)
            {
                session = new TElSAMLSPSession();
                session.Generate(FSessionTTL);
                session.URL = FCurrentRequest.URL;
                FSessionMgr.Add(session, true);
                FCurrentSession = session;
                me.ChangeSessionStage(TSBSAMLSPStage.spsStart);
                if (FOnSessionCreate != null)
                    FOnSessionCreate(this, session);
                me.SaveSessionState(session);
            }
            // Requests without a body, such as plain GETs with ContentLength 0, are processed and
            // answered here. Requests with a body wait for DoData and DoRequestBodyReceived.
            if (FCurrentRequest.ContentLength <= 0)
            {
                me.ProcessRequest();
                me.SendResponse(Server);
            }

            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, me.InternalObjectID, "SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessHeaders", "Accepted: " + SBUtils.__Global.SBBoolToStr(Accepted));
        }
    }
}
