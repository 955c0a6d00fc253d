/*
 * Handles each incoming HTTP request for a SAML service provider. It serves plain resources,
 * metadata, artifact resolution and single-logout traffic, and passes assertion responses at the
 * assertion consumer URL to ProcessResponse. ProcessRequest first lets the resource-requested
 * event classify and possibly cancel the request. It then chooses a branch from the current
 * session's stage and the request URL, compared against the configured ACS, ARS, SLS and
 * logout-page endpoints. Parsed requests and responses, and any signature handlers attached to
 * them, are freed in finally blocks. After a successful authentication response, ProcessResponse
 * moves the session to the resource-supplied stage and serves the resource.
 */
using System;
using System.Collections.Generic;

namespace SBSAMLServiceProvider {
	using SBTypes;
	using SBXMLSAMLCommon;
	using SBXMLSAMLProtocol;
	using SBXMLSAMLCore;
	using SBXMLSAMLMetadata;
	using SBXMLSAMLBind;
	using static SBXMLSAMLCommon.__Global;
	using SBUtils = SBUtils.__Global;
	using SBStrUtils = SBStrUtils.__Global;
	using SBBufferUtils = SBBufferUtils.__Global;

	public partial class TElSAMLServiceProvider : TElSAMLBaseProvider
	{
		protected internal void ProcessRequest()
		{
			// Each dumper call is guarded by this null and level check, so the debug string is
			// only built when a dumper is active at a level other than none.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP",
					"SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest",
					"FCurrentRequest URL: " + FCurrentRequest.URL);

			TElSAMLLogoutRequestElement LogoutRq;
			TElSAMLStatusResponseType Status = null;
			TElSAMLLogoutResponseElement LogoutRs;
			TElSAMLArtifactResolveElement ArtifactResolve;
			TElSAMLSignatureHandler SigH;
			TElSAMLEndpoint Endpoint;
			string s;
			string[] Locations = null;
			int i = 0;
			var b = false;
			var Allow = false;

			SigH = null;

			// Handling a resource request first
			// Now determine whether the resource requested is special
			var Special = IsResourceSpecial(FCurrentRequest.URL);

			// The action defaults to 1, and the event handler may change it along with the
			// protected, special and allow flags. Only the value 3 is acted on here; any other
			// value continues processing. FAllowWriting is set only when the request is not
			// cancelled.
			var act = 1;
			FOnResourceRequested?.Invoke(this, FCurrentRequest.URL, FCurrentRequest.Method, ref FProtected, ref Special,
				ref Allow, ref act);

			if (act == 3 /*cancel*/)
			{
				ReportError(0xB700E, "Request to " + FCurrentRequest.URL + " cancelled by the user", true, false);
				SetResponseStatus(400 /*SC_BAD_REQUEST*/);
				return;
			}
			else
				FAllowWriting = Allow;

			// Unprotected, non-special URLs are served straight away without any SAML handling.
			// Because of this order, the metadata URL is only answered when it is classified as
			// protected or special.
			if (!FProtected && !Special)
			{
				SupplyResource();
				return;
			}

