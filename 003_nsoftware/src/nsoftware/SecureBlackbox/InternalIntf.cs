/*
 * Defines classes derived from System.EventArgs, each named for an ASiCSigner event, plus one
 * completion type. Each class keeps its values in internal fields, so only code inside this
 * assembly can fill them, and exposes them to handlers through properties. Most properties are
 * read-only. The few with setters are the only values a handler can change on the object it
 * receives. Every writable flag or code starts as false, zero or null. Most classes also hold a
 * Charset field that has no public accessor.
 */
namespace nsoftware.SecureBlackbox
{
    using System;
    using System.Resources;

    #region Event Args Classes
    /// <summary>
    /// Unlike the other classes here, Charset is a public read-write property backed by _charset.
    /// OpId, Id and Obj stay read-only, and Obj is typed as plain object, so a handler has to cast
    /// it to use it.
    /// </summary>
    public class ASiCSignerSupercoreInterceptEventArgs : global::System.EventArgs
    {
        internal int _opId;
        public int OpId { get { return _opId; } }
        internal string _id;
        public string Id { get { return _id; } }
        internal object _obj;
        public object Obj { get { return _obj; } }
        internal string _charset;
        public string Charset { get { return _charset; } set { _charset = value; } }
    }

    public class ASiCSignerChainElementDownloadEventArgs : global::System.EventArgs
    {

        /// <summary>
        /// Charset and _Kind are two separate fields declared on one line, and Charset has no
        /// public property. Kind, CertRDN, CACertRDN and Location are read-only. Action is the one
        /// value a handler can write, and it starts at 0.
        /// </summary>
        internal string Charset;        internal int _Kind;
        public int Kind { get { return _Kind; } }
        internal string _CertRDN;
        public string CertRDN { get { return _CertRDN; } }
        internal string _CACertRDN;
        public string CACertRDN { get { return _CACertRDN; } }
        internal string _Location;
        public string Location { get { return _Location; } }
        internal int _Action = 0;
        public int Action { get { return _Action; } set { _Action = value; } }
    }

