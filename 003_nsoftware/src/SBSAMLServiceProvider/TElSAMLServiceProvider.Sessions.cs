// Written from the callers: the members of TElSAMLServiceProvider its own first-commit methods call and no
// file declares: session lookup/stage/state (FindSession, FindBySAMLSession, ChangeSessionStage, SaveSessionState),
// reading incoming messages (LoadRequest, LoadResponse: POST body, redirect URL or a raw HTTP request; InResponseTo,
// Destination and signature-policy checks), processing a Response's assertions (ProcessAssertions: status, validity
// period, audience, one-time use, required signatures, the session's NameID and session indexes, OnAssertionReceived),
// the resource side of the HTTP path (IsResourceProtected/IsResourceSpecial, ProcessCookies, GetRequestedResourceURL,
// SupplyResource, SupplyMetadata), the NameID format choice and the configuration from IdP/SP metadata.
using System;
using SBXMLCore;
using SBXMLSAMLCore;
using SBXMLSAMLProtocol;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLMetadata;

namespace SBSAMLServiceProvider
{
	public partial class TElSAMLServiceProvider
	{
		/// <summary>The session of that ID (from the manager, else from OnRetrieveSessionState); with CreateNew, a new
		/// session at the start stage when none is found.</summary>
		protected internal TElSAMLSession FindSession(string SessionID, bool CreateNew)
		{
			TElSAMLSession result = string.IsNullOrEmpty(SessionID) ? null : FSessionMgr.Find(SessionID);
			if (result == null && !string.IsNullOrEmpty(SessionID) && FOnRetrieveSessionState != null)
			{
				FOnRetrieveSessionState(this, SessionID, ref result);
				if (result != null)
					FSessionMgr.Add(result, true);
			}
			if (result == null && CreateNew)
			{
				TElSAMLSPSession session = new TElSAMLSPSession();
				session.Generate(FSessionTTL);
				session.URL = "";
				FSessionMgr.Add(session, true);
				FCurrentSession = session;
				if (FOnSessionCreate != null)
					FOnSessionCreate(this, session);
				ChangeSessionStage(TSBSAMLSPStage.spsStart);
				SaveSessionState(session);
				result = session;
			}
			return result;
		}

		protected internal TElSAMLSPSession FindBySAMLSession(string SAMLSessionID)
		{
			return FSessionMgr.FindFirst(S => S is TElSAMLSPSession && (S as TElSAMLSPSession).SAMLSession == SAMLSessionID) as TElSAMLSPSession;
		}

		protected internal void ChangeSessionStage(TSBSAMLSPStage Stage)
		{
			if (FCurrentSession == null)
				return;
			FCurrentSession.Stage = Stage;
			if (FOnChangeSessionStage != null)
				FOnChangeSessionStage(this, FCurrentSession, Stage);
		}

		protected internal void SaveSessionState(TElSAMLSession Session)
		{
			if (FOnSaveSessionState != null && Session != null)
				FOnSaveSessionState(this, Session);
		}

		// The message text to read: Request when given (a raw HTTP request is split into its URL and body), else the
		// current HTTP request (its body for POST, its URL otherwise). Url receives the request URL, if any.
		string IncomingText(byte[] Request, out string Url)
		{
			Url = "";
			if (Request != null && Request.Length > 0)
			{
				string text = SBStrUtils.__Global.UTF8ToStr(Request);
				if (text.StartsWith("GET ") || text.StartsWith("POST "))
				{
					int eol = text.IndexOf("\r\n");
					string[] line = (eol < 0 ? text : text.Substring(0, eol)).Split(' ');
					Url = line.Length > 1 ? line[1] : "";
					int body = text.IndexOf("\r\n\r\n");
					return body < 0 ? "" : text.Substring(body + 4);
				}
				return text;
			}
			if (FCurrentRequest == null)
				return "";
			Url = FCurrentRequest.URL;
			if (FCurrentRequest.Method == SBHTTPSCommon.TSBHTTPMethod.hmPost)
				return !string.IsNullOrEmpty(FCurrentRequestBody) ? FCurrentRequestBody : SBStrUtils.__Global.UTF8ToStr(FData.ToArray());
			return "";
		}

