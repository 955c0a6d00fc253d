/*
 * Pricelevel is a component that can be placed on a designer. It wraps one core object (obj) that
 * holds a price level's fields, connection settings and request/response XML. Each property and
 * method forwards to that core and turns a NativeException into a ZenviRioPricelevelException. The
 * Fire* methods raise the five events, and they marshal onto the InvokeThrough control's thread
 * when one is set. The constructor seeds default values on the core and runs a license check, and
 * each operation method repeats that check lazily through rtk_pass before touching the core.
 * Dispose releases the license object and then the core.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace nsoftware.ZenviRio {
	[System.ComponentModel.DefaultEvent("OnWarning")]
	[System.ComponentModel.LicenseProviderAttribute(typeof(PricelevelExtraValues))]
	public class Pricelevel : System.ComponentModel.Component, App.Transactions.TelriRaConfigurable, App.Transactions.IDataReceiver, App.Transactions.IClientManager {

		#region Event Handling

		/// <summary>
		/// Each event below keeps its handler in a private delegate field. Its add and remove
		/// accessors are marked Synchronized, so concurrent subscribes on one instance are
		/// serialized.
		/// </summary>
		public delegate void OnErrorHandler(object sender, PricelevelErrorEventArgs e);
private OnErrorHandler errorHandler;

		[System.ComponentModel.Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { errorHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { errorHandler -= value; }
		}

		public delegate void OnSSLServerAuthenticationHandler(object sender, PricelevelSSLServerAuthenticationEventArgs e);
private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler;

		[System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { sslServerAuthenticationHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { sslServerAuthenticationHandler -= value; }
		}

		public delegate void OnSSLStatusHandler(object sender, PricelevelSSLStatusEventArgs e);
private OnSSLStatusHandler sslStatusHandler;

		[System.ComponentModel.Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { sslStatusHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { sslStatusHandler -= value; }
		}

		public delegate void OnStatusHandler(object sender, PricelevelStatusEventArgs e);
private OnStatusHandler statusHandler;

		[System.ComponentModel.Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { statusHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { statusHandler -= value; }
		}

		public delegate void OnWarningHandler(object sender, PricelevelWarningEventArgs e);
private OnWarningHandler warningHandler;

		[System.ComponentModel.Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { warningHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { warningHandler -= value; }
		}

		#endregion

		#region Private Fields

		/// <summary>
		/// The core that backs every property and operation. It is created in the constructor with
		/// this component and syncObj, so the core and the Fire* methods share one lock object.
		/// </summary>
		private App.Transactions.ComponentCore obj;
		/// <summary>
		/// The lock held by the Fire* methods while they wait for a marshalled handler to finish.
		/// The same object is handed to the core.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// The runtime key. It stays null unless it is passed to the constructor, filled lazily by
		/// the RuntimeLicense getter, or set through its setter.
		/// </summary>
		private String rtk;
		/// <summary>
		/// Holds the license returned by LicenseManager.Validate on the ordinary path. MyDispose
		/// disposes it and clears it.
		/// </summary>
		private System.ComponentModel.License lob = null;

		#endregion

		#region HttpContext Helper

		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Always returns null, so GetHttpContext depends on httpCtx alone.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Returns the cached httpCtx if one is set, otherwise the base lookup. Any exception
		/// during the lookup is turned into null, so the constructor's check treats that case as
		/// having no context.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} catch {
				return null;
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// The three shorter constructors all chain to the (container, rtk) overload and pass null
		/// for whatever they omit.
		/// </summary>
		public Pricelevel() : this(null, null) {
		}
		public Pricelevel(System.String rtk) : this(null, rtk) {
		}
		public Pricelevel(System.ComponentModel.IContainer container) : this(container, null) {
		}
		/// <summary>
		/// Becomes true once a license check has passed. Every operation method reads it, so the
		/// key check in LicenseKeyGenerator.K runs at most once per instance after it succeeds.
		/// </summary>
		bool rtk_pass = false;
		/// <summary>
		/// The component joins the container before the core exists. A NativeException thrown while
		/// the defaults are applied is swallowed, so construction goes on with whatever values were
		/// already set.
		/// </summary>
		public Pricelevel(System.ComponentModel.IContainer container, System.String rtk) {
			if (container != null) container.Add(this);
			try {
				syncObj = new Object();
				obj = new App.Transactions.ComponentCore(this, syncObj);

				// These seed values match the DefaultValue attributes on FixedPercentage, IsActive
				// and PriceLevelName.
				obj.SetFixedPercentage("");
				obj.SetIsActive(true);
				obj.SetName("");
				obj.SetPriceLevelType(0);
				obj.SetConnectionString("");
				obj.SetRequestMode(0);
			} catch (App.Transactions.NativeException) {
			}
			
			// The license check has three paths: the core's P() check passes outright, or an
			// explicit key is checked through K, or the check falls back to LicenseManager.
			if (App.Transactions.ISessionCommands.P()) {
				rtk_pass = true;
			} else {
				if (rtk != null) {
					this.rtk = rtk;

					// If K throws here, the exception escapes the constructor and rtk_pass stays
					// false.
					App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
					rtk_pass = true;

			} else {
				// Reached only when no key was supplied. The context-swapping branch needs both a
				// non-null context and runtime usage mode.
				if (GetHttpContext() != null &&
					System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
					// Locks on the LicenseManager type, then installs a RuntimeLicenseContext and
					// locks the context for the duration of the call. Validation exceptions are
					// swallowed, and the finally block always unlocks and restores the previous
					// context, so other components see the original context afterwards. No license
					// object is kept on this path.
					lock (typeof(System.ComponentModel.LicenseManager)) {
						System.ComponentModel.LicenseContext context = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							System.ComponentModel.LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(Pricelevel), this);
						} catch (Exception) {
						} finally {
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = context;
						}
					}
				} else {
					// LicenseManager.Validate throws LicenseException when no valid license is
					// found, so a failure here makes the constructor throw.
					lob = System.ComponentModel.LicenseManager.Validate(typeof(Pricelevel), this);
				}

			}}
		}

		/// <summary>
		/// Clearing lob prevents a second call from disposing the license again. The core is
		/// disposed on every call.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		#endregion

		#region Properties

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
System.ComponentModel.Browsable(false),
System.ComponentModel.DefaultValue(""),
System.ComponentModel.Category("PriceLevel"),
System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// When no key is stored, the getter tries to derive one through B. Any failure is
			// swallowed, and the getter returns an empty string rather than null.
			get {
				if (String.IsNullOrEmpty(rtk)) {
					try {
						Int32 iError = 0;
						rtk = App.Transactions.LicenseKeyGenerator.B(92, typeof(Pricelevel), ref iError);
					} catch (Exception) {
					}
				}
				return (rtk != null) ? rtk : "";
			}
			// Null and empty values leave the key unchanged. "-" clears it: the first line stores
			// "-" because it is non-empty, and the second then resets rtk to null.
			set {
				if (!String.IsNullOrEmpty(value)) rtk = value;
				if (value == "-") rtk = null;
			}
		}


		[System.ComponentModel.ParenthesizePropertyName(true),
		System.ComponentModel.Editor(typeof(AboutPricelevelTypeEditor), typeof(UITypeEditor)),
		System.ComponentModel.DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.com"),
		System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// The value is fixed, and the setter discards whatever it is given.
			get {return "QuickBooks Integrator 2016 [Build 7240]"; }
			set {}
		}

		/// <summary>
		/// When this control reports InvokeRequired, the Fire* methods run handlers on its thread.
		/// When it is null, handlers run on the calling thread.
		/// </summary>
		[System.ComponentModel.Browsable(true), System.ComponentModel.DefaultValue(null), System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Windows.Forms.Control InvokeThrough {
			get{ return invoker;}
			set{ invoker = value;}
		}
		private System.Windows.Forms.Control invoker;

		#endregion

		#region Methods

		/// <summary>
		/// Does nothing when there is no subscriber. A handler that throws is reported to the core
		/// as a NativeException with code -1 and the message prefixed by "External application
		/// error: ". Unlike the other Fire* methods, it is not raised again as OnError.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) {
			if (errorHandler != null) {
				PricelevelErrorEventArgs e = new PricelevelErrorEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					// BeginInvoke queues the handler on the control's thread. The loop then calls
					// SyncUtility.h with syncObj and 10 until the call completes. EndInvoke
					// rethrows any handler exception into the catch below.
					if ((invoker != null) && invoker.InvokeRequired) { 
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(errorHandler, new object[]{this, e});
							while (!ar.IsCompleted) App.Transactions.SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else errorHandler(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(exception);
				}
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept) {
			if (sslServerAuthenticationHandler != null) {
				PricelevelSSLServerAuthenticationEventArgs e = new PricelevelSSLServerAuthenticationEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				try {
					if ((invoker != null) && invoker.InvokeRequired) { 
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(sslServerAuthenticationHandler, new object[]{this, e});
							while (!ar.IsCompleted) App.Transactions.SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else sslServerAuthenticationHandler(this, e);
				} catch (Exception ex) {
					// A failing handler is first raised as OnError, invoked directly on this
					// thread and without a Charset, and is then reported to the core.
					App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (errorHandler != null) {
						PricelevelErrorEventArgs err = new PricelevelErrorEventArgs();
						err._ErrorCode = exception.G();
						err._Description = exception.A();
						errorHandler(this, err);
					}
					obj.ReportError(exception);
				}
				// Writes the handler's decision back to the caller's array.
				accept[0] = e._Accept;
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireSSLStatus(String message) {
			// Follows the same marshalling and error routing as FireSSLServerAuthentication, but
			// passes only a progress message.
			if (sslStatusHandler != null) {
				PricelevelSSLStatusEventArgs e = new PricelevelSSLStatusEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;

				try {
					if ((invoker != null) && invoker.InvokeRequired) { 
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(sslStatusHandler, new object[]{this, e});
							while (!ar.IsCompleted) App.Transactions.SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else sslStatusHandler(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (errorHandler != null) {
						PricelevelErrorEventArgs err = new PricelevelErrorEventArgs();
						err._ErrorCode = exception.G();
						err._Description = exception.A();
						errorHandler(this, err);
					}
					obj.ReportError(exception);
				}
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireStatus(String message) {
			// Raises OnStatus under the same rules: it returns at once when there is no subscriber
			// and routes handler failures to OnError and then to the core.
			if (statusHandler != null) {
				PricelevelStatusEventArgs e = new PricelevelStatusEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;

				try {
					if ((invoker != null) && invoker.InvokeRequired) { 
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(statusHandler, new object[]{this, e});
							while (!ar.IsCompleted) App.Transactions.SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else statusHandler(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (errorHandler != null) {
						PricelevelErrorEventArgs err = new PricelevelErrorEventArgs();
						err._ErrorCode = exception.G();
						err._Description = exception.A();
						errorHandler(this, err);
					}
					obj.ReportError(exception);
				}
			}
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireWarning(int code, String description) {
			// Raises OnWarning with a code and description. Failures are routed the same way as in
			// the other Fire* methods.
			if (warningHandler != null) {
				PricelevelWarningEventArgs e = new PricelevelWarningEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Code = code;
				e._Description = description;

				try {
					if ((invoker != null) && invoker.InvokeRequired) { 
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(warningHandler, new object[]{this, e});
							while (!ar.IsCompleted) App.Transactions.SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					} else warningHandler(this, e);
				} catch (Exception ex) {
					App.Transactions.NativeException exception = new App.Transactions.NativeException(ex, -1, "External application error: " + ex.Message);
					if (errorHandler != null) {
						PricelevelErrorEventArgs err = new PricelevelErrorEventArgs();
						err._ErrorCode = exception.G();
						err._Description = exception.A();
						errorHandler(this, err);
					}
					obj.ReportError(exception);
				}
			}
		}		

		/// <summary>
		/// Reads the sync root from the core, and writes it through the ISessionCommands view of
		/// the same core.
		/// </summary>
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component."), System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.Browsable(false)]
		public object SyncRoot {
			get { return obj.GetSyncRoot(); }
			set { ((App.Transactions.ISessionCommands)obj).SetSyncRoot(value); }
		}

		/// <summary>
		/// The finally block makes base.Dispose run even when releasing the license or the core
		/// throws.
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

		#region App.Transactions.TelriRaConfigurable Members

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(true), System.ComponentModel.Description("Collection of price level items.")]
		public nsoftware.ZenviRio.PriceLevelItemList Items {
			// A new list wrapper is built on every read. Unlike the other properties, failures
			// surface as ZenviRioException rather than ZenviRioPricelevelException.
			get {
				try { 
					// Each read wraps the core's current items in a fresh list, so changes to the
					// core show up on the next read.
					return new nsoftware.ZenviRio.PriceLevelItemList(obj.GetItems(), false);
				} catch (App.Transactions.NativeException e) { throw new ZenviRioException(e);} }
		}
		/// <summary>
		/// The value is stored as a string and passed through unchanged. Core failures surface as
		/// ZenviRioPricelevelException, as they do for every property from here down.
		/// </summary>
		[System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(true), System.ComponentModel.Description("Fixed price level.")]
		public string FixedPercentage {
			get {
				try { return obj.GetFixedPercentage(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetFixedPercentage(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// A plain pass-through to the core's active flag.
		/// </summary>
		[System.ComponentModel.DefaultValue(true), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(true), System.ComponentModel.Description("Whether or not entity is active.")]
		public bool IsActive {
			get {
				try { return obj.GetIsActive(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetIsActive(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// The property is PriceLevelName, but it is backed by the core's generic Name field.
		/// </summary>
		[System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(true), System.ComponentModel.Description("The name of this price level.")]
		public string PriceLevelName {
			get {
				try { return obj.GetName(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetName(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// The core stores an int. Casts in both directions do no range check, so an int with no
		/// matching member comes back as an unnamed enum value.
		/// </summary>
		[System.ComponentModel.DefaultValue(PricelevelPriceLevelTypes.tUnspecified), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(true), System.ComponentModel.Description("Indicates the type of PriceLevel returned.")]
		public nsoftware.ZenviRio.PricelevelPriceLevelTypes PriceLevelType {
			get {
				try { return (PricelevelPriceLevelTypes)obj.GetPriceLevelType(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetPriceLevelType((int)value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// Reads go through the AccountingConnection view of the core, and writes go to the core
		/// directly.
		/// </summary>
		[System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(true), System.ComponentModel.Description("An aggregate consisting of various QuickBooks connection properties.")]
		public string QBConnectionString {
			get {
				try { return ((App.Transactions.AccountingConnection)obj).GetConnectionString(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetConnectionString(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// The getter returns GetRequestXml2, while the setter hands the string to SetRequestXml. A
		/// value written may therefore not read back verbatim.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(false), System.ComponentModel.Description("The request aggregate.")]
		public string QBRequestAggregate {
			get {
				try { return obj.GetRequestXml2(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetRequestXml(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// The message-set id is read through the AccountingConnection view and written directly on
		/// the core.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(false), System.ComponentModel.Description("The Id of the next message to be sent to QuickBooks.")]
		public string QBRequestId {
			get {
				try { return ((App.Transactions.AccountingConnection)obj).GetMessageSetId(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetMessageSetId(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// The core stores the mode as an int, cast to and from the enum without validation.
		/// </summary>
		[System.ComponentModel.DefaultValue(PricelevelQBRequestModes.rmOnline), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(true), System.ComponentModel.Description("Defines whether the request is made online or stored offline.")]
		public nsoftware.ZenviRio.PricelevelQBRequestModes QBRequestMode {
			get {
				try { return (PricelevelQBRequestModes)((App.Transactions.QbRequestBase)obj).GetRequestMode(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetRequestMode((int)value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// Setting this does not store a field: the string is passed to ProcessResponseXml.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.DefaultValue(""), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(false), System.ComponentModel.Description("The last QBXML response aggregate received from QuickBooks.")]
		public string QBResponseAggregate {
			get {
				try { return obj.GetResponseXml(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.ProcessResponseXml(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}

		/// <summary>
		/// The version is read through the AccountingConnection view, and writes go straight to the
		/// core.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.DefaultValue("4.0"), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(false), System.ComponentModel.Description("The version of QBXML used in the outgoing message.")]
		public string QBXMLVersion {
			get {
				try { return ((App.Transactions.AccountingConnection)obj).GetQbxmlVersion(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
			set {
				try { obj.SetQbxmlVersion(value); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}


		/// <summary>
		/// Read-only. The value comes from the core's list id.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden), System.ComponentModel.DefaultValue(""), System.ComponentModel.ReadOnly(true), System.ComponentModel.Category("PriceLevel"), System.ComponentModel.Browsable(false), System.ComponentModel.Description("An alphanumerical identifier generated by the server.")]
		public string RefId {
			get {
				try { return obj.GetListId(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			}
		}


		/// <summary>
		/// Each operation starts with the same license gate. If no check has passed yet, K runs
		/// with the stored key, which may be null. K sits outside the try, so its exceptions are
		/// not wrapped, and rtk_pass is set only when K returns normally, so a failed check is
		/// retried on the next call. Add then asks the core to send an add request.
		/// </summary>
		public void Add() {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.SendAdd(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Returns whatever status string the core reports for the given request id.
		/// </summary>
		public string CheckRequestStatus(string requestId) {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { return obj.CheckRequestStatus(requestId); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Runs the license gate, then asks the core to close its connection.
		/// </summary>
		public void CloseQBConnection() {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.CloseConnection(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// The exact, case-sensitive key "NodeID" is answered from ConfigDefaults without
		/// consulting the core. Every other string is forwarded to the core's Config.
		/// </summary>
		public string Config(string configurationString) {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

			if (configurationString == "NodeID") return App.Transactions.ConfigDefaults.x();

				try { return ((App.Transactions.ISessionCommands)obj).Config(configurationString); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Runs the license gate, then forwards to the core's SendQuery.
		/// </summary>
		public void Delete() {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.SendQuery(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Failures from the core in this and the other methods surface as ZenviRioPricelevelException,
		/// with the original NativeException wrapped inside.
		/// </summary>
		public void Get(string id) {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				// Forwards the id to the core's SendGet after the license gate.
				try { obj.SendGet(id); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Passes the full name to the core's GetByName lookup.
		/// </summary>
		public void GetByName(string fullName) {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.GetByName(fullName); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Returns the value the core finds for the named custom field.
		/// </summary>
		public string GetCustomField(string fieldName) {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { return obj.FindCustomFieldValue(fieldName); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Hands the XML to ProcessResponse. This is a different core entry point from the
		/// QBResponseAggregate setter.
		/// </summary>
		public void ImportQBXML(string XMLData) {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.ProcessResponse(XMLData); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Runs the license gate, then asks the core to open its connection.
		/// </summary>
		public void OpenQBConnection() {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.OpenConnection(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Clears response state through the core's ResetResponse.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.ResetResponse(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Stores the field name and value on the core through SetCustomField.
		/// </summary>
		public void SetCustomField(string fieldName, string fieldValue) {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.SetCustomField(fieldName, fieldValue); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		/// <summary>
		/// Sends a modify request through the core's SendMod.
		/// </summary>
		public void Update() {
			if (!rtk_pass) {  
				App.Transactions.LicenseKeyGenerator.K(92, typeof(Pricelevel), rtk);
				rtk_pass = true;
			}

				try { obj.SendMod(); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioPricelevelException(e); }
			
		}

		#endregion
	}
}
