/*
 * Wraps a FtpClient.WebTransferClient engine in a component that exposes requests as awaitable
 * methods, engine state as properties and engine callbacks as .NET events. The constructor builds
 * the engine around this instance and a shared lock object, seeds its settings, then runs one of
 * several license checks. Each async method runs RTKCheck, waits on its own one-slot semaphore,
 * and hands the cancellation token to obj.c for the length of the engine call. Engine errors
 * become GardeLiaRestException unless a TaskCanceledException sits in the chain. The Fire methods
 * fill event-argument objects, raise the event directly or through the InvokeThrough context, and
 * route handler exceptions to OnError and then to obj.s; properties keep no state and read or
 * write the engine on every access.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using FtpClient;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using nsoftware.async.GardeLia;
namespace nsoftware.async.GardeLia{
/// <summary>
/// LicenseManager.Validate reads the license provider attribute to choose its provider, and the
/// designer reads DefaultEvent; the engine field obj is the only backing store for every property
/// below.
/// </summary>
[DefaultEvent("OnTransfer")]
[LicenseProviderAttribute(typeof(RestExtraValues))]
public class Rest : System.ComponentModel.Component, FtpClient.IXmlEvents, FtpClient.ISslEvents {
	/// <summary>
	/// Set once by Dispose. After that the async methods neither wait on nor release their
	/// semaphores, because those semaphores have been disposed.
	/// </summary>
	private bool disposed = false;
	/// <summary>
	/// True once a license check has passed for this instance, either through the constructor's
	/// gate branch or through RTKCheck; RTKCheck tests it so a passing check is not repeated.
	/// </summary>
	private bool rtk_pass = false;

	/// <summary>
	/// Lock object shared with the engine, which receives it in the constructor, and held by
	/// InvokeEvent while it waits for a marshalled handler; the constructor replaces this initial
	/// instance before the engine is built.
	/// </summary>
	private object syncObj = new object();
	/// <summary>
	/// One single-slot semaphore per public async method. Two concurrent Get calls queue on
	/// GetGuard, but a Get and a Post, or a Get and an Interrupt, take different guards and can
	/// overlap.
	/// </summary>
	private SemaphoreSlim AddCookieGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim AttrGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim DeleteGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim GetGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim HasXPathGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim PostGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim PutGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim TryXPathGuard = new SemaphoreSlim(1,1);
	/// <summary>
	/// Engine behind every property accessor and async method; MyDispose disposes it.
	/// </summary>
	FtpClient.WebTransferClient obj;
	/// <summary>
	/// Runtime key. It is set from the constructor argument, from the RuntimeLicense setter, or
	/// lazily by the RuntimeLicense getter; null means no key is known yet.
	/// </summary>
	private string rtk;
	/// <summary>
	/// License object returned by LicenseManager.Validate on the default constructor path;
	/// MyDispose disposes it and clears the field.
	/// </summary>
	private License lob;

	/// <summary>
	/// Static key passed to LicenseManager.LockContext and UnlockContext, so every instance locks
	/// and unlocks the context with the same object.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	/// <summary>
	/// The three shorter constructors all chain into the (container, rtk) form and pass null for
	/// whatever they omit.
	/// </summary>
	public Rest() : this(null, null) {}
	public Rest(string rtk): this(null, rtk) {
	}
	public Rest(IContainer container) : this(container, null) {}
	public Rest(IContainer container, string rtk) {
		// Once registered, the container's Dispose also disposes this component through
		// Dispose(bool).
		if (container != null) container.Add(this);
		
		try {
			// The fresh lock object is created before the engine so that the engine and
			// InvokeEvent share one instance.
			syncObj = new object();
			// After construction the chain makes the same engine calls as the Accept,
			// Authorization, AuthScheme, BuildDOM, FollowRedirects, LocalFile, Password,
			// SSLProvider, Timeout, TransferredDataLimit, URL, User, Validate, XErrorPath and
			// XPath setters. A new instance therefore starts with those set to empty strings, 0 or
			// true, and Timeout set to 60. An EngineException anywhere in the chain is swallowed,
			// and the calls after it are not applied.
			obj = new FtpClient.WebTransferClient(this, syncObj); obj.n("GardeLia");((FtpClient.ILicenseGate)obj).T("8648");obj.tD("");obj.tH("");obj.ts(0);obj.SetFlag(true);obj.tO(0);obj.Jy("");obj.bW("");obj.js(0);obj.U(60);obj.tB(0);obj.KO("");obj.bv("");obj.SetNativeFlag(true);obj.SetPendingUrl("");obj.WriteValue(""); } catch (FtpClient.EngineException ex) {
		}
		// When the static gate returns true, every later check is skipped: rtk_pass is set, so
		// RTKCheck does nothing, and the rtk argument is not stored.
		if (FtpClient.ILicenseGate.T()) {
			rtk_pass = true;
			return;
		}
		// A key supplied by the caller is checked at once through RTKCheck, so any exception from
		// that check leaves the constructor.
		if (rtk != null) {
			this.rtk = rtk;
			RTKCheck();
		} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			// LicenseManager.CurrentContext is process-wide. The swap to RuntimeLicenseContext2
			// therefore happens under a lock on the LicenseManager type and inside LockContext,
			// and finally restores the old context even when Validate throws.
			lock (typeof(LicenseManager)) {
				LicenseContext oldContext = LicenseManager.CurrentContext;
				try {
					LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext2();
					LicenseManager.LockContext(licenseManagerLock);
					// Errors on this path are caught and dropped, so construction continues, and
					// the License that Validate returns is not kept in lob.
					LicenseManager.Validate(typeof(Rest), this);
				}
				catch (Exception ex) {
				}
				finally {
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = oldContext;
				}
			}
		} else {
			// Default path: LicenseManager.Validate throws LicenseException when it finds no valid
			// license, which aborts construction; the returned License is held in lob until
			// MyDispose.
			lob = LicenseManager.Validate(typeof(Rest), this);
		}
	}

	#region Public Properties
	
	[Browsable(true)]
	[EditorAttribute("nsoftware.async.GardeLia.AboutRestTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[DefaultValue("GardeLia 2022 - www.vendor.example")]
	[Description("Information about the component. Click to visit the product web page.")]
	[ParenthesizePropertyName(true)]
	public string About {
		// The getter returns a fixed string and the setter discards its value, so the designer can
		// show and assign About without any effect.
		get { return "GardeLia 2022 [Build 8648]"; }
		set { }
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("REST")]
	[DefaultValue("")]
	public string RuntimeLicense {
		get {
			// A stored non-empty key is returned as is; the getter tries to obtain one only when
			// rtk is null or empty.
			if (rtk != null && rtk.Length > 0) return this.rtk;
			try {
					int s = 0;
				// Whatever LicenseHelper.t returns is stored in rtk, so later reads reuse it. An
				// exception here is swallowed and the getter falls back to an empty string.
				rtk = FtpClient.LicenseHelper.t(34, typeof(Rest), ref s);
			}
			catch (Exception e) { }
			return this.rtk != null ? this.rtk : "";
		}
		set {
			// Null and empty values are ignored rather than clearing the key. The value "-" is
			// first stored and then cleared, so assigning "-" resets rtk to null and the next read
			// of the getter tries to derive a key again.
			if (value != null && value.Length > 0) this.rtk = value;
			if (value == "-") this.rtk = null;
		}
	}

	/// <summary>
	/// Calls LicenseHelper.j with rtk only while rtk_pass is false. The flag is set only after j
	/// returns, so a check that throws is tried again by the next public method call, and a check
	/// that passes is never repeated.
	/// </summary>
	void RTKCheck() {
		if (rtk_pass == false) {
			FtpClient.LicenseHelper.j(34, typeof(Rest), rtk); rtk_pass = true;
		}
	}

	/// <summary>
	/// Disposes the License and the engine. It runs on every Dispose call, not only the first; lob
	/// is nulled so its Dispose is not repeated, but obj keeps its reference.
	/// </summary>
	private void MyDispose() {
		if (lob != null){
			lob.Dispose();
			lob = null;
		}


		if (obj != null) obj.Dispose();
	}

	/// <summary>
	/// Order: MyDispose first, then the semaphores once under the disposed flag, then base.Dispose
	/// in finally. The Component teardown, which removes the component from its container and
	/// raises Disposed, still happens if anything above throws.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
			// The flag is set before the guards are disposed. Async calls that are still running
			// then skip Release in their finally blocks, because Release on a disposed
			// SemaphoreSlim throws ObjectDisposedException.
			if (!this.disposed) {
			this.disposed = true;
			AddCookieGuard.Dispose();
			AttrGuard.Dispose();
			ConfigGuard.Dispose();
			DeleteGuard.Dispose();
			DoEventsGuard.Dispose();
			GetGuard.Dispose();
			HasXPathGuard.Dispose();
			InterruptGuard.Dispose();
			PostGuard.Dispose();
			PutGuard.Dispose();
			ResetGuard.Dispose();
			TryXPathGuard.Dispose();
			}
		}
		finally {
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Returns httpCtx when it is set and GetHttpContextBase() otherwise; an exception from either
	/// becomes null, and the constructor then moves to its next license branch.
	/// </summary>
	static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		}
		catch {
			return null;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static object GetHttpContextBase() {
		return null;
	}

	private static object httpCtx = null;

	/// <summary>
	/// Walks the InnerException chain. If any level is a TaskCanceledException, that exception is
	/// rethrown, so callers see a cancellation rather than an GardeLiaRestException. Other chains
	/// return normally and the caller wraps them.
	/// </summary>
	void CheckCancelException(Exception e) {
		for (; e != null; e = e.InnerException) {
			if (e is TaskCanceledException) {
				// throw e rethrows the TaskCanceledException it found, not the EngineException
				// wrapping it, and starts that exception's stack trace at this frame.
				throw e;
			}
		}
	}

	#endregion
	
	#region Event Handling Base

	#region Characters

	/// <summary>
	/// Raised for text content; FireCharacters below fills the arguments and dispatches the event.
	/// </summary>
	[Description("Fired for plain text segments of the input stream.")]
	public event System.EventHandler<RestCharactersEventArgs> OnCharacters;
	
	/// <summary>
	/// Does nothing when no handler is attached. Otherwise Charset is set from obj.p() and the text
	/// is copied in. The handler runs on the current thread unless InvokeThrough names another
	/// SynchronizationContext; in that case InvokeEvent posts the handler there and blocks until it
	/// has finished. A handler exception is wrapped as an EngineException with code -1, reported to
	/// OnError and then handed to obj.s.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCharacters(string text)
	{
		if (this.OnCharacters != null)
		{
			RestCharactersEventArgs e = new RestCharactersEventArgs();
			e.Charset = obj.p();
			e._Text = text;
			try{
				// This is a reference comparison. When the calling thread already runs under the
				// InvokeThrough context, the handler is called directly, so the code never posts
				// to a context and then waits on it from that same context's thread.
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnCharacters, e);
				} else {
					OnCharacters(this, e);
				}
			}
			catch(Exception ex)
			{
				// The message puts a fixed prefix before the handler's own text: a handler that
				// throws "bad" yields "An unhandled error occurred in the Characters event
				// handler: bad".
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Characters event handler: " + ex.Message);
				// OnError hears about the failure first; obj.s then receives the same wrapped
				// exception.
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Comment

	/// <summary>
	/// Raised for comment sections; the FireComment dispatch below works the same way as
	/// FireCharacters.
	/// </summary>
	[Description("Fired when a comment section is encountered.")]
	public event System.EventHandler<RestCommentEventArgs> OnComment;
	
	/// <summary>
	/// Copies a single text value; an exception from an OnComment handler is reported with
	/// "Comment" in its message.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireComment(string text)
	{
		if (this.OnComment != null)
		{
			RestCommentEventArgs e = new RestCommentEventArgs();
			e.Charset = obj.p();
			e._Text = text;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnComment, e);
				} else {
					OnComment(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Comment event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Connected

	[Description("This event is fired immediately after a connection completes (or fails).")]
	public event System.EventHandler<RestConnectedEventArgs> OnConnected;
	
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
	{
		if (this.OnConnected != null)
		{
			RestConnectedEventArgs e = new RestConnectedEventArgs();
			e.Charset = obj.p();
			e._StatusCode = statusCode;
			e._Description = description;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnected, e);
				} else {
					OnConnected(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region ConnectionStatus

	[Description("This event is fired to indicate changes in the connection state.")]
	public event System.EventHandler<RestConnectionStatusEventArgs> OnConnectionStatus;
	
	/// <summary>
	/// Carries three values copied straight from the parameters: the connection event name, a
	/// status code and a description.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
	{
		if (this.OnConnectionStatus != null)
		{
			RestConnectionStatusEventArgs e = new RestConnectionStatusEventArgs();
			e.Charset = obj.p();
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnConnectionStatus, e);
				} else {
					OnConnectionStatus(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Disconnected

	[Description("This event is fired when a connection is closed.")]
	public event System.EventHandler<RestDisconnectedEventArgs> OnDisconnected;
	
	/// <summary>
	/// Carries the same code and description pair as FireConnected; handler errors are wrapped,
	/// reported and forwarded in the same order.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
	{
		if (this.OnDisconnected != null)
		{
			RestDisconnectedEventArgs e = new RestDisconnectedEventArgs();
			e.Charset = obj.p();
			e._StatusCode = statusCode;
			e._Description = description;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnDisconnected, e);
				} else {
					OnDisconnected(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region EndElement

	[Description("Fired when an end-element tag is encountered.")]
	public event System.EventHandler<RestEndElementEventArgs> OnEndElement;
	
	/// <summary>
	/// Copies nameSpace, element, QName and isEmpty exactly as received; nothing is derived here,
	/// and FireStartElement takes the same parameter list.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndElement(string nameSpace, string element, string QName, bool isEmpty)
	{
		if (this.OnEndElement != null)
		{
			RestEndElementEventArgs e = new RestEndElementEventArgs();
			e.Charset = obj.p();
			e._Namespace = nameSpace;
			e._Element = element;
			e._QName = QName;
			e._IsEmpty = isEmpty;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndElement, e);
				} else {
					OnEndElement(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the EndElement event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region EndPrefixMapping

	[Description("Fired when leaving the scope of a namespace declaration.")]
	public event System.EventHandler<RestEndPrefixMappingEventArgs> OnEndPrefixMapping;
	
	/// <summary>
	/// Carries only the prefix whose scope ends; it pairs with FireStartPrefixMapping, which also
	/// supplies the URI.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndPrefixMapping(string prefix)
	{
		if (this.OnEndPrefixMapping != null)
		{
			RestEndPrefixMappingEventArgs e = new RestEndPrefixMappingEventArgs();
			e.Charset = obj.p();
			e._Prefix = prefix;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndPrefixMapping, e);
				} else {
					OnEndPrefixMapping(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the EndPrefixMapping event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region EndTransfer

	[Description("This event is fired when a document finishes transferring.")]
	public event System.EventHandler<RestEndTransferEventArgs> OnEndTransfer;
	
	/// <summary>
	/// direction is copied as a raw int without any range check; FireStartTransfer passes its
	/// direction the same way.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
	{
		if (this.OnEndTransfer != null)
		{
			RestEndTransferEventArgs e = new RestEndTransferEventArgs();
			e.Charset = obj.p();
			e._Direction = direction;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEndTransfer, e);
				} else {
					OnEndTransfer(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Error

	[Description("Information about errors during data delivery.")]
	public event System.EventHandler<RestErrorEventArgs> OnError;
	
	/// <summary>
	/// Unlike the other Fire methods, a failing OnError handler is not passed to ReportEventError,
	/// because that would raise OnError on the same handler again; the wrapped exception goes only
	/// to obj.s.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
	{
		if (this.OnError != null)
		{
			RestErrorEventArgs e = new RestErrorEventArgs();
			e.Charset = obj.p();
			e._ErrorCode = errorCode;
			e._Description = description;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnError, e);
				} else {
					OnError(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region EvalEntity

	[Description("Fired every time an entity needs to be evaluated.")]
	public event System.EventHandler<RestEvalEntityEventArgs> OnEvalEntity;
	
	/// <summary>
	/// value is a one-element in/out slot: value[0] seeds e._Value before the handler runs and
	/// receives it afterwards. When a handler is attached, value must be non-null with at least one
	/// element; when none is attached, value[0] is left untouched.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEvalEntity(string entity, string[] value)
	{
		if (this.OnEvalEntity != null)
		{
			RestEvalEntityEventArgs e = new RestEvalEntityEventArgs();
			e.Charset = obj.p();
			e._Entity = entity;
			e._Value = value[0];
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnEvalEntity, e);
				} else {
					OnEvalEntity(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the EvalEntity event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
			// The write-back comes after the catch, so a value the handler assigned before it
			// threw is still returned to the caller.
			value[0] = e._Value;
		}
	}
	#endregion
	#region Header

	[Description("This event is fired every time a header line comes in.")]
	public event System.EventHandler<RestHeaderEventArgs> OnHeader;
	
	/// <summary>
	/// field and value arrive already separate and are stored verbatim; the handler cannot pass
	/// anything back.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
	{
		if (this.OnHeader != null)
		{
			RestHeaderEventArgs e = new RestHeaderEventArgs();
			e.Charset = obj.p();
			e._Field = field;
			e._Value = value;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnHeader, e);
				} else {
					OnHeader(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region IgnorableWhitespace

	[Description("Fired when a section of ignorable whitespace is encountered.")]
	public event System.EventHandler<RestIgnorableWhitespaceEventArgs> OnIgnorableWhitespace;
	
	/// <summary>
	/// Carries the whitespace text exactly as received, the same shape as FireCharacters.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireIgnorableWhitespace(string text)
	{
		if (this.OnIgnorableWhitespace != null)
		{
			RestIgnorableWhitespaceEventArgs e = new RestIgnorableWhitespaceEventArgs();
			e.Charset = obj.p();
			e._Text = text;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnIgnorableWhitespace, e);
				} else {
					OnIgnorableWhitespace(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the IgnorableWhitespace event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Log

	[Description("This event fires once for each log message.")]
	public event System.EventHandler<RestLogEventArgs> OnLog;
	
	/// <summary>
	/// logLevel, message and logType reach the handler unchanged; no filtering by level happens
	/// here.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireLog(int logLevel, string message, string logType)
	{
		if (this.OnLog != null)
		{
			RestLogEventArgs e = new RestLogEventArgs();
			e.Charset = obj.p();
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnLog, e);
				} else {
					OnLog(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Meta

	[Description("Fired when a meta section is encountered.")]
	public event System.EventHandler<RestMetaEventArgs> OnMeta;
	
	/// <summary>
	/// Carries the meta section text as received.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMeta(string text)
	{
		if (this.OnMeta != null)
		{
			RestMetaEventArgs e = new RestMetaEventArgs();
			e.Charset = obj.p();
			e._Text = text;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnMeta, e);
				} else {
					OnMeta(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Meta event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region PI

	[Description("Fired when a processing instruction section is encountered.")]
	public event System.EventHandler<RestPIEventArgs> OnPI;
	
	/// <summary>
	/// Carries the processing instruction text as received.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePI(string text)
	{
		if (this.OnPI != null)
		{
			RestPIEventArgs e = new RestPIEventArgs();
			e.Charset = obj.p();
			e._Text = text;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnPI, e);
				} else {
					OnPI(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the PI event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Redirect

	[Description("This event is fired when a redirection is received from the server.")]
	public event System.EventHandler<RestRedirectEventArgs> OnRedirect;
	
	/// <summary>
	/// accept[0] goes in as the proposed answer and comes back as whatever the handler left in
	/// e._Accept. For example, a caller that passes {true} gets {false} back if the handler rejects
	/// the location. The array needs at least one element when a handler is attached.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept)
	{
		if (this.OnRedirect != null)
		{
			RestRedirectEventArgs e = new RestRedirectEventArgs();
			e.Charset = obj.p();
			e._Location = location;
			e._Accept = accept[0];
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnRedirect, e);
				} else {
					OnRedirect(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Redirect event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
			// Written back after the catch, so the caller still receives the handler's answer even
			// when the handler threw.
			accept[0] = e._Accept;
		}
	}
	#endregion
	#region SetCookie

	[Description("This event is fired for every cookie set by the server.")]
	public event System.EventHandler<RestSetCookieEventArgs> OnSetCookie;
	
	/// <summary>
	/// The six cookie fields are copied one to one; expires stays a string and is not parsed here.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
	{
		if (this.OnSetCookie != null)
		{
			RestSetCookieEventArgs e = new RestSetCookieEventArgs();
			e.Charset = obj.p();
			e._Name = name;
			e._Value = value;
			e._Expires = expires;
			e._Domain = domain;
			e._Path = path;
			e._Secure = secure;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSetCookie, e);
				} else {
					OnSetCookie(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SetCookie event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region SpecialSection

	[Description("Fired when a special section is encountered.")]
	public event System.EventHandler<RestSpecialSectionEventArgs> OnSpecialSection;
	
	/// <summary>
	/// Carries the section id and its text as two separate values.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSpecialSection(string sectionId, string text)
	{
		if (this.OnSpecialSection != null)
		{
			RestSpecialSectionEventArgs e = new RestSpecialSectionEventArgs();
			e.Charset = obj.p();
			e._SectionId = sectionId;
			e._Text = text;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSpecialSection, e);
				} else {
					OnSpecialSection(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SpecialSection event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region SSLServerAuthentication

	[Description("Fired after the server presents its certificate to the client.")]
	public event System.EventHandler<RestSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;
	
	/// <summary>
	/// The certificate bytes, subject, issuer and status are copied into the arguments. accept
	/// works as in FireRedirect: accept[0] goes in and e._Accept comes back out.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
	{
		if (this.OnSSLServerAuthentication != null)
		{
			RestSSLServerAuthenticationEventArgs e = new RestSSLServerAuthenticationEventArgs();
			e.Charset = obj.p();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			e._Accept = accept[0];
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLServerAuthentication, e);
				} else {
					OnSSLServerAuthentication(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
			// The answer is copied back even after a handler exception, as in FireRedirect and
			// FireEvalEntity.
			accept[0] = e._Accept;
		}
	}
	#endregion
	#region SSLStatus

	[Description("Shows the progress of the secure connection.")]
	public event System.EventHandler<RestSSLStatusEventArgs> OnSSLStatus;
	
	/// <summary>
	/// Carries a single progress message string.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
	{
		if (this.OnSSLStatus != null)
		{
			RestSSLStatusEventArgs e = new RestSSLStatusEventArgs();
			e.Charset = obj.p();
			e._Message = message;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnSSLStatus, e);
				} else {
					OnSSLStatus(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region StartElement

	[Description("Fired when a begin-element tag is encountered in the document.")]
	public event System.EventHandler<RestStartElementEventArgs> OnStartElement;
	
	/// <summary>
	/// Same four values as FireEndElement, copied into RestStartElementEventArgs.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartElement(string nameSpace, string element, string QName, bool isEmpty)
	{
		if (this.OnStartElement != null)
		{
			RestStartElementEventArgs e = new RestStartElementEventArgs();
			e.Charset = obj.p();
			e._Namespace = nameSpace;
			e._Element = element;
			e._QName = QName;
			e._IsEmpty = isEmpty;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartElement, e);
				} else {
					OnStartElement(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the StartElement event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region StartPrefixMapping

	[Description("Fired when entering the scope of a namespace declaration.")]
	public event System.EventHandler<RestStartPrefixMappingEventArgs> OnStartPrefixMapping;
	
	/// <summary>
	/// Carries the prefix and its URI; the matching FireEndPrefixMapping later carries only the
	/// prefix.
	/// </summary>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartPrefixMapping(string prefix, string URI)
	{
		if (this.OnStartPrefixMapping != null)
		{
			RestStartPrefixMappingEventArgs e = new RestStartPrefixMappingEventArgs();
			e.Charset = obj.p();
			e._Prefix = prefix;
			e._URI = URI;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartPrefixMapping, e);
				} else {
					OnStartPrefixMapping(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the StartPrefixMapping event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region StartTransfer

	[Description("This event is fired when a document starts transferring (after the headers).")]
	public event System.EventHandler<RestStartTransferEventArgs> OnStartTransfer;
	
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
	{
		if (this.OnStartTransfer != null)
		{
			RestStartTransferEventArgs e = new RestStartTransferEventArgs();
			e.Charset = obj.p();
			e._Direction = direction;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStartTransfer, e);
				} else {
					OnStartTransfer(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Status

	[Description("This event is fired when the HTTP status line is received from the server.")]
	public event System.EventHandler<RestStatusEventArgs> OnStatus;
	
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatus(string HTTPVersion, int statusCode, string description)
	{
		if (this.OnStatus != null)
		{
			RestStatusEventArgs e = new RestStatusEventArgs();
			e.Charset = obj.p();
			e._HTTPVersion = HTTPVersion;
			e._StatusCode = statusCode;
			e._Description = description;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnStatus, e);
				} else {
					OnStatus(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Status event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}
	#endregion
	#region Transfer

	[Description("This event is fired while a document transfers (delivers document).")]
	public event System.EventHandler<RestTransferEventArgs> OnTransfer;
	
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
	{
		if (this.OnTransfer != null)
		{
			RestTransferEventArgs e = new RestTransferEventArgs();
			e.Charset = obj.p();
			e._Direction = direction;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			e._TextB = text;
			try{
				if (invoker != null && invoker != SynchronizationContext.Current) {
					InvokeEvent(OnTransfer, e);
				} else {
					OnTransfer(this, e);
				}
			}
			catch(Exception ex)
			{
				FtpClient.EngineException ix = new FtpClient.EngineException(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
				ReportEventError(ix);
				obj.s((Exception)ix);
			}
		}
	}

	/// <summary>
	/// Raises OnError directly on the calling thread, without going through InvokeThrough, and
	/// fills only ErrorCode and Description, from ce.P() and ce.X(). Nothing happens when no
	/// OnError handler is attached.
	/// </summary>
	private void ReportEventError(FtpClient.EngineException ce) {
		if (this.OnError != null) {
			RestErrorEventArgs e = new RestErrorEventArgs();
			e._ErrorCode = ce.P();
			e._Description = ce.X();
			OnError(this, e);
		}
	}


	#endregion
	#region InvokeThrough

	/// <summary>
	/// If set to a valid Control, all event calls are synchronized through it.
	/// </summary>
	[DefaultValue(null)]
	[Browsable(true)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public SynchronizationContext InvokeThrough {
		// Null, the default, means every handler runs on the thread that calls the Fire method.
		get { return invoker; }
		set { invoker = value; }
	}

	private SynchronizationContext invoker = null;
	/// <summary>
	/// Turns the asynchronous SynchronizationContext.Post into a blocking call. The posted delegate
	/// runs on the target context and sets finished, while this thread holds syncObj and calls
	/// ThreadWaiter.a until then. Blocking matters because FireEvalEntity, FireRedirect and
	/// FireSSLServerAuthentication read e._Value or e._Accept as soon as this method returns.
	/// </summary>
	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
		lock(syncObj){
			bool finished = false;
			System.Exception handlerError = null;
			invoker.Post(delegate (object obj) {
				try {
					// DynamicInvoke wraps a handler's exception in TargetInvocationException, so
					// InnerException recovers the handler's own exception; ex itself is kept when
					// there is no inner exception.
					onEventDelegate.DynamicInvoke(this, onEventArgs);
				} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
					finished = true;
				}
			} , null );
			while (!finished) {
				ThreadWaiter.a(syncObj, 10);
			}
			// The captured handler exception is rethrown on this thread, where the catch in the
			// calling Fire method wraps and reports it.
			if (handlerError != null) throw handlerError;
		}
	}


	#endregion

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot {
		// The setter passes value to obj.Native and the getter returns obj.X(); this class stores
		// nothing, so a read returns whatever the engine gives back.
		set { obj.Native(value); }
		get { return obj.X(); }
	}

	#endregion
	
	#region Public Methods

	#region AddCookie

		/// <summary>
		/// Same as the token form with CancellationToken.None, so the call can only end by
		/// completing or failing.
		/// </summary>
		public Task AddCookie(string cookieName,string cookieValue) {
			return AddCookie(cookieName,cookieValue, CancellationToken.None);
		}

		/// <summary>
		/// Pattern shared by every async method below. RTKCheck runs before the try, so its
		/// exceptions are not wrapped. The guard is awaited with the caller's token; if that token
		/// is cancelled during the wait, WaitAsync throws OperationCanceledException, acquired
		/// stays false and nothing is released. The token reaches obj.c only for the engine call
		/// and is replaced with CancellationToken.None in finally, so no later call inherits it.
		/// </summary>
		public async Task AddCookie(string cookieName,string cookieValue, CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await AddCookieGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.V(cookieName,cookieValue);
				}
				catch (FtpClient.EngineException ex) {
					// A cancellation anywhere in the inner chain escapes unwrapped. All other
					// engine errors become GardeLiaRestException.
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					// Releases only what was taken: acquired stops the release of a slot this call
					// never got, and the disposed check keeps it away from a semaphore that
					// Dispose has already freed.
					if ( ! disposed && acquired)
						AddCookieGuard.Release();
				}
	}
	#endregion

	#region Attr

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task<string> Attr(string attrName) {
			return Attr(attrName, CancellationToken.None);
		}

		/// <summary>
		/// Returns the string from obj.ReadValueAsync(attrName); AttrGuard only orders concurrent
		/// Attr calls and does not hold back other methods.
		/// </summary>
		public async Task<string> Attr(string attrName,CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await AttrGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					return await obj.ReadValueAsync(attrName);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						AttrGuard.Release();
				}
	}
	#endregion

	#region Config

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>
		/// Four keys are answered without the engine, the guard or RTKCheck: NodeID, BuildInfo,
		/// MajorVersion and LicenseInfo. The match is exact and case-sensitive, so "nodeid" goes on
		/// to the engine. A null string passes every special case and reaches obj.k.
		/// </summary>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
				if (configurationString == "NodeID")
					return FtpClient.NodeIdentity2.g();
				if (configurationString == "BuildInfo")
					return "22.0.8648";
				if (configurationString == "MajorVersion")
					return "22";
				if (configurationString == "LicenseInfo")
					return FtpClient.LicenseHelper.j(34, typeof(Rest), rtk, "");
				// This match ignores leading whitespace and case and needs an '=' after the first
				// character. For example, " usefipscompliantapi=true" calls LicenseHelper.t and
				// then still goes on to the engine, while "UseFIPSCompliantAPI" with no '=' skips
				// LicenseHelper.t.
				if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
					FtpClient.LicenseHelper.t(rtk);
				}
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await ConfigGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					// Every string not answered locally above ends here, and the engine's reply
					// from obj.k is returned as the result.
					return await obj.k(configurationString);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						ConfigGuard.Release();
				}
	}
	#endregion

	#region Delete

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task Delete(string URL) {
			return Delete(URL, CancellationToken.None);
		}

		/// <summary>
		/// Forwards URL to obj.bH. DeleteGuard is separate, so a Delete can run alongside a Get or
		/// Post on the same instance.
		/// </summary>
		public async Task Delete(string URL,CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await DeleteGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.bH(URL);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						DeleteGuard.Release();
				}
	}
	#endregion

	#region DoEvents

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}

		/// <summary>
		/// Awaits obj.t() under DoEventsGuard; there is no argument and no result beyond
		/// completion.
		/// </summary>
		public async Task DoEvents(CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await DoEventsGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.t();
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						DoEventsGuard.Release();
				}
	}
	#endregion

	#region Get

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task Get(string URL) {
			return Get(URL, CancellationToken.None);
		}

		/// <summary>
		/// Forwards URL to obj.SendHeader. Only another Get waits on GetGuard, so a Post or Put
		/// issued meanwhile is not held back here.
		/// </summary>
		public async Task Get(string URL,CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await GetGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.SendHeader(URL);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						GetGuard.Release();
				}
	}
	#endregion

	#region HasXPath

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task<bool> HasXPath(string XPath) {
			return HasXPath(XPath, CancellationToken.None);
		}

		/// <summary>
		/// Returns the bool from obj.HasValueAsync(XPath); an engine error is wrapped and thrown
		/// rather than turned into false.
		/// </summary>
		public async Task<bool> HasXPath(string XPath,CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await HasXPathGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					return await obj.HasValueAsync(XPath);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						HasXPathGuard.Release();
				}
	}
	#endregion

	#region Interrupt

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}

		/// <summary>
		/// Uses its own InterruptGuard, so it does not queue behind a Get, Post, Put or Delete that
		/// is still awaiting on this instance.
		/// </summary>
		public async Task Interrupt(CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await InterruptGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.xk();
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						InterruptGuard.Release();
				}
	}
	#endregion

	#region Post

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task Post(string URL) {
			return Post(URL, CancellationToken.None);
		}

		/// <summary>
		/// Forwards URL to obj.SendBody under PostGuard.
		/// </summary>
		public async Task Post(string URL,CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await PostGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.SendBody(URL);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						PostGuard.Release();
				}
	}
	#endregion

	#region Put

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task Put(string URL) {
			return Put(URL, CancellationToken.None);
		}

		/// <summary>
		/// Forwards URL to obj.SendFooter under PutGuard.
		/// </summary>
		public async Task Put(string URL,CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await PutGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.SendFooter(URL);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						PutGuard.Release();
				}
	}
	#endregion

	#region Reset

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Awaits obj.ResetAsync(); the token passed here reaches the engine through obj.c, as in
		/// every other call.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await ResetGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					await obj.ResetAsync();
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						ResetGuard.Release();
				}
	}
	#endregion

	#region TryXPath

		/// <summary>
		/// Delegates to the token overload with CancellationToken.None.
		/// </summary>
		public Task<bool> TryXPath(string xpath) {
			return TryXPath(xpath, CancellationToken.None);
		}

		/// <summary>
		/// Returns the bool from obj.HasHeaderAsync(xpath); engine failures still throw
		/// GardeLiaRestException rather than returning false.
		/// </summary>
		public async Task<bool> TryXPath(string xpath,CancellationToken cancellationToken) {
				RTKCheck();
				bool acquired = false;
				try {
					if ( ! disposed)
						{ await TryXPathGuard.WaitAsync(cancellationToken); acquired = true; }
					obj.c(cancellationToken);
					return await obj.HasHeaderAsync(xpath);
				}
				catch (FtpClient.EngineException ex) {
					CheckCancelException(ex);
					throw new GardeLiaRestException(ex);
				} finally {
					obj.c(CancellationToken.None);
				
					if ( ! disposed && acquired)
						TryXPathGuard.Release();
				}
	}
	#endregion

		#endregion // Public Methods

	#region Public Properties

	/// <summary>
	/// Every property accessor below forwards to the engine and converts EngineException into
	/// GardeLiaRestException. No value is cached in this class.
	/// </summary>
	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes a list of acceptable MIME types for the request.")]
		public string Accept {
		get {
			try {
				return obj.Hd();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.tD(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes the Authorization string to be sent to the server.")]
		public string Authorization {
		get {
			try {
				return obj.HK();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.tH(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(RestAuthSchemes.authBasic)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The authentication scheme to use when server authentication is required.")]
		public RestAuthSchemes AuthScheme {
		get {
			try {
				// The engine's int is cast to RestAuthSchemes without a range check, so a number
				// with no named member comes back as an unnamed enum value; the setter likewise
				// sends the raw int.
				return (RestAuthSchemes) obj.HW();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.ts((int) value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("When True, an internal object model of the XML document is created.")]
		public bool BuildDOM {
		get {
			try {
				// Reads obj.HasPendingData(); the setter's obj.SetFlag is the call the constructor
				// makes with true.
				return obj.HasPendingData();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.SetFlag(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This shows whether the component is connected.")]
		public bool Connected {
		get {
			try {
				// Read-only; each read asks the engine through obj.ax().
				return obj.ax();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the content type for posts and puts.")]
		public string ContentType {
		get {
			try {
				return obj.Hl();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.KE(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies {
		get {
			try {
				// A new HTTPCookieList is built around obj.iy() on each read, so two reads return
				// two distinct wrapper objects.
				return new HTTPCookieList(obj.iy(), false);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
		get {
			try {
				// A null engine value stays null, and any other value is wrapped in a new
				// Firewall; the setter passes value.Unwrap(), or null to clear the setting.
				FirewallSettings2 ret = obj.mA();
				return ret == null? null : new Firewall(ret);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.jK(value == null? null : value.Unwrap());
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	/// <summary>Called by the design-time serializer to determine whether to persist the Firewall property.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() { return this.Firewall != null; }


	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(RestFollowRedirects.frNever)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property determines what happens when the server issues a redirect.")]
		public RestFollowRedirects FollowRedirects {
		get {
			try {
				// Cast without a range check, as with AuthScheme; the constructor sets it through
				// obj.tO(0).
				return (RestFollowRedirects) obj.ix();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.tO((int) value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the email address of the HTTP agent (optional).")]
		public string From {
		get {
			try {
				return obj.Hs();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.tY(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the HTTP method used for the request.")]
		public string HTTPMethod {
		get {
			try {
				// Read from obj.iT and written through obj.ta; no method name is checked here.
				return obj.iT();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.ta(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The current status of the component.")]
	[ReadOnly(true)]
		public bool Idle {
		get {
			try {
				return obj.Hx();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes a date determining the maximum age of the desired document.")]
		public string IfModifiedSince {
		get {
			try {
				return obj.Hv();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.tC(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
		public string LocalFile {
		get {
			try {
				// The constructor clears this through obj.Jy(""), the same call the setter makes.
				return obj.bI();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.Jy(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
		get {
			try {
				return obj.xZ();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.xm(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes a collection of namespaces in the current stack.")]
		public XMLNamespaceList Namespaces {
		get {
			try {
				// A fresh XMLNamespaceList is built around obj.GetHeaders() on each read.
				return new XMLNamespaceList(obj.GetHeaders(), true);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes other headers as determined by the user (optional).")]
		public string OtherHeaders {
		get {
			try {
				return obj.bJ();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.bG(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes a collection of headers returned from the last request.")]
		public HeaderList ParsedHeaders {
		get {
			try {
				// A fresh HeaderList is built around obj.iF() on each read.
				return new HeaderList(obj.iF(), true);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes a password if authentication is to be used.")]
		public string Password {
		get {
			try {
				return obj.bQ();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.bW(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the data to post with the URL if the POST method is used.")]
		public byte[] PostDataB {
		get {
			try {
				return obj.Hr();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				// The setter clones the array before obj.Kf, so later edits to the caller's array
				// do not change the stored post data; null is passed through as null.
				obj.Kf((byte[])((byte[])(value == null? null : ((byte[]) value).Clone())));
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the data to post with the URL if the POST method is used.")]
		public string PostData {
		get {
			try {
				// PostData and PostDataB share one engine store, read with obj.Hr and written with
				// obj.Kf, so setting either replaces what the other returns; this view converts
				// through TextCodec with obj.p().
				return FtpClient.TextCodec.i(obj.Hr(), obj.p());
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.Kf(FtpClient.TextCodec.F(value, obj.p()));
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	public void SetPostData(byte[] value, int offset, int length) {
		try {
			// value, offset and length go through ByteSlicer.q, and the result is stored with
			// obj.Kf, the same store that PostData and PostDataB use.
			obj.Kf(FtpClient.ByteSlicer.q(value, offset, length));
		}
		catch (FtpClient.EngineException ex) {
			throw new GardeLiaRestException(ex);
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("This property includes a set of properties related to proxy access.")]
	public Proxy Proxy {
		get {
			try {
				// A null engine value stays null, and any other value is wrapped in a new Proxy;
				// the setter passes value.Unwrap(), or null to clear it.
				ProxySettings ret = obj.HA();
				return ret == null? null : new Proxy(ret);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.Kq(value == null? null : value.Unwrap());
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	/// <summary>Called by the design-time serializer to determine whether to persist the Proxy property.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() { return this.Proxy != null; }


	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the referer URL/document (optional).")]
		public string Referer {
		get {
			try {
				return obj.HZ();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.tR(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLAcceptServerCert {
		get {
			try {
				// Each read wraps the engine handle from obj.xj in a new Certificate, or returns
				// null.
				CertificateHandle2 ret = obj.xj();
				return ret == null? null : new Certificate(ret);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.jx(value == null? null : value.Unwrap());
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	/// <summary>Called by the design-time serializer to determine whether to persist the SSLAcceptServerCert property.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() { return this.SSLAcceptServerCert != null; }


	[Browsable(true)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The certificate to be used during SSL negotiation.")]
	[Editor("nsoftware.async.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public Certificate SSLCert {
		get {
			try {
				// Same wrapping as SSLAcceptServerCert, over obj.xg for reads and obj.jj for
				// writes.
				CertificateHandle2 ret = obj.xg();
				return ret == null? null : new Certificate(ret);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.jj(value == null? null : value.Unwrap());
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	/// <summary>Called by the design-time serializer to determine whether to persist the SSLCert property.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() { return this.SSLCert != null; }


	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(RestSSLProviders.sslpAutomatic)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This specifies the SSL/TLS implementation to use.")]
		public RestSSLProviders SSLProvider {
		get {
			try {
				// Cast without a range check; the constructor sets it through obj.js(0).
				return (RestSSLProviders) obj.xo();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.js((int) value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Description("The server certificate for the last established connection.")]
	[ReadOnly(true)]
		public Certificate SSLServerCert {
		get {
			try {
				// Read-only; a new Certificate wraps obj.mD() on each read, and
				// ShouldSerializeSSLServerCert keeps it out of designer output.
				CertificateHandle2 ret = obj.mD();
				return ret == null? null : new Certificate(ret);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	/// <summary>Called by the design-time serializer to determine whether to persist the SSLServerCert property.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() { return false; }


	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property is the first line of the last server response.")]
	[ReadOnly(true)]
		public string StatusLine {
		get {
			try {
				// Read-only; it returns obj.iH() on each access.
				return obj.iH();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(60)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("A timeout for the component.")]
		public int Timeout {
		get {
			try {
				// The getter goes through the ITimeoutProvider interface on obj, while the setter
				// calls obj.U, which the constructor calls with 60 to match DefaultValue(60).
				return ((FtpClient.ITimeoutProvider)obj).o();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.U(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the content of the last response from the server.")]
	[ReadOnly(true)]
		public byte[] TransferredDataB {
		get {
			try {
				// Both TransferredData views read obj.io(); this one returns the bytes from the
				// engine.
				return obj.io();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the content of the last response from the server.")]
		public string TransferredData {
		get {
			try {
				// Decodes obj.io() with TextCodec.i and obj.p() on every access, so repeated reads
				// decode again.
				return FtpClient.TextCodec.i(obj.io(), obj.p());
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(0L)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes the maximum number of bytes of data to be transferred.")]
		public long TransferredDataLimit {
		get {
			try {
				// A long; the constructor sets it to 0 through obj.tB, which matches
				// DefaultValue(0L).
				return obj.iE();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.tB(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the full set of headers as received from the server.")]
	[ReadOnly(true)]
		public string TransferredHeaders {
		get {
			try {
				// Read-only; it returns obj.iA() on each access.
				return obj.iA();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes the URL to which the information is posted.")]
		public string URL {
		get {
			try {
				// Read from obj.HE and written through obj.KO. Get, Post, Put and Delete take
				// their own URL argument and do not read this property.
				return obj.HE();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.KO(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes a user name if authentication is to be used.")]
		public string User {
		get {
			try {
				// The constructor clears this through obj.bv(""), the same call the setter makes.
				return obj.ba();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.bv(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("When True, the parser checks that the document consists of well-formed XML.")]
		public bool Validate {
		get {
			try {
				// Reads obj.GetNativeFlag(); the constructor sets it true through SetNativeFlag,
				// the same call the setter makes.
				return obj.GetNativeFlag();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.SetNativeFlag(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("A collection of attributes of the current element.")]
		public XMLAttributeList XAttributes {
		get {
			try {
				// Wraps whatever obj.GetCookies() returns in a new XMLAttributeList on each read.
				return new XMLAttributeList(obj.GetCookies(), true);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(false)]
	[Category("REST")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Collection of child elements of the current element.")]
		public XMLElementList XChildren {
		get {
			try {
				// Wraps obj.GetNodes() in a new XMLElementList on each read.
				return new XMLElementList(obj.GetNodes(), true);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("XPath")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the name of the current element.")]
	[ReadOnly(true)]
		public string XElement {
		get {
			try {
				// Each XPath-category property reads an engine call with an unrelated name, here
				// GetStatus, so map each property by the call it makes, not by its name.
				return obj.GetStatus();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("REST")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property includes the XPath to check the server response for errors.")]
		public string XErrorPath {
		get {
			try {
				// Stored through obj.SetPendingUrl, which the constructor calls with an empty
				// string.
				return obj.GetPendingUrl();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.SetPendingUrl(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("XPath")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the namespace of the current element.")]
	[ReadOnly(true)]
		public string XNamespace {
		get {
			try {
				// Read-only; it returns obj.GetBody() on each access.
				return obj.GetBody();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("XPath")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("The parent of the current element.")]
	[ReadOnly(true)]
		public string XParent {
		get {
			try {
				// Read-only; it returns obj.GetHeaderText() on each access.
				return obj.GetHeaderText();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("XPath")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("This property provides a way to point to a specific element in the response.")]
		public string XPath {
		get {
			try {
				// The getter reads obj.GetStatusText() and the setter writes obj.WriteValue(); the
				// constructor's last call sets it to an empty string.
				return obj.GetStatusText();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
		set {
			try {
				obj.WriteValue(value);
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("XPath")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the prefix of the current element.")]
	[ReadOnly(true)]
		public string XPrefix {
		get {
			try {
				// Read-only; it returns obj.GetRawText() on each access.
				return obj.GetRawText();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("XPath")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("A snapshot of the current element in the document.")]
	[ReadOnly(true)]
		public string XSubTree {
		get {
			try {
				// Read-only; it returns obj.GetDataText() on each access.
				return obj.GetDataText();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}

	[Browsable(true)]
	[Category("XPath")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Description("This property includes the text of the current element.")]
	[ReadOnly(true)]
		public string XText {
		get {
			try {
				// Read-only; it returns obj.GetErrorMessage() on each access.
				return obj.GetErrorMessage();
			}
			catch (FtpClient.EngineException ex) {
				throw new GardeLiaRestException(ex);
			}
		}
	}
	#endregion



}
}
