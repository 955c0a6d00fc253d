/*
 * Signs, time-stamps, upgrades, verifies and removes signatures on binary, OpenXML, OpenXPS and
 * OpenDocument files held in fyi. dXu's J(bool, bool) picks one signature handler per document
 * format and sets its digest, signed parts and XAdES processor. It then signs directly, through
 * the external-sign callback, or by producing an async state that SignAsyncBegin serializes and
 * SignAsyncEnd later completes against the last handler. dXt adds XAdES signer setup plus
 * timestamp and upgrade of existing signatures, and dXw verifies each handler in turn or removes
 * signatures. Parameters are read from epp cast to dXC, and per-signature work switches epq to one
 * entry and resets it to epp afterwards.
 */
using System;
using SBDC;
using SBOffice;
using SBOfficeSecurity;
using SBOfficeXMLCore;
using SBPublicKeyCrypto;
using SBXMLAdESIntf;
using SBXMLSig;
using SBDCSec;
using SBStrUtils;
using SBX509;
using SBDCJSONEnc;
using SBMessages;
using SBCustomCertStorage;

namespace sbx240K
{
	/// <summary>Provides a base implementation of an Office document signer.</summary>
	[an("OfficeQuickSigner", 4359, "")]
	public class dXu : dXG
	{
		/// <summary>
		/// Errors go to emh when it is set, otherwise to fyo; when neither is set, nothing is
		/// fired.
		/// </summary>
		protected override void YU(int ErrorCode, string Notification) {
			if (emh != null) emh.FireError(ErrorCode, Notification);
			else if (fyo != null) fyo.FireError(ErrorCode, Notification);
		}
		
		// Reports a non-critical event that has occurred in the component.
		protected override void Yn(string EventName, string Message) {
			// Uses the same order as errors: emh first, then fyo.
			if (emh != null) emh.FireNotification(EventName, Message);
			else if (fyo != null) fyo.FireNotification(EventName, Message);
		}
		
		/// <summary>
		/// Passes the certificate identifiers and URLs through emh cast to dXX when emh is set,
		/// else through fyo.
		/// </summary>
		protected override void p(string IssuerRDN, string SerialNumber, string SubjectRDN, string KeyID, string[] URLs) {
			if (emh != null) (emh as dXX).FireExternalSign(IssuerRDN, SerialNumber, SubjectRDN, KeyID, URLs);
			else if (fyo != null) fyo.FireExternalSign(IssuerRDN, SerialNumber, SubjectRDN, KeyID, URLs);
		}
		
		/// <summary>
		/// Set by gm only when the owner passed to the constructor is a dXr; dXt always clears it.
		/// </summary>
		protected dXr fyo;
		
		/// <summary>
		/// True while SignExternal runs; b reads it during the handler's prepare event to decide
		/// whether to hook remote signing.
		/// </summary>
		protected bool U;
		
		/// <summary>
		/// Called once from the constructor with the owner, before emi is set; owners of any other
		/// type leave fyo null.
		/// </summary>
		protected virtual void gm(object Sender) {
			if (Sender is dXr) fyo = (dXr)(Sender);
		}
		
		/// <summary>
		/// Backs the OfficeSignatureType property C; for binary documents J(bool, bool) takes the
		/// CryptoAPI handler only when this value is 1.
		/// </summary>
		public int V() { return ((dXC)epp).C; }
		
		public void y(int value) { ((dXC)epp).C = value; }
		
		/// <summary>
		/// This pair and the accessor pairs below forward straight to the dXC object in epp and
		/// keep no state of their own.
		/// </summary>
		public string A() {
			return ((dXC)epp).pr();
		}
		
		public void X(string value) {
			((dXC)epp).E(value);
		}
		
		public bool O() {
			return ((dXC)epp).E();
		}
		
		public void N(bool value) {
			((dXC)epp).T(value);
		}
		
		public bool y() {
			return ((dXC)epp).X();
		}
		
		public void d(bool value) {
			((dXC)epp).b(value);
		}
		
		public bool W() {
			return ((dXC)epp).Q();
		}
		
		public void L(bool value) {
			((dXC)epp).c(value);
		}
		
		/// <summary>
		/// Sets ekl to 1 on the shared parameters; the dXt constructor runs after this and replaces
		/// it with 6.
		/// </summary>
		public dXu(object AOwner, object ACollection) : base(AOwner, ACollection) {
			gm(AOwner);
			emi = "OfficeSigner";
			((dXC)epp).ekl = 1;
		}
		
		public override void vo() { base.vo(); }
		
