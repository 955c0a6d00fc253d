/*
 * Exposes a request object as a designer-friendly component with properties, methods and five
 * events, for sending request aggregates to the accounting back end and reading the responses. The
 * single QueryRequest held in obj gets this component, which implements its listener interfaces,
 * as a constructor argument, along with a lock object that both sides share. The Fire methods
 * build an event-args object, run the subscribed handler directly or through the InvokeThrough
 * control's thread, and pass handler failures back to obj. A typical order is to set
 * QBConnectionString, open the connection, queue aggregates, call ProcessQueue and then read
 * Results.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;	
using App.Transactions;

namespace nsoftware.ZenviRio {
	/// <summary>
	/// Component that forwards every property and method to one QueryRequest (obj) and rethrows its
	/// NativeException as an ZenviRio exception. The license is checked in the constructor, and each
	/// method also checks it through rtk_pass.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(QbobjectExtraValues))]
	public class Qbobject : Component, App.Transactions.IConnectionListener, App.Transactions.IDataReceiver, App.Transactions.IClientManager {

		/// <summary>
		/// Key passed to both LicenseManager.LockContext and UnlockContext during web validation;
		/// the same object must be used for both calls or the unlock fails.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Static and shared by all instances; when it is null, GetHttpContext falls back to
		/// GetHttpContextBase.
		/// </summary>
		static object httpCtx;

		/// <summary>
		/// Returns null, so with httpCtx also null the constructor skips the web branch and uses
		/// the plain LicenseManager.Validate call.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Any exception from the lookup is swallowed and read as null, so choosing a license
		/// branch in the constructor never throws from here.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; } // ignore exceptions and return null
		}
		/// <summary>
		/// The one QueryRequest that every property, method and Fire helper works through; it is
		/// created in the constructor and disposed in MyDispose.
		/// </summary>
		private App.Transactions.QueryRequest obj;
		/// <summary>
		/// Created in the constructor and given to obj; each Fire method locks it while waiting on
		/// a marshaled handler.
		/// </summary>
		private Object syncObj;

		/// <summary>
		/// Runtime key taken from the constructor argument or the RuntimeLicense setter, or
		/// generated lazily by the RuntimeLicense getter.
		/// </summary>
		private String rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the non-web branch only; kept so
		/// MyDispose can release it.
		/// </summary>
		private License lob;

		#region Constructors
		public Qbobject() : this(null, null) { } // default constructor

		public Qbobject(String rtk) : this(null, rtk) { } // constructor with license key

		/// <summary>
		/// Adding to a container means the container's Dispose will also dispose this component.
		/// </summary>
		public Qbobject(IContainer container) : this(container, null) { } // constructor with container

		/// <summary>
		/// The initializer runs before the constructor body, so a true set in the constructor
		/// sticks; while it is false, the first method call runs the key check with rtk and sets
		/// it.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Registers with the container, builds obj with empty defaults, then picks exactly one
		/// license path. Example: container null, rtk "k1", P() false: obj is set up, then K is
		/// called with "k1" and rtk_pass becomes true without touching LicenseManager.
		/// </summary>
		public Qbobject(IContainer container, String rtk)		{
			if (container != null)
				container.Add(this);				
			// A NativeException from building or configuring obj is caught here, and construction
			// goes on to the license step.
			try
			{
				syncObj = new object();
				obj = new App.Transactions.QueryRequest(this, syncObj);
				obj.SetObjectName("");
				obj.SetObjectType("");
				obj.SetConnectionString("");
				// Mode 0 is QbobjectQBRequestModes.rmOnline, which matches the DefaultValue
				// declared on QBRequestMode.
				obj.SetRequestMode(0);
			}
			catch(App.Transactions.NativeException e)
			{
			}
			// When P() returns true, no key and no LicenseManager call is used at all.
			if (App.Transactions.ISessionCommands.P())
			{
				rtk_pass = true;
			}
			else { 	
			// An explicit key skips LicenseManager and is stored so RuntimeLicense returns it
			// later.
			if (rtk != null)
			{
				this.rtk = rtk;
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			else
			{
			// Web branch: taken only when a context object is found and the current usage mode is
			// Runtime, not design time.
			if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) // License Validation ASP.NET
			{
				// The process-wide license context is swapped, locked, used and then restored in
				// finally, so the caller's context comes back even if Validate throws. Exceptions
				// here are swallowed, lob stays null and rtk_pass stays false, so the first method
				// call runs the key check.
				lock (typeof(LicenseManager)) {
					LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
					try {	
						LicenseManager.CurrentContext = new App.Transactions.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Qbobject), this);
					}
					catch (Exception ex) {}
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);	
						LicenseManager.CurrentContext = savedLicenseContext;
					}
				}								
			}		
			else
			{
				   // LicenseManager.Validate throws LicenseException when no valid license is
				   // granted, which makes the constructor fail on this path.
				   lob = LicenseManager.Validate(typeof(Qbobject), this);
			}
			}
			}
		}

		/// <summary>
		/// Releases the license before obj; lob is nulled so a second call does not dispose it
		/// again.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;	
			}


			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// Hidden from the property grid, but Content serialization still lets the designer write
		/// its value into generated code.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("QBObject")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			// Returns a stored non-empty key unchanged; otherwise asks B with flags 0, caches the
			// result in rtk, swallows any failure and returns "" rather than null.
			get {
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int flags = 0;
					rtk = App.Transactions.LicenseKeyGenerator.B(88, typeof(Qbobject), ref flags);
				}
				catch (Exception) {}
				return rtk == null ? "" : rtk;
			}

			// Null or "" is ignored and the old key is kept. For "-", the first check stores "-"
			// because its length is 1, and the second then clears rtk to null, so the next get
			// generates a new key.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}


		/// <summary>
		/// MyDispose runs inside try so that base.Dispose, which removes the component from its
		/// site, still runs if releasing the license or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		#region About

		/// <summary>
		/// The empty setter lets designer serialization assign the property without error, while
		/// the getter always returns the same fixed text.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutQbobjectTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("QuickBooks Integrator 2016 - www.vendor.example")]
		public string About {
			get { return "QuickBooks Integrator 2016 [Build 7240]"; }
			set { } // Prevent changes
		}
		#endregion

		#region Events
		/// <summary>
		/// One delegate type per event; each receives this component as sender and its own args
		/// class.
		/// </summary>
		public delegate void OnErrorHandler(object sender, QbobjectErrorEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, QbobjectSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, QbobjectSSLStatusEventArgs e);
		public delegate void OnStatusHandler(object sender, QbobjectStatusEventArgs e);
		public delegate void OnWarningHandler(object sender, QbobjectWarningEventArgs e);
		/// <summary>
		/// Backing field for OnError; the Synchronized accessors lock the instance, so concurrent
		/// add and remove calls are serialized.
		/// </summary>
		private OnErrorHandler errorHandler = null;

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]add {
				errorHandler += value;
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]remove {
				errorHandler -= value;
			}
		}

		private OnSSLServerAuthenticationHandler sslServerAuthenticationHandler = null;

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]add {
				sslServerAuthenticationHandler += value;
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]remove {
				sslServerAuthenticationHandler -= value;
			}
		}

		private OnSSLStatusHandler sslStatusHandler = null;

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]add {
				sslStatusHandler += value;
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]remove {
				sslStatusHandler -= value;
			}
		}

		private OnStatusHandler statusHandler = null;

		[Description("Shows the progress of the QuickBooks connection.")]
		public event OnStatusHandler OnStatus {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]add {
				statusHandler += value;
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]remove {
				statusHandler -= value;
			}
		}

		private OnWarningHandler warningHandler = null;

		[Description("Fired when a warning occurs.")]
		public event OnWarningHandler OnWarning {
			[MethodImplAttribute(MethodImplOptions.Synchronized)]add {
				warningHandler += value;
			}
			[MethodImplAttribute(MethodImplOptions.Synchronized)]remove {
				warningHandler -= value;
			}
		}

		/// <summary>
		/// When set, and when the firing thread is not the control's thread, every Fire method runs
		/// its handler on the control's thread.
		/// </summary>
		private Control invoker = null;

		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public Control InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Both accessors forward to obj, so the root is stored and returned by obj, not by this
		/// component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			get {
				return obj.GetSyncRoot();
			}
			set {
				((App.Transactions.ISessionCommands)obj).SetSyncRoot(value);
			}
		}

		/// <summary>Information about errors during data delivery.</summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// The handler field is copied to a local before the null test, so a concurrent remove
			// cannot null it between the test and the call.
			OnErrorHandler _e;
			if ((_e = errorHandler) != null) {
				// Charset is taken from obj at fire time and stored on the args object.
				QbobjectErrorEventArgs e = new QbobjectErrorEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
				// Marshaled case: BeginInvoke queues the handler on the control's thread, then
				// this thread holds syncObj and polls IsCompleted, calling SyncUtility.h with
				// syncObj and 10 between checks, before EndInvoke.
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult r = invoker.BeginInvoke(_e, new object[] {this, e});
					
						while (!r.IsCompleted) {
							SyncUtility.h(this.syncObj, 10);
						}
						
						invoker.EndInvoke(r);
					}
				}
				else				
					_e(this, e);
				}
				catch (Exception ex) {
					// A failing handler is wrapped with code -1 and the message prefixed by
					// "External application error: ". Unlike the other Fire methods, this one does
					// not raise OnError again; it only hands the error to obj.ReportError.
					NativeException itsCoreSharpError = new NativeException(ex, -1, "External application error: " + ex.Message);
					obj.ReportError(itsCoreSharpError);
				}
			}
		}

		/// <summary>Fired after the server presents its certificate to the client.</summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			// accept is a one-element array that works as an in/out flag: its first element seeds
			// e._Accept, and the handler's choice is written back.
			OnSSLServerAuthenticationHandler _e;
			if ((_e = sslServerAuthenticationHandler) != null) {
				QbobjectSSLServerAuthenticationEventArgs e = new QbobjectSSLServerAuthenticationEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Only element 0 is read; an empty array throws IndexOutOfRangeException here,
				// before any handler runs.
				e._Accept = accept[0];
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult r = invoker.BeginInvoke(_e, new object[] {this, e});
					
						while (!r.IsCompleted) {
							SyncUtility.h(this.syncObj, 10);
						}
						
						invoker.EndInvoke(r);
					}
				}
				else				
					_e(this, e);
				}
				catch (Exception ex) {
					// A handler failure is first raised as OnError, using the values from G() and
					// A() of the wrapped exception, and then passed to obj.ReportError.
					NativeException itsCoreSharpError = new NativeException(ex, -1, "External application error: " + ex.Message);
					OnErrorHandler _e1;
					if ((_e1 = errorHandler) != null) {
						QbobjectErrorEventArgs e1 = new QbobjectErrorEventArgs();
						e1._ErrorCode = itsCoreSharpError.G();
						e1._Description = itsCoreSharpError.A();
						_e1(this, e1);
					}
					obj.ReportError(itsCoreSharpError);
				}
				// Written back even when the handler threw. Example: accept[0] is false and the
				// handler sets e._Accept to true, so accept[0] is true on return. With no
				// subscriber, accept is left untouched.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Shows the progress of the secure connection.</summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			// Same flow as FireStatus: copy the handler, fill the args, run it directly or through
			// the invoker, and report any failure.
			OnSSLStatusHandler _e;
			if ((_e = sslStatusHandler) != null) {
				QbobjectSSLStatusEventArgs e = new QbobjectSSLStatusEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult r = invoker.BeginInvoke(_e, new object[] {this, e});
					
						while (!r.IsCompleted) {
							SyncUtility.h(this.syncObj, 10);
						}
						
						invoker.EndInvoke(r);
					}
				}
				else				
					_e(this, e);
				}
				catch (Exception ex) {
					// A failure in an SSL status handler is first raised as OnError and then
					// reported to obj.
					NativeException itsCoreSharpError = new NativeException(ex, -1, "External application error: " + ex.Message);
					OnErrorHandler _e1;
					if ((_e1 = errorHandler) != null) {
						QbobjectErrorEventArgs e1 = new QbobjectErrorEventArgs();
						e1._ErrorCode = itsCoreSharpError.G();
						e1._Description = itsCoreSharpError.A();
						_e1(this, e1);
					}
					obj.ReportError(itsCoreSharpError);
				}
			}
		}

		/// <summary>Shows the progress of the QuickBooks connection.</summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireStatus(string message) {
			// Nothing is allocated when no handler is subscribed; the args object is built only
			// after the null check.
			OnStatusHandler _e;
			if ((_e = statusHandler) != null) {
				QbobjectStatusEventArgs e = new QbobjectStatusEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Message = message;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult r = invoker.BeginInvoke(_e, new object[] {this, e});
					
						while (!r.IsCompleted) {
							SyncUtility.h(this.syncObj, 10);
						}
						
						invoker.EndInvoke(r);
					}
				}
				else				
					_e(this, e);
				}
				catch (Exception ex) {
					// Same failure path as the SSL events: raise OnError first, then ReportError
					// with the wrapped exception.
					NativeException itsCoreSharpError = new NativeException(ex, -1, "External application error: " + ex.Message);
					OnErrorHandler _e1;
					if ((_e1 = errorHandler) != null) {
						QbobjectErrorEventArgs e1 = new QbobjectErrorEventArgs();
						e1._ErrorCode = itsCoreSharpError.G();
						e1._Description = itsCoreSharpError.A();
						_e1(this, e1);
					}
					obj.ReportError(itsCoreSharpError);
				}
			}
		}

		/// <summary>Fired when a warning occurs.</summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireWarning(int code, string description) {
			// The warning code and description are copied as given; this method does not check or
			// change them.
			OnWarningHandler _e;
			if ((_e = warningHandler) != null) {
				QbobjectWarningEventArgs e = new QbobjectWarningEventArgs();
				e.Charset = ((App.Transactions.ISessionCommands)obj).GetCharset();
				e._Code = code;
				e._Description = description;
				try {
				if (invoker != null && invoker.InvokeRequired) {
					lock (syncObj) {
						IAsyncResult r = invoker.BeginInvoke(_e, new object[] {this, e});
					
						while (!r.IsCompleted) {
							SyncUtility.h(this.syncObj, 10);
						}
						
						invoker.EndInvoke(r);
					}
				}
				else				
					_e(this, e);
				}
				catch (Exception ex) {
					// A warning handler that throws becomes an Error event, so OnError subscribers
					// also see failures from other handlers.
					NativeException itsCoreSharpError = new NativeException(ex, -1, "External application error: " + ex.Message);
					OnErrorHandler _e1;
					if ((_e1 = errorHandler) != null) {
						QbobjectErrorEventArgs e1 = new QbobjectErrorEventArgs();
						e1._ErrorCode = itsCoreSharpError.G();
						e1._Description = itsCoreSharpError.A();
						_e1(this, e1);
					}
					obj.ReportError(itsCoreSharpError);
				}
			}
		}
		#endregion

		#region Properties
		[Browsable(true)]
		[Category("QBObject")]
		[Description("A list of responses from QuickBooks, filled after calling ProcessQueue .")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public QBObjectResultList Results {
			get {
				// Builds a new list on every read. Failures surface as ZenviRioException, unlike the
				// other properties.
				try { return new QBObjectResultList(this.obj.GetResults(), true); }
				catch (App.Transactions.NativeException e) { throw new ZenviRioException(e); }
			}
		}

		/// <summary>
		/// Each property below follows one pattern: forward the get or set to obj and rewrap a
		/// NativeException as ZenviRioQbobjectException, so callers never see the native type.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("QBObject")]
		[Description("The name of the object.")]
		public String ObjectName {
			get {
				try { return obj.GetObjectName(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetObjectName(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		[DefaultValue("")]
		[Browsable(true)]
		[Category("QBObject")]
		[Description("The type of the object - generally List or Txn.")]
		public String ObjectType {
			get {
				try { return obj.GetObjectType(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetObjectType(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		/// <summary>
		/// The getter goes through the AccountingConnection cast while the setter calls obj
		/// directly; both reach the same instance.
		/// </summary>
		[DefaultValue("")]
		[Browsable(true)]
		[Category("QBObject")]
		[Description("An aggregate consisting of various QuickBooks connection properties.")]
		public String QBConnectionString {
			get {
				try { return ((App.Transactions.AccountingConnection)obj).GetConnectionString(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetConnectionString(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		/// <summary>
		/// Read and write use different calls on obj (GetRequestXml2 and SetRequestXml), so a value
		/// read back is whatever obj produces, not necessarily the string that was assigned.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Category("QBObject")]
		[Description("The request aggregate.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public String QBRequestAggregate {
			get {
				try { return obj.GetRequestXml2(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetRequestXml(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		[DefaultValue("")]
		[Browsable(false)]
		[Category("QBObject")]
		[Description("The Id of the next message to be sent to QuickBooks.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public String QBRequestId {
			get {
				try { return ((App.Transactions.AccountingConnection)obj).GetMessageSetId(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetMessageSetId(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		/// <summary>
		/// The getter casts obj's int straight to the enum; C# does not range-check this, so a
		/// value other than 0 or 1 passes through as an unnamed member. Setting rmOffline sends 1.
		/// </summary>
		[DefaultValue(QbobjectQBRequestModes.rmOnline)]
		[Browsable(true)]
		[Category("QBObject")]
		[Description("Defines whether the request is made online or stored offline.")]
		public QbobjectQBRequestModes QBRequestMode {
			get {
				try { return (QbobjectQBRequestModes)((App.Transactions.QbRequestBase)obj).GetRequestMode(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetRequestMode((int)value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		/// <summary>
		/// Assigning does not store the string; it is handed to ProcessResponseXml, so later reads
		/// return obj's parsed response.
		/// </summary>
		[DefaultValue("")]
		[Browsable(false)]
		[Category("QBObject")]
		[Description("The last QBXML response aggregate received from QuickBooks.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public String QBResponseAggregate {
			get {
				try { return obj.GetResponseXml(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.ProcessResponseXml(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		/// <summary>
		/// DefaultValue affects only designer serialization and reset; the version actually in
		/// effect is whatever obj reports.
		/// </summary>
		[DefaultValue("3.0")]
		[Browsable(false)]
		[Category("QBObject")]
		[Description("The version of QBXML used in the outgoing message.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public String QBXMLVersion {
			get {
				try { return ((App.Transactions.AccountingConnection)obj).GetQbxmlVersion(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetQbxmlVersion(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		/// <summary>
		/// This property, along with XElement and XText, has no setter and reports on obj's current
		/// element.
		/// </summary>
		[DefaultValue(0)]
		[Browsable(true)]
		[Category("QBObject")]
		[Description("Number of children for the current element.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int XChildCount {
			get {
				try { return obj.GetChildCount(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		[DefaultValue("")]
		[Browsable(true)]
		[Category("XPath")]
		[Description("The name of the current element.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public String XElement {
			get {
				try { return obj.GetElementXml(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		[DefaultValue("")]
		[Browsable(false)]
		[Category("XPath")]
		[Description("Provides a way to point to a specific element in the document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public String XPath {
			get {
				try { return ((App.Transactions.QbRequestBase)obj).GetDocumentText(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
			set {
				try { obj.SetXmlSource(value); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		[DefaultValue("")]
		[Browsable(true)]
		[Category("XPath")]
		[Description("The text of the current element.")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public String XText {
			get {
				try { return obj.GetTextValue(); }
				catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each method below starts with the same lazy check: if no license path succeeded yet, K
		/// runs with the stored rtk, which may be null. That call sits outside try, so its
		/// exception escapes unwrapped and rtk_pass stays false for the next attempt.
		/// </summary>
		public void Add () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SendAdd();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Passes the name and value pair to obj's AddResponseField unchanged.
		/// </summary>
		public void AddProperty (String propertyName, String propertyValue) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.AddResponseField(propertyName, propertyValue);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Returns obj's status string for the given request id.
		/// </summary>
		public String CheckRequestStatus (String requestId) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.CheckRequestStatus(requestId);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Only NativeException is rewrapped here; other exception types from obj propagate
		/// unchanged.
		/// </summary>
		public void CloseQBConnection () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.CloseConnection();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// The literal "NodeID" is answered before obj is consulted; string == is an ordinal,
		/// case-sensitive comparison, so "nodeid" still goes to obj's Config.
		/// </summary>
		public String Config (String configurationString) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			if(configurationString == "NodeID") {
				return App.Transactions.ConfigDefaults.x();
			}
			try {
				return ((App.Transactions.ISessionCommands)this.obj).Config(configurationString);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		public void Delete () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				((App.Transactions.QbRequestBase)this.obj).SendQuery();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// The id is forwarded unchanged to obj's SendGet.
		/// </summary>
		public void Get (String id) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SendGet(id);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		public void GetByName (String fullName) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.IsVersionSupported(fullName);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Returns obj's value for the named field, as the counterpart of AddProperty.
		/// </summary>
		public String GetProperty (String propertyName) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.GetResponseValue(propertyName);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Returns obj's IsValidField answer for the path; a NativeException is rewrapped rather
		/// than turned into false.
		/// </summary>
		public bool HasXPath (String xpath) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.IsValidField(xpath);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Must be called before requests that need an open connection; CloseQBConnection is the
		/// matching call.
		/// </summary>
		public void OpenQBConnection () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.OpenConnection();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Results reads obj's result list; according to its description, that list is filled after
		/// this call.
		/// </summary>
		public void ProcessQueue () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ProcessQueue();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Each call adds one aggregate through AddRequestPart; ResetQueue empties what was added.
		/// </summary>
		public void Queue (String aggregate) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.AddRequestPart(aggregate);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Clears obj's response state through ResetResponse; the queue is left alone, which
		/// ResetQueue handles.
		/// </summary>
		public void Reset () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ResetResponse();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		public void ResetQueue () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.ResetQueue();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Returns obj's reply string directly, with no Results list involved.
		/// </summary>
		public String SendRawXML (String XMLString) {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				return this.obj.SendRawXML(XMLString);
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}

		/// <summary>
		/// Forwards to obj's SendMod, alongside Add and its SendAdd call.
		/// </summary>
		public void Update () {
			if (!rtk_pass)
			{
				App.Transactions.LicenseKeyGenerator.K(88, typeof(Qbobject), rtk);
				rtk_pass = true;
			}
			try {
				this.obj.SendMod();
			}
			catch(App.Transactions.NativeException e) { throw new ZenviRioQbobjectException(e); }			
		}
		#endregion
	}
}
