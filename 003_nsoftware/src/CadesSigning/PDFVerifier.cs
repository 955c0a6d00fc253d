/*
 * Loads a PDF, reads and validates its signatures, and can remove signatures or extract a signed
 * revision. It also forwards each notification of the base class to an optional event sink. Verify
 * runs a one-shot open, decrypt, load, validate and close sequence. OpenForView instead keeps the
 * document open until CloseView, with readCompleted marking that session, and RemoveSignature
 * picks its path from that flag. OpenDocument and CloseDocument pair up around every operation:
 * the editMode passed to OpenDocument is kept in EditMode, so CloseDocument either finishes output
 * or only releases the input. Validation settings and results live in ValidationContextStore,
 * which the getters, setters and settings-string lookups all share.
 */
using System;

namespace CadesSigning {
[ComponentAttribute("PDFVerifier", 2051, "")]public class PdfVerifier : PdfSignatureProcessorBase {
	/// <summary>
	/// EventSink is set in the constructor only when the owner implements IVerificationEvents, and
	/// every Raise override does nothing while it is null. BuildChain gates signature validation
	/// during loading. EditMode records the mode of the last OpenDocument call, and CloseDocument
	/// and RemoveSignatureInViewMode read it.
	/// </summary>
	protected internal IVerificationEvents EventSink=null;protected internal bool BuildChain;protected internal string UserData;protected internal bool EditMode;
	
	
	
	/// <summary>
	/// In edit mode the input stream is prepared for rewriting; otherwise the inputs are only
	/// validated. If anything fails while opening, the document and decryption certificate storage
	/// go through FreeAndNil and the input is released before the exception is handed to
	/// ErrorLogger.ReportException, so no half-opened document is kept.
	/// </summary>
	protected internal void OpenDocument(bool editMode) {
		PdfVerifier self=this;
		if (editMode){
			self.PrepareInputStream();
		}
		else{
			self.ValidateInputs();
		}
		EditMode=editMode;
		FPDFDocument=new SBPDF.TElPDFDocument();
		try{
			FPDFDocument.DecryptionMode=(SBPDF.TSBPDFDecryptMode)(2);
			FPDFDocument.OwnActivatedSecurityHandlers=true;
			// Routes the document's requests for decryption details and temporary streams to this
			// class's handlers; the underlying file gets the same temp-stream handler on the next
			// lines.
			FPDFDocument.OnDecryptionInfoNeeded+=new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(HandleEncryptionChanged);
			FPDFDocument.OnCreateTemporaryStream+=new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
			FPDFDocument.PDFFile.OnCreateTemporaryStream+=new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTempStream);
			// Custom hooks run just before and just after parsing and receive the document object,
			// so an extension can adjust it before Open and inspect it after.
			self.RunCustomHook(0,"PDFVerifier.BeforeOpenDocument.PDFDocument",FPDFDocument);
			FPDFDocument.Open(workingStream);
			self.RunCustomHook(0,"PDFVerifier.AfterOpenDocument.PDFDocument",FPDFDocument);
		}
		catch(Exception ex_){
			object document=FPDFDocument;ErrorUtils.FreeAndNil(ref document);FPDFDocument=(SBPDF.TElPDFDocument)(document);
			object storage=FDecryptionCertStorage;ErrorUtils.FreeAndNil(ref storage);FDecryptionCertStorage=(SBCustomCertStorage.TElCustomCertStorage)(storage);
			self.ReleaseInputStream();
			ErrorLogger.ReportException(ex_,"Failed to load the file");
		}
	}
	
