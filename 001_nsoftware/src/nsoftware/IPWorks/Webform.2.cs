/*
 * Wraps a private worker object in a designer-visible Component: every property and method
 * forwards to the worker, and errors the worker raises as VOw reach callers wrapped in the
 * component's public exception type. Construction builds the worker around a shared lock object,
 * gives it starting values, and then settles licensing in one of three ways: a supplied runtime
 * key, a temporary LicenseContext inside a web-hosting context, or a plain LicenseManager.Validate
 * call. The public Fire methods copy event data into args objects and run the subscribers, either
 * directly or marshalled through InvokeEvent when InvokeThrough names another
 * SynchronizationContext. Each Fire method hands a handler's exception to the worker, and all but
 * FireError also report it to OnError subscribers. Subscriptions are updated with compare-and-swap
 * loops rather than locks, methods run a key check that stops repeating once it succeeds, and
 * disposal releases the License and the worker.
 */
using System;

namespace nsoftware.IPWorks {
public partial class Webform : System.ComponentModel.Component, norviNor.Vac,norviNor.Val {
	#pragma warning disable 1591

	/// <summary>
	/// Worker that holds the component's state and does its work; every property and method below
	/// forwards to it, and the constructor builds it once, passing this instance and syncObj.
	/// </summary>
	private norviNor.Vsk obj;
	/// <summary>
	/// Lock object created in the constructor and shared with the worker; InvokeEvent holds it for
	/// the whole time a marshalled handler runs, so at most one marshalled event runs at a time for
	/// this instance.
	/// </summary>
	private System.Object syncObj;

	/// <summary>
	/// Runtime key, null until it is given to the constructor, assigned through the RuntimeLicense
	/// setter, or filled in by the RuntimeLicense getter; RTKCheck, Config and the getter all read
	/// it.
	/// </summary>
	private System.String rtk;

	/// <summary>
	/// License returned by LicenseManager.Validate on the plain constructor path; it stays null on
	/// the other two license paths and is reset to null once MyDispose has disposed it.
	/// </summary>
	private System.ComponentModel.License lob;

	/// <summary>
	/// Backing delegates for the fourteen events, one field each in the order the events are
	/// declared below; the add and remove accessors replace them with compare-and-swap, each Fire
	/// method tests its own field for null to skip work when nobody listens, and ReportEventError
	/// also reads tgc.
	/// </summary>
	private Webform.OnConnectedHandler tfy;
	private Webform.OnConnectionStatusHandler tfz;
	private Webform.OnDisconnectedHandler tga;
	private Webform.OnEndTransferHandler tgb;
	private Webform.OnErrorHandler tgc;
	private Webform.OnHeaderHandler tgd;
	private Webform.OnLogHandler tge;
	private Webform.OnRedirectHandler tgf;
	private Webform.OnSetCookieHandler tgg;
	private Webform.OnSSLServerAuthenticationHandler tgh;
	private Webform.OnSSLStatusHandler tgi;
	private Webform.OnStartTransferHandler tgj;
	private Webform.OnStatusHandler tgk;
	private Webform.OnTransferHandler tgl;

	/// <summary>
	/// Context that handlers are marshalled to, set through InvokeThrough; while it is null, every
	/// Fire method runs its handlers on the thread that called it.
	/// </summary>
	private System.Threading.SynchronizationContext invoker;
	
	/// <summary>
	/// The three shorter constructors chain to the two-argument one and pass null for what they do
	/// not take; a null key sends construction down one of the LicenseManager paths instead of the
	/// key check.
	/// </summary>
	public Webform() : this((System.ComponentModel.IContainer)null, (string)null) {
	}

	public Webform(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
	}

	public Webform(System.ComponentModel.IContainer container) : this(container, (string)null) {
	}