		/// <summary>
		/// Shared body of Sign, SignExternal and SignAsyncBegin: it opens the document, builds and
		/// configures a format-specific handler, signs or starts an async sign, and closes the
		/// document. It returns the async state only when Async is true and returns null otherwise.
		/// </summary>
		protected SBDC.TElDCAsyncState J(bool DetachedSignature, bool Async) {
			dXu signer = this;
			SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler osh = null;
			SBDC.TElDCAsyncState result = null;
			
			// emo and xsgp.eqa are reset and xsgp.pD is called before gK, so no values from an
			// earlier call carry into this one.
			emo = Qe.u();
			sbx240K.dXC xsgp = (sbx240K.dXC)(epp);
			xsgp.pD();
			xsgp.eqa = Qe.u();
			gK();
			// Stored in a field because b reads it later, from inside the handler's
			// OnPrepareSignature callback.
			U = DetachedSignature;
			// Only a plain local sign needs a certificate with a private key here; external and
			// async signing do the private-key step elsewhere.
			if ((!U) && (!Async)) {
				// The condition holds when epg is missing or when epg.fL() returns nothing.
				if (zs.dB(epg) ? !zs.dB(epg.fL()) : true) Qe.y(1048578, "No signing certificate is provided");
				if (!epg.fL().PrivateKeyExists) Qe.y(1048581, "The certificate does not have an associated private key");
			}
			SBDCSec.TElDCClientPSKRequestSignatureHandler vcc = null;
			SBDCSec.TElDCParameters prms = null;
			bool done = false;
			// The document is opened before Signable is read; an unsignable document is closed
			// with O(false) before the error is reported.
			signer.V(true);
			if (!fyi.Signable) {
				signer.O(false);
				Qe.y(24117251, "The document cannot be signed");
			}
			try {
				// E compares the selected signature type with the loaded format; for example, type
				// 3 on a binary document fails here.
				if (!signer.E()) Qe.y(1048578, "Selected signature type cannot be used with the document format");
				// Only async method index 0 (PKCS#1) is accepted; any other index reports an error
				// before any request objects are created.
				if (Async) {
					SBDC.TSBDCAsyncSignMethod Meth = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					if (epk.Ja() == 0) Meth = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
					else Qe.y(1048578, "Unsupported async sign method");
					vcc = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
					prms = new SBDCSec.TElDCParameters();
					string cps = epk.S;
					int cpsLength;
					// A null string counts as length 0, so the "neocps" parameter is added only
					// when epk.S is non-empty.
					if (cps != null) cpsLength = cps.Length;
					else cpsLength = 0;
					if (cpsLength > 0) prms.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(epk.S), 0);
					vcc.KeyID = epk.Jb();
					vcc.KeySecret = epk.Jg();
					prms.AsyncSignMethod = Meth;
					// Asks the remote side to return the full certificate chain, not just the
					// signing certificate.
					prms.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
					prms.SecurityParameters.SignatureHandler = vcc;
					prms.SecurityParameters.UseAuthenticatedRequests = true;
					prms.SecurityParameters.HashAlgorithm = epk.v;
					prms.PublicKeyAlgorithm = epk.eym;
					prms.DocumentID = epk.JO();
				}
				// Any exception raised while building the handler or signing is passed to zs.u
				// with "Failed to sign data", so it does not reach the finally block as a raw
				// exception.
				try {
					signer.P(true);
					// The first else belongs to the C == 1 test and the second to the
					// BinaryDocument test. A binary document therefore gets the CryptoAPI handler
					// when C is 1 and the XML handler for any other C.
					if (zs.dB(fyi.BinaryDocument)) if (xsgp.C == 1) {
							// The CryptoAPI handler does not support SignExternal, so detached
							// mode is rejected for it.
							if (U) Qe.y(1048578, "The operation is not supported for this signature type");
							SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler osh1 = new SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler(null);
							fyi.AddSignature(osh1, true);
							osh1.SignTime = ((vp)xsgp).v;
							osh1.ExpireTime = xsgp.q;
							osh1.Certificate = epg.fL();
							// Copies the chain certificates from eph into the handler's
							// intermediate store so they can be embedded with the signature.
							dfY.q(eph, osh1.IntermediateCertificatesStorage, false);
							// Hooks fire with the document first and then with the handler, both
							// before Sign or InitiateAsyncSign, so callers can adjust either one.
							signer.J(0, emi + ".BeforeSign.OfficeDocument", (object)(fyi));
							signer.J(0, emi + ".BeforeSign.OfficeBinaryCryptoAPISignatureHandler", (object)(osh1));
							if (Async) result = osh1.InitiateAsyncSign(prms, SBStrUtils.__Global.StrToUTF8(epk.JM()));
							else osh1.Sign();
						}
						else {
							SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler osh2 = new SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler(null);
							fyi.AddSignature(osh2, true);
							// Attaching b here lets SignExternal switch the XML signer to remote
							// signing when the handler prepares it.
							osh2.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(b);
							osh2.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(dda.LB(xsgp.eqb));
							signer.J(osh2.SignatureInfoV1);
							osh2.OwnXAdESProcessor = true;
							osh2.XAdESProcessor = pD();
							signer.J(0, emi + ".BeforeSign.OfficeDocument", (object)(fyi));
							signer.J(0, emi + ".BeforeSign.OfficeBinaryXMLSignatureHandler", (object)(osh2));
							// With exactly one certificate in epj, the single-certificate overload
							// is used; a synchronous sign then takes epg.fL() instead of epj[0].
							// Two or more certificates pass the whole list.
							if (Async) if (epj.Count == 1) result = osh2.InitiateAsyncSign(prms, epj[0], true, SBStrUtils.__Global.StrToUTF8(epk.JM()));
								else result = osh2.InitiateAsyncSign(prms, epj, SBStrUtils.__Global.StrToUTF8(epk.JM()));
							else if (epj.Count == 1) osh2.Sign(epg.fL());
							else osh2.Sign(epj);
						}
					else if (zs.dB(fyi.OpenXMLDocument)) {
							if ((xsgp.fyf < 0) ? false : ((xsgp.fyf >= fyi.OpenXMLDocument.SignatureLineCount) ? true : zs.dB(fyi.OpenXMLDocument[xsgp.fyf].SignatureHandler))) Qe.y(1048578, "Signature line index is out of bounds");
							// An unsigned workbook whose calculation mode is not Manual is
							// switched to Manual before signing; workbooks that already have
							// signatures keep their mode.
							if ((!(fyi.IsSigned) && (fyi.OpenXMLDocument.DocumentType == SBOpenXMLSignature.TSBOfficeOpenXMLType.otWorkbook)) && (fyi.OpenXMLDocument.WorkbookCalculationMode != SBOffice.TSBOfficeWorkbookCalculationMode.Manual)) fyi.OpenXMLDocument.WorkbookCalculationMode = SBOffice.TSBOfficeWorkbookCalculationMode.Manual;
							osh = new SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler(null);
							fyi.AddSignature(osh, true);
							osh.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(b);
							osh.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(dda.LB(xsgp.eqb));
							// When xsgp.v is true the whole package is signed; otherwise only the
							// main office document part is.
							if (xsgp.v) osh.AddDocument();
							else osh.AddPart(fyi.OpenXMLDocument.OfficeDocumentPart);
							if (xsgp.x) osh.AddCoreProperties();
							signer.J(osh.SignatureInfoV1);
							// "#auto" keeps the handler's own SignatureId; any other value
							// replaces it.
							if (xsgp.o != "#auto") osh.SignatureId = xsgp.o;
							if (!Qe.W(xsgp.fye)) osh.SignaturePartName = xsgp.fye;
							// Binding the handler to the chosen signature line happens only after
							// the bounds check above has passed.
							if (xsgp.fyf >= 0) fyi.OpenXMLDocument[xsgp.fyf].SignatureHandler = osh;
							osh.OwnXAdESProcessor = true;
							osh.XAdESProcessor = pD();
							signer.J(0, emi + ".BeforeSign.OfficeDocument", (object)(fyi));
							signer.J(0, emi + ".BeforeSign.OfficeOpenXMLSignatureHandler", (object)(osh));
							// OpenXML embeds the certificate InSignature, while the OpenXPS branch
							// below uses InCertificatePart.
							if (Async) if (epj.Count == 1) result = osh.InitiateAsyncSign(prms, epj[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(epk.JM()));
								else result = osh.InitiateAsyncSign(prms, epj, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InSignature, SBStrUtils.__Global.StrToUTF8(epk.JM()));
							else if (epj.Count == 1) osh.Sign(epg.fL());
							else osh.Sign(epj);
						}
						else if (zs.dB(fyi.OpenXPSDocument)) {
							// OpenXPS always signs the whole document and adds core properties and
							// the signature origin only when the dXC flags ask for them.
							SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler osh3 = new SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler(null);
							fyi.AddSignature(osh3, true);
							osh3.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(b);
							osh3.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(dda.LB(xsgp.eqb));
							osh3.AddDocument();
							if (xsgp.Q()) osh3.AddCoreProperties();
							if (xsgp.X()) osh3.AddSignatureOrigin();
							if (xsgp.o != "#auto") osh3.SignatureId = xsgp.o;
							if (!Qe.W(xsgp.fye)) osh3.SignaturePartName = xsgp.fye;
							osh3.OwnXAdESProcessor = true;
							osh3.XAdESProcessor = pD();
							signer.J(0, emi + ".BeforeSign.OfficeDocument", (object)(fyi));
							signer.J(0, emi + ".BeforeSign.OfficeOpenXPSSignatureHandler", (object)(osh3));
							if (Async) if (epj.Count == 1) result = osh3.InitiateAsyncSign(prms, epj[0], SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(epk.JM()));
								else result = osh3.InitiateAsyncSign(prms, epj, SBOfficeSecurity.TSBOfficeOpenXMLEmbedCertificate.InCertificatePart, SBStrUtils.__Global.StrToUTF8(epk.JM()));
							else if (epj.Count == 1) osh3.Sign(epg.fL());
							else osh3.Sign(epj);
						}
						else if (zs.dB(fyi.OpenDocument)) {
							// OpenDocument has no core-properties or part-name options; only the
							// signature id can be set.
							SBOfficeSecurity.TElOpenOfficeSignatureHandler osh4 = new SBOfficeSecurity.TElOpenOfficeSignatureHandler(null);
							fyi.AddSignature(osh4, true);
							osh4.OnPrepareSignature += new SBOfficeSecurity.TSBOfficeXMLPrepareSignatureEvent(b);
							osh4.DigestMethod = SBXMLSec.__Global.HashAlgorithmToDigestMethod(dda.LB(xsgp.eqb));
							osh4.AddDocument();
							if (xsgp.o != "#auto") osh4.SignatureId = xsgp.o;
							osh4.OwnXAdESProcessor = true;
							osh4.XAdESProcessor = pD();
							signer.J(0, emi + ".BeforeSign.OfficeDocument", (object)(fyi));
							signer.J(0, emi + ".BeforeSign.OpenOfficeSignatureHandler", (object)(osh4));
							if (Async) if (epj.Count == 1) result = osh4.InitiateAsyncSign(prms, epj[0], SBStrUtils.__Global.StrToUTF8(epk.JM()));
								else result = osh4.InitiateAsyncSign(prms, epj, SBStrUtils.__Global.StrToUTF8(epk.JM()));
							else if (epj.Count == 1) osh4.Sign(epg.fL());
							else osh4.Sign(epj);
						}
						else Qe.y(24117250, "Unsupported document format");
					signer.J(0, emi + ".AfterSign.OfficeDocument", (object)(fyi));
				}
				catch (System.Exception ex) {
					zs.u(ex, "Failed to sign data");
				}
				// Reached after the inner catch as well; s later receives this flag as its
				// completion argument.
				done = true;
			}
			finally {
				{
					// This cleanup runs on every exit path, including when async setup never ran
					// and prms and vcc are still null.
					object __temp_object = prms;
					Qe.G(ref __temp_object);
					prms = (SBDCSec.TElDCParameters)__temp_object;
				}
				{
					object __temp_object = vcc;
					Qe.G(ref __temp_object);
					vcc = (SBDCSec.TElDCClientPSKRequestSignatureHandler)__temp_object;
				}
				// The document is closed with the completion flag before W runs.
				signer.s(done);
				((vn)signer).W();
			}
			// In async mode this is the state from InitiateAsyncSign, which SignAsyncBegin then
			// serializes.
			return result;
		}
		
