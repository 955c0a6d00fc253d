// Written from the callers: the TElSAMLIdentityProvider methods its first-commit parts call and no file holds.
// Request processing: ProcessSignOnRequest/ProcessLoginForm/ProcessSignOutRequest (first-commit) call ProcessAuthnRequest,
// ProcessChallenge, ProcessLogoutRequest, CreateResponse, FindSession and SetResponseStatus; the HTTP side (the constructor
// and ProcessGenericRequest hook the inner HTTP server) calls the Do* handlers, which route a request by its path to those
// Process* methods (single sign-on, single logout, metadata) and send the reply. Replies go over the partner's endpoint
// binding: HTTP POST (an auto-submitted form) or HTTP redirect; artifact replies raise "not supported". Signing the
// response/assertion runs through TElSAMLSignatureHandler (it stops at the XML signer's refusing licence check); encrypted
// assertions raise "not supported".
using System;
using System.IO;
using SBHTTPSServer;
using SBUtils;
using SBX509;
using SBXMLCore;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;

namespace SBSAMLIdentityProvider
{
	public partial class TElSAMLIdentityProvider
	{
		const string StatusSuccess = "urn:oasis:names:tc:SAML:2.0:status:Success";

		// The HTTP status the processing set last (the Process* methods free their response parameters before returning).
		int FReplyStatus = 200;

		/// <summary>The session with the ID (asked of OnRetrieveSessionState when the manager lacks it); with Create, a new
		/// one when none is found. The caller gives the reference back to the manager.</summary>
		protected internal TElSAMLSession FindSession(string SessionID, bool Create)
		{
			TElSAMLSession Result = null;
			if (!string.IsNullOrEmpty(SessionID))
			{
				Result = FSessionMgr.Find(SessionID);
				if (Result == null && FOnRetrieveSessionState != null)
				{
					FOnRetrieveSessionState(this, SessionID, ref Result);
					if (Result != null)
						FSessionMgr.Add(Result, true);
				}
			}
			if (Result == null && Create)
			{
				Result = new TElSAMLIDPSession();
				Result.Generate(FSessionTTL);
				FSessionMgr.Add(Result, true);
				if (FOnSessionCreate != null)
					FOnSessionCreate(this, Result);
			}
			return Result;
		}

		/// <summary>The session of the current partner that holds the NameID and, when given, the session index.</summary>
		protected internal TElSAMLSession FindSession(TElSAMLID NameID, string SessionIndex)
		{
			TElSAMLIDPSession S = FCurrentSession;
			if (S == null || NameID == null)
				return null;
			TElSAMLNameIDElement N = NameID as TElSAMLNameIDElement;
			if (N != null && !SBStrUtils.__Global.StringEquals(N.Value, S.NameID.Value))
				return null;
			if (!string.IsNullOrEmpty(SessionIndex) && S.FSessionIndexes.IndexOf(SessionIndex) < 0 && SessionIndex != S.SessionIndex)
				return null;
			FSessionMgr.Add(S, true);
			return S;
		}

		protected internal void SetResponseStatus(int StatusCode)
		{
			if (StatusCode >= 400 && FOnResponseStatusCode != null)
			{
				string ErrorMessage = "";
				bool Destroy = false;
				FOnResponseStatusCode(this, ref StatusCode, ref ErrorMessage, ref Destroy);
				if (Destroy && FCurrentSession != null)
					DestroySession();
			}
			if (FCurrentResponse != null)
				FCurrentResponse.StatusCode = StatusCode;
			FReplyStatus = StatusCode;
		}

		protected internal bool CompareURLs(string URLA, string URLB)
		{
			if (string.IsNullOrEmpty(URLA) || string.IsNullOrEmpty(URLB))
				return false;
			return SBXMLSAMLCommon.__Global.EndpointURLsEqual(URLA, URLB);
		}

