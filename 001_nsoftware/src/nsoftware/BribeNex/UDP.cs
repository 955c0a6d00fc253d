/*
 * Wraps an inner engine object that does the UDP socket work and exposes it as a designer-friendly
 * Component with properties, methods and events. Every public member delegates to obj and turns
 * CertificateTools.NativeException into BribeNexException. Events travel back through the public
 * Fire methods, which build the matching EventArgs and run the handlers either directly or through
 * InvokeEvent on a captured SynchronizationContext. A runtime key in rtk, checked once by RTKCheck
 * before each method call, works with LicenseManager validation at construction and with the
 * UDPExtraValues provider. The file also holds an enumerator adapter that yields key/value pairs
 * of XMPPUserInfo, and plain WebDAV event argument classes.
 */
using nsoftware.IPWorks;
using System;
using System.Security;
using System.ComponentModel;
using System.Threading;
using System.Runtime.CompilerServices;

namespace nsoftware.BribeNex {
/// <summary>
/// Adapts a non-generic enumerator over DictionaryEntry items into a typed enumerator of
/// KeyValuePair&lt;object, XMPPUserInfo&gt;, converting each value through the Wrap delegate as it
/// is read.
/// </summary>
public class XMPPUserInfoMapEnumerator : System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<object, XMPPUserInfo>>,
                               System.Collections.IEnumerator {
    /// <summary>
    /// Must yield DictionaryEntry items; both Current getters cast to DictionaryEntry, so any other
    /// item type throws InvalidCastException when read.
    /// </summary>
    private System.Collections.IEnumerator m_Enumerator;
    /// <summary>
    /// Converts a raw dictionary value into the object handed to callers; the generic Current casts
    /// its result to XMPPUserInfo, so it must return that type.
    /// </summary>
    private CertificateTools.ObjectTransform Wrap;
    
    internal XMPPUserInfoMapEnumerator(System.Collections.IEnumerator enumerator, 
        CertificateTools.ObjectTransform wrap) {
      this.m_Enumerator = enumerator;
      this.Wrap = wrap;
    }

    /// <summary>
    /// A null value is returned as null without calling Wrap, so the delegate never sees null
    /// input.
    /// </summary>
    protected object WrapHelper(object o) {
      if (o != null) return Wrap(o);
      else return null;
    }

    /// <summary>
    /// Keys pass through untouched and only values are wrapped; the value is converted again on
    /// every read, so two reads of Current call Wrap twice.
    /// </summary>
    public System.Collections.Generic.KeyValuePair<object, XMPPUserInfo> Current {
      get {
        System.Collections.DictionaryEntry e = (System.Collections.DictionaryEntry)m_Enumerator.Current;
        return new System.Collections.Generic.KeyValuePair<object, XMPPUserInfo>(e.Key, (XMPPUserInfo)WrapHelper(e.Value));
      }
    }

    /// <summary>
    /// Unlike the generic Current, this returns only the wrapped value, not a pair, so code that
    /// enumerates through the non-generic interface sees values without their keys.
    /// </summary>
    object System.Collections.IEnumerator.Current {
      get {
        System.Collections.DictionaryEntry e = (System.Collections.DictionaryEntry)m_Enumerator.Current;
        return WrapHelper(e.Value);
      }
    }

    public bool MoveNext() {
      return m_Enumerator.MoveNext();
    }

    public void Reset() {
      m_Enumerator.Reset();
    }

    /// <summary>
    /// Drops the reference to the inner enumerator without disposing it.
    /// </summary>
    public void Dispose() {
      this.m_Enumerator = null;
    }

  }
}





namespace nsoftware.BribeNex {
/// <summary>
/// Filled in by FireDataIn through the internal fields; handlers only get read access to the
/// datagram and its source.
/// </summary>
public class UDPDataInEventArgs : System.EventArgs {

internal string Charset;
internal byte[] _DatagramB;
public byte[] DatagramB { get { return _DatagramB; } }
/// <summary>
/// Decodes DatagramB with the Charset copied from obj when the event fired; the conversion runs on
/// every read, so handlers that read it repeatedly should keep the string.
/// </summary>
public string Datagram { get { return Asn1Support.EncodingHelper.ToText(DatagramB, Charset); } }

internal string _SourceAddress;
public string SourceAddress { get { return _SourceAddress; } }

internal int _SourcePort;
public int SourcePort { get { return _SourcePort; } }


}
}

