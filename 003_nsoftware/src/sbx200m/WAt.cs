/*
 * Signs PDF documents in three ways: locally with a held certificate, externally by passing the
 * hash out through an event, or asynchronously in two steps through SBDC state strings; it can
 * also extend an existing signature with revocation data and a document timestamp. SignDocument
 * drives the signing path: OpenDocument loads the file, SetupHandler, ApplyWidgetProperties,
 * ApplySignatureType and ApplyProfile configure one TElPDFAdvancedPublicKeySecurityHandler from
 * the fields, and CloseDocument either closes with signing or starts the async operation. Handler
 * and library events come back through the Handle* methods, which forward to eventSink. Wh and R
 * map string property names onto the same fields, so settings persist across calls until changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


using lV=sbx200p.sbx1000p;

using ll=sbxl.sbxlbr;
using lO=sbx1000m.sbx1002m;
using lk=sbx1000m.sbx1002m.sbx1005m;
using lh=sbx1000m.sbx1002m.sbx1003m;
using ln=sbx1000m.sbx1002m.sbx1006m;
using lj=sbxl.sbxlb;
namespace sbx200m {
	using el=el.el;

	/// <summary>
	///The <b>TElPDFSigner</b> class is used to sign PDF documents.
	///</summary>
	[lO(@"PDFSigner", 2050, @"")]
	public class WAt : WAp {
		/// <summary>
		/// Set only when the owner passed to the constructor is a WAn; every event forwarder checks
		/// it for null, so with any other owner notifications are skipped and
		/// RequestExternalSignature returns lj.g() without asking anyone.
		/// </summary>
		protected WAn eventSink;
		/// <summary>
		/// Shared RS instance: the constructor hooks it to HandleTlsCertValidate and the HTTPS
		/// client, and many getters, setters and named properties forward straight to it, so its
		/// state outlives a single signing call.
		/// </summary>
		protected RS validation;
		protected SBHTTPTSPClient.TElHTTPTSPClient httpTspClient;
		protected SBHTTPSClient.TElHTTPSClient httpClient;
		protected SBTSPClient.TElFileTSPClient fileTspClient;
		/// <summary>
		/// Held as a private clone made by H; SignDocument needs it, with a private key, only for
		/// plain local signing.
		/// </summary>
		protected kQ signingCertificate;
		/// <summary>
		/// Owned list that SignDocument copies into signingCertStorage after the signing
		/// certificate; the setter d copies into it rather than keeping the caller's list.
		/// </summary>
		protected kk ownCertificates;
		/// <summary>
		/// Either the same object as ownCertificates or null after d(null) was called; x() hands it
		/// out.
		/// </summary>
		protected kk certificates;
		/// <summary>
		/// Rebuilt on every SignDocument call and emptied again by ClearSigningStorage, so
		/// certificates from one call never leak into the next.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage signingCertStorage;
		protected WAO signingParams;
		protected string timestampServer;
		protected bool includeKnownRevocationInfo;
		protected bool deepValidation;
		protected bool autoCollectRevocationInfo;
		protected bool includeRevocationInfoToAdbeAttribute;
		protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;
		/// <summary>
		/// Passed to the handler as PredefinedSignatureSize together with sizeEstimationStrategy; 0
		/// is the constructor default.
		/// </summary>
		protected int predefinedSignatureSize;
		protected int extraSpace;
		protected bool ignoreTimestampFailure;
		protected bool usePSS;
		protected string schemeParams;
		protected string profile;
		/// <summary>
		/// Index into the document's existing signatures that Dv (Update) extends; Dv rejects it
		/// when it is not below SignatureCount.
		/// </summary>
		protected int signatureIndex;
		protected bool offlineMode;
		/// <summary>
		/// -1 makes SignDocument add a new signature field; a value of 0 or more selects that
		/// existing empty field. A successful lookup by emptyFieldName overwrites it and the value
		/// stays for later calls.
		/// </summary>
		protected int emptyFieldIndex;
		protected string emptyFieldName;
		protected string policyUri;
		protected string policyNoticeOrganization;
		protected int[] policyNoticeNumbers;
		protected string policyExplicitText;
		protected string commitments;
		/// <summary>
		/// Raw option bit sets handed to the document, the signature and the handler; R and Wh
		/// convert them to and from text through WAe.
		/// </summary>
		protected int assemblyOptions;
		protected int signatureOptions;
		protected int padesOptions;
		protected SBPAdES.TSBPAdESExtensionIdentifierMode extensionIdentifierMode;
		protected bool useLegacyVisualStyle;
		protected bool autoRotateSignature;
		protected SBPDF.TSBPDFWidgetPositionAnchor positionAnchor;
		protected SBPDF.TSBPDFWidgetBackgroundPosition backgroundPosition;
		protected double backgroundOffsetX;
		protected double backgroundOffsetY;
		protected Zp remoteSettings;
		/// <summary>
		/// -1 means unset for the color and both coordinates; R keeps the color and the X/Y pair
		/// mutually exclusive.
		/// </summary>
		protected int transparentColor;
		protected int transparentColorX;
		protected int transparentColorY;
		protected int transparentColorDelta;
		/// <summary>
		/// Only the value 2 has an effect here: it turns on UseHexEncoding for the new signature.
		/// </summary>
		protected int textObjEncoding;
		protected string fontDir;
		protected string fontName;
		protected bool collectRevInfoForTimestamps;
		protected string asyncDocumentId;
		/// <summary>
		/// Cleared by HandleTimestampNeeded just before it fires TimestampRequest; a listener fills
		/// it through the TimestampResponse property while that notification runs.
		/// </summary>
		protected string timestampResponse;
		/// <summary>
		/// Read back by HandlePrepareSignatureWidget after the SignatureWidgetPrepare notification,
		/// so a listener can veto the widget by setting LastSignatureWidget to false.
		/// </summary>
		protected bool lastSignatureWidget;
		
		/// <summary>
		/// Builds the default signing state: it creates the helper objects, links the HTTPS client
		/// into both the RS instance and the HTTP timestamp client, and sets every option to its
		/// default before any document is touched.
		/// </summary>
		public WAt(object owner, object root) : base(owner, root) {
			if (owner is WAn) eventSink = (WAn)owner;
			WQp.v();
			signingParams = new WAO();
			// IgnoreEvent is an empty handler, so whatever signingParams raises through Vt is
			// consumed without effect.
			signingParams.Vt(new ee(IgnoreEvent));
			validation = new RS();
			validation.K(new RF(HandleTlsCertValidate));
			// The same RS setting is later read by Sp() as ForceCompleteChainValidation, so it
			// starts off.
			validation.VQ(false);
			httpTspClient = new SBHTTPTSPClient.TElHTTPTSPClient();
			httpClient = new SBHTTPSClient.TElHTTPSClient();
			// One HTTPS client is shared by revocation checks and HTTP timestamping; it validates
			// server certificates on its own and routes the result through HandleTlsCertValidate.
			httpClient.AutoValidateCertificates = true;
			validation.N(httpClient);
			httpTspClient.HTTPClient = httpClient;
			// SHA-256 is only the starting hash; SignDocument and Dv replace it with the algorithm
			// from signingParams before each timestamped signature.
			httpTspClient.HashAlgorithm = SBConstants.Unit.SB_ALGORITHM_DGST_SHA256;
			fileTspClient = new SBTSPClient.TElFileTSPClient((SBBaseClasses.TSBComponentBase)null);
			// Copies the HTTP client's hash algorithm so both timestamp clients start in
			// agreement.
			fileTspClient.HashAlgorithm = httpTspClient.HashAlgorithm;
			fileTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
			signingCertificate = null;
			ownCertificates = new kk();
			// Aliasing: certificates and ownCertificates point to the same list until d(null)
			// detaches certificates.
			certificates = ownCertificates;
			signingCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)null);
			timestampServer = "";
			includeKnownRevocationInfo = false;
			deepValidation = true;
			autoCollectRevocationInfo = true;
			includeRevocationInfoToAdbeAttribute = true;
			profile = "";
			schemeParams = "";
			sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			predefinedSignatureSize = 0;
			extraSpace = 0;
			ignoreTimestampFailure = false;
			usePSS = false;
			signatureIndex = 0;
			offlineMode = false;
			// Negative means no pre-existing empty field is targeted; see emptyFieldIndex.
			emptyFieldIndex = -1;
			emptyFieldName = "";
			policyUri = "";
			policyNoticeOrganization = "";
			policyNoticeNumbers = new int[0];
			policyExplicitText = "";
			commitments = "";
			remoteSettings = new Zp();
			transparentColor = -1;
			transparentColorX = -1;
			transparentColorY = -1;
			transparentColorDelta = 0;
			textObjEncoding = 0;
			fontDir = "";
			fontName = "";
			collectRevInfoForTimestamps = false;
			// Defaults for the option bit sets: assembly 1, signature 0, PAdES 33; these are
			// passed through as they stand.
			assemblyOptions = 1;
			signatureOptions = 0;
			padesOptions = 33;
			extensionIdentifierMode = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			useLegacyVisualStyle = true;
			autoRotateSignature = false;
			positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
			backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
			backgroundOffsetX = 0;
			backgroundOffsetY = 0;
			asyncDocumentId = "";
			timestampResponse = "";
			// True by default, so a widget is kept unless a listener changes it during
			// SignatureWidgetPrepare.
			lastSignatureWidget = true;
			Zh.d().K();
		}
		/// <summary>
		/// Empties info, then copies into it the known certificates, every CRL and every OCSP
		/// response held by the RS instance. Both loops use the same bounds pattern: last starts at
		/// count - 1 and, when there is anything to copy, is raised to count so the do-while stops
		/// after index count - 1. With 3 CRLs, last becomes 3 and indices 0, 1 and 2 are added;
		/// with none, last is -1 and the loop is skipped.
		/// </summary>
		protected void AddKnownRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo info) {
			byte[] resp = null;	
			info.Clear();
			// Certificates first, taken from the RS certificate list that qb() also exposes.
			RD.T(validation.Sk(), info.Certificates, false, true);
			int last = validation.SR().get_Count() - 1;
			int index = 0;
			int added;
			if (index <= last) {
				last++;
				do {
					added = info.AddCRL();
					// AddCRL returns the new slot index, which is then filled with a copy of the
					// matching CRL.
					info[added].Assign(validation.SR().w(index).ai_);
					index++;
				} while (index != last);
			}
			last = validation.Sn().get_Count() - 1;
			index = 0;
			if (index <= last) {
				last++;
				do {
					added = info.AddOCSPResponse();
					// The buffer is resized to whatever length the first SaveBasic call reports,
					// the call is repeated into that buffer, and the buffer is trimmed to the
					// final length before it is stored.
					int length = 0;
					SBUtils.__Global.SetLength(ref resp, length);
					validation.Sn().I(index).q.SaveBasic(ref resp, 0, ref length);
					SBUtils.__Global.SetLength(ref resp, length);
					validation.Sn().I(index).q.SaveBasic(ref resp, 0, ref length);
					SBUtils.__Global.SetLength(ref resp, length);
					info.set_OCSPResponses(added, resp);
					index++;
				} while (index != last);
			}
		}
		
		/// <summary>
		/// Creates and opens a fresh TElPDFDocument in drq, with the widget, temporary-stream and
		/// decryption events wired to this object. Callers must pair it with CloseDocument, which
		/// releases drq again.
		/// </summary>
		protected void OpenDocument() {
			// Clears the validation log, result and reason that HandleCertValidatorFinished fills,
			// so they describe only this run.
			signingParams.drl = "";
			signingParams.drk = SBX509.TSBCertificateValidity.cvChainUnvalidated;
			signingParams.q = 0;
			((WAh)this).b();
			
			drq = new SBPDF.TElPDFDocument();
			try {
				// Decryption goes through security handlers, and OnDecryptionInfoNeeded is routed
				// to c so encrypted input can be opened.
				drq.DecryptionMode = SBPDF.TSBPDFDecryptionMode.dmHandler;
				drq.OwnActivatedSecurityHandlers = true;
				drq.Adobe8Compatibility = false;
				drq.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(c);
				drq.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(m);
				// Temporary streams are requested both by the document and by its underlying
				// PDFFile, so both events go to m.
				drq.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(m);
				// Lets each signature widget be adjusted through HandlePrepareSignatureWidget when
				// the library builds it.
				drq.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);
				E(0, "PDFSigner.BeforeOpenDocument.PDFDocument", drq);
				// The labelled E calls before and after Open bracket the load; Open reads from
				// drr.
				drq.Open(drr);
				E(0, "PDFSigner.AfterOpenDocument.PDFDocument", drq);
			} catch (Exception ex) {
				// On a load failure, drq and dsn are each passed through lj.MY, d(false) is
				// called, and the exception goes to el.c with a load-failure message.
				Object tmp_obj = drq;
				lj.MY(ref tmp_obj);
				drq = (SBPDF.TElPDFDocument)tmp_obj;
				d(false);
				tmp_obj = dsn;
				lj.MY(ref tmp_obj);
				dsn = (SBCustomCertStorage.TElCustomCertStorage)tmp_obj;
				el.c(ex, "Failed to load the file");
			}
		}
		
		/// <summary>
		/// Finishes a document opened by OpenDocument. With async and sign both true it starts an
		/// SBDC async operation and returns its state; otherwise it closes drq, signing only when
		/// sign is true, and returns null. The outer finally always releases drq and dsn and calls
		/// d with the final sign flag.
		/// </summary>
		protected SBDC.TElDCAsyncState CloseDocument(bool sign, bool async) {
			SBDC.TElDCAsyncState asyncState = null;
			Object tmp_obj;
			try {
				try {
					if (async && sign) {
						SBDC.TSBDCAsyncSignMethod asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						// remoteSettings.U() picks the async method: 1 gives PKCS#7, 0 gives
						// PKCS#1, and any other value goes to lj.H with an unsupported-method
						// message.
						if (remoteSettings.U() == 1) asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7; else if (remoteSettings.U() == 0) asyncSignMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1; else lj.H(1048578, "Unsupported async sign method");
						
						// The PSK request handler carries the key ID and secret from
						// remoteSettings so requests are authenticated.
						SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
						try {
							signatureHandler.KeyID = remoteSettings.c();
							signatureHandler.KeySecret = remoteSettings.b();
							
							string neocps = remoteSettings.dcr;
							int neocpsLength;
							// The neocps parameter is added, UTF-8 encoded, only when it is
							// non-null and non-empty.
							if (neocps != null) neocpsLength = neocps.Length; else neocpsLength = 0;
							if (neocpsLength > 0) parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8(@"neocps"), SBStrUtils.__Global.StrToUTF8(remoteSettings.dcr), 0);
							parameters.AsyncSignMethod = asyncSignMethod;
							// The full chain is requested, and the document ID ties this request
							// to the later SignAsyncEnd and ExtractAsyncData calls.
							parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							parameters.SecurityParameters.SignatureHandler = signatureHandler;
							parameters.SecurityParameters.UseAuthenticatedRequests = true;
							parameters.SecurityParameters.HashAlgorithm = remoteSettings.T;
							parameters.PublicKeyAlgorithm = remoteSettings.H;
							parameters.DocumentID = asyncDocumentId;
							// The remoteSettings.z() value is UTF-8 encoded and passed as the
							// operation's extra data.
							asyncState = drq.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(remoteSettings.z()));
						} finally {
							// Both temporary SBDC objects are passed through lj.MY whether or not
							// initiation succeeded.
							tmp_obj = parameters;
							lj.MY(ref tmp_obj);
							parameters = (SBDCSec.TElDCParameters)tmp_obj;
							tmp_obj = signatureHandler;
							lj.MY(ref tmp_obj);
							signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)tmp_obj;
						}
					} else drq.Close(sign);
				} catch (Exception ex) {
					// A failure clears sign, so the finally block reports d(false) instead of
					// success.
					sign = false;
					el.c(ex, "Failed to sign the file");
				}
			} finally {
				tmp_obj = drq;
				lj.MY(ref tmp_obj);
				drq = (SBPDF.TElPDFDocument)tmp_obj;
				d(sign);
				tmp_obj = dsn;
				lj.MY(ref tmp_obj);
				dsn = (SBCustomCertStorage.TElCustomCertStorage)tmp_obj;
				((WAh)this).v();
			}
			return asyncState;
		}
		
		/// <summary>
		/// Runs one signing pass and returns the serialized async state for async calls or an empty
		/// string otherwise. It checks preconditions, opens the document, picks or adds a signature
		/// field, fully configures a new handler, then always calls CloseDocument and
		/// ClearSigningStorage. Configuration errors leave success false, so the document is closed
		/// without signing.
		/// </summary>
		protected string SignDocument(bool external, bool async) {
			string result = null;
			try {
				// A certificate with a private key is required only for plain local signing;
				// external, async, signature type 4 (document timestamp) and signingParams.Fo()
				// all skip this check.
				if (!external && !async && !(MN().Fs() == 4) && !MN().Fo()) {
					if (signingCertificate == null) lj.H(1048578, "No signing certificate is provided");
					if (!signingCertificate.L.PrivateKeyExists) lj.H(1048581, "The certificate does not have an associated private key");
				}
				// External and async signing are both rejected for signature type 4.
				if ((external || async) && MN().Fs() == 4) lj.H(26214410, "The signature type is not supported with DC");
				
				// drx is reset before each run; y() hands it out afterwards.
				drx = lj.g();
				SBPDF.TElPDFSignature signature = null;
				
				bool success = false;
				OpenDocument();
				try {
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
					try {
						try {
							J();
							if (eventSink != null) eventSink.FireNotification(@"DocumentLoaded", "");
							SetupHandler(handler, external);
							// When an empty-field name is set, the first empty field whose
							// FullFieldName matches exactly wins, and its index replaces
							// emptyFieldIndex; with no match, the previous index stays.
							if (!lj.MA(emptyFieldName)) {
								int lastField = drq.EmptySignatureFieldCount - 1;
								int fieldIndex = 0;
								if (fieldIndex <= lastField) {
									lastField++;
									do {
										if (drq.get_EmptySignatureFields(fieldIndex).FullFieldName == emptyFieldName) {
											emptyFieldIndex = fieldIndex;
											break;
										}
										fieldIndex++;
									} while (fieldIndex != lastField);
								}
							}
							int index;
							// AddSignature without an index appends a new field; with one it fills
							// that existing empty field.
							if (emptyFieldIndex < 0) index = drq.AddSignature(); else index = drq.AddSignature(emptyFieldIndex);
							signature = drq.get_Signatures(index);
							signature.Handler = handler;
							// Widget properties are applied before the option sets, so a custom
							// font can still raise DocumentVersion.
							ApplyWidgetProperties(signature);
							drq.AssemblyOptions = assemblyOptions;
							
							handler.PAdESOptions = padesOptions;
							handler.ExtensionIdentifierMode = extensionIdentifierMode;
							signature.Options = signatureOptions;
							// Only textObjEncoding 2 gives hex encoding; every other value leaves
							// it off.
							signature.UseHexEncoding = textObjEncoding == 2;
							string customName = MN().FF();
							int customNameLength;
							if (customName != null) customNameLength = customName.Length; else customNameLength = 0;
							// An empty or null custom name from signingParams falls back to the
							// filter name Adobe.PPKLite.
							if (customNameLength > 0) handler.CustomName = MN().FF(); else handler.CustomName = @"Adobe.PPKLite";
							handler.OfflineMode = offlineMode;
							handler.HashAlgorithm = Zk.Dh(MN().FG());
							handler.UsePSS = usePSS;
							
							signingCertStorage.Clear();
							// The signing certificate goes in first, so index 0 of
							// signingCertStorage is that certificate when one is set.
							if (signingCertificate != null) signingCertStorage.Add((SBX509.TElX509Certificate)signingCertificate.L, true);
							if (ownCertificates != null) RD.a(ownCertificates, signingCertStorage, false);
							handler.CertStorage = signingCertStorage;
							// PSS parameters are set up from the first stored certificate,
							// schemeParams and the signingParams hash name.
							if (usePSS && (signingCertStorage.Count > 0))
								Zk.b(signingCertStorage[0], schemeParams, MN().FG());
							// Runs after the hash and certificates are set; for types 3 and 4 it
							// checks that a timestamp server is configured, which the block below
							// then uses.
							ApplySignatureType(MN().Fs(), ref handler);
							if (!lj.MA(timestampServer)) {
								if (SBStrUtils.__Global.StringStartsWith(timestampServer, @"http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, @"https://", true)) {
									httpTspClient.URL = timestampServer;
									httpTspClient.HashAlgorithm = Zk.Dh(MN().FG());
									handler.TSPClient = httpTspClient;
									validation.w().Fn();
									validation.f(httpClient);
									Wj(httpClient);
								} else if (SBStrUtils.__Global.StringStartsWith(timestampServer, @"virtual://", true)) {
									Zk.R(fileTspClient, timestampServer, MN().FG());
									handler.TSPClient = fileTspClient;
								} else lj.H(1048584, "Unsupported timestamp type");
							}
							else handler.TSPClient = null;
							// Known CRLs, OCSP responses and certificates are copied into the
							// handler's custom revocation info only on request.
							if (includeKnownRevocationInfo) AddKnownRevocationInfo(handler.CustomRevocationInfo);
							handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
							handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
							handler.IgnoreChainValidationErrors = validation.SI();
							handler.DeepValidation = deepValidation;
							// Signature type 3 always forces complete chain validation; other
							// types take the RS setting.
							if (MN().Fs() == 3) handler.ForceCompleteChainValidation = true; else handler.ForceCompleteChainValidation = validation.Sp();
							handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
							handler.PredefinedSignatureSize = predefinedSignatureSize;
							signature.ExtraSpace = extraSpace;
							handler.IgnoreTimestampFailure = ignoreTimestampFailure;
							handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
							// Runs last so a profile can still switch off
							// AutoCollectRevocationInfo, upgrade a basic signature or add a
							// default timestamp server.
							ApplyProfile(handler, signature);
							success = true;
						}
						catch (Exception ex)
						{
							// Any configuration error goes to el.Al while success stays false, so
							// the finally block closes the document without signing.
							el.Al(ex);
						}
					} finally {
						// The labelled E calls run only for a fully configured signature.
						if (success) {
							E(0, "PDFSigner.BeforeSign.PdfSignature", signature);
							E(0, "PDFSigner.BeforeSign.SecurityHandler", handler);
							E(0, "PDFSigner.BeforeSign.PDFDocument", drq);
						}
						
						// With success false this closes without signing even in async mode, so
						// asyncState is then null.
						SBDC.TElDCAsyncState asyncState = CloseDocument(success, async);
						Object tmp_obj = handler;
						lj.MY(ref tmp_obj);
						handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)tmp_obj;
						if (asyncState != null) {
							MemoryStream ms = new MemoryStream();
							try {
								// remoteSettings.RR() == 4 selects the JSON encoding for the async
								// state; every other value selects XML. The stream is read back as
								// UTF-8 text.
								if (remoteSettings.RR() == 4) asyncState.SaveToStream(ms, SBDCJSONEnc.__Global.DCJSONEncoding()); else asyncState.SaveToStream(ms, SBDCXMLEnc.__Global.DCXMLEncoding());
								result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(ms));
							}
							finally
							{
								tmp_obj = ms;
								lj.MY(ref tmp_obj);
								ms = (MemoryStream)tmp_obj;
							}
							tmp_obj = asyncState;
							lj.MY(ref tmp_obj);
							asyncState = (SBDC.TElDCAsyncState)tmp_obj;
						}
						else result = "";
					}
				} finally {
					// Runs even when opening or closing fails, so the signing storage and RS state
					// are always reset.
					ClearSigningStorage();
				}
			} catch (jW) {
				throw;
			} catch (Exception ex) {
				el.c(ex, "Operation failed");
			}
			return result;
		}
		
		/// <summary>
		/// Prepares a handler for signing or updating: it calls validation.y(), routes both
		/// chain-validator events to this object, and reuses collected revocation info. In external
		/// mode it also turns on remote signing, with the signature type taken from
		/// remoteSettings.U() (1 for CMS, 0 for PKCS#1, anything else to lj.H) and
		/// ExternalHashCalculation from remoteSettings.Rx().
		/// </summary>
		protected void SetupHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool external) {
			validation.y();
			handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(HandleCertValidatorPrepared);
			handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(HandleCertValidatorFinished);
			
			handler.ReuseCollectedRevocationInfo = true;
			if (external) {
				// HandleRemoteSign receives the data to sign and returns the externally produced
				// signature.
				handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(HandleRemoteSign);
				handler.RemoteSigningMode = true;
				
				if (Mv().U() == 1) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS; else if (Mv().U() == 0) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else lj.H(1048578, "Unsupported async sign method");
				handler.RemoteSigningParams.ExternalHashCalculation = remoteSettings.Rx();
			}
		}
		
		/// <summary>
		/// Empties the per-call certificate storage and calls validation.MZ(); SignDocument calls
		/// it in a finally block.
		/// </summary>
		protected void ClearSigningStorage() {
			signingCertStorage.Clear();
			validation.MZ();
		}
		
		/// <summary>
		/// Maps the numeric signature type from signingParams to a PAdES type. Types 1, 2 and 3
		/// become enhanced signatures with HandleBeforeSign attached so policy and commitment
		/// attributes can be added; 4 becomes a document timestamp; every other value stays basic.
		/// </summary>
		protected void ApplySignatureType(int sigType, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler) {
			switch (sigType) {
				case 1:
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
					break;
				case 2:
					// Type 2 needs a policy ID, a policy hash algorithm and a policy hash, each
					// non-empty; the first missing one goes to lj.H with its own message.
					string policyId = MN().FX();
					int policyIdLength;
					if (policyId != null) policyIdLength = policyId.Length; else policyIdLength = 0;
					if (policyIdLength == 0) lj.H(1048578, "PolicyID is required to create an EPES signature");
					string policyHashAlgorithm = MN().FA();
					int policyHashAlgorithmLength;
					if (policyHashAlgorithm != null) policyHashAlgorithmLength = policyHashAlgorithm.Length; else policyHashAlgorithmLength = 0;
					if (policyHashAlgorithmLength == 0) lj.H(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
					string policyHash = MN().FH();
					int policyHashLength;
					if (policyHash != null) policyHashLength = policyHash.Length; else policyHashLength = 0;
					if (policyHashLength == 0) lj.H(1048578, "PolicyHash is required to create an EPES signature");
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
					break;
				case 3:
					// Type 3 requires deepValidation on and a timestamp server configured.
					if (!deepValidation) lj.H(1048578, "DeepValidation must be switched on when creating LTV signatures");
					if (lj.MA(timestampServer)) lj.H(1048578, "No timestamp server specified");
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
					break;
				case 4:
					// A document timestamp cannot be created without a timestamp server.
					if (lj.MA(timestampServer)) lj.H(1048578, "No timestamp server specified");
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
					break;
				default:
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
					break;
			}
		}
		
		/// <summary>
		/// Copies the visual settings into a signature widget. SignDocument calls it for a new
		/// signature, Dv for a timestamp signature, and HandlePrepareSignatureWidget for each
		/// widget the library prepares.
		/// </summary>
		protected void ApplyWidgetProperties(SBPDF.TElPDFSignature sig) {
			// The last argument is true only for the default anchor; signingParams.k also gets the
			// signature and the open document.
			signingParams.k(sig, drq, positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault);
			sig.WidgetProps.UseExistingSize = true;
			sig.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
			sig.WidgetProps.AutoRotate = autoRotateSignature;
			sig.WidgetProps.PositionAnchor = positionAnchor;
			sig.WidgetProps.BackgroundPosition = backgroundPosition;
			sig.WidgetProps.BackgroundOffsetX = backgroundOffsetX;
			sig.WidgetProps.BackgroundOffsetY = backgroundOffsetY;
			string name = fontName;
			int nameLength;
			if (name != null) nameLength = name.Length; else nameLength = 0;
			// A non-empty font name embeds a custom font; document versions at or below 120 are
			// first raised to 160.
			if (nameLength > 0) {
				if (drq.DocumentVersion <= 120) drq.DocumentVersion = 160;
				AddCustomFont(fontDir, fontName, sig.WidgetProps);
			}
		}
		
		/// <summary>
		/// Adjusts a configured handler for a named profile; an empty profile changes nothing.
		/// Profiles outside the BASELINE-B/T and BR.AD_RB/RT set turn off automatic revocation
		/// collection. The remaining steps act only when the signature type is still basic.
		/// Example: profile PAdES.BASELINE-T with signature type 0 and no timestamp server keeps
		/// auto-collection, becomes an enhanced signature with HandleBeforeSign, and gets the
		/// built-in HTTP timestamp server.
		/// </summary>
		protected void ApplyProfile(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBPDF.TElPDFSignature sig) {
			if (lj.MA(profile)) return;
			
			// Names are compared case-insensitively.
			if (!(SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-B", true) || SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_1", true)))	handler.AutoCollectRevocationInfo = false;
			if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic) {
				// These profiles need an enhanced signature, so a basic one is upgraded and given
				// HandleBeforeSign.
				if (SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-B", true) || SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_2", true)) {
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
				}
				// Timestamp-bearing profiles get a built-in HTTP timestamp server when none is
				// set; a server that is already configured is kept.
				if (lj.MA(timestampServer) && (SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-T", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_2", true))) {
					httpTspClient.URL = @"https://freetsa.org/tsr";
					httpTspClient.HashAlgorithm = Zk.Dh(MN().FG());
					handler.TSPClient = httpTspClient;
					validation.w().Fn();
					validation.f(httpClient);
					Wj(httpClient);
				}
				// The two RA profiles also force complete chain validation.
				if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_2", true))handler.ForceCompleteChainValidation = true;
			}
		}
		
		/// <summary>
		/// Adds a fixed signature policy for profiles whose name starts with BR.AD_R, matched
		/// case-insensitively to one of eight known names. Each name gives a policy OID, a URI and
		/// a SHA-256 hash in hex. A name with the prefix but no match adds nothing.
		/// HandleBeforeSign calls it only when no PolicyID is set.
		/// </summary>
		protected void ApplyBrazilianPolicy(SBCMS.TElSignedCMSMessage message) {
			if (lj.MA(profile)) return;
			
			if (SBStrUtils.__Global.StringStartsWith(profile, @"BR.AD_R", true)) if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RB_v1_0", true)) AddSignaturePolicy(@"2.16.76.1.7.1.11.1", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", @"501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", message); else if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RB_v1_1", true)) AddSignaturePolicy(@"2.16.76.1.7.1.11.1.1", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", @"44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", message); else if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_0", true)) AddSignaturePolicy(@"2.16.76.1.7.1.12.1", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", message); else if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RT_v1_1", true)) AddSignaturePolicy(@"2.16.76.1.7.1.12.1.1", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", @"FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", message); else if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RC_v1_1", true)) AddSignaturePolicy(@"2.16.76.1.7.1.13.1.1", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", @"3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", message); else if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RC_v1_2", true)) AddSignaturePolicy(@"2.16.76.1.7.1.13.1.2", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", @"9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", message); else if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_1", true)) AddSignaturePolicy(@"2.16.76.1.7.1.14.1.1", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", @"2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", message); else if (SBStrUtils.__Global.StringEquals(profile, @"BR.AD_RA_v1_2", true)) AddSignaturePolicy(@"2.16.76.1.7.1.14.1.2", @"http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", @"1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", message);
		}
		
		/// <summary>
		/// Empty target for the signingParams event hooked in the constructor.
		/// </summary>
		protected void IgnoreEvent(object sender) {
		}
		
		/// <summary>
		/// Registers each new chain validator with the RS instance before validation runs.
		/// </summary>
		protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate cert) {
			validation.w(validator);
			validation.Sh().c(validator);
			E(0, "PDFSigner.AfterCertValidatorPrepared.CertValidator", validator);
			E(0, "PDFSigner.AfterCertValidatorPrepared.Certificate", cert);
		}
		
		/// <summary>
		/// Collects validation output: each validator's log text is appended to signingParams.drl,
		/// while validity and reason are overwritten, so they reflect the last validator that
		/// finished. The validator is then handed back to the RS list.
		/// </summary>
		protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate cert, SBX509.TSBCertificateValidity validity, int reason) {
			E(0, "PDFSigner.BeforCertValidatorFinished.CertValidator", validator);
			E(0, "PDFSigner.BeforCertValidatorFinished.Certificate", cert);
			signingParams.drl += validator.InternalLogger.Log.Text;
			signingParams.drk = validity;
			signingParams.q = reason;
			
			validation.Sh().U(validator);
		}
		
		/// <summary>
		/// Adds CMS attributes just before signing for enhanced signatures. An explicit PolicyID
		/// from signingParams wins, with its hash, an optional URI qualifier and an optional
		/// user-notice qualifier; without one, a BR.AD_R profile policy may be added instead.
		/// Commitments are added either way.
		/// </summary>
		protected void HandleBeforeSign(object sender, SBCMS.TElSignedCMSMessage cms) {
			string policyId = MN().FX();
			int policyIdLength;
			if (policyId != null) policyIdLength = policyId.Length; else policyIdLength = 0;
			if (policyIdLength > 0) {
				cms[0].SignaturePolicy.Included = true;
				cms[0].SignaturePolicy.Signed = true;
				// The policy ID text becomes an OID, the hash algorithm name is converted through
				// Zk.Dh and the hash text through lj.DQ.
				cms[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(MN().FX());
				cms[0].SignaturePolicy.PolicyHash.HashAlgorithm = Zk.Dh(MN().FA());
				cms[0].SignaturePolicy.PolicyHash.HashValue = lj.DQ(MN().FH());
				string uri = policyUri;
				int uriLength;
				if (uri != null) uriLength = uri.Length; else uriLength = 0;
				if (uriLength > 0) {
					int uriQualifier = cms[0].SignaturePolicy.AddQualifier();
					cms[0].SignaturePolicy[uriQualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
					cms[0].SignaturePolicy[uriQualifier].URI = policyUri;
				}
				string organization = policyNoticeOrganization;
				int organizationLength;
				if (organization != null) organizationLength = organization.Length; else organizationLength = 0;
				string explicitText = policyExplicitText;
				int explicitTextLength;
				if (explicitText != null) explicitTextLength = explicitText.Length; else explicitTextLength = 0;
				// A user notice is added when the organization or the explicit text is non-empty;
				// notice numbers are copied only into that notice.
				if (organizationLength > 0 || explicitTextLength > 0) {
					int noticeQualifier = cms[0].SignaturePolicy.AddQualifier();
					cms[0].SignaturePolicy[noticeQualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
					cms[0].SignaturePolicy[noticeQualifier].ExplicitText = policyExplicitText;
					cms[0].SignaturePolicy[noticeQualifier].Organization = policyNoticeOrganization;
					int[] numbers = policyNoticeNumbers;
					int numberCount;
					if (numbers != null) numberCount = numbers.Length; else numberCount = 0;
					int lastNumber = numberCount - 1;
					int numberIndex = 0;
					// Same bounds pattern as elsewhere: with numbers {1, 2}, last goes from 1 to 2
					// and indices 0 and 1 are added.
					if (numberIndex <= lastNumber) {
						lastNumber++;
						do {
							int added = cms[0].SignaturePolicy[noticeQualifier].AddNoticeNumber();
							cms[0].SignaturePolicy[noticeQualifier][added] = policyNoticeNumbers[numberIndex];
							numberIndex++;
						} while (numberIndex != lastNumber);
					}
				}
			}
			else ApplyBrazilianPolicy(cms);
			string commitmentList = commitments;
			int commitmentListLength;
			if (commitmentList != null) commitmentListLength = commitmentList.Length; else commitmentListLength = 0;
			if (commitmentListLength > 0) {
				cms[0].CommitmentTypeIndication.Included = true;
				cms[0].CommitmentTypeIndication.Signed = true;
				// The comma-separated list is matched entry by entry against six commitment names;
				// any other entry is added as a custom OID. Example: "ProofOfOrigin,1.2.3" sets
				// ProofOfOrigin and adds OID 1.2.3.
				string[] cts = SBStrUtils.__Global.StringSplit(commitments, ',', true);
				int ctsCount;
				if (cts != null) ctsCount = cts.Length; else ctsCount = 0;
				int lastCt = ctsCount - 1;
				int ctIndex = 0;
				if (ctIndex <= lastCt) {
					lastCt++;
					do {
						if (SBStrUtils.__Global.StringEquals(cts[ctIndex], @"ProofOfOrigin")) cms[0].CommitmentTypeIndication.ProofOfOrigin = true; else if (SBStrUtils.__Global.StringEquals(cts[ctIndex], @"ProofOfReceipt")) cms[0].CommitmentTypeIndication.ProofOfReceipt = true; else if (SBStrUtils.__Global.StringEquals(cts[ctIndex], @"ProofOfDelivery")) cms[0].CommitmentTypeIndication.ProofOfDelivery = true; else if (SBStrUtils.__Global.StringEquals(cts[ctIndex], @"ProofOfSender")) cms[0].CommitmentTypeIndication.ProofOfSender = true; else if (SBStrUtils.__Global.StringEquals(cts[ctIndex], @"ProofOfApproval")) cms[0].CommitmentTypeIndication.ProofOfApproval = true; else if (SBStrUtils.__Global.StringEquals(cts[ctIndex], @"ProofOfCreation")) cms[0].CommitmentTypeIndication.ProofOfCreation = true; else cms[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(cts[ctIndex]));
						ctIndex++;
					} while (ctIndex != lastCt);
				}
			}
		}
		
		/// <summary>
		/// Bridges the handler's remote-sign event to RequestExternalSignature; a sender of another
		/// type is passed on as null, which leaves hash and scheme empty.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] dataMessageImprint, ref byte[] returnResult) {
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
			if (sender is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler; else handler = null;
			returnResult = RequestExternalSignature(handler, dataMessageImprint);
		}
		
		protected void HandleTimestampNeeded(object Sender, System.IO.Stream DataMessageImprint, System.IO.Stream ReturnResult, ref bool Retry) {
			byte[] b = null;
			// Retry starts false and becomes true only after a response was written, so a request
			// with no answer ends without one.
			Retry = false;
			
			SBUtils.__Global.SetLength(ref b, (int)DataMessageImprint.Length);
			DataMessageImprint.Position = 0L;
			DataMessageImprint.Read(b, 0, b == null ? 0 : b.Length);
			string dataHash = lj.n(b, 0, b == null ? 0 : b.Length);
			// Cleared first so a response from an earlier request is never reused.
			timestampResponse = "";
			if (eventSink != null) eventSink.FireNotification(@"TimestampRequest", dataHash);
			string response = timestampResponse;
			int responseLength;
			if (response != null) responseLength = response.Length; else responseLength = 0;
			if (responseLength > 0) {
				try {
					b = lj.DQ(timestampResponse);
					ReturnResult.Write(b, 0, b == null ? 0 : b.Length);
					Retry = true;
				} catch (Exception) {
				}
			}
		}
		
		/// <summary>
		/// Runs for each signature widget the library prepares: it passes the signature name to
		/// signingParams, lets a listener keep or drop the widget through LastSignatureWidget, then
		/// reapplies the configured widget properties.
		/// </summary>
		protected void HandlePrepareSignatureWidget(object sender, SBPDF.TElPDFSignature sig, ref bool success) {
			signingParams.VV(sig.SignatureName);
			
			// The library's proposed value is exposed first, so a listener that ignores the
			// notification leaves it unchanged.
			lastSignatureWidget = success;
			if (eventSink != null) eventSink.FireNotification(@"SignatureWidgetPrepare", "");
			success = lastSignatureWidget;
			ApplyWidgetProperties(sig);
			E(0, "PDFSigner.SignatureWidgetPrepare.PdfSignature", sig);
		}
		
		/// <summary>
		/// The accept array is passed through unchanged so the listener can set its flag.
		/// </summary>
		protected void HandleTlsCertValidate(string host, string info, bool[] accept) {
			if (eventSink != null) eventSink.FireTLSCertValidate(host, info, accept);
		}
		
		/// <summary>
		/// Both overrides only forward to the event sink when one exists.
		/// </summary>
		protected override void Mk(bool[] recipientFound) {
			if (eventSink != null) eventSink.FireDecryptionInfoNeeded(recipientFound);
		}
		
		protected override void C(string algorithm, byte[] salt, byte[] iv, bool getKey) {
			if (eventSink != null) eventSink.FireRecipientFound(algorithm, salt, iv, getKey);
		}
		
		/// <summary>
		/// Gets a signature from the ExternalSign event for the given hash or data. The scheme
		/// string describes the input and padding: for example, PKCS#1 without PSS and with the
		/// hash computed by the library gives "InputIsHash=1;Scheme=PKCS1". RR() values 3 and 4
		/// wrap the outgoing data with Zk.J and unwrap the answer with Zk.c. Any exception yields
		/// lj.g().
		/// </summary>
		protected byte[] RequestExternalSignature(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, byte[] hashValue) {
			byte[] result;
			if (eventSink == null) {
				result = lj.g();
				return result;
			}
			
			try {
				string hashAlg = "";
				string scheme = "";
				if (handler != null) {
					hashAlg = Zk.Dp(handler.HashAlgorithm);
					// ExternalHashCalculation true means the caller gets data to hash, so
					// InputIsHash is 0; otherwise the input is already a hash.
					if (handler.RemoteSigningParams.ExternalHashCalculation) scheme = "InputIsHash=0"; else scheme = "InputIsHash=1";
					// Padding is added only for PKCS#1 remote signatures; CMS keeps just the
					// InputIsHash part.
					if (handler.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1) if (handler.UsePSS) {
							scheme += ";Scheme=PSS";
							int idx;
							// Negative or zero certificate indexes fall back to 0; with no store
							// or too few certificates, cert is null when passed to Zk.DV.
							if (handler.RemoteSigningParams.CertificateIndex > 0) idx = handler.RemoteSigningParams.CertificateIndex; else idx = 0;
							SBX509.TElX509Certificate cert;
							if (idx >= 0 && !(handler.CertStorage == null) && (handler.CertStorage.Count > idx)) cert = handler.CertStorage[idx]; else cert = null;
							scheme += Zk.DV(cert);
						}
						else scheme += @";Scheme=PKCS1";
				}
				int hashLength;
				if (hashValue != null) hashLength = hashValue.Length; else hashLength = 0;
				string data;
				if (remoteSettings.RR() == 3 || remoteSettings.RR() == 4) data = Zk.J(remoteSettings, "", hashAlg, scheme, lj.n(hashValue, 0, hashLength)); else data = lj.n(hashValue, 0, hashLength);
				// The listener writes its answer into macCodes, which lj.Ml then reads back.
				string[] macCodes = lj.Me("");
				eventSink.FireExternalSign("", hashAlg, scheme, data, macCodes);
				if (remoteSettings.RR() == 3 || remoteSettings.RR() == 4) result = lj.DQ(Zk.c(remoteSettings, lj.Ml(macCodes))); else result = lj.DQ(lj.Ml(macCodes));
			} catch (Exception) {
				result = lj.g();
			}
			return result;
		}
		
		/// <summary>
		/// Embeds a TrueType font as a Type0 composite font with Identity-H encoding and a
		/// CIDFontType2 descendant, then registers all four objects with the widget. The font file
		/// is always read from path plus fontName plus ".ttf". Metrics come from a matching ".ufm"
		/// file if one exists; for the name FreeSerif without one, from fixed values plus ".w" and
		/// ".ctg" files; otherwise the descriptor keeps its defaults.
		/// </summary>
		protected void AddCustomFont(string path, string fontName, SBPDF.TElPDFSignatureWidgetProps widgetProps) {
			byte[] cidToGidMap = null;
			SBPDF.TElPDFCompositeFont baseFont = new SBPDF.TElPDFCompositeFont();
			SBPDF.TElPDFCIDFont descendantFont = new SBPDF.TElPDFCIDFont();
			SBPDF.TElPDFCIDSystemInfo systemInfo = new SBPDF.TElPDFCIDSystemInfo();
			SBPDF.TElPDFCIDFontDescriptor descriptor = new SBPDF.TElPDFCIDFontDescriptor();
			int pathLength;
			if (path != null) pathLength = path.Length; else pathLength = 0;
			string dirPath;
			if (pathLength > 0) {
				dirPath = path;
				// A path separator is appended only when the directory does not already end with
				// one.
				if (!SBStrUtils.__Global.StringEndsWith(dirPath, new String(SBStrUtils.__Global.GetPathSeparator(), 1))) dirPath += new String(SBStrUtils.__Global.GetPathSeparator(), 1);
			} else dirPath = "";
			byte[] fileData = el.N(dirPath + fontName + @".ttf");
			descriptor.FontFile2 = fileData;
			if (lj.DX(dirPath + fontName + @".ufm")) {
				// Two bytes per code for codes 0 to 65535: 131072 bytes.
				SBUtils.__Global.SetLength(ref cidToGidMap, 65536 * 2);
				descriptor.Flags = 32;
				System.Globalization.NumberFormatInfo numberFormat = new System.Globalization.NumberFormatInfo();
				// A fixed "." decimal separator keeps ItalicAngle parsing independent of the
				// current culture.
				numberFormat.NumberDecimalSeparator = @".";
				StreamReader rdr = new StreamReader(dirPath + fontName + @".ufm");
				while (true) {
					String line = rdr.ReadLine();
					if (line == null) break;
					
					line = line.Trim();
					if (@"" == line)continue;
					
					// Lines are split on single spaces, so fields must be separated by exactly one
					// space.
					string[] pars = line.Split(' ');
					if (pars.Length < 2)continue;
					
					if (pars[0] == @"U") {
						// U lines need at least 11 fields: field 1 is the code, 4 the width, 7 the
						// glyph name and 10 the glyph index.
						if (pars.Length < 11) continue;
						int unicode = int.Parse(pars[1]);
						int width = int.Parse(pars[4]);
						if (unicode >= 0) {
							int glyphIndex = int.Parse(pars[10]);
							// Codes 0 to 65534 with a positive glyph index get a big-endian glyph
							// entry and a width. Example: code 65 with glyph 300 stores 1 and 44
							// at offsets 130 and 131.
							if (unicode >= 0 && unicode < 65535 && glyphIndex > 0) {
								cidToGidMap[unicode * 2] = (byte)(glyphIndex >> 8);
								cidToGidMap[unicode * 2 + 1] = (byte)(glyphIndex & 255);
								descendantFont.W.Add(unicode, width);
							}
							// Field 13 of the line for code 88 supplies the x-height.
							if ((pars.Length > 13) && (unicode == 88)) descriptor.XHeight = int.Parse(pars[13]);
						}
						// The first .notdef width becomes the missing width; later ones are
						// ignored.
						if ((pars[7] == ".notdef") && (descriptor.MissingWidth == 0)) descriptor.MissingWidth = width;
					}
					else if (pars[0] == @"FontName") descriptor.FontName = pars[1];
					else if (pars[0] == @"Weight") {
						// Weight sets StemV only if still 0: bold or black give 120, anything else
						// 70; a later StdVW line overrides either.
						if (descriptor.StemV == 0) {
							string wght = pars[1].ToLower();
							if (wght == @"bold" || wght == @"black") descriptor.StemV = 120; else descriptor.StemV = 70;
						}
					}
					else if (pars[0] == @"ItalicAngle") {
						descriptor.ItalicAngle = (int)double.Parse(pars[1], numberFormat);
						// Bit 64 is added when the italic angle is nonzero; bit 1 is added below
						// for fixed-pitch fonts.
						if (descriptor.ItalicAngle != 0) descriptor.Flags |= 64;
					}
					else if (pars[0] == @"Ascender") {
						descriptor.Ascent = int.Parse(pars[1]);
						// CapHeight defaults to the ascent, but an explicit CapHeight line, even
						// an earlier one, takes precedence.
						if (descriptor.CapHeight == 0) descriptor.CapHeight = descriptor.Ascent;
					}
					else if (pars[0] == @"Descender") descriptor.Descent = int.Parse(pars[1]);
					else if (pars[0] == @"IsFixedPitch") {
						if (pars[1] == @"true") descriptor.Flags |= 1;
					}
					else if (pars[0] == @"FontBBox") {
						if (pars.Length < 5) continue;
						descriptor.FontBBoxX1 = int.Parse(pars[1]);
						descriptor.FontBBoxY1 = int.Parse(pars[2]);
						descriptor.FontBBoxX2 = int.Parse(pars[3]);
						descriptor.FontBBoxY2 = int.Parse(pars[4]);
					}
					else if (pars[0] == @"CapHeight") descriptor.CapHeight = int.Parse(pars[1]);
					else if (pars[0] == @"StdVW") descriptor.StemV = int.Parse(pars[1]);
					
				}
				rdr.Close();
				// 600 is used when no .notdef width was found.
				if (descriptor.MissingWidth == 0) descriptor.MissingWidth = 600;
				descendantFont.CIDToGIDMapData = cidToGidMap;
			} else if (fontName == @"FreeSerif") {
				// Fixed FreeSerif metrics, with 700 as both the missing and default width.
				descriptor.FontName = fontName;
				descriptor.Ascent = 1166;
				descriptor.Descent = -446;
				descriptor.CapHeight = 1166;
				descriptor.Flags = 32;
				descriptor.FontBBoxX1 = -672;
				descriptor.FontBBoxY1 = -446;
				descriptor.FontBBoxX2 = 1588;
				descriptor.FontBBoxY2 = 1166;
				descriptor.ItalicAngle = 0;
				descriptor.StemV = 70;
				descriptor.MissingWidth = 700;
				descendantFont.DW = 700;
				StreamReader wreader = new StreamReader(dirPath + fontName + @".w");
				while (true) {
					string fileLine = wreader.ReadLine();
					if (fileLine == null) break;
					
					fileLine = fileLine.Trim();
					if (fileLine == "") continue;
					
					// Each ".w" line is either "code width" or "first last width"; a line with no
					// space is skipped.
					int spacePos = fileLine.IndexOf(' ');
					if (spacePos >= 0) {
						int unicode = int.Parse(fileLine.Substring(0, spacePos));
						fileLine = fileLine.Substring(spacePos + 1).Trim();
						spacePos = fileLine.IndexOf(' ');
						if (spacePos >= 0) {
							int endIndex = int.Parse(fileLine.Substring(0, spacePos));
							int width = int.Parse(fileLine.Substring(spacePos + 1));
							descendantFont.W.AddRange(unicode, endIndex, width);
						}
						else {
							int width = int.Parse(fileLine);
							descendantFont.W.Add(unicode, width);
						}
					}
				}
				wreader.Close();
				// The ".ctg" file supplies the CID-to-glyph map directly.
				cidToGidMap = el.N(dirPath + fontName + @".ctg");
				descendantFont.CIDToGIDMapData = cidToGidMap;
			}
			baseFont.BaseFont = descriptor.FontName;
			baseFont.Encoding = @"Identity-H";
			baseFont.ResourceName = "T1_0";
			// The ToUnicode CMap maps every code 0000 to FFFF onto the same Unicode value,
			// matching the Identity-H encoding.
			baseFont.ToUnicode = SBUtils.__Global.BytesOfString("%!PS-Adobe-3.0 Resource-CMap\r\n" +
				"%%BeginResource: CMap " + fontName + "-Map-Name\r\n" +
				"%%Title: (" + fontName + "-Map-Name Adobe UCS 0)\r\n" +
				"%%Version: 1\r\n" +
				"/CIDInit /ProcSet findresource begin\r\n" +
				"12 dict begin\r\n" +
				"begincmap\r\n" +
				"/CIDSystemInfo 3 dict dup begin\r\n" +
				"/Registry (Adobe) def\r\n" +
				"/Ordering (UCS) def\r\n" +
				"/Supplement 0 def\r\n" +
				"end def\r\n" +
				"/CMapName /" + fontName + "-Map-Name def\r\n" +
				"/CMapVersion 1 def\r\n" +
				"/CMapType 0 def\r\n" +
				"/WMode 0 def\r\n" +
				"1 begincodespacerange\r\n" +
				"<0000> <FFFF>\r\n" +
				"endcodespacerange\r\n" +
				"1 beginbfrange\r\n" +
				"<0000> <FFFF> <0000>\r\n" +
				"endbfrange\r\n" +
				"endcmap\r\n" +
				"CMapName currentdict /CMap defineresource pop\r\n" +
				"end\r\n" +
				"end\r\n" +
				"%%EndResource\r\n" +
				"%%EOF");
			baseFont.DescendantFonts = descendantFont;
			systemInfo.Registry = @"Adobe";
			systemInfo.Ordering = @"UCS";
			descendantFont.Subtype = @"CIDFontType2";
			descendantFont.BaseFont = descriptor.FontName;
			descendantFont.CIDSystemInfo = systemInfo;
			descendantFont.FontDescriptor = descriptor;
			widgetProps.AddFont(baseFont);
			widgetProps.AddFont(descendantFont);
			widgetProps.AddFontObject(systemInfo);
			widgetProps.AddFontObject(descriptor);
		}
		
		/// <summary>
		/// Returns "center", or the two offsets as text joined by one space.
		/// </summary>
		protected string GetBackgroundPosition() {
			if (backgroundPosition == SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter) return "center"; else return this.MG().WZ(backgroundOffsetX) + " " + this.MG().WZ(backgroundOffsetY);
		}
		
		/// <summary>
		/// Accepts an empty value, "center" or "centre" (any case) for centered placement; anything
		/// else must be exactly two space-separated numbers, which become the X and Y offsets with
		/// custom placement. "10 20" gives offsets 10 and 20. Other counts go to lj.H.
		/// </summary>
		protected void SetBackgroundPosition(string Value) {
			string s = lj.DB(lj.MB(Value));
			if (lj.MA(s) || SBStrUtils.__Global.StringEquals(s, @"center", true) || SBStrUtils.__Global.StringEquals(s, @"centre", true)) {
				backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCenter;
				return;
			}
			string[] values = SBStrUtils.__Global.StringSplit(s, ' ', true);
			int valueCount;
			if (values != null) valueCount = values.Length; else valueCount = 0;
			if (valueCount != 2) lj.H(1048580, "Invalid value");
			
			backgroundOffsetX = this.MG().g(values[0], 0.0);
			backgroundOffsetY = this.MG().g(values[1], 0.0);
			backgroundPosition = SBPDF.TSBPDFWidgetBackgroundPosition.pbpCustom;
		}
		
		/// <summary>
		/// Text form of positionAnchor; any unlisted value reads as "default".
		/// </summary>
		protected string GetPositionAnchor() {
			if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft) return "bottom-left";
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight) return "bottom-right";
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft) return "top-left";
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight) return "top-right";
			else if (positionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter) return "center"; else return "default";
		}
		
		/// <summary>
		/// Case-insensitive inverse of GetPositionAnchor; empty means default, "centre" is also
		/// accepted, and unknown text goes to lj.H.
		/// </summary>
		protected void SetPositionAnchor(string Value) {
			string s = lj.DB(lj.MB(Value));
			if (lj.MA(s) || SBStrUtils.__Global.StringEquals(s, @"default", true)) positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault;
			else if (SBStrUtils.__Global.StringEquals(s, @"center", true) || SBStrUtils.__Global.StringEquals(s, @"centre", true)) positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaCenter;
			else if (SBStrUtils.__Global.StringEquals(s, @"bottom-left", true)) positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomLeft;
			else if (SBStrUtils.__Global.StringEquals(s, @"bottom-right", true)) positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaBottomRight;
			else if (SBStrUtils.__Global.StringEquals(s, @"top-left", true)) positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopLeft;
			else if (SBStrUtils.__Global.StringEquals(s, @"top-right", true)) positionAnchor = SBPDF.TSBPDFWidgetPositionAnchor.ppaTopRight; else lj.H(1048580, "Invalid value");
		}
		
		public string N() { return drt; }
		
		public void o(string value) { drt = value; }
		
		public System.IO.Stream v() { return drv; }
		
		public void J(System.IO.Stream value) { drv = value; }
		
		/// <summary>
		/// drx is reset at the start of each signing or update run.
		/// </summary>
		public byte[] y() { return drx; }
		
		public kQ K() { return signingCertificate; }
		
		/// <summary>
		/// Whatever certificate is held goes through lj.MY first; a non-null value is then cloned
		/// into a fresh kQ, so later changes to the caller's object are not seen.
		/// </summary>
		public void H(kQ value) {
			Object tmp_obj = signingCertificate;
			lj.MY(ref tmp_obj);
			signingCertificate = (kQ)tmp_obj;
			
			if (value != null) {
				signingCertificate = new kQ();
				value.L.Clone((SBX509.TElX509Certificate)signingCertificate.L, true);
			}
		}
		
		public kk x() { return certificates; }
		
		/// <summary>
		/// Assigning the current list, or the owned list itself, does nothing. Any other list is
		/// copied into ownCertificates with Wn, and certificates points back at it; null clears the
		/// owned list and sets certificates to null.
		/// </summary>
		public void d(kk value) {
			if (ReferenceEquals(value, certificates) || ReferenceEquals(value, ownCertificates))
				return;
			
			if (value != null) {
				ownCertificates.Wn((ll)value);
				certificates = ownCertificates;
			} else {
				ownCertificates.Clear();
				
				certificates = null;
			}
		}
		
		public string E() { return timestampServer; }
		
		public void b(string value) { timestampServer = value; }
		
		public WAO w() { return signingParams; }
		
		/// <summary>
		/// Copies the given parameters into the existing object with Wp instead of replacing it.
		/// </summary>
		public void z(WAO value) { signingParams.Wp((le)value); }
		
		public int z() { return signatureIndex; }
		
		public void wL(int value) { signatureIndex = value; }
		
		public bool qt() { return offlineMode; }
		
		public void ww(bool value) { offlineMode = value; }
		
		public int qq() { return emptyFieldIndex; }
		
		public void wI(int value) { emptyFieldIndex = value; }
		
		public string qD() { return emptyFieldName; }
		
		public void wM(string value) { emptyFieldName = value; }
		
		public string qM() { return asyncDocumentId; }
		
		public void wF(string value) { asyncDocumentId = value; }
		
		/// <summary>
		/// The validation-related accessors from here on read and write RS state directly.
		/// </summary>
		public int qR() { return validation.SV(); }
		
		public void wV(int value) { validation.y(value); }
		
		public bool qc() { return validation.SI(); }
		
		public void ws(bool value) { validation.VJ(value); }
		
		public string qP() { return signingParams.Fd(); }
		
		public void wU(string value) { signingParams.VE(value); }
		
		public kk qA() { return validation.SD(); }
		
		public void wQ(kk value) { validation.I(value); }
		
		public kk qb() { return validation.Sk(); }
		
		public void wN(kk value) { validation.s(value); }
		
		public kk qh() { return validation.Sy(); }
		
		public void wo(kk value) { validation.T(value); }
		
		public kR qj() { return validation.SR(); }
		
		public void wJ(kR value) { validation.b(value); }
		
		public ku qS() { return validation.Sn(); }
		
		public void we(ku value) { validation.H(value); }
		
		public bool qi() { return includeKnownRevocationInfo; }
		
		public void wX(bool value) { includeKnownRevocationInfo = value; }
		
		/// <summary>
		/// Same field as qi/wX; both pairs are exposed through the X and ef_ properties.
		/// </summary>
		public bool qN() { return includeKnownRevocationInfo; }
		
		public void wA(bool value) { includeKnownRevocationInfo = value; }
		
		public bool qv() { return deepValidation; }
		
		public void wH(bool value) { deepValidation = value; }
		
		public bool qy() { return autoCollectRevocationInfo; }
		
		public void wd(bool value) { autoCollectRevocationInfo = value; }
		
		public bool qK() { return validation.Sp(); }
		
		public void wG(bool value) { validation.VQ(value); }
		
		public bool qx() { return includeRevocationInfoToAdbeAttribute; }
		
		public void wt(bool value) { includeRevocationInfoToAdbeAttribute = value; }
		
		/// <summary>
		/// Numeric form of the size estimation strategy: basic 0, smart 1, smart with trial
		/// timestamp 2, predefined size 3.
		/// </summary>
		public int qE() {
			switch (sizeEstimationStrategy) {
				case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic:
					return 0;
				case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart:
					return 1;
				case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp:
					return 2;
				case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize:
					return 3;
				default:
					return 0;
			}
		}
		
		/// <summary>
		/// Inverse of qE; values outside 0 to 3 go to lj.H and leave the strategy unchanged.
		/// </summary>
		public void wk([lk("PDFSignatureSizeEstimationStrategy")] int value) {
			switch (value) {
				case 0:
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
					break;
				case 1:
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
					break;
				case 2:
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
					break;
				case 3:
					sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
					break;
				default:
					lj.H(1048580, "Unsupported signature size estimation strategy");
					break;
			}
		}
		
		public int qu() { return predefinedSignatureSize; }
		
		public void wC(int value) { predefinedSignatureSize = value; }
		
		public int qG() { return extraSpace; }
		
		public void wb(int value) { extraSpace = value; }
		
		public bool ql() { return ignoreTimestampFailure; }
		
		public void wR(bool value) { ignoreTimestampFailure = value; }
		
		public Zp qF() { return remoteSettings; }
		
		public eD qO() { return validation.SB(); }
		
		public VZ qw() { return validation.Sl(); }
		
		public eY qz() { return validation.SU(); }
		
		public kk Dq() { return validation.P(); }
		
		public void wp(kk value) { validation.E(value); }
		
		public kk Dc() { return validation.r(); }
		
		public string DP() { return signingParams.sd(); }
		
		public string Db() { return profile; }
		
		public void wY(string value) { profile = value; }
		
		/// <summary>
		/// Reads a named setting as text. Names known to the RS instance are answered there first,
		/// then this class's names (case-insensitive), and anything else falls through to the base
		/// class.
		/// </summary>
		protected override string Wh(string name) {
			int j = 0;
			string s1 = null;
			
			string result = null;
			if (validation.WV(name)) result = validation.We(name);
			else if (SBStrUtils.__Global.StringEquals(name, @"IgnoreChainValidationErrors", true)) result = this.MG().WZ(validation.SI());
			else if (SBStrUtils.__Global.StringEquals(name, @"IncludeKnownRevocationInfoToSignature", true) ||
			         SBStrUtils.__Global.StringEquals(name, @"IncludeKnownRevInfoToSignature", true) ||
			         SBStrUtils.__Global.StringEquals(name, @"IncludeRevocationInfo", true)) result = this.MG().WZ(ef_);
			else if (SBStrUtils.__Global.StringEquals(name, @"DeepValidation", true)) result = this.MG().WZ(Q);
			else if (SBStrUtils.__Global.StringEquals(name, @"AutoCollectRevocationInfo", true)) result = this.MG().WZ(W);
			else if (SBStrUtils.__Global.StringEquals(name, @"IncludeRevocationInfoToAdbeAttribute", true)) result = this.MG().WZ(eg_);
			else if (SBStrUtils.__Global.StringEquals(name, @"SignatureSizeEstimationStrategy", true)) result = this.MG().WZ(t);
			else if (SBStrUtils.__Global.StringEquals(name, @"PredefinedSignatureSize", true)) result = this.MG().WZ(ei_);
			else if (SBStrUtils.__Global.StringEquals(name, @"ExtraSpace", true)) result = this.MG().WZ(D);
			else if (SBStrUtils.__Global.StringEquals(name, @"IgnoreTimestampFailure", true)) result = this.MG().WZ(ej_);
			else if (SBStrUtils.__Global.StringEquals(name, @"UsePSS", true)) result = this.MG().WZ(usePSS);
			else if (SBStrUtils.__Global.StringEquals(name, @"EmptyFullFieldName", true)) result = this.MG().WZ(ek_);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyURI", true)) result = this.MG().WZ(policyUri);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyUNOrganization", true)) result = this.MG().WZ(policyNoticeOrganization);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyUNNumbers", true)) result = this.MG().WZ(policyNoticeNumbers);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyExplicitText", true)) result = this.MG().WZ(policyExplicitText);
			else if (SBStrUtils.__Global.StringEquals(name, @"Commitments", true)) result = this.MG().WZ(commitments);
			else if (SBStrUtils.__Global.StringEquals(name, @"CustomTextCount", true)) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText.Count);
			else if (SBStrUtils.__Global.StringStartsWith(name, @"CustomText", true)) {
				// "CustomText" is 10 characters long; the rest of the name goes to WQp.a with the
				// current count, which gives the entry index j and the sub-name s1. An empty
				// sub-name means Text.
				string s0 = SBStrUtils.__Global.StringRemove(name, 0, 10);
				WQp.a(s0, signingParams.S.WidgetProps.CustomText.Count, ref j, ref s1);
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"Text") || SBStrUtils.__Global.StringIsEmpty(s1)) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText[j].Text);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontSizeX") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontX")) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText[j].FontSizeX);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontSizeY") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontY")) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText[j].FontSizeY);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"X")) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText[j].X);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"Y")) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText[j].Y);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontResourceName") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"ResourceName")) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText[j].FontResourceName);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"CustomData") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"Data")) result = this.MG().WZ(signingParams.S.WidgetProps.CustomText[j].CustomData);
				else lj.H(1048580, "Invalid property name");
			}
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColor", true)) result = this.MG().WZ(transparentColor);
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColorX", true)) result = this.MG().WZ(transparentColorX);
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColorY", true)) result = this.MG().WZ(transparentColorY);
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColorDelta", true)) result = this.MG().WZ(transparentColorDelta);
			else if (SBStrUtils.__Global.StringEquals(name, @"TextObjEncoding", true)) result = this.MG().WZ(textObjEncoding);
			else if (SBStrUtils.__Global.StringEquals(name, @"FontDir", true)) result = this.MG().WZ(fontDir);
			else if (SBStrUtils.__Global.StringEquals(name, @"FontName", true)) result = this.MG().WZ(fontName);
			else if (SBStrUtils.__Global.StringEquals(name, @"CollectRevInfoForTimestamps", true)) result = this.MG().WZ(collectRevInfoForTimestamps);
			else if (SBStrUtils.__Global.StringEquals(name, @"AssemblyOptions", true)) result = this.MG().WZ(WAe.x(assemblyOptions));
			else if (SBStrUtils.__Global.StringEquals(name, @"SignatureOptions", true)) result = this.MG().WZ(WAe.U(signatureOptions));
			else if (SBStrUtils.__Global.StringEquals(name, @"PAdESOptions", true)) result = this.MG().WZ(WAe.d(padesOptions));
			else if (SBStrUtils.__Global.StringEquals(name, @"ExtensionIdentifierMode", true)) result = this.MG().WZ(WAe.c(extensionIdentifierMode));
			else if (SBStrUtils.__Global.StringEquals(name, @"UseLegacyVisualStyle", true)) result = this.MG().WZ(useLegacyVisualStyle);
			else if (SBStrUtils.__Global.StringEquals(name, @"AutoRotateSignature", true)) result = this.MG().WZ(autoRotateSignature);
			else if (SBStrUtils.__Global.StringEquals(name, @"PositionAnchor", true)) result = this.MG().WZ(GetPositionAnchor());
			else if (SBStrUtils.__Global.StringEquals(name, @"BackgroundPosition", true)) result = this.MG().WZ(GetBackgroundPosition());
			else if (SBStrUtils.__Global.StringEquals(name, @"SchemeParams", true)) result = this.MG().WZ(schemeParams);
			else if (SBStrUtils.__Global.StringEquals(name, @"AsyncDocumentID", true)) result = this.MG().WZ(asyncDocumentId);
			else if (SBStrUtils.__Global.StringEquals(name, @"TimestampResponse", true)) result = this.MG().WZ(timestampResponse);
			else if (SBStrUtils.__Global.StringEquals(name, @"LastSignatureWidget", true)) result = this.MG().WZ(lastSignatureWidget);
			else result = base.Wh(name);
			// Every branch leaves its value in result.
			return result;
		}
		
		/// <summary>
		/// Writes a named setting from text, with the same precedence as Wh: RS names first, then
		/// this class, then the base class.
		/// </summary>
		protected override void R(string name, string value) {
			int j = 0;
			string s1 = null;
			
			if (validation.WV(name)) validation.WM(name, value);
			else if (SBStrUtils.__Global.StringEquals(name, @"IgnoreChainValidationErrors", true)) validation.VJ(MG().J(value, validation.SI()));
			else if (SBStrUtils.__Global.StringEquals(name, @"IncludeKnownRevocationInfoToSignature", true) ||
			         SBStrUtils.__Global.StringEquals(name, @"IncludeKnownRevInfoToSignature", true) ||
			         SBStrUtils.__Global.StringEquals(name, @"IncludeRevocationInfo", true)) ef_ = this.MG().J(value, ef_);
			else if (SBStrUtils.__Global.StringEquals(name, @"DeepValidation", true)) Q = this.MG().J(value, Q);
			else if (SBStrUtils.__Global.StringEquals(name, @"AutoCollectRevocationInfo", true)) W = this.MG().J(value, W);
			else if (SBStrUtils.__Global.StringEquals(name, @"IncludeRevocationInfoToAdbeAttribute", true)) eg_ = this.MG().J(value, eg_);
			else if (SBStrUtils.__Global.StringEquals(name, @"SignatureSizeEstimationStrategy", true)) t = this.MG().WF(value, t);
			else if (SBStrUtils.__Global.StringEquals(name, @"PredefinedSignatureSize", true)) ei_ = this.MG().WF(value, ei_);
			else if (SBStrUtils.__Global.StringEquals(name, @"ExtraSpace", true)) D = this.MG().WF(value, D);
			else if (SBStrUtils.__Global.StringEquals(name, @"IgnoreTimestampFailure", true)) ej_ = this.MG().J(value, ej_);
			else if (SBStrUtils.__Global.StringEquals(name, @"UsePSS", true)) usePSS = this.MG().J(value, false);
			else if (SBStrUtils.__Global.StringEquals(name, @"EmptyFullFieldName", true)) ek_ = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyURI", true)) policyUri = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyUNOrganization", true)) policyNoticeOrganization = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyUNNumbers", true)) policyNoticeNumbers = this.MG().I(value, new int[0]);
			else if (SBStrUtils.__Global.StringEquals(name, @"PolicyExplicitText", true)) policyExplicitText = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"Commitments", true)) commitments = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"CustomTextCount", true)) {
				// Resizing: new entries are appended with empty text and arguments 1, 1 and 7, and
				// entries are deleted from the end until the count matches.
				j = this.MG().WF(value, 0);
				while (j > signingParams.S.WidgetProps.CustomText.Count) signingParams.S.WidgetProps.CustomText.Add("", 1, 1, 7);
				while (j < signingParams.S.WidgetProps.CustomText.Count) signingParams.S.WidgetProps.CustomText.Delete(signingParams.S.WidgetProps.CustomText.Count - 1);
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, @"CustomText", true)) {
				// Same name parsing as in Wh, against the current entry count.
				string s0 = SBStrUtils.__Global.StringRemove(name, 0, 10);
				WQp.a(s0, signingParams.S.WidgetProps.CustomText.Count, ref j, ref s1);
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"Text") || SBStrUtils.__Global.StringIsEmpty(s1)) signingParams.S.WidgetProps.CustomText[j].Text = this.MG().d(value);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontSizeX") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontX")) signingParams.S.WidgetProps.CustomText[j].FontSizeX = this.MG().g(value, 0);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontSizeY") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontY")) signingParams.S.WidgetProps.CustomText[j].FontSizeY = this.MG().g(value, 0);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"X")) signingParams.S.WidgetProps.CustomText[j].X = this.MG().g(value, 0);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"Y")) signingParams.S.WidgetProps.CustomText[j].Y = this.MG().g(value, 0);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"FontResourceName") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"ResourceName")) signingParams.S.WidgetProps.CustomText[j].FontResourceName = this.MG().d(value);
				else if (SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"CustomData") || SBStrUtils.__Global.StringEqualsIgnoreCase(s1, @"Data")) signingParams.S.WidgetProps.CustomText[j].CustomData = this.MG().d(value);
				else lj.H(1048580, "Invalid property name");
			}
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColor", true)) {
				// Setting a color clears both coordinates, so only one of the two selection
				// methods is in effect.
				transparentColor = this.MG().WF(value, -1);
				if (transparentColor != -1) {
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColorX", true)) {
				// A coordinate of 0 or more fills a missing partner with 0; for example, X = 5
				// while Y is -1 gives (5, 0). A negative value resets both to -1.
				transparentColorX = this.MG().WF(value, -1);
				if (transparentColorX > -1) {
					if (transparentColorY == -1) transparentColorY = 0;
				}
				else {
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColorY", true)) {
				transparentColorY = this.MG().WF(value, -1);
				if (transparentColorY > -1) {
					if (transparentColorX == -1) transparentColorX = 0;
				}
				else {
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (SBStrUtils.__Global.StringEquals(name, @"TransparentColorDelta", true)) {
				transparentColorDelta = this.MG().WF(value, 0);
				// Negative deltas are raised to 0.
				if (transparentColorDelta < 0) transparentColorDelta = 0;
			}
			else if (SBStrUtils.__Global.StringEquals(name, @"TextObjEncoding", true)) textObjEncoding = this.MG().WF(value, textObjEncoding);
			else if (SBStrUtils.__Global.StringEquals(name, @"FontDir", true)) fontDir = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"FontName", true)) fontName = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"CollectRevInfoForTimestamps", true)) collectRevInfoForTimestamps = this.MG().J(value, collectRevInfoForTimestamps);
			else if (SBStrUtils.__Global.StringEquals(name, @"AssemblyOptions", true)) assemblyOptions = WAe.m(this.MG().d(value));
			else if (SBStrUtils.__Global.StringEquals(name, @"SignatureOptions", true)) signatureOptions = WAe.g(this.MG().d(value));
			else if (SBStrUtils.__Global.StringEquals(name, @"PAdESOptions", true)) padesOptions = WAe.I(this.MG().d(value));
			else if (SBStrUtils.__Global.StringEquals(name, @"ExtensionIdentifierMode", true)) extensionIdentifierMode = WAe.H(this.MG().d(value));
			else if (SBStrUtils.__Global.StringEquals(name, @"UseLegacyVisualStyle", true)) useLegacyVisualStyle = this.MG().J(value, useLegacyVisualStyle);
			else if (SBStrUtils.__Global.StringEquals(name, @"AutoRotateSignature", true)) autoRotateSignature = this.MG().J(value, autoRotateSignature);
			else if (SBStrUtils.__Global.StringEquals(name, @"PositionAnchor", true)) SetPositionAnchor(this.MG().d(value));
			else if (SBStrUtils.__Global.StringEquals(name, @"BackgroundPosition", true)) SetBackgroundPosition(this.MG().d(value));
			else if (SBStrUtils.__Global.StringEquals(name, @"SchemeParams", true)) schemeParams = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"AsyncDocumentID", true)) asyncDocumentId = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"TimestampResponse", true)) timestampResponse = this.MG().d(value);
			else if (SBStrUtils.__Global.StringEquals(name, @"LastSignatureWidget", true)) lastSignatureWidget = this.MG().J(value, lastSignatureWidget);
			else base.R(name, value);
		}
		
		/// <summary>
		/// Passes each owned helper object through lj.MY before calling base.MS.
		/// </summary>
		public override void MS() {
			Object tmp_obj = remoteSettings;
			lj.MY(ref tmp_obj);
			remoteSettings = (Zp)tmp_obj;
			tmp_obj = httpTspClient;
			lj.MY(ref tmp_obj);
			httpTspClient = (SBHTTPTSPClient.TElHTTPTSPClient)tmp_obj;
			tmp_obj = httpClient;
			lj.MY(ref tmp_obj);
			httpClient = (SBHTTPSClient.TElHTTPSClient)tmp_obj;
			tmp_obj = fileTspClient;
			lj.MY(ref tmp_obj);
			fileTspClient = (SBTSPClient.TElFileTSPClient)tmp_obj;
			tmp_obj = signingParams;
			lj.MY(ref tmp_obj);
			signingParams = (WAO)tmp_obj;
			tmp_obj = signingCertificate;
			lj.MY(ref tmp_obj);
			signingCertificate = (kQ)tmp_obj;
			tmp_obj = ownCertificates;
			lj.MY(ref tmp_obj);
			ownCertificates = (kk)tmp_obj;
			tmp_obj = signingCertStorage;
			lj.MY(ref tmp_obj);
			signingCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)tmp_obj;
			tmp_obj = validation;
			lj.MY(ref tmp_obj);
			validation = (RS)tmp_obj;
			base.MS();
		}
		
		/// <summary>
		/// Public entry points map onto SignDocument: Sign is local, SignExternal asks the event
		/// sink for the signature, and SignAsyncBegin returns the serialized async state.
		/// </summary>
		[lh(@"Sign")]
		public void Dj() {
			SignDocument(false, false);
		}
		
		[lh(@"SignExternal")]
		public void Di() {
			SignDocument(true, false);
		}
		
		[lh(@"SignAsyncBegin")]
		public string DN() {
			string result = "";
			
			result = SignDocument(false, true);
			return result;
		}
		
		/// <summary>
		/// Second async step: rebuilds the SBDC state from the string, the async document ID and
		/// the JSON flag (RR() == 4), then completes the operation on drr with a fresh handler that
		/// only carries the timestamp client. Handler, state and document go through lj.MY in the
		/// finally block, followed by d(success).
		/// </summary>
		[lh(@"SignAsyncEnd")]
		public void wz(string asyncState) {
			drx = lj.g();
			((WAh)this).b();
			// Must use the same document ID and encoding as SignAsyncBegin for the state to be
			// read back.
			SBDC.TElDCAsyncState state = Zi.x(asyncState, asyncDocumentId, remoteSettings.RR() == 4);
			drq = new SBPDF.TElPDFDocument();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
			bool success = false;
			try {
				// Same server-prefix choice as SignDocument; the HTTP branch keeps whatever hash
				// algorithm the client last had.
				if (!lj.MA(timestampServer)) {
					if (SBStrUtils.__Global.StringStartsWith(timestampServer, @"http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, @"https://", true)) {
						httpTspClient.URL = timestampServer;
						handler.TSPClient = httpTspClient;
						Wj(httpClient);
					}
					else if (SBStrUtils.__Global.StringStartsWith(timestampServer, @"virtual://", true)) {
						Zk.R(fileTspClient, timestampServer, signingParams.FG());
						handler.TSPClient = fileTspClient;
					}
					else lj.H(1048584, "Unsupported timestamp type");
				}
				else handler.TSPClient = null;
				E(0, "PDFSigner.BeforeCompleteAsync.SecurityHandler", handler);
				E(0, "PDFSigner.BeforeCompleteAsync.PDFDocument", drq);
				drq.CompleteAsyncOperation(drr, state, handler);
				success = true;
			} catch (Exception ex) {
				
				el.c(ex, "Failed to sign the file");
				
			} finally {
				Object tmp_obj = handler;
				lj.MY(ref tmp_obj);
				handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)tmp_obj;
				tmp_obj = state;
				lj.MY(ref tmp_obj);
				state = (SBDC.TElDCAsyncState)tmp_obj;
				tmp_obj = drq;
				lj.MY(ref tmp_obj);
				drq = (SBPDF.TElPDFDocument)tmp_obj;
				d(success);
			}
		}
		
		/// <summary>
		/// Extends the existing signature at signatureIndex: it collects revocation data through
		/// sig.Update, then, when a timestamp server applies, appends a document timestamp
		/// signature that reuses the same handler. CloseDocument always runs with success set only
		/// after every step completed.
		/// </summary>
		[lh(@"Update")]
		public void Dv() {
			bool success = false;
			
			drx = lj.g();
			OpenDocument();
			try {
				J();
				if (eventSink != null) eventSink.FireNotification(@"DocumentLoaded", "");
				// Fails when signatureIndex is not below SignatureCount, and for signatures whose
				// handler is not a PAdES public-key handler.
				if (drq.SignatureCount <= signatureIndex) lj.H(26214408, "The file is not signed");
				SBPDF.TElPDFSignature sig = drq.get_Signatures(signatureIndex);
				if (!(sig.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) lj.H(26214409, "Cannot update this type of signature");
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = sig.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
				SetupHandler(handler, false);
				handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
				handler.IgnoreChainValidationErrors = validation.SI();
				handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
				
				// The two .Update profiles force revocation collection on.
				if (SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-LT.Update", true) || SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-LTA.Update", true)) 	handler.AutoCollectRevocationInfo = true;
				
				if (includeKnownRevocationInfo) AddKnownRevocationInfo(handler.CustomRevocationInfo);
				
				try {
					E(0, "PDFSigner.BeforeUpdate.PdfSignature", sig);
					E(0, "PDFSigner.BeforeUpdate.SecurityHandler", handler);
					sig.Update();
				} catch (Exception ex) {
					
					// Failures of Update go to el.Al; control continues to the timestamp step.
					el.Al(ex);
				}
				
				string s = timestampServer;
				// The LTA.Update profile falls back to the built-in HTTP timestamp server when
				// none is set.
				if (lj.MA(s) && SBStrUtils.__Global.StringEquals(profile, @"PAdES.BASELINE-LTA.Update", true)) s = @"https://freetsa.org/tsr";
				if (!lj.MA(s)) {
					int i = drq.AddSignature();
					sig = drq.get_Signatures(i);
					// The handler of the existing signature is switched to document-timestamp mode
					// and attached to the new signature.
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
					sig.Handler = handler;
					if (SBStrUtils.__Global.StringStartsWith(s, @"http://", true) || SBStrUtils.__Global.StringStartsWith(s, @"https://", true)) {
						httpTspClient.URL = s;
						handler.TSPClient = httpTspClient;
						httpTspClient.HashAlgorithm = Zk.Dh(MN().FG());
						validation.w().Fn();
						validation.f(httpClient);
					}
					else if (SBStrUtils.__Global.StringStartsWith(s, @"virtual://", true)) {
						Zk.R(fileTspClient, s, MN().FG());
						handler.TSPClient = fileTspClient;
					}
					else lj.H(1048584, "Unsupported timestamp type");
					ApplyWidgetProperties(sig);
					drq.AssemblyOptions = assemblyOptions;
					
					handler.PAdESOptions = padesOptions;
					handler.ExtensionIdentifierMode = extensionIdentifierMode;
					sig.Options = signatureOptions;
					sig.UseHexEncoding = textObjEncoding == 2;
					string customName = signingParams.FF();
					int customNameLength;
					if (customName != null) customNameLength = customName.Length; else customNameLength = 0;
					if (customNameLength > 0) handler.CustomName = signingParams.FF(); else handler.CustomName = @"Adobe.PPKLite";
					handler.OfflineMode = offlineMode;
					handler.HashAlgorithm = Zk.Dh(signingParams.FG());
					handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
					handler.DeepValidation = deepValidation;
					handler.ForceCompleteChainValidation = validation.Sp();
					handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
					handler.PredefinedSignatureSize = predefinedSignatureSize;
					sig.ExtraSpace = extraSpace;
					handler.IgnoreTimestampFailure = ignoreTimestampFailure;
				}
				
				// SigningTime is stamped on whichever signature sig points to last: the new
				// timestamp signature if one was added, otherwise the updated one.
				sig.SigningTime = SBUtils.__Global.DateTimeUtcNow();
				E(0, "PDFSigner.BeforeSaveDocument.PdfSignature", sig);
				E(0, "PDFSigner.BeforeSaveDocument.SecurityHandler", handler);
				E(0, "PDFSigner.BeforeSaveDocument.PDFDocument", drq);
				
				success = true;
			}
			finally {
				CloseDocument(success, false);
			}
		}
		
		/// <summary>
		/// Reads the additional data stored in an async state without opening a document; the state
		/// and a temporary handler are each passed through lj.MY on the way out, whether or not
		/// extraction succeeds.
		/// </summary>
		[lh(@"ExtractAsyncData")]
		public string IL(string asyncState) {
			SBDC.TElDCAsyncState state = Zi.x(asyncState, asyncDocumentId, remoteSettings.RR() == 4);
			
			try {
				E(0, "PDFSigner.BeforeExtractAsyncData.AsyncState", state);
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler tempHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				try {
					E(0, "PDFSigner.BeforeExtractAsyncData.Handler", tempHandler);
					return SBStrUtils.__Global.UTF8ToStr(SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(tempHandler, state));
				}
				finally
				{
					Object tmp_obj = tempHandler;
					lj.MY(ref tmp_obj);
					tempHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)tmp_obj;
				}
				
			}
			finally {
				Object tmp_obj = state;
				lj.MY(ref tmp_obj);
				state = (SBDC.TElDCAsyncState)tmp_obj;
			}
			
		}
		
		/// <summary>
		/// Property wrappers around the getter and setter pairs; Wh and R read and write the
		/// settings through them.
		/// </summary>
		[ln]protected bool X { get { return qi(); } set { wX(value); } }
		
		[ln]protected bool ef_ { get { return qN(); } set { wA(value); } }
		
		[ln]protected bool Q { get { return qv(); } set { wH(value); } }
		
		[ln]protected bool W { get { return qy(); } set { wd(value); } }
		
		[ln]protected bool eg_ { get { return qx(); } set { wt(value); } }
		
		[ln]protected bool eh_ { get { return qK(); } set { wG(value); } }
		
		[ln]protected int t { get { return qE(); } set { wk(value); } }
		
		[ln]protected int ei_ { get { return qu(); } set { wC(value); } }
		
		[ln]protected int D { get { return qG(); } set { wb(value); } }
		
		[ln]protected bool ej_ { get { return ql(); } set { wR(value); } }
		
		[ln]protected string ek_ { get { return qD(); } set { wM(value); } }
		
		[ln]protected string el_ { get { return qM(); } set { wF(value); } }
		
		/// <summary>
		/// MN is the same object as signingParams, and Mv is the same object as remoteSettings.
		/// </summary>
		public WAO MN() { return w(); }
		public Zp Mv() { return qF(); }
		
		/// <summary>
		/// Every instance returns the single shared eI instance.
		/// </summary>
		public override lV.IW MG() { return sbx200m.WAt.eI.Instance; }
		
		
		/// <summary>
		/// Writes a fixed signature policy into the first signer of message: the OID, a SHA-256
		/// hash converted from hex text, and a URI qualifier. A user-notice qualifier is added as
		/// well when an organization or explicit text is set, with the configured notice numbers
		/// copied in order.
		/// </summary>
		private void AddSignaturePolicy(string policyID, string uri, string policyHash, SBCMS.TElSignedCMSMessage message) {
			message[0].SignaturePolicy.Included = true;
			message[0].SignaturePolicy.Signed = true;
			message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyID);
			message[0].SignaturePolicy.PolicyHash.HashAlgorithm = Zk.Dh(@"SHA256");
			message[0].SignaturePolicy.PolicyHash.HashValue = lj.DQ(policyHash);
			int qual = message[0].SignaturePolicy.AddQualifier();
			message[0].SignaturePolicy[qual].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
			message[0].SignaturePolicy[qual].URI = uri;
			
			int organizationLength;
			if (policyNoticeOrganization != null) organizationLength = policyNoticeOrganization.Length; else organizationLength = 0;
			int explicitTextLength;
			if (policyExplicitText != null) explicitTextLength = policyExplicitText.Length; else explicitTextLength = 0;
			if (organizationLength > 0 || explicitTextLength > 0) {
				qual = message[0].SignaturePolicy.AddQualifier();
				message[0].SignaturePolicy[qual].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
				message[0].SignaturePolicy[qual].ExplicitText = policyExplicitText;
				message[0].SignaturePolicy[qual].Organization = policyNoticeOrganization;
				
				int numberCount;
				if (policyNoticeNumbers != null) numberCount = policyNoticeNumbers.Length; else numberCount = 0;
				int lastNumber = numberCount - 1;
				int numberIndex = 0;
				if (numberIndex <= lastNumber) {
					lastNumber++;
					do {
						int added = message[0].SignaturePolicy[qual].AddNoticeNumber();
						message[0].SignaturePolicy[qual][added] = policyNoticeNumbers[numberIndex];
						numberIndex++;
					} while (numberIndex != lastNumber);
				}
				
			}		
		}
		
		/// <summary>
		/// Factory registered for this class: MO reports the type and i creates a new instance for
		/// an owner and root; the static constructor creates the single Instance.
		/// </summary>
		public class eI : WAp.en {
			public eI() {}
			
			public override Type MO() { return typeof(sbx200m.WAt); }
			
			static eI() { Instance = new sbx200m.WAt.eI(); }
			
			public override object i(object owner, object root) { return new sbx200m.WAt(owner, root); }
			
			internal static readonly WAt.eI Instance;
		}
		
	}
}