		/// <summary>A Response with the status only, to the current request's reply endpoint.</summary>
		protected internal TSBSAMLRequestProcessingResult CreateResponse(string StatusCode, string SubStatusCode)
		{
			TElSAMLResponseElement Resp = NewResponse(StatusCode, SubStatusCode);
			try
			{
				SendMessage(Resp);
			}
			finally
			{
				Resp.Destroy();
			}
			return SBStrUtils.__Global.StringEquals(StatusCode, StatusSuccess) ? TSBSAMLRequestProcessingResult.srprSAMLMessage : TSBSAMLRequestProcessingResult.srprSAMLError;
		}

		TElSAMLResponseElement NewResponse(string StatusCode, string SubStatusCode)
		{
			TElSAMLResponseElement Resp = new TElSAMLResponseElement();
			FillStatusResponse(Resp, StatusCode, SubStatusCode);
			return Resp;
		}

		void FillStatusResponse(TElSAMLStatusResponseType Resp, string StatusCode, string SubStatusCode)
		{
			Resp.Version = "2.0";
			Resp.ID = SBXMLSAMLCore.__Global.GenerateID();
			Resp.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
			if (FCurrentSession != null)
			{
				if (FCurrentSession.Request != null)
					Resp.InResponseTo = FCurrentSession.Request.ID;
				Resp.Destination = FCurrentSession.ResponseLocation;
			}
			Resp.Issuer = new TElSAMLIssuerElement();
			Resp.Issuer.Value = GetServerURL();
			if (Resp.Status == null)
				Resp.Status = new TElSAMLStatusElement();
			if (Resp.Status.StatusCode == null)
				Resp.Status.StatusCode = new TElSAMLStatusCodeElement();
			Resp.Status.StatusCode.Value = StatusCode;
			Resp.Status.StatusCode.SubValue = SubStatusCode;
		}

		/// <summary>Serialises the message and writes it to FResponse for the session's reply binding: an auto-posting form
		/// (POST, 200) or the redirect URL (redirect, 302 with Location).</summary>
		protected internal void SendMessage(TElSAMLStatusResponseType Msg)
		{
			if (FOnResponsePrepared != null)
				FOnResponsePrepared(this, Msg);
			if (FSignResponse && FSigningCertificate != null)
			{
				Msg.Handler = new TElSAMLSignatureHandler();
				(Msg.Handler as TElSAMLSignatureHandler).Certificate = FSigningCertificate;
				DoSignatureHandlerPrepared(Msg.Handler as TElSAMLSignatureHandler, false);
				Msg.Signed = true;
			}
			short BindingType = FCurrentSession != null && FCurrentSession.Binding != 0 ? FCurrentSession.Binding : FPreferredSingleSignOnResponseBinding;
			TElXMLDOMDocument Doc = new TElXMLDOMDocument();
			TElSAMLBinding Binding = null;
			try
			{
				Doc.AppendChild(Msg.SaveToXML(Doc));
				string Text;
				if (BindingType == 16)
				{
					Binding = new TElSAMLPOSTBinding();
					(Binding as TElSAMLPOSTBinding).Mode = TSBSAMLPOSTBindingMode.spmServer;
					(Binding as TElSAMLPOSTBinding).URL = FCurrentSession.ResponseLocation;
					(Binding as TElSAMLPOSTBinding).RelayState = FCurrentSession.RelayState;
				}
				else if (BindingType == 8)
				{
					Binding = new TElSAMLRedirectBinding();
					(Binding as TElSAMLRedirectBinding).URL = FCurrentSession.ResponseLocation;
					(Binding as TElSAMLRedirectBinding).RelayState = FCurrentSession.RelayState;
				}
				else
					throw new EElSAMLIDPError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_BINDING_UNSUPPORTED, "Binding not supported: " + TElSAMLBinding.BindingToStr(BindingType));
				Binding.OnXMLPrepared += FOnBindingXMLPrepared;
				if (FOnBeforeBindingUse != null)
					FOnBeforeBindingUse(this, Binding, TSBSAMLBindingMode.sbmOutgoingResponse);
				Text = Binding.SaveResponse(Doc);
				bool Success = true;
				if (FOnSAMLMessagePrepared != null)
					FOnSAMLMessagePrepared(this, FCurrentSession != null ? FCurrentSession.Request : null, Msg, ref Text, ref Success);
				FResponse.SetLength(0);
				byte[] B = SBStrUtils.__Global.StrToUTF8(Text);
				FResponse.Write(B, 0, B.Length);
				if (BindingType == 8)
				{
					FCurrentResponse.SetHeader("Location", Text);
					SetResponseStatus(302);
				}
				else
				{
					FCurrentResponse.ContentType = "text/html";
					SetResponseStatus(200);
				}
			}
			finally
			{
				if (Binding != null)
					Binding.Destroy();
				Doc.Destroy();
			}
		}

