/*
 * Wraps one inventory adjustment transaction object as a designer component and forwards its
 * header fields, request and response XML, and send operations to that object. The constructor
 * creates the object, passing this component as its callback target and a shared lock object, then
 * blanks the header fields. Each public method first runs a runtime key check until one passes.
 * Properties and methods rethrow the inner object's NativeException as the component's own
 * exception type. The inner object calls back through the Fire methods, which raise the matching
 * event, optionally on a UI control's thread, and report handler exceptions back to it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms; 		
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// Component around one inventory adjustment transaction object. Properties and methods forward
	/// to that object and rethrow its NativeException as ZenviRioAdjustinventoryException.
	/// </summary>
	[DefaultEvent("OnWarning")]	
	[LicenseProvider(typeof(AdjustinventoryExtraValues))]	
	public class Adjustinventory : System.ComponentModel.Component, App.Transactions.IEventSink, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
		/// <summary>
		/// Inner transaction object, created once in the constructor. Every property, method and
		/// Fire helper reaches it, so it must exist before any of them run.
		/// </summary>
		private App.Transactions.InventoryAdjustment obj;
		/// <summary>
		/// Lock object handed to the inner object at construction. The Fire methods lock and wait
		/// on this same instance while a handler marshalled to another thread completes.
		/// </summary>
		private Object syncObj;		
		
		/// <summary>
		/// Runtime key, set from a constructor argument, the RuntimeLicense setter or the
		/// RuntimeLicense getter. Null or empty means no key has been supplied yet.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Fallback for GetHttpContext when the static httpCtx field is null; it returns null.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception while reading the context is turned into null. With null, the constructor
		/// does not take the web-hosting license branch and falls through to the final
		/// LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (httpCtx != null ? httpCtx : GetHttpContextBase());
			}
			catch {
				return null;
			}
		}

		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch. MyDispose
		/// releases it and sets the field to null.
		/// </summary>
		private System.ComponentModel.License lob = null;

		public Adjustinventory() : this(null, null) {
		}

		/// <summary>
		/// Set once a license or key check has passed. Every public method tests it and calls
		/// CheckRuntimeKey only while it is false. If that call throws, the flag stays false, so
		/// the next call checks again.
		/// </summary>
		private bool rtk_pass = false;
		public Adjustinventory(string rtk) : this(null, rtk) {
		}

		public Adjustinventory(IContainer container) : this(container, null) {
		}

		/// <summary>
		/// Registers with the container before anything else, so the container holds the component
		/// even if a later license check throws. Every other constructor chains here, passing null
		/// for any argument it lacks.
		/// </summary>
		public Adjustinventory(IContainer container, string rtk) {
			LicenseContext context;
			if (container != null) {
				container.Add(this);
			}
			try {
				this.syncObj = new object();
				// A NativeException during this setup is swallowed, so construction continues and
				// the fields keep whatever the inner object holds. The Set calls put every header
				// field at an empty string and the request mode at 0.
				this.obj = new App.Transactions.InventoryAdjustment(this, this.syncObj);
				this.obj.SetAccountListId("");
				this.obj.SetAccountFullName("");
				this.obj.SetClassListId("");
				this.obj.SetClassFullName("");
				this.obj.SetCustomerListId("");
				this.obj.SetCustomerFullName("");
				this.obj.SetMemo("");
				this.obj.SetConnectionString("");
				this.obj.SetRequestMode(0);
				this.obj.SetRefNumber("");
				this.obj.SetTxnDate("");
			}
			catch (App.Transactions.NativeException) {
			}
			// The branches are tried in order: the session-level IsLicensed check, then an
			// explicit key, then the web-hosted runtime path, then plain LicenseManager.Validate.
			// A failing CheckRuntimeKey or a failing final Validate is not caught, so it escapes
			// the constructor. Only the web-hosted branch swallows a failure.
			if (App.Transactions.ISessionCommands.IsLicensed()) {
				this.rtk_pass = true;
			}			
			else if (rtk != null) {
				this.rtk = rtk;
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				this.rtk_pass = true;
			}			
			else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// CurrentContext is process-wide, so the swap is guarded twice: by locking on the
				// LicenseManager type and by LockContext. The finally block unlocks and restores
				// the saved context even if Validate throws. Here the Validate result is not kept
				// in lob, so MyDispose has nothing to release for this path.
				lock (typeof(LicenseManager)) {
					context = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Adjustinventory), this);
					}
					catch (System.Exception) {
					}
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = context;
					}
				}
			}
			else {
				this.lob = LicenseManager.Validate(typeof(Adjustinventory), this);
			}
		}

		/// <summary>
		/// The same object must be passed to both LockContext and UnlockContext, which is why it is
		/// a single static instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Static value returned by GetHttpContext when not null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Releases the license before the inner object. Setting lob to null means a repeated call
		/// skips the license dispose.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) {
				obj.Dispose();
			}
		}

		[Category("AdjustInventory")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Browsable(false)]
		public string RuntimeLicense {
			// When no key is held, asks the key generator for one using the component type. A
			// failure there is swallowed and the getter returns an empty string. For example, with
			// rtk null and the generator throwing, the result is "".
			get {
				if ((rtk == null || rtk.Length <= 0)) {
					try {
						int val = 0;
						this.rtk = App.Transactions.LicenseKeyGenerator.GetRuntimeKey(94, typeof(Adjustinventory), ref val);
					}
					catch (System.Exception) {
					}
					return (rtk != null ? rtk : "");
				}
				return rtk;
			}
			// Null or empty input leaves the current key unchanged. The value "-" first passes the
			// length test and is stored, then is replaced with null. Setting "-" therefore clears
			// the key, and the next get tries to generate one again.
			set {
				if ((value != null && value.Length > 0))
					rtk = value; 
				if (value == "-")
					rtk = null; 
			}
		}


		/// <summary>
		/// The finally block makes base.Dispose run even when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		[ParenthesizePropertyName(true)]
		[DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
		[Editor(typeof(AboutAdjustinventoryTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns fixed text. The setter ignores the assigned value, so a designer assignment
			// has no effect.
			get {
				return "QuickBooks Integrator 2016 [Build 7240]";
			}
			set {
			}
		}

		#region Events

		/// <summary>
		/// Each event below has add and remove accessors marked Synchronized, which lock on the
		/// instance. They combine handlers into a private delegate field that the matching Fire
		/// method reads.
		/// </summary>
		public delegate void OnErrorHandler(object sender, AdjustinventoryErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add {
				this.brf = ((OnErrorHandler)(System.Delegate.Combine(this.brf, value)));
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove {
				this.brf = ((OnErrorHandler)(System.Delegate.Remove(this.brf, value)));
			}
		}
		/// <summary>
		/// Handler list for OnError. The other Fire methods also call it directly when their own
		/// handler throws.
		/// </summary>
		private OnErrorHandler brf;

		public delegate void OnSSLServerAuthenticationHandler(object sender, AdjustinventorySSLServerAuthenticationEventArgs e);
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add {
				this.brg = ((OnSSLServerAuthenticationHandler)(System.Delegate.Combine(this.brg, value)));
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove {
				this.brg = ((OnSSLServerAuthenticationHandler)(System.Delegate.Remove(this.brg, value)));
			}
		}
		/// <summary>
		/// Handler list for OnSSLServerAuthentication, read by FireSSLServerAuthentication.
		/// </summary>
		private OnSSLServerAuthenticationHandler brg;

		public delegate void OnSSLStatusHandler(object sender, AdjustinventorySSLStatusEventArgs e);
		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add {
				this.brh = ((OnSSLStatusHandler)(System.Delegate.Combine(this.brh, value)));
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove {
				this.brh = ((OnSSLStatusHandler)(System.Delegate.Remove(this.brh, value)));
			}
		}
		/// <summary>
		/// Handler list for OnSSLStatus, read by FireSSLStatus.
		/// </summary>
		private OnSSLStatusHandler brh;

		public delegate void OnStatusHandler(object sender, AdjustinventoryStatusEventArgs e);
		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add {
				this.bri = ((OnStatusHandler)(System.Delegate.Combine(this.bri, value)));
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove {
				this.bri = ((OnStatusHandler)(System.Delegate.Remove(this.bri, value)));
			}
		}
		/// <summary>
		/// Handler list for OnStatus, read by FireStatus.
		/// </summary>
		private OnStatusHandler bri;

		public delegate void OnWarningHandler(object sender, AdjustinventoryWarningEventArgs e);
		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add {
				this.brj = ((OnWarningHandler)(System.Delegate.Combine(this.brj, value)));
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove {
				this.brj = ((OnWarningHandler)(System.Delegate.Remove(this.brj, value)));
			}
		}
		/// <summary>
		/// Handler list for OnWarning, read by FireWarning.
		/// </summary>
		private OnWarningHandler brj;
		
		#endregion

		/// <summary>
		/// When set and InvokeRequired is true on the calling thread, every Fire method runs its
		/// handlers through this control's BeginInvoke instead of calling them directly.
		/// </summary>
		private System.Windows.Forms.Control invoker = null;

		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			// Both accessors go to the inner object; the component keeps no copy of the sync root.
			get {
				return obj.GetSyncRoot();
			}
			set {
				((App.Transactions.ISessionCommands)obj).SetSyncRoot(value);
			}
		}

		/// <summary>
		/// Does nothing when no OnError handler is attached. In the marshalled path it holds
		/// syncObj, polls IsCompleted with 10-unit waits, then calls EndInvoke, which rethrows a
		/// handler exception. A handler exception becomes a NativeException with code -1 and goes
		/// to ReportError. Unlike the other Fire methods, this one does not raise OnError again for
		/// its own handler's failure.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			AdjustinventoryErrorEventArgs args;
			System.IAsyncResult res;
			App.Transactions.NativeException e;
			if (brf != null) {
				args = new AdjustinventoryErrorEventArgs();
				args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				args._ErrorCode = errorCode;
				args._Description = description;
				try {
					if ((invoker != null && invoker.InvokeRequired)) {
						// The lock is held for the whole wait, and SyncUtility.Wait receives the
						// same object.
						lock (this.syncObj = this.syncObj) {
							res = invoker.BeginInvoke(brf, new object[] {this, args });
							while (!res.IsCompleted) {
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(res);
						}
					}
					else {
						brf(this, args);
					}
				}
				catch (System.Exception ex) {
					// The handler's message is kept after the prefix, so the report still carries
					// the original text.
					e = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(e);
				}
			}
		}

		/// <summary>
		/// The accept array is an in/out flag and must have at least one element, because element 0
		/// is read into the args and written back afterward. For example, if accept[0] is false and
		/// a handler sets Accept to true, accept[0] is true on return.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			AdjustinventorySSLServerAuthenticationEventArgs args;
			System.IAsyncResult res;
			App.Transactions.NativeException e;
			AdjustinventoryErrorEventArgs ex;
			if (brg != null) {
				args = new AdjustinventorySSLServerAuthenticationEventArgs();
				args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				args._CertEncodedB = certEncoded;
				args._CertSubject = certSubject;
				args._CertIssuer = certIssuer;
				args._Status = status;
				// With an empty array this indexing throws before any handler runs, and the
				// exception is not caught here.
				args._Accept = accept[0];
				try {
					if ((invoker != null && invoker.InvokeRequired)) {
						lock (this.syncObj = this.syncObj) {
							res = invoker.BeginInvoke(brg, new object[] {this, args });
							while (!res.IsCompleted) {
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(res);
						}
					}
					else {
						brg(this, args);
					}
				}
				catch (System.Exception e_loc0) {
					// On a handler failure, OnError is raised directly on the current thread, not
					// through the invoker, and then the error is reported to the inner object.
					e = new App.Transactions.NativeException(e_loc0, -1, "External application error: " + e_loc0.Message);
					if (brf != null) {
						ex = new AdjustinventoryErrorEventArgs();
						ex._ErrorCode = e.GetErrorCode();
						ex._Description = e.GetDescription();
						brf(this, ex);
					}
					obj.ReportError(e);
				}
				// The write-back sits after the try/catch, so whatever the handler set before
				// throwing is still returned to the caller.
				accept[0] = args._Accept;
			}
		}

		/// <summary>
		/// Same dispatch as FireStatus, but it carries the secure-connection progress message, and
		/// only when an OnSSLStatus handler is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			AdjustinventorySSLStatusEventArgs args;
			System.IAsyncResult res;
			App.Transactions.NativeException e;
			AdjustinventoryErrorEventArgs ex;
			if (brh != null) {
				args = new AdjustinventorySSLStatusEventArgs();
				args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				args._Message = message;
				try {
					if ((invoker != null && invoker.InvokeRequired)) {
						lock (this.syncObj = this.syncObj) {
							res = invoker.BeginInvoke(brh, new object[] {this, args });
							while (!res.IsCompleted) {
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(res);
						}
					}
					else {
						brh(this, args);
					}
				}
				catch (System.Exception e_loc0) {
					e = new App.Transactions.NativeException(e_loc0, -1, "External application error: " + e_loc0.Message);
					if (brf != null) {
						ex = new AdjustinventoryErrorEventArgs();
						ex._ErrorCode = e.GetErrorCode();
						ex._Description = e.GetDescription();
						brf(this, ex);
					}
					obj.ReportError(e);
				}
			}
		}

		/// <summary>
		/// Raises OnStatus with the message, only when a handler is attached. A handler exception
		/// is passed to OnError as code -1 and then reported to the inner object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			AdjustinventoryStatusEventArgs args;
			System.IAsyncResult res;
			App.Transactions.NativeException e;
			AdjustinventoryErrorEventArgs ex;
			if (bri != null) {
				args = new AdjustinventoryStatusEventArgs();
				args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				args._Message = message;
				try {
					if ((invoker != null && invoker.InvokeRequired)) {
						lock (this.syncObj = this.syncObj) {
							res = invoker.BeginInvoke(bri, new object[] {this, args });
							while (!res.IsCompleted) {
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(res);
						}
					}
					else {
						bri(this, args);
					}
				}
				catch (System.Exception e_loc0) {
					e = new App.Transactions.NativeException(e_loc0, -1, "External application error: " + e_loc0.Message);
					if (brf != null) {
						ex = new AdjustinventoryErrorEventArgs();
						ex._ErrorCode = e.GetErrorCode();
						ex._Description = e.GetDescription();
						brf(this, ex);
					}
					obj.ReportError(e);
				}
			}
		}

		/// <summary>
		/// Raises OnWarning with the code and description. It uses the same marshalling and failure
		/// path as the other Fire methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			AdjustinventoryWarningEventArgs args;
			System.IAsyncResult res;
			App.Transactions.NativeException e;
			AdjustinventoryErrorEventArgs ex;
			if (brj != null) {
				args = new AdjustinventoryWarningEventArgs();
				args.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				args._Code = code;
				args._Description = description;
				try {
					if ((invoker != null && invoker.InvokeRequired)) {
						lock (this.syncObj = this.syncObj) {
							res = invoker.BeginInvoke(brj, new object[] {this, args });
							while (!res.IsCompleted) {
								App.Transactions.SyncUtility.Wait(syncObj, 10);
							}
							invoker.EndInvoke(res);
						}
					}
					else {
						brj(this, args);
					}
				}
				catch (System.Exception e_loc0) {
					e = new App.Transactions.NativeException(e_loc0, -1, "External application error: " + e_loc0.Message);
					if (brf != null) {
						ex = new AdjustinventoryErrorEventArgs();
						ex._ErrorCode = e.GetErrorCode();
						ex._Description = e.GetDescription();
						brf(this, ex);
					}
					obj.ReportError(e);
				}
			}
		}

		#region Properties
		[Category("AdjustInventory")]
		[Description("Number of adjustments for this transaction.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public nsoftware.ZenviRio.AdjustmentList Adjustments {
			// A new list wrapper is built on every read. Its NativeException is rethrown as
			// ZenviRioException, not the component-specific type the other properties use.
			get {
				try {
					return new nsoftware.ZenviRio.AdjustmentList(obj.GetLines(), false);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioException(e);
				}
			}
		}

		/// <summary>
		/// This and each property below forward both accessors to the inner object. Only
		/// NativeException is rewrapped; any other exception, such as a failed cast, passes through
		/// unchanged. Each Id and Name pair maps to separate list-id and full-name fields on the
		/// inner object.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("Reference to account from which funds are being drawn.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string AccountId {
			get {
				try {
					return obj.GetAccountListId();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetAccountListId(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("Reference to account from which funds are being drawn.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string AccountName {
			get {
				try {
					return obj.GetAccountFullName();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetAccountFullName(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("Reference to the class of the Inventory Adjustment.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string ClassId {
			get {
				try {
					return obj.GetClassListId();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetClassListId(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("Reference to the class of the Inventory Adjustment.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string ClassName {
			get {
				try {
					return obj.GetClassFullName();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetClassFullName(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("A reference to the customer or customer job.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string CustomerId {
			get {
				try {
					return obj.GetCustomerListId();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetCustomerListId(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("A reference to the customer or customer job.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string CustomerName {
			get {
				try {
					return obj.GetCustomerFullName();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetCustomerFullName(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("Memo to appear on internal reports only.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string Memo {
			get {
				try {
					return obj.GetMemo();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetMemo(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		/// <summary>
		/// The getter reads through an AccountingConnection cast, while the setter calls the inner
		/// object directly.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string QBConnectionString {
			get {
				try {
					return ((App.Transactions.AccountingConnection)obj).GetConnectionString();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetConnectionString(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		/// <summary>
		/// The getter and setter use different inner calls, GetRequestXml2 and SetRequestXml. Code
		/// should not assume a value read back matches the one written.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("The request aggregate.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public  string QBRequestAggregate {
			get {
				try {
					return obj.GetRequestXml2();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetRequestXml(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		/// <summary>
		/// Read through an AccountingConnection cast and written directly, like QBConnectionString.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public  string QBRequestId {
			get {
				try {
					return ((App.Transactions.AccountingConnection)obj).GetMessageSetId();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetMessageSetId(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		/// <summary>
		/// The getter casts the inner int to the enum. An int with no matching member still
		/// converts without error. The setter passes the enum's underlying int.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("Defines whether the request is made online or stored offline.")]
		[DefaultValue(AdjustinventoryQBRequestModes.rmOnline)]
		[Browsable(true)]
		public  AdjustinventoryQBRequestModes QBRequestMode {
			get {
				try {
					return (AdjustinventoryQBRequestModes)((App.Transactions.QbRequestBase)obj).GetRequestMode();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetRequestMode((int)value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		/// <summary>
		/// Setting this does not store the string. It hands the text to ProcessResponseXml, so
		/// assignment acts as a way to load a response.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public  string QBResponseAggregate {
			get {
				try {
					return ((App.Transactions.QbRequestBase)obj).GetResponseXml();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.ProcessResponseXml(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("The version of QBXML used in the outgoing message.")]
		[DefaultValue("3.0")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public  string QBXMLVersion {
			get {
				try {
					return obj.GetQbxmlVersion();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetQbxmlVersion(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		/// <summary>
		/// Read-only; the value comes from the inner object's transaction id.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("An alphanumerical identifier generated by the server.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		public  string RefId {
			get {
				try {
					return obj.GetTxnId();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		[Category("AdjustInventory")]
		[Description("Reference number for the transaction.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string RefNumber {
			get {
				try {
					return obj.GetRefNumber();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetRefNumber(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		/// <summary>
		/// The getter reads GetTransactionDate and the setter writes SetTxnDate.
		/// </summary>
		[Category("AdjustInventory")]
		[Description("Date of transaction.")]
		[DefaultValue("")]
		[Browsable(true)]
		public  string TransactionDate {
			get {
				try {
					return obj.GetTransactionDate();
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
			set {
				try {
					obj.SetTxnDate(value);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}
		#endregion


		/// <summary>
		/// This runtime key gate repeats at the start of every method below. CheckRuntimeKey uses
		/// the stored rtk, and the flag is set only after it returns without throwing. SendAdd runs
		/// only after the gate.
		/// </summary>
		public void Add() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendAdd();
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// After the key gate, calls the inner object's VoidTransaction.
		/// </summary>
		public void Cancel() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.VoidTransaction();
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Returns the inner object's answer for the given request id, after the key gate.
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				return obj.CheckRequestStatus(requestId);
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Closes the inner object's connection after the key gate.
		/// </summary>
		public void CloseQBConnection() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.CloseConnection();
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Only the exact, case-sensitive string "NodeID" is answered from ConfigDefaults; that
		/// call's exceptions are not rewrapped. Any other string goes to the inner object's Config,
		/// and its NativeException is rethrown as the component exception.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") {
				return App.Transactions.ConfigDefaults.GetNodeId();
			}
			else {
				try {
					return ((App.Transactions.ISessionCommands)obj).Config(configurationString);
				}
				catch (App.Transactions.NativeException e) {
					throw new ZenviRioAdjustinventoryException(e);
				}
			}
		}

		public void Delete() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendQuery();
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Passes the id to SendGet after the key gate.
		/// </summary>
		public void Get(string id) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.SendGet(id);
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Looks the field up by name through FindCustomFieldValue.
		/// </summary>
		public string GetCustomField(string fieldName) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				return obj.FindCustomFieldValue(fieldName);
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Feeds the XML to ProcessResponse. This differs from the QBResponseAggregate setter,
		/// which uses ProcessResponseXml.
		/// </summary>
		public void ImportQBXML(string XMLData) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.ProcessResponse(XMLData);
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Opens the inner object's connection after the key gate.
		/// </summary>
		public void OpenQBConnection() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.OpenConnection();
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Calls ResetResponse on the inner object. The component itself keeps no response state to
		/// clear.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.ResetResponse();
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}

		/// <summary>
		/// Stores the name and value pair through the inner object's SetCustomField.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.CheckRuntimeKey(94, typeof(Adjustinventory), rtk);
				rtk_pass = true;
			}
			try {
				obj.SetCustomField(fieldName, fieldValue);
			}
			catch (App.Transactions.NativeException e) {
				throw new ZenviRioAdjustinventoryException(e);
			}
		}
    }

}
