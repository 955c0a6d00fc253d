/*
 * Signs PDF documents and updates existing signatures using a TElPDFDocument held in fnw and a
 * TElPDFAdvancedPublicKeySecurityHandler configured from this component's settings. There are two
 * ways in. The one-shot path (SignDocument) opens the input stream fnx, adds the signature,
 * configures it, and finishes through FinishSigning in a single call. The edit path starts with
 * the Open action, which calls BeginEdit and keeps fnw open under the nesting counter foe;
 * SignInEditMode, Update and the attach actions then work on that open document until the Close
 * action's EndEdit saves it. Asynchronous signing is split in two: SignAsyncBegin serialises a
 * TElDCAsyncState, and SignAsyncEnd completes that state against fnx. Named properties and named
 * actions go through EQ, S and W, and each falls back to the base class for names it does not
 * know.
 */
using System;
using System.IO;

namespace velsaNo
{
	/// <summary>
	/// Signer component tagged "PDFSigner", the same text the constructor stores in ems as the
	/// prefix for every tagged U call. Its public actions are the ae-tagged methods near the end of
	/// the class.
	/// </summary>
	[aU("PDFSigner", 2050, "")]
	public class JVJ : JHz
	{
		/// <summary>
		/// Timestamp client built in Initialize. Every signing or update path that sets
		/// handler.TSPClient to a non-null value uses this one instance, after first calling its l
		/// method with the server and hash settings for that request.
		/// </summary>
		protected lT tspClient;

		/// <summary>
		/// Handler for the one signature SignInEditMode may add per edit session. While it is
		/// non-null, a second SignInEditMode call is rejected; the Close action passes it through
		/// aT.j when the session ends.
		/// </summary>
		protected SBPAdES.TElPDFAdvancedPublicKeySecurityHandler editHandler;

		/// <summary>
		/// Widget appearance settings. Initialize binds its f to the x_ of the JHo behind eqd, so
		/// text and images added through widget.f land in the same WidgetProps that EQ and S reach
		/// through info.x_.
		/// </summary>
		protected JHl widget;

		/// <summary>
		/// When true, FillRevocationInfo copies the known certificates, CRLs and OCSP responses
		/// into the handler's CustomRevocationInfo. It also changes how AutoCollectRevocationInfo
		/// is chosen for LTV and last-signature updates.
		/// </summary>
		protected bool includeRevocationInfo;

		/// <summary>
		/// Defaults to true. SetSignatureType rejects signature types 4, 5 and 8 while this is
		/// false.
		/// </summary>
		protected bool deepValidation;

		/// <summary>
		/// User choice for automatic revocation collection; the signing paths override it for
		/// several signature types (see SignDocument).
		/// </summary>
		protected bool autoCollectRevocationInfo;

		/// <summary>
		/// Copied to IncludeRevocationInfoToAdbeAttribute. For signature types 4 and 5, it also
		/// decides whether automatic revocation collection is enabled at all.
		/// </summary>
		protected bool includeRevInfoToAdbe;

		/// <summary>
		/// Library enum, exposed as the integers 0 to 3 through M and K.
		/// </summary>
		protected SBPAdES.TSBPAdESSignatureSizeEstimationStrategy sizeEstimationStrategy;

		/// <summary>
		/// Used by the handler only when the size estimation strategy is psesPredefinedSize.
		/// </summary>
		protected int predefinedSignatureSize;

		protected int extraSpace;

		protected bool ignoreTimestampFailure;

		/// <summary>
		/// Position of the empty signature field to fill; -1 adds a new field. A successful
		/// emptyFullFieldName lookup overwrites it, and the new value stays for later calls.
		/// </summary>
		protected int emptyFieldIndex;

		/// <summary>
		/// Full field name searched for among the empty signature fields before each signature is
		/// added; an empty string skips the search.
		/// </summary>
		protected string emptyFullFieldName;

		/// <summary>
		/// Comma-separated commitment list parsed in BeforeSign, e.g.
		/// "ProofOfOrigin,ProofOfApproval".
		/// </summary>
		protected string commitments;

		/// <summary>
		/// Bit sets converted to and from text by JVr in EQ and S; Initialize gives assemblyOptions
		/// 1, signatureOptions 0 and padesOptions 35.
		/// </summary>
		protected int assemblyOptions;

		protected int signatureOptions;

		protected int padesOptions;

		protected SBPAdES.TSBPAdESExtensionIdentifierMode extensionIdentifierMode;

		protected bool useLegacyVisualStyle;

		protected bool autoRotateSignature;

		/// <summary>
		/// -1 means no transparent colour. S keeps transparentColor and the X/Y pair exclusive: a
		/// colour clears the coordinates, and setting one coordinate fills a missing partner with
		/// 0.
		/// </summary>
		protected int transparentColor;

		protected int transparentColorX;

		protected int transparentColorY;

		protected int transparentColorDelta;

		/// <summary>
		/// The value 2 selects hex encoding of text objects in each signature (UseHexEncoding); any
		/// other value leaves it off.
		/// </summary>
		protected int textObjEncoding;

		/// <summary>
		/// Font cache keyed by the resolved file name, with the TElOTFFileInfo stored as the list
		/// object. LoadFont fills it and FreeLoadedFonts empties it.
		/// </summary>
		protected SBStringList.TElStringList loadedFonts;

		/// <summary>
		/// Created lazily and seeded by JVr.qg when first read by EQ or LoadFont; a FontPaths
		/// assignment through S creates it without that seeding.
		/// </summary>
		protected SBStringList.TElStringList fontPaths;

		/// <summary>
		/// Name-to-file map filled lazily by JVr.qu; LoadFont and GetSystemFontNames read it.
		/// </summary>
		protected SBStringList.TElStringList systemFonts;

		protected bool collectRevInfoForTimestamps;

		/// <summary>
		/// Carries the invisible flag through the SignatureWidgetPrepare step of
		/// PrepareSignatureWidget, so a value set here during that step replaces the flag the
		/// library passed in.
		/// </summary>
		protected bool lastSignatureWidget;

		/// <summary>
		/// "TimestampOnly" (compared case-insensitively) makes Update add a timestamp to the
		/// signature; any other value, including the default "default", makes Update do a full
		/// signature update.
		/// </summary>
		protected string updateKind;

		/// <summary>
		/// Bit 1 adds a GTS_PDFA1 output intent and bit 2 adds a GTS_PDFX one; ApplyDocumentOptions
		/// tests each bit independently.
		/// </summary>
		protected int outputIntents;

		/// <summary>
		/// Restores every setting to its default and rebuilds the widget and timestamp client. The
		/// constructor runs it, and xN runs it again after base.xN.
		/// </summary>
		private void Initialize()
		{
			JVJ self = this;
			// Each existing object passes through aT.j before the field is replaced, so this code
			// can run again on a component that already holds objects.
			object obj = widget;
			aT.j(ref obj);
			widget = (JHl)obj;
			widget = new JHl();
			// Links the widget to the JHo's x_ signature object; SetupWidget and the custom-text
			// methods depend on this shared reference.
			widget.f = ((JHo)(object)eqd).x_;
			// WidgetCallback has an empty body.
			widget.lZ(new zT(WidgetCallback));
			obj = tspClient;
			aT.j(ref obj);
			tspClient = (lT)obj;
			// The client's hooks are pointed back at this component's I, P and S members so that
			// timestamp needs and errors come back through it.
			tspClient = new lT();
			tspClient.I(new lc(I));
			tspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(P);
			tspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(S);
			// These three fields are not recreated here; LoadFont, EQ, S, GetSystemFontNames and
			// SignInEditMode create them when they are first needed.
			obj = systemFonts;
			aT.j(ref obj);
			systemFonts = (SBStringList.TElStringList)obj;
			obj = fontPaths;
			aT.j(ref obj);
			fontPaths = (SBStringList.TElStringList)obj;
			obj = editHandler;
			aT.j(ref obj);
			editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
			// Cached fonts belong to the previous configuration, so they are dropped along with
			// the other objects.
			self.FreeLoadedFonts();
			includeRevocationInfo = false;
			// On by default because the LTV types 4, 5 and 8 refuse to sign without it.
			deepValidation = true;
			autoCollectRevocationInfo = true;
			includeRevInfoToAdbe = false;
			sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
			predefinedSignatureSize = 0;
			extraSpace = 0;
			ignoreTimestampFailure = false;
			// -1 means "append a new signature field" until a field name or index is set.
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
			// Anything but "TimestampOnly" gives a full update, so this default selects the
			// full-update branch in Update.
			updateKind = "default";
			outputIntents = 0;
		}

		/// <summary>
		/// Rebuilds revInfo from the component's collected material. It clears revInfo, copies the
		/// certificates from enf through JfM.H, then appends one CRL per item in enh and one OCSP
		/// response per item in enj, in collection order.
		/// </summary>
		protected void FillRevocationInfo(SBPDF.TElPDFPublicKeyRevocationInfo revInfo)
		{
			byte[] buffer = null;
			// Clearing first means repeated calls on the same handler replace the previous data
			// instead of adding duplicates.
			revInfo.Clear();
			JfM.H(enf, revInfo.Certificates, false, true);
			// The do/while runs indices 0 to Count-1. With 2 CRLs, count becomes 1, is raised to
			// 2, and the body runs for indices 0 and 1; with none, count is -1 and the guard skips
			// the body.
			int count = enh.get_Count() - 1;
			int index = 0;
			int added;
			if (index <= count)
			{
				count++;
				do
				{
					// AddCRL returns the new slot's index, and Assign copies the CRL held in the
					// item's t_ into that slot.
					added = revInfo.AddCRL();
					revInfo[added].Assign(enh.I(index).t_);
					index++;
				}
				while (index != count);
			}
			count = enj.get_Count() - 1;
			index = 0;
			if (index <= count)
			{
				count++;
				do
				{
					added = revInfo.AddOCSPResponse();
					// Two-pass save: the first SaveBasic call on an empty buffer reports the
					// needed length in size, the buffer is grown, the second call writes the
					// bytes, and the last SetLength trims the buffer to the length actually
					// written.
					int size = 0;
					SBUtils.__Global.SetLength(ref buffer, size);
					enj.e(index).U.SaveBasic(ref buffer, 0, ref size);
					SBUtils.__Global.SetLength(ref buffer, size);
					enj.e(index).U.SaveBasic(ref buffer, 0, ref size);
					SBUtils.__Global.SetLength(ref buffer, size);
					revInfo.set_OCSPResponses(added, buffer);
					index++;
				}
				while (index != count);
			}
		}

		/// <summary>
		/// Opens fnx into a new TElPDFDocument for one-shot signing. ReopenDocument and
		/// LoadDocument repeat the same wiring, so a change here usually has to be made in all
		/// three.
		/// </summary>
		protected void OpenDocument()
		{
			JVJ self = this;
			// foc is cleared at the start of every open, so only changes made after this point
			// count as modifications.
			foc = false;
			eqd.lC();
			// fnx is the stream that Open reads and that Close later writes through; fny is set to
			// true alongside it.
			fnx = JVr.p(emt, emu, emv, emz, foi);
			fny = true;
			fnw = new SBPDF.TElPDFDocument();
			try
			{
				// These settings and event hooks must be in place before Open, because opening an
				// encrypted file can already raise OnDecryptionInfoNeeded and temporary-stream
				// requests.
				fnw.DecryptionMode = 2;
				fnw.OwnActivatedSecurityHandlers = true;
				fnw.Adobe8Compatibility = false;
				fnw.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((JHz)this).s);
				fnw.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(I);
				fnw.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(I);
				// Routes every widget the library prepares through PrepareSignatureWidget, so
				// visibility and appearance are decided there.
				fnw.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(this.PrepareSignatureWidget);
				// U receives fnw tagged before and after Open, with names prefixed by ems.
				self.U(0, string.Concat(ems, ".BeforeOpenDocument.PDFDocument"), (object)fnw);
				fnw.Open(fnx);
				self.U(0, string.Concat(ems, ".AfterOpenDocument.PDFDocument"), (object)fnw);
			}
			catch (System.Exception ex)
			{
				// On failure, fnw and foq pass through aT.j, ((JHz)self).f(false) and JVr.qr(foi)
				// run, and the exception goes to zq.Ep with a load message.
				object obj = fnw;
				aT.j(ref obj);
				fnw = (SBPDF.TElPDFDocument)obj;
				((JHz)self).f(false);
				obj = foq;
				aT.j(ref obj);
				foq = (SBCustomCertStorage.TElCustomCertStorage)obj;
				JVr.qr(foi);
				zq.Ep(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Ends a one-shot sign. With save and no async, fnw.Close(save) writes the document. With
		/// save and async, a DC async operation is started and its state is returned instead. The
		/// finally always processes fnw and foq and runs f(save) and JVr.qr(foi).
		/// </summary>
		protected SBDC.TElDCAsyncState FinishSigning(bool save, bool async)
		{
			JVJ self = this;
			SBDC.TElDCAsyncState state = null;
			try
			{
				try
				{
					// b runs only when the document is to be written.
					if (save)
					{
						self.b();
					}
					// Async only applies to a save; async with save false falls through to
					// fnw.Close(false).
					if (async && save)
					{
						// epy.PI() picks the DC method: 1 gives asmPKCS7, 0 gives asmPKCS1, and
						// any other value goes to aT.Ed with the unsupported-method message.
						SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						if (epy.PI() == 1)
						{
							signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
						}
						else if (epy.PI() == 0)
						{
							signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						}
						else
						{
							aT.Ed(1048578, "Unsupported async sign method");
						}
						// The pre-shared-key handler signs the DC request with epy's key ID and
						// secret; UseAuthenticatedRequests below makes the request use it.
						SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
						try
						{
							pskHandler.KeyID = epy.h();
							pskHandler.KeySecret = epy.G();
							// A null or empty epy.fac adds nothing; otherwise it is sent as the
							// "neocps" parameter, UTF-8 encoded.
							string extra = epy.fac;
							int extraLength;
							if (extra != null)
							{
								extraLength = extra.Length;
							}
							else
							{
								extraLength = 0;
							}
							if (extraLength > 0)
							{
								parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(epy.fac), 0);
							}
							parameters.AsyncSignMethod = signMethod;
							parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							parameters.SecurityParameters.SignatureHandler = pskHandler;
							parameters.SecurityParameters.UseAuthenticatedRequests = true;
							parameters.SecurityParameters.HashAlgorithm = epy.faa;
							parameters.PublicKeyAlgorithm = epy.fab;
							parameters.DocumentID = epy.PO();
							// Returns the async state in place of writing the document;
							// SignDocument serialises it with SaveAsyncState.
							state = fnw.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(epy.PP()));
						}
						finally
						{
							// Both DC helper objects pass through aT.j whether or not
							// InitiateAsyncOperation succeeded.
							object obj = parameters;
							aT.j(ref obj);
							parameters = (SBDCSec.TElDCParameters)obj;
							obj = pskHandler;
							aT.j(ref obj);
							pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
						}
					}
					else
					{
						fnw.Close(save);
					}
				}
				catch (System.Exception ex)
				{
					// A failed sign flips save to false before the finally, so f receives false
					// and the caller sees no successful save.
					save = false;
					zq.Ep(ex, "Failed to sign the file");
				}
			}
			finally
			{
				// CloseDocument repeats this async block but leaves out the f and JVr.qr calls;
				// keep the two in step.
				object obj = fnw;
				aT.j(ref obj);
				fnw = (SBPDF.TElPDFDocument)obj;
				((JHz)self).f(save);
				obj = foq;
				aT.j(ref obj);
				foq = (SBCustomCertStorage.TElCustomCertStorage)obj;
				JVr.qr(foi);
			}
			return state;
		}

