/*
 * Shared groundwork for components that load a PDF from a path or stream, change it, and write the
 * result to a path or stream. A subclass opens FPDFDocument over WorkingStream and later calls
 * FinalizeDocument. That saves WorkingStream to the output, stores the returned bytes in
 * DerivedKeyData and releases the stream. The PDF library gets its temporary streams from
 * HandleCreateTemporaryStream, and each temp file made there is listed in FTempFiles so the reset,
 * close and dispose paths can delete it. Config names about the open document, and TempPath, are
 * answered here before falling back to the parent.
 */
namespace Core {
    using System;
    using System.IO;
    
    public abstract class PdfProcessorBase : ProviderSettings {
        /// <summary>
        /// Null while no document is open: the config getters then return empty strings, and the
        /// setters for document values throw.
        /// </summary>
        protected internal Pdf.TElPDFDocument FPDFDocument;
        protected internal Stream WorkingStream;
        /// <summary>
        /// Replaced with a fresh object on every ResetDocumentState and filled from the security
        /// handler by subclass code.
        /// </summary>
        protected internal PdfEncryptionInfo EncryptionInfo;
        protected internal string InputPath;
        protected internal string OutputPath;
        protected internal Stream InputStreamData;
        protected internal Stream OutputStreamData;
        protected internal byte[] PasswordData;
        /// <summary>
        /// Holds whatever StreamUtils.SaveStreamData returns when FinalizeDocument saves;
        /// ResetDocumentState leaves it unchanged.
        /// </summary>
        protected internal byte[] DerivedKeyData;
        /// <summary>
        /// Empty means temporary streams are kept in memory; otherwise temp files are created in
        /// this directory.
        /// </summary>
        protected internal string TempDirectory;
        protected internal SBStringList.TElStringList FTempFiles;
        protected internal abstract void RaiseDocumentLoaded(bool[] cancel);
        
