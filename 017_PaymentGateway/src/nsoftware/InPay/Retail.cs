/*
 * Wraps one CardReaderGateway instance, held in obj, as a designer-friendly component, so that
 * card payments can be authorized, captured, credited, refunded and voided. The constructor
 * creates that instance with a private lock object and resets its settings to the values the
 * DefaultValue attributes advertise. It then picks one of several license paths, and every
 * transaction method runs RTKCheck before delegating to obj. Each property and method turns a
 * GatewayException into InPayRetailException at this boundary. The Fire methods raise the three
 * events either directly or marshalled through the InvokeThrough control, and pass handler
 * exceptions back to obj.ReportError.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using PaymentGateway;

namespace nsoftware.InPay {
	// CLASS DECLARATION
	[DefaultEvent("OnSSLStatus")]
	[LicenseProvider(typeof(RetailExtraValues))]
	public class Retail : System.ComponentModel.Component, PaymentGateway.ErrorListener, PaymentGateway.IComponentSettings {

		/// <summary>
		/// Returns the static httpCtx when it is set, otherwise whatever GetHttpContextBase yields;
		/// any exception becomes null, so the constructor's license branch test never throws from
		/// here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Base lookup used when httpCtx is null; as written it yields null, which makes
		/// GetHttpContext return null too.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}


		/// <summary>
		/// Backing gateway that holds all transaction state; every property and method below reads
		/// or writes through it, and MyDispose releases it.
		/// </summary>
		private CardReaderGateway obj;
		/// <summary>
		/// Lock object handed to the gateway at construction and also locked by InvokeEvent while a
		/// marshalled event handler runs.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key passed to the license helper; set from the constructor argument or the
		/// RuntimeLicense setter, lazily filled by the RuntimeLicense getter.
		/// </summary>
		private string rtk;

		/// <summary>
		/// The parameterless, key-only and container-only constructors all chain into the
		/// two-argument constructor, so initialization and licensing happen in one place.
		/// </summary>
		public Retail() : this(null, null){}
		public Retail(string rtk) : this(null, rtk){}

		public Retail(IContainer container) : this(container, null){}

		/// <summary>
		/// License object returned by LicenseManager.Validate on the default path; kept so
		/// MyDispose can dispose it.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Becomes true once licensing has succeeded or is exempt; RTKCheck returns at once while
		/// it is set, so validation runs at most once per successful instance.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Registers with the container first, so a designer tracks the component even if a later
		/// license step throws.
		/// </summary>
		public Retail(IContainer container, string rtk) {
			if (container != null)
				container.Add(this);
			// Any GatewayException raised while building or resetting the gateway is discarded, so
			// construction continues to the license checks with whatever state obj reached.
			try {
				syncObj = new object();
				obj = new CardReaderGateway(this, syncObj);
				// These resets match the DefaultValue attributes on the properties (empty strings,
				// TestMode false, Timeout 30), so a freshly dropped component has nothing for the
				// designer to serialize.
				obj.SetAuthCode("");
				obj.SetGatewayId(0);
				obj.SetGatewayURL("");
				obj.SetInvoiceNumber("");
				obj.SetLevel2Aggregate("");
				obj.SetLevel3Aggregate("");
				obj.SetMerchantLogin("");
				obj.SetMerchantPassword("");
				obj.SetTestMode(false);
				obj.SetTimeout(30);
				obj.SetTransactionAmount("");
				obj.SetTransactionDesc("");
				obj.SetTransactionId("");
			} catch (PaymentGateway.GatewayException e) {
			}
			// License paths are tried in order: exempt, explicit key, hosted runtime context, then
			// the standard LicenseManager check; only the first matching branch runs.
			if (PaymentGateway.StringHelper.IsLicenseExempt()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				// An explicit key is validated immediately, so a bad key surfaces from the
				// constructor rather than from the first transaction.
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// The flag records whether Monitor.Enter actually took the lock, so the outer
				// finally releases it only when it is held.
				bool __lockTaken = false;
				try {
					// Locking on typeof(LicenseManager) serializes the swap of the process-wide
					// CurrentContext with other code using the same lock.
					Monitor.Enter(typeof(LicenseManager), ref __lockTaken);
					// Saved so the shared license context can be put back exactly as found after
					// validation.
					var __licenseContextPrev = LicenseManager.CurrentContext;
					try {
						// The replacement context is installed before LockContext; once the
						// context is locked it cannot be changed until UnlockContext is called
						// with the same key.
						LicenseManager.CurrentContext = new PaymentGateway.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// The returned license is not kept and any exception from validation is
						// swallowed, so this branch never makes construction fail and leaves lob
						// null.
						LicenseManager.Validate(typeof(Retail),this);
					} catch (Exception) {
					} finally {
						// Unlocking has to precede the restore below, because LicenseManager
						// refuses to change CurrentContext while it is locked, and the original
						// context would then not come back.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = __licenseContextPrev;
					}
				} finally {
					if (__lockTaken) Monitor.Exit(typeof(LicenseManager));
				}
			} else {
				// Default path; LicenseManager.Validate throws a LicenseException when no valid
				// license is found, which propagates out of the constructor, and on success the
				// license is kept in lob for disposal.
				lob = LicenseManager.Validate(typeof(Retail),this);
			}
		}

		/// <summary>A short description of this component and a link to the product page.</summary>
		/// <include file='docs.xml' path='nsoftware/InPay/Dnsoftware/InPay/Componentdesc/About/*' />
		[System.ComponentModel.Editor(typeof(AboutRetailTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("E-Payment Integrator 2020 - www.nsoftware.example")]
		[ParenthesizePropertyName(true)]
		public string About {
			// Returns a fixed string regardless of state; the setter discards assigned values, so
			// the property can appear in the designer without being changed.
			get { return "E-Payment Integrator 2020 [Build 7877]"; }
			set {}
		}

		/// <summary> Runtime license key (derived automatically from the development license).</summary>
		///<category>Retail</category><label>Runtime License</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/RuntimeLicense/*' />
		[System.ComponentModel.Category("Retail")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// Returns a cached non-empty key first; otherwise asks the license helper once and
			// caches its answer.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int runtime_license_status_dummy = 0;
					// The status output is ignored and any exception is swallowed, so a failed
					// lookup leaves rtk as it was.
					rtk = PaymentGateway.LicenseHelper.GetRuntimeLicense(25, typeof(Retail), ref runtime_license_status_dummy);
				} catch (Exception ex) {
				}
				// Never returns null: an unset key reads as an empty string.
				return (rtk == null) ? "" : rtk;
			}
			// Null and empty values are ignored and keep the current key; "-" first passes the
			// length test and is then cleared back to null, which makes the next get query the
			// helper again.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Called at the start of every transaction method and of Config for unrecognized keys;
		/// rtk_pass is set only after ValidateRuntimeLicense returns normally, so an exception from
		/// it leaves the check to run again next time.
		/// </summary>
		void RTKCheck() {
			if (rtk_pass) return;
			PaymentGateway.LicenseHelper.ValidateRuntimeLicense(25, typeof(Retail), rtk);
			rtk_pass = true;
		}

		/// <summary>
		/// lob is set to null after disposal, so a repeated Dispose does not dispose the license
		/// twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs inside try so base.Dispose still runs even if releasing the gateway
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try { MyDispose(); } finally { base.Dispose(disposing); }
		}

		/// <summary>
		/// Handler signatures for the three public events; each receives this component as sender.
		/// </summary>
		public delegate void OnErrorHandler(object sender, RetailErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, RetailSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, RetailSSLStatusEventArgs e);

		/// <summary>
		/// Static key shared by all instances, used with LicenseManager.LockContext and
		/// UnlockContext; both calls must pass the same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// When non-null, GetHttpContext returns it without consulting GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;


		/// <summary>Information about errors during data delivery.</summary>
		/// <remarks>The OnError event is fired in case of exceptional conditions on the secure channel such as
		///  dropped connections.</remarks>
		[Description("Information about errors during data delivery.")]
		public event Retail.OnErrorHandler OnError;
		/// <summary>This method is called internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Nothing is built when no handler is attached, which avoids the charset lookup for
			// unobserved errors.
			if (OnError != null) {
				RetailErrorEventArgs e = new RetailErrorEventArgs();
				e.Charset = ((StringHelper) obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Without a control, or when already on the control's thread, the handler runs
					// synchronously on the calling thread; otherwise it is marshalled through
					// InvokeEvent.
					if (invoker == null || !invoker.InvokeRequired) OnError(this, e);
					else InvokeEvent(OnError, e);
				} catch (Exception ex) {
					// A throwing handler is wrapped with code -1 and only passed to
					// obj.ReportError; unlike the SSL events it is not routed back into OnError,
					// so a failing error handler cannot trigger itself again.
					PaymentGateway.GatewayException err = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportError(err);
				}
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		/// <remarks>
		///  This event is fired for server connections only.
		///  
		///  In addition to certEncoded, the 3 other parameters to this event provide information about the certificate.
		///  
		///  The certSubject parameter specifies the certificate's subject: this field identifies the certificate's owner.
		///  
		///  The certIssuer parameter specifies the certificate issuer's subject: this is the entity that has signed and released the certificate.
		///  
		///  The status parameter contains human-readable information describing the validity of the certificate: if the certificate has expired, it
		///  will indicate that here.
		///  
		///  The accept parameter is returned to the component, so its initial value doesn't matter. Set it to true when you want to accept the certificate,
		///  or false if you want to reject it and thus abort the connection.
		/// </remarks>
		[Description("Fired after the server presents its certificate to the client.")]
		public event Retail.OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		/// <summary>This method is called internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// accept is a one-element array that carries the decision in and out: element 0 seeds
			// e._Accept and receives the handler's final value.
			if (OnSSLServerAuthentication != null) {
				RetailSSLServerAuthenticationEventArgs e = new RetailSSLServerAuthenticationEventArgs();
				e.Charset = ((StringHelper) obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Example: accept[0] false and a handler that sets Accept to true leaves accept[0]
				// true after the call, so the connection proceeds.
				e._Accept = accept[0];
				try {
					if (invoker == null || !invoker.InvokeRequired) OnSSLServerAuthentication(this, e);
					else InvokeEvent(OnSSLServerAuthentication, e);
				} catch (Exception ex) {
					PaymentGateway.GatewayException err = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					// A handler exception is raised to OnError subscribers and then reported to
					// the gateway with code -1.
					ReportEventError(err);
					obj.ReportError(err);
				}
				// Written back even after a handler exception, so the caller sees whatever Accept
				// value the handler had set before it threw.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Shows the progress of the secure connection.</summary>
		/// <remarks>The OnSSLStatus event is fired for informational and logging purposes only.</remarks>
		[Description("Shows the progress of the secure connection.")]
		public event Retail.OnSSLStatusHandler OnSSLStatus;
		/// <summary>This method is called internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Messages are passed through unchanged.
			if (OnSSLStatus != null) {
				RetailSSLStatusEventArgs e = new RetailSSLStatusEventArgs();
				e.Charset = ((StringHelper) obj).GetCharset();
				e._Message = message;
				try {
					if (invoker == null || !invoker.InvokeRequired) OnSSLStatus(this, e);
					else InvokeEvent(OnSSLStatus, e);
				} catch (Exception ex) {
					PaymentGateway.GatewayException err = new PaymentGateway.GatewayException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					// OnError subscribers see the failure first, then the gateway receives it
					// through ReportError.
					ReportEventError(err);
					obj.ReportError(err);
				}
			}
		}

		/// <summary>
		/// Converts a wrapped handler failure into an OnError event using the exception's code and
		/// description; it calls OnError directly on the current thread without InvokeThrough
		/// marshalling, and leaves Charset unset.
		/// </summary>
		private void ReportEventError(PaymentGateway.GatewayException ce) {
			if (OnError != null) {
				RetailErrorEventArgs e = new RetailErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetDescription();
				OnError(this, e);
			}
		}

		/// <summary>
		/// Control used to marshal event handlers onto its thread; null means handlers run on the
		/// thread that raises them.
		/// </summary>
		private System.Windows.Forms.Control invoker;
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		/// <include file='docs.xml' path='nsoftware/InPay/Dnsoftware/InPay/Componentdesc/invokedesc/*' />
		[DefaultValue(null)]
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough
		{
			get { return invoker; }
			set { invoker = value;}
		}

		/// <summary>
		/// Starts the handler on the control's thread with sender and args as parameters, and holds
		/// syncObj the whole time, so the calling thread does not continue until the handler has
		/// finished.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			IAsyncResult asyncResult;
			lock (syncObj) {
				asyncResult = invoker.BeginInvoke(onEventDelegate, new[] { this, onEventArgs });
				// Polls completion in 10 ms waits on syncObj through ThreadWaiter.Wait instead of
				// blocking on the async result's wait handle.
				while (!asyncResult.IsCompleted) {
					PaymentGateway.ThreadWaiter.Wait(syncObj, 10);
				}
				// Finishes the asynchronous call; control returns to the Fire method only after
				// this returns.
				invoker.EndInvoke(asyncResult);
			}
		}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		/// <remarks>
		///  All methods and events fired by this component are synchronized with respect to this object. No
		///  separate threads called by the component will execute any code while this object is locked. This
		///  can be used to synchronize execution of the component, or to call multiple component methods
		///  without being interrupted internally, such as by an event firing or thread being killed. Note that
		///  another thread cannot call methods of this component while it is locked.
		///  
		///  It is recommended that any code that uses SyncRoot be locked as short a time as possible.
		///  Threads other than the one holding the lock will block until their execution begins. Holding locks
		///  for an extended period of time can cause performance issues, and can block any threads required
		///  to execute asynchronously by the component (such as the thread that checks for timeouts).
		/// </remarks>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return ((StringHelper) obj).GetSyncRoot(); } set { obj.SetSyncRoot(value); } }

		///<category>Retail</category><label>Authorization Code</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/AuthCode/*' />
		[Category("Retail")]
		[DefaultValue("")]
		[Description("Authorization code from a previous transaction.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string AuthCode {
			// Every scalar property below follows this pattern: read or write straight through to
			// obj, and rethrow GatewayException as InPayRetailException with the original as its
			// source.
			get { try { return obj.GetAuthCode();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetAuthCode(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Card/*' />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Contains the customer's credit card information.")]
		[Category("Retail")]
		public CCCard Card
		{
			// Each read builds a new CCCard around the gateway's card data, so two reads return
			// distinct wrapper objects; null means no card is attached.
			get {
				try {
					CardData val = obj.GetCardReader();
					return val == null ? null : new CCCard(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

			set {
				try {
					// The wrapper is unwrapped before it is handed to the gateway, and assigning
					// null passes null to AttachCardReader.
					obj.AttachCardReader(value == null ? null : value.Unwrap());
				} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}
			}
		}

		/// <summary>
		/// Designer serialization hook: the card is written only when one is attached.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCard() {
			return ! (this.Card == null);
		}



		///<category>Retail</category>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Customer/*' />
		[Description("Contains the customer's name, address, and other identifying information.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Retail")]
		public EPCustomer Customer
		{
			// A null customer from the gateway reads as null; otherwise a new EPCustomer wrapper
			// is created on each read.
			get {
				try {
					PaymentGateway.Customer val = obj.GetCustomer();
					return val == null ? null : new EPCustomer(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

			set {
				try {
					obj.SetCustomer(value == null ? null : value.Unwrap());
				} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}
			}
		}

		/// <summary>
		/// Serializes the customer only when the gateway holds one.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCustomer() {
			return ! (this.Customer == null);
		}



		///<category>Retail</category><label>Gateway</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Gateway/*' />
		[Category("Retail")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Gateway to process transactions with.")]
		[Browsable(true)]
		[DefaultValue(RetailGateways.rgwNoGateway)]
		public RetailGateways Gateway {
			// The stored integer is cast to RetailGateways without a range check here, and the
			// setter passes the enum's integer value to SetGatewayId.
			get { try { return (RetailGateways)((GatewayTransaction2) obj).GetGatewayId();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetGatewayId((int)value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Gateway URL</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/GatewayURL/*' />
		[Description("Default URL for a specific Gateway .")]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("Retail")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string GatewayURL {
			get { try { return obj.GetGatewayURL();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetGatewayURL(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Invoice Number</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/InvoiceNumber/*' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Retail")]
		[DefaultValue("")]
		[Description("Merchant-generated invoice number.")]
		public string InvoiceNumber {
			get { try { return obj.GetInvoiceNumber();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetInvoiceNumber(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Level 2 Aggregate</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Level2Aggregate/*' />
		[Category("Retail")]
		[DefaultValue("")]
		[Description("The level 2 aggregate containing the data to be sent in the request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string Level2Aggregate {
			get { try { return obj.GetLevel2Aggregate();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetLevel2Aggregate(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Level 3 Aggregate</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Level3Aggregate/*' />
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Retail")]
		[Description("The level 3 aggregate containing the data to be sent in the request.")]
		public string Level3Aggregate {
			get { try { return obj.GetLevel3Aggregate();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetLevel3Aggregate(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Merchant Login</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/MerchantLogin/*' />
		[Category("Retail")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Merchant's Gateway login.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string MerchantLogin {
			get { try { return obj.GetMerchantLogin();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetMerchantLogin(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Merchant Password</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/MerchantPassword/*' />
		[Browsable(true)]
		[DefaultValue("")]
		[Category("Retail")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Merchant's Gateway password.")]
		public string MerchantPassword {
			get { try { return ((GatewayTransaction2) obj).GetMerchantPassword();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetMerchantPassword(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Proxy/*' />
		[Category("Retail")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("A set of properties related to proxy access.")]
		public Proxy Proxy {
			// A new Proxy wrapper is built on each read; the setter unwraps it before storing it
			// in the gateway.
			get {
				try {
					ProxyData val = obj.GetProxy();
					return val == null ? null : new Proxy(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

			set {
				try {
					obj.SetProxy(value == null ? null : value.Unwrap());
				} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}
			}
		}

		/// <summary>
		/// Proxy settings are serialized only when present.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
			return ! (this.Proxy == null);
		}



		///<category>Retail</category>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Response/*' />
		[Category("Retail")]
		[Description("Contains the response to the authorization.")]
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public EPResponse Response {
			// Read-only view of the gateway's last response data, wrapped fresh on each read; null
			// while the gateway holds none.
			get {
				try {
					Submission val = obj.GetResponse();
					return val == null ? null : new EPResponse(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

		}

		/// <summary>
		/// The response comes from the gateway, so it is never written to designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeResponse() {
			return false;
		}


		///<category>Retail</category>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/ShippingInfo/*' />
		[Description("Contains the customer's shipping name, address, and other identifying information.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Retail")]
		public EPShipInfo ShippingInfo
		{
			// Gateway shipping data is wrapped fresh on each read; the setter unwraps before
			// storing it, and null clears it.
			get {
				try {
					Subscription val = obj.GetShippingInfo();
					return val == null ? null : new EPShipInfo(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

			set {
				try {
					obj.SetShippingInfo(value == null ? null : value.Unwrap());
				} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}
			}
		}

		/// <summary>
		/// Shipping information is serialized only when set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeShippingInfo() {
			return ! (this.ShippingInfo == null);
		}



		///<category>Retail</category><label>Special Fields</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/SpecialFields/*' />
		[Description("A list of additional fields to send in the request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Retail")]
		[Browsable(false)]
		public EPSpecialFieldList SpecialFields{
			// Returns a new list over the gateway's parameter pairs on each read; use
			// AddSpecialField and ResetSpecialFields to change the set.
			get {
				try {
					return new EPSpecialFieldList(obj.GetParameterPairs(), false);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

		}

		///<category>Retail</category><label>SSL Accept Server Cert</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/SSLAcceptServerCert/*' />
		[Category("Retail")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			// Null when no accepted certificate is configured; otherwise a new Certificate wrapper
			// is built on each read.
			get {
				try {
					CertificateData val = obj.GetSSLAcceptServerCert();
					return val == null ? null : new Certificate(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

			set {
				try {
					obj.SetSSLAcceptServerCert(value == null ? null : value.Unwrap());
				} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}
			}
		}

		/// <summary>
		/// Serialized only when a certificate has been assigned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() {
			return ! (this.SSLAcceptServerCert == null);
		}



		///<category>Retail</category>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/SSLCert/*' />
		[Category("Retail")]
		[Editor(typeof(CertificateUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			// Client certificate for SSL negotiation, wrapped fresh on each read and unwrapped on
			// write.
			get {
				try {
					CertificateData val = obj.GetSSLCert();
					return val == null ? null : new Certificate(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

			set {
				try {
					obj.SetSSLCert(value == null ? null : value.Unwrap());
				} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}
			}
		}

		/// <summary>
		/// Serialized only when a client certificate is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() {
			return ! (this.SSLCert == null);
		}



		///<category>Retail</category><label>SSL Server Cert</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/SSLServerCert/*' />
		[Browsable(true)]
		[Category("Retail")]
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Certificate SSLServerCert
		{
			// Read-only certificate of the last connection, filled in by the gateway; null before
			// any connection.
			get {
				try {
					CertificateData val = obj.GetSSLServerCert();
					return val == null ? null : new Certificate(val);
				} catch (PaymentGateway.GatewayException e) { throw new InPayRetailException(e);}
			} 

		}

		/// <summary>
		/// Connection results are never persisted by the designer.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() {
			return false;
		}



		///<category>Retail</category><label>Test Mode</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/TestMode/*' />
		[Description("Turns test mode on and off for transactions sent to the current Gateway .")]
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("Retail")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool TestMode {
			get { try { return obj.GetTestMode();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetTestMode(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/Timeout/*' />
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(30)]
		[Category("Retail")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout {
			// The timeout is read through the ITimeoutSettings view of the gateway but set
			// directly; the constructor starts it at 30.
			get { try { return ((ITimeoutSettings) obj).GetTimeout();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetTimeout(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Transaction Amount</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/TransactionAmount/*' />
		[Category("Retail")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Description("Purchase amount for an authorization transaction.")]
		[DefaultValue("")]
		public string TransactionAmount {
			get { try { return obj.GetTransactionAmount();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetTransactionAmount(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Transaction Description</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/TransactionDesc/*' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Description of goods purchased.")]
		[DefaultValue("")]
		[Category("Retail")]
		public string TransactionDesc {
			get { try { return obj.GetTransactionDesc();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetTransactionDesc(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}

		///<category>Retail</category><label>Transaction ID</label>
		/// <include file='docs.xml' path='nsoftware/InPay/Cnsoftware/InPay/Retaildesign/TransactionId/*' />
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Merchant-generated transaction Id used for all transactions.")]
		[Category("Retail")]
		[DefaultValue("")]
		public string TransactionId {
			get { try { return obj.GetTransactionId();} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
			set { try { obj.SetTransactionId(value);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   }
		}


	// METHODS

		public void AddSpecialField(String name, String value) { 
			// Every operation below first runs RTKCheck, then delegates to the gateway and
			// rethrows GatewayException as InPayRetailException; other exception types pass
			// through unchanged.
			RTKCheck();
			try {
				obj.AddPair(name, value);
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Sends an authorization using the amount, card and customer already set on the
		/// properties.
		/// </summary>
		public void AuthOnly() { 
			RTKCheck();
			try {
				obj.AuthOnly();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		public void AVSOnly() { 
			RTKCheck();
			try {
				obj.AVSOnly();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Operates on an earlier transaction named by transactionId, independent of the
		/// TransactionId property.
		/// </summary>
		public void Capture(String transactionId, String captureAmount) { 
			RTKCheck();
			try {
				obj.Capture(transactionId, captureAmount);
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		public string Config(string configurationString) {
			// The three recognized keys are answered locally without RTKCheck; any other string
			// goes through RTKCheck and is forwarded to the gateway's Config.
			if (configurationString == "NodeID") return PaymentGateway.BuildInfo.GetNodeId();
			else if (configurationString == "BuildInfo") return "20.0.7877";
			else if (configurationString == "LicenseInfo") return PaymentGateway.LicenseHelper.GetLicenseInfo(25, typeof(Retail), rtk, "");
			else { RTKCheck(); try {
				return ((PaymentGateway.StringHelper) obj).Config(configurationString);} catch (PaymentGateway.GatewayException e) {throw new InPayRetailException(e);}   };
		}

		public void Credit() { 
			RTKCheck();
			try {
				obj.Credit();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Runs pending gateway work through its ITimeoutSettings view.
		/// </summary>
		public void DoEvents() { 
			RTKCheck();
			try {
				((ITimeoutSettings) obj).DoEvents();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Forces a transaction with the supplied voice authorization code.
		/// </summary>
		public void Force(String voiceAuthCode) { 
			RTKCheck();
			try {
				obj.ForceTransaction(voiceAuthCode);
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Looks up one named value from the last response through the gateway's GetProperty.
		/// </summary>
		public string GetResponseVar(String name) { 
			RTKCheck();
			try {
				return obj.GetProperty(name);
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Asks the gateway to stop the operation in progress.
		/// </summary>
		public void Interrupt() { 
			RTKCheck();
			try {
				obj.Interrupt();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Refunds a prior transaction by ID with an explicit refund amount, so partial refunds do
		/// not depend on TransactionAmount.
		/// </summary>
		public void Refund(String transactionId, String refundAmount) { 
			RTKCheck();
			try {
				obj.Refund(transactionId, refundAmount);
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Clears the gateway's transaction state; it still requires the license check to pass
		/// first.
		/// </summary>
		public void Reset() { 
			RTKCheck();
			try {
				obj.ResetState();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Empties the pairs shown by SpecialFields without touching the other settings.
		/// </summary>
		public void ResetSpecialFields() { 
			RTKCheck();
			try {
				obj.ResetSpecialFields();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Performs authorization and capture in one call using the current property values.
		/// </summary>
		public void Sale() { 
			RTKCheck();
			try {
				obj.Sale();
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}

		/// <summary>
		/// Cancels the transaction named by transactionId.
		/// </summary>
		public void VoidTransaction(String transactionId) { 
			RTKCheck();
			try {
				obj.VoidTransaction(transactionId);
			} catch (PaymentGateway.GatewayException e) {
				throw new InPayRetailException(e);
			}
		}


	}
}
