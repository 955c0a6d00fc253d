/*
 * Signs PDF documents, timestamps and updates existing signatures, and attaches files. Settings
 * live in protected fields that InitializeDefaults resets and that iU and b read and write by
 * name. A one-shot sign goes through SignDocument: OpenSigningDocument opens a new document, a new
 * PAdES security handler is configured from these fields and from the TML properties cast from
 * eng, and FinalizeSigning either saves or starts a DC async operation. Edit mode keeps the
 * document in fqi across calls. fqq counts nested BeginEdit/EndEdit pairs, so attachments, one
 * signature and updates can share a session that the outermost EndEdit closes. Widget drawing,
 * fonts, signature policies, timestamps and remote signing reach this code through handlers it
 * attaches to the document, the timestamp client and each security handler.
 */
using System;
using System.IO;

namespace sbx240M
{
	/// <summary>
	/// Applies digital signatures to PDF documents, updates and timestamps existing signatures and attaches files.
	/// </summary>
	[Jv("PDFSigner", 2050, "")]
	public class TMD : TMq
	{
		protected xs timestampClient;
		/// <summary>
		/// Handler created by SignInEditMode. While it is non-null, a second signature in the same
		/// edit session is refused. Close and xg pass it through Jx.xg.
		/// </summary>
		protected SBPAdES.TElPDFAdvancedPublicKeySecurityHandler editHandler;
		/// <summary>
		/// Widget settings. InitializeDefaults assigns its A from props.v, and PrepareWidget copies
		/// its anchor, background placement and font choice into every signature it prepares.
		/// </summary>
		protected TMc widget;
		/// <summary>
		/// When true, FillRevocationInfo puts the known certificates, CRLs and OCSP responses into
		/// each handler. The AutoCollectRevocationInfo choices then follow
		/// autoCollectRevocationInfo instead of forcing collection on.
		/// </summary>
		protected bool includeKnownRevocationInfo;
		/// <summary>
		/// Defaults to true. ApplySignatureLevel calls Jx.w for level codes 4, 5 and 8 when it is
		/// false, because those codes require deep validation.
		/// </summary>
		protected bool deepValidation;
		protected bool autoCollectRevocationInfo;
		/// <summary>
		/// For level codes 4 and 5, this decides whether revocation info is collected at all (see
		/// the rule in SignDocument).
		/// </summary>
		protected bool includeRevocationInfoToAdbeAttribute;
		/// <summary>
		/// Exposed as an integer from 0 to 3 through S and I. predefinedSignatureSize goes to every
		/// handler alongside it.
		/// </summary>
		protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;
		protected int predefinedSignatureSize;
		/// <summary>
		/// Copied to signature.ExtraSpace on every new signature and document timestamp.
		/// </summary>
		protected int extraSpace;
		protected bool ignoreTimestampFailure;
		/// <summary>
		/// -1 appends a new signature. A value of 0 or more is passed to AddSignature(index) to
		/// fill that empty field. The sign paths overwrite it when emptyFullFieldName matches a
		/// field, and the new value stays for later calls.
		/// </summary>
		protected int signatureIndex;
		/// <summary>
		/// When non-empty, the sign paths look for an empty signature field whose FullFieldName is
		/// exactly equal (ordinal, case-sensitive) and store that field's position in
		/// signatureIndex.
		/// </summary>
		protected string emptyFullFieldName;
		/// <summary>
		/// Comma-separated list read by HandleBeforeSign. Six known names set commitment flags, and
		/// every other item is converted with StrToOID into a custom identifier.
		/// </summary>
		protected string commitments;
		/// <summary>
		/// assemblyOptions, signatureOptions and padesOptions are stored as integers. iU and b
		/// convert them to and from text with the paired TMn functions.
		/// </summary>
		protected int assemblyOptions;
		protected int signatureOptions;
		protected int padesOptions;
		protected SBPAdES.TSBPAdESExtensionIdentifierMode extensionIdentifierMode;
		protected bool useLegacyVisualStyle;
		protected bool autoRotateSignature;
		/// <summary>
		/// -1 means unset. b keeps transparentColorX and transparentColorY paired: both are -1, or
		/// both are 0 or more.
		/// </summary>
		protected int transparentColor;
		protected int transparentColorX;
		protected int transparentColorY;
		protected int transparentColorDelta;
		/// <summary>
		/// The only value acted on here is 2, which turns on UseHexEncoding for every signature.
		/// </summary>
		protected int textObjEncoding;
		/// <summary>
		/// Cache of loaded font files. The key is the resolved path and the font object is stored
		/// as the list object. It is created on the first LoadFont and emptied by FreeLoadedFonts.
		/// </summary>
		protected SBStringList.TElStringList loadedFonts;
		/// <summary>
		/// Directories LoadFont searches. They are filled from TMn.GG the first time they are
		/// needed, unless the FontPaths setting supplied them.
		/// </summary>
		protected SBStringList.TElStringList fontPaths;
		/// <summary>
		/// List of system font names, filled from TMn.GF on first use. LoadFont looks up a path by
		/// name with Value, and GetSystemFontNames lists its names.
		/// </summary>
		protected SBStringList.TElStringList systemFonts;
		protected bool collectRevInfoForTimestamps;
		/// <summary>
		/// Carries the library's widget flag through the SignatureWidgetPrepare event.
		/// HandlePrepareSignatureWidget stores the flag here before firing and reads it back
		/// afterwards, so an event handler can change it through the LastSignatureWidget setting.
		/// </summary>
		protected bool lastSignatureWidget;
		/// <summary>
		/// "TimestampOnly", compared case-insensitively, makes Update add a signature timestamp.
		/// Any other value runs a full Update followed by an optional document timestamp.
		/// </summary>
		protected string updateKind;
		/// <summary>
		/// Bit field read by ApplyDocumentOptions: bit 1 adds a GTS_PDFA1 output intent and bit 2 a
		/// GTS_PDFX one.
		/// </summary>
		protected int outputIntents;

		/// <summary>
		/// Keeps the owner in ejy only when it is a TMh, because the event-firing methods cast ejy
		/// to TMh. ejz becomes the prefix of every hook name passed to B. The object fields are
		/// nulled before InitializeDefaults, so on first run its non-null branches are skipped.
		/// </summary>
		public TMD(object owner, object context) : base(owner, context)
		{
			if (owner is TMh) ejy = (TMh) owner;
			ejz = "PDFSigner";
			this.widget = null;
			timestampClient = null;
			loadedFonts = null;
			fontPaths = null;
			systemFonts = null;
			editHandler = null;
			InitializeDefaults();
		}

		/// <summary>
		/// Resets the settings to their default values.
		/// </summary>
		private void InitializeDefaults()
		{
			object temp;
			// On a reset through xp, the existing widget goes through Jx.xg before a new one
			// replaces it. On first construction the field is null and this block is skipped.
			if (this.widget != null)
			{
				temp = this.widget;
				Jx.xg(ref temp);
				this.widget = (TMc) temp;
			}
			this.widget = new TMc();
			// The new widget's A is assigned from props.v. iU and b reach CustomText through
			// props.v, while AddWidgetText, AddWidgetTextEx and AddImage reach it through
			// widget.A.
			this.widget.A = ((TML) eng).v;
			// Registers HandleWidgetChanged, whose body is empty.
			this.widget.om(new ia(HandleWidgetChanged));

			if (timestampClient != null)
			{
				temp = timestampClient;
				Jx.xg(ref temp);
				timestampClient = (xs) temp;
			}
			timestampClient = new xs();
			timestampClient.xe(new xD(HandleTimestampClientPrepare));
			timestampClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(w);
			// Timestamp-needed and error events go to w and Y; HandleTimestampClientPrepare is
			// hooked through xe just above.
			timestampClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(Y);

			if (this.systemFonts != null)
			{
				temp = this.systemFonts;
				Jx.xg(ref temp);
				this.systemFonts = (SBStringList.TElStringList) temp;
			}
			if (fontPaths != null)
			{
				temp = fontPaths;
				Jx.xg(ref temp);
				fontPaths = (SBStringList.TElStringList) temp;
			}
			if (editHandler != null)
			{
				temp = editHandler;
				Jx.xg(ref temp);
				editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
			}
			// The font cache is handed to FreeLoadedFonts. systemFonts and fontPaths are rebuilt
			// lazily wherever later code finds them null.
			FreeLoadedFonts();
			includeKnownRevocationInfo = false;
			deepValidation = true;
			autoCollectRevocationInfo = true;
			includeRevocationInfoToAdbeAttribute = false;
			sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			predefinedSignatureSize = 0;
			extraSpace = 0;
			ignoreTimestampFailure = false;
			// -1 so the next signature is appended instead of filling an empty field.
			signatureIndex = -1;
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
			// "default" is not "TimestampOnly", so Update performs a full update unless the
			// setting is changed.
			updateKind = "default";
			outputIntents = 0;
		}

		/// <summary>
		/// Fills the revocation info with the known certificates, CRLs and OCSP responses.
		/// </summary>
		protected void FillRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo info)
		{
			byte[] response = null;
			// Cleared first so repeated calls on the same handler do not duplicate entries.
			info.Clear();
			// Copies the known certificates from ekl into the info's certificate list.
			TTg.g(ekl, info.Certificates, false, true);
			for (int i = 0; i < ekn.get_Count(); i++)
			{
				// Each CRL gets its own slot from AddCRL, and that slot is filled by Assign from
				// the stored CRL in ekn.
				int index = info.AddCRL();
				info[index].Assign(ekn.d(i).A);
			}
			for (int i = 0; i < ekp.get_Count(); i++)
			{
				int index = info.AddOCSPResponse();
				int size = 0;
				// The OCSP response is sized in two passes. The buffer is set to length 0 and
				// SaveBasic is called, the buffer is resized to the size it reported, SaveBasic
				// runs again, and the final SetLength trims to the size written. For example, a
				// response needing 1800 bytes reports 1800 first and is written into a buffer of
				// that length on the second call.
				SBUtils.__Global.SetLength(ref response, size);
				ekp.C(i).A.SaveBasic(ref response, 0, ref size);
				SBUtils.__Global.SetLength(ref response, size);
				ekp.C(i).A.SaveBasic(ref response, 0, ref size);
				SBUtils.__Global.SetLength(ref response, size);
				// Stored at the index just returned by AddOCSPResponse, so responses keep the
				// order of ekp.
				info.set_OCSPResponses(index, response);
			}
		}

