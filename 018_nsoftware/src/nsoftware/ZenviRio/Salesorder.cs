using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using nsoftware.ZenviRio;

namespace nsoftware.ZenviRio {
  /// <summary>
  /// The Salesorder component is used to create orders for inventory or non-inventory items in QuickBooks.
  ///
  ///<dl>
  ///<dt><b>Sales Order</b></dt>
  ///
  ///<dd>
  ///The Salesorder component is used to create orders for inventory or non-inventory items in QuickBooks.
  ///<br>
  ///Create a new sales order with the Add method, which uses input properties such as CustomerId,
  ///LineItems, and BillingAddress to specify the desired customer and other information about the order
  ///you want to create.
  ///<br>
  ///Communication with QuickBooks can be either online or offline through the use of the <i>QBRequestMode</i> property.
  ///When <i>QBRequestMode</i> is <code>rmOnline</code>, the request to QuickBooks is generated and posted immediately.
  ///In this mode, the <i>QBResponseAggregate</i> property can be evaluated for results immediately after a call
  ///to a qbXML method.
  ///<br>
  ///The <i>QBRequestId</i> value can be recorded and used to check for the status of the corresponding request
  ///at a later time using the <i>CheckRequestStatus</i> method.
  ///<p>
  ///You can use <i>Config</i> to set advanced configuration parameters.
  ///</p>
  ///<p>
  ///You can use a control to display errors and warnings by handling the <i>OnError</i> and
  ///<i>OnWarning</i> events.
  ///</p>
  ///</dd>
  ///
  ///</dl>
  ///</summary>
  [System.ComponentModel.DefaultEvent("OnWarning")]
  [System.ComponentModel.LicenseProviderAttribute(typeof(SalesorderExtraValues))]
  public class Salesorder : System.ComponentModel.Component, App.Transactions.TelriRaComponent6, App.Transactions.IDataReceiver, App.Transactions.IClientManager {
	/// <summary>
	/// Every property and method delegates to this inner transaction object; it is created once in
	/// the constructor and disposed with the component.
	/// </summary>
	private App.Transactions.SalesOrder obj;
	/// <summary>
	/// The inner object receives this same instance, and the Fire methods lock on it while they
	/// wait for a marshalled handler.
	/// </summary>
	private Object syncObj;

	/// <summary>
	/// LockContext and UnlockContext must be given the same object, so this one static instance is
	/// shared by every Salesorder.
	/// </summary>
	private static readonly object licenseManagerLock = new object();

	private static Object httpCtx = null;

	private static Object GetHttpContextBase() {
		return null;
	}
	/// <summary>
	/// Any exception while resolving the context is swallowed and treated as no context, which
	/// sends the constructor to the plain LicenseManager.Validate branch.
	/// </summary>
	private static Object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch	{
			return null;
		}
	}

/// <summary>
/// The runtime key given to the constructor, assigned through RuntimeLicense, or cached by its
/// getter; null means no key yet.
/// </summary>
private string rtk;

/// <summary>
/// The license returned by LicenseManager.Validate. This component owns it and releases it in
/// MyDispose.
/// </summary>
private System.ComponentModel.License lob;
/// <summary>
/// All overloads chain to the two-argument constructor; a null container or null key just skips
/// that step.
/// </summary>
public Salesorder() : this(null, null) { }

public Salesorder(string rtk) : this(null, rtk) { }

public Salesorder(System.ComponentModel.IContainer container) : this(container, null) { }