		/// <summary>
		/// Starts or nests an edit session. At depth 0 it records in fod whether this session
		/// opened the document, loads fnx when open is set, and runs the post-open steps. At deeper
		/// levels it only reloads when fnw is gone. foe is raised once per normal return, so each
		/// BeginEdit needs a matching EndEdit.
		/// </summary>
		protected void BeginEdit(bool open)
		{
			JVJ self = this;
			// foe counts the open BeginEdit calls; 0 means no session is active.
			if (foe == 0)
			{
				eqd.lC();
				// fod tells EndEdit whether it must close the document when the count returns to
				// 0.
				fod = open;
				foc = false;
				if (open)
				{
					fnx = JVr.p(emt, emu, emv, emz, foi);
					fny = true;
					// If loading fails, f(false) and JVr.qr(foi) run, the exception is rethrown
					// unchanged, and foe is not raised.
					try
					{
						self.LoadDocument();
					}
					catch (System.Exception)
					{
						((JHz)self).f(false);
						JVr.qr(foi);
						throw;
					}
				}
				else
				{
					aT.j();
				}
				// Same post-open sequence as SignDocument and ReopenDocument (n, U, j, o, then t
				// when ept is set and eqa has entries); keep the order in step.
				try
				{
					self.n();
					((JHz)self).U();
					((JHz)self).j();
					self.o();
					if (ept && eqa.get_Count() > 0)
					{
						self.t();
					}
				}
				catch (aY)
				{
					throw;
				}
				catch (System.Exception ex)
				{
					zq.Ep(ex, "Failed to load the file");
				}
			}
			else
			{
				// A nested call that asks to open is only valid when the outer session was itself
				// opened with open=true.
				if (!fod && open)
				{
					aT.Ed(1048579, "The component is not in edit mode");
				}
				// Reloads from fnx when zq.ka(fnw) is false; LoadDocument rewinds fnx to position
				// 0 before reading it.
				if (!zq.ka(fnw))
				{
					self.LoadDocument();
					try
					{
						self.n();
						((JHz)self).U();
						((JHz)self).j();
						self.o();
					}
					catch (aY)
					{
						throw;
					}
					catch (System.Exception ex)
					{
						zq.Ep(ex, "Failed to load the file");
					}
				}
			}
			// Raised only after a normal return, on both the outer and the nested branches.
			foe++;
		}

		/// <summary>
		/// Closes one edit level and returns any async state. Example: Open raises foe to 1, and
		/// Update's BeginEdit raises it to 2. Update's EndEdit lowers it to 1, and because Update
		/// set foc and async is false, it leaves the document open. The Close action's EndEdit then
		/// reaches 0 and saves through CloseDocument.
		/// </summary>
		protected SBDC.TElDCAsyncState EndEdit(bool save, bool async)
		{
			JVJ self = this;
			// Decremented first, so the branches below test the level after this call.
			foe--;
			SBDC.TElDCAsyncState state = null;
			if (foe == 0)
			{
				// Only the session that opened the document closes it; f(save) and JVr.qr(foi) run
				// even when CloseDocument throws.
				if (fod)
				{
					try
					{
						state = self.CloseDocument(save, async);
					}
					finally
					{
						((JHz)self).f(save);
						JVr.qr(foi);
					}
					fod = false;
				}
				else
				{
					aT.j();
				}
			}
			else if (foe > 0)
			{
				// Inside a nested level, an unmodified document (foc false) or an async request is
				// closed right away; modified documents are left for the outer level.
				if (!foc || async)
				{
					state = self.CloseDocument(save, async);
				}
			}
			// An EndEdit without a matching BeginEdit takes foe from 0 to -1, skips both branches
			// and lands here, so the counter never stays negative.
			if (foe < 0)
			{
				foe = 0;
			}
			return state;
		}

		/// <summary>
		/// Saves the current document and reopens it from fnx. b and Close(true) write it, a fresh
		/// TElPDFDocument is wired like OpenDocument, fnx is read again from position 0, and the
		/// post-open steps rerun. The signing paths use it between writing a signature and updating
		/// it, so the update sees the saved signature.
		/// </summary>
		protected void ReopenDocument()
		{
			JVJ self = this;
			try
			{
				// b runs before Close(true), matching the save order in FinishSigning and
				// CloseDocument.
				self.b();
				fnw.Close(true);
				object obj = fnw;
				aT.j(ref obj);
				fnw = (SBPDF.TElPDFDocument)obj;
				// The old document passes through aT.j before the replacement is created, so each
				// event hook below is attached only to the new instance.
				fnw = new SBPDF.TElPDFDocument();
				fnw.DecryptionMode = 2;
				fnw.OwnActivatedSecurityHandlers = true;
				fnw.Adobe8Compatibility = false;
				fnw.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((JHz)this).s);
				fnw.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(I);
				fnw.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(I);
				fnw.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(this.PrepareSignatureWidget);
				self.U(0, string.Concat(ems, ".BeforeOpenDocument.PDFDocument"), (object)fnw);
				// Close leaves the stream at its end, so without rewinding, Open would start
				// reading at the wrong place.
				fnx.Position = 0L;
				fnw.Open(fnx);
				self.U(0, string.Concat(ems, ".AfterOpenDocument.PDFDocument"), (object)fnw);
			}
			catch (System.Exception ex)
			{
				zq.Ep(ex, "Failed to sign the file");
			}
			// These steps run after the try block, also after zq.Ep has handled an open failure.
			self.n();
			((JHz)self).U();
			((JHz)self).j();
			self.o();
		}