	/// <summary>
	/// Cleanup in finally runs whether or not Close succeeds: the document and decryption storage
	/// are freed, then output is finished in edit mode or the input is released in view mode, and
	/// temp files are deleted last.
	/// </summary>
	protected internal void CloseDocument(bool save) {
		PdfVerifier self=this;
		try{
			FPDFDocument.Close(save);
		}
		catch(Exception ex_){
			// A failed close clears save, so FinishOutput in the finally block is told not to keep
			// the output.
			save=false;
			ErrorLogger.ReportException(ex_,"Operation failed");
		}
		finally{{
			object document=FPDFDocument;ErrorUtils.FreeAndNil(ref document);FPDFDocument=(SBPDF.TElPDFDocument)(document);
			object storage=FDecryptionCertStorage;ErrorUtils.FreeAndNil(ref storage);FDecryptionCertStorage=(SBCustomCertStorage.TElCustomCertStorage)(storage);
			if (EditMode){
				self.FinishOutput(save);
			}
			else{
				self.ReleaseInputStream();
			}
			self.DeleteTempFiles();
		}}
	}
	
	/// <summary>
	/// Resets shared validation state; every Verify and removal calls it, as do CloseView and a
	/// failed OpenForView.
	/// </summary>
	protected internal void ReleaseResources() {
		ValidationContextStore.Reset();
	}
	
	/// <summary>
	/// The revision covered by signature index is written into a memory stream when no temp path is
	/// set, or into a new temp file otherwise. CollectOutput then delivers it through
	/// outputFileName, outputStream or outputBytes. The stream is freed in finally even if
	/// extraction throws.
	/// </summary>
	protected internal void LoadSignedVersion(int index) {
		PdfVerifier self=this;
		System.IO.Stream stream=null;string tempFile=null;
		// Valid indexes run from 0 to Count-1; with three signatures, 3 or -1 raises the error.
		if (index<0||index>=SignatureList.Count){
			ErrorUtils.RaiseError(1048577,"Index out of bounds");
		}
		if (ErrorUtils.IsEmpty(tempPath)){
			stream=new System.IO.MemoryStream();
		}
		else{
			tempFile=self.GenerateTempPath();
			stream=ErrorLogger.CreateTempFileStream(tempFile);
		}
		try{
			FPDFDocument.get_Signatures(index).GetSignedVersion(stream);
			outputBytes=ErrorLogger.CollectOutput(stream,outputFileName,outputStream,tempPath);
		}
		finally{{
			object streamObj=stream;ErrorUtils.FreeAndNil(ref streamObj);stream=(System.IO.Stream)(streamObj);
			if (!ErrorUtils.IsEmpty(tempFile)){
				System.IO.File.Delete(tempFileName);
			}
		}}
	}
	
	/// <summary>
	/// Each Raise override below passes its arguments unchanged to the sink method it calls. Array
	/// parameters such as accept, action, abort, skipThis and cancel let the handler write a reply
	/// back to the caller.
	/// </summary>
	protected internal override void RaiseOwnerPasswordRequest(string serverHost, string serverIp, bool[] accept) {
		if (EventSink!=null){
			EventSink.FireTLSCertValidate(serverHost,serverIp,accept);
		}
	}
	
	protected internal override void RaiseAttributeChanged(int kind, string certRef, string caCertRef) {
		if (EventSink!=null){
			EventSink.FireChainElementNeeded(kind,certRef,caCertRef);
		}
	}
	
	protected internal override void RaiseTimestampUpdated(int kind, string certRef, string caCertRef, string location, int[] action) {
		if (EventSink!=null){
			EventSink.FireChainElementDownload(kind,certRef,caCertRef,location,action);
		}
	}
	
	protected internal override void RaiseCertificateChanged(string eventCode, string certRef, string caCertRef, int[] action) {
		if (EventSink!=null){
			EventSink.FireChainValidationProgress(eventCode,certRef,caCertRef,action);
		}
	}
	
	protected internal override void RaiseRevocationChanged(string serverHost, bool[] abort) {
		if (EventSink!=null){
			EventSink.FireTLSHandshake(serverHost,abort);
		}
	}
	
	protected internal override void RaiseSignatureValueChanged(string host, string version, string cipherSuite, byte[] connectionId, bool[] abort) {
		if (EventSink!=null){
			EventSink.FireTLSEstablished(host,version,cipherSuite,connectionId,abort);
		}
	}
	
