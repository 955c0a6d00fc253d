using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Configuration;
using System.Threading;
using nsoftware.IPWorks;
using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IPWorks {
	using nsoftware.core.j2cs;
	/// <summary>
	///   The Snmpmgr component is an SNMP manager.
	/// </summary>
	/// <remarks>
	///   <para>The SNMPMgr component receives SNMP requests from SNMP agents it manages. It can also act as the originator of requests. It is a true UDP-only component, and is suitable for any application-level SNMP management.</para>
	///   <para><b>GetRequest, GetNextRequest, SetRequest, and GetBulkRequest</b> are used by managers to request information from one or more agents, hence <i>get</i> and <i>set</i>. A <b>GetResponse</b> may answer a GetRequest, SetRequest, or GetBulkRequest and is sent from agent to manager.</para>
	///   <para>Managed <b>agents</b> respond to requests and deliver trap and inform information via the GetResponse and <b>Trap</b> packet types, respectively. <b>Traps</b> are typically used to indicate events or changes in the managed environment. <b>Informs</b> have the same purpose as traps. They are, however, acknowledged by the receiving manager with a GetResponse PDU. This allows the inform originator to  know that packets where delivered to other managers (previously referred to as subagents).</para>
	///   <para>Managers can also be trap and inform destinations. A typical inform scenario is when an agent has to forward an informable notification to another perhaps unknown manager. This could be several packets with informable notifications to forward.</para>
	///   <para> The component incorporates USM (User based Security Model), VACM (View-based Access Control Model), and EDP (Engine Discovery Process) support while maintaining backward compatibiltiy with SNMPv1 and SNMPv2c. Each Snmpmgr's SNMP security capabilities must be configured according to it's roles and requirements.</para>
	///   <para><b>Note:</b> More information is available in the Sources/Docs directory of the installation.</para>
	///   <para><b>*</b> All chapters referenced below are located in the Sources/Docs folder. For example, Chapters 2, and 7 from SNMP, SNMPv2, SNMPv3, and RMON 1 and 2 are located at ..\SNMPv2_v3 and chapters 18, 20, 21, and 22 are located at ..\SNMPmgr. In addition <b>RFC 2574</b> and <b>RFC 2575</b> are located at ..\SNMPv2_v3.</para>
	///   <para><u>Component Usage and Security Systems</u></para>
	///   <para>This component  has all of the capabilities of previous SNMP components with <b>USM</b> that enables support to secure SNMP configurations according to each device's role in the managed environment. The agent component may be configured to act as a manager on multiple SNMP security configurations, by maintaining multiple instances of the manager component.</para>
	///   <para>To configure a manager or manager's user, the following base pieces of information are required.</para>
	///   <para><u>Common Manager Properties</u></para>
	///   <para>Four major USM categories should be detailed for the secure SNMP component to function appropriately. They should be configured before the manager is used.</para>
	///   <para>Manager Engine Id: A byte sequence that uniquely identifies an SNMP manager.</para>
	///   <para>Timeliness values: Timeliness is used to protect the component from packet replay attacks. The SNMP agent (including this component) prevents a lot of user errors by automatically populating engine id and timeliness values for remote devices in most cases. (See SetRemoteEngineId for more information.)</para>
	///   <para>Device's role: A manager can be 1) a manager of a particular remote subsystem(s), or 2) a manager of local subsystem(s).</para>
	///   <para>One or more authentication/privacy combination protocols: By default managers are authorized send and get packets with the minimum protection methodologies available. However, they may also be configured to receive, or accept and request managed objects with authentication on packets (including digital signing) and also with encryption (privacy). This configuration is accomplished at a per-user level. A user is defined by their username property.</para>
	///   <para>Manager User Properties</para>
	///   <br>
	///   <u>Per User Properties</u><br>
	///   If a user wants to recieve or request packets with encryption (privacy), they most have a privacy key set. Without a privacy key, the manager will transmit and establish authentication on packets but ignore their (encrypted) payload.
	///   <para>Users are differentiated by their</para>
	///   <para>User Name: Name of the user entity who will manage the remote subsystem.</para>
	///   <para>Authentication Password: Password (would be a key (secure)) used in SNMPv3 authentication procedures. This is not to be confused with SNMPv1 or SNMPv2c community string password-security, which is also supported by the component.</para>
	///   <para>Privacy Password (Optional):  The password used with one of the supported authentication protocols to create a certain privacy protocol. This allows the user to be a decrypter of subsystem responses.</para>
	///   <para>Each user MUST have the security level set correctly. This is required so the component knows which parameters(properties) must be set or available in a packet.</para>
	///   
	///  
	///   <para><u>USM SNMP Security</u></para>
	///   <para>User based Security Model (USM) applies to SNMPv3, NoAuthNoPriv SecurityLevel. Security levels are required so the component knows which parameters(properties) must be set or available in a packet.</para>
	///   <para><u>Authentication Protocols Available</u></para>
	///   <para><b>MD5</b></para>
	///   <br>
	///   <b>SHA1</b> 
	/// </remarks>
	[LicenseProvider(typeof(SnmpmgrExtraValues))]
	[DefaultEvent("OnTrap")]
	public class Snmpmgr : System.ComponentModel.Component, ipw61d {
		/// <summary>
		/// The inner engine shared by every property, indexer and send method. The indexers hold
		/// the same reference, so they follow its state.
		/// </summary>
		internal ipw61cj obj;
		License lob = null;
		
		static Object GetHttpContextBase() 
		{
			// Kept in a separate method so that a failure to load System.Web surfaces at the call
			// site in GetHttpContext, where it can be caught.
			object obj = System.Web.HttpContext.Current;
			return obj;
		}
		
		static Object GetHttpContext() {
		try {
			return GetHttpContextBase();
		}
		catch {
			// Any failure, including System.Web being unavailable, is treated as "no web request".
			return null; // ignore if 'System.Web' is not available
		}
	}
		
		static bool FromLocalHostBase() 
{
	Object context = GetHttpContext();
	if (context != null)
	{
		try
		{
			System.Web.HttpContext httpContext = (System.Web.HttpContext)context;
			// Only the first resolved local address is compared. A request from another local
			// interface falls through to the 127.0.0. check.
			String locHostIP = System.Net.Dns.Resolve(System.Net.Dns.GetHostName()).AddressList[0].ToString();
			if (httpContext.Request.UserHostAddress.Equals(locHostIP)) 
			{
				return true;
			}
			else if (httpContext.Request.UserHostAddress.StartsWith("127.0.0."))
			{
				return true;
			}
			
		}
		catch (Exception ex)
		{
			// A lookup or request-access failure counts as not local.
			return false;
		}
	}
	return false;
}
			
		static bool FromLocalHost() {
		try {
			return FromLocalHostBase();
		} catch {
			// Catches failures such as System.Web being missing, which FromLocalHostBase cannot
			// catch itself.
			return false; // ignore if 'System.Web' is not available
		}
	}
	
		
		/// <summary>
		///   Creates a new Snmpmgr instance.
		/// </summary>
		public Snmpmgr() : this(null, null) {
		}
		
		/// <summary>
		///   Creates a new Snmpmgr instance.
		/// </summary>
		public Snmpmgr(System.ComponentModel.IContainer container) : this(container, null) {
		}
		
		/// <summary>
		///   Creates a new Snmpmgr instance.
		/// </summary>
		public Snmpmgr(string initstr) : this(null, initstr) {
		}
		
		/// <summary>
		///   Creates a new Snmpmgr instance.
		/// </summary>
		public Snmpmgr(System.ComponentModel.IContainer container, string initstr) {
			string _initstr = initstr;
			if (container != null) {
				// Registering with the container lets the container dispose this component
				// together with its other components.
				container.Add(this);
			}
			
			
			// Writes the initial engine settings that the DefaultValue attributes below advertise:
			// community "public", local port 162, remote port 161, version 2 and timeout 60.
			// Failures here are swallowed, so construction always continues to the license step.
			try {
				obj = new ipw61cj(this, this);
				// The indexers must be created after obj because each one captures the engine
				// reference at construction time.
				_ObjId = new ObjIdIndexer(obj);
				_ObjType = new ObjTypeIndexer(obj);
				_ObjValue = new ObjValueIndexer(obj);
				_ObjValueB = new ObjValueBIndexer(obj);
				obj.b(ipw61s.a("public"));
				obj.g(new byte[] {  });
				obj.ai(162);
				obj.k(ipw61s.a(""));
				obj.x(0);
				obj.e(new byte[] {  });
				obj.z(0);
				obj.g(ipw61s.a(""));
				obj.aj(161);
				obj.ad(2);
				obj.cn(60);
				obj.c(ipw61s.a(""));
			}
			catch (ipw61c1 e) {
			}
			// An explicit init string takes a separate path and skips the LicenseManager logic
			// entirely.
			if (_initstr != null) {
				ipw61a5.a(64, typeof(Snmpmgr), _initstr);
			}
			else if (!FromLocalHost()) {
				// At runtime inside a web request, validation runs under a substituted license
				// context. The global lock keeps concurrent constructors from interleaving the
				// context swap.
				if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					lock(typeof(LicenseManager)) {
						LicenseContext tempContext = LicenseManager.CurrentContext;
						try {
							LicenseManager.CurrentContext = new ipw61ab();
							LicenseManager.LockContext(licenseManagerLock);
							LicenseManager.Validate(typeof(Snmpmgr), this);
						}
						catch (Exception ex) {
							// A failed validation in this branch is handed to a helper instead of
							// being thrown from the constructor.
							int ret_code_1 = 0;
							ipw61a5.a(64, typeof(Snmpmgr), ref ret_code_1);
						}
						finally {
							LicenseManager.UnlockContext(licenseManagerLock);
							LicenseManager.CurrentContext = tempContext;
						}
					}
				}
				else {
					// Outside web requests, the license object is kept so that MyDispose can
					// release it.
					lob = LicenseManager.Validate(typeof(Snmpmgr), this);
				}
			}
		}
		
		/// <summary>
		/// Releases the license before the engine. lob is nulled so that a second dispose does not
		/// release it twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			obj.Dispose();
		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				// The base dispose always runs, even if releasing the engine throws.
				base.Dispose(disposing);
			}
		}
		
		
		/// <summary>
		/// A single static lock object, because LockContext and UnlockContext must be given the
		/// same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		
		[ParenthesizePropertyName(true), EditorAttribute(typeof(AboutSnmpmgrTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About {
			get { 
				string tmp_ret = "";
				return tmp_ret;
			}
			set { }
		}
		
		/// <summary>
		///   Fired for erroneous and/or malformed messages.
		/// </summary>
		/// <remarks>
		///   This event is fired for SNMP packets that cannot be parsed, contain unsupported features, or that are otherwise defective.
		/// </remarks>
		public delegate void OnBadPacketHandler(object sender, SnmpmgrBadPacketEventArgs e);
		private OnBadPacketHandler onBadPacket;
		/// <summary>
		///   Fired for erroneous and/or malformed messages.
		/// </summary>
		/// <remarks>
		///   This event is fired for SNMP packets that cannot be parsed, contain unsupported features, or that are otherwise defective.
		/// </remarks>
		[Description("Fired for erroneous and/or malformed messages.")]
		public event OnBadPacketHandler OnBadPacket {
			// The synchronized add and remove lock on this instance, which is the same object the
			// dispatchers lock while they wait.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onBadPacket += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onBadPacket -= value; }
		}
		
		/// <summary>
		///   Fired when an SNMPv3 discovery packet is received.
		/// </summary>
		/// <remarks>
		///   This event is fired when the SNMP Manager receives a discovery request.  Users may optionally change the response to the request.  The *Respond* parameter indicates whether the component will generate a response back to the request packet.
		///   
		///   A discovery request is sent from an appliction who is attempting to discover a manager. A typical discovery request is initiated by a command like: snmpget -v3 host:port. The application will start the discovery process before a payload is sent. This is accomplished by sending an empty packet with the reportable flag of the Message Header set and the user and authentication/privacy parameters empty. The discovery response updates snmpget with the manager's authoritative engine boots, engine time, and engine id parameters. If a discovery response is not received by the application, then it will be unable to determine the user capabilities of the manager, and subsequent SET and GET requests to the manager will not be successful as the user defined appliation pamameters will not be considered against the manager's USM configuration.
		/// </remarks>
		public delegate void OnDiscoveryRequestHandler(object sender, SnmpmgrDiscoveryRequestEventArgs e);
		private OnDiscoveryRequestHandler onDiscoveryRequest;
		/// <summary>
		///   Fired when an SNMPv3 discovery packet is received.
		/// </summary>
		/// <remarks>
		///   This event is fired when the SNMP Manager receives a discovery request.  Users may optionally change the response to the request.  The *Respond* parameter indicates whether the component will generate a response back to the request packet.
		///   
		///   A discovery request is sent from an appliction who is attempting to discover a manager. A typical discovery request is initiated by a command like: snmpget -v3 host:port. The application will start the discovery process before a payload is sent. This is accomplished by sending an empty packet with the reportable flag of the Message Header set and the user and authentication/privacy parameters empty. The discovery response updates snmpget with the manager's authoritative engine boots, engine time, and engine id parameters. If a discovery response is not received by the application, then it will be unable to determine the user capabilities of the manager, and subsequent SET and GET requests to the manager will not be successful as the user defined appliation pamameters will not be considered against the manager's USM configuration.
		/// </remarks>
		[Description("Fired when an SNMPv3 discovery packet is received.")]
		public event OnDiscoveryRequestHandler OnDiscoveryRequest {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onDiscoveryRequest += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onDiscoveryRequest -= value; }
		}
		
		/// <summary>
		///   Fired when an SNMPv3 discovery response is received.
		/// </summary>
		/// <remarks>
		///   The component always fires this event when an SNMPv3 response is received from an agent. The contents of the incoming packet are reported in the values of the parameters.
		///   
		///   *Respond* indicates whether or not the component will send a Report back to the agent. On entry to this event, *Respond* is initialized to true, indicating that the component will send a default Report response. The user may both inspect and change this value to stop or start a response at will.
		/// </remarks>
		public delegate void OnDiscoveryResponseHandler(object sender, SnmpmgrDiscoveryResponseEventArgs e);
		private OnDiscoveryResponseHandler onDiscoveryResponse;
		/// <summary>
		///   Fired when an SNMPv3 discovery response is received.
		/// </summary>
		/// <remarks>
		///   The component always fires this event when an SNMPv3 response is received from an agent. The contents of the incoming packet are reported in the values of the parameters.
		///   
		///   *Respond* indicates whether or not the component will send a Report back to the agent. On entry to this event, *Respond* is initialized to true, indicating that the component will send a default Report response. The user may both inspect and change this value to stop or start a response at will.
		/// </remarks>
		[Description("Fired when an SNMPv3 discovery response is received.")]
		public event OnDiscoveryResponseHandler OnDiscoveryResponse {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onDiscoveryResponse += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onDiscoveryResponse -= value; }
		}
		
		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   This event is fired in case of exceptional conditions during the processing of valid SNMP packets. Exceptional conditions are anything that prevents the current packet from being delivered through the rest of the component (e.g., a SubagentNotFound condition), but which do not invalidate the packet completely.
		/// </remarks>
		public delegate void OnErrorHandler(object sender, SnmpmgrErrorEventArgs e);
		private OnErrorHandler onError;
		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   This event is fired in case of exceptional conditions during the processing of valid SNMP packets. Exceptional conditions are anything that prevents the current packet from being delivered through the rest of the component (e.g., a SubagentNotFound condition), but which do not invalidate the packet completely.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onError += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onError -= value; }
		}
		
		/// <summary>
		///   Fired when an InformRequest packet is received.
		/// </summary>
		/// <remarks>
		///   The SNMP Manager component may receive both inbound and outbound informs. An inbound inform originates from an agent from which the manager requested information. This information is being offered so that additional managers can receive this information as well. A typical use is if a notification whose destination is in the local node is received (e.g. in the context of a Request generated locally). This information is being offered to inform additional managers (the original manager has already received this information). 
		///   
		///   An outbound inform is an inform originated by the manager. The EngineId of outbound inform PDUs is the manager's EngineId.  However, the destination device is identified in the SourceAddress parameter. Required USM parameters for outbound informs (EngineBoots, EngineTime, SecurityLevel, User, LocalKeyU) are configured by the application.
		/// </remarks>
		public delegate void OnInformRequestHandler(object sender, SnmpmgrInformRequestEventArgs e);
		private OnInformRequestHandler onInformRequest;
		/// <summary>
		///   Fired when an InformRequest packet is received.
		/// </summary>
		/// <remarks>
		///   The SNMP Manager component may receive both inbound and outbound informs. An inbound inform originates from an agent from which the manager requested information. This information is being offered so that additional managers can receive this information as well. A typical use is if a notification whose destination is in the local node is received (e.g. in the context of a Request generated locally). This information is being offered to inform additional managers (the original manager has already received this information). 
		///   
		///   An outbound inform is an inform originated by the manager. The EngineId of outbound inform PDUs is the manager's EngineId.  However, the destination device is identified in the SourceAddress parameter. Required USM parameters for outbound informs (EngineBoots, EngineTime, SecurityLevel, User, LocalKeyU) are configured by the application.
		/// </remarks>
		[Description("Fired when an InformRequest packet is received.")]
		public event OnInformRequestHandler OnInformRequest {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onInformRequest += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onInformRequest -= value; }
		}
		
		/// <summary>
		///   Fired for every packet sent or received.
		/// </summary>
		/// <remarks>
		///   This one-way event is fired for every packet sent to or received from other agents. It reports only the packet and the direction.
		/// </remarks>
		public delegate void OnPacketTraceHandler(object sender, SnmpmgrPacketTraceEventArgs e);
		private OnPacketTraceHandler onPacketTrace;
		/// <summary>
		///   Fired for every packet sent or received.
		/// </summary>
		/// <remarks>
		///   This one-way event is fired for every packet sent to or received from other agents. It reports only the packet and the direction.
		/// </remarks>
		[Description("Fired for every packet sent or received.")]
		public event OnPacketTraceHandler OnPacketTrace {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onPacketTrace += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onPacketTrace -= value; }
		}
		
		/// <summary>
		///   Fired when a Report packet is received.
		/// </summary>
		/// <remarks>
		///   When the event handler exits, the component uses the information in this packet to update the variables held by the component (generally, by calling *Set*) and to generate a response, if necessary. The *Respond* property indicates whether to generate a response after this event.
		///   
		///   Because errors are normally reported by Response packets, the handling code must inspect the *ErrorStatus* parameter for all Reports to ensure that there is no error reported.
		///   
		///   The application may retry the request in the case of a timeout. It must do so by creating a new request id and issuing a new *Send#Request* method with the *UseDiscoveredValues* property set to True.
		/// </remarks>
		public delegate void OnReportHandler(object sender, SnmpmgrReportEventArgs e);
		private OnReportHandler onReport;
		/// <summary>
		///   Fired when a Report packet is received.
		/// </summary>
		/// <remarks>
		///   When the event handler exits, the component uses the information in this packet to update the variables held by the component (generally, by calling *Set*) and to generate a response, if necessary. The *Respond* property indicates whether to generate a response after this event.
		///   
		///   Because errors are normally reported by Response packets, the handling code must inspect the *ErrorStatus* parameter for all Reports to ensure that there is no error reported.
		///   
		///   The application may retry the request in the case of a timeout. It must do so by creating a new request id and issuing a new *Send#Request* method with the *UseDiscoveredValues* property set to True.
		/// </remarks>
		[Description("Fired when a Report packet is received.")]
		public event OnReportHandler OnReport {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onReport += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onReport -= value; }
		}
		
		/// <summary>
		///   Fired when a GetResponse packet is received.
		/// </summary>
		/// <remarks>
		///   This event is fired for every incoming SNMP packet that represents a Response packet. The incoming packet can be a response to a SEND issued by the component, or an unsolicited response.
		/// </remarks>
		public delegate void OnResponseHandler(object sender, SnmpmgrResponseEventArgs e);
		private OnResponseHandler onResponse;
		/// <summary>
		///   Fired when a GetResponse packet is received.
		/// </summary>
		/// <remarks>
		///   This event is fired for every incoming SNMP packet that represents a Response packet. The incoming packet can be a response to a SEND issued by the component, or an unsolicited response.
		/// </remarks>
		[Description("Fired when a GetResponse packet is received.")]
		public event OnResponseHandler OnResponse {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onResponse += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onResponse -= value; }
		}
		
		/// <summary>
		///   Fired when a SNMP trap packet is received.
		/// </summary>
		/// <remarks>
		///   Every SNMP packet that maps internally to a trap packet fires this event. SNMPv1 traps map directly. SNMPv2c traps are dug out of the variable bindings; the trap OID is expected to be the value of the variable binding labeled snmpTrapOID.0. 
		///   
		///   An SNMPv3
		/// trap is translated into an inform packet internally, if and only if the
		/// </remarks>
		public delegate void OnTrapHandler(object sender, SnmpmgrTrapEventArgs e);
		private OnTrapHandler onTrap;
		/// <summary>
		///   Fired when a SNMP trap packet is received.
		/// </summary>
		/// <remarks>
		///   Every SNMP packet that maps internally to a trap packet fires this event. SNMPv1 traps map directly. SNMPv2c traps are dug out of the variable bindings; the trap OID is expected to be the value of the variable binding labeled snmpTrapOID.0. 
		///   
		///   An SNMPv3
		/// trap is translated into an inform packet internally, if and only if the
		/// </remarks>
		[Description("Fired when a SNMP trap packet is received.")]
		public event OnTrapHandler OnTrap {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { onTrap += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { onTrap -= value; }
		}
		
		
		/// <summary>
		/// BadPacket dispatcher. The report flag travels in a one-element array so the handler's
		/// choice can be returned to the caller.
		/// </summary>
		void ipw61d.a(byte[] packet, ipw61s sourceAddress, int sourcePort, int errorCode, ipw61s errorDescription, bool[] report) {
			// With no subscriber the event args are never built, and report[0] keeps its incoming
			// value.
			if (onBadPacket != null) {
				SnmpmgrBadPacketEventArgs ev = new SnmpmgrBadPacketEventArgs();
				ev._PacketB = packet;
				ev._SourceAddress = ipw61s.a(sourceAddress);
				ev._SourcePort = sourcePort;
				ev._ErrorCode = errorCode;
				ev._ErrorDescription = ipw61s.a(errorDescription);
				ev._Report = report[0];
				try {
					// Across threads the handler is marshalled to the control's thread and this
					// thread blocks until it finishes. Monitor.Wait with a 10 ms timeout releases
					// the lock on this instance while polling, so calls that lock this instance
					// can still run.
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onBadPacket, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						// EndInvoke rethrows any exception from the handler, so it reaches the
						// same catch as a direct call.
						invoker.EndInvoke(iar);
					} else onBadPacket(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					// A handler exception is rethrown wrapped unless the engine's c4() check
					// returns true, in which case it is dropped.
					if (!obj.c4()) throw _ex;
				}
				// Runs even after a suppressed exception, so any change the handler made before
				// failing still applies.
				report[0] = ev._Report;
		}
		}
		
		void ipw61d.a(byte[] engineId, int engineBoots, int engineTime, ipw61s user, int securityLevel, ipw61s sourceAddress, int sourcePort, bool[] respond) {
			if (onDiscoveryRequest != null) {
				SnmpmgrDiscoveryRequestEventArgs ev = new SnmpmgrDiscoveryRequestEventArgs();
				ev._EngineIdB = engineId;
				ev._EngineBoots = engineBoots;
				ev._EngineTime = engineTime;
				ev._User = ipw61s.a(user);
				ev._SecurityLevel = securityLevel;
				ev._SourceAddress = ipw61s.a(sourceAddress);
				ev._SourcePort = sourcePort;
				ev._Respond = respond[0];
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onDiscoveryRequest, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onDiscoveryRequest(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					if (!obj.c4()) throw _ex;
				}
				// Write-back of the handler's decision. It is reached after a suppressed exception
				// too, unlike the dispatchers that return early.
				respond[0] = ev._Respond;
		}
		}
		
		void ipw61d.a(byte[] engineId, int engineBoots, int engineTime, ipw61s user, int securityLevel, ipw61s sourceAddress, int sourcePort) {
			if (onDiscoveryResponse != null) {
				SnmpmgrDiscoveryResponseEventArgs ev = new SnmpmgrDiscoveryResponseEventArgs();
				ev._EngineIdB = engineId;
				ev._EngineBoots = engineBoots;
				ev._EngineTime = engineTime;
				ev._User = ipw61s.a(user);
				ev._SecurityLevel = securityLevel;
				ev._SourceAddress = ipw61s.a(sourceAddress);
				ev._SourcePort = sourcePort;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onDiscoveryResponse, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onDiscoveryResponse(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					// Here a suppressed exception returns at once. There is nothing to copy back,
					// so the result is the same.
					if (!obj.c4()) throw _ex; else return;
				}
		}
		}
		
		void ipw61d.a(int errorCode, ipw61s description) {
			if (onError != null) {
				SnmpmgrErrorEventArgs ev = new SnmpmgrErrorEventArgs();
				ev._ErrorCode = errorCode;
				ev._Description = ipw61s.a(description);
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onError, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onError(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					if (!obj.c4()) throw _ex; else return;
				}
		}
		}
		
		/// <summary>
		/// Inform dispatcher. Error index and status come in as one-element arrays so the handler
		/// can change the reply.
		/// </summary>
		void ipw61d.a(int requestId, int SNMPVersion, ipw61s community, ipw61s user, int securityLevel, ipw61s sourceAddress, int sourcePort, int[] errorIndex, int[] errorStatus, ipw61s errorDescription) {
			if (onInformRequest != null) {
				SnmpmgrInformRequestEventArgs ev = new SnmpmgrInformRequestEventArgs();
				ev._RequestId = requestId;
				ev._SNMPVersion = SNMPVersion;
				ev._Community = ipw61s.a(community);
				ev._User = ipw61s.a(user);
				ev._SecurityLevel = securityLevel;
				ev._SourceAddress = ipw61s.a(sourceAddress);
				ev._SourcePort = sourcePort;
				ev._ErrorIndex = errorIndex[0];
				ev._ErrorStatus = errorStatus[0];
				ev._ErrorDescription = ipw61s.a(errorDescription);
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onInformRequest, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onInformRequest(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					if (!obj.c4()) throw _ex;
				}
				// Both values are written back after the handler, including after a suppressed
				// exception.
				errorIndex[0] = ev._ErrorIndex;
				errorStatus[0] = ev._ErrorStatus;
		}
		}
		
		void ipw61d.a(byte[] packet, int direction, ipw61s packetAddress, int packetPort) {
			if (onPacketTrace != null) {
				SnmpmgrPacketTraceEventArgs ev = new SnmpmgrPacketTraceEventArgs();
				ev._PacketB = packet;
				ev._Direction = direction;
				ev._PacketAddress = ipw61s.a(packetAddress);
				ev._PacketPort = packetPort;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onPacketTrace, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onPacketTrace(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					if (!obj.c4()) throw _ex; else return;
				}
		}
		}
		
		
		/// <summary>
		/// Unlike the other dispatchers, this one is not part of the interface and takes its error
		/// values by value, so handler edits are discarded.
		/// </summary>
		void FireReport(int requestId, int SNMPVersion, ipw61s community, ipw61s user, int securityLevel, ipw61s sourceAddress, int sourcePort, int errorIndex, int errorStatus, ipw61s errorDescription) {
			if (onReport != null) {
				SnmpmgrReportEventArgs ev = new SnmpmgrReportEventArgs();
				ev._RequestId = requestId;
				ev._SNMPVersion = SNMPVersion;
				ev._Community = ipw61s.a(community);
				ev._User = ipw61s.a(user);
				ev._SecurityLevel = securityLevel;
				ev._SourceAddress = ipw61s.a(sourceAddress);
				ev._SourcePort = sourcePort;
				ev._ErrorIndex = errorIndex;
				ev._ErrorStatus = errorStatus;
				ev._ErrorDescription = ipw61s.a(errorDescription);
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onReport, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onReport(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					if (!obj.c4()) throw _ex; else return;
				}
		}
		}
		
		void ipw61d.a(int requestId, int SNMPVersion, ipw61s community, ipw61s user, int securityLevel, ipw61s sourceAddress, int sourcePort, int errorIndex, int errorStatus, ipw61s errorDescription) {
			if (onResponse != null) {
				SnmpmgrResponseEventArgs ev = new SnmpmgrResponseEventArgs();
				ev._RequestId = requestId;
				ev._SNMPVersion = SNMPVersion;
				ev._Community = ipw61s.a(community);
				ev._User = ipw61s.a(user);
				ev._SecurityLevel = securityLevel;
				ev._SourceAddress = ipw61s.a(sourceAddress);
				ev._SourcePort = sourcePort;
				ev._ErrorIndex = errorIndex;
				ev._ErrorStatus = errorStatus;
				ev._ErrorDescription = ipw61s.a(errorDescription);
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onResponse, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onResponse(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					if (!obj.c4()) throw _ex; else return;
				}
		}
		}
		
		void ipw61d.a(int requestId, int SNMPVersion, ipw61s community, ipw61s user, int securityLevel, ipw61s trapOID, int timeStamp, ipw61s sourceAddress, int sourcePort) {
			if (onTrap != null) {
				SnmpmgrTrapEventArgs ev = new SnmpmgrTrapEventArgs();
				ev._RequestId = requestId;
				ev._SNMPVersion = SNMPVersion;
				ev._Community = ipw61s.a(community);
				ev._User = ipw61s.a(user);
				ev._SecurityLevel = securityLevel;
				ev._TrapOID = ipw61s.a(trapOID);
				ev._TimeStamp = timeStamp;
				ev._SourceAddress = ipw61s.a(sourceAddress);
				ev._SourcePort = sourcePort;
				try {
					if (invoker != null && invoker.InvokeRequired) {
						IAsyncResult iar = invoker.BeginInvoke(onTrap, new object[] {this, ev});
						object Lock = this;
						lock (Lock) {
							while (!iar.IsCompleted) Monitor.Wait(Lock, 10);
						}
						invoker.EndInvoke(iar);
					} else onTrap(this, ev);
				} catch (Exception e) {
					ipw61c1 _ex = new ipw61c1(e);
					if (!obj.c4()) throw _ex; else return;
				}
		}
		}
		
		/// <summary>
		/// When null, or when already on the control's thread, events are raised directly on the
		/// calling thread.
		/// </summary>
		System.Windows.Forms.Control invoker;
		/// <summary>
		///   If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough {
			get { 
				System.Windows.Forms.Control tmp_ret = invoker;
				return tmp_ret;
			}
			set { 
				// Takes effect on the next event. There is no check that the control has a handle,
				// and BeginInvoke needs one when called.
				invoker = value;
			}
		}
		
		/// <summary>
		///   Enables or disables data reception.
		/// </summary>
		/// <remarks>
		///   This property controls whether the component accepts data from the network. Setting this value to false stops data reception. Setting this value to true (re)starts data reception.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("Enables or disables data reception.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(true)]
		public bool AcceptData {
			get {
				bool tmp_ret = obj.au();
				return tmp_ret;
			}
			set {
				try {
					((ipw61aj)obj).g(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   Enables or disables sending and receiving of SNMP packets.
		/// </summary>
		/// <remarks>
		///   When this property is set to true, the local UDP port is activated for listening, and can receive packets from network agents. Additionally, the Send# methods can be used to send packets. 
		///   
		///   When this is set to false, the local UDP port becomes inactive and unused. This disables both the sending and the receiving of data through the component.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("Enables or disables sending and receiving of SNMP packets.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(false)]
		public bool Active {
			get {
				bool tmp_ret = obj.bd();
				return tmp_ret;
			}
			set {
				try {
					obj.c(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The authentication protocol used for SNMPv3 packets.
		/// </summary>
		/// <remarks>
		///   This configures the authentication protocol the component will use for signing outgoing packets.
		/// </remarks>
		/// <include file='Snmpmgr.xml' path='params/AuthenticationProtocols/*' />
		[Category("SNMPMgr")]
		[Description("The authentication protocol used for SNMPv3 packets.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(1)]
		public SnmpmgrAuthenticationProtocols AuthenticationProtocol {
			get {
				// The integer from the engine is cast straight to the enum. A value without a
				// named member still passes through unchecked.
				SnmpmgrAuthenticationProtocols tmp_ret = (SnmpmgrAuthenticationProtocols)(obj.q());
				return tmp_ret;
			}
			set {
				try {
					obj.q((int) value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The community string used to authenticate SNMP packets.
		/// </summary>
		/// <remarks>
		///   The Community string is used with SNMPv1/SNMPv2c requests and responses to validate the source of the traffic. For outgoing requests with a SNMPv1/SNMPv2c version it is sent along with the request so that the manager can validate it. For incoming requests, if the SNMP version is SNMPv1/SNMPv2c, then this parameter must contain the correct requisite community string to authenticate the packet or a bad packet event is fired.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The community string used to authenticate SNMP packets.")]
		[Browsable(true)]
		[DefaultValue("public")]
		public string Community {
			get {
				string tmp_ret = ipw61s.a(obj.m());
				return tmp_ret;
			}
			set {
				try {
					obj.b(ipw61s.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   Description of the status code for the last SNMP packet received by the component.
		/// </summary>
		/// <remarks>
		///   This is a printable string describing the status code for the last SNMP packet received by the component. This value is often set along with the <i>ObjValue</i> property to indicate a problem arising from an incoming response or report packet.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("Description of the status code for the last SNMP packet received by the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("0")]
		public string ErrorDescription {
			get {
				string tmp_ret = ipw61s.a(obj.j());
				return tmp_ret;
			}
		}
		

		/// <summary>
		///   Index of the first variable (object) that caused an error from the last SNMP response.
		/// </summary>
		/// <remarks>
		///   This property contains the value of the index of the first variable (object) in the current PDU whose processing by an SNMP agent caused an exception to be returned from the last response received by the component.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("Index of the first variable (object) that caused an error from the last SNMP response.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(0)]
		public int ErrorIndex {
			get {
				int tmp_ret = obj.h();
				return tmp_ret;
			}
		}
		
		/// <summary>
		///   Status code for the last SNMP packet received by the component.
		/// </summary>
		/// <remarks>
		///   This is the status code for the last SNMP packet received by the component. This property may be set along with the <i>ObjValue</i> property to indicate if no such object was found from the last response (Get and GetNext) received by the component, or the values of the objects could not be set (Set) from the agent.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("Status code for the last SNMP packet received by the component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(0)]
		public int ErrorStatus {
			get {
				int tmp_ret = obj.p();
				return tmp_ret;
			}
		}
		
		/// <summary>
		///   The Engine Id of the SNMP Manager.
		/// </summary>
		/// <remarks>
		///   The Engine Id uniquely identifies an SNMPv3 entity of each managed device. The EngineId acts to guarantee the uniqueness of packets that can be authenticated by a USM method. The localEngineId parameter is used as part of the localized key computation of the LocalKeyU property.
		///   
		///   In case a higher level protocol will set this object to the value ""(empty or unset), the value will be set to the default which is a machine readable interpretation of the IPv4 address. On devices with multiple IP addresses, their addresses must be the same which is common or guaranteed by the device. Whether a higher level protocol sets this value correctly needs to be investigated. Another type of a higher level protocol that is not already complete or convenient, the process of sampling and setting the default can be self-implemented by the user
		///   
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The Engine Id of the SNMP Manager.")]
		[Browsable(false)]
		public byte[] LocalEngineIdB {
			get {
				byte[] tmp_ret = obj.i();
				return tmp_ret;
			}
			set {
				try {
					// The byte form and the string form below write the same engine value. The
					// string form converts through ipw61m in both directions.
					obj.g(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The Engine Id of the SNMP Manager.
		/// </summary>
		/// <remarks>
		///   The Engine Id uniquely identifies an SNMPv3 entity of each managed device. The EngineId acts to guarantee the uniqueness of packets that can be authenticated by a USM method. The localEngineId parameter is used as part of the localized key computation of the LocalKeyU property.
		///   
		///   In case a higher level protocol will set this object to the value ""(empty or unset), the value will be set to the default which is a machine readable interpretation of the IPv4 address. On devices with multiple IP addresses, their addresses must be the same which is common or guaranteed by the device. Whether a higher level protocol sets this value correctly needs to be investigated. Another type of a higher level protocol that is not already complete or convenient, the process of sampling and setting the default can be self-implemented by the user
		///   
		/// </remarks>
		[Description("The Engine Id of the SNMP Manager.")]
		[Browsable(true)]
		public string LocalEngineId {
			get {
				string tmp_ret = ipw61m.a(obj.i());
				return tmp_ret;
			}
			set {
				try {
					obj.g(ipw61m.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary />
		public void SetLocalEngineId(byte[] value, int offset, int length) {
			try {
				// Sets the engine ID from a slice of the array, from offset for length bytes.
				// Range checking is left to the engine.
				obj.b(value, offset, length);
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		/// <remarks>
		///   <para>In an Active, listening SNMP application. LocalHost identifies the network interface to be used for inbound/outbound UDP packets. If left unspecified, the component will listen on all network interfaces.</para>
		///   <para>If set after the agent is already active, LocalHost identifies the network interface to be used for outbound packets. Setting the LocalHost after the agent is active will not affect UDP listening, which will continue at the interface specified before setting this property.</para>
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[DefaultValue("")]
		public string LocalHost {
			get {
				string tmp_ret = obj.ao();
				return tmp_ret;
			}
			set {
				try {
					((ipw61aj)obj).c(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The UDP port in the local host where the SNMP Manager is bound to.
		/// </summary>
		/// <remarks>
		///   This property indicates the UDP port for the component to use as the local port binding. The default value for inbound notifications is 162 and this is what should be used for normal operation for the Snmpagent.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The UDP port in the local host where the SNMP Manager is bound to.")]
		[Browsable(true)]
		[DefaultValue(162)]
		public int LocalPort {
			get {
				int tmp_ret = obj.at();
				return tmp_ret;
			}
			set {
				try {
					obj.ai(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   Number of objects in the current request.
		/// </summary>
		/// <remarks>
		///   This property contains the number of objects that are contained in the current request. It is initialized by the number of objects in <see cref="nsoftware.IPWorks.Snmpmgr.ObjId"/> until the number of objects is explicitly set (overridden) by the application.
		///   
		///   This property is useful for GetNextRequests or GetBulkRequests when the number of objects to be returned can be greater than the number of objects in the request (<i>ObjId</i>).
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("Number of objects in the current request.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(0)]
		public int ObjCount {
			get {
				int tmp_ret = obj.ak();
				return tmp_ret;
			}
			set {
				try {
					obj.ac(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		/// A thin view over the engine's OID table. The index is passed through unchecked, and
		/// engine errors are rethrown as DraviNixmgrException.
		/// </summary>
		public class ObjIdIndexer {
		private ipw61cj obj;

		internal ObjIdIndexer(object obj) {
			this.obj = (ipw61cj) obj;
		}
		
		public string this[int index] {
			get {
				try {
					string val = ipw61s.a(obj.aa(index));
					return val;
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
			set {
				try {
					obj.a(index, ipw61s.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		}
		ObjIdIndexer _ObjId;
		/// <summary>
		///   An SNMP object id.
		/// </summary>
		/// <remarks>
		///   This parameter notates the identifier (OID) of an SNMP managed object. It can be set before calling one of the Send methods (<i>SendGetRequest</i>, <i>SendSetRequest</i>, <i>SendInformRequest</i>, <i>SendGetBulkRequest</i>) to specify the objects for which information is to be requested or sent in outgoing SNMP packets.
		///   
		///   In response or inform request packets, this property is set to the last object processed in the PDU being delivered.
		/// </remarks>
		public ObjIdIndexer ObjId {
			get {
				ObjIdIndexer tmp_ret = _ObjId;
				return tmp_ret;
			}
			set {
				// Replacing the indexer does not touch the engine. A null assigned here makes
				// later indexing fail with a null reference.
				_ObjId = value;
			}
		}
		
		public class ObjTypeIndexer {
		private ipw61cj obj;

		internal ObjTypeIndexer(object obj) {
			this.obj = (ipw61cj) obj;
		}
		
		public SnmpmgrObjTypes this[int index] {
			get {
				try {
					SnmpmgrObjTypes val = (SnmpmgrObjTypes)(obj.ab(index));
					return val;
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
			set {
				try {
					obj.c(index, (int) value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		}
		ObjTypeIndexer _ObjType;
		/// <summary>
		///   The type of an SNMP object.
		/// </summary>
		public ObjTypeIndexer ObjType {
			get {
				ObjTypeIndexer tmp_ret = _ObjType;
				return tmp_ret;
			}
			set {
				_ObjType = value;
			}
		}
		

		public class ObjValueBIndexer {
		private ipw61cj obj;

		internal ObjValueBIndexer(object obj) {
			this.obj = (ipw61cj) obj;
		}
		
		public byte[] this[int index] {
			get {
				try {
					byte[] val = obj.w(index);
					return val;
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
			set {
				try {
					obj.a(index, value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		}
		ObjValueBIndexer _ObjValueB;
		/// <remarks>
		///   This property contains the value of the managed object identified by the <i>ObjId</i> property. On an outgoing Set packet, it is the responsibility of the application developer to set this value to a correct value that the attribute being changed takes on (that is, the correct value has to be set before making the change).
		/// </remarks>
		public ObjValueBIndexer ObjValueB {
			get {
				ObjValueBIndexer tmp_ret = _ObjValueB;
				return tmp_ret;
			}
			set {
				_ObjValueB = value;
			}
		}

		/// <summary>
		/// Reads and writes the same engine storage as ObjValueB, converted through ipw61m. Setting
		/// one form is visible through the other.
		/// </summary>
		public class ObjValueIndexer {
		private ipw61cj obj;

		internal ObjValueIndexer(object obj) {
			this.obj = (ipw61cj) obj;
		}
		
		public string this[int index] {
			get {
				try {
					string val = ipw61m.a(obj.w(index));
					return val;
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
			set {
				try {
					obj.a(index, ipw61m.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		}
		ObjValueIndexer _ObjValue;
		/// <remarks>
		///   This property contains the value of the managed object identified by the <i>ObjId</i> property. On an outgoing Set packet, it is the responsibility of the application developer to set this value to a correct value that the attribute being changed takes on (that is, the correct value has to be set before making the change).
		/// </remarks>
		public ObjValueIndexer ObjValue {
			get {
				ObjValueIndexer tmp_ret = _ObjValue;
				return tmp_ret;
			}
			set {
				_ObjValue = value;
			}
		}
		
		/// <summary>
		///   The password used for SNMPv3 authentication.
		/// </summary>
		/// <remarks>
		///   This property and the user property are used to authenticate entities involved in sending and receiving of SNMP SET and GET requests. Attempting to generate a SEND method before running the a Discover() function will result in an error.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The password used for SNMPv3 authentication.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string Password {
			get {
				string tmp_ret = ipw61s.a(obj.l());
				return tmp_ret;
			}
			set {
				try {
					obj.k(ipw61s.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The remote engine boots (SNMPv3).
		/// </summary>
		/// <remarks>
		///   EngineBoots is an USM local variable for each USM entity that records the number of times the SNMP engine has been restarted/reinitialized since the SnmpEngineID was last configured. This parameter counts SNMP engine reboots. It is initialized to 1 on the (true) SNMP engine's first boot.
		///   
		///   This component does not update remote EngineBoots variables. The application must perform this routine based on the status of the security parameters in the incoming packet.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The remote engine boots (SNMPv3).")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int RemoteEngineBoots {
			get {
				int tmp_ret = obj.o();
				return tmp_ret;
			}
			set {
				try {
					obj.x(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The Engine Id of the remote agent.
		/// </summary>
		/// <remarks>
		///   The Engine Id uniquely identifies each managed device for Secure USM. The client application is responsible for establishing the remote engine id used when sending packets.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The Engine Id of the remote agent.")]
		[Browsable(false)]
		public byte[] RemoteEngineIdB {
			get {
				byte[] tmp_ret = obj.v();
				return tmp_ret;
			}
			set {
				try {
					obj.e(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The Engine Id of the remote agent.
		/// </summary>
		/// <remarks>
		///   The Engine Id uniquely identifies each managed device for Secure USM. The client application is responsible for establishing the remote engine id used when sending packets.
		/// </remarks>
		[Description("The Engine Id of the remote agent.")]
		[Browsable(true)]
		public string RemoteEngineId {
			get {
				string tmp_ret = ipw61m.a(obj.v());
				return tmp_ret;
			}
			set {
				try {
					obj.e(ipw61m.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary />
		public void SetRemoteEngineId(byte[] value, int offset, int length) {
			try {
				obj.a(value, offset, length);
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <summary>
		///   The remote engine time (SNMPv3).
		/// </summary>
		/// <remarks>
		///   EngineTime is an USM local variable for each USM entity indicating the number of seconds since the RemoteEngineBoots was last incremented. Manually setting this value requires a high degree of precision, hence this value is highly dynamic and comes with expiration. The component will adjust component/manager's Time value before sending to the agent, and shortly after that will cease to update the value on the device automatically. Hence, an application must monitor the manager request timeout and take steps to update the manager time per Secure SNMP
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The remote engine time (SNMPv3).")]
		[Browsable(true)]
		[DefaultValue(0)]
		public int RemoteEngineTime {
			get {
				int tmp_ret = obj.am();
				return tmp_ret;
			}
			set {
				try {
					obj.z(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The address of the remote host.  Domain names are resolved to IP addresses.
		/// </summary>
		/// <remarks>
		///   This and the RemotePort properties specify the remote agent's destination address and port that <i>Send#Request</i> and <i>Send#Response</i> methods' packets are routed to. Domain names are resolved to IP addresses.
		///   
		///   For Outbound InformRequests, this parameter contains the address of the device the manager is sending the inform to.
		///   
		///   For Inbound InformRequests, this parameter always returns the value one set into the component's RemoteHost property. It does not reflect the source IP address of any particular incoming inform packet.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The address of the remote host.  Domain names are resolved to IP addresses.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string RemoteHost {
			get {
				string tmp_ret = obj.a1();
				return tmp_ret;
			}
			set {
				try {
					// Uses the same engine setter name, g, as LocalEngineIdB, but with a
					// string-typed argument, so overload resolution picks a different setting.
					obj.g(ipw61s.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The UDP port where the remote SNMP agent is listening.
		/// </summary>
		/// <remarks>
		///   This property is the remote agent's UDP port that <i>Send#Request</i> and <i>Send#Response</i> methods' packets are sent to.
		///   
		///   For Outbound InformRequest packets, this parameter contains the port of the device the manager is sending the inform to.
		///   
		///   For Inbound InformRequest packets, this parameter always returns the port one set into the component's RemotePort property. It does not reflect the source IP port of any particular incoming inform packet.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The UDP port where the remote SNMP agent is listening.")]
		[Browsable(true)]
		[DefaultValue(161)]
		public int RemotePort {
			get {
				int tmp_ret = obj.aq();
				return tmp_ret;
			}
			set {
				try {
					obj.aj(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The request-id to mark outgoing packets with.
		/// </summary>
		/// <remarks>
		///   The id of the current request. This ID is marked on outgoing request and response packets and is used to match responses with requests. In received packets, it is initialized with the Request Id from the incoming packet.
		///   
		///   It is up to the application developer to increment this value after each request. If the agent detects that the request id is lower than the last outgoing request id then it will fire a badpacket event for the communication.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The request-id to mark outgoing packets with.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(1)]
		public int RequestId {
			get {
				int tmp_ret = obj.aa();
				return tmp_ret;
			}
			set {
				try {
					obj.o(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   Version of SNMP used for outgoing requests.
		/// </summary>
		/// <remarks>
		///   Contains the SNMP version to mark outgoing packets with. The component currently supports SNMPv1 (0), SNMPv2c (1), and SNMPv3 (3). When a packet is received, this property is set to the version of the incoming packet. Packets with versions other than one of these three will generate a BadPacket event.
		///   
		///   Note: By default the component marks outgoing packets with the agent's preferred version, which is SNMPv3. To change this to send SNMPv1 or SNMPv2c packets, the application should set this property to 0 or 1 respectively. To send SNMPv3 messages with a security level of no authentication, no privacy, the Authentication and Privacy Passwords must be blank.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("Version of SNMP used for outgoing requests.")]
		[Browsable(true)]
		[DefaultValue(2)]
		public SnmpmgrSNMPVersions SNMPVersion {
			get {
				SnmpmgrSNMPVersions tmp_ret = (SnmpmgrSNMPVersions)(obj.w());
				return tmp_ret;
			}
			set {
				try {
					// The default passed to ad in the constructor is 2, matching the DefaultValue
					// attribute.
					obj.ad((int) value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   A timeout for the component. This is the maximum number of seconds that the component will wait for a request. Set to 0 if no timeout is desired.
		/// </summary>
		/// <remarks>
		///   This property controls the maximum period for inactivity of the component. The timer is held at 0 while a request has just been sent.  It starts when a request has not been received from a device following a send.  If no requests are received from the device and the timeout has elapsed since the last received request, the Timeout event will fire and the component will cancel the blocking method.  
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("A timeout for the component.")]
		[Browsable(true)]
		[DefaultValue(60)]
		public int Timeout {
			get {
				int tmp_ret = obj.co();
				return tmp_ret;
			}
			set {
				try {
					obj.cn(value);
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		/// <summary>
		///   The user name used for SNMPv3 authentication.
		/// </summary>
		/// <remarks>
		///   This property applies only to SNMPv3 packets. It controls the static user name of the SNMP manager. It is used to authenticate the manager to incoming SNMP agents. It is used as a SecurityName and can be used optionally for sending to remote agents and managers. The user may be configured on a per-agent or global basis.
		/// </remarks>
		[Category("SNMPMgr")]
		[Description("The user name used for SNMPv3 authentication.")]
		[Browsable(true)]
		[DefaultValue("")]
		public string User {
			get {
				string tmp_ret = ipw61s.a(obj.y());
				return tmp_ret;
			}
			set {
				try {
					obj.c(ipw61s.a(value));
				}
				catch (ipw61c1 e) {
					throw new DraviNixmgrException(e);
				}
			}
		}
		
		
		
		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		/// <remarks>
		///   <p>See <see cref="nsoftware.IPWorks.Snmpmgr.Config"/> for more information.</p>
		/// </remarks>
		public string Config(string configurationString) {
			try {
				// The argument and the result both pass through ipw61s conversion. Errors surface
				// as DraviNixmgrException like every other call here.
				return ipw61s.a(obj.bk(ipw61s.a(configurationString)));
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}

		/// <summary>
		///   Discovers a manager.
		/// </summary>
		/// <remarks>
		///   This method sends a discovery request to the manager. If the OnReport event is not fired to handle the response to this Discovery, then the RemoteEngineBoots, RemoteEngineTime, and RemoteEngineId will not be updated correctly by the component.
		/// </remarks>
		public void Discover() {
			try {
				// Discovery results arrive through the events. The engine values named in the
				// remarks are only updated when those events are handled.
				obj.ai();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <summary>
		///   This method processes events from the internal message queue.
		/// </summary>
		/// <remarks>
		///   This method causes the internal message queue (where messages from the host operating system are stored) to be processed. This method has no effect when AcceptData is false.
		///   
		///   When an application calls DoEvents, the component processes any host operating system messages that are in the queue (such as data available messages). This method should be called frequently to prevent data loss and keep the application responsive.  Note that this method has a different purpose than the ProcessMessages method, which is used to process blocking component methods running in Async mode.
		/// </remarks>
		public void DoEvents() {
			try {
				obj.cx();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <summary>
		///   This method interrupts the currently blocking method.
		/// </summary>
		/// <remarks>
		///   This method interrupts the component's currently-blocking method, allowing control to return to the caller program before the time-out period has elapsed.
		///   
		///    If the component is not blocking, this method simply returns without taking any action.
		/// </remarks>
		public void Interrupt() {
			try {
				obj.r();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <summary>
		///   Resets the component to its initial state.
		/// </summary>
		/// <remarks>
		///   This method resets many of the manager agent's properties to their default values.
		///   
		///   It is recommended that users call this method after they are finished using the component in order to return the component to its initial state. Doing this will return the agent to a default configuration so that it may be reused for a later request.
		/// </remarks>
		public void Reset() {
			try {
				obj.u();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <remarks>
		///   This method sends a GetBulkRequest to the host as configured by the component's RemoteHost and RemotePort properties.
		/// </remarks>
		public void SendGetBulkRequest(int nonRepeaters, int maxRepetitions) {
			try {
				// Both counts are forwarded unchecked. Validation, if any, happens in the engine.
				obj.b(nonRepeaters, maxRepetitions);
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <remarks>
		///   This method sends a GetNextRequest to the host as configured by the component's RemoteHost and RemotePort properties.
		/// </remarks>
		public void SendGetNextRequest() {
			try {
				obj.n();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <remarks>
		///   This method sends a GetRequest to the host as configured by the component's *RemoteHost* and *RemotePort* properties.
		/// </remarks>
		public void SendGetRequest() {
			try {
				obj.e();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <remarks>
		///   This method sends an Inform Request packet to the host configured by the component's *RemoteHost* and *RemotePort* properties. Inform Requests are similar to Traps, with the addition of mandatory response. Upon success, the component returns a Response event for the packet. Otherwise, upon failure, the component returns a Report event with the Status parameter to indicate the failure. An *OnError* event can also be received.
		/// </remarks>
		public void SendInformRequest() {
			try {
				obj.ac();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		

		/// <remarks>
		///   This method sends a SetRequest to the host configured by the component's RemoteHost and RemotePort properties.
		/// </remarks>
		public void SendSetRequest() {
			try {
				obj.al();
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
		/// <summary>
		///   Returns the corresponding value of an object identifier.
		/// </summary>
		/// <remarks>
		///   This method provides easy access to object identifiers by automatically finding the correct index of each object for the values pair in the internal arrays of the component.
		///   
		///   Using this methods allows applications to unambiguously designate which properties that will be applied to a set (or get) packet.
		/// </remarks>
		public string Value(string OID) {
			try {
				// Looks the OID up in the engine's object table and returns the matching value as
				// a string.
				return ipw61s.a(obj.e(ipw61s.a(OID)));
			}
			catch (ipw61c1 e) {
				throw new DraviNixmgrException(e);
			}
		}
		
	}
}
