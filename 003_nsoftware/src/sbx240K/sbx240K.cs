/*
 * Components that open a PDF from a file name, stream or byte buffer, act on it, and write the
 * result out. The verifier loads a document's signatures for checking, keeping it open in view
 * mode, extracting a signed revision or removing signatures; the encryptor applies password- or
 * certificate-based encryption; the decryptor unlocks a document with a password or a certificate
 * holding a private key, and asks the owner's event sink for new credentials when these fail. Each
 * component follows the same order: LoadDocument opens the input into FDocument with
 * temporary-stream callbacks attached, the action runs, and CloseDocument saves or discards, frees
 * the document and deletes temporary files. Temporary streams live in memory when TempPath is
 * empty, or else in new files whose paths are recorded for later deletion. The namespace list and
 * the empty element-type classes at the end only hold type information.
 */
using System;

namespace sbx240K
{
	/// <summary>
	/// Verifier that adds an edit mode on top of CDSVerifierBase: a document is opened read-only
	/// for verification, or opened editable so that signatures can be removed and the result saved.
	/// </summary>
	[ComponentInfo("PDFVerifier", 2051, "")]
	public class CDSVerifier : CDSVerifierBase
	{
		/// <summary>
		/// True only while a document loaded with WillEdit set is open. CloseDocument uses it to
		/// choose between FreeDocument and DoStop, and RemoveSigs and CloseEmbeddedDocument(true)
		/// refuse to run without it.
		/// </summary>
		protected bool FEditMode;
		
		/// <summary>
		/// Called from both the constructor and Clean. Setting FInited to true is what lets
		/// DoVerify, View and RemoveSigsAndSave call ProcessRecords.
		/// </summary>
		private void InitializeObject()
		{
			FInited = true;
			FEditMode = false;
		}
		
