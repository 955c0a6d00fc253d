/*
 * Gives public code a read-only view of a PDF's encryption settings and defines the event-argument
 * and exception types used by the PDF components. PDFDocumentInfo wraps a PdfEncryptionInfo and
 * turns the internal SecureBlackboxErrorBase into the public exception type on each property read.
 * PdfEncryptionInfo is filled by SetEncryptionInfo from the document's security handler, which the
 * decryptor calls while checking credentials. Its Permissions may later be overwritten from
 * public-key recipient data. The event-argument classes carry values set through internal fields;
 * only DocumentLoaded's Cancel and the intercept Charset have public setters.
 */
namespace nsoftware.SecureBlackbox {
    using System;
    using Core;
    
    public class PDFDocumentInfo : ICloneable, IDisposable, IDesignerProperties {
        /// <summary>
        /// Either created by the public constructor or shared with the component through the
        /// internal one; Unwrap returns this same object.
        /// </summary>
        private PdfEncryptionInfo obj;
        
        public PDFDocumentInfo() {
            obj = new PdfEncryptionInfo();
        }
        
        /// <summary>
        /// Keeps the passed object itself, so values read later follow any changes the component
        /// makes to it.
        /// </summary>
        internal PDFDocumentInfo(PdfEncryptionInfo obj) {
            this.obj = obj;
        }
        
        internal PdfEncryptionInfo Unwrap() {
            return obj;
        }
        
