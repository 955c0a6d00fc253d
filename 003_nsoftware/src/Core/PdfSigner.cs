/*
 * Signs PDF documents with PAdES signatures. The input is opened into an SBPDF document, a
 * signature is added or updated, its PAdES security handler is set from this component's fields
 * and the NewSignature settings, and the document is closed to write the output. Sign and
 * SignExternal use SignInternal when Open has put the component in edit mode, and SignWithOptions
 * otherwise; SignWithOptions opens, signs and closes in one call, and SignAsyncBegin also goes
 * through it. In edit mode, BeginEdit and ClosePDFDocumentIfRequired count nested uses in
 * documentFlags so that one document stays open across Open, Sign, Update, the Attach methods and
 * Close. Handler and document callbacks route certificate validation, CMS policy attributes,
 * external signing and widget drawing through the listener, and static helpers add output intents,
 * policies, custom attributes and widget text or images.
 */
using System;
using System.IO;
using SBUtils;

namespace Core
{
using SBPDF = Pdf; using SBPAdES = PAdES;
/// <summary>
/// The class keeps one SBPDF document (FPDFDocument) and its input stream as shared state across
/// the opening, signing, editing and closing methods. The option fields below are copied onto each
/// new or updated signature handler, and InitializeDefaults restores them.
/// </summary>
[TypeInfoAttribute("PDFSigner", 2050, "")]
public class PdfSigner : PdfSignatureComponent
	{
	 /// <summary>
	 /// Listener is set only when the owner implements IWidgetSignEvents; the 'as' cast yields null
	 /// if that owner is not also an ISignatureValidationEvents2. The owned objects are nulled
	 /// first because InitializeDefaults disposes whatever they hold before it creates the widget
	 /// properties and the timestamp client.
	 /// </summary>
	 public PdfSigner(object owner, object context) : base(owner, context) {
	PdfSigner self = this;
	if (owner is IWidgetSignEvents)
	{
	Listener = (object)(IWidgetSignEvents)owner as ISignatureValidationEvents2;
	}
	Label = "PDFSigner";
	WidgetProperties = null;
	FTspClient = null;
	FCachedFonts = null;
	FFontPaths = null;
	FFontNamesWithPaths = null;
	FHandler = null;
	self.InitializeDefaults();
	} 
	/// <summary>
	/// Timestamp client shared by every timestamp request in this class. InitializeDefaults wires
	/// its events to this component, and each signing or update path calls Configure on it before
	/// assigning it to a handler.
	/// </summary>
	protected internal FileTspClient FTspClient;
	 /// <summary>
	 /// DisposeAndNull takes an object by ref, so each owned field is copied to a local, disposed,
	 /// and written back as null through a cast. The font cache goes through ClearFontCache so that
	 /// the font objects it holds are disposed as well, before the base class releases its own
	 /// state.
	 /// </summary>
	 public override void DisposeManaged() {
	PdfSigner self = this;
	object item = FTspClient;
	ValueUtilities.DisposeAndNull(ref item);
	FTspClient = (FileTspClient)item;
	item = WidgetProperties;
	ValueUtilities.DisposeAndNull(ref item);
	WidgetProperties = (PdfSignatureAppearance)item;
	self.ClearFontCache();
	item = FFontNamesWithPaths;
	ValueUtilities.DisposeAndNull(ref item);
	FFontNamesWithPaths = (SBStringList.TElStringList)item;
	item = FFontPaths;
	ValueUtilities.DisposeAndNull(ref item);
	FFontPaths = (SBStringList.TElStringList)item;
	item = FHandler;
	ValueUtilities.DisposeAndNull(ref item);
	FHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;
	base.DisposeManaged();
	} 
	 /// <summary>
	 /// Appearance settings for the signature widget. InitializeDefaults points its FSignature at
	 /// the native signature of NewSignature, so widget text and images added through it land on
	 /// the signature that SetupSignature later applies.
	 /// </summary>
	 protected internal PdfSignatureAppearance WidgetProperties;
	 /// <summary>
	 /// Handler of the signature made by SignInternal. A non-null value means a signature was
	 /// already added in the current Open/Close session, and Close disposes it.
	 /// </summary>
	 protected internal SBPAdES.TElPDFAdvancedPublicKeySecurityHandler FHandler;
	 protected internal bool IncludeRevocationInfo;
	 protected internal bool DeepValidation;
	 protected internal bool AutoCollectRevocationInfo;
	 protected internal bool IncludeRevocationInfoToAdbeAttribute;
	 protected internal SBPAdES.TSBPAdESSignatureSizeEstimationStrategy FSignatureSizeEstimationStrategy;
	 protected internal int PredefinedSignatureSize;
	 protected internal int ExtraSpace;
	 protected internal bool IgnoreTimestampFailure;
	 /// <summary>
	 /// Index of an empty signature field to fill; a negative value makes signing add a new field.
	 /// SignWithOptions and SignInternal overwrite it when EmptyFullFieldName matches a field, so a
	 /// match stays in effect for later calls.
	 /// </summary>
	 protected internal int SignatureFieldIndex;
	 protected internal string EmptyFullFieldName;
	 /// <summary>
	 /// Comma-separated commitment names read by tsbPDFBeforeSignEventCallback. Entries that are
	 /// not one of the known names are treated as OIDs.
	 /// </summary>
	 protected internal string Commitments;
	 protected internal int AssemblyOptions;
	 protected internal int SignatureOptions;
	 protected internal int PAdESOptions;
	 protected internal SBPAdES.TSBPAdESExtensionIdentifierMode FExtensionIdentifierMode;
	 protected internal bool UseLegacyVisualStyle;
	 protected internal bool AutoRotateSignature;
	 /// <summary>
	 /// The value -1 means unset. SetConfig keeps a colour value and the X/Y sample point apart:
	 /// setting a colour resets X and Y to -1, and setting either coordinate to 0 or more defaults
	 /// the other coordinate to 0.
	 /// </summary>
	 protected internal int TransparentColor;
	 protected internal int TransparentColorX;
	 protected internal int TransparentColorY;
	 protected internal int TransparentColorDelta;
	 /// <summary>
	 /// Only the value 2 turns on hex encoding for the signature's text objects; every other value
	 /// leaves hex encoding off.
	 /// </summary>
	 protected internal int TextObjEncoding;
	 /// <summary>
	 /// Font cache keyed by resolved file name, with the loaded font stored as the list object.
	 /// GetTrueTypeFont creates it on first use and ClearFontCache frees it.
	 /// </summary>
	 protected internal SBStringList.TElStringList FCachedFonts;
	 /// <summary>
	 /// Directories searched for font files. They are filled from the system folders on first use,
	 /// unless SetConfig FontPaths has already set them.
	 /// </summary>
	 protected internal SBStringList.TElStringList FFontPaths;
	 /// <summary>
	 /// Name=path map of system fonts. GetTrueTypeFont or GetSystemFontNamesText builds it lazily
	 /// and it is reused afterwards.
	 /// </summary>
	 protected internal SBStringList.TElStringList FFontNamesWithPaths;
	 protected internal bool CollectRevInfoForTimestamps;
	 /// <summary>
	 /// Carries the library's last-widget flag out to the SignatureWidgetPrepare notification
	 /// handler and back again, so that the handler can change it.
	 /// </summary>
	 protected internal bool LastSignatureWidget;
	 protected internal string UpdateKind;
	 /// <summary>
	 /// Bit set read by SetupDocument: the value 1 adds a GTS_PDFA1 intent and 2 adds a GTS_PDFX
	 /// intent.
	 /// </summary>
	 protected internal int AddOutputIntents;
	 /// <summary>
	 /// Called from the constructor and from ClearState, so it must handle objects that already
	 /// exist: each owned object is disposed before it is replaced. The widget properties and
	 /// timestamp client are recreated with their events rewired. The font lists and FHandler stay
	 /// null and are rebuilt on demand. The remaining lines restore option defaults:
	 /// SignatureFieldIndex -1 means a new field is added when signing, and a TransparentColor, X
	 /// and Y of -1 mean no transparent colour is set.
	 /// </summary>
	 internal void InitializeDefaults() {
	PdfSigner self = this;
	object item = WidgetProperties;
	ValueUtilities.DisposeAndNull(ref item);
	WidgetProperties = (PdfSignatureAppearance)item;
	WidgetProperties = new PdfSignatureAppearance();
	// Binds the widget settings to the native signature object of NewSignature, so changes made
	// through WidgetProperties.FSignature act on the signature that will be applied.
	WidgetProperties.FSignature = ((PdfSignatureSettings)(object)NewSignature).NativeSignature;
	WidgetProperties.BackgroundChanged += new SimpleEventHandler(OnSignatureCallback);
	item = FTspClient;
	ValueUtilities.DisposeAndNull(ref item);
	FTspClient = (FileTspClient)item;
	FTspClient = new FileTspClient();
	FTspClient.BeforeAttempt += new NotifyEvent(HandleBeforeTimestamp);
	FTspClient.OnTimestampNeeded += new SBTSPClient.TSBTimestampNeededEvent(HandleTimestampNeeded);
	FTspClient.OnTSPError += new SBTSPClient.TSBTSPErrorEvent(HandleTspError);
	item = FFontNamesWithPaths;
	ValueUtilities.DisposeAndNull(ref item);
	FFontNamesWithPaths = (SBStringList.TElStringList)item;
	item = FFontPaths;
	ValueUtilities.DisposeAndNull(ref item);
	FFontPaths = (SBStringList.TElStringList)item;
	item = FHandler;
	ValueUtilities.DisposeAndNull(ref item);
	FHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;
	// Runs after the lists above are gone; ClearFontCache disposes the cached font objects one by
	// one and leaves the cache null.
	self.ClearFontCache();
	IncludeRevocationInfo = false;
	DeepValidation = true;
	AutoCollectRevocationInfo = true;
	IncludeRevocationInfoToAdbeAttribute = false;
	FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
	PredefinedSignatureSize = 0;
	ExtraSpace = 0;
	IgnoreTimestampFailure = false;
	SignatureFieldIndex = -1;
	EmptyFullFieldName = "";
	Commitments = "";
	TransparentColor = -1;
	TransparentColorX = -1;
	TransparentColorY = -1;
	TransparentColorDelta = 0;
	TextObjEncoding = 0;
	CollectRevInfoForTimestamps = false;
	AssemblyOptions = 1;
	SignatureOptions = 0;
	PAdESOptions = 35;
	FExtensionIdentifierMode = SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
	UseLegacyVisualStyle = false;
	AutoRotateSignature = true;
	LastSignatureWidget = true;
	UpdateKind = "default";
	AddOutputIntents = 0;
	} 
	 /// <summary>
	 /// Fills the handler's custom revocation info with the component's known certificates, CRLs
	 /// and OCSP responses. Clear runs first, so anything the info held before is replaced. Callers
	 /// invoke this only when IncludeRevocationInfo is set.
	 /// </summary>
	 protected internal void CopyToLocalRevInfo(SBPDF.TElPDFPublicKeyRevocationInfo RevocationInfo) {
	byte[] response = null;
	int index, entry;
	int size = default;
	RevocationInfo.Clear();
	StorageCopier.CopyCertificates(KnownCertificateList, (SBCustomCertStorage.TElCustomCertStorage)RevocationInfo.Certificates, false, true);
	{int last = KnownCrlList.Count - 1;
	// This loop shape is used throughout the class. last starts as the highest index, so an empty
	// list gives -1 and the body is skipped; otherwise last is raised to the count and the
	// do-while covers indexes 0 through count-1. With 3 CRLs, last is 2, becomes 3, and entries 0,
	// 1 and 2 are copied.
	index = 0;
	if (index <= last)
	{last++;
	// AddCRL returns the index of a new empty slot, and Assign then fills that slot from the known
	// CRL.
	do {entry = RevocationInfo.AddCRL();
	RevocationInfo[entry].Assign(KnownCrlList[index].NativeCRL);
	index++;} while (index != last);
	}} 
	{int last = KnownOcspList.Count - 1;
	index = 0;
	if (index <= last)
	{last++;
	do {entry = RevocationInfo.AddOCSPResponse();
	// SaveFull is called twice. Given an empty buffer and a size of 0, it reports the needed size
	// in size; the buffer is grown to that length and the second call writes the response. The
	// last SetLength trims the buffer to the size actually written.
	size = 0;
	SBUtils.__Global.SetLength(ref response, size);
	KnownOcspList[index].NativeResponse.SaveFull(ref response, 0, ref size);
	SBUtils.__Global.SetLength(ref response, size);
	KnownOcspList[index].NativeResponse.SaveFull(ref response, 0, ref size);
	SBUtils.__Global.SetLength(ref response, size);
	RevocationInfo.set_OCSPResponses(entry, response);
	index++;} while (index != last);
	}} 
	} 
	/// <summary>
	/// Opens the input for SignWithOptions. It clears the change marker validateOnLoad, resets the
	/// signature's chain state, opens the source stream for modifying, and creates a document with
	/// the same decryption and event setup as LoadDocument and ReopenDocument. Intercept hooks run
	/// just before and just after Open.
	/// </summary>
	protected internal void OpenDocument() {
	PdfSigner self = this;
	validateOnLoad = false;
	NewSignature.ResetChainState();
	inputStream = PdfOptionHelper.OpenPDFStreamForModifying(ServerUrl, CertificateStream, RawCertificate, TempDirectory, FTempFiles);
	ownsInputStream = true;
	FPDFDocument = new SBPDF.TElPDFDocument();
	try {FPDFDocument.DecryptionMode = 2;
	FPDFDocument.OwnActivatedSecurityHandlers = true;
	FPDFDocument.Adobe8Compatibility = false;
	// ReloadEncryption supplies decryption data, and CreateOutputStream backs temporary streams
	// for both the document and its underlying file. OnPrepareSignatureWidget lets the widget
	// settings be applied while a signature is being prepared.
	FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(ReloadEncryption);
	FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
	FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
	FPDFDocument.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(tsbPDFPrepareSignatureWidgetEventCallback);
	self.RaiseIntercept(0, Label + ".BeforeOpenDocument.PDFDocument", FPDFDocument);
	FPDFDocument.Open(inputStream);
	self.RaiseIntercept(0, Label + ".AfterOpenDocument.PDFDocument", FPDFDocument);}
	catch(System.Exception ex)
	{object item = FPDFDocument;
	// On failure, everything opened so far is undone: the half-built document is disposed, the
	// output is discarded with SaveOutput(false), the decryption certificate storage is released
	// and temporary files are removed. The error is then rethrown with a load-failure message.
	ValueUtilities.DisposeAndNull(ref item);
	FPDFDocument = (SBPDF.TElPDFDocument)item;
	self.SaveOutput(false);
	item = FDecryptionCertStorage;
	ValueUtilities.DisposeAndNull(ref item);
	FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)item;
	PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
	StreamUtils.ThrowWithMessage(ex, "Failed to load the file");} 
	} 
	 /// <summary>
	 /// Finishes the document for SignWithOptions. When saving, PDF/UA tagging and reassembly are
	 /// applied first. With AsyncSign and SaveChanges both true, it starts an asynchronous DC
	 /// operation and returns its state; otherwise it closes the document, saving only if asked,
	 /// and returns null. The finally block disposes the document and decryption storage, passes
	 /// the save flag to SaveOutput and deletes temporary files, so the next call starts clean
	 /// whatever happened.
	 /// </summary>
	 protected internal SBDC.TElDCAsyncState ClosePDFDocument(bool SaveChanges, bool AsyncSign) {
	PdfSigner self = this;
	SBDCSec.TElDCParameters parameters;
	SBDCSec.TElDCClientPSKRequestSignatureHandler signHandler;
	Messaging.TSBDCAsyncSignMethod method;
	SBDC.TElDCAsyncState state = null;
	object item;
	try {try {if (SaveChanges)
	{self.ApplyPdfUaTagging();
	self.ApplyReassembleMode();
	} 
	if (!AsyncSign ? false : SaveChanges)
	{method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
	if (AsyncDocumentState.Priority == 1)
	{method = Messaging.TSBDCAsyncSignMethod.asmPKCS7;
	} 
	else
	{if (AsyncDocumentState.Priority == 0)
	{method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
	} 
	} 
	signHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
	parameters = new SBDCSec.TElDCParameters();
	// The pre-shared key request handler takes its key ID from AsyncDocumentState.Title and its
	// secret from AsyncDocumentState.Url. A non-empty Tag is added as an extra UTF-8 parameter.
	try {signHandler.KeyID = AsyncDocumentState.Title;
	signHandler.KeySecret = AsyncDocumentState.Url;
	string tag = AsyncDocumentState.Tag;
	int tagLength;
	if (tag != null)
	{tagLength = tag.Length;
	} 
	else
	{tagLength = 0;
	} 
	
	if (tagLength > 0)
	{parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Tag), 0);
	} 
	
	parameters.AsyncSignMethod = method;
	parameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
	parameters.SecurityParameters.SignatureHandler = signHandler;
	parameters.SecurityParameters.UseAuthenticatedRequests = true;
	parameters.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
	parameters.PublicKeyAlgorithm = AsyncDocumentState.Code;
	parameters.DocumentID = AsyncDocumentState.Notes;
	// InitiateAsyncOperation returns the state that SignWithOptions serializes for the caller. The
	// parameter and handler objects are disposed right after, in the finally block.
	state = FPDFDocument.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));}
	finally{item = parameters;
	ValueUtilities.DisposeAndNull(ref item);
	parameters = (SBDCSec.TElDCParameters)item;
	item = signHandler;
	ValueUtilities.DisposeAndNull(ref item);
	signHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)item;} 
	} 
	else
	{FPDFDocument.Close(SaveChanges);
	} 
	
	} 
	catch(System.Exception ex)
	{SaveChanges = false;
	// SaveChanges was set to false just above, so the finally block calls SaveOutput(false) and no
	// partial result is kept when signing fails.
	StreamUtils.ThrowWithMessage(ex, "Failed to sign the file");} 
	} finally {item = FPDFDocument;
	ValueUtilities.DisposeAndNull(ref item);
	FPDFDocument = (SBPDF.TElPDFDocument)item;
	self.SaveOutput(SaveChanges);
	item = FDecryptionCertStorage;
	ValueUtilities.DisposeAndNull(ref item);
	FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)item;
	PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);} 
	return state;
	} 
	/// <summary>
	/// Opens the document for edit-mode work and counts nested calls in documentFlags. The first
	/// call (count 0) stores editMode in autoDecrypt, opens and loads the input, decrypts it, loads
	/// pages, attachments and signatures, and raises DocumentLoaded; a false editMode is not
	/// supported. Later calls require edit mode and reload the document only if an earlier close
	/// disposed it. Each successful call raises documentFlags by one, and
	/// ClosePDFDocumentIfRequired must match it.
	/// </summary>
	protected internal void BeginEdit(bool editMode) {
	PdfSigner self = this;
	SecureBlackboxErrorBase error;
	System.Exception ex;
	if (documentFlags == 0)
	{
	NewSignature.ResetChainState();
	autoDecrypt = editMode;
	validateOnLoad = false;
	if (editMode)
	{
	inputStream = PdfOptionHelper.OpenPDFStreamForModifying(ServerUrl, CertificateStream, RawCertificate, TempDirectory, FTempFiles);
	ownsInputStream = true;
	// If loading fails, the output is discarded and temporary files are removed before the
	// original exception propagates, because no matching close call will run.
	try {LoadDocument();}
	catch(System.Exception)
	{self.SaveOutput(false);
	PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
	throw;} 
	} 
	else
	{ValueUtilities.ThrowNotImplemented();
	} 
	
	try {self.DecryptIfNeeded();
	self.LoadPagesAndAttachments();
	self.LoadSignatures();
	self.RaiseDocumentLoaded();
	// Existing signatures are validated on load only when Closing is set and at least one
	// signature was found.
	if (!Closing ? false : NewSignatures.Count > 0)
	{self.ValidateAllSignatures();
	} 
	
	} 
	catch(SecureBlackboxErrorBase caught)
	{error = caught;
	// Library errors propagate unchanged; any other exception is wrapped with a load-failure
	// message below.
	throw;} 
	catch(System.Exception caught)
	{ex = caught;
	StreamUtils.ThrowWithMessage(ex, "Failed to load the file");} 
	} 
	else
	{if (autoDecrypt ? false : editMode)
	{ValueUtilities.ThrowWithCode(1048579, "The component is not in edit mode");
	} 
	
	// A nested close with validateOnLoad set disposes the document while the count stays above
	// zero, so a later nested call reloads it here from the same input stream.
	if (!StreamUtils.IsNotNull(FPDFDocument))
	{LoadDocument();
	try {self.DecryptIfNeeded();
	self.LoadPagesAndAttachments();
	self.LoadSignatures();
	self.RaiseDocumentLoaded();}
	catch(SecureBlackboxErrorBase caught)
	{error = caught;
	throw;}
	catch(System.Exception caught)
	{ex = caught;
	StreamUtils.ThrowWithMessage(ex, "Failed to load the file");} 
	} 
	
	} 
	
	// Incremented only after loading succeeded; every exit by exception above leaves the count
	// unchanged.
	documentFlags++;
	} 
	 /// <summary>
	 /// Counterpart of BeginEdit. When the count drops to 0 in edit mode, the document is closed
	 /// through CloseDocumentCore, SaveOutput writes or discards the output, temporary files are
	 /// removed and edit mode ends. While the count is still positive, the document is closed early
	 /// only if validateOnLoad or AsyncSign is set, and the next BeginEdit reloads it. For example,
	 /// Open gives a count of 1; Update inside it raises the count to 2 and drops it back to 1 with
	 /// an early close; Close brings it to 0. An unmatched call returns null and resets the count
	 /// to 0.
	 /// </summary>
	 protected internal SBDC.TElDCAsyncState ClosePDFDocumentIfRequired(bool SaveChanges, bool AsyncSign) {
	PdfSigner self = this;
	documentFlags--;
	SBDC.TElDCAsyncState state = null;
	if (documentFlags == 0)
	{
	if (autoDecrypt)
	{try {state = CloseDocumentCore(SaveChanges, AsyncSign);}
	finally{self.SaveOutput(SaveChanges);
	PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);} 
	autoDecrypt = false;
	} 
	else
	{ValueUtilities.ThrowNotImplemented();
	} 
	
	} 
	else if (documentFlags > 0)
	{if (!validateOnLoad ? AsyncSign : true)
	{state = CloseDocumentCore(SaveChanges, AsyncSign);
	} 
	
	} 
	
	if (documentFlags < 0)
	{documentFlags = 0;
	} 
	
	return state;
	} 
	 /// <summary>
	 /// Saves the current document and opens it again so that the new signature can be processed as
	 /// an existing one. After tagging and reassembly, Close(true) writes the changes. A fresh
	 /// document with the same setup is then opened on inputStream from position 0. The callers
	 /// next take the newest signature through UpdateLastSignature, so they depend on the reopened
	 /// file containing the signature just saved. Decryption, loading and the DocumentLoaded event
	 /// are repeated as in BeginEdit.
	 /// </summary>
	 protected internal void ReopenDocument() {
	PdfSigner self = this;
	try {self.ApplyPdfUaTagging();
	self.ApplyReassembleMode();
	FPDFDocument.Close(true);
	object item = FPDFDocument;
	ValueUtilities.DisposeAndNull(ref item);
	FPDFDocument = (SBPDF.TElPDFDocument)item;
	FPDFDocument = new SBPDF.TElPDFDocument();
	FPDFDocument.DecryptionMode = 2;
	FPDFDocument.OwnActivatedSecurityHandlers = true;
	FPDFDocument.Adobe8Compatibility = false;
	FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(ReloadEncryption);
	FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
	FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
	FPDFDocument.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(tsbPDFPrepareSignatureWidgetEventCallback);
	self.RaiseIntercept(0, Label + ".BeforeOpenDocument.PDFDocument", FPDFDocument);
	inputStream.Position = 0;
	FPDFDocument.Open(inputStream);
	self.RaiseIntercept(0, Label + ".AfterOpenDocument.PDFDocument", FPDFDocument);}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithMessage(ex, "Failed to sign the file");} 
	self.DecryptIfNeeded();
	self.LoadPagesAndAttachments();
	self.LoadSignatures();
	self.RaiseDocumentLoaded();
	} 
	 /// <summary>
	 /// Adds validation data to the newest signature in the document, which must exist and use the
	 /// PAdES handler. The handler receives the component's options. When known revocation info is
	 /// not included, revocation info is always collected automatically, and complete chain
	 /// validation is forced. Errors from Update go through RethrowIfError.
	 /// </summary>
	 protected internal void UpdateLastSignature() {
	PdfSigner self = this;
	if (FPDFDocument.SignatureCount == 0)
	{ValueUtilities.ThrowWithCode(1048577, "Index out of bounds");
	} 
	
	SBPDF.TElPDFSignature signature = FPDFDocument.get_Signatures(FPDFDocument.SignatureCount - 1);
	if (!((object)signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
	{ValueUtilities.ThrowWithCode(26214409, "Cannot update this type of signature");
	} 
	
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler = (object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
	self.PrepareHandler(handler, false);
	handler.PAdESOptions = PAdESOptions;
	handler.ExtensionIdentifierMode = FExtensionIdentifierMode;
	if (!IncludeRevocationInfo)
	{handler.AutoCollectRevocationInfo = true;
	} 
	else
	{handler.AutoCollectRevocationInfo = AutoCollectRevocationInfo;
	} 
	
	handler.ForceCompleteChainValidation = true;
	handler.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
	handler.CollectRevInfoForTimestamps = CollectRevInfoForTimestamps;
	handler.DeepValidation = DeepValidation;
	handler.OfflineMode = AllowIncompleteChainFlag;
	if (IncludeRevocationInfo)
	{self.CopyToLocalRevInfo(handler.CustomRevocationInfo);
	} 
	
	try {self.RaiseIntercept(0, string.Concat(Label, ".BeforeUpdate.PdfSignature"), signature);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeUpdate.SecurityHandler"), handler);
	signature.Update();} 
	catch(System.Exception ex)
	{StreamUtils.RethrowIfError(ex);} 
	} 
	 /// <summary>
	 /// Adds a document timestamp signature to the open document through the supplied handler. The
	 /// handler is switched to the document timestamp type before PrepareHandler runs. With
	 /// IgnoreSignatureSettings, the signature is invisible and only TspHashAlgorithmName sets the
	 /// hash. Otherwise the widget comes from the NewSignature settings, and an empty
	 /// TspHashAlgorithmName falls back to the signature digest. The remaining handler options
	 /// match those used for signing.
	 /// </summary>
	 protected internal void AddDocumentTimestamp(string TspUrl, SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler, bool IgnoreSignatureSettings) {
	PdfSigner self = this;
	if (ValueUtilities.IsNullOrEmptyString(TspUrl))
	{ValueUtilities.ThrowWithCode(26214411, "No timestamp server specified");
	} 
	
	NotifyNotification("BeforeDocumentTimestamp", "");
	PdfSignatureSettings sig = (PdfSignatureSettings)(object)NewSignature;
	SBPDF.TElPDFSignature signature;
	string hashAlgorithm;
	int index = FPDFDocument.AddSignature();
	signature = FPDFDocument.get_Signatures(index);
	Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
	self.PrepareHandler(Handler, false);
	signature.Handler = Handler;
	if (!(!SBStrUtils.__Global.StringStartsWith(TspUrl, "http://", true) ? SBStrUtils.__Global.StringStartsWith(TspUrl, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(TspUrl, "virtual://", true) : true)
	{hashAlgorithm = TspHashAlgorithmName;
	if (!ValueUtilities.IsNullOrEmptyString(hashAlgorithm) ? false : !IgnoreSignatureSettings)
	{hashAlgorithm = NewSignature.DigestAlgorithm;
	} 
	
	FTspClient.Configure(TspUrl, hashAlgorithm, "", 28932);
	Handler.TSPClient = FTspClient;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
	} 
	
	// Read after Configure, so the handler uses the hash the timestamp client settled on.
	Handler.HashAlgorithm = FTspClient.HashAlgorithm;
	if (!IgnoreSignatureSettings)
	{self.SetupSignature(signature);
	} 
	else
	{signature.Invisible = true;
	} 
	
	self.SetupDocument(FPDFDocument);
	Handler.PAdESOptions = PAdESOptions;
	Handler.ExtensionIdentifierMode = FExtensionIdentifierMode;
	signature.Options = SignatureOptions;
	signature.UseHexEncoding = TextObjEncoding == 2;
	string title = sig.TitleText;
	int titleLength;
	if (title != null)
	{titleLength = title.Length;
	} 
	else
	{titleLength = 0;
	} 
	
	// A non-empty TitleText becomes the handler's custom name; otherwise the fixed default filter
	// name is used. SignWithOptions, SignInternal and Update repeat this rule.
	if (titleLength > 0)
	{Handler.CustomName = sig.TitleText;
	} 
	else
	{Handler.CustomName = "Adobe.PPKLite";
	} 
	
	Handler.AutoCollectRevocationInfo = AutoCollectRevocationInfo;
	Handler.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
	Handler.CollectRevInfoForTimestamps = CollectRevInfoForTimestamps;
	if (IncludeRevocationInfo)
	{self.CopyToLocalRevInfo(Handler.CustomRevocationInfo);
	} 
	
	Handler.OfflineMode = AllowIncompleteChainFlag;
	Handler.IncludeRevocationInfoToAdbeAttribute = IncludeRevocationInfoToAdbeAttribute;
	Handler.DeepValidation = DeepValidation;
	Handler.ForceCompleteChainValidation = ForceCompleteChainValidation;
	Handler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
	Handler.PredefinedSignatureSize = PredefinedSignatureSize;
	Handler.IgnoreTimestampFailure = IgnoreTimestampFailure;
	signature.ExtraSpace = ExtraSpace;
	// The signing time is the current UTC time, taken when the timestamp signature is prepared.
	signature.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
	} 
	 /// <summary>
	 /// Full open-sign-close cycle, used by Sign and SignExternal outside edit mode and by
	 /// SignAsyncBegin. It opens and loads the input, checks the certificate and signature type,
	 /// adds a signature to a named or indexed empty field or to a new one, and sets up a fresh
	 /// PAdES handler from the component options; LTV levels also save, reopen and update. The
	 /// finally blocks close the document through ClosePDFDocument, return a serialized async state
	 /// if one was started and an empty string otherwise, then dispose the handler and the native
	 /// storages.
	 /// </summary>
	 protected internal string SignWithOptions(bool remote, bool asyncSign) {
	PdfSigner self = this;
	PdfSignatureSettings sig;
	bool save;
	int fieldIndex, index;
	SBPDF.TElPDFSignature signature;
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler, tsHandler;
	SBDC.TElDCAsyncState state;
	bool noCertificate;
	int lastField;
	object item;
	System.Exception ex;
	string result = default;
	try {SigningData = ValueUtilities.EmptyBytes();
	sig = (PdfSignatureSettings)(object)NewSignature;
	NewSignature.ResetChainState();
	signature = null;
	handler = null;
	save = false;
	self.OpenDocument();
	try {handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
	try {try {
	self.DecryptIfNeeded();
	self.LoadPagesAndAttachments();
	self.LoadSignatures();
	self.RaiseDocumentLoaded();
	if (!Closing ? false : NewSignatures.Count > 0)
	{self.ValidateAllSignatures();
	} 
	
	noCertificate = false;
	// The certificate check applies only to plain local signing: not remote, not async, not
	// signature type 3, and EmptyField not set. A missing certificate is only recorded in
	// noCertificate here, but a certificate without a private key fails at once.
	if (!(!remote && !asyncSign && !(sig.SignatureType == 3)) ? false : !sig.EmptyField)
	{if (SigningCertificateEntry == null)
	{noCertificate = true;
	} 
	
	if (SigningCertificateEntry != null ? !SigningCertificateEntry.NativeCertificate.PrivateKeyExists : false)
	{ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
	} 
	
	} 
	
	// Remote or async signing is rejected for signature type 3.
	if (!(!remote ? asyncSign : true) ? false : sig.SignatureType == 3)
	{ValueUtilities.ThrowWithCode(26214410, "The signature type is not supported with DC");
	} 
	
	// Async signing is also rejected for type 2 at PAdES levels 4 and 5.
	if (!(asyncSign && sig.SignatureType == 2) ? false : sig.PadesLevel != 4 ? sig.PadesLevel == 5 : true)
	{ValueUtilities.ThrowWithCode(26214410, "The signature type is not supported with DC");
	} 
	
	// Without a certificate nothing is signed; the else branch still saves when validateOnLoad
	// shows pending changes.
	if (!noCertificate)
	{self.PrepareHandler(handler, remote);
	// The first empty field whose full name equals EmptyFullFieldName sets SignatureFieldIndex. If
	// no field matches, the earlier index is kept.
	if (!ValueUtilities.IsNullOrEmptyString(EmptyFullFieldName))
	{lastField = FPDFDocument.EmptySignatureFieldCount - 1;
	fieldIndex = 0;
	if (fieldIndex <= lastField)
	{lastField++;
	do {if (FPDFDocument.get_EmptySignatureFields(fieldIndex).FullFieldName == EmptyFullFieldName)
	{SignatureFieldIndex = fieldIndex;
	break;
	} 
	
	fieldIndex++;} while (fieldIndex != lastField);
	} 
	
	} 
	
	// A negative index adds a brand-new signature field; otherwise the chosen empty field receives
	// the signature.
	if (SignatureFieldIndex < 0)
	{index = FPDFDocument.AddSignature();
	} 
	else
	{index = FPDFDocument.AddSignature(SignatureFieldIndex);
	} 
	
	signature = FPDFDocument.get_Signatures(index);
	signature.Handler = handler;
	self.SetupSignature(signature);
	self.SetupDocument(FPDFDocument);
	handler.PAdESOptions = PAdESOptions;
	handler.ExtensionIdentifierMode = FExtensionIdentifierMode;
	signature.Options = SignatureOptions;
	signature.UseHexEncoding = TextObjEncoding == 2;
	string title = sig.TitleText;
	int titleLength;
	if (title != null)
	{titleLength = title.Length;
	} 
	else
	{titleLength = 0;
	} 
	 
	
	if (titleLength > 0)
	{handler.CustomName = sig.TitleText;
	} 
	else
	{handler.CustomName = "Adobe.PPKLite";
	} 
	
	handler.OfflineMode = AllowIncompleteChainFlag;
	handler.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(NewSignature.DigestAlgorithm);
	handler.UsePSS = sig.PssUsed;
	// The signing chain is rebuilt and handed over as the handler's certificate storage. With PSS,
	// the scheme parameters are written onto the first chain entry, which FireExternalSign later
	// reads back for remote PSS signing.
	self.RebuildSigningChain(true);
	handler.CertStorage = FNativeSigningChain;
	if (sig.PssUsed ? FNativeSigningChain.Count > 0 : false)
	{CryptoHelpers.ApplyPSSSchemeParamsToCert(FNativeSigningChain[0], SchemeParameters, sig.DigestAlgorithm);
	} 
	
	// Runs before the timestamp setup, because the document timestamp test below reads the
	// signature type this call picks.
	self.CheckAndSetSignatureLevel(sig, ref handler);
	if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
	{if (!(!SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "http://", true) ? SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "virtual://", true) : true)
	{FTspClient.Configure(TimestampHashOid, TspHashAlgorithmName, self.SignatureObject.DigestAlgorithm, 28932);
	handler.TSPClient = FTspClient;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
	} 
	
	
	// A document timestamp (signature type 3) uses the timestamp client's hash rather than the
	// signature digest set above.
	if (handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp)
	{handler.HashAlgorithm = FTspClient.HashAlgorithm;
	} 
	
	} 
	else
	{handler.TSPClient = null;
	} 
	
	if (IncludeRevocationInfo)
	{self.CopyToLocalRevInfo(handler.CustomRevocationInfo);
	} 
	
	handler.IncludeRevocationInfoToAdbeAttribute = IncludeRevocationInfoToAdbeAttribute;
	// Revocation collection depends on the type 2 level. Levels 2, 3, 6 and 7 turn it off. Level 8
	// turns it on when known revocation info is not included. Levels 4 and 5 turn it off unless
	// IncludeRevocationInfoToAdbeAttribute is set; when that is set, collection is on if known
	// info is not included, and otherwise the option decides. Every other case uses
	// AutoCollectRevocationInfo. For example, type 2 level 4 with the attribute option off gives
	// false, and the later UpdateLastSignature step turns collection on when known info is not
	// included.
	if (sig.SignatureType != 2 ? false : !(!(sig.PadesLevel != 6 ? sig.PadesLevel == 7 : true) ? sig.PadesLevel == 2 : true) ? sig.PadesLevel == 3 : true)
	{handler.AutoCollectRevocationInfo = false;
	} 
	else if (!(sig.SignatureType == 2 && !IncludeRevocationInfo) ? false : sig.PadesLevel == 8)
	{handler.AutoCollectRevocationInfo = true;
	} 
	else if (sig.SignatureType != 2 ? false : sig.PadesLevel != 4 ? sig.PadesLevel == 5 : true)
	{ if (IncludeRevocationInfoToAdbeAttribute)
	{
	if (!IncludeRevocationInfo)
	{handler.AutoCollectRevocationInfo = true;
	} 
	else
	{handler.AutoCollectRevocationInfo = AutoCollectRevocationInfo;
	} 
	
	} 
	else
	{handler.AutoCollectRevocationInfo = false;
	} 
	
	} 
	else
	{handler.AutoCollectRevocationInfo = AutoCollectRevocationInfo;
	} 
	
	handler.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
	handler.DeepValidation = DeepValidation;
	// Complete chain validation is forced for type 2 at levels 4, 5 and 8, the same levels for
	// which CheckAndSetSignatureLevel requires DeepValidation.
	if (sig.SignatureType != 2 ? false : !(sig.PadesLevel != 8 ? sig.PadesLevel == 4 : true) ? sig.PadesLevel == 5 : true)
	{handler.ForceCompleteChainValidation = true;
	} 
	else
	{handler.ForceCompleteChainValidation = ForceCompleteChainValidation;
	} 
	
	handler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
	handler.PredefinedSignatureSize = PredefinedSignatureSize;
	signature.ExtraSpace = ExtraSpace;
	handler.IgnoreTimestampFailure = IgnoreTimestampFailure;
	handler.CollectRevInfoForTimestamps = CollectRevInfoForTimestamps;
	// ApplyProfile runs last, so a CertificateFilterValue profile can override the revocation,
	// type and timestamp settings made above.
	self.ApplyProfile(handler, signature);
	// LTV path for type 2 levels 4 and 5: the intercepts fire, ReopenDocument saves the new
	// signature and reloads, and UpdateLastSignature adds validation data to it. Level 5 then adds
	// a document timestamp through a temporary handler, reopens again, and updates that timestamp
	// in turn.
	if (sig.SignatureType != 2 ? false : sig.PadesLevel != 4 ? sig.PadesLevel == 5 : true)
	{self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.PdfSignature"), signature);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.SecurityHandler"), handler);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.PDFDocument"), FPDFDocument);
	self.ReopenDocument();
	self.UpdateLastSignature();
	if (sig.PadesLevel == 5)
	{tsHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
	try {self.RaiseIntercept(0, string.Concat(Label, ".BeforeTimestamp.SecurityHandler"), tsHandler);
	self.AddDocumentTimestamp(TimestampHashOid, tsHandler, true);
	self.ReopenDocument();}
	finally{item = tsHandler;
	ValueUtilities.DisposeAndNull(ref item);
	tsHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;} 
	self.UpdateLastSignature();
	} 
	
	} 
	
	// save is set only after every step has succeeded; an exception leaves it false, so the
	// document is closed without saving.
	save = true;
	} 
	else
	{save = validateOnLoad;
	// With no certificate, the document is still saved when validateOnLoad marks pending changes
	// such as attachments; otherwise the call fails.
	if (!validateOnLoad)
	{ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
	} 
	
	} 
	
	}
	catch(System.Exception signError)
	{ex = signError;
	StreamUtils.RethrowIfError(ex);} 
	} finally {if (save)
	{self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.PdfSignature"), signature);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.SecurityHandler"), handler);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.PDFDocument"), FPDFDocument);
	} 
	
	// Runs even after a failure. ClosePDFDocument saves only when save is true and always releases
	// the document and temporary files. A returned async state is serialized by SaveAsyncState,
	// which becomes the method result, and is then disposed.
	state = self.ClosePDFDocument(save, asyncSign);
	if (state != null)
	{result = self.SaveAsyncState(state);
	item = state;
	ValueUtilities.DisposeAndNull(ref item);
	state = (SBDC.TElDCAsyncState)item;
	} 
	else
	{result = "";
	} 
	} 
	} finally {item = handler;
	// The handler is disposed only after the document is closed, because the signature still
	// refers to it while the document is saved.
	ValueUtilities.DisposeAndNull(ref item);
	handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;
	self.ClearNativeStorages();} 
	}
	catch(SecureBlackboxErrorBase)
	{throw;}
	catch(System.Exception failure)
	{ex = failure;
	// Library errors pass through as thrown; any other exception is wrapped with a generic failure
	// message.
	StreamUtils.ThrowWithMessage(ex, "Operation failed");} 
	return result;
	} 
	 /// <summary>
	 /// Signs the document already opened by Open and leaves saving to Close. Only one signature
	 /// per Open/Close session is allowed, which is tracked by FHandler being non-null. The checks
	 /// and handler setup mirror SignWithOptions, except that a missing certificate fails at once
	 /// and the handler is kept in FHandler so the open document can use it until Close disposes
	 /// it.
	 /// </summary>
	 protected internal void SignInternal(bool remote) {
	PdfSigner self = this;
	if (FHandler != null)
	{ValueUtilities.ThrowWithCode(26214407, "The document has already been signed once during this session");
	} 
	
	try {PdfSignatureSettings sig = (PdfSignatureSettings)(object)NewSignature;
	NewSignature.ResetChainState();
	// The certificate checks apply to local signing of types other than 3 when EmptyField is not
	// set.
	if (!(!remote && !(sig.SignatureType == 3)) ? false : !sig.EmptyField)
	{if (SigningCertificateEntry == null)
	{ValueUtilities.ThrowWithCode(1048578, "No signing certificate is provided");
	} 
	
	if (!SigningCertificateEntry.NativeCertificate.PrivateKeyExists)
	{ValueUtilities.ThrowWithCode(1048581, "The certificate does not have an associated private key");
	} 
	
	} 
	
	if (!remote ? false : sig.SignatureType == 3)
	{ValueUtilities.ThrowWithCode(26214410, "The signature type is not supported with DC");
	} 
	
	FHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
	self.PrepareHandler(FHandler, remote);
	int fieldIndex, index;
	SBPDF.TElPDFSignature signature;
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler tsHandler;
	if (!ValueUtilities.IsNullOrEmptyString(EmptyFullFieldName))
	{int lastField = FPDFDocument.EmptySignatureFieldCount - 1;
	fieldIndex = 0;
	if (fieldIndex <= lastField)
	{lastField++;
	do {if (FPDFDocument.get_EmptySignatureFields(fieldIndex).FullFieldName == EmptyFullFieldName)
	{SignatureFieldIndex = fieldIndex;
	break;
	} 
	
	fieldIndex++;} while (fieldIndex != lastField);
	} 
	
	} 
	
	if (SignatureFieldIndex < 0)
	{index = FPDFDocument.AddSignature();
	} 
	else
	{index = FPDFDocument.AddSignature(SignatureFieldIndex);
	} 
	
	signature = FPDFDocument.get_Signatures(index);
	signature.Handler = FHandler;
	self.SetupSignature(signature);
	self.SetupDocument(FPDFDocument);
	FHandler.PAdESOptions = PAdESOptions;
	FHandler.ExtensionIdentifierMode = FExtensionIdentifierMode;
	signature.Options = SignatureOptions;
	signature.UseHexEncoding = TextObjEncoding == 2;
	string title = sig.TitleText;
	int titleLength;
	if (title != null)
	{titleLength = title.Length;
	} 
	else
	{titleLength = 0;
	} 
	
	if (titleLength > 0)
	{FHandler.CustomName = sig.TitleText;
	} 
	else
	{FHandler.CustomName = "Adobe.PPKLite";
	} 
	
	FHandler.OfflineMode = AllowIncompleteChainFlag;
	FHandler.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(NewSignature.DigestAlgorithm);
	FHandler.UsePSS = sig.PssUsed;
	self.RebuildSigningChain(true);
	FHandler.CertStorage = FNativeSigningChain;
	if (sig.PssUsed ? FNativeSigningChain.Count > 0 : false)
	{CryptoHelpers.ApplyPSSSchemeParamsToCert(FNativeSigningChain[0], SchemeParameters, sig.DigestAlgorithm);
	} 
	
	self.CheckAndSetSignatureLevel(sig, ref FHandler);
	if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
	{if (!(!SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "http://", true) ? SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "virtual://", true) : true)
	{FTspClient.Configure(TimestampHashOid, TspHashAlgorithmName, self.SignatureObject.DigestAlgorithm, 28932);
	FHandler.TSPClient = FTspClient;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
	} 
	
	
	if (FHandler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp)
	{FHandler.HashAlgorithm = FTspClient.HashAlgorithm;
	} 
	
	} 
	else
	{FHandler.TSPClient = null;
	} 
	
	if (IncludeRevocationInfo)
	{self.CopyToLocalRevInfo(FHandler.CustomRevocationInfo);
	} 
	
	FHandler.IncludeRevocationInfoToAdbeAttribute = IncludeRevocationInfoToAdbeAttribute;
	if (sig.SignatureType != 2 ? false : !(!(sig.PadesLevel != 6 ? sig.PadesLevel == 7 : true) ? sig.PadesLevel == 2 : true) ? sig.PadesLevel == 3 : true)
	{FHandler.AutoCollectRevocationInfo = false;
	} 
	else if (!(sig.SignatureType == 2 && !IncludeRevocationInfo) ? false : sig.PadesLevel == 8)
	{FHandler.AutoCollectRevocationInfo = true;
	} 
	else if (sig.SignatureType != 2 ? false : sig.PadesLevel != 4 ? sig.PadesLevel == 5 : true)
	{ if (IncludeRevocationInfoToAdbeAttribute)
	{
	if (!IncludeRevocationInfo)
	{FHandler.AutoCollectRevocationInfo = true;
	} 
	else
	{FHandler.AutoCollectRevocationInfo = AutoCollectRevocationInfo;
	} 
	
	} 
	else
	{FHandler.AutoCollectRevocationInfo = false;
	} 
	
	} 
	else
	{FHandler.AutoCollectRevocationInfo = AutoCollectRevocationInfo;
	} 
	
	FHandler.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
	FHandler.DeepValidation = DeepValidation;
	if (sig.SignatureType != 2 ? false : !(sig.PadesLevel != 8 ? sig.PadesLevel == 4 : true) ? sig.PadesLevel == 5 : true)
	{FHandler.ForceCompleteChainValidation = true;
	} 
	else
	{FHandler.ForceCompleteChainValidation = ForceCompleteChainValidation;
	} 
	
	FHandler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
	FHandler.PredefinedSignatureSize = PredefinedSignatureSize;
	signature.ExtraSpace = ExtraSpace;
	FHandler.IgnoreTimestampFailure = IgnoreTimestampFailure;
	FHandler.CollectRevInfoForTimestamps = CollectRevInfoForTimestamps;
	self.ApplyProfile(FHandler, signature);
	if (sig.SignatureType != 2 ? false : sig.PadesLevel != 4 ? sig.PadesLevel == 5 : true)
	{object item;
	try {self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.PdfSignature"), signature);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.SecurityHandler"), FHandler);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSign.PDFDocument"), FPDFDocument);
	self.ReopenDocument();}
	finally{item = FHandler;
	// For type 2 levels 4 and 5 the document has just been saved and reopened. FHandler is
	// released here, and UpdateLastSignature then works with the reopened document's own signature
	// handler.
	ValueUtilities.DisposeAndNull(ref item);
	FHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;} 
	self.UpdateLastSignature();
	if (sig.PadesLevel == 5)
	{tsHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
	try {self.RaiseIntercept(0, string.Concat(Label, ".BeforeTimestamp.SecurityHandler"), tsHandler);
	self.AddDocumentTimestamp(TimestampHashOid, tsHandler, true);
	self.ReopenDocument();}
	finally{item = tsHandler;
	ValueUtilities.DisposeAndNull(ref item);
	tsHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;} 
	self.UpdateLastSignature();
	} 
	
	} 
	
	// Marks the document as changed, so a nested ClosePDFDocumentIfRequired closes it early and
	// Close can write it.
	validateOnLoad = true;
	}
	catch(SecureBlackboxErrorBase)
	{throw;}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithMessage(ex, "Operation failed");} 
	} 
	 /// <summary>
	 /// Serializes the async state as UTF-8 text: JSON when AsyncDocumentState.Version is 4, XML
	 /// for any other version. The memory stream is disposed in every case.
	 /// </summary>
	 protected internal string SaveAsyncState(SBDC.TElDCAsyncState AsyncState) {
	System.IO.MemoryStream stream = new System.IO.MemoryStream();
	try {if (AsyncDocumentState.Version == 4)
	{AsyncState.SaveToStream(stream, SBDCJSONEnc.__Global.DCJSONEncoding());
	} 
	else
	{AsyncState.SaveToStream(stream, SBDCXMLEnc.__Global.DCXMLEncoding());
	} 
	
	return SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(stream));}
	finally{object item = stream;
	ValueUtilities.DisposeAndNull(ref item);
	stream = (System.IO.MemoryStream)item;} 
	} 
	
	 /// <summary>
	 /// Common handler setup shared by every signing and update path. It copies the component's
	 /// storages to native form, hooks the certificate validation callbacks and turns on reuse of
	 /// collected revocation info. For remote signing, it routes signing to OnRemoteSign and picks
	 /// CMS for AsyncDocument.Priority 1 or PKCS#1 for 0, rejecting any other value;
	 /// ExternalHashCalculation comes from AsyncDocumentState.Enabled.
	 /// </summary>
	 protected internal void PrepareHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler, bool Remote) {
	PdfSigner self = this;
	self.CopyStoragesToNative();
	Handler.OnCertValidatorPrepared += new SBPAdES.TSBPDFCertValidatorPreparedEvent(tsbPDFCertValidatorPreparedEventCallback);
	Handler.OnCertValidatorFinished += new SBPAdES.TSBPDFCertValidatorFinishedEvent(tsbPDFCertValidatorFinishedEventCallback);
	Handler.ReuseCollectedRevocationInfo = true;
	if (Remote)
	{Handler.OnRemoteSign += new SBPAdES.TSBPDFRemoteSignEvent(OnRemoteSign);
	Handler.RemoteSigningMode = true;
	if (self.AsyncDocument.Priority == 1)
	{Handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
	} 
	else if (self.AsyncDocument.Priority == 0)
	{Handler.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
	} 
	
	Handler.RemoteSigningParams.ExternalHashCalculation = AsyncDocumentState.Enabled;
	} 
	
	} 
	 /// <summary>
	 /// Maps the signature settings to a PAdES type and enforces each level's prerequisites. For
	 /// type 2, levels 2 and 6 give an enhanced signature. Level 7 also gives one but needs a
	 /// policy ID, policy hash algorithm and policy hash. Level 3 needs a timestamp server. Levels
	 /// 4, 5 and 8 need DeepValidation on and a timestamp server. Other levels give a basic
	 /// signature. Each enhanced case hooks tsbPDFBeforeSignEventCallback to add CMS attributes.
	 /// Type 3 needs a server and becomes a document timestamp, and any other type is basic.
	 /// </summary>
	 protected internal void CheckAndSetSignatureLevel(PdfSignatureSettings Sig, ref SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler) {
	if (Sig.SignatureType == 2)
	{switch (Sig.PadesLevel) {
	case 2:
	case 6:
	{Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
	Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
	
	break;
	} 
	
	case 7:
	{string policyId = NewSignature.SigPolicyId;
	int policyIdLength;
	if (policyId != null)
	{policyIdLength = policyId.Length;
	} 
	else
	{policyIdLength = 0;
	} 
	
	if (policyIdLength == 0)
	{ValueUtilities.ThrowWithCode(1048578, "PolicyID is required to create an EPES signature");
	} 
	
	string policyHashAlgorithm = NewSignature.SigPolicyHashAlgorithm;
	int policyHashAlgorithmLength;
	if (policyHashAlgorithm != null)
	{policyHashAlgorithmLength = policyHashAlgorithm.Length;
	} 
	else
	{policyHashAlgorithmLength = 0;
	} 
	
	if (policyHashAlgorithmLength == 0)
	{ValueUtilities.ThrowWithCode(1048578, "PolicyHashAlgorithm is required to create an EPES signature");
	} 
	
	string policyHash = NewSignature.SigPolicyHash;
	int policyHashLength;
	if (policyHash != null)
	{policyHashLength = policyHash.Length;
	} 
	else
	{policyHashLength = 0;
	} 
	
	if (policyHashLength == 0)
	{ValueUtilities.ThrowWithCode(1048578, "PolicyHash is required to create an EPES signature");
	} 
	
	Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
	Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
	
	break;
	} 
	
	case 3:
	{if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
	{ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
	} 
	
	Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
	Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
	
	break;
	} 
	
	case 4:
	case 5:
	case 8:
	{if (!DeepValidation)
	{ValueUtilities.ThrowWithCode(1048578, "DeepValidation must be switched on when creating LTV signatures");
	} 
	
	if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
	{ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
	} 
	
	Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
	Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
	
	break;
	} 
	
	default:
	{Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
	break;
	} 
	
}} 
	else if (Sig.SignatureType == 3)
	{if (ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
	{ValueUtilities.ThrowWithCode(1048578, "No timestamp server specified");
	} 
	
	Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastDocumentTimestamp;
	} 
	else
	{Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastBasic;
	} 
	
	} 
	 /// <summary>
	 /// Applies the widget appearance to a signature. Fonts, font objects and images from an
	 /// earlier pass are cleared first, so each call starts from an empty widget; this also runs
	 /// from the widget preparation callback. NewSignature then copies its settings together with
	 /// the widget properties.
	 /// </summary>
	 protected internal void SetupSignature(SBPDF.TElPDFSignature Sig) {
	PdfSigner self = this;
	Sig.WidgetProps.ClearFonts();
	Sig.WidgetProps.ClearFontObjects();
	Sig.WidgetProps.ClearImages();
	((PdfSignatureSettings)(object)NewSignature).AssignToSignature(Sig, FPDFDocument, WidgetProperties.FPositionAnchor == SBPDF.TSBPDFWidgetPositionAnchor.ppaDefault, WidgetProperties);
	Sig.WidgetProps.UseExistingSize = true;
	Sig.WidgetProps.UseLegacyVisualStyle = UseLegacyVisualStyle;
	Sig.WidgetProps.AutoRotate = AutoRotateSignature;
	Sig.WidgetProps.PositionAnchor = WidgetProperties.FPositionAnchor;
	Sig.WidgetProps.BackgroundPosition = WidgetProperties.FBackgroundPosition;
	Sig.WidgetProps.BackgroundOffsetX = WidgetProperties.BackgroundOffsetX;
	Sig.WidgetProps.BackgroundOffsetY = WidgetProperties.BackgroundOffsetY;
	// SecondaryCaption names the widget font. An empty caption or an invisible signature gives
	// Helvetica, and a name that GetPDFStandardType1Font recognises is used as a standard font.
	// Any other name is loaded as a TrueType font through GetTrueTypeFont, after a DocumentVersion
	// of 120 or lower has been raised to 160.
	if (!ValueUtilities.IsNullOrEmptyString(WidgetProperties.SecondaryCaption) ? WidgetProperties.Invisible : true)
	{Sig.WidgetProps.StandardFont = SBPDFCore.TSBPDFStandardType1Font.psfHelvetica;
	} 
	else
	{Sig.WidgetProps.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(WidgetProperties.SecondaryCaption);
	if (Sig.WidgetProps.StandardFont == SBPDFCore.TSBPDFStandardType1Font.psfUnknown)
	{if (FPDFDocument.DocumentVersion <= 120)
	{FPDFDocument.DocumentVersion = 160;
	} 
	
	Sig.WidgetProps.TrueTypeFont = self.GetTrueTypeFont(ValueUtilities.TrimOrEmpty(WidgetProperties.SecondaryCaption));
	} 
	
	} 
	
	} 
	 /// <summary>
	 /// Applies the assembly options and the output intents. An AddOutputIntents value of 3 adds
	 /// both intents; AddOutputIntent skips a subtype that is already present, so repeated signing
	 /// does not duplicate them.
	 /// </summary>
	 protected internal void SetupDocument(SBPDF.TElPDFDocument Document) {
	PdfSigner.OutputContext context, empty;
	empty = default(PdfSigner.OutputContext);
	context = empty;
	context.Document = Document;
	context.Document.AssemblyOptions = AssemblyOptions;
	if ((AddOutputIntents & 1) > 0)
	{AddOutputIntent(ref context, "GTS_PDFA1");
	} 
	
	if ((AddOutputIntents & 2) > 0)
	{AddOutputIntent(ref context, "GTS_PDFX");
	} 
	
	} 
	 /// <summary>
	 /// Resets the widget properties; the widget preparation callback calls this when the listener
	 /// asks for a reset.
	 /// </summary>
	 protected internal void RefreshWidgetSettings() {
	WidgetProperties.ResetProps();
	} 
	
	/// <summary>
	/// Adjusts the handler for the BR.AD_R profile names held in CertificateFilterValue, compared
	/// case-insensitively; an empty value changes nothing. The RB and RT names turn off automatic
	/// revocation collection. The remaining adjustments apply only to basic handlers, so handlers
	/// that are already enhanced keep their type and timestamp settings.
	/// </summary>
	protected internal void ApplyProfile(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler, SBPDF.TElPDFSignature Sig) {
	if (ValueUtilities.IsNullOrEmptyString(CertificateFilterValue))
	{return;
	} 
	
	if (!(!(!SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RB_v1_0", true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RB_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_0", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_1", true) : true)
	{Handler.AutoCollectRevocationInfo = false;
	} 
	
	// A basic handler becomes enhanced for any of the eight names and gets the before-sign hook
	// through which ApplyProfilePolicy writes the matching policy. For the RT, RC and RA names a
	// fixed public timestamp server is set when none is configured, and the RA names force
	// complete chain validation.
	if (Handler.PAdESSignatureType == SBPAdES.TSBPAdESSignatureType.pastBasic)
	{if (!(!(!(!(!(!(!SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RB_v1_0", true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RB_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_0", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RC_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RC_v1_2", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_2", true) : true)
	{Handler.PAdESSignatureType = SBPAdES.TSBPAdESSignatureType.pastEnhanced;
	Handler.OnBeforeSign += new SBPAdES.TSBPDFBeforeSignEvent(tsbPDFBeforeSignEventCallback);
	} 
	
	if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid) ? false : !(!(!(!(!SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_0", true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RC_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RC_v1_2", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_1", true) : true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_2", true) : true)
	{FTspClient.Configure("https://freetsa.org/tsr", TspHashAlgorithmName, "", 28932);
	Handler.TSPClient = FTspClient;
	} 
	
	if (!SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_1", true) ? SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_2", true) : true)
	{Handler.ForceCompleteChainValidation = true;
	} 
	
	} 
	
	} 
	
	/// <summary>
	/// Writes the fixed signature policy for a BR.AD_R profile into the first CMS signer. The
	/// before-sign callback calls it when no explicit policy ID is set. Each of the eight known
	/// names supplies its own policy OID, URI and SHA-256 hash to ApplySignaturePolicy; an empty
	/// value or any other name adds nothing.
	/// </summary>
	protected internal void ApplyProfilePolicy(SBCMS.TElSignedCMSMessage CMS) {
	PdfSigner.PolicyContext context, empty;
	empty = default(PdfSigner.PolicyContext);
	context = empty;
	context.CMS = CMS;
	if (ValueUtilities.IsNullOrEmptyString(CertificateFilterValue))
	{return;
	} 
	
	context.Signature = (PdfSignatureSettings)(object)NewSignature;
	if (SBStrUtils.__Global.StringStartsWith(CertificateFilterValue, "BR.AD_R", true))
	{ if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RB_v1_0", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.11.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58");
	} 
	else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RB_v1_1", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.11.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8");
	} 
	else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_0", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.12.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8");
	} 
	else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RT_v1_1", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.12.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F");
	} 
	else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RC_v1_1", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.13.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C");
	} 
	else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RC_v1_2", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.13.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D");
	} 
	else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_1", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.14.1.1", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6");
	} 
	else if (SBStrUtils.__Global.StringEquals(CertificateFilterValue, "BR.AD_RA_v1_2", true))
	{ApplySignaturePolicy(ref context, "2.16.76.1.7.1.14.1.2", "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der", "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C");
	} 
	
	} 
	
	} 
	
	protected internal void OnSignatureCallback(object sender) {
	} 
	
	 /// <summary>
	 /// Runs when the handler has built a certificate validator. The component's settings are
	 /// applied and the validator is attached to ChainValidator; the finished callback below
	 /// detaches it, so each attach has a matching detach.
	 /// </summary>
	 protected internal void tsbPDFCertValidatorPreparedEventCallback(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert) {
	PdfSigner self = this;
	self.ApplyCertValidatorSettings(CertValidator);
	ChainValidator.Attach(CertValidator);
	self.RaiseIntercept(0, Label + ".AfterCertValidatorPrepared.CertValidator", CertValidator);
	self.RaiseIntercept(0, Label + ".AfterCertValidatorPrepared.Certificate", Cert);
	} 
	 /// <summary>
	 /// Records the validity and reason for the certificate on NewSignature before the validator is
	 /// detached.
	 /// </summary>
	 protected internal void tsbPDFCertValidatorFinishedEventCallback(object Sender, SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert, SBX509.TSBCertificateValidity Validity, int Reason) {
	PdfSigner self = this;
	self.RaiseIntercept(0, Label + ".BeforCertValidatorFinished.CertValidator", CertValidator);
	self.RaiseIntercept(0, Label + ".BeforCertValidatorFinished.Certificate", Cert);
	NewSignature.UpdateChainValidationResult(CertValidator, Validity, Reason);
	ChainValidator.Detach(CertValidator);
	} 
	
	/// <summary>
	/// Adds CMS attributes to the first signer just before signing. A non-empty SigPolicyId
	/// produces a signed policy with its hash, an optional URI qualifier and an optional user
	/// notice; without one, a BR.AD_R profile policy may be applied instead. Commitment types and
	/// custom signed or unsigned attributes follow.
	/// </summary>
	protected internal void tsbPDFBeforeSignEventCallback(object Sender, SBCMS.TElSignedCMSMessage CMS) {
	PdfSigner self = this;
	int index, qualifier, notice;
	string[] commitments;
	MultipartMessage message;
	PdfSignatureSettings sig = (PdfSignatureSettings)(object)NewSignature;
	string policyId = NewSignature.SigPolicyId;
	int policyIdLength;
	if (policyId != null)
	{policyIdLength = policyId.Length;
	} 
	else
	{policyIdLength = 0;
	} 
	
	if (policyIdLength > 0)
	{CMS[0].SignaturePolicy.Included = true;
	CMS[0].SignaturePolicy.Signed = true;
	CMS[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(NewSignature.SigPolicyId);
	CMS[0].SignaturePolicy.PolicyHash.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(NewSignature.SigPolicyHashAlgorithm);
	// DecodeBinaryValue decodes the policy hash text; the same decoder is used for remote-signing
	// responses and image data.
	CMS[0].SignaturePolicy.PolicyHash.HashValue = TspHelpers.DecodeBinaryValue(NewSignature.SigPolicyHash);
	string policyUri = sig.SigPolicyUriText;
	int policyUriLength;
	if (policyUri != null)
	{policyUriLength = policyUri.Length;
	} 
	else
	{policyUriLength = 0;
	} 
	
	if (policyUriLength > 0)
	{qualifier = CMS[0].SignaturePolicy.AddQualifier();
	CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
	CMS[0].SignaturePolicy[qualifier].URI = sig.SigPolicyUriText;
	} 
	
	string organization = sig.PolicyUnOrganization;
	int organizationLength;
	if (organization != null)
	{organizationLength = organization.Length;
	} 
	else
	{organizationLength = 0;
	} 
	
	bool hasNotice;
	// A user notice qualifier is added when either the organization or the explicit text is
	// non-empty, and the notice numbers are copied into it in order.
	if (organizationLength > 0)
	{hasNotice = true;
	} 
	else
	{string explicitText = sig.PolicyExplicitText;
	int explicitTextLength;
	if (explicitText != null)
	{explicitTextLength = explicitText.Length;
	} 
	else
	{explicitTextLength = 0;
	} 
	
	hasNotice = explicitTextLength > 0;
	} 
	
	if (hasNotice)
	{qualifier = CMS[0].SignaturePolicy.AddQualifier();
	CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
	CMS[0].SignaturePolicy[qualifier].ExplicitText = sig.PolicyExplicitText;
	CMS[0].SignaturePolicy[qualifier].Organization = sig.PolicyUnOrganization;
	int[] numbers = sig.PolicyNoticeNumbers;
	int numberCount;
	if (numbers != null)
	{numberCount = ((System.Array)numbers).Length;
	} 
	else
	{numberCount = 0;
	} 
	
	{int last = numberCount - 1;
	index = 0;
	if (index <= last)
	{last++;
	do {notice = CMS[0].SignaturePolicy[qualifier].AddNoticeNumber();
	CMS[0].SignaturePolicy[qualifier][notice] = sig.PolicyNoticeNumbers[index];
	
	index++;} while (index != last);
	} 
	}
	} 
	
	} 
	else
	{self.ApplyProfilePolicy(CMS);
	} 
	
	string commitmentText = Commitments;
	int commitmentLength;
	if (commitmentText != null)
	{commitmentLength = commitmentText.Length;
	} 
	else
	{commitmentLength = 0;
	} 
	
	if (commitmentLength > 0)
	{CMS[0].CommitmentTypeIndication.Included = true;
	CMS[0].CommitmentTypeIndication.Signed = true;
	// Commitments is split on commas. The six known names, compared with StringEquals, set flags,
	// and any other entry is converted to an OID and added as a custom identifier. For example,
	// 'ProofOfOrigin,1.2.3' sets the origin flag and adds 1.2.3 as a custom identifier.
	commitments = SBStrUtils.__Global.StringSplit(Commitments, ',', true);
	if (commitments != null)
	{for (index = 0; index < commitments.Length; index++)
	{if (SBStrUtils.__Global.StringEquals(commitments[index], "ProofOfOrigin"))
	{CMS[0].CommitmentTypeIndication.ProofOfOrigin = true;
	} 
	else if (SBStrUtils.__Global.StringEquals(commitments[index], "ProofOfReceipt"))
	{CMS[0].CommitmentTypeIndication.ProofOfReceipt = true;
	} 
	else if (SBStrUtils.__Global.StringEquals(commitments[index], "ProofOfDelivery"))
	{CMS[0].CommitmentTypeIndication.ProofOfDelivery = true;
	} 
	else if (SBStrUtils.__Global.StringEquals(commitments[index], "ProofOfSender"))
	{CMS[0].CommitmentTypeIndication.ProofOfSender = true;
	} 
	else if (SBStrUtils.__Global.StringEquals(commitments[index], "ProofOfApproval"))
	{CMS[0].CommitmentTypeIndication.ProofOfApproval = true;
	} 
	else if (SBStrUtils.__Global.StringEquals(commitments[index], "ProofOfCreation"))
	{CMS[0].CommitmentTypeIndication.ProofOfCreation = true;
	} 
	else
	{CMS[0].CommitmentTypeIndication.CustomIdentifiers.Add(SBStrUtils.__Global.StrToOID(commitments[index]));
	} 
	
	}} 
	} 
	
	string signedAttributes = sig.customSignedAttributes;
	int signedLength;
	if (signedAttributes != null)
	{signedLength = signedAttributes.Length;
	} 
	else
	{signedLength = 0;
	} 
	
	bool hasAttributes;
	if (signedLength > 0)
	{hasAttributes = true;
	} 
	else
	{string unsignedAttributes = sig.customUnsignedAttributes;
	int unsignedLength;
	if (unsignedAttributes != null)
	{unsignedLength = unsignedAttributes.Length;
	} 
	else
	{unsignedLength = 0;
	} 
	
	hasAttributes = unsignedLength > 0;
	} 
	
	// One MultipartMessage parses both attribute strings and is disposed afterwards. Exceptions
	// raised while adding the attributes are caught here and signing continues.
	if (hasAttributes)
	{try {message = new MultipartMessage(null, null);
	try {AddCustomAttributes(message, sig.customSignedAttributes, CMS[0].CustomSignedAttributes);
	AddCustomAttributes(message, sig.customUnsignedAttributes, CMS[0].CustomUnsignedAttributes);}
	finally{object item = message;
	ValueUtilities.DisposeAndNull(ref item);
	message = (MultipartMessage)item;} 
	}
	catch(System.Exception)
	{} 
	} 
	
	} 
	
	 /// <summary>
	 /// Remote signing hook. It passes the hash to FireExternalSign together with the sending
	 /// handler, or with null if the sender is another type, and returns the result as the signed
	 /// data.
	 /// </summary>
	 protected internal void OnRemoteSign(object sender, byte[] hash, ref byte[] signedData) {
	PdfSigner self = this;
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
	if (sender is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)
	{handler = sender as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
	} 
	else
	{handler = null;
	} 
	
	signedData = self.FireExternalSign(handler, hash);
	} 
	
	/// <summary>
	/// Called by the document while a signature widget is prepared. The signature name is copied to
	/// NewSignature, and LastSignatureWidget carries the library's flag through the
	/// SignatureWidgetPrepare notification, whose handlers may change it. The listener then gets
	/// 'skip' as the inverse of that flag plus a reset flag, each packed in a one-element array so
	/// it can write them back. SetupSignature applies the appearance, and a requested reset clears
	/// the widget settings afterwards.
	/// </summary>
	protected internal void tsbPDFPrepareSignatureWidgetEventCallback(object Sender, SBPDF.TElPDFSignature Sig, ref bool IsLastSignatureWidget) {
	PdfSigner self = this;
	((PdfSignatureSettings)(object)NewSignature).SignatureName = Sig.SignatureName;
	LastSignatureWidget = IsLastSignatureWidget;
	NotifyNotification("SignatureWidgetPrepare", "");
	IsLastSignatureWidget = LastSignatureWidget;
	bool[] resetFlag, skipFlag;
	bool reset = false;
	if (Listener != null)
	{resetFlag = ValueUtilities.PackBool(reset);
	skipFlag = ValueUtilities.PackBool(!IsLastSignatureWidget);
	((object)Listener as IWidgetSignEvents).FirePreRenderWidget(skipFlag, resetFlag);
	IsLastSignatureWidget = !ValueUtilities.UnpackBool(skipFlag);
	reset = ValueUtilities.UnpackBool(resetFlag);
	} 
	
	self.SetupSignature(Sig);
	self.RaiseIntercept(0, Label + ".SignatureWidgetPrepare.PdfSignature", Sig);
	if (reset)
	{self.RefreshWidgetSettings();
	} 
	
	} 
	
	/// <summary>
	/// Builds the external signing request for a hash and returns the decoded signature from the
	/// listener's reply. The options string starts with InputIsHash, which is 0 when
	/// ExternalHashCalculation is set and 1 otherwise. For PKCS#1 the scheme is appended: PSS with
	/// parameters read from the signing certificate, or PKCS1. For AsyncDocumentState.Version 3 or
	/// 4 the async helpers wrap the request and the response; otherwise the request is the hash as
	/// hex, so a 32-byte hash gives 64 characters.
	/// </summary>
	protected internal byte[] FireExternalSign(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler Handler, byte[] Hash) {
	try {string[] response;
	SBX509.TElX509Certificate cert;
	string options = "";
	string hashName = "";
	string request;
	if (StreamUtils.IsNotNull(Handler))
	{ hashName = CryptoHelpers.GetHashAlgorithmName(Handler.HashAlgorithm);
	if (Handler.RemoteSigningParams.ExternalHashCalculation)
	{options = "InputIsHash=0";
	} 
	else
	{options = "InputIsHash=1";
	} 
	
	if (Handler.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
	{ if (Handler.UsePSS)
	{
	options += ";Scheme=PSS";
	int certIndex;
	// A CertificateIndex of 0 or less means index 0. The certificate is taken only if the storage
	// exists and holds that index; otherwise null is passed to GetPSSSchemeParamsFromCert.
	if (Handler.RemoteSigningParams.CertificateIndex > 0)
	{certIndex = Handler.RemoteSigningParams.CertificateIndex;
	} 
	else
	{certIndex = 0;
	} 
	
	if (!(certIndex >= 0 && StreamUtils.IsNotNull(Handler.CertStorage)) ? false : Handler.CertStorage.Count > certIndex)
	{cert = Handler.CertStorage[certIndex];
	} 
	else
	{cert = null;
	} 
	
	options += CryptoHelpers.GetPSSSchemeParamsFromCert(cert);
	} 
	else
	{options += ";Scheme=PKCS1";
	} 
	
	} 
	
	} 
	
	if (AsyncDocumentState.Version != 3 ? AsyncDocumentState.Version == 4 : true)
	{request = CryptoHelpers.BuildAsyncSignRequest(AsyncDocumentState, "", hashName, options, ValueUtilities.BytesToHex(Hash, 0, (Hash != null ? ((Array)Hash).Length : 0)));
	} 
	else
	{request = ValueUtilities.BytesToHex(Hash, 0, (Hash != null ? ((Array)Hash).Length : 0));
	} 
	
	// A one-element array lets the listener return its response text through NotifyContainerInfo.
	// It starts empty, and that empty text is what gets decoded when no listener answers.
	response = ValueUtilities.PackString("");
	NotifyContainerInfo("", hashName, options, request, response);
	if (AsyncDocumentState.Version != 3 ? AsyncDocumentState.Version == 4 : true)
	{return TspHelpers.DecodeBinaryValue(CryptoHelpers.ProcessAsyncSignResponse(AsyncDocumentState, ValueUtilities.UnpackString(response)));
	} 
	else
	{return TspHelpers.DecodeBinaryValue(ValueUtilities.UnpackString(response));
	} 
	}
	catch(System.Exception ex)
	{if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
	{throw;
	} 
	
	// When DefaultExceptionHandler does not ask for a rethrow, the failure is returned as an empty
	// signature.
	return ValueUtilities.EmptyBytes();} 
	} 
	/// <summary>
	/// Resolves a font name to a loaded font file and caches the result by resolved file name. A
	/// 'ttf:' prefix is removed, ignoring case, and the rest is trimmed. If the name is not an
	/// existing file and has no extension, it is looked up by the original FontName in the system
	/// name-to-path map, or else gets '.ttf'. If there is still no file, each font directory is
	/// tried. The cache is checked after each resolution step, and a name that cannot be resolved
	/// throws 'Font not found'.
	/// </summary>
	protected internal SBOpenTypeFont.TElOTFFileInfo GetTrueTypeFont(string FontName) {
	string fileName, candidate;
	int pathIndex, cacheIndex;
	bool found;
	SBOpenTypeFont.TElOTFFileInfo font = null;
	if (ValueUtilities.IsNullOrEmptyString(FontName))
	{ValueUtilities.ThrowWithCode(1048578, string.Concat("Font not found: ", FontName));
	} 
	
	if (!StreamUtils.IsNotNull(FCachedFonts))
	{FCachedFonts = new SBStringList.TElStringList();
	} 
	
	fileName = FontName;
	if (SBStrUtils.__Global.StringStartsWith(fileName, "ttf:", true))
	{fileName = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(fileName, ValueUtilities.Zero() + 4));
	} 
	
	// A cache hit returns the shared font object, which ClearFontCache owns and disposes, so
	// callers must not dispose it.
	cacheIndex = FCachedFonts.IndexOf(fileName);
	if (cacheIndex >= 0)
	{font = FCachedFonts.get_Objects(cacheIndex) as SBOpenTypeFont.TElOTFFileInfo;
	return font;
	} 
	
	if (!ValueUtilities.FileExists(fileName))
	{candidate = SBStrUtils.__Global.SBExtractFileExt(fileName);
	if (ValueUtilities.IsNullOrEmptyString(candidate))
	{ if (!StreamUtils.IsNotNull(FFontNamesWithPaths))
	{FFontNamesWithPaths = new SBStringList.TElStringList();
	PdfOptionHelper.GetSystemFontNames(FFontNamesWithPaths);
	} 
	
	// For example, 'Arial' with no map entry becomes 'Arial.ttf', which the directory search below
	// then looks for.
	candidate = FFontNamesWithPaths.Value(FontName);
	if (!ValueUtilities.IsNullOrEmptyString(candidate))
	{fileName = candidate;
	} 
	else
	{fileName = SBStrUtils.__Global.ReplaceExt(fileName, ".ttf");
	} 
	
	cacheIndex = FCachedFonts.IndexOf(fileName);
	if (cacheIndex >= 0)
	{font = FCachedFonts.get_Objects(cacheIndex) as SBOpenTypeFont.TElOTFFileInfo;
	return font;
	} 
	
	} 
	
	if (!ValueUtilities.FileExists(fileName))
	{found = false;
	if (!StreamUtils.IsNotNull(FFontPaths))
	{FFontPaths = new SBStringList.TElStringList();
	PdfOptionHelper.GetSystemFontPaths(FFontPaths);
	} 
	
	{int lastPath = FFontPaths.Count - 1;
	// Every directory is tried without stopping at the first hit, so when several hold the file
	// the last one in the list is used. Empty entries are skipped.
	pathIndex = 0;
	if (pathIndex <= lastPath)
	{lastPath++;
	do {if (ValueUtilities.IsNullOrEmptyString(FFontPaths[pathIndex]))
	{
	} 
	else
	{candidate = System.IO.Path.GetFullPath(string.Concat(FFontPaths[pathIndex], new string(StreamUtils.GetDirectorySeparator(), 1), fileName));
	if (ValueUtilities.FileExists(candidate))
	{fileName = candidate;
	found = true;
	} 
	
	} 
	
	pathIndex++;} while (pathIndex != lastPath);
	} 
	}
	if (!found)
	{ValueUtilities.ThrowWithCode(1048578, string.Concat("Font not found: ", FontName));
	} 
	
	cacheIndex = FCachedFonts.IndexOf(fileName);
	if (cacheIndex >= 0)
	{font = FCachedFonts.get_Objects(cacheIndex) as SBOpenTypeFont.TElOTFFileInfo;
	return font;
	} 
	
	} 
	
	} 
	
	// The font is created only on a cache miss. If loading fails, it is disposed before the error
	// propagates, so a file that fails to load never enters the cache.
	font = new SBOpenTypeFont.TElOTFFileInfo();
	try {font.LoadFromFile(fileName, false);}
	catch(System.Exception)
	{object item = font;
	ValueUtilities.DisposeAndNull(ref item);
	font = (SBOpenTypeFont.TElOTFFileInfo)item;
	throw;} 
	FCachedFonts.AddObject(fileName, font);
	return font;
	} 
	 /// <summary>
	 /// Fills an attachment's metadata. The same file name is stored as both the plain and the
	 /// Unicode name, and both dates are parsed with ParseDateTime.
	 /// </summary>
	 protected internal void SetupAttachmentProps(SBPDF.TElPDFFileAttachment Attmt, string ObjName, string FileName, string Description, string SubType, string CDate, string MDate) {
	Attmt.ObjectName = ObjName;
	Attmt.Filename = FileName;
	Attmt.UnicodeFilename = FileName;
	Attmt.Description = Description;
	Attmt.SubType = SubType;
	Attmt.CreationDate = ValueUtilities.ParseDateTime(CDate);
	Attmt.ModificationDate = ValueUtilities.ParseDateTime(MDate);
	} 
	
	/// <summary>
	/// Returns the live widget settings object, so changes made through it take effect; the setter
	/// instead copies the given settings into it.
	/// </summary>
	public PdfSignatureAppearance GetWidgetSettings() {
	PdfSignatureAppearance result = WidgetProperties;
	return result;
	} 
	public void SetWidgetSettings(PdfSignatureAppearance settings) {
	WidgetProperties.CopyFrom((CloneableItem)settings);
	} 
	
	public int GetSignatureFieldIndex()
	{
	int result = SignatureFieldIndex;
	return result;
	}
	
	
	public void SetSignatureFieldIndex(int index)
	{
	SignatureFieldIndex = index;
	}
	/// <summary>
	/// Maps the strategy enum to the index 0-3 used by SetSignatureSizeStrategy; an unknown value
	/// reads as 0.
	/// </summary>
	public int GetSignatureSizeStrategyIndex() {
	int result;
	switch (FSignatureSizeEstimationStrategy) {
	case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic:
	result = 0;
	break;
	case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart:
	result = 1;
	break;
	case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp:
	result = 2;
	break;
	case SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize:
	result = 3;
	break;
	default:
	result = 0;
	break;
}

	return result;	} 
	/// <summary>
	/// Inverse of GetSignatureSizeStrategyIndex; values outside 0-3 are rejected.
	/// </summary>
	public void SetSignatureSizeStrategy([LabelAttribute("PDFSignatureSizeEstimationStrategy")]int strategy) {
	int value = strategy;
	switch(value) {
	case 0:
	FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesBasic;
	break;
	case 1:
	FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmart;
	break;
	case 2:
	FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesSmartAndTrialTimestamp;
	break;
	case 3:
	FSignatureSizeEstimationStrategy = SBPAdES.TSBPAdESSignatureSizeEstimationStrategy.psesPredefinedSize;
	break;
	default:
	ValueUtilities.ThrowWithCode(1048580, "Unsupported signature size estimation strategy");
	break;
	}} 
	public byte[] GetReservedBytes() {
	byte[] result = ValueUtilities.EmptyBytes();
	return result;
	} 
	public void SetReservedBytes(byte[] value) {
	} 
	/// <summary>
	/// Reads named options as text through the converter, matching names case-insensitively.
	/// Several names have aliases: three for the revocation-info flag and short forms for the
	/// CustomText properties. Names not handled here go to the base class.
	/// </summary>
	protected internal override string GetConfig(string name) {
	PdfSigner self = this;
	PdfSignatureSettings sig;
	int textIndex = 0;
	string suffix;
	string propName = null;
	sig = (PdfSignatureSettings)(object)NewSignature;
	string result = default;
	if (!(!ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevocationInfoToSignature") ? ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevInfoToSignature") : true) ? ValueUtilities.EqualsIgnoreCase(name, "IncludeRevocationInfo") : true)
	{result = GetConverter().FormatBool(IncludeRevocationInfo);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "DeepValidation"))
	{result = GetConverter().FormatBool(DeepValidation);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "AutoCollectRevocationInfo"))
	{result = GetConverter().FormatBool(AutoCollectRevocationInfo);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeRevocationInfoToAdbeAttribute"))
	{result = GetConverter().FormatBool(IncludeRevocationInfoToAdbeAttribute);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureSizeEstimationStrategy"))
	{result = GetConverter().FormatLong(self.GetSignatureSizeStrategyIndex());
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "PredefinedSignatureSize"))
	{result = GetConverter().FormatLong(PredefinedSignatureSize);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "ExtraSpace"))
	{result = GetConverter().FormatLong(ExtraSpace);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreTimestampFailure"))
	{result = GetConverter().FormatBool(IgnoreTimestampFailure);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "EmptyFullFieldName"))
	{result = GetConverter().FormatString(EmptyFullFieldName);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "Commitments"))
	{result = GetConverter().FormatString(Commitments);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "CustomTextCount"))
	{result = GetConverter().FormatLong(sig.NativeSignature.WidgetProps.CustomText.Count);
	} 
	else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
	{suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
	// 'CustomTextCount' is tested earlier because it also starts with the 'CustomText' prefix. The
	// ten characters removed are that prefix, and ParsePropertyIndex splits the rest into an entry
	// index, checked against the entry count, and a property name. An empty property name means
	// Text.
	CommonHelpers.ParsePropertyIndex(suffix, sig.NativeSignature.WidgetProps.CustomText.Count, ref textIndex, ref propName);
	if (!ValueUtilities.IsNullOrEmptyString(propName) ? ValueUtilities.EqualsIgnoreCase(propName, "Text") : true)
	{result = GetConverter().FormatString(sig.NativeSignature.WidgetProps.CustomText[textIndex].Text);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "FontSizeX") ? ValueUtilities.EqualsIgnoreCase(propName, "FontX") : true)
	{result = GetConverter().FormatDouble(sig.NativeSignature.WidgetProps.CustomText[textIndex].FontSizeX);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "FontSizeY") ? ValueUtilities.EqualsIgnoreCase(propName, "FontY") : true)
	{result = GetConverter().FormatDouble(sig.NativeSignature.WidgetProps.CustomText[textIndex].FontSizeY);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(propName, new string('X', 1)))
	{result = GetConverter().FormatDouble(sig.NativeSignature.WidgetProps.CustomText[textIndex].X);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(propName, new string('Y', 1)))
	{result = GetConverter().FormatDouble(sig.NativeSignature.WidgetProps.CustomText[textIndex].Y);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "FontResourceName") ? ValueUtilities.EqualsIgnoreCase(propName, "ResourceName") : true)
	{result = GetConverter().FormatString(sig.NativeSignature.WidgetProps.CustomText[textIndex].FontResourceName);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "CustomData") ? ValueUtilities.EqualsIgnoreCase(propName, "Data") : true)
	{result = GetConverter().FormatString(sig.NativeSignature.WidgetProps.CustomText[textIndex].CustomData);
	} 
	else
	{ValueUtilities.ThrowWithCode(1048580, "Invalid property name");
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColor"))
	{result = GetConverter().FormatLong(TransparentColor);} else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColorX"))
	{result = GetConverter().FormatLong(TransparentColorX);} else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColorY"))
	{result = GetConverter().FormatLong(TransparentColorY);} else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColorDelta"))
	{result = GetConverter().FormatLong(TransparentColorDelta);} else if (ValueUtilities.EqualsIgnoreCase(name, "TitleFontSize"))
	{result = GetConverter().FormatString(WidgetProperties.GetTitleFontSize());} else if (ValueUtilities.EqualsIgnoreCase(name, "SectionTextFontSize"))
	{result = GetConverter().FormatString(WidgetProperties.GetSectionTextFontSize());} else if (ValueUtilities.EqualsIgnoreCase(name, "SectionTitleFontSize"))
	{result = GetConverter().FormatString(WidgetProperties.GetSectionTitleFontSize());} else if (ValueUtilities.EqualsIgnoreCase(name, "DateFontSize"))
	{result = GetConverter().FormatString(WidgetProperties.GetTimestampFontSize());} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundImageColorSpace"))
	{result = GetConverter().FormatString(PdfOptionHelper.ImageColorSpaceTypeToString(WidgetProperties.FSignature.WidgetProps.Background.ColorSpaceType));} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundImageBitsPerComponent"))
	{result = GetConverter().FormatLong(WidgetProperties.FSignature.WidgetProps.Background.BitsPerComponent);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundImageInterpolate"))
	{result = GetConverter().FormatBool(WidgetProperties.FSignature.WidgetProps.Background.Interpolate);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundMaskImageColorSpace"))
	{result = GetConverter().FormatString(PdfOptionHelper.ImageColorSpaceTypeToString(WidgetProperties.FSignature.WidgetProps.Background.MaskImage.ColorSpaceType));} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundMaskImageBitsPerComponent"))
	{result = GetConverter().FormatLong(WidgetProperties.FSignature.WidgetProps.Background.MaskImage.BitsPerComponent);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundMaskImageInterpolate"))
	{result = GetConverter().FormatBool(WidgetProperties.FSignature.WidgetProps.Background.MaskImage.Interpolate);} else if (ValueUtilities.EqualsIgnoreCase(name, "TextObjEncoding"))
	{result = GetConverter().FormatLong(TextObjEncoding);} else if (ValueUtilities.EqualsIgnoreCase(name, "FontPaths"))
	{if (!StreamUtils.IsNotNull(FFontPaths))
	{FFontPaths = new SBStringList.TElStringList();
	// Reading FontPaths builds the list from the system folders when nothing was set, so the value
	// returned is the list the font search will use.
	PdfOptionHelper.GetSystemFontPaths(FFontPaths);
	} 
	
	result = GetConverter().FormatString(FFontPaths.Text);} else if (ValueUtilities.EqualsIgnoreCase(name, "CollectRevInfoForTimestamps"))
	{result = GetConverter().FormatBool(CollectRevInfoForTimestamps);} else if (ValueUtilities.EqualsIgnoreCase(name, "AssemblyOptions"))
	{result = GetConverter().FormatString(PdfOptionHelper.AcrobatOptionsToString(AssemblyOptions));} else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureOptions"))
	{result = GetConverter().FormatString(PdfOptionHelper.CreationOptionsToString(SignatureOptions));} else if (ValueUtilities.EqualsIgnoreCase(name, "PAdESOptions"))
	{result = GetConverter().FormatString(PdfOptionHelper.SignatureOptionsToString(PAdESOptions));} else if (ValueUtilities.EqualsIgnoreCase(name, "ExtensionIdentifierMode"))
	{result = GetConverter().FormatString(PdfOptionHelper.ExtensionIdentifierModeToString(FExtensionIdentifierMode));} else if (ValueUtilities.EqualsIgnoreCase(name, "UseLegacyVisualStyle"))
	{result = GetConverter().FormatBool(UseLegacyVisualStyle);} else if (ValueUtilities.EqualsIgnoreCase(name, "AutoRotateSignature"))
	{result = GetConverter().FormatBool(AutoRotateSignature);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundPosition"))
	{result = GetConverter().FormatString(WidgetProperties.GetBackgroundPosition());} else if (ValueUtilities.EqualsIgnoreCase(name, "LastSignatureWidget"))
	{result = GetConverter().FormatBool(LastSignatureWidget);} else if (ValueUtilities.EqualsIgnoreCase(name, "UpdateKind"))
	{result = GetConverter().FormatString(UpdateKind);} else if (ValueUtilities.EqualsIgnoreCase(name, "Locked"))
	{result = GetConverter().FormatBool(WidgetProperties.Locked);} else if (ValueUtilities.EqualsIgnoreCase(name, "LockedContents"))
	{result = GetConverter().FormatBool(WidgetProperties.LockedContents);} else if (ValueUtilities.EqualsIgnoreCase(name, "AddOutputIntents"))
	{result = GetConverter().FormatString(PdfOptionHelper.OutputIntentProfilesToString(AddOutputIntents));} else if (ValueUtilities.EqualsIgnoreCase(name, "NewCustomSignedAttributes"))
	{result = GetConverter().FormatString(sig.customSignedAttributes);} else if (ValueUtilities.EqualsIgnoreCase(name, "NewCustomUnsignedAttributes"))
	{result = GetConverter().FormatString(sig.customUnsignedAttributes);} else if (ValueUtilities.EqualsIgnoreCase(name, "AutoReverseRTLText"))
	{result = GetConverter().FormatBool(sig.NativeSignature.WidgetProps.AutoReverseRTLText);} else if (ValueUtilities.EqualsIgnoreCase(name, "AutoReshapeArabicSymbols"))
	{result = GetConverter().FormatBool(sig.NativeSignature.WidgetProps.AutoReshapeArabicSymbols);} else if (ValueUtilities.EqualsIgnoreCase(name, "UseArabicLigature"))
	{result = GetConverter().FormatBool(sig.NativeSignature.WidgetProps.UseArabicLigature);} else
	{result = base.GetConfig(name);} 

	return result;	} 
	/// <summary>
	/// Parses named option values, with the same names and aliases as GetConfig; unknown names go
	/// to the base class. Some setters keep related fields consistent, as noted below.
	/// </summary>
	protected internal override void SetConfig(string name, string value) {
	PdfSigner self = this;
	PdfSignatureSettings sig;
	int textIndex = 0;
	int count;
	string suffix;
	string propName = null;
	sig = (PdfSignatureSettings)(object)NewSignature;
	if (!(!ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevocationInfoToSignature") ? ValueUtilities.EqualsIgnoreCase(name, "IncludeKnownRevInfoToSignature") : true) ? ValueUtilities.EqualsIgnoreCase(name, "IncludeRevocationInfo") : true)
	{IncludeRevocationInfo = GetConverter().ParseBoolValue(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "DeepValidation"))
	{DeepValidation = GetConverter().ParseBoolValue(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "AutoCollectRevocationInfo"))
	{AutoCollectRevocationInfo = GetConverter().ParseBoolValue(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "IncludeRevocationInfoToAdbeAttribute"))
	{IncludeRevocationInfoToAdbeAttribute = GetConverter().ParseBoolValue(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureSizeEstimationStrategy"))
	{self.SetSignatureSizeStrategy(GetConverter().ParseIntValue(value));
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "PredefinedSignatureSize"))
	{PredefinedSignatureSize = GetConverter().ParseIntValue(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "ExtraSpace"))
	{ExtraSpace = GetConverter().ParseIntValue(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "IgnoreTimestampFailure"))
	{IgnoreTimestampFailure = GetConverter().ParseBoolValue(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "EmptyFullFieldName"))
	{EmptyFullFieldName = GetConverter().FormatRaw(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "Commitments"))
	{Commitments = GetConverter().FormatRaw(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "CustomTextCount"))
	{count = GetConverter().ParseIntValueOr(value, 0);
	// Grows the custom text list with empty entries, or deletes entries from the end, until it
	// holds the requested count. An unparsable value counts as 0 and removes every entry. Setting
	// 3 on a list of 1 adds two entries.
	while (count > sig.NativeSignature.WidgetProps.CustomText.Count)
	{sig.NativeSignature.WidgetProps.CustomText.Add("", 1, 1, 7);
	}
	while (count < sig.NativeSignature.WidgetProps.CustomText.Count)
	{sig.NativeSignature.WidgetProps.CustomText.Delete(sig.NativeSignature.WidgetProps.CustomText.Count - 1);
	}
	} 
	else if (SBStrUtils.__Global.StringStartsWith(name, "CustomText", true))
	{suffix = SBStrUtils.__Global.StringRemove(name, 0, 10);
	CommonHelpers.ParsePropertyIndex(suffix, sig.NativeSignature.WidgetProps.CustomText.Count, ref textIndex, ref propName);
	if (!ValueUtilities.IsNullOrEmptyString(propName) ? ValueUtilities.EqualsIgnoreCase(propName, "Text") : true)
	{sig.NativeSignature.WidgetProps.CustomText[textIndex].Text = GetConverter().FormatRaw(value);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "FontSizeX") ? ValueUtilities.EqualsIgnoreCase(propName, "FontX") : true)
	{sig.NativeSignature.WidgetProps.CustomText[textIndex].FontSizeX = GetConverter().ParseDoubleValueOr(value, 0);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "FontSizeY") ? ValueUtilities.EqualsIgnoreCase(propName, "FontY") : true)
	{sig.NativeSignature.WidgetProps.CustomText[textIndex].FontSizeY = GetConverter().ParseDoubleValueOr(value, 0);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(propName, new string('X', 1)))
	{sig.NativeSignature.WidgetProps.CustomText[textIndex].X = GetConverter().ParseDoubleValueOr(value, 0);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(propName, new string('Y', 1)))
	{sig.NativeSignature.WidgetProps.CustomText[textIndex].Y = GetConverter().ParseDoubleValueOr(value, 0);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "FontResourceName") ? ValueUtilities.EqualsIgnoreCase(propName, "ResourceName") : true)
	{sig.NativeSignature.WidgetProps.CustomText[textIndex].FontResourceName = GetConverter().FormatRaw(value);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(propName, "CustomData") ? ValueUtilities.EqualsIgnoreCase(propName, "Data") : true)
	{sig.NativeSignature.WidgetProps.CustomText[textIndex].CustomData = GetConverter().FormatRaw(value);
	} 
	else
	{ValueUtilities.ThrowWithCode(1048580, "Invalid property name");
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColor"))
	{TransparentColor = GetConverter().ParseIntValueOr(value, -1);
	// A colour value other than -1 cancels the X/Y sample point; for example, TransparentColor=255
	// resets both coordinates to -1.
	if (TransparentColor != -1)
	{TransparentColorX = -1;
	TransparentColorY = -1;
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColorX"))
	{TransparentColorX = GetConverter().ParseIntValueOr(value, -1);
	// A coordinate of 0 or more fills a missing partner with 0, and a negative coordinate clears
	// both; setting X=5 while Y is unset gives X=5 and Y=0.
	if (TransparentColorX > -1)
	{if (TransparentColorY == -1)
	{TransparentColorY = 0;
	} 
	
	} 
	else
	{TransparentColorX = -1;
	TransparentColorY = -1;
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColorY"))
	{TransparentColorY = GetConverter().ParseIntValueOr(value, -1);
	if (TransparentColorY > -1)
	{if (TransparentColorX == -1)
	{TransparentColorX = 0;
	} 
	
	} 
	else
	{TransparentColorX = -1;
	TransparentColorY = -1;
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "TransparentColorDelta"))
	{TransparentColorDelta = GetConverter().ParseIntValueOr(value, 0);
	// A negative delta is clamped to 0.
	if (TransparentColorDelta < 0)
	{TransparentColorDelta = 0;
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(name, "TitleFontSize"))
	{WidgetProperties.SetTitleFontSize(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "SectionTextFontSize"))
	{WidgetProperties.SetSectionTextFontSize(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "SectionTitleFontSize"))
	{WidgetProperties.SetSectionTitleFontSize(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "DateFontSize"))
	{WidgetProperties.SetTimestampFontSize(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundImageColorSpace"))
	{WidgetProperties.FSignature.WidgetProps.Background.ColorSpaceType = PdfOptionHelper.ImageColorSpaceTypeFromString(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundImageBitsPerComponent"))
	{WidgetProperties.FSignature.WidgetProps.Background.BitsPerComponent = GetConverter().ParseIntValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundImageInterpolate"))
	{WidgetProperties.FSignature.WidgetProps.Background.Interpolate = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundMaskImageColorSpace"))
	{WidgetProperties.FSignature.WidgetProps.Background.MaskImage.ColorSpaceType = PdfOptionHelper.ImageColorSpaceTypeFromString(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundMaskImageBitsPerComponent"))
	{WidgetProperties.FSignature.WidgetProps.Background.MaskImage.BitsPerComponent = GetConverter().ParseIntValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundMaskImageInterpolate"))
	{WidgetProperties.FSignature.WidgetProps.Background.MaskImage.Interpolate = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "TextObjEncoding"))
	{TextObjEncoding = GetConverter().ParseIntValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "FontPaths"))
	{if (!StreamUtils.IsNotNull(FFontPaths))
	{FFontPaths = new SBStringList.TElStringList();
	} 
	
	// Setting FontPaths replaces the directory list, so later font lookups search only these
	// directories.
	FFontPaths.Text = GetConverter().FormatRaw(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "CollectRevInfoForTimestamps"))
	{CollectRevInfoForTimestamps = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "AssemblyOptions"))
	{AssemblyOptions = PdfOptionHelper.ParseAcrobatOptions(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "SignatureOptions"))
	{SignatureOptions = PdfOptionHelper.ParseCreationOptions(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "PAdESOptions"))
	{PAdESOptions = PdfOptionHelper.ParseSignatureOptions(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "ExtensionIdentifierMode"))
	{FExtensionIdentifierMode = PdfOptionHelper.ExtensionIdentifierModeFromString(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "UseLegacyVisualStyle"))
	{UseLegacyVisualStyle = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "AutoRotateSignature"))
	{AutoRotateSignature = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "BackgroundPosition"))
	{WidgetProperties.SetBackgroundPosition(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "LastSignatureWidget"))
	{LastSignatureWidget = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "UpdateKind"))
	{UpdateKind = GetConverter().FormatRaw(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "Locked"))
	{WidgetProperties.Locked = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "LockedContents"))
	{WidgetProperties.LockedContents = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "AddOutputIntents"))
	{AddOutputIntents = PdfOptionHelper.ParseOutputIntentProfiles(GetConverter().FormatRaw(value));} else if (ValueUtilities.EqualsIgnoreCase(name, "NewCustomSignedAttributes"))
	{sig.customSignedAttributes = GetConverter().FormatRaw(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "NewCustomUnsignedAttributes"))
	{sig.customUnsignedAttributes = GetConverter().FormatRaw(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "AutoReverseRTLText"))
	{sig.NativeSignature.WidgetProps.AutoReverseRTLText = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "AutoReshapeArabicSymbols"))
	{sig.NativeSignature.WidgetProps.AutoReshapeArabicSymbols = GetConverter().ParseBoolValue(value);} else if (ValueUtilities.EqualsIgnoreCase(name, "UseArabicLigature"))
	{sig.NativeSignature.WidgetProps.UseArabicLigature = GetConverter().ParseBoolValue(value);} else
	{base.SetConfig(name, value);} 

	} 
	/// <summary>
	/// Dispatches named widget script methods to the static helpers, passing a context that holds
	/// the parameters and this component. Other method names go to the base class, and results come
	/// back as converter-formatted text.
	/// </summary>
	protected internal override string ResetCache(string methodName, StringNameValuePairCollection parameters) {
	PdfSigner.WidgetScriptContext context, empty;
	empty = default(PdfSigner.WidgetScriptContext);
	context = empty;
	context.Parameters = parameters;
	context.Owner = this;
	string result;
	if (ValueUtilities.EqualsIgnoreCase(methodName, "GetTextWidth"))
	{result = GetTextWidth(ref context);} else if (ValueUtilities.EqualsIgnoreCase(methodName, "IsAllGlyphsAvailable"))
	{result = GetConverter().FormatBool(IsAllGlyphsAvailable(ref context));} else if (ValueUtilities.EqualsIgnoreCase(methodName, "GetSystemFontNames"))
	{result = GetConverter().FormatString(GetSystemFontNamesText(ref context));} else if (ValueUtilities.EqualsIgnoreCase(methodName, "AddImage"))
	{result = GetConverter().FormatLong(AddImage(ref context));} else
	{result = base.ResetCache(methodName, context.Parameters);} 

	return result;	} 
	/// <summary>
	/// Forwards the external signing request to the listener, which writes its answer into
	/// response. With no listener, response keeps whatever the caller put in it.
	/// </summary>
	protected internal override void NotifyContainerInfo(string id, string hashAlgorithm, string signOptions, string request, string[] response) {
	if (Listener != null)
	{((object)Listener as IWidgetSignEvents).FireExternalSign(id, hashAlgorithm, signOptions, request, response);
	} 
	
	} 
	/// <summary>
	/// Forwards a timestamp request to the listener; without one, response and handled are left
	/// untouched.
	/// </summary>
	protected internal override void RequestTimestampFromServer(string url, string data, string[] response, bool[] handled) {
	if (Listener != null)
	{((object)Listener as IWidgetSignEvents).FireTimestampRequest(url, data, response, handled);
	} 
	
	} 
	/// <summary>
	/// Disposes every cached font and then the list itself, leaving FCachedFonts null so that
	/// GetTrueTypeFont builds a new cache on next use. Each slot is set to null before its font is
	/// disposed, so the list never holds a disposed object.
	/// </summary>
	protected internal void ClearFontCache() {
	if (StreamUtils.IsNotNull(FCachedFonts))
	{SBOpenTypeFont.TElOTFFileInfo font;
	int index;
	{int last = FCachedFonts.Count - 1;
	index = 0;
	if (index <= last)
	{last++;
	do {font = FCachedFonts.get_Objects(index) as SBOpenTypeFont.TElOTFFileInfo;
	FCachedFonts.set_Objects(index, null);
	object item = font;
	ValueUtilities.DisposeAndNull(ref item);
	font = (SBOpenTypeFont.TElOTFFileInfo)item;
	index++;} while (index != last);
	} 
	}
	object list = FCachedFonts;
	ValueUtilities.DisposeAndNull(ref list);
	FCachedFonts = (SBStringList.TElStringList)list;
	} 
	
	} 
	
	 /// <summary>
	 /// Resets the base state first, then restores this class's defaults and owned objects through
	 /// InitializeDefaults.
	 /// </summary>
	 protected internal override void ClearState() {
	PdfSigner self = this;
	base.ClearState();
	self.InitializeDefaults();
	} 
	
	
	public PdfSignatureSettings GetSignature() {
	PdfSignatureSettings result = (PdfSignatureSettings)(object)NewSignature;
	return result;
	} 
	
	/// <summary>
	/// Copies the given settings into NewSignature instead of replacing it, so WidgetProperties
	/// keeps pointing at the same native signature.
	/// </summary>
	public void SetSignature(PdfSignatureSettings signature) {
	NewSignature.CopyFrom((CloneableItem)signature);
	} 
	
	/// <summary>
	/// In edit mode (after Open), the signature is added to the open document and saved by Close;
	/// otherwise the whole open-sign-save cycle runs at once.
	/// </summary>
	[MethodInfoAttribute("Sign")]
	 public void Sign() {
	PdfSigner self = this;
	if (autoDecrypt)
	{self.SignInternal(false);
	} 
	else
	{self.SignWithOptions(false, false);
	} 
	
	} 
	/// <summary>
	/// Makes the same choice as Sign, but the hash is signed externally through OnRemoteSign and
	/// the listener.
	/// </summary>
	[MethodInfoAttribute("SignExternal")]
	 public void SignExternal() {
	PdfSigner self = this;
	if (autoDecrypt)
	{self.SignInternal(true);
	} 
	else
	{self.SignWithOptions(true, false);
	} 
	
	} 
	/// <summary>
	/// Starts asynchronous signing and returns the serialized state text. It always uses
	/// SignWithOptions, never the edit-mode path.
	/// </summary>
	[MethodInfoAttribute("SignAsyncBegin")]
	 public string SignAsyncBegin() {
	PdfSigner self = this;
	string result = self.SignWithOptions(false, true);
	return result;
	} 
	/// <summary>
	/// Completes asynchronous signing from the reply text. The state is found in the reply by the
	/// document ID AsyncDocumentState.Notes, read as JSON when Version is 4, and the input is
	/// opened for modifying again. CompleteAsyncOperation then writes the signed document using a
	/// handler with the same timestamp setup as signing. The finally block disposes the handler,
	/// state and document, and saves the output only if completion succeeded.
	/// </summary>
	[MethodInfoAttribute("SignAsyncEnd")]
	 public void SignAsyncEnd(string asyncReply) {
	PdfSigner self = this;
	SigningData = ValueUtilities.EmptyBytes();
	inputStream = PdfOptionHelper.OpenPDFStreamForModifying(ServerUrl, CertificateStream, RawCertificate, TempDirectory, FTempFiles);
	ownsInputStream = true;
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
	bool saved;
	SBDC.TElDCAsyncState state = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
	FPDFDocument = new SBPDF.TElPDFDocument();
	handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
	saved = false;
	try {try {
	if (!ValueUtilities.IsNullOrEmptyString(TimestampHashOid))
	{if (!(!SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "http://", true) ? SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(TimestampHashOid, "virtual://", true) : true)
	{FTspClient.Configure(TimestampHashOid, TspHashAlgorithmName, self.SignatureObject.DigestAlgorithm, 28932);
	handler.TSPClient = FTspClient;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
	} 
	
	} 
	else
	{handler.TSPClient = null;
	} 
	
	
	self.RaiseIntercept(0, Label + ".BeforeCompleteAsync.SecurityHandler", handler);
	self.RaiseIntercept(0, Label + ".BeforeCompleteAsync.PDFDocument", FPDFDocument);
	FPDFDocument.CompleteAsyncOperation(inputStream, state, handler);
	saved = true;}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithMessage(ex, "Failed to sign the file");} 
	} finally {object item = handler;
	ValueUtilities.DisposeAndNull(ref item);
	handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;
	item = state;
	ValueUtilities.DisposeAndNull(ref item);
	state = (SBDC.TElDCAsyncState)item;
	item = FPDFDocument;
	ValueUtilities.DisposeAndNull(ref item);
	FPDFDocument = (SBPDF.TElPDFDocument)item;
	self.SaveOutput(saved);
	PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);} 
	} 
	/// <summary>
	/// Adds validation data, or only a timestamp, to an existing signature chosen by name, or the
	/// last one when the name is empty. It runs between BeginEdit and ClosePDFDocumentIfRequired,
	/// so it works both on a document opened by Open and on its own. With UpdateKind
	/// 'TimestampOnly' it timestamps a signature that has no timestamp yet. Any other value updates
	/// the signature, with a validation moment bounded by later valid signatures, and then adds a
	/// document timestamp when a server is set.
	/// </summary>
	[MethodInfoAttribute("Update")]
	 public void Update(string signatureName) {
	PdfSigner self = this;
	SigningData = ValueUtilities.EmptyBytes();
	SBPDF.TElPDFSignature signature;
	PdfSignatureSettings sig = (PdfSignatureSettings)(object)NewSignature;
	NewSignature.ResetChainState();
	PdfSignatureSettings laterSig;
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler tsHandler = null;
	try {System.DateTime validationMoment;
	string tspUrl;
	int later, index;
	bool save = false;
	self.BeginEdit(true);
	try {
	if (ValueUtilities.IsNullOrEmptyString(signatureName))
	{index = FPDFDocument.SignatureCount - 1;
	} 
	else
	{index = NewSignatures.IndexOfName(TspHelpers.ToSequenceName(signatureName));
	if (index < 0)
	{TspHelpers.RaiseInvalidEntityLabel();
	} 
	
	} 
	
	// Both bounds are checked; with an empty name on a document that has no signatures, the index
	// is -1.
	if (FPDFDocument.SignatureCount > index ? index < 0 : true)
	{ValueUtilities.ThrowWithCode(1048577, "Index out of bounds");
	} 
	
	signature = FPDFDocument.get_Signatures(index);
	// Marks the document as changed, which makes the nested ClosePDFDocumentIfRequired close it
	// with the save flag this method passes.
	validateOnLoad = true;
	if (!((object)signature.Handler is SBPAdES.TElPDFAdvancedPublicKeySecurityHandler))
	{ValueUtilities.ThrowWithCode(26214409, "Cannot update this type of signature");
	} 
	
	handler = (object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler;
	self.PrepareHandler(handler, false);
	FPDFDocument.AssemblyOptions = AssemblyOptions;
	handler.PAdESOptions = PAdESOptions;
	handler.ExtensionIdentifierMode = FExtensionIdentifierMode;
	handler.OfflineMode = AllowIncompleteChainFlag;
	handler.AutoCollectRevocationInfo = AutoCollectRevocationInfo;
	handler.IgnoreChainValidationErrors = IgnoreChainValidationErrors;
	handler.CollectRevInfoForTimestamps = CollectRevInfoForTimestamps;
	handler.IncludeRevocationInfoToAdbeAttribute = IncludeRevocationInfoToAdbeAttribute;
	handler.DeepValidation = DeepValidation;
	handler.ForceCompleteChainValidation = ForceCompleteChainValidation;
	if (IncludeRevocationInfo)
	{self.CopyToLocalRevInfo(handler.CustomRevocationInfo);
	} 
	
	if (SBStrUtils.__Global.StringEquals(UpdateKind, "TimestampOnly", true))
	{tspUrl = TimestampHashOid;
	if (ValueUtilities.IsNullOrEmptyString(tspUrl))
	{ValueUtilities.ThrowWithCode(26214411, "No timestamp server specified");
	} 
	
	// A signature that already carries a timestamp is refused in this mode.
	if (((object)signature.Handler as SBPAdES.TElPDFAdvancedPublicKeySecurityHandler).TimestampCount > 0)
	{ValueUtilities.ThrowWithCode(26214409, "Cannot update this type of signature");
	} 
	
	if (!(!SBStrUtils.__Global.StringStartsWith(tspUrl, "http://", true) ? SBStrUtils.__Global.StringStartsWith(tspUrl, "https://", true) : true) ? SBStrUtils.__Global.StringStartsWith(tspUrl, "virtual://", true) : true)
	{FTspClient.Configure(tspUrl, TspHashAlgorithmName, "", 28932);
	handler.TSPClient = FTspClient;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type");
	} 
	
	signature.Options = SignatureOptions;
	signature.UseHexEncoding = TextObjEncoding == 2;
	string title = sig.TitleText;
	int titleLength;
	if (title != null)
	{titleLength = title.Length;
	} 
	else
	{titleLength = 0;
	} 
	
	if (titleLength > 0)
	{handler.CustomName = sig.TitleText;
	} 
	else
	{handler.CustomName = "Adobe.PPKLite";
	} 
	
	handler.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId(NewSignature.DigestAlgorithm);
	handler.SignatureSizeEstimationStrategy = FSignatureSizeEstimationStrategy;
	handler.PredefinedSignatureSize = PredefinedSignatureSize;
	handler.IgnoreTimestampFailure = IgnoreTimestampFailure;
	try {self.RaiseIntercept(0, string.Concat(Label, ".BeforeUpdate.PdfSignature"), signature);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeUpdate.SecurityHandler"), handler);
	signature.Timestamp();}
	catch(System.Exception timestampError)
	{StreamUtils.RethrowIfError(timestampError);} 
	} 
	else
	{if (SBCertValidator.__Global.G_UseLegacyAdESValidation)
	{
	} 
	else
	{validationMoment = ValidationTimeValue;
	// The validation moment is moved back to the ValidFrom time of the first later signature whose
	// two result codes are both 0 and whose ValidFrom is set, unless the preset moment is already
	// earlier; only that first qualifying signature is examined. With no preset moment, that
	// signature's ValidFrom becomes the moment. Legacy validation leaves the handler's moment
	// unset.
	for (later = index + 1; later < FPDFDocument.SignatureCount; later++)
	{laterSig = ((SignatureCollection2)(object)NewSignatures).GetSignature(later);
	if (!(laterSig.SignatureValidity == 0 && laterSig.ChainValidityResult == 0) ? false : !SBDateUtils.__Global.IsEmptyDateTime(laterSig.ValidFrom))
	{if (!SBDateUtils.__Global.IsEmptyDateTime(validationMoment) ? SBDateUtils.__Global.DateTimeAfter(validationMoment, laterSig.ValidFrom) : true)
	{validationMoment = laterSig.ValidFrom;
	} 
	
	break;
	} 
	
	} 
	
	handler.ValidationMoment = validationMoment;
	} 
	
	try {self.RaiseIntercept(0, string.Concat(Label, ".BeforeUpdate.PdfSignature"), signature);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeUpdate.SecurityHandler"), handler);
	signature.Update();}
	catch(System.Exception updateError)
	{StreamUtils.RethrowIfError(updateError);} 
	tspUrl = TimestampHashOid;
	if (!ValueUtilities.IsNullOrEmptyString(tspUrl))
	{tsHandler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
	// This document timestamp is added with the signature settings applied
	// (IgnoreSignatureSettings false), so it follows the widget settings and the digest fallback.
	self.AddDocumentTimestamp(tspUrl, tsHandler, false);
	} 
	
	} 
	
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSaveDocument.PdfSignature"), signature);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSaveDocument.SecurityHandler"), handler);
	self.RaiseIntercept(0, string.Concat(Label, ".BeforeSaveDocument.PDFDocument"), FPDFDocument);
	save = true;} 
	finally{self.ClosePDFDocumentIfRequired(save, false);} 
	}
	finally{object item = tsHandler;
	// The timestamp handler is disposed only after the document has been closed, because closing
	// saves the signature that uses it.
	ValueUtilities.DisposeAndNull(ref item);
	tsHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;} 
	} 
	/// <summary>
	/// Returns, as UTF-8 text, the additional data stored in an async state found in the reply by
	/// document ID. No document is opened, and the temporary handler and the state are disposed
	/// afterwards.
	/// </summary>
	[MethodInfoAttribute("ExtractAsyncData")]
	 public string ExtractAsyncData(string asyncReply) {
	PdfSigner self = this;
	SBDC.TElDCAsyncState state = AsyncStateReplyHelper.FindStateByDocumentID(asyncReply, AsyncDocumentState.Notes, AsyncDocumentState.Version == 4);
	byte[] data;
	SBPAdES.TElPDFAdvancedPublicKeySecurityHandler handler;
	object item;
	try {self.RaiseIntercept(0, Label + ".BeforeExtractAsyncData.AsyncState", state);
	handler = new SBPAdES.TElPDFAdvancedPublicKeySecurityHandler();
	try {self.RaiseIntercept(0, Label + ".BeforeExtractAsyncData.Handler", handler);
	data = SBPDF.TElPDFDocument.ExtractAdditionalDataFromAsyncState(handler, state);}
	finally{item = handler;
	ValueUtilities.DisposeAndNull(ref item);
	handler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;} 
	return SBStrUtils.__Global.UTF8ToStr(data);}
	finally{item = state;
	ValueUtilities.DisposeAndNull(ref item);
	state = (SBDC.TElDCAsyncState)item;} 
	} 
	
	/// <summary>
	/// Adds a custom text entry that carries only custom data, with CRLF appended, and returns its
	/// index.
	/// </summary>
	[MethodInfoAttribute("AddWidgetCustomData")]
	 public int AddWidgetCustomData(string data) {
	int index = WidgetProperties.FSignature.WidgetProps.CustomText.Add();
	WidgetProperties.FSignature.WidgetProps.CustomText[index].CustomData = data + "\r\n";
	return index;
	} 
	/// <summary>
	/// Adds widget text at integer coordinates. fontSize holds one size or two separated by a
	/// space: '10 12' gives an X size of 10 and a Y size of 12, while '10' uses the single-size
	/// overload.
	/// </summary>
	[MethodInfoAttribute("AddWidgetText")]
	 public int AddWidgetText(string text, int x, int y, string fontSize) {
	int spacePos = ValueUtilities.IndexOfOrdinal(fontSize, new string(' ', 1));
	double sizeX, sizeY;
	int index;
	if (spacePos >= ValueUtilities.Zero())
	{sizeX = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(fontSize, ValueUtilities.Zero(), spacePos - ValueUtilities.Zero())));
	sizeY = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(fontSize, spacePos + 1)));
	index = WidgetProperties.FSignature.WidgetProps.CustomText.Add(text, x, y, sizeX, sizeY);
	} 
	else
	{index = WidgetProperties.FSignature.WidgetProps.CustomText.Add(text, x, y, ValueUtilities.ParseDouble(fontSize));
	} 
	
	return index;
	} 
	/// <summary>
	/// Adds widget text described by a parameter string: a JSON object when it starts with '{',
	/// otherwise key=value pairs separated by ';'. The keys are fontsize (one or two sizes),
	/// fontsizex, fontsizey, x, y, and fontname or font, matched case-insensitively; the defaults
	/// are position 0,0 and size 10,10. For 'x=5;y=7;fontsize=8' the text goes at 5,7 with both
	/// sizes 8. Unknown keys, non-scalar JSON values and parse errors all raise an invalid value
	/// error.
	/// </summary>
	[MethodInfoAttribute("AddWidgetTextEx")]
	 public int AddWidgetTextEx(string text, string parameters) {
	PdfSigner self = this;
	SBJSON.TElJsonObject json;
	SBPDF.TElPDFSignatureWidgetText widgetText;
	string[] pairs;
	double sizeX, sizeY, posX, posY;
	string fontName, key;
	string value = ValueUtilities.TrimOrEmpty(parameters);
	if (ValueUtilities.IsNullOrEmptyString(value))
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	SBJSON.TElJsonEntity entry;
	int index, pos;
	object item;
	int result = default;
	try {posX = 0;
	posY = 0;
	sizeX = 10;
	sizeY = 10;
	fontName = "";
	if (value[ValueUtilities.Zero()] == '{')
	{json = SBJWCrypto.__Global.GetJSONObject(SBJSON.TElJsonEntity.Read(value), true);
	try {int last = json.Count - 1;
	index = 0;
	if (index <= last)
	{last++;
	do {key = json.NameAtIndex(index);
	entry = json.ValueAtIndex(index);
	// Only scalar JSON values are accepted, and each one is read as a trimmed string.
	if (!((object)entry is SBJSON.TElJsonValue))
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	value = ValueUtilities.TrimOrEmpty(((object)entry as SBJSON.TElJsonValue).AsString);
	if (ValueUtilities.EqualsIgnoreCase(key, "fontsize"))
	{pos = ValueUtilities.IndexOfOrdinal(value, new string(' ', 1));
	if (pos >= ValueUtilities.Zero())
	{sizeX = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(value, ValueUtilities.Zero(), pos - ValueUtilities.Zero())));
	sizeY = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(value, pos + 1)));
	} 
	else
	{sizeX = ValueUtilities.ParseDouble(value);
	sizeY = sizeX;
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, "fontsizex"))
	{sizeX = ValueUtilities.ParseDouble(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, "fontsizey"))
	{sizeY = ValueUtilities.ParseDouble(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, new string('x', 1)))
	{posX = ValueUtilities.ParseDouble(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, new string('y', 1)))
	{posY = ValueUtilities.ParseDouble(value);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(key, "fontname") ? ValueUtilities.EqualsIgnoreCase(key, "font") : true)
	{fontName = value;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	index++;} while (index != last);
	} 
	}
	finally{item = json;
	ValueUtilities.DisposeAndNull(ref item);
	json = (SBJSON.TElJsonObject)item;} 
	} 
	else
	{pairs = ValueUtilities.SplitByChar(value, ';', true);
	if (pairs != null)
	{for (index = 0; index < pairs.Length; index++)
	{pos = ValueUtilities.IndexOfOrdinal(pairs[index], new string('=', 1));
	// A pair without '=' is rejected; the key and the value are trimmed on either side of the
	// first '='.
	if (pos < ValueUtilities.Zero())
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	key = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(pairs[index], ValueUtilities.Zero(), pos - ValueUtilities.Zero()));
	value = ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(pairs[index], pos + 1));
	if (ValueUtilities.EqualsIgnoreCase(key, "fontsize"))
	{pos = ValueUtilities.IndexOfOrdinal(value, new string(' ', 1));
	if (pos >= ValueUtilities.Zero())
	{sizeX = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringSafe(value, ValueUtilities.Zero(), pos - ValueUtilities.Zero())));
	sizeY = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(ValueUtilities.SubstringFrom(value, pos + 1)));
	} 
	else
	{sizeX = ValueUtilities.ParseDouble(value);
	sizeY = sizeX;
	} 
	
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, "fontsizex"))
	{sizeX = ValueUtilities.ParseDouble(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, "fontsizey"))
	{sizeY = ValueUtilities.ParseDouble(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, new string('x', 1)))
	{posX = ValueUtilities.ParseDouble(value);
	} 
	else if (ValueUtilities.EqualsIgnoreCase(key, new string('y', 1)))
	{posY = ValueUtilities.ParseDouble(value);
	} 
	else if (!ValueUtilities.EqualsIgnoreCase(key, "fontname") ? ValueUtilities.EqualsIgnoreCase(key, "font") : true)
	{fontName = value;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	}} 
	} 
	
	result = WidgetProperties.FSignature.WidgetProps.CustomText.Add(text, posX, posY, sizeX, sizeY);
	// A named font is applied to the new entry as a standard Type 1 font when
	// GetPDFStandardType1Font recognises it; otherwise it is loaded as TrueType through the shared
	// font cache.
	if (!ValueUtilities.IsNullOrEmptyString(fontName))
	{widgetText = WidgetProperties.FSignature.WidgetProps.CustomText[result];
	widgetText.StandardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
	if (widgetText.StandardFont == SBPDFCore.TSBPDFStandardType1Font.psfUnknown)
	{widgetText.TrueTypeFont = self.GetTrueTypeFont(fontName);
	} 
	
	} 
	
	}
	catch(SecureBlackboxErrorBase)
	{throw;}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithCode(ex, 1048577, "Invalid value");} 
	return result;
	} 
	/// <summary>
	/// Attaches a byte array to the document opened by Open; a null array attaches zero bytes.
	/// validateOnLoad is set so that the attachment is saved even if no signature follows.
	/// </summary>
	[MethodInfoAttribute("AttachBytes")]
	 public void AttachBytes(byte[] data, string objName, string fileName, string description, string subType, string creationDate, string modificationDate) {
	PdfSigner self = this;
	if (!StreamUtils.IsNotNull(FPDFDocument))
	{ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
	} 
	
	int index = FPDFDocument.AddAttachedFile();
	SBPDF.TElPDFFileAttachment attachment = FPDFDocument.get_AttachedFiles(index);
	byte[] bytes = data;
	int offset = 0;
	byte[] source = data;
	int length;
	if (data != null)
	{length = ((System.Array)source).Length;
	} 
	else
	{length = 0;
	} 
	
	attachment.InitBytes(bytes, offset, length);
	self.SetupAttachmentProps(FPDFDocument.get_AttachedFiles(index), objName, fileName, description, subType, creationDate, modificationDate);
	self.RegisterAttachment(FPDFDocument.get_AttachedFiles(index));
	validateOnLoad = true;
	} 
	/// <summary>
	/// Same as AttachBytes, but reads the file at path; the file stream is disposed once the
	/// attachment is set up.
	/// </summary>
	[MethodInfoAttribute("AttachFile")]
	 public void AttachFile(string path, string objName, string fileName, string description, string subType, string creationDate, string modificationDate) {
	PdfSigner self = this;
	if (!StreamUtils.IsNotNull(FPDFDocument))
	{ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
	} 
	
	System.IO.Stream stream = StreamUtils.OpenReadStream(path);
	try {int index = FPDFDocument.AddAttachedFile();
	FPDFDocument.get_AttachedFiles(index).Init(stream);
	self.SetupAttachmentProps(FPDFDocument.get_AttachedFiles(index), objName, fileName, description, subType, creationDate, modificationDate);
	self.RegisterAttachment(FPDFDocument.get_AttachedFiles(index));}
	finally{object item = stream;
	ValueUtilities.DisposeAndNull(ref item);
	stream = (System.IO.Stream)item;} 
	validateOnLoad = true;
	} 
	/// <summary>
	/// The caller's stream is used as given and is not disposed here.
	/// </summary>
	[MethodInfoAttribute("AttachStream")]
	 public void AttachStream(System.IO.Stream stream, string objName, string fileName, string description, string subType, string creationDate, string modificationDate) {
	PdfSigner self = this;
	if (!StreamUtils.IsNotNull(FPDFDocument))
	{ValueUtilities.ThrowWithCode(1048579, "The document is not opened");
	} 
	
	int index = FPDFDocument.AddAttachedFile();
	FPDFDocument.get_AttachedFiles(index).Init(stream);
	self.SetupAttachmentProps(FPDFDocument.get_AttachedFiles(index), objName, fileName, description, subType, creationDate, modificationDate);
	self.RegisterAttachment(FPDFDocument.get_AttachedFiles(index));
	validateOnLoad = true;
	} 
	/// <summary>
	/// Enters edit mode; a second Open before Close is refused. The document stays loaded for Sign,
	/// Update and the Attach methods until Close.
	/// </summary>
	[MethodInfoAttribute("Open")]
	 public void Open() {
	PdfSigner self = this;
	if (autoDecrypt)
	{ValueUtilities.ThrowWithCode(1048579, "The component is already in edit mode");
	} 
	
	try {SigningData = ValueUtilities.EmptyBytes();
	self.BeginEdit(true);}
	catch(SecureBlackboxErrorBase)
	{throw;}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithMessage(ex, "Operation failed");} 
	} 
	/// <summary>
	/// Ends edit mode through ClosePDFDocumentIfRequired, saving when asked. FHandler and the
	/// native storages are released even if closing fails.
	/// </summary>
	[MethodInfoAttribute("Close")]
	 public void Close(bool saveChanges) {
	PdfSigner self = this;
	try {SigningData = ValueUtilities.EmptyBytes();
	try {try {self.ClosePDFDocumentIfRequired(saveChanges, false);}
	finally{object item = FHandler;
	ValueUtilities.DisposeAndNull(ref item);
	FHandler = (SBPAdES.TElPDFAdvancedPublicKeySecurityHandler)item;} 
	}
	finally{self.ClearNativeStorages();} 
	}
	catch(SecureBlackboxErrorBase)
	{throw;}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithMessage(ex, "Operation failed");} 
	} 
	 /// <summary>
	 /// Gets the live NewSignature settings; assigning copies the given settings into them.
	 /// </summary>
	 public PdfSignatureSettings SignatureObject
	{get
	{PdfSigner self = this;
	return self.GetSignature();
	}
	set
	{PdfSigner self = this;
	self.SetSignature(value);
	}
}
	 public int EmptySignatureFieldIndex
	{get
	{PdfSigner self = this;
	return self.GetSignatureFieldIndex();
	}
	set
	{PdfSigner self = this;
	self.SetSignatureFieldIndex(value);
	}
}
	 /// <summary>
	 /// All value formatting and parsing in this class goes through the factory singleton returned
	 /// here.
	 /// </summary>
	 public override ComponentBase.ValueConverter GetConverter() {return PdfSigner.PdfSignerFactory.Instance;} 
		/// <summary>
		/// Creates the document and opens it on inputStream from position 0, with the same settings
		/// and events as OpenDocument. On failure it disposes the document and the decryption
		/// storage, but leaves the output and temporary files to the caller.
		/// </summary>
		internal void LoadDocument() {
	PdfSigner self = this;
	FPDFDocument = new SBPDF.TElPDFDocument();
	try {FPDFDocument.DecryptionMode = 2;
	FPDFDocument.OwnActivatedSecurityHandlers = true;
	FPDFDocument.Adobe8Compatibility = false;
	FPDFDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(ReloadEncryption);
	FPDFDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
	FPDFDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateOutputStream);
	FPDFDocument.OnPrepareSignatureWidget += new SBPDF.TSBPDFPrepareSignatureWidgetEvent(tsbPDFPrepareSignatureWidgetEventCallback);
	self.RaiseIntercept(0, Label + ".BeforeOpenDocument.PDFDocument", FPDFDocument);
	SBStreams.__Global.SetStreamPosition(inputStream, 0);
	FPDFDocument.Open(inputStream);
	self.RaiseIntercept(0, Label + ".AfterOpenDocument.PDFDocument", FPDFDocument);}
	catch(System.Exception ex)
	{object item = FPDFDocument;
	ValueUtilities.DisposeAndNull(ref item);
	FPDFDocument = (SBPDF.TElPDFDocument)item;
	item = FDecryptionCertStorage;
	ValueUtilities.DisposeAndNull(ref item);
	FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)item;
	StreamUtils.ThrowWithMessage(ex, "Failed to load the file");} 
	} 
	/// <summary>
	/// Same close logic as ClosePDFDocument, used by the edit-mode path. It returns null at once
	/// when no document is loaded, and its finally disposes only the document and the decryption
	/// storage, leaving SaveOutput and temporary files to ClosePDFDocumentIfRequired.
	/// </summary>
	internal SBDC.TElDCAsyncState CloseDocumentCore(bool SaveChanges, bool AsyncSign) {
	PdfSigner self = this;
	SBDCSec.TElDCParameters parameters;
	SBDCSec.TElDCClientPSKRequestSignatureHandler signHandler;
	Messaging.TSBDCAsyncSignMethod method;
	SBDC.TElDCAsyncState state = null;
	if (!StreamUtils.IsNotNull(FPDFDocument))
	{return state;
	} 
	
	object item;
	try {try {if (SaveChanges)
	{self.ApplyPdfUaTagging();
	self.ApplyReassembleMode();
	} 
	if (!AsyncSign ? false : SaveChanges)
	{method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
	if (AsyncDocumentState.Priority == 1)
	{method = Messaging.TSBDCAsyncSignMethod.asmPKCS7;
	} 
	else if (AsyncDocumentState.Priority == 0)
	{method = Messaging.TSBDCAsyncSignMethod.asmPKCS1;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048578, "Unsupported async sign method");
	} 
	
	signHandler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
	parameters = new SBDCSec.TElDCParameters();
	try {signHandler.KeyID = AsyncDocumentState.Title;
	signHandler.KeySecret = AsyncDocumentState.Url;
	string tag = AsyncDocumentState.Tag;
	int tagLength;
	if (tag != null)
	{tagLength = tag.Length;
	} 
	else
	{tagLength = 0;
	} 
	
	if (tagLength > 0)
	{parameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Tag), 0);
	} 
	
	parameters.AsyncSignMethod = method;
	parameters.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoChain;
	parameters.SecurityParameters.SignatureHandler = signHandler;
	parameters.SecurityParameters.UseAuthenticatedRequests = true;
	parameters.SecurityParameters.HashAlgorithm = AsyncDocumentState.CodePage;
	parameters.PublicKeyAlgorithm = AsyncDocumentState.Code;
	parameters.DocumentID = AsyncDocumentState.Notes;
	state = FPDFDocument.InitiateAsyncOperation(parameters, SBStrUtils.__Global.StrToUTF8(AsyncDocumentState.Description));}
	finally{item = parameters;
	ValueUtilities.DisposeAndNull(ref item);
	parameters = (SBDCSec.TElDCParameters)item;
	item = signHandler;
	ValueUtilities.DisposeAndNull(ref item);
	signHandler = (SBDCSec.TElDCClientPSKRequestSignatureHandler)item;} 
	} 
	else
	{FPDFDocument.Close(SaveChanges);
	} 
	
	}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithMessage(ex, "Failed to sign the file");} 
	} 
	finally {item = FPDFDocument;
	ValueUtilities.DisposeAndNull(ref item);
	FPDFDocument = (SBPDF.TElPDFDocument)item;
	item = FDecryptionCertStorage;
	ValueUtilities.DisposeAndNull(ref item);
	FDecryptionCertStorage = (SBCustomCertStorage.TElCustomCertStorage)item;
	} 