	protected internal override void RaiseSignatureRemoved(string host) {
		if (EventSink!=null){
			EventSink.FireTLSShutdown(host);
		}
	}
	
	protected internal override void RaiseCrlChanged(string host, string caNames) {
		if (EventSink!=null){
			EventSink.FireTLSCertNeeded(host,caNames);
		}
		// After the sink is notified, every certificate in ValidationContextStore.Certificates is
		// added to the validator settings' client chain. With three certificates, last is 2 and
		// then 3 after the increment, so i runs 0, 1, 2. With none, 0<=-1 fails and the do-while
		// never runs.
		int i;int last=ValidationContextStore.Certificates.Count-1;i=0;
		if (i<=last){
			last++;
			do{
				ValidationContextStore.ValidatorSettings.ClientChain.Add((SBX509.TElX509Certificate)(ValidationContextStore.Certificates[i].NativeCertificate),true);
				i++;
			}while(i!=last);
		}
	}
	
	protected internal override void RaiseOcspChanged(int errorCode, string description) {
		if (EventSink!=null){
			EventSink.FireError(errorCode,description);
		}
	}
	
	protected internal override void RaiseSignatureValidationStarted(int index, string entityLabel, byte[] issuerRdn, byte[] serialNumber, bool certFound, bool[] validateSignature, bool[] validateChain) {
		if (EventSink!=null){
			EventSink.FireSignatureFound(index,entityLabel,issuerRdn,serialNumber,certFound,validateSignature,validateChain);
		}
	}
	
	protected internal override void RaiseSignatureValidated(int index, string entityLabel, byte[] issuerRdn, byte[] serialNumber, int validationResult) {
		if (EventSink!=null){
			EventSink.FireSignatureValidated(index,entityLabel,issuerRdn,serialNumber,validationResult);
		}
	}
	
	protected internal override void RaiseTimestampValidationStarted(int index, string entityLabel, byte[] issuerRdn, byte[] serialNumber, bool certFound, bool[] validateTimestamp, bool[] validateChain) {
		if (EventSink!=null){
			EventSink.FireTimestampFound(index,entityLabel,issuerRdn,serialNumber,certFound,validateTimestamp,validateChain);
		}
	}
	
	protected internal override void RaiseTimestampValidated(int index, string entityLabel, byte[] issuerRdn, byte[] serialNumber, string time, int validationResult, int chainValidationResult, int chainValidationDetails) {
		if (EventSink!=null){
			EventSink.FireTimestampValidated(index,entityLabel,issuerRdn,serialNumber,time,validationResult,chainValidationResult,chainValidationDetails);
		}
	}
	
	protected internal override void RaiseChainValidated(int index, string entityLabel, int validationResult, int validationDetails) {
		if (EventSink!=null){
			EventSink.FireChainValidated(index,entityLabel,validationResult,validationDetails);
		}
	}
	
	protected internal override void RaiseProgress(bool[] cancel) {
		if (EventSink!=null){
			EventSink.FireDocumentLoaded(cancel);
		}
	}
	
	protected internal override void NotifyEvent(string eventId, string eventParam) {
		if (EventSink!=null){
			EventSink.FireNotification(eventId,eventParam);
		}
	}
	
	protected internal override void RaisePasswordRequest(bool certUsed, string securityHandlerName, byte[] issuerRdn, byte[] serialNumber, bool needCredential, bool[] skipThis) {
		if (EventSink!=null){
			EventSink.FireEncrypted(certUsed,securityHandlerName,issuerRdn,serialNumber,needCredential,skipThis);
		}
	}
	
	protected internal void tsbCertificateValidateEventCallback(object Sender, SBX509.TElX509Certificate X509Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason) {
	}
	