			if (FMetadataURL == FCurrentRequest.URL)
			{
				SupplyMetadata();
				return;
			}

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP",
					"SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest",
					"FProtected: " + SBUtils.SBBoolToStr(FProtected));

				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP",
					"SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest",
					"FCurrentSession Stage: " + Convert.ToInt32(FCurrentSession.Stage));
			}

			// handling SAML-specific stuff after resource processing is complete.
			if (FCurrentSession.Stage == TSBSAMLSPStage.spsStart)
			{
				// Each endpoint is matched both against the raw request URL and against that URL
				// combined with the base URL, so relative and absolute configured endpoints both
				// match.
				if (FACS == FCurrentRequest.URL || FACS == ComposeEndpointURL(FURL, FCurrentRequest.URL))
					ProcessResponse();
				else if (FARS == FCurrentRequest.URL || FARS == ComposeEndpointURL(FURL, FCurrentRequest.URL))
				{
					// Adding ARS support.
					if (FArtifactStorage == null)
					{
						ReportError(0xB7010, "Configuration incomplete: artifact storage component is not assigned", true, false);
						SetResponseStatus(500 /*SC_INTERNAL_SERVER_ERROR*/);
						FCurrentResponse.ContentType = "text/plain";
						return;
					}

					// A single accepted location, the absolute ARS URL, is passed to LoadRequest.
					SBUtils.SetLength(ref Locations, 1);
					Locations[0] = ComposeEndpointURL(FURL, FARS);

					object obj = null;
					TElSAMLRequestAbstractType artifactResolve = null;

					// Load the possible artifact resolve requests.
					LoadRequest(Locations, SBUtils.EmptyArray(), ref obj, ref i);
					// Any loaded object that is not a request type is freed, which leaves
					// artifactResolve null. A positive i from LoadRequest is then used as the HTTP
					// status, and anything else gives 400.
					if (obj is TElSAMLRequestAbstractType typeAbstractType)
						artifactResolve = typeAbstractType;
					else
						if (obj != null)
						SBUtils.FreeAndNil(ref obj);

					if (artifactResolve == null)
					{
						ReportError(0xB7006, "Unexpected request", true, false);
						if (i > 0)
							SetResponseStatus(i);
						else
							SetResponseStatus(400);
						return;
					}

					// The finally block frees the signature handler attached to the loaded request
					// on every path, including the early returns inside.
					try
					{
						if (artifactResolve is TElSAMLArtifactResolveElement resolve)
						{
							// interpret the request as an attempt to resolve the artifact.
							ChangeSessionStage(TSBSAMLSPStage.spsArtifactResolveRecv);

							ArtifactResolve = resolve;

							// Build the artifact request and load it to itself, use its internal artifact structure
							// for proper party verification.
							TElSAMLArtifact artifact = new TElSAMLArtifact();

							try
							{
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
										"SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest",
										"ArtifactResolve Artifact: " + ArtifactResolve.Artifact);

								// The artifact text is converted to UTF-8 bytes and parsed, and
								// the temporary buffer is released straight after parsing.
								var tmp = SBStrUtils.StrToUTF8(ArtifactResolve.Artifact);
								artifact.LoadFromBuffer(tmp);
								SBUtils.ReleaseArray(ref tmp);

								// An artifact whose SourceID differs from this provider's SourceID
								// gets a Requester/UnknownPrincipal status response instead of a
								// lookup. The finally block below still frees the artifact object.
								if (!SBBufferUtils.CompareContent(artifact.SourceID, SourceID))
								{
									ReportError(0xB7015, "Unknown principal", true, false);
									// Send ErrorResponse with UnknownPrincipal reason.
									CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Requester", "urn:oasis:names:tc:SAML:2.0:status:UnknownPrincipal");
									return;
								}

								// The stored artifact is fetched by the parsed message handle and
								// kept in FArtifact before the Success response is created.
								FArtifact = FArtifactStorage.Get(artifact.MessageHandle);
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
										"SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest",
										"FArtifact: " + FArtifact);
							}
							finally
							{
								// FreeAndNil takes an object by reference, so the typed variable
								// is copied into an object, freed, and then read back.
								object tmp = artifact;
								SBUtils.FreeAndNil(ref tmp);
								artifact = (TElSAMLArtifact)tmp;
							}

							// Send back the response.
							CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Success");
							ChangeSessionStage(TSBSAMLSPStage.spsArtifactResponsePrepared);
							// The session is saved only after its stage has moved to
							// artifact-response-prepared.
							SaveSessionState(FCurrentSession);
						}
						else
						{
							ReportError(0xB7006, "The request is not an artifact resolution request", true, false);
							SetResponseStatus(400 /*SC_BAD_REQUEST*/);
							return;
						}
					}
					finally
					{
						SigH = artifactResolve.Handler as TElSAMLSignatureHandler;
						if (SigH != null)
						{
							object tmp = SigH;
							SBUtils.FreeAndNil(ref tmp);
							SigH = (TElSAMLSignatureHandler)tmp;
						}
					}
				}
				else if (FSLS == FCurrentRequest.URL || FSLS == ComposeEndpointURL(FURL, FCurrentRequest.URL))
				{
					SBUtils.SetLength(ref Locations, 1);
					Locations[0] = ComposeEndpointURL(FURL, FSLS);

					object obj = null;
					TElSAMLRequestAbstractType logoutRequest = null;

					// Load the possible logout requests.
					LoadRequest(Locations, SBUtils.EmptyArray(), ref obj, ref i);
					if (obj is TElSAMLRequestAbstractType typeAbstractType)
						logoutRequest = typeAbstractType;
					else
						if (obj != null)
						SBUtils.FreeAndNil(ref obj);

					if (logoutRequest == null)
					{
						ReportError(0xB7006, "Unexpected request", true, false);
						if (i > 0)
							SetResponseStatus(i);
						else
							SetResponseStatus(400);

						return;
					}

					try
					{
						if (logoutRequest is TElSAMLLogoutRequestElement request)
						{
							ChangeSessionStage(TSBSAMLSPStage.spsLogoutRequestRecv);

							LogoutRq = request;

							// remove all sessions involved
							i = 0;
							// i is reused to count the sessions actually found and released. For
							// example, with 3 session indexes of which 2 are found, i ends at 2,
							// which is less than 3, so a PartialLogout response is built. A
							// request with no session indexes leaves i at 0, which equals the
							// count, so it gets Success.
							for (int j = 0, loopTo = LogoutRq.SessionIndexes.Count - 1; j <= loopTo; j++)
							{
								var sess = FSessionMgr.Remove(LogoutRq.SessionIndexes[j]);
								if (sess != null)
								{
									FSessionMgr.ReleaseSession(sess);
									i++;
								}
							}

							if (i == LogoutRq.SessionIndexes.Count)
								// all and only the required sessions deleted, return success.
								CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Success");
							else if (i < LogoutRq.SessionIndexes.Count)
								// at least one non-logged-out session, return partial logout
								CreateResponse("urn:oasis:names:tc:SAML:2.0:status:Responder", "urn:oasis:names:tc:SAML:2.0:status:PartialLogout");

							ChangeSessionStage(TSBSAMLSPStage.spsLogoutResponsePrepared);
						}
						else
						{
							ReportError(0xB7006, "The request is not a logout request", true, false);
							SetResponseStatus(400 /*SC_BAD_REQUEST*/);
							return;
						}
					}
					finally
					{
						SigH = logoutRequest.Handler as TElSAMLSignatureHandler;
						if (SigH != null)
						{
							object tmp = SigH;
							SBUtils.FreeAndNil(ref tmp);
							SigH = (TElSAMLSignatureHandler)tmp;
						}
					}
				}
				// Otherwise the user probably has chosen access to a resource without logging in.
				// We politely don't ask and send an AuthnRequest
				else
					SendAuthnRequest(-1, "");
			}
			else if (FProtected && FCurrentSession.Stage == TSBSAMLSPStage.spsAuthnRequestPrepared)
				SendAuthnRequest(-1, "");
			else if (FCurrentSession.Stage == TSBSAMLSPStage.spsAuthnRequestPrepared)
				ProcessResponse();
			else if (FCurrentSession.Stage == TSBSAMLSPStage.spsResourceSupplied)
			{
				// In the resource-supplied stage, only the configured logout page starts a logout;
				// any other URL is served as a resource.
				if (FLogoutPage == FCurrentRequest.URL || FLogoutPage == ComposeEndpointURL(FURL, FCurrentRequest.URL))
				{
					// The IdP SLO lookup is only a precondition check here. SendLogoutRequest is
					// called with its own arguments and does not receive this endpoint.
					Endpoint = GetIDPSLO(-1, 8 /*HTTPRedirect*/);
					if (Endpoint == null)
					{
						ReportError(0xB7014, "Could not find a suitable IdP SLO endpoint", true, false);
						SetResponseStatus(500 /*INTERNAL_SERVER_ERROR*/);
						return;
					}

					SendLogoutRequest(-1, "", "", "");
				}
				else
					SupplyResource();
			}
			else if (FCurrentSession.Stage == TSBSAMLSPStage.spsLogoutRequestPrepared)
			{
				// A logout request got here, process it.
				s = FCurrentRequest.URL;

				if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID,
						"SAMLSP", "SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessRequest",
						"URL: " + s);

				i = SBStrUtils.StringIndexOf(s, '?');
				if (i >= 0)
					s = SBStrUtils.StringSubstring(s, 0, i - 0);

				if (FSLS != s && FSLS != ComposeEndpointURL(FURL, s))
				{
					ReportError(0xB7006, "The request is not at an expected SLS location (" + s + ")", true, false);
					SetResponseStatus(400 /*SC_BAD_REQUEST*/);
					return;
				}

				// The stage changes before the response is loaded, so it is already
				// logout-response-received even if loading fails below.
				ChangeSessionStage(TSBSAMLSPStage.spsLogoutResponseReceived);
				// The loaded response is matched against the stored logout request ID. i receives
				// the HTTP status to use when loading fails.
				LoadResponse(FCurrentSession.LogoutRequestID, ComposeEndpointURL(FURL, FSLS), SBUtils.EmptyArray(), ref Status, ref i);
				if (Status == null || !(Status is TElSAMLLogoutResponseElement))
				{
					ReportError(0xB7006, "The response is not a logout response", true, false);
					if (i > 0)
						SetResponseStatus(i);
					else
						SetResponseStatus(400);
					return;
				}
				LogoutRs = Status as TElSAMLLogoutResponseElement;
				try
				{
					b = true;
					// b starts true, so the response is accepted unless a handler clears it.
					// LogoutRs is freed in the finally block whether or not it is rejected.
					FOnResponseReceived?.Invoke(this, LogoutRs, ref b);
					if (!b)
					{
						ReportError(0xB700E, "The user has rejected the response", true, false);
						SetResponseStatus(400 /*SC_BAD_REQUEST*/);
						return;
					}
				}
				finally
				{
					object tmp = LogoutRs;
					SBUtils.FreeAndNil(ref tmp);
					LogoutRs = (TElSAMLLogoutResponseElement)tmp;
				}

				// handling possible redirect to somewhere
				if (string.IsNullOrEmpty(FRedirectOnLogoutPage))
					SetResponseStatus(200 /*SC_OK*/);
				else
				{
					FCurrentResponse.Location = FRedirectOnLogoutPage;
					SetResponseStatus(302 /*SC_MOVED_TEMPORARILY*/);
				}

				// The logout and session-destroy events run after the HTTP status or redirect has
				// been set, and before the session is removed from the manager.
				if (FOnLogout != null)
					FOnLogout(this, FCurrentSession, FCurrentResponse, FRelayState);

				FOnSessionDestroy?.Invoke(this, FCurrentSession);

				// Removing session from the session cache.
				var sess = FSessionMgr.Remove(FCurrentSession.Session);
				// If the session is missing from the manager's cache, the current session is still
				// released and cleared before 500 is returned.
				if (sess == null)
				{
					ReportError(0xB7005, "The session was not found in the local cache", true, false);
					FSessionMgr.ReleaseSession(FCurrentSession);
					FCurrentSession = null;
					SetResponseStatus(500 /*SC_INTERNAL_SERVER_ERROR*/);
					return;
				}
				else
					FSessionMgr.ReleaseSession(sess);

				// Releasing the session.
				FSessionMgr.ReleaseSession(FCurrentSession);
				FCurrentSession = null;
			}
			else
			{
				ReportError(0xB7006, "Unexpected request for this session stage", true, false);
				SetResponseStatus(400 /*SC_BAD_REQUEST*/);
				return;
			}
		}

		protected internal void ProcessResponse()
		{
			// V receives an HTTP status from LoadResponse, which is used when loading fails.
			var V = 0;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP",
					"SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessResponse",
					"FCurrentRequest URL: " + FCurrentRequest.URL);

			// first, check this is the correct service location.
			var Q = SBStrUtils.StringIndexOf(FCurrentRequest.URL, '?');

			string s;
			if (Q >= 0)
				s = SBStrUtils.StringSubstring(FCurrentRequest.URL, 0, Q - 0);
			else
				s = FCurrentRequest.URL;

			// As in ProcessRequest's SLS branch, the query string is removed before the ACS URL is
			// compared in both raw and combined forms.
			if (FACS != s && FACS != ComposeEndpointURL(FURL, s))
			{
				ReportError(0xB701C, "Response received at a wrong endpoint (" + s + ")", true, false);
				SetResponseStatus(400 /*SC_BAD_REQUEST*/);
				return;
			}

			ChangeSessionStage(TSBSAMLSPStage.spsResponseReceived);

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLSP",
					"SBSAMLServiceProvider", "TElSAMLServiceProvider", "ProcessResponse",
					"FCurrentSession AuthnRequestID: " + FCurrentSession.AuthnRequestID);

			TElSAMLStatusResponseType Status = null;

			// The response must correlate with the session's stored AuthnRequestID and arrive at
			// the absolute ACS URL.
			LoadResponse(FCurrentSession.AuthnRequestID, ComposeEndpointURL(FURL, FACS), SBUtils.EmptyArray(), ref Status, ref V);
			// A null result, or any status response that is not an authentication response, ends
			// with status V if it is positive and 400 otherwise.
			if (Status == null || !(Status is TElSAMLResponseElement))
			{
				if (V > 0)
					SetResponseStatus(V);
				else
					SetResponseStatus(400);
				return;
			}
			var Resp = Status as TElSAMLResponseElement;
			TSBSAMLRequestProcessingResult rpcRes;
			try
			{
				rpcRes = ProcessAssertions(Resp);
			}
			finally
			{
				// The response's Tag object is freed separately before the response itself,
				// whatever ProcessAssertions returns.
				if (Resp.Tag != null)
				{
					object tmp = Resp.Tag;
					SBUtils.FreeAndNil(ref tmp);
				}
				object tmp2 = Resp;
				SBUtils.FreeAndNil(ref tmp2);
				Resp = (TElSAMLResponseElement)tmp2;
			}

			// Only srprSuccess advances the stage and serves the resource. Other results make no
			// further stage change here.
			if (rpcRes == TSBSAMLRequestProcessingResult.srprSuccess)
			{
				ChangeSessionStage(TSBSAMLSPStage.spsResourceSupplied);
				SupplyResource();
			}
		}
	} // class TElSAMLServiceProvider
}
