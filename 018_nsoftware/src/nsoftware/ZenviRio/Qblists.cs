/*
 * Wraps a ListRecord so that a Windows Forms or container-hosted component can build, send and
 * read QuickBooks list requests. The constructor seeds the record with starting values and then
 * runs one of several license checks. Each public operation afterwards repeats a once-per-instance
 * key step before it delegates to the record. Properties forward to getters and setters on the
 * record and turn any NativeException into ZenviRioQblistsException. The Fire methods raise the
 * public events, either directly or marshalled onto the InvokeThrough control's thread, and they
 * share syncObj with the record.
 */
namespace nsoftware.ZenviRio {
	using System.Drawing.Design;
	using System;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using App.Transactions;
	/// <summary>
	///   The Qblists component is used to exchange data with QuickBooks.
	/// </summary>
	/// <remarks>
	///   Qblists is used to add, modify, and delete QuickBooks lists.
	/// </remarks>
	[LicenseProviderAttribute(typeof(QblistsExtraValues))]
	[DefaultEvent("OnWarning")]
	public class Qblists : System.ComponentModel.Component, App.Transactions.TelriRaComponent2, App.Transactions.IDataReceiver, App.Transactions.IClientManager {

		#region Members

		/// <summary>
		/// Record that every QuickBooks property and operation below delegates to. It is built in
		/// the constructor with this component and syncObj, and disposed in MyDispose.
		/// </summary>
		ListRecord m;

		#endregion

		#region Locals

		/// <summary>
		/// Lock object handed to the record at construction. Each Fire method also holds it while
		/// it waits for a marshalled handler to finish.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Runtime license key. It is set by the constructor or the RuntimeLicense setter, or
		/// filled lazily by the RuntimeLicense getter, and it is passed to the K call on the first
		/// operation. Null means no key is held.
		/// </summary>
		private System.String rtk;
		/// <summary>
		/// Static key for LicenseManager.LockContext and UnlockContext, so other code cannot
		/// replace the constructor's temporary runtime context while Validate runs. Because the
		/// field is static, every instance uses the same object.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();

		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's final branch. It stays
		/// null in the other branches, and MyDispose disposes and clears it.
		/// </summary>
		private System.ComponentModel.License lob;