	/// <summary>
	/// Strict and MaxDepth read and write ValidationContextStore directly. IgnoreExpired maps to
	/// IgnoreChainValidationErrors, the same value the IgnoreChainValidationErrors setting string
	/// reaches.
	/// </summary>
	public bool GetStrict() {
		bool RetVal=ValidationContextStore.StrictMode;
		return RetVal;
	}
	
	public void SetStrict(bool value) {
		ValidationContextStore.StrictMode=value;
	}
	
	public int GetMaxDepth() {
		int RetVal=ValidationContextStore.MaxDepth;
		return RetVal;
	}
	
	public void SetMaxDepth(int value) {
		ValidationContextStore.MaxDepth=value;
	}
	
	public bool GetIgnoreExpired() {
		bool RetVal=ValidationContextStore.IgnoreChainValidationErrors;
		return RetVal;
	}
	
	public void SetIgnoreExpired(bool value) {
		ValidationContextStore.IgnoreChainValidationErrors=value;
	}
	
	/// <summary>
	/// The option collections and policy are stored on and returned from ValidationContextStore, so
	/// any change is shared with everything else that reads the store.
	/// </summary>
	public CertificateCollection GetSignatureOptions() {
		CertificateCollection RetVal=ValidationContextStore.SignatureOptions;
		return RetVal;
	}
	
	public void SetSignatureOptions(CertificateCollection value) {
		ValidationContextStore.SignatureOptions=value;
	}
	
	public CertificateCollection GetTimestampOptions() {
		CertificateCollection RetVal=ValidationContextStore.TimestampOptions;
		return RetVal;
	}
	
	public void SetTimestampOptions(CertificateCollection value) {
		ValidationContextStore.TimestampOptions=value;
	}
	
	public CertificateCollection GetChainOptions() {
		CertificateCollection RetVal=ValidationContextStore.ChainOptions;
		return RetVal;
	}
	
	public void SetChainOptions(CertificateCollection value) {
		ValidationContextStore.ChainOptions=value;
	}
	
	public ChainSettings GetRevocationOptions() {
		ChainSettings RetVal=ValidationContextStore.RevocationOptions;
		return RetVal;
	}
	
	public void SetRevocationOptions(ChainSettings value) {
		ValidationContextStore.RevocationOptions=value;
	}
	
	public CipherNode GetPolicy() {
		CipherNode RetVal=ValidationContextStore.Policy;
		return RetVal;
	}
	
	public void SetPolicy(CipherNode value) {
		ValidationContextStore.Policy=value;
	}
	
	/// <summary>
	/// Reports ValidationInProgress. Verify and RemoveSignatureAndSave clear it before loading, and
	/// ValidateSignatureAt clears it when a signature's result is nonzero.
	/// </summary>
	public bool GetIsVerified() {
		bool RetVal=ValidationInProgress;
		return RetVal;
	}
	
	public ChainValidityResult GetChainValidity() {
		ChainValidityResult RetVal=ValidationContextStore.ChainValidity;
		return RetVal;
	}
	
	public LoggerInfo GetTimestamps2() {
		LoggerInfo RetVal=ValidationContextStore.Timestamps;
		return RetVal;
	}
	
	public TlsOptions GetValidationLog() {
		TlsOptions RetVal=ValidationContextStore.ValidationLog;
		return RetVal;
	}
	
	public CertificateCollection GetCertificates2() {
		CertificateCollection RetVal=ValidationContextStore.Certificates;
		return RetVal;
	}
	
	public void SetCertificates(CertificateCollection value) {
		ValidationContextStore.Certificates=value;
	}
	
	public CertificateCollection GetCertificateChain() {
		CertificateCollection RetVal=ValidationContextStore.CertificateChain;
		return RetVal;
	}
	
	public string GetUserData() {
		string RetVal=UserData;
		return RetVal;
	}
	
	public void SetUserData(string value) {
		UserData=value;
	}
	
	public bool GetBuildChain() {
		bool RetVal=BuildChain;
		return RetVal;
	}
	
