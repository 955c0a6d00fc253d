/*
 * Handles one incoming SAML request on the identity-provider side and carries out the outbound
 * SOAP calls it can trigger. DetectRequestBindingType looks at the supplied text, or else the
 * current request's URL and body stream, to decide which binding carried the request. Session
 * helpers change or tear down the current session and raise the matching events. Two back-channel
 * methods build a SAML message, wrap it in a SOAP envelope, POST it to an endpoint taken from the
 * service provider's metadata, and parse the reply. Each temporary object is released in nested
 * try/finally blocks, innermost first.
 */
using System;
using System.IO;
using SBBufferUtils;
using SBDateUtils;
using SBDumper;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBStrUtils;
using SBUtils;
using SBX509;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLMetadata;
using SBXMLSAMLProtocol;
using static SBBufferUtils.__Global;
using static SBDateUtils.__Global;
using static SBDumper.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBXMLSAMLCore.__Global;

namespace SBSAMLIdentityProvider
{
    public partial class TElSAMLIdentityProvider : TElSAMLBaseProvider
    {
        /// <summary>
        /// Returns a binding code chosen from the first detector that recognises the input. It
        /// returns 8 when the redirect binding finds a request and 32 when it finds an artifact.
        /// Otherwise it returns 16 for a POST-binding request, 2 for a SOAP request, and 1 when
        /// nothing matches. When Data is non-empty, every detector inspects Data. When Data is null
        /// or empty, redirect detection reads FCurrentRequest.URL and POST/SOAP detection reads the
        /// body stream FData.
        /// </summary>
        protected internal short DetectRequestBindingType(string Data)
        {
            var TmpXMLData = default(string);
            Byte[] TmpBinaryData = null;
            TSBSAMLDataType DataType;
            // Default when no detector recognises a request; each later branch overwrites it.
            short Result = 1;
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "DetectRequestBindingType", "FCurrentRequest.URL: " + FCurrentRequest.URL);
            }
            int DataLength;
            if (Data != null)
            {
                DataLength = Data.Length;
            }
            else
            {
                DataLength = 0;
            }
            string TmpString;
            // An empty string counts the same as null, so both fall back to the request URL, and
            // to "" when there is no current request.
            if (DataLength > 0)
            {
                TmpString = Data;
            }
            else if (FCurrentRequest != null)
            {
                TmpString = FCurrentRequest.URL;
            }
            else
            {
                TmpString = "";
            }
            // Query-string detection runs first, so a URL that carries a redirect-encoded request
            // or artifact wins over anything in the body.
            DataType = TElSAMLRedirectBinding.Detect(TmpString, out TmpXMLData);
            if (DataType == TSBSAMLDataType.sdtRequest)
            {
                Result = 8;
            }
            else if (DataType == TSBSAMLDataType.sdtArtifact)
            {
                Result = 32;
            }
            else
            {
                // The length is recomputed here so the body fallback follows the same
                // empty-means-absent rule as the URL fallback above.
                if (Data != null)
                {
                    DataLength = Data.Length;
                }
                else
                {
                    DataLength = 0;
                }
                if (DataLength > 0)
                {
                    TmpBinaryData = StrToUTF8(Data);
                }
                else
                {
                    // Reading FData into an array moves its position to the end; the reset inside
                    // the try puts it back at 0 so later handlers can read the body again.
                    TmpBinaryData = StreamToArray(FData);
                }

                try
                {
                    FData.Position = 0L;
                    if (TElSAMLPOSTBinding.Detect(TmpBinaryData, out TmpXMLData) == TSBSAMLDataType.sdtRequest)
                    {
                        Result = 16;
                    }
                    else
                    {
                        // SOAP detection works on a string, so the same bytes are converted once
                        // more and tried only after POST detection has failed.
                        TmpString = StringOfBytes(TmpBinaryData);
                        if (TElSAMLSOAPBinding.Detect(TmpString, out TmpXMLData) == TSBSAMLDataType.sdtRequest)
                        {
                            Result = 2;
                        }

                        ReleaseString(ref TmpString);
                    }
                }
                finally
                {
                    // Runs whichever branch was taken, so the temporary byte copy of the body is
                    // always released.
                    ReleaseArray(ref TmpBinaryData);
                }
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "DetectRequestBindingType", "Result: " + IntToStr(Result));
            }

            return Result;
        }

        /// <summary>
        /// Scans the registered service providers in list order and returns the first one whose
        /// SourceID matches ID byte for byte, using CompareContent. Returns null when none matches
        /// or the list is empty.
        /// </summary>
        protected internal TElSAMLServiceProviderInfo FindSPBySourceID(byte[] ID)
        {
            int I;
            TElSAMLServiceProviderInfo Result = null;
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "FindSPBySourceID", "ID:");
                Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "FindSPBySourceID", ID, 0, (ID != null) ? ID.Length : 0);
            }

            int stop = FSPList.Count - 1;
            // `stop` is Count - 1, so with an empty list the loop body never runs.
            for (I = 0; I <= stop; I++)
            {
                if (CompareContent((FSPList[I] as TElSAMLServiceProviderInfo).SourceID, ID))
                {
                    Result = FSPList[I] as TElSAMLServiceProviderInfo;
                    return Result;
                }
            }

            if (Result != null && FOnServiceProviderInfoUpdate != null)
            {
                FOnServiceProviderInfoUpdate(this, Result);
            }

            return Result;
        }

        /// <summary>
        /// Records a new stage on FCurrentSession and then raises the stage-change event followed
        /// by the session-changed event, in that order. Nothing is changed or raised when there is
        /// no current session, although the stage is still logged.
        /// </summary>
        protected internal void ChangeSessionStage(TSBSAMLIDPStage Stage)
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "ChangeSessionStage", "Stage: " + IntToStr((int)Stage));
            }

            if (FCurrentSession == null)
            {
                return;
            }

            FCurrentSession.Stage = Stage;
            if (FOnChangeSessionStage != null)
            {
                FOnChangeSessionStage(this, FCurrentSession, Stage);
            }

            if (FOnSessionChanged != null)
            {
                FOnSessionChanged(this, FCurrentSession);
            }
        }

        /// <summary>
        /// Accepts only the three request kinds this provider processes: authentication, logout and
        /// artifact-resolve requests. Any other subtype, and null, yields false because `is` is
        /// false for null.
        /// </summary>
        protected internal bool CorrectRequestType(TElSAMLRequestAbstractType RequestType)
        {
            bool Result = (RequestType is TElSAMLAuthnRequestElement) || (RequestType is TElSAMLLogoutRequestElement) || (RequestType is TElSAMLArtifactResolveElement);
            // The extra null check keeps the property reads in the log lines from running on a
            // null request; the result line below is logged either way.
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone && RequestType != null)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CorrectRequestType", "RequestType ID: " + RequestType.ID);
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CorrectRequestType", "RequestType ElementName: " + RequestType.ElementName);
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CorrectRequestType", "RequestType Destination: " + RequestType.Destination);
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CorrectRequestType", "RequestType Consent: " + RequestType.Consent);
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CorrectRequestType", "Result: " + SBBoolToStr(Result));
            }

            return Result;
        }

        /// <summary>
        /// Destroys the current session and then clears FCurrentSession whatever the outcome. The
        /// clearing has to come after the call, because DestroySession(S) calls ChangeSessionStage,
        /// which acts on FCurrentSession. Clearing first would skip the finish stage and its
        /// events.
        /// </summary>
        protected internal bool DestroySession()
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "DestroySession", "Destroing Session");
            }

            bool Result = DestroySession(FCurrentSession);
            FCurrentSession = null;
            return Result;
        }

        /// <summary>
        /// Removes the session whose key is S.Session from the session manager and returns false if
        /// the manager did not hold it. On success it adds an expired cookie to the response, moves
        /// FCurrentSession to the finish stage, and raises the destroy event. It then releases both
        /// the stored session and S. The stage change acts on FCurrentSession, not necessarily on
        /// S.
        /// </summary>
        protected internal bool DestroySession(TElSAMLSession S)
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "DestroySession", "S URL: " + S.URL);
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "DestroySession", "S Session: " + S.Session);
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "DestroySession", "S Expires: " + SBXMLSAMLCore.__Global.DateTimeToString(S.Expires));
            }

            bool Result = true;
            TElSAMLSession LSession = FSessionMgr.Remove(S.Session);
            if (LSession == null)
            {
                // Even when the manager no longer knows the session, S is still handed back to the
                // manager for release.
                Result = false;
                FSessionMgr.ReleaseSession(S);
                return Result;
            }

            // Reissuing the session cookie with Path=/ and an expiry at the Unix epoch (time 0)
            // gives it a date in the past, so the browser deletes it.
            string cookie = FSessionCookieName + "=" + LSession.Session + "; Path=/; Expires=" + TElHTTPUtils.DateTimeToHTTPTime(UnixTimeToDateTime(0L));
            FCurrentResponse.Cookies.Add(cookie);
            ReleaseString(ref cookie);
            ChangeSessionStage(TSBSAMLIDPStage.idpsFinish);
            if (FOnSessionDestroy != null)
            {
                // The stored session is passed with an `as` cast, so a handler receives null if
                // the manager returned a session of another type.
                FOnSessionDestroy(this, LSession as TElSAMLIDPSession);
            }

            FSessionMgr.ReleaseSession(LSession);
            FSessionMgr.ReleaseSession(S);
            return Result;
        }

        /// <summary>
        /// Sends a SAML LogoutRequest for SessionIndex to the service provider's SOAP single-logout
        /// endpoint and waits for the reply. It returns true only when the returned LogoutResponse
        /// carries the SAML 2.0 Success status code. It returns false when the provider has no such
        /// endpoint, the HTTP status fails the check below, or the status is anything else.
        /// </summary>
        protected internal bool PerformLogoutRequestSOAP(string SessionIndex, TElSAMLServiceProviderInfo SPInfo)
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "PerformLogoutRequestSOAP", "SessionIndex: " + SessionIndex);
            }

            TElHTTPSClient HTTPClient;
            TElSAMLBinding Binding;
            TElSAMLLogoutRequestElement LogoutReq;
            TElSAMLLogoutResponseElement LogoutResp;
            TElSAMLEndpoint LocationEP;
            string XMLOut = null;
            string respStr;
            int Result;
            TElXMLDOMDocument xml;

            xml = null;
            MemoryStream ms;
            byte[] buf;
            bool result = false;
            // Without a single-logout endpoint there is nothing to call, so the method returns
            // false before building any message.
            LocationEP = SPInfo.FindSingleLogoutServiceEP(2);
            if (LocationEP == null)
            {
                return result;
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "PerformLogoutRequestSOAP", "Endpoint Location: " + LocationEP.Location);
            }

            LogoutReq = CreateLogoutRequest(SessionIndex, LocationEP.Location);
            try
            {
                if (FOnRequestPrepared != null)
                {
                    // The hook runs before serialisation, so changes a handler makes to the
                    // request object are included in the XML that is sent.
                    FOnRequestPrepared(this, LogoutReq);
                }

                xml = new TElXMLDOMDocument();
                try
                {
                    xml.AppendChild(LogoutReq.SaveToXML(xml));
                    Binding = new TElSAMLSOAPBinding();
                    try
                    {
                        Binding.OnXMLPrepared += FOnBindingXMLPrepared;
                        XMLOut = Binding.SaveRequest(xml);
                    }
                    finally
                    {
                        // FreeAndNil takes `ref object`, so the variable is copied into an object,
                        // freed and nulled there, and the null is copied back. The same pattern is
                        // used for every temporary below.
                        object obj = Binding;
                        FreeAndNil(ref obj);
                        Binding = (TElSAMLBinding)obj;
                    }
                }
                finally
                {
                    object obj = xml;
                    FreeAndNil(ref obj);
                    xml = (TElXMLDOMDocument)obj;
                }
            }
            finally
            {
                object obj = LogoutReq;
                FreeAndNil(ref obj);
                LogoutReq = (TElSAMLLogoutRequestElement)obj;
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "PerformLogoutRequestSOAP", "Req: " + XMLOut);
            }

            HTTPClient = new TElHTTPSClient();
            try
            {
                ms = new MemoryStream();
                try
                {
                    HTTPClient.OnCertificateValidate += DoCertificateValidate;
                    HTTPClient.OutputStream = ms;
                    HTTPClient.RequestHeaders.Add("SOAPAction: http://www.oasis-open.org/committees/security");
                    HTTPClient.RequestHeaders.Add("Cache-Control: no-cache, no-store");
                    HTTPClient.RequestHeaders.Add("Pragma: no-cache");
                    HTTPClient.RequestParameters.ContentType = "application/soap+xml; charset=utf-8";
                    // The response body is written to `ms` through OutputStream, and the call
                    // returns the HTTP status code.
                    Result = HTTPClient.Post(LocationEP.Location, XMLOut);
                    ReleaseString(ref XMLOut);
                    // Integer division lets any status from 200 to 399 through. For example,
                    // 200/200 and 302/200 are 1 and pass, while 404/200 is 2 and 199/200 is 0,
                    // which return false.
                    if (Result / 200 != 1)
                    {
                        return result;
                    }

                    Binding = new TElSAMLSOAPBinding();
                    try
                    {
                        Binding.OnXMLPrepared += FOnBindingXMLPrepared;
                        // The stream was just written by the client, so it is rewound before being
                        // read back as text.
                        ms.Position = 0L;
                        // Unwraps the SOAP envelope and returns the inner SAML XML as a string for
                        // the DOM load below.
                        respStr = Binding.LoadRequest(StreamToStr(ms));
                    }
                    finally
                    {
                        object obj = Binding;
                        FreeAndNil(ref obj);
                        Binding = (TElSAMLBinding)obj;
                    }
                }
                finally
                {
                    object obj = ms;
                    FreeAndNil(ref obj);
                    ms = (MemoryStream)obj;
                }
            }
            finally
            {
                object obj = HTTPClient;
                FreeAndNil(ref obj);
                HTTPClient = (TElHTTPSClient)obj;
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "PerformLogoutRequestSOAP", "Resp: " + respStr);
            }

            xml = new TElXMLDOMDocument();
            try
            {
                ms = new MemoryStream();
                try
                {
                    // The unwrapped XML is encoded to UTF-8 bytes in a fresh stream so the DOM
                    // document can load it. Both the buffer and the string are released once they
                    // have been copied.
                    buf = StrToUTF8(respStr);
                    ms.Write(buf, 0, (buf != null) ? buf.Length : 0);
                    ms.Position = 0L;
                    ReleaseArray(ref buf);
                    ReleaseString(ref respStr);
                    xml.LoadFromStream(ms);
                    LogoutResp = new TElSAMLLogoutResponseElement();
                    try
                    {
                        // A signature handler is attached only when the provider's metadata
                        // supplies a signing certificate. Without one the response is loaded with
                        // no handler set.
                        if (SPInfo.SigningCertificate != null)
                        {
                            LogoutResp.Handler = new TElSAMLSignatureHandler();
                            (LogoutResp.Handler as TElSAMLSignatureHandler).Certificate = SPInfo.SigningCertificate;
                            DoSignatureHandlerPrepared(LogoutResp.Handler as TElSAMLSignatureHandler, true);
                        }

                        ((TElSAMLStatusResponseType)LogoutResp).LoadFromXML(xml.DocumentElement);
                        if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        {
                            Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "PerformLogoutRequestSOAP", "StatusCode: " + LogoutResp.Status.StatusCode.Value);
                        }

                        // Compares the status code with the SAML 2.0 Success URN. Any other code,
                        // such as a Requester or Responder status, leaves the result false.
                        result = StringEquals(LogoutResp.Status.StatusCode.Value, "urn:oasis:names:tc:SAML:2.0:status:Success");
                    }
                    finally
                    {
                        object obj = LogoutResp;
                        FreeAndNil(ref obj);
                        LogoutResp = (TElSAMLLogoutResponseElement)obj;
                    }
                }
                finally
                {
                    object obj = ms;
                    FreeAndNil(ref obj);
                    ms = (MemoryStream)obj;
                }
            }
            finally
            {
                object obj = xml;
                FreeAndNil(ref obj);
                xml = (TElXMLDOMDocument)obj;
            }

            return result;
        }

        /// <summary>
        /// Builds a SAML 2.0 ArtifactResolve message addressed to Location. It has a fresh ID, the
        /// current time as IssueInstant, this server's URL as Issuer, and the artifact to resolve.
        /// The caller owns the returned element and must free it.
        /// </summary>
        protected internal TElSAMLArtifactResolveElement CreateArtifactResolveRequest(string Artifact, string Location)
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CreateArtifactResolveRequest", "Artifact: " + Artifact);
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "CreateArtifactResolveRequest", "Location: " + Location);
            }

            TElSAMLArtifactResolveElement Result = new TElSAMLArtifactResolveElement();
            Result.Version = "2.0";
            Result.ID = GenerateID();
            Result.IssueInstant = CurrentDateTime();
            Result.Destination = Location;
            Result.Issuer = new TElSAMLIssuerElement();
            Result.Issuer.Value = GetServerURL();
            Result.Artifact = Artifact;
            return Result;
        }

        /// <summary>
        /// Resolves an artifact through the current service provider's SOAP artifact-resolution
        /// endpoint. It returns the outer XML of the message carried in the ArtifactResponse. It
        /// returns an empty string when there is no endpoint or the HTTP status fails the check.
        /// FCurrentSP must be set before the call.
        /// </summary>
        protected internal string ResolveArtifact(string Artifact)
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "ResolveArtifact", "Artifact: " + Artifact);
            }

            TElHTTPSClient HTTPClient;
            TElSAMLBinding Binding;
            TElSAMLArtifactResolveElement AR;
            TElSAMLArtifactResponseElement ARsp;
            TElSAMLEndpoint ARSEP;
            string XMLOut = null;
            string respStr;
            // Empty string, not null, is the failure value that callers receive from the early
            // returns.
            string Result = EmptyString;
            int Code;
            TElXMLDOMDocument xml;

            xml = null;
            MemoryStream ms;
            byte[] buf;
            ARSEP = FCurrentSP.FindArtifactResolutionServiceEP(2);
            if (ARSEP == null)
            {
                return Result;
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "ResolveArtifact", "Endpoint Location: " + ARSEP.Location);
            }

            AR = CreateArtifactResolveRequest(Artifact, ARSEP.Location);
            try
            {
                if (FOnRequestPrepared != null)
                {
                    FOnRequestPrepared(this, AR);
                }

                xml = new TElXMLDOMDocument();
                try
                {
                    xml.AppendChild(AR.SaveToXML(xml));
                    Binding = new TElSAMLSOAPBinding();
                    try
                    {
                        Binding.OnXMLPrepared += FOnBindingXMLPrepared;
                        // Handlers can adjust the binding before it is used, once here for the
                        // outgoing request and again below for the incoming response.
                        if (FOnBeforeBindingUse != null)
                        {
                            FOnBeforeBindingUse(this, Binding, TSBSAMLBindingMode.sbmOutgoingRequest);
                        }

                        XMLOut = Binding.SaveRequest(xml);
                    }
                    finally
                    {
                        object obj = Binding;
                        FreeAndNil(ref obj);
                        Binding = (TElSAMLBinding)obj;
                    }
                }
                finally
                {
                    object obj = xml;
                    FreeAndNil(ref obj);
                    xml = (TElXMLDOMDocument)obj;
                }
            }
            finally
            {
                object obj = AR;
                FreeAndNil(ref obj);
                AR = (TElSAMLArtifactResolveElement)obj;
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "ResolveArtifact", "Req: " + XMLOut);
            }

            HTTPClient = new TElHTTPSClient();
            try
            {
                ms = new MemoryStream();
                try
                {
                    HTTPClient.OnCertificateValidate += DoCertificateValidate;
                    HTTPClient.OutputStream = ms;
                    HTTPClient.RequestHeaders.Add("SOAPAction: http://www.oasis-open.org/committees/security");
                    HTTPClient.RequestHeaders.Add("Cache-Control: no-cache, no-store");
                    HTTPClient.RequestHeaders.Add("Pragma: no-cache");
                    HTTPClient.RequestParameters.ContentType = "application/soap+xml; charset=utf-8";
                    if (FOnBeforeHTTPSClientUse != null)
                    {
                        // Raised after the fixed headers and content type are set and before the
                        // POST, so a handler can change or add to them.
                        FOnBeforeHTTPSClientUse(this, HTTPClient);
                    }

                    Code = HTTPClient.Post(ARSEP.Location, XMLOut);
                    ReleaseString(ref XMLOut);
                    // Same check as the logout call: statuses 200 to 399 pass, so for example
                    // 500/200 = 2 returns the empty result.
                    if (Code / 200 != 1)
                    {
                        return Result;
                    }

                    Binding = new TElSAMLSOAPBinding();
                    try
                    {
                        // The response binding raises the received-XML event, while the request
                        // binding above raised the prepared-XML event.
                        Binding.OnXMLReceived += FOnBindingXMLReceived;
                        if (FOnBeforeBindingUse != null)
                        {
                            FOnBeforeBindingUse(this, Binding, TSBSAMLBindingMode.sbmIncomingResponse);
                        }

                        ms.Position = 0L;
                        // Strips the SOAP envelope from the reply and leaves the ArtifactResponse
                        // XML as a string.
                        respStr = Binding.LoadResponse(StreamToStr(ms));
                    }
                    finally
                    {
                        object obj = Binding;
                        FreeAndNil(ref obj);
                        Binding = (TElSAMLBinding)obj;
                    }
                }
                finally
                {
                    object obj = ms;
                    FreeAndNil(ref obj);
                    ms = (MemoryStream)obj;
                }
            }
            finally
            {
                object obj = HTTPClient;
                FreeAndNil(ref obj);
                HTTPClient = (TElHTTPSClient)obj;
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "ResolveArtifact", "Resp: " + respStr);
            }

            xml = new TElXMLDOMDocument();
            try
            {
                ms = new MemoryStream();
                try
                {
                    buf = StrToUTF8(respStr);
                    ms.Write(buf, 0, (buf != null) ? buf.Length : 0);
                    ms.Position = 0L;
                    ReleaseArray(ref buf);
                    ReleaseString(ref respStr);
                    xml.LoadFromStream(ms);
                    ARsp = new TElSAMLArtifactResponseElement();
                    try
                    {
                        // The response's signature is handled against the current provider's
                        // signing certificate only when one is configured.
                        if (FCurrentSP.SigningCertificate != null)
                        {
                            ARsp.Handler = new TElSAMLSignatureHandler();
                            (ARsp.Handler as TElSAMLSignatureHandler).Certificate = FCurrentSP.SigningCertificate;
                            DoSignatureHandlerPrepared(ARsp.Handler as TElSAMLSignatureHandler, true);
                        }

                        ARsp.LoadFromXML(xml.DocumentElement);
                        // The resolved protocol message is held in the response's Optional
                        // element, and its outer XML is what the caller receives.
                        Result = ARsp.Optional.OuterXML;
                    }
                    finally
                    {
                        object obj = ARsp;
                        FreeAndNil(ref obj);
                        ARsp = (TElSAMLArtifactResponseElement)obj;
                    }
                }
                finally
                {
                    object obj = ms;
                    FreeAndNil(ref obj);
                    ms = (MemoryStream)obj;
                }
            }
            finally
            {
                object obj = xml;
                FreeAndNil(ref obj);
                xml = (TElXMLDOMDocument)obj;
            }

            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "ResolveArtifact", "Result: " + Result);
            }

            return Result;
        }

        /// <summary>
        /// Sets status 200 without writing a body; anything else in the response is left as it is.
        /// </summary>
        protected internal void SupplyResource()
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "SupplyResource", "Supply Resource");
            }

            SetResponseStatus(200);
        }

        /// <summary>
        /// Writes this provider's metadata into FResponse. It answers 200 with an XML content type
        /// when SaveMetadata succeeds and 404 when it does not.
        /// </summary>
        protected internal void SupplyMetadata()
        {
            if (Dumper() != null && Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "SupplyMetadata", "Supply Metadata");
            }

            if (SaveMetadata(FResponse))
            {
                FCurrentResponse.ContentType = "application/xml";
                SetResponseStatus(200);
            }
            else
            {
                SetResponseStatus(404);
            }
        }

        /// <summary>
        /// Replaces the stored confirmation certificate. Any previous copy is freed first, and the
        /// provider then keeps its own clone of Cert, so the caller keeps ownership of the object
        /// it passed. When Cert is not alive, the field is left null.
        /// </summary>
        protected internal void SetConfirmationCertificate(TElX509Certificate Cert)
        {
            if (FConfirmationCertificate != null)
            {
                object obj = FConfirmationCertificate;
                FreeAndNil(ref obj);
                FConfirmationCertificate = (TElX509Certificate)obj;
            }

            if (IsAlive(Cert))
            {
                FConfirmationCertificate = new TElX509Certificate();
                Cert.Clone(FConfirmationCertificate, true);
            }
            else
            {
                FConfirmationCertificate = null;
            }
        }

        /// <summary>
        /// Bounds-checked access to the registered providers. An index outside 0 to Count-1 returns
        /// null instead of throwing; with 3 entries, index 3 or -1 gives null.
        /// </summary>
        protected internal TElSAMLServiceProviderInfo GetServiceProvider(int Index)
        {
            TElSAMLServiceProviderInfo Result;
            if (Index >= 0 && Index < FSPList.Count)
            {
                Result = FSPList[Index] as TElSAMLServiceProviderInfo;
            }
            else
            {
                Result = null;
            }

            return Result;
        }

        protected internal int GetServiceProviderCount()
        {
            int Result = FSPList.Count;
            return Result;
        }

        /// <summary>
        /// Bounds-checked access to the IdP SSO links. Out-of-range indexes return null, just as
        /// GetServiceProvider does.
        /// </summary>
        protected internal TElSAMLIdPSSOLink GetIdPSSOLink(int Index)
        {
            TElSAMLIdPSSOLink Result;
            if (Index >= 0 && Index < FIdPSSOLinks.Count)
            {
                Result = FIdPSSOLinks[Index] as TElSAMLIdPSSOLink;
            }
            else
            {
                Result = null;
            }

            return Result;
        }

        protected internal int GetIdPSSOLinkCount()
        {
            int Result = FIdPSSOLinks.Count;
            return Result;
        }
    }
}