		private static Object httpCtx = null;
		private static Object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Any exception thrown while obtaining the context yields null, which the constructor
		/// treats as having no HTTP context.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx != null ? httpCtx : GetHttpContextBase();
			} catch (Exception ex) {
				return null;
			}
		}

		#endregion

		#region Constructors and Finalizers

		/// <summary>
		/// No container and no key, so licensing falls to the HTTP-context branch or the plain
		/// Validate branch unless ISessionCommands.P() returns true.
		/// </summary>
		public Qblists() : this((System.ComponentModel.IContainer)null, (System.String)null) {}

		public Qblists(System.String rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

		public Qblists(System.ComponentModel.IContainer container) : this(container, (System.String)null) {}

		private bool rtk_pass = false;
		/// <summary>
		/// All other constructors funnel here. Adding the component to a non-null container lets
		/// that container's Dispose reach this component's Dispose.
		/// </summary>
		public Qblists(System.ComponentModel.IContainer container, System.String rtk) {
			if (container != null)
				container.Add(this);
			
			try {
				syncObj = new Object();
				// The record receives this component and the same syncObj that the Fire methods
				// lock, so both sides use one lock object.
				m = new ListRecord(this, syncObj);

				// Seeds the record: active, not taxable, empty strings, zero days, and a raw 0 for
				// the list type and the request mode, which the ListType and QBRequestMode getters
				// cast back to their enums. QBXMLVersion and the request id are not seeded here.
				m.SetIsActive(true);
				m.SetIsTaxable(false);
				m.SetListType(0);
				m.SetParentListId("");
				m.SetParentFullName("");
				m.SetExpenseAccountListId("");
				m.SetExpenseAccountFullName("");
				m.SetWageType("");
				m.SetConnectionString("");
				m.SetDisplayName("");
				m.SetRequestMode(0);
				m.SetSalesRepListId("");
				m.SetSalesRepName("");
				m.SetDescription("");
				m.SetDiscountDay(0);
				m.SetDiscountPercent("");
				m.SetDueDay(0);
			}
			catch (NativeException ex) {
			}
			

			// The first matching branch wins: P() returning true, then a key passed in, then an
			// HTTP context at run time, and otherwise a normal LicenseManager check. The first two
			// branches set rtk_pass, so later operations skip their own K call.
			if (App.Transactions.ISessionCommands.P())
				rtk_pass = true;
			else if (rtk != null) {
					// Keeping the key lets the RuntimeLicense getter return it without generating
					// another.
					this.rtk = rtk;
					App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
					rtk_pass = true;
			}
			else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
					// Locking the LicenseManager type object serialises this swap against other
					// instances doing the same. The order is: save the current context, install a
					// RuntimeLicenseContext, lock it, validate, then unlock before restoring,
					// because LicenseManager rejects context changes while it is locked.
					lock(typeof(LicenseManager)) {
						LicenseContext tmpLC = LicenseManager.CurrentContext;
						try {
							LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
							LicenseManager.LockContext(licenseManagerLock);
							// The License this returns is not kept, and any exception is caught.
							// rtk_pass therefore stays false, and the first operation runs the K
							// call with rtk as it stands.
							LicenseManager.Validate(typeof(Qblists), this);
						}
						catch (Exception ex) {
						}
						finally {
							// Runs even if Validate throws, so the context is never left locked or
							// replaced.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = tmpLC;
						}				
					}
			}
			else
				lob = LicenseManager.Validate(typeof(Qblists), this);
		}

		/// <summary>
		/// Releases the license first and then the record. Clearing lob makes a repeated call skip
		/// the license dispose.
		/// </summary>
		private void MyDispose() {
			if(lob != null){
				lob.Dispose();
				lob = null;
			}
			if (m != null)
				m.Dispose();
		}

		[
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Description("Runtime license key (derived automatically from the development license)."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
		]
		public string RuntimeLicense {
			// A cached non-empty key is returned as it is. Otherwise LicenseKeyGenerator.B is
			// asked for one and the result is cached in rtk. licError is filled but not examined,
			// and exceptions are swallowed, so the getter returns an empty string instead of
			// throwing when no key results.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				
				try {
					int licError = 0;
					rtk = App.Transactions.LicenseKeyGenerator.B(93, typeof(Qblists), ref licError);
				}
				catch (Exception ex) {
				}
				
				return rtk != null ? rtk : "";
			}
			
			// Null and empty values leave the key unchanged. The value "-" passes the length test
			// and is stored, and the second test then resets rtk to null. Assigning "-" therefore
			// clears the key, and the next get tries to produce a new one.
			set {
				if (value != null && value.Length > 0) 
					rtk = value;
				
				if (value == "-")
					rtk = null;
			}
		}

		/// <summary>
		/// MyDispose runs inside try, so base.Dispose still runs if releasing the license or the
		/// record throws. Both steps run whether disposing is true or false.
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
		#region Properties

		[System.ComponentModel.ParenthesizePropertyName(true),
		System.ComponentModel.Description("Information about the component. Click to visit the product web page."),
		System.ComponentModel.DefaultValue("QuickBooks Integrator 2016 - www.nsoftware.com"),
		System.ComponentModel.Editor(typeof(AboutQblistsTypeEditor), typeof(UITypeEditor))]
		public string About {
			// Returns fixed text. The empty setter ignores any assigned value.
			get {
				return "QuickBooks Integrator 2016 [Build 7240]";
			}
			set {}
		}
		#endregion
		#region Events

		public delegate void OnErrorHandler(object sender, QblistsErrorEventArgs e);
		/// <summary>
		/// Handler list behind OnError. FireError invokes it, and the other Fire methods call it
		/// directly when their own handler throws.
		/// </summary>
		internal OnErrorHandler bvi;
		[System.ComponentModel.Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// Synchronized add and remove lock on this instance, so concurrent subscriptions
			// cannot lose handlers. Removing the last handler leaves the field null, which the
			// Fire methods test before raising.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { bvi = (OnErrorHandler)Delegate.Combine(bvi, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bvi = (OnErrorHandler)Delegate.Remove(bvi, value); }
		}


		/// <summary>
		/// A handler may change e's accept flag, and FireSSLServerAuthentication copies that flag
		/// back into the caller's array.
		/// </summary>
		public delegate void OnSSLServerAuthenticationHandler(object sender, QblistsSSLServerAuthenticationEventArgs e);
		internal OnSSLServerAuthenticationHandler bvj;
		[System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { bvj = (OnSSLServerAuthenticationHandler)Delegate.Combine(bvj, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bvj = (OnSSLServerAuthenticationHandler)Delegate.Remove(bvj, value); }
		}


		public delegate void OnSSLStatusHandler(object sender, QblistsSSLStatusEventArgs e);
		internal OnSSLStatusHandler bvk;
		[System.ComponentModel.Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { bvk = (OnSSLStatusHandler)Delegate.Combine(bvk, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bvk = (OnSSLStatusHandler)Delegate.Remove(bvk, value); }
		}


		public delegate void OnStatusHandler(object sender, QblistsStatusEventArgs e);
		internal OnStatusHandler bvl;
		[System.ComponentModel.Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { bvl = (OnStatusHandler)Delegate.Combine(bvl, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bvl = (OnStatusHandler)Delegate.Remove(bvl, value); }
		}


		public delegate void OnWarningHandler(object sender, QblistsWarningEventArgs e);
		internal OnWarningHandler bvm;
		[System.ComponentModel.Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { bvm = (OnWarningHandler)Delegate.Combine(bvm, value); }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { bvm = (OnWarningHandler)Delegate.Remove(bvm, value); }
		}

		/// <summary>
		/// When this is set and the caller is not on the control's thread, each Fire method
		/// marshals its handler with BeginInvoke and blocks until the handler completes. Otherwise
		/// handlers run on the calling thread.
		/// </summary>
		private Control invoker;
		[System.ComponentModel.DefaultValue(null),
		System.ComponentModel.Browsable(true),
		System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			// The record owns the value in both directions; this component stores no sync root of
			// its own.
			get { return m.GetSyncRoot(); }
			set { ((ISessionCommands)m).SetSyncRoot(value); }
		}

		#endregion
		#region Methods

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, System.String description) {
			if (bvi != null) {
				QblistsErrorEventArgs e = new QblistsErrorEventArgs();
				e.Charset = ((ISessionCommands)m).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					// InvokeRequired is true only when the control's handle belongs to another
					// thread. The handler is then queued with BeginInvoke while syncObj is held,
					// and the loop calls SyncUtility.h with syncObj and 10 until the IAsyncResult
					// completes. EndInvoke then rethrows any handler exception here, so the catch
					// below sees it.
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) { 
							System.IAsyncResult ar = invoker.BeginInvoke(bvi, new object[]{this, e});
							while (!ar.IsCompleted)
								SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						bvi(this, e);
				}
				catch (Exception ex) {
					// The prefix wraps whatever the handler threw. For example, an exception with
					// message "bad value" becomes "External application error: bad value" with
					// code -1.
					NativeException ie = new NativeException(ex, -1, "External application error: " + ex.Message);
					m.ReportError(ie);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, System.String certSubject, System.String certIssuer, System.String status, System.Boolean[] accept) {
			if (bvj != null) {
				QblistsSSLServerAuthenticationEventArgs e = new QblistsSSLServerAuthenticationEventArgs();
				e.Charset = ((ISessionCommands)m).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) { 
							System.IAsyncResult ar = invoker.BeginInvoke(bvj, new object[]{this, e});
							while (!ar.IsCompleted)
								SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						bvj(this, e);
				}
				catch (Exception ex) {
					NativeException ie = new NativeException(ex, -1, "External application error: " + ex.Message);
					// A failing handler is reported to OnError subscribers on the current thread,
					// bypassing InvokeThrough. The code and description are taken from the
					// wrapper, and the record's ReportError is called afterwards.
					if (bvi != null) {
						QblistsErrorEventArgs e1 = new QblistsErrorEventArgs();
						e1._ErrorCode = ie.G();
						e1._Description = ie.A();
						bvi(this, e1);
					}					
					m.ReportError(ie);
				}
				
				// Runs after the catch as well, so a choice a handler made before throwing is
				// still returned to the caller.
				accept[0] = e._Accept;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(System.String message) {
			if (bvk != null) {
				QblistsSSLStatusEventArgs e = new QblistsSSLStatusEventArgs();
				e.Charset = ((ISessionCommands)m).GetCharset();
				e._Message = message;

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) { 
							System.IAsyncResult ar = invoker.BeginInvoke(bvk, new object[]{this, e});
							while (!ar.IsCompleted)
								SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						bvk(this, e);
				}
				catch (Exception ex) {
					NativeException ie = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (bvi != null) {
						QblistsErrorEventArgs e1 = new QblistsErrorEventArgs();
						e1._ErrorCode = ie.G();
						e1._Description = ie.A();
						bvi(this, e1);
					}					
					m.ReportError(ie);
				}
				
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(System.String message) {
			if (bvl != null) {
				QblistsStatusEventArgs e = new QblistsStatusEventArgs();
				e.Charset = ((ISessionCommands)m).GetCharset();
				e._Message = message;

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) { 
							System.IAsyncResult ar = invoker.BeginInvoke(bvl, new object[]{this, e});
							while (!ar.IsCompleted)
								SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						bvl(this, e);
				}
				catch (Exception ex) {
					NativeException ie = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (bvi != null) {
						QblistsErrorEventArgs e1 = new QblistsErrorEventArgs();
						e1._ErrorCode = ie.G();
						e1._Description = ie.A();
						bvi(this, e1);
					}					
					m.ReportError(ie);
				}
				
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int code, System.String description) {
			if (bvm != null) {
				QblistsWarningEventArgs e = new QblistsWarningEventArgs();
				e.Charset = ((ISessionCommands)m).GetCharset();
				e._Code = code;
				e._Description = description;

				try {
					if (invoker != null && invoker.InvokeRequired) {
						lock (syncObj) { 
							System.IAsyncResult ar = invoker.BeginInvoke(bvm, new object[]{this, e});
							while (!ar.IsCompleted)
								SyncUtility.h(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
						bvm(this, e);
				}
				catch (Exception ex) {
					NativeException ie = new NativeException(ex, -1, "External application error: " + ex.Message);
					if (bvi != null) {
						QblistsErrorEventArgs e1 = new QblistsErrorEventArgs();
						e1._ErrorCode = ie.G();
						e1._Description = ie.A();
						bvi(this, e1);
					}					
					m.ReportError(ie);
				}
				
			}
		}

		#endregion
		#region Configuration Properties

		/// <summary>
		/// Every property and method wraps NativeException in ZenviRioQblistsException, so callers only
		/// need to catch one exception type.
		/// </summary>
		[System.ComponentModel.Description("Whether or not entity is active."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(true),
		System.ComponentModel.Browsable(true)
		]
		public bool IsActive {
			get {
				try {
					return m.GetIsActive();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetIsActive(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Indicates whether sales tax is charged."),
		System.ComponentModel.Browsable(true),
		System.ComponentModel.DefaultValue(false),
		System.ComponentModel.Category("QBLists")
		]
		public bool IsTaxable {
			get {
				try {
					return m.GetIsTaxable();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetIsTaxable(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Indicates the type of List Object to add or query."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(QblistsListTypes.ltNotSet),
		System.ComponentModel.Browsable(true)
		]
		public QblistsListTypes ListType {
			// The cast is unchecked, so an integer from the record that matches no named
			// QblistsListTypes member comes back as that raw numeric value.
			get {
				try {
					return (QblistsListTypes) m.GetListType();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			// Sends the enum's underlying integer. Any int cast to the enum passes through here
			// without validation.
			set {
				try {
					m.SetListType((int) value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Parent Id for this object."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string ParentId {
			// Backed by the record's parent list id. ParentName below is backed by the parent full
			// name.
			get {
				try {
					return m.GetParentListId();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetParentListId(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Parent Name for this object."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string ParentName {
			get {
				try {
					return m.GetParentFullName();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetParentFullName(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Expense account Id."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string PayrollAccountId {
			// Backed by the record's expense-account id. PayrollAccountName is likewise backed by
			// the expense-account full name.
			get {
				try {
					return m.GetExpenseAccountListId();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetExpenseAccountListId(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Expense account Name."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string PayrollAccountName {
			get {
				try {
					return m.GetExpenseAccountFullName();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetExpenseAccountFullName(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Type type of pay."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string PayrollWageType {
			get {
				try {
					return m.GetWageType();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetWageType(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("An aggregate consisting of various QuickBooks connection properties."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string QBConnectionString {
			get {
				try {
					// The cast selects the AccountingConnection version of GetConnectionString.
					// Without it the call binds to the bool GetConnectionString that QbRequestBase declares.
					return ((AccountingConnection)m).GetConnectionString();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetConnectionString(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Name of the object."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string QBName {
			// Backed by the record's display name.
			get {
				try {
					return m.GetDisplayName();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetDisplayName(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("The request aggregate."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public string QBRequestAggregate {
			get {
				try {
					// The cast selects the QbRequestBase version of GetRequestXml2.
					return ((QbRequestBase)m).GetRequestXml2();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			// Writes go to SetRequestXml, a different record member from the GetRequestXml2 that
			// the getter reads.
			set {
				try {
					m.SetRequestXml(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("The Id of the next message to be sent to QuickBooks."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public string QBRequestId {
			// Read through the AccountingConnection view of the record and written directly. Both
			// directions use the message-set id.
			get {
				try {
					return ((AccountingConnection)m).GetMessageSetId();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetMessageSetId(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Defines whether the request is made online or stored offline."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(QblistsQBRequestModes.rmOnline),
		System.ComponentModel.Browsable(true)
		]
		public QblistsQBRequestModes QBRequestMode {
			// Unchecked cast, as in ListType. An unnamed integer from the record is returned as a
			// raw QblistsQBRequestModes value.
			get {
				try {
					return (QblistsQBRequestModes) m.GetRequestMode();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetRequestMode((int) value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("The last QBXML response aggregate received from QuickBooks."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public string QBResponseAggregate {
			get {
				try {
					return m.GetResponseXml();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			// Assigning hands the text to the record's ProcessResponseXml instead of storing it
			// here. ImportQBXML uses ProcessResponse instead.
			set {
				try {
					m.ProcessResponseXml(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("The version of QBXML used in the outgoing message."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue("3.0"),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public string QBXMLVersion {
			// The constructor does not seed this value, so it comes from the record's initial
			// state. The designer attribute names 3.0 as the default.
			get {
				try {
					return m.GetQbxmlVersion();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetQbxmlVersion(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("An alphanumerical identifier generated by the server."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.ReadOnly(true),
		System.ComponentModel.Browsable(false),
		System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public string RefId {
			// Read-only here: it returns the record's list id, and this class offers no setter for
			// it.
			get {
				try {
					return m.GetListId();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Sales representative's entity Id."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string SalesRepEntityId {
			get {
				try {
					return m.GetSalesRepListId();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetSalesRepListId(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Sales representative's entity name."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string SalesRepEntityName {
			get {
				try {
					return m.GetSalesRepName();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetSalesRepName(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Longer explanation of QBName ."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string TaxCodeDescription {
			// Backed by the record's general description field.
			get {
				try {
					return m.GetDescription();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetDescription(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("If the bill is paid within this period, a discount applies."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(0),
		System.ComponentModel.Browsable(true)
		]
		public int TermsDiscountDay {
			// Seeded to 0 by the constructor. No range check happens here, so negative values
			// reach the record as they are.
			get {
				try {
					return m.GetDiscountDay();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetDiscountDay(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Discount that applies to a payment."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(""),
		System.ComponentModel.Browsable(true)
		]
		public string TermsDiscountPercent {
			// Held as a string rather than a number, so no numeric parsing or range check happens
			// at this layer.
			get {
				try {
					return m.GetDiscountPercent();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetDiscountPercent(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		[System.ComponentModel.Description("Indicates when payment is due."),
		System.ComponentModel.Category("QBLists"),
		System.ComponentModel.DefaultValue(0),
		System.ComponentModel.Browsable(true)
		]
		public int TermsDueDay {
			// Seeded to 0 by the constructor and passed to the record without a range check, as
			// TermsDiscountDay is.
			get {
				try {
					return m.GetDueDay();
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
			set {
				try {
					m.SetDueDay(value);
				}
				catch (NativeException e) {
					throw new ZenviRioQblistsException(e);
				}
			}
		}

		#endregion
		#region Configuration Data Transfer Methods

		#endregion
		#region Other Methods

		/// <summary>
		/// Every operation starts with the same license step. If rtk_pass is still false, the K
		/// call runs with the current rtk, which may be null. The flag is set only after K returns,
		/// so an exception from K leaves it false and the next call retries. Add then forwards to
		/// SendAdd.
		/// </summary>
		public void Add() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.SendAdd();
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Returns the record's answer for the given request id unchanged.
		/// </summary>
		public string CheckRequestStatus(System.String requestId) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				return m.CheckRequestStatus(requestId);
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Forwards to the record's CloseConnection, the counterpart of OpenQBConnection.
		/// </summary>
		public void CloseQBConnection() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.CloseConnection();
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// The exact, case-sensitive string "NodeID" is answered by ConfigDefaults.x without
		/// consulting the record. Every other string, null included, goes to the record's Config.
		/// </summary>
		public string Config(System.String configurationString) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			if (configurationString == "NodeID") {
				return App.Transactions.ConfigDefaults.x();
			}
			
			try {
				return ((ISessionCommands)m).Config(configurationString);
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		public void Delete() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.SendQuery();
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// The id is forwarded unchanged to SendGet, with no null or empty check at this level.
		/// </summary>
		public void Get(System.String id) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				// A failure from the record surfaces as ZenviRioQblistsException, the same as in the
				// other methods.
				m.SendGet(id);
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Passes fullName to BuildGetByName, a Build member rather than a Send member like the one
		/// Get uses.
		/// </summary>
		public void GetByName(System.String fullName) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.BuildGetByName(fullName);
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Looks up the value through the record's FindCustomFieldValue and returns it exactly as
		/// the record gives it.
		/// </summary>
		public string GetCustomField(System.String fieldName) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				return m.FindCustomFieldValue(fieldName);
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Feeds externally obtained XML to the record's ProcessResponse. This is the alternative
		/// to setting QBResponseAggregate, which uses ProcessResponseXml.
		/// </summary>
		public void ImportQBXML(System.String XMLData) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.ProcessResponse(XMLData);
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Opens the record's connection after the license step. Failures surface as
		/// ZenviRioQblistsException.
		/// </summary>
		public void OpenQBConnection() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.OpenConnection();
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Calls only the record's ResetResponse. Property values are not re-seeded here the way
		/// the constructor seeds them.
		/// </summary>
		public void Reset() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.ResetResponse();
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Passes the name and value to the record unchanged.
		/// </summary>
		public void SetCustomField(System.String fieldName, System.String fieldValue) {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.SetCustomField(fieldName, fieldValue);
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		/// <summary>
		/// Sends a modify request through SendMod, in contrast to Add's SendAdd.
		/// </summary>
		public void Update() {
			if (!rtk_pass) {
				App.Transactions.LicenseKeyGenerator.K(93, typeof(Qblists), rtk);
				rtk_pass = true;
			}
			
			try {
				m.SendMod();
			}
			catch (NativeException e) {
				throw new ZenviRioQblistsException(e);
			}
		}

		#endregion

	}

}
