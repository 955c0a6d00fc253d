using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.Security;

using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
	/// <summary>
	/// Component wrapper over a MulticastSocketControl. Public members forward to obj and rethrow
	/// its NativeException as IPWorksException tagged "MCast". The license is checked in the
	/// constructor and again, once, on the first method call through RTKCheck.
	/// </summary>
	[DefaultEvent("OnReadyToSend")]
	[LicenseProviderAttribute(typeof(MCastExtraValues))]
	public class MCast : System.ComponentModel.Component, CertificateTools.IDatagramSocketListener  {
		private CertificateTools.MulticastSocketControl obj;
		private Object syncObj;

		private static readonly Object licenseManagerLock = new Object();
		private static Object httpCtx = null;
		/// <summary>
		/// Any exception raised while looking for a context is swallowed and reported as null,
		/// which sends the constructor to the plain Validate branch.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {}
			return null;
		}
		private static Object GetHttpContextBase() {
			return null;
		}
		string rtk;
		bool rtk_pass;

		License  lob;

		SynchronizationContext invoker;


		/// <summary>
		/// Creates a new MCast component.
		/// </summary>
		public MCast() : this((System.ComponentModel.IContainer)null, (String)null) {}

		/// <summary>
		/// Creates a new MCast component.
		/// </summary>
		/// <param name="rtk">
		/// A license key, providing design-time users with standard invocation of control methods.
		/// </param>
		public MCast(String rtk) : this((System.ComponentModel.IContainer)null, rtk) {}

		/// <summary>
		/// Creates a new MCast component.
		/// </summary>
		/// <param name="container">A container to host the component.</param>
		public MCast(System.ComponentModel.IContainer container) : this(container, (String)null) {}

		/// <summary>
		/// Creates a new MCast component.
		/// </summary>
		/// <param name="container">A container to host the component.</param>
		/// <param name="rtk">
		/// A license key, providing design-time users with standard invocation of control methods.
		/// </param>
		public MCast(System.ComponentModel.IContainer container, String rtk) {
			// The component joins the container before licensing runs. If validation below throws,
			// the container already holds it.
			if (container != null)
				container.Add(this);

			#region obj initialization
			// A NativeException during setup is swallowed. Any setter after the one that failed is
			// then not applied, and if the control itself fails to construct, obj stays null.
			try {
				syncObj = new Object();
				obj = new CertificateTools.MulticastSocketControl(this, syncObj);
				obj.SetProductName("IPWorks");
				obj.SetBuildNumber("9785");
				// These defaults match the DefaultValue attributes below: 0 lets the system pick a
				// port, the group and remote host are empty, the remote port is 0 and TimeToLive
				// is 7.
				obj.SetLocalPort(0); obj.ChangeMembership(""); obj.SetRemoteHost(""); obj.SetRemotePort(0); obj.SetTimeToLive(7); 
			} catch (CertificateTools.NativeException) { }
			#endregion obj initialization
			// An explicit key skips LicenseManager entirely and is checked at once. RTKCheck then
			// marks the check as passed, so later method calls do not repeat it.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			// Due to a bug in LicenseManager, we must revert to the current CurrentContext
			// while we validate; otherwise, the design-time license does not get applied correctly.
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking the LicenseManager type serializes threads that swap the process-wide
				// CurrentContext. Without it, two constructors could each save and restore the
				// other's context.
				lock (typeof(LicenseManager)) {
					LicenseContext savedContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
	#pragma warning disable 168
						// Validate throws when no license is granted. The catch below treats that
						// as non-fatal and lets construction finish.
						LicenseManager.Validate(typeof(MCast), this); // Set this.lob upon validation.
	#pragma warning restore 168
						return;
					} catch (Exception) {
						return; // We don't have a valid license, probably b/c we're in the Framework Designer.
					} finally {
						// This runs on both returns above. Unlocking must come before the restore,
						// because CurrentContext cannot be assigned while the context is locked.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = savedContext;
					}
				}
			}
			else
				lob = LicenseManager.Validate(typeof(MCast), this); // Set this.lob upon validation.

		}

		/// <summary>
		/// Information about the component.
		/// </summary>
		[ParenthesizePropertyName(true),
		Editor("nsoftware.IPWorks.AboutMCastTypeEditor, nsoftware.IPWorks.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
		Description("Information about the component. Click to visit the product web page."),
		DefaultValue("IPWorks 2026 - www.vendor.example")]

		public String About {
			get {
				return "IPWorks 2026 [Build 9785]";
				}
			// Any assigned value is discarded, so the designer can write this property without
			// changing anything.
			set { }
		}
		
		/// <summary>
		/// Runtime license key (derived automatically from the development license).
		/// </summary>
		/// <remarks>
		/// If you use your development license (e.g. the <c>LicensedIPType</c> license included for each IPWorks type) to create a control, the control will gain a runtime license derived from your development license.  This process is seamless -- you may generate controls with the development license, and distribute them without further thought of licensing.<br/>
		///  Queries for the RuntimeLicense property will return the derived runtime license, but setting it will have no effect.<br/> 
		///  You may view the derived value by querying this property, for example from the Framework Designer Property Grid.
		/// </remarks>
		[DefaultValue(""),
		Category("MCast"),
		Description("Runtime license key (derived automatically from the development license)."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]     
		public String RuntimeLicense {
			get {
				// A non-empty stored key is returned as is. Otherwise a key is derived and cached
				// in rtk; a failed derivation yields "" and is tried again on the next read.
				if (rtk != null && rtk.Length > 0)
					return rtk;
				try {
					int par = 0;
					rtk = CertificateTools.LicenseHelper.GetRuntimeKey(26, typeof(MCast), ref par);
				} catch (Exception ) {}
				return (rtk == null ? "" : rtk);
			}
			set {
				// Null or "" leaves the current key in place. "-" is the only value that clears
				// it: it is first stored and then replaced by null.
				if (value != null && value.Length > 0) // store only the explicitly set key from a string;
					rtk = value;
				if (value == "-")
					rtk = null;
			}
		}

		private void RTKCheck() {
			if (!rtk_pass) { // This occurs the first time any methods are invoked at runtime.
				// rtk_pass is set only after this returns. A check that throws is therefore
				// repeated on the next call, and its exception reaches the caller unwrapped.
				CertificateTools.LicenseHelper.CheckRuntimeKey(26, typeof(MCast), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Either field may be null here, for example after a failed construction. The license is
		/// released and cleared before the socket control is disposed.
		/// </summary>
		private void MyDispose() {

			// Release runtime license.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			#region obj Cleanup
			if (obj != null)
				obj.Dispose(); 
			#endregion obj Cleanup
		}

		/// <summary>
		/// Reclaims any resources assocaiated with the component.
		/// </summary>
		/// <param name="disposing"> false only when called from Finalize.</param>
		protected override void Dispose(bool disposing) {
			// The finally block makes the base disposal run even if native cleanup throws. That
			// disposal removes the component from its container and raises Disposed.
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		#region Events
		
		/// <summary>
		/// This event is fired when data are received.
		/// </summary>
		[Description("This event is fired when data are received.")]
		public event MCast.OnDataInHandler OnDataIn;

		/// <summary>
		/// This event is fired when data are received.
		/// </summary>
		/// <param name="datagram">The packet datagram received from the remote host.</param>
		/// <param name="sourceAddress">The source address of the incoming packet. This must be used when processing incoming packets rather than the `RemoteHost' property since packets may be received from arbitrary addresses.</param>
		/// <param name="sourcePort">The source port of the incoming packet. This must be used when processing incoming packets rather than the `RemotePort' property since packets may be received from arbitrary addresses.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] datagram, String sourceAddress, int sourcePort) {
			// The arguments are built only when a handler is attached. Charset is read from obj at
			// fire time, so a later change affects only later events.
			if (OnDataIn != null) {
				MCastDataInEventArgs e = new MCastDataInEventArgs();
				e.Charset = obj.GetCharset();
				e._DatagramB = datagram;e._SourceAddress = sourceAddress;e._SourcePort = sourcePort;
				try {
					// When an invoker is set and the caller is not already on its context, the
					// handler is marshalled there and this thread waits for it. Otherwise the
					// handler runs on the calling thread.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
						InvokeEvent(OnDataIn, e);
					else
						OnDataIn(this, e);
				} catch(Exception ex) {
					// A handler exception does not propagate into the socket layer. It is wrapped
					// with code -1, raised through OnError and stored as obj's last error.
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetLastError(ce);
				}
			}
		}
		
		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		[Description("Fired when information is available about errors during data delivery.")]
		public event MCast.OnErrorHandler OnError;

		/// <summary>
		/// Fired when information is available about errors during data delivery.
		/// </summary>
		/// <param name="errorCode">The error code as received by the component.</param>
		/// <param name="description">A description of the error.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) {
			if (OnError != null) {
				MCastErrorEventArgs e = new MCastErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;e._Description = description;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
						InvokeEvent(OnError, e);
					else
						OnError(this, e);
				} catch(Exception ex) {
					// ReportEventError is not called here. Doing so would raise OnError again from
					// a failure inside OnError itself.
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.SetLastError(ce);
				}
			}
		}
		
		/// <summary>
		/// This event is fired when the component is ready to send data.
		/// </summary>
		[Description("This event is fired when the component is ready to send data.")]
		public event MCast.OnReadyToSendHandler OnReadyToSend;

		/// <summary>
		/// This event is fired when the component is ready to send data.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() {
			if (OnReadyToSend != null) {
				MCastReadyToSendEventArgs e = new MCastReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
						InvokeEvent(OnReadyToSend, e);
					else
						OnReadyToSend(this, e);
				} catch(Exception ex) {
					CertificateTools.NativeException ce = new CertificateTools.NativeException(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
					ReportEventError(ce);
					obj.SetLastError(ce);
				}
			}
		}
		

		/// <summary>
		/// Raises OnError directly on the current thread, without invoker marshalling. If this
		/// handler throws, the exception escapes the catch block of the Fire method that called it.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce) {
			
			// this method is called when an IPWorks exception occurs within an event handler.
			if (OnError != null) {
				MCastErrorEventArgs e = new MCastErrorEventArgs();
				e._ErrorCode = ce.GetErrorCode();
				e._Description = ce.GetErrorText();
				OnError(this, e);
			}
		}
			
		#endregion
		#region Property Invoker


		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue((string)null)]
		[Browsable(true)]
		public SynchronizationContext InvokeThrough {
			get { throw new IPWorksException("InvokeThrough is not supported in net6.0", (Exception)null, "MCast"); }
			set { throw new IPWorksException("InvokeThrough is not supported in net6.0", (Exception)null, "MCast"); }
		}

		/// <summary>
		/// The handler is posted to invoker and this thread blocks until it has run, polling every
		/// 10 ms while holding syncObj. finished is a local captured by the posted delegate.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			bool finished;
			System.Exception handlerError = null;
			lock (syncObj) {
				finished = false;
				invoker.Post(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally {
						// Set in finally so the wait ends even when the handler throws. That
						// exception is kept and rethrown to the caller here.
						finished = true;
					}
				}, (Object)null);
				while (!finished)
					CertificateTools.ThreadWaiter.Wait(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}


		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		/// <remarks>
		/// If you are using a different thread to access this control from the one that it was created on, you need to synchronize access to its members using SyncRoot to prevent race conditions which might result in inconsistent state and sporadic failures.
		/// If you have another object in your application that you want to synchronize with this control's members, set SyncRoot to that object, and both will share a lock object.
		/// This class's methods and events never lock SyncRoot, implicitly or explicitly.
		/// 
		/// </remarks>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public Object SyncRoot {
			get {return obj.GetSyncRoot();}
			set {obj.SetSyncRoot(value);}
		}
		#endregion
		#region Public Properties
		/// <summary>
		/// This property indicates whether data reception is currently enabled.
		/// </summary>
		/// 
		[DefaultValue(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("MCast"),
		ReadOnlyAttribute(true),
		Description("This property indicates whether data reception is currently enabled.")]
		public bool AcceptData {
			// Like every property below, native errors are rethrown as IPWorksException naming
			// MCast, with the original attached.
			get {
				try {
					return obj.GetAcceptData();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property indicates whether the component is active.
		/// </summary>
		/// 
		[DefaultValue(false),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("MCast"),
		ReadOnlyAttribute(true),
		Description("This property indicates whether the component is active.")]
		public bool Active {
			get {
				try {
					return obj.GetActive();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// 
		/// <remarks>
		/// 				This setting causes the control to attempt to bind to a 
		/// 				particular local IP address. Normally this should be the empty 
		/// 				string. If this property is set then LocalPort must also be set.
		/// 			</remarks>
		/// 
		[DefaultValue(""),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("MCast"),
		Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public String LocalHost {
			get {
				try {
					return obj.GetLocalHost();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetLocalHost(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property includes the User Datagram Protocol (UDP) port in the local host where MCast binds.
		/// </summary>
		/// 
		/// <remarks>
		/// 				The LocalPort is the port the packet sending and receiving occurs on. 
		/// 				By default the component will select an available port number each time. 
		/// 				This property allows you to set the port the component binds to manually.
		/// 			</remarks>
		/// 
		[DefaultValue(0),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Category("MCast"),
		Description("This property includes the User Datagram Protocol (UDP) port in the local host where MCast binds.")]
		public int LocalPort {
			get {
				try {
					return obj.GetLocalPort();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetLocalPort(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property enables or disables loopback of data sent to the multicast group.
		/// </summary>
		/// 
		[DefaultValue(true),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("MCast"),
		Description("This property enables or disables loopback of data sent to the multicast group.")]
		public bool Loopback {
			get {
				try {
					return obj.GetLoopback();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetLoopback(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property includes the multicast group to join or leave.
		/// </summary>
		/// 
		/// <remarks>
		/// 				This property is set to the address of the multicast group to join or
		/// 				leave. Set this property prior to calling the <c>register</c> method 
		/// 				or <c>unregister</c> methods.
		/// 			</remarks>
		/// 
		[DefaultValue(""),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Category("MCast"),
		Description("This property includes the multicast group to join or leave.")]
		public String MulticastGroup {
			get {
				try {
					return obj.GetMembershipAddress();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					// The group is stored through ChangeMembership, the same call the constructor
					// makes with "" to set the initial value.
					obj.ChangeMembership(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property includes the interface with which to receive multicast packets. If empty, the default is used.
		/// </summary>
		/// 
		[DefaultValue(""),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("MCast"),
		Description("This property includes the interface with which to receive multicast packets. If empty, the default is used.")]
		public String ReceiveInterface {
			get {
				try {
					return obj.GetMembershipHost();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetMembershipHost(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property includes the address of the remote host (multicast group).
		/// </summary>
		/// 
		[DefaultValue(""),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Category("MCast"),
		Description("This property includes the address of the remote host (multicast group).")]
		public String RemoteHost {
			get {
				try {
					return obj.GetRemoteHost();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetRemoteHost(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property includes the User Datagram Protocol (UDP) port on the remote host.
		/// </summary>
		/// 
		[DefaultValue(0),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Category("MCast"),
		Description("This property includes the User Datagram Protocol (UDP) port on the remote host.")]
		public int RemotePort {
			get {
				try {
					return obj.GetRemotePort();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetRemotePort(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property includes the interface from which multicast packets are sent. If empty, the default is used.
		/// </summary>
		/// 
		[DefaultValue(""),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("MCast"),
		Description("This property includes the interface from which multicast packets are sent. If empty, the default is used.")]
		public String SendInterface {
			get {
				try {
					return obj.GetSendInterface();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetSendInterface(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		
		/// <summary>
		/// This property includes the maximum number of subnets that a multicast datagram can traverse.
		/// </summary>
		/// 
		[DefaultValue(7),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
		Category("MCast"),
		Description("This property includes the maximum number of subnets that a multicast datagram can traverse.")]
		public int TimeToLive {
			get {
				try {
					return obj.GetTimeToLive();
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
			set {
				try {
					obj.SetTimeToLive(value);
				}
				catch (CertificateTools.NativeException e) {
					throw new IPWorksException(e, "MCast");
				}
			}
		}
		

		#endregion
		#region Public Methods
		/// <summary>
	/// Initiates data reception.
	/// </summary>
		/// <remarks>
		/// 				This method initiates the session to connect to the multicast group.
		/// 			</remarks>
		/// 
		public void Activate() {
			// RTKCheck runs outside the try block. A licensing failure reaches the caller as
			// thrown, without being converted to IPWorksException, and before obj is touched.
			RTKCheck();
			try {
				obj.Activate(); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		/// <summary>
		/// Set or retrieve a configuration setting for MCast.
		/// </summary>
		/// <remarks>
		/// 				This method provides access to advanced or given access to seldom used configuration 
		/// 				features of the control. To set a configuration use the format 'Config("Setting=Value")'.
		/// 				To retrieve a setting use the format 'setting = Config("Setting")'.
		/// 			</remarks>
		/// <returns>
		/// The value of the setting.
		/// </returns>
		/// <param name="configurationString"> </param>
		public string Config(string configurationString) {
			// NodeID, BuildInfo, MajorVersion, LicenseInfo and SetEditionAndPlat= are all answered
			// before RTKCheck. They therefore work even when no key check has passed yet.
			if (configurationString == "NodeID")
				return CertificateTools.NodeIdProvider.GetNodeId();
			if (configurationString == "BuildInfo")
				return "26.0.9785";
			if (configurationString == "MajorVersion")
				return "26";
			if (configurationString == "LicenseInfo") {
				return CertificateTools.LicenseHelper.GetLicenseInfo(26, typeof(MCast), rtk, "");
			}
			if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture)) {
				// Everything after the prefix is passed on. For example, "SetEditionAndPlat=abc"
				// passes "abc", and the call returns "" without reaching obj.
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}
			// Matches case-insensitively after trimming, and only when an '=' follows the start,
			// e.g. " usefipscompliantapi=true". The same string still goes on to obj.Config below.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				CertificateTools.LicenseHelper.EnableFips(rtk);
			RTKCheck();
			try {
				return obj.Config(configurationString); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		/// <summary>
	/// Stops data reception.
	/// </summary>
		/// <remarks>
		/// 				Calling this method closes the current connection and drops the multicast group.
		/// 			</remarks>
		/// 
		public void Deactivate() {
			RTKCheck();
			try {
				obj.Deactivate(); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		/// <summary>
	/// Processes events from the internal message queue.
	/// </summary>
		/// <remarks>
		/// 				This method processes any messages pending in the stack's internal queue. Any system events or IPWorks events
		/// 				may be fired during this call.
		/// 			</remarks>
		/// 
		public void DoEvents() {
			RTKCheck();
			try {
				obj.DoEvents(); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		/// <summary>
	/// Pauses processing of incoming datagrams.
	/// </summary>
		/// <remarks>
		/// <b>Note:</b> Calling PauseData and ProcessData methods while MCast is connected may result in unexpected behavior. 
		/// They are only meant to be used while the control is inactive. If you need to prevent DataIn events only then use the AcceptData property.
		/// PauseData can also be used to pause DataIn events if called inside the DataIn event itself.
		/// 
		/// 			PauseData is used to pause DataIn events caused by the remote host sending data.
		/// 			This is used in place of setting AcceptData false within DataIn if performance is a concern as setting
		/// 			AcceptData false starts a polling loop checking for incoming data every millisecond.  If DataIn events need
		/// 			to be paused for more than a couple milliseconds use PauseData and ProcessData.
		/// 			
		/// 			ProcessData can only be called when the control is inactive because otherwise it creates the opportunity for
		/// 			the UDPPort to receive data and attempt to fire a DataIn event well AcceptData is true (inside DataIn or if
		/// 			MCast is opened but DataIn events have not yet been unignored).  Because of this ProcessData is pointless to
		/// 			use while MCast is active.  
		/// 
		/// 			Typical use looks something like the following:
		/// 			
		/// 			component.Active = false; //ProcessData can only handle DataIn events while InBuffer has data thus must be inactive
		/// 			component.PauseData();
		/// 			component.Host = hostname + ".domain.com";
		/// 			component.ProcessData();
		/// 			component.Host = otherhostname + ".domain.com";
		/// 			component.ProcessData();
		/// 			component.AcceptData = true;
		/// 			component.Active = true;
		/// 			
		/// 			<cite>Note that in .NET 3.5 and earlier SP1 that the AcceptData property will not behave synchronously with respect to ProcessData.
		/// 			In .NET 3.5 SP1 and later an InvokeThrough or SynchronizingObject is required for the AcceptData property to correctly behave synchronously
		/// 			if called within a Control.Invoke block (causing it to run in a in different thread than the main thread).  If PauseData
		/// 			and ProcessData are to run in a non-main thread (a thread other than the one in which an instance of MCast was created)
		/// 			then the InvokeThrough property or SynchronizingObject in 3.5 SP1 and above (depending on the application design) 
		/// 			must be used to invoke the three calls as a block.  i.e. </cite>
		/// 			
		/// 			C#
		/// 			this.Invoke( 
		/// 				delegate { 
		/// 					component.Active = false; 
		/// 					component.PauseData();
		/// 					component.Host = hostname + ".domain.com";
		/// 					component.ProcessData();
		/// 					component.Host = otherhostname + ".domain.com";
		/// 					component.ProcessData();
		/// 					component.AcceptData = true;
		/// 					component.Active = true; 
		/// 				} 
		/// 			);
		/// 
		/// 			VB.NET
		/// 			Me.BeginInvoke(DirectCast(Sub() 
		/// 					component.[Active] = False
		/// 					component.PauseData()
		/// 					component.Host = $"{hostname}.domain.com"
		/// 					component.ProcessData()
		/// 					component.Host = $"{otherhostname}.domain.com"
		/// 					component.ProcessData()
		/// 					component.AcceptData = True
		/// 					component.[Active] = True
		/// 				End Sub,
		/// 				MethodInvoker)))
		/// 			</remarks>
		/// 
		public void PauseData() {
			RTKCheck();
			try {
				obj.PauseData(); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		/// <summary>
		/// Processes incoming datagrams if MCast is inactive.
		/// </summary>
		/// <remarks>
		/// <b>Note:</b> Calling SetPauseData and ProcessData methods while MCast is connected may result in unexpected behavior. 
		/// They are only meant to be used while the control is inactive. If you need to prevent DataIn events only then use the <c>AcceptData</c> property.
		/// PauseData can also be used to pause DataIn events if called inside the DataIn event itself.
		/// 
		/// 			This method is used to fire DataIn events immediately.  This is useful while
		/// 			inactive if DataIn events were paused by calling PauseData and new events need to be handled immediately or if
		/// 			DataIn events were already paused and need to be processed and a new DataIn event will not be triggered.  
		/// 			
		/// 			ProcessData can only be called when the control is inactive because otherwise it creates the opportunity for
		/// 			the TCPClient to receive data and attempt to fire a DataIn event well <c>AcceptData</c> is true (inside DataIn or if
		/// 			MCast is opened but DataIn events have not yet been unignored).  Because of this ProcessData is pointless to
		/// 			use while MCast is active.  
		/// 
		/// 			Typical use looks something like the following:
		/// 			
		/// 			component.<c>Active</c> = false; //ProcessData can only handle DataIn events while InBuffer has data thus must be inactive
		/// 			component.<c>PauseData</c>();
		/// 			component.<c>RemoteHost</c> = hostname + ".domain.com";
		/// 			component.<c>ProcessData</c>();
		/// 			component.<c>RemoteHost</c> = otherhostname + ".domain.com";
		/// 			component.<c>ProcessData</c>();
		/// 			component.<c>AcceptData</c> = true;
		/// 			component.<c>Active</c> = true;
		/// 			
		/// 			<cite>Note that in .NET 3.5 and earlier SP1 that the <c>AcceptData</c> property will not behave synchronously with respect to ProcessData.
		/// 			In .NET 3.5 SP1 and later an <c>InvokeThrough</c> or <c>SynchronizingObject</c> is required for the <c>AcceptData</c> property to correctly behave synchronously
		/// 			if called within a <c>Control.Invoke</c> block (causing it to run in a in different thread than the main thread).  If PauseData
		/// 			and ProcessData are to run in a non-main thread (a thread other than the one in which an instance of MCast was created)
		/// 			then the <c>InvokeThrough</c> property or <c>SynchronizingObject</c> in 3.5 SP1 and above (depending on the application design) 
		/// 			must be used to invoke the three calls as a block.  i.e. </cite>
		/// 			
		/// 			C#
		/// 			this.Invoke(
		/// 					delegate {
		/// 						component.<c>Active</c> = false;
		/// 						component.<c>PauseData</c>();
		/// 						component.<c>RemoteHost</c> = hostname + ".domain.com";
		/// 						component.<c>ProcessData</c>();
		/// 						component.<c>RemoteHost</c> = otherhostname + ".domain.com";
		/// 						component.<c>ProcessData</c>();
		/// 						component.<c>AcceptData</c> = true;
		/// 						component.<c>Active</c> = true;
		/// 					}
		/// 			); 
		/// 
		/// 			VB.NET
		/// 			Me.BeginInvoke(DirectCast(Sub() 
		/// 					component.[Active] = False
		/// 					component.PauseData()
		/// 					component.Host = $"{hostname}.domain.com"
		/// 					component.ProcessData()
		/// 					component.Host = $"{otherhostname}.domain.com"
		/// 					component.ProcessData()
		/// 					component.AcceptData = True
		/// 					component.[Active] = True
		/// 				End Sub,
		/// 				MethodInvoker)))
		/// 			</remarks>
		/// 
		public void ProcessData() {
			RTKCheck();
			try {
				obj.ProcessData(); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		/// <summary>
	/// Reset the MCast control.
	/// </summary>
		/// <remarks>
		/// 				This method will stop the component from processing and discard any unsent data. 
		/// 				Any property associated with MCast's settings will be set back to the default 
		/// 				value. 
		/// 			</remarks>
		/// 
		public void Reset() {
			RTKCheck();
			try {
				obj.Reset(); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		public void ResolveRemoteHost() {
			RTKCheck();
			try {
				obj.ResolveRemoteHost(); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		
		
		public void Send(byte[] text) {
			RTKCheck();
			try {
				obj.Send(text); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		

		/// <summary>
		/// Processes a block of data in binary form.
		/// </summary>
		/// 
		public void SendBytes(byte[] data) {
			RTKCheck();
			try {
				obj.SendBytes(data); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		

/// <summary>
/// Processes a block of data in binary form.
/// </summary>
///
		
		public void SendBytes(byte[] data, int offset, int lenData) {
			RTKCheck();
			try {
				// Only lenData bytes starting at offset are sent. For example, offset 2 and
				// lenData 3 send data[2], data[3] and data[4].
				obj.SendBytes(CertificateTools.StringUtil.Slice(data, offset, lenData)); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		

		/// <summary>
		/// Processes a text string and sends it to the remote host.
		/// </summary>
		/// 
		public void SendText(String text) {
			RTKCheck();
			try {
				obj.SendText(text); 
			} catch (CertificateTools.NativeException e) {
				throw new IPWorksException(e, "MCast");
			}
		}
		

		#endregion
		#region Delegates
		
		public delegate void OnDataInHandler(object sender, MCastDataInEventArgs e);
		public delegate void OnErrorHandler(object sender, MCastErrorEventArgs e);
		public delegate void OnReadyToSendHandler(object sender, MCastReadyToSendEventArgs e);
		#endregion
	}
	

	/// <summary>
	/// Provider named by the LicenseProviderAttribute on MCast. LicenseManager.Validate calls
	/// GetLicense for each constructor that takes the plain Validate path.
	/// </summary>
	internal class MCastExtraValues  : LicenseProvider {
		// Used by Visual Studio to associate a license with the control during the design phase
		// and to provide the runtime key for forms applications.
		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			License lic = null;
			// Returning null makes LicenseManager.Validate throw a LicenseException for the type.
			if (context == null)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				String serializedKey = null;
				try {
					serializedKey = context.GetSavedLicenseKey(type, null);
				} catch(Exception) {
				}
				
				if (serializedKey != null) {
					// The saved key is passed in the system default encoding with a trailing NUL
					// byte added.
					lic = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(serializedKey + "\0"));
					((MCast)instance).RuntimeLicense = serializedKey;
				}
				if (lic != null)
					return lic;
			}

			if (lic == null) {
				string licKey = null;
				int parent = 0;
				try {
					licKey = CertificateTools.LicenseHelper.GetRuntimeKey(26, type, ref parent);
				} catch(Exception) {
				}
				if (licKey != null) {
					context.SetSavedLicenseKey(type, licKey);
				}
			}
			// A non-null license is returned even when no key was found or saved, so Validate does
			// not throw at this point.
			return new CertificateTools.ComponentLicense(null);
		}
	}
}