		// Decodes the message named Param ("SAMLRequest"/"SAMLResponse") from the POST body or the URL's query through
		// the matching binding; the relay state goes to FRelayState. Returns the XML, or "" when the message is absent.
		string DecodeMessage(string Text, string Url, string Param, bool IsRequest, ref int Code)
		{
			string query = Url.IndexOf('?') >= 0 ? Url.Substring(Url.IndexOf('?')) : "";
			// A URL given as the message (the redirect binding) carries the message in its query.
			if (query.IndexOf(Param + "=") < 0 && Text.IndexOf('?') >= 0 && Text.IndexOf(Param + "=") > Text.IndexOf('?'))
			{
				query = Text.Substring(Text.IndexOf('?'));
				Text = "";
			}
			if (Text.IndexOf("SAMLart=") >= 0 || query.IndexOf("SAMLart=") >= 0)
			{
				ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_BINDING_UNSUPPORTED, "Unsupported binding type: artifact", true, false);
				Code = 400;
				return "";
			}
			TElSAMLBinding binding;
			string xml;
			if (query.IndexOf(Param + "=") >= 0)
			{
				TElSAMLRedirectBinding redirect = new TElSAMLRedirectBinding();
				if (FOnBeforeBindingUse != null)
					FOnBeforeBindingUse(this, redirect, IsRequest ? TSBSAMLBindingMode.sbmIncomingRequest : TSBSAMLBindingMode.sbmIncomingResponse);
				xml = IsRequest ? redirect.LoadRequest("http://localhost/" + query) : redirect.LoadResponse("http://localhost/" + query);
				FRelayState = redirect.RelayState;
				binding = redirect;
			}
			else if (Text.IndexOf(Param + "=") >= 0)
			{
				TElSAMLPOSTBinding post = new TElSAMLPOSTBinding();
				post.Mode = TSBSAMLPOSTBindingMode.spmServer;
				if (FOnBeforeBindingUse != null)
					FOnBeforeBindingUse(this, post, IsRequest ? TSBSAMLBindingMode.sbmIncomingRequest : TSBSAMLBindingMode.sbmIncomingResponse);
				xml = IsRequest ? post.LoadRequest(Text) : post.LoadResponse(Text);
				FRelayState = post.RelayState;
				binding = post;
			}
			else
			{
				ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_INVALID_DATA, "No " + Param + " in the message", true, false);
				Code = 400;
				return "";
			}
			object b = binding;
			SBUtils.__Global.FreeAndNil(ref b);
			return xml;
		}

		static TElXMLDOMDocument ParseXML(string Xml)
		{
			TElXMLDOMDocument doc = new TElXMLDOMDocument();
			doc.LoadFromStream(new System.IO.MemoryStream(SBStrUtils.__Global.StrToUTF8(Xml)));
			return doc;
		}

		// A signature handler for incoming messages when the policy asks for checking and the XML carries a signature;
		// null otherwise. A required signature that is absent is reported (Missing).
		TElSAMLSignatureHandler IncomingSignatureHandler(string Xml, out bool Missing)
		{
			bool signed = Xml.IndexOf("http://www.w3.org/2000/09/xmldsig#") >= 0;
			Missing = !signed && FSignatureValidationPolicy == TSBSAMLSignatureValidationPolicy.svpRequire;
			if (!signed || FSignatureValidationPolicy == TSBSAMLSignatureValidationPolicy.svpIgnore)
				return null;
			TElSAMLSignatureHandler handler = new TElSAMLSignatureHandler();
			handler.Certificate = FIDPSigningCertificate;
			DoSignatureHandlerPrepared(handler, true);
			return handler;
		}

		/// <summary>Reads a request sent to one of Locations. Obj receives the request element (its Tag holds the
		/// document), Code an HTTP status on failure.</summary>
		protected internal TSBSAMLRequestProcessingResult LoadRequest(string[] Locations, byte[] Request, ref object Obj, ref int Code)
		{
			Obj = null;
			string url;
			string xml = DecodeMessage(IncomingText(Request, out url), url, "SAMLRequest", true, ref Code);
			if (xml.Length == 0)
				return TSBSAMLRequestProcessingResult.srprSAMLError;
			try
			{
				TElXMLDOMDocument doc = ParseXML(xml);
				TElSAMLRequestAbstractType req = TElSAMLRequestAbstractType.GetInstance(doc);
				if (req == null)
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_UNEXPECTED_REQUEST, "Unexpected request: " + doc.DocumentElement.LocalName, true, false);
					Code = 400;
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				bool missing;
				req.Handler = IncomingSignatureHandler(xml, out missing);
				req.LoadFromXML(doc.DocumentElement);
				req.Tag = doc;
				Obj = req;
				if (missing)
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_SIGNATURE_REQUIRED, "Signature required", true, false);
					Code = 403;
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				if (!string.IsNullOrEmpty(req.Destination) && Locations != null && Array.FindIndex(Locations, L => SBXMLSAMLCommon.__Global.EndpointURLsEqual(L, req.Destination)) < 0)
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_DESTINATION_UNKNOWN, "The request is addressed to an unknown destination: " + req.Destination, true, false);
					Code = 400;
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				bool accept = true;
				if (FOnRequestReceived != null)
					FOnRequestReceived(this, req, ref accept);
				if (!accept)
				{
					Code = 403;
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				return TSBSAMLRequestProcessingResult.srprSuccess;
			}
			catch (Exception E)
			{
				ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_REQUEST_ERROR, E.Message, true, false);
				Code = 400;
				return TSBSAMLRequestProcessingResult.srprSAMLError;
			}
		}

		/// <summary>Reads a response to the request RequestID sent to Location. Res receives the response (its Tag holds
		/// the document), Code an HTTP status on failure.</summary>
		protected internal TSBSAMLRequestProcessingResult LoadResponse(string RequestID, string Location, byte[] Request, ref TElSAMLStatusResponseType Res, ref int Code)
		{
			Res = null;
			string url;
			string xml = DecodeMessage(IncomingText(Request, out url), url, "SAMLResponse", false, ref Code);
			if (xml.Length == 0)
				return TSBSAMLRequestProcessingResult.srprSAMLError;
			try
			{
				TElXMLDOMDocument doc = ParseXML(xml);
				TElSAMLStatusResponseType resp = TElSAMLResponseElement.GetInstance(doc);
				if (resp == null)
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_UNEXPECTED_RESPONSE, "Unexpected response: " + doc.DocumentElement.LocalName, true, false);
					Code = 400;
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				bool missing;
				resp.Handler = IncomingSignatureHandler(xml, out missing);
				resp.LoadFromXML(doc.DocumentElement);
				resp.Tag = doc;
				if (missing)
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_SIGNATURE_REQUIRED, "Signature required", true, false);
					Code = 403;
					FreeResponse(resp);
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				if (!string.IsNullOrEmpty(RequestID) && resp.InResponseTo != RequestID)
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_UNEXPECTED_RESPONSE, "The response does not answer request " + RequestID, true, false);
					Code = 400;
					FreeResponse(resp);
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				if (!string.IsNullOrEmpty(resp.Destination) && !SBXMLSAMLCommon.__Global.EndpointURLsEqual(resp.Destination, Location) && !SBXMLSAMLCommon.__Global.EndpointURLsEqual(resp.Destination, SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, Location)))
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_DESTINATION_UNKNOWN, "The response is addressed to an unknown destination: " + resp.Destination, true, false);
					Code = 400;
					FreeResponse(resp);
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				bool accept = true;
				if (FOnResponseReceived != null)
					FOnResponseReceived(this, resp, ref accept);
				if (!accept)
				{
					Code = 403;
					FreeResponse(resp);
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				Res = resp;
				return TSBSAMLRequestProcessingResult.srprSuccess;
			}
			catch (Exception E)
			{
				ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_RESPONSE_ERROR, E.Message, true, false);
				Code = 400;
				return TSBSAMLRequestProcessingResult.srprSAMLError;
			}
		}

		static void FreeResponse(TElSAMLStatusResponseType Resp)
		{
			object tag = Resp.Tag;
			SBUtils.__Global.FreeAndNil(ref tag);
			object o = Resp;
			SBUtils.__Global.FreeAndNil(ref o);
		}

		/// <summary>Checks the response's status and each assertion (decrypting encrypted ones): validity period
		/// (allowing FMaxIssueInstantTimeDiff seconds of skew), audience (this SP's issuer), one-time use and required
		/// signatures; keeps the subject's NameID and the session indexes on the session and reports each assertion
		/// through OnAssertionReceived.</summary>
		protected internal TSBSAMLRequestProcessingResult ProcessAssertions(TElSAMLResponseElement Resp)
		{
			string status = Resp.Status != null && Resp.Status.StatusCode != null ? Resp.Status.StatusCode.Value : "";
			if (status != "urn:oasis:names:tc:SAML:2.0:status:Success")
			{
				ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_RESPONSE_ERROR, "The identity provider answered " + status, true, true);
				return TSBSAMLRequestProcessingResult.srprSAMLError;
			}
			if (Resp.AssertionCount == 0)
			{
				ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_RESPONSE_ERROR, "The response carries no assertion", true, false);
				return TSBSAMLRequestProcessingResult.srprSAMLError;
			}
			DateTime now = SBDateUtils.__Global.UTCNow();
			TimeSpan skew = TimeSpan.FromSeconds(FMaxIssueInstantTimeDiff);
			string audience = !string.IsNullOrEmpty(FIssuer) ? FIssuer : SBXMLSAMLCommon.__Global.ComposeEndpointURL(FURL, FMetadataURL);
			for (int i = 0; i < Resp.AssertionCount; i++)
			{
				TElSAMLAssertionElement assertion = Resp[i] as TElSAMLAssertionElement;
				if (assertion == null)
					continue;
				bool encrypted = assertion is TElSAMLEncryptedAssertionElement;
				if (encrypted)
				{
					TElSAMLEncryptedAssertionElement enc = assertion as TElSAMLEncryptedAssertionElement;
					if (FEncryptionCertificate == null)
					{
						ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_DECRYPTION_FAILED, "Failed to decrypt encrypted XML element", true, false);
						return TSBSAMLRequestProcessingResult.srprSAMLError;
					}
					TElSAMLEncryptionHandler handler = new TElSAMLEncryptionHandler();
					handler.Certificate = FEncryptionCertificate;
					enc.EncryptedElement.Handler = handler;
					enc.Decrypt();
				}
				bool signed = assertion.Signed || Resp.Signed;
				if (FWantAssertionsSigned && !signed)
				{
					ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_SIGNATURE_REQUIRED, "Signature required", true, false);
					return TSBSAMLRequestProcessingResult.srprSAMLError;
				}
				TElSAMLConditionsElement conditions = assertion.Conditions;
				if (conditions != null)
				{
					if (conditions.NotBefore != DateTime.MinValue && conditions.NotBefore != SBDateUtils.__Global.EmptyDateTime() && now + skew < conditions.NotBefore
						|| conditions.NotOnOrAfter != DateTime.MinValue && conditions.NotOnOrAfter != SBDateUtils.__Global.EmptyDateTime() && now - skew >= conditions.NotOnOrAfter)
					{
						ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_INVALID_DATA, "The assertion is outside its validity period", true, false);
						return TSBSAMLRequestProcessingResult.srprSAMLError;
					}
					for (int c = 0; c < conditions.ConditionCount; c++)
					{
						TElSAMLAudienceRestrictionElement restriction = conditions[c] as TElSAMLAudienceRestrictionElement;
						if (restriction == null)
							continue;
						bool found = false;
						for (int a = 0; a < restriction.AudienceCount; a++)
							found |= SBXMLSAMLCommon.__Global.EndpointURLsEqual(restriction[a].Value, audience);
						if (!found)
						{
							ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_INVALID_DATA, "The assertion is not meant for this service provider", true, false);
							return TSBSAMLRequestProcessingResult.srprSAMLError;
						}
					}
					if (conditions.OneTimeUse != null && FAssertionsOneTimeUseCache != null)
					{
						FAssertionsOneTimeUseCache.Lock();
						try
						{
							if (FAssertionsOneTimeUseCache.Find(assertion))
							{
								ReportError(SBXMLSAMLCommon.__Global.SB_SAML_ERROR_INVALID_DATA, "The one-time assertion was used before", true, false);
								return TSBSAMLRequestProcessingResult.srprSAMLError;
							}
							FAssertionsOneTimeUseCache.Add(assertion);
						}
						finally
						{
							FAssertionsOneTimeUseCache.Unlock();
						}
					}
				}
				if (FCurrentSession != null)
				{
					if (assertion.Subject != null && assertion.Subject.ID is TElSAMLNameIDElement)
					{
						TElSAMLNameIDElement nameId = new TElSAMLNameIDElement();
						nameId.Assign(assertion.Subject.ID);
						FCurrentSession.NameID = nameId;
					}
					for (int s = 0; s < assertion.StatementCount; s++)
						if (assertion.GetStatement(s) is TElSAMLAuthnStatementElement && !string.IsNullOrEmpty((assertion.GetStatement(s) as TElSAMLAuthnStatementElement).SessionIndex))
							FCurrentSession.SessionIndexes.Add((assertion.GetStatement(s) as TElSAMLAuthnStatementElement).SessionIndex);
				}
				int action = 0;
				if (FOnAssertionReceived != null)
					FOnAssertionReceived(this, encrypted, signed, assertion, FRelayState, ref action);
			}
			return TSBSAMLRequestProcessingResult.srprSuccess;
		}

		/// <summary>Sets the NameID format the AuthnRequest asks for: the chosen IdP format (else the preferred one);
		/// OnChooseNameIDPolicy may change the policy.</summary>
		protected internal void ChooseNameIDFormat(TElSAMLNameIDPolicyElement NameIDPolicy)
		{
			if (FIDPNameIDFormatIndex >= 0 && FIDPNameIDFormatIndex < FIDPNameIDFormats.Count)
				NameIDPolicy.Format = FIDPNameIDFormats[FIDPNameIDFormatIndex];
			else if (!string.IsNullOrEmpty(FIDPPreferredNameIDFormat))
				NameIDPolicy.Format = FIDPPreferredNameIDFormat;
			if (FOnChooseNameIDPolicy != null)
				FOnChooseNameIDPolicy(this, FCurrentSession, NameIDPolicy);
		}

		static bool PathEquals(string Endpoint, string SiteUrl, string Url)
		{
			return !string.IsNullOrEmpty(Endpoint) && (Endpoint == Url || SBXMLSAMLCommon.__Global.ComposeEndpointURL(SiteUrl, Endpoint) == Url
				|| SBXMLSAMLCommon.__Global.ExtractLocalPartFromURL(SBXMLSAMLCommon.__Global.ComposeEndpointURL(SiteUrl, Endpoint)) == Url);
		}

		/// <summary>The SP's own endpoints (ACS, SLS, ARS, metadata, logout page).</summary>
		protected internal bool IsResourceSpecial(string URL)
		{
			return PathEquals(FACS, FURL, URL) || PathEquals(FSLS, FURL, URL) || PathEquals(FARS, FURL, URL) || PathEquals(FMetadataURL, FURL, URL) || PathEquals(FLogoutPage, FURL, URL);
		}

		/// <summary>Listed in ProtectedResources: "*" protects everything, other entries protect the path and what is below it.</summary>
		protected internal bool IsResourceProtected(string URL)
		{
			for (int i = 0; i < FProtectedResources.Count; i++)
			{
				string p = FProtectedResources[i];
				if (p == "*" || URL == p || (p.EndsWith("/") ? URL.StartsWith(p) : URL.StartsWith(p + "/")))
					return true;
			}
			return false;
		}

		/// <summary>The session and SAML-session cookies of the current request, and the path it asked for.</summary>
		protected internal void ProcessCookies(out string SessionId, out string SAMLSessionId, out string RequestedPath)
		{
			SessionId = "";
			SAMLSessionId = "";
			RequestedPath = FCurrentRequest.URL;
			string header = FCurrentRequest.GetHeader("Cookie");
			for (int i = 0; i < FCurrentRequest.Cookies.Count; i++)
				header += ";" + FCurrentRequest.Cookies[i];
			foreach (string part in header.Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq <= 0)
					continue;
				string name = part.Substring(0, eq).Trim(), value = part.Substring(eq + 1).Trim();
				if (name == FSessionCookieName)
					SessionId = value;
				else if (name == FSAMLSessionCookieName)
					SAMLSessionId = value;
			}
		}

		/// <summary>The resource the user asked for before signing on: the relay state, else the session's URL, else the current path.</summary>
		protected internal string GetRequestedResourceURL()
		{
			if (!string.IsNullOrEmpty(FRelayState))
				return FRelayState;
			if (FCurrentSession != null && !string.IsNullOrEmpty(FCurrentSession.URL))
				return FCurrentSession.URL;
			return FRequestedPath ?? FCurrentRequest.URL;
		}

		/// <summary>The requested resource is served by SendResponse (OnResourceOpen/Read/Close).</summary>
		protected internal void SupplyResource()
		{
			FSupplyResource = true;
		}

		protected internal void SupplyMetadata()
		{
			FResponse.SetLength(0);
			SaveMetadata(FResponse);
			FCurrentResponse.ContentType = "application/samlmetadata+xml";
			SetResponseStatus(200);
		}

		static TElSAMLEndpoint Endpoint(TElSAMLEndpointType Element, int Index)
		{
			TElSAMLEndpoint result = new TElSAMLEndpoint();
			result.Binding = TElSAMLBinding.StrToBinding(Element.Binding);
			result.Location = Element.Location;
			result._Index = Element is TElSAMLIndexedEndpointType ? (Element as TElSAMLIndexedEndpointType)._Index : Index;
			result.IsDefault = Element is TElSAMLIndexedEndpointType && (Element as TElSAMLIndexedEndpointType).IsDefault;
			return result;
		}

		static void Certificates(TElSAMLRoleDescriptorElement Role, ref SBX509.TElX509Certificate Signing, ref SBX509.TElX509Certificate Encryption)
		{
			for (int i = 0; i < Role.KeyDescriptors.Count; i++)
			{
				TElSAMLKeyDescriptorElement key = Role.KeyDescriptors[i] as TElSAMLKeyDescriptorElement;
				if (key == null)
					continue;
				SBCustomCertStorage.TElMemoryCertStorage certs = new SBCustomCertStorage.TElMemoryCertStorage();
				key.KeyInfo.ExtractAllCertificates(certs);
				if (certs.Count == 0)
					continue;
				if (key.Use != TSBSAMLKeyUse.skuEncryption)
					Signing = certs[0];
				if (key.Use != TSBSAMLKeyUse.skuSigning)
					Encryption = certs[0];
			}
		}

		TElSAMLEntityDescriptorElement IdPEntity(TElSAMLMetadataRootElement Root)
		{
			if (Root is TElSAMLEntityDescriptorElement)
				return Root as TElSAMLEntityDescriptorElement;
			TElSAMLEntityDescriptorElement result = null;
			if (Root is TElSAMLEntitiesDescriptorElement)
			{
				TElSAMLEntitiesDescriptorElement group = Root as TElSAMLEntitiesDescriptorElement;
				if (FOnChooseMetadataIDPDescriptor != null)
					FindIDPDescriptor(this, group, ref result);
				else if (group.Entities.Count == 1 && group.Entities[0] is TElSAMLEntityDescriptorElement)
					result = group.Entities[0] as TElSAMLEntityDescriptorElement;
				else
					throw new EElSAMLSPError(SBXMLSAMLCommon.__Global.SMetadataMultipleDescriptorsAvailable);
			}
			return result;
		}

		/// <summary>Takes the IdP's entity ID, endpoints (SSO, SLO, artifact resolution, attribute query), NameID formats
		/// and certificates from FMetadata.</summary>
		protected internal void ConfigureFromIdPMetadata()
		{
			if (FMetadata == null || FMetadata.RootElement == null)
				return;
			TElSAMLEntityDescriptorElement entity = IdPEntity(FMetadata.RootElement);
			if (entity == null)
				throw new EElSAMLSPError(SBXMLSAMLCommon.__Global.SMetadataIncomplete);
			FIDPEntityID = entity.EntityID;
			bool found = false;
			for (int d = 0; d < entity.Descriptors.Count; d++)
			{
				TElSAMLIDPSSODescriptorElement idp = entity.Descriptors[d] as TElSAMLIDPSSODescriptorElement;
				if (idp != null && !found)
				{
					found = true;
					FIDPSingleSignOnServices.Clear();
					FIDPSingleLogoutServices.Clear();
					FIDPArtifactResolutionServices.Clear();
					for (int i = 0; i < idp.SingleSignOnServices.Count; i++)
						FIDPSingleSignOnServices.Add(Endpoint(idp.SingleSignOnServices[i] as TElSAMLEndpointType, i));
					for (int i = 0; i < idp.SingleLogoutServices.Count; i++)
						FIDPSingleLogoutServices.Add(Endpoint(idp.SingleLogoutServices[i] as TElSAMLEndpointType, i));
					for (int i = 0; i < idp.ArtifactResolutionServices.Count; i++)
						FIDPArtifactResolutionServices.Add(Endpoint(idp.ArtifactResolutionServices[i] as TElSAMLEndpointType, i));
					FIDPNameIDFormats.Clear();
					for (int i = 0; i < idp.NameIDFormats.Count; i++)
						FIDPNameIDFormats.Add(idp.NameIDFormats[i]);
					if (idp.UseWantAuthnRequestsSigned)
						FSignAuthnRequests = idp.WantAuthnRequestsSigned;
					SBX509.TElX509Certificate signing = null, encryption = null;
					Certificates(idp, ref signing, ref encryption);
					if (signing != null)
						SetIDPSigningCertificate(signing);
					if (encryption != null)
						SetIDPEncryptionCertificate(encryption);
				}
				TElSAMLAttributeAuthorityDescriptorElement aa = entity.Descriptors[d] as TElSAMLAttributeAuthorityDescriptorElement;
				if (aa != null)
				{
					FIDPAttributeQueryServices.Clear();
					for (int i = 0; i < aa.AttributeServices.Count; i++)
						FIDPAttributeQueryServices.Add(Endpoint(aa.AttributeServices[i] as TElSAMLEndpointType, i));
				}
			}
			if (!found)
				throw new EElSAMLSPError(SBXMLSAMLCommon.__Global.SMetadataIncomplete);
			if (FAutoIDPSourceID)
				CalculateIDPSourceID();
		}

		/// <summary>Takes this SP's own settings from its metadata: the entity ID (issuer), the assertion consumer and
		/// single logout services with their bindings, and the NameID format.</summary>
		protected internal void ConfigureFromSPMetadata(TElSAMLMetadata Metadata)
		{
			TElSAMLEntityDescriptorElement entity = Metadata == null ? null : Metadata.RootElement as TElSAMLEntityDescriptorElement;
			if (entity == null)
				throw new EElSAMLSPError(SBXMLSAMLCommon.__Global.SMetadataIncomplete);
			FIssuer = entity.EntityID;
			for (int d = 0; d < entity.Descriptors.Count; d++)
			{
				TElSAMLSPSSODescriptorElement sp = entity.Descriptors[d] as TElSAMLSPSSODescriptorElement;
				if (sp == null)
					continue;
				FACSBindings = 0;
				for (int i = 0; i < sp.AssertionConsumerServices.Count; i++)
				{
					TElSAMLEndpointType acs = sp.AssertionConsumerServices[i] as TElSAMLEndpointType;
					FACS = SBXMLSAMLCommon.__Global.ExtractLocalPartFromURL(acs.Location);
					FACSBindings |= TElSAMLBinding.StrToBinding(acs.Binding);
				}
				FSLSBindings = 0;
				for (int i = 0; i < sp.SingleLogoutServices.Count; i++)
				{
					TElSAMLEndpointType sls = sp.SingleLogoutServices[i] as TElSAMLEndpointType;
					FSLS = SBXMLSAMLCommon.__Global.ExtractLocalPartFromURL(sls.Location);
					FSLSBindings |= TElSAMLBinding.StrToBinding(sls.Binding);
				}
				if (sp.NameIDFormats.Count > 0)
					FIDPPreferredNameIDFormat = sp.NameIDFormats[0];
				break;
			}
		}
	}
}