		/// <summary>
		/// The base signer adds no XAdES processor; dXt overrides this to build one from the
		/// parameters.
		/// </summary>
		protected virtual SBXMLAdESIntf.TElXAdESSigner pD() {
			return null;
		}
		
		/// <summary>
		/// Signature types 1 and 2 need a binary document, 3 OpenXML, 4 OpenXPS and 5 OpenDocument;
		/// any other value matches every format.
		/// </summary>
		protected bool E() {
			switch (((dXC)epp).l) {
				case 1:
				case 2:
					return fyi.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.Binary;
				case 3:
					return fyi.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.OpenXML;
				case 4:
					return fyi.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.OpenXPS;
				case 5:
					return fyi.DocumentFormat == SBOffice.TSBOfficeDocumentFormat.OpenDocument;
				default:
					return true;
			}
		}
		
		/// <summary>
		/// Copies the configured signature info from fyd into the handler's own SignatureInfoV1.
		/// </summary>
		protected void J(SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 Info) {
			Info.Assign(((dXC)epp).fyd);
		}
		
		/// <summary>
		/// Runs when a handler prepares its XML signer. Outside SignExternal it does nothing; in
		/// external mode it sets PKCS#1 remote signing, takes the external-hash setting from epk
		/// and routes OnRemoteSign to d.
		/// </summary>
		protected void b(object Sender, SBXMLSig.TElXMLSigner Signer) {
			dXu signer = this;
			if (U) {
				if (signer.LT().Ja() == 0) Signer.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else Qe.y(1048578, "Unsupported async sign method");
				Signer.RemoteSigningParams.ExternalHashCalculation = epk.JY();
				Signer.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.d);
			}
		}
		
