/*
 * Exposes a time-tracking record as an ASP.NET server control that forwards every property and
 * method to one ibq42d8 held in obj. Strings are converted through ibq42d.a in both directions,
 * and ibq42ez failures from setters and methods are rethrown as IBizQBTimetrackingException.
 * Callbacks from obj arrive through the explicit ibq42da implementations and become the Error,
 * Status and Warning events. The constructor resets obj's fields, then picks a license route from
 * the runtime, the init string, the caller's address and the HTTP context. Dispose releases the
 * license before obj.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web;
using System.Net;
using System.Runtime.CompilerServices;

using nsoftware.core;
using nsoftware.core.j2cs;

#region LicenseMonoAll
#endregion

namespace nsoftware.IBizQB {
/// <summary>
/// LicenseManager.Validate in the constructor reaches TimetrackingExtraValues through this
/// attribute.
/// </summary>
[LicenseProvider(typeof(TimetrackingExtraValues))]
[DefaultEvent("OnWarning")]
public class Timetracking : System.Web.UI.Control, nsoftware.core.ibq42u {
	/// <summary>
	/// Created once in the constructor and passed this as both arguments. Every property, method
	/// and event path dereferences it, and MyDispose disposes it.
	/// </summary>
	internal nsoftware.core.ibq42d8 obj;

	#region LicenseDotNet
	/// <summary>
	/// Token for LicenseManager.LockContext and UnlockContext. It keeps other code from replacing
	/// LicenseManager.CurrentContext while the constructor's temporary context is installed.
	/// </summary>
	private static readonly Object licenseManagerLock = new Object();
	/// <summary>
	/// Format string for Render: {0} takes the control's ToString(), {1} its ID and {2} a line of
	/// text.
	/// </summary>
	private static String aspxRenderTemplate =
		"<table cellpadding=4 cellspacing=0 style=\"font:messagebox;color:buttontext;background-color:buttonface;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow\">\r\n" +
			"              <tr><td nowrap><span style=\"font-weight:bold\">{0}</span> - {1}</td></tr>\r\n" +
			"              <tr><td>{2}</td></tr>\r\n" +
			"            </table>";
	/// <summary>
	/// Holds the license from the non-ASP validation path so MyDispose can release it. It stays
	/// null on every other path.
	/// </summary>
	private System.ComponentModel.License lob;

	#region HttpContextLoader
	/// <summary>
	/// Reading HttpContext.Current sits in its own method so that GetHttpContext can turn any
	/// exception from it into null.
	/// </summary>
	private static Object GetHttpContextBase() {
		Object httpContext = System.Web.HttpContext.Current;
		return httpContext;
	}

	private static Object GetHttpContext() {
		try {
			return GetHttpContextBase();
		} catch {
			return null;
		}
	}

	private static bool FromLocalHostBase() {
		Object httpContext = GetHttpContext();
		if(httpContext != null) {
			try {
				HttpContext ctx = (HttpContext)httpContext;
				// Only the first address of the host is compared; the machine's other addresses
				// don't count as local.
				String hostname = Dns.Resolve(Dns.GetHostName()).AddressList[0].ToString();
				if(ctx.Request.UserHostAddress.Equals(hostname)) {
					return true;
				} else {
					if(ctx.Request.UserHostAddress.StartsWith("127.0.0.")) {
						return true;
					}
				}
			} catch {}
		}
		return false;
	}

	/// <summary>
	/// A second catch-all, so the constructor never sees an exception from this check.
	/// </summary>
	private static bool FromLocalHost() {
		try {
			return FromLocalHostBase();
		} catch {
		}
		return false;
	}
	#endregion
	#endregion

	#region Events
	public delegate void OnErrorHandler(object sender, TimetrackingErrorEventArgs e);
	/// <summary>
	/// Backing delegate for OnError. The synchronized accessors below lock on the instance, so
	/// concurrent add and remove don't lose handlers.
	/// </summary>
	private OnErrorHandler errorHandlers;
	/// <include file='docs.xml' path='docs/events[@name="Error"]/*'/>
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { errorHandlers += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { errorHandlers -= value; }
	}
	/// <summary>
	/// Called through obj to raise OnError. With no subscribers it returns before building event
	/// args. An exception from a handler is wrapped in ibq42ez and thrown back into obj unless
	/// obj.ea() returns true, in which case it is dropped.
	/// </summary>
	void nsoftware.core.ibq42da.b(int errorCode, nsoftware.core.j2cs.ibq42d description) {
		if(errorHandlers == null) return;
		TimetrackingErrorEventArgs e = new TimetrackingErrorEventArgs();
		e._ErrorCode = errorCode;
		e._Description = nsoftware.core.j2cs.ibq42d.a(description); 
		try {
			errorHandlers(this, e);
		}
		catch(Exception ex) {
			ibq42ez exx = new ibq42ez(ex);
			if(!obj.ea()) throw exx;
		}
	}
	public delegate void OnStatusHandler(object sender, TimetrackingStatusEventArgs e);
	private OnStatusHandler statusHandlers;
	/// <include file='docs.xml' path='docs/events[@name="Status"]/*'/>
	[Description("Shows the progress of the QuickBooks connection.")]
	public event OnStatusHandler OnStatus {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { statusHandlers += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { statusHandlers -= value; }
	}
	/// <summary>
	/// Raises OnStatus with the same no-subscriber shortcut and the same handling of handler
	/// exceptions as the error path.
	/// </summary>
	void nsoftware.core.ibq42da.a(nsoftware.core.j2cs.ibq42d message) {
		if(statusHandlers == null) return;
		TimetrackingStatusEventArgs e = new TimetrackingStatusEventArgs();
		e._Message = nsoftware.core.j2cs.ibq42d.a(message); 
		try {
			statusHandlers(this, e);
		}
		catch(Exception ex) {
			ibq42ez exx = new ibq42ez(ex);
			if(!obj.ea()) throw exx;
		}
	}
	public delegate void OnWarningHandler(object sender, TimetrackingWarningEventArgs e);
	private OnWarningHandler warningHandlers;
	/// <include file='docs.xml' path='docs/events[@name="Warning"]/*'/>
	[Description("Fired when a warning occurs.")]
	public event OnWarningHandler OnWarning {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add { warningHandlers += value; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove { warningHandlers -= value; }
	}
	/// <summary>
	/// Raises OnWarning, carrying the code and converted description, with the same exception
	/// handling as the other events.
	/// </summary>
	void nsoftware.core.ibq42da.a(int code, nsoftware.core.j2cs.ibq42d description) {
		if(warningHandlers == null) return;
		TimetrackingWarningEventArgs e = new TimetrackingWarningEventArgs();
		e._Code = code;
		e._Description = nsoftware.core.j2cs.ibq42d.a(description); 
		try {
			warningHandlers(this, e);
		}
		catch(Exception ex) {
			ibq42ez exx = new ibq42ez(ex);
			if(!obj.ea()) throw exx;
		}
	}
	#endregion

	/// <include file='docs.xml' path='docs/fields[@name="CustomerName"]/*'/>
	[Category("TimeTracking")]
	[Description("A reference to the customer or customer job.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String CustomerName {
		get {
   			// Each string property follows this pattern. The getter converts obj's value through
   			// ibq42d.a with no exception mapping, and the setter converts the other way and maps
   			// ibq42ez to IBizQBTimetrackingException.
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetCustomerName());
			return s__retval;
		}
		set {
			try { obj.SetCustomerName(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="CustomerId"]/*'/>
	[Category("TimeTracking")]
	[Description("A reference to the customer or customer job.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String CustomerId {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetCustomerId());
			return s__retval;
		}
		set {
			try { obj.SetCustomerId(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="Duration"]/*'/>
	[Browsable(true)]
	[Category("TimeTracking")]
	[Description("The duration of time.")]
	[DefaultValue("")]
	public String Duration {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetDuration());
			return s__retval;
		}
		set {
			try { obj.SetDuration(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="EmployeeName"]/*'/>
	[Category("TimeTracking")]
	[Description("Reference to employee or subcontractor whose time is being tracked.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String EmployeeName {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetEmployeeName());
			return s__retval;
		}
		set {
			try { obj.SetEmployeeName(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="EmployeeId"]/*'/>
	[Category("TimeTracking")]
	[Description("Reference to employee or subcontractor whose time is being tracked.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String EmployeeId {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetEmployeeId());
			return s__retval;
		}
		set {
			try { obj.SetEmployeeId(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="IsBillable"]/*'/>
	[Category("TimeTracking")]
	[Description("Whether or not this time is billable.")]
	[DefaultValue(false)]
	[Browsable(true)]
	public bool IsBillable {
		get {
   			// Boolean values pass to and from obj without conversion.
   			bool b__retval = obj.GetIsBillable();
			return b__retval;
		}
		set {
			try { obj.SetIsBillable( value); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="IsBilled"]/*'/>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("TimeTracking")]
	[Description("Whether or not this time has been billed.")]
	[DefaultValue(false)]
	[Browsable(true)]
	public bool IsBilled {
		get {
   			// Read-only, and excluded from designer serialization, so it is never written back to
   			// obj.
   			bool b__retval = obj.GetIsBilled();
			return b__retval;
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="Notes"]/*'/>
	[Category("TimeTracking")]
	[Description("Notes about this transaction.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String Notes {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetNotes());
			return s__retval;
		}
		set {
			try { obj.SetNotes(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="PayrollWageItemName"]/*'/>
	[Category("TimeTracking")]
	[Description("A payment scheme, such as 'Regular Pay'.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String PayrollWageItemName {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetPayrollWageItemName());
			return s__retval;
		}
		set {
			try { obj.SetPayrollWageItemName(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="PayrollWageItemId"]/*'/>
	[Category("TimeTracking")]
	[Description("A payment scheme, such as 'Regular Pay'.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String PayrollWageItemId {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetPayrollWageItemId());
			return s__retval;
		}
		set {
			try { obj.SetPayrollWageItemId(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="QBAddRequestAggregate"]/*'/>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("TimeTracking")]
	[Description("Request aggregate for an Add.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String QBAddRequestAggregate {
		get {
   			// Read-only; the text comes from obj.bh().
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.bh());
			return s__retval;
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="QBResponseAggregate"]/*'/>
	[Category("TimeTracking")]
	[Description("The last XML response aggregate received from QuickBooks.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String QBResponseAggregate {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.bm());
			return s__retval;
		}
		set {
			// Setting this hands the text to obj.cx, the same call the constructor makes when
			// clearing it.
			try { obj.cx(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="QBConnectionString"]/*'/>
	[Category("TimeTracking")]
	[Description("An aggregate consisting of various QuickBooks connection properties.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String QBConnectionString {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.bw());
			return s__retval;
		}
		set {
			try { obj.aw(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="QBOpenCompanyFile"]/*'/>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("TimeTracking")]
	[Description("The file currently open in QuickBooks.")]
	[DefaultValue("")]
	[Browsable(false)]
	public String QBOpenCompanyFile {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.bv());
			return s__retval;
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="QBConnectionMode"]/*'/>
	[Category("TimeTracking")]
	[Description("The mode of connection to QuickBooks.")]
	[DefaultValue(TimetrackingQBConnectionModes.ciMainWindow)]
	[Browsable(true)]
	public TimetrackingQBConnectionModes QBConnectionMode {
		get {
   			// The integer from obj.b5() is cast straight to the enum, and the setter passes
   			// (int)value to obj.ar. No range check is made here, so an undefined enum value
   			// reaches obj unchanged.
   			TimetrackingQBConnectionModes e__retval = (TimetrackingQBConnectionModes)obj.b5();
			return e__retval;
		}
		set {
			try { obj.ar( (int)value); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="QBRequestId"]/*'/>
	[Category("TimeTracking")]
	[Description("The Id of the next message to be sent to QuickBooks.")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String QBRequestId {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.bt());
			return s__retval;
		}
		set {
			try { obj.av(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="QBXMLVersion"]/*'/>
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("TimeTracking")]
	[Description("The version of QBXML used in the outgoing message.")]
	[DefaultValue("3.0")]
	[Browsable(false)]
	public String QBXMLVersion {
		get {
   			// The constructor doesn't set this, so its initial value is whatever obj.bz() holds
   			// after construction.
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.bz());
			return s__retval;
		}
		set {
			try { obj.cu(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="RefId"]/*'/>
	[Category("TimeTracking")]
	[Description("An alphanumerical identifier generated by the server.")]
	[DefaultValue("")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public String RefId {
		get {
   			// Read-only; the control gives no way to assign it.
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetRefId());
			return s__retval;
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="ServiceItemName"]/*'/>
	[Category("TimeTracking")]
	[Description("Reference to the type of work being performed.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String ServiceItemName {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetServiceItemName());
			return s__retval;
		}
		set {
			try { obj.SetServiceItemName(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="ServiceItemId"]/*'/>
	[Category("TimeTracking")]
	[Description("Reference to the type of work being performed.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String ServiceItemId {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetServiceItemId());
			return s__retval;
		}
		set {
			try { obj.SetServiceItemId(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}
	/// <include file='docs.xml' path='docs/fields[@name="TransactionDate"]/*'/>
	[Category("TimeTracking")]
	[Description("Date of transaction.")]
	[DefaultValue("")]
	[Browsable(true)]
	public String TransactionDate {
		get {
   			String s__retval = nsoftware.core.j2cs.ibq42d.a(obj.GetTransactionDate());
			return s__retval;
		}
		set {
			try { obj.SetTransactionDate(nsoftware.core.j2cs.ibq42d.a(value)); }
			catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
		}
	}

	/// <include file='docs.xml' path='docs/methods[@name="Config"]/*'/>
	public String Config(String configurationString) {
		// Sends the string to obj.by and returns its reply, converted back.
		try { return nsoftware.core.j2cs.ibq42d.a(obj.by( nsoftware.core.j2cs.ibq42d.a(configurationString))); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="Add"]/*'/>
	public void Add() {
		// Each method below is a one-line forwarder to obj, with ibq42ez rethrown as
		// IBizQBTimetrackingException.
		try { obj.dn(); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="Delete"]/*'/>
	public void Delete() {
		try { obj.bn(); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="Get"]/*'/>
	public void Get(String id) {
		// Forwards the id as converted text to obj.cv.
		try { obj.cv(nsoftware.core.j2cs.ibq42d.a(id)); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="Reset"]/*'/>
	public void Reset() {
		try { obj.a(); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="OpenQBConnection"]/*'/>
	public void OpenQBConnection() {
		try { obj.b1(); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="CloseQBConnection"]/*'/>
	public void CloseQBConnection() {
		try { obj.b2(); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="AXMImport"]/*'/>
	public void AXMImport(String XMLData) {
		try { obj.an(nsoftware.core.j2cs.ibq42d.a(XMLData)); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="AXMExport"]/*'/>
	public String AXMExport() {
		try { return nsoftware.core.j2cs.ibq42d.a(obj.a3()); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="WebExport"]/*'/>
	public void WebExport() {
		try { obj.bk(); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="CheckRequestStatus"]/*'/>
	public String CheckRequestStatus(String requestId) {
		// Returns obj.at's reply for the given request id.
		try { return nsoftware.core.j2cs.ibq42d.a(obj.at( nsoftware.core.j2cs.ibq42d.a(requestId))); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="GetCustomField"]/*'/>
	public String GetCustomField(String fieldName) {
		try { return nsoftware.core.j2cs.ibq42d.a(obj.ao( nsoftware.core.j2cs.ibq42d.a(fieldName))); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	/// <include file='docs.xml' path='docs/methods[@name="SetCustomField"]/*'/>
	public void SetCustomField(String fieldName, String fieldValue) {
		// Name and value are converted separately before being passed to obj.b.
		try { obj.b(nsoftware.core.j2cs.ibq42d.a(fieldName),nsoftware.core.j2cs.ibq42d.a(fieldValue)); }
		catch(ibq42ez e) { throw new IBizQBTimetrackingException(e); }
	}

	#region Constructors and Destructors
	/// <summary>
	/// All constructors chain to the two-argument one, with null standing for no container or no
	/// init string.
	/// </summary>
	public Timetracking() : this(null, null) {
	}

	public Timetracking(System.ComponentModel.IContainer container) : this(container, null) {
	}

	public Timetracking(String initstr) : this(null, initstr) {
	}

	public Timetracking(System.ComponentModel.IContainer container, String initstr) {
		#region NonMono
		String tmpInitStr = initstr;
		// The control registers with the container before obj exists, so it stays registered even
		// if the steps below fail.
		if(container != null) container.Add(this);
		try {
			// Settable fields are reset to empty text, false or mode 0. QBRequestId and
			// QBXMLVersion are left as obj creates them. An ibq42ez during the resets is caught,
			// and construction goes on to licensing.
			obj = new nsoftware.core.ibq42d8(this, this);
			obj.SetCustomerName(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetCustomerId(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetDuration(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetEmployeeName(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetEmployeeId(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetIsBillable(false);
			obj.SetNotes(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetPayrollWageItemName(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetPayrollWageItemId(nsoftware.core.j2cs.ibq42d.a(""));
			obj.cx(nsoftware.core.j2cs.ibq42d.a(""));
			obj.aw(nsoftware.core.j2cs.ibq42d.a(""));
			obj.ar( 0);
			obj.SetServiceItemName(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetServiceItemId(nsoftware.core.j2cs.ibq42d.a(""));
			obj.SetTransactionDate(nsoftware.core.j2cs.ibq42d.a(""));
		}
		catch(ibq42ez ibq_e){}

		#region NonMonoDotNet
		#region NonMonoAll
		// Under Mono, no license step runs at all.
		if(Type.GetType("Mono.Runtime") != null) return; //running under Mono
		// An init string is passed to ibq42ba.a under code 68, and the constructor returns without
		// calling LicenseManager.
		if(tmpInitStr != null) {
			nsoftware.core.ibq42ba.a(68, typeof(Timetracking), tmpInitStr);
			return;
		}
		#region NonMonoASP
		// Requests from this machine, as judged by FromLocalHost, skip validation.
		if(FromLocalHost()) return;
		// Within an HTTP request at runtime, validation runs against a temporary ibq42gc context
		// instead of the current one.
		if(GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// Locking typeof(LicenseManager) serializes the swap between threads. The order
			// matters: save, replace, lock, validate, then unlock before restoring. LicenseManager
			// rejects setting CurrentContext while it is locked, so restoring first would throw.
			lock(typeof(LicenseManager)) {
                LicenseContext currentContext = LicenseManager.CurrentContext;
				try {
					LicenseManager.CurrentContext = new nsoftware.core.ibq42gc();
					LicenseManager.LockContext(licenseManagerLock);
					LicenseManager.Validate(typeof(Timetracking), this);
				} catch(Exception ex) {
					int r_code = 0;
					nsoftware.core.ibq42ba.a(68, typeof(Timetracking), ref r_code);
				} finally {
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = currentContext;
				}
			}
			return;
		}
		#endregion
		#region NonMonoAllButASP
		// Outside ASP.NET requests, the license returned by Validate is kept in lob for disposal.
		// Any LicenseException from Validate propagates out of the constructor.
		lob = LicenseManager.Validate(typeof(Timetracking), this);
		#endregion
		#endregion
		#endregion

		#endregion
	}

	/// <summary>
	/// The license is released and cleared first, so repeated calls don't dispose it twice. obj is
	/// disposed on every call.
	/// </summary>
	private void MyDispose() {
		#region LicenseDotNetDispose
		if(lob != null) {
			lob.Dispose();
			lob = null;
		}
		#endregion
		obj.Dispose();
	}

	/// <summary>
	/// finally makes base.Dispose run even if MyDispose throws.
	/// </summary>
	public override void Dispose() {
		try {
			MyDispose();
		} finally {
			base.Dispose();
		}
	}

	protected override void Render(HtmlTextWriter output) {
		#region LicenseRender
		// Output is written only when there is no HTTP context. During a live request the control
		// renders nothing.
		if(HttpContext.Current == null) {
			output.Write(String.Format(aspxRenderTemplate, this, this.ID, "IBiz Integrator for QuickBooks - V4 from Vendor - <a href='http://www.vendor.example/'>www.vendor.example</a>."));
		}
		#endregion
	}

	#endregion
	/// <include file='docs.xml' path='docs/props[@name="About"]/*'/>
	[ParenthesizePropertyName(true)]
	[Editor(typeof(AboutTimetrackingTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	public String About {
		// The getter always returns an empty string and the setter ignores its value. The property
		// exists so the property grid offers the about editor named in the attribute.
		get {
			String ret = "";
			return ret;
		}
		set {
   		}
	}

}
}