		/// <summary>
		/// Updates the newest signature (index SignatureCount-1) in place. Its existing PAdES
		/// handler is given the component's validation and revocation settings, then Update is
		/// called. The signing paths use it to extend a just-written type 4 or 5 signature.
		/// </summary>
		protected void UpdateLastSignature()
		{
			JVJ self = this;
			// An empty document has no last signature, so the index check fails at once.
			if (fnw.SignatureCount == 0)
			{
				aT.Ed(1048577, "Index out of bounds");
			}
			SBPDF.TElPDFSignature signature = fnw.get_Signatures(fnw.SignatureCount - 1);
			// Signatures that use another handler type are refused with the "Cannot update"
			// message.
			if (!((object)signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
			{
				aT.Ed(26214409, "Cannot update this type of signature");
			}
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			self.SetupHandler(handler, false);
			handler.PAdESOptions = padesOptions;
			handler.ExtensionIdentifierMode = extensionIdentifierMode;
			// Without includeRevocationInfo, revocation data must be fetched automatically, so the
			// user setting is ignored. Example: includeRevocationInfo false and
			// autoCollectRevocationInfo false still give true.
			if (!includeRevocationInfo)
			{
				handler.AutoCollectRevocationInfo = true;
			}
			else
			{
				handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
			}
			// Forced on here, unlike AddDocumentTimestamp, which takes the value from eoc.
			handler.ForceCompleteChainValidation = true;
			handler.IgnoreChainValidationErrors = eod;
			handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
			handler.DeepValidation = deepValidation;
			handler.OfflineMode = eob;
			// Filled last, so the handler's settings above are already in place when the custom
			// data is added.
			if (includeRevocationInfo)
			{
				self.FillRevocationInfo(handler.CustomRevocationInfo);
			}
			// Tagged U calls expose the signature and handler before Update; any failure goes to
			// zq.kW.
			try
			{
				self.U(0, string.Concat(ems, ".BeforeUpdate.PdfSignature"), (object)signature);
				self.U(0, string.Concat(ems, ".BeforeUpdate.SecurityHandler"), (object)handler);
				signature.Update();
			}
			catch (System.Exception ex)
			{
				zq.kW(ex);
			}
		}

		/// <summary>
		/// Adds a document-timestamp signature to fnw and configures it with the given server and
		/// handler. The timestamp itself is only produced when the caller saves the document, which
		/// happens in ReopenDocument or EndEdit. The invisible flag decides both the widget and the
		/// hash fallback.
		/// </summary>
		protected void AddDocumentTimestamp(string server, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool invisible)
		{
			JVJ self = this;
			// The server is required; aT.Ed receives the "No timestamp server specified" message
			// when aT.a(server) holds.
			if (aT.a(server))
			{
				aT.Ed(26214411, "No timestamp server specified");
			}
			Ey("BeforeDocumentTimestamp", "");
			JHo info = (JHo)(object)eqd;
			// Always appends a new signature; a document timestamp never fills an empty field.
			int index = fnw.AddSignature();
			SBPDF.TElPDFSignature signature = fnw.get_Signatures(index);
			// The type is set before SetupHandler, and SetupHandler runs with external false, so
			// no remote-signing hook is attached.
			handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
			self.SetupHandler(handler, false);
			signature.Handler = handler;
			if ((SBStrUtils.__Global.StringStartsWith(server, "http://", true) || SBStrUtils.__Global.StringStartsWith(server, "https://", true)) || SBStrUtils.__Global.StringStartsWith(server, "virtual://", true))
			{
				// For a visible timestamp, an empty epn falls back to eqd.lw(); an invisible one
				// keeps epn even when it is empty.
				string hashAlgorithm = epn;
				if (aT.a(hashAlgorithm) && !invisible)
				{
					hashAlgorithm = eqd.lw();
				}
				tspClient.l(server, hashAlgorithm, "", 28932);
				handler.TSPClient = tspClient;
			}
			else
			{
				aT.Ed(1048584, "Unsupported timestamp type");
			}
			// Read from tspClient after l has configured it, so the handler hashes with the
			// algorithm the timestamp request will use.
			handler.HashAlgorithm = tspClient.HashAlgorithm;
			// A visible timestamp gets a widget from SetupWidget; an invisible one is marked
			// Invisible and has no appearance set up.
			if (!invisible)
			{
				self.SetupWidget(signature);
			}
			else
			{
				signature.Invisible = true;
			}
			// Output intents and assembly options are applied on every signature added, both here
			// and in the signing paths.
			self.ApplyDocumentOptions(fnw);
			handler.PAdESOptions = padesOptions;
			handler.ExtensionIdentifierMode = extensionIdentifierMode;
			signature.Options = signatureOptions;
			signature.UseHexEncoding = textObjEncoding == 2;
			// A null or empty custom name from info.rJ() falls back to the fixed filter name in
			// the else branch; the same rule is used in every signing path.
			string customName = info.rJ();
			int customNameLength;
			if (customName != null)
			{
				customNameLength = customName.Length;
			}
			else
			{
				customNameLength = 0;
			}
			if (customNameLength > 0)
			{
				handler.CustomName = info.rJ();
			}
			else
			{
				handler.CustomName = "Adobe.PPKLite";
			}
			// Unlike SignDocument, the user's auto-collect setting is used here without any
			// override by signature type.
			handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
			handler.IgnoreChainValidationErrors = eod;
			handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
			if (includeRevocationInfo)
			{
				self.FillRevocationInfo(handler.CustomRevocationInfo);
			}
			handler.OfflineMode = eob;
			handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbe;
			handler.DeepValidation = deepValidation;
			// Taken from eoc here, whereas UpdateLastSignature forces it to true.
			handler.ForceCompleteChainValidation = eoc;
			handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
			handler.PredefinedSignatureSize = predefinedSignatureSize;
			handler.IgnoreTimestampFailure = ignoreTimestampFailure;
			signature.ExtraSpace = extraSpace;
			// Stamped with the current UTC time at configuration, not at save.
			signature.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
		}

		/// <summary>
		/// One-shot signing, also used to begin async signing. It opens the document, builds a new
		/// handler, applies the certificate and type rules, adds and configures the signature, and
		/// for types 4 and 5 saves, reopens and updates it. The finally hands signed and async to
		/// FinishSigning. The return value is the serialised async state, or an empty string when
		/// there is none.
		/// </summary>
		protected string SignDocument(bool external, bool async)
		{
			JVJ self = this;
			string result = null;
			try
			{
				// emy is reset at the start of each sign, as in the other public operations.
				emy = aT.P();
				JHo info = (JHo)(object)eqd;
				eqd.lC();
				SBPDF.TElPDFSignature signature = null;
				bool signed = false;
				// Opens a fresh copy of fnx. This path does not use edit mode, so BeginEdit and
				// foe are not involved.
				self.OpenDocument();
				try
				{
					// The handler belongs to this call and passes through aT.j in the finally
					// after FinishSigning.
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
					try
					{
						try
						{
							self.n();
							((JHz)self).U();
							((JHz)self).j();
							self.o();
							if (ept && eqa.get_Count() > 0)
							{
								self.t();
							}
							bool noCertificate = false;
							// The private-key check applies only to plain synchronous signing
							// where info.rx() is not 3 and info.rO() is false. A null epu is not
							// rejected here; it only marks noCertificate.
							if (!external && !async && !(info.rx() == 3) && !info.rO())
							{
								if (epu == null)
								{
									noCertificate = true;
								}
								if (epu != null && !epu.sT().PrivateKeyExists)
								{
									aT.Ed(1048581, "The certificate does not have an associated private key");
								}
							}
							// Type 3 (document timestamp only) cannot be combined with external or
							// async signing.
							if ((external || async) && info.rx() == 3)
							{
								aT.Ed(26214410, "The signature type is not supported with DC");
							}
							// Async signing cannot produce types 4 and 5, because those need the
							// reopen-and-update steps, which run synchronously.
							if ((async && info.rx() == 2) && (info.rk() == 4 || info.rk() == 5))
							{
								aT.Ed(26214410, "The signature type is not supported with DC");
							}
							// With no certificate, signed takes foc's value: the document is saved
							// only if something marked it modified after OpenDocument cleared foc;
							// otherwise aT.Ed receives the no-certificate message.
							if (!noCertificate)
							{
								self.SetupHandler(handler, external);
								// Takes the first exact match. Example: empty fields "Sig1" and
								// "Approver" with the name "Approver" set emptyFieldIndex to 1.
								// With no match, the previous index stays.
								if (!aT.a(emptyFullFieldName))
								{
									int last = fnw.EmptySignatureFieldCount - 1;
									int fieldIndex = 0;
									if (fieldIndex <= last)
									{
										last++;
										do
										{
											if (fnw.get_EmptySignatureFields(fieldIndex).FullFieldName == emptyFullFieldName)
											{
												emptyFieldIndex = fieldIndex;
												break;
											}
											fieldIndex++;
										}
										while (fieldIndex != last);
									}
								}
								int signatureIndex;
								// -1 appends a new signature field; a value of 0 or more signs the
								// empty field at that index.
								if (emptyFieldIndex < 0)
								{
									signatureIndex = fnw.AddSignature();
								}
								else
								{
									signatureIndex = fnw.AddSignature(emptyFieldIndex);
								}
								signature = fnw.get_Signatures(signatureIndex);
								signature.Handler = handler;
								// The widget and document options are applied before the handler
								// details, matching AddDocumentTimestamp.
								self.SetupWidget(signature);
								self.ApplyDocumentOptions(fnw);
								handler.PAdESOptions = padesOptions;
								handler.ExtensionIdentifierMode = extensionIdentifierMode;
								signature.Options = signatureOptions;
								signature.UseHexEncoding = textObjEncoding == 2;
								string customName = info.rJ();
								int customNameLength;
								if (customName != null)
								{
									customNameLength = customName.Length;
								}
								else
								{
									customNameLength = 0;
								}
								if (customNameLength > 0)
								{
									handler.CustomName = info.rJ();
								}
								else
								{
									handler.CustomName = "Adobe.PPKLite";
								}
								handler.OfflineMode = eob;
								// The hash comes from eqd.lw() through JfV.kj and may be replaced
								// below by the timestamp client's algorithm.
								handler.HashAlgorithm = JfV.kj(eqd.lw());
								handler.UsePSS = info.r;
								// qq(true) runs before epx is read, so the certificate storage is
								// already prepared when it is handed to the handler.
								self.qq(true);
								handler.CertStorage = epx;
								// For PSS, JfV.q gets the first certificate in storage together
								// with epz and info.lw(); with an empty storage this step is
								// skipped.
								if (info.r && epx.Count > 0)
								{
									JfV.q(epx[0], epz, info.lw());
								}
								// May attach BeforeSign, which adds the policy, commitments and
								// custom attributes to the CMS message.
								self.SetSignatureType(info, ref handler);
								// Same server scheme rule as AddDocumentTimestamp; with no server,
								// the handler's TSPClient is set to null.
								if (!aT.a(epm))
								{
									if ((SBStrUtils.__Global.StringStartsWith(epm, "http://", true) || SBStrUtils.__Global.StringStartsWith(epm, "https://", true)) || SBStrUtils.__Global.StringStartsWith(epm, "virtual://", true))
									{
										tspClient.l(epm, epn, self.ks().lw(), 28932);
										handler.TSPClient = tspClient;
									}
									else
									{
										aT.Ed(1048584, "Unsupported timestamp type");
									}
									// For the signature type with value 2, the handler's hash is
									// realigned with the one the timestamp client was configured
									// for.
									if ((int)handler.PAdESSignatureType == 2)
									{
										handler.HashAlgorithm = tspClient.HashAlgorithm;
									}
								}
								else
								{
									handler.TSPClient = null;
								}
								// Runs before the AutoCollect choice below, so both the custom
								// data and the collection flag are set at signing time.
								if (includeRevocationInfo)
								{
									self.FillRevocationInfo(handler.CustomRevocationInfo);
								}
								handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbe;
								// Auto-collect by type when info.rx() is 2: types 2, 3, 6 and 7
								// turn it off; type 8 without includeRevocationInfo turns it on.
								// Types 4 and 5 follow includeRevInfoToAdbe (off without it; with
								// it, the user setting, or on when includeRevocationInfo is
								// false). Everything else uses the user setting.
								if (info.rx() == 2 && ((info.rk() == 6 || info.rk() == 7) || info.rk() == 2 || info.rk() == 3))
								{
									handler.AutoCollectRevocationInfo = false;
								}
								else if (info.rx() == 2 && !includeRevocationInfo && info.rk() == 8)
								{
									handler.AutoCollectRevocationInfo = true;
								}
								else if (info.rx() == 2 && (info.rk() == 4 || info.rk() == 5))
								{
									if (includeRevInfoToAdbe)
									{
										if (!includeRevocationInfo)
										{
											handler.AutoCollectRevocationInfo = true;
										}
										else
										{
											handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
										}
									}
									else
									{
										handler.AutoCollectRevocationInfo = false;
									}
								}
								else
								{
									handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
								}
								handler.IgnoreChainValidationErrors = eod;
								handler.DeepValidation = deepValidation;
								// The LTV types 4, 5 and 8 always validate the full chain; other
								// types take eoc.
								if (info.rx() == 2 && ((info.rk() == 8 || info.rk() == 4) || info.rk() == 5))
								{
									handler.ForceCompleteChainValidation = true;
								}
								else
								{
									handler.ForceCompleteChainValidation = eoc;
								}
								handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
								handler.PredefinedSignatureSize = predefinedSignatureSize;
								signature.ExtraSpace = extraSpace;
								handler.IgnoreTimestampFailure = ignoreTimestampFailure;
								handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
								// Runs after every handler setting, so a profile's overrides (for
								// example turning off auto-collect) take precedence.
								self.ApplyProfile(handler, signature);
								// Types 4 and 5: the tags fire, the document is saved and
								// reopened, and the newest signature is updated; type 5 then adds
								// an invisible document timestamp, saves, reopens and updates
								// again.
								if (info.rx() == 2 && (info.rk() == 4 || info.rk() == 5))
								{
									self.U(0, string.Concat(ems, ".BeforeSign.PdfSignature"), (object)signature);
									self.U(0, string.Concat(ems, ".BeforeSign.SecurityHandler"), (object)handler);
									self.U(0, string.Concat(ems, ".BeforeSign.PDFDocument"), (object)fnw);
									// The signature has to be written before UpdateLastSignature
									// can extend it, so this reopen must not be moved below the
									// update.
									self.ReopenDocument();
									self.UpdateLastSignature();
									// Type 5 only: the timestamp handler passes through aT.j
									// before the final UpdateLastSignature runs on the reopened
									// document.
									if (info.rk() == 5)
									{
										SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
										try
										{
											self.U(0, string.Concat(ems, ".BeforeTimestamp.SecurityHandler"), (object)timestampHandler);
											self.AddDocumentTimestamp(epm, timestampHandler, true);
											self.ReopenDocument();
										}
										finally
										{
											object obj = timestampHandler;
											aT.j(ref obj);
											timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
										}
										self.UpdateLastSignature();
									}
								}
								signed = true;
							}
							else
							{
								signed = foc;
								if (!foc)
								{
									aT.Ed(1048578, "No signing certificate is provided");
								}
							}
						}
						catch (System.Exception ex)
						{
							// Failures go to zq.kW; the finally below still runs FinishSigning
							// with whatever value signed has reached.
							zq.kW(ex);
						}
					}
					finally
					{
						// For types 4 and 5, these tags fire a second time here, this time against
						// the reopened document.
						if (signed)
						{
							self.U(0, string.Concat(ems, ".BeforeSign.PdfSignature"), (object)signature);
							self.U(0, string.Concat(ems, ".BeforeSign.SecurityHandler"), (object)handler);
							self.U(0, string.Concat(ems, ".BeforeSign.PDFDocument"), (object)fnw);
						}
						// FinishSigning writes the document only when signed is true; it also
						// starts the DC operation when async is set.
						SBDC.TElDCAsyncState state = self.FinishSigning(signed, async);
						object obj = handler;
						aT.j(ref obj);
						handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
						// Only the async path returns a state, serialised by SaveAsyncState; other
						// paths return an empty string.
						if (state != null)
						{
							result = self.SaveAsyncState(state);
							obj = state;
							aT.j(ref obj);
							state = (SBDC.TElDCAsyncState)obj;
						}
						else
						{
							result = "";
						}
					}
				}
				finally
				{
					((oU)self).f();
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.Ep(ex, "Operation failed");
			}
			return result;
		}

		/// <summary>
		/// Edit-mode counterpart of SignDocument. It signs the already open fnw using editHandler
		/// and leaves the save to EndEdit or the Close action. A missing certificate is an
		/// immediate error here, and only the external-with-DC restriction is checked. Setting foc
		/// at the end keeps nested EndEdit calls from closing the document.
		/// </summary>
		protected void SignInEditMode(bool external)
		{
			JVJ self = this;
			// Only one signature per edit session; the Close action clears the way for the next
			// session.
			if (editHandler != null)
			{
				aT.Ed(26214407, "The document has already been signed once during this session");
			}
			try
			{
				JHo info = (JHo)(object)eqd;
				eqd.lC();
				// Unlike SignDocument, a null epu is rejected right away, because there is no foc
				// fallback in edit mode.
				if (!external && !(info.rx() == 3) && !info.rO())
				{
					if (epu == null)
					{
						aT.Ed(1048578, "No signing certificate is provided");
					}
					if (!epu.sT().PrivateKeyExists)
					{
						aT.Ed(1048581, "The certificate does not have an associated private key");
					}
				}
				if (external && info.rx() == 3)
				{
					aT.Ed(26214410, "The signature type is not supported with DC");
				}
				// Stored in the field before it is configured, so a failure later in this method
				// still blocks a retry in the same session.
				editHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				self.SetupHandler(editHandler, external);
				int last;
				int fieldIndex;
				// Same field lookup and index rule as SignDocument; a match also changes
				// emptyFieldIndex for later calls.
				if (!aT.a(emptyFullFieldName))
				{
					last = fnw.EmptySignatureFieldCount - 1;
					fieldIndex = 0;
					if (fieldIndex <= last)
					{
						last++;
						do
						{
							if (fnw.get_EmptySignatureFields(fieldIndex).FullFieldName == emptyFullFieldName)
							{
								emptyFieldIndex = fieldIndex;
								break;
							}
							fieldIndex++;
						}
						while (fieldIndex != last);
					}
				}
				int signatureIndex;
				if (emptyFieldIndex < 0)
				{
					signatureIndex = fnw.AddSignature();
				}
				else
				{
					signatureIndex = fnw.AddSignature(emptyFieldIndex);
				}
				SBPDF.TElPDFSignature signature = fnw.get_Signatures(signatureIndex);
				signature.Handler = editHandler;
				self.SetupWidget(signature);
				self.ApplyDocumentOptions(fnw);
				editHandler.PAdESOptions = padesOptions;
				editHandler.ExtensionIdentifierMode = extensionIdentifierMode;
				signature.Options = signatureOptions;
				signature.UseHexEncoding = textObjEncoding == 2;
				string customName = info.rJ();
				int customNameLength;
				if (customName != null)
				{
					customNameLength = customName.Length;
				}
				else
				{
					customNameLength = 0;
				}
				if (customNameLength > 0)
				{
					editHandler.CustomName = info.rJ();
				}
				else
				{
					editHandler.CustomName = "Adobe.PPKLite";
				}
				editHandler.OfflineMode = eob;
				editHandler.HashAlgorithm = JfV.kj(eqd.lw());
				editHandler.UsePSS = info.r;
				// The configuration from here to ApplyProfile matches SignDocument line for line;
				// keep the two in step.
				self.qq(true);
				editHandler.CertStorage = epx;
				if (info.r && epx.Count > 0)
				{
					JfV.q(epx[0], epz, info.lw());
				}
				self.SetSignatureType(info, ref editHandler);
				if (!aT.a(epm))
				{
					if ((SBStrUtils.__Global.StringStartsWith(epm, "http://", true) || SBStrUtils.__Global.StringStartsWith(epm, "https://", true)) || SBStrUtils.__Global.StringStartsWith(epm, "virtual://", true))
					{
						tspClient.l(epm, epn, self.ks().lw(), 28932);
						editHandler.TSPClient = tspClient;
					}
					else
					{
						aT.Ed(1048584, "Unsupported timestamp type");
					}
					if ((int)editHandler.PAdESSignatureType == 2)
					{
						editHandler.HashAlgorithm = tspClient.HashAlgorithm;
					}
				}
				else
				{
					editHandler.TSPClient = null;
				}
				if (includeRevocationInfo)
				{
					self.FillRevocationInfo(editHandler.CustomRevocationInfo);
				}
				editHandler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbe;
				if (info.rx() == 2 && ((info.rk() == 6 || info.rk() == 7) || info.rk() == 2 || info.rk() == 3))
				{
					editHandler.AutoCollectRevocationInfo = false;
				}
				else if (info.rx() == 2 && !includeRevocationInfo && info.rk() == 8)
				{
					editHandler.AutoCollectRevocationInfo = true;
				}
				else if (info.rx() == 2 && (info.rk() == 4 || info.rk() == 5))
				{
					if (includeRevInfoToAdbe)
					{
						if (!includeRevocationInfo)
						{
							editHandler.AutoCollectRevocationInfo = true;
						}
						else
						{
							editHandler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
						}
					}
					else
					{
						editHandler.AutoCollectRevocationInfo = false;
					}
				}
				else
				{
					editHandler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
				}
				editHandler.IgnoreChainValidationErrors = eod;
				editHandler.DeepValidation = deepValidation;
				if (info.rx() == 2 && ((info.rk() == 8 || info.rk() == 4) || info.rk() == 5))
				{
					editHandler.ForceCompleteChainValidation = true;
				}
				else
				{
					editHandler.ForceCompleteChainValidation = eoc;
				}
				editHandler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
				editHandler.PredefinedSignatureSize = predefinedSignatureSize;
				signature.ExtraSpace = extraSpace;
				editHandler.IgnoreTimestampFailure = ignoreTimestampFailure;
				editHandler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
				self.ApplyProfile(editHandler, signature);
				// The LTV sequence matches SignDocument, except that editHandler passes through
				// aT.j in the finally right after the first reopen.
				if (info.rx() == 2 && (info.rk() == 4 || info.rk() == 5))
				{
					object obj;
					try
					{
						self.U(0, string.Concat(ems, ".BeforeSign.PdfSignature"), (object)signature);
						self.U(0, string.Concat(ems, ".BeforeSign.SecurityHandler"), (object)editHandler);
						self.U(0, string.Concat(ems, ".BeforeSign.PDFDocument"), (object)fnw);
						self.ReopenDocument();
					}
					finally
					{
						obj = editHandler;
						aT.j(ref obj);
						editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
					}
					self.UpdateLastSignature();
					if (info.rk() == 5)
					{
						SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
						try
						{
							self.U(0, string.Concat(ems, ".BeforeTimestamp.SecurityHandler"), (object)timestampHandler);
							self.AddDocumentTimestamp(epm, timestampHandler, true);
							self.ReopenDocument();
						}
						finally
						{
							obj = timestampHandler;
							aT.j(ref obj);
							timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
						}
						self.UpdateLastSignature();
					}
				}
				// Marks the session as modified, so EndEdit at a nested level leaves saving to the
				// outermost level.
				foc = true;
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Serialises a DC async state to text: JSON when epy.Pd() is 4, XML otherwise.
		/// SignAsyncEnd and the ExtractAsyncData action choose the parser by the same Pd() test, so
		/// both sides must agree.
		/// </summary>
		protected string SaveAsyncState(SBDC.TElDCAsyncState state)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				if (epy.Pd() == 4)
				{
					state.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
				}
				else
				{
					state.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
				}
				// The stream content is turned into a UTF-8 string.
				return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));
			}
		}

		/// <summary>
		/// Prepares a handler, whether newly built or taken from an existing signature. It attaches
		/// the certificate-validator events and reuse of collected revocation data, and when
		/// external is set, turns on remote signing through RemoteSign.
		/// </summary>
		protected void SetupHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, bool external)
		{
			JVJ self = this;
			((oU)self).e();
			// The validator events forward each chain validation to CertValidatorPrepared and
			// CertValidatorFinished below.
			handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(CertValidatorPrepared);
			handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(CertValidatorFinished);
			handler.ReuseCollectedRevocationInfo = true;
			// Remote signing: the library hands each hash to RemoteSign instead of signing with a
			// local key.
			if (external)
			{
				handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(this.RemoteSign);
				handler.RemoteSigningMode = true;
				// Jo().PI() maps 1 to CMS and 0 to raw PKCS#1; any other value goes to aT.Ed with
				// the unsupported-method message.
				if (self.Jo().PI() == 1)
				{
					handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
				}
				else if (self.Jo().PI() == 0)
				{
					handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
				}
				else
				{
					aT.Ed(1048578, "Unsupported async sign method");
				}
				// ExternalSign reads this flag back to tell the external signer whether its input
				// is data or a hash.
				handler.RemoteSigningParams.ExternalHashCalculation = epy.Pq();
			}
		}