		/// <summary>Signs the document.</summary>
		[aJ("Sign")]
		public void J() {
			dXu signer = this;
			try {
				signer.J(false, false);
			}
			catch (Qr) {
				// Qr exceptions propagate unchanged; every other exception goes to zs.u.
				throw;
			}
			catch (System.Exception ex) {
				zs.u(ex, "Failed to sign data");
			}
		}
		
		/// <summary>Signs the document using an external signing facility.</summary>
		[aJ("SignExternal")]
		public void T() {
			dXu signer = this;
			try {
				// Detached mode without async: the private-key checks are skipped and b enables
				// remote signing.
				signer.J(true, false);
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception ex) {
				zs.u(ex, "Failed to sign data");
			}
		}
		
		/// <summary>Initiates the asynchronous signing operation and returns the serialized request state.</summary>
		[aJ("SignAsyncBegin")]
		public string b() {
			dXu signer = this;
			string result = null;
			try {
				SBDC.TElDCAsyncState state = null;
				try {
					// Async mode skips the local certificate checks, and the handler remains in
					// the document for SignAsyncEnd to complete.
					state = signer.J(false, true);
					System.IO.MemoryStream stream = new System.IO.MemoryStream();
					try {
						// When epk.Ju() is 4 the state is written as JSON, otherwise as XML; the
						// bytes are then decoded as UTF-8 into the returned string.
						if (epk.Ju() == 4) state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
						else state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
						result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
					}
					finally {
						{
							object __temp_object = stream;
							Qe.G(ref __temp_object);
							stream = (System.IO.MemoryStream)__temp_object;
						}
					}
				}
				finally {
					{
						object __temp_object = state;
						Qe.G(ref __temp_object);
						state = (SBDC.TElDCAsyncState)__temp_object;
					}
				}
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception ex) {
				zs.u(ex, "Failed to sign data");
			}
			return result;
		}
		
