/*
 * Signs PDF documents with PAdES security handlers. The input is loaded into a TElPDFDocument, a
 * signature is added to a new or named empty field, and its handler is configured for
 * timestamping, revocation data and validation from the fields below and the hGI settings. The
 * visible widget is laid out, and the document is then saved or handed to a distributed-signing
 * service. One-shot signing runs through P, which opens, configures and closes in a single pass.
 * Edit mode runs through Open (f), Y and Close (A), which share fjn, its source stream fjo and the
 * nesting count a, so f must precede A. String-named properties and methods go through RV, x and
 * V, and unknown names fall through to the base class.
 */
using sbx240G;
using Xi;
using XW;
using Yx;
 
namespace sbx240G
{
	/// <summary>
	/// hGU extends hGK with PDF signing. The constructor and Fm both call InitializeDefaults to set
	/// up the state below. Ft passes the owned objects to YF.Y before base.Ft.
	/// </summary>
	[YA("PDFSigner", 2050, "")]
	public class hGU : hGK
	{
		/// <summary>
		/// Timestamp client shared by every handler configured here. InitializeDefaults recreates
		/// it, registers d through P, and wires g and u to its timestamp-needed and error events.
		/// s, P, Y, c and SignAsyncEnd point it at the current server before attaching it to a
		/// handler.
		/// </summary>
		protected Em tspClient;
		/// <summary>
		/// Handler of the signature that Y adds in edit mode. While it is non-null, Y refuses a
		/// second signature. Close passes it to YF.Y whether or not closing succeeded.
		/// </summary>
		protected SBPAdES.TElPDFAdvancedPublicKeySecurityHandler editSecurityHandler;
		/// <summary>
		/// Visual layout state for the signature widget. InitializeDefaults sets its fiz to the
		/// settings' C, so AddWidgetText, AddImage and the CustomText properties edit the same
		/// WidgetProps that Q applies to each signature.
		/// </summary>
		protected hGG widget;
		/// <summary>
		/// When true, g copies the known certificates, CRLs and OCSP responses into the handler's
		/// CustomRevocationInfo. It also feeds the AutoCollectRevocationInfo decisions in X, P and
		/// Y.
		/// </summary>
		protected bool includeRevocationInfo;
		/// <summary>
		/// Defaults to true. B requires it to be true for levels 4, 5 and 8, and every handler gets
		/// it as DeepValidation.
		/// </summary>
		protected bool deepValidation;
		/// <summary>
		/// Default for the handler's AutoCollectRevocationInfo. P and Y override it for several
		/// eu()/ef() combinations, and f turns it off for some efr profiles.
		/// </summary>
		protected bool autoCollectRevocationInfo;
		protected bool includeRevInfoToAdbeAttribute;
		/// <summary>
		/// Held as the library enum. k and j convert it to and from the integers 0 to 3 used by the
		/// SignatureSizeEstimationStrategy property.
		/// </summary>
		protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;
		protected int predefinedSignatureSize;
		/// <summary>
		/// Copied to signature.ExtraSpace on each new signature.
		/// </summary>
		protected int extraSpace;
		protected bool ignoreTimestampFailure;
		/// <summary>
		/// Index of the empty signature field to sign. A value of -1 makes P and Y add a new field.
		/// When emptyFullFieldName matches a field, the matched index is written back here and
		/// stays for later calls.
		/// </summary>
		protected int emptyFieldIndex;
		protected string emptyFullFieldName;
		/// <summary>
		/// Comma-separated list parsed by v into commitment type flags or custom OIDs.
		/// </summary>
		protected string commitments;
		/// <summary>
		/// The three option fields are integers that hGc converts to and from their text form in RV
		/// and x. InitializeDefaults sets assemblyOptions to 1, signatureOptions to 0 and
		/// padesOptions to 35.
		/// </summary>
		protected int assemblyOptions;
		protected int signatureOptions;
		protected int padesOptions;
		protected SBPAdES.TSBPAdESExtensionIdentifierMode extensionIdentifierMode;
		protected bool useLegacyVisualStyle;
		protected bool autoRotateSignature;
		/// <summary>
		/// -1 means unset. x keeps it consistent with transparentColorX and transparentColorY:
		/// setting a color other than -1 clears both coordinates.
		/// </summary>
		protected int transparentColor;
		protected int transparentColorX;
		protected int transparentColorY;
		protected int transparentColorDelta;
		/// <summary>
		/// A value of 2 turns on hex encoding of signature text. Every other value leaves
		/// UseHexEncoding false.
		/// </summary>
		protected int textObjEncoding;
		/// <summary>
		/// Cache that maps font file names to loaded TElOTFFileInfo objects. r fills it and i
		/// releases every entry along with the list.
		/// </summary>
		protected SBStringList.TElStringList loadedFonts;
		/// <summary>
		/// Font directories searched by r. r and the FontPaths getter fill it lazily from hGc.Jw.
		/// The FontPaths setter creates it empty and replaces its text.
		/// </summary>
		protected SBStringList.TElStringList fontPaths;
		/// <summary>
		/// name=value list filled lazily by hGc.JK. r maps a font name without an extension to a
		/// file through Value(name), and GetSystemFontNames lists its names.
		/// </summary>
		protected SBStringList.TElStringList systemFonts;
		protected bool collectRevInfoForTimestamps;
		/// <summary>
		/// Exchanged with the widget-preparation event in P(object, ...). A SignatureWidgetPrepare
		/// listener reached through Rw can read and change whether the current widget is the last
		/// one.
		/// </summary>
		protected bool lastSignatureWidget;
		/// <summary>
		/// "TimestampOnly" makes c add only a timestamp to the chosen signature. Any other value,
		/// including the default "default", makes c run a full Update.
		/// </summary>
		protected string updateKind;
		/// <summary>
		/// Bit mask used by h: bit 1 adds a GTS_PDFA1 output intent and bit 2 adds GTS_PDFX. For
		/// example, 3 adds both.
		/// </summary>
		protected int outputIntents;