		/// <summary>
		/// Opens the input document for signing.
		/// </summary>
		protected void OpenSigningDocument()
		{
			// Clears fqo, the flag that attach, sign and update calls set to request a save.
			fqo = false;
			eng.qf();
			// fqj is the input stream built by TMn.G from eka, ekb, ekc, ekg and N.
			// SaveAndReopenDocument and OpenDocumentFromStream later reread the same stream.
			fqj = TMn.G(eka, ekb, ekc, ekg, N);
			fqk = true;
			fqi = new SBPDF.TElPDFDocument();
			try
			{
				// The same document setup is repeated in SaveAndReopenDocument and
				// OpenDocumentFromStream, so a change here must be made in all three places.
				fqi.DecryptionMode = 2;
				fqi.OwnActivatedSecurityHandlers = true;
				fqi.Adobe8Compatibility = false;
				fqi.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((TMq) this).k);
				fqi.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(w);
				fqi.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(w);
				// Wires HandlePrepareSignatureWidget, which gives the application a chance to
				// change each widget before it is drawn.
				fqi.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);
				// B receives the document under the BeforeOpenDocument name before Open and under
				// the AfterOpenDocument name after it, so it sees the document both unopened and
				// opened.
				B(0, ejz + ".BeforeOpenDocument.PDFDocument", fqi);
				fqi.Open(fqj);
				B(0, ejz + ".AfterOpenDocument.PDFDocument", fqi);
			}
			catch (Exception exception)
			{
				// On failure, the document and frc go through Jx.xg, G(false) and TMn.Gi(N) run as
				// in FinalizeSigning's cleanup, and the exception is passed to ie.q with the
				// load-failure message.
				object temp = fqi;
				Jx.xg(ref temp);
				fqi = (SBPDF.TElPDFDocument) temp;
				G(false);
				temp = frc;
				Jx.xg(ref temp);
				frc = (SBCustomCertStorage.TElCustomCertStorage) temp;
				TMn.Gi(N);
				ie.q(exception, "Failed to load the file");
			}
		}

		/// <summary>
		/// Saves or starts the asynchronous operation, then releases the document.
		/// </summary>
		protected SBDC.TElDCAsyncState FinalizeSigning(bool save, bool asyncMode)
		{
			SBDC.TElDCAsyncState state = null;
			SBDC.TSBDCAsyncSignMethod signMethod;
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler;
			SBDCSec.TElDCParameters parameters;
			object temp;
			try
			{
				try
				{
					// B() runs only when saving, and before either Close or
					// InitiateAsyncOperation.
					if (save) B();
					// The async branch needs both flags. asyncMode with save false falls through
					// to Close(false).
					if (asyncMode && save)
					{
						// ena.q() selects the method: 1 gives PKCS#7, 0 gives PKCS#1, and any
						// other value calls Jx.w with the unsupported-method message.
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						if (ena.q() == 1) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7; else
						if (ena.q() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1; else Jx.w(0x100002, "Unsupported async sign method");
						// Requests are authenticated with the key ID and secret from ena. The
						// extra "neocps" parameter is added only when ena.W is non-empty.
						signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						parameters = new SBDCSec.TElDCParameters();
						try
						{
							signatureHandler.KeyID = ena.w();
							signatureHandler.KeySecret = ena.y();
							if (!string.IsNullOrEmpty(ena.W)) parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(ena.W), 0);
							parameters.AsyncSignMethod = signMethod;
							parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							parameters.SecurityParameters.SignatureHandler = signatureHandler;
							parameters.SecurityParameters.UseAuthenticatedRequests = true;
							parameters.SecurityParameters.HashAlgorithm = ena.x;
							parameters.PublicKeyAlgorithm = ena.N;
							parameters.DocumentID = ena.NJ();
							// The returned state reaches SignDocument, which serializes it through
							// SaveAsyncState as the SignAsyncBegin result.
							state = fqi.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(ena.Nx()));
						}
						finally
						{
							temp = parameters;
							Jx.xg(ref temp);
							parameters = (SBDCSec.TElDCParameters) temp;
							temp = signatureHandler;
							Jx.xg(ref temp);
							signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) temp;
						}
					}
					else
					{
						// Close(save) writes the output only when save is true.
						fqi.Close(save);
					}
				}
				catch (Exception exception)
				{
					// save is cleared so that the finally block passes false to G after a failure.
					save = false;
					ie.q(exception, "Failed to sign the file");
				}
			}
			finally
			{
				// Cleanup runs after success, failure and async initiation alike. The document and
				// frc go through Jx.xg, G receives the final save flag, and TMn.Gi(N) runs last.
				temp = fqi;
				Jx.xg(ref temp);
				fqi = (SBPDF.TElPDFDocument) temp;
				G(save);
				temp = frc;
				Jx.xg(ref temp);
				frc = (SBCustomCertStorage.TElCustomCertStorage) temp;
				TMn.Gi(N);
			}
			return state;
		}

		/// <summary>
		/// Enters the edit mode, opening the document on the first call.
		/// </summary>
		protected void BeginEdit(bool editMode)
		{
			// fqq counts nested BeginEdit calls. Only the outermost call opens the document and
			// records the edit-mode flag in fqp.
			if (fqq == 0)
			{
				eng.qf();
				// fqp is stored before the open so that EndEdit and the public methods can tell an
				// edit session from a one-shot one.
				fqp = editMode;
				fqo = false;
				if (editMode)
				{
					fqj = TMn.G(eka, ekb, ekc, ekg, N);
					fqk = true;
					try
					{
						OpenDocumentFromStream();
					}
					catch (Exception)
					{
						// If opening fails, G(false) and TMn.Gi(N) run before the rethrow. The
						// throw also skips the increment at the end, so fqq stays 0.
						G(false);
						TMn.Gi(N);
						throw;
					}
				}
				else
					Jx.d();
				try
				{
					// H, d, f and V run in this order after every open, and again after
					// SaveAndReopenDocument. l runs only when emv is set and end holds entries.
					H();
					d();
					f();
					((TMq) this).V();
					if (emv && end.get_Count() > 0)
						l();
				}
				catch (Ju)
				{
					// Ju exceptions pass through unchanged. Any other exception goes to ie.q with
					// the load-failure message, a pattern repeated in every public entry point.
					throw;
				}
				catch (Exception exception)
				{
					ie.q(exception, "Failed to load the file");
				}
			}
			else
			{
				// A nested call that asks for edit mode calls Jx.w when the outer session was not
				// opened in edit mode.
				if (!fqp && editMode) Jx.w(0x100003, "The component is not in edit mode");
				// In a nested call the document is reopened from fqj when fqi is null, for example
				// after an inner EndEdit closed it early. The loaders then run again, and fqp is
				// left as it was.
				if (fqi == null)
				{
					OpenDocumentFromStream();
					try
					{
						H();
						d();
						f();
						((TMq) this).V();
					}
					catch (Ju)
					{
						throw;
					}
					catch (Exception exception)
					{
						ie.q(exception, "Failed to load the file");
					}
				}
			}
			// Incremented last, so the open paths above that rethrow leave the count unchanged.
			fqq++;
		}

		/// <summary>
		/// Leaves the edit mode, closing the document on the last call.
		/// </summary>
		protected SBDC.TElDCAsyncState EndEdit(bool save, bool asyncMode)
		{
			// Decremented first. Zero means the outermost call is closing, and a positive count
			// means an inner call. Example: Open makes it 1, and Update's BeginEdit makes it 2.
			// Update's EndEdit returns it to 1 and saves early because Update set fqo, and Close
			// then brings it to 0 and ends the session.
			fqq--;
			SBDC.TElDCAsyncState state = null;
			if (fqq == 0)
			{
				if (fqp)
				{
					// closed stays false when CloseDocument throws, so G receives false while
					// TMn.Gi(N) still runs.
					bool closed = false;
					try
					{
						state = CloseDocument(save, asyncMode);
						closed = true;
					}
					finally
					{
						G(save && closed);
						TMn.Gi(N);
					}
					// Reached only after a normal return. An exception from CloseDocument
					// propagates after the finally with fqp still set.
					fqp = false;
				}
				else
					Jx.d();
			}
			else if (fqq > 0)
			{
				// An inner EndEdit saves early when fqo shows pending changes or when an async
				// operation is requested.
				if (fqo || asyncMode) state = CloseDocument(save, asyncMode);
			}
			// Clamps an unbalanced call back to zero. Example: Close without Open takes fqq from 0
			// to -1, skips both branches, and resets it to 0.
			if (fqq < 0)
				fqq = 0;
			return state;
		}

		/// <summary>
		/// Saves the document and opens the saved result again.
		/// </summary>
		protected void SaveAndReopenDocument()
		{
			try
			{
				// B() and Close(true) write the current state, including any signature just added.
				// A new document is then opened from fqj rewound to position 0, and the LTV steps
				// read the reopened copy.
				B();
				fqi.Close(true);
				object temp = fqi;
				Jx.xg(ref temp);
				fqi = (SBPDF.TElPDFDocument) temp;
				// The new document gets the same decryption, temporary-stream and widget hooks as
				// in OpenSigningDocument.
				fqi = new SBPDF.TElPDFDocument();
				fqi.DecryptionMode = 2;
				fqi.OwnActivatedSecurityHandlers = true;
				fqi.Adobe8Compatibility = false;
				fqi.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((TMq) this).k);
				fqi.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(w);
				fqi.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(w);
				fqi.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);
				B(0, ejz + ".BeforeOpenDocument.PDFDocument", fqi);
				fqj.Position = 0;
				fqi.Open(fqj);
				B(0, ejz + ".AfterOpenDocument.PDFDocument", fqi);
			}
			catch (Exception exception)
			{
				// Failures are passed to ie.q with the sign-failure message.
				ie.q(exception, "Failed to sign the file");
			}
			// The same loader sequence as in BeginEdit runs against the reopened document.
			H();
			d();
			f();
			((TMq) this).V();
		}

		/// <summary>
		/// Adds validation data to the last signature of the document.
		/// </summary>
		protected void UpdateLastSignature()
		{
			// Uses the last signature. After SaveAndReopenDocument that is the signature or
			// document timestamp just written.
			if (fqi.SignatureCount == 0) Jx.w(0x100001, "Index out of bounds");
			SBPDF.TElPDFSignature signature = fqi.get_Signatures(fqi.SignatureCount - 1);
			// Only signatures whose handler is the PAdES advanced handler can be updated. Any
			// other kind calls Jx.w with the cannot-update message.
			if (!(signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) Jx.w(0x1900009, "Cannot update this type of signature");
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler);
			SetupSecurityHandler(handler, false);
			// Without known revocation info, collection is forced on. With it, the
			// autoCollectRevocationInfo setting decides.
			if (!includeKnownRevocationInfo) handler.AutoCollectRevocationInfo = true; else handler.AutoCollectRevocationInfo = this.autoCollectRevocationInfo;
			// Complete chain validation is forced here whatever eli holds, unlike the signing
			// paths.
			handler.ForceCompleteChainValidation = true;
			handler.IgnoreChainValidationErrors = elj;
			handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
			handler.DeepValidation = deepValidation;
			if (includeKnownRevocationInfo) FillRevocationInfo(handler.CustomRevocationInfo);
			try
			{
				B(0, ejz + ".BeforeUpdate.PdfSignature", signature);
				B(0, ejz + ".BeforeUpdate.SecurityHandler", handler);
				signature.Update();
			}
			catch (Exception exception)
			{
				// Any exception from the hooks or from Update is passed to ie.Gx.
				ie.Gx(exception);
			}
		}

		/// <summary>
		/// Adds a document timestamp signature to the document.
		/// </summary>
		protected void PrepareDocumentTimestamp(string tspUrl, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool invisible)
		{
			// An empty URL calls Jx.w with the no-server message before a signature slot is added.
			if (Jx.xY(tspUrl)) Jx.w(0x190000B, "No timestamp server specified");
			this.ic("BeforeDocumentTimestamp", "");
			TML props = (TML) eng;
			// A new slot is always appended. Document timestamps never fill an empty field and
			// ignore signatureIndex.
			int index = fqi.AddSignature();
			SBPDF.TElPDFSignature signature = fqi.get_Signatures(index);
			// The type is set before SetupSecurityHandler and before the handler is attached to
			// the signature.
			handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
			SetupSecurityHandler(handler, false);
			signature.Handler = handler;
			if (SBStrUtils.__Global.StringStartsWith(tspUrl, "http://", true) || SBStrUtils.__Global.StringStartsWith(tspUrl, "https://", true) || SBStrUtils.__Global.StringStartsWith(tspUrl, "virtual://", true))
			{
				timestampClient.I(tspUrl, emp, "", 28932);
				handler.TSPClient = timestampClient;
			}
			else Jx.w(0x100008, "Unsupported timestamp type");
			// A visible timestamp takes its hash algorithm from eng.qC and gets a widget through
			// PrepareWidget. An invisible one uses the algorithm named by emp and is marked
			// Invisible.
			if (!invisible)
			{
				handler.HashAlgorithm = TTy.BQ(eng.qC());
				PrepareWidget(signature);
			}
			else
			{
				handler.HashAlgorithm = TTy.BQ(emp);
				signature.Invisible = true;
			}
			ApplyDocumentOptions(fqi);
			handler.PAdESOptions = this.padesOptions;
			handler.ExtensionIdentifierMode = this.extensionIdentifierMode;
			signature.Options = this.signatureOptions;
			signature.UseHexEncoding = textObjEncoding == 2;
			// A non-empty TL overrides the filter name, and "Adobe.PPKLite" is used otherwise, as
			// in every other path that builds a handler.
			if (!string.IsNullOrEmpty(props.TL())) handler.CustomName = props.TL(); else handler.CustomName = "Adobe.PPKLite";
			handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
			handler.IgnoreChainValidationErrors = elj;
			handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
			if (includeKnownRevocationInfo) FillRevocationInfo(handler.CustomRevocationInfo);
			handler.OfflineMode = elh;
			handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
			handler.DeepValidation = deepValidation;
			handler.ForceCompleteChainValidation = eli;
			handler.SignatureSizeEstimationStrategy = this.sizeEstimationStrategy;
			handler.PredefinedSignatureSize = predefinedSignatureSize;
			signature.ExtraSpace = this.extraSpace;
			handler.IgnoreTimestampFailure = this.ignoreTimestampFailure;
			// Signing time is the current UTC time.
			signature.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
		}

		/// <summary>
		/// Opens the document, signs it and saves the result.
		/// </summary>
		protected string SignDocument(bool external, bool asyncMode)
		{
			TML props;
			SBPDF.TElPDFSignature signature;
			bool save;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
			bool noCertificate;
			int index;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler;
			object temp;
			SBDC.TElDCAsyncState state;
			string result = default(string);
			try
			{
				// ekf is set from Jx.H at the start of each operation, as in SignAsyncEnd, Update,
				// Open and Close.
				ekf = Jx.H();
				props = (TML) eng;
				eng.qf();
				signature = null;
				save = false;
				// Always opens a new document. Only SignInEditMode works on a document opened
				// earlier.
				OpenSigningDocument();
				try
				{
					handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
					try
					{
						try
						{
							H();
							d();
							f();
							((TMq) this).V();
							if (emv && end.get_Count() > 0) l();

							// noCertificate becomes true only for a local sign (neither external
							// nor async) with no certificate in emw, when Tf is not 3 and Ts is
							// false. The document is then closed without a new signature, and
							// saved only if fqo was already set.
							noCertificate = false;
							if (!external && !asyncMode && props.Tf() != 3 && !props.Ts())
							{
								if (emw == null) noCertificate = true;
								// A certificate without a private key cannot sign locally, so Jx.w
								// is called with that message.
								if (emw != null && !emw.dE().PrivateKeyExists) Jx.w(0x100005, "The certificate does not have an associated private key");
							}
							// External and async signing are refused for Tf value 3. Async signing
							// is also refused for level codes 4 and 5, which need the
							// save-and-update steps below.
							if ((external || asyncMode) && props.Tf() == 3) Jx.w(0x190000A, "The signature type is not supported with DC");
							if (asyncMode && props.Tf() == 2 && (props.Tq() == 4 || props.Tq() == 5)) Jx.w(0x190000A, "The signature type is not supported with DC");
							if (!noCertificate)
							{
								SetupSecurityHandler(handler, external);
								if (!Jx.xY(this.emptyFullFieldName))
								{
									// The comparison is exact and case-sensitive. With no match,
									// signatureIndex keeps its previous value.
									for (int i = 0; i < fqi.EmptySignatureFieldCount; i++)
									{
										if (fqi.get_EmptySignatureFields(i).FullFieldName == this.emptyFullFieldName)
										{
											this.signatureIndex = i;
											break;
										}
									}
								}
								// Example: with empty fields named A and B and emptyFullFieldName
								// "B", signatureIndex becomes 1 and AddSignature(1) fills field B.
								// With no name set and the index at -1, a new signature is
								// appended.
								if (signatureIndex < 0) index = fqi.AddSignature(); else index = fqi.AddSignature(signatureIndex);
								signature = fqi.get_Signatures(index);
								signature.Handler = handler;
								// The widget is prepared before the document and handler options,
								// because PrepareWidget may raise the document version for a
								// TrueType font.
								PrepareWidget(signature);
								ApplyDocumentOptions(fqi);
								handler.PAdESOptions = this.padesOptions;
								handler.ExtensionIdentifierMode = extensionIdentifierMode;
								signature.Options = signatureOptions;
								signature.UseHexEncoding = textObjEncoding == 2;
								if (!string.IsNullOrEmpty(props.TL())) handler.CustomName = props.TL(); else handler.CustomName = "Adobe.PPKLite";
								handler.OfflineMode = elh;
								handler.HashAlgorithm = TTy.BQ(eng.qC());
								handler.UsePSS = props.b;
								// y(true) runs before emz is read. CertStorage then takes emz, and
								// when PSS is on, the first certificate in it is passed to TTy.I
								// with enb and the hash algorithm name.
								y(true);
								handler.CertStorage = emz;
								if (props.b && emz.Count > 0) TTy.I(emz[0], enb, props.qC());
								// May attach HandleBeforeSign, and calls Jx.w when the level's
								// policy or timestamp requirements are not met.
								ApplySignatureLevel(props, ref handler);
								// The timestamp client is attached only for a non-empty emo with a
								// supported scheme. An empty emo sets TSPClient to null.
								if (!Jx.xY(emo))
									if (SBStrUtils.__Global.StringStartsWith(emo, "http://", true) || SBStrUtils.__Global.StringStartsWith(emo, "https://", true) || SBStrUtils.__Global.StringStartsWith(emo, "virtual://", true))
									{
										timestampClient.I(emo, emp, this.Gb().qC(), 0);
										handler.TSPClient = timestampClient;
									}
									else
									{
										Jx.w(0x100008, "Unsupported timestamp type");
									}
								else handler.TSPClient = null;
								if (includeKnownRevocationInfo) FillRevocationInfo(handler.CustomRevocationInfo);
								handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
								// For Tf 2 the revocation rule is checked in this order. Codes 6,
								// 7, 2 and 3 turn collection off. Code 8 without known info turns
								// it on. For codes 4 and 5, collection is on when info goes to the
								// Adobe attribute and none is known, follows
								// autoCollectRevocationInfo when some is known, and is off
								// otherwise. Example: code 4 with
								// includeRevocationInfoToAdbeAttribute false gives off. All other
								// cases use autoCollectRevocationInfo.
								if (props.Tf() == 2 && (props.Tq() == 6 || props.Tq() == 7 || props.Tq() == 2 || props.Tq() == 3)) handler.AutoCollectRevocationInfo = false;
								else
								if (props.Tf() == 2 && !includeKnownRevocationInfo && props.Tq() == 8) handler.AutoCollectRevocationInfo = true;
								else
								if (props.Tf() == 2 && (props.Tq() == 4 || props.Tq() == 5))
									if (includeRevocationInfoToAdbeAttribute) if (!includeKnownRevocationInfo) handler.AutoCollectRevocationInfo = true;
										else
											handler.AutoCollectRevocationInfo = this.autoCollectRevocationInfo;
									else
										handler.AutoCollectRevocationInfo = false;
								else
									handler.AutoCollectRevocationInfo = this.autoCollectRevocationInfo;
								handler.IgnoreChainValidationErrors = elj;
								handler.DeepValidation = deepValidation;
								// Codes 8, 4 and 5 force complete chain validation. Otherwise eli
								// decides.
								if (props.Tf() == 2 && (props.Tq() == 8 || props.Tq() == 4 || props.Tq() == 5)) handler.ForceCompleteChainValidation = true; else handler.ForceCompleteChainValidation = eli;
								handler.SignatureSizeEstimationStrategy = this.sizeEstimationStrategy;
								handler.PredefinedSignatureSize = predefinedSignatureSize;
								signature.ExtraSpace = this.extraSpace;
								handler.IgnoreTimestampFailure = this.ignoreTimestampFailure;
								handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
								// Runs after the level and revocation settings so that a Brazilian
								// policy name can override them.
								ApplyBrazilianPolicyOptions(handler, signature);
								// For codes 4 and 5 the signature is written and the file reopened
								// at once, so UpdateLastSignature can add validation data to it.
								// Code 5 then appends an invisible document timestamp, saves and
								// reopens again, and updates that timestamp as well. The
								// BeforeSign hooks fire here with the objects as they were before
								// the save.
								if (props.Tf() == 2 && (props.Tq() == 4 || props.Tq() == 5))
								{
									B(0, ejz + ".BeforeSign.PdfSignature", signature);
									B(0, ejz + ".BeforeSign.SecurityHandler", handler);
									B(0, ejz + ".BeforeSign.PDFDocument", fqi);
									SaveAndReopenDocument();
									UpdateLastSignature();
									if (props.Tq() == 5)
									{
										timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
										try
										{
											B(0, ejz + ".BeforeTimestamp.SecurityHandler", timestampHandler);
											PrepareDocumentTimestamp(emo, timestampHandler, true);
											SaveAndReopenDocument();
										}
										finally
										{
											temp = timestampHandler;
											Jx.xg(ref temp);
											timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
										}
										UpdateLastSignature();
									}
								}
								// Set only after every step has succeeded. An exception passed to
								// ie.Gx leaves it false, so FinalizeSigning closes without saving.
								save = true;
							}
							else
							{
								// Without a signature, the document is still saved when earlier
								// calls set fqo.
								save = fqo;
							}
						}
						catch (Exception exception)
						{
							ie.Gx(exception);
						}
					}
					finally
					{
						// The BeforeSign hooks fire only when saving. For codes 4 and 5 this is
						// their second firing.
						if (save)
						{
							B(0, ejz + ".BeforeSign.PdfSignature", signature);
							B(0, ejz + ".BeforeSign.SecurityHandler", handler);
							B(0, ejz + ".BeforeSign.PDFDocument", fqi);
						}
						// FinalizeSigning always runs. It saves, closes or starts the async
						// operation, and ends by passing the document through Jx.xg.
						state = FinalizeSigning(save, asyncMode);
						temp = handler;
						Jx.xg(ref temp);
						handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
						// A state exists only when the async branch ran. It is serialized and
						// returned, and the result is an empty string otherwise.
						if (state != null)
						{
							result = SaveAsyncState(state);
							temp = state;
							Jx.xg(ref temp);
							state = (SBDC.TElDCAsyncState) temp;
						}
						else
						{
							result = "";
						}
					}
				}
				finally
				{
					((ke) this).k();
				}
			}
			catch (Ju)
			{
				// Ju exceptions pass through. Others go to ie.q with the generic failure message.
				throw;
			}
			catch (Exception exception)
			{
				ie.q(exception, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Adds a signature to the document opened in edit mode.
		/// </summary>
		protected void SignInEditMode(bool external)
		{
			// Only one signature per edit session. editHandler stays set until Close passes it
			// through Jx.xg.
			if (editHandler != null) Jx.w(0x1900007, "The document has already been signed once during this session");
			try
			{
				TML props = (TML) eng;
				eng.qf();
				// Unlike SignDocument, a missing certificate here calls Jx.w instead of closing
				// without signing.
				if (!external && props.Tf() != 3 && !props.Ts())
				{
					if (emw == null) Jx.w(0x100002, "No signing certificate is provided");
					if (!emw.dE().PrivateKeyExists) Jx.w(0x100005, "The certificate does not have an associated private key");
				}
				// Only the Tf 3 check applies. There is no async mode on this path.
				if (external && props.Tf() == 3) Jx.w(0x190000A, "The signature type is not supported with DC");
				// Kept in editHandler for the rest of the session, since the document is saved
				// later by EndEdit rather than here.
				editHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				SetupSecurityHandler(editHandler, external);
				// The empty-field lookup works as in SignDocument and updates signatureIndex the
				// same way.
				if (!Jx.xY(this.emptyFullFieldName))
				{
					for (int i = 0; i < fqi.EmptySignatureFieldCount; i++)
					{
						if (fqi.get_EmptySignatureFields(i).FullFieldName == this.emptyFullFieldName)
						{
							signatureIndex = i;
							break;
						}
					}
				}
				int index;
				if (signatureIndex < 0) index = fqi.AddSignature(); else index = fqi.AddSignature(signatureIndex);
				SBPDF.TElPDFSignature signature = fqi.get_Signatures(index);
				signature.Handler = editHandler;
				PrepareWidget(signature);
				ApplyDocumentOptions(fqi);
				editHandler.PAdESOptions = this.padesOptions;
				editHandler.ExtensionIdentifierMode = extensionIdentifierMode;
				signature.Options = this.signatureOptions;
				signature.UseHexEncoding = textObjEncoding == 2;
				if (!string.IsNullOrEmpty(props.TL())) editHandler.CustomName = props.TL(); else editHandler.CustomName = "Adobe.PPKLite";
				editHandler.OfflineMode = elh;
				editHandler.HashAlgorithm = TTy.BQ(eng.qC());
				editHandler.UsePSS = props.b;
				y(true);
				editHandler.CertStorage = emz;
				if (props.b && emz.Count > 0) TTy.I(emz[0], enb, props.qC());
				ApplySignatureLevel(props, ref editHandler);
				if (!Jx.xY(emo))
					if (SBStrUtils.__Global.StringStartsWith(emo, "http://", true) || SBStrUtils.__Global.StringStartsWith(emo, "https://", true) || SBStrUtils.__Global.StringStartsWith(emo, "virtual://", true))
					{
						timestampClient.I(emo, emp, this.Gb().qC(), 0);
						editHandler.TSPClient = timestampClient;
					}
					else
					{
						Jx.w(0x100008, "Unsupported timestamp type");
					}
				else editHandler.TSPClient = null;
				if (includeKnownRevocationInfo) FillRevocationInfo(editHandler.CustomRevocationInfo);
				editHandler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
				// Uses the same revocation-collection rule as SignDocument. Any change must be
				// made in both places.
				if (props.Tf() == 2 && (props.Tq() == 6 || props.Tq() == 7 || props.Tq() == 2 || props.Tq() == 3)) editHandler.AutoCollectRevocationInfo = false;
				else if (props.Tf() == 2 && !includeKnownRevocationInfo && props.Tq() == 8) editHandler.AutoCollectRevocationInfo = true;
				else if (props.Tf() == 2 && (props.Tq() == 4 || props.Tq() == 5))
					if (includeRevocationInfoToAdbeAttribute) if (!includeKnownRevocationInfo) editHandler.AutoCollectRevocationInfo = true; else editHandler.AutoCollectRevocationInfo = this.autoCollectRevocationInfo;
					else editHandler.AutoCollectRevocationInfo = false;
				else editHandler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
				editHandler.IgnoreChainValidationErrors = elj;
				editHandler.DeepValidation = deepValidation;
				if (props.Tf() == 2 && (props.Tq() == 8 || props.Tq() == 4 || props.Tq() == 5)) editHandler.ForceCompleteChainValidation = true; else editHandler.ForceCompleteChainValidation = eli;
				editHandler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
				editHandler.PredefinedSignatureSize = predefinedSignatureSize;
				signature.ExtraSpace = this.extraSpace;
				editHandler.IgnoreTimestampFailure = this.ignoreTimestampFailure;
				editHandler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
				ApplyBrazilianPolicyOptions(editHandler, signature);
				// For codes 4 and 5 the signature is written at once by SaveAndReopenDocument.
				// editHandler then goes through Jx.xg in the finally, and UpdateLastSignature
				// works on the reopened document.
				if (props.Tf() == 2 && (props.Tq() == 4 || props.Tq() == 5))
				{
					object temp;
					try
					{
						B(0, ejz + ".BeforeSign.PdfSignature", signature);
						B(0, ejz + ".BeforeSign.SecurityHandler", editHandler);
						B(0, ejz + ".BeforeSign.PDFDocument", fqi);
						SaveAndReopenDocument();
					}
					finally
					{
						temp = editHandler;
						Jx.xg(ref temp);
						editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
					}
					UpdateLastSignature();
					// Code 5 adds an invisible document timestamp, saves and reopens, and updates
					// that timestamp too.
					if (props.Tq() == 5)
					{
						SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
						try
						{
							B(0, ejz + ".BeforeTimestamp.SecurityHandler", timestampHandler);
							PrepareDocumentTimestamp(emo, timestampHandler, true);
							SaveAndReopenDocument();
						}
						finally
						{
							temp = timestampHandler;
							Jx.xg(ref temp);
							timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
						}
						UpdateLastSignature();
					}
				}
				// Marks the document as changed so that the EndEdit ending the session saves it.
				fqo = true;
			}
			catch (Ju)
			{
				throw;
			}
			catch (Exception exception)
			{
				ie.q(exception, "Operation failed");
			}
		}

		/// <summary>
		/// Serializes the asynchronous state in the configured response format.
		/// </summary>
		protected string SaveAsyncState(SBDC.TElDCAsyncState state)
		{
			MemoryStream stream = new MemoryStream();
			try
			{
				// An ena.NB() value of 4 selects JSON encoding, and any other value selects XML.
				// SignAsyncEnd and ExtractAsyncData parse replies with the same test.
				if (ena.NB() == 4) state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding()); else state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());

				// The whole stream is read and decoded from UTF-8 into the returned text.
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
			}
			finally
			{
				object temp = stream;
				Jx.xg(ref temp);
				stream = (MemoryStream) temp;
			}
		}

		/// <summary>
		/// Attaches the validation and remote signing events to the security handler.
		/// </summary>
		protected void SetupSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
		{
			((ke) this).J();
			// The validator events are hooked on every handler, so eng and emf see each
			// certificate validation made for signing or updating.
			handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(HandleCertValidatorPrepared);
			handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(HandleCertValidatorFinished);
			// Revocation info gathered during validation is reused instead of fetched again.
			handler.ReuseCollectedRevocationInfo = true;
			// External signing puts the handler in remote mode with HandleRemoteSign as the
			// callback. FG().q() picks CMS for 1 and PKCS#1 for 0, and calls Jx.w for any other
			// value.
			if (external)
			{
				handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(HandleRemoteSign);
				handler.RemoteSigningMode = true;
				if (FG().q() == 1) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS; else
				if (FG().q() == 0) handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1; else Jx.w(0x100002, "Unsupported async sign method");
				// ena.NN() decides whether the hash is computed outside, which SignRemotely
				// reports as InputIsHash.
				handler.RemoteSigningParams.ExternalHashCalculation = ena.NN();
			}
		}

		/// <summary>
		/// Sets the PAdES signature type matching the requested signature level.
		/// </summary>
		protected void ApplySignatureLevel(TML props, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			// For Tf 2, every listed level code gets the enhanced type and HandleBeforeSign after
			// its own checks. Code 7 needs PolicyID, PolicyHashAlgorithm and PolicyHash. Code 3
			// needs a timestamp server. Codes 4, 5 and 8 need DeepValidation and a timestamp
			// server. Unlisted codes fall back to the basic type.
			if (props.Tf() == 2)
			{
				switch (props.Tq())
				{
					case 2:
					case 6:
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
						break;
					case 7:
						if (string.IsNullOrEmpty(eng.hq())) Jx.w(0x100002, "PolicyID is required to create an EPES signature");
						if (string.IsNullOrEmpty(eng.hg())) Jx.w(0x100002, "PolicyHashAlgorithm is required to create an EPES signature");
						if (string.IsNullOrEmpty(eng.qZ())) Jx.w(0x100002, "PolicyHash is required to create an EPES signature");
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
						break;
					case 3:
						if (Jx.xY(emo)) Jx.w(0x100002, "No timestamp server specified");
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
						break;
					case 4:
					case 5:
					case 8:
						if (!deepValidation) Jx.w(0x100002, "DeepValidation must be switched on when creating LTV signatures");
						if (Jx.xY(emo)) Jx.w(0x100002, "No timestamp server specified");
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
						break;
					default:
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
						break;
				}
			}
			else if (props.Tf() == 3)
			{
				// Tf 3 produces a document timestamp and needs a timestamp server. Any other Tf
				// value gives the basic type.
				if (Jx.xY(emo)) Jx.w(0x100002, "No timestamp server specified");
				handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
			}
			else
			{
				handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
			}
		}

		/// <summary>
		/// Applies the widget settings to the signature.
		/// </summary>
		protected void PrepareWidget(SBPDF.TElPDFSignature signature)
		{
			// Fonts, font objects and images are cleared first, because this runs again for the
			// same signature from HandlePrepareSignatureWidget and would otherwise add duplicates.
			signature.WidgetProps.ClearFonts();
			signature.WidgetProps.ClearFontObjects();
			signature.WidgetProps.ClearImages();
			((TML) eng).q(signature, fqi, this.widget.c == 0, this.widget);
			// The widget keeps the size of an existing field. Anchor, background position and
			// offsets come from the widget settings.
			signature.WidgetProps.UseExistingSize = true;
			signature.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
			signature.WidgetProps.AutoRotate = autoRotateSignature;
			signature.WidgetProps.PositionAnchor = this.widget.c;
			signature.WidgetProps.BackgroundPosition = this.widget.fpz;
			signature.WidgetProps.BackgroundOffsetX = this.widget.fqa;
			signature.WidgetProps.BackgroundOffsetY = this.widget.fqb;
			// An empty font name, or widget.qZ() returning true, gives Helvetica. Otherwise a
			// standard Type 1 name is tried first, and only a zero result loads a TrueType font
			// through LoadFont.
			if (Jx.xY(this.widget.ww()) || this.widget.qZ())
			{
				signature.WidgetProps.StandardFont = SBPDF.TSBPDFStandardType1Font.psfHelvetica;
			}
			else
			{
				signature.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(this.widget.ww());
				if (signature.WidgetProps.StandardFont == 0)
				{
					// Documents whose version value is 120 or lower are set to 160 before the
					// TrueType font is assigned.
					if (fqi.DocumentVersion <= 120) fqi.DocumentVersion = 160;
					signature.WidgetProps.TrueTypeFont = LoadFont(Jx.xb(this.widget.ww()));
				}
			}
		}

		/// <summary>
		/// Applies the assembly options and the requested output intents to the document.
		/// </summary>
		protected void ApplyDocumentOptions(SBPDF.TElPDFDocument document)
		{
			document.AssemblyOptions = assemblyOptions;
			// Example: outputIntents 3 adds both a GTS_PDFA1 and a GTS_PDFX intent.
			// AddOutputIntent skips either one when the catalog already has it.
			if ((outputIntents & 1) > 0) AddOutputIntent("GTS_PDFA1", document);
			if ((outputIntents & 2) > 0) AddOutputIntent("GTS_PDFX", document);
		}

		/// <summary>
		/// Called from HandlePrepareSignatureWidget only when the PreRenderWidget event asked for
		/// custom rendering.
		/// </summary>
		protected void HandleCustomWidgetRendering() => widget.qN();

		/// <summary>
		/// Adjusts the security handler for the Brazilian (ICP-Brasil) signature policies.
		/// </summary>
		protected void ApplyBrazilianPolicyOptions(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBPDF.TElPDFSignature signature)
		{
			// Does nothing without a policy name in emt. All names are compared
			// case-insensitively.
			if (Jx.xY(emt)) return;
			// The RB and RT names turn revocation collection off, whatever the level settings
			// chose.
			if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_1", true)) handler.AutoCollectRevocationInfo = false;
			// The remaining changes apply only while the handler is still basic. Any of the eight
			// listed names upgrades it to enhanced and attaches HandleBeforeSign, which later
			// calls ApplyBrazilianPolicy when no PolicyID is set.
			if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
			{
				if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RB_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_2", true))
				{
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(HandleBeforeSign);
				}
				// The RT, RC and RA names require a timestamp. When emo is empty, a fixed public
				// timestamp server URL is used instead.
				if (Jx.xY(emo) && (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RC_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RC_v1_2", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_2", true)))
				{
					timestampClient.I("https://freetsa.org/tsr", emp, "", 28932);
					handler.TSPClient = timestampClient;
				}
				// The RA names also force complete chain validation.
				if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_2", true)) handler.ForceCompleteChainValidation = true;
			}
		}

		/// <summary>
		/// Sets the Brazilian (ICP-Brasil) signature policy on the signed message.
		/// </summary>
		protected void ApplyBrazilianPolicy(SBCMS.TElSignedCMSMessage message)
		{
			// Reached from HandleBeforeSign only when no explicit PolicyID is set. An empty emt
			// adds nothing.
			if (Jx.xY(emt)) return;
			TML props = (TML) eng;
			// Each of the eight supported names maps to a fixed policy OID, policy document URI
			// and hex SHA-256 hash passed to SetSignaturePolicy. A name starting with "BR.AD_R"
			// that matches none of them adds no policy.
			if (SBStrUtils.__Global.StringStartsWith(emt, "BR.AD_R", true))
				if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RB_v1_0", true)) SetSignaturePolicy("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", message, props);
				else if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RB_v1_1", true)) SetSignaturePolicy("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", message, props);
				else if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_0", true)) SetSignaturePolicy("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", message, props);
				else if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RT_v1_1", true)) SetSignaturePolicy("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", message, props);
				else if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RC_v1_1", true)) SetSignaturePolicy("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", message, props);
				else if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RC_v1_2", true)) SetSignaturePolicy("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", message, props);
				else if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_1", true)) SetSignaturePolicy("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", message, props);
				else if (SBStrUtils.__Global.StringEquals(emt, "BR.AD_RA_v1_2", true)) SetSignaturePolicy("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", message, props);
		}

		/// <summary>
		/// Registered on the widget in InitializeDefaults. Its body is empty, so widget changes
		/// need no action here.
		/// </summary>
		protected void HandleWidgetChanged(object sender)
		{
		}

		/// <summary>
		/// Runs when the handler has prepared a validator. d and emf.C receive it before the
		/// AfterCertValidatorPrepared hooks see the validator and the certificate.
		/// </summary>
		protected void HandleCertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			d(validator);
			emf.C(validator);
			B(0, ejz + ".AfterCertValidatorPrepared.CertValidator", validator);
			B(0, ejz + ".AfterCertValidatorPrepared.Certificate", certificate);
		}

		/// <summary>
		/// Runs when validation ends. The hooks fire first, then eng.I receives the validity and
		/// reason, and finally emf.V receives the validator.
		/// </summary>
		protected void HandleCertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			B(0, ejz + ".BeforCertValidatorFinished.CertValidator", validator);
			B(0, ejz + ".BeforCertValidatorFinished.Certificate", certificate);
			eng.I(validator, validity, reason);
			emf.V(validator);
		}

		/// <summary>
		/// Adds the policy, commitment types and custom attributes to the signed message.
		/// </summary>
		protected void HandleBeforeSign(object sender, SBCMS.TElSignedCMSMessage message)
		{
			// Every change here targets the first signer, message[0].
			TML props = (TML) eng;
			int qualifier;
			// An explicit PolicyID from eng takes precedence. Only without one does
			// ApplyBrazilianPolicy run.
			if (!string.IsNullOrEmpty(eng.hq()))
			{
				message[0].SignaturePolicy.Included = true;
				message[0].SignaturePolicy.Signed = true;
				message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(eng.hq());
				message[0].SignaturePolicy.PolicyHash.HashAlgorithm = TTy.BQ(eng.hg());
				message[0].SignaturePolicy.PolicyHash.HashValue = ku.J(eng.qZ());
				// A URI qualifier is added only when the properties hold a non-empty T.
				if (!string.IsNullOrEmpty(((kx) props).T))
				{
					qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
					message[0].SignaturePolicy[qualifier].URI = ((kx) props).T;
				}
				// A user-notice qualifier is added when either the organization or the explicit
				// text is set. Each notice number in props.c is appended, and a null array adds
				// none.
				if (!string.IsNullOrEmpty(props.Y) || !string.IsNullOrEmpty(props.eod))
				{
					qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
					message[0].SignaturePolicy[qualifier].ExplicitText = props.eod;
					message[0].SignaturePolicy[qualifier].Organization = props.Y;
					int[] noticeNumbers = props.c;
					int count = noticeNumbers != null ? noticeNumbers.Length : 0;
					for (int i = 0; i < count; i++)
					{
						int numberIndex = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
						message[0].SignaturePolicy[qualifier][numberIndex] = props.c[i];
					}
				}
			}
			else ApplyBrazilianPolicy(message);
			if (!string.IsNullOrEmpty(commitments))
			{
				message[0].CommitmentTypeIndication.Included = true;
				message[0].CommitmentTypeIndication.Signed = true;
				string[] items = SBStrUtils.__Global.StringSplit(commitments, ',', true);
				int count = items != null ? items.Length : 0;
				for (int i = 0; i < count; i++)
				{
					if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfOrigin")) message[0].CommitmentTypeIndication.ProofOfOrigin = true; else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfReceipt")) message[0].CommitmentTypeIndication.ProofOfReceipt = true; else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfDelivery")) message[0].CommitmentTypeIndication.ProofOfDelivery = true; else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfSender")) message[0].CommitmentTypeIndication.ProofOfSender = true; else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfApproval")) message[0].CommitmentTypeIndication.ProofOfApproval = true; else if (SBStrUtils.__Global.StringEquals(items[i], "ProofOfCreation")) message[0].CommitmentTypeIndication.ProofOfCreation = true; else message[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(items[i]));
				}
			}
			// Custom attributes come from props.e (signed) and props.fqh (unsigned). Any exception
			// while parsing them is caught and ignored, so signing continues without the failed
			// attributes.
			if (!string.IsNullOrEmpty(props.e) || !string.IsNullOrEmpty(props.fqh))
			{
				try
				{
					// One parser serves both attribute sets. AddCustomAttributes clears its list
					// before each use.
					uk parser = new uk(null, null);
					try
					{
						AddCustomAttributes(parser, props.e, message[0].CustomSignedAttributes);
						AddCustomAttributes(parser, props.fqh, message[0].CustomUnsignedAttributes);
					}
					finally
					{
						object temp = parser;
						Jx.xg(ref temp);
						parser = (uk) temp;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Bridges the handler's OnRemoteSign event to SignRemotely. sender is cast with as, so a
		/// sender of another type gives null, and SignRemotely then sends empty hash and parameter
		/// strings.
		/// </summary>
		protected void HandleRemoteSign(object sender, byte[] data, ref byte[] signedData)
		{
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			signedData = SignRemotely(handler, data);
		}

		/// <summary>
		/// Lets the application adjust a widget just before the library draws it. The library's
		/// flag is exposed through lastSignatureWidget during the SignatureWidgetPrepare event.
		/// PreRenderWidget then receives it negated and the flag is set from the negation of what
		/// comes back, so a handler that leaves the arrays alone keeps it unchanged. PrepareWidget
		/// runs afterwards, so the widget settings reflect any changes made in the events.
		/// </summary>
		protected void HandlePrepareSignatureWidget(object sender, SBPDF.TElPDFSignature signature, ref bool widgetFlag)
		{
			((TML) eng).WU(signature.SignatureName);
			lastSignatureWidget = widgetFlag;
			ic("SignatureWidgetPrepare", "");
			widgetFlag = lastSignatureWidget;
			bool customRendering = false;
			if (ejy != null)
			{
				bool[] renderFlag = Jx.Wo(customRendering);
				bool[] inverseFlag = Jx.Wo(!widgetFlag);
				(ejy as TMh).FirePreRenderWidget(inverseFlag, renderFlag);
				widgetFlag = !Jx.Ws(inverseFlag);
				customRendering = Jx.Ws(renderFlag);
			}
			PrepareWidget(signature);
			B(0, ejz + ".SignatureWidgetPrepare.PdfSignature", signature);
			if (customRendering) HandleCustomWidgetRendering();
		}

		/// <summary>
		/// Passes the data to the external signing event and returns the signature.
		/// </summary>
		protected byte[] SignRemotely(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, byte[] data)
		{
			try
			{
				string parameters = "";
				string hashAlgorithm = "";
				if (handler != null)
				{
					// The hash algorithm name and a parameter string are built from the handler.
					// InputIsHash is 0 when ExternalHashCalculation is set and 1 otherwise. PKCS#1
					// requests add ";Scheme=PSS" with TTy.CN of the signing certificate, or
					// ";Scheme=PKCS1". Example: PKCS#1 without PSS and without external hashing
					// gives "InputIsHash=1;Scheme=PKCS1".
					hashAlgorithm = TTy.Bm(handler.HashAlgorithm);
					if (handler.RemoteSigningParams.ExternalHashCalculation) parameters = "InputIsHash=0"; else parameters = "InputIsHash=1";
					if (handler.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
						if (handler.UsePSS)
						{
							parameters += ";Scheme=PSS";
							int certIndex;
							// A CertificateIndex of zero or less selects the first certificate. An
							// index past the end of CertStorage passes null to TTy.CN.
							if (handler.RemoteSigningParams.CertificateIndex > 0) certIndex = handler.RemoteSigningParams.CertificateIndex; else certIndex = 0;
							SBX509.TElX509Certificate certificate;
							if (certIndex >= 0 && handler.CertStorage != null && handler.CertStorage.Count > certIndex) certificate = handler.CertStorage[certIndex]; else certificate = null;
							parameters += TTy.CN(certificate);
						}
						else
						{
							parameters += ";Scheme=PKCS1";
						}
				}
				string input;
				int length = data != null ? data.Length : 0;
				// For ena.NB() values 3 and 4, the data is wrapped by TTy.p before the event and
				// the reply unwrapped by TTy.d. Other values pass the data through Jx.L and the
				// reply through Jx.Wt directly.
				if (ena.NB() == 3 || ena.NB() == 4)
				{
					input = TTy.p(ena, "", hashAlgorithm, parameters, Jx.L(data, 0, length));
				}
				else
				{
					input = Jx.L(data, 0, length);
				}
				string[] output = Jx.Wr("");
				// r fires ExternalSign on the owner with an empty operation ID, and the event
				// handler fills output.
				this.r("", hashAlgorithm, parameters, input, output);
				if (ena.NB() == 3 || ena.NB() == 4) return ku.J(TTy.d(ena, Jx.Wt(output))); else return ku.J(Jx.Wt(output));
			}
			catch (Exception exception)
			{
				// Unless DefaultExceptionHandler returns true, the error is absorbed and the value
				// of Jx.H() is returned instead of a signature.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(exception, "")) throw;
				return Jx.H();
			}
		}

		protected void HandleTimestampClientPrepare(object sender)
		{
			// Ignores senders that are not the expected client type.
			if (!(sender is xs)) return;
			xs client = (sender as xs);
			// Fires BeforeTimestamp first so that settings changed in that event, such as emo, are
			// read below.
			ic("BeforeTimestamp", "");
			client.xA(ems);
			if (!Jx.xY(emo)) client.xt(emo);
			// An empty emq sets the requested policy to an empty array, clearing any policy left
			// from an earlier request.
			if (!Jx.xY(emq)) client.ReqPolicy = SBStrUtils.__Global.StrToOID(emq); else client.ReqPolicy = SBUtils.__Global.EmptyArray();
			// When client.P() is true, emk.Ta runs and the HTTPS client from V is passed to C, P
			// and xA in that order.
			if (client.P())
			{
				emk.Ta();
				SBHTTPSClient.TElHTTPSClient httpClient = client.V();
				C(httpClient);
				P(httpClient);
				xA(httpClient);
			}
		}

		/// <summary>
		/// Finds and loads a TrueType font by name or path, caching the loaded fonts.
		/// </summary>
		protected SBOpenTypeFont.TElOTFFileInfo LoadFont(string fontName)
		{
			SBOpenTypeFont.TElOTFFileInfo font = null;
			// Resolution order: the cache by name; for names without an extension, systemFonts,
			// falling back to the same name with .ttf; then each directory in fontPaths. Any step
			// whose path satisfies Jx.WN skips the later steps.
			if (Jx.xY(fontName)) Jx.w(0x100002, string.Concat("Font not found: ", fontName));
			if (loadedFonts == null) loadedFonts = new SBStringList.TElStringList();
			string path = fontName;
			// A name starting with "ttf:", matched case-insensitively, has those four characters
			// cut off before lookup.
			if (SBStrUtils.__Global.StringStartsWith(path, "ttf:", true)) path = Jx.xb(Jx.Z(path, Jx.G() + 4));
			int index = loadedFonts.IndexOf(path);
			if (index >= 0)
			{
				font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
				return font;
			}
			if (!Jx.WN(path))
			{
				string candidate = SBStrUtils.__Global.SBExtractFileExt(path);
				// Only names without an extension are looked up in systemFonts, by the original
				// fontName. An unknown name gets the .ttf extension. Example: "Arial" missing from
				// the list becomes "Arial.ttf".
				if (Jx.xY(candidate))
				{
					if (this.systemFonts == null)
					{
						this.systemFonts = new SBStringList.TElStringList();
						TMn.GF(this.systemFonts);
					}
					candidate = this.systemFonts.Value(fontName);
					if (!Jx.xY(candidate)) path = candidate; else path = SBStrUtils.__Global.ReplaceExt(path, ".ttf");
					// The cache is checked again because the system list may map a new name to a
					// file that is already loaded.
					index = loadedFonts.IndexOf(path);
					if (index >= 0)
					{
						font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
						return font;
					}
				}
				if (!Jx.WN(path))
				{
					bool found = false;
					if (fontPaths == null)
					{
						fontPaths = new SBStringList.TElStringList();
						TMn.GG(fontPaths);
					}
					string fileName = path;
					// Every directory is tried and the loop does not stop at a match. When several
					// directories hold the file, the last one in fontPaths is used.
					for (int i = 0; i < fontPaths.Count; i++)
					{
						if (!Jx.xY(fontPaths[i]))
						{
							candidate = Path.GetFullPath(string.Concat(fontPaths[i], new string(ie.G(), 1), fileName));
							if (Jx.WN(candidate))
							{
								path = candidate;
								found = true;
							}
						}
					}
					// Not finding the file in any directory calls Jx.w with the font-not-found
					// message and the name as given.
					if (!found) Jx.w(0x100002, string.Concat("Font not found: ", fontName));
					index = loadedFonts.IndexOf(path);
					if (index >= 0)
					{
						font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
						return font;
					}
				}
			}
			font = new SBOpenTypeFont.TElOTFFileInfo();
			try
			{
				// If loading fails, the font object goes through Jx.xg and the exception is
				// rethrown, so nothing is cached.
				font.LoadFromFile(path, false);
			}
			catch (Exception)
			{
				object temp = font;
				Jx.xg(ref temp);
				font = (SBOpenTypeFont.TElOTFFileInfo) temp;
				throw;
			}
			// The resolved path is the key. A different name that resolves to the same file hits
			// the cache at one of the IndexOf checks above.
			loadedFonts.AddObject(path, font);
			return font;
		}

		/// <summary>
		/// The same fileName fills both Filename and UnicodeFilename, and both date strings are
		/// converted by Jx.xm.
		/// </summary>
		protected void SetAttachmentProperties(SBPDF.TElPDFFileAttachment attachment, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			attachment.ObjectName = objectName;
			attachment.Filename = fileName;
			attachment.UnicodeFilename = fileName;
			attachment.Description = description;
			attachment.SubType = subType;
			attachment.CreationDate = Jx.xm(creationDate);
			attachment.ModificationDate = Jx.xm(modificationDate);
		}

		/// <summary>
		/// Returns the signature widget settings.
		/// </summary>
		public TMc C() => this.widget;

		/// <summary>
		/// Index of the empty signature field to sign, or -1 to add a new signature.
		/// </summary>
		public int V() => signatureIndex;
		/// <summary>
		/// Setting -1 appends new signatures. When emptyFullFieldName is set and matches a field,
		/// the sign paths overwrite this value.
		/// </summary>
		public void n(int index) => signatureIndex = index;

		/// <summary>
		/// Specifies how the size of the signature is estimated before signing.
		/// </summary>
		public int S()
		{
			// Maps the enum to the codes 0 to 3 used by the SignatureSizeEstimationStrategy
			// setting. An unmapped value reads as 0.
			switch (this.sizeEstimationStrategy)
			{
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
		/// Inverse of S. Values outside 0 to 3 call Jx.w and leave the field unchanged.
		/// </summary>
		public void I([Jh("PDFSignatureSizeEstimationStrategy")] int strategy)
		{
			switch (strategy)
			{
				case 0: sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic; break;
				case 1: sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart; break;
				case 2: sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp; break;
				case 3: sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize; break;
				default:
					Jx.w(0x100004, "Unsupported signature size estimation strategy");
					break;
			}
		}

		/// <summary>
		/// Returns the value of a configuration setting.
		/// </summary>
		/// <param name="name">The setting name.</param>
		protected override string iU(string name)
		{
			// Names are matched through a chain of Jx.P comparisons, and unmatched names fall
			// through to base.iU. Some settings have aliases, such as the three names for
			// includeKnownRevocationInfo.
			int index = 0;
			string subName = null;
			TML props = (TML) eng;
			string result = default(string);
			if (Jx.P(name, "IncludeKnownRevocationInfoToSignature") || Jx.P(name, "IncludeKnownRevInfoToSignature") || Jx.P(name, "IncludeRevocationInfo")) result = this.xh().xe(includeKnownRevocationInfo);
			else if (Jx.P(name, "DeepValidation")) result = this.xh().xe(deepValidation);
			else if (Jx.P(name, "AutoCollectRevocationInfo")) result = this.xh().xe(autoCollectRevocationInfo);
			else if (Jx.P(name, "IncludeRevocationInfoToAdbeAttribute")) result = this.xh().xe(includeRevocationInfoToAdbeAttribute);
			else if (Jx.P(name, "SignatureSizeEstimationStrategy")) result = this.xh().xe(S());
			else if (Jx.P(name, "PredefinedSignatureSize")) result = this.xh().xe(predefinedSignatureSize);
			else if (Jx.P(name, "ExtraSpace")) result = this.xh().xe(extraSpace);
			else if (Jx.P(name, "IgnoreTimestampFailure")) result = this.xh().xe(ignoreTimestampFailure);
			else if (Jx.P(name, "EmptyFullFieldName")) result = this.xh().xe(emptyFullFieldName);
			else if (Jx.P(name, "Commitments")) result = this.xh().xe(commitments);
			else if (Jx.P(name, "CustomTextCount")) result = this.xh().xe(props.v.WidgetProps.CustomText.Count);
			else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
			{
				// The ten characters of "CustomText" are removed and Toa.n splits the rest into
				// index and subName, checked against the current CustomText count. An empty
				// subName or "Text" returns the text, and an unknown subName calls Jx.w.
				string suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
				Toa.n(suffix, props.v.WidgetProps.CustomText.Count, ref index, ref subName);
				if (Jx.xY(subName) || Jx.P(subName, "Text")) result = this.xh().xe(props.v.WidgetProps.CustomText[index].Text);
				else if (Jx.P(subName, "FontSizeX") || Jx.P(subName, "FontX")) result = this.xh().xe(props.v.WidgetProps.CustomText[index].FontSizeX);
				else if (Jx.P(subName, "FontSizeY") || Jx.P(subName, "FontY")) result = this.xh().xe(props.v.WidgetProps.CustomText[index].FontSizeY);
				else if (Jx.P(subName, "X")) result = this.xh().xe(props.v.WidgetProps.CustomText[index].X);
				else if (Jx.P(subName, "Y")) result = this.xh().xe(props.v.WidgetProps.CustomText[index].Y);
				else if (Jx.P(subName, "FontResourceName") || Jx.P(subName, "ResourceName")) result = this.xh().xe(props.v.WidgetProps.CustomText[index].FontResourceName);
				else if (Jx.P(subName, "CustomData") || Jx.P(subName, "Data")) result = this.xh().xe(props.v.WidgetProps.CustomText[index].CustomData);
				else Jx.w(0x100004, "Invalid property name");
			}
			else if (Jx.P(name, "TransparentColor")) result = this.xh().xe(transparentColor);
			else if (Jx.P(name, "TransparentColorX")) result = this.xh().xe(transparentColorX);
			else if (Jx.P(name, "TransparentColorY")) result = this.xh().xe(transparentColorY);
			else if (Jx.P(name, "TransparentColorDelta")) result = this.xh().xe(transparentColorDelta);
			else if (Jx.P(name, "TitleFontSize")) result = this.xh().xe(this.widget.f());
			else if (Jx.P(name, "SectionTextFontSize")) result = this.xh().xe(this.widget.B());
			else if (Jx.P(name, "SectionTitleFontSize")) result = this.xh().xe(this.widget.M());
			else if (Jx.P(name, "DateFontSize")) result = this.xh().xe(this.widget.V());
			else if (Jx.P(name, "BackgroundImageColorSpace")) result = this.xh().xe(TMn.y(this.widget.A.WidgetProps.Background.ColorSpaceType));
			else if (Jx.P(name, "BackgroundImageBitsPerComponent")) result = this.xh().xe(this.widget.A.WidgetProps.Background.BitsPerComponent);
			else if (Jx.P(name, "BackgroundImageInterpolate")) result = this.xh().xe(this.widget.A.WidgetProps.Background.Interpolate);
			else if (Jx.P(name, "BackgroundMaskImageColorSpace")) result = this.xh().xe(TMn.y(this.widget.A.WidgetProps.Background.MaskImage.ColorSpaceType));
			else if (Jx.P(name, "BackgroundMaskImageBitsPerComponent")) result = this.xh().xe(this.widget.A.WidgetProps.Background.MaskImage.BitsPerComponent);
			else if (Jx.P(name, "BackgroundMaskImageInterpolate")) result = this.xh().xe(this.widget.A.WidgetProps.Background.MaskImage.Interpolate);
			else if (Jx.P(name, "TextObjEncoding")) result = this.xh().xe(textObjEncoding);
			else if (Jx.P(name, "FontPaths"))
			{
				// Reading FontPaths fills the list from TMn.GG the first time, as LoadFont does.
				if (fontPaths == null)
				{
					fontPaths = new SBStringList.TElStringList();
					TMn.GG(fontPaths);
				}
				result = this.xh().xe(fontPaths.Text);
			}
			else if (Jx.P(name, "CollectRevInfoForTimestamps")) result = this.xh().xe(collectRevInfoForTimestamps);
			else if (Jx.P(name, "AssemblyOptions")) result = this.xh().xe(TMn.k(assemblyOptions));
			else if (Jx.P(name, "SignatureOptions")) result = this.xh().xe(TMn.q(signatureOptions));
			else if (Jx.P(name, "PAdESOptions")) result = this.xh().xe(TMn.C(padesOptions));
			else if (Jx.P(name, "ExtensionIdentifierMode")) result = this.xh().xe(TMn.S(extensionIdentifierMode));
			else if (Jx.P(name, "UseLegacyVisualStyle")) result = this.xh().xe(useLegacyVisualStyle);
			else if (Jx.P(name, "AutoRotateSignature")) result = this.xh().xe(autoRotateSignature);
			else if (Jx.P(name, "BackgroundPosition")) result = this.xh().xe(this.widget.qs());
			else if (Jx.P(name, "LastSignatureWidget")) result = this.xh().xe(lastSignatureWidget);
			else if (Jx.P(name, "UpdateKind")) result = this.xh().xe(updateKind);
			else if (Jx.P(name, "Locked")) result = this.xh().xe(this.widget.ws());
			else if (Jx.P(name, "LockedContents")) result = this.xh().xe(this.widget.wy());
			else if (Jx.P(name, "AddOutputIntents")) result = this.xh().xe(TMn.GA(outputIntents));
			else if (Jx.P(name, "NewCustomSignedAttributes")) result = this.xh().xe(props.e);
			else if (Jx.P(name, "NewCustomUnsignedAttributes")) result = this.xh().xe(props.fqh);
			else if (Jx.P(name, "AutoReverseRTLText")) result = this.xh().xe(props.v.WidgetProps.AutoReverseRTLText);
			else if (Jx.P(name, "AutoReshapeArabicSymbols")) result = this.xh().xe(props.v.WidgetProps.AutoReshapeArabicSymbols);
			else result = base.iU(name);
			return result;
		}

		/// <summary>
		/// Sets the value of a configuration setting.
		/// </summary>
		/// <param name="name">The setting name.</param>
		/// <param name="value">The setting value.</param>
		protected override void b(string name, string value)
		{
			int index = 0;
			string subName = null;
			TML props = (TML) eng;
			// The same Jx.P chain as iU, with the matching conversions for input. Unmatched names
			// go to base.b.
			if (Jx.P(name, "IncludeKnownRevocationInfoToSignature") || Jx.P(name, "IncludeKnownRevInfoToSignature") || Jx.P(name, "IncludeRevocationInfo")) includeKnownRevocationInfo = this.xh().xK(value);
			else if (Jx.P(name, "DeepValidation")) deepValidation = this.xh().xK(value);
			else if (Jx.P(name, "AutoCollectRevocationInfo")) autoCollectRevocationInfo = this.xh().xK(value);
			else if (Jx.P(name, "IncludeRevocationInfoToAdbeAttribute")) includeRevocationInfoToAdbeAttribute = this.xh().xK(value);
			else if (Jx.P(name, "SignatureSizeEstimationStrategy")) I(this.xh().xj(value));
			else if (Jx.P(name, "PredefinedSignatureSize")) predefinedSignatureSize = this.xh().xj(value);
			else if (Jx.P(name, "ExtraSpace")) extraSpace = this.xh().xj(value);
			else if (Jx.P(name, "IgnoreTimestampFailure")) ignoreTimestampFailure = this.xh().xK(value);
			else if (Jx.P(name, "EmptyFullFieldName")) emptyFullFieldName = this.xh().xN(value);
			else if (Jx.P(name, "Commitments")) commitments = this.xh().xN(value);
			else if (Jx.P(name, "CustomTextCount"))
			{
				// Grows the list with empty entries at (1, 1) and font size 7, or deletes from the
				// end, until the counts match. Example: 3 on a list of 1 adds two entries, and 0
				// removes all.
				int count = this.xh().ib(value, 0);
				while (count > props.v.WidgetProps.CustomText.Count)
				{
					props.v.WidgetProps.CustomText.Add("", 1d, 1d, 7d);
				}
				while (count < props.v.WidgetProps.CustomText.Count)
				{
					props.v.WidgetProps.CustomText.Delete(props.v.WidgetProps.CustomText.Count - 1);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
			{
				string suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
				Toa.n(suffix, props.v.WidgetProps.CustomText.Count, ref index, ref subName);
				if (Jx.xY(subName) || Jx.P(subName, "Text")) props.v.WidgetProps.CustomText[index].Text = this.xh().xN(value);
				else if (Jx.P(subName, "FontSizeX") || Jx.P(subName, "FontX")) props.v.WidgetProps.CustomText[index].FontSizeX = this.xh().im(value, 0d);
				else if (Jx.P(subName, "FontSizeY") || Jx.P(subName, "FontY")) props.v.WidgetProps.CustomText[index].FontSizeY = this.xh().im(value, 0d);
				else if (Jx.P(subName, "X")) props.v.WidgetProps.CustomText[index].X = this.xh().im(value, 0d);
				else if (Jx.P(subName, "Y")) props.v.WidgetProps.CustomText[index].Y = this.xh().im(value, 0d);
				else if (Jx.P(subName, "FontResourceName") || Jx.P(subName, "ResourceName")) props.v.WidgetProps.CustomText[index].FontResourceName = this.xh().xN(value);
				else if (Jx.P(subName, "CustomData") || Jx.P(subName, "Data")) props.v.WidgetProps.CustomText[index].CustomData = this.xh().xN(value);
				else Jx.w(0x100004, "Invalid property name");
			}
			else if (Jx.P(name, "TransparentColor"))
			{
				// A color other than -1 clears transparentColorX and transparentColorY.
				transparentColor = this.xh().ib(value, -1);
				if (transparentColor != -1)
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (Jx.P(name, "TransparentColorX"))
			{
				// X and Y stay paired. A value of 0 or more moves the other one from -1 to 0, and
				// a negative value resets both to -1. Example: X=5 with Y unset gives (5, 0).
				transparentColorX = this.xh().ib(value, -1);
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
			else if (Jx.P(name, "TransparentColorY"))
			{
				transparentColorY = this.xh().ib(value, -1);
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
			else if (Jx.P(name, "TransparentColorDelta"))
			{
				// Negative deltas are clamped to 0.
				transparentColorDelta = this.xh().ib(value, 0);
				if (transparentColorDelta < 0) transparentColorDelta = 0;
			}
			else if (Jx.P(name, "TitleFontSize")) this.widget.WD(this.xh().xN(value));
			else if (Jx.P(name, "SectionTextFontSize")) this.widget.Wj(this.xh().xN(value));
			else if (Jx.P(name, "SectionTitleFontSize")) this.widget.WY(this.xh().xN(value));
			else if (Jx.P(name, "DateFontSize")) this.widget.Wc(this.xh().xN(value));
			else if (Jx.P(name, "BackgroundImageColorSpace")) this.widget.A.WidgetProps.Background.ColorSpaceType = TMn.R(this.xh().xN(value));
			else if (Jx.P(name, "BackgroundImageBitsPerComponent")) this.widget.A.WidgetProps.Background.BitsPerComponent = this.xh().xj(value);
			else if (Jx.P(name, "BackgroundImageInterpolate")) this.widget.A.WidgetProps.Background.Interpolate = this.xh().xK(value);
			else if (Jx.P(name, "BackgroundMaskImageColorSpace")) this.widget.A.WidgetProps.Background.MaskImage.ColorSpaceType = TMn.R(this.xh().xN(value));
			else if (Jx.P(name, "BackgroundMaskImageBitsPerComponent")) this.widget.A.WidgetProps.Background.MaskImage.BitsPerComponent = this.xh().xj(value);
			else if (Jx.P(name, "BackgroundMaskImageInterpolate")) this.widget.A.WidgetProps.Background.MaskImage.Interpolate = this.xh().xK(value);
			else if (Jx.P(name, "TextObjEncoding")) textObjEncoding = this.xh().xj(value);
			else if (Jx.P(name, "FontPaths"))
			{
				// Setting the list here replaces its contents and skips the TMn.GG defaults that a
				// lazy fill would add.
				if (fontPaths == null) fontPaths = new SBStringList.TElStringList();
				fontPaths.Text = this.xh().xN(value);
			}
			else if (Jx.P(name, "CollectRevInfoForTimestamps")) collectRevInfoForTimestamps = this.xh().xK(value);
			else if (Jx.P(name, "AssemblyOptions")) assemblyOptions = TMn.G(this.xh().xN(value));
			else if (Jx.P(name, "SignatureOptions")) signatureOptions = TMn.J(this.xh().xN(value));
			else if (Jx.P(name, "PAdESOptions")) padesOptions = TMn.n(this.xh().xN(value));
			else if (Jx.P(name, "ExtensionIdentifierMode")) extensionIdentifierMode = TMn.V(this.xh().xN(value));
			else if (Jx.P(name, "UseLegacyVisualStyle")) useLegacyVisualStyle = this.xh().xK(value);
			else if (Jx.P(name, "AutoRotateSignature")) autoRotateSignature = this.xh().xK(value);
			else if (Jx.P(name, "BackgroundPosition")) this.widget.Wp(this.xh().xN(value));
			else if (Jx.P(name, "LastSignatureWidget")) lastSignatureWidget = this.xh().xK(value);
			else if (Jx.P(name, "UpdateKind")) updateKind = this.xh().xN(value);
			else if (Jx.P(name, "Locked")) this.widget.oL(this.xh().xK(value));
			else if (Jx.P(name, "LockedContents")) this.widget.oF(this.xh().xK(value));
			else if (Jx.P(name, "AddOutputIntents")) outputIntents = TMn.Z(this.xh().xN(value));
			else if (Jx.P(name, "NewCustomSignedAttributes")) props.e = this.xh().xN(value);
			else if (Jx.P(name, "NewCustomUnsignedAttributes")) props.fqh = this.xh().xN(value);
			else if (Jx.P(name, "AutoReverseRTLText")) props.v.WidgetProps.AutoReverseRTLText = this.xh().xK(value);
			else if (Jx.P(name, "AutoReshapeArabicSymbols")) props.v.WidgetProps.AutoReshapeArabicSymbols = this.xh().xK(value);
			else base.b(name, value);
		}

		/// <summary>
		/// Dispatches GetTextWidth, IsAllGlyphsAvailable, GetSystemFontNames and AddImage with
		/// their ii arguments. Any other name goes to base.U.
		/// </summary>
		protected override string U(string name, ii args)
		{
			if (Jx.P(name, "GetTextWidth")) return GetTextWidth(args); else if (Jx.P(name, "IsAllGlyphsAvailable")) return this.xh().xe(IsAllGlyphsAvailable(args)); else if (Jx.P(name, "GetSystemFontNames")) return this.xh().xe(GetSystemFontNames()); else if (Jx.P(name, "AddImage")) return this.xh().xe(AddImage(args)); else return base.U(name, args);
		}

		/// <summary>
		/// Forwards the external signing request to the owner's ExternalSign event. Without a TMh
		/// owner nothing fires and signedData keeps what the caller passed in.
		/// </summary>
		protected override void r(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData)
		{
			if (ejy != null) (ejy as TMh).FireExternalSign(operationId, hashAlgorithm, parameters, data, signedData);
		}

		/// <summary>
		/// Forwards timestamp requests to the owner's TimestampRequest event. Without a TMh owner,
		/// handled keeps what the caller passed in.
		/// </summary>
		protected override void K(string operationId, string data, string[] response, bool[] handled)
		{
			if (ejy != null) (ejy as TMh).FireTimestampRequest(operationId, data, response, handled);
		}

		/// <summary>
		/// Releases the cached fonts.
		/// </summary>
		protected void FreeLoadedFonts()
		{
			// Each cached font is detached from the list before it goes through Jx.xg, and the
			// list follows after the loop.
			if (loadedFonts != null)
			{
				SBOpenTypeFont.TElOTFFileInfo font;
				object temp;
				for (int i = 0; i < loadedFonts.Count; i++)
				{
					font = loadedFonts.get_Objects(i) as SBOpenTypeFont.TElOTFFileInfo;
					loadedFonts.set_Objects(i, null);
					temp = font;
					Jx.xg(ref temp);
					font = (SBOpenTypeFont.TElOTFFileInfo) temp;
				}
				temp = loadedFonts;
				Jx.xg(ref temp);
				loadedFonts = (SBStringList.TElStringList) temp;
			}
		}

		/// <summary>
		/// Runs the base reset, then InitializeDefaults, which replaces the widget and timestamp
		/// client and restores every setting.
		/// </summary>
		protected override void xp()
		{
			base.xp();
			InitializeDefaults();
		}

		/// <summary>
		/// Returns eng cast to TML.
		/// </summary>
		public TML y() => (TML) eng;

		/// <summary>
		/// Passes the owned objects through Jx.xg before base.xg, and editHandler only when it is
		/// set.
		/// </summary>
		public override void xg()
		{
			object temp = timestampClient;
			Jx.xg(ref temp);
			timestampClient = (xs) temp;
			temp = this.widget;
			Jx.xg(ref temp);
			this.widget = (TMc) temp;
			FreeLoadedFonts();
			temp = this.systemFonts;
			Jx.xg(ref temp);
			this.systemFonts = (SBStringList.TElStringList) temp;
			temp = fontPaths;
			Jx.xg(ref temp);
			fontPaths = (SBStringList.TElStringList) temp;
			if (editHandler != null)
			{
				temp = editHandler;
				Jx.xg(ref temp);
				editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
			}
			base.xg();
		}

		/// <summary>
		/// In edit mode the signature is added to the open document and written when the session's
		/// EndEdit saves it. Otherwise a full open-sign-save cycle runs.
		/// </summary>
		[JM("Sign")]
		public void Z()
		{
			if (fqp) SignInEditMode(false); else SignDocument(false, false);
		}

		/// <summary>
		/// External signing variant of Sign. The handler calls HandleRemoteSign, which fires
		/// ExternalSign.
		/// </summary>
		[JM("SignExternal")]
		public void GA()
		{
			if (fqp) SignInEditMode(true); else SignDocument(true, false);
		}

		/// <summary>
		/// Always uses the one-shot path, even in edit mode, and returns the serialized async
		/// state.
		/// </summary>
		[JM("SignAsyncBegin")]
		public string GG()
		{
			return SignDocument(false, true);
		}

		/// <summary>
		/// Completes an operation started by SignAsyncBegin. The reply is parsed with the document
		/// ID from ena, as JSON when NB is 4. A new document and handler are created, and
		/// CompleteAsyncOperation works on fqj without opening the document first.
		/// </summary>
		[JM("SignAsyncEnd")]
		public void C(string asyncReply)
		{
			ekf = Jx.H();
			fqj = TMn.G(eka, ekb, ekc, ekg, N);
			fqk = true;
			SBDC.TElDCAsyncState state = TTv.Q(asyncReply, ena.NJ(), ena.NB() == 4);
			fqi = new SBPDF.TElPDFDocument();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
			bool success = false;
			try
			{
				try
				{
					// The timestamp server check and assignment match the signing paths.
					if (!Jx.xY(emo))
						if (SBStrUtils.__Global.StringStartsWith(emo, "http://", true) || SBStrUtils.__Global.StringStartsWith(emo, "https://", true) || SBStrUtils.__Global.StringStartsWith(emo, "virtual://", true))
						{
							timestampClient.I(emo, emp, this.Gb().qC(), 0);
							handler.TSPClient = timestampClient;
						}
						else
						{
							Jx.w(0x100008, "Unsupported timestamp type");
						}
					else handler.TSPClient = null;
					B(0, ejz + ".BeforeCompleteAsync.SecurityHandler", handler);
					B(0, ejz + ".BeforeCompleteAsync.PDFDocument", fqi);
					fqi.CompleteAsyncOperation(fqj, state, handler);
					// success reaches G in the finally, so the output is kept only after
					// completion.
					success = true;
				}
				catch (Exception exception)
				{
					ie.q(exception, "Failed to sign the file");
				}
			}
			finally
			{
				// The handler, state and document go through Jx.xg whether or not completion
				// succeeded, and TMn.Gi(N) runs last.
				object temp = handler;
				Jx.xg(ref temp);
				handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
				temp = state;
				Jx.xg(ref temp);
				state = (SBDC.TElDCAsyncState) temp;
				temp = fqi;
				Jx.xg(ref temp);
				fqi = (SBPDF.TElPDFDocument) temp;
				G(success);
				TMn.Gi(N);
			}
		}

		[JM("Update")]
		public void Z(string signatureId)
		{
			ekf = Jx.H();
			TML props = (TML) eng;
			eng.qf();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = null;
			try
			{
				bool save = false;
				// BeginEdit(true) opens the document when no session is open, or joins an open
				// one. The EndEdit in the finally saves only if save became true.
				BeginEdit(true);
				try
				{
					int index;
					// An empty ID targets the last signature. Otherwise end.xN looks up the index
					// for ku.d(signatureId), and a negative index calls ku.X.
					if (Jx.xY(signatureId)) index = fqi.SignatureCount - 1;
					else
					{
						index = end.xN(ku.d(signatureId));
						if (index < 0) ku.X();
					}
					// Index checks: for example, a document with 2 signatures accepts only 0 and
					// 1.
					if (index >= fqi.SignatureCount || index < 0) Jx.w(0x100001, "Index out of bounds");
					SBPDF.TElPDFSignature signature = fqi.get_Signatures(index);
					// fqo is set as soon as a signature is chosen, so an inner EndEdit treats the
					// document as changed.
					fqo = true;
					if (!(signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)) Jx.w(0x1900009, "Cannot update this type of signature");
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
					SetupSecurityHandler(handler, false);
					handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
					handler.IgnoreChainValidationErrors = elj;
					handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
					if (includeKnownRevocationInfo) FillRevocationInfo(handler.CustomRevocationInfo);
					string tspUrl;
					// TimestampOnly adds a signature timestamp to a signature that has none. A
					// signature that already has a timestamp calls Jx.w with the cannot-update
					// message.
					if (SBStrUtils.__Global.StringEquals(updateKind, "TimestampOnly", true))
					{
						tspUrl = emo;
						if (Jx.xY(tspUrl)) Jx.w(0x190000B, "No timestamp server specified");
						if ((signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0) Jx.w(0x1900009, "Cannot update this type of signature");
						if (SBStrUtils.__Global.StringStartsWith(tspUrl, "http://", true) || SBStrUtils.__Global.StringStartsWith(tspUrl, "https://", true) || SBStrUtils.__Global.StringStartsWith(tspUrl, "virtual://", true))
						{
							timestampClient.I(tspUrl, emp, "", 28932);
							handler.TSPClient = timestampClient;
						}
						else Jx.w(0x100008, "Unsupported timestamp type");
						// The handler was loaded with the document, so the component's settings
						// are applied to it here before Timestamp.
						fqi.AssemblyOptions = assemblyOptions;
						handler.PAdESOptions = padesOptions;
						handler.ExtensionIdentifierMode = extensionIdentifierMode;
						signature.Options = signatureOptions;
						signature.UseHexEncoding = textObjEncoding == 2;
						if (!string.IsNullOrEmpty(props.TL())) handler.CustomName = props.TL(); else handler.CustomName = "Adobe.PPKLite";
						handler.OfflineMode = elh;
						handler.HashAlgorithm = TTy.BQ(eng.qC());
						handler.IncludeRevocationInfoToAdbeAttribute = includeRevocationInfoToAdbeAttribute;
						handler.DeepValidation = deepValidation;
						handler.ForceCompleteChainValidation = eli;
						handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
						handler.PredefinedSignatureSize = predefinedSignatureSize;
						handler.IgnoreTimestampFailure = ignoreTimestampFailure;
						try
						{
							B(0, ejz + ".BeforeUpdate.PdfSignature", signature);
							B(0, ejz + ".BeforeUpdate.SecurityHandler", handler);
							signature.Timestamp();
						}
						catch (Exception exception)
						{
							ie.Gx(exception);
						}
					}
					else
					{
						// Unless legacy AdES validation is on, the validation moment starts at
						// emb. It is moved to the time of the first later signature with G 0, enq
						// 0 and a non-empty env, when that time is earlier or emb is empty.
						// Example: updating signature 0 of 3 looks at signature 1 first; if it
						// qualifies with time T and emb is empty, the moment becomes T.
						if (!SBCertValidator.__Global.G_UseLegacyAdESValidation)
						{
							DateTime validationMoment = emb;
							for (int i = index + 1; i < fqi.SignatureCount; i++)
							{
								TML next = ((TMB) end).S(i);
								if (((kx) next).G == 0 && next.enq == 0 && !SBDateUtils.__Global.IsEmptyDateTime(next.env))
								{
									if (SBDateUtils.__Global.IsEmptyDateTime(validationMoment) || SBDateUtils.__Global.DateTimeAfter(validationMoment, next.env)) validationMoment = next.env;
									break;
								}
							}
							handler.ValidationMoment = validationMoment;
						}
						try
						{
							B(0, ejz + ".BeforeUpdate.PdfSignature", signature);
							B(0, ejz + ".BeforeUpdate.SecurityHandler", handler);
							signature.Update();
						}
						catch (Exception exception)
						{
							ie.Gx(exception);
						}
						// After a full update, a visible document timestamp is prepared when a
						// server is set. It is written when EndEdit saves.
						tspUrl = emo;
						if (!Jx.xY(tspUrl))
						{
							timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
							PrepareDocumentTimestamp(tspUrl, timestampHandler, false);
						}
					}
					// These hooks run only when no earlier step threw, just before save is set.
					B(0, ejz + ".BeforeSaveDocument.PdfSignature", signature);
					B(0, ejz + ".BeforeSaveDocument.SecurityHandler", handler);
					B(0, ejz + ".BeforeSaveDocument.PDFDocument", fqi);
					save = true;
				}
				finally
				{
					EndEdit(save, false);
				}
			}
			finally
			{
				// timestampHandler goes through Jx.xg only after EndEdit has saved the document
				// that references it.
				object temp = timestampHandler;
				Jx.xg(ref temp);
				timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
			}
		}

		/// <summary>
		/// Parses the reply as SignAsyncEnd does, lets a temporary handler pull the extra data out
		/// of the state without opening a document, and returns that data decoded from UTF-8.
		/// </summary>
		[JM("ExtractAsyncData")]
		public string bx(string asyncReply)
		{
			SBDC.TElDCAsyncState state = TTv.Q(asyncReply, ena.NJ(), ena.NB() == 4);
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
			byte[] data;
			object temp;
			try
			{
				B(0, ejz + ".BeforeExtractAsyncData.AsyncState", state);
				handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				try
				{
					B(0, ejz + ".BeforeExtractAsyncData.Handler", handler);
					data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, state);
				}
				finally
				{
					temp = handler;
					Jx.xg(ref temp);
					handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
				}
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally
			{
				temp = state;
				Jx.xg(ref temp);
				state = (SBDC.TElDCAsyncState) temp;
			}
		}

		[JM("AddWidgetCustomData")]
		public int bb(string data)
		{
			// Appends a CustomText entry whose CustomData is the given text followed by CRLF, and
			// returns its index.
			int index = this.widget.A.WidgetProps.CustomText.Add();
			this.widget.A.WidgetProps.CustomText[index].CustomData = data + "\r\n";
			return index;
		}

		[JM("AddWidgetText")]
		public int B(string text, int x, int y, string fontSize)
		{
			// fontSize holds one number, or two separated by a space for the X and Y sizes.
			// Example: "10 12" gives 10 and 12, while "10" uses the overload that takes one size.
			int spacePos = Jx.C(fontSize, " ");
			if (spacePos >= Jx.G())
			{
				double fontSizeX = Jx.WF(Jx.xb(Jx.M(fontSize, Jx.G(), spacePos - Jx.G())));
				double fontSizeY = Jx.WF(Jx.xb(Jx.Z(fontSize, spacePos + 1)));
				return this.widget.A.WidgetProps.CustomText.Add(text, (double) x, (double) y, fontSizeX, fontSizeY);
			}
			else return this.widget.A.WidgetProps.CustomText.Add(text, (double) x, (double) y, Jx.WF(fontSize));
		}

		[JM("AddWidgetTextEx")]
		public int R(string text, string options)
		{
			// options is either a JSON object (first character '{') or key=value pairs separated
			// by semicolons. Both forms accept fontsize, fontsizex, fontsizey, x, y and fontname
			// or font, and any other key calls Jx.w. Defaults are position (0, 0) and size 10.
			// Example: "x=50;y=20;fontsize=8 9" gives (50, 20) with sizes 8 and 9.
			string value = Jx.xb(options);
			if (Jx.xY(value)) Jx.w(0x100001, "Invalid value");
			double posX, posY, fontSizeX, fontSizeY;
			string fontName;
			int spacePos;
			int result = default(int);
			try
			{
				posX = 0d;
				posY = 0d;
				fontSizeX = 10d;
				fontSizeY = 10d;
				fontName = "";
				if (value[Jx.G()] == '{')
				{
					SBJSON.TElJsonObject json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(value), true);
					try
					{
						for (int i = 0; i < json.Count; i++)
						{
							string key = json.NameAtIndex(i);
							SBJSON.TElJsonEntity entry = json.ValueAtIndex(i);
							// JSON values must be plain values. Nested objects or arrays call
							// Jx.w.
							if (!(entry is SBJSON.TElJsonValue)) Jx.w(0x100001, "Invalid value");
							value = Jx.xb((entry as SBJSON.TElJsonValue).AsString);
							if (Jx.P(key, "fontsize"))
							{
								spacePos = Jx.C(value, " ");
								if (spacePos >= Jx.G())
								{
									fontSizeX = Jx.WF(Jx.xb(Jx.M(value, Jx.G(), spacePos - Jx.G())));
									fontSizeY = Jx.WF(Jx.xb(Jx.Z(value, spacePos + 1)));
								}
								else
								{
									fontSizeX = Jx.WF(value);
									fontSizeY = fontSizeX;
								}
							}
							else if (Jx.P(key, "fontsizex")) fontSizeX = Jx.WF(value);
							else if (Jx.P(key, "fontsizey")) fontSizeY = Jx.WF(value);
							else if (Jx.P(key, "x")) posX = Jx.WF(value);
							else if (Jx.P(key, "y")) posY = Jx.WF(value);
							else if (Jx.P(key, "fontname") || Jx.P(key, "font")) fontName = value;
							else Jx.w(0x100001, "Invalid value");
						}
					}
					finally
					{
						object temp = json;
						Jx.xg(ref temp);
						json = (SBJSON.TElJsonObject) temp;
					}
				}
				else
				{
					string[] pairs = Jx.T(value, ';', true);
					int count = pairs != null ? pairs.Length : 0;
					for (int i = 0; i < count; i++)
					{
						spacePos = Jx.C(pairs[i], "=");
						// A pair without '=' calls Jx.w with the invalid-value message.
						if (spacePos < Jx.G()) Jx.w(0x100001, "Invalid value");
						string key = Jx.xb(Jx.M(pairs[i], Jx.G(), spacePos - Jx.G()));
						value = Jx.xb(Jx.Z(pairs[i], spacePos + 1));
						if (Jx.P(key, "fontsize"))
						{
							spacePos = Jx.C(value, " ");
							if (spacePos >= Jx.G())
							{
								fontSizeX = Jx.WF(Jx.xb(Jx.M(value, Jx.G(), spacePos - Jx.G())));
								fontSizeY = Jx.WF(Jx.xb(Jx.Z(value, spacePos + 1)));
							}
							else
							{
								fontSizeX = Jx.WF(value);
								fontSizeY = fontSizeX;
							}
						}
						else if (Jx.P(key, "fontsizex")) fontSizeX = Jx.WF(value);
						else if (Jx.P(key, "fontsizey")) fontSizeY = Jx.WF(value);
						else if (Jx.P(key, "x")) posX = Jx.WF(value);
						else if (Jx.P(key, "y")) posY = Jx.WF(value);
						else if (Jx.P(key, "fontname") || Jx.P(key, "font")) fontName = value;
						else Jx.w(0x100001, "Invalid value");
					}
				}
				result = this.widget.A.WidgetProps.CustomText.Add(text, posX, posY, fontSizeX, fontSizeY);
				// A font name is applied to the new entry: a standard Type 1 font when the name is
				// recognised, otherwise a TrueType font from LoadFont.
				if (!Jx.xY(fontName))
				{
					SBPDF.TElPDFSignatureWidgetText widgetText = this.widget.A.WidgetProps.CustomText[result];
					widgetText.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
					if (widgetText.StandardFont == 0) widgetText.TrueTypeFont = LoadFont(fontName);
				}
			}
			catch (Ju)
			{
				throw;
			}
			catch (Exception exception)
			{
				// Any other failure, including a failed font load, goes to ie.G with the
				// invalid-value code.
				ie.G(exception, 0x100001, "Invalid value");
			}
			return result;
		}

		[JM("AttachBytes")]
		public void G(byte[] data, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			// Every attach method needs a document open through Open or an edit session. Each sets
			// fqo so that the closing EndEdit saves the attachment.
			if (fqi == null) Jx.w(0x100003, "The document is not opened");
			int index = fqi.AddAttachedFile();
			SBPDF.TElPDFFileAttachment attachment = fqi.get_AttachedFiles(index);
			// A null array attaches zero bytes.
			attachment.InitBytes(data, 0, data != null ? data.Length : 0);
			SetAttachmentProperties(fqi.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
			C(fqi.get_AttachedFiles(index));
			fqo = true;
		}

		[JM("AttachFile")]
		public void F(string path, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			if (fqi == null) Jx.w(0x100003, "The document is not opened");
			// The stream from ie.G(path) goes through Jx.xg after Init, whether or not Init
			// succeeded.
			Stream stream = ie.G(path);
			try
			{
				int index = fqi.AddAttachedFile();
				fqi.get_AttachedFiles(index).Init(stream);
				SetAttachmentProperties(fqi.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
				C(fqi.get_AttachedFiles(index));
			}
			finally
			{
				object temp = stream;
				Jx.xg(ref temp);
				stream = (Stream) temp;
			}
			fqo = true;
		}

		[JM("AttachStream")]
		public void b(Stream stream, string objectName, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			if (fqi == null) Jx.w(0x100003, "The document is not opened");
			int index = fqi.AddAttachedFile();
			// Unlike AttachFile, this method does not pass the caller's stream through Jx.xg.
			fqi.get_AttachedFiles(index).Init(stream);
			SetAttachmentProperties(fqi.get_AttachedFiles(index), objectName, fileName, description, subType, creationDate, modificationDate);
			C(fqi.get_AttachedFiles(index));
			fqo = true;
		}

		[JM("Open")]
		public void GF()
		{
			// A second Open while the component is in edit mode calls Jx.w. Otherwise
			// BeginEdit(true) starts the session.
			if (fqp) Jx.w(0x100003, "The component is already in edit mode");
			try
			{
				ekf = Jx.H();
				BeginEdit(true);
			}
			catch (Ju)
			{
				throw;
			}
			catch (Exception exception)
			{
				ie.q(exception, "Operation failed");
			}
		}

		[JM("Close")]
		public void bj(bool save)
		{
			try
			{
				ekf = Jx.H();
				try
				{
					try
					{
						// editHandler goes through Jx.xg in the finally even when EndEdit fails,
						// so the next session may sign again. ke.k runs last.
						EndEdit(save, false);
					}
					finally
					{
						if (editHandler != null)
						{
							object temp = editHandler;
							Jx.xg(ref temp);
							editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler) temp;
						}
					}
				}
				finally
				{
					((ke) this).k();
				}
			}
			catch (Ju)
			{
				throw;
			}
			catch (Exception exception)
			{
				ie.q(exception, "Operation failed");
			}
		}

		/// <summary>
		/// Same value as y(), the properties cast to TML.
		/// </summary>
		public TML Gb()
		{
			return y();
		}

		/// <summary>
		/// Returns the single static Ej instance used by iU and b.
		/// </summary>
		public override JP.AX xh() => TMD.Ej.Instance;

		/// <summary>
		/// Opens the document from the already prepared input stream.
		/// </summary>
		private void OpenDocumentFromStream()
		{
			fqi = new SBPDF.TElPDFDocument();
			try
			{
				fqi.DecryptionMode = 2;
				fqi.OwnActivatedSecurityHandlers = true;
				fqi.Adobe8Compatibility = false;
				fqi.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((TMq) this).k);
				fqi.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(w);
				fqi.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(w);
				fqi.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(HandlePrepareSignatureWidget);
				B(0, ejz + ".BeforeOpenDocument.PDFDocument", fqi);
				// Rewound so that each open, including a nested reopen from BeginEdit, starts at
				// the beginning of fqj.
				SBStreams.__Global.SetStreamPosition(fqj, 0L);
				fqi.Open(fqj);
				B(0, ejz + ".AfterOpenDocument.PDFDocument", fqi);
			}
			catch (Exception exception)
			{
				// Unlike OpenSigningDocument, G and TMn.Gi are not called here. BeginEdit's
				// first-open path calls them in its own catch.
				object temp = fqi;
				Jx.xg(ref temp);
				fqi = (SBPDF.TElPDFDocument) temp;
				temp = frc;
				Jx.xg(ref temp);
				frc = (SBCustomCertStorage.TElCustomCertStorage) temp;
				ie.q(exception, "Failed to load the file");
			}
		}

		/// <summary>
		/// Saves or starts the asynchronous operation and releases the document opened in edit mode.
		/// </summary>
		private SBDC.TElDCAsyncState CloseDocument(bool save, bool asyncMode)
		{
			SBDC.TElDCAsyncState state = null;
			// Returns null at once when no document is open, so EndEdit can call it again after an
			// earlier inner close.
			if (fqi == null) return state;
			SBDC.TSBDCAsyncSignMethod signMethod;
			SBDCSec.TElDCClientPSKRequestSignatureHandler signatureHandler;
			SBDCSec.TElDCParameters parameters;
			object temp;
			try
			{
				try
				{
					if (save) B();
					// The async initiation and Close branches match FinalizeSigning. Changes must
					// be made in both.
					if (asyncMode && save)
					{
						signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						if (ena.q() == 1) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7; else
						if (ena.q() == 0) signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1; else Jx.w(0x100002, "Unsupported async sign method");
						signatureHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						parameters = new SBDCSec.TElDCParameters();
						try
						{
							signatureHandler.KeyID = ena.w();
							signatureHandler.KeySecret = ena.y();
							if (!string.IsNullOrEmpty(ena.W)) parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(ena.W), 0);
							parameters.AsyncSignMethod = signMethod;
							parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							parameters.SecurityParameters.SignatureHandler = signatureHandler;
							parameters.SecurityParameters.UseAuthenticatedRequests = true;
							parameters.SecurityParameters.HashAlgorithm = ena.x;
							parameters.PublicKeyAlgorithm = ena.N;
							parameters.DocumentID = ena.NJ();
							state = fqi.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(ena.Nx()));
						}
						finally
						{
							temp = parameters;
							Jx.xg(ref temp);
							parameters = (SBDCSec.TElDCParameters) temp;
							temp = signatureHandler;
							Jx.xg(ref temp);
							signatureHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler) temp;
						}
					}
					else
					{
						fqi.Close(save);
					}
				}
				catch (Exception exception)
				{
					save = false;
					ie.q(exception, "Failed to sign the file");
				}
			}
			finally
			{
				// Only the document and frc go through Jx.xg. G and TMn.Gi are left to the
				// outermost EndEdit.
				temp = fqi;
				Jx.xg(ref temp);
				fqi = (SBPDF.TElPDFDocument) temp;
				temp = frc;
				Jx.xg(ref temp);
				frc = (SBCustomCertStorage.TElCustomCertStorage) temp;
			}
			return state;
		}

		/// <summary>
		/// Adds an sRGB output intent with the given subtype unless one is already present.
		/// </summary>
		private void AddOutputIntent(string subtype, SBPDF.TElPDFDocument document)
		{
			// Looks up the catalog's OutputIntents array. When it is missing, a new array is
			// created and set on the catalog by name.
			SBPDFCore.TElPDFArray intents = SBPDFCore.__Global.GetArrayObjectFromDictionary(document.DocumentCatalog, "OutputIntents", false);
			if (intents == null)
			{
				intents = new SBPDFCore.TElPDFArray(document.PDFFile);
				intents.Render = true;
				document.DocumentCatalog.SetItemByName("OutputIntents", (SBPDFCore.TElPDFObject) intents);
			}
			SBPDFCore.TElPDFObject profile = null;
			bool found = false;
			SBPDFCore.TElPDFDictionary intent;
			// Scans for an OutputIntent dictionary with the same S subtype. Along the way it keeps
			// the DestOutputProfile of the last OutputIntent seen, so a new intent can reference
			// that profile instead of adding another copy. Example: with a GTS_PDFA1 intent
			// present, adding GTS_PDFX reuses its profile reference.
			for (int i = 0; i < intents.Count; i++)
			{
				if (intents[i] is SBPDFCore.TElPDFDictionary)
				{
					intent = intents[i] as SBPDFCore.TElPDFDictionary;
					if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "Type", "", false) == "OutputIntent")
					{
						profile = intent.GetItemByName("DestOutputProfile");
						if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "S", "", false) == subtype)
						{
							found = true;
							break;
						}
					}
				}
			}
			if (!found)
			{
				intent = new SBPDFCore.TElPDFDictionary(document.PDFFile);
				intent.Render = true;
				intents.Add(intent);
				int objNumber, genNumber;
				// The existing profile is reused only when it is a reference with a loaded target.
				// Otherwise the built-in profile data is stored as a new compressed stream with N
				// set to 3, and referenced.
				if (profile is SBPDFCore.TElPDFRef && (profile as SBPDFCore.TElPDFRef).Obj != null)
				{
					objNumber = (profile as SBPDFCore.TElPDFRef).ObjNumber;
					genNumber = (profile as SBPDFCore.TElPDFRef).GenNumber;
				}
				else
				{
					SBPDFCore.TElPDFStream stream = SBPDFCore.__Global.CreateStream(document.PDFFile);
					SBPDFCore.__Global.AddIntObjectToDictionary(stream.Dict, "N", 3);
					stream.Stream = SBEncoding.__Global.Base64DecodeArray("AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//");
					SBPDFCore.__Global.CompressStream(stream, false);
					objNumber = 0;
					genNumber = 0;
					document.CreateIndirectObject(stream, ref objNumber, ref genNumber);
				}
				// The new intent gets the profile reference, the OutputIntent type, the requested
				// subtype and fixed sRGB condition strings.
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
		/// Sets an explicit signature policy with a SHA-256 policy hash on the signed message.
		/// </summary>
		private void SetSignaturePolicy(string policyId, string policyUri, string policyHash, SBCMS.TElSignedCMSMessage message, TML props)
		{
			// Mirrors the explicit-policy branch of HandleBeforeSign, but with SHA-256 fixed, the
			// hash text converted by Jx.WU, and a URI qualifier always added.
			message[0].SignaturePolicy.Included = true;
			message[0].SignaturePolicy.Signed = true;
			message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
			message[0].SignaturePolicy.PolicyHash.HashAlgorithm = TTy.BQ("SHA256");
			message[0].SignaturePolicy.PolicyHash.HashValue = Jx.WU(policyHash);
			int qualifier = message[0].SignaturePolicy.AddQualifier();
			message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
			message[0].SignaturePolicy[qualifier].URI = policyUri;
			// A user-notice qualifier is added under the same rule as in HandleBeforeSign.
			if (!string.IsNullOrEmpty(props.Y) || !string.IsNullOrEmpty(props.eod))
			{
				qualifier = message[0].SignaturePolicy.AddQualifier();
				message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
				message[0].SignaturePolicy[qualifier].ExplicitText = props.eod;
				message[0].SignaturePolicy[qualifier].Organization = props.Y;
				int[] noticeNumbers = props.c;
				int count = noticeNumbers != null ? noticeNumbers.Length : 0;
				for (int i = 0; i < count; i++)
				{
					int numberIndex = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
					message[0].SignaturePolicy[qualifier][numberIndex] = props.c[i];
				}
			}
		}

		/// <summary>
		/// Parses "OID=hex value" lines and adds them as attributes; invalid lines are skipped.
		/// </summary>
		private void AddCustomAttributes(uk parser, string text, SBPKCS7Utils.TElPKCS7Attributes attributes)
		{
			// Cleared first because one parser is reused for the signed set and then the unsigned
			// set.
			parser.ov().Clear();
			parser.D(text, "", "=", "\r\n", true);
			for (int i = 0; i < parser.ov().get_Count(); i++)
			{
				try
				{
					// Each line grows Count by one and fills the new slot. A line whose OID or
					// value fails to convert is skipped by the empty catch, and earlier attributes
					// stay. Example: with two attributes present, the next one lands at index 2.
					byte[] oid = SBStrUtils.__Global.StrToOID(parser.ov().I(i).P());
					byte[] value = Jx.WU(parser.ov().I(i).V());
					int index = attributes.Count;
					attributes.Count = index + 1;
					attributes.SetAttribute(index, oid);
					attributes.get_Values(index).Add(value);
				}
				catch (Exception)
				{
				}
			}
		}

		private string GetTextWidth(ii args)
		{
			// Returns "0" for empty text. A missing font name or an unparsable FontSize goes to
			// the invalid-value error.
			string fontName = Jx.xb(args.M("FontName"));
			string text = args.M("Text");
			double fontSize = 0d;
			string fontSizeText = Jx.xb(args.M("FontSize"));
			if (!Jx.xY(fontSizeText))
			{
				try
				{
					fontSize = Jx.WF(fontSizeText);
				}
				catch (Exception exception)
				{
					ie.G(exception, 0x100001, "Invalid value");
				}
			}
			if (Jx.xY(fontName)) Jx.w(0x100001, "Invalid value");
			if (Jx.xY(text)) return "0";
			string result;
			// RTL reversal and Arabic reshaping are applied to the text when the widget properties
			// enable them.
			if (((TML) eng).v.WidgetProps.AutoReverseRTLText && SBStrUtils.__Global.IsRTLText(text)) text = SBStrUtils.__Global.ReverseRTLText(text);
			if (((TML) eng).v.WidgetProps.AutoReshapeArabicSymbols) text = SBStrUtils.__Global.ReshapeArabicSymbols(text);
			SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
			// Standard Type 1 names use the library's width functions. Other fonts are loaded
			// through LoadFont and measured on a glyph subset built for the text. Without FontSize
			// the overloads without a size are used.
			if (standardFont != 0)
			{
				if (!Jx.xY(fontSizeText)) result = this.xh().xe(SBPDF.__Global.GetPDFTextWidth(text, fontSize, standardFont)); else result = this.xh().xe(SBPDF.__Global.GetPDFTextWidth(text, standardFont));
			}
			else
			{
				SBOpenTypeFont.TElOTFFileInfo font = LoadFont(fontName);
				SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(font);
				try
				{
					subset.AppendText(text);
					subset.PrepareGlyphs();
					if (!Jx.xY(fontSizeText)) result = this.xh().xe(subset.GetTextWidth(text, fontSize)); else result = this.xh().xe(subset.GetTextWidth(text));
				}
				finally
				{
					object temp = subset;
					Jx.xg(ref temp);
					subset = (SBOpenTypeFont.TElOTFSubset) temp;
				}
			}
			return result;
		}

		private bool IsAllGlyphsAvailable(ii args)
		{
			string fontName = Jx.xb(args.M("FontName"));
			string text = args.M("Text");
			if (Jx.xY(fontName)) Jx.w(0x100001, "Invalid value");
			// Empty text and standard Type 1 fonts always report true. Other fonts are checked on
			// a subset built for the text.
			if (Jx.xY(text)) return true;
			bool result;
			SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
			if (standardFont != 0) result = true;
			else
			{
				SBOpenTypeFont.TElOTFFileInfo font = LoadFont(fontName);
				SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(font);
				try
				{
					subset.AppendText(text);
					subset.PrepareGlyphs();
					result = subset.IsAllGlyphsAvailable();
				}
				finally
				{
					object temp = subset;
					Jx.xg(ref temp);
					subset = (SBOpenTypeFont.TElOTFSubset) temp;
				}
			}
			return result;
		}

		private string GetSystemFontNames()
		{
			// Fills the list from TMn.GF on first use. Each name is followed by CRLF, and an empty
			// list gives an empty string.
			if (this.systemFonts == null)
			{
				this.systemFonts = new SBStringList.TElStringList();
				TMn.GF(this.systemFonts);
			}
			string result = "";
			for (int i = 0; i < this.systemFonts.Count; i++)
			{
				result = result + this.systemFonts.Name(i) + "\r\n";
			}
			return result;
		}

		private int AddImage(ii args)
		{
			// Builds an image from ImageData, width, height and a type of jpeg2000, jpeg or
			// custom, plus optional bits per component, color space and interpolation ("true" or
			// "1"). Parse errors go to ie.G with the invalid-value code.
			SBPDF.TElPDFImage image = new SBPDF.TElPDFImage();
			double posX, posY, width, height;
			string value;
			int result;
			try
			{
				posX = 0d;
				posY = 0d;
				width = 0d;
				height = 0d;
				try
				{
					image.Data = ku.J(args.M("ImageData"));
					image.Width = Jx.Wj(Jx.xb(args.M("ImageWidth")));
					image.Height = Jx.Wj(Jx.xb(args.M("ImageHeight")));
					value = Jx.xb(args.M("ImageType"));
					if (Jx.P(value, "jpeg2000")) image.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000; else if (Jx.P(value, "jpeg")) image.ImageType = SBPDF.TSBPDFImageType.pitJPEG; else if (Jx.P(value, "custom")) image.ImageType = SBPDF.TSBPDFImageType.pitCustom; else Jx.w(0x100001, "Invalid value");
					value = Jx.xb(args.M("ImageBitsPerComponent"));
					if (!Jx.xY(value)) image.BitsPerComponent = Jx.Wj(value);
					value = Jx.xb(args.M("ImageColorSpace"));
					if (!Jx.xY(value)) image.ColorSpaceType = TMn.R(value);
					value = Jx.xb(args.M("ImageInterpolate"));
					if (!Jx.xY(value)) image.Interpolate = Jx.P(value, "true") || value == "1";
					posX = Jx.WF(Jx.xb(args.M("X")));
					posY = Jx.WF(Jx.xb(args.M("Y")));
					width = Jx.WF(Jx.xb(args.M("Width")));
					height = Jx.WF(Jx.xb(args.M("Height")));
				}
				catch (Exception exception)
				{
					ie.G(exception, 0x100001, "Invalid value");
				}
				// The result is the CustomText count read just before the image is added.
				result = this.widget.A.WidgetProps.CustomText.Count;
				this.widget.A.WidgetProps.AddImage(image, posX, posY, width, height);
			}
			catch (Exception exception)
			{
				// On failure the image goes through Jx.xg and 0 is returned.
				object temp = image;
				Jx.xg(ref temp);
				image = (SBPDF.TElPDFImage) temp;
				ie.G(exception, 0x100001, "Invalid value");
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Factory for the component. xz reports TMD, Q builds a TMD for an owner and context, and
		/// Instance is the shared object xh returns.
		/// </summary>
		public class Ej : TMq.EF
		{
			internal static readonly TMD.Ej Instance = new TMD.Ej();

			public override System.Type xz() => typeof(TMD);

			public override object Q(object owner, object context) => new TMD(owner, context);
		}
	}
}
