/*
 * Exposes a PDF signing and validation component: Pdfsigner keeps a wrapped object in obj that
 * does the document work, and this file turns it into a designer-friendly Component with typed
 * properties, forwarding methods and .NET events. The constructor creates obj, seeds it with the
 * same defaults the DefaultValue attributes advertise, and then runs one of several license
 * checks. Every public method runs a one-time key step guarded by rtk_pass, forwards to obj, and
 * rewraps any sbx220w.zi failure. Callbacks arrive through the public Fire methods, which fill the
 * matching EventArgs class, run the handlers (on InvokeThrough's thread when that control requires
 * it) and return handler-writable values through single-element arrays. A handler that throws is
 * reported to OnError, and its exception is passed to obj instead of escaping.
 */
using System;
using System.Runtime;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;


using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
    #region Event Arg Classes
    /// <summary>
    /// Arguments for OnSupercoreIntercept. As in the other argument classes in this file, a
    /// Pdfsigner Fire method writes the values straight into the public underscore fields, and
    /// handlers read them through get-only properties. This class has no property a handler can
    /// change, so nothing is returned to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerSupercoreInterceptEventArgs : EventArgs {
        
        /// <summary>
        /// Operation code passed unchanged from FireSupercoreIntercept's opId; no meaning is
        /// attached to its values in this file.
        /// </summary>
        public int OpId {
            get { return _opId; }
        }
        /// <summary>
        /// Public and writable even though OpId is get-only, which is how FireSupercoreIntercept
        /// fills it. Every underscore field in this file is public for the same reason: the Fire
        /// methods set them directly.
        /// </summary>
        public int _opId;
        
        public string Id {
            get { return _id; }
        }
        public string _id;
        
        /// <summary>
        /// The sbbObj reference from FireSupercoreIntercept, stored as-is and typed Object, so a
        /// handler must cast it before using it.
        /// </summary>
        public Object Obj {
            get { return _obj; }
        }
        public Object _obj;

        /// <summary>
        /// Private backing field for Charset. The same Charset pair is repeated in every argument
        /// class here.
        /// </summary>
        private string charset;
        /// <summary>
        /// Set by each Fire method from obj just before the handlers run. Nothing in Pdfsigner
        /// reads it back after the handlers return.
        /// </summary>
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnChainElementDownload. Kind and the three strings are inputs. Action is the
    /// one value a handler may change, and FireChainElementDownload copies it back to its caller
    /// through action[0] once all handlers have run.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerChainElementDownloadEventArgs : EventArgs {
        
        /// <summary>
        /// The kind of the chain element.
        /// </summary>
        public int Kind {
            get { return _Kind; }
        }
        /// <summary>
        /// The initializer is only a placeholder: the Fire method always overwrites it with the
        /// caller's kind before any handler sees the object. The same holds for every initialized
        /// underscore field in this file.
        /// </summary>
        public int _Kind = 0;
        
        /// <summary>
        /// RDN of the certificate's subject.
        /// </summary>
        public string CertRDN {
            get { return _CertRDN; }
        }
        public string _CertRDN;
        
        /// <summary>
        /// RDN of the CA certificate's subject.
        /// </summary>
        public string CACertRDN {
            get { return _CACertRDN; }
        }
        public string _CACertRDN;
        
        /// <summary>
        /// The CA certificate location.
        /// </summary>
        public string Location {
            // Where the CA certificate may be fetched from, passed through from the caller as a
            // string without any parsing here.
            get { return _Location; }
        }
        public string _Location;
        
        /// <summary>
        /// The action to take.
        /// </summary>
        public int Action {
            // Writable so a handler can choose the action. The int is passed back as-is with no
            // range check in this class.
            get { return _Action; }
            set { _Action = value; }
        }
        /// <summary>
        /// Seeded from action[0] and copied back into action[0] by FireChainElementDownload. The
        /// copy-back follows the catch block, so it happens even when a handler has thrown.
        /// </summary>
        public int _Action = 0;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnChainElementNeeded. Every property is get-only and FireChainElementNeeded
    /// copies nothing back, so a handler learns which element is missing but cannot supply it
    /// through this object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerChainElementNeededEventArgs : EventArgs {
        
        /// <summary>
        /// The kind of the chain element.
        /// </summary>
        public int Kind {
            get { return _Kind; }
        }
        public int _Kind = 0;
        
        /// <summary>
        /// RDN of the certificate's subject.
        /// </summary>
        public string CertRDN {
            get { return _CertRDN; }
        }
        public string _CertRDN;
        
        /// <summary>
        /// RDN of the certificate's issuer.
        /// </summary>
        public string CACertRDN {
            get { return _CACertRDN; }
        }
        public string _CACertRDN;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnChainValidated, a pure report. Index, SubjectRDN and both result codes come
    /// straight from FireChainValidated's parameters, and no value is returned to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerChainValidatedEventArgs : EventArgs {
        
        /// <summary>
        /// Position of the certificate in the chain.
        /// </summary>
        public int Index {
            get { return _Index; }
        }
        public int _Index = 0;
        
        /// <summary>
        /// RDN of the certificate's subject.
        /// </summary>
        public string SubjectRDN {
            get { return _SubjectRDN; }
        }
        public string _SubjectRDN;
        
        /// <summary>
        /// The certificate validation result.
        /// </summary>
        public int ValidationResult {
            // Raw integer result from the caller; this file defines no named values for it.
            // ValidationDetails below is also passed through unchanged.
            get { return _ValidationResult; }
        }
        public int _ValidationResult = 0;
        
        /// <summary>
        /// Detailed information on the validation result.
        /// </summary>
        public int ValidationDetails {
            get { return _ValidationDetails; }
        }
        public int _ValidationDetails = 0;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnChainValidationProgress. EventKind is a string code rather than an int.
    /// Action works as in the download event: it is seeded from action[0], readable and writable by
    /// handlers, and copied back to action[0] afterwards.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerChainValidationProgressEventArgs : EventArgs {
        
        /// <summary>
        /// Code that specifies the current stage of the validation procedure.
        /// </summary>
        public string EventKind {
            get { return _EventKind; }
        }
        public string _EventKind;
        
        /// <summary>
        /// RDN of the certificate's subject.
        /// </summary>
        public string CertRDN {
            get { return _CertRDN; }
        }
        public string _CertRDN;
        
        /// <summary>
        /// RDN of the certificate's issuer.
        /// </summary>
        public string CACertRDN {
            get { return _CACertRDN; }
        }
        public string _CACertRDN;
        
        /// <summary>
        /// The actions to take.
        /// </summary>
        public int Action {
            // The same argument object is passed to every attached handler, so the value left
            // after the last handler runs is what returns to the caller.
            get { return _Action; }
            set { _Action = value; }
        }
        public int _Action = 0;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnDocumentLoaded. Apart from Charset, its only member is the writable Cancel
    /// flag.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerDocumentLoadedEventArgs : EventArgs {
        
        /// <summary>
        /// Set this parameter to true to cancel the document opening operation.
        /// </summary>
        public bool Cancel {
            // Starts from whatever the caller placed in cancel[0], not necessarily false.
            // FireDocumentLoaded writes the final value back to cancel[0], so a handler that
            // leaves it alone passes the caller's value through unchanged.
            get { return _Cancel; }
            set { _Cancel = value; }
        }
        public bool _Cancel = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnEncrypted. Five inputs describe how the document was encrypted and whether
    /// more credentials are needed. SkipThis is the only value a handler can set, and FireEncrypted
    /// returns it through skipThis[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerEncryptedEventArgs : EventArgs {
        
        /// <summary>
        /// True if a certificate was used to encrypt the document, false otherwise.
        /// </summary>
        public bool CertUsed {
            get { return _CertUsed; }
        }
        public bool _CertUsed = false;
        
        /// <summary>
        /// RDN of the recipient certificate's issuer, if asymmetric encryption was used.
        /// </summary>
        public string IssuerRDN {
            get { return _IssuerRDN; }
        }
        public string _IssuerRDN;
        
        /// <summary>
        /// Serial number of the recipient certificate, if asymmetric encryption was used.
        /// </summary>
        public byte[] SerialNumber {
            // This is the caller's array itself: FireEncrypted assigns the reference without
            // copying, so a handler that edits these bytes also edits the caller's array. The same
            // holds for SubjectKeyID and for the byte-array members of the signature, timestamp
            // and TLS argument classes below.
            get { return _SerialNumber; }
        }
        public byte[] _SerialNumber;
        
        /// <summary>
        /// Subject key identifier of the recipient certificate, if available and if asymmetric encryption was used.
        /// </summary>
        public byte[] SubjectKeyID {
            get { return _SubjectKeyID; }
        }
        public byte[] _SubjectKeyID;
        
        /// <summary>
        /// True if additional credentials, such as a decryption certificate or a password, are required to open the document. In this case, set the DecryptionCertificate or Password properties to the correct value.
        /// </summary>
        public bool NeedCredential {
            // Only a flag. The credentials themselves go on the Pdfsigner's DecryptionCertificate
            // or Password properties, which a handler can reach through the sender argument.
            get { return _NeedCredential; }
        }
        public bool _NeedCredential = false;
        
        /// <summary>
        /// Set this parameter to True to abandon the attempt to open the PDF document.
        /// </summary>
        public bool SkipThis {
            // Seeded from the caller's value rather than from false, and returned through
            // skipThis[0] after the handlers run.
            get { return _SkipThis; }
            set { _SkipThis = value; }
        }
        public bool _SkipThis = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnError. FireError builds them, and so does the catch block of every other
    /// Fire method, which fills ErrorCode and Description from the wrapped exception.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerErrorEventArgs : EventArgs {
        
        /// <summary>
        /// A code identifying this particular error.
        /// </summary>
        public int ErrorCode {
            // Plain int; no codes are defined in this file. Handler failures caught by the Fire
            // methods are wrapped with -1 before their code is read into this field.
            get { return _ErrorCode; }
        }
        public int _ErrorCode = 0;
        
        /// <summary>
        /// A description of the error.
        /// </summary>
        public string Description {
            get { return _Description; }
        }
        public string _Description;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnExternalDecrypt. The operation id, algorithm, parameters and encrypted input
    /// are fixed. Data is where a handler puts the result, and FireExternalDecrypt hands it back
    /// through data[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerExternalDecryptEventArgs : EventArgs {
        
        /// <summary>
        /// The external decryption operation's unique ID.
        /// </summary>
        public string OperationId {
            get { return _OperationId; }
        }
        public string _OperationId;
        
        /// <summary>
        /// The decryption algorithm.
        /// </summary>
        public string Algorithm {
            get { return _Algorithm; }
        }
        public string _Algorithm;
        
        /// <summary>
        /// Additional parameters of the decryption algorithm, if required.
        /// </summary>
        public string Pars {
            get { return _Pars; }
        }
        public string _Pars;
        
        /// <summary>
        /// The data to be decrypted.
        /// </summary>
        public string EncryptedData {
            // A string, not a byte array; this class does not define any encoding for binary
            // content.
            get { return _EncryptedData; }
        }
        public string _EncryptedData;
        
        /// <summary>
        /// The decrypted data.
        /// </summary>
        public string Data {
            // Seeded from data[0], so if no handler assigns it, the caller gets its own value
            // back. If no handler is attached at all, data[0] is never touched.
            get { return _Data; }
            set { _Data = value; }
        }
        public string _Data;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnExternalSign, the counterpart of the decrypt event. The handler receives
    /// Data, HashAlgorithm and Pars and stores its result in SignedData, which FireExternalSign
    /// copies back to signedData[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerExternalSignEventArgs : EventArgs {
        
        /// <summary>
        /// The external signing operation's unique ID.
        /// </summary>
        public string OperationId {
            get { return _OperationId; }
        }
        public string _OperationId;
        
        /// <summary>
        /// Specifies a hashing algorithm to hash and sign data with.
        /// </summary>
        public string HashAlgorithm {
            get { return _HashAlgorithm; }
        }
        public string _HashAlgorithm;
        
        /// <summary>
        /// Additional parameters of the signature algorithm, if required.
        /// </summary>
        public string Pars {
            get { return _Pars; }
        }
        public string _Pars;
        
        /// <summary>
        /// The data to be signed.
        /// </summary>
        public string Data {
            // String input; as with EncryptedData above, its encoding is not defined in this
            // class.
            get { return _Data; }
        }
        public string _Data;
        
        /// <summary>
        /// Signature computed from Data.
        /// </summary>
        public string SignedData {
            // Starts as signedData[0] and is returned there after the handlers run, even if one of
            // them threw.
            get { return _SignedData; }
            set { _SignedData = value; }
        }
        public string _SignedData;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnNotification: two strings passed through from FireNotification, with nothing
    /// returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerNotificationEventArgs : EventArgs {
        
        /// <summary>
        /// An event ID that specifies a control flow event that has occurred.
        /// </summary>
        public string EventID {
            get { return _EventID; }
        }
        public string _EventID;
        
        /// <summary>
        /// Additional event details.
        /// </summary>
        public string EventParam {
            get { return _EventParam; }
        }
        public string _EventParam;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnPreRenderWidget. Its two writable flags are seeded from addAnother[0] and
    /// resetAnother[0] and written back to them by FirePreRenderWidget.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerPreRenderWidgetEventArgs : EventArgs {
        
        /// <summary>
        /// Set to true in the event handler to instruct the component to add another widget to the document.
        /// </summary>
        public bool AddAnother {
            // The two flags are independent; this class does not stop a handler from setting both.
            get { return _AddAnother; }
            set { _AddAnother = value; }
        }
        public bool _AddAnother = false;
        
        /// <summary>
        /// Set to True in the event handler to add the new widget but not the new signature field to the document.
        /// </summary>
        public bool ResetAnother {
            get { return _ResetAnother; }
            set { _ResetAnother = value; }
        }
        public bool _ResetAnother = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnSignatureFound. Index and the certificate identifiers describe the signature
    /// about to be checked. ValidateSignature and ValidateChain let a handler turn either check
    /// off, and FireSignatureFound copies both back to the caller's arrays.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerSignatureFoundEventArgs : EventArgs {
        
        /// <summary>
        /// Position (index) of the signature in the signature collection.
        /// </summary>
        public int Index {
            get { return _Index; }
        }
        public int _Index = 0;
        
        /// <summary>
        /// RDN of the signing certificate's issuer.
        /// </summary>
        public string IssuerRDN {
            get { return _IssuerRDN; }
        }
        public string _IssuerRDN;
        
        /// <summary>
        /// Serial number of the signing certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SerialNumber {
            // The caller decides what is passed here; this class does not replace null with an
            // empty array.
            get { return _SerialNumber; }
        }
        public byte[] _SerialNumber;
        
        /// <summary>
        /// Subject key identifier (SKID) of the signing certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SubjectKeyID {
            get { return _SubjectKeyID; }
        }
        public byte[] _SubjectKeyID;
        
        /// <summary>
        /// True if the component could locate the certificate, false otherwise.
        /// </summary>
        public bool CertFound {
            get { return _CertFound; }
        }
        public bool _CertFound = false;
        
        /// <summary>
        /// Set to False to skip signature validation.
        /// </summary>
        public bool ValidateSignature {
            get { return _ValidateSignature; }
            set { _ValidateSignature = value; }
        }
        /// <summary>
        /// The false initializer is overwritten from validateSignature[0] before the handlers run,
        /// so the starting value a handler sees is the caller's, not false.
        /// </summary>
        public bool _ValidateSignature = false;
        
        /// <summary>
        /// Set to False to skip signature chain validation.
        /// </summary>
        public bool ValidateChain {
            get { return _ValidateChain; }
            set { _ValidateChain = value; }
        }
        public bool _ValidateChain = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnSignatureValidated: a read-only report carrying the same identifiers as the
    /// found event plus a result code. Nothing flows back to the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerSignatureValidatedEventArgs : EventArgs {
        
        /// <summary>
        /// Position (index) of the signature in the signature collection.
        /// </summary>
        public int Index {
            get { return _Index; }
        }
        public int _Index = 0;
        
        /// <summary>
        /// RDN of the signing certificate's issuer.
        /// </summary>
        public string IssuerRDN {
            get { return _IssuerRDN; }
        }
        public string _IssuerRDN;
        
        /// <summary>
        /// Serial number of the signing certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SerialNumber {
            get { return _SerialNumber; }
        }
        public byte[] _SerialNumber;
        
        /// <summary>
        /// Subject key identifier (SKID) of the signing certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SubjectKeyID {
            get { return _SubjectKeyID; }
        }
        public byte[] _SubjectKeyID;
        
        /// <summary>
        /// The validation result of the signature.
        /// </summary>
        public int ValidationResult {
            get { return _ValidationResult; }
        }
        public int _ValidationResult = 0;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTimestampFound. They have the same shape as the signature-found arguments
    /// but use ValidateTimestamp in place of ValidateSignature. Both flags are returned through
    /// FireTimestampFound's arrays.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTimestampFoundEventArgs : EventArgs {
        
        /// <summary>
        /// Position (index) of the timestamp in the signature collection.
        /// </summary>
        public int Index {
            get { return _Index; }
        }
        public int _Index = 0;
        
        /// <summary>
        /// RDN of the signing certificate's issuer.
        /// </summary>
        public string IssuerRDN {
            get { return _IssuerRDN; }
        }
        public string _IssuerRDN;
        
        /// <summary>
        /// Serial number of the signing certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SerialNumber {
            get { return _SerialNumber; }
        }
        public byte[] _SerialNumber;
        
        /// <summary>
        /// Subject key identifier (SKID) of the signing certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SubjectKeyID {
            get { return _SubjectKeyID; }
        }
        public byte[] _SubjectKeyID;
        
        /// <summary>
        /// True if the component could locate the certificate, false otherwise.
        /// </summary>
        public bool CertFound {
            get { return _CertFound; }
        }
        public bool _CertFound = false;
        
        /// <summary>
        /// Set to False to skip signature validation.
        /// </summary>
        public bool ValidateTimestamp {
            get { return _ValidateTimestamp; }
            set { _ValidateTimestamp = value; }
        }
        public bool _ValidateTimestamp = false;
        
        /// <summary>
        /// Set to False to skip signature chain validation.
        /// </summary>
        public bool ValidateChain {
            get { return _ValidateChain; }
            set { _ValidateChain = value; }
        }
        public bool _ValidateChain = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTimestampRequest. TSA and TimestampRequest are inputs. A handler may fill
    /// TimestampResponse and set SuppressDefault, and FireTimestampRequest returns both through
    /// single-element arrays.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTimestampRequestEventArgs : EventArgs {
        
        /// <summary>
        /// The address of the TSA being used.
        /// </summary>
        public string TSA {
            get { return _TSA; }
        }
        public string _TSA;
        
        /// <summary>
        /// The timestamp request formed by the component.
        /// </summary>
        public string TimestampRequest {
            get { return _TimestampRequest; }
        }
        public string _TimestampRequest;
        
        /// <summary>
        /// The stamp response returned by the TSA.
        /// </summary>
        public string TimestampResponse {
            // Seeded from timestampResponse[0] and returned there, so a handler that leaves it
            // alone returns the caller's original value.
            get { return _TimestampResponse; }
            set { _TimestampResponse = value; }
        }
        public string _TimestampResponse;
        
        /// <summary>
        /// Set this parameter to true to bypass the default handling of the timestamping request.
        /// </summary>
        public bool SuppressDefault {
            // Also seeded from the caller's suppressDefault[0] rather than from false, and
            // returned there afterwards.
            get { return _SuppressDefault; }
            set { _SuppressDefault = value; }
        }
        public bool _SuppressDefault = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTimestampValidated: identifiers of the timestamping certificate, the
    /// recorded time as a string, and three integer results, all read-only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTimestampValidatedEventArgs : EventArgs {
        
        /// <summary>
        /// Position (index) of the timestamp in the signature collection.
        /// </summary>
        public int Index {
            get { return _Index; }
        }
        public int _Index = 0;
        
        /// <summary>
        /// RDN of the timestamping certificate's issuer.
        /// </summary>
        public string IssuerRDN {
            get { return _IssuerRDN; }
        }
        public string _IssuerRDN;
        
        /// <summary>
        /// Serial number of the timestamping certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SerialNumber {
            get { return _SerialNumber; }
        }
        public byte[] _SerialNumber;
        
        /// <summary>
        /// Subject key identifier (SKID) of the timestamping certificate, or empty if no certificate was found.
        /// </summary>
        public byte[] SubjectKeyID {
            get { return _SubjectKeyID; }
        }
        public byte[] _SubjectKeyID;
        
        /// <summary>
        /// The time value recorded in the signature timestamp.
        /// </summary>
        public string Time {
            // Kept as the string the caller passed; no date parsing happens here.
            get { return _Time; }
        }
        public string _Time;
        
        /// <summary>
        /// The validation result of the timestamp.
        /// </summary>
        public int ValidationResult {
            get { return _ValidationResult; }
        }
        public int _ValidationResult = 0;
        
        /// <summary>
        /// The validation result of the timestamping certificate chain.
        /// </summary>
        public int ChainValidationResult {
            get { return _ChainValidationResult; }
        }
        public int _ChainValidationResult = 0;
        
        /// <summary>
        /// Detailed information on the timestamping certificate chain validation result.
        /// </summary>
        public int ChainValidationDetails {
            get { return _ChainValidationDetails; }
        }
        public int _ChainValidationDetails = 0;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTLSCertNeeded. Only the host and the CA names are given and nothing is
    /// returned, so a handler cannot hand back a certificate through this object.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTLSCertNeededEventArgs : EventArgs {
        
        /// <summary>
        /// The host requesting a client certificate.
        /// </summary>
        public string Host {
            get { return _Host; }
        }
        public string _Host;
        
        /// <summary>
        /// A comma separated list of CA distinguished names.
        /// </summary>
        public string CANames {
            // A single string; no splitting of the list is done in this class.
            get { return _CANames; }
        }
        public string _CANames;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTLSCertValidate: two host strings plus the writable Accept flag, which
    /// FireTLSCertValidate seeds from accept[0] and returns through it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTLSCertValidateEventArgs : EventArgs {
        
        /// <summary>
        /// The name of the server host in the received server certificate.
        /// </summary>
        public string ServerHost {
            get { return _ServerHost; }
        }
        public string _ServerHost;
        
        /// <summary>
        /// IP address of the server.
        /// </summary>
        public string ServerIP {
            get { return _ServerIP; }
        }
        public string _ServerIP;
        
        /// <summary>
        /// Instructs the component whether or not to accept the certificate and proceed with the secure connection.
        /// </summary>
        public bool Accept {
            // Starts from accept[0], so when handlers leave it alone, the caller's own choice
            // stands.
            get { return _Accept; }
            set { _Accept = value; }
        }
        public bool _Accept = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTLSEstablished: details of the negotiated connection plus a writable Abort
    /// flag returned through abort[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTLSEstablishedEventArgs : EventArgs {
        
        /// <summary>
        /// The server host name the client has connected to.
        /// </summary>
        public string Host {
            get { return _Host; }
        }
        public string _Host;
        
        /// <summary>
        /// The version of the protocol which was negotiated with the server.
        /// </summary>
        public string Version {
            get { return _Version; }
        }
        public string _Version;
        
        /// <summary>
        /// The string representation of the ciphersuite which was negotiated with the server.
        /// </summary>
        public string Ciphersuite {
            get { return _Ciphersuite; }
        }
        public string _Ciphersuite;
        
        /// <summary>
        /// Describes the established secure connection.
        /// </summary>
        public byte[] ConnectionId {
            // The caller's array reference, passed through without a copy.
            get { return _ConnectionId; }
        }
        public byte[] _ConnectionId;
        
        /// <summary>
        /// Set this parameter to true to terminate the connection.
        /// </summary>
        public bool Abort {
            get { return _Abort; }
            set { _Abort = value; }
        }
        public bool _Abort = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTLSHandshake: the host plus a writable Abort flag returned through abort[0].
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTLSHandshakeEventArgs : EventArgs {
        
        /// <summary>
        /// The server host the client is connecting to.
        /// </summary>
        public string Host {
            get { return _Host; }
        }
        public string _Host;
        
        /// <summary>
        /// Set this parameter to true to terminate the handshake procedure.
        /// </summary>
        public bool Abort {
            get { return _Abort; }
            set { _Abort = value; }
        }
        public bool _Abort = false;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }

    /// <summary>
    /// Arguments for OnTLSShutdown: only the host, with nothing returned.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfsignerTLSShutdownEventArgs : EventArgs {
        
        /// <summary>
        /// Host to which the client was connected.
        /// </summary>
        public string Host {
            get { return _Host; }
        }
        public string _Host;

        private string charset;
        public string Charset {
            get { return charset; }
            set { charset = value; }
        }
    }


    #endregion

    /// <summary>
    /// Component front end over the wrapped object in obj. DefaultEvent makes OnTLSShutdown the
    /// event a designer wires by default. LicenseProvider names the provider type that
    /// LicenseManager.Validate consults in the constructor. The Fire methods are public but never
    /// called inside this class; obj receives this instance and syncObj when it is constructed.
    /// </summary>
    [DefaultEvent("OnTLSShutdown")]
	[LicenseProvider(typeof(PdfsignerExtraValues))] 
	public class Pdfsigner : System.ComponentModel.Component, IDisposable, sbx220w.QKv, sbx220w.za {

		#region Object Initialization and Disposal
		/// <summary>
		/// The wrapped object that every method and property forwards to. It is created in the
		/// constructor with this instance and syncObj, and disposed in MyDispose.
		/// </summary>
		private sbx220w.QKa obj;
		/// <summary>
		/// The License returned by LicenseManager.Validate in the constructor's last branch. It
		/// stays null in the other branches, and MyDispose disposes and clears it.
		/// </summary>
		private System.ComponentModel.License lob;
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase's result, and turns any
		/// exception into null. The constructor uses a non-null result to choose its third license
		/// branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase ();
			} catch {
				return null;
			}
		}
        /// <summary>
        /// Parameterless constructor. The explicit (String) cast selects the key overload, because
        /// a bare null would be ambiguous between String and IContainer.
        /// </summary>
        public Pdfsigner() : this((String)null) {}

		/// <summary>
		/// Runtime key held by this instance. It is set from the constructor argument, from the
		/// RuntimeLicense setter, or lazily by the RuntimeLicense getter, and it is read by the
		/// one-time step at the start of each public method.
		/// </summary>
		private string rtk;
        /// <summary>
        /// Key-only constructor; no container is registered.
        /// </summary>
        public Pdfsigner(String rtk) : this(null, rtk) { }

        /// <summary>
        /// Designer constructor: it registers with the container and reaches the license checks
        /// with no key.
        /// </summary>
        public Pdfsigner(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// True once a key step has run for this instance. Each public method checks it; while it
		/// is false, the method calls sbx220w.f.L with this.rtk and then sets it, so on a single
		/// thread that call happens only once.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Builds the wrapped object and seeds its defaults, then runs exactly one of four license
		/// branches, tried in order: the sbx220w.Qyy.H() check, a supplied key, the web-context
		/// path, and finally LicenseManager.Validate.
		/// </summary>
		public Pdfsigner(System.ComponentModel.IContainer container, String rtk)
        {
			// Registering first lets the container dispose this component later through
			// Dispose(bool).
			if (null != container) container.Add(this);
			sbx220w.c.L();
			// An sbx220w.zi thrown while creating or seeding obj is swallowed, so construction
			// still continues to the license checks.
			try {
				// The lock object shared with obj and used by every Fire method while it waits on
				// InvokeThrough. It must exist before obj because obj's constructor receives it.
				this.syncObj = new Object();
				this.obj = new sbx220w.QKa(this, this.syncObj);
            
				// Each call seeds the setting that the matching property's setter writes, so these
				// values line up with the DefaultValue attributes: oe(false)
				// AutoValidateSignatures, C(-1) EmptyFieldIndex, d(false) FIPSMode, V(false)
				// IgnoreChainValidationErrors, Y("") InputFile, p(false) OfflineMode, W("")
				// OutputFile, Q("") Password, od("") Profile, Q(crcAuto) RevocationCheck, x("")
				// TimestampServer and M("") ValidationMoment. Changing a default means changing
				// both places.
				this.obj.oe(false);
				this.obj.C(-1);
				this.obj.d(false);
				this.obj.V(false);
				this.obj.Y("");
				this.obj.p(false);
				this.obj.W("");
				this.obj.Q("");
				this.obj.od("");
				// The int overload of Q, which the RevocationCheck setter also calls. The enum is
				// cast because that setting is stored as an int.
				this.obj.Q((int) PdfsignerRevocationChecks.crcAuto);
				this.obj.x("");
				this.obj.M("");
			}
			catch (sbx220w.zi) {}
            
			// First branch: when sbx220w.Qyy.H() returns true, no key is needed, and the
			// per-method key step is skipped from then on.
			if (sbx220w.Qyy.H()) {
				this.rtk_pass = true;
			}
			else if (null != rtk) {
				// Second branch: a key passed to the constructor is stored, passed to sbx220w.f.L
				// right away and then to sbx220w.c.A, so later public calls skip their own key
				// step.
				this.rtk = rtk;
				sbx220w.f.L(791, typeof(Pdfsigner), rtk);
				this.rtk_pass = true;
				sbx220w.c.A(rtk);
			}
			else if (null != GetHttpContext() && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Third branch, taken only when GetHttpContext returns non-null and LicenseManager
				// reports runtime use. The global license context is swapped under a lock on the
				// LicenseManager type, so two instances built at the same time do not overwrite
				// each other's context.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					// Saved so the finally block can restore it whatever Validate does.
					System.ComponentModel.LicenseContext prevContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O ();
						// LockContext with licenseManagerLock stops other code from changing
						// CurrentContext until UnlockContext is called with the same object in the
						// finally block.
						System.ComponentModel.LicenseManager.LockContext(Pdfsigner.licenseManagerLock);
						// Any exception is swallowed and the returned License is not kept, so in
						// this branch lob stays null and construction carries on.
						System.ComponentModel.LicenseManager.Validate (typeof (Pdfsigner), this);
					}
					catch (Exception) {}
					finally { 
						// Unlocking must come before the restore, because CurrentContext cannot be
						// assigned while the context is locked.
						System.ComponentModel.LicenseManager.UnlockContext(Pdfsigner.licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevContext;
					}
				}
			}
			else {
				// Last branch: the standard LicenseManager path, which throws LicenseException
				// when no valid license is granted. The License it returns is kept in lob so it
				// can be disposed.
				this.lob = System.ComponentModel.LicenseManager.Validate(typeof (Pdfsigner), this);
			}
		}

        /// <summary>
        /// Releases lob first and then obj. lob is cleared, so a second call skips it.
        /// </summary>
        private void MyDispose() {
            if (this.lob != null) {
                this.lob.Dispose();
                this.lob = null;
            }
            if (this.obj != null) this.obj.Dispose();
        }

		/// <summary>
		/// MyDispose runs on both the disposing and the finalizer paths. base.Dispose sits in
		/// finally, so Component's own cleanup still runs if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Runtime key property, hidden from the property grid. Reading it can change state: when
		/// no key is stored yet, the getter calls sbx220w.f.S, and a non-empty result is stored in
		/// rtk and passed to sbx220w.c.A.
		/// </summary>
		[Browsable(false)]
		[Category("PDFSigner")]
		[Description("Runtime license key (derived automatically from the development license).")]
 		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public String RuntimeLicense { get {
				// A stored non-empty key is returned without any further calls.
				if (null != this.rtk && this.rtk.Length > 0) return this.rtk;
				try {
					int rtlen = 0;
					// A failure here is swallowed and leaves rtk as it was, so the property still
					// returns a string.
					this.rtk = sbx220w.f.S(791, typeof(Pdfsigner), ref rtlen);
				} catch (Exception) {}
				if (!String.IsNullOrEmpty(rtk))
				{
					sbx220w.c.A(rtk);
				}
				// Never returns null: a missing key reads as the empty string.
				return (null == this.rtk)? "" : this.rtk;
			} set {
				// "-" acts as a reset: it clears rtk and passes an empty string to sbx220w.c.A.
				// Null or empty input is ignored, so assigning "" does not clear a key. rtk_pass
				// is not changed by either path.
				if (value=="-") {
					this.rtk = null;
					sbx220w.c.A("");
				}
				else if (null != value && value.Length > 0) {
					this.rtk = value;
					sbx220w.c.A(rtk);
				}
			} 
		}
		#region SupercoreIntercept


		/// <summary>
		/// Allows to work with underlying SBB component.
		/// </summary>
		[Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		/// <summary>
		/// Fires SupercoreIntercept event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId,String id, Object sbbObj)
        {
            // Does nothing at all when no handler is attached, and does not even read Charset from
            // obj. Every Fire method opens with the same guard, so with no handler, no array slot
            // is read or written.
            if (OnSupercoreIntercept != null) {
				PdfsignerSupercoreInterceptEventArgs e = new PdfsignerSupercoreInterceptEventArgs();
				// Taken from obj on every firing rather than cached.
				e.Charset = obj.IP();
                
				// The fields are set directly because the matching properties are get-only.
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				
                // Fire event, using Invoker if required.
                try {
					// When InvokeThrough is a control that needs invoking, the handlers are queued
					// to that control's thread with BeginInvoke while this thread waits. Otherwise
					// they run synchronously right here.
					if (invoker != null && invoker.InvokeRequired) {
						// The lock is held for the whole wait, so a second thread firing any event
						// through the control blocks here until this firing finishes.
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[]{this, e});
                            // EndInvoke below is reached only after IsCompleted turns true, so it
                            // does not block.
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							// By this point the handlers have finished, so e holds their final
							// values.
							invoker.EndInvoke(ar);
						}
					}
					else OnSupercoreIntercept(this, e);
				}
                catch (Exception caughtCoreException) {
                    // Any exception from a handler or from the dispatch is wrapped in an
                    // sbx220w.zi with code -1 and a message that names the event.
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + caughtCoreException.Message);
                    // OnError is raised directly on this thread with the wrapped exception's code
                    // and text, bypassing FireError and InvokeThrough. The exception is then
                    // passed to obj through the sbx220w.zp cast, and this method does not rethrow
                    // it.
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		#region ChainElementDownload


		/// <summary>
		/// Fires when there is a need to download a chain element from an online source.
		/// </summary>
		[Description("Fires when there is a need to download a chain element from an online source.")]
        public event OnChainElementDownloadHandler OnChainElementDownload;

		/// <summary>
		/// Fires ChainElementDownload event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementDownload(int kind, String certRDN, String CACertRDN, String location, Int32[] action)
        {
            // Same dispatch and error handling as FireSupercoreIntercept; the difference is the
            // action round trip. Whenever a handler is attached, action must be non-null with at
            // least one element, because action[0] is read before the handlers run and written
            // after.
            if (OnChainElementDownload != null) {
				PdfsignerChainElementDownloadEventArgs e = new PdfsignerChainElementDownloadEventArgs();
				e.Charset = obj.IP();
                
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Location = location;
				// Seeded so a handler sees the caller's current choice; for example, if the caller
				// passes {0}, Action starts at 0.
				e._Action = action[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnChainElementDownload, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnChainElementDownload(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the ChainElementDownload event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// Runs after the try/catch, so the handlers' final Action reaches the caller even
				// when one of them threw.
				action[0] = e._Action;
			}
		}
		#endregion

		#region ChainElementNeeded


		/// <summary>
		/// Fires when an element required to validate the chain was not located.
		/// </summary>
		[Description("Fires when an element required to validate the chain was not located.")]
        public event OnChainElementNeededHandler OnChainElementNeeded;

		/// <summary>
		/// Fires ChainElementNeeded event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainElementNeeded(int kind, String certRDN, String CACertRDN)
        {
            // Notification only: there is no array parameter, so nothing is returned to the
            // caller.
            if (OnChainElementNeeded != null) {
				PdfsignerChainElementNeededEventArgs e = new PdfsignerChainElementNeededEventArgs();
				e.Charset = obj.IP();
                
				e._Kind = kind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnChainElementNeeded, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnChainElementNeeded(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the ChainElementNeeded event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		#region ChainValidated


		/// <summary>
		/// Reports the completion of a certificate chain validation.
		/// </summary>
		[Description("Reports the completion of a certificate chain validation.")]
        public event OnChainValidatedHandler OnChainValidated;

		/// <summary>
		/// Fires ChainValidated event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidated(int index, String subjectRDN, int validationResult, int validationDetails)
        {
            // Passes the four values through unchanged, with no copy-back.
            if (OnChainValidated != null) {
				PdfsignerChainValidatedEventArgs e = new PdfsignerChainValidatedEventArgs();
				e.Charset = obj.IP();
                
				e._Index = index;
				e._SubjectRDN = subjectRDN;
				e._ValidationResult = validationResult;
				e._ValidationDetails = validationDetails;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnChainValidated, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnChainValidated(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the ChainValidated event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		#region ChainValidationProgress


		/// <summary>
		/// This event is fired multiple times during chain validation to report various stages of the validation procedure.
		/// </summary>
		[Description("This event is fired multiple times during chain validation to report various stages of the validation procedure.")]
        public event OnChainValidationProgressHandler OnChainValidationProgress;

		/// <summary>
		/// Fires ChainValidationProgress event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidationProgress(String eventKind, String certRDN, String CACertRDN, Int32[] action)
        {
            // Same round trip as FireChainElementDownload: action[0] goes in before the handlers
            // and comes out after them.
            if (OnChainValidationProgress != null) {
				PdfsignerChainValidationProgressEventArgs e = new PdfsignerChainValidationProgressEventArgs();
				e.Charset = obj.IP();
                
				e._EventKind = eventKind;
				e._CertRDN = certRDN;
				e._CACertRDN = CACertRDN;
				e._Action = action[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnChainValidationProgress, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnChainValidationProgress(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the ChainValidationProgress event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// Written back even after a handler failure, as in the other Fire methods that
				// take array parameters.
				action[0] = e._Action;
			}
		}
		#endregion

		#region DocumentLoaded


		/// <summary>
		/// This event is fired when the document has been loaded into memory.
		/// </summary>
		[Description("This event is fired when the document has been loaded into memory.")]
        public event OnDocumentLoadedHandler OnDocumentLoaded;

		/// <summary>
		/// Fires DocumentLoaded event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDocumentLoaded(Boolean[] cancel)
        {
            // Cancel round trip: cancel[0] goes in and the handlers' final value comes out. cancel
            // must have at least one element whenever a handler is attached.
            if (OnDocumentLoaded != null) {
				PdfsignerDocumentLoadedEventArgs e = new PdfsignerDocumentLoadedEventArgs();
				e.Charset = obj.IP();
                
				e._Cancel = cancel[0];
				
                // Fire event, using Invoker if required.
                try {
					// Same dispatch as the other Fire methods with the two branches in the
					// opposite order: a direct call when there is no control or no invoke is
					// required.
					if (invoker == null || !invoker.InvokeRequired) {
						OnDocumentLoaded(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnDocumentLoaded, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the DocumentLoaded event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// For example, if cancel[0] was false and one handler sets Cancel to true,
				// cancel[0] is true when this method returns.
				cancel[0] = e._Cancel;
			}
		}
		#endregion

		#region Encrypted


		/// <summary>
		/// Notifies the application that the document is encrypted and provides recipient certificate details if asymmetric encryption was used to encrypt the document.
		/// </summary>
		[Description("Notifies the application that the document is encrypted and provides recipient certificate details if asymmetric encryption was used to encrypt the document.")]
        public event OnEncryptedHandler OnEncrypted;

		/// <summary>
		/// Fires Encrypted event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireEncrypted(Boolean certUsed, String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean needCredential, Boolean[] skipThis)
        {
            // Only skipThis is an in-out array; the four identifier arguments and both other
            // booleans go one way.
            if (OnEncrypted != null) {
				PdfsignerEncryptedEventArgs e = new PdfsignerEncryptedEventArgs();
				e.Charset = obj.IP();
                
				e._CertUsed = certUsed;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._NeedCredential = needCredential;
				// Seeded from the caller's value rather than from false.
				e._SkipThis = skipThis[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnEncrypted(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnEncrypted, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the Encrypted event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// The caller sees the handlers' final SkipThis here, including after a handler
				// failure.
				skipThis[0] = e._SkipThis;
			}
		}
		#endregion

		#region Error


		/// <summary>
		/// Information about errors during signing/validation.
		/// </summary>
		[Description("Information about errors during signing/validation.")]
        public event OnErrorHandler OnError;

		/// <summary>
		/// Fires Error event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, String description)
        {
            // Unlike the other Fire methods, a handler exception here does not raise OnError
            // again. It is wrapped with code -1 and passed straight to obj, so a failing error
            // handler cannot trigger itself.
            if (OnError != null) {
				PdfsignerErrorEventArgs e = new PdfsignerErrorEventArgs();
				e.Charset = obj.IP();
                
				e._ErrorCode = errorCode;
				e._Description = description;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnError, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnError(this, e);
				}
                catch (Exception caughtCoreException) {
                    ((sbx220w.zp)obj).f(new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the Error event handler: " + caughtCoreException.Message));
                }
			}
		}
		#endregion

		#region ExternalDecrypt


		/// <summary>
		/// Handles remote or external decryption.
		/// </summary>
		[Description("Handles remote or external decryption.")]
        public event OnExternalDecryptHandler OnExternalDecrypt;

		/// <summary>
		/// Fires ExternalDecrypt event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalDecrypt(String operationId, String algorithm, String pars, String encryptedData, String[] data)
        {
            // data[0] is both the initial Data value and the slot where the handlers' result is
            // returned. encryptedData and the other strings are input only.
            if (OnExternalDecrypt != null) {
				PdfsignerExternalDecryptEventArgs e = new PdfsignerExternalDecryptEventArgs();
				e.Charset = obj.IP();
                
				e._OperationId = operationId;
				e._Algorithm = algorithm;
				e._Pars = pars;
				e._EncryptedData = encryptedData;
				e._Data = data[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnExternalDecrypt, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnExternalDecrypt(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// For instance, with data = {null} and a handler that sets Data, data[0] holds
				// that string afterwards; with no handler attached, data[0] stays null.
				data[0] = e._Data;
			}
		}
		#endregion

		#region ExternalSign


		/// <summary>
		/// Handles remote or external signing initiated by the SignExternal method or other source.
		/// </summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign;

		/// <summary>
		/// Fires ExternalSign event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(String operationId, String hashAlgorithm, String pars, String data, String[] signedData)
        {
            // Mirrors FireExternalDecrypt, with signedData[0] as the in-out slot and data as input
            // only.
            if (OnExternalSign != null) {
				PdfsignerExternalSignEventArgs e = new PdfsignerExternalSignEventArgs();
				e.Charset = obj.IP();
                
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnExternalSign, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnExternalSign(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the ExternalSign event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// Returned even when a handler threw, in which case it holds whatever was last
				// assigned before the failure.
				signedData[0] = e._SignedData;
			}
		}
		#endregion

		#region Notification


		/// <summary>
		/// This event notifies the application about an underlying control flow event.
		/// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

		/// <summary>
		/// Fires Notification event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(String eventID, String eventParam)
        {
            // Two strings in, nothing out.
            if (OnNotification != null) {
				PdfsignerNotificationEventArgs e = new PdfsignerNotificationEventArgs();
				e.Charset = obj.IP();
                
				e._EventID = eventID;
				e._EventParam = eventParam;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnNotification, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnNotification(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the Notification event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		#region PreRenderWidget


		/// <summary>
		/// Fires when a signature widget is ready to be written to the document.
		/// </summary>
		[Description("Fires when a signature widget is ready to be written to the document.")]
        public event OnPreRenderWidgetHandler OnPreRenderWidget;

		/// <summary>
		/// Fires PreRenderWidget event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePreRenderWidget(Boolean[] addAnother, Boolean[] resetAnother)
        {
            // Two in-out flags. Both arrays need at least one element whenever a handler is
            // attached, and both are written back.
            if (OnPreRenderWidget != null) {
				PdfsignerPreRenderWidgetEventArgs e = new PdfsignerPreRenderWidgetEventArgs();
				e.Charset = obj.IP();
                
				e._AddAnother = addAnother[0];
				e._ResetAnother = resetAnother[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnPreRenderWidget(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnPreRenderWidget, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the PreRenderWidget event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// Copied back after the catch, so a handler that throws still returns whatever
				// flags were set before it failed.
				addAnother[0] = e._AddAnother;
				resetAnother[0] = e._ResetAnother;
			}
		}
		#endregion

		#region SignatureFound


		/// <summary>
		/// Signifies the start of signature validation.
		/// </summary>
		[Description("Signifies the start of signature validation.")]
        public event OnSignatureFoundHandler OnSignatureFound;

		/// <summary>
		/// Fires SignatureFound event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureFound(int index, String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound, Boolean[] validateSignature, Boolean[] validateChain)
        {
            // Two in-out flags, validateSignature and validateChain; the identifiers and certFound
            // go one way only.
            if (OnSignatureFound != null) {
				PdfsignerSignatureFoundEventArgs e = new PdfsignerSignatureFoundEventArgs();
				e.Charset = obj.IP();
                
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				// Each flag starts from the caller's value, so a handler that only turns chain
				// checking off leaves signature checking as the caller set it.
				e._ValidateSignature = validateSignature[0];
				e._ValidateChain = validateChain[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnSignatureFound(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnSignatureFound, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the SignatureFound event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				validateSignature[0] = e._ValidateSignature;
				validateChain[0] = e._ValidateChain;
			}
		}
		#endregion

		#region SignatureValidated


		/// <summary>
		/// Marks the completion of the signature validation routine.
		/// </summary>
		[Description("Marks the completion of the signature validation routine.")]
        public event OnSignatureValidatedHandler OnSignatureValidated;

		/// <summary>
		/// Fires SignatureValidated event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureValidated(int index, String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, int validationResult)
        {
            // Read-only report: no arrays, nothing returned.
            if (OnSignatureValidated != null) {
				PdfsignerSignatureValidatedEventArgs e = new PdfsignerSignatureValidatedEventArgs();
				e.Charset = obj.IP();
                
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._ValidationResult = validationResult;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnSignatureValidated, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnSignatureValidated(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the SignatureValidated event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		#region TimestampFound


		/// <summary>
		/// Signifies the start of a timestamp validation routine.
		/// </summary>
		[Description("Signifies the start of a timestamp validation routine.")]
        public event OnTimestampFoundHandler OnTimestampFound;

		/// <summary>
		/// Fires TimestampFound event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampFound(int index, String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, Boolean certFound, Boolean[] validateTimestamp, Boolean[] validateChain)
        {
            // Same shape as FireSignatureFound, with validateTimestamp in place of
            // validateSignature.
            if (OnTimestampFound != null) {
				PdfsignerTimestampFoundEventArgs e = new PdfsignerTimestampFoundEventArgs();
				e.Charset = obj.IP();
                
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._CertFound = certFound;
				e._ValidateTimestamp = validateTimestamp[0];
				e._ValidateChain = validateChain[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnTimestampFound(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTimestampFound, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TimestampFound event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				validateTimestamp[0] = e._ValidateTimestamp;
				validateChain[0] = e._ValidateChain;
			}
		}
		#endregion

		#region TimestampRequest


		/// <summary>
		/// Fires when the component is ready to request a timestamp from an external TSA.
		/// </summary>
		[Description("Fires when the component is ready to request a timestamp from an external TSA.")]
        public event OnTimestampRequestHandler OnTimestampRequest;

		/// <summary>
		/// Fires TimestampRequest event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampRequest(String TSA, String timestampRequest, String[] timestampResponse, Boolean[] suppressDefault)
        {
            // Two in-out slots, timestampResponse[0] and suppressDefault[0]; TSA and
            // timestampRequest go one way.
            if (OnTimestampRequest != null) {
				PdfsignerTimestampRequestEventArgs e = new PdfsignerTimestampRequestEventArgs();
				e.Charset = obj.IP();
                
				e._TSA = TSA;
				e._TimestampRequest = timestampRequest;
				// Seeded from the caller, so if no handler supplies a response, the caller's
				// original value comes back.
				e._TimestampResponse = timestampResponse[0];
				e._SuppressDefault = suppressDefault[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnTimestampRequest(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTimestampRequest, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TimestampRequest event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				// Both slots are written back after the handlers, even if one of them threw.
				timestampResponse[0] = e._TimestampResponse;
				suppressDefault[0] = e._SuppressDefault;
			}
		}
		#endregion

		#region TimestampValidated


		/// <summary>
		/// Reports the completion of the timestamp validation routine.
		/// </summary>
		[Description("Reports the completion of the timestamp validation routine.")]
        public event OnTimestampValidatedHandler OnTimestampValidated;

		/// <summary>
		/// Fires TimestampValidated event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTimestampValidated(int index, String issuerRDN, Byte[] serialNumber, Byte[] subjectKeyID, String time, int validationResult, int chainValidationResult, int chainValidationDetails)
        {
            // Eight values are passed through unchanged, and nothing is returned.
            if (OnTimestampValidated != null) {
				PdfsignerTimestampValidatedEventArgs e = new PdfsignerTimestampValidatedEventArgs();
				e.Charset = obj.IP();
                
				e._Index = index;
				e._IssuerRDN = issuerRDN;
				e._SerialNumber = serialNumber;
				e._SubjectKeyID = subjectKeyID;
				e._Time = time;
				e._ValidationResult = validationResult;
				e._ChainValidationResult = chainValidationResult;
				e._ChainValidationDetails = chainValidationDetails;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTimestampValidated, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnTimestampValidated(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TimestampValidated event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		#region TLSCertNeeded


		/// <summary>
		/// Fires when a remote TLS party requests a client certificate.
		/// </summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
        public event OnTLSCertNeededHandler OnTLSCertNeeded;

		/// <summary>
		/// Fires TLSCertNeeded event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertNeeded(String host, String CANames)
        {
            // Host and CA names only. With no array parameter, a handler's answer cannot come back
            // through this method.
            if (OnTLSCertNeeded != null) {
				PdfsignerTLSCertNeededEventArgs e = new PdfsignerTLSCertNeededEventArgs();
				e.Charset = obj.IP();
                
				e._Host = host;
				e._CANames = CANames;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTLSCertNeeded, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSCertNeeded(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		#region TLSCertValidate


		/// <summary>
		/// This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.
		/// </summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
        public event OnTLSCertValidateHandler OnTLSCertValidate;

		/// <summary>
		/// Fires TLSCertValidate event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSCertValidate(String serverHost, String serverIP, Boolean[] accept)
        {
            // Accept round trip through accept[0]; a handler that does not touch Accept returns
            // the caller's value.
            if (OnTLSCertValidate != null) {
				PdfsignerTLSCertValidateEventArgs e = new PdfsignerTLSCertValidateEventArgs();
				e.Charset = obj.IP();
                
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnTLSCertValidate(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTLSCertValidate, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				accept[0] = e._Accept;
			}
		}
		#endregion

		#region TLSEstablished


		/// <summary>
		/// Fires when a TLS handshake with Host successfully completes.
		/// </summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
        public event OnTLSEstablishedHandler OnTLSEstablished;

		/// <summary>
		/// Fires TLSEstablished event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSEstablished(String host, String version, String ciphersuite, Byte[] connectionId, Boolean[] abort)
        {
            // Abort round trip through abort[0]. connectionId is passed by reference, not copied.
            if (OnTLSEstablished != null) {
				PdfsignerTLSEstablishedEventArgs e = new PdfsignerTLSEstablishedEventArgs();
				e.Charset = obj.IP();
                
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnTLSEstablished(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTLSEstablished, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TLSEstablished event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				abort[0] = e._Abort;
			}
		}
		#endregion

		#region TLSHandshake


		/// <summary>
		/// Fires when a new TLS handshake is initiated, before the handshake commences.
		/// </summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
        public event OnTLSHandshakeHandler OnTLSHandshake;

		/// <summary>
		/// Fires TLSHandshake event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSHandshake(String host, Boolean[] abort)
        {
            // Abort round trip through abort[0], the same pattern as FireTLSEstablished.
            if (OnTLSHandshake != null) {
				PdfsignerTLSHandshakeEventArgs e = new PdfsignerTLSHandshakeEventArgs();
				e.Charset = obj.IP();
                
				e._Host = host;
				e._Abort = abort[0];
				
                // Fire event, using Invoker if required.
                try {
					if (invoker == null || !invoker.InvokeRequired) {
						OnTLSHandshake(this, e);
					}
					else {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTLSHandshake, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TLSHandshake event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
				abort[0] = e._Abort;
			}
		}
		#endregion

		#region TLSShutdown


		/// <summary>
		/// Reports the graceful closure of a TLS connection.
		/// </summary>
		[Description("Reports the graceful closure of a TLS connection.")]
        public event OnTLSShutdownHandler OnTLSShutdown;

		/// <summary>
		/// Fires TLSShutdown event
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public void FireTLSShutdown(String host)
        {
            // Host only; nothing is returned.
            if (OnTLSShutdown != null) {
				PdfsignerTLSShutdownEventArgs e = new PdfsignerTLSShutdownEventArgs();
				e.Charset = obj.IP();
                
				e._Host = host;
				
                // Fire event, using Invoker if required.
                try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) {
                            IAsyncResult ar = default(IAsyncResult);
                            ar = invoker.BeginInvoke(OnTLSShutdown, new object[]{this, e});
                            while (!(ar.IsCompleted)) {
                                sbx220w.zz.H(syncObj, 10);
                            }
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSShutdown(this, e);
				}
                catch (Exception caughtCoreException) {
                    sbx220w.zi coreException = new sbx220w.zi(caughtCoreException, -1, "An unhandled error occurred in the TLSShutdown event handler: " + caughtCoreException.Message);
                    if (OnError != null) {
                        PdfsignerErrorEventArgs errorArgs = new PdfsignerErrorEventArgs();
                        errorArgs._ErrorCode = coreException.p();
                        errorArgs._Description = coreException.W();
                        OnError(this, errorArgs);
                    }
                    ((sbx220w.zp)obj).f(coreException);
                }
			}
		}
		#endregion

		/// <summary>
		/// When set to a Control, every Fire method checks its InvokeRequired and, if it is true,
		/// runs the handlers on that control's thread while the firing thread waits. Null means
		/// handlers always run on the firing thread.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public Control InvokeThrough { get { return invoker; } set { invoker = value; } }

		/// <summary>
		/// Backing field for InvokeThrough. It is read on every firing, so a change takes effect
		/// with the next event.
		/// </summary>
		private Control invoker;
        
        /// <summary>
        /// Assigned once in the constructor and never replaced. The SyncRoot setter below goes to
        /// obj and does not change this field, so the Fire methods keep locking the original
        /// object.
        /// </summary>
        private Object syncObj;

		/// <summary>
		/// Reads through the sbx220w.zp view of obj and writes through obj.a; neither accessor
		/// touches syncObj.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot { get { return ((sbx220w.zp)obj).O(); } set { obj.a(value); } }
		#endregion

 	#region Public Methods

 		/// <summary>
 		/// Adds arbitrary custom data to the widget definition.
 		/// </summary>
		public int AddWidgetCustomData (string customData) {
			// Key step shared by every public method. On the first call for an instance whose
			// rtk_pass is still false, sbx220w.f.L runs with 791, this type and this.rtk (null if
			// no key was set), and rtk_pass is then set so later calls skip it. The property
			// accessors further down do not run this step.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			// Forwards to obj and returns its int result as-is. Only sbx220w.zi is converted to
			// SecureBlackboxPdfsignerException; other exception types pass through unchanged.
			try {
				return obj.oN(customData);
			}
			catch(sbx220w.zi e) {
				// The original exception is handed to the new exception's constructor rather than
				// discarded.
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Adds text to the signature widget.
		/// </summary>
		public int AddWidgetText (string text, int X, int Y, string fontSize) {
			// Same pattern. X, Y and fontSize go to obj without any checks here, and fontSize is
			// passed as a string.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.U(text, X, Y, fontSize);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Adds text to the signature widget.
		/// </summary>
		public int AddWidgetTextEx (string text, string settings) {
			// Same pattern with a free-form settings string, passed through unparsed.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.t(text, settings);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Adds an attachment from a byte array.
		/// </summary>
		public void AttachBytes (byte[] data, string objName, string fileName, string description, string subType, string CDate, string MDate) {
			// Attaches from memory. The array is passed by reference, unlike the InputBytes
			// setter, which clones. CDate and MDate are strings forwarded without parsing.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.s(data, objName, fileName, description, subType, CDate, MDate);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Adds an attachment from a file.
		/// </summary>
		public void AttachFile (string path, string objName, string fileName, string description, string subType, string CDate, string MDate) {
			// Same as AttachBytes but with a file path; this method does no file check of its own.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.l(path, objName, fileName, description, subType, CDate, MDate);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Adds an attachment from a stream.
		/// </summary>
		public void AttachStream (System.IO.Stream stream, string objName, string fileName, string description, string subType, string CDate, string MDate) {
			// Same as AttachBytes with a stream source. This method neither rewinds nor closes the
			// stream.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.J(stream, objName, fileName, description, subType, CDate, MDate);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Closes the open document, and optionally saves the uncommitted changes to disk.
		/// </summary>
		public void Close (bool saveChanges) {
			// Forwards saveChanges to obj; nothing held in this class is reset on close.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.oU(saveChanges);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Sets or retrieves a configuration setting.
		/// </summary>
		public string Config (string configurationString) {
			// The key step runs before the NodeID check, so even that special case counts as the
			// first call.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			// Exact, case-sensitive match. Only "NodeID" is answered by sbx220w.r.A() without
			// reaching obj; "nodeid" or "NodeID=x" go to obj like any other string.
			if (configurationString == "NodeID")
				return sbx220w.r.A();

			try {
				return ((sbx220w.zp)obj).S(configurationString);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Executes an action with a named custom terminology.
		/// </summary>
		public string DoAction (string actionID, string actionParams) {
			// actionID and actionParams are passed through, and the string result comes straight
			// from obj.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.kA(actionID, actionParams);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Gets async completion code from an async response.
		/// </summary>
		public string ExtractAsyncData (string asyncReply) {
			// Takes the same kind of reply string that SignAsyncEnd takes and returns obj's result
			// unchanged.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.oH(asyncReply);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Gets the contents of an attachment as a byte array.
		/// </summary>
		public byte[] GetAttachedBytes (int index) {
			// index is forwarded with no range check here, and the returned array is whatever obj
			// returns.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.g(index);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Gets the contents of an attachment and saves it to file.
		/// </summary>
		public void GetAttachedFile (int index, string path) {
			// Same index handling as GetAttachedBytes, with a file path as the target.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.Y(index, path);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Gets the contents of an attachment into the specified stream.
		/// </summary>
		public void GetAttachedStream (int index, System.IO.Stream stream) {
			// Same index handling, with the caller's stream passed as-is as the target.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.d(index, stream);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Opens the document
		/// </summary>
		public void Open () {
			// Takes no arguments, so it works only from state already held by obj.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.Nj();
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Revalidates the signature.
		/// </summary>
		public void Revalidate (int index) {
			// index is forwarded unchecked.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.og(index);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Signs the document.
		/// </summary>
		public void Sign () {
			// Takes no arguments; signing works from the state already configured on obj through
			// the properties below.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.NP();
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Signs the document asynchronously: initiates async signing and returns the URL of the online resource.
		/// </summary>
		public string SignAsyncBegin () {
			// Returns obj's string result directly. Per the summaries, this starts the flow that
			// SignAsyncEnd completes.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				return obj.Nk();
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Signs the document asynchronously: completes the async process.
		/// </summary>
		public void SignAsyncEnd (string asyncReply) {
			// Takes the reply string; returns nothing, and failures surface as
			// SecureBlackboxPdfsignerException.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.oT(asyncReply);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Signs the document externally.
		/// </summary>
		public void SignExternal () {
			// Takes no arguments. Per the OnExternalSign summary, that event is where this call's
			// signing step reaches handlers.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.Nc();
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
		
		/// <summary>
		/// Updates LTV information in a previously added signature.
		/// </summary>
		public void Update (int sigIndex) {
			// sigIndex is forwarded unchecked.
			if (!this.rtk_pass) {
				sbx220w.f.L(791, typeof(Pdfsigner), this.rtk);
				this.rtk_pass = true;
			}
			try {
				obj.oM(sigIndex);
			}
			catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);
			}
		}
 		#endregion

		#region Public Properties

		/// <summary>
		/// Provides details of all attached files found in the PDF document.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Provides details of all attached files found in the PDF document.")]
		public MailAttachmentList AttachedFiles { get {
			// Property accessors skip the key step that the public methods run. Each read builds a
			// new MailAttachmentList around obj's current list, or returns null when obj has none.
			// Collection properties throw SecureBlackboxException, while the single-object and
			// scalar properties throw SecureBlackboxPdfsignerException.
			try
			{
				sbx220w.Qwx val = this.obj.iR();
				// Every read-only collection property in this file passes true here, and every
				// collection that also has a setter passes false.
				return val != null ? new MailAttachmentList(val, true, 0) : null;
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);}
		} }

		#region BlockedCertificates
		/// <summary>
		/// The certificates that must be rejected as trust anchors.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificates that must be rejected as trust anchors.")]
		 public CertificateList BlockedCertificates {
			// Settable collection: the getter wraps with false, and the setter unwraps through
			// GetUnderlyingObject.
			get {
				try
				{
					sbx220w.QnT val = this.obj.NI();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			}
			// Assigning null passes null to obj. A non-null value must wrap an sbx220w.QnT, or the
			// cast throws InvalidCastException.
			set {try {
				this.obj.oS(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);} } }
		#endregion
		#region Certificates
		/// <summary>
		/// A collection of certificates included in the electronic signature.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A collection of certificates included in the electronic signature.")]
		 public CertificateList Certificates {
			// Read-only collection wrapped with true. Each read returns a new wrapper object.
			get {
				try
				{
					sbx220w.QnT val = this.obj.E();
					return val != null ? new CertificateList(val, true, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			} }
		#endregion
		#region CRLs
		/// <summary>
		/// A collection of certificate revocation lists embedded into the signature by the signer.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A collection of certificate revocation lists embedded into the signature by the signer.")]
		 public CRLList CRLs {
			// Read-only collection of CRLs, wrapped with true like Certificates.
			get {
				try
				{
					sbx220w.Qnv val = this.obj.i();
					return val != null ? new CRLList(val, true, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			} }
		#endregion
		#region DecryptionCertificate
		/// <summary>
		/// A decryption certificate.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A decryption certificate.")]
		 public Certificate DecryptionCertificate {
			// Reads through the sbx220w.QKJ view of obj and wraps the result in a new Certificate,
			// or returns null when there is none.
			get {
				try {
					sbx220w.Qnc val = ((sbx220w.QKJ)this.obj).W();
					return val != null ? new Certificate(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			}
			// Unwrap gives obj the underlying object; null passes null.
			set {try {
				this.obj.f(value != null ? value.Unwrap() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);} } }
		 /// <summary>
		 /// Designer serialization hook: the certificate is persisted only while one is set.
		 /// </summary>
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeDecryptionCertificate() {
			return DecryptionCertificate != null;
		 }
		#endregion
		#region DocumentInfo
		/// <summary>
		/// Contains information of the document properties.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Contains information of the document properties.")]
		 public PDFDocumentInfo DocumentInfo {
			// Marked ReadOnly and Hidden, so it is read-only in the grid and left out of designer
			// serialization.
			get {
				try
				{
					sbx220w.QKG val = this.obj.iV();
					return val != null ? new PDFDocumentInfo(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			} }
		 /// <summary>
		 /// Always false, so the designer never persists this property. The other ShouldSerialize
		 /// methods that return false work the same way.
		 /// </summary>
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeDocumentInfo() {
			 return false;
		 }
		#endregion
		#region ExternalCrypto
		/// <summary>
		/// Provides access to external signing and DC parameters.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Provides access to external signing and DC parameters.")]
		 public ExternalCrypto ExternalCrypto {
			// Shown in the grid but read-only. A new ExternalCrypto wrapper is built on each read.
			get {
				try
				{
					sbx220w.QOQ val = this.obj.Nr();
					return val != null ? new ExternalCrypto(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			} }
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeExternalCrypto() {
			 return false;
		 }
		#endregion
		#region KnownCertificates
		/// <summary>
		/// Additional certificates for chain validation.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional certificates for chain validation.")]
		 public CertificateList KnownCertificates {
			// Settable collection like BlockedCertificates, wrapped with false.
			get {
				try
				{
					sbx220w.QnT val = this.obj.NN();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			}
			set {try {
				this.obj.Z(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);} } }
		#endregion
		#region KnownCRLs
		/// <summary>
		/// Additional CRLs for chain validation.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional CRLs for chain validation.")]
		 public CRLList KnownCRLs {
			// Settable CRL collection; a non-null value must wrap an sbx220w.Qnv.
			get {
				try
				{
					sbx220w.Qnv val = this.obj.NH();
					return val != null ? new CRLList(val, false, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			}
			set {try {
				this.obj.oo(value != null ? (sbx220w.Qnv)value.GetUnderlyingObject() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);} } }
		#endregion
		#region KnownOCSPs
		/// <summary>
		/// Additional OCSP responses for chain validation.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Additional OCSP responses for chain validation.")]
		 public OCSPResponseList KnownOCSPs {
			// Settable OCSP collection; a non-null value must wrap an sbx220w.QnH.
			get {
				try
				{
					sbx220w.QnH val = this.obj.NS();
					return val != null ? new OCSPResponseList(val, false, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			}
			set {try {
				this.obj.oa(value != null ? (sbx220w.QnH)value.GetUnderlyingObject() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);} } }
		#endregion
		#region NewSignature
		/// <summary>
		/// Provides access to new signature properties.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Provides access to new signature properties.")]
		 public PDFSignature NewSignature {
			// A new PDFSignature wrapper is built on each read, so two reads give different
			// wrapper objects.
			get {
				try
				{
					sbx220w.QKc val = this.obj.x();
					return val != null ? new PDFSignature(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			} }
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeNewSignature() {
			 return false;
		 }
		#endregion
		#region OCSPs
		/// <summary>
		/// A collection of OCSP responses embedded into the signature.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A collection of OCSP responses embedded into the signature.")]
		 public OCSPResponseList OCSPs {
			// Read-only OCSP collection wrapped with true, unlike the settable KnownOCSPs.
			get {
				try
				{
					sbx220w.QnH val = this.obj.DP();
					return val != null ? new OCSPResponseList(val, true, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			} }
		#endregion
		#region Pages
		/// <summary>
		/// A list of pages contained in the document.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A list of pages contained in the document.")]
		 public PDFPageList Pages {
			// Read-only page list, rebuilt on each read.
			get {
				try
				{
					sbx220w.QKf val = this.obj.ih();
					return val != null ? new PDFPageList(val, true, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			} }
		#endregion
		#region Proxy
		/// <summary>
		/// The proxy server settings.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The proxy server settings.")]
		 public ProxySettings Proxy {
			// Read-only reference to the proxy settings; a new ProxySettings wrapper is built on
			// each read.
			get {
				try
				{
					sbx220w.Dv val = this.obj.NF();
					return val != null ? new ProxySettings(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			} }
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeProxy() {
			 return false;
		 }
		#endregion
		#region Signatures
		/// <summary>
		/// Provides details of all signatures and empty fields found in the PDF document.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Provides details of all signatures and empty fields found in the PDF document.")]
		 public PDFSignatureList Signatures {
			// Read-only list of signatures, wrapped with true.
			get {
				try
				{
					sbx220w.QKT val = this.obj.DD();
					return val != null ? new PDFSignatureList(val, true, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			} }
		#endregion
		#region SigningCertificate
		/// <summary>
		/// The certificate to be used for signing.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The certificate to be used for signing.")]
		 public Certificate SigningCertificate {
			// Reads through obj.U and wraps the result in a new Certificate; null when none is
			// set.
			get {
				try {
					sbx220w.Qnc val = this.obj.U();
					return val != null ? new Certificate(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			}
			// Passing null passes null to obj.
			set {try {
				this.obj.Y(value != null ? value.Unwrap() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxPdfsignerException(e);} } }
		 /// <summary>
		 /// Persisted by the designer only while a certificate is set.
		 /// </summary>
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeSigningCertificate() {
			return SigningCertificate != null;
		 }
		#endregion
		#region SigningChain
		/// <summary>
		/// The signing certificate chain.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The signing certificate chain.")]
		 public CertificateList SigningChain {
			// Settable chain, wrapped with false.
			get {
				try
				{
					sbx220w.QnT val = this.obj.M();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			}
			set {try {
				this.obj.W(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);} } }
		#endregion
		#region SocketSettings
		/// <summary>
		/// Manages network connection settings.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages network connection settings.")]
		 public SocketSettings SocketSettings {
			// Read-only reference to socket settings, with a new wrapper built on each read.
			get {
				try
				{
					sbx220w.Db val = this.obj.Ne();
					return val != null ? new SocketSettings(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			} }
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeSocketSettings() {
			 return false;
		 }
		#endregion
		#region Timestamps
		/// <summary>
		/// Contains a collection of timestamps for the processed document.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Contains a collection of timestamps for the processed document.")]
		 public TimestampInfoList Timestamps {
			// Read-only timestamp list, wrapped with true.
			get {
				try
				{
					sbx220w.@in val = this.obj.Dy();
					return val != null ? new TimestampInfoList(val, true, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			} }
		#endregion
		#region TLSClientChain
		/// <summary>
		/// The TLS client certificate chain.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The TLS client certificate chain.")]
		 public CertificateList TLSClientChain {
			// Settable client chain, wrapped with false like the other settable certificate lists.
			get {
				try
				{
					sbx220w.QnT val = this.obj.NA();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			}
			set {try {
				this.obj.of(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);} } }
		#endregion
		#region TLSServerChain
		/// <summary>
		/// The TLS server's certificate chain.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The TLS server's certificate chain.")]
		 public CertificateList TLSServerChain {
			// Read-only server chain, wrapped with true.
			get {
				try
				{
					sbx220w.QnT val = this.obj.NM();
					return val != null ? new CertificateList(val, true, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			} }
		#endregion
		#region TLSSettings
		/// <summary>
		/// Manages TLS layer settings.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Manages TLS layer settings.")]
		 public TLSSettings TLSSettings {
			// Read-only reference to TLS settings, with a new wrapper built on each read.
			get {
				try
				{
					sbx220w.zQ val = this.obj.NT();
					return val != null ? new TLSSettings(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			} }
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeTLSSettings() {
			 return false;
		 }
		#endregion
		#region TrustedCertificates
		/// <summary>
		/// A list of trusted certificates for chain validation.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A list of trusted certificates for chain validation.")]
		 public CertificateList TrustedCertificates {
			// Settable trusted list, wrapped with false.
			get {
				try
				{
					sbx220w.QnT val = this.obj.NO();
					return val != null ? new CertificateList(val, false, 0) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxException(e);}
			}
			set {try {
				this.obj.i(value != null ? (sbx220w.QnT)value.GetUnderlyingObject() : null);
			} catch(sbx220w.zi e) {
				throw new SecureBlackboxException(e);} } }
		#endregion
		#region Widget
		/// <summary>
		/// Provides access to signature widget properties.
		/// </summary>
		[Category("PDFSigner")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Provides access to signature widget properties.")]
		 public PDFWidget Widget {
			// Read-only reference to widget settings; a new PDFWidget is built on each read.
			get {
				try
				{
					sbx220w.QKU val = this.obj.Y();
					return val != null ? new PDFWidget(val) : null;
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
			} }
		 [EditorBrowsable(EditorBrowsableState.Never)]
		 private bool ShouldSerializeWidget() {
			 return false;
		 }
		#endregion
 		#region AutoValidateSignatures
 		/// <summary>
 		/// Specifies whether PDFSigner should validate any present signatures when the document is opened.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue(false)]
 		[Description("Specifies whether PDFSigner should validate any present signatures when the document is opened.")]
 		public Boolean AutoValidateSignatures {
			// Scalar properties from here on read and write obj directly and convert sbx220w.zi to
			// SecureBlackboxPdfsignerException. The false default matches obj.oe(false) in the
			// constructor.
			get {
				try {
					return obj.Nx();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.oe(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region EmptyFieldIndex
 		/// <summary>
 		/// Specifies the index of the empty signature field to sign.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue(-1)]
 		[Description("Specifies the index of the empty signature field to sign.")]
 		public int EmptyFieldIndex {
			// The -1 default matches C(-1) in the constructor; the value is not range-checked
			// here.
			get {
				try {
					return obj.l();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.C(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region FIPSMode
 		/// <summary>
 		/// Reserved.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue(false)]
 		[Description("Reserved.")]
 		public Boolean FIPSMode {
			// The false default matches d(false) in the constructor.
			get {
				try {
					return obj.d();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.d(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region IgnoreChainValidationErrors
 		/// <summary>
 		/// Makes the component tolerant to chain validation errors.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue(false)]
 		[Description("Makes the component tolerant to chain validation errors.")]
 		public Boolean IgnoreChainValidationErrors {
			// The false default matches V(false) in the constructor.
			get {
				try {
					return obj.Z();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.V(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region InputBytes
 		/// <summary>
 		/// Use this property to pass the input to component in the byte array form.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(false)]
 		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
 		[Description("Use this property to pass the input to component in the byte array form.")]
 		public byte[] InputBytes {
			// The getter returns the array that obj gives back through the sbx220w.QKO view, with
			// no copy made here.
			get {
				try {
					return ((sbx220w.QKO)obj).E();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			// The setter clones the array, so later changes to the caller's array do not reach
			// obj; null is passed as null.
			set {try {
				obj.f(value != null ? (byte[])value.Clone() : null);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region InputFile
 		/// <summary>
 		/// The PDF file to be signed or updated.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue("")]
 		[Description("The PDF file to be signed or updated.")]
 		public string InputFile {
			// The "" default matches Y("") in the constructor.
			get {
				try {
					return obj.a();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.Y(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region InputStream
 		/// <summary>
 		/// A stream containing the PDF document to be signed or updated.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(false)]
		[DefaultValue(null)]
 		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
 		[Description("A stream containing the PDF document to be signed or updated.")]
 		public System.IO.Stream InputStream {
			// The stream reference is handed to obj as given; the getter reads it back through the
			// sbx220w.QKO view.
			get {
				try {
					return ((sbx220w.QKO)obj).x();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.p(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region OfflineMode
 		/// <summary>
 		/// Switches the component to the offline mode.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue(false)]
 		[Description("Switches the component to the offline mode.")]
 		public Boolean OfflineMode {
			// The false default matches p(false) in the constructor.
			get {
				try {
					return obj.V();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.p(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region OutputBytes
 		/// <summary>
 		/// Use this property to read the output the component object has produced.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(false)]
 		[ReadOnly(true)]
 		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
 		[Description("Use this property to read the output the component object has produced.")]
 		public byte[] OutputBytes {
			// No setter. The getter returns obj's array with no copy made here.
			get {
				try {
					return obj.iP();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			}
 		#endregion
 		#region OutputFile
 		/// <summary>
 		/// The file to save the signed or updated document to.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue("")]
 		[Description("The file to save the signed or updated document to.")]
 		public string OutputFile {
			// The "" default matches W("") in the constructor.
			get {
				try {
					return obj.@if();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.W(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region OutputStream
 		/// <summary>
 		/// The stream to write the signed document to.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(false)]
		[DefaultValue(null)]
 		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
 		[Description("The stream to write the signed document to.")]
 		public System.IO.Stream OutputStream {
			// The stream reference is passed to obj as given.
			get {
				try {
					return obj.ii();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.d(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region Password
 		/// <summary>
 		/// The decryption password.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue("")]
 		[Description("The decryption password.")]
 		public string Password {
			// Reads through the sbx220w.QKJ view and writes with obj.Q; the default matches Q("")
			// in the constructor.
			get {
				try {
					return ((sbx220w.QKJ)obj).l();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.Q(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region Profile
 		/// <summary>
 		/// Specifies a pre-defined profile to apply when creating the signature.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue("")]
 		[Description("Specifies a pre-defined profile to apply when creating the signature.")]
 		public string Profile {
			// The "" default matches od("") in the constructor.
			get {
				try {
					return obj.NW();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.od(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region RevocationCheck
 		/// <summary>
 		/// Specifies the kind(s) of revocation check to perform.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue(PdfsignerRevocationChecks.crcAuto)]
 		[Description("Specifies the kind(s) of revocation check to perform.")]
 		public PdfsignerRevocationChecks RevocationCheck {
			// Stored in obj as an int. The getter casts it back, so an int with no matching enum
			// member comes back as that raw number instead of failing.
			get {
				try {
					return (PdfsignerRevocationChecks)obj.Q();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.Q((int)value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region TimestampServer
 		/// <summary>
 		/// The address of the timestamping server.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue("")]
 		[Description("The address of the timestamping server.")]
 		public string TimestampServer {
			// The "" default matches x("") in the constructor.
			get {
				try {
					return obj.W();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.x(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
 		#region ValidationMoment
 		/// <summary>
 		/// The time point at which signature validity is to be established.
 		/// </summary>
 		[Category("PDFSigner")]
 		[Browsable(true)]
		[DefaultValue("")]
 		[Description("The time point at which signature validity is to be established.")]
 		public string ValidationMoment {
			// A plain string passed through without any date parsing; the "" default matches M("")
			// in the constructor.
			get {
				try {
					return obj.Dn();
				} catch(sbx220w.zi e) { 
					throw new SecureBlackboxPdfsignerException(e);}
				}
			set {try {
				obj.M(value);
		  } catch(sbx220w.zi e) {
		    throw new SecureBlackboxPdfsignerException(e);} } }
 		#endregion
		#endregion

		#region Connection properties 
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutPdfsignerTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		 public string About {
			// The getter returns a fixed string and the setter discards its value, so nothing a
			// caller assigns is kept.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		 }
		#endregion

		#region Delegate Declarations
		/// <summary>
		/// Every handler delegate has the same shape: an Object sender, which the Fire methods
		/// always set to this Pdfsigner, and the matching argument class.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(Object sender, PdfsignerSupercoreInterceptEventArgs e);
		
		public delegate void OnChainElementDownloadHandler(Object sender, PdfsignerChainElementDownloadEventArgs e);
		
		public delegate void OnChainElementNeededHandler(Object sender, PdfsignerChainElementNeededEventArgs e);
		
		public delegate void OnChainValidatedHandler(Object sender, PdfsignerChainValidatedEventArgs e);
		
		public delegate void OnChainValidationProgressHandler(Object sender, PdfsignerChainValidationProgressEventArgs e);
		
		public delegate void OnDocumentLoadedHandler(Object sender, PdfsignerDocumentLoadedEventArgs e);
		
		public delegate void OnEncryptedHandler(Object sender, PdfsignerEncryptedEventArgs e);
		
		public delegate void OnErrorHandler(Object sender, PdfsignerErrorEventArgs e);
		
		public delegate void OnExternalDecryptHandler(Object sender, PdfsignerExternalDecryptEventArgs e);
		
		public delegate void OnExternalSignHandler(Object sender, PdfsignerExternalSignEventArgs e);
		
		public delegate void OnNotificationHandler(Object sender, PdfsignerNotificationEventArgs e);
		
		public delegate void OnPreRenderWidgetHandler(Object sender, PdfsignerPreRenderWidgetEventArgs e);
		
		public delegate void OnSignatureFoundHandler(Object sender, PdfsignerSignatureFoundEventArgs e);
		
		public delegate void OnSignatureValidatedHandler(Object sender, PdfsignerSignatureValidatedEventArgs e);
		
		public delegate void OnTimestampFoundHandler(Object sender, PdfsignerTimestampFoundEventArgs e);
		
		public delegate void OnTimestampRequestHandler(Object sender, PdfsignerTimestampRequestEventArgs e);
		
		public delegate void OnTimestampValidatedHandler(Object sender, PdfsignerTimestampValidatedEventArgs e);
		
		public delegate void OnTLSCertNeededHandler(Object sender, PdfsignerTLSCertNeededEventArgs e);
		
		public delegate void OnTLSCertValidateHandler(Object sender, PdfsignerTLSCertValidateEventArgs e);
		
		public delegate void OnTLSEstablishedHandler(Object sender, PdfsignerTLSEstablishedEventArgs e);
		
		public delegate void OnTLSHandshakeHandler(Object sender, PdfsignerTLSHandshakeEventArgs e);
		
		public delegate void OnTLSShutdownHandler(Object sender, PdfsignerTLSShutdownEventArgs e);
		#endregion

        /// <summary>
        /// Static, so all instances share it. The constructor's web-context branch passes it to
        /// both LockContext and UnlockContext, which must receive the same object.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();
    }
}