    /// <summary>
    /// Has the same fields as the download args except Location and Action, so a handler receives
    /// Kind and the two RDNs but has nothing it can set.
    /// </summary>
    public class ASiCSignerChainElementNeededEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _Kind;
        public int Kind { get { return _Kind; } }
        internal string _CertRDN;
        public string CertRDN { get { return _CertRDN; } }
        internal string _CACertRDN;
        public string CACertRDN { get { return _CACertRDN; } }
    }

    /// <summary>
    /// Body returns the stored array reference, not a copy, so writing to its elements through Body
    /// changes _Body itself. URI is the only settable property.
    /// </summary>
    public class ASiCSignerChainElementStoreEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _Kind;
        public int Kind { get { return _Kind; } }
        internal byte[] _Body;
        public byte[] Body { get { return _Body; } }
        internal string _URI;
        public string URI { get { return _URI; } set { _URI = value; } }
    }

    /// <summary>
    /// Index, EntityLabel, SubjectRDN and the two integer results are read-only. Cancel, false by
    /// default, is the only value a handler can change.
    /// </summary>
    public class ASiCSignerChainValidatedEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _Index;
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _SubjectRDN;
        public string SubjectRDN { get { return _SubjectRDN; } }
        internal int _ValidationResult;
        public int ValidationResult { get { return _ValidationResult; } }
        internal int _ValidationDetails;
        public int ValidationDetails { get { return _ValidationDetails; } }
        internal bool _Cancel = false;
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
    }

    /// <summary>
    /// EventKind is a string here rather than an integer code. Action is writable and starts at 0,
    /// as in the download args.
    /// </summary>
    public class ASiCSignerChainValidationProgressEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _EventKind;
        public string EventKind { get { return _EventKind; } }
        internal string _CertRDN;
        public string CertRDN { get { return _CertRDN; } }
        internal string _CACertRDN;
        public string CACertRDN { get { return _CACertRDN; } }
        internal int _Action = 0;
        public int Action { get { return _Action; } set { _Action = value; } }
    }

    /// <summary>
    /// Carries no data for a handler to read; its only public member is the Cancel flag, which
    /// starts false.
    /// </summary>
    public class ASiCSignerContainerLoadedEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal bool _Cancel = false;
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
    }

    /// <summary>
    /// ErrorCode and Description are both read-only, so a handler can inspect the error but has
    /// nothing to change.
    /// </summary>
    public class ASiCSignerErrorEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _ErrorCode;
        public int ErrorCode { get { return _ErrorCode; } }
        internal string _Description;
        public string Description { get { return _Description; } }
    }

    /// <summary>
    /// All five values are strings, including both the input data and SignedData. SignedData is the
    /// only settable property, and it stays null unless a handler assigns it.
    /// </summary>
    public class ASiCSignerExternalSignEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _OperationId;
        public string OperationId { get { return _OperationId; } }
        internal string _HashAlgorithm;
        public string HashAlgorithm { get { return _HashAlgorithm; } }
        internal string _Pars;
        public string Pars { get { return _Pars; } }
        internal string _Data;
        public string Data { get { return _Data; } }
        internal string _SignedData;
        public string SignedData { get { return _SignedData; } set { _SignedData = value; } }
    }

    /// <summary>
    /// FileSize is a long, so sizes beyond the int range fit, while ModDate is kept as a string.
    /// Extract and DestFile are the two writable values; Extract starts false and DestFile starts
    /// null.
    /// </summary>
    public class ASiCSignerFileExtractionStartEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _FileName;
        public string FileName { get { return _FileName; } }
        internal long _FileSize;
        public long FileSize { get { return _FileSize; } }
        internal string _ModDate;
        public string ModDate { get { return _ModDate; } }
        internal bool _Extract = false;
        public bool Extract { get { return _Extract; } set { _Extract = value; } }
        internal string _DestFile;
        public string DestFile { get { return _DestFile; } set { _DestFile = value; } }
    }

    /// <summary>
    /// EventID and EventParam are read-only strings, and nothing on this class is settable.
    /// </summary>
    public class ASiCSignerNotificationEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _EventID;
        public string EventID { get { return _EventID; } }
        internal string _EventParam;
        public string EventParam { get { return _EventParam; } }
    }

    /// <summary>
    /// SerialNumber and SubjectKeyID return the stored arrays directly, not copies. CertFound is
    /// read-only, while ValidateSignature and ValidateChain are writable and both start false.
    /// </summary>
    public class ASiCSignerSignatureFoundEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _Index;
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        public string IssuerRDN { get { return _IssuerRDN; } }
        internal byte[] _SerialNumber;
        public byte[] SerialNumber { get { return _SerialNumber; } }
        internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        internal bool _CertFound = false;
        public bool CertFound { get { return _CertFound; } }
        internal bool _ValidateSignature = false;
        public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
        internal bool _ValidateChain = false;
        public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
    }

    /// <summary>
    /// Shares the identity fields of the signature-found args. In place of the two validate flags
    /// it reports a read-only ValidationResult and offers Cancel, which defaults to false.
    /// </summary>
    public class ASiCSignerSignatureValidatedEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _Index;
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        public string IssuerRDN { get { return _IssuerRDN; } }
        internal byte[] _SerialNumber;
        public byte[] SerialNumber { get { return _SerialNumber; } }
        internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        internal int _ValidationResult;
        public int ValidationResult { get { return _ValidationResult; } }
        internal bool _Cancel = false;
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
    }

    /// <summary>
    /// Mirrors the signature-found args, with ValidateTimestamp in place of ValidateSignature. Both
    /// writable flags start false.
    /// </summary>
    public class ASiCSignerTimestampFoundEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _Index;
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        public string IssuerRDN { get { return _IssuerRDN; } }
        internal byte[] _SerialNumber;
        public byte[] SerialNumber { get { return _SerialNumber; } }
        internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        internal bool _CertFound = false;
        public bool CertFound { get { return _CertFound; } }
        internal bool _ValidateTimestamp = false;
        public bool ValidateTimestamp { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }
        internal bool _ValidateChain = false;
        public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }
    }

    /// <summary>
    /// TSA and TimestampRequest are read-only strings. A handler can write TimestampResponse, which
    /// is null until set, and SuppressDefault, which is false until set.
    /// </summary>
    public class ASiCSignerTimestampRequestEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _TSA;
        public string TSA { get { return _TSA; } }
        internal string _TimestampRequest;
        public string TimestampRequest { get { return _TimestampRequest; } }
        internal string _TimestampResponse;
        public string TimestampResponse { get { return _TimestampResponse; } set { _TimestampResponse = value; } }
        internal bool _SuppressDefault = false;
        public bool SuppressDefault { get { return _SuppressDefault; } set { _SuppressDefault = value; } }
    }

    /// <summary>
    /// Besides the shared identity fields it carries Time as a string and three integer results.
    /// The two chain results are kept separate from the timestamp's own ValidationResult. Cancel is
    /// the only writable member.
    /// </summary>
    public class ASiCSignerTimestampValidatedEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal int _Index;
        public int Index { get { return _Index; } }
        internal string _EntityLabel;
        public string EntityLabel { get { return _EntityLabel; } }
        internal string _IssuerRDN;
        public string IssuerRDN { get { return _IssuerRDN; } }
        internal byte[] _SerialNumber;
        public byte[] SerialNumber { get { return _SerialNumber; } }
        internal byte[] _SubjectKeyID;
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        internal string _Time;
        public string Time { get { return _Time; } }
        internal int _ValidationResult;
        public int ValidationResult { get { return _ValidationResult; } }
        internal int _ChainValidationResult;
        public int ChainValidationResult { get { return _ChainValidationResult; } }
        internal int _ChainValidationDetails;
        public int ChainValidationDetails { get { return _ChainValidationDetails; } }
        internal bool _Cancel = false;
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
    }

    /// <summary>
    /// Host and CANames are read-only strings, and the class has no settable member.
    /// </summary>
    public class ASiCSignerTLSCertNeededEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _Host;
        public string Host { get { return _Host; } }
        internal string _CANames;
        public string CANames { get { return _CANames; } }
    }

    /// <summary>
    /// Accept starts false, so a handler that does not set it leaves the value false. ServerHost
    /// and ServerIP are read-only.
    /// </summary>
    public class ASiCSignerTLSCertValidateEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _ServerHost;
        public string ServerHost { get { return _ServerHost; } }
        internal string _ServerIP;
        public string ServerIP { get { return _ServerIP; } }
        internal bool _Accept = false;
        public bool Accept { get { return _Accept; } set { _Accept = value; } }
    }

    /// <summary>
    /// ConnectionId returns the stored byte array reference rather than a copy. Abort, false by
    /// default, is the only writable member.
    /// </summary>
    public class ASiCSignerTLSEstablishedEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _Host;
        public string Host { get { return _Host; } }
        internal string _Version;
        public string Version { get { return _Version; } }
        internal string _Ciphersuite;
        public string Ciphersuite { get { return _Ciphersuite; } }
        internal byte[] _ConnectionId;
        public byte[] ConnectionId { get { return _ConnectionId; } }
        internal bool _Abort = false;
        public bool Abort { get { return _Abort; } set { _Abort = value; } }
    }

    /// <summary>
    /// Gives a handler only Host to read and Abort, false by default, to write.
    /// </summary>
    public class ASiCSignerTLSHandshakeEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _Host;
        public string Host { get { return _Host; } }
        internal bool _Abort = false;
        public bool Abort { get { return _Abort; } set { _Abort = value; } }
    }

    /// <summary>
    /// Holds just the read-only Host alongside the inaccessible Charset field.
    /// </summary>
    public class ASiCSignerTLSShutdownEventArgs : global::System.EventArgs
    {

        internal string Charset;        internal string _Host;
        public string Host { get { return _Host; } }
    }

    /// <summary>
    /// Unlike the other classes it has no Charset field. ErrorCode and Description match the error
    /// args and are read-only.
    /// </summary>
    public class ASiCSignerAsyncCompletedEventArgs : global::System.EventArgs
    {
        internal int _ErrorCode;
        public int ErrorCode { get { return _ErrorCode; } }
        internal string _Description;
        public string Description { get { return _Description; } }
    }
    #endregion
}
