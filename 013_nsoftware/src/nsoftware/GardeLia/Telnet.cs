/*
 * Wraps a single protocol engine, held in obj, as a designer-usable Telnet component. Each
 * property and method forwards to that engine and rethrows EngineException2 as
 * GardeLiaTelnetException, while the engine calls back into the Fire methods to raise the public
 * events. The constructor creates the engine with a per-instance sync object, pushes starting
 * settings into it, then takes one of three license paths. Config, the Connected setter and every
 * method from Connect to SendWontOption call RTKCheck first. Handlers run on the firing thread
 * unless InvokeThrough holds a different SynchronizationContext, in which case InvokeEvent posts
 * them there and blocks until they finish.
 */
using System;
using System.ComponentModel;
using System.Threading;
using nsoftware.GardeLia;
using FtpClient;


namespace nsoftware.GardeLia{
	/// <summary>
	/// DefaultEvent makes OnWont the event a designer selects by default, and LicenseProvider names
	/// the provider that LicenseManager.Validate consults for this type on the constructor's
	/// LicenseManager paths.
	/// </summary>
	[DefaultEvent("OnWont")]
	[LicenseProvider(typeof(TelnetExtraValues))]
	public class Telnet : System.ComponentModel.Component, FtpClient.IComponentHost2, FtpClient.IComponentControl {
		/// <summary>
		/// Key object for LicenseManager.LockContext and UnlockContext; the same reference must go
		/// to both calls, because UnlockContext only releases a lock taken with that key.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// The one engine behind every property, method and event of this component; it is assigned
		/// only in the constructor.
		/// </summary>
		private FtpClient.ProtocolEngine obj = null;
		/// <summary>
		/// Per-instance monitor handed to the engine at construction and locked by InvokeEvent for
		/// the whole time a marshalled handler runs.
		/// </summary>
		private object syncObj = null;
		/// <summary>
		/// Runtime key, set from the constructor argument or the RuntimeLicense setter, lazily
		/// filled by the RuntimeLicense getter, and passed to the license helpers by RTKCheck and
		/// Config.
		/// </summary>
		private string rtk = null;

		/// <summary>
		/// GetHttpContext prefers this static value and falls back to GetHttpContextBase when it is
		/// null.
		/// </summary>
		private static object httpCtx = null;
		private static object GetHttpContext()
		{
			try
			{
				// The fallback runs only when httpCtx is null, and the catch turns any exception
				// from the lookup into null; a non-null result is what sends the constructor to
				// the temporary runtime-context license path.
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}
		private static object GetHttpContextBase()
		{
			return null;
		}



		/* Event handling */
		public delegate void OnCommandHandler(object sender, TelnetCommandEventArgs e);
		public delegate void OnConnectedHandler(object sender, TelnetConnectedEventArgs e);
		public delegate void OnConnectionStatusHandler(object sender, TelnetConnectionStatusEventArgs e);
		public delegate void OnDataInHandler(object sender, TelnetDataInEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, TelnetDisconnectedEventArgs e);
		public delegate void OnDoHandler(object sender, TelnetDoEventArgs e);
		public delegate void OnDontHandler(object sender, TelnetDontEventArgs e);
		public delegate void OnErrorHandler(object sender, TelnetErrorEventArgs e);
		public delegate void OnReadyToSendHandler(object sender, TelnetReadyToSendEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, TelnetSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, TelnetSSLStatusEventArgs e);
		public delegate void OnSubOptionHandler(object sender, TelnetSubOptionEventArgs e);
		public delegate void OnWillHandler(object sender, TelnetWillEventArgs e);
		public delegate void OnWontHandler(object sender, TelnetWontEventArgs e);
		


		/// <summary>
		/// Backing delegates for the fourteen events, one per event in declaration order from
		/// OnCommand to OnWont. Each add and remove accessor rebuilds its field with
		/// Delegate.Combine or Delegate.Remove, and a null field means no subscriber, so the
		/// matching Fire method returns without building any event arguments.
		/// </summary>
		private OnCommandHandler kdj = null;
		private OnConnectedHandler kdk = null;
		private OnConnectionStatusHandler kdl = null;
		private OnDataInHandler kdm = null;
		private OnDisconnectedHandler kdn = null;
		private OnDoHandler kdo = null;
		private OnDontHandler kdp = null;
		/// <summary>
		/// kdq backs OnError; besides FireError it is invoked by ReportEventError whenever another
		/// event's handler throws.
		/// </summary>
		private OnErrorHandler kdq = null;
		private OnReadyToSendHandler kdr = null;
		private OnSSLServerAuthenticationHandler kds = null;
		private OnSSLStatusHandler kdt = null;
		private OnSubOptionHandler kdu = null;
		private OnWillHandler kdv = null;
		private OnWontHandler kdw = null;