	public void SetBuildChain(bool value) {
		BuildChain=value;
	}
	
	/// <summary>
	/// The lookup order is ValidationContextStore first, then IgnoreChainValidationErrors, then the
	/// indexed PSSUsed[...] and SigCMS[...] names, and any other name falls to the base class. For
	/// the indexed names, ParsePropertyIndex is given SignatureList.Count and fills index, which
	/// then selects the signature.
	/// </summary>
	protected internal override string GetSetting(string P) {
		int index=0;string rest=null;
		string result;
		if (ValidationContextStore.HandlesSetting(P)){
			result=ValidationContextStore.GetSetting(P);
		}
		else if(ErrorUtils.SameText(P,"IgnoreChainValidationErrors")){
			result=GetFactory().BoolToString(ValidationContextStore.IgnoreChainValidationErrors);
		}
		else if(SBStrUtils.__Global.StringStartsWith(P,"PSSUsed[",true)){
			SecureBlackboxConstants.ParsePropertyIndex(P,SignatureList.Count,ref index,ref rest);
			result=GetFactory().BoolToString(SignatureList.GetSignature(index).PssUsed);
		}
		else if(SBStrUtils.__Global.StringStartsWith(P,"SigCMS[",true)){
			SecureBlackboxConstants.ParsePropertyIndex(P,SignatureList.Count,ref index,ref rest);
			// The signature's CMS bytes are turned into a string and then encoded by the factory
			// before being returned.
			result=GetFactory().EncodeString(SBBufferUtils.__Global.BinaryToString(SignatureList.GetSignature(index).CmsData));
		}
		else{
			result=base.GetSetting(P);
		}
		return result;
	}
	
	/// <summary>
	/// Only the store's settings and IgnoreChainValidationErrors are writable here. The indexed
	/// PSSUsed and SigCMS names have no branch, so writes to them go to the base class.
	/// </summary>
	protected internal override void SetSetting(string P, string PV) {
		if (ValidationContextStore.HandlesSetting(P)){
			ValidationContextStore.SetSetting(P,PV);
		}
		else if(ErrorUtils.SameText(P,"IgnoreChainValidationErrors")){
			ValidationContextStore.IgnoreChainValidationErrors=GetFactory().StringToBool(PV);
		}
		else{
			base.SetSetting(P,PV);
		}
	}
	
	/// <summary>
	/// The owner also acts as the event sink when it implements the interface. Security handlers
	/// are registered before any document can be opened. ValidationMoment starts empty, and
	/// BuildChain starts true, so loading validates signatures unless it is switched off.
	/// </summary>
	public PdfVerifier(object aOwner, object AConfiguration) : base(aOwner,AConfiguration) {
		if (aOwner is IVerificationEvents){
			EventSink=(IVerificationEvents)aOwner;
		}
		SecureBlackboxConstants.EnsureSecurityHandlersRegistered();
		ValidationMoment=SBDateUtils.__Global.EmptyDateTime();
		BuildChain=true;
		UserData="";
		EditMode=false;
		ComponentRegistry.GetInstance().Initialize();
	}
	
	public override void Dispose() {
		base.Dispose();
	}
	
	/// <summary>
	/// A one-shot read: the document is opened read-only, decrypted, loaded and optionally
	/// validated, and the loaded event fires. The finally block then resets the context and closes
	/// without saving, even when a step throws, so nothing stays open afterwards.
	/// </summary>
	[ActionAttribute("Verify")]public void Verify() {
		PdfVerifier self=this;
		outputBytes=ErrorUtils.EmptyArray();
		ValidationInProgress=false;
		self.OpenDocument(false);
		try{
			self.DecryptDocumentIfNeeded();
			self.LoadDocumentInfo();
			self.LoadSignatures();
			// A document with no signatures skips validation even when BuildChain is true.
			if (BuildChain&&SignatureList.Count>0){
				self.ValidateAllSignatures();
			}
			self.FireDocumentLoaded();
		}
		finally{
			self.ReleaseResources();
			self.CloseDocument(false);
		}
	}
	
