/*
 * Parses an incoming SAML request at the identity provider. It picks a binding from the raw
 * payload and decodes the message through that binding object, then builds an XML DOM from it and
 * identifies the sending service provider. Next it checks the signature, version, issue instant
 * and destination, and finally records in the session where the response must go. Failures either
 * set StatusCode with a transport-error result or build a SAML error response through
 * CreateResponse. The method reads and updates shared instance state (FCurrentRequest, FData,
 * FCurrentSession, FCurrentSP, FSPList) and leaves the session's relay state, binding, response
 * location and Request set for the response step.
 */
using System;
using System.IO;

using SBXMLSAMLCommon;
using Document = SBXMLCore.TElXMLDOMDocument;
using ProtocolElement = SBXMLSAMLProtocol.TElSAMLRequestAbstractType;
using Endpoint = SBXMLSAMLMetadata.TElSAMLEndpoint;
using IDPSession = SBSAMLIdentityProvider.TElSAMLIDPSession;
using Binding = SBXMLSAMLBind.TElSAMLBinding;
using TSBBoolean = System.Boolean;

namespace SBSAMLIdentityProvider
{
	public partial class TElSAMLIdentityProvider : SBXMLSAMLCommon.TElSAMLBaseProvider
	{
		/// <summary>
		/// Destinations lists the URLs accepted as the request's Destination. Data is the raw
		/// payload and may be empty, in which case each binding falls back to the request URL or to
		/// FData. On success ReqObj holds the parsed request, which is also attached to the
		/// session; on any failure after parsing it is freed and comes back null. StatusCode is set
		/// only for transport errors (400 or 500).
		/// </summary>
		protected internal TSBSAMLRequestProcessingResult LoadRequest(string[] Destinations, byte[] Data, ref ProtocolElement ReqObj, ref int StatusCode)
		{
			// These codes are compared with the value from DetectRequestBindingType, and
			// BindingSOAP is also stored into FCurrentSession.Binding for artifact resolution, so
			// they must follow the same numbering as those values.
			const short BindingSOAP = 2;
			const short BindingHTTPRedirect = 8;
			const short BindingHTTPPOST = 16;
			const short BindingHTTPArtifact = 32;

			// Only failure paths assign Result, so a request that passes every check returns
			// srprUnknown.
			TSBSAMLRequestProcessingResult Result = TSBSAMLRequestProcessingResult.srprUnknown;
			Document DocElem = null;
			MemoryStream MS = null;
			byte[] B = null;
			Binding BN = null;
			short BindingType = 0;
			SBX509.TElX509Certificate SPCert = null;
			// This flag decides whether the inner finally frees ReqObj; it stays true until the
			// request has passed every check and had its response endpoint chosen.
			TSBBoolean ReleaseRequest = false;
			TSBBoolean DestOK = false;
			string Res = String.Empty;
			string RequestMessageObject = String.Empty;
			string SessionID = "";
			string SignatureAlg = null;
			byte[] ArtifactMsg = null;
			SBXMLSAMLBind.TElSAMLArtifact MessageArtifact = null;
			TSBBoolean Signed = false;
			long IssueInstantDiff = 0;

			// Debug tracing runs only when a dumper is installed and its level is not ddlNone; it
			// lists each accepted destination and the current request URL.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", "Destinations:");
				if (Destinations != null)
				{
					for (int Counter2 = 0; Counter2 < (Destinations.Length); Counter2++)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", Destinations[Counter2]);
					}
				}
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", "FCurrentRequest URL: " + FCurrentRequest.URL);
			}
			
			// Outputs and the stored body are reset first, so an early return leaves ReqObj null
			// and StatusCode 0 unless that path sets a code.
			ReqObj = null;
			StatusCode = 0;
			FCurrentRequestBody = "";
			ReleaseRequest = true;
			// The binding is detected from the payload text itself; a code matching none of the
			// four constants falls through to the final else and is answered with status 400.
			BindingType = DetectRequestBindingType(SBStrUtils.__Global.UTF8ToStr(Data));

