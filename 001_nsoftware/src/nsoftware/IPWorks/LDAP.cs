using System;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.ComponentModel.Design;
using System.Threading;

namespace nsoftware.IPWorks {
	[LicenseProviderAttribute(typeof(LDAPExtraValues))]
	[DefaultEvent("OnUserList")]
	public class LDAP : System.ComponentModel.Component, CertificateTools.ILdapEventListener, CertificateTools.ISslEventListener {

	/// <summary>
	/// This is the key for LicenseManager.LockContext and UnlockContext. The unlock only succeeds
	/// with the same object that took the lock, so the key is static and readonly and shared by
	/// every instance.
	/// </summary>
	private static readonly object licenseManagerLock = new object();

	//Methods used by the constructor to discover if the current context is an ASP.NET http context.
	private static object httpCtx = null;
	private static object GetHttpContext() { //trap any SecurityException throws.
		try {
			return httpCtx ?? GetHttpContextBase();
		}catch {
			return null;
		}
	}
	private static object GetHttpContextBase() {
		return null;
	}


		private CertificateTools.DirectoryClient obj;
		private object syncObj;

		// Buffer to store key, if passed in constructor, until licensing is validated.
		private string rtk;
		private bool rtk_pass = false; // Ensures that Check is sent only once.

		private System.ComponentModel.License lob;
		/// <summary>
		/// While this is null, every event handler runs on the thread that raised the event.
		/// </summary>
		private SynchronizationContext invoker;
		
		public LDAP() : this(null, null) { }
		public LDAP(string rtk) : this(null, rtk) { }
		public LDAP(IContainer container) : this(container, null) { }