	/// <summary>
	/// Needs an open document, which exists only between OpenForView and CloseView, because Verify
	/// closes and frees it before returning.
	/// </summary>
	[ActionAttribute("GetSignedVersion")]public void GetSignedVersion2(int index) {
		PdfVerifier self=this;
		if (FPDFDocument==null){
			ErrorUtils.RaiseError(1048579,"The document is not opened");
		}
		if (index<0||index>=SignatureList.Count){
			ErrorUtils.RaiseError(1048577,"Index out of bounds");
		}
		self.LoadSignedVersion(index);
	}
	
	/// <summary>
	/// readCompleted is set only after every loading step succeeds. If any step throws, the inner
	/// finally closes without saving, so a failed call leaves no open document. A BlackboxException
	/// is rethrown as is, and any other exception goes to ReportException.
	/// </summary>
	public void OpenForView(bool editMode) {
		PdfVerifier self=this;
		// Refuses a second session while one is already open.
		if (readCompleted){
			ErrorUtils.RaiseError(1048579,"The component is already in view mode");
		}
		try{
			outputBytes=ErrorUtils.EmptyArray();
			self.OpenDocument(editMode);
			try{
				self.DecryptDocumentIfNeeded();
				self.LoadDocumentInfo();
				self.LoadSignatures();
				if (BuildChain&&SignatureList.Count>0){
					self.ValidateAllSignatures();
				}
				self.FireDocumentLoaded();
				readCompleted=true;
			}
			finally{
				if (!readCompleted&&FPDFDocument!=null){
					self.ReleaseResources();
					self.CloseDocument(false);
				}
			}
		}
		catch(BlackboxException){
			throw;
		}
		catch(Exception ex_){
			ErrorLogger.ReportException(ex_,"Operation failed");
		}
	}
	
	/// <summary>
	/// Requires an open view session, and saving is allowed only when it was opened in edit mode.
	/// readCompleted is cleared and the context is reset in finally, so the session ends even if
	/// closing fails.
	/// </summary>
	public void CloseView(bool save) {
		PdfVerifier self=this;
		if (FPDFDocument==null){
			ErrorUtils.RaiseError(1048579,"The document is not opened");
		}
		if (!readCompleted){
			ErrorUtils.RaiseError(1048579,"The component is not in view mode");
		}
		if (save&&!EditMode){
			ErrorUtils.RaiseError(1048585,"The component is not in edit mode");
		}
		try{
			outputBytes=ErrorUtils.EmptyArray();
			try{
				self.CloseDocument(save);
			}
			finally{
				readCompleted=false;
				self.ReleaseResources();
			}
		}
		catch(BlackboxException){
			throw;
		}
		catch(Exception ex_){
			ErrorLogger.ReportException(ex_,"Operation failed");
		}
	}
	
	/// <summary>
	/// A fresh validator is made for this call and attached to ValidatorSettings. In finally it is
	/// detached and freed, so no validator outlives the call.
	/// </summary>
	public void ValidateSignatureAt(int index) {
		PdfVerifier self=this;
		if (FPDFDocument==null){
			ErrorUtils.RaiseError(1048579,"The document is not opened");
		}
		if (index<0||index>=SignatureList.Count){
			ErrorUtils.RaiseError(1048577,"Index out of bounds");
		}
		FValidator=new SBCertValidator.TElX509CertificateValidator();
		try{
			ValidationContextStore.ValidatorSettings.Attach(FValidator);
			self.ValidateSignature(index,FValidator);
			// A nonzero result clears ValidationInProgress, so IsVerified turns false. A zero
			// result leaves the flag as it was.
			if (SignatureList.GetSignature(index).ValidationResult!=0){
				ValidationInProgress=false;
			}
		}
		finally{
			ValidationContextStore.ValidatorSettings.Detach(FValidator);{
				object validator=FValidator;ErrorUtils.FreeAndNil(ref validator);FValidator=(SBCertValidator.TElX509CertificateValidator)(validator);
			}
		}
	}
	