	/// <summary>
	/// Set only by RTKCheck after its check returns, so the check stops repeating once it succeeds;
	/// a check that throws leaves this false and is tried again on the next call.
	/// </summary>
	private bool rtk_pass = false;
	/// <summary>
	/// Registers with the container before the try, so the component is in the container even if a
	/// later step throws; the rtk parameter hides the field of the same name, which is why the
	/// field is written through this.
	/// </summary>
	public Webform(System.ComponentModel.IContainer container, System.String rtk) {
		if (container != null) container.Add(this);
		try {
			this.syncObj = new object();
			// The worker is handed this instance and the lock object, so syncObj must exist before
			// this line and the value calls below need the worker to exist.
			obj = new norviNor.Vsk(this, this.syncObj);
			obj.SD((System.String)"IPWorks");
			obj.l((System.String)"8668");

// Starting values go through the same worker methods the property setters use, for example fk from
// Accept's setter, TH with 60 from Timeout's setter, whose DefaultValue is also 60, and WQ with 0
// from TransferredDataLimit's setter, whose DefaultValue is 0L. If any call throws VOw, the
// remaining ones are skipped and construction continues with licensing.
obj.fk("");
obj.pr("");
obj.fO(0);
obj.N(0);
obj.Wk(0);
obj.ur("");
obj.uz("");
obj.SI(0);
obj.TH(60);
obj.WQ((System.Int64)0);
obj.Tu("");
obj.uC("");
		}
		catch(norviNor.VOw ceo_db) {
		}

		// A key given to the constructor is stored and checked at once through RTKCheck, and
		// neither LicenseManager path runs; without a key, the choice depends on GetHttpContext
		// and on whether LicenseManager reports run-time usage.
		if (rtk != null) {
			this.rtk = rtk;
			this.RTKCheck();
		}
#pragma warning disable 0618
		else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			// Locking on the LicenseManager type holds off other code that takes the same lock
			// while CurrentContext is replaced; the previous context is saved in ceh first so the
			// finally block can put it back.
			lock (typeof(System.ComponentModel.LicenseManager)) {
				System.ComponentModel.LicenseContext ceh = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					// XTm becomes the current LicenseContext only for the Validate call below.
					System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
					// LockContext with the class's static lock object stops CurrentContext from
					// being changed until UnlockContext is called with that same object; setting
					// CurrentContext while it is locked throws, so the finally block unlocks
					// before it restores ceh.
					System.ComponentModel.LicenseManager.LockContext(Webform.licenseManagerLock);
					// Any exception from this validation is caught and ignored, and the License it
					// returns is not kept in lob, so on this path MyDispose finds no License to
					// dispose.
					System.ComponentModel.LicenseManager.Validate(typeof(Webform), this);
				}
				catch (System.Exception ce) {
				}
				finally {
					System.ComponentModel.LicenseManager.UnlockContext(Webform.licenseManagerLock);
					// Runs after UnlockContext, because the setter would refuse the change while
					// the context is still locked.
					System.ComponentModel.LicenseManager.CurrentContext = ceh;
				}
			}
		}
#pragma warning restore 0618
		else {
			// Validate consults the provider named by the class's LicenseProvider attribute and
			// throws LicenseException when it grants no license, so a failed check ends
			// construction after the worker has already been built.
			this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Webform), this);
		}
	}

	#region Properties

	/// <summary>
	/// The designer shows this property, but the getter returns a fixed text and the setter
	/// discards any value, so assigning it never changes what is read back.
	/// </summary>
	[System.ComponentModel.Editor("nsoftware.IPWorks.AboutWebformTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[System.ComponentModel.ParenthesizePropertyName(true)]
	[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
	[System.ComponentModel.DefaultValue("IPWorks 2022 - www.nsoftware.com")]
	public string About {
		get { return "IPWorks 2022 [Build 8668]"; }
		set {}
	}

	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
	[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
	[System.ComponentModel.Browsable(false)]
	[System.ComponentModel.Category("WebForm")]
	[System.ComponentModel.DefaultValue("")]
	public string RuntimeLicense {
		// Returns a stored non-empty key as it is. Otherwise it asks XTi.P for a key, passing the
		// same 49 and type that RTKCheck and Config use, and stores the answer for later reads.
		// Any exception there is swallowed, and a null result comes back as an empty string.
		get {
			if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
			try {
				int cal = 0;
				this.rtk = norviNor.XTi.P(49, typeof(Webform), ref cal);
			}
			catch (System.Exception ce) {
			}
			return this.rtk ?? "";
		}
		// Null and empty values are ignored and keep the current key. The value "-" passes the
		// length test and is stored first, then the next test sets rtk to null, so the next read
		// of RuntimeLicense computes a key again.
		set {
			if (value != null && value.Length > 0) {
				this.rtk = value;
			}
			if (value == "-") this.rtk = null;
		}
	}

	#endregion

	/// <summary>
	/// Runs the key check for this instance until it succeeds: XTi.v gets the class's fixed
	/// arguments and the current rtk, which is still null if no key was ever given, and the flag is
	/// set only after v returns.
	/// </summary>
	private void RTKCheck() {
		if (!this.rtk_pass) {
			norviNor.XTi.v(49, typeof(Webform), this.rtk);
			this.rtk_pass = true;
		}
	}

	/// <summary>
	/// Disposes the License and nulls the field, so a second call skips it, then disposes the
	/// worker; the worker field keeps its reference afterwards.
	/// </summary>
	private void MyDispose() {
		if (this.lob != null) {
			this.lob.Dispose();
			this.lob = null;
		}
		if (this.obj != null) this.obj.Dispose();
	}

	/// <summary>
	/// MyDispose runs whatever the disposing flag is, and the finally block makes sure Component's
	/// own Dispose, which takes the component out of its site's container, still runs if releasing
	/// the License or the worker throws.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
		}
		finally {
			base.Dispose(disposing);
		}
	}

	/// <summary>This event is fired immediately after a connection completes (or fails).</summary>
	public delegate void OnConnectedHandler(object sender, WebformConnectedEventArgs e);
	/// <summary>
	/// Subscribers are kept in tfy; FireConnected reads that field to decide whether to build its
	/// args and run handlers.
	/// </summary>
	[System.ComponentModel.Description("This event is fired immediately after a connection completes (or fails).")]
	public event OnConnectedHandler OnConnected {
		// Subscribes without a lock: it reads the current list, builds a combined delegate, and
		// stores it with CompareExchange only if the field still holds the list that was read. If
		// another thread changed the field meanwhile, CompareExchange returns that newer list and
		// the loop retries from it. Example: two threads both read A and try to add B and C; one
		// stores A+B, the other gets A+B back, retries and stores A+B+C.
		add {
			OnConnectedHandler dki;
			OnConnectedHandler dkj = this.tfy;
			// The casts to object make the loop test reference identity; the delegate == operator
			// compares invocation lists, so an equal but different list would end the loop
			// although nothing was stored.
			do {
				dki = dkj;
				OnConnectedHandler dkk = (OnConnectedHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnConnectedHandler>(ref this.tfy, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		// Same retry loop with Delegate.Remove, which drops the last occurrence of value's
		// invocation list, yields null once no handler is left, and leaves the list unchanged when
		// value was never added.
		remove {
			OnConnectedHandler dki;
			OnConnectedHandler dkj = this.tfy;
			do {
				dki = dkj;
				OnConnectedHandler dkk = (OnConnectedHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnConnectedHandler>(ref this.tfy, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	/// <summary>
	/// Raises OnConnected with the status code and description it is given; every other Fire method
	/// below follows the same steps with its own argument fields.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireConnected(int statusCode, string description) {
		// When no handler is subscribed, no args object is built and the call returns at once.
		if (tfy != null) {
			WebformConnectedEventArgs e = new WebformConnectedEventArgs();
			// Every Fire method fills Charset from the worker's ue(), the same value
			// TransferredData passes along with the response bytes.
			e.Charset = obj.ue();
			e._StatusCode = statusCode;
			e._Description = description;
			try
			{
				// Handlers are marshalled only when a context is set and it is not the one already
				// current on this thread. A caller running on that context calls them directly,
				// because posting to its own context and then waiting in InvokeEvent would block
				// the very thread that has to run the callback.
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tfy, e);
				}
				else tfy(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnConnected event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Connected event handler: " + exc.Message);
				// Any handler exception, including one rethrown from InvokeEvent, is wrapped with
				// code -1 and a message naming the event, reported to OnError subscribers, and
				// then passed to the worker's uM; the handlers are not run again.
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>This event is fired to indicate changes in the connection state.</summary>
	public delegate void OnConnectionStatusHandler(object sender, WebformConnectionStatusEventArgs e);
	/// <summary>
	/// Subscribers are kept in tfz with the same compare-and-swap accessors as OnConnected.
	/// </summary>
	[System.ComponentModel.Description("This event is fired to indicate changes in the connection state.")]
	public event OnConnectionStatusHandler OnConnectionStatus {
		add {
			OnConnectionStatusHandler dki;
			OnConnectionStatusHandler dkj = this.tfz;
			do {
				dki = dkj;
				OnConnectionStatusHandler dkk = (OnConnectionStatusHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnConnectionStatusHandler>(ref this.tfz, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnConnectionStatusHandler dki;
			OnConnectionStatusHandler dkj = this.tfz;
			do {
				dki = dkj;
				OnConnectionStatusHandler dkk = (OnConnectionStatusHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnConnectionStatusHandler>(ref this.tfz, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
		if (tfz != null) {
			WebformConnectionStatusEventArgs e = new WebformConnectionStatusEventArgs();
			e.Charset = obj.ue();
			e._ConnectionEvent = connectionEvent;
			e._StatusCode = statusCode;
			e._Description = description;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tfz, e);
				}
				else tfz(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnConnectionStatus event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>This event is fired when a connection is closed.</summary>
	public delegate void OnDisconnectedHandler(object sender, WebformDisconnectedEventArgs e);
	[System.ComponentModel.Description("This event is fired when a connection is closed.")]
	public event OnDisconnectedHandler OnDisconnected {
		add {
			OnDisconnectedHandler dki;
			OnDisconnectedHandler dkj = this.tga;
			do {
				dki = dkj;
				OnDisconnectedHandler dkk = (OnDisconnectedHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnDisconnectedHandler>(ref this.tga, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnDisconnectedHandler dki;
			OnDisconnectedHandler dkj = this.tga;
			do {
				dki = dkj;
				OnDisconnectedHandler dkk = (OnDisconnectedHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnDisconnectedHandler>(ref this.tga, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireDisconnected(int statusCode, string description) {
		if (tga != null) {
			WebformDisconnectedEventArgs e = new WebformDisconnectedEventArgs();
			e.Charset = obj.ue();
			e._StatusCode = statusCode;
			e._Description = description;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tga, e);
				}
				else tga(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnDisconnected event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Disconnected event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>Fired when a document finishes transferring.</summary>
	public delegate void OnEndTransferHandler(object sender, WebformEndTransferEventArgs e);
	[System.ComponentModel.Description("Fired when a document finishes transferring.")]
	public event OnEndTransferHandler OnEndTransfer {
		add {
			OnEndTransferHandler dki;
			OnEndTransferHandler dkj = this.tgb;
			do {
				dki = dkj;
				OnEndTransferHandler dkk = (OnEndTransferHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnEndTransferHandler>(ref this.tgb, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnEndTransferHandler dki;
			OnEndTransferHandler dkj = this.tgb;
			do {
				dki = dkj;
				OnEndTransferHandler dkk = (OnEndTransferHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnEndTransferHandler>(ref this.tgb, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireEndTransfer(int direction) {
		if (tgb != null) {
			WebformEndTransferEventArgs e = new WebformEndTransferEventArgs();
			e.Charset = obj.ue();
			e._Direction = direction;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgb, e);
				}
				else tgb(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnEndTransfer event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the EndTransfer event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>Information about errors during data delivery.</summary>
	public delegate void OnErrorHandler(object sender, WebformErrorEventArgs e);
	[System.ComponentModel.Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError {
		add {
			OnErrorHandler dki;
			OnErrorHandler dkj = this.tgc;
			do {
				dki = dkj;
				OnErrorHandler dkk = (OnErrorHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.tgc, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnErrorHandler dki;
			OnErrorHandler dkj = this.tgc;
			do {
				dki = dkj;
				OnErrorHandler dkk = (OnErrorHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnErrorHandler>(ref this.tgc, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (tgc != null) {
			WebformErrorEventArgs e = new WebformErrorEventArgs();
			e.Charset = obj.ue();
			e._ErrorCode = errorCode;
			e._Description = description;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgc, e);
				}
				else tgc(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnError event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
				// ReportEventError would call the same OnError handlers that have just thrown, so
				// the wrapped error goes only to the worker's uM here.
				obj.uM(ex);
			}
		}
	}

	/// <summary>This event is fired every time a header line comes in.</summary>
	public delegate void OnHeaderHandler(object sender, WebformHeaderEventArgs e);
	[System.ComponentModel.Description("This event is fired every time a header line comes in.")]
	public event OnHeaderHandler OnHeader {
		add {
			OnHeaderHandler dki;
			OnHeaderHandler dkj = this.tgd;
			do {
				dki = dkj;
				OnHeaderHandler dkk = (OnHeaderHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnHeaderHandler>(ref this.tgd, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnHeaderHandler dki;
			OnHeaderHandler dkj = this.tgd;
			do {
				dki = dkj;
				OnHeaderHandler dkk = (OnHeaderHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnHeaderHandler>(ref this.tgd, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireHeader(string field, string value) {
		if (tgd != null) {
			WebformHeaderEventArgs e = new WebformHeaderEventArgs();
			e.Charset = obj.ue();
			e._Field = field;
			e._Value = value;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgd, e);
				}
				else tgd(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnHeader event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Header event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>This event fires once for each log message.</summary>
	public delegate void OnLogHandler(object sender, WebformLogEventArgs e);
	[System.ComponentModel.Description("This event fires once for each log message.")]
	public event OnLogHandler OnLog {
		add {
			OnLogHandler dki;
			OnLogHandler dkj = this.tge;
			do {
				dki = dkj;
				OnLogHandler dkk = (OnLogHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnLogHandler>(ref this.tge, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnLogHandler dki;
			OnLogHandler dkj = this.tge;
			do {
				dki = dkj;
				OnLogHandler dkk = (OnLogHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnLogHandler>(ref this.tge, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireLog(int logLevel, string message, string logType) {
		if (tge != null) {
			WebformLogEventArgs e = new WebformLogEventArgs();
			e.Charset = obj.ue();
			e._LogLevel = logLevel;
			e._Message = message;
			e._LogType = logType;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tge, e);
				}
				else tge(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnLog event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Log event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>This event is fired when a redirection is received from the server.</summary>
	public delegate void OnRedirectHandler(object sender, WebformRedirectEventArgs e);
	[System.ComponentModel.Description("This event is fired when a redirection is received from the server.")]
	public event OnRedirectHandler OnRedirect {
		add {
			OnRedirectHandler dki;
			OnRedirectHandler dkj = this.tgf;
			do {
				dki = dkj;
				OnRedirectHandler dkk = (OnRedirectHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnRedirectHandler>(ref this.tgf, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnRedirectHandler dki;
			OnRedirectHandler dkj = this.tgf;
			do {
				dki = dkj;
				OnRedirectHandler dkk = (OnRedirectHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnRedirectHandler>(ref this.tgf, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireRedirect(string location, bool[] accept) {
		if (tgf != null) {
			WebformRedirectEventArgs e = new WebformRedirectEventArgs();
			e.Charset = obj.ue();
			e._Location = location;
			e._Accept = accept[0];
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgf, e);
				}
				else tgf(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnRedirect event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Redirect event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
			// Runs after the try block, so a value a handler set before it threw still reaches the
			// caller.
			accept[0] = e._Accept;
		}
	}

	/// <summary>This event is fired for every cookie set by the server.</summary>
	public delegate void OnSetCookieHandler(object sender, WebformSetCookieEventArgs e);
	[System.ComponentModel.Description("This event is fired for every cookie set by the server.")]
	public event OnSetCookieHandler OnSetCookie {
		add {
			OnSetCookieHandler dki;
			OnSetCookieHandler dkj = this.tgg;
			do {
				dki = dkj;
				OnSetCookieHandler dkk = (OnSetCookieHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnSetCookieHandler>(ref this.tgg, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnSetCookieHandler dki;
			OnSetCookieHandler dkj = this.tgg;
			do {
				dki = dkj;
				OnSetCookieHandler dkk = (OnSetCookieHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnSetCookieHandler>(ref this.tgg, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
		if (tgg != null) {
			WebformSetCookieEventArgs e = new WebformSetCookieEventArgs();
			e.Charset = obj.ue();
			e._Name = name;
			e._Value = value;
			e._Expires = expires;
			e._Domain = domain;
			e._Path = path;
			e._Secure = secure;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgg, e);
				}
				else tgg(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnSetCookie event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the SetCookie event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>Fired after the server presents its certificate to the client.</summary>
	public delegate void OnSSLServerAuthenticationHandler(object sender, WebformSSLServerAuthenticationEventArgs e);
	[System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
	public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
		add {
			OnSSLServerAuthenticationHandler dki;
			OnSSLServerAuthenticationHandler dkj = this.tgh;
			do {
				dki = dkj;
				OnSSLServerAuthenticationHandler dkk = (OnSSLServerAuthenticationHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnSSLServerAuthenticationHandler>(ref this.tgh, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnSSLServerAuthenticationHandler dki;
			OnSSLServerAuthenticationHandler dkj = this.tgh;
			do {
				dki = dkj;
				OnSSLServerAuthenticationHandler dkk = (OnSSLServerAuthenticationHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnSSLServerAuthenticationHandler>(ref this.tgh, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		if (tgh != null) {
			WebformSSLServerAuthenticationEventArgs e = new WebformSSLServerAuthenticationEventArgs();
			e.Charset = obj.ue();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			e._Accept = accept[0];
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgh, e);
				}
				else tgh(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnSSLServerAuthentication event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
			// Written back even if a handler threw, just as in FireRedirect.
			accept[0] = e._Accept;
		}
	}

	/// <summary>Shows the progress of the secure connection.</summary>
	public delegate void OnSSLStatusHandler(object sender, WebformSSLStatusEventArgs e);
	[System.ComponentModel.Description("Shows the progress of the secure connection.")]
	public event OnSSLStatusHandler OnSSLStatus {
		add {
			OnSSLStatusHandler dki;
			OnSSLStatusHandler dkj = this.tgi;
			do {
				dki = dkj;
				OnSSLStatusHandler dkk = (OnSSLStatusHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnSSLStatusHandler>(ref this.tgi, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnSSLStatusHandler dki;
			OnSSLStatusHandler dkj = this.tgi;
			do {
				dki = dkj;
				OnSSLStatusHandler dkk = (OnSSLStatusHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnSSLStatusHandler>(ref this.tgi, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireSSLStatus(string message) {
		if (tgi != null) {
			WebformSSLStatusEventArgs e = new WebformSSLStatusEventArgs();
			e.Charset = obj.ue();
			e._Message = message;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgi, e);
				}
				else tgi(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnSSLStatus event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the SSLStatus event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>Fired when a document starts transferring (after the headers).</summary>
	public delegate void OnStartTransferHandler(object sender, WebformStartTransferEventArgs e);
	[System.ComponentModel.Description("Fired when a document starts transferring (after the headers).")]
	public event OnStartTransferHandler OnStartTransfer {
		add {
			OnStartTransferHandler dki;
			OnStartTransferHandler dkj = this.tgj;
			do {
				dki = dkj;
				OnStartTransferHandler dkk = (OnStartTransferHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnStartTransferHandler>(ref this.tgj, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnStartTransferHandler dki;
			OnStartTransferHandler dkj = this.tgj;
			do {
				dki = dkj;
				OnStartTransferHandler dkk = (OnStartTransferHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnStartTransferHandler>(ref this.tgj, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireStartTransfer(int direction) {
		if (tgj != null) {
			WebformStartTransferEventArgs e = new WebformStartTransferEventArgs();
			e.Charset = obj.ue();
			e._Direction = direction;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgj, e);
				}
				else tgj(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnStartTransfer event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the StartTransfer event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>This event is fired when the HTTP status line is received from the server.</summary>
	public delegate void OnStatusHandler(object sender, WebformStatusEventArgs e);
	[System.ComponentModel.Description("This event is fired when the HTTP status line is received from the server.")]
	public event OnStatusHandler OnStatus {
		add {
			OnStatusHandler dki;
			OnStatusHandler dkj = this.tgk;
			do {
				dki = dkj;
				OnStatusHandler dkk = (OnStatusHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnStatusHandler>(ref this.tgk, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnStatusHandler dki;
			OnStatusHandler dkj = this.tgk;
			do {
				dki = dkj;
				OnStatusHandler dkk = (OnStatusHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnStatusHandler>(ref this.tgk, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireStatus(string HTTPVersion, int statusCode, string description) {
		if (tgk != null) {
			WebformStatusEventArgs e = new WebformStatusEventArgs();
			e.Charset = obj.ue();
			e._HTTPVersion = HTTPVersion;
			e._StatusCode = statusCode;
			e._Description = description;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgk, e);
				}
				else tgk(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnStatus event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Status event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>This event is fired while a document transfers (delivers document).</summary>
	public delegate void OnTransferHandler(object sender, WebformTransferEventArgs e);
	[System.ComponentModel.Description("This event is fired while a document transfers (delivers document).")]
	public event OnTransferHandler OnTransfer {
		add {
			OnTransferHandler dki;
			OnTransferHandler dkj = this.tgl;
			do {
				dki = dkj;
				OnTransferHandler dkk = (OnTransferHandler)System.Delegate.Combine(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnTransferHandler>(ref this.tgl, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
		remove {
			OnTransferHandler dki;
			OnTransferHandler dkj = this.tgl;
			do {
				dki = dkj;
				OnTransferHandler dkk = (OnTransferHandler)System.Delegate.Remove(dki, value);
				dkj = System.Threading.Interlocked.CompareExchange<OnTransferHandler>(ref this.tgl, dkk, dki);
			} while ((object)dkj != (object)dki);
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
		if (tgl != null) {
			WebformTransferEventArgs e = new WebformTransferEventArgs();
			e.Charset = obj.ue();
			e._Direction = direction;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			e._TextB = text;
			try
			{
				if (this.invoker != null && !this.invoker.Equals(System.Threading.SynchronizationContext.Current)) {
					this.InvokeEvent(tgl, e);
				}
				else tgl(this, e);
			}
			catch (System.Exception exc)
			{
				// an unhandled error in the OnTransfer event handler
				norviNor.VOw ex = new norviNor.VOw(exc, -1, "An unhandled error occurred in the Transfer event handler: " + exc.Message);
				this.ReportEventError(ex);
				obj.uM(ex);
			}
		}
	}

	/// <summary>
	/// Fills an error args object from ce.P() for the code and ce.h() for the description and calls
	/// OnError subscribers directly on the current thread, without InvokeThrough and without
	/// setting Charset; with no subscribers it does nothing.
	/// </summary>
	private void ReportEventError(norviNor.VOw ce) {
		if (this.tgc != null) {
			WebformErrorEventArgs reportArgs = new WebformErrorEventArgs();
			reportArgs._ErrorCode = ce.P();
			reportArgs._Description = ce.h();
			this.tgc(this, reportArgs);
		}
	}

	/// <summary>
	/// Holds any SynchronizationContext, for example the one that is current on a UI thread when it
	/// is assigned; every Fire method reads it on each call, and assigning null goes back to
	/// running handlers on the firing thread.
	/// </summary>
	[System.ComponentModel.DefaultValue(null),
	System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it."),
	System.ComponentModel.Browsable(true)]
	public System.Threading.SynchronizationContext InvokeThrough {
		get { return invoker; }
		set { invoker = value; }
	}

	/// <summary>
	/// Runs a handler on the invoker context and blocks until it finishes: Post queues the callback
	/// and returns at once, then this thread loops, calling VOl.g with the lock and 10, until the
	/// callback's finally block sets finished. The lock is held throughout, and the target context
	/// must be able to run the callback while this thread waits, or the loop never ends.
	/// </summary>
	private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
		lock (this.syncObj) {
			bool finished = false;
			System.Exception handlerError = null;
			this.invoker.Post(
				new System.Threading.SendOrPostCallback(delegate(object obj) {
					try {
						// DynamicInvoke wraps a handler exception in TargetInvocationException on
						// the posting context. It is kept and rethrown to this thread.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
					finally {
						// Set in finally, so the waiting loop ends whether the handler returns or
						// throws.
						finished = true;
					}
				}),
				null
			);

			while (!finished) {
				norviNor.VOl.g(this.syncObj, 10);
			}
			// Rethrowing here makes the calling Fire method's catch block wrap and report the
			// handler's own exception just as it would after a direct call.
			if (handlerError != null) throw handlerError;
		}
	}

	/// <summary>
	/// The getter calls E through a cast to VOn, so it reaches the member VOn declares rather than
	/// one chosen by the worker's own type; the setter passes the object to pT.
	/// </summary>
	[System.ComponentModel.Browsable(false),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public object SyncRoot{
		get { return ((norviNor.VOn)obj).E(); }
		set { obj.pT(value); }
	}

	/// <summary>
	/// Each plain property below has this shape: the getter and the setter each forward to one
	/// worker method, and a VOw thrown there is rethrown wrapped in the component's public
	/// exception type, so worker errors reach callers only as that type.
	/// </summary>
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes a list of acceptable MIME types for the request.")]
	public System.String Accept { 
		get {
			try {
				return obj.ge();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.fk((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the Authorization string to be sent to the server.")]
	public System.String Authorization { 
		get {
			try {
				return obj.TW();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.pr((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// The enum goes to the worker as its Int32 value and is cast back from the worker's int on
	/// read; casting never checks the range, so a number that matches no member still comes back as
	/// a WebformAuthSchemes value. Encoding, FollowRedirects and SSLProvider are converted the same
	/// way.
	/// </summary>
	[System.ComponentModel.DefaultValue(WebformAuthSchemes.authBasic),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("The authentication scheme to use when server authentication is required.")]
	public WebformAuthSchemes AuthScheme { 
		get {
			try {
				return (WebformAuthSchemes)obj.gB();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.fO((System.Int32)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Unlike Idle, this flag has a setter as well, which passes the bool to the worker's ua.
	/// </summary>
	[System.ComponentModel.DefaultValue(false),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This shows whether the component is connected.")]
	public System.Boolean Connected { 
		get {
			try {
				return obj.TB();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.ua((System.Boolean)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the content type for posts and puts.")]
	public System.String ContentType { 
		get {
			try {
				return obj.Iu();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.Tr((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Has no setter; each read wraps the worker's TL() result in a new HTTPCookieList with false
	/// as the second argument, so two reads give two distinct list objects.
	/// </summary>
	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes a collection of cookies.")]
	public HTTPCookieList Cookies {
		get {
			try {
				return new HTTPCookieList(obj.TL(), false);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(WebformEncodings.encURLEncoding),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("The encoding type for the form data.")]
	public WebformEncodings Encoding {
		get {
			try {
				return (WebformEncodings)obj.x();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.N((System.Int32)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Maps a null from the worker to null and otherwise wraps the result in a new Firewall on
	/// every read; the setter hands the worker whatever Unwrap returns, or null.
	/// </summary>
	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("A set of properties related to firewall access.")]
	public Firewall Firewall { 
		get {
			try {
				norviNor.Xyh eue = (norviNor.Xyh)obj.Xp();
				return (eue == null) ? null : new Firewall(eue);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
		set {
			try {
				obj.yr(value == null ? null : value.Unwrap());
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}

	/// <summary>
	/// Follows the component model's ShouldSerialize naming pattern, so the designer writes
	/// Firewall into generated code only when the getter returns a wrapper; an exception from the
	/// getter also surfaces here.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() {
		return this.Firewall != null;
	}

	[System.ComponentModel.DefaultValue(WebformFollowRedirects.frNever),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property determines what happens when the server issues a redirect.")]
	public WebformFollowRedirects FollowRedirects { 
		get {
			try {
				return (WebformFollowRedirects)obj.Ti();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.Wk((System.Int32)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Each read builds a new FormVarList over the worker's E() result, passing false as the second
	/// argument, as Cookies does.
	/// </summary>
	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("Form variables for the current request.")]
	public FormVarList FormVars {
		get {
			try {
				return new FormVarList(obj.E(), false);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the email address of the HTTP agent (optional).")]
	public System.String From { 
		get {
			try {
				return obj.gK();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.fQ((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(true),
	System.ComponentModel.ReadOnly(true),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("The current status of the component.")]
	public System.Boolean Idle {
		get {
			try {
				return obj.gq();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the path to a local file for downloading. If the file exists, it is overwritten.")]
	public System.String LocalFile { 
		get {
			try {
				return obj.TK();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.ur((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	public System.String LocalHost { 
		get {
			try {
				return obj.To();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.pX((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes other headers as determined by the user (optional).")]
	public System.String OtherHeaders { 
		get {
			try {
				return obj.Ip();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.Te((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Passes true as the second argument, where Cookies and FormVars pass false; each read still
	/// builds a new HeaderList over the worker's Tx() result.
	/// </summary>
	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes a collection of headers returned from the last request.")]
	public HeaderList ParsedHeaders {
		get {
			try {
				return new HeaderList(obj.Tx(), true);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes a password if authentication is to be used.")]
	public System.String Password { 
		get {
			try {
				return obj.TH();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.uz((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Converted the same way as Firewall: null passes through in both directions, and any other
	/// value is wrapped on read and unwrapped on write.
	/// </summary>
	[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes a set of properties related to proxy access.")]
	public Proxy Proxy { 
		get {
			try {
				norviNor.Vma eue = (norviNor.Vma)obj.gw();
				return (eue == null) ? null : new Proxy(eue);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
		set {
			try {
				obj.hj(value == null ? null : value.Unwrap());
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return this.Proxy != null;
	}

	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the referer URL/document (optional).")]
	public System.String Referer { 
		get {
			try {
				return obj.gV();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.fx((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Converted to and from the worker's certificate object the same way as Firewall, with null
	/// kept as null.
	/// </summary>
	[System.ComponentModel.Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	public Certificate SSLAcceptServerCert { 
		get {
			try {
				norviNor.Xcn cel = (norviNor.Xcn)obj.Xr();
				return (cel == null) ? null : new Certificate(cel);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
		set {
			try {
				obj.SH(value == null ? null : value.Unwrap());
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() {
		return this.SSLAcceptServerCert != null;
	}

	/// <summary>
	/// Same conversion as SSLAcceptServerCert, but through the worker's XV and SJ.
	/// </summary>
	[System.ComponentModel.Editor("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("The certificate to be used during SSL negotiation.")]
	public Certificate SSLCert { 
		get {
			try {
				norviNor.Xcn cel = (norviNor.Xcn)obj.XV();
				return (cel == null) ? null : new Certificate(cel);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
		set {
			try {
				obj.SJ(value == null ? null : value.Unwrap());
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {
		return this.SSLCert != null;
	}

	[System.ComponentModel.DefaultValue(WebformSSLProviders.sslpAutomatic),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This specifies the SSL/TLS implementation to use.")]
	public WebformSSLProviders SSLProvider { 
		get {
			try {
				return (WebformSSLProviders)obj.Xa();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.SI((System.Int32)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Has no setter and is marked ReadOnly, so only the getter's null-or-wrapper conversion
	/// applies.
	/// </summary>
	[System.ComponentModel.ReadOnly(true),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("The server certificate for the last established connection.")]
	public Certificate SSLServerCert { 
		get {
			try {
				norviNor.Xcn cel = (norviNor.Xcn)obj.XG();
				return (cel == null) ? null : new Certificate(cel);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}

	/// <summary>
	/// Returns false in every case, so the designer never writes the read-only server certificate
	/// into generated code.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() {
		return false;
	}

	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.ReadOnly(true),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property is the first line of the last server response.")]
	public System.String StatusLine {
		get {
			try {
				return obj.gz();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(60),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("A timeout for the component.")]
	public System.Int32 Timeout { 
		get {
			try {
				return obj.t();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.TH((System.Int32)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Returns the worker's TF() array directly, with no conversion.
	/// </summary>
	[System.ComponentModel.ReadOnly(true),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the contents of the last response from the server.")]
	public byte[] TransferredDataB {
		get {
			try {
				return obj.TF();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	/// <summary>
	/// Built on every read from the same bytes TransferredDataB returns, passed to Vhs.P together
	/// with the value each event's Charset is filled from.
	/// </summary>
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the contents of the last response from the server.")]
	public System.String TransferredData {
		get {
			try {
				return norviNor.Vhs.P(obj.TF(), obj.ue());
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(0L),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property specifies the the maximum amount of data to be transferred.")]
	public System.Int64 TransferredDataLimit { 
		get {
			try {
				return obj.Tq();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.WQ((System.Int64)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.ReadOnly(true),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden),
	System.ComponentModel.Browsable(false),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes the full set of headers as received from the server.")]
	public System.String TransferredHeaders {
		get {
			try {
				return obj.Tw();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("The URL to post information to.")]
	public System.String URL { 
		get {
			try {
				return obj.Je();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.Tu((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	
	[System.ComponentModel.DefaultValue(""),
	System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible),
	System.ComponentModel.Browsable(true),
	System.ComponentModel.Category("WebForm"),
	System.ComponentModel.Description("This property includes a user name if authentication is to be used.")]
	public System.String User { 
		get {
			try {
				return obj.Tn();
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}		set {
			try {
				obj.uC((System.String)value);
			}
			catch (norviNor.VOw eue) {
				throw new IPWorksWebformException(eue);
			}
		}
	}
	

	#region Methods
	/// <summary>
	/// Each method in this region calls RTKCheck before its try block, so an exception from the key
	/// check reaches the caller as it is, while a VOw from the worker call is wrapped just as in
	/// the properties.
	/// </summary>
	public void AddCookie(string cookieName, string cookieValue) {
		this.RTKCheck();
		try {
			obj.m(cookieName, cookieValue);
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	
	public void AddFormVar(string varName, string varValue) {
		this.RTKCheck();
		try {
			obj.g(varName, varValue);
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	
	/// <summary>
	/// Four exact, case-sensitive keys are answered here without the key check or the worker:
	/// NodeID from Xec.g(), two fixed version strings, and LicenseInfo from XTi.i with the stored
	/// key. Any other string, including those keys in another casing such as "buildinfo", goes
	/// through RTKCheck to the worker's TV, and null is forwarded unchanged.
	/// </summary>
	public string Config(string configurationString) {
		if (configurationString == "NodeID") return norviNor.Xec.g();
		else if (configurationString == "BuildInfo") return "22.0.8668";
		else if (configurationString == "MajorVersion") return "22";
		else if (configurationString == "LicenseInfo") return norviNor.XTi.i(49, typeof(Webform), this.rtk, "");

		// A UseFIPSCompliantAPI setting, matched after leading whitespace is trimmed and without
		// regard to case, first passes the stored key to XTi.Y; the test for '=' after position
		// zero tells a setting from a query. Example: " usefipscompliantapi=true" qualifies, while
		// "UseFIPSCompliantAPI" alone has no '=', so IndexOf returns -1 and the string is only
		// forwarded.
		if (configurationString != null && configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			norviNor.XTi.Y(rtk);
		}

		RTKCheck();
		try {
			return obj.TV(configurationString);
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	
	
	/// <summary>
	/// Checked and wrapped like the other methods; the worker's Ug does the work.
	/// </summary>
	public void DoEvents() {
		this.RTKCheck();
		try {
			obj.Ug();
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	

	
	/// <summary>
	/// Forwards to the worker's IL, with the same key check and error wrapping as the other
	/// methods.
	/// </summary>
	public void Interrupt() {
		this.RTKCheck();
		try {
			obj.IL();
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	
	
	/// <summary>
	/// Forwards to the worker's IT after the key check.
	/// </summary>
	public void Reset() {
		this.RTKCheck();
		try {
			obj.IT();
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	
	/// <summary>
	/// Calls the worker's parameterless g(), an overload of the two-argument g that AddFormVar
	/// uses.
	/// </summary>
	public void Submit() {
		this.RTKCheck();
		try {
			obj.g();
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	
	/// <summary>
	/// Passes its URL argument to the worker's c instead of calling the parameterless g() that
	/// Submit uses.
	/// </summary>
	public void SubmitTo(string URL) {
		this.RTKCheck();
		try {
			obj.c(URL);
		}
		catch (norviNor.VOw eue) {
			throw new IPWorksWebformException(eue);
		}
	}
	
	#endregion
	#pragma warning restore 1591
}
}
