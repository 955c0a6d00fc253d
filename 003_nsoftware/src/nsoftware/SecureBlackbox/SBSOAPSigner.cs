/*
 * Argument classes for the events of a SOAP signer component, one class per event. Each keeps its
 * data in internal fields that code inside this assembly fills in, and exposes them through public
 * properties. Most properties are read-only, so a handler can only inspect them. The few
 * properties with setters, such as Cancel, Action, Accept, Abort, SignedData, Text or
 * TimestampResponse, are the only values a handler can write back into the internal fields for
 * code in the assembly to read. Every class except the async-completed one has an internal Charset
 * field. Only the intercept class makes Charset a public read-write property.
 */
using System;
using System.ComponentModel;
using System.IO;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
    // SOAPSigner notifications event arguments.
    #pragma warning disable CS1591

    public class SOAPSignerSupercoreInterceptEventArgs : EventArgs
    {
        /// <summary>
        /// Here Charset sits behind a public read-write property, unlike the other classes, where
        /// it is an internal field with no accessor.
        /// </summary>
        internal String _charset;

        /// <summary>
        /// These three values are read-only to handlers; Obj is typed object, so a handler must
        /// cast it to use it.
        /// </summary>
        internal int _opId;
        internal String _id;
        internal Object _obj;

        public int OpId { get { return _opId; } }
        public String Id { get { return _id; } }
        public Object Obj { get { return _obj; } }
        public String Charset { get { return _charset; } set { _charset = value; } }

    }

    #pragma warning restore CS1591


    #pragma warning disable CS1591

    // SOAPSigner chain element download event arguments
    public class SOAPSignerChainElementDownloadEventArgs : EventArgs
    {
        /// <summary>
        /// Internal with no public accessor, so only code in this assembly can set or read it; the
        /// same holds in the classes that follow.
        /// </summary>
        internal String Charset;
        internal int _Kind;
        internal String _CertRDN;
        internal String _CACertRDN;
        internal String _Location;
        /// <summary>
        /// Backs the only writable property of this class, so it is the one value a handler can
        /// change.
        /// </summary>
        internal int _Action;

        public int Kind { get { return _Kind; } }
        public String CertRDN { get { return _CertRDN; } }
        public String CACertRDN { get { return _CACertRDN; } }
        public String Location { get { return _Location; } }
        public int Action { get { return _Action; } set { _Action = value; } }

    }

    // SOAPSigner chain element needed event arguments
    public class SOAPSignerChainElementNeededEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Carries the same kind and two RDN strings as the download arguments but no Location or
        /// Action, so every member here is read-only to a handler.
        /// </summary>
        internal int _Kind;
        internal String _CertRDN;
        internal String _CACertRDN;

        public int Kind { get { return _Kind; } }
        public String CertRDN { get { return _CertRDN; } }
        public String CACertRDN { get { return _CACertRDN; } }

    }

    // SOAPSigner chain element store event arguments
    public class SOAPSignerChainElementStoreEventArgs : EventArgs
    {
        internal String Charset;
        internal int _Kind;
        /// <summary>
        /// Body has only a getter, but it hands out the stored array itself, so the property cannot
        /// replace the array.
        /// </summary>
        internal byte[] _Body;
        /// <summary>
        /// URI is the only writable member, while Kind and Body are read-only.
        /// </summary>
        internal String _URI;

        public int Kind { get { return _Kind; } }
        public byte[] Body { get { return _Body; } }
        public String URI { get { return _URI; } set { _URI = value; } }

    }

    // SOAPSigner chain validated event arguments
    public class SOAPSignerChainValidatedEventArgs : EventArgs
    {
        internal String Charset;
        internal int _Index;
        internal String _EntityLabel;
        internal String _SubjectRDN;
        internal int _ValidationResult;
        internal int _ValidationDetails;
        /// <summary>
        /// Cancel is the only writable field; index, label, subject and the two validation integers
        /// are read-only.
        /// </summary>
        internal bool _Cancel;

        public int Index { get { return _Index; } }
        public String EntityLabel { get { return _EntityLabel; } }
        public String SubjectRDN { get { return _SubjectRDN; } }
        public int ValidationResult { get { return _ValidationResult; } }
        public int ValidationDetails { get { return _ValidationDetails; } }
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

    }

    // SOAPSigner chain validation progress event arguments
    public class SOAPSignerChainValidationProgressEventArgs : EventArgs
    {
        internal String Charset;
        internal String _EventKind;
        internal String _CertRDN;
        internal String _CACertRDN;
        /// <summary>
        /// Action is writable while EventKind and the two RDN strings are read-only, the same
        /// pattern as the download arguments.
        /// </summary>
        internal int _Action;

        public String EventKind { get { return _EventKind; } }
        public String CertRDN { get { return _CertRDN; } }
        public String CACertRDN { get { return _CACertRDN; } }
        public int Action { get { return _Action; } set { _Action = value; } }

    }

    // SOAPSigner error event arguments
    public class SOAPSignerErrorEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Both values are read-only, so a handler of this event cannot return anything through
        /// these arguments.
        /// </summary>
        internal int _ErrorCode;
        internal String _Description;

        public int ErrorCode { get { return _ErrorCode; } }
        public String Description { get { return _Description; } }

    }

    // SOAPSigner external key sign event arguments
    public class SOAPSignerExternalSignEventArgs : EventArgs
    {
        internal String Charset;
        internal String _OperationId;
        internal String _HashAlgorithm;
        internal String _Pars;
        internal String _Data;
        /// <summary>
        /// SignedData is the only writable field; the operation id, hash algorithm, parameters and
        /// data are input values that a handler can only read.
        /// </summary>
        internal String _SignedData;

        public String OperationId { get { return _OperationId; } }
        public String HashAlgorithm { get { return _HashAlgorithm; } }
        public String Pars { get { return _Pars; } }
        public String Data { get { return _Data; } }
        public String SignedData { get { return _SignedData; } set { _SignedData = value; } }

    }

    // SOAPSigner format element event arguments
    public class SOAPSignerFormatElementEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Both whitespace strings have setters, while level, path and the child-element flag are
        /// read-only context.
        /// </summary>
        internal String _StartTagWhitespace;
        internal String _EndTagWhitespace;
        internal int _Level;
        internal String _Path;
        internal bool _HasChildElements;

        public String StartTagWhitespace { get { return _StartTagWhitespace; } set { _StartTagWhitespace = value; } }
        public String EndTagWhitespace { get { return _EndTagWhitespace; } set { _EndTagWhitespace = value; } }
        public int Level { get { return _Level; } }
        public String Path { get { return _Path; } }
        public bool HasChildElements { get { return _HasChildElements; } }

    }

    // SOAPSigner format text event arguments
    public class SOAPSignerFormatTextEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Text is writable, while TextType, Level and Path have getters only.
        /// </summary>
        internal String _Text;
        internal int _TextType;
        internal int _Level;
        internal String _Path;

        public String Text { get { return _Text; } set { _Text = value; } }
        public int TextType { get { return _TextType; } }
        public int Level { get { return _Level; } }
        public String Path { get { return _Path; } }

    }

    // SOAPSigner message loaded event arguments
    public class SOAPSignerMessageLoadedEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Apart from the internal Charset, Cancel is the only member.
        /// </summary>
        internal bool _Cancel;

        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

    }

    // SOAPSigner notification event arguments
    public class SOAPSignerNotificationEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Both strings are read-only to a handler.
        /// </summary>
        internal String _EventID;
        internal String _EventParam;

        public String EventID { get { return _EventID; } }
        public String EventParam { get { return _EventParam; } }

    }

    // SOAPSigner reference validated event arguments
    public class SOAPSignerReferenceValidatedEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Every public property here is read-only, including the DigestValid flag.
        /// </summary>
        internal int _ReferenceIndex;
        internal String _ID;
        internal String _URI;
        internal String _RefType;
        internal bool _DigestValid;

        public int ReferenceIndex { get { return _ReferenceIndex; } }
        public String ID { get { return _ID; } }
        public String URI { get { return _URI; } }
        public String RefType { get { return _RefType; } }
        public bool DigestValid { get { return _DigestValid; } }

    }

    // SOAPSigner resolve reference event arguments
    public class SOAPSignerResolveReferenceEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Only an index and a URI are exposed, both read-only; this class has no setter through
        /// which a handler could return a value.
        /// </summary>
        internal int _ReferenceIndex;
        internal String _URI;

        public int ReferenceIndex { get { return _ReferenceIndex; } }
        public String URI { get { return _URI; } }

    }

    // SOAPSigner signature found event arguments
    public class SOAPSignerSignatureFoundEventArgs : EventArgs
    {
        internal String Charset;
        internal int _Index;
        internal String _EntityLabel;
        internal String _IssuerRDN;
        internal byte[] _SerialNumber;
        internal byte[] _SubjectKeyID;
        /// <summary>
        /// CertFound is read-only, while ValidateSignature and ValidateChain both have setters, so
        /// a handler can change either flag on its own.
        /// </summary>
        internal bool _CertFound;
        internal bool _ValidateSignature;
        internal bool _ValidateChain;

        public int Index { get { return _Index; } }
        public String EntityLabel { get { return _EntityLabel; } }
        public String IssuerRDN { get { return _IssuerRDN; } }
        public byte[] SerialNumber { get { return _SerialNumber; } }
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        public bool CertFound { get { return _CertFound; } }
        public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }
        public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }

    }

    // SOAPSigner signature validated event arguments
    public class SOAPSignerSignatureValidatedEventArgs : EventArgs
    {
        internal String Charset;
        internal int _Index;
        internal String _EntityLabel;
        internal String _IssuerRDN;
        internal byte[] _SerialNumber;
        internal byte[] _SubjectKeyID;
        /// <summary>
        /// Same identifying fields as the signature-found arguments, plus a read-only
        /// ValidationResult and a writable Cancel.
        /// </summary>
        internal int _ValidationResult;
        internal bool _Cancel;

        public int Index { get { return _Index; } }
        public String EntityLabel { get { return _EntityLabel; } }
        public String IssuerRDN { get { return _IssuerRDN; } }
        public byte[] SerialNumber { get { return _SerialNumber; } }
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        public int ValidationResult { get { return _ValidationResult; } }
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

    }

    // SOAPSigner timestamp found event arguments
    public class SOAPSignerTimestampFoundEventArgs : EventArgs
    {
        internal String Charset;
        internal int _Index;
        internal String _EntityLabel;
        internal String _IssuerRDN;
        internal byte[] _SerialNumber;
        internal byte[] _SubjectKeyID;
        internal bool _CertFound;
        /// <summary>
        /// Follows the signature-found layout, with ValidateTimestamp in place of
        /// ValidateSignature; both flags are writable and CertFound is read-only.
        /// </summary>
        internal bool _ValidateTimestamp;
        internal bool _ValidateChain;

        public int Index { get { return _Index; } }
        public String EntityLabel { get { return _EntityLabel; } }
        public String IssuerRDN { get { return _IssuerRDN; } }
        public byte[] SerialNumber { get { return _SerialNumber; } }
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        public bool CertFound { get { return _CertFound; } }
        public bool ValidateTimestamp { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }
        public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }

    }

    // SOAPSigner timestamp request event arguments
    public class SOAPSignerTimestampRequestEventArgs : EventArgs
    {
        internal String Charset;
        internal String _TSA;
        internal String _TimestampRequest;
        /// <summary>
        /// TimestampResponse and SuppressDefault are writable, while TSA and TimestampRequest are
        /// read-only strings.
        /// </summary>
        internal String _TimestampResponse;
        internal bool _SuppressDefault;

        public String TSA { get { return _TSA; } }
        public String TimestampRequest { get { return _TimestampRequest; } }
        public String TimestampResponse { get { return _TimestampResponse; } set { _TimestampResponse = value; } }
        public bool SuppressDefault { get { return _SuppressDefault; } set { _SuppressDefault = value; } }

    }

    // SOAPSigner timestamp validated event arguments
    public class SOAPSignerTimestampValidatedEventArgs : EventArgs
    {
        internal String Charset;
        internal int _Index;
        internal String _EntityLabel;
        internal String _IssuerRDN;
        internal byte[] _SerialNumber;
        internal byte[] _SubjectKeyID;
        /// <summary>
        /// The time is held as a string, not a DateTime.
        /// </summary>
        internal String _Time;
        internal int _ValidationResult;
        internal int _ChainValidationResult;
        internal int _ChainValidationDetails;
        /// <summary>
        /// Cancel is the only writable field; the three validation integers and the rest are
        /// read-only.
        /// </summary>
        internal bool _Cancel;

        public int Index { get { return _Index; } }
        public String EntityLabel { get { return _EntityLabel; } }
        public String IssuerRDN { get { return _IssuerRDN; } }
        public byte[] SerialNumber { get { return _SerialNumber; } }
        public byte[] SubjectKeyID { get { return _SubjectKeyID; } }
        public String Time { get { return _Time; } }
        public int ValidationResult { get { return _ValidationResult; } }
        public int ChainValidationResult { get { return _ChainValidationResult; } }
        public int ChainValidationDetails { get { return _ChainValidationDetails; } }
        public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

    }

    // SOAPSigner TLS certificate needed event arguments
    public class SOAPSignerTLSCertNeededEventArgs : EventArgs
    {
        internal String Charset;
        internal String _Host;
        /// <summary>
        /// Both values are read-only strings, so this class has no setter.
        /// </summary>
        internal String _CANames;

        public String Host { get { return _Host; } }
        public String CANames { get { return _CANames; } }

    }

    // SOAPSigner TLS certificate validate event arguments
    public class SOAPSignerTLSCertValidateEventArgs : EventArgs
    {
        internal String Charset;
        internal String _ServerHost;
        internal String _ServerIP;
        /// <summary>
        /// Accept is writable, while the host name and address are read-only.
        /// </summary>
        internal bool _Accept;

        public String ServerHost { get { return _ServerHost; } }
        public String ServerIP { get { return _ServerIP; } }
        public bool Accept { get { return _Accept; } set { _Accept = value; } }

    }

    // SOAPSigner TLS established event arguments
    public class SOAPSignerTLSEstablishedEventArgs : EventArgs
    {
        internal String Charset;
        internal String _Host;
        internal String _Version;
        internal String _Ciphersuite;
        internal byte[] _ConnectionId;
        /// <summary>
        /// Abort is the only writable field; ConnectionId is exposed as a byte array with a getter
        /// only.
        /// </summary>
        internal bool _Abort;

        public String Host { get { return _Host; } }
        public String Version { get { return _Version; } }
        public String Ciphersuite { get { return _Ciphersuite; } }
        public byte[] ConnectionId { get { return _ConnectionId; } }
        public bool Abort { get { return _Abort; } set { _Abort = value; } }

    }

    // SOAPSigner TLS handshake event arguments
    public class SOAPSignerTLSHandshakeEventArgs : EventArgs
    {
        internal String Charset;
        internal String _Host;
        /// <summary>
        /// Host is read-only, and Abort is the one writable value.
        /// </summary>
        internal bool _Abort;

        public String Host { get { return _Host; } }
        public bool Abort { get { return _Abort; } set { _Abort = value; } }

    }

    // SOAPSigner TLS shutdown event arguments
    public class SOAPSignerTLSShutdownEventArgs : EventArgs
    {
        internal String Charset;
        /// <summary>
        /// Carries only the host and the internal Charset, both unchangeable by a handler.
        /// </summary>
        internal String _Host;

        public String Host { get { return _Host; } }

        #pragma warning restore CS1591

    }
}

namespace nsoftware.SecureBlackbox
{
    #pragma warning disable CS1591

    // SOAPSigner async completed event arguments
    public class SOAPSignerAsyncCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other argument classes, this one has no Charset field; it holds only a
        /// read-only error code and description.
        /// </summary>
        internal int _ErrorCode;
        internal String _Description;

        public int ErrorCode { get { return _ErrorCode; } }
        public String Description { get { return _Description; } }

        #pragma warning restore CS1591

    }
}