	/// <summary>
	/// During a view session, the signature is removed from the already open document. Otherwise
	/// one call opens, loads, removes and saves. A negative index removes every signature on both
	/// paths.
	/// </summary>
	public void RemoveSignature(int index, int mode) {
		if (readCompleted){
			RemoveSignatureInViewMode(index,mode);
		}
		else{
			RemoveSignatureAndSave(index,mode);
		}
	}
	
	public bool Strict { get{
		PdfVerifier self=this;
		return self.GetStrict();
	}set{
		PdfVerifier self=this;
		self.SetStrict(value);
	}}
	
	public int MaxDepth { get{
		PdfVerifier self=this;
		return self.GetMaxDepth();
	}set{
		PdfVerifier self=this;
		self.SetMaxDepth(value);
	}}
	
	public CertificateCollection SignatureOptions { get{
		PdfVerifier self=this;
		return self.GetSignatureOptions();
	}set{
		PdfVerifier self=this;
		self.SetSignatureOptions(value);
	}}
	
	public CertificateCollection TimestampOptions { get{
		PdfVerifier self=this;
		return self.GetTimestampOptions();
	}set{
		PdfVerifier self=this;
		self.SetTimestampOptions(value);
	}}
	
	public CertificateCollection ChainOptions { get{
		PdfVerifier self=this;
		return self.GetChainOptions();
	}set{
		PdfVerifier self=this;
		self.SetChainOptions(value);
	}}
	
	public ChainSettings RevocationOptions { get{
		PdfVerifier self=this;
		return self.GetRevocationOptions();
	}set{
		PdfVerifier self=this;
		self.SetRevocationOptions(value);
	}}
	
	public CipherNode Policy { get{
		PdfVerifier self=this;
		return self.GetPolicy();
	}set{
		PdfVerifier self=this;
		self.SetPolicy(value);
	}}
	
	public bool IsVerified { get{
		PdfVerifier self=this;
		return self.GetIsVerified();
	}}
	
	[ElementNameAttribute("ChainValidity")]public ChainValidityResult ChainValidity { get{
		PdfVerifier self=this;
		return self.GetChainValidity();
	}}
	
	public LoggerInfo Timestamps { get{
		PdfVerifier self=this;
		return self.GetTimestamps2();
	}}
	
	public TlsOptions ValidationLog { get{
		PdfVerifier self=this;
		return self.GetValidationLog();
	}}
	
	public CertificateCollection Certificates2 { get{
		PdfVerifier self=this;
		return self.GetCertificates2();
	}set{
		PdfVerifier self=this;
		self.SetCertificates(value);
	}}
	
	public CertificateCollection CertificateChain { get{
		PdfVerifier self=this;
		return self.GetCertificateChain();
	}}
	
	public override ComponentHost.ValueConverter GetFactory() {
		return Factory.Instance4;
	}
	