        /// <summary>
        /// Releases the open document and working stream, installs a new EncryptionInfo, forgets
        /// the input and output locations and deletes recorded temp files. The input and output
        /// streams are only dereferenced, not released, and PasswordData and DerivedKeyData are
        /// kept.
        /// </summary>
        internal void ResetDocumentState() {
            object tmpVar;
            tmpVar = EncryptionInfo;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            EncryptionInfo = (PdfEncryptionInfo) tmpVar;
            EncryptionInfo = new PdfEncryptionInfo();
            tmpVar = FPDFDocument;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            FPDFDocument = (Pdf.TElPDFDocument) tmpVar;
            tmpVar = WorkingStream;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            WorkingStream = (Stream) tmpVar;
            InputPath = "";
            OutputPath = "";
            InputStreamData = null;
            OutputStreamData = null;
            TempDirectory = "";
            PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
        }
        /// <summary>
        /// Example: after a successful Decrypt, save is true, so the working stream is written to
        /// OutputPath or OutputStreamData and DerivedKeyData receives the result. With save false
        /// nothing is written. WorkingStream is released in both cases, which is why CloseDocument
        /// calls this only after the document is closed.
        /// </summary>
        protected internal void FinalizeDocument(bool save) {
            if (save) {
                DerivedKeyData = StreamUtils.SaveStreamData(WorkingStream, OutputPath, OutputStreamData, TempDirectory);
            }
            object tmpVar;
            tmpVar = WorkingStream;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            WorkingStream = (Stream) tmpVar;
        }
        /// <summary>
        /// The cancel flag starts false and the owner may set it in the DocumentLoaded event. A set
        /// flag throws 1048582, which in Decrypt happens before the result is committed, so nothing
        /// is saved.
        /// </summary>
        protected internal void NotifyDocumentLoaded() {
            RaiseNotification("DocumentLoaded", "");
            bool cancel = false;
            bool[] cancelFlag = ValueUtilities.PackBool(cancel);
            RaiseDocumentLoaded(cancelFlag);
            cancel = ValueUtilities.UnpackBool(cancelFlag);
            if (cancel) {
                ValueUtilities.ThrowWithCode(1048582, "Cancelled by the user");
            }
        }
        /// <summary>
        /// Both branches set freeOnClose to true, handing the stream's lifetime to the caller of
        /// this hook. With a TempDirectory, the generated path is recorded in FTempFiles before the
        /// file stream opens, so later cleanup deletes it.
        /// </summary>
        protected internal void HandleCreateTemporaryStream(object sender, ref Stream stream, ref bool freeOnClose) {
            if (ValueUtilities.IsNullOrEmptyString(TempDirectory)) {
                stream = new MemoryStream();
                freeOnClose = true;
            }
            else {
                string tmp = PdfOptionHelper.GenerateTempFilePath(TempDirectory);
                FTempFiles.Add(tmp);
                stream = StreamUtils.CreateReadWriteStream(tmp);
                freeOnClose = true;
            }
        }
        /// <summary>
        /// Does nothing here; subclasses override it to forward notifications to their owner.
        /// </summary>
        protected internal virtual void RaiseNotification(string eventId, string eventParam) {
        }
        public string GetInputPath() {
            string result = InputPath;
            return result;
        }
        public void SetInputPath(string value) {
            InputPath = value;
        }
        public Stream GetInputStream() {
            Stream result = InputStreamData;
            return result;
        }
        public void SetInputStream(Stream value) {
            InputStreamData = value;
        }
        public byte[] GetPasswordBytes() {
            byte[] result = PasswordData;
            return result;
        }
        public void SetPasswordBytes(byte[] value) {
            PasswordData = ValueUtilities.CloneBytes(value);
        }
        public string GetOutputPath() {
            string result = OutputPath;
            return result;
        }
        public void SetOutputPath(string value) {
            OutputPath = value;
        }
        public Stream GetOutputStream() {
            Stream result = OutputStreamData;
            return result;
        }
        public void SetOutputStream(Stream value) {
            OutputStreamData = value;
        }
        public byte[] GetDerivedKey() {
            byte[] result = DerivedKeyData;
            return result;
        }
        public PdfEncryptionInfo GetEncryptionInfo() {
            PdfEncryptionInfo result = EncryptionInfo;
            return result;
        }
        /// <summary>
        /// Names starting with PageInfo or EmptySignatureField are passed, full name included, to
        /// helpers that read from the open document.
        /// </summary>
        protected internal override string GetConfig(string name) {
            string result;
            if (SBStrUtils.__Global.StringStartsWith(name, "PageInfo", true)) {
                result = PdfOptionHelper.GetPageInfoConfigProp(this.FPDFDocument,name);
            }
            else if (SBStrUtils.__Global.StringStartsWith(name, "EmptySignatureField", true)) {
                result = PdfOptionHelper.GetEmptySignatureFieldConfigProp(this.FPDFDocument,name);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name,"XMPMetadataContent")) {
                // Without an open document the value is an empty string rather than an error.
                if (FPDFDocument == null) {
                    result = GetConverter().FormatString("");
                }
                else {
                    result = GetConverter().FormatBytes(FPDFDocument.XMPMetadataContent);
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name,"DocumentVersion")) {
                if (FPDFDocument == null) {
                    result = GetConverter().FormatString("");
                }
                else {
                    result = GetConverter().FormatString(PdfOptionHelper.FormatVersion(FPDFDocument.DocumentVersion));
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name,"TempPath")) {
                result = GetConverter().FormatString(TempDirectory);
            }
            else {
                result = base.GetConfig(name);
            }
            return result;
        }
        /// <summary>
        /// Document values can be set only while a document is open, otherwise error 1048579 is
        /// thrown. TempPath can be set at any time and affects temp streams created afterwards.
        /// </summary>
        protected internal override void SetConfig(string name, string value) {
            if (ValueUtilities.EqualsIgnoreCase(name,"XMPMetadataContent")) {
                if (StreamUtils.IsNotNull(FPDFDocument)) {
                    FPDFDocument.XMPMetadataContent = GetConverter().ParseBytesValue(value);
                }
                else {
                    throw new SecureBlackboxErrorBase(1048579, "The document is not opened");
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name,"DocumentVersion")) {
                if (StreamUtils.IsNotNull(FPDFDocument)) {
                    FPDFDocument.DocumentVersion = PdfOptionHelper.ParseVersion(GetConverter().FormatRaw(value));
                }
                else {
                    throw new SecureBlackboxErrorBase(1048579, "The document is not opened");
                }
            }
            else if (ValueUtilities.EqualsIgnoreCase(name,"TempPath")) {
                TempDirectory = GetConverter().FormatRaw(value);
            }
            else {
                base.SetConfig(name, value);
            }
        }
        protected internal override void ClearState() {
            base.ClearState();
            this.ResetDocumentState();
        }
        /// <summary>
        /// FTempFiles must exist before ResetDocumentState runs, because that method passes the
        /// list to DeleteTemporaryFiles.
        /// </summary>
        public PdfProcessorBase(object owner, object options) : base(owner, options) {
            FPDFDocument = null;
            WorkingStream = null;
            EncryptionInfo = null;
            FTempFiles = new SBStringList.TElStringList();
            this.ResetDocumentState();
        }
        /// <summary>
        /// Temp files are deleted before the list holding their paths is released, because the list
        /// is what names them.
        /// </summary>
        public override void DisposeManaged() {
            object tmpVar;
            tmpVar = FPDFDocument;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            FPDFDocument = (Pdf.TElPDFDocument) tmpVar;
            tmpVar = EncryptionInfo;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            EncryptionInfo = (PdfEncryptionInfo) tmpVar;
            PdfOptionHelper.DeleteTemporaryFiles(FTempFiles);
            tmpVar = FTempFiles;
            ValueUtilities.DisposeAndNull(ref tmpVar);
            FTempFiles = (SBStringList.TElStringList) tmpVar;
            base.DisposeManaged();
        }
        
