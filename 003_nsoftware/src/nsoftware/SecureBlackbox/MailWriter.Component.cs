/*
 * Wraps a core mail-writing object (obj) in a component with properties, methods and events. The
 * constructor creates the core object with a shared sync object and default settings, then settles
 * the runtime key. Each property forwards to a core getter or setter and wraps returned core
 * records in public list or record types. Each public method first checks rtk_pass and validates
 * the key if the flag is still false, then calls the core. The Fire methods are callbacks that
 * raise the matching events; the Async methods run the same core calls on a Task, allow one
 * pending call at a time through asyncMethodName, and report through Completed events.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
    /// <summary>
    /// Implements the two core event interfaces, and the core object receives this instance when it
    /// is constructed. The Fire methods below have the shapes of those callbacks.
    /// </summary>
    public class MailWriter: IDisposable, Core.IExternalSignEvents2, Core.ISupercoreEvents {
        /// <summary>
        /// Core object that every property and method forwards to. It is created in the constructor
        /// with this instance and syncObj, and MyDispose disposes it.
        /// </summary>
        private Core.MailWriter2 obj;
        /// <summary>
        /// A new object is made for each instance and handed to the core object at construction.
        /// SyncRoot reads and writes the core's context, not this field.
        /// </summary>
        private object syncObj;
        /// <summary>
        /// Runtime key. It is set by the constructor, by the RuntimeLicense setter, or lazily by
        /// the RuntimeLicense getter. Methods pass it to ValidateRuntimeKey while rtk_pass is
        /// false, and it may still be null at that point.
        /// </summary>
        private string rtk;
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Becomes true once the key check has passed or has been skipped. It is set only after the
        /// validation call returns, so if that call throws the flag stays false and the next method
        /// call validates again.
        /// </summary>
        private bool rtk_pass;
        /// <summary>
        /// Always returns null, so GetHttpContext yields null whenever httpCtx is unset.
        /// </summary>
        private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Returns httpCtx if it is set, otherwise GetHttpContextBase's null. Any exception is
		/// swallowed and also gives null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}
        /// <summary>
        /// Static, so one value is shared by every instance. It starts as null and is read by
        /// GetHttpContext.
        /// </summary>
        private static object httpCtx = null;

        /// <summary>
        /// License object released in MyDispose. It is set to null there so that a repeated Dispose
        /// skips it.
        /// </summary>
        private License lob;
        
        /// <summary>
        /// Name of the Async method whose task is still running, or an empty string when none is.
        /// Each Async method refuses to start while it is non-empty, and the task's finally block
        /// clears it. The check and the assignment are separate, unlocked steps.
        /// </summary>
        private string asyncMethodName = "";

        // Component constructor.
		public MailWriter(): this((IContainer)null, (String)null) {}

		/// <summary>
		/// Sends the key to the main constructor with no container, so the key is stored and
		/// validated there once the core object has been set up.
		/// </summary>
		public MailWriter(String rtk): this((IContainer)null, rtk) {}

        /// <summary>Constructs a new <code>MailWriter</code> instance.</summary>
        /// <param name="container">An <code>IContainer</code> implementation, representing a list of Forms or other components.</param>
        public MailWriter(IContainer container): this(container, (String)null) {}

        /// <summary>Constructs a new <code>MailWriter</code> instance.</summary>
        public MailWriter(IContainer container, String rtk) {
            // A null container is accepted. In that case nothing disposes the instance
            // automatically, and the caller must call Dispose.
            if (container != null) {
                // A handle is registered with the container before the core object exists, so the
                // container disposes this instance even if the setup below fails.
                container.Add(new ContainerHandle(this));
            }
			// Runs outside the try block, so an exception from this call leaves the constructor
			// instead of reaching the catch below.
			Neo.NeoOuterLayerEndpoint.ConnectToSupercore();


            try 
			{
                // The sync object is created before the core object because it is a constructor
                // argument of the core object.
                syncObj = new object();                
				// Passes this instance, which implements the core event interfaces, as the core
				// object's first argument together with the sync object.
				obj = new Core.MailWriter2(this, syncObj);
				// Setting default values.
				obj.SetEncoding(0);
				// "utf-8" matches the DefaultValue attribute on Charset, so a new instance shows
				// that property as unchanged in a designer.
				obj.SetCharset("utf-8");
				// FIPSMode reads and writes this flag, and false matches its DefaultValue
				// attribute.
				obj.SetDirty(false);
				// Stored as the integer 0. HeaderEncoding casts whatever integer the core holds
				// back to MailWriterHeaderEncodings when read.
				obj.SetHeaderEncoding(0);
				// Mailer reads this value, and the empty string matches its DefaultValue
				// attribute.
				obj.SetXMailer("");
				// Profile reads and writes this boundary value, and it starts empty to match
				// Profile's DefaultValue attribute.
				obj.SetBoundary("");
				// TextEncoding reads this value back through a cast to MailWriterTextEncodings.
				obj.SetContentEncoding(0);
			} 
			
			catch (Core.SecureBlackboxErrorBase e)
			{
			}
            // When IsSupported returns true, the check is marked as passed and the constructor
            // returns. A key given to the constructor is then neither stored nor sent to the
            // endpoint.
            if(Core.FeatureFlags.IsSupported()){ rtk_pass=true; return; }
            // Any non-null key, including an empty string, is stored and validated here. With a
            // null key and no feature flag, rtk_pass stays false and the first method call
            // validates the null key.
            if (rtk != null) {
                this.rtk = rtk;
                // Validation runs before rtk_pass is set. If it throws, the exception leaves the
                // constructor with the key already stored in rtk and the flag still false.
                Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk);
                rtk_pass=true;
                // Forwards the key to the endpoint only after validation has returned, as the
                // RuntimeLicense setter does for keys it accepts.
                Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                return; }

        }


        /// <summary>
        /// Runtime license key (derived automatically from the development license).
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public string RuntimeLicense {
            // Returns the stored key when it is non-empty. Otherwise it asks RuntimeKeyStore for
            // one and caches the result in rtk, so later reads skip the lookup. Lookup errors are
            // swallowed, and the getter returns an empty string instead of null.
            get  {
                if (rtk != null && rtk.Length > 0) { return rtk; }
                {
                    // zrtk is only a ref argument, and the value written to it is not used.
                    try {int zrtk=0;rtk=Core.RuntimeKeyStore.GetRuntimeKey(300, typeof(MailWriter), ref zrtk);} catch (Exception) {}
                    // Only a non-empty key from the lookup is forwarded, so a failed or empty
                    // lookup leaves the endpoint unchanged.
                    if(!string.IsNullOrEmpty(rtk))Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
                }
                return rtk == null? "" : rtk; 
            }
            // "-" clears the key and sends an empty key to the endpoint. A null or empty value is
            // ignored, so assigning "" does not clear a stored key. Setting a key does not reset
            // rtk_pass, so methods validate a new key only while no earlier check has passed.
            set { if (value == "-") {rtk = null; Neo.NeoOuterLayerEndpoint.SetRtk(""); }  else if (value != null && value.Length > 0) { rtk = value; Neo.NeoOuterLayerEndpoint.SetRtk(rtk); } }
        }

        /// <summary>
        /// Releases resources only when disposing is true. A subclass can override this to add its
        /// own cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) MyDispose();
        }

		/// <summary>
		/// SuppressFinalize stops the runtime from running a finalizer for this object once it has
		/// been disposed explicitly.
		/// </summary>
		public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Cleanup all allocated resources.
        private void MyDispose() {
            // lob is set to null after disposal so a second call skips it.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            // obj keeps its reference after disposal, so members used afterwards still reach the
            // disposed core object.
            if (obj != null) {
                obj.Dispose();
            }
        }

        /// <summary>
        /// Raised from FireSupercoreIntercept with an operation id, an id string and the underlying
        /// core object.
        /// </summary>
        [Description("Allows to work with underlying SBB component.")]
        public event OnSupercoreInterceptHandler OnSupercoreIntercept;

        /// <summary>
        /// Raised by FireError and also by the other Fire methods when their own handlers throw.
        /// </summary>
        [
        Description("Reports information about errors during e-mail message assembling or saving.")]
        public event OnErrorHandler OnError;

        /// <summary>
        /// A handler puts its result into the args' signed-data value, and FireExternalSign copies
        /// it back for the core.
        /// </summary>
        [Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
        public event OnExternalSignHandler OnExternalSign;

        /// <summary>
        /// This event notifies the application about an underlying control flow event.
        /// </summary>
		[Description("This event notifies the application about an underlying control flow event.")]
        public event OnNotificationHandler OnNotification;

        /// <summary>
        /// Each Completed event is raised on the task's thread by the matching Async method.
        /// Subscribing also changes error handling: a core failure then completes the task normally
        /// and shows up only in the args' error code and description.
        /// </summary>
        public event OnAttachBytesCompletedHandler AttachBytesCompleted;

        public event OnAttachFileCompletedHandler AttachFileCompleted;

        public event OnAttachImageCompletedHandler AttachImageCompleted;

        public event OnCreateNewCompletedHandler CreateNewCompleted;

        public event OnSaveToBytesCompletedHandler SaveToBytesCompleted;

        public event OnSaveToFileCompletedHandler SaveToFileCompleted;

        public event OnSaveToStreamCompletedHandler SaveToStreamCompleted;

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
		public object SyncRoot {
			// Reads the core object's context directly; syncObj is not consulted.
			get {
				return obj.GetContext();
			}
			// Replaces the core object's context. The syncObj field keeps its original value.
			set {
				obj.SetContext(value);
			}
        }


        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
            if (OnSupercoreIntercept != null) {
                MailWriterSupercoreInterceptEventArgs e = new MailWriterSupercoreInterceptEventArgs();
                // The args' Charset comes from obj.GetName(), the same value the Charset property
                // returns.
                e.Charset = obj.GetName();
                e._opId = opId;
                e._id = id;
                e._obj = sbbObj;
                try {OnSupercoreIntercept(this, e);}
                catch (Exception ex) { 
                    Core.SecureBlackboxErrorBase exception = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
                    if (OnError != null)
                    {
	                    MailWriterErrorEventArgs errorArgs = new MailWriterErrorEventArgs();
	                    errorArgs._ErrorCode = exception.GetErrorCode();
	                    errorArgs._Description = exception.GetDescription();
	                    // If an OnError handler throws at this point, that exception is not
	                    // caught, and SetError below is skipped.
	                    OnError(this, errorArgs);
                    }
                    obj.SetError(exception); 
                }
            }
        }

 
 
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            if (OnError != null) {
                MailWriterErrorEventArgs e = new MailWriterErrorEventArgs();
                e.Charset = obj.GetName();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {OnError(this, e);}
                catch (Exception ex) { 
                    Core.SecureBlackboxErrorBase exception = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.SetError(exception); 
                }
            }
        }

 
 
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
            if (OnExternalSign != null) {
                MailWriterExternalSignEventArgs e = new MailWriterExternalSignEventArgs();
                e.Charset = obj.GetName();
                e._OperationId = operationId;
                e._HashAlgorithm = hashAlgorithm;
                e._Pars = pars;
                e._Data = data;
                // Preloads the args with the caller's current value, so a handler that does not
                // assign the signed data hands the same value back.
                e._SignedData = signedData[0];
                try {OnExternalSign(this, e);}
                catch (Exception ex) { 
                    Core.SecureBlackboxErrorBase exception = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
                    if (OnError != null)
                    {
	                    MailWriterErrorEventArgs errorArgs = new MailWriterErrorEventArgs();
	                    errorArgs._ErrorCode = exception.GetErrorCode();
	                    errorArgs._Description = exception.GetDescription();
	                    OnError(this, errorArgs);
                    }
                    obj.SetError(exception); 
                }
                // Runs even when the handler threw, so the value the handler had set before
                // throwing, or the original one, goes back to the core.
                signedData[0] = e._SignedData;
            }
        }

 
 
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireNotification(string eventID, string eventParam) {
            if (OnNotification != null) {
                MailWriterNotificationEventArgs e = new MailWriterNotificationEventArgs();
                e.Charset = obj.GetName();
                e._EventID = eventID;
                e._EventParam = eventParam;
                try {OnNotification(this, e);}
                catch (Exception ex) { 
                    Core.SecureBlackboxErrorBase exception = new Core.SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
                    if (OnError != null)
                    {
	                    MailWriterErrorEventArgs errorArgs = new MailWriterErrorEventArgs();
	                    errorArgs._ErrorCode = exception.GetErrorCode();
	                    errorArgs._Description = exception.GetDescription();
	                    OnError(this, errorArgs);
                    }
                    obj.SetError(exception); 
                }
            }
        }

        /// <summary>
        /// Contains a list of attachments to the message.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("Contains a list of attachments to the message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MailAttachmentList Attachments {
            // Each read builds a new wrapper around whatever list the core returns, and a null
            // core list gives null. Core errors are rethrown as SecureBlackboxException, while the
            // scalar properties and the methods use SecureBlackboxMailWriterException.
            get {
                try {
                    Core.MailAttachmentRecordList watir = obj.GetAttachments();
                    return watir == null ? null : new MailAttachmentList(watir, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                // Assigning null sends null to the core. Otherwise the wrapper's underlying core
                // list is passed; this setter makes no copy.
                try { obj.SetAttachments((Core.MailAttachmentRecordList)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }


        /// <summary>
        /// The BCC header of the Message.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("The BCC header of the Message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MailAddressList Bcc {
            // Each read wraps the core's BCC list in a new MailAddressList, and a null core list
            // gives null.
            get {
                try {
                    Core.MailAddressRecordList addressList = obj.GetBccList();
                    return addressList == null ? null : new MailAddressList(addressList, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                // Passes the wrapper's underlying core list, or null, to the core's BCC list.
                try { obj.SetBccList((Core.MailAddressRecordList)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The CC header of the Message.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("The CC header of the Message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MailAddressList Cc {
            // Each read wraps the core's CC list in a new MailAddressList, and a null core list
            // gives null.
            get {
                try {
                    Core.MailAddressRecordList addressList = obj.GetCcList();
                    return addressList == null ? null : new MailAddressList(addressList, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                try { obj.SetCcList((Core.MailAddressRecordList)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The recipients' encryption certificates.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("The recipients' encryption certificates.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList EncryptionCertificates {
            // Each read wraps the core certificate list in a new CertificateList, and a null core
            // list gives null.
            get {
                try {
                    Core.CertificateList2 certList = obj.GetEncryptionCertificates();
                    return certList == null ? null : new CertificateList(certList, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                try { obj.SetEncryptionCertificates((Core.CertificateList2)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// Provides access to external signing and DC parameters.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("Provides access to external signing and DC parameters.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public ExternalCrypto ExternalCrypto {
            // Read-only with no setter; each read wraps the core's remote signing options in a new
            // ExternalCrypto object. Errors surface as SecureBlackboxMailWriterException.
            get {
                try {
                    Core.ExternalCryptoSettings cryptoSettings = obj.GetRemoteSigningOptions();
                    return cryptoSettings == null ? null : new ExternalCrypto(cryptoSettings);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// Designer serialization hook that is matched to ExternalCrypto by name. Returning false
        /// keeps the property out of generated designer code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeExternalCrypto() {
            return false;
        }

        /// <summary>
        /// The From header of the Message.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The From header of the Message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MailAddressList From {
            // Each read wraps the core's From list, and assigning null passes null to the core.
            get {
                try {
                    Core.MailAddressRecordList addressList = obj.GetFromList();
                    return addressList == null ? null : new MailAddressList(addressList, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                try { obj.SetFromList((Core.MailAddressRecordList)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }
 

        /// <summary>
        /// The message that is currently being composed.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("The message that is currently being composed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MailMessage Message {
            // A new MailMessage wrapper is built on each read, and null is returned when the core
            // holds no message.
            get {
                try {
                    Core.MimeMessage message = obj.GetMessage();
                    return message != null ? new MailMessage(message) : null;
                } catch (Core.SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxMailWriterException(ex);
                }
            }
            set {
                try {
                    // Unwrap hands the wrapper's core message to the core, and null clears it.
                    obj.SetMessage(value != null ? value.Unwrap() : null);
                } catch (Core.SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxMailWriterException(ex);
                }
            }
        }

        /// <summary>
        /// Serializes the property only while a message is set. The check reads Message, which
        /// builds a wrapper on each call.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeMessage() {
            return this.Message != null;
        }

        /// <summary>
        /// Provides access to secondary message headers.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("Provides access to secondary message headers.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public StringNameValuePairList OtherHeaders {
            // Wraps the core's extra headers in a new StringNameValuePairList on each read, and a
            // null collection gives null.
            get {
                try {
                    Core.StringNameValuePairCollection headers = obj.GetExtraHeaders();
                    return headers == null ? null : new StringNameValuePairList(headers, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                try { obj.SetExtraHeaders((Core.StringNameValuePairCollection)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The value of the Reply-To header field of the Message.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The value of the Reply-To header field of the Message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MailAddressList ReplyTo {
            // Each read wraps the core's Reply-To list, and a null core list gives null.
            get {
                try {
                    Core.MailAddressRecordList addressList = obj.GetReplyTo();
                    return addressList == null ? null : new MailAddressList(addressList, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                try { obj.SetReplyTo((Core.MailAddressRecordList)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// A container for the message's security settings.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("A container for the message's security settings.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [ReadOnly(true)]
        public MailSecuritySettings SecuritySettings {
            // Read-only; each read wraps the core's security state in a new MailSecuritySettings
            // object.
            get {
                try {
                    Core.MailSecurityState securityState = obj.GetSecurity();
                    return securityState == null ? null : new MailSecuritySettings(securityState);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// Keeps SecuritySettings out of generated designer code, as ShouldSerializeExternalCrypto
        /// does for ExternalCrypto.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSecuritySettings() {
            return false;
        }

        /// <summary>
        /// The value of the Sender header field of the Message.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("The value of the Sender header field of the Message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MailAddress Sender {
            // A single address, not a list: each read wraps the core record in a new MailAddress,
            // and a null record gives null.
            get {
                try {
                    Core.MailAddressRecord sender = obj.GetSender();
                    return sender != null ? new MailAddress(sender) : null;
                } catch (Core.SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxMailWriterException(ex);
                }
            }
            set {
                try {
                    obj.SetSender(value != null ? value.Unwrap() : null);
                } catch (Core.SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxMailWriterException(ex);
                }
            }
        }

        /// <summary>
        /// Serializes Sender only while one is set, reading the property to check.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSender() {
            return this.Sender != null;
        }

        /// <summary>
        /// The value of the To header field of the Message.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The value of the To header field of the Message.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public MailAddressList SendTo {
            // Each read wraps the core's To list, and a null core list gives null.
            get {
                try {
                    Core.MailAddressRecordList addressList = obj.GetToList();
                    return addressList == null ? null : new MailAddressList(addressList, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                try { obj.SetToList((Core.MailAddressRecordList)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The certificate to be used for signing.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("The certificate to be used for signing.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Certificate SigningCertificate {
            // Each read wraps the core certificate entry in a new Certificate, and a null entry
            // gives null.
            get {
                try {
                    Core.CertificateEntry signingCert = obj.GetSigningCertificate();
                    return signingCert != null ? new Certificate(signingCert) : null;
                } catch (Core.SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxMailWriterException(ex);
                }
            }
            set {
                try {
                    obj.SetSigningCertificate(value != null ? value.Unwrap() : null);
                } catch (Core.SecureBlackboxErrorBase ex) {
                    throw new SecureBlackboxMailWriterException(ex);
                }
            }
        }

        /// <summary>
        /// Serializes SigningCertificate only while one is set.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSigningCertificate() {
            return this.SigningCertificate != null;
        }

        /// <summary>
        /// The signing certificate chain.
        /// </summary>
        [Browsable(false)]
        [Category("MailWriter")]
        [Description("The signing certificate chain.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CertificateList SigningChain {
            // Maps to the core's extra certificates, which use the same core list type as
            // EncryptionCertificates.
            get {
                try {
                    Core.CertificateList2 certList = obj.GetExtraCertificates();
                    return certList == null ? null : new CertificateList(certList, false, 0);
                }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
            set {
                try { obj.SetExtraCertificates((Core.CertificateList2)(value == null ? null : value.GetUnderlyingObject())); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxException(e); }
            }
        }

        /// <summary>
        /// The encoding to be applied to the attachments.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The encoding to be applied to the attachments.")]
        [DefaultValue(MailWriterAttachEncodings.meAuto)]
        public MailWriterAttachEncodings AttachEncoding {
            // The core's integer is cast to the enum with no range check, so an integer the enum
            // does not name passes through unchanged.
            get {
                try { return (MailWriterAttachEncodings)obj.GetEncoding(); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
            set {
                // The enum is cast to its integer for the core, again without a range check.
                try { obj.SetEncoding((int)value); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// The charset to apply to Message .
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The charset to apply to Message .")]
        [DefaultValue("utf-8")]
        public string Charset {
            // The getter reads obj.GetName(), while the setter calls SetCharset.
            get {
                try { return obj.GetName(); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
            set {
                try { obj.SetCharset(value); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// Reserved.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("Reserved.")]
        [DefaultValue(false)]
        public bool FIPSMode {
            // Reads and writes the core's dirty flag, which the constructor sets to false.
            get {
                try { return obj.GetDirty(); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
            set {
                try { obj.SetDirty(value); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// The encoding to be applied to the message header.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The encoding to be applied to the message header.")]  
        [DefaultValue(MailWriterHeaderEncodings.meAuto)]
        public MailWriterHeaderEncodings HeaderEncoding {
            // The core's integer is cast to MailWriterHeaderEncodings without a range check.
            get {
                try { return (MailWriterHeaderEncodings)obj.GetHeaderEncoding(); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
            set {
                try { obj.SetHeaderEncoding((int)value); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// The name of the software used to compose and/or send the message.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The name of the software used to compose and/or send the message.")]  
        [DefaultValue("")]
        public string Mailer {
            // Reads and writes the core's X-Mailer value, which the constructor sets to an empty
            // string.
            get {
                try { return obj.GetXMailer(); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
            set {
                try { obj.SetXMailer(value); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// Specifies a pre-defined profile to apply when creating the signature.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("Specifies a pre-defined profile to apply when creating the signature.")]  
        [DefaultValue("")]
        public string Profile {
            // Reads and writes the core's boundary value, which the constructor sets to an empty
            // string.
            get {
                try { return obj.GetBoundary(); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
            set {
                try { obj.SetBoundary(value); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>
        /// The encoding to be applied to the message.
        /// </summary>
        [Browsable(true)]
        [Category("MailWriter")]
        [Description("The encoding to be applied to the message.")]  
        [DefaultValue(MailWriterTextEncodings.meAuto)]
        public MailWriterTextEncodings TextEncoding {
            // The core's integer is cast to MailWriterTextEncodings without a range check.
            get {
                try { return (MailWriterTextEncodings)obj.GetContentEncoding(); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
            set {
                try { obj.SetContentEncoding((int)value); }
                catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
            }
        }

        /// <summary>Attaches an in-line octet stream to the message.</summary>
    /// <returns>Index of the newly attached BLOB in the Attachments collection.</returns>
    /// <param name="data">The data of the BLOB.</param>
    public int AttachBytes(byte[] data) {
      // Key check used by every method: ValidateRuntimeKey runs only while rtk_pass is false, and
      // the flag is set only after it returns, so a throwing validation is tried again on the next
      // call.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			// Returns obj.GetByteCount(data) cast to int, and core errors become
			// SecureBlackboxMailWriterException.
			try { return (int)(obj.GetByteCount(data)); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Attaches an in-line octet stream to the message.</summary>
    /// <returns>Index of the newly attached BLOB in the Attachments collection.</returns>
    /// <param name="data">The data of the BLOB.</param>
    public System.Threading.Tasks.Task<int> AttachBytesAsync(byte[] data) {
      // The key check runs on the calling thread before any task is queued, so a validation
      // exception is thrown directly instead of faulting a task.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      // Only one Async call may be pending per instance. For example, calling SaveToBytesAsync
      // while AttachBytesAsync is still running throws InvalidOperationException naming
      // "AttachBytesAsync".
      if (!string.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
      // The marker is set before the task is queued, so a call that follows at once sees it.
      asyncMethodName = "AttachBytesAsync";
      // StartNew runs the lambda on the default scheduler, and the lambda's return value becomes
      // the task's result.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex = null;
        int returnValue = 0;
		try { returnValue = (int)(obj.GetByteCount(data)); } 
        catch (Core.SecureBlackboxErrorBase e) { ex = e; if (AttachBytesCompleted == null) throw new SecureBlackboxMailWriterException(e); }
        finally { 
          // The busy marker is cleared before the Completed event is raised, so a handler can
          // start the next async call. A core failure is reported through the event args and the
          // task itself completes normally; with no handler attached it faults the task.
          asyncMethodName = ""; if (AttachBytesCompleted != null) {
				// The error fields are filled only when the core call failed, so a handler can
				// tell success from failure by them.
				MailWriterAsyncCompletedEventArgs args = new MailWriterAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					// If this handler throws, the exception escapes the finally block and faults
					// the task, after the marker has already been cleared.
					AttachBytesCompleted(this, args);
				}
        }
        // When the core call failed with a handler attached, the task result is 0, because the
        // error was captured and not rethrown.
        return returnValue;
      });
	}

    /// <summary>Attaches a file to the message.</summary>
    /// <returns>Index of the newly attached file in the Attachments collection.</returns>
    /// <param name="fileName">Full path to the file to attach.</param>
    public int AttachFile(string fileName) {
      // Returns obj.GetStringLength(fileName) cast to int, after the shared key check.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { return (int)(obj.GetStringLength(fileName)); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Attaches a file to the message.</summary>
    /// <returns>Index of the newly attached file in the Attachments collection.</returns>
    /// <param name="fileName">Full path to the file to attach.</param>
    public System.Threading.Tasks.Task<int> AttachFileAsync(string fileName) {
      // The key check and the single-pending-call check both run before the task starts, on the
      // caller's thread.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
      asyncMethodName = "AttachFileAsync";
      // Follows the same pattern as AttachBytesAsync: the result stays 0 when the core fails and
      // AttachFileCompleted has subscribers.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex = null;
        int returnValue = 0;
		try { returnValue = (int)(obj.GetStringLength(fileName)); } 
        catch (Core.SecureBlackboxErrorBase e) { ex = e; if (AttachFileCompleted == null) throw new SecureBlackboxMailWriterException(e); }
        finally { 
          // The marker is cleared before the Completed handler runs, so the handler can start the
          // next Async call.
          asyncMethodName = ""; if (AttachFileCompleted != null) {
				MailWriterAsyncCompletedEventArgs args = new MailWriterAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					AttachFileCompleted(this, args);
				}
        }
        // This is the core result, or 0 if the core call failed and a handler captured the error.
        return returnValue;
      });
	}

    /// <summary>Attaches an in-line bitmap to the message.</summary>
    /// <returns>Index of the newly attached BLOB in the Attachments collection.</returns>
    /// <param name="ID">The identifier to attach the BLOB under.</param>
    /// <param name="data">Bitmap data.</param>
    public int AttachImage(string ID, byte[] data) {
      // Returns obj.GetStringDataLength(ID, data) cast to int, after the shared key check.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { return (int)(obj.GetStringDataLength(ID, data)); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Attaches an in-line bitmap to the message.</summary>
    /// <returns>Index of the newly attached BLOB in the Attachments collection.</returns>
    /// <param name="ID">The identifier to attach the BLOB under.</param>
    /// <param name="data">Bitmap data.</param>
    public System.Threading.Tasks.Task<int> AttachImageAsync(string ID, byte[] data) {
      // The checks run synchronously, and only the core call and the Completed event run on the
      // task.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
      asyncMethodName = "AttachImageAsync";
      // The result stays 0 on a core failure when AttachImageCompleted has subscribers; without
      // subscribers the task faults with SecureBlackboxMailWriterException.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex = null;
        int returnValue = 0;
		try { returnValue = (int)(obj.GetStringDataLength(ID, data)); } 
        catch (Core.SecureBlackboxErrorBase e) { ex = e; if (AttachImageCompleted == null) throw new SecureBlackboxMailWriterException(e); }
        finally { 
          asyncMethodName = ""; if (AttachImageCompleted != null) {
				MailWriterAsyncCompletedEventArgs args = new MailWriterAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					// Raised with empty error fields on success, or with the core error's code and
					// description on failure.
					AttachImageCompleted(this, args);
				}
        }
        return returnValue;
      });
	}

    /// <summary>
    /// The exact string "NodeID" is answered locally from NodeInfo and never reaches the core. Any
    /// other string goes to obj.HandleConfig, whose result is returned as a string. The key check
    /// runs first in both cases.
    /// </summary>
    public string Config(string configurationString) {
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      if (configurationString=="NodeID") {return NodeInfo.NodeIdentity.GetNodeId();} 
			try { return (string)(obj.HandleConfig(configurationString)); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
	}



    /// <summary>Prepares the component for composing a new message.</summary>
    public void CreateNew() {
      // Calls the core's Clear2 after the shared key check.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { obj.Clear2(); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Prepares the component for composing a new message.</summary>
    public System.Threading.Tasks.Task CreateNewAsync() {
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
      asyncMethodName = "CreateNewAsync";
      // A task with no result: on a core failure it completes normally if CreateNewCompleted has
      // subscribers, and faults otherwise.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex = null;
		try { obj.Clear2(); } 
        catch (Core.SecureBlackboxErrorBase e) { ex = e; if (CreateNewCompleted == null) throw new SecureBlackboxMailWriterException(e); }
        finally { 
          // The marker is cleared first, so CreateNewCompleted handlers may start another Async
          // call.
          asyncMethodName = ""; if (CreateNewCompleted != null) {
				MailWriterAsyncCompletedEventArgs args = new MailWriterAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					CreateNewCompleted(this, args);
				}
        }
      });
	}

    /// <summary>
    /// Passes both strings to the core's DoAction and returns its result as a string; core errors
    /// become SecureBlackboxMailWriterException.
    /// </summary>
    public string DoAction(string actionID, string actionParams) {
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { return (string)(obj.DoAction(actionID, actionParams)); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
	}

    /// <summary>Resets the component.</summary>
    public void Reset() {
      // Calls the core's Reset after the shared key check. Unlike CreateNew, this method has no
      // Async form.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { obj.Reset(); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Saves the message to a byte array.</summary>
    public byte[] SaveToBytes() {
      // Returns the core's byte array from ToByteArray as the serialized message.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { return (byte[])(obj.ToByteArray()); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Saves the message to a byte array.</summary>
    public System.Threading.Tasks.Task<byte[]> SaveToBytesAsync() {
      // Both checks run on the calling thread, so a second pending call throws before any work is
      // queued.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
      asyncMethodName = "SaveToBytesAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex = null;
        // The result stays null when the core call fails; the error is available from
        // SaveToBytesCompleted, or faults the task when no handler is attached.
        byte[] returnValue = null;
		try { returnValue = (byte[])(obj.ToByteArray()); } 
        catch (Core.SecureBlackboxErrorBase e) { ex = e; if (SaveToBytesCompleted == null) throw new SecureBlackboxMailWriterException(e); }
        finally { 
          // Handlers see the error in the args, not in the task: the task's result is then null.
          asyncMethodName = ""; if (SaveToBytesCompleted != null) {
				MailWriterAsyncCompletedEventArgs args = new MailWriterAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					SaveToBytesCompleted(this, args);
				}
        }
        return returnValue;
      });
	}

    /// <summary>Saves the message to a file.</summary>
    public void SaveToFile(string fileName) {
      // Writes through the core's WriteToFile using the given path.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { obj.WriteToFile(fileName); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Saves the message to a file.</summary>
    public System.Threading.Tasks.Task SaveToFileAsync(string fileName) {
      // The key check and the single-pending-call check run before the task is created.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
      asyncMethodName = "SaveToFileAsync";
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex = null;
		try { obj.WriteToFile(fileName); } 
        catch (Core.SecureBlackboxErrorBase e) { ex = e; if (SaveToFileCompleted == null) throw new SecureBlackboxMailWriterException(e); }
        finally { 
          // As in the other async methods, a write failure faults the task only when no
          // SaveToFileCompleted handler is attached; otherwise that handler observes it.
          asyncMethodName = ""; if (SaveToFileCompleted != null) {
				MailWriterAsyncCompletedEventArgs args = new MailWriterAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					SaveToFileCompleted(this, args);
				}
        }
      });
	}

    /// <summary>Saves the message to a stream.</summary>
    public void SaveToStream(System.IO.Stream stream) {
      // The stream is passed to the core unchanged, and this method itself neither closes nor
      // rewinds it.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
			try { obj.WriteToStream((System.IO.Stream)stream); }
      catch (Core.SecureBlackboxErrorBase e) { throw new SecureBlackboxMailWriterException(e); }
    }

    /// <summary>Saves the message to a stream.</summary>
    public System.Threading.Tasks.Task SaveToStreamAsync(System.IO.Stream stream) {
      // Same checks as the other Async methods; the stream must stay usable until the task
      // finishes, because the core writes to it on the task's thread.
      if (rtk_pass==false) { Core.RuntimeKeyStore.ValidateRuntimeKey(300, typeof(MailWriter), rtk); rtk_pass = true; }
      if (!string.IsNullOrEmpty(asyncMethodName)) { throw new InvalidOperationException("The previous call to '" + asyncMethodName + "' has not yet completed."); }
      asyncMethodName = "SaveToStreamAsync";
      // The task has no result, so success or failure is visible only through
      // SaveToStreamCompleted's args or through a faulted task.
      return System.Threading.Tasks.Task.Factory.StartNew(() => {
        Core.SecureBlackboxErrorBase ex = null;
		try { obj.WriteToStream((System.IO.Stream)stream); } 
        catch (Core.SecureBlackboxErrorBase e) { ex = e; if (SaveToStreamCompleted == null) throw new SecureBlackboxMailWriterException(e); }
        finally { 
          // A stream write failure faults the task only when no SaveToStreamCompleted handler is
          // attached; otherwise check the error fields in its args.
          asyncMethodName = ""; if (SaveToStreamCompleted != null) {
				MailWriterAsyncCompletedEventArgs args = new MailWriterAsyncCompletedEventArgs();
					if (ex != null) {
						args._ErrorCode = ex.GetErrorCode();
						args._Description = ex.GetDescription();
					}
					SaveToStreamCompleted(this, args);
				}
        }
      });
	}

        /// <summary>
        /// Delegate types nested in MailWriter. The four control-flow events each have their own
        /// args type.
        /// </summary>
        public delegate void OnSupercoreInterceptHandler(object sender, MailWriterSupercoreInterceptEventArgs e);

        public delegate void OnErrorHandler(object sender, MailWriterErrorEventArgs e);

        public delegate void OnExternalSignHandler(object sender, MailWriterExternalSignEventArgs e);

        public delegate void OnNotificationHandler(object sender, MailWriterNotificationEventArgs e);

        /// <summary>
        /// Every Completed delegate takes MailWriterAsyncCompletedEventArgs, which carries only an
        /// error code and a description.
        /// </summary>
        public delegate void OnAttachBytesCompletedHandler(object sender, MailWriterAsyncCompletedEventArgs e);

        public delegate void OnAttachFileCompletedHandler(object sender, MailWriterAsyncCompletedEventArgs e);

        public delegate void OnAttachImageCompletedHandler(object sender, MailWriterAsyncCompletedEventArgs e);

        public delegate void OnCreateNewCompletedHandler(object sender, MailWriterAsyncCompletedEventArgs e);

        public delegate void OnSaveToBytesCompletedHandler(object sender, MailWriterAsyncCompletedEventArgs e);

        public delegate void OnSaveToFileCompletedHandler(object sender, MailWriterAsyncCompletedEventArgs e);

        public delegate void OnSaveToStreamCompletedHandler(object sender, MailWriterAsyncCompletedEventArgs e);
    }
}