		public LDAP(IContainer container, string rtk) {
			// The component is registered with the container before licensing runs, so the
			// container holds this instance even if validation below throws.
			if (container != null) {
				container.Add(this);
			}

			// A NativeException anywhere in this block is swallowed and construction goes on to
			// licensing. Any defaults after the failing call are then not applied.
			try
			{syncObj = new object();
				obj = new CertificateTools.DirectoryClient(this, syncObj);
				
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				
				// These values should match the DefaultValue attributes on the matching
				// properties, for example Timeout 60, PageSize 0, SearchSizeLimit 0 and
				// SearchReturnValues true. The designer serializes a property only when its value
				// differs from that attribute.
				obj.SetAuthMechanism(0);
				obj.SetBaseDn("");
				obj.SetPageSize(0);
				obj.SetDerefAliases(0);
				obj.SetReturnAttributes(true);
				obj.SetSearchScope(2);
				obj.SetSizeLimit(0);
				obj.SetTimeLimit(0);
				obj.SetHost("");
				obj.SetControlsSpec("");
				obj.SetSslProviderIndex(0);
				obj.SetSslStartMode(3);
				obj.SetTimeout(60);
				
			}
			catch (CertificateTools.NativeException) {
			}
			
			// A key passed to the constructor skips LicenseManager entirely and is checked at
			// once. Because RTKCheck records success, later method calls do not repeat the check.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else {
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// LicenseManager.CurrentContext is shared by every thread in the process, so
					// the capture, swap, validation and restore all run under one lock on the
					// LicenseManager type. The previous context is read inside the lock so a
					// concurrent constructor cannot interleave its own swap between the read and
					// the restore.
					lock (typeof(LicenseManager)) {
					// LM.Context is process-global, so we have to do a little dance here to manage our redirection.
					LicenseContext prevContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						// While Validate runs, the context is locked so no other code can replace
						// the redirected context mid-check.
						LicenseManager.LockContext(licenseManagerLock);
						
						// In this branch a failed validation is swallowed by the empty catch and
						// the returned license is not kept, so lob stays null. Only the else
						// branch stores a license for MyDispose to release.
						LicenseManager.Validate(typeof(LDAP), this);
						
					} catch (System.Exception) {
					} finally {
						// Unlock must come before restoring CurrentContext. LicenseManager refuses
						// to change CurrentContext while a context lock is held, so swapping these
						// two lines would throw from the finally block and leave the redirected
						// context in place for the whole process.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = prevContext;
					}
					}
				}
				else {
					// Here a failed validation is not caught, so it propagates out of the
					// constructor. The license that comes back is held in lob until MyDispose
					// releases it.
					lob = LicenseManager.Validate(typeof(LDAP), this);
				}
			}
			
		}
		
		#region internal_code

		/// <summary>
		/// The setter ignores its argument, so a serialized designer value never changes the
		/// reported text. The fixed getter must carry the same build number as the constructor and
		/// Config.
		/// </summary>
		[ParenthesizePropertyName(true), EditorAttribute("nsoftware.IPWorks.AboutLDAPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), Description("Information about the component. Click to visit the product web page."), DefaultValueAttribute("IPWorks 2026 - www.vendor.example")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			set {}
		}
		

		[Category("LDAP"), DefaultValue(""), Description("Runtime license key (derived automatically from the development license)."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get {
				// A non-empty key, whether passed in, assigned or derived earlier, is returned as
				// is. Only a null or empty key leads to derivation.
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{int keyStatus = 0;
					// A derived key is cached in rtk, so derivation runs once per instance when it
					// succeeds. Any failure is swallowed, and the getter then returns "" rather
					// than null.
					rtk = CertificateTools.LicenseHelper.GetRuntimeKey(33, typeof(LDAP), ref keyStatus);
				}
				catch (System.Exception) {}
				return rtk ?? "";
			}
			set {
				// Null or empty assignments are ignored, so the designer writing back "" does not
				// clear a key. Setting "-" first stores "-" (length 1), and the next line
				// overwrites it with null, so "-" is how a key is cleared. A key set after the
				// first successful RTKCheck is not checked again, since rtk_pass is not reset
				// here.
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		private void RTKCheck() {
			// The check runs at most once per instance. rtk_pass is set only after CheckRuntimeKey
			// returns, so if the check throws, the flag stays false and the next public call
			// retries it. Every public method calls this before touching obj.
			if (!rtk_pass) {
				CertificateTools.LicenseHelper.CheckRuntimeKey(33, typeof(LDAP), rtk);
				rtk_pass = true;
			}
		}

		private void MyDispose() {
			// lob is nulled after disposal so a repeated Dispose does not release the license
			// twice.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null)
				obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			// MyDispose runs inside try so base.Dispose still runs, and the component is still
			// removed from its container, even if releasing the license or the native client
			// throws.
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		// Events

		/// <summary>
		/// This event is fired for each computer entry returned.
		/// </summary>
		[Description("This event is fired for each computer entry returned.")]
		public event OnComputerListHandler OnComputerList;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireComputerList(string name, string operatingSystem, string lastLogon, int logonCount, string dn) {
			if (OnComputerList != null) 
			{
				LDAPComputerListEventArgs e = new LDAPComputerListEventArgs();
				// Charset is read from the native client when the event fires, so the args carry
				// the encoding in effect at that moment.
				e.Charset = obj.GetEncodingName();
				e._name = name;
				e._operatingSystem = operatingSystem;
				e._lastLogon = lastLogon;
				e._logonCount = logonCount;
				e._dn = dn;
				
				try 
				{
					// With an invoker set and the caller on a different context, the handler runs
					// on the invoker's context and this thread blocks until it finishes. Otherwise
					// the handler runs synchronously on the thread that raised the event.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnComputerList, e);
					}
					else {
						OnComputerList(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					// A handler exception is not passed on to the native caller as is. It is
					// wrapped with code -1, reported to Error handlers, and then handed to the
					// native client, which decides how the running operation continues.
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the ComputerList event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireComputerList

		/// <summary>
		/// Fired immediately after a connection completes (or fails).
		/// </summary>
		[Description("Fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description) {
			if (OnConnected != null) 
			{
				LDAPConnectedEventArgs e = new LDAPConnectedEventArgs();
				e.Charset = obj.GetEncodingName();
				e._StatusCode = statusCode;
				e._Description = description;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnected, e);
					}
					else {
						OnConnected(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireConnected

		/// <summary>
		/// Fired to indicate changes in the connection state.
		/// </summary>
		[Description("Fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (OnConnectionStatus != null) 
			{
				LDAPConnectionStatusEventArgs e = new LDAPConnectionStatusEventArgs();
				e.Charset = obj.GetEncodingName();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnConnectionStatus, e);
					}
					else {
						OnConnectionStatus(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireConnectionStatus

		/// <summary>
		/// Fired when a connection is closed.
		/// </summary>
		[Description("Fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description) {
			if (OnDisconnected != null) 
			{
				LDAPDisconnectedEventArgs e = new LDAPDisconnectedEventArgs();
				e.Charset = obj.GetEncodingName();
				e._StatusCode = statusCode;
				e._Description = description;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnDisconnected, e);
					}
					else {
						OnDisconnected(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireDisconnected

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) 
			{
				LDAPErrorEventArgs e = new LDAPErrorEventArgs();
				e.Charset = obj.GetEncodingName();
				e._ErrorCode = errorCode;
				e._Description = description;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					}
					else {
						OnError(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					// Failures in the Error handler itself are not routed through
					// ReportEventError, which would raise OnError again and could recurse while
					// the same handler keeps throwing. They go straight to the native client
					// instead.
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetEventError(ce);
				}
			}
		} // FireError

		/// <summary>
		/// This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.
		/// </summary>
		[Description("This event is fired for Lightweight Directory Access Protocol (LDAP) V3 extended responses.")]
		public event OnExtendedResponseHandler OnExtendedResponse;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireExtendedResponse(int messageId, string DN, int resultCode, string resultDescription, string responseName, byte[] responseValue) {
			if (OnExtendedResponse != null) 
			{
				LDAPExtendedResponseEventArgs e = new LDAPExtendedResponseEventArgs();
				e.Charset = obj.GetEncodingName();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._ResultDescription = resultDescription;
				e._ResponseName = responseName;
				e._ResponseValueB = responseValue;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnExtendedResponse, e);
					}
					else {
						OnExtendedResponse(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the ExtendedResponse event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireExtendedResponse

		/// <summary>
		/// This event is fired for each group entry returned.
		/// </summary>
		[Description("This event is fired for each group entry returned.")]
		public event OnGroupListHandler OnGroupList;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireGroupList(string name, string description, string dn) {
			if (OnGroupList != null) 
			{
				LDAPGroupListEventArgs e = new LDAPGroupListEventArgs();
				e.Charset = obj.GetEncodingName();
				e._name = name;
				e._description = description;
				e._dn = dn;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnGroupList, e);
					}
					else {
						OnGroupList(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the GroupList event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireGroupList

		/// <summary>
		/// This event provides detailed information about the interaction with the server.
		/// </summary>
		[Description("This event provides detailed information about the interaction with the server.")]
		public event OnPITrailHandler OnPITrail;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string description, string message) {
			if (OnPITrail != null) 
			{
				LDAPPITrailEventArgs e = new LDAPPITrailEventArgs();
				e.Charset = obj.GetEncodingName();
				e._Direction = direction;
				e._Description = description;
				e._Message = message;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnPITrail, e);
					}
					else {
						OnPITrail(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FirePITrail

		/// <summary>
		/// This event is fired for every server response, except for search responses.
		/// </summary>
		[Description("This event is fired for every server response, except for search responses.")]
		public event OnResultHandler OnResult;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireResult(int messageId, string DN, int resultCode, string resultDescription) {
			if (OnResult != null) 
			{
				LDAPResultEventArgs e = new LDAPResultEventArgs();
				e.Charset = obj.GetEncodingName();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._ResultDescription = resultDescription;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnResult, e);
					}
					else {
						OnResult(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the Result event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireResult

		/// <summary>
		/// This event is fired upon completion of a search operation.
		/// </summary>
		[Description("This event is fired upon completion of a search operation.")]
		public event OnSearchCompleteHandler OnSearchComplete;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSearchComplete(int messageId, string DN, int resultCode, string resultDescription) {
			if (OnSearchComplete != null) 
			{
				LDAPSearchCompleteEventArgs e = new LDAPSearchCompleteEventArgs();
				e.Charset = obj.GetEncodingName();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._ResultDescription = resultDescription;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSearchComplete, e);
					}
					else {
						OnSearchComplete(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the SearchComplete event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireSearchComplete

		/// <summary>
		/// This event is fired for every page returned from a search operation.
		/// </summary>
		[Description("This event is fired for every page returned from a search operation.")]
		public event OnSearchPageHandler OnSearchPage;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSearchPage(int messageId, string DN, int resultCode, string resultDescription, bool[] cancelSearch) {
			if (OnSearchPage != null) 
			{
				LDAPSearchPageEventArgs e = new LDAPSearchPageEventArgs();
				e.Charset = obj.GetEncodingName();
				e._MessageId = messageId;
				e._DN = DN;
				e._ResultCode = resultCode;
				e._ResultDescription = resultDescription;
				// cancelSearch is a one-element array used as an in/out flag for the native
				// caller. The handler sees the current value in the args.
				e._CancelSearch = cancelSearch[0];
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSearchPage, e);
					}
					else {
						OnSearchPage(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the SearchPage event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
								// This copy-back sits outside the try/catch, so a value the
								// handler set before throwing still takes effect. With no handler
								// subscribed, the array is left untouched.
								cancelSearch[0] = e._CancelSearch;
			}
		} // FireSearchPage

		/// <summary>
		/// This event is fired for every entry returned from a search operation.
		/// </summary>
		[Description("This event is fired for every entry returned from a search operation.")]
		public event OnSearchResultHandler OnSearchResult;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSearchResult(int messageId, string DN) {
			if (OnSearchResult != null) 
			{
				LDAPSearchResultEventArgs e = new LDAPSearchResultEventArgs();
				e.Charset = obj.GetEncodingName();
				e._MessageId = messageId;
				e._DN = DN;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSearchResult, e);
					}
					else {
						OnSearchResult(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the SearchResult event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireSearchResult

		/// <summary>
		/// This event is fired for every result reference returned from a search operation.
		/// </summary>
		[Description("This event is fired for every result reference returned from a search operation.")]
		public event OnSearchResultReferenceHandler OnSearchResultReference;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSearchResultReference(int messageId, string ldapUrl) {
			if (OnSearchResultReference != null) 
			{
				LDAPSearchResultReferenceEventArgs e = new LDAPSearchResultReferenceEventArgs();
				e.Charset = obj.GetEncodingName();
				e._MessageId = messageId;
				e._LdapUrl = ldapUrl;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSearchResultReference, e);
					}
					else {
						OnSearchResultReference(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the SearchResultReference event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireSearchResultReference

		/// <summary>
		/// Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (OnSSLServerAuthentication != null) 
			{
				LDAPSSLServerAuthenticationEventArgs e = new LDAPSSLServerAuthenticationEventArgs();
				e.Charset = obj.GetEncodingName();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// accept works the same way as cancelSearch. Element 0 carries the native side's
				// verdict in, and the handler's decision is copied back at the end.
				e._Accept = accept[0];
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLServerAuthentication, e);
					}
					else {
						OnSSLServerAuthentication(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
								// This is copied back even when the handler threw. With no handler
								// subscribed, the native verdict stands unchanged.
								accept[0] = e._Accept;
			}
		} // FireSSLServerAuthentication

		/// <summary>
		/// Fired when secure connection progress messages are available.
		/// </summary>
		[Description("Fired when secure connection progress messages are available.")]
		public event OnSSLStatusHandler OnSSLStatus;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message) {
			if (OnSSLStatus != null) 
			{
				LDAPSSLStatusEventArgs e = new LDAPSSLStatusEventArgs();
				e.Charset = obj.GetEncodingName();
				e._Message = message;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSSLStatus, e);
					}
					else {
						OnSSLStatus(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireSSLStatus

		/// <summary>
		/// This event is fired once for each user entry returned.
		/// </summary>
		[Description("This event is fired once for each user entry returned.")]
		public event OnUserListHandler OnUserList;
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireUserList(string name, string description, string lastLogon, string memberOf, string dn) {
			if (OnUserList != null) 
			{
				LDAPUserListEventArgs e = new LDAPUserListEventArgs();
				e.Charset = obj.GetEncodingName();
				e._name = name;
				e._description = description;
				e._lastLogon = lastLogon;
				e._memberOf = memberOf;
				e._dn = dn;
				
				try 
				{
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnUserList, e);
					}
					else {
						OnUserList(this, e);
					}
				}
				catch (System.Exception ex) 
				{
					CertificateTools.NativeException ce = new CertificateTools.NativeException (ex, -1, "An unhandled error occurred in the UserList event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetEventError(ce);
				}
			}
		} // FireUserList

		/// <summary>
		/// This raises OnError directly on the current thread with the wrapped exception's code and
		/// text, without going through InvokeEvent.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			if (OnError != null) {
				LDAPErrorEventArgs e = new LDAPErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetMessageText();
				OnError(this, e);
			}
		}

		#region InvokeThrough
		[Description("If set to a valid Control, all event calls are synchronized through it."), DefaultValue(null), Browsable(true)]
		public SynchronizationContext InvokeThrough { get { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "LDAP"); } set { throw new IPWorksException("InvokeThrough is not supported in net6.0", null, "LDAP"); } }
		#endregion
		
		/// <summary>
		/// This posts the handler to invoker and waits until it has run, holding syncObj and
		/// polling every 10 ms. The wait is needed because the Fire methods read back _CancelSearch
		/// and _Accept right after this call returns; without it they would copy back the values
		/// from before the handler ran.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			bool finished;
			System.Exception handlerError = null;
			lock (syncObj) {
				finished = false;
				invoker.Post(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						// Set in finally so the wait loop ends even when the handler throws.
						finished = true;
					}
				}, null);
				while (!finished) {
					CertificateTools.ThreadWaiter.Wait(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component."), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { 
			get { return obj.GetSyncRoot(); }
			set { obj.SetSyncRoot(value); }
		}

		#region Properties.

		/// <summary>
		/// This property indicates whether data reception is currently enabled.
		/// </summary>
		[Category("LDAP"), Description("This property indicates whether data reception is currently enabled."), DefaultValue(true), ReadOnlyAttribute(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AcceptData { 
			get {
				try {
					return obj.GetAcceptData();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the attributes for the current entry.
		/// </summary>
		[Category("LDAP"), Description("This property includes the attributes for the current entry."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
		public LDAPAttributeList Attributes { 
			get {
				try {
					// Each read returns a new list wrapper, so compare contents rather than
					// references.
					return new LDAPAttributeList(obj.GetAttributes(), false);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server.
		/// </summary>
		[Category("LDAP"), Description("This property is the authentication mechanism to be used when connecting to the Lightweight Directory Access Protocol (LDAP) server."), DefaultValue(LDAPAuthMechanisms.lamSimple), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
		public LDAPAuthMechanisms AuthMechanism { 
			get {
				try {
					return (LDAPAuthMechanisms) obj.GetAuthMechanism();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetAuthMechanism((int)value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property shows whether the component is connected.
		/// </summary>
		[Category("LDAP"), Description("This property shows whether the component is connected."), DefaultValue(false), ReadOnlyAttribute(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Connected { 
			get {
				try {
					return obj.IsConnected();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property controls whether the old RDN (Relative Distinguished Name) should be deleted.
		/// </summary>
		[Category("LDAP"), Description("This property controls whether the old RDN (Relative Distinguished Name) should be deleted."), DefaultValue(true), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DeleteOldRDN { 
			get {
				try {
					return obj.GetDeleteOldRdn();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetDeleteOldRdn(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the distinguished name used as the base for Lightweight Directory Access Protocol (LDAP) operations.
		/// </summary>
		[Category("LDAP"), Description("This property includes the distinguished name used as the base for Lightweight Directory Access Protocol (LDAP) operations."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true)]
		public string DN { 
			get {
				try {
					return obj.GetBaseDn();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetBaseDn(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// A set of properties related to firewall access.
		/// </summary>
		[Category("LDAP"), Description("A set of properties related to firewall access."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true)]
		public Firewall Firewall { 
			get {
				try {
					CertificateTools.FirewallSettings retVal = obj.GetFirewall();
					// A null native value is returned as null. Otherwise every read builds a new
					// wrapper, so two reads are different objects.
					return retVal == null ? null : new Firewall(retVal);
				}
				catch (CertificateTools.NativeException e) { throw new IPWorksException(e, "LDAP"); }
			}
			set {
				try {
					// A null value is passed through as null and clears the setting. Otherwise the
					// unwrapped native object is handed over.
					obj.SetFirewall(value == null ? null : value.Unwrap());
				}
				catch (CertificateTools.NativeException e) { throw new IPWorksException(e, "LDAP"); }
			}
		}
		/// <summary>
		/// The designer finds ShouldSerialize methods by name through reflection, so renaming the
		/// property or this method quietly changes what is serialized. Firewall is written only
		/// when it is non-null.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)] 
		private bool ShouldSerializeFirewall() { return this.Firewall != null; }

		/// <summary>
		/// The current status of the component.
		/// </summary>
		[Category("LDAP"), Description("The current status of the component."), DefaultValue(true), ReadOnlyAttribute(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Idle { 
			get {
				try {
					return obj.IsActionIdle();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// The version of the Lightweight Directory Access Protocol (LDAP) used.
		/// </summary>
		[Category("LDAP"), Description("The version of the Lightweight Directory Access Protocol (LDAP) used."), DefaultValue(3), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int LDAPVersion { 
			get {
				try {
					return obj.GetProtocolVersion();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetProtocolVersion(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[Category("LDAP"), Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost { 
			get {
				try {
					return obj.GetLocalHost();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request.
		/// </summary>
		[Category("LDAP"), Description("This property includes the message identifier for the next Lightweight Directory Access Protocol (LDAP) request."), DefaultValue(1), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MessageId { 
			get {
				try {
					return obj.GetMessageId();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetMessageId(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the maximum number of results per page for the Search method.
		/// </summary>
		[Category("LDAP"), Description("This property includes the maximum number of results per page for the Search method."), DefaultValue(0), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int PageSize { 
			get {
				try {
					return obj.GetPageSize();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetPageSize(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server.
		/// </summary>
		[Category("LDAP"), Description("This property includes the password used to authenticate to the Lightweight Directory Access Protocol (LDAP) server."), DefaultValue(""), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Password { 
			get {
				try {
					return obj.GetPassword();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetPassword(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes a collection of references returned from the server.
		/// </summary>
		[Category("LDAP"), Description("This property includes a collection of references returned from the server."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false)]
		public LDAPReferenceList References { 
			get {
				try {
					return new LDAPReferenceList(obj.GetReferences(), true);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the result code returned in the last server response.
		/// </summary>
		[Category("LDAP"), Description("This property includes the result code returned in the last server response."), DefaultValue(0), ReadOnlyAttribute(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ResultCode { 
			get {
				try {
					return obj.GetLastResultCode();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the descriptive text returned in the last server response (if any).
		/// </summary>
		[Category("LDAP"), Description("This property includes the descriptive text returned in the last server response (if any)."), DefaultValue(""), ReadOnlyAttribute(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ResultDescription { 
			get {
				try {
					return obj.GetResultDescription();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the distinguished name returned in the last server response (if any).
		/// </summary>
		[Category("LDAP"), Description("This property includes the distinguished name returned in the last server response (if any)."), DefaultValue(""), ReadOnlyAttribute(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string ResultDN { 
			get {
				try {
					return obj.GetMatchedDn();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property controls alias dereferencing during searching.
		/// </summary>
		[Category("Search"), Description("This property controls alias dereferencing during searching."), DefaultValue(LDAPSearchDerefAliases.sdaNever), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LDAPSearchDerefAliases SearchDerefAliases { 
			get {
				try {
					return (LDAPSearchDerefAliases) obj.GetDerefAliases();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetDerefAliases((int)value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property controls whether the search operation returns values of  attributes or only types.
		/// </summary>
		[Category("Search"), Description("This property controls whether the search operation returns values of  attributes or only types."), DefaultValue(true), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool SearchReturnValues { 
			get {
				try {
					return obj.GetReturnAttributes();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetReturnAttributes(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations.
		/// </summary>
		[Category("Search"), Description("This property controls the scope of Lightweight Directory Access Protocol (LDAP) search operations."), DefaultValue(LDAPSearchScopes.ssWholeSubtree), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LDAPSearchScopes SearchScope { 
			get {
				try {
					return (LDAPSearchScopes) obj.GetSearchScope();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetSearchScope((int)value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the maximum number of entries that can be returned by the next search  operation.
		/// </summary>
		[Category("Search"), Description("This property includes the maximum number of entries that can be returned by the next search  operation."), DefaultValue(0), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SearchSizeLimit { 
			get {
				try {
					return obj.GetSizeLimit();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetSizeLimit(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes a time limit for the next search operation (in seconds).
		/// </summary>
		[Category("Search"), Description("This property includes a time limit for the next search operation (in seconds)."), DefaultValue(0), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int SearchTimeLimit { 
			get {
				try {
					return obj.GetTimeLimit();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetTimeLimit(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server.
		/// </summary>
		[Category("LDAP"), Description("This property includes the name or address of the Lightweight Directory Access Protocol (LDAP) server."), DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ServerName { 
			get {
				try {
					return obj.GetHost();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetHost(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389).
		/// </summary>
		[Category("LDAP"), Description("This property includes the server port for the Lightweight Directory Access Protocol (LDAP) connection (the default is 389)."), DefaultValue(389), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int ServerPort { 
			get {
				try {
					return obj.GetPort();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetPort(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes a string of attribute names to sort on with optional relative matching rules.
		/// </summary>
		[Category("LDAP"), Description("This property includes a string of attribute names to sort on with optional relative matching rules."), DefaultValue(""), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string SortAttributes { 
			get {
				try {
					return obj.GetControlsSpec();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetControlsSpec(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
		/// </summary>
		[Category("LDAP"), Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), EditorAttribute("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert { 
			get {
				try {
					CertificateTools.Certificate2 retVal = obj.GetAcceptServerCert();
					// Each read returns a new Certificate wrapper, or null when none is set.
					return retVal == null ? null : new Certificate(retVal);
				}
				catch (CertificateTools.NativeException e) { throw new IPWorksException(e, "LDAP"); }
			}
			set {
				try {
					obj.SetAcceptServerCert(value == null ? null : value.Unwrap());
				}
				catch (CertificateTools.NativeException e) { throw new IPWorksException(e, "LDAP"); }
			}
		}
		/// <summary>
		/// The accepted server certificate follows the same naming rule and is serialized only when
		/// one is set.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)] 
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		/// <summary>
		/// The certificate to be used during Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[Category("LDAP"), Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), EditorAttribute("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert { 
			get {
				try {
					CertificateTools.Certificate2 retVal = obj.GetSslCert();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch (CertificateTools.NativeException e) { throw new IPWorksException(e, "LDAP"); }
			}
			set {
				try {
					obj.SetSslCert(value == null ? null : value.Unwrap());
				}
				catch (CertificateTools.NativeException e) { throw new IPWorksException(e, "LDAP"); }
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)] 
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }

		/// <summary>
		/// This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled.
		/// </summary>
		[Category("LDAP"), Description("This property indicates whether Transport Layer Security/Secure Sockets Layer (TLS/SSL) is enabled."), DefaultValue(false), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SSLEnabled { 
			get {
				try {
					return obj.GetSslEnabled();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetSslEnabled(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use.
		/// </summary>
		[Category("LDAP"), Description("The Secure Sockets Layer/Transport Layer Security (SSL/TLS) implementation to use."), DefaultValue(LDAPSSLProviders.sslpAutomatic), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LDAPSSLProviders SSLProvider { 
			get {
				try {
					return (LDAPSSLProviders) obj.GetSslProviderIndex();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetSslProviderIndex((int)value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// The server certificate for the last established connection.
		/// </summary>
		[Category("LDAP"), Description("The server certificate for the last established connection."), ReadOnlyAttribute(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true)]
		public Certificate SSLServerCert { 
			get {
				try {
					CertificateTools.Certificate2 retVal = obj.GetServerCert();
					return retVal == null ? null : new Certificate(retVal);
				}
				catch (CertificateTools.NativeException e) { throw new IPWorksException(e, "LDAP"); }
			}
		}
		/// <summary>
		/// SSLServerCert comes from the last connection, so it is never serialized.
		/// </summary>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)] 
		private bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>
		/// This property determines how the component starts the Secure Sockets Layer (SSL) negotiation.
		/// </summary>
		[Category("LDAP"), Description("This property determines how the component starts the Secure Sockets Layer (SSL) negotiation."), DefaultValue(LDAPSSLStartModes.sslNone), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public LDAPSSLStartModes SSLStartMode { 
			get {
				try {
					return (LDAPSSLStartModes) obj.GetSslStartMode();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetSslStartMode((int)value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		/// <summary>
		/// This property includes the timeout for the component.
		/// </summary>
		[Category("LDAP"), Description("This property includes the timeout for the component."), DefaultValue(60), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int Timeout { 
			get {
				try {
					return obj.GetTimeout();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
			set {
				try {
					obj.SetTimeout(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "LDAP");
				}
			}
		}

		#endregion

		#region Methods.

		/// <summary>
		/// Abandons the current operation and returns control to the caller.
		/// </summary>
		public void Abandon(int messageId) {
			RTKCheck();
			try {
				obj.Abandon(messageId);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Adds a new entry to the Lightweight Directory Access Protocol (LDAP) server.
		/// </summary>
		public void Add() {
			RTKCheck();
			try {
				obj.AddEntry();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Returns a attribute value using the given type from the entry read.
		/// </summary>
		public string Attr(string attrType) {
			RTKCheck();
			try {
				return obj.GetAttributeValue(attrType);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Authenticates the client to a Lightweight Directory Access Protocol (LDAP) server.
		/// </summary>
		public void Bind() {
			RTKCheck();
			try {
				// Bind goes through the native Connect call, while Connect below uses
				// SetConnected(true). Keep that mapping when renaming either side.
				obj.Connect();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Changes the password of an entry in the directory.
		/// </summary>
		public void ChangePassword(string user, string oldPassword, string newPassword) {
			RTKCheck();
			try {
				obj.ChangePassword(user, oldPassword, newPassword);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// This method is used to compare an entry in the LDAP directory.
		/// </summary>
		public void Compare() {
			RTKCheck();
			try {
				obj.CompareDn();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Set or retrieve a configuration setting.
		/// </summary>
		public string Config(string configurationString) {
			#pragma warning disable 0162
			if (configurationString == "NodeID")
				return CertificateTools.NodeIdProvider.GetNodeId();
			// Keep "26.0.9785" and "26" in step with SetBuildNumber("9785") in the constructor and
			// with the About text, since all of them report the same build.
			if (configurationString == "BuildInfo") {
				return "26.0.9785";
			}
			if (configurationString == "MajorVersion") {
				return "26";
			}
			if (configurationString == "LicenseInfo") {
				return CertificateTools.LicenseHelper.GetLicenseInfo(33, typeof(LDAP), rtk, "");
			}
			// Local settings are matched exactly and case-sensitively. They return before RTKCheck
			// and never reach the native client. For example, "SetEditionAndPlat=abc" passes "abc"
			// to the helper and returns "".
			if (configurationString.StartsWith("SetEditionAndPlat=")) {
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Unlike the keys above, this one is matched after trimming and ignoring case, and it
			// needs an '=' after the first character; " usefipscompliantapi=true" qualifies. After
			// enabling FIPS mode it does not return, so the native client also receives the
			// setting.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0) {
				CertificateTools.LicenseHelper.EnableFips(rtk);
			}
			// Any setting not answered above goes through the runtime key check before it reaches
			// Config.
			RTKCheck();
			try {
				return obj.Config(configurationString);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
			#pragma warning restore 0162
		}

		/// <summary>
		/// Connects to the specified Lightweight Directory Application Protocol (LDAP) server.
		/// </summary>
		public void Connect() {
			RTKCheck();
			try {
				obj.SetConnected(true);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Deletes the entry specified by DN.
		/// </summary>
		public void Delete() {
			RTKCheck();
			try {
				obj.DeleteEntry();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Processes events from the internal event queue.
		/// </summary>
		public void DoEvents() {
			RTKCheck();
			try {
				obj.ProcessEvents();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Sends an extended Lightweight Directory Access Protocol (LDAP) V3 request to the server.
		/// </summary>
		public void ExtendedRequest(string requestName, byte[] requestValue) {
			RTKCheck();
			try {
				obj.SendExtended(requestName, requestValue);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Interrupts the current data stream.
		/// </summary>
		public void Interrupt() {
			RTKCheck();
			try {
				obj.Interrupt();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Obtains a list of computers, as defined in LDAPComputerList. For each entry in the list, the ComputerList event is fired.
		/// </summary>
		public void ListComputers() {
			RTKCheck();
			try {
				obj.ListComputers();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Obtains a list of members of the given group. For each entry in the list, the UserList event is fired.
		/// </summary>
		public void ListGroupMembers(string group) {
			RTKCheck();
			try {
				obj.ListGroupMembers(group);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Obtains a list of groups, as defined in LDAPGroupList. For each entry in the list, the GroupList event is fired.
		/// </summary>
		public void ListGroups() {
			RTKCheck();
			try {
				obj.ListGroups();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Gets the user groups.
		/// </summary>
		public void ListUserGroups(string user) {
			RTKCheck();
			try {
				obj.GetUserGroups(user);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Modifies an existing Lightweight Directory Access Protocol (LDAP) entry.
		/// </summary>
		public void Modify() {
			RTKCheck();
			try {
				obj.ModifyEntry();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Modifies the Relative Distinguished Name (RDN) of an entry without reference to the DN.
		/// </summary>
		public void ModifyRDN(string newRDN) {
			RTKCheck();
			try {
				obj.ModifyRdn(newRDN);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Moves and modifies the object or container with the current DN to the given container.
		/// </summary>
		public void MoveToDN(string newSuperior) {
			RTKCheck();
			try {
				obj.MoveEntry(newSuperior);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Pauses the current receive operation.
		/// </summary>
		public void PauseData() {
			RTKCheck();
			try {
				obj.SetInputEnabled(false);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// This method is used to resume receiving data after the PauseData method has been triggered.
		/// </summary>
		public void ProcessData() {
			RTKCheck();
			try {
				obj.SetInputEnabled(true);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Prepares the component for the next operation.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.ResetState();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// Performs a generalized Lightweight Directory Access Protocol (LDAP) search operation.
		/// </summary>
		public void Search(string searchFilter) {
			RTKCheck();
			try {
				obj.Search(searchFilter);
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		/// <summary>
		/// This method is used to close the connection to the server.
		/// </summary>
		public void Unbind() {
			RTKCheck();
			try {
				obj.Unbind();
			}
			catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "LDAP");
			}
		}

		#endregion


		public delegate void OnComputerListHandler(object sender, LDAPComputerListEventArgs e);
		public delegate void OnConnectedHandler(object sender, LDAPConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, LDAPConnectionStatusEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, LDAPDisconnectedEventArgs e);
		public delegate void OnErrorHandler(object sender, LDAPErrorEventArgs e);
		public delegate void OnExtendedResponseHandler(object sender, LDAPExtendedResponseEventArgs e);
		public delegate void OnGroupListHandler(object sender, LDAPGroupListEventArgs e);
		public delegate void OnPITrailHandler(object sender, LDAPPITrailEventArgs e);
		public delegate void OnResultHandler(object sender, LDAPResultEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, LDAPSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, LDAPSSLStatusEventArgs e);
		public delegate void OnSearchCompleteHandler(object sender, LDAPSearchCompleteEventArgs e);
		public delegate void OnSearchPageHandler(object sender, LDAPSearchPageEventArgs e);
		public delegate void OnSearchResultHandler(object sender, LDAPSearchResultEventArgs e);
		public delegate void OnSearchResultReferenceHandler(object sender, LDAPSearchResultReferenceEventArgs e);
		public delegate void OnUserListHandler(object sender, LDAPUserListEventArgs e);
	}
}