		/// <summary>
		/// Puts the component back to its default configuration. The widget and timestamp client
		/// are passed to YF.Y and rebuilt. systemFonts, fontPaths and editSecurityHandler are
		/// passed to YF.Y but not rebuilt, and the font lists are rebuilt lazily where they are
		/// used. Every option field then gets its default value.
		/// </summary>
		private void InitializeDefaults()
		{
			object obj;
			if (widget != null)
			{
				obj = widget;
				YF.Y(ref obj);
				widget = (hGG)obj;
			}
			// The new widget must be linked to the settings' C before any widget property is read
			// or written.
			widget = new hGG();
			widget.fiz = ((hGI)egd).C;
			widget.Ao(new Lb(A));
			if (tspClient != null)
			{
				obj = tspClient;
				YF.Y(ref obj);
				tspClient = (Em)obj;
			}
			// The delegates are attached to the fresh client only, so the old client passed to
			// YF.Y above carries no wiring into the new one.
			tspClient = new Em();
			tspClient.P(new EU(d));
			tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(g);
			tspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(u);
			if (systemFonts != null)
			{
				obj = systemFonts;
				YF.Y(ref obj);
				systemFonts = (SBStringList.TElStringList)obj;
			}
			if (fontPaths != null)
			{
				obj = fontPaths;
				YF.Y(ref obj);
				fontPaths = (SBStringList.TElStringList)obj;
			}
			if (editSecurityHandler != null)
			{
				obj = editSecurityHandler;
				YF.Y(ref obj);
				editSecurityHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
			}
			// Releases the cached fonts so fonts loaded for the previous configuration are not
			// reused.
			i();
			includeRevocationInfo = false;
			deepValidation = true;
			autoCollectRevocationInfo = true;
			includeRevInfoToAdbeAttribute = false;
			sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			predefinedSignatureSize = 0;
			extraSpace = 0;
			ignoreTimestampFailure = false;
			// -1 selects "add a new field" in P and Y until a field name or index is set.
			emptyFieldIndex = -1;
			emptyFullFieldName = "";
			commitments = "";
			transparentColor = -1;
			transparentColorX = -1;
			transparentColorY = -1;
			transparentColorDelta = 0;
			textObjEncoding = 0;
			collectRevInfoForTimestamps = false;
			assemblyOptions = 1;
			signatureOptions = 0;
			padesOptions = 35;
			extensionIdentifierMode = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			useLegacyVisualStyle = false;
			autoRotateSignature = true;
			lastSignatureWidget = true;
			updateKind = "default";
			outputIntents = 0;
		}
		/// <summary>
		/// Replaces the contents of revocationInfo with the component's known revocation data.
		/// First the certificates from edi go in through hhr.Y, then each CRL from edk, then each
		/// OCSP response from edm, all in list order. X, s, P, Y and c call it only when
		/// includeRevocationInfo is true.
		/// </summary>
		protected void g(SBPDF.TElPDFPublicKeyRevocationInfo revocationInfo)
		{
			byte[] ocspData = null;
			// Clearing first keeps repeated calls on the same handler from stacking duplicate
			// entries.
			revocationInfo.Clear();
			hhr.Y(edi, (SBCustomCertStorage.TElCustomCertStorage)revocationInfo.Certificates, false, true);
			int crlCount = edk.get_Count();
			int index;
			for (int i = 0; i < crlCount; i++)
			{
				// AddCRL returns the index of the new slot, and the CRL at position i of edk is
				// assigned into it.
				index = revocationInfo.AddCRL();
				revocationInfo[index].Assign(edk.P(i).z_);
			}
			int ocspCount = edm.get_Count();
			for (int i = 0; i < ocspCount; i++)
			{
				index = revocationInfo.AddOCSPResponse();
				// Two-pass sizing. SaveBasic is first called with an empty buffer so that size
				// receives the needed length. The buffer is then grown and the call repeated to
				// fill it, and the last SetLength trims the buffer to the bytes actually written.
				int size = 0;
				SBUtils.__Global.SetLength(ref ocspData, size);
				edm.c(i).aa_.SaveBasic(ref ocspData, 0, ref size);
				SBUtils.__Global.SetLength(ref ocspData, size);
				edm.c(i).aa_.SaveBasic(ref ocspData, 0, ref size);
				SBUtils.__Global.SetLength(ref ocspData, size);
				revocationInfo.set_OCSPResponses(index, ocspData);
			}
		}
		/// <summary>
		/// Opens the input for a one-shot operation. hGc.C builds fjo from ecx, ecy, ecz, edd and
		/// fjy, and a new TElPDFDocument is wired to the decryption, temporary-stream and
		/// widget-preparation handlers before Open. On failure the document and fkf go to YF.Y,
		/// base.Y(false) and hGc.Jp(fjy) run, and LE.M receives the exception.
		/// </summary>
		protected void A()
		{
			// Nothing has been changed yet in the freshly opened document, so the changed flag
			// starts false.
			fjt = false;
			egd.sx();
			fjo = hGc.C(ecx, ecy, ecz, edd, fjy);
			fjp = true;
			fjn = new SBPDF.TElPDFDocument();
			try
			{
				fjn.DecryptionMode = 2;
				fjn.OwnActivatedSecurityHandlers = true;
				fjn.Adobe8Compatibility = false;
				// Both the document and its PDFFile need the temporary-stream handler. P(object,
				// ...) runs for each signature widget being rendered, so the widget picks up the
				// current settings.
				fjn.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(this.T);
				fjn.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
				fjn.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
				fjn.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(P);
				d(0, ecw + ".BeforeOpenDocument.PDFDocument", fjn);
				fjn.Open(fjo);
				d(0, ecw + ".AfterOpenDocument.PDFDocument", fjn);
			}
			catch (System.Exception ex)
			{
				object obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument)obj;
				base.Y(false);
				obj = fkf;
				YF.Y(ref obj);
				fkf = (SBCustomCertStorage.TElCustomCertStorage)obj;
				hGc.Jp(fjy);
				LE.M(ex, "Failed to load the file");
			}
		}
		/// <summary>
		/// Finishes a one-shot operation. When save and async are both true it starts a
		/// distributed-signing operation on fjn and returns the state. Otherwise it closes fjn,
		/// writing changes only if save is true, and returns null. The finally block always
		/// releases fjn and fkf, passes the final save flag to base.Y and calls hGc.Jp(fjy), so
		/// callers need no cleanup of their own.
		/// </summary>
		protected SBDC.TElDCAsyncState n(bool save, bool async)
		{
			SBDC.TElDCAsyncState state = null;
			object obj;
			try
			{
				try
				{
					// d runs before any saving path, the async one included.
					if (save) d();
					if (async && save)
					{
						SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						// efy.mp() selects the async method: 1 gives PKCS7 and 0 gives PKCS1. Any
						// other value goes to YF.A with "Unsupported async sign method".
						if (efy.mp() == 1) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
						else if (efy.mp() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						else YF.A(1048578, "Unsupported async sign method");
						// The request is authenticated with the key ID and secret from efy. The
						// full certificate chain is requested, and the "neocps" parameter is added
						// only when efy.J is non-empty.
						SBDCSec.TElDCClientPSKRequestSignatureHandler requestHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
						try
						{
							requestHandler.KeyID = efy.o();
							requestHandler.KeySecret = efy.U();
							if (!string.IsNullOrEmpty(efy.J)) parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(efy.J), 0);
							parameters.AsyncSignMethod = signMethod;
							parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							parameters.SecurityParameters.SignatureHandler = requestHandler;
							parameters.SecurityParameters.UseAuthenticatedRequests = true;
							parameters.SecurityParameters.HashAlgorithm = efy.erh;
							parameters.PublicKeyAlgorithm = efy.eri;
							parameters.DocumentID = efy.my();
							// In this branch fjn is not closed by the library call. The returned
							// state carries the pending operation and is serialized by n(state).
							state = fjn.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(efy.mm()));
						}
						finally
						{
							obj = parameters;
							YF.Y(ref obj);
							parameters = (SBDCSec.TElDCParameters)obj;
							obj = requestHandler;
							YF.Y(ref obj);
							requestHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
						}
					}
					else fjn.Close(save);
				}
				catch (System.Exception ex)
				{
					// Clearing save makes the finally block report failure to base.Y, so a failed
					// close is not treated as a saved document.
					save = false;
					LE.M(ex, "Failed to sign the file");
				}
			}
			finally
			{
				obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument)obj;
				base.Y(save);
				obj = fkf;
				YF.Y(ref obj);
				fkf = (SBCustomCertStorage.TElCustomCertStorage)obj;
				hGc.Jp(fjy);
			}
			return state;
		}
		/// <summary>
		/// Opens the document for one level of a nested operation; every call must be matched by
		/// one call to A. On the outermost call (a == 0) it records editMode in fju, clears fjt,
		/// builds and opens fjo in edit mode, then reloads the base data. On inner calls it checks
		/// that edit mode is active when editMode is requested, and reopens fjn only when it is
		/// null. a is incremented last, so a step that throws leaves the count unchanged.
		/// </summary>
		protected void f(bool editMode)
		{
			if (a == 0)
			{
				egd.sx();
				fju = editMode;
				fjt = false;
				if (editMode)
				{
					fjo = hGc.C(ecx, ecy, ecz, edd, fjy);
					fjp = true;
					try
					{
						OpenDocument();
					}
					catch (System.Exception)
					{
						// If opening fails, base.Y(false) and hGc.Jp(fjy) run before the exception
						// is rethrown, because the matching A will not be reached.
						base.Y(false);
						hGc.Jp(fjy);
						throw;
					}
				}
				else YF.S();
				try
				{
					base.M();
					base.i();
					base.Y();
					base.B();
					// The extra P() step runs only when eft is set and ega holds at least one
					// entry.
					if (eft && ega.get_Count() > 0) P();
				}
				catch (YL)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					LE.M(ex, "Failed to load the file");
				}
			}
			else
			{
				// Inner calls asking for edit mode are rejected unless an outer call opened in
				// edit mode.
				if (!fju && editMode) YF.A(1048579, "The component is not in edit mode");
				// fjn can be null here after an inner A closed the document. It is reopened from
				// fjo, which OpenDocument rewinds to 0, and the base reload steps run again.
				if (fjn == null)
				{
					OpenDocument();
					try
					{
						base.M();
						base.i();
						base.Y();
						base.B();
					}
					catch (YL)
					{
						throw;
					}
					catch (System.Exception ex)
					{
						LE.M(ex, "Failed to load the file");
					}
				}
			}
			a++;
		}
		/// <summary>
		/// Ends one level of f. When a reaches zero in edit mode, CloseDocument saves or discards
		/// fjn, and base.Y gets true only if save was asked for and the close returned normally.
		/// hGc.Jp(fjy) runs in either case, then edit mode ends. At inner levels the document is
		/// closed only if fjt is set or async is requested. Example: Open (a 0 to 1), then c calls
		/// f (1 to 2) and A (2 to 1, saving because c set fjt), then Close (1 to 0, final close).
		/// </summary>
		protected SBDC.TElDCAsyncState A(bool save, bool async)
		{
			a--;
			SBDC.TElDCAsyncState state = null;
			if (a == 0)
			{
				if (fju)
				{
					// closed becomes true only when CloseDocument returns, so an exception passes
					// false to base.Y even when save was requested.
					bool closed = false;
					try
					{
						state = CloseDocument(save, async);
						closed = true;
					}
					finally
					{
						base.Y(save && closed);
						hGc.Jp(fjy);
					}
					fju = false;
				}
				else YF.S();
			}
			else if (a > 0)
			{
				if (fjt || async) state = CloseDocument(save, async);
			}
			// An A call without a matching f would leave a at -1. Clamping keeps the next f on the
			// outermost path.
			if (a < 0) a = 0;
			return state;
		}
		/// <summary>
		/// Writes out the current signature and reopens the document so later steps see the saved
		/// revision. After d, fjn.Close(true) runs, and a fresh TElPDFDocument is wired like in A
		/// and reopened from fjo rewound to 0. The base reload steps then run again. P and Y call
		/// it between the stages of levels 4 and 5.
		/// </summary>
		protected void Q()
		{
			try
			{
				d();
				fjn.Close(true);
				object obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument)obj;
				fjn = new SBPDF.TElPDFDocument();
				fjn.DecryptionMode = 2;
				fjn.OwnActivatedSecurityHandlers = true;
				fjn.Adobe8Compatibility = false;
				fjn.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(this.T);
				fjn.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
				fjn.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
				fjn.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(P);
				d(0, ecw + ".BeforeOpenDocument.PDFDocument", fjn);
				fjo.Position = 0L;
				fjn.Open(fjo);
				d(0, ecw + ".AfterOpenDocument.PDFDocument", fjn);
			}
			catch (System.Exception ex)
			{
				// A failure here only reaches LE.M. The base reload steps below still run
				// afterwards.
				LE.M(ex, "Failed to sign the file");
			}
			base.M();
			base.i();
			base.Y();
			base.B();
		}
		/// <summary>
		/// Updates the last signature in fjn, which right after Q is the one just written, so
		/// revocation data can be added to it. The signature must use an advanced PAdES handler.
		/// Exceptions from Update go to LE.dB.
		/// </summary>
		protected void X()
		{
			// Guards against an empty document before get_Signatures is indexed with
			// SignatureCount - 1.
			if (fjn.SignatureCount == 0) YF.A(1048577, "Index out of bounds");
			SBPDF.TElPDFSignature signature = fjn.get_Signatures(fjn.SignatureCount - 1);
			if (!(signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) YF.A(26214409, "Cannot update this type of signature");
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			k(handler, false);
			// Without includeRevocationInfo, g supplies nothing, so automatic collection is forced
			// on. With it, the configured autoCollectRevocationInfo decides.
			if (!includeRevocationInfo) handler.AutoCollectRevocationInfo = true;
			else handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
			handler.ForceCompleteChainValidation = true;
			handler.IgnoreChainValidationErrors = eeg;
			handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
			handler.DeepValidation = deepValidation;
			if (includeRevocationInfo) g(handler.CustomRevocationInfo);
			try
			{
				d(0, ecw + ".BeforeUpdate.PdfSignature", signature);
				d(0, ecw + ".BeforeUpdate.SecurityHandler", handler);
				signature.Update();
			}
			catch (System.Exception ex)
			{
				LE.dB(ex);
			}
		}
		protected void s(string url, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool invisible)
		{
			if (YF.f(url)) YF.A(26214411, "No timestamp server specified");
			Rw("BeforeDocumentTimestamp", "");
			hGI settings = (hGI)egd;
			// A new signature slot is always appended. emptyFieldIndex and emptyFullFieldName are
			// not consulted for timestamps.
			int index = fjn.AddSignature();
			SBPDF.TElPDFSignature signature = fjn.get_Signatures(index);
			handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
			k(handler, false);
			signature.Handler = handler;
			if (SBStrUtils.__Global.StringStartsWith(url, "http://", true) || SBStrUtils.__Global.StringStartsWith(url, "https://", true) || SBStrUtils.__Global.StringStartsWith(url, "virtual://", true))
			{
				// This call passes an empty third argument and 28932, unlike the signing paths,
				// which pass v().sT() and 0.
				tspClient.s(url, efn, "", 28932);
				handler.TSPClient = tspClient;
			}
			else YF.A(1048584, "Unsupported timestamp type");
			if (!invisible)
			{
				handler.HashAlgorithm = hhS.AI(egd.sT());
				Q(signature);
			}
			else
			{
				handler.HashAlgorithm = hhS.AI(efn);
				signature.Invisible = true;
			}
			// h applies assemblyOptions and any requested output intents to fjn before the
			// signature is written.
			h(fjn);
			handler.PAdESOptions = padesOptions;
			handler.ExtensionIdentifierMode = extensionIdentifierMode;
			signature.Options = signatureOptions;
			signature.UseHexEncoding = textObjEncoding == 2;
			// An empty CustomName from the settings falls back to the fixed handler name in the
			// else branch.
			if (!string.IsNullOrEmpty(settings.eM())) handler.CustomName = settings.eM();
			else handler.CustomName = "Adobe.PPKLite";
			handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
			handler.IgnoreChainValidationErrors = eeg;
			handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
			if (includeRevocationInfo) g(handler.CustomRevocationInfo);
			handler.OfflineMode = eee;
			handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
			handler.DeepValidation = deepValidation;
			handler.ForceCompleteChainValidation = eef;
			handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
			handler.PredefinedSignatureSize = predefinedSignatureSize;
			signature.ExtraSpace = extraSpace;
			handler.IgnoreTimestampFailure = ignoreTimestampFailure;
			signature.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
		}
		/// <summary>
		/// Performs one complete signing pass and returns the serialized async state, or "" when no
		/// state was produced. It opens with A, reloads base data, checks the certificate and the
		/// level, adds and configures the signature, and for levels 4 and 5 adds revision stages
		/// through Q and X. The finally block always passes signed to n, which saves, discards or
		/// starts the async operation, so the document is closed whether or not signing succeeded.
		/// </summary>
		protected string P(bool external, bool async)
		{
			string result = default;
			try
			{
				edc = YF.X();
				hGI settings = (hGI)egd;
				egd.sx();
				SBPDF.TElPDFSignature signature = null;
				bool signed = false;
				A();
				try
				{
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
					object obj;
					try
					{
						try
						{
							base.M();
							base.i();
							base.Y();
							base.B();
							if (eft && ega.get_Count() > 0) P();
							bool noCertificate = false;
							// The certificate check applies only to local synchronous signing, and
							// is skipped for eu() == 3 and when settings.eA() holds. A missing
							// certificate is not an error yet: it defers to the fjt check in the
							// else branch further down.
							if (!external && !async && settings.eu() != 3 && !settings.eA())
							{
								if (efu == null) noCertificate = true;
								if (efu != null && !efu.Xy().PrivateKeyExists) YF.A(1048581, "The certificate does not have an associated private key");
							}
							// Distributed or external signing cannot produce eu() == 3 signatures.
							// Async signing also cannot produce levels 4 and 5, which need the
							// save-and-update stages done locally.
							if ((external || async) && settings.eu() == 3) YF.A(26214410, "The signature type is not supported with DC");
							if (async && settings.eu() == 2 && (settings.ef() == 4 || settings.ef() == 5)) YF.A(26214410, "The signature type is not supported with DC");
							if (!noCertificate)
							{
								k(handler, external);
								// A non-empty emptyFullFieldName takes priority. The first field
								// whose full name matches replaces emptyFieldIndex, and the loop
								// stops there. With no match the previous index is kept.
								if (!YF.f(emptyFullFieldName))
								{
									int fieldCount = fjn.EmptySignatureFieldCount;
									for (int i = 0; i < fieldCount; i++)
									{
										if (fjn.get_EmptySignatureFields(i).FullFieldName == emptyFullFieldName)
										{
											emptyFieldIndex = i;
											break;
										}
									}
								}
								int index;
								// A negative index appends a new signature field. Otherwise the
								// existing empty field at that index is reused.
								if (emptyFieldIndex < 0) index = fjn.AddSignature();
								else index = fjn.AddSignature(emptyFieldIndex);
								signature = fjn.get_Signatures(index);
								signature.Handler = handler;
								// The widget is laid out before the document-level options so the
								// appearance uses the current settings.
								Q(signature);
								h(fjn);
								handler.PAdESOptions = padesOptions;
								handler.ExtensionIdentifierMode = extensionIdentifierMode;
								signature.Options = signatureOptions;
								signature.UseHexEncoding = textObjEncoding == 2;
								if (!string.IsNullOrEmpty(settings.eM())) handler.CustomName = settings.eM();
								else handler.CustomName = "Adobe.PPKLite";
								handler.OfflineMode = eee;
								handler.HashAlgorithm = hhS.AI(egd.sT());
								handler.UsePSS = settings.egu;
								M(true);
								handler.CertStorage = efx;
								// With PSS enabled and at least one certificate in efx, hhS.A is
								// called with the first certificate, efz and the settings' sT().
								if (settings.egu && efx.Count > 0) hhS.A(efx[0], efz, settings.sT());
								// B picks the PAdES signature type from eu()/ef() and checks each
								// level's preconditions.
								B(settings, ref handler);
								if (!YF.f(efm))
								{
									// A timestamp server is attached only for the three accepted
									// URL schemes. An empty efm leaves the handler with no TSP
									// client.
									if (SBStrUtils.__Global.StringStartsWith(efm, "http://", true) || SBStrUtils.__Global.StringStartsWith(efm, "https://", true) || SBStrUtils.__Global.StringStartsWith(efm, "virtual://", true))
									{
										tspClient.s(efm, efn, v().sT(), 0);
										handler.TSPClient = tspClient;
									}
									else YF.A(1048584, "Unsupported timestamp type");
								}
								else handler.TSPClient = null;
								if (includeRevocationInfo) g(handler.CustomRevocationInfo);
								handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
								// AutoCollectRevocationInfo by level (eu() == 2): levels 6, 7, 2
								// and 3 give false. Level 8 without includeRevocationInfo gives
								// true. Levels 4 and 5 give false unless
								// includeRevInfoToAdbeAttribute is set, and then true when
								// includeRevocationInfo is off, otherwise the field value. Every
								// other case uses autoCollectRevocationInfo.
								if (settings.eu() == 2 && (settings.ef() == 6 || settings.ef() == 7 || settings.ef() == 2 || settings.ef() == 3)) handler.AutoCollectRevocationInfo = false;
								else if (settings.eu() == 2 && !includeRevocationInfo && settings.ef() == 8) handler.AutoCollectRevocationInfo = true;
								else if (settings.eu() == 2 && (settings.ef() == 4 || settings.ef() == 5))
								{
									if (includeRevInfoToAdbeAttribute)
									{
										if (!includeRevocationInfo) handler.AutoCollectRevocationInfo = true;
										else handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
									}
									else handler.AutoCollectRevocationInfo = false;
								}
								else handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
								handler.IgnoreChainValidationErrors = eeg;
								handler.DeepValidation = deepValidation;
								// Levels 8, 4 and 5 always force complete chain validation. Other
								// levels use eef.
								if (settings.eu() == 2 && (settings.ef() == 8 || settings.ef() == 4 || settings.ef() == 5)) handler.ForceCompleteChainValidation = true;
								else handler.ForceCompleteChainValidation = eef;
								handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
								handler.PredefinedSignatureSize = predefinedSignatureSize;
								signature.ExtraSpace = extraSpace;
								handler.IgnoreTimestampFailure = ignoreTimestampFailure;
								handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
								// f applies efr profile rules last, so they override the
								// revocation and type settings chosen above.
								f(handler, signature);
								// Level 4: Q saves the signed revision and reopens, and X updates
								// that signature with revocation data. Level 5 then adds an
								// invisible document timestamp with s, saves again with Q, and
								// updates the timestamp with X.
								if (settings.eu() == 2 && (settings.ef() == 4 || settings.ef() == 5))
								{
									d(0, ecw + ".BeforeSign.PdfSignature", signature);
									d(0, ecw + ".BeforeSign.SecurityHandler", handler);
									d(0, ecw + ".BeforeSign.PDFDocument", fjn);
									Q();
									X();
									if (settings.ef() == 5)
									{
										SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
										try
										{
											d(0, ecw + ".BeforeTimestamp.SecurityHandler", timestampHandler);
											s(efm, timestampHandler, true);
											Q();
										}
										finally
										{
											obj = timestampHandler;
											YF.Y(ref obj);
											timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
										}
										X();
									}
								}
								signed = true;
							}
							else
							{
								// With no certificate, nothing is signed. The document is still
								// saved when fjt shows an earlier change, and otherwise the
								// missing-certificate error is raised.
								signed = fjt;
								if (!fjt) YF.A(1048578, "No signing certificate is provided");
							}
						}
						catch (System.Exception ex)
						{
							// Exceptions from the signing steps go to LE.dB. The finally block
							// still closes the document with signed as it stands.
							LE.dB(ex);
						}
					}
					finally
					{
						// The BeforeSign hooks fire only for a signed document, right before n
						// saves it.
						if (signed)
						{
							d(0, ecw + ".BeforeSign.PdfSignature", signature);
							d(0, ecw + ".BeforeSign.SecurityHandler", handler);
							d(0, ecw + ".BeforeSign.PDFDocument", fjn);
						}
						SBDC.TElDCAsyncState state = n(signed, async);
						obj = handler;
						YF.Y(ref obj);
						handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
						// A non-null state means n started an async operation. Its serialized text
						// becomes the result, and the state object is released afterwards.
						if (state != null)
						{
							result = n(state);
							obj = state;
							YF.Y(ref obj);
							state = (SBDC.TElDCAsyncState)obj;
						}
						else result = "";
					}
				}
				finally
				{
					((FE)this).d();
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
			return result;
		}
		/// <summary>
		/// Adds one signature to the document already opened by Open, with the same configuration
		/// rules as P, but keeps the handler in editSecurityHandler and leaves saving to Close.
		/// Unlike P, a missing certificate is an error at once, and there is no async path. After
		/// the level 4 and 5 stages, fjt is set so the final A saves the document.
		/// </summary>
		protected void Y(bool external)
		{
			// Only one new signature per edit session: editSecurityHandler stays set until Close
			// passes it to YF.Y.
			if (editSecurityHandler != null) YF.A(26214407, "The document has already been signed once during this session");
			try
			{
				hGI settings = (hGI)egd;
				egd.sx();
				if (!external && settings.eu() != 3 && !settings.eA())
				{
					if (efu == null) YF.A(1048578, "No signing certificate is provided");
					if (!efu.Xy().PrivateKeyExists) YF.A(1048581, "The certificate does not have an associated private key");
				}
				if (external && settings.eu() == 3) YF.A(26214410, "The signature type is not supported with DC");
				editSecurityHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				k(editSecurityHandler, external);
				// Same field lookup as in P. A matching name overwrites emptyFieldIndex for later
				// calls.
				if (!YF.f(emptyFullFieldName))
				{
					int fieldCount = fjn.EmptySignatureFieldCount;
					for (int i = 0; i < fieldCount; i++)
					{
						if (fjn.get_EmptySignatureFields(i).FullFieldName == emptyFullFieldName)
						{
							emptyFieldIndex = i;
							break;
						}
					}
				}
				int index;
				if (emptyFieldIndex < 0) index = fjn.AddSignature();
				else index = fjn.AddSignature(emptyFieldIndex);
				SBPDF.TElPDFSignature signature = fjn.get_Signatures(index);
				signature.Handler = editSecurityHandler;
				Q(signature);
				h(fjn);
				editSecurityHandler.PAdESOptions = padesOptions;
				editSecurityHandler.ExtensionIdentifierMode = extensionIdentifierMode;
				signature.Options = signatureOptions;
				signature.UseHexEncoding = textObjEncoding == 2;
				if (!string.IsNullOrEmpty(settings.eM())) editSecurityHandler.CustomName = settings.eM();
				else editSecurityHandler.CustomName = "Adobe.PPKLite";
				editSecurityHandler.OfflineMode = eee;
				editSecurityHandler.HashAlgorithm = hhS.AI(egd.sT());
				editSecurityHandler.UsePSS = settings.egu;
				M(true);
				editSecurityHandler.CertStorage = efx;
				if (settings.egu && efx.Count > 0) hhS.A(efx[0], efz, settings.sT());
				B(settings, ref editSecurityHandler);
				if (!YF.f(efm))
				{
					if (SBStrUtils.__Global.StringStartsWith(efm, "http://", true) || SBStrUtils.__Global.StringStartsWith(efm, "https://", true) || SBStrUtils.__Global.StringStartsWith(efm, "virtual://", true))
					{
						tspClient.s(efm, efn, v().sT(), 0);
						editSecurityHandler.TSPClient = tspClient;
					}
					else YF.A(1048584, "Unsupported timestamp type");
				}
				else editSecurityHandler.TSPClient = null;
				if (includeRevocationInfo) g(editSecurityHandler.CustomRevocationInfo);
				editSecurityHandler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
				// Same AutoCollectRevocationInfo table as in P, keyed on eu() == 2 and ef().
				if (settings.eu() == 2 && (settings.ef() == 6 || settings.ef() == 7 || settings.ef() == 2 || settings.ef() == 3)) editSecurityHandler.AutoCollectRevocationInfo = false;
				else if (settings.eu() == 2 && !includeRevocationInfo && settings.ef() == 8) editSecurityHandler.AutoCollectRevocationInfo = true;
				else if (settings.eu() == 2 && (settings.ef() == 4 || settings.ef() == 5))
				{
					if (includeRevInfoToAdbeAttribute)
					{
						if (!includeRevocationInfo) editSecurityHandler.AutoCollectRevocationInfo = true;
						else editSecurityHandler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
					}
					else editSecurityHandler.AutoCollectRevocationInfo = false;
				}
				else editSecurityHandler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
				editSecurityHandler.IgnoreChainValidationErrors = eeg;
				editSecurityHandler.DeepValidation = deepValidation;
				if (settings.eu() == 2 && (settings.ef() == 8 || settings.ef() == 4 || settings.ef() == 5)) editSecurityHandler.ForceCompleteChainValidation = true;
				else editSecurityHandler.ForceCompleteChainValidation = eef;
				editSecurityHandler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
				editSecurityHandler.PredefinedSignatureSize = predefinedSignatureSize;
				signature.ExtraSpace = extraSpace;
				editSecurityHandler.IgnoreTimestampFailure = ignoreTimestampFailure;
				editSecurityHandler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
				f(editSecurityHandler, signature);
				// For levels 4 and 5, Q writes the signature and reopens the document.
				// editSecurityHandler is released in the finally block because the reopened
				// document no longer uses it. X then updates the saved signature, and level 5 adds
				// and updates an invisible document timestamp.
				if (settings.eu() == 2 && (settings.ef() == 4 || settings.ef() == 5))
				{
					object obj;
					try
					{
						d(0, ecw + ".BeforeSign.PdfSignature", signature);
						d(0, ecw + ".BeforeSign.SecurityHandler", editSecurityHandler);
						d(0, ecw + ".BeforeSign.PDFDocument", fjn);
						Q();
					}
					finally
					{
						obj = editSecurityHandler;
						YF.Y(ref obj);
						editSecurityHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
					}
					X();
					if (settings.ef() == 5)
					{
						SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
						try
						{
							d(0, ecw + ".BeforeTimestamp.SecurityHandler", timestampHandler);
							s(efm, timestampHandler, true);
							Q();
						}
						finally
						{
							obj = timestampHandler;
							YF.Y(ref obj);
							timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
						}
						X();
					}
				}
				// Marks the document as changed so A, on the final Close, saves it.
				fjt = true;
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Serializes an async state to text. JSON encoding is used when efy.mJ() is 4, XML
		/// otherwise, and the stream contents are read back as UTF-8. The memory stream is released
		/// in the finally block.
		/// </summary>
		protected string n(SBDC.TElDCAsyncState state)
		{
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			try
			{
				if (efy.mJ() == 4) state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				else state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
			}
			finally
			{
				object obj = stream;
				YF.Y(ref obj);
				stream = (System.IO.MemoryStream)obj;
			}
		}
		/// <summary>
		/// Prepares a handler for validation and, when external is true, for remote signing.
		/// Certificate-validator prepared and finished events go to n and s. Remote signing routes
		/// the hash through A(object, byte[], ref byte[]) and then d(handler, data). KL().mp()
		/// chooses CMS (1) or PKCS1 (0). ExternalHashCalculation comes from efy.mX().
		/// </summary>
		protected void k(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
		{
			((FE)this).L();
			handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(this.n);
			handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(s);
			handler.ReuseCollectedRevocationInfo = true;
			if (external)
			{
				handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(A);
				handler.RemoteSigningMode = true;
				if (KL().mp() == 1) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				else if (KL().mp() == 0) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				else YF.A(1048578, "Unsupported async sign method");
				handler.RemoteSigningParams.ExternalHashCalculation = efy.mX();
			}
		}
		/// <summary>
		/// Chooses the PAdES signature type from settings.eu() and ef() and checks each level's
		/// required inputs. With eu() == 2: levels 2 and 6 are enhanced. Level 7 also needs policy
		/// ID, hash algorithm and hash. Level 3 needs a timestamp server. Levels 4, 5 and 8 need
		/// deepValidation and a timestamp server. Other levels are basic. eu() == 3 gives a
		/// document timestamp and needs a server. Enhanced handlers get v on OnBeforeSign to add
		/// policy, commitments and custom attributes.
		/// </summary>
		protected void B(hGI settings, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			if (settings.eu() == 2)
			{
				switch (settings.ef())
				{
					case 2:
					case 6:
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(v);
						break;
					case 7:
						if (string.IsNullOrEmpty(egd.sz())) YF.A(1048578, "PolicyID is required to create an EPES signature");
						if (string.IsNullOrEmpty(egd.sE())) YF.A(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
						if (string.IsNullOrEmpty(egd.sH())) YF.A(1048578, "PolicyHash is required to create an EPES signature");
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(v);
						break;
					case 3:
						if (YF.f(efm)) YF.A(1048578, "No timestamp server specified");
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(v);
						break;
					case 4:
					case 5:
					case 8:
						if (!deepValidation) YF.A(1048578, "DeepValidation must be switched on when creating LTV signatures");
						if (YF.f(efm)) YF.A(1048578, "No timestamp server specified");
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(v);
						break;
					default:
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
						break;
				}
			}
			else if (settings.eu() == 3)
			{
				if (YF.f(efm)) YF.A(1048578, "No timestamp server specified");
				handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
			}
			else handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
		}
		/// <summary>
		/// Applies the widget layout to a signature. The signature's existing fonts, font objects
		/// and images are cleared first, because this runs both when a signature is added and again
		/// for each widget the document prepares, and entries would otherwise pile up. hGI.v copies
		/// the settings, and the position, background and font choices come from widget.
		/// </summary>
		protected void Q(SBPDF.TElPDFSignature signature)
		{
			signature.WidgetProps.ClearFonts();
			signature.WidgetProps.ClearFontObjects();
			signature.WidgetProps.ClearImages();
			((hGI)egd).v(signature, fjn, (int)widget.fja == 0, widget);
			signature.WidgetProps.UseExistingSize = true;
			signature.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
			signature.WidgetProps.AutoRotate = autoRotateSignature;
			signature.WidgetProps.PositionAnchor = widget.fja;
			signature.WidgetProps.BackgroundPosition = widget.fjb;
			signature.WidgetProps.BackgroundOffsetX = widget.fjc;
			signature.WidgetProps.BackgroundOffsetY = widget.fjd;
			// An empty font name, or widget.cG() holding, selects Helvetica. Otherwise a standard
			// Type 1 font is looked up by name.
			if (YF.f(widget.Ec()) || widget.cG()) signature.WidgetProps.StandardFont = SBPDF.TSBPDFStandardType1Font.psfHelvetica;
			else
			{
				signature.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(widget.Ec());
				// A result of 0 means the name was not a standard font, so a TrueType font is
				// loaded through r. The document version is first raised to 160 when it is 120 or
				// lower; for example 120 becomes 160 and 170 stays.
				if ((int)signature.WidgetProps.StandardFont == 0)
				{
					if (fjn.DocumentVersion <= 120) fjn.DocumentVersion = 160;
					signature.WidgetProps.TrueTypeFont = r(YF.S(widget.Ec()));
				}
			}
		}
		/// <summary>
		/// Writes assemblyOptions to the document and adds the output intents selected by the bits
		/// of outputIntents. AddOutputIntent skips a subtype that is already present, so repeated
		/// calls do not duplicate entries.
		/// </summary>
		protected void h(SBPDF.TElPDFDocument document)
		{
			document.AssemblyOptions = assemblyOptions;
			if ((outputIntents & 1) > 0) AddOutputIntent("GTS_PDFA1", document);
			if ((outputIntents & 2) > 0) AddOutputIntent("GTS_PDFX", document);
		}
		/// <summary>
		/// Called from the widget-preparation handler when a pre-render listener asks for a forced
		/// update.
		/// </summary>
		protected void g()
		{
			widget.cT();
		}
		/// <summary>
		/// Applies the rules of the efr profile name after the level configuration; an empty efr
		/// changes nothing. The RB and RT names turn automatic revocation collection off. When the
		/// handler's type still converts to 0, all eight listed names switch it to enhanced with v
		/// on OnBeforeSign. The RT, RC and RA names fill in a built-in timestamp server when efm is
		/// empty, and the RA names force complete chain validation.
		/// </summary>
		protected void f(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBPDF.TElPDFSignature signature)
		{
			if (YF.f(efr)) return;
			if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_1", true))
				handler.AutoCollectRevocationInfo = false;
			if ((int)handler.PAdESSignatureType == 0)
			{
				if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_2", true))
				{
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(v);
				}
				if (YF.f(efm) && (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_2", true)))
				{
					tspClient.s("https://freetsa.org/tsr", efn, "", 28932);
					handler.TSPClient = tspClient;
				}
				if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_2", true))
					handler.ForceCompleteChainValidation = true;
			}
		}
		/// <summary>
		/// Adds the signature policy for an efr profile name starting with "BR.AD_R". Each
		/// recognised name maps to one fixed policy identifier, policy URI and SHA-256 hash through
		/// ApplyPolicy. Other names under that prefix add nothing. v calls this only when no
		/// explicit policy ID is configured.
		/// </summary>
		protected void B(SBCMS.TElSignedCMSMessage message)
		{
			if (YF.f(efr)) return;
			hGI settings = (hGI)egd;
			if (SBStrUtils.__Global.StringStartsWith(efr, "BR.AD_R", true))
			{
				if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RB_v1_0", true)) ApplyPolicy("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", message, settings);
				else if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RB_v1_1", true)) ApplyPolicy("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", message, settings);
				else if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_0", true)) ApplyPolicy("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", message, settings);
				else if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RT_v1_1", true)) ApplyPolicy("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", message, settings);
				else if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RC_v1_1", true)) ApplyPolicy("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", message, settings);
				else if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RC_v1_2", true)) ApplyPolicy("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", message, settings);
				else if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_1", true)) ApplyPolicy("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", message, settings);
				else if (SBStrUtils.__Global.StringEquals(efr, "BR.AD_RA_v1_2", true)) ApplyPolicy("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", message, settings);
			}
		}
		protected void A(object sender)
		{
		}
		/// <summary>
		/// Runs when a handler has prepared a certificate validator. The validator passes through S
		/// and efd.M before the AfterCertValidatorPrepared hooks see it.
		/// </summary>
		protected void n(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			S(validator);
			efd.M(validator);
			d(0, ecw + ".AfterCertValidatorPrepared.CertValidator", validator);
			d(0, ecw + ".AfterCertValidatorPrepared.Certificate", certificate);
		}
		/// <summary>
		/// Runs when validation of a certificate finishes. The hooks fire first, then egd.C records
		/// the validity and reason, and efd.k receives the validator.
		/// </summary>
		protected void s(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			d(0, ecw + ".BeforCertValidatorFinished.CertValidator", validator);
			d(0, ecw + ".BeforCertValidatorFinished.Certificate", certificate);
			egd.C(validator, validity, reason);
			efd.k(validator);
		}
		/// <summary>
		/// OnBeforeSign handler for enhanced signatures, editing the first signer of the CMS
		/// message. An explicit policy ID from egd.sz() fills the policy, adding a URI qualifier
		/// when settings.R is set and a user notice with the eha notice numbers when b or egz is
		/// set. Without one, the efr profile is applied through B. Commitments and custom
		/// attributes follow.
		/// </summary>
		protected void v(object sender, SBCMS.TElSignedCMSMessage message)
		{
			hGI settings = (hGI)egd;
			int qualifier;
			if (!string.IsNullOrEmpty(egd.sz()))
			{
				message[0].SignaturePolicy.Included = true;
				message[0].SignaturePolicy.Signed = true;
				message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(egd.sz());
				message[0].SignaturePolicy.PolicyHash.HashAlgorithm = hhS.AI(egd.sE());
				message[0].SignaturePolicy.PolicyHash.HashValue = FL.A(egd.sH());
				if (!string.IsNullOrEmpty(settings.R))
				{
					qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
					message[0].SignaturePolicy[qualifier].URI = settings.R;
				}
				if (!string.IsNullOrEmpty(settings.b) || !string.IsNullOrEmpty(settings.egz))
				{
					qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
					message[0].SignaturePolicy[qualifier].ExplicitText = settings.egz;
					message[0].SignaturePolicy[qualifier].Organization = settings.b;
					int noticeCount = settings.eha != null ? settings.eha.Length : 0;
					for (int i = 0; i < noticeCount; i++)
					{
						int noticeIndex = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
						message[0].SignaturePolicy[qualifier][noticeIndex] = settings.eha[i];
					}
				}
			}
			else B(message);
			if (!string.IsNullOrEmpty(commitments))
			{
				message[0].CommitmentTypeIndication.Included = true;
				message[0].CommitmentTypeIndication.Signed = true;
				// Each comma-separated commitment is matched against the six known names. Anything
				// else is read as OID text. For example "ProofOfOrigin,1.2.3" sets ProofOfOrigin
				// and adds 1.2.3 as a custom identifier.
				string[] items = SBStrUtils.__Global.StringSplit(commitments, ',', true);
				int itemCount = items != null ? items.Length : 0;
				for (int i = 0; i < itemCount; i++)
				{
					if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfOrigin")) message[0].CommitmentTypeIndication.ProofOfOrigin = true;
					else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfReceipt")) message[0].CommitmentTypeIndication.ProofOfReceipt = true;
					else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfDelivery")) message[0].CommitmentTypeIndication.ProofOfDelivery = true;
					else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfSender")) message[0].CommitmentTypeIndication.ProofOfSender = true;
					else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfApproval")) message[0].CommitmentTypeIndication.ProofOfApproval = true;
					else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfCreation")) message[0].CommitmentTypeIndication.ProofOfCreation = true;
					else message[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(items[i]));
				}
			}
			// Custom signed and unsigned attributes are parsed only when one of the two texts is
			// non-empty. Any exception from the parsing is swallowed, so signing proceeds without
			// those attributes.
			if (!string.IsNullOrEmpty(settings.fjm) || !string.IsNullOrEmpty(settings.V))
			{
				try
				{
					cV parser = new cV(null, null);
					try
					{
						AddCustomAttributes(parser, settings.fjm, message[0].CustomSignedAttributes);
						AddCustomAttributes(parser, settings.V, message[0].CustomUnsignedAttributes);
					}
					finally
					{
						object obj = parser;
						YF.Y(ref obj);
						parser = (cV)obj;
					}
				}
				catch (System.Exception)
				{
				}
			}
		}
		/// <summary>
		/// Remote-signing callback registered by k. It forwards the handler and hash to d and
		/// returns the signed result.
		/// </summary>
		protected void A(object sender, byte[] hash, ref byte[] signedHash)
		{
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			signedHash = d(handler, hash);
		}
		/// <summary>
		/// Runs for each signature widget the document prepares. lastSignatureWidget carries
		/// lastWidget into and out of the SignatureWidgetPrepare event. The owner's pre-render
		/// event gets render = !lastWidget. Example: lastWidget true passes render false, and a
		/// listener setting it to true makes lastWidget false. Q then re-applies the layout, and a
		/// requested forceUpdate calls g.
		/// </summary>
		protected void P(object sender, SBPDF.TElPDFSignature signature, ref bool lastWidget)
		{
			((hGI)egd).Hb(signature.SignatureName);
			lastSignatureWidget = lastWidget;
			Rw("SignatureWidgetPrepare", "");
			lastWidget = lastSignatureWidget;
			bool forceUpdate = false;
			if (ecv != null)
			{
				bool[] forceUpdateRef = YF.Cf(forceUpdate);
				bool[] renderRef = YF.Cf(!lastWidget);
				(ecv as hGT).FirePreRenderWidget(renderRef, forceUpdateRef);
				lastWidget = !YF.CC(renderRef);
				forceUpdate = YF.CC(forceUpdateRef);
			}
			Q(signature);
			d(0, ecw + ".SignatureWidgetPrepare.PdfSignature", signature);
			if (forceUpdate) g();
		}
		/// <summary>
		/// Produces the signature for external or remote signing through the ExternalSign event. It
		/// builds a parameter string such as "InputIsHash=1;Scheme=PKCS1", encodes the data with
		/// YF.g, and decodes the returned value with FL.A. When efy.mJ() is 3 or 4, the data is
		/// wrapped by hhS.S before sending and the reply unwrapped by hhS.W. On an exception,
		/// DefaultExceptionHandler decides whether to rethrow, and otherwise YF.X() is returned.
		/// </summary>
		protected byte[] d(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, byte[] data)
		{
			try
			{
				string parameters = "";
				string hashAlgorithm = "";
				if (handler != null)
				{
					hashAlgorithm = hhS.AR(handler.HashAlgorithm);
					// External hash calculation means the data passed on is not a hash, hence
					// InputIsHash=0. Otherwise it is a hash and the value is 1.
					if (handler.RemoteSigningParams.ExternalHashCalculation) parameters = "InputIsHash=0";
					else parameters = "InputIsHash=1";
					// The scheme is added only when the remote signature type converts to 0. PSS
					// also appends hhS.Am for the certificate at CertificateIndex, falling back to
					// index 0 and to null when the storage is missing or too short.
					if ((int)handler.RemoteSigningParams.SignatureType == 0)
					{
						if (handler.UsePSS)
						{
							parameters += ";Scheme=PSS";
							int certIndex;
							if (handler.RemoteSigningParams.CertificateIndex > 0) certIndex = handler.RemoteSigningParams.CertificateIndex;
							else certIndex = 0;
							SBX509.TElX509Certificate certificate;
							if (certIndex >= 0 && handler.CertStorage != null && handler.CertStorage.Count > certIndex) certificate = handler.CertStorage[certIndex];
							else certificate = null;
							parameters += hhS.Am(certificate);
						}
						else parameters += ";Scheme=PKCS1";
					}
				}
				int length = data != null ? data.Length : 0;
				string encodedData;
				if (efy.mJ() == 3 || efy.mJ() == 4) encodedData = hhS.S(efy, "", hashAlgorithm, parameters, YF.g(data, 0, length));
				else encodedData = YF.g(data, 0, length);
				// signedData is a one-element array that O's listener fills. With no owner, it
				// keeps the value set by YF.CE.
				string[] signedData = YF.CE("");
				O("", hashAlgorithm, parameters, encodedData, signedData);
				if (efy.mJ() == 3 || efy.mJ() == 4) return FL.A(hhS.W(efy, YF.CO(signedData)));
				else return FL.A(YF.CO(signedData));
			}
			catch (System.Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw;
				return YF.X();
			}
		}
		/// <summary>
		/// Configures a timestamp client just before it sends a request. Any sender other than Em
		/// is ignored. The request policy is set from efo as an OID, or to an empty array when efo
		/// is empty. When client.k() holds, its HTTPS client goes through i, k and FG after
		/// efi.Wt().
		/// </summary>
		protected void d(object sender)
		{
			if (!(sender is Em)) return;
			Em client = sender as Em;
			Rw("BeforeTimestamp", "");
			client.g(efq);
			if (!YF.f(efm)) client.d(efm);
			if (!YF.f(efo)) client.ReqPolicy = SBStrUtils.__Global.StrToOID(efo);
			else client.ReqPolicy = SBUtils.__Global.EmptyArray();
			if (client.k())
			{
				efi.Wt();
				SBHTTPSClient.TElHTTPSClient httpClient = client.h();
				i(httpClient);
				k(httpClient);
				FG(httpClient);
			}
		}
		/// <summary>
		/// Resolves a font name to a loaded TrueType file, reusing loadedFonts. A "ttf:" prefix is
		/// stripped, and the cache is checked by file name. When YF.CX fails for the name, a name
		/// without an extension is mapped through systemFonts, or given ".ttf", and the cache is
		/// checked again. If YF.CX still fails, each non-empty fontPaths entry is tried in order,
		/// and the first hit is used. The loaded file is cached under its final name.
		/// </summary>
		protected SBOpenTypeFont.TElOTFFileInfo r(string fontName)
		{
			SBOpenTypeFont.TElOTFFileInfo fontInfo = null;
			if (YF.f(fontName)) YF.A(1048578, "Font not found: " + fontName);
			if (loadedFonts == null) loadedFonts = new SBStringList.TElStringList();
			string fileName = fontName;
			if (SBStrUtils.__Global.StringStartsWith(fileName, "ttf:", true)) fileName = YF.S(YF.h(fileName, YF.f() + 4));
			int index = loadedFonts.IndexOf(fileName);
			if (index >= 0) return loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
			if (!YF.CX(fileName))
			{
				string value = SBStrUtils.__Global.SBExtractFileExt(fileName);
				if (YF.f(value))
				{
					if (systemFonts == null)
					{
						systemFonts = new SBStringList.TElStringList();
						hGc.JK(systemFonts);
					}
					// The system-font lookup uses the name as passed in, and the ".ttf" fallback
					// applies only when no entry exists. For example "MyFont" with no entry
					// becomes "MyFont.ttf".
					value = systemFonts.Value(fontName);
					if (!YF.f(value)) fileName = value;
					else fileName = SBStrUtils.__Global.ReplaceExt(fileName, ".ttf");
					index = loadedFonts.IndexOf(fileName);
					if (index >= 0) return loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
				}
				if (!YF.CX(fileName))
				{
					bool found = false;
					if (fontPaths == null)
					{
						fontPaths = new SBStringList.TElStringList();
						hGc.Jw(fontPaths);
					}
					int pathCount = fontPaths.Count;
					for (int i = 0; i < pathCount; i++)
					{
						if (!YF.f(fontPaths[i]))
						{
							// Directory and file name are joined with the LE.g() separator
							// character, and the full path is then resolved.
							value = System.IO.Path.GetFullPath(fontPaths[i] + new string(LE.g(), 1) + fileName);
							if (YF.CX(value))
							{
								fileName = value;
								found = true;
								break;
							}
						}
					}
					// After a search of all directories finds nothing, the error names the
					// original font name.
					if (!found) YF.A(1048578, "Font not found: " + fontName);
					index = loadedFonts.IndexOf(fileName);
					if (index >= 0) return loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
				}
			}
			// On a load failure, the half-built info object is released and the exception
			// rethrown, so nothing is cached for that file.
			fontInfo = new SBOpenTypeFont.TElOTFFileInfo();
			try
			{
				fontInfo.LoadFromFile(fileName, false);
			}
			catch (System.Exception)
			{
				object obj = fontInfo;
				YF.Y(ref obj);
				fontInfo = (SBOpenTypeFont.TElOTFFileInfo)obj;
				throw;
			}
			loadedFonts.AddObject(fileName, fontInfo);
			return fontInfo;
		}
		/// <summary>
		/// Copies attachment metadata. The same file name goes to both Filename and
		/// UnicodeFilename, and both dates are converted from text by YF.g.
		/// </summary>
		protected void E(SBPDF.TElPDFFileAttachment attachment, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			attachment.ObjectName = objectName;
			attachment.Filename = fileName;
			attachment.UnicodeFilename = fileName;
			attachment.Description = description;
			attachment.SubType = subType;
			attachment.CreationDate = YF.g(creationDate);
			attachment.ModificationDate = YF.g(modificationDate);
		}
		public hGG Y()
		{
			return widget;
		}
		public int S()
		{
			return emptyFieldIndex;
		}
		public void S(int value)
		{
			emptyFieldIndex = value;
		}
		/// <summary>
		/// Maps the stored strategy to 0 (basic), 1 (smart), 2 (smart with trial timestamp) or 3
		/// (predefined size). Any other enum value reads as 0.
		/// </summary>
		public int k()
		{
			switch ((int)sizeEstimationStrategy)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				default:
					return 0;
			}
		}
		/// <summary>
		/// Inverse of k. Values outside 0 to 3 go to YF.A with an unsupported-strategy message and
		/// leave the strategy unchanged.
		/// </summary>
		public void j([YT("PDFSignatureSizeEstimationStrategy")] int value)
		{
			switch (value)
			{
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
					YF.A(1048580, "Unsupported signature size estimation strategy");
					break;
			}
		}
		/// <summary>
		/// Getter for string-named properties. Each name, including aliases such as
		/// IncludeRevInfoToSignature, maps to one field or widget value converted to text through
		/// FJ(). Unknown names go to base.RV.
		/// </summary>
		protected override string RV(string name)
		{
			int index = 0;
			string subName = null;
			hGI settings = (hGI)egd;
			string result = null;
			if (YF.g(name, "IncludeKnownRevocationInfoToSignature") || YF.g(name, "IncludeKnownRevInfoToSignature") || YF.g(name, "IncludeRevocationInfo")) result = FJ().Fp(includeRevocationInfo);
			else if (YF.g(name, "DeepValidation")) result = FJ().Fp(deepValidation);
			else if (YF.g(name, "AutoCollectRevocationInfo")) result = FJ().Fp(autoCollectRevocationInfo);
			else if (YF.g(name, "IncludeRevocationInfoToAdbeAttribute")) result = FJ().Fp(includeRevInfoToAdbeAttribute);
			else if (YF.g(name, "SignatureSizeEstimationStrategy")) result = FJ().Fp((long)k());
			else if (YF.g(name, "PredefinedSignatureSize")) result = FJ().Fp((long)predefinedSignatureSize);
			else if (YF.g(name, "ExtraSpace")) result = FJ().Fp((long)extraSpace);
			else if (YF.g(name, "IgnoreTimestampFailure")) result = FJ().Fp(ignoreTimestampFailure);
			else if (YF.g(name, "EmptyFullFieldName")) result = FJ().Fp(emptyFullFieldName);
			else if (YF.g(name, "Commitments")) result = FJ().Fp(commitments);
			else if (YF.g(name, "CustomTextCount")) result = FJ().Fp((long)settings.C.WidgetProps.CustomText.Count);
			else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
			{
				// The ten-character "CustomText" prefix is removed, and hmF.W parses the rest into
				// index and subName against the current item count. An empty subName, or "Text",
				// returns the text.
				string rest = SBStrUtils.__Global.StringRemove(name, 0, 10);
				hmF.W(rest, settings.C.WidgetProps.CustomText.Count, ref index, ref subName);
				if (YF.f(subName) || YF.g(subName, "Text")) result = FJ().Fp(settings.C.WidgetProps.CustomText[index].Text);
				else if (YF.g(subName, "FontSizeX") || YF.g(subName, "FontX")) result = FJ().Fp(settings.C.WidgetProps.CustomText[index].FontSizeX);
				else if (YF.g(subName, "FontSizeY") || YF.g(subName, "FontY")) result = FJ().Fp(settings.C.WidgetProps.CustomText[index].FontSizeY);
				else if (YF.g(subName, "X")) result = FJ().Fp(settings.C.WidgetProps.CustomText[index].X);
				else if (YF.g(subName, "Y")) result = FJ().Fp(settings.C.WidgetProps.CustomText[index].Y);
				else if (YF.g(subName, "FontResourceName") || YF.g(subName, "ResourceName")) result = FJ().Fp(settings.C.WidgetProps.CustomText[index].FontResourceName);
				else if (YF.g(subName, "CustomData") || YF.g(subName, "Data")) result = FJ().Fp(settings.C.WidgetProps.CustomText[index].CustomData);
				else YF.A(1048580, "Invalid property name");
			}
			else if (YF.g(name, "TransparentColor")) result = FJ().Fp((long)transparentColor);
			else if (YF.g(name, "TransparentColorX")) result = FJ().Fp((long)transparentColorX);
			else if (YF.g(name, "TransparentColorY")) result = FJ().Fp((long)transparentColorY);
			else if (YF.g(name, "TransparentColorDelta")) result = FJ().Fp((long)transparentColorDelta);
			else if (YF.g(name, "TitleFontSize")) result = FJ().Fp(widget.L());
			else if (YF.g(name, "SectionTextFontSize")) result = FJ().Fp(widget.W());
			else if (YF.g(name, "SectionTitleFontSize")) result = FJ().Fp(widget.i());
			else if (YF.g(name, "DateFontSize")) result = FJ().Fp(widget.U());
			else if (YF.g(name, "BackgroundImageColorSpace")) result = FJ().Fp(hGc.JQ(widget.fiz.WidgetProps.Background.ColorSpaceType));
			else if (YF.g(name, "BackgroundImageBitsPerComponent")) result = FJ().Fp((long)widget.fiz.WidgetProps.Background.BitsPerComponent);
			else if (YF.g(name, "BackgroundImageInterpolate")) result = FJ().Fp(widget.fiz.WidgetProps.Background.Interpolate);
			else if (YF.g(name, "BackgroundMaskImageColorSpace")) result = FJ().Fp(hGc.JQ(widget.fiz.WidgetProps.Background.MaskImage.ColorSpaceType));
			else if (YF.g(name, "BackgroundMaskImageBitsPerComponent")) result = FJ().Fp((long)widget.fiz.WidgetProps.Background.MaskImage.BitsPerComponent);
			else if (YF.g(name, "BackgroundMaskImageInterpolate")) result = FJ().Fp(widget.fiz.WidgetProps.Background.MaskImage.Interpolate);
			else if (YF.g(name, "TextObjEncoding")) result = FJ().Fp((long)textObjEncoding);
			else if (YF.g(name, "FontPaths"))
			{
				if (fontPaths == null)
				{
					fontPaths = new SBStringList.TElStringList();
					hGc.Jw(fontPaths);
				}
				result = FJ().Fp(fontPaths.Text);
			}
			else if (YF.g(name, "CollectRevInfoForTimestamps")) result = FJ().Fp(collectRevInfoForTimestamps);
			else if (YF.g(name, "AssemblyOptions")) result = FJ().Fp(hGc.Q(assemblyOptions));
			else if (YF.g(name, "SignatureOptions")) result = FJ().Fp(hGc.M(signatureOptions));
			else if (YF.g(name, "PAdESOptions")) result = FJ().Fp(hGc.d(padesOptions));
			else if (YF.g(name, "ExtensionIdentifierMode")) result = FJ().Fp(hGc.JJ(extensionIdentifierMode));
			else if (YF.g(name, "UseLegacyVisualStyle")) result = FJ().Fp(useLegacyVisualStyle);
			else if (YF.g(name, "AutoRotateSignature")) result = FJ().Fp(autoRotateSignature);
			else if (YF.g(name, "BackgroundPosition")) result = FJ().Fp(widget.cE());
			else if (YF.g(name, "LastSignatureWidget")) result = FJ().Fp(lastSignatureWidget);
			else if (YF.g(name, "UpdateKind")) result = FJ().Fp(updateKind);
			else if (YF.g(name, "Locked")) result = FJ().Fp(widget.EE());
			else if (YF.g(name, "LockedContents")) result = FJ().Fp(widget.EF());
			else if (YF.g(name, "AddOutputIntents")) result = FJ().Fp(hGc.JE(outputIntents));
			else if (YF.g(name, "NewCustomSignedAttributes")) result = FJ().Fp(settings.fjm);
			else if (YF.g(name, "NewCustomUnsignedAttributes")) result = FJ().Fp(settings.V);
			else if (YF.g(name, "AutoReverseRTLText")) result = FJ().Fp(settings.C.WidgetProps.AutoReverseRTLText);
			else if (YF.g(name, "AutoReshapeArabicSymbols")) result = FJ().Fp(settings.C.WidgetProps.AutoReshapeArabicSymbols);
			else result = base.RV(name);
			return result;
		}
		/// <summary>
		/// Setter for string-named properties, mirroring RV. Unknown names go to base.x.
		/// </summary>
		protected override void x(string name, string value)
		{
			int index = 0;
			string subName = null;
			hGI settings = (hGI)egd;
			if (YF.g(name, "IncludeKnownRevocationInfoToSignature") || YF.g(name, "IncludeKnownRevInfoToSignature") || YF.g(name, "IncludeRevocationInfo")) includeRevocationInfo = FJ().g(value);
			else if (YF.g(name, "DeepValidation")) deepValidation = FJ().g(value);
			else if (YF.g(name, "AutoCollectRevocationInfo")) autoCollectRevocationInfo = FJ().g(value);
			else if (YF.g(name, "IncludeRevocationInfoToAdbeAttribute")) includeRevInfoToAdbeAttribute = FJ().g(value);
			else if (YF.g(name, "SignatureSizeEstimationStrategy")) j(FJ().j(value));
			else if (YF.g(name, "PredefinedSignatureSize")) predefinedSignatureSize = FJ().j(value);
			else if (YF.g(name, "ExtraSpace")) extraSpace = FJ().j(value);
			else if (YF.g(name, "IgnoreTimestampFailure")) ignoreTimestampFailure = FJ().g(value);
			else if (YF.g(name, "EmptyFullFieldName")) emptyFullFieldName = FJ().k(value);
			else if (YF.g(name, "Commitments")) commitments = FJ().k(value);
			else if (YF.g(name, "CustomTextCount"))
			{
				int count = FJ().h(value, 0);
				while (count > settings.C.WidgetProps.CustomText.Count)
					settings.C.WidgetProps.CustomText.Add("", 1d, 1d, 7d);
				while (count < settings.C.WidgetProps.CustomText.Count)
					settings.C.WidgetProps.CustomText.Delete(settings.C.WidgetProps.CustomText.Count - 1);
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
			{
				string rest = SBStrUtils.__Global.StringRemove(name, 0, 10);
				hmF.W(rest, settings.C.WidgetProps.CustomText.Count, ref index, ref subName);
				if (YF.f(subName) || YF.g(subName, "Text")) settings.C.WidgetProps.CustomText[index].Text = FJ().k(value);
				else if (YF.g(subName, "FontSizeX") || YF.g(subName, "FontX")) settings.C.WidgetProps.CustomText[index].FontSizeX = FJ().T(value, 0d);
				else if (YF.g(subName, "FontSizeY") || YF.g(subName, "FontY")) settings.C.WidgetProps.CustomText[index].FontSizeY = FJ().T(value, 0d);
				else if (YF.g(subName, "X")) settings.C.WidgetProps.CustomText[index].X = FJ().T(value, 0d);
				else if (YF.g(subName, "Y")) settings.C.WidgetProps.CustomText[index].Y = FJ().T(value, 0d);
				else if (YF.g(subName, "FontResourceName") || YF.g(subName, "ResourceName")) settings.C.WidgetProps.CustomText[index].FontResourceName = FJ().k(value);
				else if (YF.g(subName, "CustomData") || YF.g(subName, "Data")) settings.C.WidgetProps.CustomText[index].CustomData = FJ().k(value);
				else YF.A(1048580, "Invalid property name");
			}
			else if (YF.g(name, "TransparentColor"))
			{
				transparentColor = FJ().h(value, -1);
				if (transparentColor != -1)
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (YF.g(name, "TransparentColorX"))
			{
				transparentColorX = FJ().h(value, -1);
				if (transparentColorX > -1)
				{
					if (transparentColorY == -1) transparentColorY = 0;
				}
				else
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (YF.g(name, "TransparentColorY"))
			{
				transparentColorY = FJ().h(value, -1);
				if (transparentColorY > -1)
				{
					if (transparentColorX == -1) transparentColorX = 0;
				}
				else
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (YF.g(name, "TransparentColorDelta"))
			{
				transparentColorDelta = FJ().h(value, 0);
				// Negative deltas are clamped to 0.
				if (transparentColorDelta < 0) transparentColorDelta = 0;
			}
			else if (YF.g(name, "TitleFontSize")) widget.g(FJ().k(value));
			else if (YF.g(name, "SectionTextFontSize")) widget.T(FJ().k(value));
			else if (YF.g(name, "SectionTitleFontSize")) widget.f(FJ().k(value));
			else if (YF.g(name, "DateFontSize")) widget.c(FJ().k(value));
			else if (YF.g(name, "BackgroundImageColorSpace")) widget.fiz.WidgetProps.Background.ColorSpaceType = hGc.Jg(FJ().k(value));
			else if (YF.g(name, "BackgroundImageBitsPerComponent")) widget.fiz.WidgetProps.Background.BitsPerComponent = FJ().j(value);
			else if (YF.g(name, "BackgroundImageInterpolate")) widget.fiz.WidgetProps.Background.Interpolate = FJ().g(value);
			else if (YF.g(name, "BackgroundMaskImageColorSpace")) widget.fiz.WidgetProps.Background.MaskImage.ColorSpaceType = hGc.Jg(FJ().k(value));
			else if (YF.g(name, "BackgroundMaskImageBitsPerComponent")) widget.fiz.WidgetProps.Background.MaskImage.BitsPerComponent = FJ().j(value);
			else if (YF.g(name, "BackgroundMaskImageInterpolate")) widget.fiz.WidgetProps.Background.MaskImage.Interpolate = FJ().g(value);
			else if (YF.g(name, "TextObjEncoding")) textObjEncoding = FJ().j(value);
			else if (YF.g(name, "FontPaths"))
			{
				if (fontPaths == null) fontPaths = new SBStringList.TElStringList();
				fontPaths.Text = FJ().k(value);
			}
			else if (YF.g(name, "CollectRevInfoForTimestamps")) collectRevInfoForTimestamps = FJ().g(value);
			else if (YF.g(name, "AssemblyOptions")) assemblyOptions = hGc.g(FJ().k(value));
			else if (YF.g(name, "SignatureOptions")) signatureOptions = hGc.T(FJ().k(value));
			else if (YF.g(name, "PAdESOptions")) padesOptions = hGc.h(FJ().k(value));
			else if (YF.g(name, "ExtensionIdentifierMode")) extensionIdentifierMode = hGc.JF(FJ().k(value));
			else if (YF.g(name, "UseLegacyVisualStyle")) useLegacyVisualStyle = FJ().g(value);
			else if (YF.g(name, "AutoRotateSignature")) autoRotateSignature = FJ().g(value);
			else if (YF.g(name, "BackgroundPosition")) widget.AY(FJ().k(value));
			else if (YF.g(name, "LastSignatureWidget")) lastSignatureWidget = FJ().g(value);
			else if (YF.g(name, "UpdateKind")) updateKind = FJ().k(value);
			else if (YF.g(name, "Locked")) widget.Am(FJ().g(value));
			else if (YF.g(name, "LockedContents")) widget.AX(FJ().g(value));
			else if (YF.g(name, "AddOutputIntents")) outputIntents = hGc.JI(FJ().k(value));
			else if (YF.g(name, "NewCustomSignedAttributes")) settings.fjm = FJ().k(value);
			else if (YF.g(name, "NewCustomUnsignedAttributes")) settings.V = FJ().k(value);
			else if (YF.g(name, "AutoReverseRTLText")) settings.C.WidgetProps.AutoReverseRTLText = FJ().g(value);
			else if (YF.g(name, "AutoReshapeArabicSymbols")) settings.C.WidgetProps.AutoReshapeArabicSymbols = FJ().g(value);
			else base.x(name, value);
		}
		/// <summary>
		/// Dispatches the string-named methods GetTextWidth, IsAllGlyphsAvailable,
		/// GetSystemFontNames and AddImage, and converts their results through FJ(). Other names go
		/// to base.V.
		/// </summary>
		protected override string V(string name, LY arguments)
		{
			if (YF.g(name, "GetTextWidth")) return GetTextWidth(arguments);
			else if (YF.g(name, "IsAllGlyphsAvailable")) return FJ().Fp(AreAllGlyphsAvailable(arguments));
			else if (YF.g(name, "GetSystemFontNames")) return FJ().Fp(GetSystemFontNames());
			else if (YF.g(name, "AddImage")) return FJ().Fp((long)AddImage(arguments));
			else return base.V(name, arguments);
		}
		/// <summary>
		/// Forwards the external-sign request to the owning hGT, if any. Without one, signedData is
		/// left as it was.
		/// </summary>
		protected override void O(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (ecv != null) (ecv as hGT).FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
		}
		/// <summary>
		/// Forwards a timestamp request to the owning hGT, whose listener can fill response and set
		/// handled.
		/// </summary>
		protected override void D(string tsaUrl, string request, string[] response, bool[] handled)
		{
			if (ecv != null) (ecv as hGT).FireTimestampRequest(tsaUrl, request, response, handled);
		}
		/// <summary>
		/// Releases every cached font. Each object is detached from the list before YF.Y gets it,
		/// and then the list itself is released.
		/// </summary>
		protected void i()
		{
			if (loadedFonts != null)
			{
				int count = loadedFonts.Count;
				object obj;
				for (int i = 0; i < count; i++)
				{
					SBOpenTypeFont.TElOTFFileInfo fontInfo = loadedFonts.get_Objects(i) as SBOpenTypeFont.TElOTFFileInfo;
					loadedFonts.set_Objects(i, null);
					obj = fontInfo;
					YF.Y(ref obj);
					fontInfo = (SBOpenTypeFont.TElOTFFileInfo)obj;
				}
				obj = loadedFonts;
				YF.Y(ref obj);
				loadedFonts = (SBStringList.TElStringList)obj;
			}
		}
		/// <summary>
		/// The base reset runs first, then this class's defaults are restored on top of it.
		/// </summary>
		protected override void Fm()
		{
			base.Fm();
			InitializeDefaults();
		}
		public hGI M()
		{
			return (hGI)egd;
		}

		/// <summary>
		/// An owner of type hGT becomes ecv, the target of the Fire events. ecw becomes the prefix
		/// of every hook name used here. The owned fields are nulled first, so InitializeDefaults
		/// finds nothing to release.
		/// </summary>
		public hGU(object owner, object context) : base(owner, context)
		{
			if (owner is hGT) ecv = (hGT)owner;
			ecw = "PDFSigner";
			widget = null;
			tspClient = null;
			loadedFonts = null;
			fontPaths = null;
			systemFonts = null;
			editSecurityHandler = null;
			InitializeDefaults();
		}
		/// <summary>
		/// Releases the timestamp client, widget, cached fonts and font lists, plus
		/// editSecurityHandler if set, before base.Ft.
		/// </summary>
		public override void Ft()
		{
			object obj = tspClient;
			YF.Y(ref obj);
			tspClient = (Em)obj;
			obj = widget;
			YF.Y(ref obj);
			widget = (hGG)obj;
			i();
			obj = systemFonts;
			YF.Y(ref obj);
			systemFonts = (SBStringList.TElStringList)obj;
			obj = fontPaths;
			YF.Y(ref obj);
			fontPaths = (SBStringList.TElStringList)obj;
			if (editSecurityHandler != null)
			{
				obj = editSecurityHandler;
				YF.Y(ref obj);
				editSecurityHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
			}
			base.Ft();
		}
		/// <summary>
		/// In edit mode the signature goes into the document already open and is saved by Close.
		/// Otherwise P opens, signs and saves in one pass.
		/// </summary>
		[Yw("Sign")]
		public void j()
		{
			if (fju) Y(false);
			else P(false, false);
		}
		[Yw("SignExternal")]
		public void h()
		{
			if (fju) Y(true);
			else P(true, false);
		}
		/// <summary>
		/// Always takes the one-shot path with async set, returning the serialized state, or ""
		/// when none was produced.
		/// </summary>
		[Yw("SignAsyncBegin")]
		public string L()
		{
			return P(false, true);
		}
		/// <summary>
		/// Completes an async operation from the service's reply. hhA.B parses the reply with
		/// efy.my() as document ID, as JSON when efy.mJ() is 4. fjo is rebuilt, and a new document
		/// and handler complete the operation, with a TSP client when efm holds an accepted URL.
		/// The finally block releases the objects and passes success to base.Y.
		/// </summary>
		[Yw("SignAsyncEnd")]
		public void i(string asyncReply)
		{
			edc = YF.X();
			fjo = hGc.C(ecx, ecy, ecz, edd, fjy);
			fjp = true;
			SBDC.TElDCAsyncState state = hhA.B(asyncReply, efy.my(), efy.mJ() == 4);
			fjn = new SBPDF.TElPDFDocument();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
			bool success = false;
			try
			{
				try
				{
					if (!YF.f(efm))
					{
						if (SBStrUtils.__Global.StringStartsWith(efm, "http://", true) || SBStrUtils.__Global.StringStartsWith(efm, "https://", true) || SBStrUtils.__Global.StringStartsWith(efm, "virtual://", true))
						{
							tspClient.s(efm, efn, v().sT(), 0);
							handler.TSPClient = tspClient;
						}
						else YF.A(1048584, "Unsupported timestamp type");
					}
					else handler.TSPClient = null;
					d(0, ecw + ".BeforeCompleteAsync.SecurityHandler", handler);
					d(0, ecw + ".BeforeCompleteAsync.PDFDocument", fjn);
					// The document object is not opened beforehand. CompleteAsyncOperation
					// receives the source stream fjo and the parsed state directly.
					fjn.CompleteAsyncOperation(fjo, state, handler);
					success = true;
				}
				catch (System.Exception ex)
				{
					LE.M(ex, "Failed to sign the file");
				}
			}
			finally
			{
				object obj = handler;
				YF.Y(ref obj);
				handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
				obj = state;
				YF.Y(ref obj);
				state = (SBDC.TElDCAsyncState)obj;
				obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument)obj;
				base.Y(success);
				hGc.Jp(fjy);
			}
		}
		/// <summary>
		/// Updates or timestamps an existing signature, opening through f(true) and closing through
		/// A. This works standalone or inside an Open/Close session. An empty name selects the last
		/// signature; otherwise the index comes from ega.k. The TimestampOnly path needs a server
		/// and a signature without timestamps. Otherwise the signature is updated, and a visible
		/// document timestamp follows when efm is set.
		/// </summary>
		[Yw("Update")]
		public void c(string signatureName)
		{
			edc = YF.X();
			hGI settings = (hGI)egd;
			egd.sx();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = null;
			try
			{
				bool success = false;
				f(true);
				try
				{
					int index;
					if (YF.f(signatureName)) index = fjn.SignatureCount - 1;
					else
					{
						index = ega.k(FL.Q(signatureName));
						if (index < 0) FL.Q();
					}
					if (index >= fjn.SignatureCount || index < 0) YF.A(1048577, "Index out of bounds");
					SBPDF.TElPDFSignature signature = fjn.get_Signatures(index);
					// fjt is set before any changes, so the inner A saves even if only the update
					// step ran.
					fjt = true;
					if (!(signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) YF.A(26214409, "Cannot update this type of signature");
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
					k(handler, false);
					handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
					handler.IgnoreChainValidationErrors = eeg;
					handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
					if (includeRevocationInfo) g(handler.CustomRevocationInfo);
					string timestampServer;
					if (SBStrUtils.__Global.StringEquals(updateKind, "TimestampOnly", true))
					{
						timestampServer = efm;
						if (YF.f(timestampServer)) YF.A(26214411, "No timestamp server specified");
						if ((signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0) YF.A(26214409, "Cannot update this type of signature");
						if (SBStrUtils.__Global.StringStartsWith(timestampServer, "http://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "https://", true) || SBStrUtils.__Global.StringStartsWith(timestampServer, "virtual://", true))
						{
							tspClient.s(timestampServer, efn, "", 28932);
							handler.TSPClient = tspClient;
						}
						else YF.A(1048584, "Unsupported timestamp type");
						fjn.AssemblyOptions = assemblyOptions;
						handler.PAdESOptions = padesOptions;
						handler.ExtensionIdentifierMode = extensionIdentifierMode;
						signature.Options = signatureOptions;
						signature.UseHexEncoding = textObjEncoding == 2;
						if (!string.IsNullOrEmpty(settings.eM())) handler.CustomName = settings.eM();
						else handler.CustomName = "Adobe.PPKLite";
						handler.OfflineMode = eee;
						handler.HashAlgorithm = hhS.AI(egd.sT());
						handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbeAttribute;
						handler.DeepValidation = deepValidation;
						handler.ForceCompleteChainValidation = eef;
						handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
						handler.PredefinedSignatureSize = predefinedSignatureSize;
						handler.IgnoreTimestampFailure = ignoreTimestampFailure;
						try
						{
							d(0, ecw + ".BeforeUpdate.PdfSignature", signature);
							d(0, ecw + ".BeforeUpdate.SecurityHandler", handler);
							signature.Timestamp();
						}
						catch (System.Exception ex)
						{
							LE.dB(ex);
						}
					}
					else
					{
						if (!SBCertValidator.__Global.G_UseLegacyAdESValidation)
						{
							// The validation moment starts at eez. The first later signature with
							// t_ and s equal to 0 and a non-empty egp ends the scan. Its egp is
							// used when eez is empty or after it, so the earlier of the two times
							// wins.
							System.DateTime validationMoment = eez;
							for (int i = index + 1; i < fjn.SignatureCount; i++)
							{
								hGI info = ((hGJ)ega).A(i);
								if (info.t_ == 0 && ((FF)info).s == 0 && !SBDateUtils.__Global.IsEmptyDateTime(info.egp))
								{
									if (SBDateUtils.__Global.IsEmptyDateTime(validationMoment) || SBDateUtils.__Global.DateTimeAfter(validationMoment, info.egp)) validationMoment = info.egp;
									break;
								}
							}
							handler.ValidationMoment = validationMoment;
						}
						try
						{
							d(0, ecw + ".BeforeUpdate.PdfSignature", signature);
							d(0, ecw + ".BeforeUpdate.SecurityHandler", handler);
							signature.Update();
						}
						catch (System.Exception ex)
						{
							LE.dB(ex);
						}
						timestampServer = efm;
						if (!YF.f(timestampServer))
						{
							timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
							s(timestampServer, timestampHandler, false);
						}
					}
					d(0, ecw + ".BeforeSaveDocument.PdfSignature", signature);
					d(0, ecw + ".BeforeSaveDocument.SecurityHandler", handler);
					d(0, ecw + ".BeforeSaveDocument.PDFDocument", fjn);
					success = true;
				}
				finally
				{
					// Always closes this f level, saving only when every step above completed.
					A(success, false);
				}
			}
			finally
			{
				object obj = timestampHandler;
				YF.Y(ref obj);
				timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
			}
		}
		/// <summary>
		/// Reads a reply from the distributed-signing service and returns, as UTF-8 text, the
		/// additional data stored in its async state, without opening any document.
		/// </summary>
		[Yw("ExtractAsyncData")]
		public string U(string asyncReply)
		{
			SBDC.TElDCAsyncState state = hhA.B(asyncReply, efy.my(), efy.mJ() == 4);
			object obj;
			try
			{
				d(0, ecw + ".BeforeExtractAsyncData.AsyncState", state);
				SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				byte[] data;
				try
				{
					d(0, ecw + ".BeforeExtractAsyncData.Handler", handler);
					data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, state);
				}
				finally
				{
					obj = handler;
					YF.Y(ref obj);
					handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
				}
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally
			{
				obj = state;
				YF.Y(ref obj);
				state = (SBDC.TElDCAsyncState)obj;
			}
		}
		/// <summary>
		/// Adds an empty widget text entry whose CustomData is the given data with CRLF appended,
		/// and returns the entry's index.
		/// </summary>
		[Yw("AddWidgetCustomData")]
		public int L(string data)
		{
			int index = widget.fiz.WidgetProps.CustomText.Add();
			widget.fiz.WidgetProps.CustomText[index].CustomData = data + "\r\n";
			return index;
		}
		/// <summary>
		/// fontSize holds one size, or two sizes split at the first space: "10 12" gives X size 10
		/// and Y size 12, while "9" gives a single size of 9.
		/// </summary>
		[Yw("AddWidgetText")]
		public int Q(string text, int x, int y, string fontSize)
		{
			int pos = YF.j(fontSize, " ");
			if (pos >= YF.f())
			{
				double fontSizeX = YF.Ci(YF.S(YF.X(fontSize, YF.f(), pos - YF.f())));
				double fontSizeY = YF.Ci(YF.S(YF.h(fontSize, pos + 1)));
				return widget.fiz.WidgetProps.CustomText.Add(text, (double)x, (double)y, fontSizeX, fontSizeY);
			}
			else return widget.fiz.WidgetProps.CustomText.Add(text, (double)x, (double)y, YF.Ci(fontSize));
		}
		/// <summary>
		/// Adds widget text whose options come from parameters, given either as a JSON object
		/// (first character '{') or as semicolon-separated name=value pairs. Keys are fontsize (one
		/// or two values), fontsizex, fontsizey, x, y and fontname or font. Any other key is
		/// invalid. Example: "x=20;y=40;fontsize=8 10" gives position (20,40) and sizes 8 and 10.
		/// Defaults are position 0,0 and size 10.
		/// </summary>
		[Yw("AddWidgetTextEx")]
		public int L(string text, string parameters)
		{
			string value = YF.S(parameters);
			if (YF.f(value)) YF.A(1048577, "Invalid value");
			int index = default;
			try
			{
				double x = 0d;
				double y = 0d;
				double fontSizeX = 10d;
				double fontSizeY = 10d;
				string fontName = "";
				string name;
				int pos;
				int count;
				if (value[YF.f()] == '{')
				{
					SBJSON.TElJsonObject json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(value), true);
					try
					{
						count = json.Count;
						for (int i = 0; i < count; i++)
						{
							name = json.NameAtIndex(i);
							SBJSON.TElJsonEntity entity = json.ValueAtIndex(i);
							// Only plain JSON values are accepted. Nested objects or arrays are
							// invalid.
							if (!(entity is SBJSON.TElJsonValue)) YF.A(1048577, "Invalid value");
							value = YF.S((entity as SBJSON.TElJsonValue).AsString);
							if (YF.g(name, "fontsize"))
							{
								pos = YF.j(value, " ");
								if (pos >= YF.f())
								{
									fontSizeX = YF.Ci(YF.S(YF.X(value, YF.f(), pos - YF.f())));
									fontSizeY = YF.Ci(YF.S(YF.h(value, pos + 1)));
								}
								else
								{
									fontSizeX = YF.Ci(value);
									fontSizeY = fontSizeX;
								}
							}
							else if (YF.g(name, "fontsizex")) fontSizeX = YF.Ci(value);
							else if (YF.g(name, "fontsizey")) fontSizeY = YF.Ci(value);
							else if (YF.g(name, "x")) x = YF.Ci(value);
							else if (YF.g(name, "y")) y = YF.Ci(value);
							else if (YF.g(name, "fontname") || YF.g(name, "font")) fontName = value;
							else YF.A(1048577, "Invalid value");
						}
					}
					finally
					{
						object obj = json;
						YF.Y(ref obj);
						json = (SBJSON.TElJsonObject)obj;
					}
				}
				else
				{
					string[] pairs = YF.C(value, ';', true);
					count = pairs != null ? pairs.Length : 0;
					for (int i = 0; i < count; i++)
					{
						pos = YF.j(pairs[i], "=");
						if (pos < YF.f()) YF.A(1048577, "Invalid value");
						name = YF.S(YF.X(pairs[i], YF.f(), pos - YF.f()));
						value = YF.S(YF.h(pairs[i], pos + 1));
						if (YF.g(name, "fontsize"))
						{
							pos = YF.j(value, " ");
							if (pos >= YF.f())
							{
								fontSizeX = YF.Ci(YF.S(YF.X(value, YF.f(), pos - YF.f())));
								fontSizeY = YF.Ci(YF.S(YF.h(value, pos + 1)));
							}
							else
							{
								fontSizeX = YF.Ci(value);
								fontSizeY = fontSizeX;
							}
						}
						else if (YF.g(name, "fontsizex")) fontSizeX = YF.Ci(value);
						else if (YF.g(name, "fontsizey")) fontSizeY = YF.Ci(value);
						else if (YF.g(name, "x")) x = YF.Ci(value);
						else if (YF.g(name, "y")) y = YF.Ci(value);
						else if (YF.g(name, "fontname") || YF.g(name, "font")) fontName = value;
						else YF.A(1048577, "Invalid value");
					}
				}
				index = widget.fiz.WidgetProps.CustomText.Add(text, x, y, fontSizeX, fontSizeY);
				// A named font is used as a standard Type 1 font when recognised, otherwise it is
				// loaded as TrueType through r.
				if (!YF.f(fontName))
				{
					SBPDF.TElPDFSignatureWidgetText widgetText = widget.fiz.WidgetProps.CustomText[index];
					widgetText.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
					if ((int)widgetText.StandardFont == 0) widgetText.TrueTypeFont = r(fontName);
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				// Errors other than YL are reported as "Invalid value" through LE.A.
				LE.A(ex, 1048577, "Invalid value");
			}
			return index;
		}
		/// <summary>
		/// Attaches a byte array to the open document and sets fjt, so the closing path saves it.
		/// </summary>
		[Yw("AttachBytes")]
		public void n(byte[] data, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			if (fjn == null) YF.A(1048579, "The document is not opened");
			int index = fjn.AddAttachedFile();
			SBPDF.TElPDFFileAttachment attachment = fjn.get_AttachedFiles(index);
			attachment.InitBytes(data, 0, data != null ? data.Length : 0);
			E(fjn.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
			M(fjn.get_AttachedFiles(index));
			fjt = true;
		}
		/// <summary>
		/// Opens path through LE.A and releases the stream once the attachment is initialised from
		/// it.
		/// </summary>
		[Yw("AttachFile")]
		public void s(string path, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			if (fjn == null) YF.A(1048579, "The document is not opened");
			System.IO.Stream stream = LE.A(path);
			try
			{
				int index = fjn.AddAttachedFile();
				fjn.get_AttachedFiles(index).Init(stream);
				E(fjn.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
				M(fjn.get_AttachedFiles(index));
			}
			finally
			{
				object obj = stream;
				YF.Y(ref obj);
				stream = (System.IO.Stream)obj;
			}
			fjt = true;
		}
		/// <summary>
		/// The caller's stream is used as is and not released here.
		/// </summary>
		[Yw("AttachStream")]
		public void M(System.IO.Stream stream, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			if (fjn == null) YF.A(1048579, "The document is not opened");
			int index = fjn.AddAttachedFile();
			fjn.get_AttachedFiles(index).Init(stream);
			E(fjn.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
			M(fjn.get_AttachedFiles(index));
			fjt = true;
		}
		/// <summary>
		/// Starts an edit session. Calls nest through the count in f, and a second Open while in
		/// edit mode is rejected.
		/// </summary>
		[Yw("Open")]
		public void B()
		{
			if (fju) YF.A(1048579, "The component is already in edit mode");
			try
			{
				edc = YF.X();
				f(true);
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
		}
		/// <summary>
		/// Ends one level of the edit session through A(save, false). editSecurityHandler is
		/// released even when closing fails, which allows a new Y in the next session.
		/// </summary>
		[Yw("Close")]
		public void Z(bool save)
		{
			try
			{
				edc = YF.X();
				try
				{
					try
					{
						A(save, false);
					}
					finally
					{
						if (editSecurityHandler != null)
						{
							object obj = editSecurityHandler;
							YF.Y(ref obj);
							editSecurityHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
						}
					}
				}
				finally
				{
					((FE)this).d();
				}
			}
			catch (YL)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				LE.M(ex, "Operation failed");
			}
		}
		[System.Runtime.CompilerServices.SpecialName()]
		public hGI v()
		{
			return M();
		}
		/// <summary>
		/// Returns the single static XC instance H, whose conversion methods RV, x and V use for
		/// values.
		/// </summary>
		public override Yx.Ah FJ()
		{
			return hGU.XC.H;
		}
		/// <summary>
		/// Creates and wires a document as A does, but rewinds fjo to 0 first so reopening after a
		/// save reads from the start. On failure only fjn and fkf are released, and the caller f
		/// handles base.Y and hGc.Jp.
		/// </summary>
		private void OpenDocument()
		{
			fjn = new SBPDF.TElPDFDocument();
			try
			{
				fjn.DecryptionMode = 2;
				fjn.OwnActivatedSecurityHandlers = true;
				fjn.Adobe8Compatibility = false;
				fjn.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(this.T);
				fjn.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
				fjn.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(this.Y);
				fjn.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(P);
				d(0, ecw + ".BeforeOpenDocument.PDFDocument", fjn);
				SBStreams.__Global.SetStreamPosition(fjo, 0L);
				fjn.Open(fjo);
				d(0, ecw + ".AfterOpenDocument.PDFDocument", fjn);
			}
			catch (System.Exception ex)
			{
				object obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument)obj;
				obj = fkf;
				YF.Y(ref obj);
				fkf = (SBCustomCertStorage.TElCustomCertStorage)obj;
				LE.M(ex, "Failed to load the file");
			}
		}
		/// <summary>
		/// Same close and async logic as n(bool, bool), but without base.Y and hGc.Jp, which A
		/// calls. It returns null at once when fjn is null.
		/// </summary>
		private SBDC.TElDCAsyncState CloseDocument(bool save, bool async)
		{
			SBDC.TElDCAsyncState state = null;
			if (fjn == null) return state;
			object obj;
			try
			{
				try
				{
					if (save) d();
					if (async && save)
					{
						SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						if (efy.mp() == 1) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
						else if (efy.mp() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						else YF.A(1048578, "Unsupported async sign method");
						SBDCSec.TElDCClientPSKRequestSignatureHandler requestHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
						try
						{
							requestHandler.KeyID = efy.o();
							requestHandler.KeySecret = efy.U();
							if (!string.IsNullOrEmpty(efy.J)) parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(efy.J), 0);
							parameters.AsyncSignMethod = signMethod;
							parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							parameters.SecurityParameters.SignatureHandler = requestHandler;
							parameters.SecurityParameters.UseAuthenticatedRequests = true;
							parameters.SecurityParameters.HashAlgorithm = efy.erh;
							parameters.PublicKeyAlgorithm = efy.eri;
							parameters.DocumentID = efy.my();
							state = fjn.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(efy.mm()));
						}
						finally
						{
							obj = parameters;
							YF.Y(ref obj);
							parameters = (SBDCSec.TElDCParameters)obj;
							obj = requestHandler;
							YF.Y(ref obj);
							requestHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
						}
					}
					else fjn.Close(save);
				}
				catch (System.Exception ex)
				{
					save = false;
					LE.M(ex, "Failed to sign the file");
				}
			}
			finally
			{
				obj = fjn;
				YF.Y(ref obj);
				fjn = (SBPDF.TElPDFDocument)obj;
				obj = fkf;
				YF.Y(ref obj);
				fkf = (SBCustomCertStorage.TElCustomCertStorage)obj;
			}
			return state;
		}
		/// <summary>
		/// Makes sure the catalog's OutputIntents array has an entry for subtype. Existing
		/// OutputIntent dictionaries are scanned, remembering the last DestOutputProfile seen and
		/// stopping at one whose S equals subtype. If none matches, a new intent is added that
		/// reuses that profile when it is a resolved reference, or else embeds the built-in profile
		/// bytes as a new compressed indirect stream with N set to 3.
		/// </summary>
		private void AddOutputIntent(string subtype, SBPDF.TElPDFDocument document)
		{
			SBPDFCore.TElPDFArray intents = SBPDFCore.__Global.GetArrayObjectFromDictionary(document.DocumentCatalog, "OutputIntents", false);
			if (intents == null)
			{
				intents = new SBPDFCore.TElPDFArray(document.PDFFile);
				// Render is set on objects created here, as on the new intent dictionary below.
				intents.Render = true;
				document.DocumentCatalog.SetItemByName("OutputIntents", (SBPDFCore.TElPDFObject)intents);
			}
			SBPDFCore.TElPDFObject profile = null;
			bool exists = false;
			int count = (int)intents.Count;
			SBPDFCore.TElPDFDictionary intent;
			for (int i = 0; i < count; i++)
			{
				if (intents[i] is SBPDFCore.TElPDFDictionary)
				{
					intent = intents[i] as SBPDFCore.TElPDFDictionary;
					if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "Type", "", false) == "OutputIntent")
					{
						profile = intent.GetItemByName("DestOutputProfile");
						if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "S", "", false) == subtype)
						{
							exists = true;
							break;
						}
					}
				}
			}
			if (!exists)
			{
				intent = new SBPDFCore.TElPDFDictionary(document.PDFFile);
				intent.Render = true;
				intents.Add(intent);
				int objNumber, genNumber;
				if (profile is SBPDFCore.TElPDFRef && (profile as SBPDFCore.TElPDFRef).Obj != null)
				{
					objNumber = (profile as SBPDFCore.TElPDFRef).ObjNumber;
					genNumber = (profile as SBPDFCore.TElPDFRef).GenNumber;
				}
				else
				{
					SBPDFCore.TElPDFStream profileStream = SBPDFCore.__Global.CreateStream(document.PDFFile);
					SBPDFCore.__Global.AddIntObjectToDictionary(profileStream.Dict, "N", 3);
					profileStream.Stream = SBEncoding.__Global.Base64DecodeArray("AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//");
					SBPDFCore.__Global.CompressStream(profileStream, false);
					objNumber = 0;
					genNumber = 0;
					document.CreateIndirectObject(profileStream, ref objNumber, ref genNumber);
				}
				SBPDFCore.__Global.AddReferenceToDictionary(intent, "DestOutputProfile", document.CreateReference(objNumber, genNumber));
				SBPDFCore.__Global.AddNameObjectToDictionary(intent, "Type", "OutputIntent");
				SBPDFCore.__Global.AddNameObjectToDictionary(intent, "S", subtype);
				SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputCondition", SBPDFCore.__Global.EncodeTextString("sRGB"), SBPDFCore.TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(intent, "RegistryName", SBPDFCore.__Global.EncodeTextString("http://www.color.org"), SBPDFCore.TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(intent, "Info", SBPDFCore.__Global.EncodeTextString("sRGB IEC61966-2.1"), SBPDFCore.TPDFStringEncoding.seBinary);
				SBPDFCore.__Global.AddStringObjectToDictionary(intent, "OutputConditionIdentifier", SBPDFCore.__Global.EncodeTextString("Custom"), SBPDFCore.TPDFStringEncoding.seBinary);
			}
		}
		/// <summary>
		/// Writes a fixed policy into the first signer. The hash algorithm is always SHA256 and the
		/// hash value is decoded from policyHash by YF.CR. A URI qualifier is always added. A user
		/// notice with organisation, text and the eha notice numbers is added only when b or egz is
		/// non-empty.
		/// </summary>
		private void ApplyPolicy(string policyId, string policyUri, string policyHash, SBCMS.TElSignedCMSMessage message, hGI settings)
		{
			message[0].SignaturePolicy.Included = true;
			message[0].SignaturePolicy.Signed = true;
			message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
			message[0].SignaturePolicy.PolicyHash.HashAlgorithm = hhS.AI("SHA256");
			message[0].SignaturePolicy.PolicyHash.HashValue = YF.CR(policyHash);
			int qualifier = message[0].SignaturePolicy.AddQualifier();
			message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
			message[0].SignaturePolicy[qualifier].URI = policyUri;
			if (!string.IsNullOrEmpty(settings.b) || !string.IsNullOrEmpty(settings.egz))
			{
				qualifier = message[0].SignaturePolicy.AddQualifier();
				message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
				message[0].SignaturePolicy[qualifier].ExplicitText = settings.egz;
				message[0].SignaturePolicy[qualifier].Organization = settings.b;
				int noticeCount = settings.eha != null ? settings.eha.Length : 0;
				for (int i = 0; i < noticeCount; i++)
				{
					int noticeIndex = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
					message[0].SignaturePolicy[qualifier][noticeIndex] = settings.eha[i];
				}
			}
		}
		/// <summary>
		/// Parses text as name=value lines separated by CRLF into attributes, treating each name as
		/// OID text and each value as decoded by YF.CR. Each entry grows Count by one and fills the
		/// new slot. An entry that throws is skipped; its slot may already have been added.
		/// </summary>
		private void AddCustomAttributes(cV parser, string text, SBPKCS7Utils.TElPKCS7Attributes attributes)
		{
			parser.S().Clear();
			parser.g(text, "", "=", "\r\n", true);
			int count = parser.S().get_Count();
			for (int i = 0; i < count; i++)
			{
				try
				{
					byte[] oid = SBStrUtils.__Global.StrToOID(parser.S().n(i).k());
					byte[] value = YF.CR(parser.S().n(i).e());
					int index = attributes.Count;
					attributes.Count = index + 1;
					attributes.SetAttribute(index, oid);
					attributes.get_Values(index).Add(value);
				}
				catch (System.Exception)
				{
				}
			}
		}
		/// <summary>
		/// Measures text for the FontName, Text and FontSize arguments. FontName is required, and
		/// empty text returns "0". RTL reversal and Arabic reshaping follow the widget settings
		/// before measuring. Standard fonts are measured directly, other fonts through a glyph
		/// subset. With FontSize given, the width at that size is returned; without it, the
		/// unscaled width as an integer.
		/// </summary>
		private string GetTextWidth(LY arguments)
		{
			string fontName = YF.S(arguments.A("FontName"));
			string text = arguments.A("Text");
			double fontSize = 0d;
			string fontSizeText = YF.S(arguments.A("FontSize"));
			if (!YF.f(fontSizeText))
			{
				try
				{
					fontSize = YF.Ci(fontSizeText);
				}
				catch (System.Exception ex)
				{
					LE.A(ex, 1048577, "Invalid value");
				}
			}
			if (YF.f(fontName)) YF.A(1048577, "Invalid value");
			string result;
			if (YF.f(text))
			{
				result = "0";
				return result;
			}
			if (((hGI)egd).C.WidgetProps.AutoReverseRTLText && SBStrUtils.__Global.IsRTLText(text)) text = SBStrUtils.__Global.ReverseRTLText(text);
			if (((hGI)egd).C.WidgetProps.AutoReshapeArabicSymbols) text = SBStrUtils.__Global.ReshapeArabicSymbols(text);
			SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
			if ((int)standardFont != 0)
			{
				if (!YF.f(fontSizeText)) result = FJ().Fp(SBPDF.__Global.GetPDFTextWidth(text, fontSize, standardFont));
				else result = FJ().Fp((long)SBPDF.__Global.GetPDFTextWidth(text, standardFont));
			}
			else
			{
				SBOpenTypeFont.TElOTFFileInfo fontInfo = r(fontName);
				SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
				try
				{
					subset.AppendText(text);
					subset.PrepareGlyphs();
					if (!YF.f(fontSizeText)) result = FJ().Fp(subset.GetTextWidth(text, fontSize));
					else result = FJ().Fp((long)subset.GetTextWidth(text));
				}
				finally
				{
					object obj = subset;
					YF.Y(ref obj);
					subset = (SBOpenTypeFont.TElOTFSubset)obj;
				}
			}
			return result;
		}
		/// <summary>
		/// Empty text and standard Type 1 fonts always report true. Other fonts are loaded through
		/// r and checked with a glyph subset built from the text.
		/// </summary>
		private bool AreAllGlyphsAvailable(LY arguments)
		{
			string fontName = YF.S(arguments.A("FontName"));
			string text = arguments.A("Text");
			if (YF.f(fontName)) YF.A(1048577, "Invalid value");
			bool result;
			if (YF.f(text))
			{
				result = true;
				return result;
			}
			SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
			if ((int)standardFont != 0) result = true;
			else
			{
				SBOpenTypeFont.TElOTFFileInfo fontInfo = r(fontName);
				SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
				try
				{
					subset.AppendText(text);
					subset.PrepareGlyphs();
					result = subset.IsAllGlyphsAvailable();
				}
				finally
				{
					object obj = subset;
					YF.Y(ref obj);
					subset = (SBOpenTypeFont.TElOTFSubset)obj;
				}
			}
			return result;
		}
		/// <summary>
		/// Lists the system font names, each followed by CRLF, filling systemFonts from hGc.JK on
		/// first use.
		/// </summary>
		private string GetSystemFontNames()
		{
			if (systemFonts == null)
			{
				systemFonts = new SBStringList.TElStringList();
				hGc.JK(systemFonts);
			}
			string result = "";
			int count = systemFonts.Count;
			for (int i = 0; i < count; i++)
			{
				result = result + systemFonts.Name(i) + "\r\n";
			}
			return result;
		}
		/// <summary>
		/// Builds a TElPDFImage from the arguments and adds it to the widget at the given position
		/// and size. ImageType must be jpeg2000, jpeg or custom. The optional bits per component,
		/// color space and interpolate arguments are applied only when present, and interpolate is
		/// true for "true" or "1". Parse errors become "Invalid value". If adding fails, the image
		/// is released and LE.A is called.
		/// </summary>
		private int AddImage(LY arguments)
		{
			SBPDF.TElPDFImage image = new SBPDF.TElPDFImage();
			int index;
			try
			{
				double x = 0d;
				double y = 0d;
				double width = 0d;
				double height = 0d;
				try
				{
					image.Data = FL.A(arguments.A("ImageData"));
					image.Width = YF.CS(YF.S(arguments.A("ImageWidth")));
					image.Height = YF.CS(YF.S(arguments.A("ImageHeight")));
					string value = YF.S(arguments.A("ImageType"));
					if (YF.g(value, "jpeg2000")) image.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
					else if (YF.g(value, "jpeg")) image.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
					else if (YF.g(value, "custom")) image.ImageType = SBPDF.TSBPDFImageType.pitCustom;
					else YF.A(1048577, "Invalid value");
					value = YF.S(arguments.A("ImageBitsPerComponent"));
					if (!YF.f(value)) image.BitsPerComponent = YF.CS(value);
					value = YF.S(arguments.A("ImageColorSpace"));
					if (!YF.f(value)) image.ColorSpaceType = hGc.Jg(value);
					value = YF.S(arguments.A("ImageInterpolate"));
					if (!YF.f(value)) image.Interpolate = YF.g(value, "true") || value == "1";
					x = YF.Ci(YF.S(arguments.A("X")));
					y = YF.Ci(YF.S(arguments.A("Y")));
					width = YF.Ci(YF.S(arguments.A("Width")));
					height = YF.Ci(YF.S(arguments.A("Height")));
				}
				catch (System.Exception ex)
				{
					LE.A(ex, 1048577, "Invalid value");
				}
				index = widget.fiz.WidgetProps.CustomText.Count;
				widget.fiz.WidgetProps.AddImage(image, x, y, width, height);
			}
			catch (System.Exception ex)
			{
				object obj = image;
				YF.Y(ref obj);
				image = (SBPDF.TElPDFImage)obj;
				LE.A(ex, 1048577, "Invalid value");
				index = 0;
			}
			return index;
		}
		/// <summary>
		/// Factory for hGU registered with hGK.Xf. Fz reports the type and s builds a new instance
		/// for an owner and context. The static constructor creates the single shared instance H.
		/// </summary>
		public class XC : hGK.Xf
		{
			internal static readonly hGU.XC H;
			public XC()
			{
			}
			public override System.Type Fz()
			{
				return typeof(hGU);
			}
			static XC()
			{
				H = new hGU.XC();
			}
			public override object s(object owner, object context)
			{
				return new hGU(owner, context);
			}
		}
	}
}