		/// <summary>
		/// In edit mode the input is opened into FFile through PDFUtils.OpenInputStream and marked
		/// as a temporary file. Otherwise the base DeleteTempStream is called instead. The edit
		/// flag is stored before the document is created, so the error path and CloseDocument both
		/// see the mode that was used.
		/// </summary>
		protected void LoadDocument(bool WillEdit)
		{
			CDSVerifier __this = this;
			if (WillEdit)
			{
				FFile = PDFUtils.OpenInputStream(InputFile, InputStream, FileBytes, FTempPath, FTemporaryStreams);
				FUsingTempFile = true;
			}
			else
				__this.DeleteTempStream();
			FEditMode = WillEdit;
			FDocument = new SBPDF.TElPDFDocument();
			try
			{
				FDocument.DecryptionMode = 2;
				FDocument.OwnActivatedSecurityHandlers = true;
				// Handlers are attached before Open, because opening may already need decryption
				// data or temporary storage. The document and its PDFFile each get
				// CreateTemporaryStream.
				FDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(DecryptionInfoNeeded);
				FDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTemporaryStream);
				FDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTemporaryStream);
				// The Before and After events let the owner inspect or adjust the document object
				// around parsing. Their names are prefixed with FComponentName.
				__this.FireEvent(0, FComponentName + ".BeforeOpenDocument.PDFDocument", FDocument);
				FDocument.Open(FFile);
				__this.FireEvent(0, FComponentName + ".AfterOpenDocument.PDFDocument", FDocument);
			}
			catch (System.Exception E)
			{
				// The object-typed ref lets one FreeAndNil routine handle any field. The cast
				// writes back whatever it leaves in Obj.
				object Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				Obj = FCertStorage;
				Utils.FreeAndNil(ref Obj);
				FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
				// The cleanup branch mirrors the open mode, the same choice CloseDocument makes
				// through FEditMode.
				if (WillEdit)
					__this.FreeDocument(false);
				else
					__this.DoStop();
				ComponentUtils.WrapError(E, "Failed to load the file");
			}
		}
		
		/// <summary>
		/// If Save is set, the input file is written first and then the document is closed with
		/// saving. On any failure Save is cleared before the error is wrapped, so the finally block
		/// passes false to FreeDocument. The finally block frees the document and certificate
		/// storage whether or not the close worked, runs the mode-specific teardown, and deletes
		/// temporary files.
		/// </summary>
		protected void CloseDocument(bool Save)
		{
			CDSVerifier __this = this;
			try
			{
				try
				{
					if (Save)
						__this.WriteInputFile();
					FDocument.Close(Save);
				}
				catch (System.Exception E)
				{
					Save = false;
					ComponentUtils.WrapError(E, "Operation failed");
				}
			}
			finally
			{
				object Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				Obj = FCertStorage;
				Utils.FreeAndNil(ref Obj);
				FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
				if (FEditMode)
					__this.FreeDocument(Save);
				else
					__this.DoStop();
				PDFUtils.DeleteStreams(FTemporaryStreams);
			}
		}
		
		/// <summary>
		/// Writes the revision covered by signature Index into a memory stream, or into a temporary
		/// file when TempPath is set. It then copies that to the configured output and stores the
		/// result in OutputBytes.
		/// </summary>
		protected void GetDSContent(int Index)
		{
			string TempFileName = null;
			// For example, with three loaded signatures only indexes 0 to 2 pass.
			if (Index < 0 || Index >= FSigTransfers.get_Count())
				Utils.RaiseError(1048577, "Index out of bounds");
			System.IO.Stream ResultStream;
			if (Utils.IsEmpty(FTempPath))
				ResultStream = new System.IO.MemoryStream();
			else
			{
				TempFileName = PDFUtils.GetNewTempPath(FTempPath);
				ResultStream = ComponentUtils.CreateFileStream(TempFileName);
			}
			try
			{
				// The signature is taken from FDocument by the same index as FSigTransfers, so
				// both lists are expected to stay in the same order.
				FDocument.get_Signatures(Index).GetSignedVersion(ResultStream);
				OutputBytes = ComponentUtils.SaveStreamToOutput(ResultStream, OutputFile, OutputStream, FTempPath);
			}
			finally
			{
				// The stream is freed before File.Delete, because the temporary file cannot be
				// removed while it is still open.
				object Obj = ResultStream;
				Utils.FreeAndNil(ref Obj);
				ResultStream = (System.IO.Stream) Obj;
				if (!Utils.IsEmpty(TempFileName))
					System.IO.File.Delete(TempFileName);
			}
		}
		
		/// <summary>
		/// The verifier adds no properties of its own. Both accessors defer entirely to the base
		/// class.
		/// </summary>
		protected override string GetProperty(string PropertyName)
		{
			return base.GetProperty(PropertyName);
		}
		
		protected override void SetProperty(string PropertyName, string PropertyValue)
		{
			base.SetProperty(PropertyName, PropertyValue);
		}
		
		/// <summary>
		/// The base reset runs first and local defaults are restored after it, so FInited and
		/// FEditMode end in their initial state.
		/// </summary>
		protected override void Clean()
		{
			CDSVerifier __this = this;
			base.Clean();
			__this.InitializeObject();
		}
		
		/// <summary>
		/// An owner that implements IElPDFEventSink becomes the event sink. The component name set
		/// here becomes the prefix of the open-document event names.
		/// </summary>
		public CDSVerifier(object AOwner, object AParams)
			: base(AOwner, AParams)
		{
			CDSVerifier __this = this;
			if (AOwner is IElPDFEventSink)
				FEventSink = (IElPDFEventSink) AOwner;
			FComponentName = "PDFVerifier";
			__this.InitializeObject();
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}
		
		/// <summary>
		/// One-shot verification: opens read-only, applies signing, certificate, timestamping and
		/// validation settings in that order, and processes records when at least one signature
		/// exists. The finally block always frees the certificate storage and closes without
		/// saving.
		/// </summary>
		[Action("Verify")]
		public void DoVerify()
		{
			CDSVerifier __this = this;
			OutputBytes = Utils.EmptyBuffer();
			FStopped = false;
			__this.LoadDocument(false);
			try
			{
				__this.DefSignSettings();
				__this.SetSigningCertificates();
				__this.SetTimestampingSettings();
				__this.SetValidationSettings();
				// With zero signatures ProcessRecords is skipped, and the method just opens and
				// closes the file.
				if (FInited && FSigTransfers.get_Count() > 0)
					__this.ProcessRecords();
			}
			finally
			{
				__this.FreeCertStorage();
				__this.CloseDocument(false);
			}
		}
		
		/// <summary>
		/// Needs a document kept open by View. FileName is decoded to a path and looked up in
		/// FSigTransfers, and its index is then checked against the list count before the content
		/// is written out.
		/// </summary>
		[Action("GetSignedVersion")]
		public void GetDSSignedVersion(string FileName)
		{
			CDSVerifier __this = this;
			if (!ComponentUtils.IsAssigned(FDocument))
				Utils.RaiseError(1048579, "The document is not opened");
			int Index = FSigTransfers.IndexOf(PathUtils.DecodePath(FileName));
			if (Index < 0)
				PathUtils.CheckOutOfBoundsIndex();
			if (Index < 0 || Index >= FSigTransfers.get_Count())
				Utils.RaiseError(1048577, "Index out of bounds");
			__this.GetDSContent(Index);
		}
		
		/// <summary>
		/// Keeps the document open between calls, unlike DoVerify. FDocOpened is set only after
		/// loading and processing succeed. On a failure during settings or processing, the storage
		/// and document are released and the error is rethrown, so a failed View leaves nothing
		/// open. The component's own error type passes through as is; any other exception is
		/// wrapped.
		/// </summary>
		public void View(bool WillEdit)
		{
			CDSVerifier __this = this;
			if (FDocOpened)
				Utils.RaiseError(1048579, "The component is already in view mode");
			try
			{
				OutputBytes = Utils.EmptyBuffer();
				__this.LoadDocument(WillEdit);
				try
				{
					__this.DefSignSettings();
					__this.SetSigningCertificates();
					__this.SetTimestampingSettings();
					__this.SetValidationSettings();
					if (FInited && FSigTransfers.get_Count() > 0)
						__this.ProcessRecords();
				}
				catch
				{
					__this.FreeCertStorage();
					__this.CloseDocument(false);
					throw;
				}
				FDocOpened = true;
			}
			catch (ESecureBlackboxError)
			{
				throw;
			}
			catch (System.Exception E)
			{
				ComponentUtils.WrapError(E, "Operation failed");
			}
		}
		
		/// <summary>
		/// Closes a document opened by View. Saving is allowed only if View was called with
		/// WillEdit set.
		/// </summary>
		public void CloseEmbeddedDocument(bool Save)
		{
			CDSVerifier __this = this;
			if (!ComponentUtils.IsAssigned(FDocument))
				Utils.RaiseError(1048579, "The document is not opened");
			if (!FDocOpened)
				Utils.RaiseError(1048579, "The component is not in view mode");
			if (Save && !FEditMode)
				Utils.RaiseError(26214412, "The component is not in edit mode");
			try
			{
				OutputBytes = Utils.EmptyBuffer();
				try
				{
					__this.CloseDocument(Save);
				}
				finally
				{
					// Cleared in finally so that View can be called again even when closing or
					// saving fails.
					FDocOpened = false;
					__this.FreeCertStorage();
				}
			}
			catch (ESecureBlackboxError)
			{
				throw;
			}
			catch (System.Exception E)
			{
				ComponentUtils.WrapError(E, "Operation failed");
			}
		}
		
		/// <summary>
		/// In view mode signatures are removed from the open document and saved only later by
		/// CloseEmbeddedDocument(true). Otherwise the file is opened for editing, changed and saved
		/// in one call.
		/// </summary>
		public void RemoveSignature(string SigPath, int RemoveOption)
		{
			CDSVerifier __this = this;
			if (FDocOpened)
				__this.RemoveSigs(RemoveOption, SigPath);
			else
				__this.RemoveSigsAndSave(RemoveOption, SigPath);
		}
		
		public override CObjectBase.Factory ClassFactory()
		{
			return CDSVerifier.Factory.Instance;
		}
		
		/// <summary>
		/// FSigTransfers is indexed in parallel with the document's signatures, so the two counts
		/// must match before an index from one is used on the other.
		/// </summary>
		private void RemoveSigs(int RemOpt, string Path)
		{
			if (!FEditMode)
				Utils.RaiseError(26214412, "The component is not in edit mode");
			if (FDocument.SignatureCount == 0)
				Utils.RaiseError(26214408, "The document is not signed");
			if (FDocument.SignatureCount != FSigTransfers.get_Count())
				Utils.RaiseError(1048579, "Inconsistent state");
			int SigRemOpt;
			// Maps the caller's option to the value passed to RemoveSignature: 2 becomes 1, 3
			// becomes 2, and every other value, including 0 or 1, becomes 0.
			if (RemOpt == 2)
				SigRemOpt = 1;
			else if (RemOpt == 3)
				SigRemOpt = 2;
			else
				SigRemOpt = 0;
			// An empty path removes every signature; a non-empty path removes only the one it
			// names.
			if (!Utils.IsEmpty(Path))
			{
				int Index = FSigTransfers.IndexOf(PathUtils.DecodePath(Path));
				if (Index < 0)
					PathUtils.CheckOutOfBoundsIndex();
				if (Index >= 0 && FDocument.SignatureCount <= Index)
					Utils.RaiseError(1048577, "Index out of bounds");
				// The name is read before the transfer is removed, because it is needed afterwards
				// to drop the matching validation results.
				string SigName = FSigTransfers.GetItem(Index).GetName();
				FDocument.RemoveSignature(Index, (short) SigRemOpt);
				FSigTransfers.RemoveAt(Index);
				// i advances only when nothing is removed, because RemoveAt shifts later items
				// down. For example, with results [A, B, A] and name A: the first A is removed,
				// giving [B, A] with i still 0; B is kept and i becomes 1; the second A is
				// removed, leaving [B].
				int i = 0;
				while (i < FValidationResults.get_Count())
				{
					if (SBStrUtils.__Global.StringEquals(SigName, FValidationResults.GetItem(i).GetSignatureName()))
						FValidationResults.RemoveAt(i);
					else
						i++;
				}
			}
			else
			{
				// Index 0 is removed repeatedly because each removal shifts the remaining
				// signatures down, until the count reaches zero.
				while (FDocument.SignatureCount > 0)
				{
					FDocument.RemoveSignature(0, (short) SigRemOpt);
				}
				// Both lists are cleared so they stay consistent with a document that now has no
				// signatures.
				FSigTransfers.Clear();
				FValidationResults.Clear();
			}
		}
		
		/// <summary>
		/// Runs the same settings and record processing as DoVerify so that FSigTransfers is filled
		/// and the signature path can be resolved to an index. Signatures are then removed from the
		/// editable document.
		/// </summary>
		private void RemoveSigsAndSave(int RemOpt, string Path)
		{
			CDSVerifier __this = this;
			OutputBytes = Utils.EmptyBuffer();
			FStopped = false;
			__this.LoadDocument(true);
			bool Removed = false;
			try
			{
				__this.DefSignSettings();
				__this.SetSigningCertificates();
				__this.SetTimestampingSettings();
				__this.SetValidationSettings();
				if (FInited && FSigTransfers.get_Count() > 0)
					__this.ProcessRecords();
				// Checked after processing, so an unsigned file fails only once loading and
				// settings have run. The finally block still closes it without saving.
				if (FDocument.SignatureCount == 0)
					Utils.RaiseError(26214408, "The document is not signed");
				int SigRemOpt;
				if (RemOpt == 2)
					SigRemOpt = 1;
				else if (RemOpt == 3)
					SigRemOpt = 2;
				else
					SigRemOpt = 0;
				// The option mapping and the path/all choice follow the same rules as RemoveSigs,
				// but only the document is changed here, since it is closed straight afterwards.
				if (!Utils.IsEmpty(Path))
				{
					int Index = FSigTransfers.IndexOf(PathUtils.DecodePath(Path));
					if (Index < 0)
						PathUtils.CheckOutOfBoundsIndex();
					if (Index >= 0 && FDocument.SignatureCount <= Index)
						Utils.RaiseError(1048577, "Index out of bounds");
					FDocument.RemoveSignature(Index, (short) SigRemOpt);
				}
				else
				{
					while (FDocument.SignatureCount > 0)
					{
						FDocument.RemoveSignature(0, (short) SigRemOpt);
					}
				}
				// Set only after every removal has returned, so any failure leaves the file
				// unsaved.
				Removed = true;
			}
			finally
			{
				__this.FreeCertStorage();
				// The document is saved only when removal completed; CloseDocument drops the save
				// if the write throws.
				__this.CloseDocument(Removed);
			}
		}
		
		/// <summary>
		/// A singleton factory: ClassFactory returns Instance, and CreateInstance builds a new
		/// verifier for a given owner and parameters.
		/// </summary>
		public class Factory : CDSVerifierBase.Factory
		{
			internal static readonly Factory Instance = new Factory();
			
			public Factory() : base()
			{
			}
			
			public override Type ClassType()
			{
				return typeof(CDSVerifier);
			}
			
			public override object CreateInstance(object AOwner, object AParams)
			{
				return new CDSVerifier(AOwner, AParams);
			}
		}
	}
	
	/// <summary>
	/// Abstract base for the encryptor and decryptor. It holds the input sources, output targets,
	/// open document, working file stream, temporary-file list and the encryption details read from
	/// a document.
	/// </summary>
	public abstract class CGeneralStampInfo : CComponentBase
	{
		protected SBPDF.TElPDFDocument FDocument;
		/// <summary>
		/// Working stream that LoadDocument opens from the input. After the document closes,
		/// SaveOutput copies it to the output, then frees it.
		/// </summary>
		protected System.IO.Stream FFile;
		protected CEncryptionInfo FEncryptionInfo;
		protected string FInputFile;
		protected string FOutputFile;
		protected System.IO.Stream FInputStream;
		protected System.IO.Stream FOutputStream;
		/// <summary>
		/// Holds a copy made by SetInput. FreeDocument does not clear it, so it survives Clean.
		/// </summary>
		protected byte[] FFileBytes;
		/// <summary>
		/// Filled by SaveOutput only when the document was saved; the actions reset it to an empty
		/// buffer first.
		/// </summary>
		protected byte[] FOutputFileBytes;
		protected string FTempPath;
		/// <summary>
		/// Paths of the temporary files made by CreateTemporaryStream, kept so that DeleteStreams
		/// can remove them on close, failure or disposal.
		/// </summary>
		protected SBStringList.TElStringList FTemporaryStreams;
		
		/// <summary>
		/// Subclasses forward this to their event sink. Cancel is a one-element array so that the
		/// handler can set it.
		/// </summary>
		protected abstract void FireDocumentLoaded(bool[] Cancel);
		
		/// <summary>
		/// Resets all per-document state: it replaces the encryption info with a fresh object,
		/// frees the document and file stream, clears the input and output names and streams and
		/// TempPath, and deletes temporary files.
		/// </summary>
		private void FreeDocument()
		{
			object Obj = FEncryptionInfo;
			Utils.FreeAndNil(ref Obj);
			FEncryptionInfo = (CEncryptionInfo) Obj;
			FEncryptionInfo = new CEncryptionInfo();
			Obj = FDocument;
			Utils.FreeAndNil(ref Obj);
			FDocument = (SBPDF.TElPDFDocument) Obj;
			Obj = FFile;
			Utils.FreeAndNil(ref Obj);
			FFile = (System.IO.Stream) Obj;
			FInputFile = "";
			FOutputFile = "";
			FInputStream = null;
			FOutputStream = null;
			FTempPath = "";
			PDFUtils.DeleteStreams(FTemporaryStreams);
		}
		
		/// <summary>
		/// The file stream is copied to the output only when Saved is true, but it is freed in
		/// every case, so a failed action leaves no output.
		/// </summary>
		protected void SaveOutput(bool Saved)
		{
			if (Saved)
				FOutputFileBytes = ComponentUtils.SaveStreamToOutput(FFile, FOutputFile, FOutputStream, FTempPath);
			object Obj = FFile;
			Utils.FreeAndNil(ref Obj);
			FFile = (System.IO.Stream) Obj;
		}
		
		/// <summary>
		/// Sends a DocumentLoaded notification, then asks the sink whether to continue. If the
		/// handler sets Cancel, an error is raised, which stops the action before anything is
		/// saved.
		/// </summary>
		protected void FireDocumentLoaded()
		{
			Notification("DocumentLoaded", "");
			bool Cancel = false;
			bool[] CancelRef = Utils.CreateBoolRef(Cancel);
			FireDocumentLoaded(CancelRef);
			Cancel = Utils.GetBoolRef(CancelRef);
			if (Cancel)
				Utils.RaiseError(1048582, "Cancelled by the user");
		}
		
		/// <summary>
		/// For example, with TempPath empty a MemoryStream is returned; with TempPath set, a new
		/// file path under it is recorded and a file stream is opened there. DoDispose is true in
		/// both branches, so the caller disposes of the stream, while the recorded file itself is
		/// deleted later through FTemporaryStreams.
		/// </summary>
		protected void CreateTemporaryStream(object Tag, ref System.IO.Stream AStream, ref bool DoDispose)
		{
			if (Utils.IsEmpty(FTempPath))
			{
				AStream = new System.IO.MemoryStream();
				DoDispose = true;
			}
			else
			{
				string FilePath = PDFUtils.GetNewTempPath(FTempPath);
				FTemporaryStreams.Add(FilePath);
				AStream = ComponentUtils.CreateFileStream(FilePath);
				DoDispose = true;
			}
		}
		
		/// <summary>
		/// No-op by default; the decryptor overrides it to forward to its sink.
		/// </summary>
		protected virtual void Notification(string AEventType, string AMessage)
		{
		}
		
		public string GetInputFile()
		{
			return FInputFile;
		}
		
		public void SetInputFile(string Value)
		{
			FInputFile = Value;
		}
		
		public System.IO.Stream GetInputStream()
		{
			return FInputStream;
		}
		
		public void SetInputStream(System.IO.Stream Value)
		{
			FInputStream = Value;
		}
		
		public byte[] GetInput()
		{
			return FFileBytes;
		}
		
		/// <summary>
		/// The buffer is cloned so that later changes to the caller's array do not change the
		/// input.
		/// </summary>
		public void SetInput(byte[] Value)
		{
			FFileBytes = Utils.CloneBuffer(Value);
		}
		
		public string GetOutputFile()
		{
			return FOutputFile;
		}
		
		public void SetOutputFile(string Value)
		{
			FOutputFile = Value;
		}
		
		public System.IO.Stream GetOutputStream()
		{
			return FOutputStream;
		}
		
		public void SetOutputStream(System.IO.Stream Value)
		{
			FOutputStream = Value;
		}
		
		public byte[] GetOutput()
		{
			return FOutputFileBytes;
		}
		
		public CEncryptionInfo GetEncryptionInfo()
		{
			return FEncryptionInfo;
		}
		
		/// <summary>
		/// Names starting with PageInfo or EmptySignatureField are passed whole to PDFUtils, so any
		/// suffix in the name reaches it. XMPMetadataContent and DocumentVersion give an empty
		/// value when no document is open.
		/// </summary>
		protected override string GetProperty(string PropertyName)
		{
			if (SBStrUtils.__Global.StringStartsWith(PropertyName, "PageInfo", true))
				return PDFUtils.GetPageInfoConfiguration(FDocument, PropertyName);
			else if (SBStrUtils.__Global.StringStartsWith(PropertyName, "EmptySignatureField", true))
				return PDFUtils.GetEmptyDSConfiguration(FDocument, PropertyName);
			else if (Utils.StrEquals(PropertyName, "XMPMetadataContent"))
			{
				if (FDocument == null)
					return ClassFactory().ConfigVal("");
				else
					return ClassFactory().ConfigVal(FDocument.XMPMetadataContent);
			}
			else if (Utils.StrEquals(PropertyName, "DocumentVersion"))
			{
				if (FDocument == null)
					return ClassFactory().ConfigVal("");
				else
					return ClassFactory().ConfigVal(PDFUtils.PDFVersionToStr(FDocument.DocumentVersion));
			}
			else if (Utils.StrEquals(PropertyName, "TempPath"))
				return ClassFactory().ConfigVal(FTempPath);
			else
				return base.GetProperty(PropertyName);
		}
		
		/// <summary>
		/// XMPMetadataContent and DocumentVersion change the open document and raise an error when
		/// none is open. TempPath is only stored, so it takes effect at the next load.
		/// </summary>
		protected override void SetProperty(string PropertyName, string PropertyValue)
		{
			if (Utils.StrEquals(PropertyName, "XMPMetadataContent"))
			{
				if (ComponentUtils.IsAssigned(FDocument))
					FDocument.XMPMetadataContent = ClassFactory().ConfigText(PropertyValue);
				else
					throw new ESecureBlackboxError(1048579, "The document is not opened");
			}
			else if (Utils.StrEquals(PropertyName, "DocumentVersion"))
			{
				if (ComponentUtils.IsAssigned(FDocument))
					FDocument.DocumentVersion = PDFUtils.StrToPDFVersion(ClassFactory().ConfigStr(PropertyValue));
				else
					throw new ESecureBlackboxError(1048579, "The document is not opened");
			}
			else if (Utils.StrEquals(PropertyName, "TempPath"))
				FTempPath = ClassFactory().ConfigStr(PropertyValue);
			else
				base.SetProperty(PropertyName, PropertyValue);
		}
		
		/// <summary>
		/// The base reset runs first, then all per-document state is released.
		/// </summary>
		protected override void Clean()
		{
			CGeneralStampInfo __this = this;
			base.Clean();
			__this.FreeDocument();
		}
		
		/// <summary>
		/// The temporary-stream list is created before FreeDocument, which passes it to
		/// DeleteStreams. FreeDocument also creates the first CEncryptionInfo.
		/// </summary>
		public CGeneralStampInfo(object AOwner, object AParams)
			: base(AOwner, AParams)
		{
			CGeneralStampInfo __this = this;
			FDocument = null;
			FFile = null;
			FEncryptionInfo = null;
			FTemporaryStreams = new SBStringList.TElStringList();
			__this.FreeDocument();
		}
		
		/// <summary>
		/// Temporary files are deleted while their list still exists, and the list is freed
		/// afterwards.
		/// </summary>
		public override void Dispose()
		{
			object Obj = FDocument;
			Utils.FreeAndNil(ref Obj);
			FDocument = (SBPDF.TElPDFDocument) Obj;
			Obj = FEncryptionInfo;
			Utils.FreeAndNil(ref Obj);
			FEncryptionInfo = (CEncryptionInfo) Obj;
			PDFUtils.DeleteStreams(FTemporaryStreams);
			Obj = FTemporaryStreams;
			Utils.FreeAndNil(ref Obj);
			FTemporaryStreams = (SBStringList.TElStringList) Obj;
			base.Dispose();
		}
		
		/// <summary>
		/// Read-only wrappers; the decryptor's LoadDocument uses them to check that only one output
		/// target is set.
		/// </summary>
		public string OutputFile
		{
			get
			{
				return GetOutputFile();
			}
		}
		
		public System.IO.Stream OutputStream
		{
			get
			{
				return GetOutputStream();
			}
		}
		
		public override CObjectBase.Factory ClassFactory()
		{
			return CGeneralStampInfo.Factory.Instance;
		}
		
		/// <summary>
		/// The class is abstract, so CreateInstance throws. Only subclass factories create
		/// components.
		/// </summary>
		public class Factory : CComponentBase.Factory
		{
			internal static readonly Factory Instance = new Factory();
			
			public Factory() : base()
			{
			}
			
			public override Type ClassType()
			{
				return typeof(CGeneralStampInfo);
			}
			
			public override object CreateInstance(object AOwner, object AParams)
			{
				throw new Exception("abstract method");
			}
			
			public override void Destroy()
			{
				base.Destroy();
			}
			
			public override void InitModule()
			{
				base.InitModule();
			}
		}
	}
	
	/// <summary>
	/// Encryptor: opens an unencrypted, unsigned PDF, attaches a password or public-key security
	/// handler built from the current settings, encrypts it, and writes the result to the output.
	/// </summary>
	[ComponentInfo("PDFEncryptor", 2053, "")]
	public class CDSEncryptor : CGeneralStampInfo
	{
		protected IElPDFEncryptorEventSink FEventSink;
		/// <summary>
		/// Cipher ID. 29956 is mapped to the AES256-GCM name by the accessors; every other value is
		/// converted by PDFCipherUtils.
		/// </summary>
		protected int FEncryptionAlgorithm;
		protected bool FEncryptMetaData;
		protected string FEncryptionHandlerName;
		/// <summary>
		/// Applied to the handler only when the algorithm is 28673, otherwise 0 is passed. It is
		/// exposed through the RC4KeyBits property.
		/// </summary>
		protected int FKeyBits;
		protected bool FUseHardenedKeyGeneration;
		protected int FPermissions;
		protected string FUserPassword;
		protected string FOwnerPassword;
		/// <summary>
		/// When set, DoEncrypt uses the public-key handler instead of passwords. The component owns
		/// its own copy, made by SetPublicKeyCertificate.
		/// </summary>
		protected CCertificate FPublicKeyCertificate;
		
		/// <summary>
		/// Defaults: a 128-bit key, hardened key generation on, metadata encrypted, empty passwords
		/// and permissions 0. The certificate is cleared through its setter so that any earlier
		/// copy is freed.
		/// </summary>
		private void InitializeObject()
		{
			FEncryptionAlgorithm = 28679;
			FEncryptMetaData = true;
			FKeyBits = 128;
			FUseHardenedKeyGeneration = true;
			FEncryptionHandlerName = "";
			FUserPassword = "";
			FOwnerPassword = "";
			SetPublicKeyCertificate(null);
			FPermissions = 0;
		}
		
		/// <summary>
		/// Opens the input. Files that are already encrypted or already signed are refused. Each
		/// refusal frees the document, drops the file through SaveOutput(false) and deletes
		/// temporary files before raising.
		/// </summary>
		protected void LoadDocument()
		{
			CDSEncryptor __this = this;
			FFile = PDFUtils.OpenInputStream(FInputFile, FInputStream, FFileBytes, FTempPath, FTemporaryStreams);
			FDocument = new SBPDF.TElPDFDocument();
			object Obj;
			try
			{
				FDocument.OwnActivatedSecurityHandlers = true;
				FDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTemporaryStream);
				FDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTemporaryStream);
				__this.FireEvent(0, "PDFEncryptor.BeforeOpenDocument.PDFDocument", FDocument);
				FDocument.Open(FFile);
				__this.FireEvent(0, "PDFEncryptor.AfterOpenDocument.PDFDocument", FDocument);
			}
			catch (System.Exception E)
			{
				Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				__this.SaveOutput(false);
				PDFUtils.DeleteStreams(FTemporaryStreams);
				ComponentUtils.WrapError(E, "Failed to load the file");
			}
			if (FDocument.Encrypted)
			{
				Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				__this.SaveOutput(false);
				PDFUtils.DeleteStreams(FTemporaryStreams);
				Utils.RaiseError(26214402, "Cannot encrypt already encrypted file");
			}
			if (FDocument.Signed)
			{
				Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				__this.SaveOutput(false);
				PDFUtils.DeleteStreams(FTemporaryStreams);
				Utils.RaiseError(26214407, "Cannot encrypt a signed file");
			}
		}
		
		/// <summary>
		/// Closes the document with saving as requested. Saved is cleared if closing fails, so
		/// SaveOutput in the finally block copies the file to the output only after a successful
		/// close.
		/// </summary>
		protected void CloseDocument(bool Saved)
		{
			CDSEncryptor __this = this;
			try
			{
				try
				{
					FDocument.Close(Saved);
				}
				catch (System.Exception E)
				{
					Saved = false;
					ComponentUtils.WrapError(E, "Failed to save the file");
				}
			}
			finally
			{
				object Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				__this.SaveOutput(Saved);
				PDFUtils.DeleteStreams(FTemporaryStreams);
			}
		}
		
		/// <summary>
		/// 29956 has no PDFCipherUtils name, so it is handled here before the general mapping.
		/// </summary>
		public string GetCipherAlgorithm()
		{
			if (FEncryptionAlgorithm == 29956)
				return "AES256-GCM";
			else
				return PDFCipherUtils.CipherIDToName(FEncryptionAlgorithm);
		}
		
		/// <summary>
		/// Both the hyphen and underscore spellings map to 29956. Any other name goes through
		/// PDFCipherUtils.CipherNameToID.
		/// </summary>
		public void SetCipherAlgorithm(string Value)
		{
			if (SBStrUtils.__Global.StringEquals(Value, "AES256-GCM", true) || SBStrUtils.__Global.StringEquals(Value, "AES256_GCM", true))
				FEncryptionAlgorithm = 29956;
			else
				FEncryptionAlgorithm = PDFCipherUtils.CipherNameToID(Value);
		}
		
		public bool GetEncryptMetaData()
		{
			return FEncryptMetaData;
		}
		
		public void SetEncryptMetaData(bool Value)
		{
			FEncryptMetaData = Value;
		}
		
		public string GetUserPassword()
		{
			return FUserPassword;
		}
		
		public void SetUserPassword(string Value)
		{
			FUserPassword = Value;
		}
		
		public string GetOwnerPassword()
		{
			return FOwnerPassword;
		}
		
		public void SetOwnerPassword(string Value)
		{
			FOwnerPassword = Value;
		}
		
		public CCertificate GetPublicKeyCertificate()
		{
			return FPublicKeyCertificate;
		}
		
		/// <summary>
		/// Frees the previous copy first. Passing null leaves the field empty, which switches
		/// DoEncrypt back to password encryption.
		/// </summary>
		public void SetPublicKeyCertificate(CCertificate Value)
		{
			object Obj = FPublicKeyCertificate;
			Utils.FreeAndNil(ref Obj);
			FPublicKeyCertificate = (CCertificate) Obj;
			if (ComponentUtils.IsAssigned(Value))
			{
				FPublicKeyCertificate = new CCertificate();
				Value.GetInnerObject().Clone(FPublicKeyCertificate.GetInnerObject(), false);
			}
		}
		
		public int GetPermissions()
		{
			return FPermissions;
		}
		
		public void SetPermissions(int Value)
		{
			FPermissions = Value;
		}
		
		/// <summary>
		/// Configuration properties for settings that have no dedicated accessor.
		/// </summary>
		protected override string GetProperty(string PropertyName)
		{
			if (Utils.StrEquals(PropertyName, "HardenedKeyGeneration"))
				return ClassFactory().ConfigVal(FUseHardenedKeyGeneration);
			else if (Utils.StrEquals(PropertyName, "RC4KeyBits"))
				return ClassFactory().ConfigVal((long) FKeyBits);
			else if (Utils.StrEquals(PropertyName, "EncryptionHandlerName"))
				return ClassFactory().ConfigVal(FEncryptionHandlerName);
			else
				return base.GetProperty(PropertyName);
		}
		
		protected override void SetProperty(string PropertyName, string PropertyValue)
		{
			if (Utils.StrEquals(PropertyName, "HardenedKeyGeneration"))
				FUseHardenedKeyGeneration = ClassFactory().ConfigBool(PropertyValue);
			else if (Utils.StrEquals(PropertyName, "RC4KeyBits"))
				FKeyBits = ClassFactory().ConfigInt(PropertyValue);
			else if (Utils.StrEquals(PropertyName, "EncryptionHandlerName"))
				FEncryptionHandlerName = PropertyValue;
			else
				base.SetProperty(PropertyName, PropertyValue);
		}
		
		/// <summary>
		/// With no sink, Cancel is left unchanged, so the load is not cancelled.
		/// </summary>
		protected override void FireDocumentLoaded(bool[] Cancel)
		{
			if (FEventSink != null)
				FEventSink.FireDocumentLoaded(Cancel);
		}
		
		protected override void Clean()
		{
			CDSEncryptor __this = this;
			base.Clean();
			__this.InitializeObject();
		}
		
		/// <summary>
		/// The crypto library and PDF security module are initialised here, before any handler is
		/// created.
		/// </summary>
		public CDSEncryptor(object AOwner, object AParams)
			: base(AOwner, AParams)
		{
			CDSEncryptor __this = this;
			if (AOwner is IElPDFEncryptorEventSink)
				FEventSink = (IElPDFEncryptorEventSink) AOwner;
			CryptoInit.Initialize();
			FPublicKeyCertificate = null;
			__this.InitializeObject();
			PDFSecurityModule.GetInstance().Activate();
		}
		
		public override void Dispose()
		{
			object Obj = FPublicKeyCertificate;
			Utils.FreeAndNil(ref Obj);
			FPublicKeyCertificate = (CCertificate) Obj;
			base.Dispose();
		}
		
		/// <summary>
		/// The path is: load, fire DocumentLoaded (which may cancel), choose a handler, apply the
		/// cipher settings, fill in the handler-specific data, then Encrypt. Saved becomes true
		/// only after Encrypt returns, so any failure closes without output.
		/// </summary>
		[Action("Encrypt")]
		public void DoEncrypt()
		{
			CDSEncryptor __this = this;
			SBPDFSecurity.TElPDFPasswordSecurityHandler PwdHandler = null;
			SBPDFSecurity.TElPDFPublicKeySecurityHandler PKHandler = null;
			bool Saved = false;
			FOutputFileBytes = Utils.EmptyBuffer();
			try
			{
				__this.LoadDocument();
				try
				{
					__this.FireDocumentLoaded();
					int HandlerKind;
					// Kind 1 is password encryption and kind 2 is certificate encryption, chosen
					// only by whether a certificate is set.
					if (FPublicKeyCertificate == null)
						HandlerKind = 1;
					else
						HandlerKind = 2;
					if (HandlerKind == 1)
					{
						PwdHandler = new SBPDFSecurity.TElPDFPasswordSecurityHandler();
						FDocument.EncryptionHandler = PwdHandler;
					}
					else
					{
						PKHandler = new SBPDFSecurity.TElPDFPublicKeySecurityHandler();
						FDocument.EncryptionHandler = PKHandler;
					}
					// Applied through FDocument.EncryptionHandler, so the same settings reach
					// whichever handler was chosen.
					__this.ApplyEncryptionAlgSettings(FDocument.EncryptionHandler);
					if (ComponentUtils.IsAssigned(PwdHandler))
					{
						// Revision 6 is forced only for algorithm 28679 with hardening enabled;
						// other cases keep the handler's default.
						if (FEncryptionAlgorithm == 28679 && FUseHardenedKeyGeneration)
							PwdHandler.RevisionNumber = 6;
						PwdHandler.UserPassword = FUserPassword;
						PwdHandler.OwnerPassword = FOwnerPassword;
						PDFUtils.SBPDFPermissions2ElPDFPermissions(FPermissions, PwdHandler.Permissions);
					}
					else if (ComponentUtils.IsAssigned(PKHandler))
					{
						// A single recipient group is created. The certificate and the permissions
						// are attached to it, and the handler name falls back to the fixed default
						// when EncryptionHandlerName is empty.
						int Index = PKHandler.AddRecipientGroup();
						if (ComponentUtils.IsAssigned(FPublicKeyCertificate))
							PKHandler[Index].AddRecipient(FPublicKeyCertificate.GetInnerObject());
						PDFUtils.SBPDFPermissions2ElPDFPermissions(FPermissions, PKHandler[Index].Permissions);
						if (!Utils.IsEmpty(FEncryptionHandlerName))
							PKHandler.CustomName = FEncryptionHandlerName;
						else
							PKHandler.CustomName = "Adobe.PPKLite";
					}
					FDocument.Encrypt();
					Saved = true;
				}
				finally
				{
					__this.CloseDocument(Saved);
					// The handlers are freed only after CloseDocument, since the document refers
					// to them until it is closed.
					object Obj = PwdHandler;
					Utils.FreeAndNil(ref Obj);
					PwdHandler = (SBPDFSecurity.TElPDFPasswordSecurityHandler) Obj;
					Obj = PKHandler;
					Utils.FreeAndNil(ref Obj);
					PKHandler = (SBPDFSecurity.TElPDFPublicKeySecurityHandler) Obj;
				}
			}
			catch (ESecureBlackboxError)
			{
				throw;
			}
			catch (System.Exception E)
			{
				ComponentUtils.WrapError(E, "Operation failed");
			}
		}

		public override CObjectBase.Factory ClassFactory()
		{
			return CDSEncryptor.Factory.Instance;
		}
		
		/// <summary>
		/// For example, algorithm 28673 with FKeyBits 40 gives 40 bits, and any other algorithm
		/// gives 0. Streams and strings get the same algorithm and key size.
		/// </summary>
		private void ApplyEncryptionAlgSettings(SBPDF.TElPDFSecurityHandler Handler)
		{
			int KeyBits;
			if (FEncryptionAlgorithm == 28673)
				KeyBits = FKeyBits;
			else
				KeyBits = 0;
			Handler.StreamEncryptionAlgorithm = FEncryptionAlgorithm;
			Handler.StringEncryptionAlgorithm = FEncryptionAlgorithm;
			Handler.StreamEncryptionKeyBits = KeyBits;
			Handler.StringEncryptionKeyBits = KeyBits;
			Handler.EncryptMetadata = FEncryptMetaData;
		}
		
		public class Factory : CGeneralStampInfo.Factory
		{
			internal static readonly Factory Instance = new Factory();
			
			public Factory() : base()
			{
			}
			
			public override Type ClassType()
			{
				return typeof(CDSEncryptor);
			}
			
			public override object CreateInstance(object AOwner, object AParams)
			{
				return new CDSEncryptor(AOwner, AParams);
			}
		}
	}
	
	/// <summary>
	/// Decryptor: opens an encrypted PDF, unlocks it with the configured password or certificate,
	/// and saves the decrypted document. The sink can supply new credentials through the Encrypted
	/// event whenever they fail.
	/// </summary>
	[ComponentInfo("PDFDecryptor", 2054, "")]
	public class CDSDecryptor : CGeneralStampInfo
	{
		protected IElPDFDecryptorEventSink FEventSink;
		/// <summary>
		/// Created in the constructor and reset by InitializeObject; Dispose frees it.
		/// </summary>
		protected CRevocationInfoList FRevocationInfos;
		protected string FPassword;
		protected CCertificate FCertificate;
		/// <summary>
		/// Memory storage built by SetupDecryption to hand FCertificate to the public-key handler.
		/// It is freed on close, on load failure and on disposal.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage FCertStorage;
		
		/// <summary>
		/// Called from Clean rather than from the constructor. It clears the password and frees the
		/// stored certificate and storage.
		/// </summary>
		private void InitializeObject()
		{
			FPassword = "";
			object Obj;
			if (FCertStorage != null)
			{
				Obj = FCertStorage;
				Utils.FreeAndNil(ref Obj);
				FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
			}
			if (FCertificate != null)
			{
				Obj = FCertificate;
				Utils.FreeAndNil(ref Obj);
				FCertificate = (CCertificate) Obj;
			}
			FRevocationInfos.InitializeObject();
		}
		
		protected override void FireDocumentLoaded(bool[] Cancel)
		{
			if (FEventSink != null)
				FEventSink.FireDocumentLoaded(Cancel);
		}
		
		protected override void Notification(string AEventType, string AMessage)
		{
			if (FEventSink != null)
				FEventSink.FireNotification(AEventType, AMessage);
		}
		
		/// <summary>
		/// IsPublicKey selects the kind of handler. Retry tells the handler that the current
		/// credentials did not work, and the handler can set Cancel to give up.
		/// </summary>
		protected void FireEncrypted(bool IsPublicKey, string IssuerSubjectDN, byte[] SerialNumber, byte[] SubjectKeyIdentifier, bool Retry, bool[] Cancel)
		{
			if (FEventSink != null)
				FEventSink.FireEncrypted(IsPublicKey, IssuerSubjectDN, SerialNumber, SubjectKeyIdentifier, Retry, Cancel);
		}
		
		/// <summary>
		/// Raised by the document during Open when it needs credentials, so decryption can already
		/// finish inside LoadDocument.
		/// </summary>
		protected void DecryptionInfoNeeded(object Sender)
		{
			CDSDecryptor __this = this;
			__this.ReadEncryptionInfo();
			__this.SetupDecryption();
		}
		
		/// <summary>
		/// If Open already decrypted the document through the callback, only the info and
		/// permissions are read. If it is still encrypted, decryption is set up and run explicitly.
		/// </summary>
		protected void CheckEncryption()
		{
			CDSDecryptor __this = this;
			if (!ComponentUtils.IsAssigned(FDocument))
				return;
			if (FDocument.Decrypted)
			{
				__this.ReadEncryptionInfo();
				__this.ReadPermissions();
			}
			else if (FDocument.Encrypted)
			{
				__this.ReadEncryptionInfo();
				__this.SetupDecryption();
				FDocument.Decrypt();
				__this.ReadPermissions();
			}
		}
		
		/// <summary>
		/// Password handlers try FPassword as the owner password first, then as the user password.
		/// Public-key handlers match FCertificate against the first recipient only. Both ask the
		/// sink through FireEncrypted and loop until the credentials work or the sink cancels.
		/// </summary>
		protected void SetupDecryption()
		{
			CDSDecryptor __this = this;
			FEncryptionInfo.ReadFromHandler(FDocument.EncryptionHandler);
			bool[] CancelRef;
			bool Cancel;
			if (FDocument.EncryptionHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
			{
				SBPDFSecurity.TElPDFPasswordSecurityHandler PwdHandler;
				PwdHandler = FDocument.EncryptionHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler;
				bool Valid;
				PwdHandler.OwnerPassword = FPassword;
				if (PwdHandler.IsOwnerPasswordValid())
					Valid = true;
				else
				{
					PwdHandler.UserPassword = FPassword;
					Valid = PwdHandler.IsUserPasswordValid();
				}
				if (Valid)
				{
					// With a valid password the event is only informational: Retry is false and
					// Cancel starts false.
					CancelRef = Utils.CreateBoolRef(false);
					__this.FireEncrypted(false, "", Utils.EmptyBuffer(), Utils.EmptyBuffer(), false, CancelRef);
				}
				else
				{
					while (!Valid)
					{
						// Cancel starts true, so a sink that does not clear it ends the loop after
						// one retry. For example, if the handler sets the correct password but
						// leaves Cancel true, Valid becomes true and the loop exits without error;
						// if there is no sink and the password is wrong, the error is raised on
						// the first pass.
						CancelRef = Utils.CreateBoolRef(true);
						__this.FireEncrypted(false, "", Utils.EmptyBuffer(), Utils.EmptyBuffer(), true, CancelRef);
						Cancel = Utils.GetBoolRef(CancelRef);
						PwdHandler.OwnerPassword = FPassword;
						if (PwdHandler.IsOwnerPasswordValid())
							Valid = true;
						else
						{
							PwdHandler.UserPassword = FPassword;
							Valid = PwdHandler.IsUserPasswordValid();
						}
						if (!Valid && Cancel)
							Utils.RaiseError(26214405, "Invalid password");
					}
				}
			}
			else if (FDocument.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler PKHandler;
				PKHandler = FDocument.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				if (PKHandler.RecipientGroupCount > 0 && PKHandler[0].RecipientInfoCount > 0)
				{
					SBPKCS7Utils.TElPKCS7Issuer Recipient = PKHandler[0].get_RecipientInfos(0);
					bool Matched = false;
					while (true)
					{
						// A usable certificate must carry a private key and match recipient 0 of
						// group 0. It is checked before the event and again after it, because the
						// handler may call SetCertificate.
						if (ComponentUtils.IsAssigned(FCertificate) && ComponentUtils.IsAssigned(FCertificate.GetInnerObject()) && FCertificate.GetInnerObject().PrivateKeyExists && PKHandler[0].RecipientInfoMatch(0, FCertificate.GetInnerObject()))
							Matched = true;
						CancelRef = Utils.CreateBoolRef(true);
						// The event fires on every pass, even when the certificate already
						// matches, with Retry set to the opposite of Matched.
						__this.FireEncrypted(true, Recipient.Issuer.SaveToDNString(), Recipient.SerialNumber, Recipient.SubjectKeyIdentifier, !Matched, CancelRef);
						Cancel = Utils.GetBoolRef(CancelRef);
						if (ComponentUtils.IsAssigned(FCertificate) && ComponentUtils.IsAssigned(FCertificate.GetInnerObject()) && FCertificate.GetInnerObject().PrivateKeyExists && PKHandler[0].RecipientInfoMatch(0, FCertificate.GetInnerObject()))
							Matched = true;
						if (Matched)
							break;
						if (Cancel)
							Utils.RaiseError(26214406, "Failed to decrypt the file");
					}
					// A fresh memory storage replaces any earlier one, and holds only the matched
					// certificate for the handler to use.
					object Obj = FCertStorage;
					Utils.FreeAndNil(ref Obj);
					FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
					FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
					if (ComponentUtils.IsAssigned(FCertificate))
						FCertStorage.Add(FCertificate.GetInnerObject(), true);
					PKHandler.CertStorage = FCertStorage;
				}
				else
					Utils.RaiseError(26214406, "Failed to decrypt the file");
			}
		}
		
		protected void ReadEncryptionInfo()
		{
			FEncryptionInfo.ReadFromHandler(FDocument.EncryptionHandler);
		}
		
		/// <summary>
		/// Only public-key handlers overwrite the permissions here, taking them from the first
		/// recipient group. Password-handler info comes from ReadEncryptionInfo alone.
		/// </summary>
		protected void ReadPermissions()
		{
			if (!FDocument.Encrypted && !FDocument.Decrypted)
				return;
			if (FDocument.EncryptionHandler is SBPDFSecurity.TElPDFPublicKeySecurityHandler)
			{
				SBPDFSecurity.TElPDFPublicKeySecurityHandler PKHandler;
				PKHandler = FDocument.EncryptionHandler as SBPDFSecurity.TElPDFPublicKeySecurityHandler;
				if (PKHandler.RecipientGroupCount > 0)
					FEncryptionInfo.Permissions = PDFUtils.ElPDFPermissions2SBPDF(PKHandler[0].Permissions);
			}
		}
		
		/// <summary>
		/// Setting both an output file and an output stream is rejected before anything is opened.
		/// After Open, a document that is neither encrypted nor already decrypted is released and
		/// refused.
		/// </summary>
		protected void LoadDocument()
		{
			CDSDecryptor __this = this;
			if (!Utils.IsEmpty(OutputFile) && OutputStream != null)
				Utils.RaiseError(1048578, "Either output filename or output stream should be specified, but not both");
			FFile = PDFUtils.OpenInputStream(FInputFile, FInputStream, FFileBytes, FTempPath, FTemporaryStreams);
			FDocument = new SBPDF.TElPDFDocument();
			object Obj;
			try
			{
				FDocument.OwnActivatedSecurityHandlers = true;
				FDocument.OnDecryptionInfoNeeded += new SBPDFCore.TSBPDFDecryptionInfoNeededEvent(DecryptionInfoNeeded);
				FDocument.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTemporaryStream);
				FDocument.PDFFile.OnCreateTemporaryStream += new SBPDFCore.TSBPDFCreateTemporaryStreamEvent(CreateTemporaryStream);
				__this.FireEvent(0, "PDFDecryptor.BeforeOpenDocument.PDFDocument", FDocument);
				FDocument.Open(FFile);
				__this.FireEvent(0, "PDFDecryptor.AfterOpenDocument.PDFDocument", FDocument);
			}
			catch (System.Exception E)
			{
				Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				__this.SaveOutput(false);
				Obj = FCertStorage;
				Utils.FreeAndNil(ref Obj);
				FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
				PDFUtils.DeleteStreams(FTemporaryStreams);
				ComponentUtils.WrapError(E, "Failed to load the file");
			}
			if (!FDocument.Encrypted && !FDocument.Decrypted)
			{
				Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				Obj = FCertStorage;
				Utils.FreeAndNil(ref Obj);
				FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
				__this.SaveOutput(false);
				PDFUtils.DeleteStreams(FTemporaryStreams);
				Utils.RaiseError(26214403, "The file is not encrypted");
			}
		}
		
		/// <summary>
		/// Same save rule as the encryptor: the output is written only if Close succeeds. The
		/// certificate storage is also freed here.
		/// </summary>
		protected void CloseDocument(bool Saved)
		{
			CDSDecryptor __this = this;
			try
			{
				try
				{
					FDocument.Close(Saved);
				}
				catch (System.Exception E)
				{
					Saved = false;
					ComponentUtils.WrapError(E, "Failed to save the file");
				}
			}
			finally
			{
				object Obj = FDocument;
				Utils.FreeAndNil(ref Obj);
				FDocument = (SBPDF.TElPDFDocument) Obj;
				Obj = FCertStorage;
				Utils.FreeAndNil(ref Obj);
				FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
				__this.SaveOutput(Saved);
				PDFUtils.DeleteStreams(FTemporaryStreams);
			}
		}
		
		public string GetPassword()
		{
			return FPassword;
		}
		
		public void SetPassword(string Value)
		{
			FPassword = Value;
		}
		
		public CCertificate GetCertificate()
		{
			return FCertificate;
		}
		
		/// <summary>
		/// Frees the previous copy and stores a new one cloned from Value. Null leaves no
		/// certificate, so public-key decryption can then succeed only if the Encrypted handler
		/// supplies one.
		/// </summary>
		public void SetCertificate(CCertificate Value)
		{
			object Obj = FCertificate;
			Utils.FreeAndNil(ref Obj);
			FCertificate = (CCertificate) Obj;
			if (ComponentUtils.IsAssigned(Value))
			{
				FCertificate = new CCertificate();
				Value.GetInnerObject().Clone(FCertificate.GetInnerObject(), true);
			}
		}
		
		public CRevocationInfoList GetRevocationInfos()
		{
			return FRevocationInfos;
		}
		
		/// <summary>
		/// Unlike the encryptor, these read-only values come from FEncryptionInfo, which reflects
		/// the document that was opened.
		/// </summary>
		protected override string GetProperty(string PropertyName)
		{
			if (Utils.StrEquals(PropertyName, "HardenedKeyGeneration"))
				return ClassFactory().ConfigVal(FEncryptionInfo.HardenedKeyGeneration);
			else if (Utils.StrEquals(PropertyName, "RC4KeyBits"))
				return ClassFactory().ConfigVal((long) FEncryptionInfo.KeyBits);
			else if (Utils.StrEquals(PropertyName, "EncryptionHandlerName"))
				return ClassFactory().ConfigVal(FEncryptionInfo.HandlerName);
			else
				return base.GetProperty(PropertyName);
		}
		
		protected override void Clean()
		{
			CDSDecryptor __this = this;
			base.Clean();
			__this.InitializeObject();
		}
		
		/// <summary>
		/// Fields are given starting values directly here, and the crypto and security modules are
		/// activated before any document is opened.
		/// </summary>
		public CDSDecryptor(object AOwner, object AParams)
			: base(AOwner, AParams)
		{
			if (AOwner is IElPDFDecryptorEventSink)
				FEventSink = (IElPDFDecryptorEventSink) AOwner;
			FRevocationInfos = new CRevocationInfoList();
			FCertStorage = null;
			FCertificate = null;
			CryptoInit.Initialize();
			PDFSecurityModule.GetInstance().Activate();
		}
		
		public override void Dispose()
		{
			object Obj = FCertificate;
			Utils.FreeAndNil(ref Obj);
			FCertificate = (CCertificate) Obj;
			Obj = FCertStorage;
			Utils.FreeAndNil(ref Obj);
			FCertStorage = (SBCustomCertStorage.TElCustomCertStorage) Obj;
			Obj = FRevocationInfos;
			Utils.FreeAndNil(ref Obj);
			FRevocationInfos = (CRevocationInfoList) Obj;
			base.Dispose();
		}
		
		/// <summary>
		/// Saved becomes true only after decryption and the DocumentLoaded event both succeed. A
		/// cancel or credential error closes the file without writing any output.
		/// </summary>
		[Action("Decrypt")]
		public void DoDecrypt()
		{
			CDSDecryptor __this = this;
			bool Saved = false;
			FOutputFileBytes = Utils.EmptyBuffer();
			__this.LoadDocument();
			try
			{
				__this.CheckEncryption();
				__this.FireDocumentLoaded();
				Saved = true;
			}
			finally
			{
				__this.CloseDocument(Saved);
			}
		}
		
		public override CObjectBase.Factory ClassFactory()
		{
			return CDSDecryptor.Factory.Instance;
		}
		
		public class Factory : CGeneralStampInfo.Factory
		{
			internal static readonly Factory Instance = new Factory();
			
			public Factory() : base()
			{
			}
			
			public override Type ClassType()
			{
				return typeof(CDSDecryptor);
			}
			
			public override object CreateInstance(object AOwner, object AParams)
			{
				return new CDSDecryptor(AOwner, AParams);
			}
		}
	}
	
	/// <summary>
	/// Carries only its element-type attribute and has no members.
	/// </summary>
	[ElementType("XMLCanonicalizationMethod")]
	public class TXMLCanonicalizationMethod
	{
		public TXMLCanonicalizationMethod()
		{
		}
	}
	
	/// <summary>
	/// Carries only its element-type attribute and has no members.
	/// </summary>
	[ElementType("XMLTextType")]
	public class TXMLTextType
	{
		public TXMLTextType()
		{
		}
	}
	
	/// <summary>
	/// Carries only its element-type attribute and has no members.
	/// </summary>
	[ElementType("XAdESCompatibilityErrors")]
	public class TXMLBESCompatibilityErrors
	{
		public TXMLBESCompatibilityErrors()
		{
		}
	}
	
	/// <summary>
	/// Carries only its element-type attribute and has no members.
	/// </summary>
	[ElementType("XMLKeyTransportMethod")]
	public class TXMLKeyTransportMethod
	{
		public TXMLKeyTransportMethod()
		{
		}
	}

	/// <summary>
	/// Typed collection of CXMLNamespace items. NewCollection and NewItem let the base collection
	/// create instances of the right types.
	/// </summary>
	[CollectionElementType("XMLNamespaceList", "XMLNamespace")]
	public class CXMLNamespaceList : TElCollection, System.Collections.IList
	{
		public override TElCollection NewCollection()
		{
			return new CXMLNamespaceList();
		}
		
		public override TElCollectionItem NewItem()
		{
			return new CXMLNamespace();
		}
		
		/// <summary>
		/// Casts the stored item, so items are expected to have come from NewItem.
		/// </summary>
		public CXMLNamespace GetNamespace(int Index)
		{
			return (CXMLNamespace) GetItem(Index);
		}
		
		public CXMLNamespaceList() : base()
		{
		}
		
		public override void Dispose()
		{
			base.Dispose();
		}
		
		/// <summary>
		/// Destinations of any other collection type are rejected before the base copy runs.
		/// </summary>
		public override void Clone(TElCollection Dest)
		{
			if (!(Dest is CXMLNamespaceList))
				Utils.RaiseInvalidParameter();
			base.Clone(Dest);
		}
	}
}
