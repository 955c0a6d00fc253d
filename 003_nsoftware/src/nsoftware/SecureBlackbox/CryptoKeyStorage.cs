/*
 * Exposes a key store as a component by forwarding each public property and method to one wrapped
 * Pkcs11KeyStorage created in the constructor, converting its SecureBlackboxErrorBase failures
 * into public exception types. Before each operation method runs, a runtime license check is made,
 * at most once per successful path, as tracked by the rtk_pass flag, unless the constructor
 * already passed it. The wrapped object reports back through the Fire methods, which build event
 * arguments, invoke subscribed handlers and turn handler exceptions into stored errors. Four
 * Task-returning methods run the same calls on a started task and share one asyncMethodName slot,
 * so only one of them can be pending per instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using nsoftware.SecureBlackbox;
using System.Threading.Tasks;
using System.IO;
using System.Buffers;
using Core;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// The CryptoKeyStorage component wraps CAPI key store on Windows and PKCS#11 key stores on other platforms so that they can be accessed using the SecureBlackbox components.
    /// </summary>
    public class CryptoKeyStorage : IDisposable, IPasswordNeededEvents, ISupercoreEvents
    {
        /// <summary>Contains everything that is managed by this class.</summary>
        private Pkcs11KeyStorage obj;

        /// <summary>Holds a lock to protect this object against concurrent access when used by multiple threads.</summary>
        private object syncObj;
        #region Runtime license

        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Shared by all instances; GetHttpContext prefers it whenever it is non-null.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>
        /// Runtime key from the constructor or the RuntimeLicense setter; null means none is held,
        /// and the RuntimeLicense getter then tries to look one up.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Marks that the license step is done, either by a passed check or by the feature-flag
        /// path; while false, every operation method runs the check before doing its work.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// Fallback used by GetHttpContext when httpCtx is null; here it returns null.
        /// </summary>
        private static object GetHttpContextBase()
        {
            return null;
        }

        /// <summary>
        /// Returns the static httpCtx when set and the fallback otherwise; any exception during the
        /// lookup is swallowed and yields null, so callers must accept a null result.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                return httpCtx ?? GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }

        #endregion

        /// <summary>Non-standard constructor. Initializes an object without a parent container.</summary>
        public CryptoKeyStorage()
            : this(null, null)
        {
        }

        /// <summary>Non-standard constructor. Initializes an object without a parent container, sets runtime key</summary>
        public CryptoKeyStorage(string rtk)
            : this(null, rtk)
        {
        }

        /// <summary>Standard constructor. Initializes an object inside a container.</summary>
        /// <param name="container">Container to place the object in.</param>
        public CryptoKeyStorage(IContainer container)
            : this(container, null)
        {
        }


        /// <summary>
        /// Name of the pending asynchronous call, or empty when none; each Async method tests it
        /// before starting a task and empties it in the task's finally block, so a failed call also
        /// frees the slot.
        /// </summary>
        private string asyncMethodName = "";

        /// <summary>Standard constructor. Initializes an object inside a container, sets runtime key</summary>
        public CryptoKeyStorage(IContainer container, string rtk)
        {
            // Only a supplied container receives a handle; the parameterless and runtime-key
            // constructors pass null and skip this step.
            if (container != null)
                container.Add(new ContainerHandle(this));
            Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
            // A SecureBlackboxErrorBase thrown while creating the wrapped storage is swallowed,
            // leaving obj null, which MyDispose checks for.
            try
            {
                syncObj = new object();
                obj = new Pkcs11KeyStorage(this, syncObj);
                // The flag read and written by FIPSMode starts out false, matching that property's
                // DefaultValue(false).
                obj.SetDirty(false);
            }
            catch (SecureBlackboxErrorBase) { }

            // When the feature check succeeds, the license step counts as passed and no key is
            // stored, so rtk stays null and the RuntimeLicense getter will later try a lookup.
            if (FeatureFlags.IsSupported())
            {
                this.rtk_pass = true;
                return;
            }

            // With an explicit key the check runs at once: if it throws, construction fails with
            // rtk_pass still false; with no key, rtk_pass stays false and the check is deferred to
            // the first operation method.
            if (rtk != null)
            {
                this.rtk = rtk;
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), rtk);
                this.rtk_pass = true;
                // The key is forwarded to the endpoint only after the check has succeeded.
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                return;
            }
		}

		/// <summary>Performs object destruction.</summary>
        private void MyDispose()
        {
            // The license object is disposed first and cleared, so a later call does not dispose
            // it twice.
            if (lob != null)
            {
                lob.Dispose();
                lob = null;
            }
            // obj is null here when the constructor swallowed a creation error.
            if (this.obj != null)
            {
                this.obj.Dispose();
            }
        }

        private System.ComponentModel.License lob;

        [Category("CryptoKeyStorage")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [Browsable(false)]
        public string RuntimeLicense
        {
            get
            {
                // A non-empty stored key is returned as is, without being sent to the endpoint
                // again.
                if (rtk != null && rtk.Length > 0)
                {
                    return rtk;
                }
                else
                {
                    // With no key held, one is requested from RuntimeKeyStore; emptyParameter is a
                    // by-ref argument whose returned value is ignored, and any exception leaves
                    // rtk as it was, null or empty.
                    try
                    {
                        int emptyParameter = 0;
                        this.rtk = RuntimeKeyStore.GetRuntimeKey(402, typeof(CryptoKeyStorage), ref emptyParameter);
                    }
                    catch (Exception)
                    {
                        // Pass empty rtk if no license was found.
                    }
                }
                // A key found by the lookup is forwarded to the endpoint before it is returned; a
                // missing key is returned as an empty string, never null.
                if (!String.IsNullOrEmpty(this.rtk)) Neo.NeoOuterLayerEndpoint.SetRtk(this.rtk);
                return rtk != null ? rtk : "";
            }
            set
            {
                // "-" drops the stored key and clears the endpoint's key; for example, after
                // setting "-" the next get performs a fresh lookup.
                if (value == "-")
                {
                    rtk = null;
                    Neo.NeoOuterLayerEndpoint.SetRtk("");
                    return;
                }
                // Null or empty values are ignored, so assigning "" keeps a key set earlier;
                // neither branch touches rtk_pass, so a check already passed stays passed.
                if ((value != null) && (value.Length > 0))
                {
                    rtk = value;
                    Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
            }
        }

        #region IDisposable members

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path releases anything; Dispose(false) performs no cleanup.
            if (disposing)
            {
                MyDispose();
            }
        }

        /// <summary>Releases all resources used by this object.</summary>
        public void Dispose()
        {
            Dispose(true);
            // Follows the standard dispose pattern so that a finalizer in a derived class is not
            // run after explicit disposal.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Event declarations

		/// <summary>Allows to work with underlying SBB component.</summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>Fires when an errors happens during a key storage operation.</summary>
        [Description("Fires when an errors happens during a key storage operation.")]
        public event OnErrorHandler OnError;

        /// <summary>This event notifies the application about an underlying control flow event.</summary>
        [Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        /// <summary>This event is fired when a decryption password is needed.</summary>
        [Description("This event is fired when a decryption password is needed.")]
        public event OnPasswordNeededHandler OnPasswordNeeded;

        /// <summary>
        /// Raised inside the LoginAsync task on that task's thread, not the caller's; whether it
        /// has a subscriber also decides how a storage error is delivered.
        /// </summary>
        public event OnLoginCompletedHandler LoginCompleted;

        /// <summary>
        /// Raised inside the LogoutAsync task; a subscriber receives storage errors in the args
        /// instead of a faulted task.
        /// </summary>
        public event OnLogoutCompletedHandler LogoutCompleted;

        /// <summary>
        /// Raised inside the OpenAsync task; a subscriber receives storage errors in the args
        /// instead of a faulted task.
        /// </summary>
        public event OnOpenCompletedHandler OpenCompleted;

        /// <summary>
        /// Raised inside the RefreshAsync task; a subscriber receives storage errors in the args
        /// instead of a faulted task.
        /// </summary>
        public event OnRefreshCompletedHandler RefreshCompleted;

        /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public Object SyncRoot
        {
            // The context is read from and stored in the wrapped storage object, not in a field of
            // this class.
            get { return obj.GetContext(); }
            set { obj.SetContext(value); }
        }

        #region Custom event methods

		
		/// <summary>This method is invoked by the toolkit in response to the underlying OnSupercoreIntercept event.</summary>
        /// <param name="opId">Operation id. See the <i>OperationIDs</i> configuration setting for details. </param>
        /// <param name="id">Operation key. </param>
        /// <param name="sbbObj">A reference to the native SBB Supercore object. Must be cast to the appropriate type before being used (e.g. as SBTLSClient).</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj)
        {
            // Event arguments are built only when a handler is subscribed; without one the call
            // does nothing.
            if (OnSupercoreIntercept != null)
            {
                
                CryptoKeyStorageSupercoreInterceptEventArgs e = new CryptoKeyStorageSupercoreInterceptEventArgs();
                // Every Fire method fills Charset from obj.GetName() before calling the handler.
                e.Charset = this.obj.GetName();
                e._opId = opId;
                e._id = id;
				// sbbObj is passed through untyped, and the handler must cast it itself.
				e._obj = sbbObj;
                try
                {
                    OnSupercoreIntercept(this, e);
                }
                catch (Exception ex)
                {
                    // A handler exception does not propagate to the wrapped object: it is wrapped
                    // with code -1 and the handler's message, reported through OnError if
                    // subscribed, and then recorded on obj with SetError.
                    SecureBlackboxErrorBase errex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        CryptoKeyStorageErrorEventArgs e2 = new CryptoKeyStorageErrorEventArgs();
                        e2._ErrorCode = errex.GetErrorCode();
                        e2._Description = errex.GetDescription();
                        // If the OnError handler throws here, that exception leaves this catch
                        // block and the SetError call below is not reached.
                        OnError(this, e2);
                    }
                    this.obj.SetError(errex);
                }
            }
        }
        /// <summary>This method is invoked by the toolkit in response to the underlying OnError event.</summary>
        /// <param name="errorCode">Error code. </param>
        /// <param name="description">Error description. </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // Without an OnError subscriber the error is not delivered through this method at all.
            if (OnError != null)
            {
                
                CryptoKeyStorageErrorEventArgs e = new CryptoKeyStorageErrorEventArgs();
                e.Charset = this.obj.GetName();
                e._ErrorCode = errorCode;
                e._Description = description;
                try
                {
                    OnError(this, e);
                }
                catch (Exception ex)
                {
                    // A failing OnError handler is only recorded with SetError and not raised
                    // through OnError again, so the handler cannot re-enter itself.
                    SecureBlackboxErrorBase errex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    this.obj.SetError(errex);
                }
            }
        }
        /// <summary>This method is invoked by the toolkit in response to the underlying OnNotification event.</summary>
        /// <param name="eventID">For internal use. </param>
        /// <param name="eventParam">For internal use. </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam)
        {
            // Follows the same pattern as FireSupercoreIntercept: build the args, call the
            // handler, and on failure report to OnError and record the error on obj.
            if (OnNotification != null)
            {
                
                CryptoKeyStorageNotificationEventArgs e = new CryptoKeyStorageNotificationEventArgs();
                e.Charset = this.obj.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try
                {
                    OnNotification(this, e);
                }
                catch (Exception ex)
                {
                    SecureBlackboxErrorBase errex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        CryptoKeyStorageErrorEventArgs e2 = new CryptoKeyStorageErrorEventArgs();
                        e2._ErrorCode = errex.GetErrorCode();
                        e2._Description = errex.GetDescription();
                        OnError(this, e2);
                    }
                    this.obj.SetError(errex);
                }
            }
        }
        /// <summary>This method is invoked by the toolkit in response to the underlying OnPasswordNeeded event.</summary>
        /// <param name="neededFor">Specifies the type of operation. </param>
        /// <param name="password">An array of length 1 that will hold the resulting password value. </param>
        /// <param name="cancel">An array of length 1 that will hold the resulting cancel value. </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel)
        {
            // password and cancel act as one-element in/out parameters: element 0 must exist, it
            // seeds the args, and it receives the handler's values afterwards.
            if (OnPasswordNeeded != null)
            {
                
                CryptoKeyStoragePasswordNeededEventArgs e = new CryptoKeyStoragePasswordNeededEventArgs();
                e.Charset = this.obj.GetName();
                e._NeededFor = neededFor;
                e._Password = password[0];
                e._Cancel = cancel[0];
                try
                {
                    OnPasswordNeeded(this, e);
                }
                catch (Exception ex)
                {
                    SecureBlackboxErrorBase errex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ex.Message);
                    if (OnError != null)
                    {
                        CryptoKeyStorageErrorEventArgs e2 = new CryptoKeyStorageErrorEventArgs();
                        e2._ErrorCode = errex.GetErrorCode();
                        e2._Description = errex.GetDescription();
                        OnError(this, e2);
                    }
                    this.obj.SetError(errex);
                }
                // The values are copied back even if the handler threw, so anything it set before
                // failing is kept; e.g. a handler that sets Password to "abc" leaves password[0]
                // equal to "abc", while with no subscriber both arrays stay untouched.
                password[0] = e._Password;
                cancel[0] = e._Cancel;
            }
        }
        #endregion

        #endregion

        #region Public properties
        /// <summary>An accessor to the collection of keys contained in the storage.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Description("An accessor to the collection of keys contained in the storage."), Browsable(false), Category("CryptoKeyStorage")]
        public CryptoKeyList Keys
        {
            get
            {
                try
                {
                    // Each get wraps the collection in a new CryptoKeyList, and a null collection
                    // gives null rather than an empty list; errors here surface as
                    // SecureBlackboxException rather than the storage-specific exception.
                    CryptoKeyCollection keys = this.obj.GetKeys();
                    return (keys != null) ? new CryptoKeyList(keys, true, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        /// <summary>A pinned key.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("A pinned key."), Category("CryptoKeyStorage")]
        public CryptoKey PinnedKey
        {
            get
            {
                try
                {
                    // A new CryptoKey wrapper is created on each get, so two reads are never the
                    // same reference even when they refer to the same underlying key.
                    CryptoKey2 cryptoKey = this.obj.GetPinnedKey();
                    return (cryptoKey != null) ? new CryptoKey(cryptoKey) : null;
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
            }
            set
            {
                // Null clears the pinned key; otherwise the key returned by Unwrap is stored in
                // the wrapped object.
                try { this.obj.SetPinnedKey((value != null) ? value.Unwrap() : null); }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
            }
        }
        /// <summary>
        /// Follows the designer's ShouldSerialize convention, so PinnedKey is persisted only when
        /// one is set; since it reads PinnedKey, an error from that getter propagates.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializePinnedKey()
        {
            return this.PinnedKey != null;
        }

        /// <summary>A collection of selected keys.</summary>
        [Description("A collection of selected keys."), Category("CryptoKeyStorage"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]		
        public CryptoKeyList SelectedKeys
        {
            get
            {
                try
                {
                    // Reads the wrapped object's pending-key collection; as with Keys, each get
                    // yields a new list wrapper, and null is passed through.
                    CryptoKeyCollection keys = this.obj.GetPendingKeys();
                    return (keys != null) ? new CryptoKeyList(keys, true, 0) : null;
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxException(ex);
                }
            }
        }
        #endregion

        #region Events class definitions
        public delegate void OnSupercoreInterceptHandler(object sender, CryptoKeyStorageSupercoreInterceptEventArgs e);
        public delegate void OnErrorHandler(object sender, CryptoKeyStorageErrorEventArgs e);
        public delegate void OnNotificationHandler(object sender, CryptoKeyStorageNotificationEventArgs e);
        public delegate void OnPasswordNeededHandler(object sender, CryptoKeyStoragePasswordNeededEventArgs e);
        /// <summary>
        /// The four completion handlers share CryptoKeyStorageAsyncCompletedEventArgs, whose error
        /// fields are filled only when the operation failed.
        /// </summary>
        public delegate void OnLoginCompletedHandler(object sender, CryptoKeyStorageAsyncCompletedEventArgs e);
        public delegate void OnLogoutCompletedHandler(object sender, CryptoKeyStorageAsyncCompletedEventArgs e);
        public delegate void OnOpenCompletedHandler(object sender, CryptoKeyStorageAsyncCompletedEventArgs e);
        public delegate void OnRefreshCompletedHandler(object sender, CryptoKeyStorageAsyncCompletedEventArgs e);

        #endregion Events class definitions

        #region Own methods

        /// <summary>Reserved.</summary>
        [Browsable(true), DefaultValue(false), Description("Reserved."), Category("CryptoKeyStorage")]
        public bool FIPSMode
        {
            get
            {
                try
                {
                    // Backed by the wrapped object's GetDirty and SetDirty, the same flag that the
                    // constructor resets to false.
                    return this.obj.GetDirty();
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
            }
            set
            {
                try { this.obj.SetDirty(value); }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
            }
        }

        /// <summary>Indicates whether the storage is in the open state.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(false), Description("Indicates whether the storage is in the open state."), Category("CryptoKeyStorage")]
        public bool Opened
        {
            get
            {
                try
                {
                    // Reports the wrapped object's HasStorage result directly.
                    return this.obj.HasStorage();
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
            }
        }      

        /// <summary>A unique identifier of this storage.</summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(""), Description("A unique identifier of this storage."), ReadOnly(true), Category("CryptoKeyStorage")]
        public string StorageID
        {
            get
            {
                try
                {
                    // Taken from the wrapped object's storage path, not from the value passed to
                    // Open.
                    return this.obj.GetStoragePath();
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
            }
        }

        /// <summary>Specifies the location of the currently opened storage.</summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), ReadOnly(true), DefaultValue(""), Description("Specifies the location of the currently opened storage."), Category("CryptoKeyStorage")]
        public string StorageLocation
        {
            get
            {
                try
                {
                    // Read on each access from the wrapped object, not cached here.
                    return this.obj.GetStorageLocation();
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
            }
        }




		/// <summary>Adds a pinned key to the storage.</summary>
        
        public void AddPinned()
        {
            // This is the deferred license check that every operation method repeats: it runs only
            // while rtk_pass is false, possibly with rtk null, and a failure throws before the
            // operation with the flag still false, so the next call checks again.
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Failures are rethrown as SecureBlackboxCryptoKeyStorageException, as in each
			// operation method below.
			try { this.obj.AddPinned(); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Clears the collection of keys.</summary>
        
        public void Clear()
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Empties the key collection through the wrapped object's Clear3.
			try { this.obj.Clear3(); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Closes the storage.</summary>
        
        public void Close(bool save)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// save is passed through unchanged to the wrapped object's Close.
			try { this.obj.Close(save); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Allows to set or retrieve critical configuration settings.</summary>
        
        public string Config(string configurationString)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

            // "NodeID" is answered locally from NodeInfo and never reaches the wrapped object; the
            // match is exact and case-sensitive, so "nodeid" goes on to HandleConfig.
            if (configurationString == "NodeID")
            {
                return NodeInfo.NodeIdentity.GetNodeId();
            }

			try { return this.obj.HandleConfig(configurationString); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Creates a new key storage.</summary>
        
        public void CreateNew(string storageLocation, string storageID)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Both location and identifier are forwarded unchanged; this layer does not validate
			// them.
			try { this.obj.CreateNew(storageLocation, storageID); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Performs an action.</summary>
        
        public string DoAction(string actionID, string actionParams)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// The result string comes straight from the wrapped object; this layer does not parse
			// actionID or actionParams.
			try { return this.obj.DoAction(actionID, actionParams); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Retrieves an implementation-specific object from the storage.</summary>
        
        public string GetStorageProperty(string propName)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// The property value is returned as the wrapped object gives it.
			try { return this.obj.GetStorageProperty(propName); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Imports a key from a blob of data.</summary>
        
        public void ImportBytes(byte[] value, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType, string password)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Forwards to obj.Import; format and keyType are plain integers passed through
			// unchanged.
			try { this.obj.Import(value, format, keyAlgorithm, scheme, schemeParams, keyType, password); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Imports a key from file.</summary>
        
        public void ImportFromFile(string fileName, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType, string password)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// The file name is handed over as is; this method does not open or check the file
			// itself.
			try { this.obj.ImportFromFile(fileName, format, keyAlgorithm, scheme, schemeParams, keyType, password); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Imports a key from stream.</summary>
        
        public void ImportFromStream(Stream stream, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType, string password)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// The stream is handed over as is; this method itself neither rewinds nor disposes it.
			try { this.obj.ImportFromStream(stream, format, keyAlgorithm, scheme, schemeParams, keyType, password); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Exports the storage ID of all valid key storages.</summary>
        
        public string ListStores()
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Returns the wrapped object's result unchanged as one string.
			try { return this.obj.ListStores(); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Performs a synchronous login to a key storage with paramaters included.</summary>
        
        public void Login(int sessionType, string pin, bool readOnly)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// sessionType, pin and readOnly are passed through unchanged.
			try { this.obj.Login(sessionType, pin, readOnly); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary> Performs an asynchronous login to a key storage with paramaters included. </summary>
        public Task LoginAsync(int sessionType, string pin, bool readOnly)
        {
            // The license check and the pending-call guard run synchronously on the caller's
            // thread, so their exceptions come from this method directly rather than through the
            // returned Task.
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

            // If another Async method is pending, this throws before any task is created and
            // leaves the slot as it is; e.g. calling OpenAsync while LoginAsync runs reports
            // 'LoginAsync'.
            if (!String.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            else
            {
                asyncMethodName = "LoginAsync";
            }
            // The returned task completes only after the completion handler has returned, and a
            // handler that throws faults the task.
            return Task.Factory.StartNew(() =>
            {
                SecureBlackboxErrorBase helperErr = null;
                try
                {
                    this.obj.Login(sessionType, pin, readOnly);
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    // Storage errors are thrown from the task only when no completion handler
                    // is attached; otherwise they reach the caller through the completion event.
                    helperErr = ex;
                    if (LoginCompleted == null) throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
                finally
                {
                    // The slot is emptied before the event is raised, so a LoginCompleted handler
                    // can start another asynchronous call.
                    asyncMethodName = "";
                    // With no subscriber, a storage error from an asynchronous call has
                    // already been rethrown above and faults the task.
                    if (LoginCompleted != null)
                    {
                        CryptoKeyStorageAsyncCompletedEventArgs e = new CryptoKeyStorageAsyncCompletedEventArgs();
                        // On success the args keep their default error fields.
                        if (helperErr != null)
                        {
                            e._ErrorCode = helperErr.GetErrorCode();
                            e._Description = helperErr.GetDescription();
                        }
                        LoginCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>Performs logout from the key storage.</summary>
        
        public void Logout(bool closeSesion)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// closeSesion is passed through unchanged to the wrapped object.
			try { this.obj.Logout(closeSesion); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary> Performs logout from the key storage. </summary>
        public Task LogoutAsync(bool closeSesion)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

            // Same pending-call guard as LoginAsync, thrown synchronously before any task starts.
            if (!String.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            else
            {
                asyncMethodName = "LogoutAsync";
            }
            return Task.Factory.StartNew(() =>
            {
                SecureBlackboxErrorBase helperErr = null;
                try
                {
                    this.obj.Logout(closeSesion);
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    helperErr = ex;
                    // With no LogoutCompleted subscriber a storage error faults the returned task;
                    // with one, the task completes normally and the error arrives in the event
                    // args.
                    if (LogoutCompleted == null) throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
                finally
                {
                    // Emptied before raising the event, so the handler can start another
                    // asynchronous call.
                    asyncMethodName = "";
                    if (LogoutCompleted != null)
                    {
                        CryptoKeyStorageAsyncCompletedEventArgs e = new CryptoKeyStorageAsyncCompletedEventArgs();
                        if (helperErr != null)
                        {
                            e._ErrorCode = helperErr.GetErrorCode();
                            e._Description = helperErr.GetDescription();
                        }
                        LogoutCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>Opens a key storage.</summary>
        
        public void Open(string storageID)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// storageID is forwarded unchanged; this layer keeps no record of it.
			try { this.obj.Open(storageID); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary> Opens a key storage. </summary>
        public Task OpenAsync(string storageID)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

            // Same pending-call guard as LoginAsync, thrown synchronously before any task starts.
            if (!String.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            else
            {
                asyncMethodName = "OpenAsync";
            }
            return Task.Factory.StartNew(() =>
            {
                SecureBlackboxErrorBase helperErr = null;
                try
                {
                    this.obj.Open(storageID);
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    helperErr = ex;
                    // Without an OpenCompleted subscriber the error faults the task; otherwise it
                    // is reported only through the event args.
                    if (OpenCompleted == null) throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
                finally
                {
                    // Emptied before raising the event, so the handler can start another
                    // asynchronous call.
                    asyncMethodName = "";
                    if (OpenCompleted != null)
                    {
                        CryptoKeyStorageAsyncCompletedEventArgs e = new CryptoKeyStorageAsyncCompletedEventArgs();
                        if (helperErr != null)
                        {
                            e._ErrorCode = helperErr.GetErrorCode();
                            e._Description = helperErr.GetDescription();
                        }
                        OpenCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>Refreshes the list of keys in the storage.</summary>
        
        public void Refresh()
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Refreshes through the wrapped object; list wrappers already taken from Keys are not
			// replaced by this call.
			try { this.obj.Refresh(); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary> Refreshes the list of keys in the storage. </summary>
        public Task RefreshAsync()
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

            // Same pending-call guard as LoginAsync, thrown synchronously before any task starts.
            if (!String.IsNullOrEmpty(asyncMethodName))
            {
                throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed.");
            }
            else
            {
                asyncMethodName = "RefreshAsync";
            }
            return Task.Factory.StartNew(() =>
            {
                SecureBlackboxErrorBase helperErr = null;
                try
                {
                    this.obj.Refresh();
                }
                catch (SecureBlackboxErrorBase ex)
                {
                    helperErr = ex;
                    // Without a RefreshCompleted subscriber the error faults the task; otherwise
                    // it is reported only through the event args.
                    if (RefreshCompleted == null) throw new SecureBlackboxCryptoKeyStorageException(ex);
                }
                finally
                {
                    // Emptied before raising the event, so the handler can start another
                    // asynchronous call.
                    asyncMethodName = "";
                    if (RefreshCompleted != null)
                    {
                        CryptoKeyStorageAsyncCompletedEventArgs e = new CryptoKeyStorageAsyncCompletedEventArgs();
                        if (helperErr != null)
                        {
                            e._ErrorCode = helperErr.GetErrorCode();
                            e._Description = helperErr.GetDescription();
                        }
                        RefreshCompleted(this, e);
                    }
                }
            });
        }

        /// <summary>Removes a key from the storage.</summary>
        
        public void Remove(int index)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// No range check is made here; index validation is left to the wrapped object.
			try { this.obj.Remove(index); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Sets the component back to its initial state.</summary>
        
        public void Reset()
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Resets only the wrapped object; rtk, rtk_pass and asyncMethodName held by this class
			// keep their values.
			try { this.obj.Reset(); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Selects keys from the storage.</summary>
        
        public void Select(string filter, bool privateKeyNeeded, int maxCount)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// filter, privateKeyNeeded and maxCount are passed through unchanged.
			try { this.obj.Select(filter, privateKeyNeeded, maxCount); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        /// <summary>Sets an implementation-specific object in the storage.</summary>
        
        public void SetStorageProperty(string propName, string propValue)
        {
            if (!this.rtk_pass)
            {
                RuntimeKeyStore.CheckLicense(402, typeof(CryptoKeyStorage), this.rtk);
                this.rtk_pass = true;
            }

			// Name and value are forwarded unchanged; GetStorageProperty reads through the same
			// wrapped object.
			try { this.obj.SetStorageProperty(propName, propValue); }
            catch (SecureBlackboxErrorBase ex)
            {
                throw new SecureBlackboxCryptoKeyStorageException(ex);
            }

		}
        #endregion

    }
}