		/// <summary>Completes the asynchronous signing operation.</summary>
		/// <param name="AsyncReply">The serialized response state.</param>
		[aJ("SignAsyncEnd")]
		public void P(string AsyncReply) {
			dXu signer = this;
			try {
				bool done = false;
				signer.V(true);
				try {
					SBDC.TElDCAsyncState state = ddQ.h(AsyncReply, epk.JO(), epk.Ju() == 4);
					try {
						// A document with no handlers has nothing to complete, so this is reported
						// before any handler is read.
						if (fyi.SignatureHandlerCount <= 0) Qe.y(24117258, "No signature found to complete the asynchronous signing");
						try {
							// The handler at the highest index is taken as the one SignAsyncBegin
							// left pending.
							SBOffice.TElOfficeCustomSignatureHandler handler = fyi[fyi.SignatureHandlerCount - 1];
							signer.J(0, emi + ".BeforeCompleteAsyncSign.SignatureHandler", (object)(handler));
							// The XAdES processor is not part of the async state, so a fresh one
							// from pD is attached, matching what J(bool, bool) set before
							// InitiateAsyncSign.
							if (handler is SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler) {
								SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler xmlHandler = handler as SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler;
								xmlHandler.OwnXAdESProcessor = true;
								xmlHandler.XAdESProcessor = pD();
							}
							else if (handler is SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler) {
								SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler binaryHandler = handler as SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler;
								binaryHandler.OwnXAdESProcessor = true;
								binaryHandler.XAdESProcessor = pD();
							}
							else if (handler is SBOfficeSecurity.TElOpenOfficeSignatureHandler) {
								SBOfficeSecurity.TElOpenOfficeSignatureHandler openOfficeHandler = handler as SBOfficeSecurity.TElOpenOfficeSignatureHandler;
								openOfficeHandler.OwnXAdESProcessor = true;
								openOfficeHandler.XAdESProcessor = pD();
							}
							fyi.CompleteAsyncSign(handler, state);
						}
						catch (System.Exception ex) {
							zs.u(ex, "Failed to sign data");
						}
					}
					finally {
						{
							object __temp_object = state;
							Qe.G(ref __temp_object);
							state = (SBDC.TElDCAsyncState)__temp_object;
						}
						((vn)signer).W();
					}
					// Only set once the state has been released, so O saves the document only
					// after a full completion.
					done = true;
				}
				finally {
					signer.O(done);
				}
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception ex) {
				zs.u(ex, "Operation failed");
			}
		}
		
