using System;
using System.ComponentModel;
using System.ComponentModel.Design;
#if !MONO && !NETCORE && (ARM || WIN || ANDROID || IOS)
using System.Windows.Forms;
#endif
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.IPWorks;
using TlsHandshake;
#pragma warning disable CS0168, CS0219, CS0067, CS1591

namespace nsoftware.async.IPWorks {
	/// <summary>    The UDP component implements the User Datagram Protocol (UDP).</summary>
	[DefaultEvent("OnReadyToSend")]
	[LicenseProvider(typeof(UDPExtraValues))]
	public class UDP : System.ComponentModel.Component, TlsHandshake.IUdpComponent, TlsHandshake.IDatagramEvents {
		private TlsHandshake.UdpEngine obj;
		private TlsHandshake.EventCallRunner syncObj;
		private bool disposed;

		private static object GetHttpContext() { 
			try {
				return httpCtx ?? GetHttpContextBase(); 
			} catch {
				return null;
			}
		}
		private static object GetHttpContextBase() { return null; }
		private static object httpCtx = null;
		private readonly TlsHandshake.AsyncReentrantLock objLock = new TlsHandshake.AsyncReentrantLock();
		private string rtk;
		private bool rtk_pass = false;


		private void CheckCancelException(Exception e) {
			while(e != null) {
				if(e is TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}

		/// <summary>    Creates an instance of UDP.</summary>
		public UDP() : this(null, null)
		{
		}
		public UDP(string rtk) : this(null, rtk)
		{
		}

		public UDP(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		public UDP(System.ComponentModel.IContainer container, string rtk)
		{
			if (container != null) {
				container.Add(this);
			}
			try {
				syncObj = new TlsHandshake.EventCallRunner(objLock);
				obj = new TlsHandshake.UdpEngine(this, syncObj);
				syncObj.Context = obj;
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				obj.SetLocalPort(0);
				obj.SetRemoteHost("");
				obj.SetRemotePort(0);
				obj.SetTimeToLive(0);
			}
			catch(TlsHandshake.MailException e) {
			}
			if(TlsHandshake.LicenseChecker.IsLicensed()) { rtk_pass = true; return; }
			if(rtk != null) { this.rtk = rtk; RTKCheck(); return; }
			if (UDP.GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				lock (typeof(LicenseManager)) {
					LicenseContext currentContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new TlsHandshake.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(UDP), this);
						return;
					} catch (Exception) {
						return;
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentContext;
					}
				}
			}
			lob = LicenseManager.Validate(typeof(UDP), this);
		}

		[EditorAttribute("nsoftware.async.IPWorks.AboutUDPTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks 2026 - www.componentvendor.example")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			get { return "IPWorks 2026 [Build 9785]"; }
			set { }
		}

		[Category("UDP")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense {
			get {
				if(rtk != null && rtk.Length > 0) {
					return rtk;
				}
				try {
					int rtkstatus = 0;
					rtk = TlsHandshake.LicenseHelper.GetRuntimeLicense(13, typeof(UDP), ref rtkstatus);
				} catch(Exception ex) {
				}
				return rtk ?? "";
			}
			set {
				if(value != null && value.Length > 0)
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

		private void RTKCheck() {
			if(!rtk_pass) {
				TlsHandshake.LicenseHelper.CheckRuntimeLicense(13, typeof(UDP), rtk);
				rtk_pass = true;
			}
		}

		private System.ComponentModel.License lob;
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		private static readonly object licenseManagerLock = new object();

		protected override void Dispose(bool disposing)
		{
			try {
				MyDispose();
				if (!disposed)
					disposed = true;
			} finally {
				base.Dispose(disposing);
			}
		}

		[Description("This event is fired when data are received.")]
		public event AsyncEventHandler<UDPDataInEventArgs> OnDataIn;
		[EditorBrowsable(EditorBrowsableState.Never)]
		async public Task FireDataIn(byte[] datagram, string sourceAddress, int sourcePort, CancellationToken cancellationToken) {
			if (OnDataIn != null) {
				UDPDataInEventArgs e = new UDPDataInEventArgs(cancellationToken);

				e.Charset = obj.GetCharset();
				e._DatagramB = datagram;
				e._SourceAddress = sourceAddress;
				e._SourcePort = sourcePort;
				objLock.IncrementActive();
				try {
					Delegate[] invocations = OnDataIn.GetInvocationList();
					foreach (AsyncEventHandler<UDPDataInEventArgs> handler in invocations) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					TlsHandshake.MailException iex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					await ReportEventError(iex, cancellationToken);
					obj.ReportHandlerError(iex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		[Description("Fired when information is available about errors during data delivery.")]
		public event AsyncEventHandler<UDPErrorEventArgs> OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		async public Task FireError(int errorCode, string description, CancellationToken cancellationToken) {
			if (OnError != null) {
				UDPErrorEventArgs e = new UDPErrorEventArgs(cancellationToken);

				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				objLock.IncrementActive();
				try {
					Delegate[] invocations = OnError.GetInvocationList();
					foreach (AsyncEventHandler<UDPErrorEventArgs> handler in invocations) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					TlsHandshake.MailException iex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.ReportHandlerError(iex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		[Description("This event is fired when the component is ready to send data.")]
		public event AsyncEventHandler<UDPReadyToSendEventArgs> OnReadyToSend;
		[EditorBrowsable(EditorBrowsableState.Never)]
		async public Task FireReadyToSend(CancellationToken cancellationToken) {
			if (OnReadyToSend != null) {
				UDPReadyToSendEventArgs e = new UDPReadyToSendEventArgs(cancellationToken);

				e.Charset = obj.GetCharset();
				objLock.IncrementActive();
				try {
					Delegate[] invocations = OnReadyToSend.GetInvocationList();
					foreach (AsyncEventHandler<UDPReadyToSendEventArgs> handler in invocations) {
						e.CancellationToken.ThrowIfCancellationRequested();
						await InvokeHandler(() => handler(this, e));
					}
				} catch (Exception ex) {
					TlsHandshake.MailException iex = new TlsHandshake.MailException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					await ReportEventError(iex, cancellationToken);
					obj.ReportHandlerError(iex);
				} finally {
					objLock.DecrementActive();
				}
			}
		}

		private async Task ReportEventError(TlsHandshake.MailException ce, CancellationToken cancellationToken) {
			if (OnError != null) {
				UDPErrorEventArgs args = new UDPErrorEventArgs(cancellationToken);
				args._ErrorCode = ce.GetErrorCode();
				args._Description = ce.GetErrorMessage();
				try {
					Delegate[] invocations = OnError.GetInvocationList();
					foreach (AsyncEventHandler<UDPErrorEventArgs> handler in invocations)
						await InvokeHandler(() => handler(this, args));
				} catch (Exception ex) {
				}
			}
		}


		public delegate Task AsyncEventHandler<TEventArgs>(object sender, TEventArgs e);

		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		private System.Threading.SynchronizationContext invoker;

		async private Task InvokeHandler(Func<Task> invoke) {
			System.Threading.SynchronizationContext invoker = this.invoker;
			if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
				var posted = new TaskCompletionSource<Task>(TaskCreationOptions.RunContinuationsAsynchronously);
				invoker.Post((object state) => {
					try {
						posted.TrySetResult(invoke());
					} catch (Exception e) {
						posted.TrySetException(e);
					}
				}, null);
				await await posted.Task;
			}
			else {
				await invoke();
			}
		}

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot { 
			get { return obj.GetSyncRoot(); } 
			set { obj.SetSyncRoot(value); }
		}

		#region UDP Properties

		/// <summary>    This property indicates whether data reception is currently enabled.</summary>
		[Category("UDP")]
		[DefaultValue(true)]
		[Description("This property indicates whether data reception is currently enabled.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool AcceptData
		{
			get 
			{ 
				try {
					return obj.GetAcceptData(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		/// <summary>    This property indicates whether the component is active.</summary>
		[Category("UDP")]
		[DefaultValue(false)]
		[Description("This property indicates whether the component is active.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public bool Active
		{
			get 
			{ 
				try {
					return obj.GetActive(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		/// <summary>    If this property is set to True, it forces the socket to send data directly to the interface (no routing).</summary>
		[Category("UDP")]
		[DefaultValue(false)]
		[Description("If this property is set to True, it forces the socket to send data directly to the interface (no routing).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DontRoute
		{
			get 
			{ 
				try {
					return obj.GetDontRoute(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
			set 
			{ 
				try {
					obj.SetDontRoute((bool)value);
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		/// <summary>    The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
		[Category("UDP")]
		[DefaultValue("")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost
		{
			get 
			{ 
				try {
					return obj.GetLocalHost(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
			set 
			{ 
				try {
					obj.SetLocalHost((string)value);
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		/// <summary>    This property includes the User Datagram Protocol (UDP) port in the local host where UDP binds.</summary>
		[Category("UDP")]
		[DefaultValue(0)]
		[Description("This property includes the User Datagram Protocol (UDP) port in the local host where UDP binds.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort
		{
			get 
			{ 
				try {
					return obj.GetLocalPort(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
			set 
			{ 
				try {
					obj.SetLocalPort((int)value);
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		/// <summary>    This property includes the address of the remote host. Domain names are resolved to IP addresses.</summary>
		[Category("UDP")]
		[DefaultValue("")]
		[Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteHost
		{
			get 
			{ 
				try {
					return obj.GetRemoteHost(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
			set 
			{ 
				try {
					obj.SetRemoteHost((string)value);
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		/// <summary>    This property specifies the User Datagram Protocol (UDP) port in the remote host.</summary>
		[Category("UDP")]
		[DefaultValue(0)]
		[Description("This property specifies the User Datagram Protocol (UDP) port in the remote host.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int RemotePort
		{
			get 
			{ 
				try {
					return obj.GetRemotePort(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
			set 
			{ 
				try {
					obj.SetRemotePort((int)value);
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		/// <summary>    This property specifies the maximum number of subnets that a datagram can traverse.</summary>
		[Category("UDP")]
		[DefaultValue(0)]
		[Description("This property specifies the maximum number of subnets that a datagram can traverse.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int TimeToLive
		{
			get 
			{ 
				try {
					return obj.GetTimeToLive(); 
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
			set 
			{ 
				try {
					obj.SetTimeToLive((int)value);
				}
				catch(TlsHandshake.MailException ce) {
					throw new IPWorksException(ce, "UDP");
				}
			}
		}

		#endregion


		/// <summary>    Starts listening for incoming data.</summary>
		public Task Activate()
		{
			return Activate(CancellationToken.None);
		}

		/// <summary>    Starts listening for incoming data.</summary>
		async public Task Activate(CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.ActivateAsync()
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Sets or retrieves a configuration setting.</summary>
		public Task<string> Config(string configurationString)
		{
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>    Sets or retrieves a configuration setting.</summary>
		async public Task<string> Config(string configurationString, CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			if (configurationString == "NodeID" ) return TlsHandshake.NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo") return "26.0." + "9785";
			if (configurationString == "MajorVersion") return "26" ;
			if (configurationString == "LicenseInfo") return TlsHandshake.LicenseHelper.GetLicenseInfo(13, typeof(UDP), rtk, "");
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) TlsHandshake.LicenseHelper.CheckFipsLicense(rtk);
			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				return await localObj.ConfigAsync(configurationString)
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Closes the UDP socket.</summary>
		public Task Deactivate()
		{
			return Deactivate(CancellationToken.None);
		}

		/// <summary>    Closes the UDP socket.</summary>
		async public Task Deactivate(CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.DeactivateAsync()
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Processes events from the internal UDP message queue.</summary>
		public Task DoEvents()
		{
			return DoEvents(CancellationToken.None);
		}

		/// <summary>    Processes events from the internal UDP message queue.</summary>
		async public Task DoEvents(CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();

			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);
				await localObj.DoEventsAsync()
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		public Task PauseData()
		{
			return PauseData(CancellationToken.None);
		}

		async public Task PauseData(CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.PauseDataAsync()
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    This method processes events from the internal UDP queue until a datagram is received.</summary>
		public Task ProcessData()
		{
			return ProcessData(CancellationToken.None);
		}

		/// <summary>    This method processes events from the internal UDP queue until a datagram is received.</summary>
		async public Task ProcessData(CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.ProcessDataAsync()
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Resets any changes made to the open socket by using other methods and properties of the component.</summary>
		public Task Reset()
		{
			return Reset(CancellationToken.None);
		}

		/// <summary>    Resets any changes made to the open socket by using other methods and properties of the component.</summary>
		async public Task Reset(CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.ResetAsync()
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Resolves DNS information in the RemoteHost property.</summary>
		public Task ResolveRemoteHost()
		{
			return ResolveRemoteHost(CancellationToken.None);
		}

		/// <summary>    Resolves DNS information in the RemoteHost property.</summary>
		async public Task ResolveRemoteHost(CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.ResolveRemoteHostAsync()
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Sends a datagram.</summary>
		public Task Send(byte[] text)
		{
			return Send(text, CancellationToken.None);
		}

		/// <summary>    Sends a datagram.</summary>
		async public Task Send(byte[] text, CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.SendAsync(text)
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Sends a datagram.</summary>
		public Task SendBytes(byte[] data)
		{
			return SendBytes(data, CancellationToken.None);
		}

		/// <summary>    Sends a datagram.</summary>
		async public Task SendBytes(byte[] data, CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.SendBytesAsync(data)
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Sends a datagram.</summary>
		public Task SendBytes(byte[] data, int offset, int lenData)
		{
			return SendBytes(data, offset, lenData, CancellationToken.None);
		}

		/// <summary>    Sends a datagram.</summary>
		async public Task SendBytes(byte[] data, int offset, int lenData, CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.SendBytesAsync(data, offset, lenData)
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


		/// <summary>    Sends text in a datagram.</summary>
		public Task SendText(string text)
		{
			return SendText(text, CancellationToken.None);
		}

		/// <summary>    Sends text in a datagram.</summary>
		async public Task SendText(string text, CancellationToken cancellationToken)
		{
			if (disposed) { throw new ObjectDisposedException("UDP"); }

			TlsHandshake.UdpEngine localObj = obj;
			if (localObj == null) {
				throw new ObjectDisposedException("UDP");
			}

			RTKCheck();
			bool entered = await objLock.WaitForLockAsync(cancellationToken);
        if (entered)
            objLock.AcquireKey();
			try {
				if (entered) localObj.SetCancellationToken(cancellationToken);

				await localObj.SendTextAsync(text)
;
			}
			catch (TlsHandshake.MailException ipe) {
				CheckCancelException(ipe);
				throw new IPWorksException(ipe, "UDP");
			}
			finally {
				if (entered && !disposed) localObj.SetCancellationToken(CancellationToken.None);
				objLock.ReleaseCurrentKey(entered);
			}
		}


	}

}