    /// <summary>
    /// Set once any license check succeeds. Every public method tests it first, so a failed or
    /// skipped check is retried on each call until one passes.
    /// </summary>
    private bool rtk_pass = false;
    public Salesorder(System.ComponentModel.IContainer container, string rtk)
    {
       // Joining the container first lets a designer-managed container dispose this component
       // along with its siblings.
       if (container != null) container.Add(this);

       try
       {
          // syncObj must exist before the inner object is built, because the inner object is
          // handed it.
          syncObj = new Object();
		  obj = new App.Transactions.SalesOrder(this, syncObj);
// These calls put the inner object into its default state. They share one try block, so a
// NativeException from any call skips every call after it, and construction goes on without
// rethrowing.
obj.SetBillingAddress("");
obj.SetCustomerId("");
obj.SetCustomerMessageId("");
obj.SetCustomerMessageName("");
((App.Transactions.SalesDocument)obj).SetCustomerName("");
obj.SetDueDate("");
((App.Transactions.TransactionOperation)obj).SetIncludeLinkedTxns(false);
obj.SetIsToBePrinted(false);
obj.SetManuallyClosed(0);
obj.SetMemo("");
obj.SetOther("");
obj.SetPONumber("");
obj.SetConnectionMode(0);
obj.SetConnectionString("");
obj.SetRequestMode(0);
obj.SetRefNumber("");
obj.SetSalesRepId("");
obj.SetSalesRepName("");
obj.SetShipDate("");
obj.SetShipMethodId("");
obj.SetShipMethodName("");
obj.SetShippingAddress("");
obj.SetTaxItemId("");
obj.SetTaxItemName("");
obj.SetTermsId("");
obj.SetTermsName("");
obj.SetTransactionDate("");
       }
       catch (App.Transactions.NativeException e)
       {
       }

		// Licensing is tried in a fixed order: an already licensed session, then an explicit key,
		// then the framework LicenseManager.
		if(App.Transactions.ISessionCommands.IsLicensed()) {
			rtk_pass = true;
		} 
		else {
			if(rtk != null) {
				this.rtk = rtk; 
				// Any exception from ValidateKey leaves this constructor, so rtk_pass becomes true
				// only if the key is accepted. rtk is stored before the check and stays set even
				// if it fails.
				App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk);
				rtk_pass = true;
			}
			else {
				// A temporary license context is swapped in only at runtime and only when a
				// context is found; every other case uses the direct Validate call below.
				if(GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// LicenseManager.CurrentContext is process-wide, so the swap is serialized
					// across all instances by locking on the LicenseManager type.
					lock(typeof(LicenseManager)) {
						LicenseContext old = LicenseManager.CurrentContext;
						try{
							// The context must be replaced before LockContext, because once locked
							// it cannot be changed until UnlockContext is given the same lock
							// object.
							LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
							LicenseManager.LockContext(licenseManagerLock);
							// A failure here is swallowed, and the license from this call is not
							// kept. rtk_pass stays false, so the first method call repeats the
							// check through ValidateKey.
							LicenseManager.Validate(typeof(Salesorder), this);
						}
						catch(Exception d) {
						}
						finally {
							// Unlock comes before the restore; assigning CurrentContext while it
							// is still locked would throw. The finally block runs even when
							// Validate fails.
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = old;
						}
					} 
				}
				else {
					// LicenseManager.Validate throws LicenseException when no valid license is
					// found, and that exception leaves the constructor. Even on success rtk_pass
					// stays false, so the first method call still runs ValidateKey.
					lob = LicenseManager.Validate(typeof(Salesorder), this);
				}
			}
		}
    }

	private void MyDispose() {
		// lob is cleared after disposal so that a second Dispose call does not release it again.
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if(obj != null) obj.Dispose();
	}
	
	
    /// <summary>
	/// Runtime license key (derived automatically from the development license).
    /// </summary>
    [DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(false)]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		get { 
			// A non-empty cached key is returned without asking the generator again.
			if(rtk != null && rtk.Length > 0) return rtk; 
			try {
				// err_code is filled in by the generator and is not read afterwards.
				int err_code = 0;
				rtk = App.Transactions.LicenseKeyGenerator.GetRuntimeKey(63, typeof(Salesorder), ref err_code);
			}
			catch(Exception e) {}
			if(rtk == null) return "";
			return rtk; }
		// Null and empty values are ignored, so the current key is kept. The value "-" is stored
		// and then cleared at once, which makes the next read derive a new key.
		set { if(value != null && value.Length > 0) rtk = value; if(value == "-") rtk = null; }
	}

	protected override void Dispose(bool disposing) {
		try {
			// base.Dispose runs in the finally block, so the Component teardown still happens if
			// releasing the license or the inner object throws.
			MyDispose();
		}
		finally {
			base.Dispose(disposing);
		}
	}

	/// <summary>
 	/// Information about the component.
	/// </summary>
	[DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
	[Description("Information about the component. Click to visit the product web page.")]
	[ParenthesizePropertyName(true)]
	[Editor(typeof(AboutSalesorderTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public string About {
		get {
			return "QuickBooks Integrator 2016 [Build 7240]";
		}
		// Writes are discarded, so a designer that serializes this property cannot change the
		// returned text.
		set { }
	}

#region Events

#region OnError

  /// <summary>
  /// Information about errors during data delivery.
  /// </summary>
  /// <param name="sender">The object that fired the event.</param>
  /// <param name="e">The event parameter, an instance of nsoftware.ZenviRio.SalesorderErrorEventArgs\</param>
  public delegate void OnErrorHandler(object sender, SalesorderErrorEventArgs e);
	  /// <summary>
	  /// Information about errors during data delivery.
	  /// </summary>
	  [Description("Information about errors during data delivery.")]
	  public event OnErrorHandler OnError;

#endregion 

#region OnSSLServerAuthentication

  /// <summary>
  /// Fired after the server presents its certificate to the client.
  /// </summary>
  /// <param name="sender">The object that fired the event.</param>
  /// <param name="e">The event parameter, an instance of nsoftware.ZenviRio.SalesorderSSLServerAuthenticationEventArgs\</param>
  public delegate void OnSSLServerAuthenticationHandler(object sender, SalesorderSSLServerAuthenticationEventArgs e);
	  /// <summary>
	  /// Fired after the server presents its certificate to the client.
	  /// </summary>
	  [Description("Fired after the server presents its certificate to the client.")]
	  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;

#endregion 

#region OnSSLStatus

  /// <summary>
  /// Shows the progress of the secure connection.
  /// </summary>
  /// <param name="sender">The object that fired the event.</param>
  /// <param name="e">The event parameter, an instance of nsoftware.ZenviRio.SalesorderSSLStatusEventArgs\</param>
  public delegate void OnSSLStatusHandler(object sender, SalesorderSSLStatusEventArgs e);
	  /// <summary>
	  /// Shows the progress of the secure connection.
	  /// </summary>
	  [Description("Shows the progress of the secure connection.")]
	  public event OnSSLStatusHandler OnSSLStatus;

#endregion 

#region OnStatus

  /// <summary>
  /// Shows the progress of the QuickBooks connection.
  /// </summary>
  /// <param name="sender">The object that fired the event.</param>
  /// <param name="e">The event parameter, an instance of nsoftware.ZenviRio.SalesorderStatusEventArgs\</param>
  public delegate void OnStatusHandler(object sender, SalesorderStatusEventArgs e);
	  /// <summary>
	  /// Shows the progress of the QuickBooks connection.
	  /// </summary>
	  [Description("Shows the progress of the QuickBooks connection.")]
	  public event OnStatusHandler OnStatus;

#endregion 

#region OnWarning

  /// <summary>
  /// Fired when a warning occurs.
  /// </summary>
  /// <param name="sender">The object that fired the event.</param>
  /// <param name="e">The event parameter, an instance of nsoftware.ZenviRio.SalesorderWarningEventArgs\</param>
  public delegate void OnWarningHandler(object sender, SalesorderWarningEventArgs e);
	  /// <summary>
	  /// Fired when a warning occurs.
	  /// </summary>
	  [Description("Fired when a warning occurs.")]
	  public event OnWarningHandler OnWarning;

#endregion 

#endregion 

/// <summary>
/// If set to a valid Control, all event calls are synchronized through it.
/// </summary>
[Description("If set to a valid Control, all event calls are synchronized through it.")]
[Browsable(true)]
[DefaultValue(null)]
public System.Windows.Forms.Control InvokeThrough {
	// When this control is set and the event is raised from another thread, handlers run on the
	// control's thread.
	get { return invoker; }
	set { invoker = value; }
}
private System.Windows.Forms.Control invoker;

/// <summary>
/// Gets or sets an object that can be used to synchronize access to this component.
/// </summary>
[Description("Gets or sets an object that can be used to synchronize access to this component.")]
[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
[Browsable(false)]
public Object SyncRoot {
	  // Both accessors pass straight through to the inner object, so whatever it locks on is what
	  // callers receive.
	  get { return obj.GetSyncRoot(); }
	  set { ((App.Transactions.ISessionCommands)obj).SetSyncRoot(value); }
}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		// The event args are only built when a handler is attached, so an unhandled error costs
		// nothing here.
		if (OnError != null) {
			SalesorderErrorEventArgs e = new SalesorderErrorEventArgs();
			e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				// Marshalling happens only when InvokeRequired is true. Handlers raised from the
				// control's own thread are called directly.
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						// BeginInvoke queues the call to the control's thread. The loop then waits
						// on syncObj in 10 ms steps until it finishes, so the caller blocks as if
						// the handler had been called directly.
						IAsyncResult res = invoker.BeginInvoke(OnError, new Object[] { this, e });
						while(!res.IsCompleted) {
							App.Transactions.SyncUtility.Wait(syncObj, 10);
						}
						// EndInvoke rethrows any exception raised by the handler on the control's
						// thread, so it reaches the catch below just as with a direct call.
						invoker.EndInvoke(res);
					}
				}
				else {
					OnError(this, e);
				}
			}
			catch(Exception ie) {
				// Handler exceptions become a NativeException with code -1, and the message is
				// prefixed with "External application error: ". OnError is not raised again here,
				// so a handler that throws does not re-enter itself.
				App.Transactions.NativeException ex = new App.Transactions.NativeException(ie, -1, "External application error: " + ie.Message);
				obj.ReportError(ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (OnSSLServerAuthentication != null) {
			SalesorderSSLServerAuthenticationEventArgs e = new SalesorderSSLServerAuthenticationEventArgs();
			e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// accept is a one-element in/out slot. Element 0 sets the handler's starting value,
			// and an empty array throws before any handler runs.
			e._Accept = accept[0];
			// Certificate and status fields are copied onto the args before the call, so the
			// handler sees only these values.
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult res = invoker.BeginInvoke(OnSSLServerAuthentication, new Object[] { this, e });
						while(!res.IsCompleted) {
							App.Transactions.SyncUtility.Wait(syncObj, 10);
						}
						invoker.EndInvoke(res);
					}
				}
				else {
					OnSSLServerAuthentication(this, e);
				}
			}
			catch(Exception ie) {
				App.Transactions.NativeException ex = new App.Transactions.NativeException(ie, -1, "External application error: " + ie.Message);
				// If this handler throws, OnError is raised directly on the current thread, not
				// through InvokeThrough, before the error is handed to the inner object.
				if (OnError != null) {
					SalesorderErrorEventArgs ee = new SalesorderErrorEventArgs();
					ee._ErrorCode = ex.GetErrorCode();
					ee._Description = ex.GetDescription();
					OnError(this, ee);
				}
				obj.ReportError(ex);
			}
			// The handler's decision is written back even when it threw, so the caller reads
			// whatever Accept held at that moment.
			accept[0] = e._Accept;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message) {
		// This follows the same pattern as FireError: args are built only for attached handlers,
		// marshalled through InvokeThrough when needed, and handler failures are reported to
		// OnError and then to the inner object.
		if (OnSSLStatus != null) {
			SalesorderSSLStatusEventArgs e = new SalesorderSSLStatusEventArgs();
			e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
			e._Message = message;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult res = invoker.BeginInvoke(OnSSLStatus, new Object[] { this, e });
						while(!res.IsCompleted) {
							App.Transactions.SyncUtility.Wait(syncObj, 10);
						}
						invoker.EndInvoke(res);
					}
				}
				else {
					OnSSLStatus(this, e);
				}
			}
			catch(Exception ie) {
				App.Transactions.NativeException ex = new App.Transactions.NativeException(ie, -1, "External application error: " + ie.Message);
				if (OnError != null) {
					SalesorderErrorEventArgs ee = new SalesorderErrorEventArgs();
					ee._ErrorCode = ex.GetErrorCode();
					ee._Description = ex.GetDescription();
					OnError(this, ee);
				}
				obj.ReportError(ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStatus(string message) {
		// Same pattern as FireSSLStatus, carrying only the status message.
		if (OnStatus != null) {
			SalesorderStatusEventArgs e = new SalesorderStatusEventArgs();
			e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
			e._Message = message;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult res = invoker.BeginInvoke(OnStatus, new Object[] { this, e });
						while(!res.IsCompleted) {
							App.Transactions.SyncUtility.Wait(syncObj, 10);
						}
						invoker.EndInvoke(res);
					}
				}
				else {
					OnStatus(this, e);
				}
			}
			catch(Exception ie) {
				App.Transactions.NativeException ex = new App.Transactions.NativeException(ie, -1, "External application error: " + ie.Message);
				if (OnError != null) {
					SalesorderErrorEventArgs ee = new SalesorderErrorEventArgs();
					ee._ErrorCode = ex.GetErrorCode();
					ee._Description = ex.GetDescription();
					OnError(this, ee);
				}
				obj.ReportError(ex);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireWarning(int code, string description) {
		// Same pattern as FireSSLStatus. The warning code and description are passed to the
		// handler unchanged.
		if (OnWarning != null) {
			SalesorderWarningEventArgs e = new SalesorderWarningEventArgs();
			e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
			e._Code = code;
			e._Description = description;
			try {
				if (invoker != null && invoker.InvokeRequired) {
					lock(syncObj) {
						IAsyncResult res = invoker.BeginInvoke(OnWarning, new Object[] { this, e });
						while(!res.IsCompleted) {
							App.Transactions.SyncUtility.Wait(syncObj, 10);
						}
						invoker.EndInvoke(res);
					}
				}
				else {
					OnWarning(this, e);
				}
			}
			catch(Exception ie) {
				App.Transactions.NativeException ex = new App.Transactions.NativeException(ie, -1, "External application error: " + ie.Message);
				if (OnError != null) {
					SalesorderErrorEventArgs ee = new SalesorderErrorEventArgs();
					ee._ErrorCode = ex.GetErrorCode();
					ee._Description = ex.GetDescription();
					OnError(this, ee);
				}
				obj.ReportError(ex);
			}
		}
	}



	/// <summary>
	/// Collection of line items.
	/// </summary>
	[Description("Collection of line items.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SalesOrder")]
    public SalesOrderItemList LineItems {
	  // Each read constructs a new SalesOrderItemList around what the inner object returns. A
	  // failure surfaces as ZenviRioException rather than ZenviRioSalesorderException.
	  get {
	  	try {
	  		return new SalesOrderItemList(obj.GetLineItems(), false);
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioException(e);
	  	}
	  }
	}

	/// <summary>
	/// Information used to reference a transaction that is linked to the existing transaction.
	/// </summary>
	[Description("Information used to reference a transaction that is linked to the existing transaction.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SalesOrder")]
    public LinkedTransactionList LinkedTxns {
	  // Each read constructs a new LinkedTransactionList. Like LineItems, errors surface as
	  // ZenviRioException.
	  get {
	  	try {
	  		return new LinkedTransactionList(obj.GetLinkedTransactions(), true);
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioException(e);
	  	}
	  }
	}

	/// <summary>
	/// Amount of transaction.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Amount of transaction.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public string Amount {
	  // There is no setter, and the designer neither shows it as editable nor serializes it.
	  get {
	  	try {
	  		return obj.GetTotalAmount();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	}

	/// <summary>
	/// Address to bill to.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Address to bill to.")]
	public string BillingAddress {
	  get {
	  	try {
	  		return obj.GetBillingAddress();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetBillingAddress(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// A reference to the customer or customer job.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("A reference to the customer or customer job.")]
	public string CustomerId {
	  get {
	  	try {
	  		return obj.GetCustomerId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetCustomerId(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to message to appear to customer.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to message to appear to customer.")]
	public string CustomerMessageId {
	  get {
	  	try {
	  		return ((App.Transactions.SalesDocument)obj).GetCustomerMessageId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetCustomerMessageId(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to message to appear to customer.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to message to appear to customer.")]
	public string CustomerMessageName {
	  get {
	  	try {
	  		return obj.GetCustomerMessageName();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetCustomerMessageName(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// A reference to the customer or customer job.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("A reference to the customer or customer job.")]
	public string CustomerName {
	  get {
	  	try {
	  		return ((App.Transactions.SalesDocument)obj).GetCustomerName();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  ((App.Transactions.SalesDocument)obj).SetCustomerName(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Date when payment is due.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Date when payment is due.")]
	public string DueDate {
	  get {
	  	try {
	  		return obj.GetDueDate();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetDueDate(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Indicates whether to include linked transactions in the response.
	/// </summary>
	[DefaultValue(false)]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Indicates whether to include linked transactions in the response.")]
	public bool IncludeLinkedTxns {
	  get {
	  	try {
	  		return ((App.Transactions.TransactionOperation)obj).GetIncludeLinkedTxns();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  ((App.Transactions.TransactionOperation)obj).SetIncludeLinkedTxns(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Whether the sales order is fully invoiced.
	/// </summary>
	[DefaultValue(false)]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Whether the sales order is fully invoiced.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public bool IsFullyInvoiced {
	  get {
	  	try {
	  		return obj.GetIsFullyInvoiced();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	}

	/// <summary>
	/// Whether this transaction is to be printed.
	/// </summary>
	[DefaultValue(false)]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Whether this transaction is to be printed.")]
	public bool IsToBePrinted {
	  get {
	  	try {
	  		return obj.GetIsToBePrinted();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetIsToBePrinted(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Whether the sales order is manually closed.
	/// </summary>
	[DefaultValue(ManuallyCloseds.mcNotSet)]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Whether the sales order is manually closed.")]
	public ManuallyCloseds ManuallyClosed {
	  get {
	  	try {
	  		// The integer is cast straight to the enum, so a value with no named member passes
	  		// through unchecked.
	  		return (ManuallyCloseds) obj.GetManuallyClosed();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  // The enum's underlying integer is what the inner object stores; mcNotSet is the
			  // designer default.
			  obj.SetManuallyClosed((int) value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Memo to appear on internal reports only.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Memo to appear on internal reports only.")]
	public string Memo {
	  get {
	  	try {
	  		return ((App.Transactions.SalesDocument)obj).GetMemo();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetMemo(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Pre-defined QuickBooks Custom Field.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Pre-defined QuickBooks Custom Field.")]
	public string Other {
	  get {
	  	try {
	  		return obj.GetOther();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetOther(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// P.O. number.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("P.O. number.")]
	public string PONumber {
	  get {
	  	try {
	  		return obj.GetPONumber();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetPONumber(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// The mode of connection to QuickBooks.
	/// </summary>
	[DefaultValue(SalesorderQBConnectionModes.cmDontCare)]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("The mode of connection to QuickBooks.")]
	public SalesorderQBConnectionModes QBConnectionMode {
	  get {
	  	try {
	  		// The cast does not validate; an integer outside SalesorderQBConnectionModes comes
	  		// back as an unnamed enum value.
	  		return (SalesorderQBConnectionModes) ((App.Transactions.AccountingConnection)obj).GetConnectionMode();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetConnectionMode((int) value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// An aggregate consisting of various QuickBooks connection properties.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("An aggregate consisting of various QuickBooks connection properties.")]
	public string QBConnectionString {
	  get {
	  	try {
	  		return ((App.Transactions.AccountingConnection)obj).GetConnectionString();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetConnectionString(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// The file currently open in QuickBooks.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(false)]
	[Description("The file currently open in QuickBooks.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public string QBOpenCompanyFile {
	  get {
	  	try {
	  		return obj.GetOpenCompanyFile();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	}

	/// <summary>
	/// The request aggregate.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(false)]
	[Description("The request aggregate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string QBRequestAggregate {
	  get {
	  	try {
	  		return ((App.Transactions.QbRequestBase)obj).GetRequestXml2();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetRequestXml(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// The Id of the next message to be sent to QuickBooks.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(false)]
	[Description("The Id of the next message to be sent to QuickBooks.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string QBRequestId {
	  get {
	  	try {
	  		return ((App.Transactions.AccountingConnection)obj).GetMessageSetId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetMessageSetId(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Defines whether the request is made online or stored offline.
	/// </summary>
	[DefaultValue(SalesorderQBRequestModes.rmOnline)]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Defines whether the request is made online or stored offline.")]
	public SalesorderQBRequestModes QBRequestMode {
	  get {
	  	try {
	  		// Same unchecked cast as QBConnectionMode; rmOnline is the designer default.
	  		return (SalesorderQBRequestModes) ((App.Transactions.QbRequestBase)obj).GetRequestMode();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetRequestMode((int) value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// The last QBXML response aggregate received from QuickBooks.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(false)]
	[Description("The last QBXML response aggregate received from QuickBooks.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string QBResponseAggregate {
	  get {
	  	try {
	  		return ((App.Transactions.QbRequestBase)obj).GetResponseXml();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.ProcessResponseXml(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// The version of QBXML used in the outgoing message.
	/// </summary>
	[DefaultValue("3.0")]
    [Category("SalesOrder")]
	[Browsable(false)]
	[Description("The version of QBXML used in the outgoing message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string QBXMLVersion {
	  get {
	  	try {
	  		// The designer default is "3.0"; the setter passes any string through to the inner
	  		// object.
	  		return obj.GetQbxmlVersion();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetQbxmlVersion(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// An alphanumerical identifier generated by the server.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(false)]
	[Description("An alphanumerical identifier generated by the server.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public string RefId {
	  get {
	  	try {
	  		// Read-only and hidden from serialization, so designer-generated code never writes it.
	  		return obj.GetTxnId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	}

	/// <summary>
	/// Reference number for the transaction.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference number for the transaction.")]
	public string RefNumber {
	  get {
	  	try {
	  		return obj.GetRefNumber();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetRefNumber(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to (initials of) sales rep.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to (initials of) sales rep.")]
	public string SalesRepId {
	  get {
	  	try {
	  		return obj.GetSalesRepId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetSalesRepId(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to (initials of) sales rep.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to (initials of) sales rep.")]
	public string SalesRepName {
	  get {
	  	try {
	  		return obj.GetSalesRepName();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetSalesRepName(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Total amount of sales tax.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Total amount of sales tax.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public string SalesTaxTotal {
	  get {
	  	try {
	  		return ((App.Transactions.SalesDocument)obj).GetSalesTaxTotal();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	}

	/// <summary>
	/// Date of shipping.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Date of shipping.")]
	public string ShipDate {
	  get {
	  	try {
	  		return obj.GetShipDate();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetShipDate(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to preferred method of shipping.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to preferred method of shipping.")]
	public string ShipMethodId {
	  get {
	  	try {
	  		return ((App.Transactions.SalesDocument)obj).GetShipMethodId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetShipMethodId(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to preferred method of shipping.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to preferred method of shipping.")]
	public string ShipMethodName {
	  get {
	  	try {
	  		return ((App.Transactions.SalesDocument)obj).GetShipMethodName();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetShipMethodName(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Address to ship to.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Address to ship to.")]
	public string ShippingAddress {
	  get {
	  	try {
	  		return obj.GetShippingAddress();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetShippingAddress(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Gross subtotal; doesn't count taxes/amount already paid.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Gross subtotal; doesn't count taxes/amount already paid.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[ReadOnly(true)]
	public string Subtotal {
	  get {
	  	try {
	  		return obj.GetSubtotal();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	}

	/// <summary>
	/// Reference to detailed taxation information.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to detailed taxation information.")]
	public string TaxItemId {
	  get {
	  	try {
	  		return obj.GetTaxItemId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetTaxItemId(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to detailed taxation information.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to detailed taxation information.")]
	public string TaxItemName {
	  get {
	  	try {
	  		return obj.GetTaxItemName();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetTaxItemName(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to terms of payment.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to terms of payment.")]
	public string TermsId {
	  get {
	  	try {
	  		return obj.GetTermsName();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetTermsId(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Reference to terms of payment.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Reference to terms of payment.")]
	public string TermsName {
	  get {
	  	try {
	  		return obj.GetTermsId();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetTermsName(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}

	/// <summary>
	/// Date of transaction.
	/// </summary>
	[DefaultValue("")]
    [Category("SalesOrder")]
	[Browsable(true)]
	[Description("Date of transaction.")]
	public string TransactionDate {
	  get {
	  	try {
	  		return obj.GetTransactionDate();
	  	}
	  	catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
	  	}
	  }
	  set {
		  try {
			  obj.SetTransactionDate(value);
		  }
		  catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		  }
	  }
	}


/// <summary>
  /// Add the created sales order to the batch.
  ///
  /// The Add method is used to create a new sales order for a defined customer.
  /// </summary>
  public void Add() {
		// Every public method begins with this check. ValidateKey uses rtk as it stands, which is
		// null if no key was ever supplied or derived. If it throws, the flag stays false and the
		// next call checks again.
		if (!rtk_pass) {
			// Reading RuntimeLicense before the first call fills rtk, so the key checked here can
			// come from that getter.
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			// Inner-object failures are rethrown as ZenviRioSalesorderException, so callers catch one
			// type for every method.
			obj.SendAdd();
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Cancels the operation.
  /// </summary>
  public void Cancel() {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			((App.Transactions.TransactionOperation)obj).VoidTransaction();
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
	///
	/// Tells QuickBooks to generate the Id of a finished offline request into the response,
	/// and then returns the response Id.
	///
	/// The CheckRequestStatus method is used to determine if an offline request message has been completed.
	///
	/// </summary>
	/// <param name="requestId">The request Id to check.</param>
	public string CheckRequestStatus(string requestId) {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			// The request Id is passed through unchanged; no empty or null check happens here.
			return obj.CheckRequestStatus(requestId);
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
	}

/// <summary>
  /// Close an already open QuickBooks Connection. If a QuickBooks Connection is not already open an error will be returned.
  /// </summary>
  public void CloseQBConnection() {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			obj.CloseConnection();
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Sets/gets a configuration setting.
  ///
  /// This method provides access to the internal runtime configuration settings.
  /// </summary>
  /// <param name="configurationString">The configuration setting to set/get.</param>
  public string Config(string configurationString) {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		// Only the exact, case-sensitive string "NodeID" is answered here, and it never reaches
		// the inner object. For example, "nodeid" goes to the inner Config call.
		if (configurationString == "NodeID") return App.Transactions.ConfigDefaults.GetNodeId();
		try {
			// Any other string, whether a setting to read or a name=value pair to assign, is
			// handled entirely by the inner object.
			return ((App.Transactions.ISessionCommands)obj).Config(configurationString);
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Add the Delete request to the batch.
  ///
  /// The Delete method is used to delete the Salesorder object specified with QBRequestId.
  /// </summary>
  public void Delete() {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			((App.Transactions.QbRequestBase)obj).SendQuery();
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Add the Get request to the batch.
  ///
  /// The Get method is used to retrieve information about a specific salesorder from QuickBooks.
  /// </summary>
  /// <param name="id">The unique Id or full name of the SalesOrder.</param>
  public void Get(string id) {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			// The Id or full name is passed through unchanged; this method does not check for null
			// or empty values.
			obj.SendGet(id);
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Returns the value of the specified custom field.
  /// </summary>
  /// <param name="fieldName">The name of the field from which to return the value.</param>
  public string GetCustomField(string fieldName) {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			// The field name is passed through unchanged; a failure to find or read it surfaces as
			// ZenviRioSalesorderException.
			return obj.FindCustomFieldValue(fieldName);
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Import a QBXML string.
  ///
  /// The ImportQBXML method is used to read a QBXML aggregate from a string.
  /// </summary>
  /// <param name="XMLData">QBXML aggregate to import.</param>
  public void ImportQBXML(string XMLData) {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			((App.Transactions.QbRequestBase)obj).ProcessResponse(XMLData);
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Open a connection to QuickBooks. This method does not have to be called to establish a connection.
  /// If OpenQBConnection is not called directly, a QuickBooks connection will be created by the component
  /// when processing requests. If reusing a component instance to process multiple qbXML messages a performance
  /// gain can be had by calling OpenQBConnection once at the beginning of a group of qbXML messages and calling
  /// CloseQBConnection at the end.
  /// </summary>
  public void OpenQBConnection() {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			// Calling this is optional. Opening once and closing with CloseQBConnection avoids a
			// new connection for each request.
			obj.OpenConnection();
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Reset all input properties to their default values.
  /// </summary>
  public void Reset() {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			obj.ResetResponse();
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Set the value of the specified custom field.
  /// </summary>
  /// <param name="fieldName">The name of the field.</param>
  /// <param name="fieldValue">The value to set for the field.</param>
  public void SetCustomField(string fieldName, string fieldValue) {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			// Name and value are passed through unchanged; this method does no validation.
			obj.SetCustomField(fieldName, fieldValue);
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

/// <summary>
  /// Add the salesorder data for update to the request.
  ///
  /// The Update method is used to Update the salesorder using the associated input properties.
  /// </summary>
  public void Update() {
		if (!rtk_pass) {
			App.Transactions.LicenseKeyGenerator.ValidateKey(63, typeof(Salesorder), rtk); 
			rtk_pass = true;
		}
		try {
			obj.SendMod();
		}
		catch(App.Transactions.NativeException e) {
	  		throw new ZenviRioSalesorderException(e);
		}
  }

}
}