        public static void RegisterFactory() {
            RegisterType(PdfProcessorFactory.DefaultInstance);
        }
        
        public static void UnregisterFactory() {
            UnregisterType(PdfProcessorFactory.DefaultInstance);
        }

        public static void RegisterType(ComponentBase.ValueConverter converter) {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }
        
        public static void UnregisterType(ComponentBase.ValueConverter converter) {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        public string InputFileName {
            get {
                return this.GetInputPath();
            }
            set {
                this.SetInputPath(value);
            }
        }
        public Stream InputStream {
            get {
                return this.GetInputStream();
            }
            set {
                this.SetInputStream(value);
            }
        }
        public byte[] PasswordBytes {
            get {
                return this.GetPasswordBytes();
            }
            set {
                this.SetPasswordBytes(value);
            }
        }
        public string OutputFileName {
            get {
                return this.GetOutputPath();
            }
            set {
                this.SetOutputPath(value);
            }
        }
        public Stream OutputStream {
            get {
                return this.GetOutputStream();
            }
            set {
                this.SetOutputStream(value);
            }
        }
        public byte[] DerivedKey {
            get {
                return this.GetDerivedKey();
            }
        }
        
        /// <summary>
        /// DefaultInstance doubles as the value converter. CreateComponent throws because
        /// PdfProcessorBase cannot be created on its own.
        /// </summary>
        public class PdfProcessorFactory : ProviderSettings.ProviderFactory {
            public static readonly PdfProcessorBase.PdfProcessorFactory DefaultInstance;
            
            protected internal PdfProcessorFactory() {
            }
            
            static PdfProcessorFactory() {
                DefaultInstance = new PdfProcessorBase.PdfProcessorFactory();
            }
            
            public override Type GetComponentType() {
                return typeof(PdfProcessorBase);
            }
            
            public override object CreateComponent(object owner, object options) {
                throw new Exception("abstract method");
            }
            
            public override void Open2() {
                PdfProcessorBase.RegisterType(this);
            }
            
            public override void Close2() {
                PdfProcessorBase.UnregisterType(this);
            }
        }
        
        public override ComponentBase.ValueConverter GetConverter() {
            return PdfProcessorBase.PdfProcessorFactory.DefaultInstance;
        }
    }
}