		/// <summary>An AuthnRequest the checks accepted: answered at once for a signed-in user (unless re-authentication is
		/// forced), refused for a passive request without one, else answered with the login form.</summary>
		protected internal TSBSAMLRequestProcessingResult ProcessAuthnRequest(object Link, TElSAMLAuthnRequestElement Request)
		{
			ChangeSessionStage(TSBSAMLIDPStage.idpsAuthnRequestRecv);
			FCurrentSession.AuthnRequestID = Request.ID;
			bool ForceAuthn = Request.ForceAuthn;
			bool IsPassive = Request.IsPassive;
			bool LoggedIn = FCurrentSession.LoggedIn;
			int Action = 0;
			if (FOnAuthnRequestReceived != null)
				FOnAuthnRequestReceived(this, Request, ref ForceAuthn, ref IsPassive, ref LoggedIn, ref Action);
			string Format = Request.NameIDPolicy != null && !string.IsNullOrEmpty(Request.NameIDPolicy.Format) ? Request.NameIDPolicy.Format : FDefaultNameIDPolicyFormat;
			if (FOnChooseNameIDPolicyFormat != null)
				FOnChooseNameIDPolicyFormat(this, FCurrentSession, ref Format);
			FCurrentSession.NameIDPolicyFormat = Format;
			if (Request.NameIDPolicy != null)
				FCurrentSession.NameIDPolicyIdentifier = Request.NameIDPolicy.SPNameQualifier;
			string ClassRef = "";
			if (Request.RequestedAuthnContext != null)
				for (int i = 0; i < Request.RequestedAuthnContext.List.Count && ClassRef.Length == 0; i++)
					if (FSupportedAuthnContextClasses.IndexOf(Request.RequestedAuthnContext.List[i]) >= 0)
						ClassRef = Request.RequestedAuthnContext.List[i];
			if (ClassRef.Length == 0)
				ClassRef = IsPassive ? FDefaultPassiveAuthnContextClassRef : "urn:oasis:names:tc:SAML:2.0:ac:classes:PasswordProtectedTransport";
			if (FOnChooseAuthnContext != null)
				FOnChooseAuthnContext(this, Request, FSupportedAuthnContextClasses, ref ClassRef);
			FCurrentSession.AuthnContextClassRef = ClassRef;
			if (LoggedIn && !ForceAuthn)
				return CreateAssertionResponse();
			if (IsPassive)
				return CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:NoPassive");
			FCurrentSession.LoginAttempts = 0;
			return SendLoginForm();
		}

