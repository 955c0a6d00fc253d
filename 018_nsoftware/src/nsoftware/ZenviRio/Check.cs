using System;
using App.Transactions;
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;using System.Drawing;using System.Web;
using System.Runtime.CompilerServices;
/// <summary>
///   The Check component is used to track check transaction information.
/// </summary>
[DefaultEvent("OnWarning")][LicenseProvider(typeof(nsoftware.ZenviRio.CheckExtraValues))]
public class Check : Component, IComponentCore, IDataReceiver, IClientManager 
{
	CheckTransaction obj;
	object syncObj;
	private string rtk;
	System.ComponentModel.License lob;
	static object httpCtx = null;

	private static readonly object licenseManagerLock = new object();

	/// <summary>
	/// Returns null unconditionally, so GetHttpContext yields httpCtx when it is set and null
	/// otherwise.
	/// </summary>
	private static object GetHttpContextBase()
	{
	  return null;
	}

	private static object GetHttpContext()
	{
	  try
	  {
		// Any exception while looking up a context is treated the same as having none.
		return httpCtx ?? GetHttpContextBase();
	  }
	  catch
	  {
		return null;
	  }
	}

	/// <summary>
	/// Create a new Check object.
	/// </summary>
	public Check()
	 : this(null, null)
	{
	}

	/// <summary>
	/// Create a new Check object using the runtime license supplied.
	/// </summary>
	public Check(string rtk) 
	 : this(null, rtk)
	{
	}

	/// <summary>
	/// Create a new Check object within the given container.
	/// </summary>
	public Check(System.ComponentModel.IContainer container) 
	 : this(container, null)
	{
	}

	/// <summary>
	/// Set once a licence check has passed. Every public method runs Verify lazily on first use
	/// while this is false, then never again for this instance.
	/// </summary>
	bool rtk_pass = false;

	/// <summary>
	/// Create a new Check object within the given container using the supplied runtime license.
	/// </summary>
	public Check(System.ComponentModel.IContainer container, string rtk)

	{
		if (container != null)
		{
			container.Add(this);
		}

	    // Seeds every field with an empty or zero default before any licence check. A
	    // NativeException here is ignored so construction always reaches the licence logic.
	    try {

						syncObj = new object();
		obj = new CheckTransaction(this, syncObj);


				obj.SetAccountListId("");
		obj.SetAccountFullName("");
		obj.SetAddress("");
		obj.SetIsToBePrinted((false));
		obj.SetMemo("");

		obj.SetPayeeEntityListId("");

		obj.SetPayeeEntityFullName("");
		obj.SetConnectionString("");
		obj.SetRequestMode((0));

		obj.SetRefNumber("");


		((ItemExpenseTransaction)obj).SetTxnDate("");

	} catch (NativeException ex) {}

		// In the designer no runtime key is needed, and every method is treated as already
		// licensed.
		if (ISessionCommands.IsDesignTime())
		{
			rtk_pass = true;
			return;
		}

		// Once Verify returns, the supplied key is kept and no method verifies again.
		if (rtk != null)
		{
			this.rtk = rtk;
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
			return;
		}

		if ((GetHttpContext() != null)
		 && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime))
		{
			// Swapping the process-wide license context is done under a lock on the LicenseManager
			// type. LockContext also stops other code replacing the context until it is restored.
			lock (typeof(System.ComponentModel.LicenseManager))
			{

			    var oldCtx = System.ComponentModel.LicenseManager.CurrentContext;
			    try
			    {
			      System.ComponentModel
					.LicenseManager
					.CurrentContext = new RuntimeLicenseContext();
			      System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
			      // In this branch a validation failure is swallowed, lob stays null and rtk_pass
			      // stays false. The first public method then runs Verify with the stored key.
			      System.ComponentModel.LicenseManager.Validate(typeof(Check), this);
			    }
			    catch (Exception) {}
			    finally
			    {
			      // Unlock must come before the context is restored. LicenseManager refuses to
			      // change CurrentContext while it is locked, so the reverse order would throw and
			      // leave the runtime context in place.
			      System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
			      System.ComponentModel.LicenseManager.CurrentContext = oldCtx;
			    }
			  }

			return;
		}