		/// <summary>Extracts the additional data from an asynchronous response state.</summary>
		/// <param name="AsyncReply">The serialized response state.</param>
		[aJ("ExtractAsyncData")]
		public string b(string AsyncReply) {
			dXu signer = this;
			string result = null;
			try {
				SBDC.TElDCAsyncState state = ddQ.h(AsyncReply, epk.JO(), epk.Ju() == 4);
				try {
					signer.J(0, emi + ".BeforeExtractAsyncData.AsyncState", (object)(state));
					byte[] data = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
					result = SBStrUtils.__Global.UTF8ToStr(data);
				}
				finally {
					{
						object __temp_object = state;
						Qe.G(ref __temp_object);
						state = (SBDC.TElDCAsyncState)__temp_object;
					}
				}
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception ex) {
				zs.u(ex, "Operation failed");
			}
			return result;
		}
		
		/// <summary>Specifies the Office signature type.</summary>
		[az("OfficeSignatureType")]
		public int C {
			// Reads and writes the dXC value through V and y.
			get {
				return this.V();
			}
			set {
				this.y(value);
			}
		}
		
		#region Overriden base members to support the reflection API.
		/// <summary>
		/// The common creation handler used by the reflection API.
		/// </summary>
		public override QH.Xe vl() { return NL.L; }
		/// <summary>
		/// The common creation handler used by the reflection API.
		/// </summary>
		public class NL : dXG.Nd
		{
			/// <summary>
			/// A single shared factory instance is returned by vl; w builds a new dXu from the
			/// owner and collection.
			/// </summary>
			internal static readonly dXu.NL L = new dXu.NL();  public NL() { }
			public override System.Type vf() { return typeof(dXu); }
			/// <summary>
			/// Creates an instance that belongs to a certain namespace and has a given parent.
			/// </summary>
			public override object w(object value, object parent) { return new dXu(value, parent); }
		}
		