		/// <summary>
		/// License returned by LicenseManager.Validate on the plain validation path; it stays null
		/// on the other two paths and is released and cleared by MyDispose.
		/// </summary>
		private System.ComponentModel.License lob = null;
		
		/// <summary>
		/// All constructors funnel into the two-argument one; a null container skips container
		/// registration, and a null rtk selects a LicenseManager path instead of the immediate key
		/// check.
		/// </summary>
		public Telnet() : this(null, null){}
		
		public Telnet(String rtk) : this(null, rtk){}

		public Telnet(IContainer container) : this(container, null){}
		
		/// <summary>
		/// Set only after the helper call in RTKCheck returns, so the check repeats until it first
		/// succeeds and is skipped from then on.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Order matters: the engine is created and configured before licensing, and when rtk is
		/// supplied RTKCheck runs here rather than waiting for the first method call.
		/// </summary>
		public Telnet(IContainer container, String rtk) {
			if (container != null) container.Add(this);
			// An EngineException2 thrown anywhere in this setup is caught at the end of the try,
			// and construction continues to the license step with whatever had been configured so
			// far.
			try {
				syncObj = new object();
				// The engine receives this component as host and the same syncObj that InvokeEvent
				// locks.
				obj = new FtpClient.ProtocolEngine(this, syncObj);
				this.obj.EU("GardeLia");
				this.obj.vv("8648");
				// These setter calls, together with SetTransparent below, are the same calls the
				// KeepAlive, Linger, LocalPort, RemoteHost, SSLProvider, SSLStartMode, Timeout and
				// Transparent setters make. The engine therefore starts with false, true, 0, "",
				// 0, 0, 0 and false, matching the DefaultValue attributes of KeepAlive, Linger,
				// LocalPort, RemoteHost, Timeout and Transparent.
				this.obj.pO(false);
				this.obj.GW(true);
				this.obj.mZ(0);
				this.obj.pb("");
				this.obj.XV(0);
				this.obj.Xa(0);
				this.obj.nU(0);
				this.obj.SetTransparent(false);
			} catch (EngineException2) {}
			// With an explicit key, it is stored and checked at once. Otherwise the license comes
			// from LicenseManager: through a temporary runtime context when an HTTP context is
			// found in runtime usage mode, or through the current context otherwise, in which case
			// the result is kept in lob.
			if (rtk != null) {
				this.rtk = rtk;
				this.RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
            {
                // Locking on the LicenseManager type serializes this swap of the process-wide
                // CurrentContext with any other code that locks the same type.
                lock (typeof(LicenseManager))
                {
                    // The caller's context is saved first so the finally block can put it back
                    // whatever Validate does.
                    LicenseContext savedContext = null;
                    savedContext = LicenseManager.CurrentContext;
                    try
                    {
						// A RuntimeLicenseContext is installed and then locked with
						// licenseManagerLock, so nothing else can replace it while Validate runs.
						LicenseManager.CurrentContext = new FtpClient.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						// On this path the returned license is not stored, and a validation
						// failure is caught by the empty catch, so construction still completes.
						LicenseManager.Validate(typeof(Telnet), this);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Unlocking comes before restoring the saved context because
                        // LicenseManager rejects setting CurrentContext while the context is
                        // locked; being in finally, both steps run even when Validate throws.
                        LicenseManager.UnlockContext(licenseManagerLock);
                        LicenseManager.CurrentContext = savedContext;
                    }
                }
			} else lob = LicenseManager.Validate(typeof(Telnet), this);
		}

		[DefaultValue("GardeLia 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor("nsoftware.GardeLia.AboutTelnetTypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Fixed text; the setter discards any value, so designer writes have no effect on it.
			get {return "GardeLia 2022 [Build 8648]";}
			set {}
		}

		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A non-empty cached key is returned as is. Otherwise the helper is asked for one and
			// the result is cached in rtk, and any exception is swallowed so the getter returns ""
			// instead of throwing.
			get {
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				try
				{
					// offset is only the ref argument the helper call requires; its value
					// afterwards is not used.
					Int32 offset = 0;
					this.rtk = FtpClient.LicenseHelper2.d(19, typeof(Telnet), ref offset);
				} catch (Exception) { ; }

				return this.rtk ?? "";
			}
			// Null and "" leave the current key unchanged, while any other value is stored. "-" is
			// stored and then cleared, so the next get runs the helper again. Example: setting
			// "abc" stores it, setting "" keeps "abc", and setting "-" leaves rtk null.
			set {
				if (value != null && value.Length > 0) {
					this.rtk = value;
				}
				if (value == "-") this.rtk = null;
			}
		}

		/// <summary>
		/// Calls LicenseHelper2.F with the current key, which may still be null if none was
		/// supplied or read. If F throws, the exception reaches the caller with rtk_pass still
		/// false, and the next call tries again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				FtpClient.LicenseHelper2.F(19, typeof(Telnet), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license object and then the engine; lob is cleared so a second call skips
		/// it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (this.obj != null) this.obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs for both values of disposing, and the finally block makes sure
		/// Component's own disposal runs even if releasing the engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				this.MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/* Events */

		[Description("Fired when a Telnet command comes from the Telnet server.")]
		public event OnCommandHandler OnCommand {
			add		{ this.kdj = (OnCommandHandler)System.Delegate.Combine(this.kdj, value); }
			remove	{ this.kdj = (OnCommandHandler)System.Delegate.Remove(this.kdj, value); }
		}

		/// <summary>
		/// Called by the engine through the host interface, not by user code, so it is hidden from
		/// editors. Every Fire method follows the same pattern. It stamps the engine's current
		/// Charset on the arguments so byte fields can be decoded, calls or marshals the handler,
		/// and reports a thrown exception both as an Error event and to the engine through StoreEventError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommand(int commandCode){
			if (this.kdj != null) {
				TelnetCommandEventArgs ev = new TelnetCommandEventArgs();
				ev.Charset = this.obj.pH();
				ev._CommandCode = commandCode;
				try {
					// Handlers are marshalled only when a target context is set and differs from
					// the current thread's. When the two match, the handler is called directly,
					// because posting to the current context and then waiting in InvokeEvent could
					// block the very thread that has to run it. The same test appears in every
					// Fire method.
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdj, ev);
					}
					else this.kdj(this, ev);
				}
				catch (Exception ex) {
					// The handler's exception is wrapped with code -1 and its own message, shown
					// to OnError subscribers, then stored on the engine; it is not rethrown from
					// here.
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Command event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event OnConnectedHandler OnConnected {
			add		{ this.kdk = (OnConnectedHandler)System.Delegate.Combine(this.kdk, value); }
			remove	{ this.kdk = (OnConnectedHandler)System.Delegate.Remove(this.kdk, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description){
			if (this.kdk != null) {
				TelnetConnectedEventArgs ev = new TelnetConnectedEventArgs();
				ev.Charset = this.obj.pH();
				ev._StatusCode = statusCode;
				ev._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdk, ev);
					}
					else this.kdk(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus {
			add		{ this.kdl = (OnConnectionStatusHandler)System.Delegate.Combine(this.kdl, value); }
			remove	{ this.kdl = (OnConnectionStatusHandler)System.Delegate.Remove(this.kdl, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description){
			if (this.kdl != null) {
				TelnetConnectionStatusEventArgs ev = new TelnetConnectionStatusEventArgs();
				ev.Charset = this.obj.pH();
				ev._ConnectionEvent = connectionEvent;
				ev._StatusCode = statusCode;
				ev._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdl, ev);
					}
					else this.kdl(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired when data is received from the remote host.")]
		public event OnDataInHandler OnDataIn {
			add		{ this.kdm = (OnDataInHandler)System.Delegate.Combine(this.kdm, value); }
			remove	{ this.kdm = (OnDataInHandler)System.Delegate.Remove(this.kdm, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] text){
			if (this.kdm != null) {
				TelnetDataInEventArgs ev = new TelnetDataInEventArgs();
				ev.Charset = this.obj.pH();
				ev._TextB = text;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdm, ev);
					}
					else this.kdm(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("This event is fired when a connection is closed.")]
		public event OnDisconnectedHandler OnDisconnected {
			add		{ this.kdn = (OnDisconnectedHandler)System.Delegate.Combine(this.kdn, value); }
			remove	{ this.kdn = (OnDisconnectedHandler)System.Delegate.Remove(this.kdn, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description){
			if (this.kdn != null) {
				TelnetDisconnectedEventArgs ev = new TelnetDisconnectedEventArgs();
				ev.Charset = this.obj.pH();
				ev._StatusCode = statusCode;
				ev._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdn, ev);
					}
					else this.kdn(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired when a Telnet DO OPTION command comes from the Telnet server.")]
		public event OnDoHandler OnDo {
			add		{ this.kdo = (OnDoHandler)System.Delegate.Combine(this.kdo, value); }
			remove	{ this.kdo = (OnDoHandler)System.Delegate.Remove(this.kdo, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDo(int optionCode){
			if (this.kdo != null) {
				TelnetDoEventArgs ev = new TelnetDoEventArgs();
				ev.Charset = this.obj.pH();
				ev._OptionCode = optionCode;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdo, ev);
					}
					else this.kdo(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Do event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired when a Telnet DONT OPTION command comes from the Telnet server.")]
		public event OnDontHandler OnDont {
			add		{ this.kdp = (OnDontHandler)System.Delegate.Combine(this.kdp, value); }
			remove	{ this.kdp = (OnDontHandler)System.Delegate.Remove(this.kdp, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDont(int optionCode){
			if (this.kdp != null) {
				TelnetDontEventArgs ev = new TelnetDontEventArgs();
				ev.Charset = this.obj.pH();
				ev._OptionCode = optionCode;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdp, ev);
					}
					else this.kdp(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Dont event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			add		{ this.kdq = (OnErrorHandler)System.Delegate.Combine(this.kdq, value); }
			remove	{ this.kdq = (OnErrorHandler)System.Delegate.Remove(this.kdq, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description){
			if (this.kdq != null) {
				TelnetErrorEventArgs ev = new TelnetErrorEventArgs();
				ev.Charset = this.obj.pH();
				ev._ErrorCode = errorCode;
				ev._Description = description;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdq, ev);
					}
					else this.kdq(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend {
			add		{ this.kdr = (OnReadyToSendHandler)System.Delegate.Combine(this.kdr, value); }
			remove	{ this.kdr = (OnReadyToSendHandler)System.Delegate.Remove(this.kdr, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend(){
			if (this.kdr != null) {
				TelnetReadyToSendEventArgs ev = new TelnetReadyToSendEventArgs();
				ev.Charset = this.obj.pH();
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdr, ev);
					}
					else this.kdr(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication {
			add		{ this.kds = (OnSSLServerAuthenticationHandler)System.Delegate.Combine(this.kds, value); }
			remove	{ this.kds = (OnSSLServerAuthenticationHandler)System.Delegate.Remove(this.kds, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept){
			if (this.kds != null) {
				TelnetSSLServerAuthenticationEventArgs ev = new TelnetSSLServerAuthenticationEventArgs();
				ev.Charset = this.obj.pH();
				ev._CertEncodedB = certEncoded;
				ev._CertSubject = certSubject;
				ev._CertIssuer = certIssuer;
				ev._Status = status;
				ev._Accept = accept[0];
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kds, ev);
					}
					else this.kds(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
				// The write-back sits after the try/catch, so a handler's choice stands even if it
				// then threw. With no subscriber, the method returns earlier and accept[0] keeps
				// the value the engine passed in.
				accept[0] = ev._Accept;
			}
		}

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus {
			add		{ this.kdt = (OnSSLStatusHandler)System.Delegate.Combine(this.kdt, value); }
			remove	{ this.kdt = (OnSSLStatusHandler)System.Delegate.Remove(this.kdt, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message){
			if (this.kdt != null) {
				TelnetSSLStatusEventArgs ev = new TelnetSSLStatusEventArgs();
				ev.Charset = this.obj.pH();
				ev._Message = message;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdt, ev);
					}
					else this.kdt(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired when a Telnet SubOption command comes from the Telnet server.")]
		public event OnSubOptionHandler OnSubOption {
			add		{ this.kdu = (OnSubOptionHandler)System.Delegate.Combine(this.kdu, value); }
			remove	{ this.kdu = (OnSubOptionHandler)System.Delegate.Remove(this.kdu, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSubOption(byte[] subOption){
			if (this.kdu != null) {
				TelnetSubOptionEventArgs ev = new TelnetSubOptionEventArgs();
				ev.Charset = this.obj.pH();
				ev._SubOptionB = subOption;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdu, ev);
					}
					else this.kdu(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the SubOption event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired when a Telnet WILL OPTION command comes from the Telnet server.")]
		public event OnWillHandler OnWill {
			add		{ this.kdv = (OnWillHandler)System.Delegate.Combine(this.kdv, value); }
			remove	{ this.kdv = (OnWillHandler)System.Delegate.Remove(this.kdv, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWill(int optionCode){
			if (this.kdv != null) {
				TelnetWillEventArgs ev = new TelnetWillEventArgs();
				ev.Charset = this.obj.pH();
				ev._OptionCode = optionCode;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdv, ev);
					}
					else this.kdv(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Will event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		[Description("Fired when a Telnet WONT OPTION command comes from the Telnet server.")]
		public event OnWontHandler OnWont {
			add		{ this.kdw = (OnWontHandler)System.Delegate.Combine(this.kdw, value); }
			remove	{ this.kdw = (OnWontHandler)System.Delegate.Remove(this.kdw, value); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWont(int optionCode){
			if (this.kdw != null) {
				TelnetWontEventArgs ev = new TelnetWontEventArgs();
				ev.Charset = this.obj.pH();
				ev._OptionCode = optionCode;
				try {
					if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
						this.InvokeEvent(this.kdw, ev);
					}
					else this.kdw(this, ev);
				}
				catch (Exception ex) {
					EngineException2 fex = new EngineException2(ex, -1, "An unhandled error occurred in the Wont event handler: " + ex.Message);
					this.ReportEventError(fex);
					this.obj.StoreEventError(fex);
				}
			}
		}

		/// <summary>
		/// Builds fresh Error args from the wrapped exception's code and text and calls the OnError
		/// delegate directly on the current thread, even when InvokeThrough is set. It does nothing
		/// when OnError has no subscriber.
		/// </summary>
		private void ReportEventError(FtpClient.EngineException2 ce)
		{
			if (this.kdq != null)
			{
				TelnetErrorEventArgs es = new TelnetErrorEventArgs();
				es._ErrorCode = ce.S();
				es._Description = ce.e();
				this.kdq(this, es);
			}
		}


		/// <summary>
		/// Target context for event handlers; null, the default, runs handlers on whichever thread
		/// fires the event.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return this.invoker; }
			set { this.invoker = value; }
		}

		private void InvokeEvent(System.Delegate onEventDelegate, System.Object onEventArgs)
		{
			lock(syncObj)
			{
				bool finished = false;
				Exception error = null;
				// Inside this lambda, the parameter obj is Post's state argument, passed as null
				// here, and it hides the engine field of the same name.
				this.invoker.Post(obj =>
				{
					try
					{
						// Posts the handler to the target context and blocks this thread until it
						// has run. The lock on syncObj is held for the whole wait, so only one
						// marshalled event is in flight per component at a time. finished is set
						// in a finally block so the wait ends even when the handler throws. Such
						// an exception is captured and rethrown here, so the caller's catch sees it.
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					}
					catch (Exception e)
					{
						// DynamicInvoke wraps a handler's exception in TargetInvocationException.
						// Keeping the inner exception lets the Fire method's catch report the
						// handler's own message.
						error = (e is System.Reflection.TargetInvocationException && e.InnerException != null) ? e.InnerException : e;
					}
					finally { finished = true; }
				}, null);
				while (!finished) FtpClient.ThreadWaiter2.by(syncObj, 10);
				if (error != null) throw error;
			}
		}


		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public System.Object SyncRoot {
			// The getter reads through the engine's ISyncRootProvider interface and the setter
			// goes through a separate engine call. Setting it never changes this class's private
			// syncObj, which InvokeEvent keeps locking.
			get {return ((FtpClient.ISyncRootProvider)obj).u();}
			set {this.obj.mU(value);}
		}

		/// <summary>This property enables or disables data reception (the DataIn event).</summary>
		
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(true)]
		[Description("This property enables or disables data reception (the DataIn event).")]
		public bool AcceptData {
			// Like every property below, this forwards to the engine and rethrows an
			// EngineException2 as GardeLiaTelnetException wrapping it; other exception types pass
			// through unchanged.
			get {
				try {
					return this.obj.GetAcceptData();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetAcceptsData(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>The number of bytes actually sent after an assignment to DataToSend 
		/// .</summary>
		
		[Category("Telnet")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[DefaultValue(0)]
		[Description("The number of bytes actually sent after an assignment to DataToSend .")]
		public int BytesSent {
			// Getter only: the count is held by the engine and read fresh on each access.
			get {
				try {
					return this.obj.GetBytesSent();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A single character Telnet command code to be sent to the server.</summary>
		[Obsolete("Please use the SendCommand method instead.")]
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(0)]
		[Description("A single character Telnet command code to be sent to the server.")]
		public int Command {
			// This getter always returns 0, whatever was last assigned. DontOption, DoOption,
			// WillOption and WontOption behave the same way, and the byte and string data
			// properties return empty values.
			get {
				try {
					return 0;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			// The assigned code is forwarded straight to the engine's SetCommand and is not kept
			// in this class.
			set {
				try {
					this.obj.SetCommand(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>Triggers a connection or disconnection.</summary>
		
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(false)]
		[Description("Triggers a connection or disconnection.")]
		public bool Connected {
			get {
				try {
					return this.obj.nm();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			// Unlike the other property setters, this one calls RTKCheck before forwarding, the
			// same precondition the Connect and Disconnect methods apply.
			set {
				RTKCheck();
				try {
					this.obj.pn(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A string of data to be sent to the remote host.</summary>
		[Obsolete("Please use the SendBytes method or the SendText method instead.")]
		[Browsable(false)]
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A string of data to be sent to the remote host.")]
		public byte[] DataToSendB {
			get {
				try {
					return new byte[0];
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			// A null value reaches the engine as null; otherwise the engine gets a clone, so
			// changing the caller's array afterwards does not alter the bytes handed over.
			// DoSubOptionB and UrgentDataB copy the same way.
			set {
				try {
					this.obj.Ge(value != null ? (byte[]) ((byte[])value).Clone() : null);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A string of data to be sent to the remote host.</summary>
		
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		[Description("A string of data to be sent to the remote host.")]
		public string DataToSend {
			get {
				try {
					return "";
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			// The string is turned into bytes by StringConverter.i, using the engine value that
			// the Fire methods store as Charset, then handed to the same engine call as
			// DataToSendB.
			set {
				try {
					this.obj.Ge(FtpClient.StringConverter.i(value, obj.pH()));
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Passes value, offset and length through ByteArrayHelper.u and gives the result to the
		/// same engine call as DataToSend; like the property setters, it does not call RTKCheck.
		/// </summary>
		public void SetDataToSend(byte[] value, int offset, int length) {
			try {
				this.obj.Ge(FtpClient.ByteArrayHelper.u(value, offset, length));
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}
		/// <summary>A single character Telnet option code to be sent to the server with the Telnet DONT command.</summary>
		[Obsolete("Please use the SendDontOption method instead.")]
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(0)]
		[Description("A single character Telnet option code to be sent to the server with the Telnet DONT command.")]
		public int DontOption {
			get {
				try {
					return 0;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetDontOption(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A single character Telnet option code to be sent to the server with the Telnet DO command.</summary>
		[Obsolete("Please use the SendDoOption method instead.")]
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(0)]
		[Description("A single character Telnet option code to be sent to the server with the Telnet DO command.")]
		public int DoOption {
			get {
				try {
					return 0;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetDoOption(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A Telnet SubOption to send to the server with the SubOption command.</summary>
		[Obsolete("Please use the SendDoSubOption method instead.")]
		[Browsable(false)]
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A Telnet SubOption to send to the server with the SubOption command.")]
		public byte[] DoSubOptionB {
			get {
				try {
					return new byte[0];
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetDoSubOption(value != null ? (byte[]) ((byte[])value).Clone() : null);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A Telnet SubOption to send to the server with the SubOption command.</summary>
		
		[Browsable(false)]
		[DefaultValue("")]
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A Telnet SubOption to send to the server with the SubOption command.")]
		public string DoSubOption {
			get {
				try {
					return "";
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			// Converted with the same charset rule as DataToSend before it reaches the engine's
			// SetDoSubOption.
			set {
				try {
					this.obj.SetDoSubOption(FtpClient.StringConverter.i(value, obj.pH()));
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Same path as SetDataToSend through ByteArrayHelper.u, ending in the engine's
		/// SetDoSubOption.
		/// </summary>
		public void SetDoSubOption(byte[] value, int offset, int length) {
			try {
				this.obj.SetDoSubOption(FtpClient.ByteArrayHelper.u(value, offset, length));
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}
		/// <summary>A set of properties related to firewall access.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("Telnet")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			// Each read wraps the engine's settings in a new Firewall, so two reads return
			// different wrapper objects; a null from the engine gives null.
			get {
				try {
					FtpClient.FirewallSettings ret = this.obj.qr();
					return ret != null ? new Firewall(ret) : null;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			// The engine receives the object behind the wrapper via Unwrap, or null when null is
			// assigned.
			set {
				try {
					this.obj.bV(value != null ? value.Unwrap() : null);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Designer serialization hook found by its naming convention: Firewall content is written
		/// only when the getter returns non-null, and each check reads the property, which creates
		/// a wrapper.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall() { return Firewall != null; }

		/// <summary>When True, KEEPALIVE packets are enabled (for long connections).</summary>
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Telnet")]
		[DefaultValue(false)]
		[Description("When True, KEEPALIVE packets are enabled (for long connections).")]
		public bool KeepAlive {
			get {
				try {
					return this.obj.np();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.pO(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>When set to True, this property ensures that connections are terminated gracefully.</summary>
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Telnet")]
		[DefaultValue(true)]
		[Description("When set to True, this property ensures that connections are terminated gracefully.")]
		public bool Linger {
			get {
				try {
					return this.obj.NP();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.GW(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[Category("Telnet")]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
				try {
					return this.obj.pa();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.mf(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>The TCP port in the local host where TCPClient binds.</summary>
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Telnet")]
		[DefaultValue(0)]
		[Description("The TCP port in the local host where TCPClient binds.")]
		public int LocalPort {
			get {
				try {
					return this.obj.pQ();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.mZ(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>This property includes the address of the remote host. Domain names are resolved to IP addresses.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("Telnet")]
		[DefaultValue("")]
		[Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
		public string RemoteHost {
			get {
				try {
					return this.obj.qi();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.pb(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>The secure Telnet port in the remote host (default is 23).</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Telnet")]
		[DefaultValue(23)]
		[Description("The secure Telnet port in the remote host (default is 23).")]
		public int RemotePort {
			// DefaultValue says 23, but the constructor does not set this property, so the
			// starting value comes from the engine itself.
			get {
				try {
					return this.obj.qA();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.GP(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("Telnet")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLAcceptServerCert {
			// Same wrap-on-read pattern as Firewall: a new Certificate per read, or null when the
			// engine holds none.
			get {
				try {
					FtpClient.CertificateHandle ret = this.obj.qc();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.Xr(value != null ? value.Unwrap() : null);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// The designer writes this certificate only when one is set.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }

		/// <summary>The certificate to be used during SSL negotiation.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("Telnet")]
		[Description("The certificate to be used during SSL negotiation.")]
		[Editor("nsoftware.GardeLia.CertificateUITypeEditor, nsoftware.GardeLia.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Certificate SSLCert {
			get {
				try {
					FtpClient.CertificateHandle ret = this.obj.qN();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.XS(value != null ? value.Unwrap() : null);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Like the accept-certificate hook, it serializes only a non-null certificate.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert() { return SSLCert != null; }

		/// <summary>This specifies the SSL/TLS implementation to use.</summary>
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Telnet")]
		[DefaultValue(TelnetSSLProviders.sslpAutomatic)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public TelnetSSLProviders SSLProvider {
			get {
				try {
					// The engine's int is cast to the enum without a range check, so an engine
					// value with no named member still comes back as that number.
					return (TelnetSSLProviders)this.obj.qV();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					// The enum's underlying number is sent to the engine; values outside the named
					// members are not rejected here.
					this.obj.XV(((int)value));
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>The server certificate for the last established connection.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("Telnet")]
		[ReadOnly(true)]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					FtpClient.CertificateHandle ret = this.obj.qP();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Always false: this certificate comes from the last connection and is never written into
		/// designer code.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert() { return false; }

		/// <summary>Determines how the component starts the SSL negotiation.</summary>
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Telnet")]
		[DefaultValue(TelnetSSLStartModes.sslAutomatic)]
		[Description("Determines how the component starts the SSL negotiation.")]
		public TelnetSSLStartModes SSLStartMode {
			get {
				try {
					// Cast the same unchecked way as SSLProvider.
					return (TelnetSSLStartModes)this.obj.ci();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.Xa(((int)value));
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A timeout for the component.</summary>
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Telnet")]
		[DefaultValue(0)]
		[Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					// Read through the engine's ITimeoutControl interface but written through a
					// direct engine call; DoEvents uses the same interface.
					return ((FtpClient.ITimeoutControl)this.obj).V();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.nU(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>When True, Telnet command processing is disabled.</summary>
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("Telnet")]
		[DefaultValue(false)]
		[Description("When True, Telnet command processing is disabled.")]
		public bool Transparent {
			get {
				try {
					return this.obj.GetTransparent();
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetTransparent(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A string of data to be sent urgently (out-of-band) to the remote host.</summary>
		[Obsolete("Please use the SendUrgentBytes method or the SendUrgentText method instead.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Telnet")]
		[Description("A string of data to be sent urgently (out-of-band) to the remote host.")]
		public byte[] UrgentDataB {
			get {
				try {
					return new byte[0];
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetUrgentData(value != null ? (byte[]) ((byte[])value).Clone() : null);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A string of data to be sent urgently (out-of-band) to the remote host.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("Telnet")]
		[DefaultValue("")]
		[Description("A string of data to be sent urgently (out-of-band) to the remote host.")]
		public string UrgentData {
			get {
				try {
					return "";
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					// Converted with the same charset rule as DataToSend before it reaches the
					// engine's SetUrgentData.
					this.obj.SetUrgentData(FtpClient.StringConverter.i(value, obj.pH()));
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}
		/// <summary>
		/// Same ByteArrayHelper.u path as SetDataToSend, ending in the engine's SetUrgentData.
		/// </summary>
		public void SetUrgentData(byte[] value, int offset, int length) {
			try {
				this.obj.SetUrgentData(FtpClient.ByteArrayHelper.u(value, offset, length));
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}
		/// <summary>A single character Telnet option code to be sent to the server with the Telnet WILL command.</summary>
		[Obsolete("Please use the SendWillOption method instead.")]
		[Category("Telnet")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Description("A single character Telnet option code to be sent to the server with the Telnet WILL command.")]
		public int WillOption {
			get {
				try {
					return 0;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetWillOption(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>A single character Telnet option code to be sent to the server with the Telnet WONT command.</summary>
		[Obsolete("Please use the SendWontOption method instead.")]
		[Browsable(false)]
		[Category("Telnet")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Description("A single character Telnet option code to be sent to the server with the Telnet WONT command.")]
		public int WontOption {
			get {
				try {
					return 0;
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
			set {
				try {
					this.obj.SetWontOption(value);
				}
				catch (EngineException2 ex) {
					throw new GardeLiaTelnetException(ex);
				}
			}
		}

		/// <summary>
		/// Answers a few keys itself and passes everything else to the engine, after the
		/// runtime-key check, with engine errors rewrapped as usual.
		/// </summary>
		public string Config(string configurationString) {
				// Four exact, case-sensitive keys are answered locally without RTKCheck or the
				// engine: NodeID, BuildInfo, MajorVersion and LicenseInfo. Any other string, null
				// included, goes on below.
				if (configurationString == "NodeID") return FtpClient.NodeIdentity.q();
				else if (configurationString == "BuildInfo") return "22.0.8648";
				else if (configurationString == "MajorVersion") return "22";
				else if (configurationString == "LicenseInfo") return FtpClient.LicenseHelper2.xE(19, typeof(Telnet), this.rtk, "");
				            else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
                // Reached for a setting that, after leading whitespace, starts with
                // UseFIPSCompliantAPI in any letter case and contains an '=' past its first
                // character. The helper runs with the key, and the string still goes on to
                // RTKCheck and the engine. Example: " usefipscompliantapi=true" takes this branch,
                // while "UseFIPSCompliantAPI" alone goes straight on.
                FtpClient.LicenseHelper2.V(this.rtk);
            }
			// Every key not answered above, null included, passes the runtime-key check before the
			// engine parses it.
			this.RTKCheck();
			try {
				return this.obj.DoConfig(configurationString);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// Connect and the action methods after it share one shape: RTKCheck, then a single engine
		/// call, with EngineException2 rewrapped. A failing license check throws before the engine
		/// is touched.
		/// </summary>
		public void Connect(){
			this.RTKCheck();
			try {
				this.obj.DoConnect();
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// The host goes directly to the engine's ConnectTo; the RemoteHost property is not
		/// assigned here.
		/// </summary>
		public void ConnectTo(string host){
			this.RTKCheck();
			try {
				this.obj.ConnectTo(host);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void Disconnect(){
			this.RTKCheck();
			try {
				this.obj.DoDisconnect();
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// Reaches the engine through its ITimeoutControl interface, the same one the Timeout
		/// getter uses.
		/// </summary>
		public void DoEvents(){
			this.RTKCheck();
			try {
				((FtpClient.ITimeoutControl)this.obj).qT();
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void PauseData(){
			this.RTKCheck();
			try {
				this.obj.DoPauseData();
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void ProcessData(){
			this.RTKCheck();
			try {
				this.obj.DoProcessData();
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void Reset(){
			this.RTKCheck();
			try {
				this.obj.DoReset();
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// Send and SendBytes reach different engine calls, DoSend and SendBytes, and neither
		/// copies the array the way the DataToSendB setter does.
		/// </summary>
		public void Send(byte[] text){
			this.RTKCheck();
			try {
				this.obj.DoSend(text);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void SendBytes(byte[] data){
			this.RTKCheck();
			try {
				this.obj.SendBytes(data);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// The offset form passes data, offset and lenData through ByteArrayHelper.u before the
		/// engine's SendBytes; SendUrgentBytes has the same pair of overloads.
		/// </summary>
		public void SendBytes(byte[] data, int offset, int lenData){
			this.RTKCheck();
			try {
				this.obj.SendBytes(FtpClient.ByteArrayHelper.u(data, offset, lenData));
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void SendCommand(int command){
			this.RTKCheck();
			try {
				this.obj.SendCommand(command);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void SendDontOption(int dontOption){
			this.RTKCheck();
			try {
				this.obj.SendDontOption(dontOption);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void SendDoOption(int doOption){
			this.RTKCheck();
			try {
				this.obj.SendDoOption(doOption);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// The array is passed as given, without the clone the DoSubOptionB setter makes.
		/// </summary>
		public void SendDoSubOption(byte[] doSubOption){
			this.RTKCheck();
			try {
				this.obj.SendDoSubOption(doSubOption);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// The string goes to the engine as text; unlike the DataToSend setter, no charset
		/// conversion happens in this class.
		/// </summary>
		public void SendText(string text){
			this.RTKCheck();
			try {
				this.obj.DoSendText(text);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void SendUrgentBytes(byte[] urgentBytes){
			this.RTKCheck();
			try {
				this.obj.SendUrgentBytes(urgentBytes);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void SendUrgentBytes(byte[] urgentBytes, int offset, int lenUrgentBytes){
			this.RTKCheck();
			try {
				this.obj.SendUrgentBytes(FtpClient.ByteArrayHelper.u(urgentBytes, offset, lenUrgentBytes));
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// Text goes to the engine unconverted, matching SendText, while the UrgentData setter
		/// converts with the charset first.
		/// </summary>
		public void SendUrgentText(string urgentText){
			this.RTKCheck();
			try {
				this.obj.SendUrgentText(urgentText);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		/// <summary>
		/// Each Send*Option method forwards the option code unchanged; no range check happens in
		/// this class.
		/// </summary>
		public void SendWillOption(int willOption){
			this.RTKCheck();
			try {
				this.obj.SendWillOption(willOption);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}

		public void SendWontOption(int wontOption){
			this.RTKCheck();
			try {
				this.obj.SendWontOption(wontOption);
			}
			catch (EngineException2 ex) {
				throw new GardeLiaTelnetException(ex);
			}
		}


	}

}
