/*
 * Wraps an XML decryption engine as a designer-friendly component. Each property and method
 * forwards to one inner object, obj, which holds inputs, keys, options and results between calls.
 * The usual sequence is to set the input and key properties, call Decrypt (which takes no
 * arguments, so it works only from that stored state), then read results such as OutputBytes.
 * Inner errors of type zi are rethrown as component exceptions. The Fire methods raise the public
 * events, optionally marshal them onto a UI control's thread, and report handler failures. A
 * license check runs in the constructor, or once on the first Config, Decrypt or DoAction call if
 * the constructor did not set rtk_pass.
 */
using System;
using System.Text;

using System.ComponentModel;
using System.Security;

using System.Drawing.Design;

using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// The designer opens OnSaveExternalData by default, and LicenseManager.Validate consults the
	/// provider type named here when the constructor validates this class.
	/// </summary>
	[DefaultEvent("OnSaveExternalData")]
	[LicenseProvider(typeof(XmldecryptorExtraValues))]
	public class Xmldecryptor : System.ComponentModel.Component, System.IDisposable, QKD, za {
		#region Event Handler Delegates

		public delegate void OnSupercoreInterceptHandler(object sender, XmldecryptorSupercoreInterceptEventArgs e);
		public delegate void OnDecryptionInfoNeededHandler(object sender, XmldecryptorDecryptionInfoNeededEventArgs e);
		public delegate void OnErrorHandler(object sender, XmldecryptorErrorEventArgs e);
		public delegate void OnExternalDecryptHandler(object sender, XmldecryptorExternalDecryptEventArgs e);
		public delegate void OnNotificationHandler(object sender, XmldecryptorNotificationEventArgs e);
		public delegate void OnSaveExternalDataHandler(object sender, XmldecryptorSaveExternalDataEventArgs e);
		#endregion

		/// <summary>
		/// Inner object that stores all state behind the properties. It is created in the
		/// constructor and disposed in MyDispose.
		/// </summary>
		private QKz obj = null;
		/// <summary>
		/// Lock shared with the inner object and taken by every Fire method while it waits on a
		/// marshalled handler, so cross-thread event dispatches run one at a time.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key, either passed to the constructor or read lazily by the
		/// RuntimeLicense getter. Null means no key has been set.
		/// </summary>
		private string rtk; 
		/// <summary>
		/// License returned by LicenseManager.Validate on the plain validation path. It is kept
		/// only so MyDispose can release it.
		/// </summary>
		private System.ComponentModel.License lob = null;

		#region Constructors and Destructors

		/// <summary>
		/// The shorter constructors pass null for any missing argument to the full constructor.
		/// </summary>
		public Xmldecryptor() : this(null, null) {}
		public Xmldecryptor(string rtk) : this(null, rtk) {}
		public Xmldecryptor(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Becomes true once a license check has run. Config, Decrypt and DoAction test it so f.L
		/// runs at most once for an instance that has not yet passed.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Builds the inner object and then chooses one licensing path: Qyy.H(), an explicit key, a
		/// validation under a temporary license context when an HTTP context exists at runtime, or
		/// a plain LicenseManager.Validate.
		/// </summary>
		public Xmldecryptor(System.ComponentModel.IContainer container, string rtk) {
			// Registering with the container lets the container dispose this component along with
			// its other members.
			if (container != null) container.Add(this);
			c.L();
			try {
				// The lock is created before the inner object because the inner object receives it
				// at construction and uses it from then on.
				syncObj = new object();				
				obj = new QKz(this, syncObj);
				// Sets starting values for encoding, FIPS mode, input file, output file and XML
				// element, matching the DefaultValue attributes on those properties. A zi thrown
				// here is swallowed so construction still completes.
				obj.W("");
				obj.d(false);
				obj.J("");
				obj.C("");
				obj.E("");
			}
			catch (zi) {
			}

			// The branches are tried in order, and only the first match runs. An explicit key is
			// stored, passed to f.L and c.A, and marks the check as done.
			if (Qyy.H()) 
				rtk_pass = true;
			else if (rtk != null) {
				this.rtk = rtk;
				f.L(786, typeof(Xmldecryptor), rtk);
				rtk_pass = true;
				c.A(rtk);
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes this global context swap with
				// other instances doing the same thing.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					// The current context is saved so the finally block can restore it. Without
					// that, every later LicenseManager call in the process would see the
					// replacement context.
					System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {					
						// The temporary context is installed and locked before Validate runs.
						// Validate's result is discarded, and any exception it throws is
						// swallowed, so this path never sets lob or rtk_pass.
						System.ComponentModel.LicenseManager.CurrentContext = new O();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.Validate(typeof(Xmldecryptor), this);
					} catch (Exception) {
					}				
					finally {
						// Unlocking must happen before the old context is restored, because
						// LicenseManager rejects changes to CurrentContext while it is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;						
					}					
				}
			}
			else
    			lob = System.ComponentModel.LicenseManager.Validate(typeof(Xmldecryptor), this);
		}

		/// <summary>
		/// Static key object used with LockContext and UnlockContext, so the unlock call presents
		/// the same object that took the lock.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Releases the license first and sets lob to null, so a second call does not dispose it
		/// twice. The inner object is disposed afterwards.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null) obj.Dispose();
		}

		#region Runtime License
		[Browsable(false), DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
		[Category("XMLDecryptor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			// Returns the cached key when it is non-empty. Otherwise it asks f.S for one and
			// ignores failures, passes any non-empty result to c.A, and returns "" instead of
			// null.
			get
			{
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int len = 0;
					// The length that f.S writes back through ref is not used here.
					rtk = f.S(786, typeof(Xmldecryptor), ref len);
				}
                catch (System.Exception) {}

				if(!string.IsNullOrEmpty(rtk)) {
					c.A(rtk);
				}
				return rtk == null ? "" : rtk;
			}
			set
			{
				// Setting "-" clears the key and passes "" to c.A. Setting null or "" changes
				// nothing, and any other value replaces the key.
				if (value == "-") 
				{
					rtk = null;
					c.A("");
				}
				else if (value != null && value.Length > 0) 
				{
					rtk = value;
					c.A(rtk);
				}
			}
		}
		#endregion

		#region Dispose

		/// <summary>
		/// The finally block ensures base.Dispose runs, and the component leaves its container,
		/// even when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		#endregion
		#endregion

		#region Getters and Setters 

		#region About
		[Editor(typeof(AboutXmldecryptorTypeEditor), typeof(UITypeEditor))]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com"), Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		public string About {
			// The getter returns a fixed string, and the empty setter discards any value the
			// designer writes.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		}
		#endregion
		#region InvokeThrough
        /// <summary>
        /// Optional control used by every Fire method to marshal event handlers onto the thread
        /// that owns it.
        /// </summary>
        private System.Windows.Forms.Control invoker;

        [Browsable(true), DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Windows.Forms.Control InvokeThrough 
        {
			get
            { 
                return this.invoker;   
            }

			set
            { 
                this.invoker = value;   
            }
        }
        #endregion

        #region SyncRoot
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			// SyncRoot is stored in the inner object, not in syncObj, so replacing it does not
			// change the lock that the Fire methods use.
			get 
			{
				return obj.O();
			}
			set 
			{
				obj.a(value);
			}
		}
		#endregion

		#region Events Support
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			if (OnSupercoreIntercept == null) return;

			XmldecryptorSupercoreInterceptEventArgs e = new XmldecryptorSupercoreInterceptEventArgs();
			e.Charset = obj.IP(); e._opId = opId; e._id = id; e._obj = sbbObj;
			
			try
            {
				// Marshalling happens only when a control is set and the caller is on a different
				// thread. A handler on the control's own thread runs directly, which avoids
				// deadlocking on itself.
				if (this.invoker != null && this.invoker.InvokeRequired) 
                {
					lock(this.syncObj) 
                    {
						IAsyncResult result = this.invoker.BeginInvoke(this.OnSupercoreIntercept, new object[2] {this, e});
						// Polls every 10 units through zz.H while holding syncObj until the UI
						// thread finishes the handler. EndInvoke then rethrows any exception the
						// handler raised, so the catch below sees it.
						while (!result.IsCompleted) { zz.H(syncObj, 10); }
						this.invoker.EndInvoke(result);
					}
				} else
					this.OnSupercoreIntercept(this, e);
            }
			catch (System.Exception ex)
            {
				// The error code is -1 and the message is prefixed with the event name; for
				// example, a handler throwing "x" yields "An unhandled error occurred in the
				// SupercoreIntercept event handler: x".
				zi xex = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				// OnError is called directly on the current thread, not through InvokeThrough.
				// After that, the wrapped error is handed to the inner object through obj.f.
				if (OnError != null) {
					XmldecryptorErrorEventArgs errorArgs = new XmldecryptorErrorEventArgs();
					errorArgs._ErrorCode = xex.p(); errorArgs._Description = xex.W();
					OnError(this, errorArgs);
				}
				obj.f(xex);
			}
        }

		[Description("Requests decryption information from the application.")]
		public event OnDecryptionInfoNeededHandler OnDecryptionInfoNeeded;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDecryptionInfoNeeded(bool[] cancelDecryption) {
			if (OnDecryptionInfoNeeded == null) return;

			XmldecryptorDecryptionInfoNeededEventArgs e = new XmldecryptorDecryptionInfoNeededEventArgs();
			e.Charset = obj.IP(); e._CancelDecryption = cancelDecryption[0];
			
			try
            {
                if (this.invoker != null && this.invoker.InvokeRequired)
                {
                    lock (this.syncObj)
                    {
                        IAsyncResult result = this.invoker.BeginInvoke(this.OnDecryptionInfoNeeded, new object[2] { this, e });
                        while (!result.IsCompleted) { zz.H(syncObj, 10); }
                        this.invoker.EndInvoke(result);
                    }
                }
                else
                    this.OnDecryptionInfoNeeded(this, e);
            }
			catch (System.Exception ex)
            {
				zi xex = new zi(ex, -1, "An unhandled error occurred in the DecryptionInfoNeeded event handler: " + ex.Message);
				if (OnError != null) {
					XmldecryptorErrorEventArgs errorArgs = new XmldecryptorErrorEventArgs();
					errorArgs._ErrorCode = xex.p(); errorArgs._Description = xex.W();
					OnError(this, errorArgs);
				}
				obj.f(xex);
			}
			// This write-back runs after the catch block, so a value set by a handler before it
			// threw is still returned to the caller.
			cancelDecryption[0] = e._CancelDecryption;
        }

		[Description("Information about errors during signing.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// FireError does not raise OnError from its own catch block. A failing error handler
			// is only wrapped and passed to obj.f, which prevents recursion.
			if (OnError == null) return;

			XmldecryptorErrorEventArgs e = new XmldecryptorErrorEventArgs();
			e.Charset = obj.IP(); e._ErrorCode = errorCode; e._Description = description;
			
			try
            {
				if (this.invoker != null && this.invoker.InvokeRequired) 
                {
					lock(this.syncObj) 
                    {
						IAsyncResult result = this.invoker.BeginInvoke(this.OnError, new object[2] {this, e});
						while (!result.IsCompleted) { zz.H(syncObj, 10); }
						this.invoker.EndInvoke(result);
					}
				} else
					this.OnError(this, e);
            }
			catch (System.Exception ex)
            {
				zi xex = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.f(xex);
			}
        }

		[Description("Handles remote or external decryption.")]
		public event OnExternalDecryptHandler OnExternalDecrypt;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalDecrypt(string operationId, string algorithm, string pars, string encryptedData, string[] data) {
			if (OnExternalDecrypt == null) return;

			XmldecryptorExternalDecryptEventArgs e = new XmldecryptorExternalDecryptEventArgs();
			e.Charset = obj.IP(); e._OperationId = operationId; e._Algorithm = algorithm; e._Pars = pars; e._EncryptedData = encryptedData; e._Data = data[0];
			
			try
            {
				if (this.invoker != null && this.invoker.InvokeRequired) 
                {
					lock(this.syncObj) 
                    {
						IAsyncResult result = this.invoker.BeginInvoke(this.OnExternalDecrypt, new object[2] {this, e});
						while (!result.IsCompleted) { zz.H(syncObj, 10); }
						this.invoker.EndInvoke(result);
					}
				} else
					this.OnExternalDecrypt(this, e);
            }
			catch (System.Exception ex)
            {
				zi xex = new zi(ex, -1, "An unhandled error occurred in the ExternalDecrypt event handler: " + ex.Message);
				if (OnError != null) {
					XmldecryptorErrorEventArgs errorArgs = new XmldecryptorErrorEventArgs();
					errorArgs._ErrorCode = xex.p(); errorArgs._Description = xex.W();
					OnError(this, errorArgs);
				}
				obj.f(xex);
			}
			data[0] = e._Data;
        }

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification == null) return;

			XmldecryptorNotificationEventArgs e = new XmldecryptorNotificationEventArgs();
			e.Charset = obj.IP(); e._EventID = eventID; e._EventParam = eventParam;
			
			try
            {
				if (this.invoker != null && this.invoker.InvokeRequired) 
                {
					lock(this.syncObj) 
                    {
						IAsyncResult result = this.invoker.BeginInvoke(this.OnNotification, new object[2] {this, e});
						while (!result.IsCompleted) { zz.H(syncObj, 10); }
						this.invoker.EndInvoke(result);
					}
				} else
					this.OnNotification(this, e);
            }
			catch (System.Exception ex)
            {
				zi xex = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
					XmldecryptorErrorEventArgs errorArgs = new XmldecryptorErrorEventArgs();
					errorArgs._ErrorCode = xex.p(); errorArgs._Description = xex.W();
					OnError(this, errorArgs);
				}
				obj.f(xex);
			}
        }

		[Description("Request to save decrypted external data.")]
        public event OnSaveExternalDataHandler OnSaveExternalData;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSaveExternalData(byte[] externalData) {
			if (OnSaveExternalData == null) return;

			XmldecryptorSaveExternalDataEventArgs e = new XmldecryptorSaveExternalDataEventArgs();
			e.Charset = obj.IP(); e._ExternalData = externalData;
			
			try
            {
				if (this.invoker != null && this.invoker.InvokeRequired) 
                {
					lock(this.syncObj) 
                    {
						IAsyncResult result = this.invoker.BeginInvoke(this.OnSaveExternalData, new object[2] {this, e});
						while (!result.IsCompleted) { zz.H(syncObj, 10); }
						this.invoker.EndInvoke(result);
					}
				} else
					this.OnSaveExternalData(this, e);
            }
			catch (System.Exception ex)
            {
				zi xex = new zi(ex, -1, "An unhandled error occurred in the SaveExternalData event handler: " + ex.Message);
				if (OnError != null) {
					XmldecryptorErrorEventArgs errorArgs = new XmldecryptorErrorEventArgs();
					errorArgs._ErrorCode = xex.p(); errorArgs._Description = xex.W();
					OnError(this, errorArgs);
				}
				obj.f(xex);
			}
        }

		#endregion 

		[Category("XMLDecryptor"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Provides access to external signing and DC parameters.")]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto
		{
			// Each read builds a new ExternalCrypto wrapper around the inner object's value, or
			// returns null when that value is null.
			get {
				try {
					QOQ retVal = this.obj.od();
					return retVal == null ? null : new ExternalCrypto(retVal);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}
		
		[Browsable(false)]
		[Description("The certificate used to decrypt a session key.")]
		[Category("XMLDecryptor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Certificate KeyDecryptionCertificate
		{
			// Each read creates a new Certificate wrapper. Writing null passes null through, and
			// any other value passes its Unwrap() result to the inner object.
			get {
				try {
					Qnc retVal = this.obj.oL();
					return retVal == null ? null : new Certificate(retVal);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.DD(value == null ? null : value.Unwrap());
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeKeyDecryptionCertificate() {
			return !(KeyDecryptionCertificate == null);
		}

		
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("XMLDecryptor")]
		[Description("A collection of KeyInfo items found in the KeyInfo element.")]
		public XMLKeyInfoItemList KeyInfo
		{
			// The list wraps the inner collection with arguments true and 0, and its errors are
			// rethrown as the general SecureBlackboxException, not the decryptor-specific one.
			get {
				try {
					QGv retVal = this.obj.oS();
					return retVal == null ? null : new XMLKeyInfoItemList(retVal, true, 0);
				} catch(zi e) {
					throw new SecureBlackboxException((zi)e);
				}
			}
		}

		
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("XMLDecryptor")]
		[Description("A collection of certificates found in the KeyInfo element.")]
		public CertificateList KeyInfoCertificates
		{
			get {
				try {
					QnT retVal = this.obj.oo();
					return retVal == null ? null : new CertificateList(retVal, true, 0);
				} catch(zi e) {
					throw new SecureBlackboxException((zi)e);
				}
			}
		}
		
		[Category("XMLDecryptor"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Specifies namespaces for XPath expressions.")]
		public XMLNamespaceList XPathNamespaces
		{
			// Unlike the KeyInfo lists, this wrapper is created with false as its second argument.
			// Its setter passes the underlying collection object, not a copy.
			get {
				try {
					QGU retVal = this.obj.W();
					return retVal == null ? null : new XMLNamespaceList(retVal, false, 0);
				} catch(zi e) {
					throw new SecureBlackboxException((zi)e);
				}
			}
			set {
				try {
					obj.i(value == null ? null : (QGU)value.GetUnderlyingObject());
				} catch(zi e) {
					throw new SecureBlackboxException((zi)e);
				}
			}
		}
		
		[Category("XMLDecryptor")]
		[Browsable(false)]
		[Description("The symmetric (session) key used to encrypt the data.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] DecryptionKey
		{
			// The getter returns whatever array the inner object gives back. The setter stores a
			// clone, so later changes to the caller's array do not affect the key.
			get {
				try {
					return this.obj.oa();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.DP(value == null ? null : (byte[])value.Clone());
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}

		[DefaultValue("")]
		[Category("XMLDecryptor")]
		[Browsable(true)]
		[Description("Specifies XML encoding.")]
		public string Encoding
		{
			get {
				try {
					// The constructor sets this to "" to match DefaultValue("").
					return obj.g();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.W(value);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}

		[Category("XMLDecryptor")]
		[Browsable(false)]
		[Description("Defines the type of data being encrypted.")]
		[DefaultValue(XmldecryptorEncryptedDataTypes.cxedtElement)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XmldecryptorEncryptedDataTypes EncryptedDataType
		{
			get {
				try {
					// The inner object's value is cast straight to the enum, with no range check.
					// The same holds for KeyEncryptionType and KeyTransportMethod.
					return (XmldecryptorEncryptedDataTypes)obj.x();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Browsable(false)]
		[Category("XMLDecryptor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue("AES256")]
		[Description("The encryption method used to encrypt the document.")]
		public string EncryptionMethod
		{
			get {
				try {
					return obj.p();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Description("Specifies if the encryption key is encrypted.")]
		[Category("XMLDecryptor")]
		[Browsable(false)]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool EncryptKey
		{
			get {
				try {
					return obj.Q();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Browsable(false)]
		[Category("XMLDecryptor")]
		[Description("The data that should be encrypted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] ExternalData
		{
			get {
				try {
					return this.obj.U();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					// Cloned on set like the other byte-array inputs. The getter returns the inner
					// object's array directly.
					obj.l(value == null ? null : (byte[])value.Clone());
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[DefaultValue(false)]
		[Category("XMLDecryptor")]
		[Description("Reserved.")]
		[Browsable(true)]
		public bool FIPSMode
		{
			get {
				try {
					// The getter reads through the zp view of the inner object. The setter calls
					// obj.d(bool), which the constructor uses to set the default false.
					return ((zp)obj).d();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.d(value);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Browsable(false)]
		[Description("Use this property to pass the input to component in the byte array form.")]
		[Category("XMLDecryptor")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] InputBytes
		{
			get {
				try {
					return this.obj.M();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					// Cloning here means an application can reuse its buffer right after
					// assignment without changing the input that Decrypt will read.
					obj.U(value == null ? null : (byte[])value.Clone());
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[DefaultValue("")]
		[Category("XMLDecryptor")]
		[Description("The XML file to be decrypted.")]
		[Browsable(true)]
		public string InputFile
		{
			get {
				try {
					return obj.S();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.J(value);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[DefaultValue(null)]
		[Category("XMLDecryptor")]
		[Browsable(false)]
		[Description("Stream containing the XML document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream InputStream
		{
			get {
				try {
					// The stream is stored and returned as given; the component does not copy it.
					return obj.f();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.K(value);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Description("The symmetric key used to decrypt a session key.")]
		[Category("XMLDecryptor")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] KeyDecryptionKey
		{
			get {
				try {
					return this.obj.of();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					// Cloned on set, in the same way as DecryptionKey.
					obj.Dy(value == null ? null : (byte[])value.Clone());
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[DefaultValue(XmldecryptorKeyEncryptionTypes.cxetKeyTransport)]
		[Category("XMLDecryptor")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Defines how the session key is encrypted.")]
		public XmldecryptorKeyEncryptionTypes KeyEncryptionType
		{
			get {
				try {
					return (XmldecryptorKeyEncryptionTypes)obj.V();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Description("Defines how the session key is encrypted.")]
		[Category("XMLDecryptor")]
		[DefaultValue(XmldecryptorKeyTransportMethods.cxktRSA15)]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public XmldecryptorKeyTransportMethods KeyTransportMethod
		{
			get {
				try {
					return (XmldecryptorKeyTransportMethods)obj.i();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Browsable(false)]
		[Description("The key wrap method used to encrypt the session key.")]
		[Category("XMLDecryptor")]
		[DefaultValue("Cammelia256")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string KeyWrapMethod
		{
			get {
				try {
					return obj.Z();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Browsable(false)]
		[ReadOnly(true)]
		[Category("XMLDecryptor")]
		[Description("Use this property to read the output the component object has produced.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] OutputBytes
		{
			get {
				try {
					// Read-only: the result is available only after the inner object has produced
					// it, typically after Decrypt.
					return this.obj.H();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[DefaultValue("")]
		[Category("XMLDecryptor")]
		[Description("Defines where to save the decrypted XML document.")]
		[Browsable(true)]
		public string OutputFile
		{
			get {
				try {
					return obj.a();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.C(value);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[Category("XMLDecryptor")]
		[Browsable(false)]
		[Description("The stream where to write the decrypted XML document to.")]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.IO.Stream OutputStream
		{
			get {
				try {
					return obj.d();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.V(value);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[DefaultValue(true)]
		[Category("XMLDecryptor")]
		[Description("Indicates if GCM mode was enabled.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		public bool UseGCM
		{
			get {
				try {
					return obj.C();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
		
		[DefaultValue("")]
		[Category("XMLDecryptor")]
		[Description("Defines the XML element to decrypt.")]
		[Browsable(true)]
		public string XMLElement
		{
			get {
				try {
					return obj.Y();
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
			set {
				try {
					obj.E(value);
				} catch(zi e) {
					throw new SecureBlackboxXmldecryptorException((zi)e);
				}
			}
		}
        #endregion

        #region Methods

        /// <summary>
        /// Runs the deferred license check if needed. The exact, case-sensitive string "NodeID" is
        /// answered by r.A() without consulting the inner object. Any other string goes to the
        /// inner object's configuration handler through its zp view.
        /// </summary>
        public string Config(string configurationString) {
			if (!rtk_pass) {
				f.L(786, typeof(Xmldecryptor), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") {
				return r.A();
			}
			
			try {
				return ((zp)obj).S(configurationString);
			}
			catch(zi e) {
				throw new SecureBlackboxXmldecryptorException((zi)e);
			}
		}
		
		/// <summary>
		/// Runs the deferred license check if needed, then starts decryption through obj.oe using
		/// the inputs and keys already set on the properties. A zi is rethrown as a component
		/// exception.
		/// </summary>
		public void Decrypt() {
			if (!rtk_pass) {
				f.L(786, typeof(Xmldecryptor), rtk);
				rtk_pass = true;
			}
			
			try {
				obj.oe();
			} catch(zi e) {
				throw new SecureBlackboxXmldecryptorException((zi)e);
			}
		}
		
		/// <summary>
		/// Passes the action id and parameters unchanged to the inner object and returns its string
		/// result, after the same deferred license check.
		/// </summary>
		public string DoAction(string actionID, string actionParams) {
			if (!rtk_pass) {
				f.L(786, typeof(Xmldecryptor), rtk);
				rtk_pass = true;
			}
			
			try {
				return obj.kA(actionID, actionParams);
			} catch(zi e) {
				throw new SecureBlackboxXmldecryptorException((zi)e);
			}
		}
		#endregion

		#region HttpContext discovery

		/// <summary>
		/// Cached HTTP context, checked before falling back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		static object GetHttpContextBase() {
            return null;
		}

		/// <summary>
		/// Any exception while looking up the context is swallowed and treated as "no HTTP
		/// context", which sends the constructor to a later licensing branch.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}
        #endregion
    }
}