			Signed = false;
			SignatureAlg = "";
			// VR starts as pkvrFailure and only the redirect branch overwrites it, so
			// binding-level signature state exists only for that binding.
			SBPublicKeyCrypto.TSBPublicKeyVerificationResult VR = SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrFailure;
			Endpoint ResponseEP = null;

			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", "BindingType: " + SBStrUtils.__Global.IntToStr(BindingType));
			}
			// The artifact is carried the same way as a redirect message, so a redirect binding
			// object is used to decode it.
			if (BindingType == BindingHTTPArtifact)
			{
				BN = new SBXMLSAMLBind.TElSAMLRedirectBinding();
				try
				{
					// Handlers are attached before FOnBeforeBindingUse fires, so the application
					// sees and can adjust a fully wired binding before it parses anything.
					BN.OnXMLReceived += FOnBindingXMLReceived;
					if (FOnBeforeBindingUse != null)
					{
						FOnBeforeBindingUse(this, BN, TSBSAMLBindingMode.sbmIncomingRequest);
					}
					B = Data;
					int DataLen;

					if (Data != null)
						DataLen = B.Length;
					else
						DataLen = 0;
					// With no body, the artifact is read from the current request URL.
					if (DataLen > 0)
					{
						Res = SBStrUtils.__Global.UTF8ToStr(Data);
					}
					else
					{
						Res = FCurrentRequest.URL;
					}

					// LoadArtifact returns the raw artifact bytes, and the relay state is copied
					// into the session before the binding object is freed in the outer finally.
					ArtifactMsg = (BN as SBXMLSAMLBind.TElSAMLRedirectBinding).LoadArtifact(Res);
					FCurrentSession.RelayState = (BN as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState;
					MessageArtifact = new SBXMLSAMLBind.TElSAMLArtifact();
					try
					{
						// The artifact's SourceID selects the issuing service provider, and the
						// lookup result is stored in the session even when it is null. A null
						// result ends the call with status 500; the return inside the try still
						// runs both finally blocks, so the artifact and binding are freed.
						MessageArtifact.LoadFromBuffer(ArtifactMsg);
						FCurrentSP = FindSPBySourceID(MessageArtifact.SourceID);
						FCurrentSession.LastSP = FCurrentSP;
						if (FCurrentSP == null)
						{
							string LogMessage =
								"Service provider record not found (source ID: " +
								SBBufferUtils.__Global.BinaryToString(MessageArtifact.SourceID) + ")";
							ReportError(749575, LogMessage, true, false);
							StatusCode = 500;
							Result = TSBSAMLRequestProcessingResult.srprTransportError;
							return Result;
						}
					}
					finally
					{
						object TmpObj;
						TmpObj = MessageArtifact;
						SBUtils.__Global.FreeAndNil(ref TmpObj);
						MessageArtifact = ((SBXMLSAMLBind.TElSAMLArtifact)TmpObj);
					}
				}
				finally
				{
					object TmpObj;
					TmpObj = BN;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					BN = (Binding)TmpObj;
				}
				// The raw artifact bytes become a string that ResolveArtifact turns into the
				// request message; a null or empty result means the artifact is unknown and yields
				// status 500.
				Res = SBUtils.__Global.StringOfBytes(ArtifactMsg);
				RequestMessageObject = ResolveArtifact(Res);
				if (String.IsNullOrEmpty(RequestMessageObject))
				{
					string LogMessage =
						"Artifact not found (artifact: " +
						Res + ")";
					ReportError(749576, LogMessage, true, false);
					StatusCode = 500;
					Result = TSBSAMLRequestProcessingResult.srprTransportError;
					return Result;
				}
				// Res and ArtifactMsg are released only on this success path, because the error
				// path above returns first.
				SBUtils.__Global.ReleaseString(ref Res);
				SBUtils.__Global.ReleaseArray(ref ArtifactMsg);
			}
			else if (BindingType == BindingSOAP)
			{
				// With no body, the SOAP branch reads the message text from the FData stream
				// rather than from the URL.
				BN = new SBXMLSAMLBind.TElSAMLSOAPBinding();
				try
				{
					BN.OnXMLReceived += FOnBindingXMLReceived;
					if (FOnBeforeBindingUse != null)
					{
						FOnBeforeBindingUse(this, BN, TSBSAMLBindingMode.sbmIncomingRequest);
					}
					B = Data;
					int DataLen;

					if (Data != null)
						DataLen = B.Length;
					else
						DataLen = 0;
					if (DataLen > 0)
					{
						Res = SBStrUtils.__Global.UTF8ToStr(Data);
					}
					else
					{
						Res = SBXMLSAMLCore.__Global.StreamToStr(FData);
					}

					RequestMessageObject = (BN as SBXMLSAMLBind.TElSAMLSOAPBinding).LoadRequest(Res);
					SBUtils.__Global.ReleaseString(ref Res);

				}
				finally
				{
					object TmpObj;
					TmpObj = BN;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					BN = ((Binding)TmpObj);
				}
			}
			else if (BindingType == BindingHTTPPOST)
			{
				// The POST binding runs in server mode and, like SOAP, falls back to FData when
				// Data is empty; it also supplies the relay state that is copied to the session.
				BN = new SBXMLSAMLBind.TElSAMLPOSTBinding();
				try
				{
					BN.OnXMLReceived += FOnBindingXMLReceived;
					(BN as SBXMLSAMLBind.TElSAMLPOSTBinding).Mode = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
					if (FOnBeforeBindingUse != null)
					{
						FOnBeforeBindingUse(this, BN, TSBSAMLBindingMode.sbmIncomingRequest);
					}
					B = Data;
					int DataLen;

					if (Data != null)
						DataLen = B.Length;
					else
						DataLen = 0;
					if (DataLen > 0)
					{
						Res = SBStrUtils.__Global.UTF8ToStr(Data);
					}
					else
					{
						Res = SBXMLSAMLCore.__Global.StreamToStr(FData);
					}

					RequestMessageObject = (BN as SBXMLSAMLBind.TElSAMLPOSTBinding).LoadRequest(Res);
					SBUtils.__Global.ReleaseString(ref Res);
					FCurrentSession.RelayState = (BN as SBXMLSAMLBind.TElSAMLPOSTBinding).RelayState;
				}
				finally
				{
					object TmpObj;
					TmpObj = BN;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					BN = (Binding)TmpObj;
				}

			}
			else if (BindingType == BindingHTTPRedirect)
			{
				// Signature exceptions are turned off and three handlers observe signature
				// discovery and validation, so a bad query-string signature does not throw here;
				// its outcome is read back after LoadRequest.
				BN = new SBXMLSAMLBind.TElSAMLRedirectBinding();
				try
				{
					// Special case: validation is performed by the binder
					(BN as SBXMLSAMLBind.TElSAMLRedirectBinding).FireSignatureExceptions = false;
					BN.OnXMLReceived += FOnBindingXMLReceived;
					(BN as SBXMLSAMLBind.TElSAMLRedirectBinding).OnRedirectBinderSignatureFound +=
						HandleRedirectBinderSignatureFound;
					(BN as SBXMLSAMLBind.TElSAMLRedirectBinding).OnRedirectBinderBeforeSignatureValidate +=
						HandleRedirectBinderBeforeSigValidate;
					(BN as SBXMLSAMLBind.TElSAMLRedirectBinding).OnRedirectBinderAfterSignatureValidate +=
						HandleRedirectBinderAfterSigValidate;
					if (FOnBeforeBindingUse != null)
					{
						FOnBeforeBindingUse(this, BN, TSBSAMLBindingMode.sbmIncomingRequest);
					}
					B = Data;
					int DataLen;

					if (Data != null)
						DataLen = B.Length;
					else
						DataLen = 0;
					if (DataLen > 0)
					{
						Res = SBStrUtils.__Global.UTF8ToStr(Data);
					}
					else
					{
						Res = FCurrentRequest.URL;
					}

					RequestMessageObject = (BN as SBXMLSAMLBind.TElSAMLRedirectBinding).LoadRequest(Res);
					// When there is no current session, the application may supply a session ID
					// through FOnSessionInfoNeeded (empty if it does not answer), and FindSession
					// resolves it before the relay state is stored.
					if (FCurrentSession == null)
					{
						SessionID = "";
						if (FOnSessionInfoNeeded != null)
						{
							FOnSessionInfoNeeded(this, ref SessionID);
						}
						FCurrentSession = FindSession(SessionID, true) as IDPSession;
					}
					FCurrentSession.RelayState = (BN as SBXMLSAMLBind.TElSAMLRedirectBinding).RelayState;
					// These values must be captured now because the binding object is freed in the
					// finally below; Signed and VR later drive the binding-level signature check.
					Signed = (BN as SBXMLSAMLBind.TElSAMLRedirectBinding).Signed;
					SignatureAlg = (BN as SBXMLSAMLBind.TElSAMLRedirectBinding).SignatureAlg;
					VR = (BN as SBXMLSAMLBind.TElSAMLRedirectBinding).LastValidationResult;
				}
				finally
				{
					object TmpObj;
					TmpObj = BN;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					BN = (Binding)TmpObj;
				}
			}
			else
			{
				// Any other binding code is rejected as a transport error with status 400.
				string LogMessage =
					"Unsupported binding type: " + SBStrUtils.__Global.IntToStr(BindingType);
				ReportError(749577, LogMessage, true, false);
				StatusCode = 400;
				Result = TSBSAMLRequestProcessingResult.srprTransportError;
				return Result;
			}
			
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", "Res: " + RequestMessageObject);
			}
			// The decoded message text is stored before parsing, so it stays available even if
			// parsing or a later check fails.
			FCurrentRequestBody = RequestMessageObject;
			DocElem = new SBXMLCore.TElXMLDOMDocument();
			try
			{
				// The text is re-encoded to UTF-8 and rewound to position 0 so LoadFromStream
				// reads it from the start; a null buffer writes nothing and leaves the stream
				// empty.
				MS = new System.IO.MemoryStream();
				try
				{
					B = SBStrUtils.__Global.StrToUTF8(RequestMessageObject);
					MS.Write(B, 0, B != null ? B.Length : 0);
					MS.Position = 0;
					SBUtils.__Global.ReleaseArray(ref B);
					DocElem.LoadFromStream(MS);
				}
				finally
				{
					object TmpObj;
					TmpObj = MS;
					SBUtils.__Global.FreeAndNil(ref TmpObj);
					MS = (MemoryStream)TmpObj;
				}
				// GetInstance picks the request class from the document. A null result ends the
				// call with status 400; this return comes before the inner try, so only the DOM is
				// freed.
				ReqObj = ProtocolElement.GetInstance(DocElem);
				if (ReqObj == null)
				{
					string LogMessage =
						"Unexpected request received: <NULL>";
					ReportError(749574, LogMessage, true, false);
					StatusCode = 400;
					Result = TSBSAMLRequestProcessingResult.srprTransportError;
					return Result;
				}

				try
				{
					// The request is attached to the session immediately; if any later check
					// fails, the inner finally detaches it and frees it.
					FCurrentSession.Request = ReqObj;

					// An AuthnRequest, or a session with no known SP, gets a fresh ID from
					// GenerateID(32). A logout request starts with an empty index that may be
					// filled from the request below. Any other request reuses the session's
					// current SessionIndex.
					if (ReqObj is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement || FCurrentSession.LastSP == null)
					{
						SessionID = SBXMLSAMLCore.__Global.GenerateID(32);
					}
					else if (ReqObj is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
					{
						SessionID = "";
					}
					else
					{
						SessionID = FCurrentSession.SessionIndex;
					}
					if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
					{
						SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", "SessionIndex: " + SessionID);
					}
					// When no SP is known yet, a second request object is built from the same DOM
					// only to identify the sender, and it is freed afterwards. Three lookups run
					// in order, each only if the previous one found nothing: first the Issuer,
					// then an AuthnRequest's ACS URL, then the signature's X.509 certificates.
					if (FCurrentSP == null)
					{
						ProtocolElement req = ProtocolElement.GetInstance(DocElem);
						try
						{
							req.LoadFromXML(DocElem.DocumentElement);
							// For a logout request, the first SessionIndex it carries replaces the
							// empty index chosen above, so the SP is registered under the session
							// the logout refers to.
							if ((req as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement) != null && (req as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement).SessionIndexes.Count > 0)
								SessionID = (req as SBXMLSAMLProtocol.TElSAMLLogoutRequestElement).SessionIndexes[0];
							// Issuer matches by exact string equality with EntityID, or by
							// CompareURLs with EntityID or SPNameQualifier. A match notifies
							// FOnServiceProviderInfoUpdate and records the SP in the session under
							// the chosen session index.
							if (req.Issuer != null)
								for (int I = 0; I < FSPList.Count; I++)
									if (SBStrUtils.__Global.StringEquals(req.Issuer.Value, (FSPList[I] as TElSAMLServiceProviderInfo).EntityID) || CompareURLs(req.Issuer.Value, (FSPList[I] as TElSAMLServiceProviderInfo).EntityID) ||
										CompareURLs(req.Issuer.Value, (FSPList[I] as TElSAMLServiceProviderInfo).SPNameQualifier))
									{
										FCurrentSP = FSPList[I] as TElSAMLServiceProviderInfo;
										if (FOnServiceProviderInfoUpdate != null)
										{
											FOnServiceProviderInfoUpdate(this, FCurrentSP);
										}
										FCurrentSession.LastSP = FCurrentSP;
										FCurrentSession.SessionIndex = SessionID;
										FCurrentSession.AddServiceProvider(SessionID, FCurrentSP);
										break;
									}
							if (FCurrentSP == null && (req is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement) && (req as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).AssertionConsumerServiceURL != null && (req as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).AssertionConsumerServiceURL.Length > 0)
								for (int I = 0; I < FSPList.Count; I++)
									for (int J = 0; J < (FSPList[I] as TElSAMLServiceProviderInfo).AssertionConsumerServiceCount; J++)
										if (SBStrUtils.__Global.StringEquals((req as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement).AssertionConsumerServiceURL, (FSPList[I] as TElSAMLServiceProviderInfo)[J].Location))
										{
											FCurrentSP = FSPList[I] as TElSAMLServiceProviderInfo;
											if (FOnServiceProviderInfoUpdate != null)
											{
												FOnServiceProviderInfoUpdate(this, FCurrentSP);
											}
											FCurrentSession.LastSP = FCurrentSP;
											FCurrentSession.SessionIndex = SessionID;
											FCurrentSession.AddServiceProvider(SessionID, FCurrentSP);
											break;
										}
							// req.Signed is tested before req.Signature is used, so unsigned
							// requests never reach the KeyInfo list; entries that are not X.509
							// data give a null certificate and are skipped.
							if (FCurrentSP == null && req.Signed && req.Signature.KeyInfo.Count > 0)
								for (int I = 0; I < req.Signature.KeyInfo.Count; I++)
								{
									SBXMLSec.TElXMLKeyInfoX509Data X509Data = req.Signature.KeyInfo[I] as SBXMLSec.TElXMLKeyInfoX509Data;
									SPCert = X509Data != null ? X509Data.Certificate : null;
									if (SPCert != null)
										for (int J = 0; J < FSPList.Count; J++)
											if (SPCert.Equals((FSPList[J] as TElSAMLServiceProviderInfo).SigningCertificate))
											{
												FCurrentSP = FSPList[J] as TElSAMLServiceProviderInfo;
												if (FOnServiceProviderInfoUpdate != null)
												{
													FOnServiceProviderInfoUpdate(this, FCurrentSP);
												}
												FCurrentSession.LastSP = FCurrentSP;
												FCurrentSession.SessionIndex = SessionID;
												FCurrentSession.AddServiceProvider(SessionID, FCurrentSP);
												break;
											}
								}
							// If no route finds the SP, the call ends with status 500. The finally
							// frees the probe request, and the outer finally frees ReqObj because
							// ReleaseRequest is still true.
							if (FCurrentSP == null)
							{
								string LogMessage =
									"Request originates from an unknown SP";
								ReportError(749578, LogMessage, true, false);
								StatusCode = 500;
								Result = TSBSAMLRequestProcessingResult.srprTransportError;
								return Result;
							}
						}
						finally
						{
							object TmpObj;
							TmpObj = req;
							SBUtils.__Global.FreeAndNil(ref TmpObj);
							req = (ProtocolElement)TmpObj;
						}
					}
					// The handler gets the SP's signing certificate and reference validation
					// before ReqObj is loaded from the DOM, so the signature result can be read
					// from it afterwards; DoSignatureHandlerPrepared lets the application adjust
					// the handler first.
					ReqObj.Handler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
					(ReqObj.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).Certificate = FCurrentSP.SigningCertificate;
					(ReqObj.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateReferences = true;
					DoSignatureHandlerPrepared(ReqObj.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler, true);
					ReqObj.LoadFromXML(DocElem.DocumentElement);
					// svpIgnore skips all checks, and svpRequire rejects a request with neither an
					// XML signature nor a binding signature. Otherwise an XML signature must come
					// out ssvValid, and if only the redirect binding was signed, VR must be
					// pkvrSuccess. Under any other policy an unsigned request passes.
					if (FSignatureValidationPolicy != TSBSAMLSignatureValidationPolicy.svpIgnore)
					{
						if (FSignatureValidationPolicy == TSBSAMLSignatureValidationPolicy.svpRequire && !ReqObj.Signed && !Signed)
						{
							string LogMessage =
								"The configured policy requires requests to be signed";
							ReportError(749579, LogMessage, true, false);
							// Protocol-level rejections like this one build a SAML error response
							// through CreateResponse and leave StatusCode at 0.
							Result = CreateResponse(
								"urn:oasis:names:tc:SAML:2.0:status:Responder",
								"urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
							return Result;
						}
						else
						{
							if (ReqObj.Signed)
							{
								if ((ReqObj.Handler as SBXMLSAMLCore.TElSAMLSignatureHandler).ValidateSignatureDetailedResult !=
									SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvValid)
								{
									string LogMessage =
										"The request is signed but the signature is not valid";
									ReportError(749580, LogMessage, true, false);
									Result = CreateResponse(
										"urn:oasis:names:tc:SAML:2.0:status:Responder",
										"urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
									return Result;
								}
							}
							else if (Signed)
							{
								if (VR != SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess)
								{
									string LogMessage =
										"The binding is signed but the signature is not valid";
									ReportError(749580, LogMessage, true, false);
									Result = CreateResponse(
										"urn:oasis:names:tc:SAML:2.0:status:Responder",
										"urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
									return Result;
								}
							}
						}
					}
					// Only version 2.0 requests go further; any other version is answered with
					// VersionMismatch at the bottom.
					if (SBStrUtils.__Global.StringEquals(ReqObj.Version, "2.0"))
					{
						// The difference is IssueInstant minus the current time in Unix time, and
						// its absolute value is compared, so the limit applies to past and future
						// dates alike. With FMaxIssueInstantTimeDiff 300, a request issued 200
						// seconds ago gives -200 and passes, while one dated 400 seconds ahead
						// gives 400 and is refused.
						IssueInstantDiff = SBDateUtils.__Global.DateTimeToUnixTime(ReqObj.IssueInstant) - SBDateUtils.__Global.DateTimeToUnixTime(SBXMLSAMLCore.__Global.CurrentDateTime());
						if (System.Math.Abs(IssueInstantDiff) <= FMaxIssueInstantTimeDiff)
						{
							if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
							{
								SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", "Result Destination: " + ReqObj.Destination);
							}
							// An absent Destination is accepted. Otherwise it must match one of
							// Destinations under EndpointURLsEqual, so with a null Destinations
							// array a non-empty Destination is refused.
							DestOK = string.IsNullOrEmpty(ReqObj.Destination);
							if (!DestOK && Destinations != null)
							{
								for (int Counter3 = 0; Counter3 < (Destinations.Length); Counter3++)
								{
									if (SBXMLSAMLCommon.__Global.EndpointURLsEqual(ReqObj.Destination, Destinations[Counter3]))
									{
										DestOK = true;
										break;
									}
								}
							}

							if (!DestOK)
							{
								string LogMessage =
									"The request destination is unknown: voiding the request";
								ReportError(749581, LogMessage, true, false);
								Result = CreateResponse(
									"urn:oasis:names:tc:SAML:2.0:status:Responder",
									"urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
								return Result;
							}

							// Handled defaults to true, so without an FOnRequestReceived handler
							// every request that reaches this point is accepted; the application
							// vetoes a request by setting Handled to false.
							TSBBoolean Handled = true;
							
							if (FOnRequestReceived != null)
							{
								FOnRequestReceived(this, ReqObj, ref Handled);
							}
							if (Handled)
							{
								if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
								{
									SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "SAMLIDP", "SBSAMLIdentityProvider", "TElSAMLIdentityProvider", "LoadRequest", "Result Class: " + ReqObj.GetType().Name);
								}
								// For an AuthnRequest the response endpoint is chosen by priority:
								// an explicit ACS index, else an explicit ACS URL, else the SP's
								// own defaults.
								if (ReqObj is SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)
								{
									SBXMLSAMLProtocol.TElSAMLAuthnRequestElement AR = ReqObj as SBXMLSAMLProtocol.TElSAMLAuthnRequestElement;
									// An index of zero or more is an explicit choice, so an index
									// the SP does not know is refused instead of falling back.
									if (AR.AssertionConsumerServiceIndex >= 0)
									{
										ResponseEP = FCurrentSP.FindAssertionConsumerServiceEP(AR.AssertionConsumerServiceIndex);
										if (ResponseEP != null)
										{
											FCurrentSession.Binding = ResponseEP.Binding;
											FCurrentSession.ResponseLocation = ResponseEP.Location;
										}
										else
										{
											string LogMessage =
												"Unknown ACS destination";
											ReportError(749583, LogMessage, true, false);
											Result = CreateResponse(
												"urn:oasis:names:tc:SAML:2.0:status:Requester",
												"urn:oasis:names:tc:SAML:2.0:status:AuthnFailed");
											return Result;
										}
									}
									else if (!string.IsNullOrEmpty(AR.AssertionConsumerServiceURL))
									{
										// The list returned by the URL lookup is freed by this
										// method. One match is used directly, and a
										// ProtocolBinding in the request then overrides that
										// endpoint's binding. Several matches are narrowed by the
										// requested binding, then by
										// FPreferredSingleSignOnResponseBinding. No match at all
										// is refused.
										SBLists.ArrayList acsList = FCurrentSP.FindAssertionConsumerServiceEP(AR.AssertionConsumerServiceURL);
										try
										{
											if (acsList.Count == 1)
											{
												ResponseEP = acsList[0] as Endpoint;
												FCurrentSession.Binding = ResponseEP.Binding;
												FCurrentSession.ResponseLocation = ResponseEP.Location;
												if (!string.IsNullOrEmpty(AR.ProtocolBinding))
												{
													FCurrentSession.Binding = SBXMLSAMLBind.TElSAMLBinding.StrToBinding(AR.ProtocolBinding);
												}
											}
											else if (acsList.Count > 1)
											{
												if (!string.IsNullOrEmpty(AR.ProtocolBinding))
												{
													ResponseEP = SelectEndpointByBinding(acsList, SBXMLSAMLBind.TElSAMLBinding.StrToBinding(AR.ProtocolBinding));
												}
												if (ResponseEP == null)
												{
													ResponseEP = SelectEndpointByBinding(acsList, FPreferredSingleSignOnResponseBinding);
												}
												if (ResponseEP != null)
												{
													FCurrentSession.Binding = ResponseEP.Binding;
													FCurrentSession.ResponseLocation = ResponseEP.Location;
												}
												else
												{
													string LogMessage =
														"Could not find an appropriate ACS endpoint for the binding";
													ReportError(749583, LogMessage, true, false);
													Result = CreateResponse(
														"urn:oasis:names:tc:SAML:2.0:status:Responder",
														"urn:oasis:names:tc:SAML:2.0:status:UnsupportedBinding");
													return Result;
												}
											}
											else
											{
												string LogMessage =
													"Could not find a suitable ACS endpoint";
												ReportError(749583, LogMessage, true, false);
												Result = CreateResponse(
													"urn:oasis:names:tc:SAML:2.0:status:Requester",
													"urn:oasis:names:tc:SAML:2.0:status:AuthnFailed");
												return Result;
											}
										}
										finally
										{
											object TmpObj;
											TmpObj = acsList;
											SBUtils.__Global.FreeAndNil(ref TmpObj);
											acsList = (SBLists.ArrayList)TmpObj;
										}
									}
									else
									{
										// When the request names no endpoint, the SP's default ACS
										// is tried first, then an ACS for the preferred response
										// binding, then the SP's first ACS; an SP with no ACS
										// endpoints is refused.
										ResponseEP = FCurrentSP.FindDefaultAssertionConsumerServiceEP();
										if (ResponseEP == null)
										{
											ResponseEP = FCurrentSP.FindAssertionConsumerServiceEP(
												FPreferredSingleSignOnResponseBinding);
											if (ResponseEP == null)
												if (FCurrentSP.AssertionConsumerServiceCount > 0)
												{
													ResponseEP = FCurrentSP[0];
												}
												else
												{
													string LogMessage =
														"Could not find a suitable ACS endpoint";
													ReportError(749583, LogMessage, true, false);
													Result = CreateResponse(
														"urn:oasis:names:tc:SAML:2.0:status:Requester",
														"urn:oasis:names:tc:SAML:2.0:status:AuthnFailed");
													return Result;
												}
										}
										FCurrentSession.Binding = ResponseEP.Binding;
										FCurrentSession.ResponseLocation = ResponseEP.Location;
									}
								}
								else if (ReqObj is SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)
								{
									// Logout responses go to the SLS endpoint for the preferred
									// logout binding, otherwise to the SP's first SLS endpoint; an
									// SP without any is refused.
									ResponseEP = FCurrentSP.FindSingleLogoutServiceEP(FPreferredSingleLogoutResponseBinding);
									if (ResponseEP == null)
									{
										if (FCurrentSP.SingleLogoutServiceCount > 0)
										{
											ResponseEP = FCurrentSP.get_SingleLogoutServices(0);
										}
										else
										{
											string LogMessage =
												"Could not find a suitable SLS endpoint";
											ReportError(749583, LogMessage, true, false);
											Result = CreateResponse(
												"urn:oasis:names:tc:SAML:2.0:status:Requester",
												"urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
											return Result;
										}
									}
									FCurrentSession.Binding = ResponseEP.Binding;
									FCurrentSession.ResponseLocation = ResponseEP.Location;
								}
								else if (ReqObj is SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)
								{
									// ArtifactResolve is answered with the SOAP binding code, and
									// the session is given an empty response location.
									FCurrentSession.Binding = BindingSOAP;
									FCurrentSession.ResponseLocation = SBStrUtils.__Global.EmptyString;
								}

								// The session is reported as changed only after its binding and
								// response location are set. Clearing ReleaseRequest lets the
								// request survive the finally and stay attached to the session.
								if (FOnSessionChanged != null)
								{
									FOnSessionChanged(this, FCurrentSession);
								}
								ReleaseRequest = false;
							}
							else
							{
								string LogMessage =
									"Request rejected by user";
								ReportError(749582, LogMessage, true, false);
								Result = CreateResponse(
									"urn:oasis:names:tc:SAML:2.0:status:Responder",
									"urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
								return Result;
							}
						}
						else
						{
							string LogMessage =
								"Request issue instant is out of bounds: voiding the request";
							ReportError(749581, LogMessage, true, false);
							Result = CreateResponse(
								"urn:oasis:names:tc:SAML:2.0:status:Responder",
								"urn:oasis:names:tc:SAML:2.0:status:RequestDenied");
							return Result;
						}
					}
					else
					{
						string LogMessage =
							"SAML version mismatch: voiding the request";
						ReportError(749581, LogMessage, true, false);
						Result = CreateResponse(
							"urn:oasis:names:tc:SAML:2.0:status:Responder",
							"urn:oasis:names:tc:SAML:2.0:status:VersionMismatch");
						return Result;
					}
				}
				finally
				{
					// On every failure path the request is detached from the session before it is
					// freed, so the session never keeps a freed object; FreeAndNil also leaves the
					// caller's ReqObj null.
					if (ReleaseRequest)
					{
						if (FCurrentSession != null)
							FCurrentSession.Request = null;
						object TmpObj;
						TmpObj = ReqObj;
						SBUtils.__Global.FreeAndNil(ref TmpObj);
						ReqObj = (ProtocolElement)TmpObj;
					}
				}
			}
			finally
			{
				// The DOM is freed on every path, including each early return above.
				object TmpObj;
				TmpObj = DocElem;
				SBUtils.__Global.FreeAndNil(ref TmpObj);
				DocElem = (Document)TmpObj;
			}

			return Result;
		}
	}

}
