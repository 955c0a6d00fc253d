/*
 * ArchiveWriter wraps an inner ArchiveWriter2 object and exposes archive editing through
 * properties, methods and events: creating a new archive or opening one from a file, bytes or a
 * stream, adding, updating and removing entries, and saving to a file, bytes or a stream. Most
 * members forward one call to the inner object and rethrow its SecureBlackboxErrorBase as a public
 * exception type. The public Fire methods run the other way: each builds an event-args object,
 * raises the matching event, turns handler exceptions into stored errors, and copies
 * handler-changed values back through single-element arrays. A runtime key check runs lazily
 * before each operation method until it has passed once, and the three async save methods share
 * one field that allows only one of them in flight per instance. The EventArgs classes at the end
 * carry each event's values.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Resources;
using Core;

namespace nsoftware.SecureBlackbox {
    /// <summary>The ArchiveWriter type.</summary>
    public class ArchiveWriter : IDisposable, IArchiveEvents, ISupercoreEvents {
        /// <summary>
        /// The inner object that does the archive work; created once in the constructor and used by
        /// every property, method and Fire method. MyDispose disposes it but leaves the reference
        /// in place.
        /// </summary>
        private ArchiveWriter2 obj;
        /// <summary>
        /// Lock object created in the constructor and handed to ArchiveWriter2; nothing in this
        /// class locks on it directly, and SyncRoot does not return it.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key last given to the constructor, set through RuntimeLicense or retrieved by
        /// its getter; null or empty means none is known yet, and the lazy checks in the operation
        /// methods validate whatever this holds at that moment.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Becomes true once a key check has succeeded or FeatureFlags allowed skipping it; every
        /// operation method tests this first, so validation runs at most until one check passes and
        /// not on later calls.
        /// </summary>
        private bool rtk_pass;
        /// <summary>
        /// If set, MyDispose casts this to System.ComponentModel.License, disposes it and clears
        /// it, so a second dispose skips it.
        /// </summary>
        private object Lic = null;private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Returns null in every case, so GetHttpContext can only yield a non-null value when
        /// httpCtx holds one.
        /// </summary>
        private static object GetHttpContextBase() {
            return null;
        }
        private static object GetHttpContext() {
            // Prefers the static httpCtx and falls back to GetHttpContextBase; any exception on
            // the way is swallowed so callers see either an object or null, never a throw.
            try {
                return httpCtx == null ? GetHttpContextBase() : httpCtx;
            } catch(Exception) {
                return null;
            }
        }
        /// <summary>
        /// Static, so one value is shared by every ArchiveWriter instance in the process.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>The ArchiveWriter type.</summary>
        public ArchiveWriter() : this(null, null) {
        }
        /// <summary>The ArchiveWriter type.</summary>
        public ArchiveWriter(string rtk) : this(null, rtk) {
        }
        /// <summary>The ArchiveWriter type.</summary>
        public ArchiveWriter(IContainer container) : this(container, null) {
        }
        /// <summary>
        /// Name of the async save currently running on this instance, or "" when none is; set on
        /// the calling thread before the task starts and cleared in the task's finally block. Only
        /// the three async methods read it, so the synchronous Save, SaveBytes and SaveStream are
        /// not held back by it.
        /// </summary>
        string asyncMethodName = "";
        /// <summary>The ArchiveWriter type.</summary>
        public ArchiveWriter(IContainer container, string rtk) {
            // With a designer container the instance is registered through a ContainerHandle
            // wrapping it; passing null, as the parameterless and key-only constructors do, skips
            // registration.
            if (container != null) {
                container.Add(new ContainerHandle(this));
            }
            // Runs on every construction, before the inner object exists and before any key
            // handling.
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
            // Pushes the initial settings into the inner object; they match the DefaultValue
            // attributes of CompressionAlgorithm (8), CompressionLevel (6), EncryptionKeyLength
            // (0), the string properties ("") and FIPSMode and Overwrite (false). A
            // SecureBlackboxErrorBase anywhere here is swallowed, so settings after the failing
            // call are not applied, and if ArchiveWriter2's constructor itself throws, obj stays
            // null.
            try {
                this.syncObj = new object();
                this.obj = new ArchiveWriter2(this, this.syncObj);
                this.obj.SetCompressionAlgorithm(8);
                this.obj.SetCompressionLevel(6);
                this.obj.SetArchivePassword(((string)(""))); ;
                this.obj.SetEncryptionAlgorithmName(((string)(""))); ;
                this.obj.SetKeyLength(0);
                this.obj.SetEncryptionPassword(((string)(""))); ;
                this.obj.SetEncryptionType(0);
                this.obj.SetDirty(false);
                this.obj.SetSkipPrompts(false);
            } catch (SecureBlackboxErrorBase) {}
            // When FeatureFlags reports support the check is marked passed and the constructor
            // returns before the rtk argument is looked at, so a key passed in that case is not
            // stored in this.rtk.
            if (FeatureFlags.IsSupported()) {
                this.rtk_pass = true;
                return;
            }
            // A supplied key is validated immediately; this call is outside any try, so a failing
            // Validate propagates out of the constructor and rtk_pass stays false. With a null key
            // nothing is checked here, and the first operation method validates using whatever rtk
            // holds by then, for example a key set later through RuntimeLicense.
            if (rtk != null) {
                this.rtk = rtk;
                RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), rtk);
                this.rtk_pass = true;
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                return;
            }
        }
        /// <summary>
        /// Releases the License object first, then the inner object; only reached through
        /// Dispose(true).
        /// </summary>
        private void MyDispose() {
            if (this.Lic != null) {
                ((System.ComponentModel.License)this.Lic).Dispose();
                this.Lic = null;
            }
            if (this.obj != null) {
                this.obj.Dispose();
            }
        }
        /// <summary>Runtime license key (derived automatically from the development license).</summary>
        [Category("ArchiveWriter")] [DefaultValue("")] [Description("Runtime license key (derived automatically from the development license).")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] public string RuntimeLicense {
            // A cached non-empty key is returned without consulting the key store or pushing it to
            // the endpoint again.
            get {
                if ((this.rtk != null) && (this.rtk.Length > 0)) {
                    return this.rtk;
                }
                // Retrieve requires rp by reference but the value it leaves there is not used. Any
                // exception is swallowed, leaving rtk as it was; for example, rtk null and a
                // failing Retrieve falls through to return "", so this getter returns a string in
                // every path and never null.
                try {
                    int rp = 0;
                    this.rtk = RuntimeKeyStore.Retrieve(821, typeof(ArchiveWriter), ref rp);
                } catch (Exception ex) {
                }
                // Only a non-empty key is forwarded to the endpoint; an empty or null result
                // leaves the endpoint as it was.
                if (!String.IsNullOrEmpty(this.rtk)) {
                    Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
                }
                if (this.rtk != null) {
                    return this.rtk;
                }
                return "";
            }

            // "-" is a sentinel that clears the stored key and sends "" to the endpoint; null or
            // "" is ignored and keeps the previous key. The setter leaves rtk_pass alone, so a key
            // set after a check has already passed changes nothing for the checks, while a key set
            // before the first operation is the one the lazy check validates.
            set {
                if (value == "-") {
                    this.rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                } else if ((value != null) && (value.Length > 0)) {
                    this.rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
                }
            }
        }

        /// <summary>Disposes of the underlying resources.</summary>
        protected virtual void Dispose(bool disposing) {
            // With disposing false nothing is released, so the inner object and License are only
            // freed through an explicit Dispose call.
            if (disposing) {
                this.MyDispose();
            }
        }
        /// <summary>Disposes of the underlying resources.</summary>
        public void Dispose() {
            // Tells the runtime not to finalize this object, since its resources were already
            // released in Dispose(true).
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>The delegate type for the OnSupercoreIntercept event.</summary>
        public delegate void OnSupercoreInterceptHandler(Object sender, ArchiveWriterSupercoreInterceptEventArgs e);
        /// <summary>Allows to work with underlying SBB component.</summary>
        [Description("Allows to work with underlying SBB component.")] public event OnSupercoreInterceptHandler OnSupercoreIntercept;
        /// <summary>The delegate type for the OnActionNeeded event.</summary>
        public delegate void OnActionNeededHandler(Object sender, ArchiveWriterActionNeededEventArgs e);
        /// <summary>Requests a decision from the application in case of a conflict.</summary>
        [Description("Requests a decision from the application in case of a conflict.")] public event OnActionNeededHandler OnActionNeeded;
        /// <summary>The delegate type for the OnAfterCompressFile event.</summary>
        public delegate void OnAfterCompressFileHandler(Object sender, ArchiveWriterAfterCompressFileEventArgs e);
        /// <summary>Marks the completion of compression of a file.</summary>
        [Description("Marks the completion of compression of a file.")] public event OnAfterCompressFileHandler OnAfterCompressFile;
        /// <summary>The delegate type for the OnBeforeCompressFile event.</summary>
        public delegate void OnBeforeCompressFileHandler(Object sender, ArchiveWriterBeforeCompressFileEventArgs e);
        /// <summary>Marks the start of compression of a file.</summary>
        [Description("Marks the start of compression of a file.")] public event OnBeforeCompressFileHandler OnBeforeCompressFile;
        /// <summary>The delegate type for the OnDecryptionPasswordNeeded event.</summary>
        public delegate void OnDecryptionPasswordNeededHandler(Object sender, ArchiveWriterDecryptionPasswordNeededEventArgs e);
        /// <summary>Fires when the component needs a password to decrypt the archive.</summary>
        [Description("Fires when the component needs a password to decrypt the archive.")] public event OnDecryptionPasswordNeededHandler OnDecryptionPasswordNeeded;
        /// <summary>The delegate type for the OnError event.</summary>
        public delegate void OnErrorHandler(Object sender, ArchiveWriterErrorEventArgs e);
        /// <summary>Reports information about errors during archive assembling.</summary>
        [Description("Reports information about errors during archive assembling.")] public event OnErrorHandler OnError;
        /// <summary>The delegate type for the OnNotification event.</summary>
        public delegate void OnNotificationHandler(Object sender, ArchiveWriterNotificationEventArgs e);
        /// <summary>This event notifies the application about an underlying control flow event.</summary>
        [Description("This event notifies the application about an underlying control flow event.")] public event OnNotificationHandler OnNotification;
        /// <summary>The delegate type for the OnPrepareFile event.</summary>
        public delegate void OnPrepareFileHandler(Object sender, ArchiveWriterPrepareFileEventArgs e);
        /// <summary>Fires for every file to be compressed before the compression starts.</summary>
        [Description("Fires for every file to be compressed before the compression starts.")] public event OnPrepareFileHandler OnPrepareFile;
        /// <summary>The delegate type for the OnProgress event.</summary>
        public delegate void OnProgressHandler(Object sender, ArchiveWriterProgressEventArgs e);
        /// <summary>Reports the progress of data compression.</summary>
        [Description("Reports the progress of data compression.")] public event OnProgressHandler OnProgress;
        /// <summary>The delegate type for the OnRecipientFound event.</summary>
        public delegate void OnRecipientFoundHandler(Object sender, ArchiveWriterRecipientFoundEventArgs e);
        /// <summary>Signifies that the archive was found to be encrypted with a digital certificate.</summary>
        [Description("Signifies that the archive was found to be encrypted with a digital certificate.")] public event OnRecipientFoundHandler OnRecipientFound;
        /// <summary>The delegate type for the OnSaveCompleted event.</summary>
        public delegate void OnSaveCompletedHandler(Object sender, ArchiveWriterAsyncCompletedEventArgs e);
        /// <summary>SaveCompleted</summary>
        public event OnSaveCompletedHandler SaveCompleted;
        /// <summary>The delegate type for the OnSaveBytesCompleted event.</summary>
        public delegate void OnSaveBytesCompletedHandler(Object sender, ArchiveWriterAsyncCompletedEventArgs e);
        /// <summary>SaveBytesCompleted</summary>
        public event OnSaveBytesCompletedHandler SaveBytesCompleted;
        /// <summary>The delegate type for the OnSaveStreamCompleted event.</summary>
        public delegate void OnSaveStreamCompletedHandler(Object sender, ArchiveWriterAsyncCompletedEventArgs e);
        /// <summary>SaveStreamCompleted</summary>
        public event OnSaveStreamCompletedHandler SaveStreamCompleted;

        /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] [Description("Gets or sets an object that can be used to synchronize access to this component.")] public object SyncRoot {
            // Forwards to the inner object's context value; this is separate from the syncObj
            // field given to ArchiveWriter2 at construction.
            get { return this.obj.GetContext(); }
            set { this.obj.SetContext(value); }
        }
        /// <summary>
        /// Builds the event arguments only when a handler is attached, with Charset taken from
        /// obj.GetName(). A handler exception is not rethrown: it is wrapped with error code -1 and
        /// a message naming the event, reported to OnError if attached, and stored on the inner
        /// object through SetError. This shape repeats in every Fire method below.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Performs processing on the supercore response message.</summary>
        public void FireSupercoreIntercept(int opId, String id, object sbbObj) {
            if (OnSupercoreIntercept != null) {

                ArchiveWriterSupercoreInterceptEventArgs e = new ArchiveWriterSupercoreInterceptEventArgs();
                e.Charset = obj.GetName(); 
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {
                    OnSupercoreIntercept(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
            }
        }

        /// <summary>
        /// action is a single-element in/out slot: action[0] seeds e._Action, and after the
        /// handler, even one that threw, e._Action is copied back so the inner object reads the
        /// handler's final choice. With no handler the array is never indexed and action[0] keeps
        /// its incoming value; for example 2 in stays 2 out.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Requests a decision from the application in case of a conflict.</summary>
        public void FireActionNeeded(int whatFor, String entryPath, String destPath, String description, int[] action) {
            if (OnActionNeeded != null) {

                ArchiveWriterActionNeededEventArgs e = new ArchiveWriterActionNeededEventArgs();
                e.Charset = obj.GetName(); 
                e._WhatFor = whatFor;
                e._EntryPath = entryPath;
                e._DestPath = destPath;
                e._Description = description;
                e._Action = action[0];
                try {
                    OnActionNeeded(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ActionNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Values flow one way only: path, fileSize and dataSource go to the handler and nothing is
        /// copied back, so handler changes do not reach the inner object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Marks the completion of compression of a file.</summary>
        public void FireAfterCompressFile(String path, long fileSize, int dataSource) {
            if (OnAfterCompressFile != null) {

                ArchiveWriterAfterCompressFileEventArgs e = new ArchiveWriterAfterCompressFileEventArgs();
                e.Charset = obj.GetName(); 
                e._Path = path;
                e._FileSize = fileSize;
                e._DataSource = dataSource;
                try {
                    OnAfterCompressFile(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the AfterCompressFile event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
            }
        }

        /// <summary>
        /// Handled exactly like FireAfterCompressFile: one-way arguments, Charset from
        /// obj.GetName(), and handler exceptions stored rather than rethrown.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Marks the start of compression of a file.</summary>
        public void FireBeforeCompressFile(String path, long fileSize, int dataSource) {
            if (OnBeforeCompressFile != null) {

                ArchiveWriterBeforeCompressFileEventArgs e = new ArchiveWriterBeforeCompressFileEventArgs();
                e.Charset = obj.GetName(); 
                e._Path = path;
                e._FileSize = fileSize;
                e._DataSource = dataSource;
                try {
                    OnBeforeCompressFile(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the BeforeCompressFile event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
            }
        }

        /// <summary>
        /// cancel[0] seeds e._Cancel and the handler's value is copied back afterwards, including
        /// after a handler exception. The arguments carry only the password target and the cancel
        /// flag.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Fires when the component needs a password to decrypt the archive.</summary>
        public void FireDecryptionPasswordNeeded(String passwordTarget, bool[] cancel) {
            if (OnDecryptionPasswordNeeded != null) {

                ArchiveWriterDecryptionPasswordNeededEventArgs e = new ArchiveWriterDecryptionPasswordNeededEventArgs();
                e.Charset = obj.GetName(); 
                e._PasswordTarget = passwordTarget;
                e._Cancel = cancel[0];
                try {
                    OnDecryptionPasswordNeeded(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the DecryptionPasswordNeeded event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
                cancel[0] = e._Cancel;
            }
        }

        /// <summary>
        /// Unlike the other Fire methods, a failing Error handler is not routed back into OnError;
        /// the wrapped exception with code -1 is only stored through SetError, so a throwing Error
        /// handler is not invoked again for its own failure.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Reports information about errors during archive assembling.</summary>
        public void FireError(int errorCode, String description) {
            if (OnError != null) {

                ArchiveWriterErrorEventArgs e = new ArchiveWriterErrorEventArgs();
                e.Charset = obj.GetName(); 
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    OnError(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.SetError(ex1);
                }
            }
        }

        /// <summary>
        /// The event identifier and parameter strings pass to the handler unchanged and nothing is
        /// copied back.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>This event notifies the application about an underlying control flow event.</summary>
        public void FireNotification(String eventID, String eventParam) {
            if (OnNotification != null) {

                ArchiveWriterNotificationEventArgs e = new ArchiveWriterNotificationEventArgs();
                e.Charset = obj.GetName(); 
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {
                    OnNotification(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
            }
        }

        /// <summary>
        /// Three in/out slots: dataSource[0], localPath[0] and action[0] seed the arguments and all
        /// three are written back after the handler, in that order, even if it threw. For example,
        /// localPath[0] "a.txt" with a handler that sets e._LocalPath to "b.txt" leaves
        /// localPath[0] as "b.txt" for the inner object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Fires for every file to be compressed before the compression starts.</summary>
        public void FirePrepareFile(String path, long fileSize, int[] dataSource, String[] localPath, int[] action) {
            if (OnPrepareFile != null) {

                ArchiveWriterPrepareFileEventArgs e = new ArchiveWriterPrepareFileEventArgs();
                e.Charset = obj.GetName(); 
                e._Path = path;
                e._FileSize = fileSize;
                e._DataSource = dataSource[0];
                e._LocalPath = localPath[0];
                e._Action = action[0];
                try {
                    OnPrepareFile(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PrepareFile event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
                dataSource[0] = e._DataSource;
                localPath[0] = e._LocalPath;
                action[0] = e._Action;
            }
        }

        /// <summary>
        /// Only cancel[0] is returned to the caller. For example, processed 512 of total 1024 with
        /// a handler that sets e._Cancel to true leaves cancel[0] true afterwards; the four byte
        /// counts are one-way.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Reports the progress of data compression.</summary>
        public void FireProgress(long processed, long total, long overallProcessed, long overallTotal, bool[] cancel) {
            if (OnProgress != null) {

                ArchiveWriterProgressEventArgs e = new ArchiveWriterProgressEventArgs();
                e.Charset = obj.GetName(); 
                e._Processed = processed;
                e._Total = total;
                e._OverallProcessed = overallProcessed;
                e._OverallTotal = overallTotal;
                e._Cancel = cancel[0];
                try {
                    OnProgress(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
                cancel[0] = e._Cancel;
            }
        }

        /// <summary>
        /// certFound is passed by value, so any change the handler makes to it does not return to
        /// the caller.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        /// <summary>Signifies that the archive was found to be encrypted with a digital certificate.</summary>
        public void FireRecipientFound(String publicKeyHash, bool certFound) {
            if (OnRecipientFound != null) {

                ArchiveWriterRecipientFoundEventArgs e = new ArchiveWriterRecipientFoundEventArgs();
                e.Charset = obj.GetName(); 
                e._PublicKeyHash = publicKeyHash;
                e._CertFound = certFound;
                try {
                    OnRecipientFound(this, e);
                } catch (Exception ex) {
                    SecureBlackboxErrorBase ex1 = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the RecipientFound event handler: " + ex.Message);
                    if (OnError != null) {
                        ArchiveWriterErrorEventArgs args1 = new ArchiveWriterErrorEventArgs();
                        args1._ErrorCode = ex1.GetErrorCode();
                        args1._Description = ex1.GetDescription();
                        OnError(this, args1);
                    }
                    obj.SetError(ex1);
                }
            }
        }

        /// <summary>A collection of decryption certificates.</summary>
        /// 
        [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] [Category("ArchiveWriter")] [Description("A collection of decryption certificates.")] public CertificateList DecryptionCertificates {
            // Each read wraps the inner CertificateList2 in a new CertificateList, and a null list
            // stays null. Errors here become SecureBlackboxException, not the
            // SecureBlackboxArchiveWriterException most other members throw.
            get {
                try {                        CertificateList2 ret = this.obj.GetDecryptRecipients();                         return ret == null ? null : new CertificateList(ret, false, 0);
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            // Assigning null passes null to the inner object; otherwise the list's underlying
            // CertificateList2 is handed over.
            set {
                try {
                      this.obj.SetDecryptRecipients(value == null ? null : (CertificateList2) value.GetUnderlyingObject());
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>The encryption certificate.</summary>
        [Category("ArchiveWriter")] [Description("The encryption certificate.")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Certificate EncryptionCertificate {
            // Reads the inner recipient certificate and wraps it in a new Certificate on each
            // read; null passes through as null.
            get {
                try {                        CertificateEntry ret = this.obj.GetRecipientCertificate();                         return ret == null ? null : new Certificate(ret);
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            // Sets the inner recipient certificate from the unwrapped CertificateEntry, or null to
            // clear it.
            set {
                try {
                      this.obj.SetRecipientCertificate(value == null ? null : value.Unwrap());
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>
        /// By the Windows Forms designer convention this method decides whether the property is
        /// written out, here only when a certificate is set; it calls the getter, so a getter error
        /// surfaces here too.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeEncryptionCertificate() {
          return this.EncryptionCertificate != null;
        }
        /// <summary>Lists the contents of the archive.</summary>
        [Category("ArchiveWriter")] [Description("Lists the contents of the archive.")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)] public ArchivedFileList Files {
            // Read-only view: each read wraps the inner ArchivedFileList2 in a new
            // ArchivedFileList, or returns null when the inner list is null.
            get {
                try {                        ArchivedFileList2 ret = this.obj.GetFiles();                         return ret == null ? null : new ArchivedFileList(ret, false, 0);
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>The certificate to be used for signing.</summary>
        [Category("ArchiveWriter")] [Description("The certificate to be used for signing.")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Certificate SigningCertificate {
            // Reads the inner signing certificate and wraps it in a new Certificate each time;
            // null stays null.
            get {
                try {                        CertificateEntry ret = this.obj.GetSigningCertificate();                         return ret == null ? null : new Certificate(ret);
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            // Null clears the inner signing certificate; otherwise its unwrapped CertificateEntry
            // is passed.
            set {
                try {
                      this.obj.SetSigningCertificate(value == null ? null : value.Unwrap());
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>
        /// Same designer rule as for EncryptionCertificate: the signing certificate is serialized
        /// only when the getter returns non-null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ShouldSerializeSigningCertificate() {
          return this.SigningCertificate != null;
        }
        /// <summary>The signing certificate chain.</summary>
        [Category("ArchiveWriter")] [Description("The signing certificate chain.")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] public CertificateList SigningChain {
            // Reads through GetEncryptRecipients on the inner object and wraps the result in a new
            // CertificateList; errors become SecureBlackboxException.
            get {
                try {                        CertificateList2 ret = this.obj.GetEncryptRecipients();                         return ret == null ? null : new CertificateList(ret, false, 0);
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxException(_ex);
                }
            }
            // Writes through SetEncryptRecipients, passing the wrapper's underlying
            // CertificateList2, or null.
            set {
                try {
                      this.obj.SetEncryptRecipients(value == null ? null : (CertificateList2) value.GetUnderlyingObject());
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxException(_ex);
                }
            }
        }
        /// <summary>The type of the archive.</summary>
        [Category("ArchiveWriter")] [DefaultValue(ArchiveWriterArchiveTypes.aftUnknown)] [Description("The type of the archive.")] [ReadOnly(true)] [Browsable(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public ArchiveWriterArchiveTypes ArchiveType {
            // Casts the inner integer straight to the enum, so a value with no named member is
            // returned as that raw number rather than rejected.
            get {
                try {                        return (ArchiveWriterArchiveTypes) this.obj.GetArchiveKind();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Specifies the compression algorithm to use when forming the ZIP archive.</summary>
        [Category("ArchiveWriter")] [DefaultValue(8)] [Description("Specifies the compression algorithm to use when forming the ZIP archive.")] [Browsable(true)] public int CompressionAlgorithm {
            // Forwards without a range check here; the constructor set this to 8, matching
            // DefaultValue, and any validation of other values is left to the inner setter.
            get {
                try {                        return this.obj.GetCompressionAlgorithm();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetCompressionAlgorithm(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>The compression level to apply to the archived data.</summary>
        [Category("ArchiveWriter")] [DefaultValue(6)] [Description("The compression level to apply to the archived data.")] [Browsable(true)] public int CompressionLevel {
            // Forwards to the inner compression level, which the constructor set to 6 to match
            // DefaultValue.
            get {
                try {                        return this.obj.GetCompressionLevel();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetCompressionLevel(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>The decryption password.</summary>
        [Category("ArchiveWriter")] [DefaultValue("")] [Description("The decryption password.")] [Browsable(true)] public string DecryptionPassword {
            // Reads and writes the inner value through GetArchivePassword and SetArchivePassword;
            // the constructor initialises it to "".
            get {
                try {                        return this.obj.GetArchivePassword();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetArchivePassword(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Specifies the encryption algorithm to apply to the archive.</summary>
        [Category("ArchiveWriter")] [DefaultValue("")] [Description("Specifies the encryption algorithm to apply to the archive.")] [Browsable(true)] public string EncryptionAlgorithm {
            // Forwards to GetEncryptionAlgorithmName and SetEncryptionAlgorithmName, which start
            // at "".
            get {
                try {                        return this.obj.GetEncryptionAlgorithmName();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetEncryptionAlgorithmName(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>The length of the encryption key.</summary>
        [Category("ArchiveWriter")] [DefaultValue(0)] [Description("The length of the encryption key.")] [Browsable(true)] public int EncryptionKeyLength {
            // Maps to GetKeyLength and SetKeyLength on the inner object; 0 at construction.
            get {
                try {                        return this.obj.GetKeyLength();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetKeyLength(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Specifies the archive encryption password.</summary>
        [Category("ArchiveWriter")] [DefaultValue("")] [Description("Specifies the archive encryption password.")] [Browsable(true)] public string EncryptionPassword {
            // Forwards to the inner encryption password, initialised to "" by the constructor.
            get {
                try {                        return this.obj.GetEncryptionPassword();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetEncryptionPassword(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>The type of encryption to apply to the archive.</summary>
        [Category("ArchiveWriter")] [DefaultValue(ArchiveWriterEncryptionTypes.aetDefault)] [Description("The type of encryption to apply to the archive.")] [Browsable(true)] public ArchiveWriterEncryptionTypes EncryptionType {
            // Converts the inner integer to the enum on read and back to int on write, with no
            // check that the number is a named member.
            get {
                try {                        return (ArchiveWriterEncryptionTypes) this.obj.GetEncryptionType();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetEncryptionType((int) value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>The contents of the file being added to the archive.</summary>
        [Category("ArchiveWriter")] [Description("The contents of the file being added to the archive.")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public byte[] FileData {
            // Returns whatever array GetInputBytes yields.
            get {
                try {                        return this.obj.GetInputBytes();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            // The caller's array is cloned before it reaches the inner object, so later changes to
            // that array do not alter the data to be archived; null passes as null.
            set {
                try {
                      this.obj.SetInputBytes(value == null ? null : (byte[]) value.Clone());
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>The contents of the file being added to the archive, in a stream.</summary>
        [Category("ArchiveWriter")] [DefaultValue(null)] [Description("The contents of the file being added to the archive, in a stream.")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public Stream FileStream {
            // Returns the inner input stream, which is null unless one was set.
            get {
                try {                        return this.obj.GetInputStream();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            // Unlike FileData, the stream reference is handed over as is, without copying its
            // contents.
            set {
                try {
                      this.obj.SetInputStream(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Reserved.</summary>
        [Category("ArchiveWriter")] [DefaultValue(false)] [Description("Reserved.")] [Browsable(true)] public bool FIPSMode {
            // Reads and writes the inner value through GetDirty and SetDirty; the constructor sets
            // it to false.
            get {
                try {                        return this.obj.GetDirty();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetDirty(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Specifies the hash algorithm to be used to generate the signature.</summary>
        [Category("ArchiveWriter")] [DefaultValue("")] [Description("Specifies the hash algorithm to be used to generate the signature.")] [Browsable(false)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public string HashAlgorithm {
            // Reads and writes through GetComment and SetComment on the inner object.
            get {
                try {                        return this.obj.GetComment();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetComment(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Indicates whether the archive object represents a new (rather than opened) archive.</summary>
        [Category("ArchiveWriter")] [DefaultValue(false)] [Description("Indicates whether the archive object represents a new (rather than opened) archive.")] [ReadOnly(true)] [Browsable(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public bool NewArchive {
            // Read-only: reports the inner object's IsNewArchive result.
            get {
                try {                        return this.obj.IsNewArchive();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Indicates whether component is currently in edit mode.</summary>
        [Category("ArchiveWriter")] [DefaultValue(false)] [Description("Indicates whether component is currently in edit mode.")] [ReadOnly(true)] [Browsable(true)] [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)] public bool Opened {
            // Read-only: reports the inner object's IsOpened result.
            get {
                try {                        return this.obj.IsOpened();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }
        /// <summary>Whether the component should overwrite existing files.</summary>
        [Category("ArchiveWriter")] [DefaultValue(false)] [Description("Whether the component should overwrite existing files.")] [Browsable(true)] public bool Overwrite {
            // Forwards to GetSkipPrompts and SetSkipPrompts on the inner object; false at
            // construction.
            get {
                try {                        return this.obj.GetSkipPrompts();
                    
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
            set {
                try {
                      this.obj.SetSkipPrompts(value);
                  
                }
                catch(SecureBlackboxErrorBase _ex ) {
                    throw new SecureBlackboxArchiveWriterException(_ex);
                }
            }
        }

        /// <summary>Adds a folder to the archive.</summary>
        public int AddEmptyDir(String path) {
        // Lazy key check shared by every operation method: it runs only while rtk_pass is false
        // and uses this.rtk, which may still be null. Validate sits outside the try, so its
        // failure propagates unwrapped and leaves rtk_pass false, and the next call checks again.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            // The integer the inner AddEmptyDir returns is passed straight back to the caller.
            try {
              return this.obj.AddEmptyDir(path);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Adds a file to the archive.</summary>
        public int AddFile(String path, String localPath) {
        // path names the entry inside the archive and localPath the source on disk; both go to the
        // inner AddFile unchanged and its integer result is returned.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              return this.obj.AddFile(path,  localPath);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Adds one or more files to the archive.</summary>
        public void AddFiles(String folder, String localPath, bool recursive) {
        // folder, localPath and recursive are forwarded positionally; nothing is returned.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.AddFiles(folder,  localPath,  recursive);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Adds a file to the archive as virtual.</summary>
        public int AddVirtual(String path) {
        // Only the entry path is given here; the integer from the inner AddVirtual is returned.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              return this.obj.AddVirtual(path);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Closes the opened archive.</summary>
        public void Close() {
        // Calls CloseArchive on the inner object; only its errors are wrapped, while key check
        // failures escape as thrown.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.CloseArchive();
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Gets and sets configuration settings.</summary>
        public string Config(string configurationString) {
        // The key check runs even for the NodeID query, before it is handled.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            // Exact, case-sensitive match: only "NodeID" is answered from NodeInfo without
            // touching the inner object; every other string, including "nodeid", goes to
            // HandleConfig.
            if (configurationString == "NodeID") {
                return NodeInfo.NodeIdentity.GetNodeId();
            }
            try {
              return this.obj.HandleConfig(configurationString);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }
        /// <summary>Creates an absolutely new archive.</summary>
        public void CreateNew(int archiveType) {
        // The archive type is passed as a raw int, not as the ArchiveWriterArchiveTypes enum, so
        // no enum check happens here.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.CreateNewArchive(archiveType);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Performs an arbitrary action</summary>
        public string DoAction(string actionID, string actionParams) {
        // actionID and actionParams are forwarded unchanged and the inner string result is
        // returned.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              return this.obj.DoAction(actionID,  actionParams);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Opens the specified archive for editing.</summary>
        public void Open(int archiveType, String archiveName) {
        // Forwards to OpenFile with the raw int archive type and the file name.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.OpenFile(archiveType,  archiveName);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Opens the specified bytestring for editing.</summary>
        public void OpenBytes(int archiveType, byte[] archiveBytes) {
        // The byte array is passed on without the cloning FileData's setter applies.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.OpenBytes(archiveType,  archiveBytes);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Opens archive data in a stream for editing.</summary>
        public void OpenStream(int archiveType, Stream archiveStream) {
        // The stream reference is passed on as is.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.OpenStream(archiveType,  archiveStream);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Removes one or more entries from the archive.</summary>
        public void Remove(String path) {
        // Forwards to RemoveMatching on the inner object with the given path.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.RemoveMatching(path);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Resets the component and all its properties to their initial state.</summary>
        public void Reset() {
        // Resets only the inner object; this wrapper's rtk, rtk_pass and asyncMethodName are left
        // as they are.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.Reset();
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Saves the currently opened archive to the specified file.</summary>
        public void Save(String archiveName) {
        // Synchronous save; it does not consult asyncMethodName, so it can run while an async save
        // on this instance is still in flight.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.Save(archiveName);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Saves the currently opened archive to the specified file.</summary>
        public System.Threading.Tasks.Task SaveAsync(String archiveName) {
        // The key check runs on the calling thread before the task is created, so its failure
        // throws from SaveAsync itself rather than faulting a task.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
          // Any async save still pending blocks this one; for example, with SaveBytesAsync
          // running, this throws InvalidOperationException with "The previous call to
          // 'SaveBytesAsync' has not yet completed." The field is set before StartNew so the guard
          // holds from the moment this call returns.
          if (!String.IsNullOrEmpty(asyncMethodName))
            throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
          
          asyncMethodName = "SaveAsync";

          // StartNew schedules the work on the default scheduler, so the inner Save and the
          // SaveCompleted handler both run on a worker thread, not on the caller's.
          return System.Threading.Tasks.Task.Factory.StartNew(() =>
          {
            SecureBlackboxErrorBase _ex = null;
            try {
              obj.Save(archiveName);
              // Errors from the save are caught and passed to SaveCompleted; they are rethrown,
              // faulting the task, only when no SaveCompleted handler is attached.
              return;
            } catch (SecureBlackboxErrorBase caught) {
                _ex = caught;
                if (SaveCompleted == null) throw new SecureBlackboxArchiveWriterException(caught);
              return;
            } finally {
            // Cleared before SaveCompleted is raised, so a handler can start another async save.
            // An exception other than SecureBlackboxErrorBase skips the catch, still reaches here,
            // raises SaveCompleted with ErrorCode 0 and a null Description, and then faults the
            // task.
            asyncMethodName = "";
              if (SaveCompleted != null) {
                ArchiveWriterAsyncCompletedEventArgs e = new ArchiveWriterAsyncCompletedEventArgs();
                if (_ex != null) {
                  e._ErrorCode = _ex.GetErrorCode();
                  e._Description = _ex.GetDescription();
                }
                // The handler runs inside the finally on the worker thread; if it throws, that
                // exception faults the returned task.
                SaveCompleted(this, e);
              }
            }
          });
        }

        /// <summary>Saves the currently opened archive to a bytestring.</summary>
        public byte[] SaveBytes() {
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              return this.obj.SaveBytes();
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Saves the currently opened archive to a bytestring.</summary>
        public System.Threading.Tasks.Task<byte[]> SaveBytesAsync() {
        // Same key check and single-flight guard as SaveAsync; failures throw on the calling
        // thread.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
          if (!String.IsNullOrEmpty(asyncMethodName))
            throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
          
          asyncMethodName = "SaveBytesAsync";

          // Runs the inner SaveBytes on a worker thread; the produced bytes reach the caller only
          // through the task's result.
          return System.Threading.Tasks.Task<byte[]>.Factory.StartNew(() =>
          {
            SecureBlackboxErrorBase _ex = null;
            // Stays null unless SaveBytes returns, which is what the task yields after a failure
            // reported to a SaveBytesCompleted handler.
            byte[] result = null;
            try {
              result = obj.SaveBytes();
            } catch (SecureBlackboxErrorBase caught) {
                _ex = caught;
                if (SaveBytesCompleted == null) throw new SecureBlackboxArchiveWriterException(caught);
            } finally {
            // Cleared before the completion event so its handler may start another async save; a
            // non-SecureBlackboxErrorBase failure still raises the event with ErrorCode 0 before
            // faulting the task.
            asyncMethodName = "";
              if (SaveBytesCompleted != null) {
                ArchiveWriterAsyncCompletedEventArgs e = new ArchiveWriterAsyncCompletedEventArgs();
                if (_ex != null) {
                  e._ErrorCode = _ex.GetErrorCode();
                  e._Description = _ex.GetDescription();
                }
                // The event arguments carry only an error code and description, not the saved
                // bytes.
                SaveBytesCompleted(this, e);
              }
            }
            // Returns null when the save failed and a SaveBytesCompleted handler got the error;
            // without a handler the error is rethrown into the task.
            return result;
          });
        }

        /// <summary>Saves the currently opened archive to a stream.</summary>
        public void SaveStream(Stream archiveStream) {
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.SaveStream(archiveStream);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Saves the currently opened archive to a stream.</summary>
        public System.Threading.Tasks.Task SaveStreamAsync(Stream archiveStream) {
        // Same key check and guard as SaveAsync; the stream is handed to the inner SaveStream on
        // the worker thread.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
          if (!String.IsNullOrEmpty(asyncMethodName))
            throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
          
          asyncMethodName = "SaveStreamAsync";

          return System.Threading.Tasks.Task.Factory.StartNew(() =>
          {
            SecureBlackboxErrorBase _ex = null;
            try {
              // The stream is used from the worker thread, so the caller's other work on it
              // overlaps with this call until the task ends.
              obj.SaveStream(archiveStream);
              return;
            } catch (SecureBlackboxErrorBase caught) {
                _ex = caught;
                if (SaveStreamCompleted == null) throw new SecureBlackboxArchiveWriterException(caught);
              return;
            } finally {
            // Reset before SaveStreamCompleted fires; errors and handler exceptions follow the
            // same rules as in SaveAsync.
            asyncMethodName = "";
              if (SaveStreamCompleted != null) {
                ArchiveWriterAsyncCompletedEventArgs e = new ArchiveWriterAsyncCompletedEventArgs();
                if (_ex != null) {
                  e._ErrorCode = _ex.GetErrorCode();
                  e._Description = _ex.GetDescription();
                }
                SaveStreamCompleted(this, e);
              }
            }
          });
        }

        /// <summary>Updates an existing file entry in the archive or adds a new one to it.</summary>
        public void UpdateFile(String path, String localPath) {
        // Forwards the archive path and local path unchanged to the inner UpdateFile.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.UpdateFile(path,  localPath);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Scans a directory and updates the archive entries based on its contents.</summary>
        public void UpdateFiles(String folder, String localPath, bool addMissingFiles, bool removeMissingFiles, bool recursive) {
        // The three flags are passed positionally in the order addMissingFiles,
        // removeMissingFiles, recursive, matching the inner UpdateFiles call.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.UpdateFiles(folder,  localPath,  addMissingFiles,  removeMissingFiles,  recursive);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

        /// <summary>Updates an existing file entry in the archive or adds a new one to it.</summary>
        public void UpdateVirtual(String path) {
        // Only the entry path is forwarded to the inner UpdateVirtual.
        if (!this.rtk_pass) {
            RuntimeKeyStore.Validate(821, typeof(ArchiveWriter), this.rtk);
            this.rtk_pass = true;
        }
            try {
              this.obj.UpdateVirtual(path);
            }
            catch(SecureBlackboxErrorBase _ex ) {
                throw new SecureBlackboxArchiveWriterException(_ex);
            }
        }

    }

    /// <summary>The supercore intercept event handler.</summary>
    public class ArchiveWriterSupercoreInterceptEventArgs : EventArgs {
        /// <summary>
        /// Internal constructor: only code in this assembly, such as FireSupercoreIntercept,
        /// creates these arguments.
        /// </summary>
        internal ArchiveWriterSupercoreInterceptEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Filled from obj.GetName() by the Fire method before the handler runs; publicly settable.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>
        /// Set from FireSupercoreIntercept's opId, id and sbbObj arguments, in that order.
        /// </summary>
        internal int _opId;
        internal String _id;
        internal Object _obj;
    }
    /// <summary>The OnActionNeeded event handler.</summary>
    public class ArchiveWriterActionNeededEventArgs : EventArgs {
        /// <summary>
        /// Created only by FireActionNeeded, which reads _Action back after the handler returns.
        /// </summary>
        internal ArchiveWriterActionNeededEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Filled from obj.GetName() before the event is raised.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>If an existing file/folder entry is compared against a file on disk, tells what the component is checking for.</summary>
        internal int _WhatFor;
        /// <summary>The path to the entry being compared.</summary>
        internal String _EntryPath;
        /// <summary>The local path to the file being compared with.</summary>
        internal String _DestPath;
        /// <summary>Describes the conflict.</summary>
        internal String _Description;
        /// <summary>Specifies what to do with conflicting item.</summary>
        internal int _Action;
    }
    /// <summary>The OnAfterCompressFile event handler.</summary>
    public class ArchiveWriterAfterCompressFileEventArgs : EventArgs {
        /// <summary>
        /// Created only by FireAfterCompressFile; its fields are not read back afterwards.
        /// </summary>
        internal ArchiveWriterAfterCompressFileEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Set from obj.GetName() before the handler runs.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>The path to the file within the archive.</summary>
        internal String _Path;
        /// <summary>The size of the file.</summary>
        internal long _FileSize;
        /// <summary>The source of the archived data.</summary>
        internal int _DataSource;
    }
    /// <summary>The OnBeforeCompressFile event handler.</summary>
    public class ArchiveWriterBeforeCompressFileEventArgs : EventArgs {
        /// <summary>
        /// Created only by FireBeforeCompressFile; one-way like the AfterCompressFile arguments.
        /// </summary>
        internal ArchiveWriterBeforeCompressFileEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Set from obj.GetName() before the handler runs.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>The path to the file inside the archive.</summary>
        internal String _Path;
        /// <summary>The size of the file.</summary>
        internal long _FileSize;
        /// <summary>The source of the archived data.</summary>
        internal int _DataSource;
    }
    /// <summary>The OnDecryptionPasswordNeeded event handler.</summary>
    public class ArchiveWriterDecryptionPasswordNeededEventArgs : EventArgs {
        /// <summary>
        /// Created only by FireDecryptionPasswordNeeded, which copies _Cancel back into the
        /// caller's array.
        /// </summary>
        internal ArchiveWriterDecryptionPasswordNeededEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Set from obj.GetName() before the handler runs.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>Specifies the entry the password is requested for.</summary>
        internal String _PasswordTarget;
        /// <summary>Set this parameter to true to cancel the operation.</summary>
        internal bool _Cancel;
    }
    /// <summary>The OnError event handler.</summary>
    public class ArchiveWriterErrorEventArgs : EventArgs {
        /// <summary>
        /// Created both by FireError and by the other Fire methods when reporting a handler
        /// exception; in the latter case Charset is left unset.
        /// </summary>
        internal ArchiveWriterErrorEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Filled from obj.GetName() only when FireError builds these arguments, so it stays null
        /// when another Fire method reports a handler failure.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>A code associated with the error.</summary>
        internal int _ErrorCode;
        /// <summary>A description of the error.</summary>
        internal String _Description;
    }
    /// <summary>The OnNotification event handler.</summary>
    public class ArchiveWriterNotificationEventArgs : EventArgs {
        /// <summary>
        /// Created only by FireNotification.
        /// </summary>
        internal ArchiveWriterNotificationEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Set from obj.GetName() before the handler runs.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>The event identifier.</summary>
        internal String _EventID;
        /// <summary>The event parameters.</summary>
        internal String _EventParam;
    }
    /// <summary>The OnPrepareFile event handler.</summary>
    public class ArchiveWriterPrepareFileEventArgs : EventArgs {
        /// <summary>
        /// Created only by FirePrepareFile, which copies _DataSource, _LocalPath and _Action back
        /// after the handler.
        /// </summary>
        internal ArchiveWriterPrepareFileEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Set from obj.GetName() before the handler runs.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>The path to the file inside the archive.</summary>
        internal String _Path;
        /// <summary>The estimated final size of the file.</summary>
        internal long _FileSize;
        /// <summary>The source of the archived data.</summary>
        internal int _DataSource;
        /// <summary>The path to the file on disk.</summary>
        internal String _LocalPath;
        /// <summary>If the corresponding disk file does not exist, specifies what to do with the archive entry.</summary>
        internal int _Action;
    }
    /// <summary>The OnProgress event handler.</summary>
    public class ArchiveWriterProgressEventArgs : EventArgs {
        /// <summary>
        /// Created only by FireProgress, which reads _Cancel back afterwards.
        /// </summary>
        internal ArchiveWriterProgressEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Set from obj.GetName() before the handler runs.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>The size of data processed.</summary>
        internal long _Processed;
        /// <summary>The expected amount of data being processed (may change during operation).</summary>
        internal long _Total;
        /// <summary>Used for multistage operations: the size of data processed in all stages.</summary>
        internal long _OverallProcessed;
        /// <summary>Used for multistage operations: the total expected amount of data in all stages (may change during operation).</summary>
        internal long _OverallTotal;
        /// <summary>Set this parameter to true to cancel the operation.</summary>
        internal bool _Cancel;
    }
    /// <summary>The OnRecipientFound event handler.</summary>
    public class ArchiveWriterRecipientFoundEventArgs : EventArgs {
        /// <summary>
        /// Created only by FireRecipientFound; nothing is read back from it.
        /// </summary>
        internal ArchiveWriterRecipientFoundEventArgs() {
        }

        // The character encoding of incoming/outgoing string arguments.
        private string _charset;
        /// <summary>
        /// Set from obj.GetName() before the handler runs.
        /// </summary>
        public string Charset {
            get {
                return _charset;
            }
            set {
                _charset = value;
            }
        }
        /// <summary>The public key hash of a certificate the archive can be protected for.</summary>
        internal String _PublicKeyHash;
        /// <summary>Specifies if a decryption certificate is available.</summary>
        internal bool _CertFound;
    }
    /// <summary>The OnSaveCompleted event handler.</summary>
    public class ArchiveWriterAsyncCompletedEventArgs : EventArgs {
        /// <summary>
        /// Shared by SaveCompleted, SaveBytesCompleted and SaveStreamCompleted; built in each async
        /// method's finally block.
        /// </summary>
        internal ArchiveWriterAsyncCompletedEventArgs() {
        }

        /// <summary>
        /// Left at 0 when the save succeeded or failed with an exception other than
        /// SecureBlackboxErrorBase; otherwise copied from that error's code.
        /// </summary>
        internal int _ErrorCode;
        /// <summary>ErrorCode.</summary>
        public int ErrorCode { get { return _ErrorCode; } set { _ErrorCode = value; } }

        /// <summary>
        /// Null in the same cases where ErrorCode stays 0; otherwise the captured error's
        /// description.
        /// </summary>
        internal String _Description;
        /// <summary>Description.</summary>
        public String Description { get { return _Description; } set { _Description = value; } }

    }

}