namespace nsoftware.BribeNex {
/// <summary>
/// Built by FireError with the code and text from obj, and by ReportEventError from a
/// NativeException, which leaves Charset unset.
/// </summary>
public class UDPErrorEventArgs : System.EventArgs {

internal string Charset;
internal int _ErrorCode;
public int ErrorCode { get { return _ErrorCode; } }

internal string _Description;
public string Description { get { return _Description; } }


}
}

namespace nsoftware.BribeNex {
/// <summary>
/// Carries no data beyond Charset; the event itself is the signal.
/// </summary>
public class UDPReadyToSendEventArgs : System.EventArgs {

internal string Charset;

}
}

namespace nsoftware.BribeNex {
	/// <summary>
	/// The UDP component for sending and receiving UDP datagrams.
	/// </summary>
    [DefaultEvent("OnReadyToSend")]
	[LicenseProvider(typeof(UDPExtraValues))]
	public class UDP : System.ComponentModel.Component, CertificateTools.IComponentHost, CertificateTools.IDatagramReceiver  {

		#region Component stuff

		/// <summary>
		/// The engine object that every property and method delegates to; it is given this
		/// component as host and syncObj at construction.
		/// </summary>
		private CertificateTools.DefaultTftpServer obj;

		/// <summary>
		/// Lock shared with obj and with InvokeEvent; it is created before obj so the engine
		/// receives it in its constructor.
		/// </summary>
		private object syncObj;
		
		//Licensing
		private string rtk;
		/// <summary>
		/// Set once a runtime key check has passed so later calls skip
		/// CertificateTools.LicenseHelper.CheckRuntimeLicense; it stays false while that check
		/// throws, so every call retries it.
		/// </summary>
		private bool rtk_pass;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor; MyDispose disposes it
		/// and sets it to null.
		/// </summary>
		private License lob;
		/// <summary>
		/// When set and different from the caller's context, the Fire methods marshal handlers onto
		/// it through InvokeEvent.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		
		
		/// <summary>
		/// Passed to LicenseManager.LockContext and UnlockContext so the same object both locks and
		/// releases the license context.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when set, otherwise GetHttpContextBase, which returns null; any
		/// exception also yields null, so the constructor treats failures as having no context.
		/// </summary>
		private static object GetHttpContext() 
		{
			try 
			{
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			} 
			catch 
			{
				return null;	
			}
		}
		private static object GetHttpContextBase() {return null;}

		/// <summary>
		/// The three shorter constructors all chain to the two-argument constructor with null for
		/// the container or key they omit.
		/// </summary>
		public UDP(): this(null, null)
		{
		}

		//DLL init
		public UDP(string rtk) : this(null, rtk)
		{
		}