			// LicenseManager.Validate throws LicenseException when no license is granted, which
			// aborts construction. The returned license is kept so MyDispose can release it.
			lob = System.ComponentModel.LicenseManager.Validate(typeof(Check), this);

	}

	/// <summary>
	/// Dispose the object, releasing all resources.
	/// </summary>
	private void MyDispose()
	{
		// lob is nulled after disposal, so a second Dispose does not release it again. obj is not
		// nulled and is disposed on each call.
		if (lob != null)
		{
		  lob.Dispose();
		  lob = null;
		}

		if (obj != null) obj.Dispose();

	}

	/// <summary>
	/// Runtime license key (derived automatically from the development license).
	/// </summary>
	[Browsable(false)]
	[System.ComponentModel.DefaultValue("")]
	[System.ComponentModel.Category("Check")]
	[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
	  get
	  {
	    // A non-empty key, supplied or generated earlier, is returned without regenerating.
	    if((this.rtk != null) && (this.rtk.Length > 0)) return this.rtk;
	    try 
	    {
	      int nt = 0;
	      // nt receives an output count that is not used here. Generation errors are swallowed and
	      // the getter then returns "" rather than null.
	      this.rtk = LicenseKeyGenerator.GetRuntimeLicense(32, typeof(Check), ref nt);
	    } 
	    catch (System.Exception) {}
	    return (this.rtk == null) ? "" : this.rtk;
	  }
	  set
	  {
	    // A null or empty value leaves the current key unchanged. A value of "-" first stores "-",
	    // then the next line clears it to null, so the following get regenerates a key.
	    if(value != null && value.Length > 0) this.rtk = value;
	    if(value == "-") this.rtk = null;
	  }
	}

	/// <summary>
	/// Dispose the object, freeing resources it holds.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		// The finally makes base.Dispose run even when releasing the licence or obj throws.
		try 
		{
			MyDispose();
		}
		finally
		{
			base.Dispose(disposing);
		}
	}

	[DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
	[Editor(typeof(nsoftware.ZenviRio.AboutCheckTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[Description("Information about the component. Click to visit the product web page.")]
	[ParenthesizePropertyName(true)]
	public string About {
		get { return "QuickBooks Integrator 2016 [Build 7240]"; }
		// Assignments are ignored so designer-serialised values have no effect. The getter always
		// returns the same constant.
		set {  }
	}

public delegate void OnErrorHandler(object sender, CheckErrorEventArgs e);
	/// <summary>
	///   Information about errors during data delivery.
	/// </summary>
  [Description("Information about errors during data delivery.")]
public event OnErrorHandler OnError {
    // Synchronized add and remove lock on this instance, so concurrent subscribe and unsubscribe
    // calls do not lose handlers.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	add { bse = (OnErrorHandler)Delegate.Combine(bse, value); }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	remove { bse = (OnErrorHandler)Delegate.Remove(bse, value); }
}
private OnErrorHandler bse;

public delegate void OnSSLServerAuthenticationHandler(object sender, CheckSSLServerAuthenticationEventArgs e);
	/// <summary>
	///   Fired after the server presents its certificate to the client.
	/// </summary>
  [Description("Fired after the server presents its certificate to the client.")]
public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	add { bsf = (OnSSLServerAuthenticationHandler)Delegate.Combine(bsf, value); }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	remove { bsf = (OnSSLServerAuthenticationHandler)Delegate.Remove(bsf, value); }
}
private OnSSLServerAuthenticationHandler bsf;

public delegate void OnSSLStatusHandler(object sender, CheckSSLStatusEventArgs e);
	/// <summary>
	///   Shows the progress of the secure connection.
	/// </summary>
  [Description("Shows the progress of the secure connection.")]
public event OnSSLStatusHandler OnSSLStatus {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	add { bsg = (OnSSLStatusHandler)Delegate.Combine(bsg, value); }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	remove { bsg = (OnSSLStatusHandler)Delegate.Remove(bsg, value); }
}
private OnSSLStatusHandler bsg;

public delegate void OnStatusHandler(object sender, CheckStatusEventArgs e);
	/// <summary>
	///   Shows the progress of the QuickBooks connection.
	/// </summary>
  [Description("Shows the progress of the QuickBooks connection.")]
public event OnStatusHandler OnStatus {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	add { bsh = (OnStatusHandler)Delegate.Combine(bsh, value); }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	remove { bsh = (OnStatusHandler)Delegate.Remove(bsh, value); }
}
private OnStatusHandler bsh;

public delegate void OnWarningHandler(object sender, CheckWarningEventArgs e);
	/// <summary>
	///   Fires when a warning occurs.
	/// </summary>
  [Description("Fired when a warning occurs.")]
public event OnWarningHandler OnWarning {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	add { bsi = (OnWarningHandler)Delegate.Combine(bsi, value); }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	remove { bsi = (OnWarningHandler)Delegate.Remove(bsi, value); }
}
private OnWarningHandler bsi;

	/// <summary>
	///   If set to a valid Control, all event calls are synchronized through it.
	/// </summary>
	[Browsable(true)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[DefaultValue(null)]
	public System.Windows.Forms.Control InvokeThrough {
	  // When set and the caller is off that control's thread, every Fire* method marshals the
	  // handler onto the control's thread and waits for it.
	  get { return invoker; }
	  set { invoker = value; }
	}
	System.Windows.Forms.Control invoker;

	/// <summary>
	/// Gets or sets an object that can be used to synchronize access to this component.
	/// </summary>
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
	  // Reading and writing both go through obj, so a value set here is the one obj hands back.
	  get { return obj.GetSyncRoot(); }
	  set { ((ISessionCommands)obj).SetSyncRoot(value); }
	}

	[EditorBrowsable(EditorBrowsableState.Never)]  public void FireError(int errorCode, string description)
	{
		// Nothing is built or raised when no handler is attached.
		if (bse != null)
		{
			// create the event params
			CheckErrorEventArgs e = new CheckErrorEventArgs();
			e.Charset = ((ISessionCommands)obj).GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			// convert any exceptions thrown in the applications event handler into our 
           		 // exception type
			try {
        		if ((invoker != null) && (invoker.InvokeRequired))
        		{
          		  // The calling thread blocks until the handler has finished on the control's
          		  // thread, so event arguments are still valid when control returns here.
          		  lock (syncObj) {
			    System.IAsyncResult ar = invoker.BeginInvoke(bse, new object[] { this, e });
			    while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
			    invoker.EndInvoke(ar);
			  }
			}
			else bse(this, e);
			}
			catch (Exception ex2)
			{
			// FireError does not raise OnError again for its own handler's exception, so a
			// throwing error handler cannot recurse. The exception is only reported.
			NativeException ex = new NativeException(ex2, -1, "External application error: " + ex2.Message);
			obj.ReportError(ex);
			}

		}

		return;

	}

	[EditorBrowsable(EditorBrowsableState.Never)]	 public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
	{
		if (bsf != null)
		{
			// create the event params
			CheckSSLServerAuthenticationEventArgs e = new CheckSSLServerAuthenticationEventArgs();
			e.Charset = ((ISessionCommands)obj).GetCharset();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// accept must be non-null with at least one element. Otherwise the exception is thrown
			// before the try and is not converted.
			e._Accept = accept[0];
			// convert any exceptions thrown in the applications event handler into our 
           		 // exception type
			try {
        		if ((invoker != null) && (invoker.InvokeRequired))
        		{
          		  lock (syncObj) {
			    System.IAsyncResult ar = invoker.BeginInvoke(bsf, new object[] { this, e });
			    while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
			    invoker.EndInvoke(ar);
			  }
			}
			else bsf(this, e);
			}
			catch (Exception ex2)
			{
			NativeException ex = new NativeException(ex2, -1, "External application error: " + ex2.Message);
			// A handler exception in any non-error event is also raised through OnError before
			// being reported. This call goes straight to the handler, never through InvokeThrough.
			if (bse != null)
			{
				CheckErrorEventArgs f = new CheckErrorEventArgs();
				f._ErrorCode = ex.GetCode ();
				f._Description = ex.GetDescription ();
				bse(this, f);
			}

			obj.ReportError(ex);
			}

			// The handler's decision is written back into the caller's array. If the handler
			// threw, the value is whatever it held at that point, starting from the incoming
			// accept[0].
			accept[0] = e._Accept;
		}

		return;

	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message)
	{
		if (bsg != null)
		{
			// create the event params
			CheckSSLStatusEventArgs e = new CheckSSLStatusEventArgs();
			e.Charset = ((ISessionCommands)obj).GetCharset();
			e._Message = message;
			// convert any exceptions thrown in the applications event handler into our 
           		 // exception type
			try {
        		if ((invoker != null) && (invoker.InvokeRequired))
        		{
          		  lock (syncObj) {
			    System.IAsyncResult ar = invoker.BeginInvoke(bsg, new object[] { this, e });
			    while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
			    invoker.EndInvoke(ar);
			  }
			}
			else bsg(this, e);
			}
			catch (Exception ex2)
			{
			NativeException ex = new NativeException(ex2, -1, "External application error: " + ex2.Message);
			if (bse != null)
			{
				CheckErrorEventArgs f = new CheckErrorEventArgs();
				f._ErrorCode = ex.GetCode ();
				f._Description = ex.GetDescription ();
				bse(this, f);
			}

			obj.ReportError(ex);
			}

		}

		return;

	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStatus(string message)
	{
		if (bsh != null)
		{
			// create the event params
			CheckStatusEventArgs e = new CheckStatusEventArgs();
			e.Charset = ((ISessionCommands)obj).GetCharset();
			e._Message = message;
			// convert any exceptions thrown in the applications event handler into our 
           		 // exception type
			try {
        		if ((invoker != null) && (invoker.InvokeRequired))
        		{
          		  lock (syncObj) {
			    System.IAsyncResult ar = invoker.BeginInvoke(bsh, new object[] { this, e });
			    while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
			    invoker.EndInvoke(ar);
			  }
			}
			else bsh(this, e);
			}
			catch (Exception ex2)
			{
			NativeException ex = new NativeException(ex2, -1, "External application error: " + ex2.Message);
			if (bse != null)
			{
				CheckErrorEventArgs f = new CheckErrorEventArgs();
				f._ErrorCode = ex.GetCode ();
				f._Description = ex.GetDescription ();
				bse(this, f);
			}

			obj.ReportError(ex);
			}

		}

		return;

	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireWarning(int code, string description)
	{
		if (bsi != null)
		{
			// create the event params
			CheckWarningEventArgs e = new CheckWarningEventArgs();
			e.Charset = ((ISessionCommands)obj).GetCharset();
			e._Code = code;
			e._Description = description;
			// convert any exceptions thrown in the applications event handler into our 
           		 // exception type
			try {
        		if ((invoker != null) && (invoker.InvokeRequired))
        		{
          		  lock (syncObj) {
			    System.IAsyncResult ar = invoker.BeginInvoke(bsi, new object[] { this, e });
			    while (!ar.IsCompleted) SyncUtility.Wait(syncObj, 10);
			    invoker.EndInvoke(ar);
			  }
			}
			else bsi(this, e);
			}
			catch (Exception ex2)
			{
			NativeException ex = new NativeException(ex2, -1, "External application error: " + ex2.Message);
			if (bse != null)
			{
				CheckErrorEventArgs f = new CheckErrorEventArgs();
				f._ErrorCode = ex.GetCode ();
				f._Description = ex.GetDescription ();
				bse(this, f);
			}

			obj.ReportError(ex);
			}

		}

		return;

	}
	/// <summary>
	///   Collection of line items indicating individual expenses.
	/// </summary>
	[Browsable(false)]
	[Description("Collection of line items indicating individual expenses.")]
	[Category("Check")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public ExpenseLineList Expenses { 
		get {
		try {
			// Each read builds a new wrapper over obj's list. Failures are wrapped in
			// ZenviRioException, not ZenviRioCheckException as the scalar properties are.
			return new ExpenseLineList(obj.GetExpenseLines(),false);
		}
		catch (NativeException ex) {
			throw new ZenviRioException(ex);
		}
		}
	}

	/// <summary>
	///   Collection of line items.
	/// </summary>
	[Browsable(false)]
	[Description("Collection of line items.")]
	[Category("Check")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public StandardItemList LineItems { 
		get {
		try {
			return new StandardItemList(obj.GetLineItems(),false);
		}
		catch (NativeException ex) {
			throw new ZenviRioException(ex);
		}
		}
	}

	/// <summary>
	///   Reference to account from which funds are being drawn.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Reference to account from which funds are being drawn.")]
	[Category("Check")]
	public string AccountId {
		// Only NativeException is converted to ZenviRioCheckException; any other exception type passes
		// through unchanged.
		get {
			try {
				return obj.GetAccountListId();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetAccountListId(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Reference to account from which funds are being drawn.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Reference to account from which funds are being drawn.")]
	[Category("Check")]
	public string AccountName {
		get {
			try {
				return obj.GetAccountFullName();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetAccountFullName(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Address printed on the check.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Address printed on the check.")]
	[Category("Check")]
	public string Address {
		get {
			try {
				return obj.GetAddress();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetAddress(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Amount of transaction.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[ReadOnly(true)]
	[Description("Amount of transaction.")]
	[Category("Check")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string Amount {
		get {
			try {
				return obj.GetAmount();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Whether this transaction is to be printed.
	/// </summary>
	[Browsable(true)]
	[DefaultValue(false)]
	[Description("Whether this transaction is to be printed.")]
	[Category("Check")]
	public bool IsToBePrinted {
		get {
			try {
				return obj.GetIsToBePrinted();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetIsToBePrinted(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Memo to appear on internal reports only.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Memo to appear on internal reports only.")]
	[Category("Check")]
	public string Memo {
		get {
			try {
				return ((ItemExpenseTransaction)obj).GetMemo();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetMemo(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Reference to payee of check.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Reference to payee of check.")]
	[Category("Check")]
	public string PayeeId {
		get {
			try {
				return obj.GetPayeeEntityListId();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetPayeeEntityListId(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Reference to payee of check.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Reference to payee of check.")]
	[Category("Check")]
	public string PayeeName {
		get {
			try {
				return obj.GetPayeeEntityFullName();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetPayeeEntityFullName(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   An aggregate consisting of various QuickBooks connection properties.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("An aggregate consisting of various QuickBooks connection properties.")]
	[Category("Check")]
	public string QBConnectionString {
		get {
			try {
				return ((AccountingConnection)obj).GetConnectionString();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetConnectionString(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   The request aggregate.
	/// </summary>
	[Browsable(false)]
	[DefaultValue("")]
	[Description("The request aggregate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("Check")]
	public string QBRequestAggregate {
		get {
			try {
				return obj.GetRequestXml2();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetRequestXml(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   The Id of the next message to be sent to QuickBooks.
	/// </summary>
	[Browsable(false)]
	[DefaultValue("")]
	[Description("The Id of the next message to be sent to QuickBooks.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("Check")]
	public string QBRequestId {
		get {
			try {
				return ((AccountingConnection)obj).GetMessageSetId();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetMessageSetId(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Defines whether the request is made online or stored offline.
	/// </summary>
	[Browsable(true)]
	[DefaultValue(CheckQBRequestModes.rmOnline)]
	[Description("Defines whether the request is made online or stored offline.")]
	[Category("Check")]
	public CheckQBRequestModes QBRequestMode {
		get {
			try {
				// The cast does not check range. An integer with no matching CheckQBRequestModes
				// member comes back as an undefined enum value, not an exception.
				return (CheckQBRequestModes) obj.GetRequestMode();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				// The enum is passed as its underlying integer, so member values must match what
				// obj expects.
				obj.SetRequestMode((int) value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   The last QBXML response aggregate received from QuickBooks.
	/// </summary>
	[Browsable(false)]
	[DefaultValue("")]
	[Description("The last QBXML response aggregate received from QuickBooks.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("Check")]
	public string QBResponseAggregate {
		get {
			try {
				return ((QbRequestBase)obj).GetResponseXml();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				// Setting this hands the text to obj as a response to process, not just a stored
				// string.
				obj.ProcessResponseXml(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   The version of QBXML used in the outgoing message.
	/// </summary>
	[Browsable(false)]
	[DefaultValue("3.0")]
	[Description("The version of QBXML used in the outgoing message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("Check")]
	public string QBXMLVersion {
		get {
			try {
				return obj.GetQbxmlVersion();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetQbxmlVersion(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   An alphanumerical identifier generated by the server.
	/// </summary>
	[Browsable(false)]
	[DefaultValue("")]
	[ReadOnly(true)]
	[Description("An alphanumerical identifier generated by the server.")]
	[Category("Check")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string RefId {
		get {
			try {
				return obj.GetTxnId();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Reference number for the transaction.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Reference number for the transaction.")]
	[Category("Check")]
	public string RefNumber {
		get {
			try {
				return obj.GetRefNumber();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				obj.SetRefNumber(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Date of transaction.
	/// </summary>
	[Browsable(true)]
	[DefaultValue("")]
	[Description("Date of transaction.")]
	[Category("Check")]
	public string TransactionDate {
		get {
			try {
				return obj.GetTxnDate();
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
		set {
			try {
				((ItemExpenseTransaction)obj).SetTxnDate(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}

	/// <summary>
	///   Submits a check transaction to be created in QuickBooks.
	/// </summary>
	public void Add()
	{
		// The licence check sits outside the try. A failure there surfaces as thrown by Verify,
		// not as ZenviRioCheckException.
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			obj.SendAdd();
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Cancels an active session with QuickBooks.
	/// </summary>
	public void Cancel()
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			((TransactionOperation)obj).VoidTransaction();
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Determines whether a transaction request has been processed or is pending.
	/// </summary>
	public string CheckRequestStatus(string requestId)
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			return obj.CheckRequestStatus(requestId);
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Closes a previously established QuickBooks connection.
	/// </summary>
	public void CloseQBConnection()
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			obj.CloseConnection();
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Configures or queries a specific internal configuration setting.
	/// </summary>
	public string Config(string configurationString)
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}

		// Only the exact, case-sensitive string "NodeID" is answered locally. It never reaches obj
		// and is not wrapped in ZenviRioCheckException.
		if (configurationString == "NodeID")
		{
			return ConfigDefaults.GetNodeId();
		}
		else
		{
			try {
				// Every other setting string is passed to obj unchanged, including null and empty.
				return ((ISessionCommands)obj).Config (configurationString);
			}
			catch (NativeException ex) {
				throw new ZenviRioCheckException(ex);
			}
		}
	}
	
	/// <summary>
	///   Deletes an existing transaction record in QuickBooks.
	/// </summary>
	public void Delete()
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			((QbRequestBase)obj).SendQuery();
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Performs a query to retrieve a single check.
	/// </summary>
	public void Get(string id)
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			// id is passed as given; empty or null handling is left to obj.
			obj.SendGet(id);
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Gets the value of the element named in FieldName.
	/// </summary>
	public string GetCustomField(string fieldName)
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			return obj.FindCustomFieldValue(fieldName);
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Imports XML records into the instance.
	/// </summary>
	public void ImportQBXML(string XMLData)
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			// The XML is processed as response data, so it fills the component's properties in the
			// same way a received response does.
			obj.ProcessResponse(XMLData);
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Opens a QuickBooks connection.
	/// </summary>
	public void OpenQBConnection()
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			obj.OpenConnection();
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Reinitializes the properties to their default values.
	/// </summary>
	public void Reset()
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			// Only obj's reset is called. The runtime key, InvokeThrough and event handlers are
			// kept.
			obj.ResetResponse();
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Allows direct access to the stored element(s) by name in specified value.
	/// </summary>
	public void SetCustomField(string fieldName, string fieldValue)
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			// Name and value are passed straight through; obj decides how duplicates or unknown
			// names are treated.
			obj.SetCustomField(fieldName,fieldValue);
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
	/// <summary>
	///   Updates an existing check record in QuickBooks using the accompanied unique TxnID value.
	/// </summary>
	public void Update()
	{
		if (!rtk_pass)
		{
			LicenseKeyGenerator.Verify(32, typeof(Check), rtk);
			rtk_pass = true;
		}
		try {
			// The update uses the properties currently held, so the record must be loaded or its
			// identifier set before this call.
			obj.SendMod();
		}
		catch (NativeException ex) {
			throw new ZenviRioCheckException(ex);
		}
	}
	
}
}