return state;
} 

		 /// <summary>
		 /// Adds an output intent of the given subtype to the catalog's OutputIntents array,
		 /// creating the array if it is missing. Existing OutputIntent dictionaries are scanned: a
		 /// matching S subtype means nothing is added, and each scanned entry's DestOutputProfile
		 /// is remembered so that a new intent can share it. When SetupDocument adds both subtypes,
		 /// the second call finds the profile reference made by the first and reuses it.
		 /// </summary>
		 internal static void AddOutputIntent(ref PdfSigner.OutputContext context, string subtype) {
	SBPDFCore.TElPDFArray intents = SBPDFCore.__Global.GetArrayObjectFromDictionary(context.Document.DocumentCatalog, "OutputIntents", false);
	if (!StreamUtils.IsNotNull(intents))
	{intents = new SBPDFCore.TElPDFArray(context.Document.PDFFile);
	context.Document.DocumentCatalog.SetItemByName("OutputIntents", (SBPDFCore.TElPDFObject)intents);
	} 
	
	SBPDFCore.TElPDFDictionary dict;
	SBPDFCore.TElPDFStream profileStream;
	SBPDFCore.TElPDFObject profile = null;
	int index, objNumber, genNumber;
	bool exists = false;
	int last = (int)(intents.Count - 1);
	for (index = 0; index <= last; index++)
	{if ((object)intents[index] is SBPDFCore.TElPDFDictionary)
	{dict = (object)intents[index] as SBPDFCore.TElPDFDictionary;
	if (SBPDFCore.__Global.GetNameObjectFromDictionary(dict, "Type", "", false) == "OutputIntent")
	{profile = dict.GetItemByName("DestOutputProfile");
	if (SBPDFCore.__Global.GetNameObjectFromDictionary(dict, new string('S', 1), "", false) == subtype)
	{exists = true;
	break;
	} 
	
	} 
	
	} 
	
	} 
	
	// A reference to a loaded profile object is reused. Otherwise a new embedded profile stream,
	// with its N entry set to 3, is compressed and registered as a new indirect object.
	if (!exists)
	{dict = new SBPDFCore.TElPDFDictionary(context.Document.PDFFile);
	intents.Add(dict);
	if ((object)profile is SBPDFCore.TElPDFRef ? StreamUtils.IsNotNull(((object)profile as SBPDFCore.TElPDFRef).Obj) : false)
	{objNumber = ((object)profile as SBPDFCore.TElPDFRef).ObjNumber;
	genNumber = ((object)profile as SBPDFCore.TElPDFRef).GenNumber;
	} 
	else
	{profileStream = SBPDFCore.__Global.CreateStream(context.Document.PDFFile);
	SBPDFCore.__Global.AddIntObjectToDictionary(profileStream.Dict, new string('N', 1), 3
	);
	profileStream.Stream = SBEncoding.__Global.Base64DecodeArray("AAAMSExpbm8CEAAAbW50clJHQiBYWVogB84AAgAJAAYAMQAAYWNzcE1TRlQAAAAASUVDIHNSR0IAAAAAAAAAAAAAAAAAAPbWAAEAAAAA0y1IUCAgAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAARY3BydAAAAVAAAAAzZGVzYwAAAYQAAABsd3RwdAAAAfAAAAAUYmtwdAAAAgQAAAAUclhZWgAAAhgAAAAUZ1hZWgAAAiwAAAAUYlhZWgAAAkAAAAAUZG1uZAAAAlQAAABwZG1kZAAAAsQAAACIdnVlZAAAA0wAAACGdmlldwAAA9QAAAAkbHVtaQAAA/gAAAAUbWVhcwAABAwAAAAkdGVjaAAABDAAAAAMclRSQwAABDwAAAgMZ1RSQwAABDwAAAgMYlRSQwAABDwAAAgMdGV4dAAAAABDb3B5cmlnaHQgKGMpIDE5OTggSGV3bGV0dC1QYWNrYXJkIENvbXBhbnkAAGRlc2MAAAAAAAAAEnNSR0IgSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAASc1JHQiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAFhZWiAAAAAAAADzUQABAAAAARbMWFlaIAAAAAAAAAAAAAAAAAAAAABYWVogAAAAAAAAb6IAADj1AAADkFhZWiAAAAAAAABimQAAt4UAABjaWFlaIAAAAAAAACSgAAAPhAAAts9kZXNjAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAABZJRUMgaHR0cDovL3d3dy5pZWMuY2gAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAZGVzYwAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAuSUVDIDYxOTY2LTIuMSBEZWZhdWx0IFJHQiBjb2xvdXIgc3BhY2UgLSBzUkdCAAAAAAAAAAAAAAAAAAAAAAAAAAAAAGRlc2MAAAAAAAAALFJlZmVyZW5jZSBWaWV3aW5nIENvbmRpdGlvbiBpbiBJRUM2MTk2Ni0yLjEAAAAAAAAAAAAAACxSZWZlcmVuY2UgVmlld2luZyBDb25kaXRpb24gaW4gSUVDNjE5NjYtMi4xAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAB2aWV3AAAAAAATpP4AFF8uABDPFAAD7cwABBMLAANcngAAAAFYWVogAAAAAABMCVYAUAAAAFcf521lYXMAAAAAAAAAAQAAAAAAAAAAAAAAAAAAAAAAAAKPAAAAAnNpZyAAAAAAQ1JUIGN1cnYAAAAAAAAEAAAAAAUACgAPABQAGQAeACMAKAAtADIANwA7AEAARQBKAE8AVABZAF4AYwBoAG0AcgB3AHwAgQCGAIsAkACVAJoAnwCkAKkArgCyALcAvADBAMYAywDQANUA2wDgAOUA6wDwAPYA+wEBAQcBDQETARkBHwElASsBMgE4AT4BRQFMAVIBWQFgAWcBbgF1AXwBgwGLAZIBmgGhAakBsQG5AcEByQHRAdkB4QHpAfIB+gIDAgwCFAIdAiYCLwI4AkECSwJUAl0CZwJxAnoChAKOApgCogKsArYCwQLLAtUC4ALrAvUDAAMLAxYDIQMtAzgDQwNPA1oDZgNyA34DigOWA6IDrgO6A8cD0wPgA+wD+QQGBBMEIAQtBDsESARVBGMEcQR+BIwEmgSoBLYExATTBOEE8AT+BQ0FHAUrBToFSQVYBWcFdwWGBZYFpgW1BcUF1QXlBfYGBgYWBicGNwZIBlkGagZ7BowGnQavBsAG0QbjBvUHBwcZBysHPQdPB2EHdAeGB5kHrAe/B9IH5Qf4CAsIHwgyCEYIWghuCIIIlgiqCL4I0gjnCPsJEAklCToJTwlkCXkJjwmkCboJzwnlCfsKEQonCj0KVApqCoEKmAquCsUK3ArzCwsLIgs5C1ELaQuAC5gLsAvIC+EL+QwSDCoMQwxcDHUMjgynDMAM2QzzDQ0NJg1ADVoNdA2ODakNww3eDfgOEw4uDkkOZA5/DpsOtg7SDu4PCQ8lD0EPXg96D5YPsw/PD+wQCRAmEEMQYRB+EJsQuRDXEPURExExEU8RbRGMEaoRyRHoEgcSJhJFEmQShBKjEsMS4xMDEyMTQxNjE4MTpBPFE+UUBhQnFEkUahSLFK0UzhTwFRIVNBVWFXgVmxW9FeAWAxYmFkkWbBaPFrIW1hb6Fx0XQRdlF4kXrhfSF/cYGxhAGGUYihivGNUY+hkgGUUZaxmRGbcZ3RoEGioaURp3Gp4axRrsGxQbOxtjG4obshvaHAIcKhxSHHscoxzMHPUdHh1HHXAdmR3DHeweFh5AHmoelB6+HukfEx8+H2kflB+/H+ogFSBBIGwgmCDEIPAhHCFIIXUhoSHOIfsiJyJVIoIiryLdIwojOCNmI5QjwiPwJB8kTSR8JKsk2iUJJTglaCWXJccl9yYnJlcmhya3JugnGCdJJ3onqyfcKA0oPyhxKKIo1CkGKTgpaymdKdAqAio1KmgqmyrPKwIrNitpK50r0SwFLDksbiyiLNctDC1BLXYtqy3hLhYuTC6CLrcu7i8kL1ovkS/HL/4wNTBsMKQw2zESMUoxgjG6MfIyKjJjMpsy1DMNM0YzfzO4M/E0KzRlNJ402DUTNU01hzXCNf02NzZyNq426TckN2A3nDfXOBQ4UDiMOMg5BTlCOX85vDn5OjY6dDqyOu87LTtrO6o76DwnPGU8pDzjPSI9YT2hPeA+ID5gPqA+4D8hP2E/oj/iQCNAZECmQOdBKUFqQaxB7kIwQnJCtUL3QzpDfUPARANER0SKRM5FEkVVRZpF3kYiRmdGq0bwRzVHe0fASAVIS0iRSNdJHUljSalJ8Eo3Sn1KxEsMS1NLmkviTCpMcky6TQJNSk2TTdxOJU5uTrdPAE9JT5NP3VAnUHFQu1EGUVBRm1HmUjFSfFLHUxNTX1OqU/ZUQlSPVNtVKFV1VcJWD1ZcVqlW91dEV5JX4FgvWH1Yy1kaWWlZuFoHWlZaplr1W0VblVvlXDVchlzWXSddeF3JXhpebF69Xw9fYV+zYAVgV2CqYPxhT2GiYfViSWKcYvBjQ2OXY+tkQGSUZOllPWWSZedmPWaSZuhnPWeTZ+loP2iWaOxpQ2maafFqSGqfavdrT2una/9sV2yvbQhtYG25bhJua27Ebx5veG/RcCtwhnDgcTpxlXHwcktypnMBc11zuHQUdHB0zHUodYV14XY+dpt2+HdWd7N4EXhueMx5KnmJeed6RnqlewR7Y3vCfCF8gXzhfUF9oX4BfmJ+wn8jf4R/5YBHgKiBCoFrgc2CMIKSgvSDV4O6hB2EgITjhUeFq4YOhnKG14c7h5+IBIhpiM6JM4mZif6KZIrKizCLlov8jGOMyo0xjZiN/45mjs6PNo+ekAaQbpDWkT+RqJIRknqS45NNk7aUIJSKlPSVX5XJljSWn5cKl3WX4JhMmLiZJJmQmfyaaJrVm0Kbr5wcnImc951kndKeQJ6unx2fi5/6oGmg2KFHobaiJqKWowajdqPmpFakx6U4pammGqaLpv2nbqfgqFKoxKk3qamqHKqPqwKrdavprFys0K1ErbiuLa6hrxavi7AAsHWw6rFgsdayS7LCszizrrQltJy1E7WKtgG2ebbwt2i34LhZuNG5SrnCuju6tbsuu6e8IbybvRW9j74KvoS+/796v/XAcMDswWfB48JfwtvDWMPUxFHEzsVLxcjGRsbDx0HHv8g9yLzJOsm5yjjKt8s2y7bMNcy1zTXNtc42zrbPN8+40DnQutE80b7SP9LB00TTxtRJ1MvVTtXR1lXW2Ndc1+DYZNjo2WzZ8dp22vvbgNwF3IrdEN2W3hzeot8p36/gNuC94UThzOJT4tvjY+Pr5HPk/OWE5g3mlucf56noMui86Ubp0Opb6uXrcOv77IbtEe2c7ijutO9A78zwWPDl8XLx//KM8xnzp/Q09ML1UPXe9m32+/eK+Bn4qPk4+cf6V/rn+3f8B/yY/Sn9uv5L/tz/bf//");
	SBPDFCore.__Global.CompressStream(profileStream, false);
	objNumber = 0;
	genNumber = 0;
	context.Document.CreateIndirectObject(profileStream, ref objNumber, ref genNumber);
	} 
	
	// The new dictionary gets the profile reference, its type and subtype, and fixed condition
	// strings naming sRGB.
	SBPDFCore.__Global.AddReferenceToDictionary(dict, "DestOutputProfile", context.Document.CreateReference(objNumber, genNumber));
	SBPDFCore.__Global.AddNameObjectToDictionary(dict, "Type", "OutputIntent");
	SBPDFCore.__Global.AddNameObjectToDictionary(dict, new string('S', 1), subtype);
	SBPDFCore.__Global.AddStringObjectToDictionary(dict, "OutputCondition", SBPDFCore.__Global.EncodeTextString("sRGB"), SBPDFCore.TPDFStringEncoding.seBinary);
	SBPDFCore.__Global.AddStringObjectToDictionary(dict, "RegistryName", SBPDFCore.__Global.EncodeTextString("http://www.color.org"), SBPDFCore.TPDFStringEncoding.seBinary);
	SBPDFCore.__Global.AddStringObjectToDictionary(dict, "Info", SBPDFCore.__Global.EncodeTextString("sRGB IEC61966-2.1"), SBPDFCore.TPDFStringEncoding.seBinary);
	SBPDFCore.__Global.AddStringObjectToDictionary(dict, "OutputConditionIdentifier", SBPDFCore.__Global.EncodeTextString("Custom"), SBPDFCore.TPDFStringEncoding.seBinary);
	} 
	
	} 
	
	 /// <summary>
	 /// Writes a signed policy attribute into the first CMS signer: the given OID, a SHA-256 policy
	 /// hash decoded from hex, and a URI qualifier. A user notice qualifier is added as well when
	 /// the signature settings give an organization or explicit text. This mirrors the
	 /// explicit-policy branch of tsbPDFBeforeSignEventCallback, but with a fixed hash algorithm.
	 /// </summary>
	 internal static void ApplySignaturePolicy(ref PdfSigner.PolicyContext context, string policyId, string policyUri, string policyHash) {
	int index;
	context.CMS[0].SignaturePolicy.Included = true;
	context.CMS[0].SignaturePolicy.Signed = true;
	context.CMS[0].SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(policyId);
	context.CMS[0].SignaturePolicy.PolicyHash.HashAlgorithm = CryptoHelpers.GetHashAlgorithmId("SHA256");
	context.CMS[0].SignaturePolicy.PolicyHash.HashValue = ValueUtilities.HexToBytes(policyHash);
	int qualifier = context.CMS[0].SignaturePolicy.AddQualifier();
	context.CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
	context.CMS[0].SignaturePolicy[qualifier].URI = policyUri;
	string organization = context.Signature.PolicyUnOrganization;
	int organizationLength;
	if (organization != null)
	{organizationLength = organization.Length;
	} 
	else
	{organizationLength = 0;
	} 
	
	bool hasNotice;
	if (organizationLength > 0)
	{hasNotice = true;
	} 
	else
	{string explicitText = context.Signature.PolicyExplicitText;
	int explicitTextLength;
	if (explicitText != null)
	{explicitTextLength = explicitText.Length;
	} 
	else
	{explicitTextLength = 0;
	} 
	
	hasNotice = explicitTextLength > 0;
	} 
	
	if (hasNotice)
	{qualifier = context.CMS[0].SignaturePolicy.AddQualifier();
	context.CMS[0].SignaturePolicy[qualifier].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtUserNotice;
	context.CMS[0].SignaturePolicy[qualifier].ExplicitText = context.Signature.PolicyExplicitText;
	context.CMS[0].SignaturePolicy[qualifier].Organization = context.Signature.PolicyUnOrganization;
	int[] numbers = context.Signature.PolicyNoticeNumbers;
	int numberCount;
	if (numbers != null)
	{numberCount = ((System.Array)numbers).Length;
	} 
	else
	{numberCount = 0;
	} 
	
	{int notice;
	int last = numberCount - 1;
	index = 0;
	if (index <= last)
	{last++;
	do {notice = context.CMS[0].SignaturePolicy[qualifier].AddNoticeNumber();
	context.CMS[0].SignaturePolicy[qualifier][notice] = context.Signature.PolicyNoticeNumbers[index];
	
	index++;} while (index != last);
	} 
	}
	} 
	
	} 
	
	 /// <summary>
	 /// Parses ASrc as CRLF-separated name=value lines into the shared message, clearing earlier
	 /// pairs first, and appends one attribute per pair, with the name as an OID and the value as
	 /// hex bytes. For '1.2.3=0A0B', one attribute with OID 1.2.3 and the two bytes 0A 0B is added.
	 /// When a pair throws during conversion or adding, the loop moves on to the next pair.
	 /// </summary>
	 internal static void AddCustomAttributes(MultipartMessage AUtils, string ASrc, SBPKCS7Utils.TElPKCS7Attributes ADest) {
	AUtils.NameValuePairs.Clear();
	AUtils.LoadNameValuePairs(ASrc, "", new string('=', 1), "\r\n", true);
	int index, attrIndex;
	byte[] oid, value;
	{int last = AUtils.NameValuePairs.Count - 1;
	index = 0;
	if (index <= last)
	{last++;
	do {try {oid = SBStrUtils.__Global.StrToOID(AUtils.NameValuePairs.ItemAt(index).Name);
	value = ValueUtilities.HexToBytes(AUtils.NameValuePairs.ItemAt(index).Value);
	attrIndex = ADest.Count;
	ADest.Count = attrIndex + 1;
	ADest.SetAttribute(attrIndex, oid);
	ADest.get_Values(attrIndex).Add(value);}
	catch(System.Exception)
	{} 
	
	index++;} while (index != last);
	} 
	}
	} 
	
	 /// <summary>
	 /// Measures text for widget layout from the FontName (required), Text and optional FontSize
	 /// parameters. An invalid size fails before the font name is checked, and empty text returns
	 /// '0'. The text is reversed or reshaped according to the NewSignature widget's RTL and Arabic
	 /// options, then measured with standard Type 1 metrics or a TrueType subset. With a size the
	 /// width is returned as a double; without one it is returned as an integer.
	 /// </summary>
	 internal static string GetTextWidth(ref PdfSigner.WidgetScriptContext context) {
	string fontName = ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("FontName"));
	string text = context.Parameters.FindValue("Text");
	string fontSize;
	double size = 0;
	fontSize = ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("FontSize"));
	SBPDFCore.TSBPDFStandardType1Font standardFont;
	SBOpenTypeFont.TElOTFFileInfo fontInfo;
	SBOpenTypeFont.TElOTFSubset subset;
	if (!ValueUtilities.IsNullOrEmptyString(fontSize))
	{try {size = ValueUtilities.ParseDouble(fontSize);}
	catch(System.Exception ex)
	{StreamUtils.ThrowWithCode(ex, 1048577, "Invalid value");} 
	} 
	
	if (ValueUtilities.IsNullOrEmptyString(fontName))
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	string result;
	if (ValueUtilities.IsNullOrEmptyString(text))
	{result = new string('0', 1);return result;
	} 
	
	if (!((PdfSignatureSettings)(object)context.Owner.NewSignature).NativeSignature.WidgetProps.AutoReverseRTLText ? false : SBStrUtils.__Global.IsRTLText(text))
	{text = SBStrUtils.__Global.ReverseRTLText(text);
	} 
	
	if (((PdfSignatureSettings)(object)context.Owner.NewSignature).NativeSignature.WidgetProps.AutoReshapeArabicSymbols)
	{text = SBStrUtils.__Global.ReshapeArabicSymbols(text, ((PdfSignatureSettings)(object)context.Owner.NewSignature).NativeSignature.WidgetProps.UseArabicLigature);
	} 
	
	standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
	if (standardFont != SBPDFCore.TSBPDFStandardType1Font.psfUnknown)
	{if (!ValueUtilities.IsNullOrEmptyString(fontSize))
	{result = context.Owner.GetConverter().FormatDouble(SBPDF.__Global.GetPDFTextWidth(text, size, standardFont));
	} 
	else
	{result = context.Owner.GetConverter().FormatLong(SBPDF.__Global.GetPDFTextWidth(text, standardFont));
	} 
	
	} 
	else
	{fontInfo = context.Owner.GetTrueTypeFont(fontName);
	// The subset is built from the text and disposed after measuring; the font file stays in the
	// component's cache.
	subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
	try {subset.AppendText(text);
	subset.PrepareGlyphs();
	if (!ValueUtilities.IsNullOrEmptyString(fontSize))
	{result = context.Owner.GetConverter().FormatDouble(subset.GetTextWidth(text, size));
	} 
	else
	{result = context.Owner.GetConverter().FormatLong(subset.GetTextWidth(text));
	} 
	}finally{object item = subset;
	ValueUtilities.DisposeAndNull(ref item);
	subset = (SBOpenTypeFont.TElOTFSubset)item;} 
	} 
	
	return result;
	} 
	 /// <summary>
	 /// Standard Type 1 fonts and empty text always report true; other fonts are checked by
	 /// preparing a TrueType subset for the text.
	 /// </summary>
	 internal static bool IsAllGlyphsAvailable(ref PdfSigner.WidgetScriptContext context) {
	string fontName = ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("FontName"));
	string text = context.Parameters.FindValue("Text");
	if (ValueUtilities.IsNullOrEmptyString(fontName))
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	SBPDFCore.TSBPDFStandardType1Font standardFont;
	SBOpenTypeFont.TElOTFFileInfo fontInfo;
	SBOpenTypeFont.TElOTFSubset subset;
	bool result;
	if (ValueUtilities.IsNullOrEmptyString(text))
	{result = true;return result;
	} 
	
	standardFont = SBPDF.__Global.GetPDFStandardType1Font(fontName);
	if (standardFont != SBPDFCore.TSBPDFStandardType1Font.psfUnknown)
	{result = true;
	} 
	else
	{fontInfo = context.Owner.GetTrueTypeFont(fontName);
	subset = new SBOpenTypeFont.TElOTFSubset(fontInfo);
	try {subset.AppendText(text);
	subset.PrepareGlyphs();
	result = subset.IsAllGlyphsAvailable();}
	finally{object item = subset;
	ValueUtilities.DisposeAndNull(ref item);
	subset = (SBOpenTypeFont.TElOTFSubset)item;} 
	} 
	
	return result;
	} 
	 /// <summary>
	 /// Lists the system font names, each followed by CRLF, so two fonts give 'A\r\nB\r\n'. The
	 /// name map is built on first use and kept on the component.
	 /// </summary>
	 internal static string GetSystemFontNamesText(ref PdfSigner.WidgetScriptContext context) {
	if (!StreamUtils.IsNotNull(context.Owner.FFontNamesWithPaths))
	{context.Owner.FFontNamesWithPaths = new SBStringList.TElStringList();
	PdfOptionHelper.GetSystemFontNames(context.Owner.FFontNamesWithPaths);
	} 
	
	int index;
	string result = "";
	{int last = context.Owner.FFontNamesWithPaths.Count - 1;
	index = 0;
	if (index <= last)
	{last++;
	do {result = string.Concat(result, context.Owner.FFontNamesWithPaths.Name(index), "\r\n");
	
	index++;} while (index != last);
	} 
	}
	return result;
	} 
	 /// <summary>
	 /// Adds an image to the widget from script parameters. ImageData, ImageWidth and ImageHeight
	 /// are parsed, and ImageType must be jpeg2000, jpeg or custom. Bits per component, colour
	 /// space and interpolation are set only when given, and interpolation is on for 'true' or '1'.
	 /// X, Y, Width and Height place the image. Any parse or add failure disposes the image and
	 /// raises an invalid value error; on success the widget keeps the image. The returned value is
	 /// the custom text count read just before adding.
	 /// </summary>
	 internal static int AddImage(ref PdfSigner.WidgetScriptContext context) {
	SBPDF.TElPDFImage image = new SBPDF.TElPDFImage();
	string value;
	double x, y, width, height;
	System.Exception error;
	int result;
	try {x = 0;
	y = 0;
	width = 0;
	height = 0;
	try {image.Data = TspHelpers.DecodeBinaryValue(context.Parameters.FindValue("ImageData"));
	image.Width = ValueUtilities.ParseInt(ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("ImageWidth")));
	image.Height = ValueUtilities.ParseInt(ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("ImageHeight")));
	value = ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("ImageType"));
	if (ValueUtilities.EqualsIgnoreCase(value, "jpeg2000"))
	{image.ImageType = SBPDF.TSBPDFImageType.pitJPEG2000;
	} 
	else if (ValueUtilities.EqualsIgnoreCase(value, "jpeg"))
	{image.ImageType = SBPDF.TSBPDFImageType.pitJPEG;
	} 
	else if (ValueUtilities.EqualsIgnoreCase(value, "custom"))
	{image.ImageType = SBPDF.TSBPDFImageType.pitCustom;
	} 
	else
	{ValueUtilities.ThrowWithCode(1048577, "Invalid value");
	} 
	
	value = ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("ImageBitsPerComponent"));
	if (!ValueUtilities.IsNullOrEmptyString(value))
	{image.BitsPerComponent = ValueUtilities.ParseInt(value);
	} 
	
	value = ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("ImageColorSpace"));
	if (!ValueUtilities.IsNullOrEmptyString(value))
	{image.ColorSpaceType = PdfOptionHelper.ImageColorSpaceTypeFromString(value);
	} 
	
	value = ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("ImageInterpolate"));
	if (!ValueUtilities.IsNullOrEmptyString(value))
	{image.Interpolate = !ValueUtilities.EqualsIgnoreCase(value, "true") ? value == "1" : true;
	} 
	
	x = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(context.Parameters.FindValue(new string('X', 1))));
	y = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(context.Parameters.FindValue(new string('Y', 1))));
	width = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("Width")));
	height = ValueUtilities.ParseDouble(ValueUtilities.TrimOrEmpty(context.Parameters.FindValue("Height")));}
	catch(System.Exception parseError)
	{error = parseError;
	StreamUtils.ThrowWithCode(error, 1048577, "Invalid value");} 
	result = context.Owner.WidgetProperties.FSignature.WidgetProps.CustomText.Count;
	context.Owner.WidgetProperties.FSignature.WidgetProps.AddImage(image, x, y, width, height);}
	catch(System.Exception addError)
	{error = addError;
	object item = image;
	ValueUtilities.DisposeAndNull(ref item);
	image = (SBPDF.TElPDFImage)item;
	StreamUtils.ThrowWithCode(error, 1048577, "Invalid value");
	result = 0;} 
	return result;
	} 
	/// <summary>
	/// Descriptor that reports the component type and creates PdfSigner instances; the static
	/// constructor makes the single Instance.
	/// </summary>
	public class PdfSignerFactory : PdfSignatureComponent.ComponentDescriptor {public override System.Type GetComponentType() {
	return typeof(PdfSigner);} 
	public override object CreateComponent(object owner, object context) {
	return new PdfSigner(owner, context);} 
	protected internal PdfSignerFactory() {
} public static readonly PdfSigner.PdfSignerFactory Instance;
static PdfSignerFactory() {
Instance = new PdfSigner.PdfSignerFactory();} 
} 

	/// <summary>
	/// Carries the CMS message and the signature settings into ApplySignaturePolicy.
	/// </summary>
	internal struct PolicyContext
	{
	public SBCMS.TElSignedCMSMessage CMS;
	public PdfSignatureSettings Signature;
	} 
	
	/// <summary>
	/// Passes the script parameters and the owning component to the static widget helpers, which
	/// reach fonts and widget settings through Owner.
	/// </summary>
	internal struct WidgetScriptContext
	{
	public StringNameValuePairCollection Parameters;
	public PdfSigner Owner;
	} 
	
	internal struct OutputContext
	{
	public SBPDF.TElPDFDocument Document;
	} 
	
}
}