		public UDP(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		//DLL init
		public UDP(System.ComponentModel.IContainer container, string rtk)
		{
			// Creates syncObj and obj and sets their starting values; a NativeException here
			// leaves construction to continue into licensing.
			try
			{
				if (container != null) container.Add(this);


				syncObj = new object();
				obj = new CertificateTools.DefaultTftpServer(this, syncObj);
    
				obj.SetProductName("BribeNex");// Id
				obj.SetBuildNumber("9785");// RuntimeLicense
				// These starting values match the DefaultValue attributes on LocalPort,
				// RemoteHost, RemotePort and TimeToLive, so the designer does not serialize
				// untouched properties; change both together.
				obj.SetLocalPort(0);// LocalPort
				obj.SetRemoteHost("");// RemoteHost
				obj.SetRemotePort(0);// RemotePort
				obj.SetTimeToLive(0);// TimeToLive
			}
			catch (CertificateTools.NativeException)
			{
				//do nothing, the exception is swallowed intentionaly as the Error event is no
				//longer accessable from the constructor
			}

			// An explicit key bypasses LicenseManager completely; RTKCheck verifies it now and the
			// early return skips the validation below.
			if (rtk != null) 
			{
				//rtk specified by user - must be a designtime or a deployment rtkey
				this.rtk = rtk;
				RTKCheck();
				return;
			}

			//check for licensing if the rtk is not explicitly set
			if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// LicenseManager.CurrentContext is process-wide, so swapping it is serialized
				// under a lock on the LicenseManager type.
				lock (typeof(LicenseManager)) 
				{
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try 
					{
						// Validates against CertificateTools.RuntimeLicenseContext instead of the
						// current context; LockContext keeps other code from replacing the context
						// during Validate.
						LicenseManager.CurrentContext = new CertificateTools.RuntimeLicenseContext();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(UDP), this);
					}
					catch (Exception) 
					{
						// do not pass - delay validation until the object runs in ASP
					}
					finally 
					{
						// Unlocks before restoring, and both run even when Validate throws, so
						// callers after this constructor always see the original context.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}

			
			}
			else 
			{
				// Normal path: LicenseManager.Validate asks UDPExtraValues for a license and
				// throws if none can be granted, which fails construction.
				lob = LicenseManager.Validate(typeof(UDP), this);
			}
		}

        [EditorAttribute("nsoftware.BribeNex.AboutUDPTypeEditor, nsoftware.BribeNex.Design, Version=26.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("BribeNex 2026 - www.componentvendor.example")]
        [ParenthesizePropertyName(true)]
		public string About	{
			// Fixed text; the empty setter lets the designer assign the property without effect.
			get {  return "BribeNex 2026 [Build 9785]"; }
			set { }
		}

		/// <summary>
		/// Every public method calls this before touching obj; property accessors do not.
		/// </summary>
		private void RTKCheck() 
		{
			if (!rtk_pass) 
			{
				  // Throws when the key in rtk fails the check, which leaves rtk_pass false and
				  // makes the calling method fail before obj is used.
				  CertificateTools.LicenseHelper.CheckRuntimeLicense(13, typeof(UDP), rtk);
				rtk_pass = true;
			}
		}

		//clean-up and dispose - called by dispose and finalize.
		private void MyDispose()
		{
			// lob is set to null after disposal, so a second call does not dispose it again.
			if(lob!=null)
			{
				lob.Dispose();
				lob=null;
			}

			if (obj != null) obj.Dispose();
		}
        [Category("UDP")]
        [DefaultValue("")]
        [Description("Runtime license key (derived automatically from the development license).")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense	{
			get {
					// A non-empty stored key wins; only a null or empty rtk triggers the lookup
					// below.
					if (rtk != null && rtk.Length > 0) return rtk;

					//in this case the rtk is inherited from the license
					try 
					{
						int runtimeiniFlags = 0;
						// The looked-up key is cached in rtk, so later reads return it directly;
						// runtimeiniFlags is filled by the helper and ignored here.
						rtk =   CertificateTools.LicenseHelper.GetRuntimeKey(13, typeof(UDP), ref runtimeiniFlags);
					} 
					catch (Exception)
					{
						//	no exception - the license will be validated at instance level
					}
					// Never returns null: a failed or empty lookup gives an empty string.
					return (rtk == null) ? "" : rtk;
								
			}
			set {
				// Null or empty values are ignored and keep the current key, so clearing needs the
				// special value below; for example setting "-" first stores "-" and then sets rtk
				// to null, so the next read looks the key up again.
				if (value != null && value.Length > 0) 
				{
					rtk = value;
				}

				if (value == "-")
				{
					rtk = null;
				}

			}
		}

		
		/// <summary>
		/// Disposes the resources used by this instance of the class.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The finally makes base.Dispose run even when MyDispose throws, so the component is
			// still removed from its container.
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}

		}

		#endregion

		#region Events

		public delegate void OnDataInHandler(object sender, UDPDataInEventArgs e);
        [Description("This event is fired when data are received.")]
		public event OnDataInHandler OnDataIn;
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDataIn(byte[] datagram, string sourceAddress, int sourcePort) { 
			// With no subscribers nothing is built and the call returns at once.
			if (OnDataIn != null) {
			UDPDataInEventArgs e = new UDPDataInEventArgs();
			// Charset comes from obj so the Datagram property can decode the bytes later.
			e.Charset = this.obj.GetCharset();
			e._DatagramB = datagram;
			e._SourceAddress = sourceAddress;
			e._SourcePort = sourcePort;
			try
				{
			  // Handlers run on the calling thread unless a context was captured and the caller is
			  // not already on it; then InvokeEvent posts and blocks until the handler has run.
			  if ((invoker!=null)&&(invoker!=SynchronizationContext.Current))
			   	this.InvokeEvent(OnDataIn, e);
			  else
			    OnDataIn(this, e);
				}
				catch (Exception e1)
				{
				// A handler exception does not reach the caller of FireDataIn: it is wrapped with
				// code -1 and the handler's message, raised through OnError by ReportEventError,
				// and then passed to obj.ReportError.
				CertificateTools.NativeException ipwexception = new CertificateTools.NativeException(e1, - 1, "An unhandled error occurred in the DataIn event handler: " + e1.Message);
				this.ReportEventError(ipwexception);
      			obj.ReportError(ipwexception); // report the exception via the OnError user event
				}
			} 
		}

		public delegate void OnErrorHandler(object sender, UDPErrorEventArgs e);
        [Description("Fired when information is available about errors during data delivery.")]
		public event OnErrorHandler OnError;
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) { 
			if (OnError != null) {
			UDPErrorEventArgs e = new UDPErrorEventArgs();
			e.Charset = this.obj.GetCharset();
			e._ErrorCode = errorCode;
			e._Description = description;
			try
				{
			  if ((invoker!=null)&&(invoker!=SynchronizationContext.Current))
			   	this.InvokeEvent(OnError, e);
			  else
			    OnError(this, e);
				}
				catch (Exception e1)
				{
				// Unlike the other Fire methods, an exception from an Error handler is passed only
				// to obj.ReportError and does not go through ReportEventError, so this method does
				// not call the Error handler a second time itself.
				CertificateTools.NativeException ipwexception = new CertificateTools.NativeException(e1, - 1, "An unhandled error occurred in the Error event handler: " + e1.Message);
				//If this event was fired as a result of an exception, don't throw another one
      			obj.ReportError(ipwexception); // report the exception via the OnError user event
				}
			} 
		}

		public delegate void OnReadyToSendHandler(object sender, UDPReadyToSendEventArgs e);
        [Description("This event is fired when the component is ready to send data.")]
		public event OnReadyToSendHandler OnReadyToSend;
        [EditorBrowsable(EditorBrowsableState.Never)]
		public void FireReadyToSend() { 
			if (OnReadyToSend != null) {
			UDPReadyToSendEventArgs e = new UDPReadyToSendEventArgs();
			e.Charset = this.obj.GetCharset();
			try
				{
			  if ((invoker!=null)&&(invoker!=SynchronizationContext.Current))
			   	this.InvokeEvent(OnReadyToSend, e);
			  else
			    OnReadyToSend(this, e);
				}
				catch (Exception e1)
				{
				// Same wrapping and double reporting as in FireDataIn, with the ReadyToSend text
				// in the message.
				CertificateTools.NativeException ipwexception = new CertificateTools.NativeException(e1, - 1, "An unhandled error occurred in the ReadyToSend event handler: " + e1.Message);
				this.ReportEventError(ipwexception);
      			obj.ReportError(ipwexception); // report the exception via the OnError user event
				}
			} 
		}

		/// <summary>
		/// Raises OnError directly on the current thread, never through InvokeEvent, copying the
		/// code and message from the exception; Charset is left unset on these arguments.
		/// </summary>
		private void ReportEventError(CertificateTools.NativeException ce)
		{
			if (OnError != null) 
			{
				UDPErrorEventArgs errorArgs = new UDPErrorEventArgs();
				errorArgs._ErrorCode = ce.GetCode();
				errorArgs._Description = ce.GetMessage();
				OnError(this, errorArgs);
			}
		}

        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        [DefaultValue(null)]
        [Browsable(true)]
        public SynchronizationContext InvokeThrough
        {
            // Both the getter and the setter throw BribeNexException, so even reading the property
            // fails.
            get { throw new BribeNexException("InvokeThrough is not supported in net6.0", null, "UDP"); }
            set { throw new BribeNexException("InvokeThrough is not supported in net6.0", null, "UDP"); }
        }//InvokeThrough

        /// <summary>
        /// Posts the handler to the captured context and blocks, polling every 10 ms under syncObj,
        /// until it has run. The finally sets finished even when the handler throws, so the wait
        /// still ends. Handler exceptions are kept and rethrown here.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
        {
         // Written by the posted callback and read by the polling loop; it is reset before each
         // post.
         bool finished;
         System.Exception handlerError = null;
         lock (syncObj)
         {
          finished = false;
          // Post returns without waiting, so the while loop below is what makes this call block.
          invoker.Post((obj) =>
           {
            // DynamicInvoke wraps handler exceptions in a TargetInvocationException, so the inner
            // exception is kept when there is one and the wrapper otherwise.
            try
            { onEventDelegate.DynamicInvoke(this, onEventArgs); }
            catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
            finally { finished = true; }
           }, null);
          while (!finished) CertificateTools.ThreadWaiter.Wait(syncObj, 10);
          // Rethrows on the calling thread, where the catch in the calling Fire method handles it
          // like an exception from a direct call.
          if (handlerError != null) throw handlerError;
         }
        }//InvokeEvent
		#endregion

		#region Properties

        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot	{
			// Both accessors go straight to obj without the NativeException translation that the
			// other properties use.
			get {  return obj.GetSyncRoot(); }
            set { obj.SetSyncRoot(value); }
		}

		// Properties

        [Category("UDP")]
        [DefaultValue(true)]
        [Description("This property indicates whether data reception is currently enabled.")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool AcceptData	{
			// Property accessors translate NativeException into BribeNexException; other exception
			// types pass through unchanged.
			get {
				// Property accessors call no RTKCheck, so they work even before a key has been
				// checked.
				try { 
					return obj.GetAcceptData();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}

        [Category("UDP")]
        [DefaultValue(false)]
        [Description("This property indicates whether the component is active.")]
        [Browsable(false)]
        [ReadOnly(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Active	{
			get {
				try { 
					// Read-only view of obj's state; Activate and Deactivate are the members shown
					// that call into changing it.
					return obj.GetActive();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}

        [Category("UDP")]
        [DefaultValue(false)]
        [Description("If this property is set to True, it forces the socket to send data directly to the interface (no routing).")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool DontRoute	{
			get {
				try { 
					return obj.GetDontRoute();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
			set {
				try { 
					// The value is passed to obj unchanged; any NativeException is rethrown as
					// BribeNexException tagged "UDP".
					obj.SetDontRoute(value);
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}

        [Category("UDP")]
        [DefaultValue("")]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalHost	{
			get {
				try { 
					return obj.GetLocalHost();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
			set {
				try { 
					obj.SetLocalHost(value);
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}

        /// <summary>
        /// Starts at 0, set in the constructor; the meaning of 0 and any range checks are left to
        /// obj.
        /// </summary>
        [Category("UDP")]
        [DefaultValue(0)]
        [Description("This property includes the User Datagram Protocol (UDP) port in the local host where UDP binds.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int LocalPort	{
			get {
				try { 
					return obj.GetLocalPort();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
			set {
				try { 
					// Values go to obj unchecked; an invalid port surfaces only as the
					// BribeNexException from obj's NativeException.
					obj.SetLocalPort(value);
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}

        [Category("UDP")]
        [DefaultValue("")]
        [Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string RemoteHost	{
			get {
				try { 
					return obj.GetRemoteHost();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
			set {
				try { 
					// The host string is passed through unchanged; ResolveRemoteHost is the method
					// that asks obj to turn it into an address.
					obj.SetRemoteHost(value);
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}

        [Category("UDP")]
        [DefaultValue(0)]
        [Description("This property specifies the User Datagram Protocol (UDP) port in the remote host.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int RemotePort	{
			get {
				try { 
					return obj.GetRemotePort();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
			set {
				try { 
					obj.SetRemotePort(value);
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}

        /// <summary>
        /// Starts at 0 from the constructor; validation of other values is left to obj.
        /// </summary>
        [Category("UDP")]
        [DefaultValue(0)]
        [Description("This property specifies the maximum number of subnets that a datagram can traverse.")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public int TimeToLive	{
			get {
				try { 
					return obj.GetTimeToLive();
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
			set {
				try { 
					obj.SetTimeToLive(value);
				}
				catch (CertificateTools.NativeException __ex) { 
					throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
				}
			}
		}



		#endregion

		#region Methods
        /// <summary>
        /// Starts receiving datagrams on the local port.
        /// </summary>
		public void Activate()
		{
			// The key check sits outside the try, so its exceptions reach the caller unwrapped.
			// Only NativeException from obj is turned into a BribeNexException tagged "UDP". The
			// same pattern is used by every method below.
			RTKCheck();
			// If RTKCheck throws, obj.Activate is never reached.
			try { 
				obj.Activate();
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Sets or retrieves a configuration setting.
        /// </summary>
        /// <remarks>
        /// Config settings are used to set and retrieve component configuration information. They are general in nature, and are not necessarily connected to a specific component property.
        /// </remarks>
		public string Config(string configurationString)
		{
			// These fixed keys are answered locally with case-sensitive exact matches and return
			// before RTKCheck, so they work without a checked key.
			if (configurationString == "NodeID")
				return CertificateTools.NodeIdProvider.GetNodeId();
			else if (configurationString == "BuildInfo")
				return "26.0.9785";
			else if (configurationString == "MajorVersion")
				return "26";
			else if (configurationString == "LicenseInfo")
					return CertificateTools.LicenseHelper.GetLicenseInfo(13, typeof(UDP), rtk, "");
else if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
			{
				// Passes the text after the prefix, for example the part after
				// "SetEditionAndPlat=", to the helper and returns an empty string without calling
				// obj.
				CertificateTools.LicenseHelper.SetEditionAndPlatform(configurationString.Substring("SetEditionAndPlat=".Length));
				return "";
			}

			if (configurationString != null) {
				string trimstr = configurationString.Trim();
				// Matches the setting name case-insensitively on the trimmed string but needs an
				// '=' after the first character of the untrimmed one, so
				// "UseFIPSCompliantAPI=true" triggers the FIPS license check and a plain read of
				// "UseFIPSCompliantAPI" does not.
				if ((trimstr.StartsWith("UseFIPSCompliantAPI",StringComparison.CurrentCultureIgnoreCase)) && (configurationString.IndexOf('=') > 0)) { 
					CertificateTools.LicenseHelper.CheckFipsLicense(rtk); }
			}
			// All other keys pass through RTKCheck and then go to obj.Config as the original,
			// untrimmed string.
			RTKCheck();
			try { 
				return obj.Config(configurationString);
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Stops receiving datagrams.
        /// </summary>
		public void Deactivate()
		{
			// Same order as Activate: key check first, then obj.
			RTKCheck();
			try { 
				obj.Deactivate();
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Processes pending events.
        /// </summary>
		public void DoEvents()
		{
			RTKCheck();
			try { 
				// Runs obj's pending-event processing on the calling thread; Fire methods raised
				// from here follow the thread rules in FireDataIn.
				obj.DoEvents();
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Pauses the receiving of data.
        /// </summary>
		public void PauseData()
		{
			RTKCheck();
			try { 
				obj.PauseData();
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Resumes processing of received data.
        /// </summary>
		public void ProcessData()
		{
			RTKCheck();
			try { 
				obj.ProcessData();
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Resets the component.
        /// </summary>
		public void Reset()
		{
			RTKCheck();
			try { 
				obj.Reset();
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Sets the RemoteHost property to the IP Address of the current RemoteHost, rather than the name.
        /// </summary>
		public void ResolveRemoteHost()
		{
			RTKCheck();
			try { 
				obj.ResolveRemoteHost();
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Sends datagram to the RemoteHost and RemotePort.
        /// </summary>
		public void Send(byte[] text)
		{
			RTKCheck();
			try { 
				// Send and the two-argument SendBytes both take a byte array but call different
				// methods on obj.
				obj.Send(text);
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Sends datagram to the RemoteHost and RemotePort.
        /// </summary>
		public void SendBytes(byte[] data)
		{
			RTKCheck();
			try { 
				obj.SendBytes(data);
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Sends datagram to the RemoteHost and RemotePort. The length and offset of the data is provided in parameters.
        /// </summary>
		public void SendBytes(byte[] data, int offset, int lenData)
		{
			RTKCheck();
			try { 
				// The range is cut by CertificateTools.StringUtil.SubArray before obj sees it, so
				// checks on offset and lenData are left to that helper and obj receives only the
				// resulting array.
				obj.SendBytes(CertificateTools.StringUtil.SubArray(data, offset, lenData));
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

        /// <summary>
        /// Sends datagram to the RemoteHost and RemotePort.
        /// </summary>
		public void SendText(string text)
		{
			RTKCheck();
			try { 
				// The string goes to obj as is; conversion to bytes is left to obj.
				obj.SendText(text);
			}
			catch (CertificateTools.NativeException __ex) { 
				throw new nsoftware.BribeNex.BribeNexException(__ex, "UDP");
			}
		}

	    #endregion
	}
	/// <summary>
	/// Allows the component to be licensed at design time.
	/// </summary>
	class UDPExtraValues : LicenseProvider 
	{
		/// <summary>
		/// Returns null when there is no context; otherwise a runtime context first tries a saved
		/// distribution key, and every other case falls through to the design-time lookup and
		/// returns a license built from null.
		/// </summary>
		public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			CertificateTools.ComponentLicense lob= null;
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) 
			{
				string key = null;
				try 
				{
					// Exceptions from reading the saved key are ignored and leave key null, which
					// sends control to the design-time path.
					key = context.GetSavedLicenseKey(type, null);
				} 
				catch (Exception)
				{
				}
			
			
				// The license receives the key bytes with a trailing zero byte, and the same key
				// is pushed into the UDP instance, so instance must be a UDP here or the cast
				// throws.
				if (key != null)  
				{
					// got a distribution license
					lob = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(key + '\0'));
					((nsoftware.BribeNex.UDP)instance).RuntimeLicense = key;
				}
			
				if (lob != null) 
				{
					return lob;
				}
			}
		
			// Reached when no saved key was found at runtime, or in design mode.
			if (lob == null) 
			{
				// if distribution license is not present, use a design-time license.

				string key = null;
				int runtimeiniFlags = 0;
				try 
				{
					// Exceptions from the lookup are ignored; a found key is saved into the
					// context so a later runtime lookup can find it through GetSavedLicenseKey.
					key = CertificateTools.LicenseHelper.GetRuntimeKey(13, type, ref runtimeiniFlags);
				} 
				catch (Exception)
				{
				}

				if (key != null)  
				{
					// got a distribution license
					context.SetSavedLicenseKey(type, key);
				}
			}

			// Returned whether or not a key was found.
			return new CertificateTools.ComponentLicense(null);
		}
	}
}

namespace nsoftware.BribeNex {
/// <summary>
/// The WebDAV argument classes below follow the same pattern as the UDP ones: internal fields set
/// by the raising code, public read-only properties, and a Charset for decoding byte fields.
/// </summary>
public class WebDAVConnectedEventArgs : System.EventArgs {

internal string Charset;
internal int _StatusCode;
public int StatusCode { get { return _StatusCode; } }

internal string _Description;
public string Description { get { return _Description; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVConnectionStatusEventArgs : System.EventArgs {

internal string Charset;
internal string _ConnectionEvent;
public string ConnectionEvent { get { return _ConnectionEvent; } }

internal int _StatusCode;
public int StatusCode { get { return _StatusCode; } }

internal string _Description;
public string Description { get { return _Description; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVDirListEventArgs : System.EventArgs {

internal string Charset;
internal string _ResourceURI;
public string ResourceURI { get { return _ResourceURI; } }

internal string _DisplayName;
public string DisplayName { get { return _DisplayName; } }

internal string _ContentLanguage;
public string ContentLanguage { get { return _ContentLanguage; } }

internal long _ContentLength;
public long ContentLength { get { return _ContentLength; } }

internal string _ContentType;
public string ContentType { get { return _ContentType; } }

internal string _LastModified;
public string LastModified { get { return _LastModified; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVDisconnectedEventArgs : System.EventArgs {

internal string Charset;
internal int _StatusCode;
public int StatusCode { get { return _StatusCode; } }

internal string _Description;
public string Description { get { return _Description; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVEndTransferEventArgs : System.EventArgs {

internal string Charset;
internal int _Direction;
public int Direction { get { return _Direction; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVErrorEventArgs : System.EventArgs {

internal string Charset;
internal int _ErrorCode;
public int ErrorCode { get { return _ErrorCode; } }

internal string _Description;
public string Description { get { return _Description; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVHeaderEventArgs : System.EventArgs {

internal string Charset;
internal string _Field;
public string Field { get { return _Field; } }

internal string _Value;
public string Value { get { return _Value; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVLogEventArgs : System.EventArgs {

internal string Charset;
internal int _LogLevel;
public int LogLevel { get { return _LogLevel; } }

internal string _Message;
public string Message { get { return _Message; } }

internal string _LogType;
public string LogType { get { return _LogType; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVRedirectEventArgs : System.EventArgs {

internal string Charset;
internal string _Location;
public string Location { get { return _Location; } }

/// <summary>
/// Settable so the handler can pass its decision back to the code that raised the event.
/// </summary>
internal bool _Accept;
public bool Accept { get {return _Accept;} set {_Accept = value;} }


}
}

namespace nsoftware.BribeNex {
public class WebDAVResourcePropertiesEventArgs : System.EventArgs {

internal string Charset;
internal string _ResourceURI;
public string ResourceURI { get { return _ResourceURI; } }

internal string _ResourceProperties;
public string ResourceProperties { get { return _ResourceProperties; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVSetCookieEventArgs : System.EventArgs {

internal string Charset;
internal string _Name;
public string Name { get { return _Name; } }

internal string _Value;
public string Value { get { return _Value; } }

internal string _Expires;
public string Expires { get { return _Expires; } }

internal string _Domain;
public string Domain { get { return _Domain; } }

internal string _Path;
public string Path { get { return _Path; } }

internal bool _Secure;
public bool Secure { get { return _Secure; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVSSLServerAuthenticationEventArgs : System.EventArgs {

internal string Charset;
internal byte[] _CertEncodedB;
public byte[] CertEncodedB { get { return _CertEncodedB; } }
/// <summary>
/// Decodes CertEncodedB with Charset on every read; CertEncodedB keeps the raw bytes.
/// </summary>
public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }

internal string _CertSubject;
public string CertSubject { get { return _CertSubject; } }

internal string _CertIssuer;
public string CertIssuer { get { return _CertIssuer; } }

internal string _Status;
public string Status { get { return _Status; } }

internal bool _Accept;
/// <summary>
/// Settable so the handler can return its accept decision after seeing the certificate details and
/// Status.
/// </summary>
public bool Accept { get {return _Accept;} set {_Accept = value;} }


}
}

namespace nsoftware.BribeNex {
public class WebDAVSSLStatusEventArgs : System.EventArgs {

internal string Charset;
internal string _Message;
public string Message { get { return _Message; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVStartTransferEventArgs : System.EventArgs {

internal string Charset;
internal int _Direction;
public int Direction { get { return _Direction; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVStatusEventArgs : System.EventArgs {

internal string Charset;
internal string _HTTPVersion;
public string HTTPVersion { get { return _HTTPVersion; } }

internal int _StatusCode;
public int StatusCode { get { return _StatusCode; } }

internal string _Description;
public string Description { get { return _Description; } }


}
}

namespace nsoftware.BribeNex {
public class WebDAVTransferEventArgs : System.EventArgs {

internal string Charset;
internal int _Direction;
public int Direction { get { return _Direction; } }

internal long _BytesTransferred;
public long BytesTransferred { get { return _BytesTransferred; } }

internal int _PercentDone;
public int PercentDone { get { return _PercentDone; } }

internal byte[] _TextB;
public byte[] TextB { get { return _TextB; } }
/// <summary>
/// Decodes TextB with Charset on every read; TextB holds the raw bytes for this chunk of the
/// transfer.
/// </summary>
public string Text { get { return Asn1Support.EncodingHelper.ToText(TextB, Charset); } }


}
}