        [System.ComponentModel.DefaultValue("")]
        public string EncryptionAlgorithm {
            get {
                try {
                    return obj.GetAlgorithmName();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        [System.ComponentModel.DefaultValue(PDFEncryptionTypes.petPassword)]
        public PDFEncryptionTypes EncryptionType {
            get {
                try {
                    // HandlerKind is cast straight to the enum: 0 after Reset, 1 for a password
                    // handler and 2 for any other handler.
                    return (PDFEncryptionTypes) (obj.GetHandlerKind());
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        [System.ComponentModel.DefaultValue(true)]
        public bool MetadataEncrypted {
            get {
                try {
                    return obj.GetMetadataEncrypted();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        [System.ComponentModel.DefaultValue(0)]
        public int Permissions {
            get {
                try {
                    return obj.GetPermissions();
                }
                catch (SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        
        public void Dispose() {
            if (obj != null) {
                ((IDisposable) obj).Dispose();
            }
            obj = null;
        }
        
        public object Clone() {
            return new PDFDocumentInfo((PdfEncryptionInfo) obj.CloneObject());
        }
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps() {
            // The designer hooks defer to the wrapped object when it implements
            // IDesignerProperties; otherwise no properties are listed and serialization is
            // declined.
            if ((object) obj is IDesignerProperties) {
                return ((IDesignerProperties) (object) obj).GetDescriptiveProps();
            }
            return new string[0];
        }
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool GetShouldSerialize() {
            return ((object) obj is IDesignerProperties) && ((IDesignerProperties) (object) obj).GetShouldSerialize();
        }
    }
}
namespace Core {
    /// <summary>
    /// Plain holder of encryption read-outs; its public fields are set directly by
    /// SetEncryptionInfo and by the decryptor's ApplyPermissions.
    /// </summary>
    public class PdfEncryptionInfo : CloneableItem {
        public ProviderSettings Owner;
        /// <summary>
        /// 0 when no handler is known, 1 for a password handler, 2 for any other handler.
        /// </summary>
        public int HandlerKind;
        public int StreamAlgorithm;
        public bool EncryptMetadata;
        /// <summary>
        /// Filled only when StreamAlgorithm is 28673; 0 otherwise.
        /// </summary>
        public int StreamKeyBits;
        public string CustomName;
        public bool IsRevision6;
        public int Permissions;
        
        /// <summary>
        /// Clears every field except Owner; StreamAlgorithm is set to 32767 rather than 0.
        /// </summary>
        public void Reset() {
            this.HandlerKind = 0;
            this.EncryptMetadata = false;
            this.Permissions = 0;
            this.StreamAlgorithm = 32767;
            this.StreamKeyBits = 0;
            this.CustomName = "";
            this.IsRevision6 = false;
        }
        
        /// <summary>
        /// A null handler resets everything. Otherwise the kind, metadata flag, algorithm and
        /// custom name are copied; key bits are copied only for algorithm 28673 and permissions
        /// only for a password handler. For other handlers Permissions keeps its old value until
        /// ApplyPermissions replaces it. Example: a password handler with algorithm 28679 and
        /// RevisionNumber 6 gives HandlerKind 1, StreamKeyBits 0 and IsRevision6 true.
        /// </summary>
        public void SetEncryptionInfo(Pdf.TElPDFSecurityHandler Handler) {
            if (Handler == null) {
                this.Reset();
            }
            else {
                if (Handler is SBPDFSecurity.TElPDFPasswordSecurityHandler) {
                    this.HandlerKind = 1;
                }
                else {
                    this.HandlerKind = 2;
                }
                this.EncryptMetadata = Handler.EncryptMetadata;
                this.StreamAlgorithm = Handler.StreamEncryptionAlgorithm;
                if (this.StreamAlgorithm == 28673) {
                    this.StreamKeyBits = Handler.StreamEncryptionKeyBits;
                }
                else {
                    this.StreamKeyBits = 0;
                }
                this.CustomName = Handler.CustomName;
                if ((this.StreamAlgorithm == 28679) && (Handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)) {
                    this.IsRevision6 = (Handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6;
                }
                else {
                    this.IsRevision6 = true;
                }
                if (Handler is SBPDFSecurity.TElPDFPasswordSecurityHandler) {
                    this.Permissions = PdfOptionHelper.LoadPermissions((Handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).Permissions);
                }
            }
        }
        
        public override CloneableItem NewInstance() {
            CloneableItem result = new PdfEncryptionInfo();
            return result;
        }
        
        public override void CopyFrom(CloneableItem source) {
            if (!(source is PdfEncryptionInfo)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
        }
        
        public PdfEncryptionInfo() {
            Owner = null;
            this.Reset();
        }

        public override void DisposeManaged() {
            base.DisposeManaged();
        }
        
        public int GetHandlerKind() {
            int result = HandlerKind;
            return result;
        }
        
        /// <summary>
        /// Only algorithm 29956 is named here, as AES256-GCM; every other value, including 32767
        /// after Reset, is named by CryptoHelpers.
        /// </summary>
        public string GetAlgorithmName() {
            string result;
            if (StreamAlgorithm == 29956) {
                result = "AES256-GCM";
            }
            else {
                result = CryptoHelpers.GetSymmetricAlgorithmName(StreamAlgorithm);
            }
            return result;
        }
        
        public bool GetMetadataEncrypted() {
            bool result = EncryptMetadata;
            return result;
        }
        
        public int GetPermissions() {
            int result = Permissions;
            return result;
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    using System.Runtime.InteropServices;
    
    [ComVisible(false)]
    public class AboutPDFDecryptorTypeEditor : Core.TypeEditorBase {
        public AboutPDFDecryptorTypeEditor() {
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;
    
    [Serializable]
    public class SecureBlackboxPDFEncryptorException : SecureBlackboxException {
        public SecureBlackboxPDFEncryptorException()
        {
        }
        public SecureBlackboxPDFEncryptorException(string msg) : base(msg)
        {
        }
        public SecureBlackboxPDFEncryptorException(string msg, Exception e) : base(msg, e)
        {
        }
        internal SecureBlackboxPDFEncryptorException(Core.SecureBlackboxErrorBase e) : base(e)
        {
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;

    /// <summary>
    /// OpId, Id and Obj are read-only to handlers and filled through the internal fields; Charset
    /// is the one value a handler can change.
    /// </summary>
    public class PDFEncryptorSupercoreInterceptEventArgs : EventArgs {
        internal string _charset;
        internal int _opId;
        internal string _id;
        internal object _obj;
        
        public int OpId {
            get {
                return _opId;
            }
        }
        
        public string Id {
            get {
                return _id;
            }
        }
        
        public object Obj {
            get {
                return _obj;
            }
        }
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    
    /// <summary>
    /// Cancel is the one value a handler can write; Charset and _Cancel are reachable only inside
    /// the assembly.
    /// </summary>
    public class PDFEncryptorDocumentLoadedEventArgs : EventArgs {
        internal string Charset;
        internal bool _Cancel;
        
        public bool Cancel {
            get {
                return _Cancel;
            }
            set {
                _Cancel = value;
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    
    public class PDFEncryptorErrorEventArgs : EventArgs {
        internal string Charset;
        internal int _ErrorCode;
        internal string _Description;
        
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }
        
        public string Description {
            get {
                return _Description;
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    
    public class PDFEncryptorNotificationEventArgs : EventArgs {
        internal string Charset;
        internal string _EventID;
        internal string _EventParam;
        
        public string EventID {
            get {
                return _EventID;
            }
        }
        
        public string EventParam {
            get {
                return _EventParam;
            }
        }
    }
}
namespace nsoftware.SecureBlackbox {
    using System;
    
    public class PDFEncryptorAsyncCompletedEventArgs : EventArgs {
        internal int _ErrorCode;
        internal string _Description;
        
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }
        
        public string Description {
            get {
                return _Description;
            }
        }
    }
}