		protected internal TSBSAMLRequestProcessingResult SendLoginForm()
		{
			string Form = FAuthFormTemplate.Replace("%URL%", SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FSSO));
			bool Redirect = false;
			if (FOnLoginFormPrepared != null)
				FOnLoginFormPrepared(this, ref Form, ref Redirect);
			FResponse.SetLength(0);
			if (Redirect)
			{
				FCurrentResponse.SetHeader("Location", Form);
				SetResponseStatus(302);
			}
			else
			{
				byte[] B = SBStrUtils.__Global.StrToUTF8(Form);
				FResponse.Write(B, 0, B.Length);
				FCurrentResponse.ContentType = "text/html";
				SetResponseStatus(200);
			}
			ChangeSessionStage(TSBSAMLIDPStage.idpsChallengePrepared);
			return TSBSAMLRequestProcessingResult.srprLoginForm;
		}

		/// <summary>The posted login form (FData: "login" and "password", URL-encoded): accepted credentials sign the user in
		/// and answer the pending AuthnRequest; rejected ones show the form again until the attempt limit, then AuthnFailed.</summary>
		protected internal TSBSAMLRequestProcessingResult ProcessChallenge(bool CustomAuthFlow)
		{
			string Form = SBStrUtils.__Global.UTF8ToStr(SBXMLSAMLCore.__Global.StreamToArray(FData));
			int Action = 0;
			if (FOnLoginFormReceived != null)
				FOnLoginFormReceived(this, ref Form, ref Action);
			ChangeSessionStage(TSBSAMLIDPStage.idpsCredentialsRecv);
			string Login = FormValue(Form, "login");
			string Password = FormValue(Form, "password");
			bool Accept = FAuthSource != null && FAuthSource.ValidateCredential(Login, Password);
			string CustomLogin = Login;
			if (FOnVerifyCredentials != null)
				FOnVerifyCredentials(this, Login, Password, Form, ref Accept, ref CustomLogin);
			string ClassRef = FCurrentSession.AuthnContextClassRef;
			if (!Accept)
			{
				FCurrentSession.LoginAttempts++;
				ChangeSessionStage(TSBSAMLIDPStage.idpsCredentialsRejected);
				bool CanRetry = FCurrentSession.LoginAttempts < FLoginAttemptsLimit;
				bool TryAgain = CanRetry;
				if (FOnAuthnContextAttemptFailed != null)
					FOnAuthnContextAttemptFailed(this, ClassRef, CanRetry, ref TryAgain);
				if (TryAgain && CanRetry)
					return SendLoginForm();
				ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_AUTH_ERROR, "Authentication failed", true, false);
				return CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:AuthnFailed");
			}
			string Format = FCurrentSession.NameIDPolicyFormat;
			string NameID = FAuthSource != null ? FAuthSource.GetIdentifier(CustomLogin, Format) : "";
			if (string.IsNullOrEmpty(NameID))
				NameID = CustomLogin;
			if (FOnAuthnContextAttemptSucceeded != null)
				FOnAuthnContextAttemptSucceeded(this, ClassRef, CustomLogin, ref NameID, ref Format);
			FCurrentSession.NameID.Value = NameID;
			FCurrentSession.NameID.Format = Format;
			FCurrentSession.Login = CustomLogin;
			FCurrentSession.LoggedIn = true;
			FCurrentSession.AuthnInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
			return CreateAssertionResponse();
		}

		static string FormValue(string Form, string Name)
		{
			foreach (string Pair in (Form ?? "").Split('&'))
			{
				int P = Pair.IndexOf('=');
				if (P > 0 && Uri.UnescapeDataString(Pair.Substring(0, P).Replace('+', ' ')) == Name)
					return Uri.UnescapeDataString(Pair.Substring(P + 1).Replace('+', ' '));
			}
			return "";
		}

		/// <summary>A Success response with an assertion on the session's user for the current partner: the subject (NameID,
		/// bearer confirmation to the reply endpoint), the validity conditions with the partner as audience, and the
		/// authentication statement.</summary>
		protected internal TSBSAMLRequestProcessingResult CreateAssertionResponse()
		{
			if (FEncryptAssertions)
				throw new EElSAMLIDPError(749577, "Encrypted assertions are not supported");
			DateTime Now = SBXMLSAMLCore.__Global.CurrentDateTime();
			TElSAMLResponseElement Resp = NewResponse(StatusSuccess, "");
			try
			{
				TElSAMLAssertionElement A = new TElSAMLAssertionElement();
				A.Version = "2.0";
				A.ID = SBXMLSAMLCore.__Global.GenerateID();
				A.IssueInstant = Now;
				A.Issuer = new TElSAMLIssuerElement();
				A.Issuer.Value = GetServerURL();
				TElSAMLNameIDElement N = new TElSAMLNameIDElement();
				N.Value = FCurrentSession.NameID.Value;
				N.Format = FCurrentSession.NameID.Format;
				N.SPNameQualifier = string.IsNullOrEmpty(FCurrentSession.NameIDPolicyIdentifier) && FCurrentSP != null ? FCurrentSP.SPNameQualifier : FCurrentSession.NameIDPolicyIdentifier;
				A.Subject = new TElSAMLSubjectElement();
				A.Subject.ID = N;
				TElSAMLSubjectConfirmationElement C = A.Subject[A.Subject.AddSubjectConfirmation()];
				C._Method = FSubjectConfirmationMethod;
				C.SubjectConfirmationData = new TElSAMLSubjectConfirmationDataElement();
				C.SubjectConfirmationData.Recipient = FCurrentSession.ResponseLocation;
				C.SubjectConfirmationData.InResponseTo = FCurrentSession.AuthnRequestID;
				C.SubjectConfirmationData.NotOnOrAfter = Now.AddMilliseconds(FAssertionsTTL);
				A.Conditions = new TElSAMLConditionsElement();
				A.Conditions.NotBefore = Now.AddMilliseconds(FNotBeforeTimeout);
				A.Conditions.NotOnOrAfter = Now.AddMilliseconds(FAssertionsTTL);
				if (FCurrentSP != null && !string.IsNullOrEmpty(FCurrentSP.EntityID))
				{
					TElSAMLAudienceRestrictionElement AR = new TElSAMLAudienceRestrictionElement();
					AR[AR.AddAudience()].Value = FCurrentSP.EntityID;
					A.Conditions.AddCondition(AR);
				}
				if (FAssertionsOneTimeUse)
					A.Conditions.AddCondition(new TElSAMLOneTimeUseElement());
				TElSAMLAuthnStatementElement St = new TElSAMLAuthnStatementElement();
				St.AuthnInstant = FCurrentSession.AuthnInstant == DateTime.MinValue ? Now : FCurrentSession.AuthnInstant;
				St.SessionIndex = FCurrentSession.SessionIndex;
				St.AuthnContext.AuthnContextClassRef = FCurrentSession.AuthnContextClassRef;
				A.AddStatement(St);
				if (FSignAssertions && FSigningCertificate != null)
				{
					A.Handler = new TElSAMLSignatureHandler();
					(A.Handler as TElSAMLSignatureHandler).Certificate = FSigningCertificate;
					DoSignatureHandlerPrepared(A.Handler as TElSAMLSignatureHandler, false);
					A.Signed = true;
				}
				if (FOnAssertionPrepared != null)
					FOnAssertionPrepared(this, A);
				Resp.AddAssertion(A);
				ChangeSessionStage(TSBSAMLIDPStage.idpsResponsePrepared);
				SendMessage(Resp);
				ChangeSessionStage(TSBSAMLIDPStage.idpsLoggedIn);
			}
			finally
			{
				Resp.Destroy();
			}
			return TSBSAMLRequestProcessingResult.srprSAMLMessage;
		}

		/// <summary>A LogoutRequest the checks accepted: the handler may refuse it (Action other than 0); the reply is a
		/// LogoutResponse with Success (or RequestDenied).</summary>
		protected internal TSBSAMLRequestProcessingResult ProcessLogoutRequest(object Link, TElSAMLLogoutRequestElement Request)
		{
			ChangeSessionStage(TSBSAMLIDPStage.idpsLogoutRequestRecv);
			TElSAMLNameIDElement N = Request.NameID as TElSAMLNameIDElement;
			string NameID = N != null ? N.Value : "";
			string Format = N != null ? N.Format : "";
			int Action = 0;
			if (FOnLogoutRequestReceived != null)
				FOnLogoutRequestReceived(this, Request, NameID, Format, ref Action);
			string Status = Action == 0 ? StatusSuccess : "urn:oasis:names:tc:SAML:2.0:status:Responder";
			TElSAMLLogoutResponseElement Resp = new TElSAMLLogoutResponseElement();
			try
			{
				FillStatusResponse(Resp, Status, Action == 0 ? "" : "urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
				if (FOnLogoutResponsePrepared != null)
					FOnLogoutResponsePrepared(this, Resp);
				SendMessage(Resp);
				ChangeSessionStage(TSBSAMLIDPStage.idpsLogoutResponsePrepared);
			}
			finally
			{
				Resp.Destroy();
			}
			if (Action != 0)
				return TSBSAMLRequestProcessingResult.srprSAMLError;
			if (FOnLogoutCompleted != null)
				FOnLogoutCompleted(this, NameID, false);
			return TSBSAMLRequestProcessingResult.srprSAMLMessage;
		}

		/// <summary>A LogoutRequest for the current session's user at the partner's logout endpoint.</summary>
		protected internal TElSAMLLogoutRequestElement CreateLogoutRequest(string SessionIndex, string Location)
		{
			TElSAMLLogoutRequestElement Result = new TElSAMLLogoutRequestElement();
			Result.Version = "2.0";
			Result.ID = SBXMLSAMLCore.__Global.GenerateID();
			Result.IssueInstant = SBXMLSAMLCore.__Global.CurrentDateTime();
			Result.Destination = Location;
			Result.Issuer = new TElSAMLIssuerElement();
			Result.Issuer.Value = GetServerURL();
			TElSAMLNameIDElement N = new TElSAMLNameIDElement();
			if (FCurrentSession != null)
			{
				N.Value = FCurrentSession.NameID.Value;
				N.Format = FCurrentSession.NameID.Format;
			}
			Result.NameID = N;
			if (!string.IsNullOrEmpty(SessionIndex))
				Result.SessionIndexes.Add(SessionIndex);
			return Result;
		}

		// The inner HTTP server's events.

		protected internal void DoRequestHeadersReceived(object Sender, TElHTTPServerRequestParams RequestInfo, ref bool Accept)
		{
			FCurrentRequest = RequestInfo;
		}

		/// <summary>The connection's plain bytes go to the HTTP parser of the server that gave them.</summary>
		protected internal void DoData(object Sender, byte[] Buffer)
		{
			(Sender as TElHTTPSServer).IntDoData(Sender, Buffer);
		}

		/// <summary>A complete request: routed by its path (single sign-on: a SAML request or the posted login form; single
		/// logout; metadata); the reply carries the session cookie.</summary>
		protected internal void DoRequestBodyReceived(object Sender, TElHTTPServerRequestParams RequestInfo)
		{
			TElHTTPSServer Server = Sender as TElHTTPSServer;
			FCurrentRequest = RequestInfo;
			byte[] Body = Server.Body.ToArray();
			FCurrentRequestBody = SBStrUtils.__Global.UTF8ToStr(Body);
			string Path = RequestInfo.URL;
			int Q = Path.IndexOf('?');
			if (Q >= 0)
				Path = Path.Substring(0, Q);
			string SessionID = CookieValue(RequestInfo, FSessionCookieName);
			byte[] Reply = null;
			bool Redirect = false;
			int Status = 200;
			string ContentType = "text/html";
			TSBSAMLRequestProcessingResult Res;
			FResponse.SetLength(0);
			FReplyStatus = 200;
			if (IsEndpoint(Path, FSSO))
			{
				TElSAMLIDPSession S = string.IsNullOrEmpty(SessionID) ? null : FSessionMgr.Find(SessionID) as TElSAMLIDPSession;
				bool LoginForm = S != null && (S.Stage == TSBSAMLIDPStage.idpsChallengePrepared || S.Stage == TSBSAMLIDPStage.idpsCredentialsRejected) && FCurrentRequestBody.IndexOf("SAMLRequest=") < 0 && RequestInfo.URL.IndexOf("SAMLRequest=") < 0;
				if (S != null)
					FSessionMgr.ReleaseSession(S);
				if (LoginForm)
					Res = ProcessLoginForm(0, ref SessionID, Body, ref Reply, ref Redirect);
				else
					Res = ProcessSignOnRequest(0, ref SessionID, Body, ref Reply, ref Redirect);
			}
			else if (IsEndpoint(Path, FSLS))
				Res = ProcessSignOutRequest(0, ref SessionID, Body, ref Reply, ref Redirect);
			else if (IsEndpoint(Path, FMetadataURL))
			{
				FCurrentResponse = new TElHTTPServerResponseParams();
				SupplyMetadata();
				Status = FCurrentResponse.StatusCode;
				ContentType = FCurrentResponse.ContentType;
				FCurrentResponse = null;
				FResponse.Position = 0;
				Reply = SBXMLSAMLCore.__Global.StreamToArray(FResponse);
				Res = TSBSAMLRequestProcessingResult.srprSuccess;
			}
			else
			{
				Res = TSBSAMLRequestProcessingResult.srprTransportError;
				Status = 404;
			}
			if (Res == TSBSAMLRequestProcessingResult.srprTransportError && Status == 200)
				Status = FReplyStatus >= 400 ? FReplyStatus : 400;
			SBStringList.TElStringList Headers = new SBStringList.TElStringList();
			if (!string.IsNullOrEmpty(SessionID))
				Headers.Add("Set-Cookie: " + FSessionCookieName + "=" + SessionID + "; Path=/");
			MemoryStream Out = new MemoryStream();
			if (Redirect)
			{
				Status = 302;
				Headers.Add("Location: " + SBStrUtils.__Global.UTF8ToStr(Reply));
			}
			else if (Reply != null)
			{
				Out.Write(Reply, 0, Reply.Length);
				Out.Position = 0;
				if (Reply.Length > 0)
					Headers.Add("Content-Type: " + ContentType);
			}
			Server.SendResponse(Status, Headers, Out, RequestInfo.Method == SBHTTPSCommon.TSBHTTPMethod.hmHead, RequestInfo.KeepAlive);
		}

		/// <summary>The request path names the endpoint (given as a path or as an absolute URL).</summary>
		static bool IsEndpoint(string Path, string Endpoint)
		{
			return !string.IsNullOrEmpty(Endpoint) && SBStrUtils.__Global.StringEquals(Path, SBXMLSAMLCommon.__Global.ExtractLocalPartFromURL(Endpoint));
		}

		static string CookieValue(TElHTTPServerRequestParams R, string Name)
		{
			for (int i = 0; i < R.Cookies.Count; i++)
				foreach (string Part in R.Cookies[i].Split(';'))
				{
					int P = Part.IndexOf('=');
					if (P > 0 && Part.Substring(0, P).Trim() == Name)
						return Part.Substring(P + 1).Trim();
				}
			return "";
		}

		protected internal void DoSend(object Sender, byte[] Buffer)
		{
			if (FOnSend != null)
				FOnSend(this, Buffer);
		}

		protected internal void DoReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = 0;
			if (FOnReceive != null)
				FOnReceive(this, ref Buffer, MaxSize, out Written);
		}

		protected internal void DoOpenConnection(object Sender)
		{
			if (FOnOpenConnection != null)
				FOnOpenConnection(this);
		}

		protected internal void DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			if (FOnSSLError != null)
				FOnSSLError(this, ErrorCode, Fatal, Remote);
		}

		protected internal void DoCloseConnection(object Sender, TSBCloseReason CloseReason)
		{
			if (FOnCloseConnection != null)
				FOnCloseConnection(this, CloseReason);
		}

		protected internal void DoClientCertificateValidate(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
		}

		/// <summary>The HTTP client's server-certificate check (artifact resolution, SOAP logout).</summary>
		protected internal void DoCertificateValidate(object Sender, TElX509Certificate X509Certificate, ref TSBCertificateValidity Validity, ref int Reason)
		{
			if (FOnCertificateValidate != null)
				FOnCertificateValidate(this, X509Certificate, ref Validity, ref Reason);
		}

		// ProcessGenericRequest's local server: input from FInBuffer, output to FOutBuffer, an error code stops the loop.

		protected internal void DoLocalSend(object Sender, byte[] Buffer)
		{
			FOutBuffer = SBBufferUtils.__Global.SBConcatArrays(FOutBuffer, Buffer);
			FOutOffset = FOutBuffer.Length;
		}

		protected internal void DoLocalReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
		{
			Written = Math.Min(MaxSize, (FInBuffer == null ? 0 : FInBuffer.Length) - FInOffset);
			Buffer = new byte[Math.Max(Written, 0)];
			if (Written > 0)
				Array.Copy(FInBuffer, FInOffset, Buffer, 0, Written);
			FInOffset += Math.Max(Written, 0);
		}

		protected internal void DoLocalSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
		{
			FlocalErrorCode = ErrorCode;
		}
	}
}
