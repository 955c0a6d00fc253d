/*
 * A Windows Forms component that fronts a key storage held in an inner object, obj. The storage
 * can be created, opened, logged into, filled by import, filtered by selection and closed. The
 * constructor registers with a container, builds obj and then runs a licence check by one of
 * several paths. Every public operation first calls CheckRuntimeLicense, then forwards to obj and
 * rethrows sbx220w.zi as a SecureBlackbox exception. The Fire methods raise the public events,
 * marshalling them onto InvokeThrough's thread when needed. CryptokeystorageExtraValues supplies
 * the licence to LicenseManager, and AboutCryptokeystorageTypeEditor backs the About property.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[DefaultEvent("OnPasswordNeeded")]
	[LicenseProvider(typeof(CryptokeystorageExtraValues))]
	public class Cryptokeystorage : Component, IDisposable, sbx220w.mn, sbx220w.za {

		/// <summary>
		/// Always returns null, so GetHttpContext yields null whenever httpCtx is unset.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
	
		/// <summary>
		/// Returns httpCtx when it is set, otherwise GetHttpContextBase's result, and null if
		/// either throws. The constructor takes the web-context licence path only on a non-null
		/// result.
		/// </summary>
		private static object GetHttpContext() {
		#pragma warning disable
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				// If an error happened during HttpContext initialization do nothing.
			}
			return null;
		#pragma warning restore
		}




		/// <summary>
		/// Inner object that does the work of every storage operation and property here. It is
		/// built in the constructor with this component and syncObj, and disposed in MyDispose.
		/// </summary>
		private sbx220w.mO obj;
		/// <summary>
		/// Lock shared with obj. Each Fire method holds it while it waits for a handler marshalled
		/// to another thread to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime licence key, taken from the constructor argument, the RuntimeLicense setter or a
		/// lookup in the getter. It is null until one of these sets it.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Licence returned by LicenseManager.Validate on the default constructor path. MyDispose
		/// releases it and sets it to null.
		/// </summary>
		private License lob;
		/// <summary>
		/// Control used to marshal event calls; null means handlers run on the raising thread.
		/// </summary>
		private Control invoker;
		
		/// <summary>
		/// Token for LicenseManager.LockContext and UnlockContext, so the same token unlocks the
		/// context the constructor locked.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Starts null; while it is null, GetHttpContext falls through to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;
		

		public Cryptokeystorage() : this(null, null) { }

		public Cryptokeystorage(string rtk) : this(null, rtk) { }

		public Cryptokeystorage(IContainer container) : this(container, null) { }

		/// <summary>
		/// True once a licence path has passed. While false, CheckRuntimeLicense performs the check
		/// on the next public operation.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Order: add to the container, call sbx220w.c.L(), build obj with FIPS mode off, then
		/// license. An sbx220w.zi thrown while building obj or setting FIPS mode is caught and
		/// ignored, and licensing still runs.
		/// </summary>
		public Cryptokeystorage(IContainer container, string rtk) {

			if (container != null)
				container.Add(this);

			sbx220w.c.L();
			
			try {
				this.syncObj = new object();


				this.obj = new sbx220w.mO(this, syncObj);
				this.obj.d(false);
			} catch (sbx220w.zi e) { };

			// If sbx220w.Qyy.H() is true, no further check runs. Otherwise an explicit key is
			// checked and registered at once. Failing that, in a web context at runtime,
			// validation runs under a temporary context. Otherwise plain LicenseManager.Validate
			// runs, which throws when no valid licence is found.
			if (sbx220w.Qyy.H()) {
				rtk_pass = true;
			} else {
				if (rtk != null) {
					this.rtk = rtk;
					// Same check CheckRuntimeLicense performs, done up front so later operations
					// skip it.
					sbx220w.f.L(402, typeof(Cryptokeystorage), rtk);
					rtk_pass = true;
					sbx220w.c.A(rtk);
				} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// Locking typeof(LicenseManager) serialises the swap of the process-wide
					// CurrentContext, so concurrent constructors do not see each other's temporary
					// context.
					bool lockTaken = false;
					try 
					{
						Monitor.Enter(typeof(LicenseManager), ref lockTaken);
						// Saved so the finally block restores the caller's context even if
						// validation throws.
						LicenseContext oldContext = LicenseManager.CurrentContext;
						try 
						{
							// Setting LicenseManager.CurrentContext is to avoid the double call to GetLicense.
							LicenseManager.CurrentContext = new sbx220w.O();
							LicenseManager.LockContext(licenseManagerLock);
							// Any failure here is swallowed and rtk_pass stays false. The check
							// then happens in CheckRuntimeLicense on the first operation.
							LicenseManager.Validate(typeof(Cryptokeystorage), this);
						} 
						catch (Exception) {}
						finally
						{
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = oldContext;
						}
					}
					finally 
					{
						// Exit only when Enter actually took the lock, as the ref lockTaken form
						// of Monitor.Enter requires.
						if (lockTaken)
							Monitor.Exit(typeof(LicenseManager));
					}
				} else {
					// The licence is kept in lob for disposal; rtk_pass stays false on this path
					// too.
					this.lob = LicenseManager.Validate(typeof(Cryptokeystorage), this);
				}
			}
		}

		/// <summary>
		/// lob is set to null after disposal, so a second call skips it; obj is disposed on each
		/// call.
		/// </summary>
		private void MyDispose() {
			if (this.lob != null)
			{
				this.lob.Dispose();
				this.lob = null;
			}
			if (this.obj != null)
				this.obj.Dispose();
		}

		/// <summary>
		/// Runs the check at most once per instance, using the stored rtk, which may still be null.
		/// It then sets rtk_pass so later operations go straight through.
		/// </summary>
		private void CheckRuntimeLicense() {
			if (!rtk_pass) {
				sbx220w.f.L(402, typeof(Cryptokeystorage), rtk);
				rtk_pass = true;
			}
		}

		#region Public interface




		[Category("CryptoKeyStorage")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// Returns the cached key when it is non-empty. Otherwise it asks sbx220w.f.S for one,
			// caches it and passes any non-empty result to sbx220w.c.A. Lookup exceptions are
			// ignored, and null is reported as an empty string.
			get { 
				if (this.rtk != null && this.rtk.Length > 0)
					return this.rtk;
				try {
					int ftc = 0;
					this.rtk = sbx220w.f.S(402, typeof(Cryptokeystorage), ref ftc);
				} catch (Exception) { };
				if (!String.IsNullOrEmpty(rtk)) {
					sbx220w.c.A(rtk);
				}
      	return this.rtk == null ? "" : this.rtk; 
			}
			// "-" clears the key and passes an empty string to sbx220w.c.A. Null or empty values
			// are ignored, so the current key stays.
			set { 
				if (value == "-") {
					this.rtk = null;
					sbx220w.c.A("");
				} else if (value != null && value.Length > 0) {
					this.rtk = value;
					sbx220w.c.A(this.rtk);
				}
			}
		}
		


		
		/// <summary>
		/// The finally block makes base.Dispose run even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try { 
				MyDispose(); 
			}
			finally {
        base.Dispose(disposing);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutCryptokeystorageTypeEditor), typeof(UITypeEditor))]
		public string About {
			// Returns a fixed string; the setter discards any value assigned to it.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors reach obj through its sbx220w.zp interface.
			get { return ((sbx220w.zp)this.obj).O(); }
			set { ((sbx220w.zp)this.obj).a(value); }
		}

		[Description("An accessor to the collection of keys contained in the storage.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("CryptoKeyStorage")]
		[Browsable(false)]
		public CryptoKeyList Keys {
			// Each read wraps obj's current list in a new CryptoKeyList, and null stays null.
			// Errors surface as SecureBlackboxException, not the component-specific type.
			get {
				try {
					sbx220w.sz keys = this.obj.E();
					return keys != null ? new CryptoKeyList(keys, true, 0) : null;
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Description("A pinned key.")]
		[Browsable(false)]
		[Category("CryptoKeyStorage")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CryptoKey PinnedKey {
			get {
				try {
					// Each read wraps obj's key in a new CryptoKey. Assigning null passes null to
					// obj; otherwise the key's unwrapped form is passed.
					sbx220w.sD key = this.obj.i();
					return key != null ? new CryptoKey(key) : null;
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
			set {
				try {
					this.obj.a(value != null ? value.Unwrap() : null);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedKey() {
			return PinnedKey != null;
		}

		[Category("CryptoKeyStorage")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("A collection of selected keys.")]
		public CryptoKeyList SelectedKeys {
			get {
				try {
					// Same wrapping as Keys, but over the list obj holds from the last Select.
					sbx220w.sz keys = this.obj.b();
					return keys != null ? new CryptoKeyList(keys, true, 0) : null;
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Category("CryptoKeyStorage")]
		[Browsable(true)]
		[DefaultValue(false)]
		[Description("Reserved.")]
		public bool FIPSMode {
			// The constructor turns this off when it builds obj, so it reads false unless set
			// afterwards.
			get {
				try {
					return this.obj.d();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
			set {
				try {
					this.obj.d(value);
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
		}

		[Category("CryptoKeyStorage")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Description("Indicates whether the storage is in the open state.")]
		[DefaultValue(false)]
		[Browsable(false)]
		public bool Opened {
			get {
				try {
					return this.obj.p();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
		}

		[ReadOnly(true)]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("CryptoKeyStorage")]
		[Description("A unique identifier of this storage.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string StorageID {
			get {
				try {
					return this.obj.a();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
		}

		[ReadOnly(true)]
		[Category("CryptoKeyStorage")]
		[Description("Specifies the location of the currently opened storage.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		public string StorageLocation {
			get {
				try {
					return this.obj.H();
				} catch (sbx220w.zi e) {
					throw new SecureBlackboxCryptokeystorageException(e);
				}
			}
		}

		/// <summary>
		/// Like every method below, it checks the licence first, forwards to obj, and rethrows
		/// sbx220w.zi as SecureBlackboxCryptokeystorageException.
		/// </summary>
		public void AddPinned() {
			CheckRuntimeLicense();
			try {
				this.obj.Qn();
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void Clear() {
			CheckRuntimeLicense();
			try {
				this.obj.QO();
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void Close(bool save) {
			CheckRuntimeLicense();
			try {
				this.obj.Qy(save);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		/// <summary>
		/// "NodeID" is answered by sbx220w.r.A() without reaching obj. Every other string goes to
		/// obj's configuration handler.
		/// </summary>
		public string Config(string configurationString) {
			CheckRuntimeLicense();
			if (configurationString == "NodeID")
				return sbx220w.r.A();
			try {
				return ((sbx220w.zp)this.obj).S(configurationString);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void CreateNew(string storageLocation, string storageID) {
			CheckRuntimeLicense();
			try {
				this.obj.Y(storageLocation, storageID);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public string DoAction(string actionID, string actionParams) {
			CheckRuntimeLicense();
			try {
				return this.obj.kA(actionID, actionParams);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public string GetStorageProperty(string propName) {
			CheckRuntimeLicense();
			try {
				return this.obj.Qn(propName);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		/// <summary>
		/// format, scheme, schemeParams and keyType are passed to obj unchanged; the byte, file and
		/// stream import variants differ only in the source they pass.
		/// </summary>
		public void ImportBytes(byte[] value, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType) {
			CheckRuntimeLicense();
			try {
				this.obj.S(value, format, keyAlgorithm, scheme, schemeParams, keyType);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void ImportFromFile(string filename, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType) {
			CheckRuntimeLicense();
			try {
				this.obj.J(filename, format, keyAlgorithm, scheme, schemeParams, keyType);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void ImportFromStream(Stream stream, int format, string keyAlgorithm, string scheme, string schemeParams, int keyType) {
			CheckRuntimeLicense();
			try {
				this.obj.A(stream, format, keyAlgorithm, scheme, schemeParams, keyType);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public string ListStores() {
			CheckRuntimeLicense();
			try {
				return this.obj.QQ();
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void Login(int sessionType, string pin, bool readOnly) {
			CheckRuntimeLicense();
			try {
				this.obj.l(sessionType, pin, readOnly);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void Logout(bool closeSesion) {
			CheckRuntimeLicense();
			try {
				this.obj.x(closeSesion);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void Open(string storageID) {
			CheckRuntimeLicense();
			try {
				this.obj.i(storageID);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void Refresh() {
			CheckRuntimeLicense();
			try {
				this.obj.Qy();
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void Remove(int index) {
			CheckRuntimeLicense();
			try {
				this.obj.QQ(index);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		/// <summary>
		/// filter, privateKeyNeeded and maxCount go to obj unchanged; the chosen keys are then read
		/// through SelectedKeys.
		/// </summary>
		public void Select(string filter, bool privateKeyNeeded, int maxCount) {
			CheckRuntimeLicense();
			try {
				this.obj.o(filter, privateKeyNeeded, maxCount);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}

		public void SetStorageProperty(string propName, string propValue) {
			CheckRuntimeLicense();
			try {
				this.obj.d(propName, propValue);
			} catch (sbx220w.zi e) {
				throw new SecureBlackboxCryptokeystorageException(e);
			}
		}



		#region Events

		/// <summary>
		/// Handler signatures for the four events; each receives this component as sender.
		/// </summary>
		public delegate void OnErrorHandler(object sender, CryptokeystorageErrorEventArgs e);
		public delegate void OnNotificationHandler(object sender, CryptokeystorageNotificationEventArgs e);
		public delegate void OnPasswordNeededHandler(object sender, CryptokeystoragePasswordNeededEventArgs e);
		public delegate void OnSupercoreInterceptHandler(object sender, CryptokeystorageSupercoreInterceptEventArgs e);

		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		[Description("Fires when an errors happens during a key storage operation.")]
		public event OnErrorHandler OnError;

		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		[Description("This event is fired when a decryption password is needed.")]
		public event OnPasswordNeededHandler OnPasswordNeeded;

		/// <summary>
		/// When set and InvokeRequired is true, handlers run on this control's thread; otherwise
		/// they run on the raising thread.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public Control InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj){
			if (OnSupercoreIntercept != null) {
				CryptokeystorageSupercoreInterceptEventArgs e_ = new CryptokeystorageSupercoreInterceptEventArgs();
				e_.Charset = this.obj.IP();
				e_._opId = opId;
				e_._id = id;
				e_._obj = sbbObj;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock (this.syncObj) {
							IAsyncResult ar = this.invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e_});
							while (!ar.IsCompleted)
								sbx220w.zz.H(this.syncObj, 10);
							this.invoker.EndInvoke(ar);	
						}

					} else {
						OnSupercoreIntercept(this, e_);
					}
				} catch (Exception ee_) {
					sbx220w.zi e = new sbx220w.zi((Exception) ee_, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ee_.Message);
					if (OnError != null) {
						CryptokeystorageErrorEventArgs ep_ = new CryptokeystorageErrorEventArgs();
						ep_._ErrorCode = e.p();
						ep_._Description = e.W();
						OnError(this, ep_);
					}
					this.obj.f(e);
				}
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description){
			if (OnError != null) {
				CryptokeystorageErrorEventArgs e_ = new CryptokeystorageErrorEventArgs();
				e_.Charset = this.obj.IP();
				e_._ErrorCode = errorCode;
				e_._Description = description;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock (this.syncObj) {
							IAsyncResult ar = this.invoker.BeginInvoke(OnError, new object[] {this, e_});
							while (!ar.IsCompleted)
								sbx220w.zz.H(this.syncObj, 10);
							this.invoker.EndInvoke(ar);	
						}

					} else {
						OnError(this, e_);
					}
				} catch (Exception ee_) {
					sbx220w.zi e = new sbx220w.zi((Exception) ee_, -1, "An unhandled error occurred in the Error event handler: " + ee_.Message);
					this.obj.f(e);
				}
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam){
			if (OnNotification != null) {
				CryptokeystorageNotificationEventArgs e_ = new CryptokeystorageNotificationEventArgs();
				e_.Charset = this.obj.IP();
				e_._EventID = eventID;
				e_._EventParam = eventParam;
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock (this.syncObj) {
							IAsyncResult ar = this.invoker.BeginInvoke(OnNotification, new object[] {this, e_});
							while (!ar.IsCompleted)
								sbx220w.zz.H(this.syncObj, 10);
							this.invoker.EndInvoke(ar);	
						}

					} else {
						OnNotification(this, e_);
					}
				} catch (Exception ee_) {
					sbx220w.zi e = new sbx220w.zi((Exception) ee_, -1, "An unhandled error occurred in the Notification event handler: " + ee_.Message);
					if (OnError != null) {
						CryptokeystorageErrorEventArgs ep_ = new CryptokeystorageErrorEventArgs();
						ep_._ErrorCode = e.p();
						ep_._Description = e.W();
						OnError(this, ep_);
					}
					this.obj.f(e);
				}
			} 
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePasswordNeeded(string neededFor, string[] password, bool[] cancel){
			if (OnPasswordNeeded != null) {
				CryptokeystoragePasswordNeededEventArgs e_ = new CryptokeystoragePasswordNeededEventArgs();
				e_.Charset = this.obj.IP();
				e_._NeededFor = neededFor;
				e_._Password = password[0];
				e_._Cancel = cancel[0];
				try {
					if (this.invoker != null && this.invoker.InvokeRequired) {
						lock (this.syncObj) {
							IAsyncResult ar = this.invoker.BeginInvoke(OnPasswordNeeded, new object[] {this, e_});
							while (!ar.IsCompleted)
								sbx220w.zz.H(this.syncObj, 10);
							this.invoker.EndInvoke(ar);	
						}

					} else {
						OnPasswordNeeded(this, e_);
					}
				} catch (Exception ee_) {
					sbx220w.zi e = new sbx220w.zi((Exception) ee_, -1, "An unhandled error occurred in the PasswordNeeded event handler: " + ee_.Message);
					if (OnError != null) {
						CryptokeystorageErrorEventArgs ep_ = new CryptokeystorageErrorEventArgs();
						ep_._ErrorCode = e.p();
						ep_._Description = e.W();
						OnError(this, ep_);
					}
					this.obj.f(e);
				}
				// Copied back even when the handler threw, so values it set before throwing still
				// reach the caller.
				password[0] = e_._Password;
				cancel[0] = e_._Cancel;
			} 
		}


		#endregion

		#endregion
	}

	/// <summary>
	/// At runtime, a key saved in the context builds a sbx220w.K from its bytes plus a trailing
	/// zero character and is also stored on the instance, which must be a Cryptokeystorage. Without
	/// a saved key, it looks one up with sbx220w.f.S, saves it to the context and returns
	/// sbx220w.K(null).
	/// </summary>
	internal sealed class CryptokeystorageExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			#pragma warning disable
			int ftc = 0;
			sbx220w.K lic = null;
			if (null == context)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key = null;
				try 
				{
					// A SecurityException is treated the same as having no saved key.
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {}
				if (key != null)
				{
					// Encoding.Default uses the machine's default code page, so the bytes for
					// non-ASCII characters depend on the system.
					lic = new sbx220w.K(Encoding.Default.GetBytes(key + "\0"));
					Cryptokeystorage obj = (Cryptokeystorage)instance;
					obj.RuntimeLicense = key;
				}
			
				if (lic != null)
					return lic;
			}
			// Always true when reached, because a non-null lic at runtime has already been
			// returned.
			if (lic == null)
			{
				string key = null;
				try 
				{
					key = sbx220w.f.S(402, type, ref ftc);
				} catch (Exception) {}
				if (key != null)
				{
					context.SetSavedLicenseKey(type, key);
				}
			}
			// Returned both after saving a newly found key and when no key was found.
			return new sbx220w.K(null);
			#pragma warning restore
		}
	}

	[ComVisible(false)]
	public class AboutCryptokeystorageTypeEditor : sbx220w.n {
		/// <summary>
		/// Delegates to the base editor's X with 402, the same number the licensing calls pass to
		/// sbx220w.f.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return X(402, context, provider, value);
		}
	}
}