		#endregion
	}
	
	/// <summary>
	/// Full signer: it fires events only through an owner of type dXX, builds XAdES signers, and
	/// adds Open, Close, Timestamp and Upgrade on top of the dXu signing paths.
	/// </summary>
	[an("OfficeSigner", 4355, "")]
	/// <summary>Implements an Office document signer.</summary>
	public class dXt : dXu {
		/// <summary>
		/// Clears fyo so YU, Yn and p route only through emh, which is set when the owner is a dXX.
		/// </summary>
		protected override void gm(object Sender) {
			fyo = null;
			if (Sender is dXX) emh = (dXX)Sender;
		}
		
		protected override void gU(bool[] Continue) {
			if (emh != null) (emh as dXX).FireDocumentLoaded(Continue);
		}
		
		protected override void o(string CAUrl, string ReqContentType, string[] out_AdditionalHeaders, bool[] Continue) {
			if (emh != null) (emh as dXX).FireTimestampRequest(CAUrl, ReqContentType, out_AdditionalHeaders, Continue);
		}
		
		/// <summary>
		/// Reports an error when neither vJ.s nor vJ.h accepts the XAdES level, and returns null
		/// (plain XML signature) when vJ.s accepts it. Otherwise it creates and configures a XAdES
		/// signer.
		/// </summary>
		protected override SBXMLAdESIntf.TElXAdESSigner pD() {
			dXt signer = this;
			
			sbx240K.dXC localParams = (sbx240K.dXC)(epp);
			if (!vJ.s(((vr)localParams).x) ? !vJ.h(((vr)localParams).x) : false) Qe.y(1048578, "Invalid XAdES level");
			if (vJ.s(((vr)localParams).x)) return null;
			signer.P(true);
			((vn)signer).h();
			SBXMLAdESIntf.TElXAdESSigner result = new SBXMLAdESIntf.TElXAdESSigner(null);
			try {
				// If configuration fails, the new signer is released before the exception is
				// rethrown, so no half-built signer is handed to a handler.
				signer.s(result, localParams.eqb);
			}
			catch (System.Exception) {
				{
					object __temp_object = result;
					Qe.G(ref __temp_object);
					result = (SBXMLAdESIntf.TElXAdESSigner)__temp_object;
				}
				throw;
			}
			// Callers get the signer after this hook has seen it, and the handler then owns it
			// because OwnXAdESProcessor is set.
			signer.J(0, emi + ".AfterPrepareSigner.XAdESSigner", (object)(result));
			return result;
		}
		
		/// <summary>Provides the component's current parameters, settings, and customizations.</summary>
		public dXC T() {
			return (dXC)this.epp;
		}
		
		/// <summary>
		/// Runs after the dXu constructor, so ekl ends as 6 and emi stays "OfficeSigner".
		/// </summary>
		public dXt(object AOwner, object ACollection) : base(AOwner, ACollection) {
			emi = "OfficeSigner";
			((dXC)epp).ekl = 6;
		}
		
		public override void vo() { base.vo(); }
		
		/// <summary>Opens a document.</summary>
		[aJ("Open")]
		public void X() {
			dXt signer = this;
			signer.V(true);
		}
		
		/// <summary>Closes a document.</summary>
		/// <param name="Save">A Boolean value that defines whether the document is to be saved on exit.</param>
		[aJ("Close")]
		public void J(bool Save) {
			dXt signer = this;
			signer.O(Save);
		}
		
		/// <summary>Obtains a trusted time-stamp token for an existing signature.</summary>
		/// <param name="SignatureRef">Identifies the signature to extend with the timestamp value.</param>
		/// <param name="Kind">The kind of timestamp to add.</param>
		[aJ("Timestamp")]
		public void J(string SignatureRef, int Kind) {
			dXt signer = this;
			
			if (Qe.W(eoy)) Qe.y(1048578, "No timestamp server specified");
			try {
				emo = Qe.u();
				gK();
				elv = false;
				bool done = false;
				signer.V(true);
				try {
					// An unresolved reference gives a negative index; after vJ.h runs, any index
					// outside 0 to count-1 is reported as unloadable.
					int Index = epm.vn(vJ.J(SignatureRef));
					if (Index < 0) vJ.h();
					if (((Index < 0) ? true : Index >= fyi.SignatureHandlerCount)) Qe.X("Failed to load signature data");
					epq = epm.vo(Index);
					
					sbx240K.dXC x = (sbx240K.dXC)(epq);
					
					SBOffice.TElOfficeCustomSignatureHandler sh = fyi[Index];
					SBXMLAdESIntf.TElXAdESVerifier verif = signer.I(sh);
					if (!zs.dB(verif)) Qe.X("Unsupported signature type");
					// Only signatures whose stored level passes vJ.h can take a timestamp.
					if (!vJ.h(((vr)x).x)) Qe.y(1048579, "The signature is not a XAdES signature");
					signer.X(verif);
					signer.X(verif, (vr)x, Kind);
					// elv is cleared at the start, so k runs and done becomes true only if the
					// timestamp step marked a change; otherwise O(false) closes without saving.
					if (elv) {
						signer.k(sh);
						done = true;
					}
					// When fym is above 1, the entry at Index is processed again after the change.
					if (fym > 1) signer.J(Index);
				}
				finally {
					signer.O(done);
					epq = epp;
				}
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception e) {
				zs.u(e, "Operation failed");
			}
		}
		
		/// <summary>Upgrades an existing signature.</summary>
		/// <param name="SignatureRef">Identifies the signature to upgrade.</param>
		/// <param name="Kind">The kind of upgrade to perform.</param>
		[aJ("Upgrade")]
		public void b(string SignatureRef, int Kind) {
			dXt signer = this;
			
			try {
				emo = Qe.u();
				gK();
				elv = false;
				bool done = false;
				signer.V(true);
				try {
					int Index = epm.vn(vJ.J(SignatureRef));
					if (Index < 0) vJ.h();
					if (((Index < 0) ? true : Index >= fyi.SignatureHandlerCount)) Qe.X("Failed to load signature data");
					epq = epm.vo(Index);
					
					sbx240K.dXC x = (sbx240K.dXC)(epq);
					
					SBOffice.TElOfficeCustomSignatureHandler sh = fyi[Index];
					SBXMLAdESIntf.TElXAdESVerifier verif = signer.I(sh);
					if (!zs.dB(verif)) Qe.X("Unsupported signature type");
					if (!vJ.h(((vr)x).x)) Qe.y(1048579, "The signature is not a XAdES signature");
					signer.X(verif);
					((vn)signer).h();
					try {
						signer.t(verif, (vr)x, Kind);
					}
					finally {
						((vn)signer).W();
					}
					if (elv) {
						signer.k(sh);
						done = true;
					}
					if (fym > 1) signer.J(Index);
				}
				finally {
					signer.O(done);
					epq = epp;
				}
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception e) {
				zs.u(e, "Operation failed");
			}
		}
		
		#region Overriden base members to support the reflection API.
		/// <summary>
		/// The common creation handler used by the reflection API.
		/// </summary>
		public override QH.Xe vl() { return NP.U; }
		/// <summary>
		/// The common creation handler used by the reflection API.
		/// </summary>
		public class NP : dXu.NL
		{
			internal static readonly dXt.NP U = new dXt.NP();  public NP() { }
			public override System.Type vf() { return typeof(dXt); }
			/// <summary>
			/// Creates an instance that belongs to a certain namespace and has a given parent.
			/// </summary>
			public override object w(object value, object parent) { return new dXt(value, parent); }
		}
		
		#endregion
	}
	
	/// <summary>
	/// Verifier: it opens documents without signing, checks each signature in order, and can remove
	/// one or all signatures.
	/// </summary>
	[an("OfficeVerifier", 4356, "")]
	public class dXw : dXG {
		protected override void gU(bool[] Continue) {
			if (emh != null) (emh as dXi).FireDocumentLoaded(Continue);
		}
		
		/// <summary>
		/// epf starts true and becomes the default Complete setting when Open is called from
		/// elsewhere.
		/// </summary>
		public dXw(object AOwner, object ACollection) : base(AOwner, ACollection) {
			if (AOwner is dXi) emh = (dXi)AOwner;
			emi = "OfficeVerifier";
			epf = true;
		}
		
		public override void vo() { base.vo(); }
		
		/// <summary>Opens a document for verification.</summary>
		/// <param name="Complete">A Boolean value that indicates the method behavior.</param>
		[aJ("Open")]
		public void E(bool Complete) {
			dXw verifier = this;
			((dXG)verifier).V(Complete);
		}
		
		/// <summary>Closes a document.</summary>
		/// <param name="Save">A Boolean value that defines whether the document is to be saved when exiting.</param>
		[aJ("Close")]
		public void V(bool Save) {
			dXw verifier = this;
			
			verifier.O(Save);
		}
		
		/// <summary>Verifies all signatures in a document.</summary>
		[aJ("Verify")]
		public void J() {
			// epf is forced to false only while the document opens, and the finally restores it
			// even if opening fails. epe records whether any handler exists, and the document is
			// always closed without saving.
			dXw verifier = this;
			
			try {
				epe = false;
				gK();
				
				bool PrevComplete = epf;
				epf = false;
				try {
					((dXG)verifier).V(false);
				}
				finally {
					epf = PrevComplete;
				}
				try {
					epe = (fyi.SignatureHandlerCount > 0);
					int upperBound = fyi.SignatureHandlerCount - 1;
					int Index = 0;
					// The loop calls N for indexes 0 to count-1; for example, 3 handlers give
					// upperBound 3 after the increment and calls for 0, 1 and 2. With 0 handlers
					// the loop is skipped.
					if (Index <= upperBound) {
						upperBound++;
						do {
							verifier.N(Index);
							Index++;
						} while (Index != upperBound);
					}
					// After the loop, the last entry in epm becomes epq, so that entry is the one
					// passed to YS.
					if (epm.get_Count() > 0) {
						epq = epm.vo(epm.get_Count() - 1);
						gK();
						YS(epq.pK(), 262144);
					}
				}
				finally {
					verifier.O(false);
					((vn)verifier).W();
				}
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception ex) {
				zs.u(ex, "Operation failed");
			}
		}
		
		/// <summary>Removes a signature from a document.</summary>
		/// <param name="SignatureIndex">The index of the signature to remove.</param>
		[aJ("Unsign")]
		public void A(string SignatureIndex) {
			dXw verifier = this;
			
			try {
				emo = Qe.u();
				gK();
				
				bool done = false;
				((dXG)verifier).V(true);
				try {
					int Index = epm.vn(vJ.J(SignatureIndex));
					if (Index < 0) vJ.h();
					if (((Index < -1) ? true : Index >= fyi.SignatureHandlerCount)) Qe.X("Failed to load signature data");
					if (Index >= 0) fyi.RemoveSignature(Index);
					else while (true) {
							if (fyi.SignatureHandlerCount <= 0) {
								break;
							}
							fyi.RemoveSignature(fyi.SignatureHandlerCount - 1);
						}
					done = true;
				}
				finally {
					// The document is saved through s only when removal finished, because done is
					// set after the last removal.
					verifier.s(done);
				}
			}
			catch (Qr) {
				throw;
			}
			catch (System.Exception ex) {
				zs.u(ex, "Operation failed");
			}
		}
		
		#region Overriden base members to support the reflection API.
		/// <summary>
		/// The common creation handler used by the reflection API.
		/// </summary>
		public override QH.Xe vl() { return dXw.NK.D; }
		/// <summary>
		/// The common creation handler used by the reflection API.
		/// </summary>
		public class NK : dXG.Nd
		{
			/// <summary>
			/// The shared factory returned by vl; w builds a new dXw from the owner and collection.
			/// </summary>
			internal static readonly dXw.NK D = new dXw.NK();  public NK() { }
			public override System.Type vf() { return typeof(dXw); }
			/// <summary>
			/// Creates an instance that belongs to a certain namespace and has a given parent.
			/// </summary>
			public override object w(object value, object parent) { return new dXw(value, parent); }
		}
		
		#endregion
	}
}
