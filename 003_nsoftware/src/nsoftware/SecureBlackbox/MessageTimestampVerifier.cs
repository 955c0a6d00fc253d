/*
 * Wraps a core timestamp verifier in a designer-friendly component: callers set the timestamped
 * message and, for detached checks, the original data through byte, file or stream properties,
 * call Verify or VerifyDetached, then read the result properties. Each property forwards to the
 * core object in obj and rethrows core errors as component exceptions. Core callbacks arrive
 * through the Fire methods, which raise the public events and report handler failures to OnError
 * and back to the core through SetError. Config, DoAction, Reset and the verify methods register a
 * runtime key under id 274 first if the constructor did not. The two async methods share one
 * pending-call marker, so only one async call runs at a time per instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Neo;
namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// The instance is handed to the core object at construction together with syncObj, and
    /// implements the two core event interfaces alongside IDisposable.
    /// </summary>
    public class MessageTimestampVerifier: IDisposable, Core.ILogEvents, Core.ISupercoreEvents {
        /// <summary>
        /// Core verifier that holds all input, output and result state; every property and method
        /// below reads or writes through it.
        /// </summary>
        private Core.TimestampVerifier obj;
        private object syncObj;
        /// <summary>
        /// True once a runtime key is settled for this instance: set by the constructor when
        /// feature flags are supported or a key is given, otherwise set lazily by the first call to
        /// Config, DoAction, Reset or a verify method.
        /// </summary>
        private bool rtk_pass;
        private License lob;
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Static and null unless assigned elsewhere, so GetHttpContext falls back to
        /// GetHttpContextBase.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// Always returns null, so GetHttpContext yields httpCtx or null.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }

        /// <summary>
        /// Any exception while resolving the context is swallowed and reported as null.
        /// </summary>
        private static object GetHttpContext() {
            try {
                return httpCtx ?? GetHttpContextBase();
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// All public constructors chain into the (container, rtk) constructor, passing null for
        /// whatever they do not take.
        /// </summary>
        public MessageTimestampVerifier() : this((System.ComponentModel.IContainer)null) {
        }

        /// <summary>
        /// Runtime key for this instance; null until given to the constructor, assigned through
        /// RuntimeLicense, or fetched from the key store by the RuntimeLicense getter.
        /// </summary>
        private string rtk;
        public MessageTimestampVerifier(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
        }

        public MessageTimestampVerifier(System.ComponentModel.IContainer container) : this(container, null) {
        }

        /// <summary>
        /// Empty means no async call is pending; holds the pending method's name from just before
        /// its task starts until the task's finally block.
        /// </summary>
        private string asyncMethodName = "";
        public MessageTimestampVerifier(System.ComponentModel.IContainer container, string rtk)  {
            // A handle is added to the container before the core object exists, so the container
            // disposes this component even if the setup below fails.
            if (container != null) {
                container.Add(new ContainerHandle(this));
            }
            // Connects to the supercore endpoint before the core object is built, since the rtk
            // branches below also call into that endpoint.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
            // Core errors while creating or initialising the core object are swallowed, so
            // construction carries on to the key handling below.
            try {
                syncObj = new object();
                obj = new Core.TimestampVerifier(this, syncObj);
                // Paths start empty and Dirty false, matching the DefaultValue attributes on
                // DataFile, InputFile, OutputFile and FIPSMode.
                obj.SetDataFilePath("");
                obj.SetDirty(false);
                obj.SetInputFilePath("");
                obj.SetOutputFilePath("");
            }
            catch (Core.SecureBlackboxErrorBase) {
            }
            // When feature flags are supported, key registration is skipped and the method returns
            // early, so a supplied rtk is not stored: new MessageTimestampVerifier("k") then
            // leaves the rtk field null.
            if (Core.FeatureFlags.IsSupported()) {
                rtk_pass = true;
                return;
            }

            // With no key and no feature support, rtk_pass stays false and registration waits for
            // the first operation call.
            if (rtk != null)
            {
                this.rtk = rtk;
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                return;
            }
        }

        /// <summary>
        /// Called only from Dispose(true); releases lob if present and then the core object.
        /// </summary>
        void MyDispose() {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) {
                obj.Dispose();
            }
        }

        [Browsable(false)]
        [Category("MessageTimestampVerifier")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue("")]
        public string RuntimeLicense
        {
            // Returns the cached key when non-empty; otherwise asks the key store for id 274,
            // ignoring any failure and the ep value it fills, and passes a non-empty result to the
            // endpoint.
            get
            {
                if (rtk != null && rtk.Length > 0) {
                    return rtk;
                }
                try {
                    int ep = 0;
                    rtk = Core.RuntimeKeyStore.RetrieveKey(274, typeof(MessageTimestampVerifier), ref ep);
                }
                catch (Exception) {
                }
                if (!String.IsNullOrEmpty(rtk)) {
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
                // Null becomes "" so callers never receive null from this getter.
                if (rtk != null) {
                    return rtk;
                }
                return "";
            }
            // The setter changes only the stored key and the endpoint; it does not touch rtk_pass.
            set
            {
                // "-" is a reset marker: it clears the stored key and sends "" to the endpoint.
                if (value == "-") {
                    rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                    return;
                }

                // Null or empty values are ignored, so setting "" leaves the current key in place.
                if (value != null && value.Length > 0)
                {
                    rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
            }
        }

        /// <summary>
        /// Only the disposing path releases anything; with false this method does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                MyDispose();
            }
        }

        public void Dispose() {
            Dispose(true);
            // Suppresses finalization after managed cleanup has already run.
            System.GC.SuppressFinalize(this);
        }

        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        public delegate void OnSupercoreInterceptHandler(object sender, MessageTimestampVerifierSupercoreInterceptEventArgs e);
        [Description("Information about errors during PKCS#7 message encryption.")]
        public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, MessageTimestampVerifierErrorEventArgs e);
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;
        public delegate void OnNotificationHandler(object sender, MessageTimestampVerifierNotificationEventArgs e);
        public event OnVerifyCompletedHandler VerifyCompleted;
        public delegate void OnVerifyCompletedHandler(object sender, MessageTimestampVerifierAsyncCompletedEventArgs e);
        public event OnVerifyDetachedCompletedHandler VerifyDetachedCompleted;
        public delegate void OnVerifyDetachedCompletedHandler(object sender, MessageTimestampVerifierAsyncCompletedEventArgs e);
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
            // Reads and writes the core object's context, not the syncObj field given to the core
            // at construction.
            get {
                return obj.GetContext();
            }
            set {
                obj.SetContext(value);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                MessageTimestampVerifierSupercoreInterceptEventArgs e = new MessageTimestampVerifierSupercoreInterceptEventArgs();
                e.Charset = obj.GetName();
                e.OpIdValue = opId;
                e.IdValue = id;
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception ex) {
                    // A handler exception is wrapped with error code -1 and its message, reported
                    // to OnError if attached, and stored on the core with SetError rather than
                    // thrown back to the caller.
                    Core.SecureBlackboxErrorBase e2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " +ex.Message);
                    // OnError is invoked directly here, not through FireError, so an exception
                    // thrown by an OnError handler at this point is not caught.
                    if (OnError != null) {
                        MessageTimestampVerifierErrorEventArgs e3 = new MessageTimestampVerifierErrorEventArgs();
                        e3._ErrorCode = e2.GetErrorCode();
                        e3._Description = e2.GetDescription();
                        OnError(this, e3);
                    }
                    obj.SetError(e2);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                MessageTimestampVerifierErrorEventArgs e = new MessageTimestampVerifierErrorEventArgs();
                e.Charset = obj.GetName();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                }
                catch (Exception e4) {
                    Core.SecureBlackboxErrorBase e5 = new Core.SecureBlackboxErrorBase(e4, -1, "An unhandled error occurred in the Error event handler: " +e4.Message);
                    obj.SetError(e5);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                MessageTimestampVerifierNotificationEventArgs e = new MessageTimestampVerifierNotificationEventArgs();
                e.Charset = obj.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                }
                catch (Exception ex) {
                    Core.SecureBlackboxErrorBase e2 = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " +ex.Message);
                    if (OnError != null) {
                        MessageTimestampVerifierErrorEventArgs e3 = new MessageTimestampVerifierErrorEventArgs();
                        e3._ErrorCode = e2.GetErrorCode();
                        e3._Description = e2.GetDescription();
                        OnError(this, e3);
                    }
                    obj.SetError(e2);
                }
            }
        }

        [Browsable(false)]
        [Category("MessageTimestampVerifier")]
        [Description("A collection of certificates included in the electronic signature.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CertificateList Certificates {
            // Builds a new CertificateList wrapper on each read, or returns null when the core has
            // none.
            get {
                try {
                    Core.CertificateList2 c = obj.GetCertificates();
                    return c != null ? new CertificateList(c, true, 0) : null;
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    // Unlike the other properties, this one rethrows core errors as
                    // SecureBlackboxException.
                    throw new SecureBlackboxException(e2);
                }
            }
        }

        [ReadOnly(true)]
        [Browsable(false)]
        [Description("The certificate that was used to create the signature.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MessageTimestampVerifier")]
        public Certificate SigningCertificate {
            get {
                try {
                    Core.CertificateEntry c = obj.GetSignerCertificate();
                    // Returns null when the core reports no signer certificate, else wraps it in a
                    // new Certificate.
                    return c != null ? new Certificate(c) : null;
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {
            return false;
        }

        [Browsable(false)]
        [Category("MessageTimestampVerifier")]
        [Description("Use this property to pass the timestamped data to component in the byte array form.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] DataBytes {
            get {
                try {
                    // The getter returns the core's array as is, with no clone.
                    return obj.GetDataBytes();
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
            set {
                try {
                    // The assigned array is cloned so later changes by the caller do not reach the
                    // core; null passes through unchanged.
                    obj.SetDataBytes(value != null ? (byte[]) value.Clone() : null);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [DefaultValue("")]
        [Browsable(true)]
        [Description("The name of the file containing the originally timestamped data.")]
        [Category("MessageTimestampVerifier")]
        public string DataFile {
            get {
                try {
                    // Path to the original data, as opposed to InputFile, which names the
                    // timestamped message itself.
                    return obj.GetDataFilePath();
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
            set {
                try {
                    obj.SetDataFilePath(value);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [Category("MessageTimestampVerifier")]
        [Description("Returns the data filename as recorded in the timestamp.")]
        [Browsable(true)]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        public string DataFileName {
            get {
                try {
                    // Read-only value from the core, taken from the processed timestamp.
                    return obj.GetFileName();
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
        }

        [Description("A stream containing the originally timestamped data.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MessageTimestampVerifier")]
        [DefaultValue(null)]
        [Browsable(false)]
        public Stream DataStream {
            get {
                try {
                    // Returns the stream object stored on the core; this wrapper neither opens nor
                    // closes it.
                    return obj.GetDataStream();
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
            set {
                try {
                    obj.SetDataStream(value);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(true)]
        [ReadOnly(true)]
        [Category("MessageTimestampVerifier")]
        [Description("Returns the data URI as recorded in the timestamp.")]
        [DefaultValue("")]
        public string DataURI {
            get {
                try {
                    // Read-only value from the core, taken from the processed timestamp.
                    return obj.GetDataUri();
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
        }

        [Description("Reserved.")]
        [Browsable(true)]
        [Category("MessageTimestampVerifier")]
        [DefaultValue(false)]
        public bool FIPSMode {
            get {
                try {
                    // Forwards to the core's Dirty flag; the constructor sets it false, matching
                    // DefaultValue(false).
                    return obj.GetDirty();
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
            set {
                try {
                    obj.SetDirty(value);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [Description("Use this property to pass the input to component in byte array form.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MessageTimestampVerifier")]
        public byte[] InputBytes {
            get {
                try {
                    // Returns the core's array without cloning, unlike the setter.
                    return obj.GetInputBytes();
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
            set {
                try {
                    // Cloned on set, as with DataBytes; null is passed through.
                    obj.SetInputBytes(value != null ? (byte[]) value.Clone() : null);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [Browsable(true)]
        [DefaultValue("")]
        [Category("MessageTimestampVerifier")]
        [Description("Path to the file containing the timestamped message.")]
        public string InputFile {
            get {
                try {
                    // Path of the timestamped message file, defaulting to "" from the constructor.
                    return obj.GetInputFilePath();
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
            set {
                try {
                    obj.SetInputFilePath(value);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [Category("MessageTimestampVerifier")]
        [Description("The stream containing the timestamped message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(null)]
        [Browsable(false)]
        public Stream InputStream {
            get {
                try {
                    // The stream is stored on the core as given; the caller keeps ownership of it.
                    return obj.GetInputStream();
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
            set {
                try {
                    obj.SetInputStream(value);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [Category("MessageTimestampVerifier")]
        [Browsable(false)]
        [Description("Use this property to read the output the component object has produced.")]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] OutputBytes {
            get {
                try {
                    // Read-only result written by the core during verification; returned without
                    // cloning.
                    return obj.GetOutputBytes();
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
        }

        [Category("MessageTimestampVerifier")]
        [Browsable(true)]
        [DefaultValue("")]
        [Description("Path to the file to save the extracted data to.")]
        public string OutputFile {
            get {
                try {
                    // Path the extracted data is written to; the constructor sets it to "".
                    return obj.GetOutputFilePath();
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
            set {
                try {
                    obj.SetOutputFilePath(value);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [Description("The stream to save the extracted data to.")]
        [Category("MessageTimestampVerifier")]
        [DefaultValue(null)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stream OutputStream {
            get {
                try {
                    // Target stream for extracted data, stored on the core as given.
                    return obj.GetOutputStream();
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
            set {
                try {
                    obj.SetOutputStream(value);
                }
                catch (Core.SecureBlackboxErrorBase e2) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e2);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ReadOnly(true)]
        [Browsable(false)]
        [Description("The signature validation result.")]
        [Category("MessageTimestampVerifier")]
        [DefaultValue(MessageTimestampVerifierSignatureValidationResults.svtValid)]
        public MessageTimestampVerifierSignatureValidationResults SignatureValidationResult {
            get {
                try {
                    // The core's integer code is cast to the enum without range checking, so a
                    // code with no named member comes back as an unnamed enum value.
                    return (MessageTimestampVerifierSignatureValidationResults)(obj.GetValidityResult());
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
        }

        [DefaultValue(MessageTimestampVerifierTimestampFormats.mtfUnknown)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("MessageTimestampVerifier")]
        [Description("Returns the format of the processed timestamp.")]
        [Browsable(false)]
        public MessageTimestampVerifierTimestampFormats TimestampFormat {
            get {
                try {
                    // Cast from the core's integer type code the same way, so unknown codes are
                    // not rejected here.
                    return (MessageTimestampVerifierTimestampFormats)(obj.GetTimestampTypeCode());
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue("")]
        [Description("Contains the certified signing time.")]
        [ReadOnly(true)]
        [Category("MessageTimestampVerifier")]
        [Browsable(false)]
        public String ValidatedSigningTime {
            get {
                try {
                    // Returned as text exactly as the core formats it; this wrapper does no
                    // parsing.
                    return obj.GetTimeText();
                }
                catch (Core.SecureBlackboxErrorBase e1) {
                    throw new SecureBlackboxMessageTimestampVerifierException(e1);
                }
            }
        }

        public string Config(string configurationString) {
            if (!rtk_pass) {
                // Registers whatever rtk holds, which may be null when no key was supplied.
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
            }
            // Only the exact, case-sensitive string "NodeID" is answered locally from the node
            // identity; "nodeid" or any other string goes to the core's HandleConfig.
            if (configurationString == "NodeID") {
                return NodeInfo.NodeIdentity.GetNodeId();
            }

            try {
                return obj.HandleConfig(configurationString);
            }
            catch (Core.SecureBlackboxErrorBase e2) {
                throw new SecureBlackboxMessageTimestampVerifierException(e2);
            }
        }

        /// <summary>
        /// Passes the action ID and parameters to the core and returns its string result, after the
        /// same lazy key registration as the other operations.
        /// </summary>
        public string DoAction(string actionID, string actionParams) {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
            }
            try {
                return obj.DoAction(actionID, actionParams);
            }
            catch (Core.SecureBlackboxErrorBase e2) {
                throw new SecureBlackboxMessageTimestampVerifierException(e2);
            }
        }

        /// <summary>
        /// Forwards to the core's Reset; properties are then read back from the core, so this
        /// wrapper keeps no cached copies to clear.
        /// </summary>
        public void Reset() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
            }
            try {
                obj.Reset();
            }
            catch (Core.SecureBlackboxErrorBase e1) {
                throw new SecureBlackboxMessageTimestampVerifierException(e1);
            }
        }

        /// <summary>
        /// Synchronous verification; results are read afterwards from SignatureValidationResult,
        /// TimestampFormat, ValidatedSigningTime and the other result properties.
        /// </summary>
        public void Verify() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
            }
            try {
                obj.Verify();
            }
            catch (Core.SecureBlackboxErrorBase e1) {
                throw new SecureBlackboxMessageTimestampVerifierException(e1);
            }
        }

        public Task VerifyAsync() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
            }
            // The pending marker is shared by both async methods, so VerifyDetachedAsync while
            // VerifyAsync is running also throws; the synchronous methods do not check it.
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            // Set before the task starts so a second call made straight after this one already
            // sees it.
            asyncMethodName = "VerifyAsync";
            return Task.Factory.StartNew(delegate{
                Core.SecureBlackboxErrorBase ex = null;
                try {
                    // On success the task returns, but the finally block still runs and raises
                    // VerifyCompleted with no error code set.
                    obj.Verify();
                    return;
                }
                catch (Core.SecureBlackboxErrorBase e4) {
                    ex = e4;
                    // With no VerifyCompleted handler the error is rethrown and the returned Task
                    // faults; with a handler it is reported only through the event args and the
                    // Task completes normally.
                    if (VerifyCompleted == null) throw new SecureBlackboxMessageTimestampVerifierException(e4);
                }
                finally {
                    // Cleared before VerifyCompleted is raised, so a handler can start another
                    // async call.
                    asyncMethodName = "";
                    if (VerifyCompleted != null) {
                        MessageTimestampVerifierAsyncCompletedEventArgs e = new MessageTimestampVerifierAsyncCompletedEventArgs();
                        if (ex != null) {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }
                        VerifyCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>
        /// Detached verification, where the original data comes from the Data* properties instead
        /// of being carried inside the message.
        /// </summary>
        public void VerifyDetached() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
            }
            try {
                obj.VerifyDetached();
            }
            catch (Core.SecureBlackboxErrorBase e1) {
                throw new SecureBlackboxMessageTimestampVerifierException(e1);
            }
        }

        /// <summary>
        /// Mirrors VerifyAsync but calls VerifyDetached on the core and reports through
        /// VerifyDetachedCompleted.
        /// </summary>
        public Task VerifyDetachedAsync() {
            if (!rtk_pass) {
                Core.RuntimeKeyStore.RegisterKey(274, typeof(MessageTimestampVerifier), rtk);
                rtk_pass = true;
            }
            if (!String.IsNullOrEmpty(asyncMethodName)) {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            asyncMethodName = "VerifyDetachedAsync";
            return Task.Factory.StartNew(delegate{
                Core.SecureBlackboxErrorBase ex = null;
                try {
                    obj.VerifyDetached();
                    return;
                }
                catch (Core.SecureBlackboxErrorBase e4) {
                    ex = e4;
                    // As in VerifyAsync, the error faults the Task only when no
                    // VerifyDetachedCompleted handler is attached.
                    if (VerifyDetachedCompleted == null) throw new SecureBlackboxMessageTimestampVerifierException(e4);
                }
                finally {
                    // Cleared before the completion event so its handler may start a new async
                    // call.
                    asyncMethodName = "";
                    if (VerifyDetachedCompleted != null) {
                        MessageTimestampVerifierAsyncCompletedEventArgs e = new MessageTimestampVerifierAsyncCompletedEventArgs();
                        if (ex != null) {
                            e._ErrorCode = ex.GetErrorCode();
                            e._Description = ex.GetDescription();
                        }
                        VerifyDetachedCompleted(this, e);
                    }
                }
            });
        }
    }
}
