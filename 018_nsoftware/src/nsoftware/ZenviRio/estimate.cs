/*
 * Wraps a native estimate object in a designer-friendly component whose settable properties, reads
 * and commands all forward to one inner `_base` instance. Failures from `_base` are rethrown as
 * wrapper exceptions. The constructor builds `_base` with a shared lock object, seeds every field
 * to an empty or default value, and then checks the license in one of four ways. When that check
 * does not set `rtk_pass`, the first public method called repeats it with the stored runtime key.
 * Callbacks from `_base` arrive through the Fire methods. These raise the matching public event,
 * either directly or marshalled onto the `InvokeThrough` control. Any exception a handler throws
 * goes back to `_base` through `ReportError` instead of escaping.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Reflection.Emit;
using System.Web;
using App.Transactions;

namespace nsoftware.ZenviRio {
    /// <summary>
    /// Component wrapper around App.Transactions.Estimate. Properties and methods forward to _base
    /// and turn NativeException into ZenviRioEstimateException. The LicenseProvider attribute tells
    /// LicenseManager.Validate which provider checks this type.
    /// </summary>
    [DefaultEvent("OnWarning")]
    [LicenseProvider(typeof(nsoftware.ZenviRio.EstimateExtraValues))]
    public class Estimate : System.ComponentModel.Component, App.Transactions.IEstimateEvents, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
        #region Member Fields

        /// <summary>
        /// Fallback for `GetHttpContext` when `httpCtx` is null; it returns null, so in that case
        /// `GetHttpContext` also yields null.
        /// </summary>
        private static object GetHttpContextBase() {
			return null;
        }

		/// <summary>
		/// Returns the cached `httpCtx` if one is set, otherwise the fallback. Any exception is
		/// turned into null, so callers only ever see an object or null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

        /// <summary>
        /// The inner estimate that holds all field values and does the actual work; it is created
        /// in the constructor and disposed in `MyDispose`.
        /// </summary>
        private App.Transactions.Estimate _base;
        /// <summary>
        /// Lock shared with `_base` and used by the Fire methods while they wait on a marshalled
        /// event. It is created before `_base` because `_base` receives it in its constructor.
        /// </summary>
        private object syncObj;

        #endregion

        #region Runtime/Design License Validation

        /// <summary>
        /// Runtime key given to the constructor or to `RuntimeLicense`. `RuntimeLicense` may fill
        /// it lazily, and the public methods validate it when `rtk_pass` is false.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Static and read only by `GetHttpContext`; while it is null, `GetHttpContext` falls back
        /// to `GetHttpContextBase`.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>
        /// License returned by `LicenseManager.Validate` in the constructor's last branch;
        /// `MyDispose` disposes it and clears it.
        /// </summary>
        private License lob = null;
        /// <summary>
        /// Token passed to `LicenseManager.LockContext` and `UnlockContext`; the same object must
        /// be used for both calls.
        /// </summary>
        private static readonly object licenseManagerLock = new object();

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Every constructor overload funnels into the two-argument one, passing null for whatever
        /// container or key is not supplied.
        /// </summary>
        public Estimate() : this((System.ComponentModel.IContainer)null, (string)null) { }

        public Estimate(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }
        
        public Estimate(System.ComponentModel.IContainer container) : this(container, (string)null) { }

		/// <summary>
		/// Set once a license check has succeeded. While false, every public method validates
		/// `this.rtk` before doing its work.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Registers with the container first, then builds `_base`, then checks the license. A
		/// failed license check throws from here, after `_base` already exists.
		/// </summary>
		public Estimate(System.ComponentModel.IContainer container, string rtk) {
            if (container != null) 
                container.Add(this);
            
			// Seeds every field of `_base` with an empty string, plus `IsActive` true and online
			// request mode. A `NativeException` in any setter ends the seeding at that point and
			// is swallowed, so construction still goes on to the license check.
			try {
                // Initialize syncObj
                this.syncObj = new object();

				// Base-class stuff...
				this._base = new App.Transactions.Estimate(this, this.syncObj);
                this._base.SetBillingAddress("");
                this._base.SetCustomerListId("");
                this._base.SetCustomerMessageId("");
                this._base.SetCustomerMessageName("");
                this._base.SetCustomerName("");
                this._base.SetDueDate("");
                this._base.SetIsActive(true);
                this._base.SetMemo("");
                this._base.SetPoNumber("");
                this._base.SetConnectionString("");
                // The enum value is passed as an int; `QBRequestMode` casts it back the same way.
                this._base.SetRequestMode((int) nsoftware.ZenviRio.EstimateQBRequestModes.rmOnline);
                this._base.SetRefNumber("");
                this._base.SetSalesRepListId("");
                this._base.SetSalesRepFullName("");
                this._base.SetTaxItemId("");
                this._base.SetTaxItemFullName("");
                this._base.SetTermsListId("");
                this._base.SetTermsFullName("");
                this._base.SetTransactionDate("");
			}
			catch (App.Transactions.NativeException) {
			}
            
            // rtk validation
			if (App.Transactions.ISessionCommands.IsLicensePreverified()) {
				// A preverified license skips all key handling, so the public methods never
				// validate `this.rtk`.
				rtk_pass = true;
			}
			else if (rtk != null) {
                // The key is stored before it is validated, so `RuntimeLicense` returns it even if
                // the validation that follows throws.
                this.rtk = rtk;
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) rtk);
				// Only reached if `ValidateRuntimeKey` returns normally, so an invalid key leaves
				// `rtk_pass` false.
				rtk_pass = true;
			}
            else if (Estimate.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // Locks on the `LicenseManager` type so that the swap, validate and restore of the
                // global `CurrentContext` below cannot interleave with another block that locks on
                // the same type.
                lock(typeof(System.ComponentModel.LicenseManager)) {
                    // Saved so the `finally` block can restore the process-wide context, whatever
                    // `Validate` did.
                    System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        try {
                            // Validation in this branch runs under a different license context.
                            // Any exception, including a failed `Validate`, is swallowed, and
                            // `rtk_pass` stays false. The first public method call then validates
                            // `this.rtk`, which is null unless `RuntimeLicense` was set.
                            System.ComponentModel.LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
                            // License locks are not necessary, but help ensure this code
                            // never gets run within the context of the Visual Studio Designer.
                            System.ComponentModel.LicenseManager.LockContext(Estimate.licenseManagerLock);
                            // Validate() must run within Runtimetime license context for ASP.NET apps to work..
                            System.ComponentModel.LicenseManager.Validate(typeof(Estimate), this);
                        }
                        catch (System.Exception) {
                        }
                    }
                    finally {
                        // Undoes the lock and the context swap even when validation failed, so
                        // later `LicenseManager` users see the original context.
                        System.ComponentModel.LicenseManager.UnlockContext(Estimate.licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = oldContext;
                    }
                }
            } 
            else {
                    // The standard component path: `LicenseManager.Validate` throws a
                    // `LicenseException` when no valid license is found, so that failure
                    // propagates out of the constructor. On success the license is kept in `lob`
                    // for disposal.
                    this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Estimate), this);
            }            
       }

        //Dispose is Handled here...
        private void MyDispose() {
			// Frees the license before `_base` and nulls `lob`, so a second call does not dispose
			// it again. `_base` is not nulled, so a repeated call disposes it again.
			if (this.lob != null)
			{
				this.lob.Dispose();
				this.lob = null;
			}

            // The null check guards against `_base` never having been assigned.
            if (this._base != null)
                this._base.Dispose();
        }
        #endregion

        #region RuntimeLicense Property
		[Category("Estimate")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Browsable(false)]
		public string RuntimeLicense {
			// Returns a non-empty stored key as is. Otherwise it asks `GetRuntimeKey` for one and
			// caches the result in `rtk`.
			get {
				if ((this.rtk != null) && (this.rtk.Length > 0)) return this.rtk;
				try {
					int size = 0;	                // We don't need to do anything with the ref parameter here..
					// The size returned through the ref argument is ignored; only the key string
					// is used.
					rtk = LicenseKeyGenerator.GetRuntimeKey(62, typeof(Estimate), ref size);
				}
				catch (System.Exception) {}
				// If generation threw or produced null, callers get an empty string, never null.
				return rtk == null ? "" : rtk;
			}
			// Null or empty values leave the key unchanged, while "-" clears it. For "-", the
			// first test stores "-" because it is non-empty, and the second then sets `rtk` to
			// null. The next get therefore tries to generate a key.
			set {
				if ((value != null) && (value.Length > 0)) rtk = value;
				if ((value == "-")) rtk = null;
			}
		}

        #endregion RuntimeLicense Property

        /// <summary>
        /// The `finally` block makes sure the base `Component` disposal runs even if freeing the
        /// license or `_base` throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                this.MyDispose();
            } finally {
                base.Dispose(disposing);
            }
        }

        #region Properties

        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("QuickBooks Integrator 2016 - www.integrator.example")]
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutEstimateTypeEditor), typeof(UITypeEditor))]
        public string About {
            // The getter always returns the same constant. The empty setter lets designers write
            // the property back without error and without effect.
            get { return "QuickBooks Integrator 2016 [Build 7240]"; }
            set {}
        }

        #endregion

		#region Events

		/// <summary>
		/// These five events are raised only by the matching Fire methods below, which `_base`
		/// calls. Each Fire method does nothing while its event has no subscribers.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
        public delegate void OnErrorHandler(object sender, EstimateErrorEventArgs e);

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
        public delegate void OnSSLServerAuthenticationHandler(object sender, EstimateSSLServerAuthenticationEventArgs e);

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
        public delegate void OnSSLStatusHandler(object sender, EstimateSSLStatusEventArgs e);

		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus;
        public delegate void OnStatusHandler(object sender, EstimateStatusEventArgs e);

		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning;
        public delegate void OnWarningHandler(object sender, EstimateWarningEventArgs e);
        
        #endregion

        #region InvokeControl Property

        /// <summary>
        /// When this control needs invoking, that is, when the caller is not on its thread, the
        /// Fire methods post events to it instead of calling handlers directly.
        /// </summary>
        private Control invoker;
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public Control InvokeThrough {
            get { return this.invoker;  }
            set { this.invoker = value; }
        }

        #endregion InvokeControl

        #region SyncRoot Property

        /// <summary>
        /// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        /// <value>An object that can be used to synchronize access to this component.</value>
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SyncRoot {
            get {
                // Both accessors go to `_base`, so the lock object lives in `_base` rather than in
                // this wrapper.
                return this._base.GetSyncRoot();
            }
            set {
                ((App.Transactions.ISessionCommands)this._base).SetSyncRoot(value);
            }
        }

        #endregion SyncRoot

        #region Event wrappers

        /// <summary>
        /// Raises `OnError`. Unlike the other Fire methods, its `catch` does not raise `OnError`
        /// again, because the handler that failed is `OnError` itself. The failure goes only to
        /// `ReportError`.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description) {
            // Nothing is built or marshalled when no handler is attached.
            if (this.OnError != null) {
                EstimateErrorEventArgs e = new EstimateErrorEventArgs();
                // Every event argument object gets the current charset from `_base` along with the
                // event data.
                e.Charset = ((App.Transactions.ISessionCommands)this._base).GetCharset();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    // Cross-thread case: the delegate is posted to the control's thread, and this
                    // thread polls until it has finished. Without `InvokeThrough` set, or on the
                    // control's own thread, the handler runs inline.
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            // Holds `syncObj` for the whole wait. `SyncUtility.Wait` is called
                            // with a 10 as its second argument on each pass until `IsCompleted`.
                            // `EndInvoke` then collects the result, and any exception it raises is
                            // handled by the `catch` below.
                            IAsyncResult asyncResult = invoker.BeginInvoke(this.OnError, new object[] {this, e});
                            while (!asyncResult.IsCompleted)
                                App.Transactions.SyncUtility.Wait(syncObj, 10);
                            invoker.EndInvoke(asyncResult);
                        }
                    }
                    else {
                        // Inline call on the current thread; the handler's exceptions fall into
                        // the same `catch`.
                        this.OnError(this, e);
                    }
                }
                catch (System.Exception ex) { // Catch any exceptions during eventing to prevent external shutdown...
                    // Wraps the handler's exception with code -1 and a message prefixed "External
                    // application error: ". It is handed to `_base` rather than thrown, so a
                    // faulty handler never unwinds into the caller of `FireError`.
                    App.Transactions.NativeException xEx = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
                    this._base.ReportError(xEx);                   
                }                
            }
        }

        /// <summary>
        /// Raises `OnSSLServerAuthentication` and passes the handler's accept decision back through
        /// `accept[0]`. The caller must supply an array of at least one element.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (this.OnSSLServerAuthentication != null) {
                EstimateSSLServerAuthenticationEventArgs e = new EstimateSSLServerAuthenticationEventArgs();
                e.Charset = ((App.Transactions.ISessionCommands)this._base).GetCharset();
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                // Seeds the event with the incoming decision, so a handler that does not touch
                // `Accept` leaves it as it was.
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult asyncResult = invoker.BeginInvoke(this.OnSSLServerAuthentication, new object[] {this, e});
                            while (!asyncResult.IsCompleted)
                                App.Transactions.SyncUtility.Wait(syncObj, 10);
                            invoker.EndInvoke(asyncResult);
                        }
                    }
                    else {
                        this.OnSSLServerAuthentication(this, e);
                    }
                }
                catch (System.Exception ex) { // Catch any exceptions during eventing to prevent external shutdown...
                    App.Transactions.NativeException xEx = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
                    // For this and the remaining Fire methods, a failing handler is first reported
                    // through `OnError`, called directly here, and then to `_base`. An exception
                    // thrown by that `OnError` call is not caught here.
                    if (this.OnError != null) {
                        EstimateErrorEventArgs errEvent = new EstimateErrorEventArgs();
                        errEvent._ErrorCode = xEx.GetErrorCode();
                        errEvent._Description = xEx.GetDescription();
                        this.OnError(this, errEvent);
                    }
                    this._base.ReportError(xEx);                   
                }
                // Written back after the `try`/`catch`, so the decision is returned even when the
                // handler threw. Whatever `Accept` held at that moment is used.
                accept[0] = e._Accept;
            }
        }

        /// <summary>
        /// Raises `OnSSLStatus` with a progress message. It uses the same marshalling and error
        /// routing as `FireSSLServerAuthentication`, with no value to return.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string message) {
            if (this.OnSSLStatus != null) {
                EstimateSSLStatusEventArgs e = new EstimateSSLStatusEventArgs();
                e.Charset = ((App.Transactions.ISessionCommands)this._base).GetCharset();
                e._Message = message;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult asyncResult = invoker.BeginInvoke(this.OnSSLStatus, new object[] {this, e});
                            while (!asyncResult.IsCompleted)
                                App.Transactions.SyncUtility.Wait(syncObj, 10);
                            invoker.EndInvoke(asyncResult);
                        }
                    }
                    else {
                        this.OnSSLStatus(this, e);
                    }
                }
                catch (System.Exception ex) { // Catch any exceptions during eventing to prevent external shutdown...
                    App.Transactions.NativeException xEx = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
                    if (this.OnError != null) {
                        EstimateErrorEventArgs errEvent = new EstimateErrorEventArgs();
                        errEvent._ErrorCode = xEx.GetErrorCode();
                        errEvent._Description = xEx.GetDescription();
                        this.OnError(this, errEvent);
                    }
                    this._base.ReportError(xEx);                   
                }
            }
        }

        /// <summary>
        /// Raises `OnStatus` with a progress message. It uses the same dispatch and error handling
        /// as `FireSSLStatus`.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireStatus(string message) {
            if (this.OnStatus != null) {
                EstimateStatusEventArgs e = new EstimateStatusEventArgs();
                e.Charset = ((App.Transactions.ISessionCommands)this._base).GetCharset();
                e._Message = message;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult asyncResult = invoker.BeginInvoke(this.OnStatus, new object[] {this, e});
                            while (!asyncResult.IsCompleted)
                                App.Transactions.SyncUtility.Wait(syncObj, 10);
                            invoker.EndInvoke(asyncResult);
                        }
                    }
                    else {
                        this.OnStatus(this, e);
                    }
                }
                catch (System.Exception ex) { // Catch any exceptions during eventing to prevent external shutdown...
                    App.Transactions.NativeException xEx = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
                    if (this.OnError != null) {
                        EstimateErrorEventArgs errEvent = new EstimateErrorEventArgs();
                        errEvent._ErrorCode = xEx.GetErrorCode();
                        errEvent._Description = xEx.GetDescription();
                        this.OnError(this, errEvent);
                    }
                    this._base.ReportError(xEx);                   
                }
            }
        }

        /// <summary>
        /// Raises `OnWarning` with a code and description. It is the component's default event, set
        /// by the `DefaultEvent` attribute.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireWarning(int code, string description) {
            if (this.OnWarning != null) {
                EstimateWarningEventArgs e = new EstimateWarningEventArgs();
                e.Charset = ((App.Transactions.ISessionCommands)this._base).GetCharset();
                e._Code = code;
                e._Description = description;
                try {
                    if (invoker != null && invoker.InvokeRequired) {
                        lock(syncObj) {
                            IAsyncResult asyncResult = invoker.BeginInvoke(this.OnWarning, new object[] {this, e});
                            while (!asyncResult.IsCompleted)
                                App.Transactions.SyncUtility.Wait(syncObj, 10);
                            invoker.EndInvoke(asyncResult);
                        }
                    }
                    else {
                        this.OnWarning(this, e);
                    }
                }
                catch (System.Exception ex) { // Catch any exceptions during eventing to prevent external shutdown...
                    App.Transactions.NativeException xEx = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
                    if (this.OnError != null) {
                        EstimateErrorEventArgs errEvent = new EstimateErrorEventArgs();
                        errEvent._ErrorCode = xEx.GetErrorCode();
                        errEvent._Description = xEx.GetDescription();
                        this.OnError(this, errEvent);
                    }
                    this._base.ReportError(xEx);                   
                }
            }
        }

		#endregion Event wrappers

        #region Properties (Public)

		[Category("Estimate")]
		[Description("Collection of line items.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public EstimateItemList LineItems {
            get { 
			    try {
			    	// Each read builds a new wrapper over _base's list, so two reads are not the
			    	// same object. Failures surface as ZenviRioException here, unlike the scalar
			    	// properties, which throw ZenviRioEstimateException.
			    	return new EstimateItemList(this._base.GetLineItems(), false);
			    }
			    catch(App.Transactions.NativeException e) {
                    throw new ZenviRioException(e);
			    }
            }
        }
		[Category("Estimate")]
		[Description("Information used to reference a transaction that is linked to the existing transaction.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public LinkedTransactionList LinkedTxns {
            get { 
			    try {
			    	// Like LineItems, this returns a fresh wrapper on each read and throws
			    	// ZenviRioException rather than ZenviRioEstimateException.
			    	return new LinkedTransactionList(this._base.GetLinkedTransactions(), true);
			    }
			    catch(App.Transactions.NativeException e) {
                    throw new ZenviRioException(e);
			    }
            }
        }
		[Category("Estimate")]
		[Description("Amount of transaction.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		public string Amount {
			// Read-only. The value comes from `_base.TotalAmount()` as a string, and this wrapper
			// does no numeric parsing.
			get {
				try {
					return this._base.TotalAmount();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
		}
		[Category("Estimate")]
		[Description("Address to bill to.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string BillingAddress {
			// This property and the string properties that follow each forward straight to one
			// getter and one setter on `_base`. The only added behaviour is converting
			// `NativeException` into `ZenviRioEstimateException`, and none of them check the
			// license.
			get {
				try {
					return this._base.GetBillingAddress();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetBillingAddress(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("A reference to the customer or customer job.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string CustomerId {
			// The getter reads `GetCustomerId`, but the setter writes `SetCustomerListId`, the
			// same setter the constructor seeds with an empty string.
			get {
				try {
					return this._base.GetCustomerId();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetCustomerListId(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Reference to message to appear to customer.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string CustomerMessageId {
			get {
				try {
					return this._base.GetCustomerMessageId();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetCustomerMessageId(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Reference to message to appear to customer.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string CustomerMessageName {
			get {
				try {
					return this._base.GetCustomerMessageName();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetCustomerMessageName(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("A reference to the customer or customer job.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string CustomerName {
			get {
				try {
					return this._base.GetCustomerName();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetCustomerName(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Date when payment is due.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string DueDate {
			get {
				try {
					return this._base.GetDueDate();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetDueDate(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Whether or not entity is active.")]
		[DefaultValue(true)]
		[Browsable(true)]
		public bool IsActive {
			get {
				try {
					// Defaults to true, matching both the `DefaultValue` attribute and the value
					// the constructor sets.
					return this._base.IsActive();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetIsActive(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Memo to appear on internal reports only.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Memo {
			get {
				try {
					return this._base.GetMemo();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetMemo(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("P.O. number.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string PONumber {
			get {
				try {
					return this._base.PoNumber();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetPoNumber(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string QBConnectionString {
			get {
				try {
					// Reads through the `AccountingConnection` view of `_base` but writes through
					// `_base` directly. The same pairing is used by `QBRequestId` and
					// `QBXMLVersion`.
					return ((App.Transactions.AccountingConnection)this._base).GetConnectionString();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetConnectionString(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("The request aggregate.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string QBRequestAggregate {
			get {
				try {
					// The getter reads `GetRequestXml2` while the setter calls `SetRequestXml`, so
					// a value read back is whatever `_base` produces, not necessarily the string
					// that was set.
					return ((App.Transactions.QbRequestBase)this._base).GetRequestXml2();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetRequestXml(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string QBRequestId {
			get {
				try {
					// Identifier of the next outgoing message set, held by `_base`.
					return ((App.Transactions.AccountingConnection)this._base).GetMessageSetId();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetMessageSetId(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Defines whether the request is made online or stored offline.")]
		[DefaultValue(EstimateQBRequestModes.rmOnline)]
		[Browsable(true)]
		public EstimateQBRequestModes QBRequestMode {
			get {
				try {
					// Converts the int from `_base` straight to the enum. An int outside the
					// enum's members passes through unchecked, and the setter likewise sends any
					// enum value as its int.
					return (nsoftware.ZenviRio.EstimateQBRequestModes) ((App.Transactions.QbRequestBase)this._base).GetRequestMode();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetRequestMode((int) value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string QBResponseAggregate {
			get {
				try {
					// Returns the last response held by `_base`.
					return this._base.GetResponseXml();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    // Setting this property does not just store text: it hands the string to
				    // `ProcessResponseXml`, which can change the other fields. Malformed input
				    // surfaces as `ZenviRioEstimateException`.
				    this._base.ProcessResponseXml(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("The version of QBXML used in the outgoing message.")]
		[DefaultValue("3.0")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string QBXMLVersion {
			get {
				try {
					// The `DefaultValue` attribute says "3.0", but the value actually returned is
					// whatever `_base` reports.
					return ((App.Transactions.AccountingConnection)this._base).GetQbxmlVersion();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetQbxmlVersion(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("An alphanumerical identifier generated by the server.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		public string RefId {
			get {
				try {
					// Read-only; exposes `_base.GetTxnId()` under the name `RefId`.
					return this._base.GetTxnId();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
		}
		[Category("Estimate")]
		[Description("Reference number for the transaction.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string RefNumber {
			get {
				try {
					return this._base.GetRefNumber();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetRefNumber(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Reference to (initials of) sales rep.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string SalesRepId {
			get {
				try {
					return this._base.GetSalesRepId();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetSalesRepListId(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Reference to (initials of) sales rep.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string SalesRepName {
			get {
				try {
					return this._base.GetSalesRepName();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetSalesRepFullName(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Total amount of sales tax.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		public string SalesTaxTotal {
			get {
				try {
					return this._base.GetSalesTaxTotal();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
		}
		[Category("Estimate")]
		[Description("Gross subtotal; doesn't count taxes/amount already paid.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(true)]
		public string Subtotal {
			get {
				try {
					// Read-only, like `SalesTaxTotal` and `Amount`; all three are set only by
					// `_base`.
					return this._base.Subtotal();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
		}
		[Category("Estimate")]
		[Description("Reference to detailed taxation information.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TaxItemId {
			get {
				try {
					return this._base.GetTaxItemId();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetTaxItemId(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Reference to detailed taxation information.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TaxItemName {
			get {
				try {
					return this._base.GetTaxItemName();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetTaxItemFullName(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Reference to terms of payment.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TermsId {
			get {
				try {
					return this._base.GetTermsId();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetTermsListId(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Reference to terms of payment.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TermsName {
			get {
				try {
					return this._base.GetTermsName();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetTermsFullName(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}
		[Category("Estimate")]
		[Description("Date of transaction.")]
		[DefaultValue("")]
		[Browsable(true)]
		public string TransactionDate {
			get {
				try {
					return this._base.GetTransactionDate();
				}
				catch(App.Transactions.NativeException e) {
					throw new ZenviRioEstimateException(e);
				}
			}
			set {
			    try {
				    this._base.SetTransactionDate(value);
			    }
			    catch(App.Transactions.NativeException e) {
				    throw new ZenviRioEstimateException(e);
			    }
			}
		}

		/// <summary>
		/// Every public method starts with the same deferred license check. If `rtk_pass` is false,
		/// it validates `this.rtk` and sets the flag only once validation returns. A failed check
		/// therefore throws from the method and is retried on the next call.
		/// </summary>
		public void Add() {
			// The check runs before the `try` block, so a license failure is not converted into
			// `ZenviRioEstimateException`.
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				// Sends the current field values to `_base` as an add request.
				this._base.SendAdd();
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Passes the caller's request id to `_base` and returns its status string unchanged.
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this._base.CheckRequestStatus(requestId);
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Closes the connection held by `_base`; `OpenQBConnection` is its counterpart.
		/// </summary>
		public void CloseQBConnection() {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.CloseConnection();
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Passes a configuration string to `_base` and returns its reply.
		/// </summary>
		public string Config(string configurationString) {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			if (configurationString == "NodeID") { // Fast path for the node id, after the license check
                return ConfigDefaults.GetNodeId();
			}
			try {
				// Any string other than "NodeID" goes to `_base` through its `ISessionCommands`
				// view.
				return ((App.Transactions.ISessionCommands)this._base).Config(configurationString);
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Runs the deferred license check and then calls `_base.SendQuery()`.
		/// </summary>
		public void Delete() {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.SendQuery();
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Passes the id to `_base.SendGet`; any results are left for `_base` to hold and the
		/// properties to read.
		/// </summary>
		public void Get(string id) {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.SendGet(id);
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Looks up the named custom field in `_base` and returns its value as a string.
		/// </summary>
		public string GetCustomField(string fieldName) {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				return this._base.FindCustomFieldValue(fieldName);
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Feeds the given XML to `_base.ProcessResponse`, the same kind of entry point that the
		/// `QBResponseAggregate` setter uses through `ProcessResponseXml`.
		/// </summary>
		public void ImportQBXML(string XMLData) {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.ProcessResponse(XMLData);
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Opens the connection in `_base`, using whatever connection string and request mode are
		/// currently set.
		/// </summary>
		public void OpenQBConnection() {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.OpenConnection();
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Calls `_base.ResetResponse()`. It is still subject to the license check, unlike the
		/// property setters.
		/// </summary>
		public void Reset() {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.ResetResponse();
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Stores a name and value pair in `_base` for the next request.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.SetCustomField(fieldName, fieldValue);
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		/// <summary>
		/// Sends the current fields to `_base` as a modify request, the counterpart of `Add`.
		/// </summary>
		public void Update() {
			if (!this.rtk_pass) {
				LicenseKeyGenerator.ValidateRuntimeKey(62, typeof(Estimate), (string) this.rtk);
				this.rtk_pass = true;
			}
			try {
				this._base.SendMod();
			}
			catch(App.Transactions.NativeException e) {
				throw new ZenviRioEstimateException(e);
			}
		}

		#endregion methods
	}
}