		/// <summary>
		/// Maps info.rx() and info.rk() to a PAdES signature type, checks the inputs each type
		/// needs, and hooks BeforeSign for the enhanced types. handler is passed by ref but is not
		/// replaced.
		/// </summary>
		protected void SetSignatureType(JHo info, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler)
		{
			// With rx() equal to 2, rk() selects among enhanced variants; with rx() equal to 3, a
			// document timestamp; anything else gives a basic signature.
			if (info.rx() == 2)
			{
				switch (info.rk())
				{
					case 2:
					case 6:
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(BeforeSign);
						break;
					// Type 7 needs all three policy values (ID, hash algorithm, hash) non-empty;
					// null counts as empty. BeforeSign writes them into the CMS message.
					case 7:
						{
							string policyId = eqd.ep();
							int policyIdLength;
							if (policyId != null)
							{
								policyIdLength = policyId.Length;
							}
							else
							{
								policyIdLength = 0;
							}
							if (policyIdLength == 0)
							{
								aT.Ed(1048578, "PolicyID is required to create an EPES signature");
							}
							string policyHashAlgorithm = eqd.lZ();
							int policyHashAlgorithmLength;
							if (policyHashAlgorithm != null)
							{
								policyHashAlgorithmLength = policyHashAlgorithm.Length;
							}
							else
							{
								policyHashAlgorithmLength = 0;
							}
							if (policyHashAlgorithmLength == 0)
							{
								aT.Ed(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
							}
							string policyHash = eqd.lF();
							int policyHashLength;
							if (policyHash != null)
							{
								policyHashLength = policyHash.Length;
							}
							else
							{
								policyHashLength = 0;
							}
							if (policyHashLength == 0)
							{
								aT.Ed(1048578, "PolicyHash is required to create an EPES signature");
							}
							handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
							handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(BeforeSign);
							break;
						}
					// Type 3 needs a timestamp server in epm.
					case 3:
						if (aT.a(epm))
						{
							aT.Ed(1048578, "No timestamp server specified");
						}
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(BeforeSign);
						break;
					// Types 4, 5 and 8 need deepValidation and a timestamp server; SignDocument
					// later applies their revocation rules.
					case 4:
					case 5:
					case 8:
						if (!deepValidation)
						{
							aT.Ed(1048578, "DeepValidation must be switched on when creating LTV signatures");
						}
						if (aT.a(epm))
						{
							aT.Ed(1048578, "No timestamp server specified");
						}
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
						handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(BeforeSign);
						break;
					// Other rk() values give a basic signature without BeforeSign, so no policy,
					// commitments or custom attributes are added unless ApplyProfile upgrades the
					// type.
					default:
						handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
						break;
				}
			}
			else if (info.rx() == 3)
			{
				// A document timestamp also needs a server in epm.
				if (aT.a(epm))
				{
					aT.Ed(1048578, "No timestamp server specified");
				}
				handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
			}
			else
			{
				handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
			}
		}

		/// <summary>
		/// Builds a signature's visible appearance from the widget settings. Old fonts, font
		/// objects and images are cleared, the JHo's U method fills the widget, and then anchor,
		/// background and font are set.
		/// </summary>
		protected void SetupWidget(SBPDF.TElPDFSignature signature)
		{
			JVJ self = this;
			// Without clearing, fonts and images from an earlier preparation of the same signature
			// would be added again.
			signature.WidgetProps.ClearFonts();
			signature.WidgetProps.ClearFontObjects();
			signature.WidgetProps.ClearImages();
			((JHo)(object)eqd).U(signature, fnw, (int)widget.fnn == 0, widget);
			// Existing field sizes are kept, which matters when filling an empty signature field.
			signature.WidgetProps.UseExistingSize = true;
			signature.WidgetProps.UseLegacyVisualStyle = useLegacyVisualStyle;
			signature.WidgetProps.AutoRotate = autoRotateSignature;
			signature.WidgetProps.PositionAnchor = widget.fnn;
			signature.WidgetProps.BackgroundPosition = widget.fno;
			signature.WidgetProps.BackgroundOffsetX = widget.fnp;
			signature.WidgetProps.BackgroundOffsetY = widget.fnq;
			// An empty font name, or widget.qN() being true, selects Helvetica.
			if (aT.a(widget.gy()) || widget.qN())
			{
				signature.WidgetProps.StandardFont = SBPDF.TSBPDFStandardType1Font.psfHelvetica;
			}
			else
			{
				// A zero result means the name is not one of the standard Type 1 fonts, so a
				// TrueType font is loaded through LoadFont.
				signature.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(widget.gy());
				if ((int)signature.WidgetProps.StandardFont == 0)
				{
					// A document version of 120 or below is raised to 160 before a TrueType font
					// is embedded.
					if (fnw.DocumentVersion <= 120)
					{
						fnw.DocumentVersion = 160;
					}
					signature.WidgetProps.TrueTypeFont = self.LoadFont(aT.b(widget.gy()));
				}
			}
		}

		/// <summary>
		/// Applies document-level options for each new signature. Example: outputIntents 3 has both
		/// bits set, so a GTS_PDFA1 intent is added first and then a GTS_PDFX intent.
		/// </summary>
		protected void ApplyDocumentOptions(SBPDF.TElPDFDocument document)
		{
			JVJ self = this;
			document.AssemblyOptions = assemblyOptions;
			if ((outputIntents & 1) > 0)
			{
				self.AddOutputIntent("GTS_PDFA1", document);
			}
			if ((outputIntents & 2) > 0)
			{
				self.AddOutputIntent("GTS_PDFX", document);
			}
		}

		/// <summary>
		/// Called from PrepareSignatureWidget only when the pre-render event asks for rendering.
		/// </summary>
		protected void ApplyWidgetRendering()
		{
			widget.qV();
		}

		/// <summary>
		/// Applies the BR.AD_R* signing profiles named in epr. RB and RT profiles turn off
		/// auto-collect. While the handler is still basic (value 0), the listed profiles upgrade it
		/// to enhanced with BeforeSign. RB profiles without a server get the built-in timestamp
		/// server. RA profiles force full chain validation.
		/// </summary>
		protected void ApplyProfile(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, SBPDF.TElPDFSignature signature)
		{
			if (aT.a(epr))
			{
				return;
			}
			// For these four profiles, auto-collect is turned off even for enhanced types,
			// overriding the choice made in SignDocument.
			if ((((SBStrUtils.__Global.StringEquals(epr, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RB_v1_1", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_0", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_1", true)))
			{
				handler.AutoCollectRevocationInfo = false;
			}
			// Value 0 is the type SetSignatureType left behind, so a profile never changes an
			// explicitly enhanced or timestamp signature.
			if ((int)handler.PAdESSignatureType == 0)
			{
				if ((((((SBStrUtils.__Global.StringEquals(epr, "BR.AD_RB_v1_0", true) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RB_v1_1", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_0", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_1", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RC_v1_1", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RC_v1_2", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_2", true))
				{
					handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
					handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(BeforeSign);
				}
				// Only the RB profiles, and only when epm is empty, fall back to the fixed server
				// configured here.
				if (aT.a(epm) && !((((SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_0", true) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_1", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RC_v1_1", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RC_v1_2", true)) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_2", true)))
				{
					tspClient.l("https://freetsa.org/tsr", epn, "", 28932);
					handler.TSPClient = tspClient;
				}
				if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_1", true) || SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_2", true))
				{
					handler.ForceCompleteChainValidation = true;
				}
			}
		}

		/// <summary>
		/// Called from BeforeSign only when eqd.ep() gives no explicit policy ID. Each known
		/// BR.AD_R* profile name is mapped to its own policy identifier, URI and hash, which
		/// SetPolicy writes. Names that start with "BR.AD_R" but are not listed add no policy.
		/// </summary>
		protected void ApplyProfilePolicy(SBCMS.TElSignedCMSMessage message)
		{
			JVJ self = this;
			if (aT.a(epr))
			{
				return;
			}
			JHo info = (JHo)(object)eqd;
			if (SBStrUtils.__Global.StringStartsWith(epr, "BR.AD_R", true))
			{
				if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RB_v1_0", true))
				{
					self.SetPolicy("2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", message, info);
				}
				else if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RB_v1_1", true))
				{
					self.SetPolicy("2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", message, info);
				}
				else if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_0", true))
				{
					self.SetPolicy("2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", message, info);
				}
				else if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RT_v1_1", true))
				{
					self.SetPolicy("2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", message, info);
				}
				else if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RC_v1_1", true))
				{
					self.SetPolicy("2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", message, info);
				}
				else if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RC_v1_2", true))
				{
					self.SetPolicy("2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", message, info);
				}
				else if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_1", true))
				{
					self.SetPolicy("2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", message, info);
				}
				else if (SBStrUtils.__Global.StringEquals(epr, "BR.AD_RA_v1_2", true))
				{
					self.SetPolicy("2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", message, info);
				}
			}
		}

		/// <summary>
		/// Empty handler passed to widget.lZ in Initialize.
		/// </summary>
		protected void WidgetCallback(object sender)
		{
		}

		/// <summary>
		/// Runs before each certificate validation the handler performs. The validator is handed to
		/// K and epd.kJ, then exposed together with the certificate through tagged U calls.
		/// </summary>
		protected void CertValidatorPrepared(object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
		{
			JVJ self = this;
			self.K(validator);
			epd.kJ(validator);
			self.U(0, ems + ".AfterCertValidatorPrepared.CertValidator", (object)validator);
			self.U(0, ems + ".AfterCertValidatorPrepared.Certificate", (object)certificate);
		}

		/// <summary>
		/// Runs after each validation. The tagged U calls fire first, then eqd.f records the
		/// validity and reason, and epd.kE receives the validator, pairing with the kJ call made
		/// when it was prepared.
		/// </summary>
		protected void CertValidatorFinished(object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, SBX509.TSBCertificateValidity validity, int reason)
		{
			JVJ self = this;
			self.U(0, ems + ".BeforCertValidatorFinished.CertValidator", (object)validator);
			self.U(0, ems + ".BeforCertValidatorFinished.Certificate", (object)certificate);
			eqd.f(validator, validity, reason);
			epd.kE(validator);
		}

		/// <summary>
		/// Fills the CMS signer info just before signing, for enhanced types. An explicit policy
		/// from eqd takes precedence over the profile policy. After the policy come the commitment
		/// type indications from commitments and the custom signed and unsigned attributes from
		/// info.E and info.T.
		/// </summary>
		protected void BeforeSign(object sender, SBCMS.TElSignedCMSMessage message)
		{
			JVJ self = this;
			JHo info = (JHo)(object)eqd;
			// A non-empty policy ID means the user gave an explicit policy; an empty one falls
			// back to ApplyProfilePolicy.
			string policyId = eqd.ep();
			int policyIdLength;
			if (policyId != null)
			{
				policyIdLength = policyId.Length;
			}
			else
			{
				policyIdLength = 0;
			}
			int qualifier;
			int last;
			int index;
			// The policy is marked included and signed, so it becomes a signed attribute of the
			// first signer.
			if (policyIdLength > 0)
			{
				message[0].SignaturePolicy.Included = true;
				message[0].SignaturePolicy.Signed = true;
				message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(eqd.ep());
				message[0].SignaturePolicy.PolicyHash.HashAlgorithm = JfV.kj(eqd.lZ());
				message[0].SignaturePolicy.PolicyHash.HashValue = oe.o(eqd.lF());
				string policyUri = ((oJ)info).U;
				int policyUriLength;
				if (policyUri != null)
				{
					policyUriLength = policyUri.Length;
				}
				else
				{
					policyUriLength = 0;
				}
				// A URI qualifier is added only when the policy URI is non-empty.
				if (policyUriLength > 0)
				{
					qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
					message[0].SignaturePolicy[qualifier].URI = ((oJ)info).U;
				}
				string organization = info.C;
				int organizationLength;
				if (organization != null)
				{
					organizationLength = organization.Length;
				}
				else
				{
					organizationLength = 0;
				}
				bool hasNotice;
				// A user-notice qualifier is added when either the organisation or the explicit
				// text is non-empty; both values are copied even when one of them is empty.
				if (organizationLength > 0)
				{
					hasNotice = true;
				}
				else
				{
					string explicitText = info.eqw;
					int explicitTextLength;
					if (explicitText != null)
					{
						explicitTextLength = explicitText.Length;
					}
					else
					{
						explicitTextLength = 0;
					}
					hasNotice = explicitTextLength > 0;
				}
				if (hasNotice)
				{
					qualifier = message[0].SignaturePolicy.AddQualifier();
					message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
					message[0].SignaturePolicy[qualifier].ExplicitText = info.eqw;
					message[0].SignaturePolicy[qualifier].Organization = info.C;
					int[] noticeNumbers = info.eqx;
					int noticeCount;
					if (noticeNumbers != null)
					{
						noticeCount = ((System.Array)noticeNumbers).Length;
					}
					else
					{
						noticeCount = 0;
					}
					// Copies every notice number in order; a null array counts as zero entries and
					// adds none.
					last = noticeCount - 1;
					index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							int added = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
							message[0].SignaturePolicy[qualifier][added] = info.eqx[index];
							index++;
						}
						while (index != last);
					}
				}
			}
			else
			{
				self.ApplyProfilePolicy(message);
			}
			int commitmentsLength;
			if (commitments != null)
			{
				commitmentsLength = commitments.Length;
			}
			else
			{
				commitmentsLength = 0;
			}
			// Example: "ProofOfOrigin,ProofOfApproval,1.2.3" sets two flags and adds "1.2.3" as a
			// custom identifier through StrToOID. Any item that is not one of the six names is
			// treated as an OID.
			if (commitmentsLength > 0)
			{
				message[0].CommitmentTypeIndication.Included = true;
				message[0].CommitmentTypeIndication.Signed = true;
				string[] items = SBStrUtils.__Global.StringSplit(commitments, ',', true);
				int itemCount;
				if (items != null)
				{
					itemCount = ((System.Array)items).Length;
				}
				else
				{
					itemCount = 0;
				}
				last = itemCount - 1;
				index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfOrigin"))
						{
							message[0].CommitmentTypeIndication.ProofOfOrigin = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfReceipt"))
						{
							message[0].CommitmentTypeIndication.ProofOfReceipt = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfDelivery"))
						{
							message[0].CommitmentTypeIndication.ProofOfDelivery = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfSender"))
						{
							message[0].CommitmentTypeIndication.ProofOfSender = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfApproval"))
						{
							message[0].CommitmentTypeIndication.ProofOfApproval = true;
						}
						else if (SBStrUtils.__Global.StringEquals(items[index], "ProofOfCreation"))
						{
							message[0].CommitmentTypeIndication.ProofOfCreation = true;
						}
						else
						{
							message[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(items[index]));
						}
						index++;
					}
					while (index != last);
				}
			}
			// Custom attributes are parsed only when at least one of info.E or info.T is
			// non-empty.
			string signedAttributes = info.E;
			int signedAttributesLength;
			if (signedAttributes != null)
			{
				signedAttributesLength = signedAttributes.Length;
			}
			else
			{
				signedAttributesLength = 0;
			}
			bool hasCustomAttributes;
			if (signedAttributesLength > 0)
			{
				hasCustomAttributes = true;
			}
			else
			{
				string unsignedAttributes = info.T;
				int unsignedAttributesLength;
				if (unsignedAttributes != null)
				{
					unsignedAttributesLength = unsignedAttributes.Length;
				}
				else
				{
					unsignedAttributesLength = 0;
				}
				hasCustomAttributes = unsignedAttributesLength > 0;
			}
			if (hasCustomAttributes)
			{
				try
				{
					// One Xc parser serves both lists; AddCustomAttributes clears its entries
					// before each use.
					Xc parser = new Xc(null, null);
					try
					{
						self.AddCustomAttributes(parser, info.E, message[0].CustomSignedAttributes);
						self.AddCustomAttributes(parser, info.T, message[0].CustomUnsignedAttributes);
					}
					finally
					{
						object obj = parser;
						aT.j(ref obj);
						parser = (Xc)obj;
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// Remote-sign callback from the library. The hash is passed on to ExternalSign and the
		/// signed bytes come back through signedData. A sender that is not a PAdES handler is
		/// passed on as null.
		/// </summary>
		protected void RemoteSign(object sender, byte[] hash, ref byte[] signedData)
		{
			JVJ self = this;
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
			if (sender is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
			{
				handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
			}
			else
			{
				handler = null;
			}
			signedData = self.ExternalSign(handler, hash);
		}

		/// <summary>
		/// Runs for each widget the document prepares. The signature name is recorded, the
		/// invisible flag is routed through lastSignatureWidget and the pre-render event, the
		/// widget is set up, and rendering is applied when the event asks for it.
		/// </summary>
		protected void PrepareSignatureWidget(object sender, SBPDF.TElPDFSignature signature, ref bool invisible)
		{
			JVJ self = this;
			((JHo)(object)eqd).bo(signature.SignatureName);
			// The flag is put in lastSignatureWidget before Ey runs and read back afterwards, so a
			// value assigned to that field while Ey runs becomes the widget's visibility.
			lastSignatureWidget = invisible;
			Ey("SignatureWidgetPrepare", "");
			invisible = lastSignatureWidget;
			bool render = false;
			// The event receives the flags as bool arrays so it can change them; visibility is
			// stored inverted relative to invisible.
			if (emr != null)
			{
				bool[] renderFlag = aT.qg(render);
				bool[] visibleFlag = aT.qg(!invisible);
				((object)emr as JVU).FirePreRenderWidget(visibleFlag, renderFlag);
				// Read back after the event: a false visible flag makes the widget invisible.
				invisible = !aT.qm(visibleFlag);
				render = aT.qm(renderFlag);
			}
			// SetupWidget runs even for invisible widgets, and always before any rendering is
			// applied.
			self.SetupWidget(signature);
			self.U(0, ems + ".SignatureWidgetPrepare.PdfSignature", (object)signature);
			if (render)
			{
				self.ApplyWidgetRendering();
			}
		}

		/// <summary>
		/// Sends a hash to the external signer through u and returns the signature bytes. The
		/// parameter string describes the input and padding. Example: ExternalHashCalculation
		/// false, SignatureType value 0 and UsePSS false give "InputIsHash=1;Scheme=PKCS1".
		/// </summary>
		protected byte[] ExternalSign(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, byte[] hash)
		{
			try
			{
				string pars = "";
				string hashAlgorithm = "";
				// Without a handler, both the hash algorithm and the parameters stay empty.
				if (zq.ka(handler))
				{
					hashAlgorithm = JfV.kU(handler.HashAlgorithm);
					// The flag is inverted into InputIsHash: when the library leaves hashing to
					// the external side, the input is not a hash yet.
					if (handler.RemoteSigningParams.ExternalHashCalculation)
					{
						pars = "InputIsHash=0";
					}
					else
					{
						pars = "InputIsHash=1";
					}
					// The scheme is added only for SignatureType value 0; CMS requests carry no
					// Scheme entry.
					if ((int)handler.RemoteSigningParams.SignatureType == 0)
					{
						if (handler.UsePSS)
						{
							pars += ";Scheme=PSS";
							int certIndex;
							// CertificateIndex values of 0 or below select the first certificate;
							// a storage that is missing or too short gives null to JfV.kz.
							if (handler.RemoteSigningParams.CertificateIndex > 0)
							{
								certIndex = handler.RemoteSigningParams.CertificateIndex;
							}
							else
							{
								certIndex = 0;
							}
							SBX509.TElX509Certificate certificate;
							if (certIndex >= 0 && zq.ka(handler.CertStorage) && handler.CertStorage.Count > certIndex)
							{
								certificate = handler.CertStorage[certIndex];
							}
							else
							{
								certificate = null;
							}
							pars += JfV.kz(certificate);
						}
						else
						{
							pars += ";Scheme=PKCS1";
						}
					}
				}
				string data;
				// Pd() values 3 and 4 wrap the request through JfV.K and unwrap the reply through
				// JfV.D; other values send the hash as given.
				if (epy.Pd() == 3 || epy.Pd() == 4)
				{
					data = JfV.K(epy, "", hashAlgorithm, pars, aT.W(hash, 0, (hash != null ? ((System.Array)hash).Length : 0)));
				}
				else
				{
					data = aT.W(hash, 0, (hash != null ? ((System.Array)hash).Length : 0));
				}
				// The single-slot string array lets the external-sign event return its result
				// through u.
				string[] signedData = aT.qF("");
				u("", hashAlgorithm, pars, data, signedData);
				if (epy.Pd() == 3 || epy.Pd() == 4)
				{
					return oe.o(JfV.D(epy, aT.qR(signedData)));
				}
				return oe.o(aT.qR(signedData));
			}
			catch (System.Exception ex)
			{
				// DefaultExceptionHandler decides whether the exception is rethrown; if it is not,
				// an aT.P() value is returned in place of signature bytes.
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
				{
					throw;
				}
				return aT.P();
			}
		}

		/// <summary>
		/// Finds, loads and caches a TrueType font. An optional "ttf:" prefix is removed. A name
		/// without an extension is looked up in systemFonts or given ".ttf". If aT.qU fails for the
		/// resulting name, each fontPaths entry is tried. The cache is checked after each step.
		/// Example: "MyFont" becomes the systemFonts path if it is listed, else "MyFont.ttf", then
		/// that name under each font path.
		/// </summary>
		protected SBOpenTypeFont.TElOTFFileInfo LoadFont(string fontName)
		{
			SBOpenTypeFont.TElOTFFileInfo font = null;
			// An empty name goes to aT.Ed with the font-not-found message.
			if (aT.a(fontName))
			{
				aT.Ed(1048578, string.Concat("Font not found: ", fontName));
			}
			if (!zq.ka(loadedFonts))
			{
				loadedFonts = new SBStringList.TElStringList();
			}
			string fileName = fontName;
			// Only the text after the prefix is used as the file name.
			if (SBStrUtils.__Global.StringStartsWith(fileName, "ttf:", true))
			{
				fileName = aT.b(aT.xJ(fileName, aT.f() + 4));
			}
			// The cache key is the file name as resolved so far, so two spellings that resolve to
			// the same path share one entry once the path is known.
			int index = loadedFonts.IndexOf(fileName);
			if (index >= 0)
			{
				font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
				return font;
			}
			if (!aT.qU(fileName))
			{
				// The extension test decides between a bare font name, resolved through
				// systemFonts, and a file name.
				string candidate = SBStrUtils.__Global.SBExtractFileExt(fileName);
				if (aT.a(candidate))
				{
					if (!zq.ka(systemFonts))
					{
						systemFonts = new SBStringList.TElStringList();
						JVr.qu(systemFonts);
					}
					// The system list is looked up with the original fontName, not the name with
					// the prefix removed.
					candidate = systemFonts.Value(fontName);
					if (!aT.a(candidate))
					{
						fileName = candidate;
					}
					else
					{
						fileName = SBStrUtils.__Global.ReplaceExt(fileName, ".ttf");
					}
					index = loadedFonts.IndexOf(fileName);
					if (index >= 0)
					{
						font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
						return font;
					}
				}
				if (!aT.qU(fileName))
				{
					bool found = false;
					// The path list is created and seeded on first use; a FontPaths value set
					// earlier through S is kept.
					if (!zq.ka(fontPaths))
					{
						fontPaths = new SBStringList.TElStringList();
						JVr.qg(fontPaths);
					}
					// The loop does not stop at the first hit; fileName is replaced by each path
					// where aT.qU succeeds.
					int last = fontPaths.Count - 1;
					int pathIndex = 0;
					if (pathIndex <= last)
					{
						last++;
						do
						{
							if (!aT.a(fontPaths[pathIndex]))
							{
								candidate = System.IO.Path.GetFullPath(string.Concat(fontPaths[pathIndex], new string(zq.f(), 1), fileName));
								if (aT.qU(candidate))
								{
									fileName = candidate;
									found = true;
								}
							}
							pathIndex++;
						}
						while (pathIndex != last);
					}
					// No hit in any path goes to aT.Ed with the font-not-found message.
					if (!found)
					{
						aT.Ed(1048578, string.Concat("Font not found: ", fontName));
					}
					index = loadedFonts.IndexOf(fileName);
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
				font.LoadFromFile(fileName, false);
			}
			catch (System.Exception)
			{
				// A failed load leaves nothing in the cache; the half-built font passes through
				// aT.j and the exception is rethrown.
				object obj = font;
				aT.j(ref obj);
				font = (SBOpenTypeFont.TElOTFFileInfo)obj;
				throw;
			}
			// Only successfully loaded fonts are cached, keyed by the file name used to load them.
			loadedFonts.AddObject(fileName, font);
			return font;
		}

		protected void SetAttachmentProps(SBPDF.TElPDFFileAttachment attachment, string name, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			attachment.ObjectName = name;
			attachment.Filename = fileName;
			// The same name fills both the plain and the Unicode file-name fields; both dates go
			// through aT.e.
			attachment.UnicodeFilename = fileName;
			attachment.Description = description;
			attachment.SubType = subType;
			attachment.CreationDate = aT.e(creationDate);
			attachment.ModificationDate = aT.e(modificationDate);
		}

		public JHl U()
		{
			return widget;
		}

		public int j()
		{
			return emptyFieldIndex;
		}

		public void R(int value)
		{
			emptyFieldIndex = value;
		}

		/// <summary>
		/// Converts the strategy enum to the integer used by properties: psesBasic 0, psesSmart 1,
		/// psesSmartAndTrialTimestamp 2, psesPredefinedSize 3. Any other value reads as 0.
		/// </summary>
		public int M()
		{
			switch ((int)sizeEstimationStrategy)
			{
				case 0:
					{
						return 0;
					}
				case 1:
					{
						return 1;
					}
				case 2:
					{
						return 2;
					}
				case 3:
					{
						return 3;
					}
				default:
					{
						return 0;
					}
			}
		}

		/// <summary>
		/// Reverse mapping of M; any integer outside 0 to 3 goes to aT.Ed with the
		/// unsupported-strategy message, and the field keeps its value in that case.
		/// </summary>
		public void K([ar("PDFSignatureSizeEstimationStrategy")] int value)
		{
			switch (value)
			{
				case 0:
					{
						sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
						break;
					}
				case 1:
					{
						sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
						break;
					}
				case 2:
					{
						sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
						break;
					}
				case 3:
					{
						sizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
						break;
					}
				default:
					{
						aT.Ed(1048580, "Unsupported signature size estimation strategy");
						break;
					}
			}
		}

		/// <summary>
		/// Reads a named property as a string. Several names have aliases, such as the three
		/// revocation-info names or FontX for FontSizeX. "CustomText" names are indexed into the
		/// widget's custom text list. Names not handled here go to base.EQ.
		/// </summary>
		protected override string EQ(string name)
		{
			JVJ self = this;
			int index = 0;
			string propName = null;
			JHo info = (JHo)(object)eqd;
			string result = null;
			// All three spellings read the same includeRevocationInfo flag.
			if ((aT.EW(name, "IncludeKnownRevocationInfoToSignature") || aT.EW(name, "IncludeKnownRevInfoToSignature")) || aT.EW(name, "IncludeRevocationInfo"))
			{
				result = xT().xA(includeRevocationInfo);
			}
			else if (aT.EW(name, "DeepValidation"))
			{
				result = xT().xA(deepValidation);
			}
			else if (aT.EW(name, "AutoCollectRevocationInfo"))
			{
				result = xT().xA(autoCollectRevocationInfo);
			}
			else if (aT.EW(name, "IncludeRevocationInfoToAdbeAttribute"))
			{
				result = xT().xA(includeRevInfoToAdbe);
			}
			else if (aT.EW(name, "SignatureSizeEstimationStrategy"))
			{
				result = xT().xA((long)self.M());
			}
			else if (aT.EW(name, "PredefinedSignatureSize"))
			{
				result = xT().xA((long)predefinedSignatureSize);
			}
			else if (aT.EW(name, "ExtraSpace"))
			{
				result = xT().xA((long)extraSpace);
			}
			else if (aT.EW(name, "IgnoreTimestampFailure"))
			{
				result = xT().xA(ignoreTimestampFailure);
			}
			else if (aT.EW(name, "EmptyFullFieldName"))
			{
				result = xT().xA(emptyFullFieldName);
			}
			else if (aT.EW(name, "Commitments"))
			{
				result = xT().xA(commitments);
			}
			else if (aT.EW(name, "CustomTextCount"))
			{
				result = xT().xA((long)info.x_.WidgetProps.CustomText.Count);
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
			{
				// "CustomText" is ten characters long, so only the rest of the name is passed to
				// JTa.W, which returns the entry index and property name using the current entry
				// count.
				string rest = SBStrUtils.__Global.StringRemove(name, 0, 10);
				JTa.W(rest, info.x_.WidgetProps.CustomText.Count, ref index, ref propName);
				// An empty property name reads Text.
				if ((!aT.a(propName) ? aT.EW(propName, "Text") : true))
				{
					result = xT().xA(info.x_.WidgetProps.CustomText[index].Text);
				}
				else if ((!aT.EW(propName, "FontSizeX") ? aT.EW(propName, "FontX") : true))
				{
					result = xT().xA(info.x_.WidgetProps.CustomText[index].FontSizeX);
				}
				else if ((!aT.EW(propName, "FontSizeY") ? aT.EW(propName, "FontY") : true))
				{
					result = xT().xA(info.x_.WidgetProps.CustomText[index].FontSizeY);
				}
				else if (aT.EW(propName, "X"))
				{
					result = xT().xA(info.x_.WidgetProps.CustomText[index].X);
				}
				else if (aT.EW(propName, "Y"))
				{
					result = xT().xA(info.x_.WidgetProps.CustomText[index].Y);
				}
				else if ((!aT.EW(propName, "FontResourceName") ? aT.EW(propName, "ResourceName") : true))
				{
					result = xT().xA(info.x_.WidgetProps.CustomText[index].FontResourceName);
				}
				else if ((!aT.EW(propName, "CustomData") ? aT.EW(propName, "Data") : true))
				{
					result = xT().xA(info.x_.WidgetProps.CustomText[index].CustomData);
				}
				else
				{
					aT.Ed(1048580, "Invalid property name");
				}
			}
			else if (aT.EW(name, "TransparentColor"))
			{
				result = xT().xA((long)transparentColor);
			}
			else if (aT.EW(name, "TransparentColorX"))
			{
				result = xT().xA((long)transparentColorX);
			}
			else if (aT.EW(name, "TransparentColorY"))
			{
				result = xT().xA((long)transparentColorY);
			}
			else if (aT.EW(name, "TransparentColorDelta"))
			{
				result = xT().xA((long)transparentColorDelta);
			}
			else if (aT.EW(name, "TitleFontSize"))
			{
				result = xT().xA(widget.b());
			}
			else if (aT.EW(name, "SectionTextFontSize"))
			{
				result = xT().xA(widget.X());
			}
			else if (aT.EW(name, "SectionTitleFontSize"))
			{
				result = xT().xA(widget.P());
			}
			else if (aT.EW(name, "DateFontSize"))
			{
				result = xT().xA(widget.I());
			}
			else if (aT.EW(name, "BackgroundImageColorSpace"))
			{
				result = xT().xA(JVr.qC(widget.f.WidgetProps.Background.ColorSpaceType));
			}
			else if (aT.EW(name, "BackgroundImageBitsPerComponent"))
			{
				result = xT().xA((long)widget.f.WidgetProps.Background.BitsPerComponent);
			}
			else if (aT.EW(name, "BackgroundImageInterpolate"))
			{
				result = xT().xA(widget.f.WidgetProps.Background.Interpolate);
			}
			else if (aT.EW(name, "BackgroundMaskImageColorSpace"))
			{
				result = xT().xA(JVr.qC(widget.f.WidgetProps.Background.MaskImage.ColorSpaceType));
			}
			else if (aT.EW(name, "BackgroundMaskImageBitsPerComponent"))
			{
				result = xT().xA((long)widget.f.WidgetProps.Background.MaskImage.BitsPerComponent);
			}
			else if (aT.EW(name, "BackgroundMaskImageInterpolate"))
			{
				result = xT().xA(widget.f.WidgetProps.Background.MaskImage.Interpolate);
			}
			else if (aT.EW(name, "TextObjEncoding"))
			{
				result = xT().xA((long)textObjEncoding);
			}
			else if (aT.EW(name, "FontPaths"))
			{
				// Reading FontPaths creates and seeds the list if it does not exist yet.
				if (!zq.ka(fontPaths))
				{
					fontPaths = new SBStringList.TElStringList();
					JVr.qg(fontPaths);
				}
				result = xT().xA(fontPaths.Text);
			}
			else if (aT.EW(name, "CollectRevInfoForTimestamps"))
			{
				result = xT().xA(collectRevInfoForTimestamps);
			}
			else if (aT.EW(name, "AssemblyOptions"))
			{
				result = xT().xA(JVr.a(assemblyOptions));
			}
			else if (aT.EW(name, "SignatureOptions"))
			{
				result = xT().xA(JVr.X(signatureOptions));
			}
			else if (aT.EW(name, "PAdESOptions"))
			{
				result = xT().xA(JVr.t(padesOptions));
			}
			else if (aT.EW(name, "ExtensionIdentifierMode"))
			{
				result = xT().xA(JVr.o(extensionIdentifierMode));
			}
			else if (aT.EW(name, "UseLegacyVisualStyle"))
			{
				result = xT().xA(useLegacyVisualStyle);
			}
			else if (aT.EW(name, "AutoRotateSignature"))
			{
				result = xT().xA(autoRotateSignature);
			}
			else if (aT.EW(name, "BackgroundPosition"))
			{
				result = xT().xA(widget.qm());
			}
			else if (aT.EW(name, "LastSignatureWidget"))
			{
				result = xT().xA(lastSignatureWidget);
			}
			else if (aT.EW(name, "UpdateKind"))
			{
				result = xT().xA(updateKind);
			}
			else if (aT.EW(name, "Locked"))
			{
				result = xT().xA(widget.gm());
			}
			else if (aT.EW(name, "LockedContents"))
			{
				result = xT().xA(widget.gF());
			}
			else if (aT.EW(name, "AddOutputIntents"))
			{
				result = xT().xA(JVr.qa(outputIntents));
			}
			else if (aT.EW(name, "NewCustomSignedAttributes"))
			{
				result = xT().xA(info.E);
			}
			else if (aT.EW(name, "NewCustomUnsignedAttributes"))
			{
				result = xT().xA(info.T);
			}
			else if (aT.EW(name, "AutoReverseRTLText"))
			{
				result = xT().xA(info.x_.WidgetProps.AutoReverseRTLText);
			}
			else if (aT.EW(name, "AutoReshapeArabicSymbols"))
			{
				result = xT().xA(info.x_.WidgetProps.AutoReshapeArabicSymbols);
			}
			else if (aT.EW(name, "UseArabicLigature"))
			{
				result = xT().xA(info.x_.WidgetProps.UseArabicLigature);
			}
			else
			{
				result = base.EQ(name);
			}
			return result;
		}

		/// <summary>
		/// Writes a named property from a string, mirroring EQ. Some setters do more than store a
		/// value: they resize lists, pair coordinates, clamp values, or validate through K. Names
		/// not handled here go to base.S.
		/// </summary>
		protected override void S(string name, string value)
		{
			JVJ self = this;
			int index = 0;
			string propName = null;
			JHo info = (JHo)(object)eqd;
			if ((aT.EW(name, "IncludeKnownRevocationInfoToSignature") || aT.EW(name, "IncludeKnownRevInfoToSignature")) || aT.EW(name, "IncludeRevocationInfo"))
			{
				includeRevocationInfo = xT().q(value);
			}
			else if (aT.EW(name, "DeepValidation"))
			{
				deepValidation = xT().q(value);
			}
			else if (aT.EW(name, "AutoCollectRevocationInfo"))
			{
				autoCollectRevocationInfo = xT().q(value);
			}
			else if (aT.EW(name, "IncludeRevocationInfoToAdbeAttribute"))
			{
				includeRevInfoToAdbe = xT().q(value);
			}
			else if (aT.EW(name, "SignatureSizeEstimationStrategy"))
			{
				// Goes through K, so an out-of-range integer is rejected instead of being stored.
				self.K(xT().K(value));
			}
			else if (aT.EW(name, "PredefinedSignatureSize"))
			{
				predefinedSignatureSize = xT().K(value);
			}
			else if (aT.EW(name, "ExtraSpace"))
			{
				extraSpace = xT().K(value);
			}
			else if (aT.EW(name, "IgnoreTimestampFailure"))
			{
				ignoreTimestampFailure = xT().q(value);
			}
			else if (aT.EW(name, "EmptyFullFieldName"))
			{
				emptyFullFieldName = xT().L(value);
			}
			else if (aT.EW(name, "Commitments"))
			{
				commitments = xT().L(value);
			}
			else if (aT.EW(name, "CustomTextCount"))
			{
				// Resizes the custom text list: entries are added as ("", 1.0, 1.0, 7.0) or
				// removed from the end. Example: with 1 entry, setting 3 adds two blank entries;
				// setting 0 removes all of them.
				int count = xT().q(value, 0);
				while (count > info.x_.WidgetProps.CustomText.Count)
				{
					info.x_.WidgetProps.CustomText.Add("", 1.0, 1.0, 7.0);
				}
				while (count < info.x_.WidgetProps.CustomText.Count)
				{
					info.x_.WidgetProps.CustomText.Delete(info.x_.WidgetProps.CustomText.Count - 1);
				}
			}
			else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
			{
				string rest = SBStrUtils.__Global.StringRemove(name, 0, 10);
				JTa.W(rest, info.x_.WidgetProps.CustomText.Count, ref index, ref propName);
				if ((!aT.a(propName) ? aT.EW(propName, "Text") : true))
				{
					info.x_.WidgetProps.CustomText[index].Text = xT().L(value);
				}
				else if ((!aT.EW(propName, "FontSizeX") ? aT.EW(propName, "FontX") : true))
				{
					info.x_.WidgetProps.CustomText[index].FontSizeX = xT().I(value, 0.0);
				}
				else if ((!aT.EW(propName, "FontSizeY") ? aT.EW(propName, "FontY") : true))
				{
					info.x_.WidgetProps.CustomText[index].FontSizeY = xT().I(value, 0.0);
				}
				else if (aT.EW(propName, "X"))
				{
					info.x_.WidgetProps.CustomText[index].X = xT().I(value, 0.0);
				}
				else if (aT.EW(propName, "Y"))
				{
					info.x_.WidgetProps.CustomText[index].Y = xT().I(value, 0.0);
				}
				else if ((!aT.EW(propName, "FontResourceName") ? aT.EW(propName, "ResourceName") : true))
				{
					info.x_.WidgetProps.CustomText[index].FontResourceName = xT().L(value);
				}
				else if ((!aT.EW(propName, "CustomData") ? aT.EW(propName, "Data") : true))
				{
					info.x_.WidgetProps.CustomText[index].CustomData = xT().L(value);
				}
				else
				{
					aT.Ed(1048580, "Invalid property name");
				}
			}
			else if (aT.EW(name, "TransparentColor"))
			{
				// A colour other than -1 clears both coordinates, so a colour and a sample point
				// are never both active.
				transparentColor = xT().q(value, -1);
				if (transparentColor != -1)
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (aT.EW(name, "TransparentColorX"))
			{
				// Setting X to 0 or more fills a missing Y with 0; a negative X clears both.
				// Example: X=5 with Y=-1 gives (5,0).
				transparentColorX = xT().q(value, -1);
				if (transparentColorX > -1)
				{
					if (transparentColorY == -1)
					{
						transparentColorY = 0;
					}
				}
				else
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (aT.EW(name, "TransparentColorY"))
			{
				// Mirror of the X rule: Y of 0 or more fills a missing X with 0, and a negative Y
				// clears both.
				transparentColorY = xT().q(value, -1);
				if (transparentColorY > -1)
				{
					if (transparentColorX == -1)
					{
						transparentColorX = 0;
					}
				}
				else
				{
					transparentColorX = -1;
					transparentColorY = -1;
				}
			}
			else if (aT.EW(name, "TransparentColorDelta"))
			{
				// Negative deltas are clamped to 0.
				transparentColorDelta = xT().q(value, 0);
				if (transparentColorDelta < 0)
				{
					transparentColorDelta = 0;
				}
			}
			else if (aT.EW(name, "TitleFontSize"))
			{
				widget.M(xT().L(value));
			}
			else if (aT.EW(name, "SectionTextFontSize"))
			{
				widget.X(xT().L(value));
			}
			else if (aT.EW(name, "SectionTitleFontSize"))
			{
				widget.a(xT().L(value));
			}
			else if (aT.EW(name, "DateFontSize"))
			{
				widget.G(xT().L(value));
			}
			else if (aT.EW(name, "BackgroundImageColorSpace"))
			{
				widget.f.WidgetProps.Background.ColorSpaceType = JVr.z(xT().L(value));
			}
			else if (aT.EW(name, "BackgroundImageBitsPerComponent"))
			{
				widget.f.WidgetProps.Background.BitsPerComponent = xT().K(value);
			}
			else if (aT.EW(name, "BackgroundImageInterpolate"))
			{
				widget.f.WidgetProps.Background.Interpolate = xT().q(value);
			}
			else if (aT.EW(name, "BackgroundMaskImageColorSpace"))
			{
				widget.f.WidgetProps.Background.MaskImage.ColorSpaceType = JVr.z(xT().L(value));
			}
			else if (aT.EW(name, "BackgroundMaskImageBitsPerComponent"))
			{
				widget.f.WidgetProps.Background.MaskImage.BitsPerComponent = xT().K(value);
			}
			else if (aT.EW(name, "BackgroundMaskImageInterpolate"))
			{
				widget.f.WidgetProps.Background.MaskImage.Interpolate = xT().q(value);
			}
			else if (aT.EW(name, "TextObjEncoding"))
			{
				textObjEncoding = xT().K(value);
			}
			else if (aT.EW(name, "FontPaths"))
			{
				// Assigning FontPaths replaces the list contents and does not add the JVr.qg
				// defaults.
				if (!zq.ka(fontPaths))
				{
					fontPaths = new SBStringList.TElStringList();
				}
				fontPaths.Text = xT().L(value);
			}
			else if (aT.EW(name, "CollectRevInfoForTimestamps"))
			{
				collectRevInfoForTimestamps = xT().q(value);
			}
			else if (aT.EW(name, "AssemblyOptions"))
			{
				assemblyOptions = JVr.q(xT().L(value));
			}
			else if (aT.EW(name, "SignatureOptions"))
			{
				signatureOptions = JVr.w(xT().L(value));
			}
			else if (aT.EW(name, "PAdESOptions"))
			{
				padesOptions = JVr.I(xT().L(value));
			}
			else if (aT.EW(name, "ExtensionIdentifierMode"))
			{
				extensionIdentifierMode = JVr.K(xT().L(value));
			}
			else if (aT.EW(name, "UseLegacyVisualStyle"))
			{
				useLegacyVisualStyle = xT().q(value);
			}
			else if (aT.EW(name, "AutoRotateSignature"))
			{
				autoRotateSignature = xT().q(value);
			}
			else if (aT.EW(name, "BackgroundPosition"))
			{
				widget.lo(xT().L(value));
			}
			else if (aT.EW(name, "LastSignatureWidget"))
			{
				lastSignatureWidget = xT().q(value);
			}
			else if (aT.EW(name, "UpdateKind"))
			{
				updateKind = xT().L(value);
			}
			else if (aT.EW(name, "Locked"))
			{
				widget.lb(xT().q(value));
			}
			else if (aT.EW(name, "LockedContents"))
			{
				widget.lF(xT().q(value));
			}
			else if (aT.EW(name, "AddOutputIntents"))
			{
				outputIntents = JVr.qq(xT().L(value));
			}
			else if (aT.EW(name, "NewCustomSignedAttributes"))
			{
				info.E = xT().L(value);
			}
			else if (aT.EW(name, "NewCustomUnsignedAttributes"))
			{
				info.T = xT().L(value);
			}
			else if (aT.EW(name, "AutoReverseRTLText"))
			{
				info.x_.WidgetProps.AutoReverseRTLText = xT().q(value);
			}
			else if (aT.EW(name, "AutoReshapeArabicSymbols"))
			{
				info.x_.WidgetProps.AutoReshapeArabicSymbols = xT().q(value);
			}
			else if (aT.EW(name, "UseArabicLigature"))
			{
				info.x_.WidgetProps.UseArabicLigature = xT().q(value);
			}
			else
			{
				base.S(name, value);
			}
		}

		/// <summary>
		/// Dispatches named actions to the text-width, glyph, system-font and image helpers; any
		/// other name goes to base.W.
		/// </summary>
		protected override string W(string name, zo args)
		{
			JVJ self = this;
			if (aT.EW(name, "GetTextWidth"))
			{
				return self.GetTextWidth(args);
			}
			else if (aT.EW(name, "IsAllGlyphsAvailable"))
			{
				return xT().xA(self.AreAllGlyphsAvailable(args));
			}
			else if (aT.EW(name, "GetSystemFontNames"))
			{
				return xT().xA(self.GetSystemFontNames());
			}
			else if (aT.EW(name, "AddImage"))
			{
				return xT().xA((long)self.AddImage(args));
			}
			else
			{
				return base.W(name, args);
			}
		}

		/// <summary>
		/// Raises FireExternalSign on the owning JVU. When emr is null, nothing is raised and
		/// signedData keeps the value it was given.
		/// </summary>
		protected override void u(string operation, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (emr != null)
			{
				((object)emr as JVU).FireExternalSign(operation, hashAlgorithm, pars, data, signedData);
			}
		}

		/// <summary>
		/// Raises FireTimestampRequest on the owning JVU when there is one; otherwise response and
		/// handled stay unchanged.
		/// </summary>
		protected override void C(string requestType, string request, string[] response, bool[] handled)
		{
			if (emr != null)
			{
				((object)emr as JVU).FireTimestampRequest(requestType, request, response, handled);
			}
		}

		/// <summary>
		/// Each cached font is detached from its list slot and passed through aT.j, and then the
		/// list itself; LoadFont builds a new list on the next call.
		/// </summary>
		protected void FreeLoadedFonts()
		{
			// No cache means nothing to release.
			if (zq.ka(loadedFonts))
			{
				int last = loadedFonts.Count - 1;
				int index = 0;
				SBOpenTypeFont.TElOTFFileInfo font;
				object obj;
				if (index <= last)
				{
					last++;
					do
					{
						font = loadedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
						loadedFonts.set_Objects(index, null);
						obj = font;
						aT.j(ref obj);
						font = (SBOpenTypeFont.TElOTFFileInfo)obj;
						index++;
					}
					while (index != last);
				}
				obj = loadedFonts;
				aT.j(ref obj);
				loadedFonts = (SBStringList.TElStringList)obj;
			}
		}

		/// <summary>
		/// Runs the base handling first and then restores this class's defaults through Initialize.
		/// </summary>
		protected override void xN()
		{
			JVJ self = this;
			base.xN();
			self.Initialize();
		}

		public JHo L()
		{
			return (JHo)(object)eqd;
		}

		/// <summary>
		/// emr is set only when the owner is a JVU, which is what u, C and PrepareSignatureWidget
		/// test before raising events. The owned fields start as null so that Initialize's aT.j
		/// calls see null before it builds the real objects.
		/// </summary>
		public JVJ(object owner, object context)
			: base(owner, context)
		{
			JVJ self = this;
			if (owner is JVU)
			{
				emr = (JVU)owner;
			}
			// Prefix for every tagged name this class passes to U.
			ems = "PDFSigner";
			widget = null;
			tspClient = null;
			loadedFonts = null;
			fontPaths = null;
			systemFonts = null;
			editHandler = null;
			self.Initialize();
		}

		public override void xC()
		{
			JVJ self = this;
			object obj = tspClient;
			aT.j(ref obj);
			tspClient = (lT)obj;
			obj = widget;
			aT.j(ref obj);
			widget = (JHl)obj;
			self.FreeLoadedFonts();
			obj = systemFonts;
			aT.j(ref obj);
			systemFonts = (SBStringList.TElStringList)obj;
			obj = fontPaths;
			aT.j(ref obj);
			fontPaths = (SBStringList.TElStringList)obj;
			obj = editHandler;
			aT.j(ref obj);
			editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
			base.xC();
		}

		/// <summary>
		/// Signs in the open edit session when fod is set, or else runs a one-shot signature.
		/// </summary>
		[ae("Sign")]
		public void X()
		{
			JVJ self = this;
			if (fod)
			{
				self.SignInEditMode(false);
			}
			else
			{
				self.SignDocument(false, false);
			}
		}

		/// <summary>
		/// Same routing as Sign, with remote signing enabled through SetupHandler's external flag.
		/// </summary>
		[ae("SignExternal")]
		public void h()
		{
			JVJ self = this;
			if (fod)
			{
				self.SignInEditMode(true);
			}
			else
			{
				self.SignDocument(true, false);
			}
		}

		/// <summary>
		/// Always one-shot, even inside an edit session; returns the serialised async state for the
		/// remote side.
		/// </summary>
		[ae("SignAsyncBegin")]
		public string v()
		{
			JVJ self = this;
			return self.SignDocument(false, true);
		}

		/// <summary>
		/// Completes async signing. The state text is parsed, fnx is reopened, a new document and
		/// handler are built with the timestamp settings, and CompleteAsyncOperation merges the
		/// remote signature into fnx. Every object passes through aT.j in the finally, and f
		/// receives whether it succeeded.
		/// </summary>
		[ae("SignAsyncEnd")]
		public void a(string signedData)
		{
			JVJ self = this;
			emy = aT.P();
			fnx = JVr.p(emt, emu, emv, emz, foi);
			fny = true;
			// The state is parsed with epy.PO() and the same JSON test (Pd() equal to 4) that
			// SaveAsyncState used when writing it.
			SBDC.TElDCAsyncState state = Jfi.L(signedData, epy.PO(), epy.Pd() == 4);
			fnw = new SBPDF.TElPDFDocument();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
			bool success = false;
			try
			{
				try
				{
					// The timestamp server must be set up here again, because the handler used
					// when the operation began no longer exists.
					if (!aT.a(epm))
					{
						if ((SBStrUtils.__Global.StringStartsWith(epm, "http://", true) || SBStrUtils.__Global.StringStartsWith(epm, "https://", true)) || SBStrUtils.__Global.StringStartsWith(epm, "virtual://", true))
						{
							tspClient.l(epm, epn, self.ks().lw(), 28932);
							handler.TSPClient = tspClient;
						}
						else
						{
							aT.Ed(1048584, "Unsupported timestamp type");
						}
					}
					else
					{
						handler.TSPClient = null;
					}
					self.U(0, string.Concat(ems, ".BeforeCompleteAsync.SecurityHandler"), (object)handler);
					self.U(0, string.Concat(ems, ".BeforeCompleteAsync.PDFDocument"), (object)fnw);
					// The document is given fnx directly instead of being opened first; the state
					// and handler finish the signature.
					fnw.CompleteAsyncOperation(fnx, state, handler);
					success = true;
				}
				catch (System.Exception ex)
				{
					zq.Ep(ex, "Failed to sign the file");
				}
			}
			finally
			{
				object obj = handler;
				aT.j(ref obj);
				handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
				obj = state;
				aT.j(ref obj);
				state = (SBDC.TElDCAsyncState)obj;
				obj = fnw;
				aT.j(ref obj);
				fnw = (SBPDF.TElPDFDocument)obj;
				((JHz)self).f(success);
				JVr.qr(foi);
			}
		}

		/// <summary>
		/// Updates an existing signature inside a BeginEdit/EndEdit pair. With updateKind
		/// "TimestampOnly" it timestamps a signature that has none; otherwise it extends the
		/// signature with Update at a computed validation moment and, when epm is set, adds a
		/// visible document timestamp.
		/// </summary>
		[ae("Update")]
		public void s(string signatureId)
		{
			JVJ self = this;
			emy = aT.P();
			JHo info = (JHo)(object)eqd;
			eqd.lC();
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler timestampHandler = null;
			try
			{
				bool success = false;
				// BeginEdit(true) reuses an open edit session or opens fnx on its own; EndEdit in
				// the finally saves only when success was reached.
				self.BeginEdit(true);
				try
				{
					int signatureIndex;
					// An empty ID means the newest signature; otherwise eqa.q maps the ID from
					// oe.I to an index, and a negative index goes to oe.n.
					if (aT.a(signatureId))
					{
						signatureIndex = fnw.SignatureCount - 1;
					}
					else
					{
						signatureIndex = eqa.q(oe.I(signatureId));
						if (signatureIndex < 0)
						{
							oe.n();
						}
					}
					// Rejects indices outside 0 to SignatureCount-1, including -1 for a document
					// with no signatures.
					if (fnw.SignatureCount <= signatureIndex || signatureIndex < 0)
					{
						aT.Ed(1048577, "Index out of bounds");
					}
					SBPDF.TElPDFSignature signature = fnw.get_Signatures(signatureIndex);
					// Set before the type check, so an enclosing edit session keeps the document
					// open.
					foc = true;
					if (!((object)signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
					{
						aT.Ed(26214409, "Cannot update this type of signature");
					}
					SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
					self.SetupHandler(handler, false);
					// Only assembly options are applied here; output intents are left alone when
					// updating.
					fnw.AssemblyOptions = assemblyOptions;
					handler.PAdESOptions = padesOptions;
					handler.ExtensionIdentifierMode = extensionIdentifierMode;
					handler.OfflineMode = eob;
					handler.AutoCollectRevocationInfo = autoCollectRevocationInfo;
					handler.IgnoreChainValidationErrors = eod;
					handler.CollectRevInfoForTimestamps = collectRevInfoForTimestamps;
					handler.IncludeRevocationInfoToAdbeAttribute = includeRevInfoToAdbe;
					handler.DeepValidation = deepValidation;
					handler.ForceCompleteChainValidation = eoc;
					if (includeRevocationInfo)
					{
						self.FillRevocationInfo(handler.CustomRevocationInfo);
					}
					string server;
					if (SBStrUtils.__Global.StringEquals(updateKind, "TimestampOnly", true))
					{
						server = epm;
						if (aT.a(server))
						{
							aT.Ed(26214411, "No timestamp server specified");
						}
						// A signature that already carries a timestamp is refused in TimestampOnly
						// mode.
						if (((object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0)
						{
							aT.Ed(26214409, "Cannot update this type of signature");
						}
						if ((SBStrUtils.__Global.StringStartsWith(server, "http://", true) || SBStrUtils.__Global.StringStartsWith(server, "https://", true)) || SBStrUtils.__Global.StringStartsWith(server, "virtual://", true))
						{
							tspClient.l(server, epn, "", 28932);
							handler.TSPClient = tspClient;
						}
						else
						{
							aT.Ed(1048584, "Unsupported timestamp type");
						}
						signature.Options = signatureOptions;
						signature.UseHexEncoding = textObjEncoding == 2;
						string customName = info.rJ();
						int customNameLength;
						if (customName != null)
						{
							customNameLength = customName.Length;
						}
						else
						{
							customNameLength = 0;
						}
						if (customNameLength > 0)
						{
							handler.CustomName = info.rJ();
						}
						else
						{
							handler.CustomName = "Adobe.PPKLite";
						}
						handler.HashAlgorithm = JfV.kj(eqd.lw());
						handler.SignatureSizeEstimationStrategy = sizeEstimationStrategy;
						handler.PredefinedSignatureSize = predefinedSignatureSize;
						handler.IgnoreTimestampFailure = ignoreTimestampFailure;
						try
						{
							self.U(0, string.Concat(ems, ".BeforeUpdate.PdfSignature"), (object)signature);
							self.U(0, string.Concat(ems, ".BeforeUpdate.SecurityHandler"), (object)handler);
							signature.Timestamp();
						}
						catch (System.Exception ex)
						{
							zq.kW(ex);
						}
					}
					else
					{
						// Unless the library's legacy validation is on, the signature is validated
						// at the time of the next later signature. The code takes the first later
						// entry whose J and eqn are 0 and whose E is set, and uses that E when eoz
						// is empty or later than it.
						if (!SBCertValidator.__Global.G_UseLegacyAdESValidation)
						{
							System.DateTime validationMoment = eoz;
							int nextIndex = signatureIndex + 1;
							while (nextIndex < fnw.SignatureCount)
							{
								JHo nextInfo = ((JHX)(object)eqa).a(nextIndex);
								// Example: updating signature 0 of 3, where entry 1 qualifies with
								// time t1 and eoz is empty, sets the validation moment to t1.
								if (((oJ)nextInfo).J == 0 && nextInfo.eqn == 0 && !SBDateUtils.__Global.IsEmptyDateTime(((oJ)nextInfo).E))
								{
									if (SBDateUtils.__Global.IsEmptyDateTime(validationMoment) || SBDateUtils.__Global.DateTimeAfter(validationMoment, ((oJ)nextInfo).E))
									{
										validationMoment = ((oJ)nextInfo).E;
									}
									break;
								}
								nextIndex++;
							}
							handler.ValidationMoment = validationMoment;
						}
						try
						{
							self.U(0, string.Concat(ems, ".BeforeUpdate.PdfSignature"), (object)signature);
							self.U(0, string.Concat(ems, ".BeforeUpdate.SecurityHandler"), (object)handler);
							signature.Update();
						}
						catch (System.Exception ex)
						{
							zq.kW(ex);
						}
						// A configured server also adds a visible document timestamp after the
						// update.
						server = epm;
						if (!aT.a(server))
						{
							timestampHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
							self.AddDocumentTimestamp(server, timestampHandler, false);
						}
					}
					self.U(0, string.Concat(ems, ".BeforeSaveDocument.PdfSignature"), (object)signature);
					self.U(0, string.Concat(ems, ".BeforeSaveDocument.SecurityHandler"), (object)handler);
					self.U(0, string.Concat(ems, ".BeforeSaveDocument.PDFDocument"), (object)fnw);
					success = true;
				}
				finally
				{
					// Runs even when the update failed, passing success so that a failed update is
					// not saved.
					self.EndEdit(success, false);
				}
			}
			finally
			{
				// The timestamp handler is kept until after EndEdit has saved or closed the
				// document that refers to it.
				object obj = timestampHandler;
				aT.j(ref obj);
				timestampHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
			}
		}

		/// <summary>
		/// Parses an async reply the same way SignAsyncEnd does and returns the extra data it
		/// carries as a UTF-8 string; the handler and state both pass through aT.j afterwards.
		/// </summary>
		[ae("ExtractAsyncData")]
		public string q(string asyncReply)
		{
			JVJ self = this;
			SBDC.TElDCAsyncState state = Jfi.L(asyncReply, epy.PO(), epy.Pd() == 4);
			SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
			try
			{
				self.U(0, ems + ".BeforeExtractAsyncData.AsyncState", (object)state);
				handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
				byte[] data;
				object obj;
				try
				{
					self.U(0, ems + ".BeforeExtractAsyncData.Handler", (object)handler);
					data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, state);
				}
				finally
				{
					obj = handler;
					aT.j(ref obj);
					handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
				}
				return SBStrUtils.__Global.UTF8ToStr(data);
			}
			finally
			{
				object obj = state;
				aT.j(ref obj);
				state = (SBDC.TElDCAsyncState)obj;
			}
		}

		/// <summary>
		/// Appends an entry holding only custom data, with CRLF added, and returns its index in the
		/// custom text list.
		/// </summary>
		[ae("AddWidgetCustomData")]
		public int v(string customData)
		{
			int index = widget.f.WidgetProps.CustomText.Add();
			widget.f.WidgetProps.CustomText[index].CustomData = customData + "\r\n";
			return index;
		}

		/// <summary>
		/// Adds a text entry at (x, y). A fontSize containing a space sets the X and Y sizes
		/// separately; for example "10 12" gives X 10 and Y 12, while "9" uses the single-size
		/// overload.
		/// </summary>
		[ae("AddWidgetText")]
		public int I(string text, int x, int y, string fontSize)
		{
			int spacePos = aT.EZ(fontSize, " ");
			if (spacePos >= aT.f())
			{
				double fontSizeX = aT.qk(aT.b(aT.p(fontSize, aT.f(), spacePos - aT.f())));
				double fontSizeY = aT.qk(aT.b(aT.xJ(fontSize, spacePos + 1)));
				return widget.f.WidgetProps.CustomText.Add(text, (double)x, (double)y, fontSizeX, fontSizeY);
			}
			return widget.f.WidgetProps.CustomText.Add(text, (double)x, (double)y, aT.qk(fontSize));
		}

		/// <summary>
		/// Adds a text entry from an option string in JSON ("{...}") or "key=value;..." form. The
		/// keys are fontsize, fontsizex, fontsizey, x, y and fontname/font; any other key is
		/// invalid. Defaults are position 0,0 and size 10. Example: "x=20;y=40;fontsize=8 10" gives
		/// X size 8 and Y size 10.
		/// </summary>
		[ae("AddWidgetTextEx")]
		public int U(string text, string options)
		{
			JVJ self = this;
			// Empty options are invalid.
			string value = aT.b(options);
			if (aT.a(value))
			{
				aT.Ed(1048577, "Invalid value");
			}
			double x;
			double y;
			double fontSizeX;
			double fontSizeY;
			string fontName;
			try
			{
				x = 0.0;
				y = 0.0;
				fontSizeX = 10.0;
				fontSizeY = 10.0;
				fontName = "";
				// A leading "{" selects JSON; every JSON value must be a plain value, never an
				// object or array.
				if (value[aT.f()] == '{')
				{
					SBJSON.TElJsonObject json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(value), true);
					try
					{
						int last = json.Count - 1;
						int index = 0;
						if (index <= last)
						{
							last++;
							do
							{
								string key = json.NameAtIndex(index);
								SBJSON.TElJsonEntity entity = json.ValueAtIndex(index);
								if (!((object)entity is SBJSON.TElJsonValue))
								{
									aT.Ed(1048577, "Invalid value");
								}
								value = aT.b(((object)entity as SBJSON.TElJsonValue).AsString);
								if (aT.EW(key, "fontsize"))
								{
									int spacePos = aT.EZ(value, " ");
									if (spacePos >= aT.f())
									{
										fontSizeX = aT.qk(aT.b(aT.p(value, aT.f(), spacePos - aT.f())));
										fontSizeY = aT.qk(aT.b(aT.xJ(value, spacePos + 1)));
									}
									else
									{
										// A single number sets both sizes.
										fontSizeX = (fontSizeY = aT.qk(value));
									}
								}
								else if (aT.EW(key, "fontsizex"))
								{
									fontSizeX = aT.qk(value);
								}
								else if (aT.EW(key, "fontsizey"))
								{
									fontSizeY = aT.qk(value);
								}
								else if (aT.EW(key, "x"))
								{
									x = aT.qk(value);
								}
								else if (aT.EW(key, "y"))
								{
									y = aT.qk(value);
								}
								else if ((!aT.EW(key, "fontname") ? aT.EW(key, "font") : true))
								{
									fontName = value;
								}
								else
								{
									aT.Ed(1048577, "Invalid value");
								}
								index++;
							}
							while (index != last);
						}
					}
					finally
					{
						object obj = json;
						aT.j(ref obj);
						json = (SBJSON.TElJsonObject)obj;
					}
				}
				else
				{
					// Each ';' piece must contain '='; a piece without one is invalid.
					string[] pairs = aT.H(value, ';', true);
					int pairCount;
					if (pairs != null)
					{
						pairCount = ((System.Array)pairs).Length;
					}
					else
					{
						pairCount = 0;
					}
					int last = pairCount - 1;
					int index = 0;
					if (index <= last)
					{
						last++;
						do
						{
							int eqPos = aT.EZ(pairs[index], "=");
							if (eqPos < aT.f())
							{
								aT.Ed(1048577, "Invalid value");
							}
							string key = aT.b(aT.p(pairs[index], aT.f(), eqPos - aT.f()));
							value = aT.b(aT.xJ(pairs[index], eqPos + 1));
							if (aT.EW(key, "fontsize"))
							{
								eqPos = aT.EZ(value, " ");
								if (eqPos >= aT.f())
								{
									fontSizeX = aT.qk(aT.b(aT.p(value, aT.f(), eqPos - aT.f())));
									fontSizeY = aT.qk(aT.b(aT.xJ(value, eqPos + 1)));
								}
								else
								{
									fontSizeX = (fontSizeY = aT.qk(value));
								}
							}
							else if (aT.EW(key, "fontsizex"))
							{
								fontSizeX = aT.qk(value);
							}
							else if (aT.EW(key, "fontsizey"))
							{
								fontSizeY = aT.qk(value);
							}
							else if (aT.EW(key, "x"))
							{
								x = aT.qk(value);
							}
							else if (aT.EW(key, "y"))
							{
								y = aT.qk(value);
							}
							else if ((!aT.EW(key, "fontname") ? aT.EW(key, "font") : true))
							{
								fontName = value;
							}
							else
							{
								aT.Ed(1048577, "Invalid value");
							}
							index++;
						}
						while (index != last);
					}
				}
				int added = widget.f.WidgetProps.CustomText.Add(text, x, y, fontSizeX, fontSizeY);
				// A named font is resolved like SetupWidget does: a standard Type 1 font if the
				// name matches one, otherwise a TrueType font through LoadFont.
				if (!aT.a(fontName))
				{
					SBPDF.TElPDFSignatureWidgetText widgetText = widget.f.WidgetProps.CustomText[added];
					widgetText.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
					if ((int)widgetText.StandardFont == 0)
					{
						widgetText.TrueTypeFont = self.LoadFont(fontName);
					}
				}
				return added;
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				// Non-aY failures are turned into "Invalid value" through zq.f; the 0 below is
				// reached only if that call returns.
				zq.f(ex, 1048577, "Invalid value");
			}
			return 0;
		}

		/// <summary>
		/// Attaches a byte array to the open document and marks it modified through foc, so the
		/// session saves it. A null array is attached as empty.
		/// </summary>
		[ae("AttachBytes")]
		public void k(byte[] data, string name, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			JVJ self = this;
			// Needs a document opened through the Open action or an active sign; otherwise it is
			// rejected.
			if (!zq.ka(fnw))
			{
				aT.Ed(1048579, "The document is not opened");
			}
			int index = fnw.AddAttachedFile();
			SBPDF.TElPDFFileAttachment attachment = fnw.get_AttachedFiles(index);
			int length;
			if (data != null)
			{
				length = ((System.Array)data).Length;
			}
			else
			{
				length = 0;
			}
			attachment.InitBytes(data, 0, length);
			self.SetAttachmentProps(fnw.get_AttachedFiles(index), name, fileName, description, subType, creationDate, modificationDate);
			// The finished attachment is passed to U, as in the other attach actions.
			self.U(fnw.get_AttachedFiles(index));
			foc = true;
		}

		/// <summary>
		/// Attaches the content of filePath through the stream from zq.f; the stream passes through
		/// aT.j even when Init fails, and foc is set only when it succeeds.
		/// </summary>
		[ae("AttachFile")]
		public void a(string filePath, string name, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			JVJ self = this;
			if (!zq.ka(fnw))
			{
				aT.Ed(1048579, "The document is not opened");
			}
			System.IO.Stream stream = zq.f(filePath);
			try
			{
				int index = fnw.AddAttachedFile();
				fnw.get_AttachedFiles(index).Init(stream);
				self.SetAttachmentProps(fnw.get_AttachedFiles(index), name, fileName, description, subType, creationDate, modificationDate);
				self.U(fnw.get_AttachedFiles(index));
			}
			finally
			{
				object obj = stream;
				aT.j(ref obj);
				stream = (System.IO.Stream)obj;
			}
			foc = true;
		}

		/// <summary>
		/// Attaches from a caller-owned stream, which is read but not passed through aT.j here.
		/// </summary>
		[ae("AttachStream")]
		public void X(System.IO.Stream stream, string name, string fileName, string description, string subType, string creationDate, string modificationDate)
		{
			JVJ self = this;
			if (!zq.ka(fnw))
			{
				aT.Ed(1048579, "The document is not opened");
			}
			int index = fnw.AddAttachedFile();
			fnw.get_AttachedFiles(index).Init(stream);
			self.SetAttachmentProps(fnw.get_AttachedFiles(index), name, fileName, description, subType, creationDate, modificationDate);
			self.U(fnw.get_AttachedFiles(index));
			foc = true;
		}

		/// <summary>
		/// Starts an edit session that opens fnx; a second Open while one is active is rejected.
		/// </summary>
		[ae("Open")]
		public void kf()
		{
			JVJ self = this;
			if (fod)
			{
				aT.Ed(1048579, "The component is already in edit mode");
			}
			try
			{
				emy = aT.P();
				self.BeginEdit(true);
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Ends the edit level with saveChanges, then passes editHandler through aT.j so the next
		/// session may sign again, and finally calls oU's f.
		/// </summary>
		[ae("Close")]
		public void OL(bool saveChanges)
		{
			JVJ self = this;
			try
			{
				emy = aT.P();
				try
				{
					try
					{
						self.EndEdit(saveChanges, false);
					}
					finally
					{
						object obj = editHandler;
						aT.j(ref obj);
						editHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)obj;
					}
				}
				finally
				{
					((oU)self).f();
				}
			}
			catch (aY)
			{
				throw;
			}
			catch (System.Exception ex)
			{
				zq.Ep(ex, "Operation failed");
			}
		}

		/// <summary>
		/// Same result as L: the JHo behind eqd.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public JHo ks()
		{
			JVJ self = this;
			return self.L();
		}

		/// <summary>
		/// Returns the shared HV instance created in HV's static constructor.
		/// </summary>
		public override aN.sd xT()
		{
			return JVJ.HV.U;
		}

		/// <summary>
		/// Builds fnw from fnx at position 0 with the same wiring as OpenDocument. On failure, fnw
		/// and foq pass through aT.j and zq.Ep receives the load message; unlike OpenDocument, f
		/// and JVr.qr are left to the caller.
		/// </summary>
		private void LoadDocument()
		{
			JVJ self = this;
			fnw = new SBPDF.TElPDFDocument();
			try
			{
				fnw.DecryptionMode = 2;
				fnw.OwnActivatedSecurityHandlers = true;
				fnw.Adobe8Compatibility = false;
				fnw.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(((JHz)this).s);
				fnw.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(I);
				fnw.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(I);
				fnw.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(this.PrepareSignatureWidget);
				self.U(0, string.Concat(ems, ".BeforeOpenDocument.PDFDocument"), (object)fnw);
				// Rewinding is needed because fnx may already have been read or written by an
				// earlier open or save.
				SBStreams.__Global.SetStreamPosition(fnx, 0L);
				fnw.Open(fnx);
				self.U(0, string.Concat(ems, ".AfterOpenDocument.PDFDocument"), (object)fnw);
			}
			catch (System.Exception ex)
			{
				object obj = fnw;
				aT.j(ref obj);
				fnw = (SBPDF.TElPDFDocument)obj;
				obj = foq;
				aT.j(ref obj);
				foq = (SBCustomCertStorage.TElCustomCertStorage)obj;
				zq.Ep(ex, "Failed to load the file");
			}
		}

		/// <summary>
		/// Edit-mode close, like FinishSigning but without f and JVr.qr (EndEdit runs those). It
		/// returns null at once when zq.ka(fnw) is false, so a second close at the outer level does
		/// nothing.
		/// </summary>
		private SBDC.TElDCAsyncState CloseDocument(bool save, bool async)
		{
			JVJ self = this;
			SBDC.TElDCAsyncState state = null;
			if (!zq.ka(fnw))
			{
				return state;
			}
			try
			{
				try
				{
					// Same save, async and close sequence as FinishSigning; keep the two in step.
					if (save)
					{
						self.b();
					}
					if (async && save)
					{
						SBDC.TSBDCAsyncSignMethod signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						if (epy.PI() == 1)
						{
							signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
						}
						else if (epy.PI() == 0)
						{
							signMethod = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
						}
						else
						{
							aT.Ed(1048578, "Unsupported async sign method");
						}
						SBDCSec.TElDCClientPSKRequestSignatureHandler pskHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
						SBDCSec.TElDCParameters parameters = new SBDCSec.TElDCParameters();
						try
						{
							pskHandler.KeyID = epy.h();
							pskHandler.KeySecret = epy.G();
							string extra = epy.fac;
							int extraLength;
							if (extra != null)
							{
								extraLength = extra.Length;
							}
							else
							{
								extraLength = 0;
							}
							if (extraLength > 0)
							{
								parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(epy.fac), 0);
							}
							parameters.AsyncSignMethod = signMethod;
							parameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
							parameters.SecurityParameters.SignatureHandler = pskHandler;
							parameters.SecurityParameters.UseAuthenticatedRequests = true;
							parameters.SecurityParameters.HashAlgorithm = epy.faa;
							parameters.PublicKeyAlgorithm = epy.fab;
							parameters.DocumentID = epy.PO();
							state = fnw.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(epy.PP()));
						}
						finally
						{
							object obj = parameters;
							aT.j(ref obj);
							parameters = (SBDCSec.TElDCParameters)obj;
							obj = pskHandler;
							aT.j(ref obj);
							pskHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)obj;
						}
					}
					else
					{
						fnw.Close(save);
					}
				}
				catch (System.Exception ex)
				{
					zq.Ep(ex, "Failed to sign the file");
				}
			}
			finally
			{
				// fnw and foq pass through aT.j whether the close succeeded or not, so a later
				// BeginEdit must reload.
				object obj = fnw;
				aT.j(ref obj);
				fnw = (SBPDF.TElPDFDocument)obj;
				obj = foq;
				aT.j(ref obj);
				foq = (SBCustomCertStorage.TElCustomCertStorage)obj;
			}
			return state;
		}

		/// <summary>
		/// Makes sure the catalog has an OutputIntent with the given subtype. Existing intents are
		/// scanned, and the DestOutputProfile of the last OutputIntent dictionary seen is
		/// remembered. If none matches, a new intent is added that reuses that profile when it is a
		/// resolved reference, or else embeds the built-in profile stream.
		/// </summary>
		private void AddOutputIntent(string subtype, SBPDF.TElPDFDocument document)
		{
			// The OutputIntents array is created and stored in the catalog when missing.
			SBPDFCore.TElPDFArray intents = SBPDFCore.__Global.GetArrayObjectFromDictionary(document.DocumentCatalog, "OutputIntents", false);
			if (!zq.ka(intents))
			{
				intents = new SBPDFCore.TElPDFArray(document.PDFFile);
				document.DocumentCatalog.SetItemByName("OutputIntents", (SBPDFCore.TElPDFObject)intents);
			}
			SBPDFCore.TElPDFObject profile = null;
			bool found = false;
			int last = (int)intents.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					SBPDFCore.TElPDFDictionary intent;
					// Entries that are not dictionaries, or whose Type is not OutputIntent, are
					// skipped without touching profile.
					if ((object)intents[index] is SBPDFCore.TElPDFDictionary)
					{
						intent = (object)intents[index] as SBPDFCore.TElPDFDictionary;
						if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "Type", "", false) == "OutputIntent")
						{
							profile = intent.GetItemByName("DestOutputProfile");
							// A matching subtype stops the scan, and nothing is added.
							if (SBPDFCore.__Global.GetNameObjectFromDictionary(intent, "S", "", false) == subtype)
							{
								found = true;
								break;
							}
						}
					}
					index++;
				}
				while (index != last);
			}
			if (!found)
			{
				SBPDFCore.TElPDFDictionary intent = new SBPDFCore.TElPDFDictionary(document.PDFFile);
				intents.Add(intent);
				int objNumber;
				int genNumber;
				// Example: with outputIntents 3, the GTS_PDFA1 call embeds the stream, and the
				// GTS_PDFX call finds that intent's reference and reuses it, so both intents share
				// one profile object.
				if (((object)profile is SBPDFCore.TElPDFRef) && zq.ka(((object)profile as SBPDFCore.TElPDFRef).Obj))
				{
					objNumber = ((object)profile as SBPDFCore.TElPDFRef).ObjNumber;
					genNumber = ((object)profile as SBPDFCore.TElPDFRef).GenNumber;
				}
				else
				{
					// The embedded profile stream gets N set to 3, the fixed bytes below,
					// compression, and a new indirect object number.
					SBPDFCore.TElPDFStream stream = SBPDFCore.__Global.CreateStream(document.PDFFile);
					SBPDFCore.__Global.AddIntObjectToDictionary(stream.Dict, "N", 3);
					stream.Stream = SBEncoding.__Global.Base64DecodeArray("AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//");
					SBPDFCore.__Global.CompressStream(stream, false);
					objNumber = 0;
					genNumber = 0;
					document.CreateIndirectObject(stream, ref objNumber, ref genNumber);
				}
				// The descriptive entries are fixed text identical for both subtypes; only S
				// differs.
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
		/// Writes a profile policy into the first signer: the identifier, a SHA256 policy hash from
		/// aT.qs, and always a URI qualifier. A user-notice qualifier follows under the same rule
		/// as BeforeSign.
		/// </summary>
		private void SetPolicy(string policyId, string policyUri, string policyHash, SBCMS.TElSignedCMSMessage message, JHo info)
		{
			message[0].SignaturePolicy.Included = true;
			message[0].SignaturePolicy.Signed = true;
			message[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
			message[0].SignaturePolicy.PolicyHash.HashAlgorithm = JfV.kj("SHA256");
			message[0].SignaturePolicy.PolicyHash.HashValue = aT.qs(policyHash);
			int qualifier = message[0].SignaturePolicy.AddQualifier();
			message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
			message[0].SignaturePolicy[qualifier].URI = policyUri;
			string organization = info.C;
			int organizationLength;
			if (organization != null)
			{
				organizationLength = organization.Length;
			}
			else
			{
				organizationLength = 0;
			}
			bool hasNotice;
			if (organizationLength > 0)
			{
				hasNotice = true;
			}
			else
			{
				string explicitText = info.eqw;
				int explicitTextLength;
				if (explicitText != null)
				{
					explicitTextLength = explicitText.Length;
				}
				else
				{
					explicitTextLength = 0;
				}
				hasNotice = explicitTextLength > 0;
			}
			// Same rule as BeforeSign: the notice is added when the organisation or the explicit
			// text is non-empty.
			if (hasNotice)
			{
				qualifier = message[0].SignaturePolicy.AddQualifier();
				message[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
				message[0].SignaturePolicy[qualifier].ExplicitText = info.eqw;
				message[0].SignaturePolicy[qualifier].Organization = info.C;
				int[] noticeNumbers = info.eqx;
				int noticeCount;
				if (noticeNumbers != null)
				{
					noticeCount = ((System.Array)noticeNumbers).Length;
				}
				else
				{
					noticeCount = 0;
				}
				int last = noticeCount - 1;
				int index = 0;
				if (index <= last)
				{
					last++;
					do
					{
						int added = message[0].SignaturePolicy[qualifier].AddNoticeNumber();
						message[0].SignaturePolicy[qualifier][added] = info.eqx[index];
						index++;
					}
					while (index != last);
				}
			}
		}

		/// <summary>
		/// Appends one attribute per entry that parser reads from text, with "=" separating name
		/// and value and CRLF separating lines. Each name goes through StrToOID and each value
		/// through aT.qs. An entry that fails is skipped alone, so earlier entries stay.
		/// </summary>
		private void AddCustomAttributes(Xc parser, string text, SBPKCS7Utils.TElPKCS7Attributes attributes)
		{
			// Cleared first, because one parser serves both the signed and the unsigned list.
			parser.U().Clear();
			parser.U(text, "", "=", "\r\n", true);
			int last = parser.U().get_Count() - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					try
					{
						byte[] oid = SBStrUtils.__Global.StrToOID(parser.U().e(index).n());
						byte[] value = aT.qs(parser.U().e(index).X());
						// Count grows by one per entry, and the new slot gets the OID and a single
						// value.
						int attrIndex = attributes.Count;
						attributes.Count = attrIndex + 1;
						attributes.SetAttribute(attrIndex, oid);
						attributes.get_Values(attrIndex).Add(value);
					}
					catch (System.Exception)
					{
					}
					index++;
				}
				while (index != last);
			}
		}

		/// <summary>
		/// Measures text for the FontName, Text and optional FontSize arguments. Empty text gives
		/// "0". The text is reversed and reshaped like the widget does before measuring. Standard
		/// Type 1 fonts use the library metrics; other fonts are loaded and measured through a
		/// glyph subset. Without FontSize, the unscaled width is returned as an integer.
		/// </summary>
		private string GetTextWidth(zo args)
		{
			JVJ self = this;
			string fontName = aT.b(args.o("FontName"));
			string text = args.o("Text");
			double fontSize = 0.0;
			// FontSize is parsed before FontName is checked, so a bad size is reported first.
			string fontSizeText = aT.b(args.o("FontSize"));
			if (!aT.a(fontSizeText))
			{
				try
				{
					fontSize = aT.qk(fontSizeText);
				}
				catch (System.Exception ex)
				{
					zq.f(ex, 1048577, "Invalid value");
				}
			}
			if (aT.a(fontName))
			{
				aT.Ed(1048577, "Invalid value");
			}
			string result;
			if (aT.a(text))
			{
				result = "0";
				return result;
			}
			// Applying the widget's RTL and Arabic settings keeps the measured width equal to the
			// width the widget will draw.
			if (((JHo)(object)eqd).x_.WidgetProps.AutoReverseRTLText && SBStrUtils.__Global.IsRTLText(text))
			{
				text = SBStrUtils.__Global.ReverseRTLText(text);
			}
			if (((JHo)(object)eqd).x_.WidgetProps.AutoReshapeArabicSymbols)
			{
				text = SBStrUtils.__Global.ReshapeArabicSymbols(text, ((JHo)(object)eqd).x_.WidgetProps.UseArabicLigature);
			}
			SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
			if ((int)standardFont != 0)
			{
				if (!aT.a(fontSizeText))
				{
					result = xT().xA(SBPDF.__Global.GetPDFTextWidth(text, fontSize, standardFont));
				}
				else
				{
					result = xT().xA((long)SBPDF.__Global.GetPDFTextWidth(text, standardFont));
				}
			}
			else
			{
				SBOpenTypeFont.TElOTFFileInfo fontInfo = self.LoadFont(fontName);
				SBOpenTypeFont.TElOTFSubset subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
				try
				{
					subset.AppendText(text);
					subset.PrepareGlyphs();
					if (!aT.a(fontSizeText))
					{
						result = xT().xA(subset.GetTextWidth(text, fontSize));
					}
					else
					{
						result = xT().xA((long)subset.GetTextWidth(text));
					}
				}
				finally
				{
					object obj = subset;
					aT.j(ref obj);
					subset = (SBOpenTypeFont.TElOTFSubset)obj;
				}
			}
			return result;
		}

		/// <summary>
		/// Checks that a font can draw every character in Text. Empty text, and any standard Type 1
		/// font, give true without checking glyphs; other fonts are loaded and checked through a
		/// subset.
		/// </summary>
		private bool AreAllGlyphsAvailable(zo args)
		{
			JVJ self = this;
			string fontName = aT.b(args.o("FontName"));
			string text = args.o("Text");
			if (aT.a(fontName))
			{
				aT.Ed(1048577, "Invalid value");
			}
			bool result;
			if (aT.a(text))
			{
				result = true;
				return result;
			}
			SBPDF.TSBPDFStandardType1Font standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
			if ((int)standardFont != 0)
			{
				result = true;
			}
			else
			{
				SBOpenTypeFont.TElOTFFileInfo fontInfo = self.LoadFont(fontName);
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
					aT.j(ref obj);
					subset = (SBOpenTypeFont.TElOTFSubset)obj;
				}
			}
			return result;
		}

		/// <summary>
		/// Lists the system font names, each followed by CRLF; two fonts give "A\r\nB\r\n", and
		/// none gives an empty string.
		/// </summary>
		private string GetSystemFontNames()
		{
			if (!zq.ka(systemFonts))
			{
				systemFonts = new SBStringList.TElStringList();
				JVr.qu(systemFonts);
			}
			string result = "";
			int last = systemFonts.Count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					result = result + systemFonts.Name(index) + "\r\n";
					index++;
				}
				while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Builds an image from the named arguments and adds it to the widget at X, Y with the
		/// given width and height. ImageType must be jpeg2000, jpeg or custom. Optional bits,
		/// colour space and interpolate ("true" or "1") apply only when non-empty.
		/// </summary>
		private int AddImage(zo args)
		{
			SBPDF.TElPDFImage image = new SBPDF.TElPDFImage();
			double x;
			double y;
			double width;
			double height;
			string value;
			try
			{
				x = 0.0;
				y = 0.0;
				width = 0.0;
				height = 0.0;
				try
				{
					// Any parse failure in this block is turned into "Invalid value" through zq.f.
					image.Data = oe.o(args.o("ImageData"));
					image.Width = aT.qb(aT.b(args.o("ImageWidth")));
					image.Height = aT.qb(aT.b(args.o("ImageHeight")));
					value = aT.b(args.o("ImageType"));
					if (aT.EW(value, "jpeg2000"))
					{
						image.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
					}
					else if (aT.EW(value, "jpeg"))
					{
						image.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
					}
					else if (aT.EW(value, "custom"))
					{
						image.ImageType = SBPDF.TSBPDFImageType.pitCustom;
					}
					else
					{
						aT.Ed(1048577, "Invalid value");
					}
					value = aT.b(args.o("ImageBitsPerComponent"));
					if (!aT.a(value))
					{
						image.BitsPerComponent = aT.qb(value);
					}
					value = aT.b(args.o("ImageColorSpace"));
					if (!aT.a(value))
					{
						image.ColorSpaceType = JVr.z(value);
					}
					value = aT.b(args.o("ImageInterpolate"));
					if (!aT.a(value))
					{
						image.Interpolate = (aT.EW(value, "true") || value == "1");
					}
					x = aT.qk(aT.b(args.o("X")));
					y = aT.qk(aT.b(args.o("Y")));
					width = aT.qk(aT.b(args.o("Width")));
					height = aT.qk(aT.b(args.o("Height")));
				}
				catch (System.Exception ex)
				{
					zq.f(ex, 1048577, "Invalid value");
				}
				int index = widget.f.WidgetProps.CustomText.Count;
				widget.f.WidgetProps.AddImage(image, x, y, width, height);
				return index;
			}
			catch (System.Exception ex)
			{
				object obj = image;
				aT.j(ref obj);
				image = (SBPDF.TElPDFImage)obj;
				zq.f(ex, 1048577, "Invalid value");
			}
			return 0;
		}

		/// <summary>
		/// Factory for this component: xH reports the JVJ type, p builds a new JVJ for an owner and
		/// context, and U is the single shared instance that xT returns.
		/// </summary>
		public class HV : JHz.HH
		{
			internal static readonly JVJ.HV U;

			public HV()
			{
			}

			public override System.Type xH()
			{
				return typeof(JVJ);
			}

			/// <summary>
			/// Creates the shared instance once, when HV is first used.
			/// </summary>
			static HV()
			{
				U = new JVJ.HV();
			}

			public override object p(object owner, object context)
			{
				return new JVJ(owner, context);
			}
		}
	}
}