	/// <summary>
	/// Changes only the open document and the in-memory lists. The change is written out when
	/// CloseView is called with save set.
	/// </summary>
	internal void RemoveSignatureInViewMode(int index, int mode) {
		if (!EditMode){
			ErrorUtils.RaiseError(1048585,"The component is not in edit mode");
		}
		if (FPDFDocument.SignatureCount==0){
			ErrorUtils.RaiseError(26214408,"The document is not signed");
		}
		// A negative index passes this check and means remove all; with two signatures, index 2
		// raises the error.
		if (index>=0&&FPDFDocument.SignatureCount<=index){
			ErrorUtils.RaiseError(1048577,"Index out of bounds");
		}
		// The loaded list must match the document, because SignatureList is updated by position
		// alongside it.
		if (FPDFDocument.SignatureCount!=SignatureList.Count){
			ErrorUtils.RaiseError(1048579,"Inconsistent state");
		}
		int removeMode;
		// Maps the public mode to the document's removal mode: 2 becomes 1, 3 becomes 2, and
		// anything else becomes 0.
		if (mode==2){
			removeMode=1;
		}
		else if(mode==3){
			removeMode=2;
		}
		else{
			removeMode=0;
		}
		if (index>=0){
			FPDFDocument.RemoveSignature(index,(short)(removeMode));
			SignatureList.RemoveAt(index);
			// Timestamps of the removed signature are dropped, and those of later signatures shift
			// down by one. Removing index 1 of three, a timestamp tied to 2 becomes 1 and one tied
			// to 0 stays. i advances only when nothing was removed, because RemoveAt moves the
			// next item into slot i.
			int i=0;
			while(i<TimestampList.Count){
				int sigIndex=TimestampList.GetTimestamp(i).GetSignatureIndex();
				if (sigIndex==index){
					TimestampList.RemoveAt(i);
				}
				else{
					if (sigIndex>index){
						TimestampList.GetTimestamp(i).SetSignatureIndex(sigIndex-1);
					}
					i++;
				}
			}
		}
		else{
			// Index 0 is removed repeatedly until the count reaches zero, so the positions of the
			// remaining signatures never need recomputing.
			while(FPDFDocument.SignatureCount>0){
				FPDFDocument.RemoveSignature(0,(short)(removeMode));
			}
			SignatureList.Clear();
			TimestampList.Clear();
		}
	}
	
	internal void RemoveSignatureAndSave(int index, int mode) {
		PdfVerifier self=this;
		outputBytes=ErrorUtils.EmptyArray();
		ValidationInProgress=false;
		// Opens for editing, so CloseDocument in the finally block writes the result through
		// FinishOutput once the removal completed. All signatures are loaded and validated before
		// the removal, and the document-loaded event fires first.
		self.OpenDocument(true);
		// removed stays false if any step throws, so CloseDocument passes save as false to
		// FinishOutput and no changed output is kept.
		bool removed=false;
		try{
			self.DecryptDocumentIfNeeded();
			self.LoadDocumentInfo();
			self.LoadSignatures();
			if (BuildChain&&SignatureList.Count>0){
				self.ValidateAllSignatures();
			}
			self.FireDocumentLoaded();
			// Checked against the document itself after loading, with the same negative-index rule
			// as the view-mode path.
			if (FPDFDocument.SignatureCount==0){
				ErrorUtils.RaiseError(26214408,"The document is not signed");
			}
			if (index>=0&&FPDFDocument.SignatureCount<=index){
				ErrorUtils.RaiseError(1048577,"Index out of bounds");
			}
			int removeMode;
			if (mode==2){
				removeMode=1;
			}
			else if(mode==3){
				removeMode=2;
			}
			else{
				removeMode=0;
			}
			if (index>=0){
				FPDFDocument.RemoveSignature(index,(short)(removeMode));
			}
			else{
				while(FPDFDocument.SignatureCount>0){
					FPDFDocument.RemoveSignature(0,(short)(removeMode));
				}
			}
			removed=true;
		}
		finally{
			self.ReleaseResources();
			self.CloseDocument(removed);
		}
	}
	/// <summary>
	/// Type information for the verifier. Its single Instance4 is what GetFactory returns for the
	/// bool and string conversions in the settings lookups, and CreateInstance builds a verifier
	/// from an owner and configuration.
	/// </summary>
	public class Factory : PdfSignatureProcessorBase.PdfSignatureProcessorTypeInfo {
		public static readonly PdfVerifier.Factory Instance4=new PdfVerifier.Factory();

		protected internal Factory() {
		}
		
		public override Type GetManagedType() {
			return typeof(PdfVerifier);
		}
		
		public override object CreateInstance(object AOwner, object AConfiguration) {
			return new PdfVerifier(AOwner,AConfiguration);
		}
	}
}
} // namespace CadesSigning
