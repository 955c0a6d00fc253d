/*
 * Wraps an SnmpV3Session as a designer component that listens for SNMP traps over TCP. The
 * constructor sets the session's defaults and runs license validation. Properties and methods
 * forward to the session and rethrow its EngineException as DraviNixException. The session reports
 * activity back through the public Fire methods. Each Fire method builds an event-args object,
 * runs the handlers either directly or through the InvokeThrough context, and copies any
 * handler-writable values back into one-element arrays so the session can read the answers. The
 * session and InvokeEvent share syncObj as their lock object.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Records;

namespace nsoftware.DraviNix
{
	/// <summary>
	/// SNMPTCPTrapMgr component for receiving SNMP traps from a remote host over TCP/IP.
	///  
	/// The SNMPTCPTrapMgr component can be used to listen for SNMP traps from SNMP agents by calling <see cref="Activate"/>. The SNMPTCPTrapMgr
	/// handles SNMP version 1, version 2, and version 3 traps over TCP.
	/// 
	/// Traps are messages that carry information about certain network events. They do not include a response. Traps are received asynchronously by the component
	/// and passed to the application through the <see cref="OnTrap"/> event.
	/// 
	/// <see cref="OnCheckEngine"/> is fired when an SNMPv3 packet from an engine or user that the component has no record of is received.
	/// <see cref="OnCacheEntry"/> is fired as a response to calling <see cref="ShowCache"/>, and contains information about existing engines and users.
	/// </summary>
			[DefaultEvent("OnTrap")]
	[LicenseProviderAttribute(typeof(SNMPTCPTrapMgrExtraValues))]
	public class SNMPTCPTrapMgr : System.ComponentModel.Component, Records.IPropertyHost, Records.ISnmpEvents, Records.IConnectionEvents
	{
		/// <summary>
		/// Static key passed to both LicenseManager.LockContext and UnlockContext in the
		/// constructor; unlocking needs the same object that locked, so every instance shares this
		/// one field.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Cached context object that GetHttpContext returns in preference to GetHttpContextBase
		/// when it is non-null.
		/// </summary>
		private static object httpCtx = null;
		

		/// <summary>
		/// Returns httpCtx, or else the base lookup. Any exception is swallowed and turned into
		/// null, which makes the constructor skip the runtime-context branch and call
		/// LicenseManager.Validate directly.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				// eat it; either this isn't a .NET web app. and we'll never set an http context,
				// or something else is very wrong and it will preclude the lic. mgr. lock,
				// resulting in an invalid license exception anyway.
				return null;
			}
		}
		/// <summary>
		/// Returns null, so GetHttpContext yields null while httpCtx is also null.
		/// </summary>
		private static object GetHttpContextBase()
		{
			
return null;
		}
		

		/// <summary>
		/// Neither a container nor a runtime key: the instance is not sited, and licensing goes
		/// through LicenseManager in the main constructor.
		/// </summary>
		public SNMPTCPTrapMgr() : this((System.ComponentModel.IContainer)null, (string)null)
		{
		}
		

			/// <summary>
			/// A non-null key makes the main constructor check it through RTKCheck instead of
			/// consulting LicenseManager.
			/// </summary>
			public SNMPTCPTrapMgr(string rtk) : this((System.ComponentModel.IContainer)null, rtk)
		{
		}
		
		
		/// <summary>
		/// Sites the component in the given container; licensing then follows the LicenseManager
		/// path because the key is null.
		/// </summary>
		public SNMPTCPTrapMgr(System.ComponentModel.IContainer container) : this(container, (string)null)
		{
		}
		/// <summary>
		/// Set only after LicenseHelper.K returns, so RTKCheck checks the key once per instance. If
		/// K throws, the flag stays false and the next public method call tries again.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Order matters here: siting comes first, then the session is built and configured, then
		/// the license is checked. When a key is supplied, RTKCheck runs and LicenseManager is not
		/// used. Otherwise LicenseManager.Validate either runs under a swapped runtime context with
		/// its result ignored, or its returned License is kept in lob for MyDispose. In that last
		/// case, LicenseManager.Validate throws LicenseException out of the constructor when
		/// validation fails.
		/// </summary>
		public SNMPTCPTrapMgr(System.ComponentModel.IContainer container, string rtk)
		{
			// Adding to the container before anything else lets the container dispose this
			// component along with its other members.
			if (container != null) container.Add(this);
			// Only EngineException is caught during session setup; any other exception type still
			// leaves the constructor.
			try 
			{
				// Created before the session because the session receives it. InvokeEvent later
				// locks the same object, so event dispatch and the session coordinate on one
				// monitor.
				syncObj = new object();
				obj = new SnmpV3Session(this, syncObj);
				obj.F("DraviNix");
				obj.O("9149");
				// Starts with a zero-length local engine id, so LocalEngineIdB reads back an empty
				// array until the caller sets one.
				obj.SetLocalEngineIdB(new byte[0]);
				// 162 matches the DefaultValue(162) on LocalPort, so the designer treats an
				// untouched port as default and does not serialize it.
				obj.SetLocalPort(162);
				// Matches DefaultValue(false) on SSLAuthenticateClients for the same designer
				// reason.
				obj.SetSSLAuthenticateClients(false);
			} 
			// Care must be taken because we don't want errors to escape the constructor.
			catch (EngineException) 
			{
			} 

							// A key given to the constructor is stored and checked at once. A null
							// key falls through to the LicenseManager branches.
							if(rtk != null) {
					this.rtk = rtk;
					RTKCheck();
				} else
				

							if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
				{
					// LicenseManager.CurrentContext is process-wide. Locking on the type, plus
					// LockContext, stops other threads from seeing or changing the swapped context
					// while Validate runs.
					lock (typeof(LicenseManager))
					{
						// Saved so the finally block can put back whatever context was active
						// before the swap.
						LicenseContext currentContext = LicenseManager.CurrentContext;
						try 
						{ 
							// Validation in this branch runs against the library's runtime context
							// instead of the caller's.
							LicenseManager.CurrentContext = new Records.RuntimeLicenseContext();
							LicenseManager.LockContext(licenseManagerLock);
							// The returned License is discarded and failures are swallowed by the
							// empty catch, so lob stays null on this path.
							LicenseManager.Validate(typeof(nsoftware.DraviNix.SNMPTCPTrapMgr), this);
						}
						catch (Exception) {}
						finally
						{
							// Unlock must come before restoring the context, because
							// LicenseManager refuses to set CurrentContext while the context is
							// locked.
							LicenseManager.UnlockContext(licenseManagerLock);
							// Restores the caller's context even if Validate threw.
							LicenseManager.CurrentContext = currentContext;
						}
					}
				}
				else
		
							lob = LicenseManager.Validate(typeof(nsoftware.DraviNix.SNMPTCPTrapMgr), this);
			
		}

		/// <summary>
		/// Fixed display text for the property grid.
		/// </summary>
		[Editor(typeof(AboutSNMPTCPTrapMgrTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("DraviNix 2024 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About
		{
			get
			{
				// The reported build text is built from constants and ignores any value assigned
				// to the property.
				return "DraviNix 2024 [Build " + "9149" + "]";
			}
			// Empty setter: designer-serialized values can be written back without error and
			// without effect.
			set {}
		}

		
		/// <summary>
		/// Runtime key. It is null until supplied by the constructor or the RuntimeLicense setter,
		/// or until the RuntimeLicense getter fills it from LicenseHelper.T.
		/// </summary>
		private string rtk;

				[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("SNMPTCPTrapMgr")]
		public string RuntimeLicense
		{
			// Lazy getter. A non-empty stored key is returned as is. Otherwise LicenseHelper.T is
			// asked once and its result cached in rtk, and any exception leaves rtk unchanged.
			// Reading this property can therefore change the key that RTKCheck and
			// Config("LicenseInfo") use later.
			get
			{
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					// Passed by reference as LicenseHelper.T requires; its value after the call is
					// not used.
					int i = 0;
					// The same first argument, 76, is passed to every LicenseHelper call in this
					// class.
					rtk =  Records.LicenseHelper.T(76,typeof(SNMPTCPTrapMgr), ref i);
				}
				catch(Exception)
				{ 
				}
				// Never returns null: a missing key comes back as an empty string.
				return rtk == null ? "" : rtk;
			}
			// Null or empty values are ignored and keep the current key. "-" clears it: it first
			// passes the length test and sets rtk to "-", then the second test resets rtk to null.
			set
			{
				if( value != null && value.Length > 0 )
				{
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}
		
		/// <summary>
		/// Checks rtk with LicenseHelper.K only until one check succeeds. Later calls cost one flag
		/// test. Every public method calls this, and Config calls it after its locally answered
		/// keys.
		/// </summary>
		private void RTKCheck(){
            if(!rtk_pass){
  			  Records.LicenseHelper.K(76,typeof(SNMPTCPTrapMgr), rtk);
			  rtk_pass = true;
            }
		}
		
		#region Event delegates

    /// <summary>
    ///  Fired for erroneous and/or malformed messages.
    /// </summary>
    public delegate void OnBadPacketHandler(object sender, SNMPTCPTrapMgrBadPacketEventArgs e);
    /// <summary>
    ///  Shows engines and users in the internal cache.
    /// </summary>
    public delegate void OnCacheEntryHandler(object sender, SNMPTCPTrapMgrCacheEntryEventArgs e);
    /// <summary>
    ///  Fired to check engine parameters (timeliness, etc.).
    /// </summary>
    public delegate void OnCheckEngineHandler(object sender, SNMPTCPTrapMgrCheckEngineEventArgs e);
    /// <summary>
    ///  Fired immediately after a connection completes (or fails).
    /// </summary>
    public delegate void OnConnectedHandler(object sender, SNMPTCPTrapMgrConnectedEventArgs e);
    /// <summary>
    ///  This event is fired to indicate changes in the connection state.
    /// </summary>
    public delegate void OnConnectionStatusHandler(object sender, SNMPTCPTrapMgrConnectionStatusEventArgs e);
    /// <summary>
    ///  Fired when a connection is closed.
    /// </summary>
    public delegate void OnDisconnectedHandler(object sender, SNMPTCPTrapMgrDisconnectedEventArgs e);
    /// <summary>
    ///  Fired when an SNMPv3 discovery packet is received.
    /// </summary>
    public delegate void OnDiscoveryRequestHandler(object sender, SNMPTCPTrapMgrDiscoveryRequestEventArgs e);
    /// <summary>
    ///  Fired when information is available about errors during data delivery.
    /// </summary>
    public delegate void OnErrorHandler(object sender, SNMPTCPTrapMgrErrorEventArgs e);
    /// <summary>
    ///  Retrieves a password associated with a user.
    /// </summary>
    public delegate void OnGetUserPasswordHandler(object sender, SNMPTCPTrapMgrGetUserPasswordEventArgs e);
    /// <summary>
    ///  Sets the security level for an incoming packet.
    /// </summary>
    public delegate void OnGetUserSecurityLevelHandler(object sender, SNMPTCPTrapMgrGetUserSecurityLevelEventArgs e);
    /// <summary>
    ///  Fired before and after a password is hashed.
    /// </summary>
    public delegate void OnHashPasswordHandler(object sender, SNMPTCPTrapMgrHashPasswordEventArgs e);
    /// <summary>
    ///  Fired when an InformRequest packet is received.
    /// </summary>
    public delegate void OnInformRequestHandler(object sender, SNMPTCPTrapMgrInformRequestEventArgs e);
    /// <summary>
    ///  Fired for every packet sent or received.
    /// </summary>
    public delegate void OnPacketTraceHandler(object sender, SNMPTCPTrapMgrPacketTraceEventArgs e);
    /// <summary>
    ///  Fired when the client presents its credentials to the server.
    /// </summary>
    public delegate void OnSSLClientAuthenticationHandler(object sender, SNMPTCPTrapMgrSSLClientAuthenticationEventArgs e);
    /// <summary>
    ///  Shows the progress of the secure connection.
    /// </summary>
    public delegate void OnSSLStatusHandler(object sender, SNMPTCPTrapMgrSSLStatusEventArgs e);
    /// <summary>
    ///  Fired when a SNMP trap packet is received.
    /// </summary>
    public delegate void OnTrapHandler(object sender, SNMPTCPTrapMgrTrapEventArgs e); 

    #endregion

    #region Events
    

    /// <summary>
    /// Backing field for the custom event accessors below; null means no handler, and the Fire
    /// method returns early.
    /// </summary>
    private OnBadPacketHandler onBadPacket;
    /// <summary>
    ///  Fired for erroneous and/or malformed messages.
    /// </summary>
    [Description("Fired for erroneous and/or malformed messages.")]
    public event OnBadPacketHandler OnBadPacket
    {
      // Delegate.Combine with a null field returns the added handler alone. Remove of a handler
      // that is not attached leaves the list unchanged. Each accessor replaces the field with a
      // new delegate rather than changing it in place.
      add { onBadPacket = (OnBadPacketHandler) System.Delegate.Combine(onBadPacket, value); }
      remove { onBadPacket = (OnBadPacketHandler) System.Delegate.Remove(onBadPacket, value); }
    }

    /// <summary>
    /// Called by the session for a packet it could not process. report is an in/out cell: element 0
    /// seeds e.Report, and the handlers' final value is written back. With no handlers, the method
    /// returns before touching report, so the session's own value stands.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireBadPacket(byte[] packet, string sourceAddress, int sourcePort, int errorCode, string errorDescription, bool[] report)
    {
      if (onBadPacket == null)
        return;
      SNMPTCPTrapMgrBadPacketEventArgs e = new SNMPTCPTrapMgrBadPacketEventArgs();
      // Every Fire method takes the charset from the session, so byte-backed properties such as
      // Packet decode with the same encoding the session uses.
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._PacketB = packet;
      e._SourceAddress = sourceAddress;
      e._SourcePort = sourcePort;
      e._ErrorCode = errorCode;
      e._ErrorDescription = errorDescription;
      // Requires report to have at least one element. An empty array throws
      // IndexOutOfRangeException before any handler runs.
      e._Report = report[0];
      try
      {
        // Marshals through InvokeEvent only when a context is set and the current thread is not
        // already running under that same instance. If this thread were already on that context,
        // the posted callback would wait behind the blocked caller and never run, so that case
        // calls the handlers directly.
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onBadPacket, (object) e);
        else
          this.onBadPacket(this, e);
      }
      catch (Exception ex)
      {
        // A handler exception is wrapped with code -1 and reported twice: as an Error event right
        // away, and as the session's pending error. It is not rethrown, so the session continues.
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the BadPacket event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // Runs after the catch as well, so a handler that threw still passes back whatever Report
      // value it set before the exception.
      report[0] = e._Report;
    }
    
    private OnCacheEntryHandler onCacheEntry;
    /// <summary>
    ///  Shows engines and users in the internal cache.
    /// </summary>
    [Description("Shows engines and users in the internal cache.")]
    public event OnCacheEntryHandler OnCacheEntry
    {
      add { onCacheEntry = (OnCacheEntryHandler) System.Delegate.Combine(onCacheEntry, value); }
      remove { onCacheEntry = (OnCacheEntryHandler) System.Delegate.Remove(onCacheEntry, value); }
    }

    /// <summary>
    /// Notification only: nothing is copied back. The engine id arrives as raw bytes, and the args
    /// decode it to the EngineId string with the session charset only when it is read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCacheEntry(byte[] engineId, int engineBoots, int engineTime, string user, string authenticationProtocol, string authenticationPassword, string encryptionAlgorithm, string encryptionPassword)
    {
      // With no handlers attached, cache entries produce no work at all, not even the args object.
      if (onCacheEntry == null)
        return;
      SNMPTCPTrapMgrCacheEntryEventArgs e = new SNMPTCPTrapMgrCacheEntryEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._EngineIdB = engineId;
      e._EngineBoots = engineBoots;
      e._EngineTime = engineTime;
      e._User = user;
      e._AuthenticationProtocol = authenticationProtocol;
      e._AuthenticationPassword = authenticationPassword;
      e._EncryptionAlgorithm = encryptionAlgorithm;
      e._EncryptionPassword = encryptionPassword;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onCacheEntry, (object) e);
        else
          this.onCacheEntry(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the CacheEntry event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
    }
    
    private OnCheckEngineHandler onCheckEngine;
    /// <summary>
    ///  Fired to check engine parameters (timeliness, etc.).
    /// </summary>
    [Description("Fired to check engine parameters (timeliness, etc.).")]
    public event OnCheckEngineHandler OnCheckEngine
    {
      add { onCheckEngine = (OnCheckEngineHandler) System.Delegate.Combine(onCheckEngine, value); }
      remove { onCheckEngine = (OnCheckEngineHandler) System.Delegate.Remove(onCheckEngine, value); }
    }

    /// <summary>
    /// accept is an in/out cell holding the session's default, and only accept[0] is written back.
    /// SecurityLevel is settable on the args, but changes to it are not returned to the session.
    /// isNew is passed through for the handler to read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireCheckEngine(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string remoteAddress, int remotePort, bool isNew, bool[] accept)
    {
      // Returning early leaves accept[0] as the session set it, so with no handler the session's
      // default decision applies.
      if (onCheckEngine == null)
        return;
      SNMPTCPTrapMgrCheckEngineEventArgs e = new SNMPTCPTrapMgrCheckEngineEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._EngineIdB = engineId;
      e._EngineBoots = engineBoots;
      e._EngineTime = engineTime;
      e._User = user;
      e._SecurityLevel = securityLevel;
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._IsNew = isNew;
      // Seeds the handler with the session's proposed answer, so a handler that does nothing
      // confirms it.
      e._Accept = accept[0];
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onCheckEngine, (object) e);
        else
          this.onCheckEngine(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the CheckEngine event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // Reached even after a handler exception, which was already stored as the session's pending
      // error.
      accept[0] = e._Accept;
    }
    
    private OnConnectedHandler onConnected;
    /// <summary>
    ///  Fired immediately after a connection completes (or fails).
    /// </summary>
    [Description("Fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected
    {
      add { onConnected = (OnConnectedHandler) System.Delegate.Combine(onConnected, value); }
      remove { onConnected = (OnConnectedHandler) System.Delegate.Remove(onConnected, value); }
    }

    /// <summary>
    /// Notification only; statusCode and description reach the handler unchanged, and nothing flows
    /// back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(string remoteAddress, int remotePort, int statusCode, string description)
    {
      if (onConnected == null)
        return;
      SNMPTCPTrapMgrConnectedEventArgs e = new SNMPTCPTrapMgrConnectedEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._StatusCode = statusCode;
      e._Description = description;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onConnected, (object) e);
        else
          this.onConnected(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
    }
    
    private OnConnectionStatusHandler onConnectionStatus;
    /// <summary>
    ///  This event is fired to indicate changes in the connection state.
    /// </summary>
    [Description("This event is fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus
    {
      add { onConnectionStatus = (OnConnectionStatusHandler) System.Delegate.Combine(onConnectionStatus, value); }
      remove { onConnectionStatus = (OnConnectionStatusHandler) System.Delegate.Remove(onConnectionStatus, value); }
    }

    /// <summary>
    /// Notification only: the connection event name, status code and description are passed through
    /// as given.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
    {
      if (onConnectionStatus == null)
        return;
      SNMPTCPTrapMgrConnectionStatusEventArgs e = new SNMPTCPTrapMgrConnectionStatusEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onConnectionStatus, (object) e);
        else
          this.onConnectionStatus(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
    }
    
    private OnDisconnectedHandler onDisconnected;
    /// <summary>
    ///  Fired when a connection is closed.
    /// </summary>
    [Description("Fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected
    {
      add { onDisconnected = (OnDisconnectedHandler) System.Delegate.Combine(onDisconnected, value); }
      remove { onDisconnected = (OnDisconnectedHandler) System.Delegate.Remove(onDisconnected, value); }
    }

    /// <summary>
    /// Notification only, with the same field layout as FireConnected.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(string remoteAddress, int remotePort, int statusCode, string description)
    {
      if (onDisconnected == null)
        return;
      SNMPTCPTrapMgrDisconnectedEventArgs e = new SNMPTCPTrapMgrDisconnectedEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._StatusCode = statusCode;
      e._Description = description;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onDisconnected, (object) e);
        else
          this.onDisconnected(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
    }
    
    private OnDiscoveryRequestHandler onDiscoveryRequest;
    /// <summary>
    ///  Fired when an SNMPv3 discovery packet is received.
    /// </summary>
    [Description("Fired when an SNMPv3 discovery packet is received.")]
    public event OnDiscoveryRequestHandler OnDiscoveryRequest
    {
      add { onDiscoveryRequest = (OnDiscoveryRequestHandler) System.Delegate.Combine(onDiscoveryRequest, value); }
      remove { onDiscoveryRequest = (OnDiscoveryRequestHandler) System.Delegate.Remove(onDiscoveryRequest, value); }
    }

    /// <summary>
    /// respond is an in/out cell. The handler sees the session's default in Respond, and its final
    /// value is copied back to respond[0] for the session to act on.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDiscoveryRequest(byte[] engineId, int engineBoots, int engineTime, string user, int securityLevel, string sourceAddress, int sourcePort, bool[] respond)
    {
      if (onDiscoveryRequest == null)
        return;
      SNMPTCPTrapMgrDiscoveryRequestEventArgs e = new SNMPTCPTrapMgrDiscoveryRequestEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._EngineIdB = engineId;
      e._EngineBoots = engineBoots;
      e._EngineTime = engineTime;
      e._User = user;
      e._SecurityLevel = securityLevel;
      e._SourceAddress = sourceAddress;
      e._SourcePort = sourcePort;
      // Requires a non-empty respond array, as with the other in/out cells.
      e._Respond = respond[0];
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onDiscoveryRequest, (object) e);
        else
          this.onDiscoveryRequest(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the DiscoveryRequest event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // Runs after the catch, so a handler that threw still passes back its Respond value.
      respond[0] = e._Respond;
    }
    
    private OnErrorHandler onError;
    /// <summary>
    ///  Fired when information is available about errors during data delivery.
    /// </summary>
    [Description("Fired when information is available about errors during data delivery.")]
    public event OnErrorHandler OnError
    {
      add { onError = (OnErrorHandler) System.Delegate.Combine(onError, value); }
      remove { onError = (OnErrorHandler) System.Delegate.Remove(onError, value); }
    }

    /// <summary>
    /// Raises the Error event for errors the session reports.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      // No handler means the error is simply dropped here; the session keeps its own state.
      if (onError == null)
        return;
      SNMPTCPTrapMgrErrorEventArgs e = new SNMPTCPTrapMgrErrorEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._ErrorCode = errorCode;
      e._Description = description;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onError, (object) e);
        else
          this.onError(this, e);
      }
      catch (Exception ex)
      {
        // Unlike the other Fire methods, this catch does not call ReportEventError.
        // ReportEventError would invoke the same Error handler that just threw, so only the
        // pending error is stored.
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        this.obj.SetPendingError(ipnException);
      }
    }
    
    private OnGetUserPasswordHandler onGetUserPassword;
    /// <summary>
    ///  Retrieves a password associated with a user.
    /// </summary>
    [Description("Retrieves a password associated with a user.")]
    public event OnGetUserPasswordHandler OnGetUserPassword
    {
      add { onGetUserPassword = (OnGetUserPasswordHandler) System.Delegate.Combine(onGetUserPassword, value); }
      remove { onGetUserPassword = (OnGetUserPasswordHandler) System.Delegate.Remove(onGetUserPassword, value); }
    }

    /// <summary>
    /// Two in/out cells. password[0] and algorithm[0] seed the args and receive the handler's final
    /// Password and Algorithm afterwards. passwordType, user and engineId are input only.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGetUserPassword(int passwordType, string user, byte[] engineId, string[] password, int[] algorithm)
    {
      if (onGetUserPassword == null)
        return;
      SNMPTCPTrapMgrGetUserPasswordEventArgs e = new SNMPTCPTrapMgrGetUserPasswordEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._PasswordType = passwordType;
      e._User = user;
      e._EngineIdB = engineId;
      e._Password = password[0];
      e._Algorithm = algorithm[0];
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onGetUserPassword, (object) e);
        else
          this.onGetUserPassword(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the GetUserPassword event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // Both values are copied back together, even if only one was changed or a handler threw
      // midway.
      password[0] = e._Password;
      algorithm[0] = e._Algorithm;
    }
    
    private OnGetUserSecurityLevelHandler onGetUserSecurityLevel;
    /// <summary>
    ///  Sets the security level for an incoming packet.
    /// </summary>
    [Description("Sets the security level for an incoming packet.")]
    public event OnGetUserSecurityLevelHandler OnGetUserSecurityLevel
    {
      add { onGetUserSecurityLevel = (OnGetUserSecurityLevelHandler) System.Delegate.Combine(onGetUserSecurityLevel, value); }
      remove { onGetUserSecurityLevel = (OnGetUserSecurityLevelHandler) System.Delegate.Remove(onGetUserSecurityLevel, value); }
    }

    /// <summary>
    /// securityLevel[0] carries the session's level in and the handler's chosen level out.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireGetUserSecurityLevel(string user, byte[] engineId, int[] securityLevel)
    {
      if (onGetUserSecurityLevel == null)
        return;
      SNMPTCPTrapMgrGetUserSecurityLevelEventArgs e = new SNMPTCPTrapMgrGetUserSecurityLevelEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._User = user;
      e._EngineIdB = engineId;
      e._SecurityLevel = securityLevel[0];
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onGetUserSecurityLevel, (object) e);
        else
          this.onGetUserSecurityLevel(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the GetUserSecurityLevel event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // Written back unconditionally when handlers exist; with none, the early return leaves the
      // session's value.
      securityLevel[0] = e._SecurityLevel;
    }
    
    private OnHashPasswordHandler onHashPassword;
    /// <summary>
    ///  Fired before and after a password is hashed.
    /// </summary>
    [Description("Fired before and after a password is hashed.")]
    public event OnHashPasswordHandler OnHashPassword
    {
      add { onHashPassword = (OnHashPasswordHandler) System.Delegate.Combine(onHashPassword, value); }
      remove { onHashPassword = (OnHashPasswordHandler) System.Delegate.Remove(onHashPassword, value); }
    }

    /// <summary>
    /// The handler sees the plain password and algorithm number. hash[0] seeds Hash, and whatever
    /// Hash holds after the handlers is returned to the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHashPassword(string password, int authAlgorithm, string[] hash)
    {
      if (onHashPassword == null)
        return;
      SNMPTCPTrapMgrHashPasswordEventArgs e = new SNMPTCPTrapMgrHashPasswordEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._Password = password;
      e._AuthAlgorithm = authAlgorithm;
      e._Hash = hash[0];
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onHashPassword, (object) e);
        else
          this.onHashPassword(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the HashPassword event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // Copied back after the catch, so a partial result set before an exception still reaches the
      // session.
      hash[0] = e._Hash;
    }
    
    private OnInformRequestHandler onInformRequest;
    /// <summary>
    ///  Fired when an InformRequest packet is received.
    /// </summary>
    [Description("Fired when an InformRequest packet is received.")]
    public event OnInformRequestHandler OnInformRequest
    {
      add { onInformRequest = (OnInformRequestHandler) System.Delegate.Combine(onInformRequest, value); }
      remove { onInformRequest = (OnInformRequestHandler) System.Delegate.Remove(onInformRequest, value); }
    }

    /// <summary>
    /// Three values flow back: errorIndex[0], errorStatus[0] and respond[0]. errorDescription is
    /// input only, because its args property has no setter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireInformRequest(int requestId, int SNMPVersion, string community, string user, int securityLevel, string sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, string errorDescription, bool[] respond)
    {
      if (onInformRequest == null)
        return;
      SNMPTCPTrapMgrInformRequestEventArgs e = new SNMPTCPTrapMgrInformRequestEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._RequestId = requestId;
      e._SNMPVersion = SNMPVersion;
      e._Community = community;
      e._User = user;
      e._SecurityLevel = securityLevel;
      e._SourceAddress = sourceAddress;
      e._SourcePort = sourcePort;
      // Both error cells must hold at least one element, or this line throws before the handlers
      // run.
      e._ErrorIndex = errorIndex[0];
      e._ErrorStatus = errorStatus[0];
      e._ErrorDescription = errorDescription;
      e._Respond = respond[0];
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onInformRequest, (object) e);
        else
          this.onInformRequest(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the InformRequest event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // The three copies run in order after the catch; all three are written even when a handler
      // threw.
      errorIndex[0] = e._ErrorIndex;
      errorStatus[0] = e._ErrorStatus;
      respond[0] = e._Respond;
    }
    
    private OnPacketTraceHandler onPacketTrace;
    /// <summary>
    ///  Fired for every packet sent or received.
    /// </summary>
    [Description("Fired for every packet sent or received.")]
    public event OnPacketTraceHandler OnPacketTrace
    {
      add { onPacketTrace = (OnPacketTraceHandler) System.Delegate.Combine(onPacketTrace, value); }
      remove { onPacketTrace = (OnPacketTraceHandler) System.Delegate.Remove(onPacketTrace, value); }
    }

    /// <summary>
    /// Called for each packet the session traces. direction is passed through as given, and nothing
    /// is returned to the session.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePacketTrace(byte[] packet, int direction, string packetAddress, int packetPort)
    {
      if (onPacketTrace == null)
        return;
      SNMPTCPTrapMgrPacketTraceEventArgs e = new SNMPTCPTrapMgrPacketTraceEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._PacketB = packet;
      e._Direction = direction;
      e._PacketAddress = packetAddress;
      e._PacketPort = packetPort;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onPacketTrace, (object) e);
        else
          this.onPacketTrace(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the PacketTrace event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
    }
    
    private OnSSLClientAuthenticationHandler onSSLClientAuthentication;
    /// <summary>
    ///  Fired when the client presents its credentials to the server.
    /// </summary>
    [Description("Fired when the client presents its credentials to the server.")]
    public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication
    {
      add { onSSLClientAuthentication = (OnSSLClientAuthenticationHandler) System.Delegate.Combine(onSSLClientAuthentication, value); }
      remove { onSSLClientAuthentication = (OnSSLClientAuthenticationHandler) System.Delegate.Remove(onSSLClientAuthentication, value); }
    }

    /// <summary>
    /// accept[0] seeds Accept, and the handler's final value is written back. The certificate
    /// arrives as bytes: CertEncodedB exposes them raw, and CertEncoded decodes them with the
    /// session charset.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLClientAuthentication(string remoteAddress, int remotePort, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
    {
      if (onSSLClientAuthentication == null)
        return;
      SNMPTCPTrapMgrSSLClientAuthenticationEventArgs e = new SNMPTCPTrapMgrSSLClientAuthenticationEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onSSLClientAuthentication, (object) e);
        else
          this.onSSLClientAuthentication(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
      // After the catch, so a throwing handler still returns its last Accept value.
      accept[0] = e._Accept;
    }
    
    private OnSSLStatusHandler onSSLStatus;
    /// <summary>
    ///  Shows the progress of the secure connection.
    /// </summary>
    [Description("Shows the progress of the secure connection.")]
    public event OnSSLStatusHandler OnSSLStatus
    {
      add { onSSLStatus = (OnSSLStatusHandler) System.Delegate.Combine(onSSLStatus, value); }
      remove { onSSLStatus = (OnSSLStatusHandler) System.Delegate.Remove(onSSLStatus, value); }
    }

    /// <summary>
    /// Notification only; message is passed through unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string remoteAddress, int remotePort, string message)
    {
      if (onSSLStatus == null)
        return;
      SNMPTCPTrapMgrSSLStatusEventArgs e = new SNMPTCPTrapMgrSSLStatusEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._RemoteAddress = remoteAddress;
      e._RemotePort = remotePort;
      e._Message = message;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onSSLStatus, (object) e);
        else
          this.onSSLStatus(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
    }
    
    private OnTrapHandler onTrap;
    /// <summary>
    ///  Fired when a SNMP trap packet is received.
    /// </summary>
    [Description("Fired when a SNMP trap packet is received.")]
    public event OnTrapHandler OnTrap
    {
      add { onTrap = (OnTrapHandler) System.Delegate.Combine(onTrap, value); }
      remove { onTrap = (OnTrapHandler) System.Delegate.Remove(onTrap, value); }
    }

    /// <summary>
    /// Notification only: the trap's identifiers, addresses and 64-bit time stamp are passed
    /// through, and nothing is copied back.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTrap(int requestId, int SNMPVersion, string community, string user, int securityLevel, string trapOID, long timeStamp, string agentAddress, string sourceAddress, int sourcePort)
    {
      // With no handler, a received trap produces no args object and no callback here.
      if (onTrap == null)
        return;
      SNMPTCPTrapMgrTrapEventArgs e = new SNMPTCPTrapMgrTrapEventArgs();
      e.Charset = ((Records.ComponentSettings) this.obj).GetCharset();
      e._RequestId = requestId;
      e._SNMPVersion = SNMPVersion;
      e._Community = community;
      e._User = user;
      e._SecurityLevel = securityLevel;
      e._TrapOID = trapOID;
      e._TimeStamp = timeStamp;
      e._AgentAddress = agentAddress;
      e._SourceAddress = sourceAddress;
      e._SourcePort = sourcePort;
      try
      {
        if (this.invoker != null && !object.ReferenceEquals((object) this.invoker, (object) SynchronizationContext.Current))
          this.InvokeEvent((Delegate) this.onTrap, (object) e);
        else
          this.onTrap(this, e);
      }
      catch (Exception ex)
      {
        EngineException ipnException = new EngineException(ex, -1, "An unhandled error occurred in the Trap event handler: " + ex.Message);
        this.ReportEventError(ipnException);
        this.obj.SetPendingError(ipnException);
      }
    }

    
    #endregion
    #region Internal implementation
    

    
    /// <summary>
    /// The session every property and method forwards to. It is created in the constructor and
    /// disposed in MyDispose.
    /// </summary>
    private SnmpV3Session obj;
    /// <summary>
    /// Turns a wrapped handler exception into an Error event, filling ErrorCode and Description
    /// from ce.M() and ce.s(). The handler runs directly on the current thread, not through
    /// InvokeThrough, and the args keep their default charset. An exception from this Error handler
    /// leaves the calling Fire method's catch before SetPendingError runs.
    /// </summary>
    private void ReportEventError(EngineException ce)
    {
      if (onError == null)
        return;
      SNMPTCPTrapMgrErrorEventArgs e = new SNMPTCPTrapMgrErrorEventArgs();
      e._ErrorCode = ce.M();
      e._Description = ce.s();
      onError(this, e);
    }
    /// <summary>
    /// Null by default, which makes every Fire method call its handlers directly on the session's
    /// thread.
    /// </summary>
    private System.Threading.SynchronizationContext invoker;
    /// <summary>
    ///  If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [DefaultValue(null)]
    [Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough
    {
      get { return this.invoker; }
      set { this.invoker = value; }
    }
    /// <summary>
    /// Posts the handler to the target context and then polls until it finishes, which makes the
    /// asynchronous Post act like a blocking Send. The finally block sets finished even if the
    /// handler throws, so the loop always ends. The exception inside the posted callback is kept
    /// and rethrown on this thread.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      // Held for the whole post-and-wait cycle, so only one marshalled dispatch runs at a time per
      // instance. The same object was given to the session in the constructor.
      lock (this.syncObj) {
    	bool finished = false;
    	Exception handlerError = null;
                			// Post is asynchronous, so the state below is captured by the lambda
                			// and read back by this thread afterwards.
                			this.invoker.Post(new System.Threading.SendOrPostCallback((object obj)=> {
					try {
						// DynamicInvoke wraps a handler exception in TargetInvocationException.
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (Exception ex) {
						// Unwrapping gives the caller the handler's own exception, the same one
						// the Fire method's catch would see on the direct path.
						handlerError = ex.InnerException ?? ex;
					} finally {
						// Set in finally, so the wait loop ends whether the handler returned or
						// threw.
						finished = true;
					}
					}), null);
		// The loop re-checks finished after each ThreadWaiter.B call on syncObj with 10.
		while (!finished) {
			ThreadWaiter.B(syncObj, 10);
		}
		// Rethrows on the calling thread, where the Fire method's catch wraps it and records it as
		// a pending error.
		if (handlerError != null) throw handlerError;
      }
    }
    
    /// <summary>
    /// Lock object shared with the session and used by InvokeEvent. Setting SyncRoot does not
    /// reassign this field.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot
    {
      // Reads the session's value through its ComponentSettings view, not the private syncObj
      // field.
      get
      {
        return ((Records.ComponentSettings) obj).GetSyncRoot();
      }
      set
      {
        // Hands the new root to the session only; InvokeEvent keeps locking the object created in
        // the constructor.
        obj.SetSyncRoot(value);
      }
    }
    
    /// <summary>
    /// Stays null on the runtime-key and runtime-context branches of the constructor.
    /// </summary>
    private System.ComponentModel.License lob; // holds the component's license instance

    /// <summary>
    /// Disposes the license first and nulls it, so a second call skips it. obj is not nulled, so a
    /// second call reaches obj.Dispose again.
    /// </summary>
    private void MyDispose()
    {
      if (lob != null) {
    		lob.Dispose();
    		lob = null;
      }
      if (obj != null) obj.Dispose();
    }
    /// <summary>
    /// Component's finalizer calls Dispose(false), so MyDispose runs on both the explicit and the
    /// finalizer paths. The finally block makes sure base.Dispose still removes the component from
    /// its container when MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {        
      try 
      {
  	    	MyDispose();
      }
      finally 
      {
  	    	base.Dispose(disposing);
      }
    }

    #region Properties

    /// <summary>
    ///  Enables or disables data reception.
    /// </summary>
    [Description("Enables or disables data reception.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue(true)]
    [Browsable(false)]
    public bool AcceptData
    {
      // Every property accessor below follows one pattern: call the session, and rethrow
      // EngineException as DraviNixException tagged with the component name. Other exception types
      // pass through unwrapped.
      get
      {
        try
        {
          bool retVal = this.obj.GetAcceptData();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          this.obj.SetAcceptData(value);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    
    /// <summary>
    ///  Indicates whether the component is active.
    /// </summary>
    [Description("Indicates whether the component is active.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue(false)]
    [Browsable(false)]
    public bool Active
    {
      // Reads the session's state.
      get
      {
        try
        {
          bool retVal = this.obj.GetActive();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          // Activation is driven by the session's setter here; unlike Activate, this path does not
          // call RTKCheck.
          this.obj.SetActive(value);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    /// <summary>
    ///  The Engine Id (for SNMPv3).
    /// </summary>
    [Description("The Engine Id (for SNMPv3).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SNMPTCPTrapMgr")]
    [Browsable(false)]
    public byte[] LocalEngineIdB
    {
      // Returns the array the session hands back. The matching setter clones its input before
      // storing it.
      get
      {
        try
        {
          byte[] retVal = this.obj.GetLocalEngineIdB();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          // Cloning stops later changes to the caller's array from reaching the session; null is
          // passed on as null.
          this.obj.SetLocalEngineIdB(value == null ? (byte[]) null : (byte[]) value.Clone());
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    /// <summary>
    ///  The Engine Id (for SNMPv3).
    /// </summary>
    [Description("The Engine Id (for SNMPv3).")]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue("")]
    [Browsable(true)]
    public string LocalEngineId
    {
      // String view of the same engine id bytes, converted by EngineIdCodec with the session
      // charset. Reading and setting it changes the same state as LocalEngineIdB.
      get
      {
        try
        {
          string retVal = Records.EngineIdCodec.BytesToString(this.obj.GetLocalEngineIdB(), ((Records.ComponentSettings) this.obj).GetCharset());
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          // Converts with the session's current charset, so changing the charset between a set and
          // a get can change the string read back.
          this.obj.SetLocalEngineIdB(Records.EngineIdCodec.StringToBytes(value, ((Records.ComponentSettings) this.obj).GetCharset()));
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }

    /// <summary>
    /// Stores the range of value that ByteArrayHelper.CopyRange returns for offset and length,
    /// letting callers pass part of a larger buffer.
    /// </summary>
    public void SetLocalEngineId(byte[] value, int offset, int length)
    {
      try
      {
        this.obj.SetLocalEngineIdB(Records.ByteArrayHelper.CopyRange(value, offset, length));
      }
      catch (EngineException exception)
      {
        throw new DraviNixException(exception, "SNMPTCPTrapMgr");
      }
    }
    /// <summary>
    ///  The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
    /// </summary>
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue("")]
    [Browsable(true)]
    public string LocalHost
    {
      get
      {
        try
        {
          string retVal = this.obj.GetLocalHost();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          this.obj.SetLocalHost(value);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    /// <summary>
    ///  The port in the local host where the component is bound to.
    /// </summary>
    [Description("The port in the local host where the component is bound to.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue(162)]
    [Browsable(true)]
    public int LocalPort
    {
      // Starts at 162, set in the constructor.
      get
      {
        try
        {
          int retVal = this.obj.GetLocalPort();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          this.obj.SetLocalPort(value);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    /// <summary>
    ///  The objects in the current request.
    /// </summary>
    [Description("The objects in the current request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SNMPTCPTrapMgr")]
    [Browsable(true)]
    public SNMPObjectList Objects
    {
      // Builds a new SNMPObjectList wrapper on each read. There is no setter; Content visibility
      // tells the designer to serialize the list's contents instead.
      get
      {
        try
        {
          SNMPObjectList retVal = new SNMPObjectList(this.obj.GetObjects(), false);
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    /// <summary>
    ///  The request-id to mark outgoing packets with.
    /// </summary>
    [Description("The request-id to mark outgoing packets with.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue(1)]
    [Browsable(false)]
    public int RequestId
    {
      get
      {
        try
        {
          int retVal = this.obj.GetRequestId();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          this.obj.SetRequestId(value);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    /// <summary>
    ///  If set to True, the server asks the client(s) for a certificate.
    /// </summary>
    [Description("If set to True, the server asks the client(s) for a certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool SSLAuthenticateClients
    {
      // Starts false, set in the constructor.
      get
      {
        try
        {
          bool retVal = this.obj.GetSSLAuthenticateClients();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          this.obj.SetSSLAuthenticateClients(value);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    /// <summary>
    ///  The certificate to be used during Secure Sockets Layer (SSL) negotiation.
    /// </summary>
    [Description("The certificate to be used during Secure Sockets Layer (SSL) negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("SNMPTCPTrapMgr")]
    [Browsable(true)]
    [Editor("nsoftware.DraviNix.CertificateUITypeEditor", typeof(System.Drawing.Design.UITypeEditor))]
    public Certificate SSLCert
    {
      // A new Certificate wrapper is built on each read, so two reads return different objects; a
      // null session certificate reads as null.
      get
      {
        try
        {
          Records.Certificate2 retVal = this.obj.GetSSLCert();
          return retVal != null ? new Certificate(retVal) : null;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          // Unwraps to the session's certificate type; null clears it.
          this.obj.SetSSLCert(value != null ? value.Unwrap() : null);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }

        /// <summary>
        /// Designer convention: SSLCert is serialized only when one is set. It reads through the
        /// getter, so a session error surfaces here as DraviNixException.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
            return SSLCert != null;
        }
        /// <summary>
    ///  Whether TLS/SSL is enabled.
    /// </summary>
    [Description("Whether TLS/SSL is enabled.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("SNMPTCPTrapMgr")]
    [DefaultValue(false)]
    [Browsable(false)]
    public bool SSLEnabled
    {
      get
      {
        try
        {
          bool retVal = this.obj.Jw();
          return retVal;
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
      set
      {
        try
        {
          this.obj.aG(value);
        }
        catch (EngineException exception)
        {
          throw new DraviNixException(exception, "SNMPTCPTrapMgr");
        }
      }
    }
    #endregion
    #region Methods

    /// <summary>
    /// Answers a few keys locally, before RTKCheck and without the session. The exact,
    /// case-sensitive names are NodeID, BuildInfo, MajorVersion and LicenseInfo, plus the
    /// SetEditionAndPlat= prefix. Every other string goes to the session after RTKCheck. A null
    /// argument passes the equality tests and then throws NullReferenceException at the
    /// SetEditionAndPlat StartsWith call.
    /// </summary>
    public string Config(string configurationString)
    {
      if (configurationString == "NodeID")
        return Records.NodeIdProvider.K();
      if (configurationString == "BuildInfo")
        return "24.0.9149";
      if (configurationString == "MajorVersion")
        return "24";
      // Reports on the current rtk field without reading RuntimeLicense, so it does not trigger
      // the getter's lazy lookup.
      if (configurationString == "LicenseInfo")
        return Records.LicenseHelper.A(76, typeof (SNMPTCPTrapMgr), this.rtk, "");
      // Ordinal-style invariant comparison, so the prefix must match exactly in case.
      if (configurationString.StartsWith("SetEditionAndPlat=", StringComparison.InvariantCulture))
      {
        // "SetEditionAndPlat=" is 18 characters, so "SetEditionAndPlat=XY" passes "XY" to
        // LicenseHelper.X; an empty suffix passes "".
        Records.LicenseHelper.X(configurationString.Substring("SetEditionAndPlat=".Length));
        return "";
      }
			// The prefix test trims and ignores case using the current culture, but the '=' test
			// uses the untrimmed string and needs '=' after index 0. "usefipscompliantapi=true"
			// matches. After LicenseHelper.r runs, the string still goes on to the session below.
			if (configurationString != null && configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
  			  Records.LicenseHelper.r(rtk);
			}
      // Placed after the locally answered keys, so those work without a successful key check.
      RTKCheck(); 
      string returnValue;
      try
      {
        // The session interprets every remaining string and returns the result unchanged.
        returnValue = this.obj.Config(configurationString);
      }
      catch (EngineException e1)
      {
                throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
      return returnValue;
    }


    /// <summary>
    ///  Activates the component so that it starts listening for traps.
    /// </summary>
    public void Activate()
    {
	// Checks the key before the session's lifecycle Activate is called through the AgentLifecycle
	// view.
	RTKCheck();
						try
      {
        ((Records.AgentLifecycle) this.obj).Activate();
      }
      catch (EngineException e1)
      {
                throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Adds an SNMP engine.
    /// </summary>
    public void AddEngine(byte[] engineId, int engineBoots, int engineTime)
    {
      // The engine id, boots and time are passed to the session unchanged; no copy of engineId is
      // made here.
      RTKCheck();
      try
      {
        this.obj.DoAddEngine(engineId, engineBoots, engineTime);
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Adds an SNMP user.
    /// </summary>
    public void AddUser(string user, byte[] engineId, int authenticationProtocol, string authenticationPassword, int encryptionAlgorithm, string encryptionPassword)
    {
      // Passes the protocol and algorithm numbers and both passwords straight to the session.
      RTKCheck();
      try
      {
        this.obj.DoAddUser(user, engineId, authenticationProtocol, authenticationPassword, encryptionAlgorithm, encryptionPassword);
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Clears the engine and user cache.
    /// </summary>
    public void ClearCache()
    {
      // Clears the session's engine and user cache.
      RTKCheck();
      try
      {
        this.obj.ClearCache();
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Deactivates the component so that it stops listening for traps.
    /// </summary>
    public void Deactivate()
    {
			// Mirror of Activate: key check, then the session's lifecycle Deactivate.
			RTKCheck();
			try
      {
        ((Records.AgentLifecycle) this.obj).Deactivate();
      }
      catch (EngineException e1)
      {
                throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Processes events from the internal message queue.
    /// </summary>
    public void DoEvents()
    {
      // Lets the session process its queued events; any Fire methods that result run on the
      // calling thread, unless they are marshalled through InvokeThrough.
      RTKCheck();
      try
      {
        this.obj.DoEvents();
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Hashes the passwords of all entries in the cache.
    /// </summary>
    public void HashPasswords()
    {
      // Asks the session to hash the passwords held in its cache.
      RTKCheck();
      try
      {
        this.obj.HashPasswords();
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Removes an SNMP engine.
    /// </summary>
    public void RemoveEngine(byte[] engineId)
    {
      // Removal is keyed by the engine id bytes alone.
      RTKCheck();
      try
      {
        this.obj.RemoveEngine(engineId);
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Removes an SNMP user.
    /// </summary>
    public void RemoveUser(string user, byte[] engineId)
    {
      // Removal is keyed by both the user name and the engine id, so the same user under another
      // engine is kept.
      RTKCheck();
      try
      {
        this.obj.RemoveUser(user, engineId);
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Resets the component to an idle state.
    /// </summary>
    public void Reset()
    {
      // Key check first, then the session's reset.
      RTKCheck();
      try
      {
        this.obj.DoReset();
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Fires the CacheEntry event for each entry in the cache.
    /// </summary>
    public void ShowCache()
    {
      // Entries come back through FireCacheEntry, so they reach the application only if
      // OnCacheEntry has handlers.
      RTKCheck();
      try
      {
        this.obj.ShowCache();
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }

    /// <summary>
    ///  Obtains and returns the value of the specified OID from the Objects collection.
    /// </summary>
    public string Value(string OID)
    {
      // Looks up OID through the session and returns its result; session failures surface as
      // DraviNixException.
      RTKCheck();
      try
      {
        string retVal = this.obj.Value(OID);
        return retVal;
      }
      catch (EngineException e1)
      {
        throw new DraviNixException(e1, "SNMPTCPTrapMgr");
      }
    }
    #endregion
    #endregion
  }
  

}
