/*
 * Wraps a JournalEntryTxn engine object in a Windows Forms component. The component exposes a
 * journal entry's fields, connection settings and request and response XML as properties, and
 * operations such as add, get, update, void and connection open and close as methods. The data
 * properties and operation methods forward to obj and convert a NativeException into a library
 * exception. The Fire methods raise the component's events, either directly or marshalled onto the
 * InvokeThrough control's thread, and pass any handler exception back to obj as an error. License
 * state is settled in the constructor or, failing that, on the first operation call through
 * rtk_pass.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using App.Transactions;

namespace nsoftware.ZenviRio {

/// <summary>
/// The constructor passes this instance into the engine along with syncObj. The Fire methods are
/// hidden from editors and are the only code here that raises the five events.
/// </summary>
[LicenseProvider(typeof(JournalentryExtraValues))]
[DefaultEvent("OnWarning")]
public class Journalentry : Component, TelriRaComponent7, IDataReceiver, IClientManager {
	/// <summary>
	/// Engine that holds the transaction state; every data property and operation delegates to it.
	/// </summary>
	private JournalEntryTxn obj;
	/// <summary>
	/// Lock object shared with the engine at construction and held by the Fire methods while a
	/// marshalled handler runs.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Cached runtime key, null until it is supplied through the constructor or RuntimeLicense, or
	/// generated by the RuntimeLicense getter.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Set only by the LicenseManager branch of the constructor and released in MyDispose.
	/// </summary>
	private License license;
	/// <summary>
	/// Backing delegates for the five events; each stays null until a handler is added, and the
	/// matching Fire method returns at once while it is null.
	/// </summary>
	private OnErrorHandler onError;
	private OnSSLServerAuthenticationHandler onSSLServerAuthentication;
	private OnSSLStatusHandler onSSLStatus;
	private OnStatusHandler onStatus;
	private OnWarningHandler onWarning;
	/// <summary>
	/// Optional control whose thread receives handler calls when InvokeRequired is true.
	/// </summary>
	private Control invoker;
	/// <summary>
	/// True once a license path has succeeded; operation methods validate rtk only while it is
	/// false.
	/// </summary>
	private bool rtk_pass = false;

	public delegate void OnErrorHandler(object sender, JournalentryErrorEventArgs e);
	public delegate void OnSSLServerAuthenticationHandler(object sender, JournalentrySSLServerAuthenticationEventArgs e);
	public delegate void OnSSLStatusHandler(object sender, JournalentrySSLStatusEventArgs e);
	public delegate void OnStatusHandler(object sender, JournalentryStatusEventArgs e);
	public delegate void OnWarningHandler(object sender, JournalentryWarningEventArgs e);

	/// <summary>
	/// The shorter constructors chain here with null for whichever of the container or the key they
	/// lack.
	/// </summary>
	public Journalentry() : this((IContainer)null, (string)null) {
	}

	public Journalentry(string rtk) : this((IContainer)null, rtk) {
	}

	public Journalentry(IContainer container) : this(container, (string)null) {
	}

	public Journalentry(IContainer container, string rtk) {
		// Registering with a container lets the container dispose this component together with its
		// other components.
		if (container != null) {
			container.Add(this);
		}
		try {
			// syncObj must exist before the engine is built, because the engine receives it as an
			// argument.
			syncObj = new object();
			obj = new JournalEntryTxn(this, syncObj);
			// Seeds the engine with adjustment flag 0, request mode 0, and an empty connection
			// string, reference number and transaction date.
			obj.SetAdjustmentFlag(0);
			obj.SetConnectionString("");
			obj.SetRequestMode(0);
			obj.SetRefNumber("");
			obj.SetTransactionDate("");
		}
		catch (NativeException) {
		}
		// Three license paths are tried in order: the global bypass check, an explicit key
		// validated against this type, or LicenseManager validation whose License is kept for
		// later disposal. Only the first two set rtk_pass here. After the third, the first
		// operation call runs ValidateRuntimeKey with rtk as it stands at that time.
		if (ISessionCommands.IsLicenseBypassed()) {
			rtk_pass = true;
		}
		else if (rtk != null) {
			this.rtk = rtk;
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		else {
			license = LicenseManager.Validate(typeof(Journalentry), this);
		}
	}

	private void MyDispose() {
		// Nulling license means a second dispose skips releasing it again.
		if (license != null) {
			license.Dispose();
			license = null;
		}
		if (obj != null) obj.Dispose();
	}

	protected override void Dispose(bool disposing) {
		// The finally block guarantees base.Dispose runs, removing the component from its
		// container, even if releasing the license or the engine throws.
		try {
			MyDispose();
		}
		finally {
			base.Dispose(disposing);
		}
	}

	[Category("JournalEntry")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Browsable(false)]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public string RuntimeLicense {
		get {
			// A cached non-empty key is returned unchanged. Otherwise a key is generated starting
			// from keyIndex 0 and cached in rtk. Generation exceptions are swallowed, so callers
			// get an empty string rather than null.
			if (rtk != null && rtk.Length > 0) return rtk;
			try {
				int keyIndex = 0;
				rtk = LicenseKeyGenerator.GenerateRuntimeKey(73, typeof(Journalentry), ref keyIndex);
			}
			catch (Exception) {
			}
			return rtk == null ? "" : rtk;
		}
		set {
			// Example: "abc" is stored as is, while null or "" leaves the current key untouched.
			// "-" passes the length check and is stored, then the next line clears rtk to null, so
			// the getter generates a key again.
			if (value != null && value.Length > 0) rtk = value;
			if (value == "-") rtk = null;
		}
	}

	[Editor(typeof(AboutJournalentryTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
	[DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
	[Description("Information about the component. Click to visit the product web page.")]
	[ParenthesizePropertyName(true)]
	public string About {
		get {
			// Returns fixed text; the setter below discards any assigned value.
			return "QuickBooks Integrator 2016 [Build 7240]";
		}
		set {
		}
	}

	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError {
		// Synchronized locks the instance for add and remove, so concurrent subscribers cannot
		// lose a delegate in the read-combine-write of +=.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			onError += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			onError -= value;
		}
	}

	[Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			onSSLServerAuthentication += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			onSSLServerAuthentication -= value;
		}
	}

	[Description("Shows the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			onSSLStatus += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			onSSLStatus -= value;
		}
	}

	[Description("Shows the progress of the QuickBooks connection.")]
	public event OnStatusHandler OnStatus {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			onStatus += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			onStatus -= value;
		}
	}

	[Description("Fired when a warning occurs.")]
	public event OnWarningHandler OnWarning {
		[MethodImpl(MethodImplOptions.Synchronized)]
		add {
			onWarning += value;
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove {
			onWarning -= value;
		}
	}

	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[Browsable(true)]
	[DefaultValue((string)null)]
	public Control InvokeThrough {
		get {
			return invoker;
		}
		set {
			// With null, handlers run on whatever thread calls the Fire method.
			invoker = value;
		}
	}

	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot {
		get {
			// The root is stored in the engine; the setter leaves syncObj unchanged, and the Fire
			// methods keep locking syncObj.
			return obj.GetSyncRoot();
		}
		set {
			((ISessionCommands)obj).SetSyncRoot(value);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		// Args carry the engine's charset. An exception thrown by a handler goes only to
		// obj.ReportError and is never raised again through OnError.
		if (onError == null) return;
		JournalentryErrorEventArgs args = new JournalentryErrorEventArgs();
		args.Charset = ((ISessionCommands)obj).GetCharset();
		args._ErrorCode = errorCode;
		args._Description = description;
		try {
			// Marshalled path: while holding syncObj, the handler is queued with BeginInvoke,
			// IsCompleted is polled through SyncUtility.Wait in steps of 10, and EndInvoke
			// completes the call, so this method returns only after the handler has finished on
			// the control's thread.
			if (invoker != null && invoker.InvokeRequired) {
				lock (syncObj) {
					IAsyncResult result = invoker.BeginInvoke(onError, new object[] { this, args });
					while (!result.IsCompleted) {
						SyncUtility.Wait(syncObj, 10);
					}
					invoker.EndInvoke(result);
				}
			}
			else {
				onError(this, args);
			}
		}
		catch (Exception ex) {
			// The handler's exception is wrapped with code -1 and a message prefix before being
			// reported to the engine.
			NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
			obj.ReportError(error);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (onSSLServerAuthentication == null) return;
		JournalentrySSLServerAuthenticationEventArgs args = new JournalentrySSLServerAuthenticationEventArgs();
		args.Charset = ((ISessionCommands)obj).GetCharset();
		args._CertEncodedB = certEncoded;
		args._CertSubject = certSubject;
		args._CertIssuer = certIssuer;
		args._Status = status;
		args._Accept = accept[0];
		try {
			if (invoker != null && invoker.InvokeRequired) {
				lock (syncObj) {
					IAsyncResult result = invoker.BeginInvoke(onSSLServerAuthentication, new object[] { this, args });
					while (!result.IsCompleted) {
						SyncUtility.Wait(syncObj, 10);
					}
					invoker.EndInvoke(result);
				}
			}
			else {
				onSSLServerAuthentication(this, args);
			}
		}
		catch (Exception ex) {
			NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
			// Unlike FireError, this path also calls OnError handlers directly on the current
			// thread, bypassing InvokeThrough, with code and description taken from the wrapped
			// exception and no charset set. The exception is then reported to obj.
			if (onError != null) {
				JournalentryErrorEventArgs errorArgs = new JournalentryErrorEventArgs();
				errorArgs._ErrorCode = error.GetCode();
				errorArgs._Description = error.GetDescription();
				onError(this, errorArgs);
			}
			obj.ReportError(error);
		}
		// Runs even after a handler exception, so any Accept change made before the throw is still
		// returned to the caller.
		accept[0] = args._Accept;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(string message) {
		if (onSSLStatus == null) return;
		JournalentrySSLStatusEventArgs args = new JournalentrySSLStatusEventArgs();
		args.Charset = ((ISessionCommands)obj).GetCharset();
		args._Message = message;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				lock (syncObj) {
					IAsyncResult result = invoker.BeginInvoke(onSSLStatus, new object[] { this, args });
					while (!result.IsCompleted) {
						SyncUtility.Wait(syncObj, 10);
					}
					invoker.EndInvoke(result);
				}
			}
			else {
				onSSLStatus(this, args);
			}
		}
		catch (Exception ex) {
			NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
			if (onError != null) {
				JournalentryErrorEventArgs errorArgs = new JournalentryErrorEventArgs();
				errorArgs._ErrorCode = error.GetCode();
				errorArgs._Description = error.GetDescription();
				onError(this, errorArgs);
			}
			obj.ReportError(error);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStatus(string message) {
		if (onStatus == null) return;
		JournalentryStatusEventArgs args = new JournalentryStatusEventArgs();
		args.Charset = ((ISessionCommands)obj).GetCharset();
		args._Message = message;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				lock (syncObj) {
					IAsyncResult result = invoker.BeginInvoke(onStatus, new object[] { this, args });
					while (!result.IsCompleted) {
						SyncUtility.Wait(syncObj, 10);
					}
					invoker.EndInvoke(result);
				}
			}
			else {
				onStatus(this, args);
			}
		}
		catch (Exception ex) {
			NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
			if (onError != null) {
				JournalentryErrorEventArgs errorArgs = new JournalentryErrorEventArgs();
				errorArgs._ErrorCode = error.GetCode();
				errorArgs._Description = error.GetDescription();
				onError(this, errorArgs);
			}
			obj.ReportError(error);
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireWarning(int code, string description) {
		if (onWarning == null) return;
		JournalentryWarningEventArgs args = new JournalentryWarningEventArgs();
		args.Charset = ((ISessionCommands)obj).GetCharset();
		args._Code = code;
		args._Description = description;
		try {
			if (invoker != null && invoker.InvokeRequired) {
				lock (syncObj) {
					IAsyncResult result = invoker.BeginInvoke(onWarning, new object[] { this, args });
					while (!result.IsCompleted) {
						SyncUtility.Wait(syncObj, 10);
					}
					invoker.EndInvoke(result);
				}
			}
			else {
				onWarning(this, args);
			}
		}
		catch (Exception ex) {
			NativeException error = new NativeException(ex, -1, "External application error: " + ex.Message);
			if (onError != null) {
				JournalentryErrorEventArgs errorArgs = new JournalentryErrorEventArgs();
				errorArgs._ErrorCode = error.GetCode();
				errorArgs._Description = error.GetDescription();
				onError(this, errorArgs);
			}
			obj.ReportError(error);
		}
	}

	// Public Properties

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	[Category("JournalEntry")]
	[Description("Specifies a collection of credit or debit transactions inside a General Journal Entry.")]
	public JournalLineList JournalLines {
		get {
			try {
				// Each read wraps the engine's current line collection in a new JournalLineList
				// object, and engine failures surface as ZenviRioException.
				return new JournalLineList(obj.GetJournalLines(), false);
			}
			catch (NativeException ex) {
				throw new ZenviRioException(ex);
			}
		}
	}

	[Category("JournalEntry")]
	[Browsable(true)]
	[DefaultValue(JournalentryAdjustments.jeaNotSet)]
	[Description("Indicates whether this Journal Entry is an adjustment or not.")]
	public JournalentryAdjustments Adjustment {
		get {
			try {
				// The engine's integer is cast straight to the enum.
				return (JournalentryAdjustments)obj.GetIsAdjustment();
			}
			catch (NativeException ex) {
				// Every property maps NativeException to ZenviRioJournalentryException, so callers
				// only need to catch one type.
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetAdjustmentFlag((int)value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[Browsable(true)]
	[Description("An aggregate consisting of various QuickBooks connection properties.")]
	[DefaultValue("")]
	[Category("JournalEntry")]
	public string QBConnectionString {
		get {
			try {
				// Read through the AccountingConnection view of the engine, but written with the
				// engine's own setter.
				return ((AccountingConnection)obj).GetConnectionString();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetConnectionString(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[Description("The request aggregate.")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Category("JournalEntry")]
	public string QBRequestAggregate {
		get {
			try {
				// The getter and the setter use different engine calls, GetRequestXml2 and
				// SetRequestXml.
				return obj.GetRequestXml2();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetRequestXml(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[DefaultValue("")]
	[Browsable(false)]
	[Description("The Id of the next message to be sent to QuickBooks.")]
	[Category("JournalEntry")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string QBRequestId {
		get {
			try {
				// Read through AccountingConnection and written with SetMessageSetId on the
				// engine.
				return ((AccountingConnection)obj).GetMessageSetId();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetMessageSetId(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[Category("JournalEntry")]
	[Browsable(true)]
	[DefaultValue(JournalentryQBRequestModes.rmOnline)]
	[Description("Defines whether the request is made online or stored offline.")]
	public JournalentryQBRequestModes QBRequestMode {
		get {
			try {
				return (JournalentryQBRequestModes)obj.GetRequestMode();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetRequestMode((int)value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[DefaultValue("")]
	[Browsable(false)]
	[Category("JournalEntry")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The last QBXML response aggregate received from QuickBooks.")]
	public string QBResponseAggregate {
		get {
			try {
				return ((QbRequestBase)obj).GetResponseXml();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				// Setting hands the XML to ProcessResponseXml, so the engine processes it rather
				// than just storing it; the getter returns the engine's stored response XML.
				obj.ProcessResponseXml(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[Description("The version of QBXML used in the outgoing message.")]
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("3.0")]
	[Category("JournalEntry")]
	public string QBXMLVersion {
		get {
			try {
				return obj.GetQbxmlVersion();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetQbxmlVersion(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[DefaultValue("")]
	[ReadOnly(true)]
	[Browsable(false)]
	[Description("An alphanumerical identifier generated by the server.")]
	[Category("JournalEntry")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public string RefId {
		get {
			try {
				// Read-only: the value comes from the engine's transaction id and has no setter.
				return obj.GetTxnId();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[Description("Reference number for the transaction.")]
	[Browsable(true)]
	[DefaultValue("")]
	[Category("JournalEntry")]
	public string RefNumber {
		get {
			try {
				return obj.GetRefNumber();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetRefNumber(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	[Description("Date of transaction.")]
	[Browsable(true)]
	[Category("JournalEntry")]
	[DefaultValue("")]
	public string TransactionDate {
		get {
			try {
				return obj.GetTransactionDate();
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
		set {
			try {
				obj.SetTransactionDate(value);
			}
			catch (NativeException ex) {
				throw new ZenviRioJournalentryException(ex);
			}
		}
	}

	// Public Methods

	public void Add() {
		// Every operation method opens with this gate: while no license path has passed, rtk is
		// validated, and once that call returns, rtk_pass is set so later calls skip it. The
		// engine call follows, and a NativeException becomes ZenviRioJournalentryException.
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			obj.SendAdd();
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void Cancel() {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Calls the engine's VoidTransaction.
			obj.VoidTransaction();
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public string CheckRequestStatus(string requestId) {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Returns the engine's answer for the given request id.
			return obj.CheckRequestStatus(requestId);
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void CloseQBConnection() {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Closes the engine connection opened by OpenQBConnection.
			obj.CloseConnection();
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public string Config(string configurationString) {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		// An exact, case-sensitive "NodeID" is answered from ConfigDefaults without touching the
		// engine; the license gate still runs first. Any other string goes to the engine's Config.
		if (configurationString == "NodeID") {
			return ConfigDefaults.GetNodeId();
		}
		try {
			return ((ISessionCommands)obj).Config(configurationString);
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void Delete() {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			obj.SendQuery();
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void Get(string id) {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Passes the id to the engine's SendGet.
			obj.SendGet(id);
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public string GetCustomField(string fieldName) {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Looks up the value through the engine's FindCustomFieldValue.
			return obj.FindCustomFieldValue(fieldName);
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void ImportQBXML(string XMLData) {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			((QbRequestBase)obj).ProcessResponse(XMLData);
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void OpenQBConnection() {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Opens the engine connection that CloseQBConnection later closes.
			obj.OpenConnection();
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void Reset() {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Calls the engine's ResetResponse.
			obj.ResetResponse();
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void SetCustomField(string fieldName, string fieldValue) {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Name and value go to the engine together.
			obj.SetCustomField(fieldName, fieldValue);
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}

	public void Update() {
		if (!rtk_pass) {
			LicenseKeyGenerator.ValidateRuntimeKey(73, typeof(Journalentry), rtk);
			rtk_pass = true;
		}
		try {
			// Calls the engine's SendMod.
			obj.SendMod();
		}
		catch (NativeException ex) {
			throw new ZenviRioJournalentryException(ex);
		}
	}
}

/// <summary>
/// Serializable exception type that adds no fields of its own; every constructor hands its
/// arguments to ZenviRioException.
/// </summary>
[Serializable]
public class ZenviRioLineitemgroupsException : ZenviRioException {
	public ZenviRioLineitemgroupsException() {
	}

	public ZenviRioLineitemgroupsException(string msg) : base(msg) {
	}

	public ZenviRioLineitemgroupsException(string msg, Exception e) : base(msg, e) {
	}

	/// <summary>
	/// Serialization constructor, so the runtime can rebuild the exception when deserializing; the
	/// base restores all state.
	/// </summary>
	protected ZenviRioLineitemgroupsException(SerializationInfo info, StreamingContext context) : base(info, context) {
	}

	/// <summary>
	/// Demands serialization formatter permission and only delegates to the base.
	/// </summary>
	[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
	public override void GetObjectData(SerializationInfo info, StreamingContext context) {
		base.GetObjectData(info, context);
	}

	/// <summary>
	/// Internal constructor, so only this assembly can wrap a NativeException in this type.
	/// </summary>
	internal ZenviRioLineitemgroupsException(NativeException e) : base(e) {
	}
}
}
