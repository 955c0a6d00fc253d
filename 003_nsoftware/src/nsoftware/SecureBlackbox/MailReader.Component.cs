/*
 * Wraps a Core.MailLoader instance in a public component that loads S/MIME messages from bytes,
 * files or streams. It exposes the parsed headers, attachments, certificates and validation
 * settings as properties. Most properties and methods forward to the loader and turn
 * Core.SecureBlackboxErrorBase into a public exception type. The loader receives this component at
 * construction and calls back through the public Fire methods. These build event-argument objects,
 * run the subscribed handlers and copy any handler-changed values back into one-element arrays.
 * Operating methods first register the runtime key once, and the async load methods allow only one
 * pending call per instance.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    ///   Reads and decrypts S/MIME messages.
    /// </summary>
    /// <remarks>
    ///   <b>Handling Events</b>
    ///   <para />
    ///   The MailReader component reports various important events using events. The two principal events are:
    ///   <list><item><b>SignatureFound</b>:</item> This event fires as the component starts the signature validation procedure. The event provides information about the Message signature. Please use the <b>SignatureFoundEventArgs.ValidateSignature</b> argument to disable signature validation, and the <b>SignatureFoundEventArgs.ValidateChain</b> argument to disable chain validation if required.
    /// <item><b>DecryptionInfoNeeded</b>:</item>
    /// This event is fired when the decryption certificate is missing, to make sure the component has the correct key to decrypt the message. Please assign the corresponding certificate to the <b>DecryptionCertificate</b> property to provide the key.</list>
    /// 
    /// </remarks>
    public class MailReader : IDisposable, Core.ISupercoreEvents, Core.IDecryptionSignatureEvents
    {
        /// <summary>
        /// Core loader that holds the component's state. It is created in the constructor and
        /// disposed in MyDispose, and most members below dereference it directly.
        /// </summary>
        private Core.MailLoader obj = null;
        /// <summary>
        /// Per-instance object passed to the loader's constructor together with this component.
        /// </summary>
        private object syncObj = null;
        /// <summary>
        /// Name of the async load now running, or empty when none is. The LoadFrom*Async methods
        /// refuse to start while it is non-empty and clear it in their finally block, so a second
        /// async call made before the first ends throws InvalidOperationException.
        /// </summary>
        private string asyncMethodName = "";
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Cached context that GetHttpContext returns when non-null; otherwise the fallback from
        /// GetHttpContextBase is used.
        /// </summary>
        private static Object httpCtx = null;
        /// <summary>
        /// Runtime key given to the constructor or the RuntimeLicense setter, or found by the
        /// RuntimeLicense getter. Null means no key is known yet.
        /// </summary>
        private string rtk = null;
        /// <summary>
        /// True once the runtime key has been registered, or once the constructor's feature check
        /// has passed. Each operating method registers rtk while this is false and then sets it, so
        /// registration happens only once.
        /// </summary>
        private bool rtk_pass = false;
        /// <summary>
        /// License object released in MyDispose when non-null.
        /// </summary>
        private License lob = null;
        [System.ComponentModel.Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        [Description("Reports the completion of a certificate chain validation.")]
        public event OnChainValidatedHandler OnChainValidated;
        [Description("Asks the application to provide a decryption certificate.")]
        public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded;
        [Description("Reports information about errors during e-mail message loading, parsing or saving.")]
        public event OnErrorHandler OnError;
        [Description("Handles remote or external decryption.")]
        public event OnExternalDecryptHandler OnExternalDecrypt;
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        [Description("Signifies the start of signature validation.")]
        public event OnSignatureFoundHandler OnSignatureFound;
        [Description("Marks the completion of the signature validation routine.")]
        public event OnSignatureValidatedHandler OnSignatureValidated;
        /// <summary>
        /// Completion events for the async loaders. When a handler is attached, a load failure
        /// reaches it through the args' error fields and the task completes normally. When none is
        /// attached, the failure is thrown from the task instead.
        /// </summary>
        public event OnLoadFromBytesCompletedHandler LoadFromBytesCompleted;
        public event OnLoadFromFileCompletedHandler LoadFromFileCompleted;
        public event OnLoadFromStreamCompletedHandler LoadFromStreamCompleted;
        /// <summary>
        /// Reads and writes the context object held by the loader. Neither accessor translates
        /// exceptions, unlike the other properties.
        /// </summary>
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot
        {
            get
            {
                return obj.GetContext();
            }
            set
            {
                obj.SetContext(value);
            }
        }

        /// <summary>
        /// Hands an underlying object to OnSupercoreIntercept handlers. As in the other Fire
        /// methods, nothing happens when no handler is subscribed. An exception from a handler is
        /// wrapped with error code -1, passed to OnError if anyone subscribes, and stored on the
        /// loader with SetError instead of reaching the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            // Event args are built only when someone listens, so an event with no subscriber costs
            // only this null check.
            if (OnSupercoreIntercept != null)
            {
                MailReaderSupercoreInterceptEventArgs e = new MailReaderSupercoreInterceptEventArgs();
                // Every event-args object in these Fire methods takes its Charset from the
                // loader's GetName result.
                e.Charset = obj.GetName();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try
                {
                    OnSupercoreIntercept(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        MailReaderErrorEventArgs exn_e = new MailReaderErrorEventArgs();
                        exn_e._ErrorCode = error.GetErrorCode();
                        exn_e._Description = error.GetDescription();
                        OnError(this, exn_e);
                    }
                    // The handler's exception is not rethrown. It is only recorded on the loader
                    // through SetError, after OnError has seen it.
                    obj.SetError(error);
                }
            }
        }

        /// <summary>
        /// Reports the outcome of chain validation for the certificate named by subjectRDN. The
        /// integer result and details are passed through unchanged, and nothing is copied back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireChainValidated(string subjectRDN, int validationResult, int validationDetails)
        {
            if (OnChainValidated != null)
            {
                MailReaderChainValidatedEventArgs e = new MailReaderChainValidatedEventArgs();
                e.Charset = obj.GetName();
                e._SubjectRDN = subjectRDN;
                e._ValidationResult = validationResult;
                e._ValidationDetails = validationDetails;
                try
                {
                    OnChainValidated(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ChainValidated event handler: " + ex.Message);
                    if (OnError != null) {
                        MailReaderErrorEventArgs exn_e = new MailReaderErrorEventArgs();
                        exn_e._ErrorCode = error.GetErrorCode();
                        exn_e._Description = error.GetDescription();
                        OnError(this, exn_e);
                    }
                    obj.SetError(error);
                }
            }
        }

        /// <summary>
        /// Raised with the issuer, serial number and subject key ID that identify the needed
        /// decryption key. Only these identifying values go into the args, and nothing is read back
        /// from the args after the handler returns.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDecryptionInfoNeeded(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID)
        {
            if (OnDecryptionInfoNeeded != null)
            {
                MailReaderDecryptionInfoNeededEventArgs e = new MailReaderDecryptionInfoNeededEventArgs();
                e.Charset = obj.GetName();
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                try
                {
                    OnDecryptionInfoNeeded(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        MailReaderErrorEventArgs exn_e = new MailReaderErrorEventArgs();
                        exn_e._ErrorCode = error.GetErrorCode();
                        exn_e._Description = error.GetDescription();
                        OnError(this, exn_e);
                    }
                    obj.SetError(error);
                }
            }
        }

        /// <summary>
        /// Unlike the other Fire methods, a throwing OnError handler is not reported to OnError
        /// again, which would re-enter the same failing handler. The wrapped error goes only to the
        /// loader's SetError.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            if (OnError != null)
            {
                MailReaderErrorEventArgs e = new MailReaderErrorEventArgs();
                e.Charset = obj.GetName();
                e._ErrorCode = errorCode;
                e._Description = description;
                try
                {
                    OnError(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.SetError(error);
                }
            }
        }

        /// <summary>
        /// Lets a handler carry out decryption outside the component. data is a one-element in/out
        /// cell: data[0] seeds the args' data field, and afterwards that field is written back to
        /// data[0]. Example: data[0] arrives null, the handler stores a result string in the args,
        /// and the loader finds that string in data[0] on return.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data)
        {
            if (OnExternalDecrypt != null)
            {
                MailReaderExternalDecryptEventArgs e = new MailReaderExternalDecryptEventArgs();
                e.Charset = obj.GetName();
                e._OperationId = operationId;
                e._Algorithm = algorithm;
                e._Pars = pars;
                e._EncryptedData = encryptedData;
                // Needs at least one element; an empty array throws IndexOutOfRangeException here,
                // before any handler runs.
                e._Data = data[0];
                try
                {
                    OnExternalDecrypt(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
                    if (OnError != null) {
                        MailReaderErrorEventArgs exn_e = new MailReaderErrorEventArgs();
                        exn_e._ErrorCode = error.GetErrorCode();
                        exn_e._Description = error.GetDescription();
                        OnError(this, exn_e);
                    }
                    obj.SetError(error);
                }
                // Sits after the try/catch, so the value is copied back whether or not the handler
                // threw.
                data[0] = e._Data;
            }
        }

        /// <summary>
        /// Forwards a control-flow notification as an event ID and a parameter string. Both are
        /// passed through unmodified.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            if (OnNotification != null)
            {
                MailReaderNotificationEventArgs e = new MailReaderNotificationEventArgs();
                e.Charset = obj.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try
                {
                    OnNotification(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        MailReaderErrorEventArgs exn_e = new MailReaderErrorEventArgs();
                        exn_e._ErrorCode = error.GetErrorCode();
                        exn_e._Description = error.GetDescription();
                        OnError(this, exn_e);
                    }
                    obj.SetError(error);
                }
            }
        }

        /// <summary>
        /// Reports a signature before it is checked and lets the handler turn checks off.
        /// validateSignature and validateChain are one-element in/out arrays: their first elements
        /// seed the args, and the possibly changed values are written back. Example: both arrive
        /// true and the handler clears the chain flag, so on return validateSignature[0] is true
        /// and validateChain[0] is false.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureFound(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, bool certFound, bool[] validateSignature, bool[] validateChain)
        {
            if (OnSignatureFound != null)
            {
                MailReaderSignatureFoundEventArgs e = new MailReaderSignatureFoundEventArgs();
                e.Charset = obj.GetName();
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._CertFound = certFound;
                e._ValidateSignature = validateSignature[0];
                e._ValidateChain = validateChain[0];
                try
                {
                    OnSignatureFound(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureFound event handler: " + ex.Message);
                    if (OnError != null) {
                        MailReaderErrorEventArgs exn_e = new MailReaderErrorEventArgs();
                        exn_e._ErrorCode = error.GetErrorCode();
                        exn_e._Description = error.GetDescription();
                        OnError(this, exn_e);
                    }
                    obj.SetError(error);
                }
                // Copied back outside the try/catch, so flags a handler changed before throwing
                // still reach the loader.
                validateSignature[0] = e._ValidateSignature;
                validateChain[0] = e._ValidateChain;
            }
        }

        /// <summary>
        /// Reports the integer result of validating the signature identified by issuer, serial
        /// number and subject key ID. Nothing is returned to the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSignatureValidated(string issuerRDN, byte[] serialNumber, byte[] subjectKeyID, int validationResult)
        {
            if (OnSignatureValidated != null)
            {
                MailReaderSignatureValidatedEventArgs e = new MailReaderSignatureValidatedEventArgs();
                e.Charset = obj.GetName();
                e._IssuerRDN = issuerRDN;
                e._SerialNumber = serialNumber;
                e._SubjectKeyID = subjectKeyID;
                e._ValidationResult = validationResult;
                try
                {
                    OnSignatureValidated(this, e);
                }
                catch(System.Exception ex)
                {
                    Core.SecureBlackboxErrorBase error = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SignatureValidated event handler: " + ex.Message);
                    if (OnError != null) {
                        MailReaderErrorEventArgs exn_e = new MailReaderErrorEventArgs();
                        exn_e._ErrorCode = error.GetErrorCode();
                        exn_e._Description = error.GetDescription();
                        OnError(this, exn_e);
                    }
                    obj.SetError(error);
                }
            }
        }
        /// <summary>
        /// Each read wraps the loader's attachment store in a new MailAttachmentList, and a null
        /// store yields null. Core errors surface as SecureBlackboxException.
        /// </summary>
        [Description("Provides access to Message\'s attachments.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("MailReader")]
        public MailAttachmentList Attachments
        {
            get
            {
                try {
                    Core.MailAttachmentRecordList __ret = this.obj.GetAttachmentStore();
                    return __ret == null ? null : new MailAttachmentList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }

        /// <summary>
        /// Each read wraps the loader's Bcc record list in a fresh MailAddressList. Null stays
        /// null, and core errors become SecureBlackboxException. Cc, From, ReplyTo and SendTo
        /// follow the same shape with their own loader getters.
        /// </summary>
        [Category("MailReader")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Description("The contents of the BCC header field of the Message.")]
        public MailAddressList Bcc
        {
            get
            {
                try {
                    Core.MailAddressRecordList __ret = this.obj.GetBcc();
                    return __ret == null ? null : new MailAddressList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Backed by the loader's GetCertStorage and SetCertStorage. The setter unwraps the list
        /// through GetUnderlyingObject and casts it to Core.CertificateList2. Assigning null passes
        /// null, and a list backed by another type throws InvalidCastException, which the catch
        /// does not translate.
        /// </summary>
        [Description("The certificates that must be rejected as trust anchors.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("MailReader")]
        [Browsable(false)]
        public CertificateList BlockedCertificates
        {
            get
            {
                try {
                    Core.CertificateList2 __ret = this.obj.GetCertStorage();
                    return __ret == null ? null : new CertificateList(__ret, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetCertStorage(value == null ? null : ((Core.CertificateList2)value.GetUnderlyingObject()));
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("MailReader")]
        [Description("The value of the CC header field of the Message.")]
        public MailAddressList Cc
        {
            get
            {
                try {
                    Core.MailAddressRecordList __ret = this.obj.GetCc();
                    return __ret == null ? null : new MailAddressList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Backed by GetDecryptionCert and SetDecryptionCert. Unlike the list properties, errors
        /// here become SecureBlackboxMailReaderException. Assigning null passes null through;
        /// otherwise the certificate's Unwrap result is stored.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MailReader")]
        [Description("The certificate to be used for decryption.")]
        [Browsable(false)]
        public Certificate DecryptionCertificate
        {
            get
            {
                try {
                    Core.CertificateEntry __ret = this.obj.GetDecryptionCert();
                    return __ret == null ? null : new Certificate(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetDecryptionCert(value == null ? null : value.Unwrap());
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        /// <summary>
        /// Designer serialization hook that writes the certificate only while one is set. It reads
        /// the property, so a loader failure here surfaces as SecureBlackboxMailReaderException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeDecryptionCertificate()
        {
            return (DecryptionCertificate != null);
        }
        /// <summary>
        /// Read-only. Each read builds a new ExternalCrypto around the settings object returned by
        /// GetOptions, so changes go through that object rather than a setter.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Category("MailReader")]
        [ReadOnly(true)]
        [Description("Provides access to external signing and DC parameters.")]
        public ExternalCrypto ExternalCrypto
        {
            get
            {
                try {
                    Core.ExternalCryptoSettings __ret = this.obj.GetOptions();
                    return __ret == null ? null : new ExternalCrypto(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        /// <summary>
        /// Always false, so the designer never writes ExternalCrypto out. Proxy, SecurityInfo,
        /// Sender, SigningCertificate, SocketSettings and TLSSettings have the same false hook.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains the value of the From header of the Message.")]
        [Browsable(true)]
        [Category("MailReader")]
        public MailAddressList From
        {
            get
            {
                try {
                    Core.MailAddressRecordList __ret = this.obj.GetFrom();
                    return __ret == null ? null : new MailAddressList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Extra certificates for chain building, stored through GetKnownCerts and SetKnownCerts.
        /// They follow the same null and cast rules as BlockedCertificates.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Additional certificates for chain validation.")]
        [Category("MailReader")]
        public CertificateList KnownCertificates
        {
            get
            {
                try {
                    Core.CertificateList2 __ret = this.obj.GetKnownCerts();
                    return __ret == null ? null : new CertificateList(__ret, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetKnownCerts(value == null ? null : ((Core.CertificateList2)value.GetUnderlyingObject()));
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Stored through the loader's GetValidatorSettings and SetValidatorSettings. The setter
        /// needs a list backed by Core.CrlList.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("MailReader")]
        [Browsable(false)]
        [Description("Additional CRLs for chain validation.")]
        public CRLList KnownCRLs
        {
            get
            {
                try {
                    Core.CrlList __ret = this.obj.GetValidatorSettings();
                    return __ret == null ? null : new CRLList(__ret, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetValidatorSettings(value == null ? null : ((Core.CrlList)value.GetUnderlyingObject()));
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Stored through GetTrustList and SetTrustList. The setter needs a list backed by
        /// Core.OcspResponseList.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("MailReader")]
        [Browsable(false)]
        [Description("Additional OCSP responses for chain validation.")]
        public OCSPResponseList KnownOCSPs
        {
            get
            {
                try {
                    Core.OcspResponseList __ret = this.obj.GetTrustList();
                    return __ret == null ? null : new OCSPResponseList(__ret, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetTrustList(value == null ? null : ((Core.OcspResponseList)value.GetUnderlyingObject()));
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Read through GetState and replaced through SetState. Assigning null hands null to the
        /// loader, and errors become SecureBlackboxMailReaderException.
        /// </summary>
        [Description("The message that is currently stored in the component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MailReader")]
        [Browsable(false)]
        public MailMessage Message
        {
            get
            {
                try {
                    Core.MimeMessage __ret = this.obj.GetState();
                    return __ret == null ? null : new MailMessage(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetState(value == null ? null : value.Unwrap());
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        /// <summary>
        /// Writes Message out in the designer only while a message is present.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMessage()
        {
            return (Message != null);
        }
        /// <summary>
        /// Each read wraps the collection from GetHeaderFields in a fresh StringNameValuePairList,
        /// or returns null when the loader has none.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Contains secondary headers of the mail message.")]
        [Category("MailReader")]
        [Browsable(true)]
        public StringNameValuePairList OtherHeaders
        {
            get
            {
                try {
                    Core.StringNameValuePairCollection __ret = this.obj.GetHeaderFields();
                    return __ret == null ? null : new StringNameValuePairList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Read-only wrapper built from the Core.ProxyOptions returned by the loader's GetErrorLog.
        /// Errors are raised as SecureBlackboxMailReaderException.
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Category("MailReader")]
        [Description("The proxy server settings.")]
        public ProxySettings Proxy
        {
            get
            {
                try {
                    Core.ProxyOptions __ret = this.obj.GetErrorLog();
                    return __ret == null ? null : new ProxySettings(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeProxy()
        {
            return false;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Category("MailReader")]
        [Description("The value of the Reply-To header field of the Message.")]
        public MailAddressList ReplyTo
        {
            get
            {
                try {
                    Core.MailAddressRecordList __ret = this.obj.GetReplyTo();
                    return __ret == null ? null : new MailAddressList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Read-only. Each read wraps the record from GetSignatureInfo in a new MailSecurityInfo,
        /// or returns null when the loader returns none.
        /// </summary>
        [Description("Contains the Message\'s security info.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        [Browsable(true)]
        [Category("MailReader")]
        public MailSecurityInfo SecurityInfo
        {
            get
            {
                try {
                    Core.MailSecurityRecord __ret = this.obj.GetSignatureInfo();
                    return __ret == null ? null : new MailSecurityInfo(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSecurityInfo()
        {
            return false;
        }
        /// <summary>
        /// A single address, unlike the list-valued header properties. It wraps GetSender's record,
        /// or returns null.
        /// </summary>
        [Description("The value of the Sender header field of the Message.")]
        [Category("MailReader")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public MailAddress Sender
        {
            get
            {
                try {
                    Core.MailAddressRecord __ret = this.obj.GetSender();
                    return __ret == null ? null : new MailAddress(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSender()
        {
            return false;
        }

        /// <summary>
        /// Wraps GetTo's record list in the same way as Bcc.
        /// </summary>
        [Category("MailReader")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        [Description("The value of the To header field of the Message.")]
        public MailAddressList SendTo
        {
            get
            {
                try {
                    Core.MailAddressRecordList __ret = this.obj.GetTo();
                    return __ret == null ? null : new MailAddressList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Read-only. Each read wraps the loader's GetSigningCert entry in a new Certificate, or
        /// returns null when there is none.
        /// </summary>
        [Description("The certificate of the signature creator.")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MailReader")]
        public Certificate SigningCertificate
        {
            get
            {
                try {
                    Core.CertificateEntry __ret = this.obj.GetSigningCert();
                    return __ret == null ? null : new Certificate(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate()
        {
            return false;
        }
        /// <summary>
        /// Read-only wrapper around the Core.SocketSettingsStore returned by GetPartsCache.
        /// </summary>
        [Category("MailReader")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [ReadOnly(true)]
        [Description("Manages network connection settings.")]
        public SocketSettings SocketSettings
        {
            get
            {
                try {
                    Core.SocketSettingsStore __ret = this.obj.GetPartsCache();
                    return __ret == null ? null : new SocketSettings(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSocketSettings()
        {
            return false;
        }
        /// <summary>
        /// Read-only wrapper around the Core.TlsSettingsData returned by GetLogEntries.
        /// </summary>
        [Browsable(true)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Manages TLS layer settings.")]
        [Category("MailReader")]
        public TLSSettings TLSSettings
        {
            get
            {
                try {
                    Core.TlsSettingsData __ret = this.obj.GetLogEntries();
                    return __ret == null ? null : new TLSSettings(__ret);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeTLSSettings()
        {
            return false;
        }
        /// <summary>
        /// Trust anchors for chain validation, stored through GetTrustedCerts and SetTrustedCerts.
        /// They follow the same null and cast rules as the other settable certificate lists.
        /// </summary>
        [Category("MailReader")]
        [Description("A list of trusted certificates for chain validation.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
        public CertificateList TrustedCertificates
        {
            get
            {
                try {
                    Core.CertificateList2 __ret = this.obj.GetTrustedCerts();
                    return __ret == null ? null : new CertificateList(__ret, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetTrustedCerts(value == null ? null : ((Core.CertificateList2)value.GetUnderlyingObject()));
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Read-only list from GetUsedCertificates. It is wrapped with true as the second argument,
        /// as the header lists are, while the settable certificate, CRL and OCSP lists pass false.
        /// </summary>
        [Category("MailReader")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(false)]
        [Description("Contains a list of certificates used during the chain validation routine.")]
        public CertificateList UsedCertificates
        {
            get
            {
                try {
                    Core.CertificateList2 __ret = this.obj.GetUsedCertificates();
                    return __ret == null ? null : new CertificateList(__ret, true, 0);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>
        /// Stored in the loader through GetDirty and SetDirty. The constructor sets it to false,
        /// matching the DefaultValue attribute.
        /// </summary>
        [Description("Reserved.")]
        [DefaultValue((bool)false)]
        [Browsable(true)]
        [Category("MailReader")]
        public bool FIPSMode
        {
            get
            {
                try {
                    return this.obj.GetDirty();
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetDirty(value);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }
        /// <summary>
        /// Stored through GetUseCache and SetUseCache. The constructor sets it to false, matching
        /// the DefaultValue attribute.
        /// </summary>
        [Description("Makes the component tolerant to chain validation errors.")]
        [DefaultValue((bool)false)]
        [Browsable(true)]
        [Category("MailReader")]
        public bool IgnoreChainValidationErrors
        {
            get
            {
                try {
                    return this.obj.GetUseCache();
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetUseCache(value);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }
        /// <summary>
        /// Stored through GetStrict and SetStrict. The constructor sets it to false, matching the
        /// DefaultValue attribute.
        /// </summary>
        [Description("Switches the component to offline mode.")]
        [DefaultValue((bool)false)]
        [Browsable(true)]
        [Category("MailReader")]
        public bool OfflineMode
        {
            get
            {
                try {
                    return this.obj.GetStrict();
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetStrict(value);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }
        /// <summary>
        /// Stored as text through GetTag and SetTag. The constructor sets an empty string, matching
        /// the DefaultValue attribute.
        /// </summary>
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]
        [DefaultValue("")]
        [Browsable(true)]
        [Category("MailReader")]
        public string Profile
        {
            get
            {
                try {
                    return this.obj.GetTag();
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetTag(value);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }
        /// <summary>
        /// Kept in the loader as an int through GetLimit and SetLimit, and cast to and from
        /// MailReaderRevocationChecks. The cast does no range check, so an int with no matching
        /// member reads back as an unnamed enum value. The constructor stores 1.
        /// </summary>
        [DefaultValue(MailReaderRevocationChecks.crcAuto)]
        [Browsable(true)]
        [Category("MailReader")]
        [Description("Specifies the kind(s) of revocation check to perform for all chain certificates.")]
        public MailReaderRevocationChecks RevocationCheck
        {
            get
            {
                try {
                    return (MailReaderRevocationChecks)obj.GetLimit();
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetLimit((int)value);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }
        /// <summary>
        /// Stored as text through GetDateText and SetDateText, and the constructor sets an empty
        /// string. This class passes the string through without parsing it.
        /// </summary>
        [Description("The time point at which signature validity is to be established.")]
        [Browsable(true)]
        [DefaultValue("")]
        [Category("MailReader")]
        public string ValidationMoment
        {
            get
            {
                try {
                    return this.obj.GetDateText();
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
            set
            {
                try {
                    this.obj.SetDateText(value);
                }
                catch (Core.SecureBlackboxErrorBase _ex) {
                    throw new SecureBlackboxMailReaderException(_ex);
                }
            }
        }

        /// <summary>
        /// Releases the license object first and clears its field, so a repeated call skips it.
        /// Then it disposes the loader.
        /// </summary>
        private void MyDispose() {
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// Fallback context used when httpCtx is not set. It returns null.
        /// </summary>
        private static Object GetHttpContextBase() {
		return null;
        }

        /// <summary>
        /// Returns the cached httpCtx when set, else the fallback. Any exception yields null
        /// instead of propagating.
        /// </summary>
        private static Object GetHttpContext() {
            try {
                return (httpCtx == null) ? GetHttpContextBase() : httpCtx;
            } catch {
                return null;
            }
        }
        /// <summary>
        /// The shorter constructors all route to the (container, rtk) overload, passing null for
        /// whatever is not supplied.
        /// </summary>
        public MailReader(): this(null, null) { }
        public MailReader(string rtk): this(null, rtk) { }
        public MailReader(System.ComponentModel.IContainer container) : this(container, null) { }
        /// <summary>
        /// Builds the loader, applies defaults that match the DefaultValue attributes, then settles
        /// licensing. If the feature check passes, rtk_pass is set and the key argument is neither
        /// stored nor registered. Otherwise a non-null key is stored, registered and pushed to the
        /// Neo endpoint now. A null key leaves registration to the first operating method.
        /// </summary>
        public MailReader(System.ComponentModel.IContainer container, string rtk)
        {
            if (container != null) {
                // A handle is added to the container before obj exists, so disposing the container
                // disposes this component.
                container.Add(new ContainerHandle(this));
            }
            // Runs before the try block, so a failure here propagates out of the constructor
            // instead of being swallowed.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
            // Core errors raised while creating or configuring the loader are swallowed. Any
            // setting after the failing call keeps whatever value the loader started with.
            try
            {
                // A fresh lock object per instance goes to the loader together with this
                // component, which gives the loader a reference back to it.
                this.syncObj = new object();
                obj = new Core.MailLoader(this, this.syncObj);
                obj.SetDirty(false);
                obj.SetUseCache(false);
                obj.SetStrict(false);
                obj.SetTag("");
                // Stored as a raw int; RevocationCheck casts it to the enum when read.
                obj.SetLimit(1);
                obj.SetDateText("");
            } catch (Core.SecureBlackboxErrorBase) {}
            if (Core.FeatureFlags.IsSupported()) {
                this.rtk_pass = true;
                return;
            }
            if (rtk != null) {
                this.rtk = rtk;
                // Uses the same 301 identifier and type as every lazy registration in the methods
                // below.
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        [Category("MailReader")]
        [Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense
        {
            // Returns the cached key if it is non-empty. Otherwise it looks the key up in
            // RuntimeKeyStore, ignoring any exception, pushes a non-empty result to the Neo
            // endpoint, and falls back to an empty string. Example: with no cached key and a
            // lookup that returns null, the getter returns an empty string and rtk stays null.
            get {
            	if ((this.rtk != null) && this.rtk.Length > 0) {
                    return this.rtk;
                }
                try {
		    // The lookup's extra output is not used after the call.
		    int extra = 0;
                    this.rtk = Core.RuntimeKeyStore.GetRuntimeKey(301, typeof(MailReader), ref extra);
                } catch (Exception) {}
                if (!string.IsNullOrEmpty(this.rtk)) {
                    Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
                }
                if (this.rtk != null) {
                    return this.rtk;
                }
                return "";
            }
            // The value "-" clears the cached key and sends an empty key to the endpoint. Null or
            // empty values are ignored and keep the current key. Neither branch touches rtk_pass
            // or registers the key with RuntimeKeyStore.
            set {
                if (value == "-") {
                    this.rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                    return ;
                }
                if ((value != null) && value.Length > 0) {
                    this.rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
                }
            }
        }
        
        /// <summary>
        /// Standard dispose pattern: only a disposing call releases anything, and a false argument
        /// does nothing here.
        /// </summary>
        protected virtual void Dispose(bool disposing) { if (disposing) MyDispose(); }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Registers the runtime key on first use like the other operating methods. It then answers
        /// "NodeID" locally without consulting the loader. Every other string goes to HandleConfig,
        /// whose core errors become SecureBlackboxMailReaderException.
        /// </summary>
        public string Config(string configurationString)
        {
            // Lazy registration: if the constructor did not register, the first operating call
            // registers the current rtk, which may be null. It then marks registration done so
            // later calls skip this step.
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            if (configurationString == "NodeID") {
                return NodeInfo.NodeIdentity.GetNodeId();
            }
            try
            {
                return obj.HandleConfig(configurationString);
            } catch (Core.SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxMailReaderException(ex);
            }
        }

        /// <summary>
        /// Passes the action ID and parameters to the loader and returns its string result
        /// unchanged.
        /// </summary>
        public string DoAction(string actionID, string actionParams)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.DoAction(actionID, actionParams);
            } catch (Core.SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxMailReaderException(ex);
            }
        }
        /// <summary>
        /// Returns the loader's FindPartIndex result for the given ID.
        /// </summary>
        public int FindAttachment(string ID)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            try
            {
                return obj.FindPartIndex(ID);
            } catch (Core.SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxMailReaderException(ex);
            }
        }
        /// <summary>
        /// Synchronous load that runs on the caller's thread. Core errors are rethrown as
        /// SecureBlackboxMailReaderException.
        /// </summary>
        public void LoadFromBytes(byte[] messageBytes)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.LoadFromBytes(messageBytes);
            } catch (Core.SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxMailReaderException(ex);
            }
        }

        /// <summary>
        /// Runs the same load on a task started with Task.Factory.StartNew. The overlap guard
        /// throws synchronously, before any task exists. Inside the task, a core error is thrown as
        /// SecureBlackboxMailReaderException only when no LoadFromBytesCompleted handler is
        /// attached; otherwise it reaches the handler through the args.
        /// </summary>
        public Task LoadFromBytesAsync(byte[] messageBytes)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            // The three LoadFrom*Async methods share asyncMethodName, so only one async load may
            // be pending per instance. Example: calling LoadFromFileAsync while LoadFromBytesAsync
            // runs throws, naming LoadFromBytesAsync in the message.
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "LoadFromBytesAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(
                () => {
                Core.SecureBlackboxErrorBase exn = null;
                try
                {
                    obj.LoadFromBytes(messageBytes);
                }
                catch(Core.SecureBlackboxErrorBase ex)
                {
                    exn = ex;
                    // Throwing here still runs the finally block, so the pending name is cleared
                    // even though the task faults.
                    if (LoadFromBytesCompleted == null) throw new SecureBlackboxMailReaderException(ex);
                }
                finally
                {
                    // Cleared before the completion event fires, so a handler may start the next
                    // async load.
                    asyncMethodName = "";
                    MailReaderAsyncCompletedEventArgs e = new MailReaderAsyncCompletedEventArgs();
                    // On success the args keep their default error fields.
                    if (exn != null) {
                        e._ErrorCode = exn.GetErrorCode();
                        e._Description = exn.GetDescription();
                    }
                    // Raised on the task's thread, not the caller's.
                    if (LoadFromBytesCompleted != null) LoadFromBytesCompleted(this, e);
                }
            });
        }
        /// <summary>
        /// Loads the message from the named file through the loader's LoadFile, translating core
        /// errors.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.LoadFile(fileName);
            } catch (Core.SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxMailReaderException(ex);
            }
        }

        /// <summary>
        /// Same flow as LoadFromBytesAsync, but loading through LoadFile and reporting through
        /// LoadFromFileCompleted.
        /// </summary>
        public Task LoadFromFileAsync(string fileName)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "LoadFromFileAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(
                () => {
                Core.SecureBlackboxErrorBase exn = null;
                try
                {
                    obj.LoadFile(fileName);
                }
                catch(Core.SecureBlackboxErrorBase ex)
                {
                    exn = ex;
                    if (LoadFromFileCompleted == null) throw new SecureBlackboxMailReaderException(ex);
                }
                finally
                {
                    asyncMethodName = "";
                    MailReaderAsyncCompletedEventArgs e = new MailReaderAsyncCompletedEventArgs();
                    if (exn != null) {
                        e._ErrorCode = exn.GetErrorCode();
                        e._Description = exn.GetDescription();
                    }
                    if (LoadFromFileCompleted != null) LoadFromFileCompleted(this, e);
                }
            });
        }
        /// <summary>
        /// Loads from the given stream through LoadFromStream2. The stream is passed as is, with no
        /// position reset or disposal in this class.
        /// </summary>
        public void LoadFromStream(System.IO.Stream stream)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.LoadFromStream2(stream);
            } catch (Core.SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxMailReaderException(ex);
            }
        }

        /// <summary>
        /// Same flow as LoadFromBytesAsync, reporting through LoadFromStreamCompleted. The stream
        /// is read on the task's thread, so the caller keeps it open and untouched until
        /// completion.
        /// </summary>
        public Task LoadFromStreamAsync(System.IO.Stream stream)
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName))
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            asyncMethodName = "LoadFromStreamAsync";
            return System.Threading.Tasks.Task.Factory.StartNew(
                () => {
                Core.SecureBlackboxErrorBase exn = null;
                try
                {
                    obj.LoadFromStream2(stream);
                }
                catch(Core.SecureBlackboxErrorBase ex)
                {
                    exn = ex;
                    if (LoadFromStreamCompleted == null) throw new SecureBlackboxMailReaderException(ex);
                }
                finally
                {
                    asyncMethodName = "";
                    MailReaderAsyncCompletedEventArgs e = new MailReaderAsyncCompletedEventArgs();
                    if (exn != null) {
                        e._ErrorCode = exn.GetErrorCode();
                        e._Description = exn.GetDescription();
                    }
                    if (LoadFromStreamCompleted != null) LoadFromStreamCompleted(this, e);
                }
            });
        }
        /// <summary>
        /// Asks the loader to reset its state. Core errors become
        /// SecureBlackboxMailReaderException.
        /// </summary>
        public void Reset()
        {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterRuntimeKey(301, typeof(MailReader), rtk);
                rtk_pass = true;
            }
            try
            {
                obj.Reset();
            } catch (Core.SecureBlackboxErrorBase ex) {
                throw new SecureBlackboxMailReaderException(ex);
            }
        }
        /// <summary>
        /// Handler signatures for the events above. Each takes the sender, which the Fire methods
        /// and async loaders set to this component, and a type-specific args object.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, MailReaderSupercoreInterceptEventArgs e);
        public delegate void OnChainValidatedHandler(object sender, MailReaderChainValidatedEventArgs e);
        public delegate void OnDecryptionInfoNeededHandler(object sender, MailReaderDecryptionInfoNeededEventArgs e);
        public delegate void OnErrorHandler(object sender, MailReaderErrorEventArgs e);
        public delegate void OnExternalDecryptHandler(object sender, MailReaderExternalDecryptEventArgs e);
        public delegate void OnLoadFromBytesCompletedHandler(object sender, MailReaderAsyncCompletedEventArgs e);
        public delegate void OnLoadFromFileCompletedHandler(object sender, MailReaderAsyncCompletedEventArgs e);
        public delegate void OnLoadFromStreamCompletedHandler(object sender, MailReaderAsyncCompletedEventArgs e);
        public delegate void OnNotificationHandler(object sender, MailReaderNotificationEventArgs e);
        public delegate void OnSignatureFoundHandler(object sender, MailReaderSignatureFoundEventArgs e);
        public delegate void OnSignatureValidatedHandler(object sender, MailReaderSignatureValidatedEventArgs e);
    }
}
