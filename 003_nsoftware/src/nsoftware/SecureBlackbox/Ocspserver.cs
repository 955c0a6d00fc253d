/*
 * Wraps an OCSP responder as a component that can be used in a forms designer, passing every
 * property and method through to an inner sbx220w.Ocspserver held in obj and rethrowing the inner
 * exception type as this library's public exception types. The constructor first applies default
 * settings and then settles licensing by one of four paths. Each public method then registers the
 * runtime key once, guarded by rtk_pass, before it forwards the call. The inner server calls back
 * into the public Fire methods. Each Fire method builds an event-args object, runs the matching
 * handler either inline or marshaled through InvokeThrough while holding syncObj, and copies the
 * handler's answers back through single-element arrays. Handler exceptions never leave a Fire
 * method: they are reported to any OnError subscribers and then handed to the inner server as its
 * delivered exception.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime;
using System.Threading;
using System.Windows.Forms;
using System.Security.Permissions;


using sbx220w = nsoftware.async.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	///   A server-side OCSP implementation.
	/// </summary>
	/// <remarks>
	///   The Ocspserver component helps implement a fully functional OCSP (Online Certificate Status Protocol) server.
	/// 
	///   <i>Usage</i>
	/// 
	///   To use Ocspserver, assign appropriate values to the BadEntries and GoodEntries collections to define the 
	///   set of good (i.e. available) and bad (i.e. revoked) certificates, then assign the CA certificate to the 
	///   CACertificate property. Set the Port, Host (which should be "127.0.0.1" or "localhost" in most cases), and 
	///   Endpoint to control the server's endpoint - at this endpoint, OCSP requests should be posted. Then, assign 
	///   an appropriate certificate to the SigningCertificate property, specify a suitable set of TLS certificates 
	///   via ServerCertificates, and proceed with the configuration like it is usually done for OCSP.
	/// 
	///   <i>Debugging</i>
	/// 
	///   For debugging purposes, the component raises OnNotification events. Register a handler for this event, 
	///   and you'll be able to see the underlying protocol flow of your program.
	/// </remarks>
	[DefaultEvent("OnTLSShutdown")]
	[LicenseProvider(typeof(OcspserverExtraValues))]
	public class Ocspserver : Component, IDisposable, sbx220w.ComponentImpl
	{
		/// <summary>
		/// The inner server that every property, method and callback goes through. It is created
		/// with this wrapper, which implements sbx220w.ComponentImpl, and with the shared syncObj.
		/// It is never reassigned after construction, so every member below assumes it exists.
		/// </summary>
		private sbx220w.Ocspserver obj;

		/// <summary>
		/// The lock object passed to obj at construction. Fire methods hold it for the whole time a
		/// marshaled handler runs, and they pass it to Const.check while they wait for completion.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// The cached runtime key. It is filled by the constructor's rtk argument or by the
		/// RuntimeLicense accessors, and it is what the method guards pass to Utils.SetPrivateKey.
		/// It stays null until one of these supplies a value.
		/// </summary>
		private string rtk;

		/* license stuff */
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// The License returned by LicenseManager.Validate, assigned only on the constructor's last
		/// path. MyDispose disposes it and clears it. It stays null on the other three licensing
		/// paths.
		/// </summary>
		private License lob;

		/// <summary>
		/// These are the backing delegates for the public events, one field per event. The explicit
		/// event accessors combine and remove handlers on them. A null field means the event has no
		/// subscriber, and the matching Fire method then returns without building any event
		/// arguments.
		/// </summary>
		private OnSupercoreInterceptHandler ale;
		private OnAcceptHandler alf;
		private OnAuthAttemptHandler alg;
		private OnConnectHandler alh;
		private OnDisconnectHandler ali;
		private OnErrorHandler alj;
		private OnExternalSignHandler alk;
		private OnNotificationHandler all;
		private OnStatusRequestHandler alm;
		private OnTLSCertValidateHandler aln;
		private OnTLSEstablishedHandler alo;
		private OnTLSPSKHandler alp;
		private OnTLSShutdownHandler alq;

		/// <summary>
		/// The control stored by InvokeThrough. When it is non-null and its InvokeRequired is true,
		/// Fire methods run handlers on the control's thread instead of the calling thread.
		/// </summary>
		private Control invoker = null;

		// Used to avoid repeated calls to the obj.config (RuntimeLicense)
		private bool rtk_pass = false;

#pragma warning disable 1591

		/// <summary>
		/// A private static slot that GetHttpContext checks first, before it falls back to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns null on every call, so GetHttpContext yields null whenever httpCtx is also null.
		/// </summary>
		private static object GetHttpContextBase()
		{
			object b = null;
			return b;
		}

		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise the GetHttpContextBase result. Any
		/// exception becomes null. The constructor takes its web-context licensing branch only when
		/// this result is non-null.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch
			{
				return null;
			}
		}

#pragma warning restore 1591

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Ocspserver"]/*' />
		public Ocspserver() : this((IContainer) null, (string) null) {}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Ocspserver1"]/*' />
		public Ocspserver(string rtk) : this((IContainer) null, rtk) {}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Ocspserver2"]/*' />
		public Ocspserver(IContainer container) : this(container, (string) null) {}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Ocspserver3"]/*' />
		public Ocspserver(IContainer container, string rtk)
		{
			// Adding the component to the container lets the container's own disposal reach
			// Dispose(bool) and, through it, MyDispose.
			if (container != null) container.Add(this);
			// Static license setup on the inner type runs before this instance's inner server is
			// created.
			sbx220w.Ocspserver.ApplyLicense();
			try
			{
				syncObj = new object();
				// The inner server receives this wrapper and syncObj, so its callbacks land on the
				// Fire methods below and both sides refer to the same lock object.
				obj = new sbx220w.Ocspserver(this, syncObj);
				// These defaults match the DefaultValue attributes on the corresponding
				// properties, for example AuthDigestExpire 20, Port 80 and UpdatePeriod 86400. As
				// a result, the designer sees a new instance as unchanged and writes none of these
				// values out. If any setter throws, the catch below swallows the error and every
				// later default in this block is skipped.
				obj.set_AuthBasic(false);
				obj.set_AuthDigest(false);
				obj.set_AuthDigestExpire(20);
				obj.set_AuthRealm("SecureBlackbox");
				obj.set_ClientAuth(0);
				obj.set_Endpoint("/");
				obj.set_FIPSMode(false);
				obj.set_Host("");
				obj.set_Port(80);
				obj.set_PortRangeFrom(0);
				obj.set_PortRangeTo(0);
				obj.set_UpdatePeriod(86400);
				obj.set_WebsiteName("SecureBlackbox");
			}
			catch (sbx220w.IPWorksSBlackboxException) {}
			
			// Licensing precedence is as follows. A runtime license already registered on the
			// inner type wins. Next comes an explicit rtk argument. Next comes a silent validation
			// when a web context exists at runtime. Last comes standard LicenseManager validation.
			if (sbx220w.Ocspserver.RuntimeLicenseSet())
			{
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				// The key is cached, registered through Utils.SetPrivateKey and applied to the
				// inner type. rtk_pass is set so that later method calls skip registering it
				// again.
				this.rtk = rtk;
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
				sbx220w.Ocspserver.SetRuntimeLicense(rtk);
			}
			else if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
			{
				// licenseTaken records whether Monitor.Enter actually acquired the lock, so the
				// outer finally calls Monitor.Exit only when the lock is held.
				bool licenseTaken = false;
				try
				{
					// Locking on typeof(LicenseManager) serializes threads through this block,
					// because the block temporarily replaces the process-wide
					// LicenseManager.CurrentContext.
					Monitor.Enter (typeof(LicenseManager), ref licenseTaken);
					// The current context is saved so the inner finally can put it back whether
					// validation succeeds or fails.
					LicenseContext licenseContextSaved = LicenseManager.CurrentContext;
					try
					{
						// An InvalidLicenseContext is installed and then locked, so other code
						// cannot change CurrentContext during the call. Validate runs and its
						// result is discarded. Any exception is swallowed, so this branch never
						// fails construction and leaves lob null.
						LicenseManager.CurrentContext = new sbx220w.InvalidLicenseContext();
						LicenseManager.LockContext(Ocspserver.licenseManagerLock);
						LicenseManager.Validate(typeof(Ocspserver), this);
					}
					catch (System.Exception) {}
					finally
					{
						// The context is unlocked before the saved context is restored, because
						// LicenseManager rejects setting CurrentContext while a context lock is
						// held.
						LicenseManager.UnlockContext (Ocspserver.licenseManagerLock);
						LicenseManager.CurrentContext = licenseContextSaved;
					}
				}
				finally
				{
					if (licenseTaken == true)
						Monitor.Exit (typeof(LicenseManager));
				}
			}
			else
			{
			// On the default path, Validate either returns a License, which is kept in lob for
			// disposal, or throws a LicenseException. If it throws, construction fails and no
			// instance reaches the caller.
			lob = LicenseManager.Validate(typeof(Ocspserver), this);
			}
		}

		/// <summary>
		/// Releases the license before the inner server. lob is set to null so a repeated call
		/// skips it. obj is not cleared, so every call reaches obj.Dispose.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}

			if (obj != null) obj.Dispose();
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.RuntimeLicense"]/*' />
		[DefaultValue("")]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]
		public string RuntimeLicense
		{
			get
			{
				// A cached non-empty key is returned immediately without calling into the inner
				// library.
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					// st is needed only as the ref argument of GetPrivateKey; its value after the
					// call is not read.
					var st = 0;
					// If the lookup throws, the exception is swallowed and rtk keeps its earlier
					// null or empty value.
					rtk = (string) sbx220w.Utils.GetPrivateKey(915, typeof(Ocspserver), ref st);
				}
				catch (System.Exception) {}
				// A key recovered here is applied to the inner type, so simply reading this
				// property activates the stored runtime license.
				if (!string.IsNullOrEmpty(rtk))
				{
					sbx220w.Ocspserver.SetRuntimeLicense(rtk);
				}
				// Callers never get null back; a missing key reads as an empty string.
				return rtk != null ? rtk : "";
			}
			set
			{
				// The literal "-" is a reset marker: it clears the cached key and registers an
				// empty runtime license. A null or empty value is ignored entirely, and the
				// current key stays in effect.
				if (value == "-")
				{
					rtk = null;
					sbx220w.Ocspserver.SetRuntimeLicense("");
				}
				else if (value != null && value.Length > 0)
				{
					rtk = value;
					sbx220w.Ocspserver.SetRuntimeLicense(rtk);
				}
			}
		}

#pragma warning disable 1591

		/// <summary>
		/// MyDispose runs inside try so that base.Dispose still executes even if releasing the
		/// license or the inner server throws. base.Dispose removes the component from its
		/// container and raises Disposed. The disposing flag is forwarded to the base class only.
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
#pragma warning restore 1591

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.About"]/*' />
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.componentmaker.example")]
		[ParenthesizePropertyName(true)]
		[Editor(typeof(AboutOcspserverTypeEditor), typeof(UITypeEditor))]
		public string About
		{
			get
			{
				// The getter returns a fixed build string. The setter below discards any value, so
				// the property is informational and survives designer round-trips unchanged.
				return "SecureBlackbox 2022 [Build 8874]";
			}
			set
			{}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnSupercoreInterceptHandler"]/*' />
		public delegate void OnSupercoreInterceptHandler(object sender, OcspserverSupercoreInterceptEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnSupercoreIntercept"]/*' />
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept
		{
			// Each event uses explicit accessors over a private field. Delegate.Combine appends a
			// subscriber. Delegate.Remove drops the last matching subscriber, returns null after
			// the final removal, and leaves the field unchanged if the handler was never added.
			add { ale = (OnSupercoreInterceptHandler)System.Delegate.Combine(ale, value); }
			remove { ale = (OnSupercoreInterceptHandler)System.Delegate.Remove(ale, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnAcceptHandler"]/*' />
		public delegate void OnAcceptHandler(object sender, OcspserverAcceptEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnAccept"]/*' />
		[Description("Reports an incoming connection.")]
		public event OnAcceptHandler OnAccept
		{
			// Without a subscriber, FireAccept leaves the inner server's accept flag exactly as it
			// arrived.
			add { alf = (OnAcceptHandler)System.Delegate.Combine(alf, value); }
			remove { alf = (OnAcceptHandler)System.Delegate.Remove(alf, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnAuthAttemptHandler"]/*' />
		public delegate void OnAuthAttemptHandler(object sender, OcspserverAuthAttemptEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnAuthAttempt"]/*' />
		[Description("Fires when a connected client makes an authentication attempt.")]
		public event OnAuthAttemptHandler OnAuthAttempt
		{
			// Without a subscriber, FireAuthAttempt returns without touching allow[0], so the
			// inner server's own value decides the attempt.
			add { alg = (OnAuthAttemptHandler)System.Delegate.Combine(alg, value); }
			remove { alg = (OnAuthAttemptHandler)System.Delegate.Remove(alg, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnConnectHandler"]/*' />
		public delegate void OnConnectHandler(object sender, OcspserverConnectEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnConnect"]/*' />
		[Description("Reports an accepted connection.")]
		public event OnConnectHandler OnConnect
		{
			add { alh = (OnConnectHandler)System.Delegate.Combine(alh, value); }
			remove { alh = (OnConnectHandler)System.Delegate.Remove(alh, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnDisconnectHandler"]/*' />
		public delegate void OnDisconnectHandler(object sender, OcspserverDisconnectEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnDisconnect"]/*' />
		[Description("Fires to report a disconnected client.")]
		public event OnDisconnectHandler OnDisconnect
		{
			add { ali = (OnDisconnectHandler)System.Delegate.Combine(ali, value); }
			remove { ali = (OnDisconnectHandler)System.Delegate.Remove(ali, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnErrorHandler"]/*' />
		public delegate void OnErrorHandler(object sender, OcspserverErrorEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnError"]/*' />
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			// alj is also called by every other Fire method to report exceptions thrown by their
			// handlers. Subscribing here therefore captures handler failures as well as errors
			// from the inner server.
			add { alj = (OnErrorHandler)System.Delegate.Combine(alj, value); }
			remove { alj = (OnErrorHandler)System.Delegate.Remove(alj, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnExternalSignHandler"]/*' />
		public delegate void OnExternalSignHandler(object sender, OcspserverExternalSignEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnExternalSign"]/*' />
		[Description("Handles remote or external signing initiated by the server protocol.")]
		public event OnExternalSignHandler OnExternalSign
		{
			// Without a subscriber, FireExternalSign leaves signedData[0] unchanged.
			add { alk = (OnExternalSignHandler)System.Delegate.Combine(alk, value); }
			remove { alk = (OnExternalSignHandler)System.Delegate.Remove(alk, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnNotificationHandler"]/*' />
		public delegate void OnNotificationHandler(object sender, OcspserverNotificationEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnNotification"]/*' />
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification
		{
			add { all = (OnNotificationHandler)System.Delegate.Combine(all, value); }
			remove { all = (OnNotificationHandler)System.Delegate.Remove(all, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnStatusRequestHandler"]/*' />
		public delegate void OnStatusRequestHandler(object sender, OcspserverStatusRequestEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnStatusRequest"]/*' />
		[Description("Requests a certificate status from the application.")]
		public event OnStatusRequestHandler OnStatusRequest
		{
			// Without a subscriber, FireStatusRequest leaves all five answer slots as the inner
			// server filled them.
			add { alm = (OnStatusRequestHandler)System.Delegate.Combine(alm, value); }
			remove { alm = (OnStatusRequestHandler)System.Delegate.Remove(alm, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSCertValidateHandler"]/*' />
		public delegate void OnTLSCertValidateHandler(object sender, OcspserverTLSCertValidateEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSCertValidate"]/*' />
		[Description("Fires when a client certificate needs to be validated.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate
		{
			// Without a subscriber, FireTLSCertValidate leaves accept[0] at the inner server's own
			// verdict.
			add { aln = (OnTLSCertValidateHandler)System.Delegate.Combine(aln, value); }
			remove { aln = (OnTLSCertValidateHandler)System.Delegate.Remove(aln, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSEstablishedHandler"]/*' />
		public delegate void OnTLSEstablishedHandler(object sender, OcspserverTLSEstablishedEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSEstablished"]/*' />
		[Description("Reports the setup of a TLS session.")]
		public event OnTLSEstablishedHandler OnTLSEstablished
		{
			add { alo = (OnTLSEstablishedHandler)System.Delegate.Combine(alo, value); }
			remove { alo = (OnTLSEstablishedHandler)System.Delegate.Remove(alo, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSPSKHandler"]/*' />
		public delegate void OnTLSPSKHandler(object sender, OcspserverTLSPSKEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSPSK"]/*' />
		[Description("Requests a pre-shared key for TLS-PSK.")]
		public event OnTLSPSKHandler OnTLSPSK
		{
			// Without a subscriber, FireTLSPSK leaves both the key slot and the ciphersuite slot
			// untouched.
			add { alp = (OnTLSPSKHandler)System.Delegate.Combine(alp, value); }
			remove { alp = (OnTLSPSKHandler)System.Delegate.Remove(alp, value); }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSShutdownHandler"]/*' />
		public delegate void OnTLSShutdownHandler(object sender, OcspserverTLSShutdownEventArgs e);
		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.OnTLSShutdown"]/*' />
		[Description("Reports closure of a TLS session.")]
		public event OnTLSShutdownHandler OnTLSShutdown
		{
			add { alq = (OnTLSShutdownHandler)System.Delegate.Combine(alq, value); }
			remove { alq = (OnTLSShutdownHandler)System.Delegate.Remove(alq, value); }
		}

		/// <summary>
		///	If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough
		{
			get { return invoker; }
			// No validation happens on assignment. Each Fire method checks InvokeRequired afresh,
			// so changing or clearing the control takes effect from the next event.
			set { invoker = value; }
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.SyncRoot"]/*' />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot
		{
			// Both accessors go straight through obj; this wrapper keeps no copy of the value.
			get { return obj.get_SyncRoot(); }
			set { obj.set_SyncRoot(value); }
		}

		#region Event Firing Methods

		/// <summary>
		/// Called by the inner server to raise OnSupercoreIntercept with an operation id, a string
		/// id and an inner object. Like every Fire method here, the attribute hides it from editor
		/// completion lists.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			// With no subscriber the method returns at once and does nothing else.
			if (ale != null)
			{
				OcspserverSupercoreInterceptEventArgs e = new OcspserverSupercoreInterceptEventArgs();
				// Each args object first receives the inner server's current Charset, then its
				// event-specific fields.
				e.Charset = obj.get_Charset();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;

				try
				{
					// The handler is marshaled only when a control is set and the current thread
					// differs from the control's thread. Otherwise it runs inline on the thread
					// that called this method.
					if (invoker != null && invoker.InvokeRequired)
					{
						// syncObj is held for the whole marshaled call, so marshaled events from
						// this component are handled one at a time. Completion is polled rather
						// than waited for inside EndInvoke.
						lock (syncObj)
						{
							// BeginInvoke queues the handler on the control's thread, with this
							// component as sender and the same args object. Values the handler
							// writes into e are therefore visible here once the call completes.
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(ale, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								// On each pass the loop calls Const.check with syncObj and 10,
								// until IsCompleted reports that the queued handler has finished.
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							// EndInvoke rethrows any exception the handler raised on the control's
							// thread, so marshaled failures reach the same catch as inline ones.
							invoker.EndInvoke(ar);
						}
					}
					else ale(this, e);
				}
				catch (System.Exception ex)
				{
					// The handler's exception is wrapped with code -1 and a message that names the
					// event. For example, a handler throwing "boom" yields "An unhandled error
					// occurred in the SupercoreIntercept event handler: boom".
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					// OnError subscribers are told first, using the wrapped code and message. This
					// call runs on the current thread without InvokeThrough marshaling.
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					// The wrapped exception is handed to the inner server instead of being
					// rethrown, so a failing handler does not unwind out of this method.
					obj.set_DeliveredException(ex2);
				}
			}
		}

		/// <summary>
		/// Called by the inner server for each incoming connection. accept is a one-element in/out
		/// slot: it is read before the handler runs and written after it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAccept(string remoteAddress, int remotePort, bool[] accept)
		{
			if (alf != null)
			{
				OcspserverAcceptEventArgs e = new OcspserverAcceptEventArgs();
				e.Charset = obj.get_Charset();
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;
				// Only element 0 is used. The handler sees the inner server's proposed answer and
				// may change it.
				e._Accept = accept[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alf, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alf(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the Accept event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}

				// The answer is copied back even after a handler exception. If the handler threw
				// before changing e._Accept, the original value, say true, goes back unchanged.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Raised for each authentication attempt. The method, URI, scheme and credentials are
		/// passed in as data, and allow[0] carries the decision in both directions.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireAuthAttempt(long connectionID, string HTTPMethod, string URI, string authMethod, string username, string password, bool[] allow)
		{
			if (alg != null)
			{
				OcspserverAuthAttemptEventArgs e = new OcspserverAuthAttemptEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;
				e._HTTPMethod = HTTPMethod;
				e._URI = URI;
				e._AuthMethod = authMethod;
				e._Username = username;
				e._Password = password;
				e._Allow = allow[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alg, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alg(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the AuthAttempt event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}

				// The value is written back after both the handler and any error reporting, so the
				// inner server always receives the final e._Allow.
				allow[0] = e._Allow;
			}
		}

		/// <summary>
		/// Notification only: nothing flows back to the inner server from this event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnect(long connectionID, string remoteAddress, int remotePort)
		{
			if (alh != null)
			{
				OcspserverConnectEventArgs e = new OcspserverConnectEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;
				e._RemoteAddress = remoteAddress;
				e._RemotePort = remotePort;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alh, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alh(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the Connect event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}
			}
		}

		/// <summary>
		/// Notification only, carrying just the connection identifier.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnect(long connectionID)
		{
			if (ali != null)
			{
				OcspserverDisconnectEventArgs e = new OcspserverDisconnectEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(ali, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else ali(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the Disconnect event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}
			}
		}

		/// <summary>
		/// Raises OnError for errors reported by the inner server. Unlike the other Fire methods, a
		/// failure in this handler is not sent back to alj, which would re-enter the same handler.
		/// It is only wrapped and stored as the delivered exception.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(long connectionId, int errorCode, string description)
		{
			if (alj != null)
			{
				OcspserverErrorEventArgs e = new OcspserverErrorEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionId = connectionId;
				e._ErrorCode = errorCode;
				e._Description = description;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alj, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alj(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException err = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.set_DeliveredException(err);
				}
			}
		}

		/// <summary>
		/// Asks the application for a signature over data supplied by the inner server, along with
		/// the hash algorithm and parameters. signedData[0] returns whatever e._SignedData holds
		/// once the handler and any error reporting are done.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(long connectionID, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (alk != null)
			{
				OcspserverExternalSignEventArgs e = new OcspserverExternalSignEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				e._SignedData = signedData[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alk, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alk(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}

				// The value is copied back unconditionally, so if the handler never set it the
				// inner server receives its own starting value.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>
		/// Raised for diagnostic events. eventID and eventParam pass through unchanged, and nothing
		/// is returned.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (all != null)
			{
				OcspserverNotificationEventArgs e = new OcspserverNotificationEventArgs();
				e.Charset = obj.get_Charset();
				e._EventID = eventID;
				e._EventParam = eventParam;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(all, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else all(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}
			}
		}

		/// <summary>
		/// Lets the application answer a single certificate status query. The hash algorithm, the
		/// two issuer hashes and the serial identify the certificate. Five single-element arrays
		/// carry the status, the reason and three time strings in and out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStatusRequest(long connectionId, string hashAlgorithm, byte[] issuerNameHash, byte[] issuerKeyHash, byte[] certificateSerial, int[] certStatus, int[] reason, string[] revocationTime, string[] thisUpdate, string[] nextUpdate)
		{
			if (alm != null)
			{
				OcspserverStatusRequestEventArgs e = new OcspserverStatusRequestEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionId = connectionId;
				e._HashAlgorithm = hashAlgorithm;
				// The three byte arrays are assigned to the args by reference, without copying.
				e._IssuerNameHash = issuerNameHash;
				e._IssuerKeyHash = issuerKeyHash;
				e._CertificateSerial = certificateSerial;
				// Each answer slot is preloaded from element 0, so any value the handler leaves
				// alone goes back as the inner server's own default.
				e._CertStatus = certStatus[0];
				e._Reason = reason[0];
				e._RevocationTime = revocationTime[0];
				e._ThisUpdate = thisUpdate[0];
				e._NextUpdate = nextUpdate[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alm, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alm(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the StatusRequest event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}

				// All five answers are copied back together, after the handler and after any
				// exception reporting.
				certStatus[0] = e._CertStatus;
				reason[0] = e._Reason;
				revocationTime[0] = e._RevocationTime;
				thisUpdate[0] = e._ThisUpdate;
				nextUpdate[0] = e._NextUpdate;
			}
		}

		/// <summary>
		/// Called when a client certificate needs a decision. accept[0] carries the inner server's
		/// tentative verdict in and the final verdict out.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(long connectionID, bool[] accept)
		{
			if (aln != null)
			{
				OcspserverTLSCertValidateEventArgs e = new OcspserverTLSCertValidateEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;
				e._Accept = accept[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(aln, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else aln(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}

				// The verdict is written back even if the handler threw, so a throw before the
				// handler changes it keeps the inner server's original value.
				accept[0] = e._Accept;
			}
		}

		/// <summary>
		/// Notification only; the handler receives just the connection identifier.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(long connectionID)
		{
			if (alo != null)
			{
				OcspserverTLSEstablishedEventArgs e = new OcspserverTLSEstablishedEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alo, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alo(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}
			}
		}

		/// <summary>
		/// Asks for a pre-shared key for the given client identity. PSK[0] and ciphersuite[0] are
		/// both in/out and are written back even if the handler throws.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(long connectionID, string identity, string[] PSK, string[] ciphersuite)
		{
			if (alp != null)
			{
				OcspserverTLSPSKEventArgs e = new OcspserverTLSPSKEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;
				e._Identity = identity;
				e._PSK = PSK[0];
				e._Ciphersuite = ciphersuite[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alp, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alp(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}

				// Both slots are copied back in sequence from the args object after the handler
				// finishes or fails.
				PSK[0] = e._PSK;
				ciphersuite[0] = e._Ciphersuite;
			}
		}

		/// <summary>
		/// Notification only, with the same dispatch and error path as the other Fire methods.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(long connectionID)
		{
			if (alq != null)
			{
				OcspserverTLSShutdownEventArgs e = new OcspserverTLSShutdownEventArgs();
				e.Charset = obj.get_Charset();
				e._ConnectionID = connectionID;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							System.IAsyncResult ar = (System.IAsyncResult)invoker.BeginInvoke(alq, new object[] { this, e });
							while (!ar.IsCompleted)
							{
								nsoftware.async.SecureBlackbox.Const.check(syncObj, 10);
							}
							invoker.EndInvoke(ar);
						}
					}
					else alq(this, e);
				}
				catch (System.Exception ex)
				{
					sbx220w.IPWorksSBlackboxException ex2 = new sbx220w.IPWorksSBlackboxException(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (alj != null)
					{
						OcspserverErrorEventArgs err = new OcspserverErrorEventArgs();
						err._ErrorCode = ex2.get_Code();
						err._Description = ex2.get_Message();
						alj(this, err);
					}
					obj.set_DeliveredException(ex2);
				}
			}
		}

		#endregion

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.BadEntries"]/*' />
		[Browsable(false)]
		[Description("Contains a list of revoked certificate entries.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]

		public CRLEntryInfoList BadEntries
		{
			get
			{
				try
				{
					// Each read wraps whatever list the inner server returns in a new
					// CRLEntryInfoList, so repeated reads return different wrapper objects. A null
					// inner list reads as null.
					sbx220w.GCRLEntryInfoList ret = obj.get_BadEntries();
					return ret != null ? new CRLEntryInfoList(ret, false, 0) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					// The list-typed properties rethrow as SecureBlackboxException, while the
					// other properties and all methods use SecureBlackboxOcspserverException.
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					// The setter passes the underlying object obtained from GetUnderlyingObject;
					// null is passed through as null.
					obj.set_BadEntries(value != null ? (sbx220w.GCRLEntryInfoList) value.GetUnderlyingObject() : null);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.CACertificate"]/*' />
		[Description("The CA certificate.")]
		[Category("OCSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Certificate CACertificate
		{
			get
			{
				try
				{
					// A new Certificate wrapper is built around the inner certificate on every
					// read.
					sbx220w.ICertificate ret = obj.get_CACertificate();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					// Unwrap supplies the inner certificate, and assigning null passes null to the
					// inner server.
					obj.set_CACertificate(value != null ? value.Unwrap() : null);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <summary>
		/// Follows the designer's ShouldSerialize naming pattern: the value is written only when a
		/// certificate is set. The check goes through the getter, so it builds a temporary wrapper
		/// and can throw if the inner call fails.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCACertificate()
		{
			return !(CACertificate == null);
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.ExternalCrypto"]/*' />
		[ReadOnly(true)]
		[Description("Provides access to external signing and DC parameters.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("OCSPServer")]

		public ExternalCrypto ExternalCrypto
		{
			get
			{
				try
				{
					// There is no setter; a new wrapper is built on each read.
					sbx220w.IExternalCrypto ret = obj.get_ExternalCrypto();
					return ret != null ? new ExternalCrypto(ret) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <summary>
		/// Always false, so the designer never writes this property out as a value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.GoodEntries"]/*' />
		[Description("Contains a list of valid and active certificate entries.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]

		public CRLEntryInfoList GoodEntries
		{
			get
			{
				try
				{
					// Same wrapping rules as BadEntries: a new CRLEntryInfoList on each read, and
					// null stays null.
					sbx220w.GCRLEntryInfoList ret = obj.get_GoodEntries();
					return ret != null ? new CRLEntryInfoList(ret, false, 0) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					// As with BadEntries, the inner list object is handed over through
					// GetUnderlyingObject.
					obj.set_GoodEntries(value != null ? (sbx220w.GCRLEntryInfoList) value.GetUnderlyingObject() : null);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.PinnedCerts"]/*' />
		[Browsable(false)]
		[Description("A collection of certificates to be imported.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]

		public CertificateList PinnedCerts
		{
			get
			{
				try
				{
					// A new CertificateList wrapper is built on each read, with false as its
					// second argument.
					sbx220w.ICertificateList ret = obj.get_PinnedCerts();
					return ret != null ? new CertificateList(ret, false, 0) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					// The underlying inner list is passed through; null clears the value.
					obj.set_PinnedCerts(value != null ? (sbx220w.ICertificateList) value.GetUnderlyingObject() : null);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.PinnedClient"]/*' />
		[ReadOnly(true)]
		[Description("Populates the pinned client details.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OCSPServer")]

		public TLSClientEntry PinnedClient
		{
			get
			{
				try
				{
					// Read-only; a new TLSClientEntry wrapper is built per read.
					sbx220w.ITLSClientEntry ret = obj.get_PinnedClient();
					return ret != null ? new TLSClientEntry(ret) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}
		/// <summary>
		/// Always false, so the designer never writes this property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializePinnedClient() { return false; }

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.PinnedClientChain"]/*' />
		[Browsable(false)]
		[Description("Contains the certificate chain of the pinned client.")]
		[Category("OCSPServer")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]

		public CertificateList PinnedClientChain
		{
			get
			{
				try
				{
					sbx220w.ICertificateList ret = obj.get_PinnedClientChain();
					// Unlike the other list wrappers here, this one is built with true as its
					// second argument. There is no setter.
					return ret != null ? new CertificateList(ret, true, 0) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.ServerCertificates"]/*' />
		[Description("The server's TLS certificates.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]

		public CertificateList ServerCertificates
		{
			get
			{
				try
				{
					// Each read creates a fresh CertificateList wrapper over the inner list.
					sbx220w.ICertificateList ret = obj.get_ServerCertificates();
					return ret != null ? new CertificateList(ret, false, 0) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					// The underlying inner list is handed to the inner server; null is passed
					// through as null.
					obj.set_ServerCertificates(value != null ? (sbx220w.ICertificateList) value.GetUnderlyingObject() : null);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.SigningCertificate"]/*' />
		[Description("The certificate to use for signing.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("OCSPServer")]

		public Certificate SigningCertificate
		{
			get
			{
				try
				{
					// A new Certificate wrapper is built on every read.
					sbx220w.ICertificate ret = obj.get_SigningCertificate();
					return ret != null ? new Certificate(ret) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					// Unwrap supplies the inner certificate; null is forwarded unchanged.
					obj.set_SigningCertificate(value != null ? value.Unwrap() : null);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <summary>
		/// Written by the designer only when a signing certificate is set. Like
		/// ShouldSerializeCACertificate, it builds a temporary wrapper through the getter.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSigningCertificate()
		{
			return !(SigningCertificate == null);
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.SocketSettings"]/*' />
		[Description("Manages network connection settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]
		[ReadOnly(true)]
		public SocketSettings SocketSettings
		{
			get
			{
				try
				{
					// Read-only; a new SocketSettings wrapper is built per read.
					sbx220w.ISocketSettings ret = obj.get_SocketSettings();
					return ret != null ? new SocketSettings(ret) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <summary>
		/// Always false, so the designer writes nothing for this property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.TLSSettings"]/*' />
		[Description("Manages TLS layer settings.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]
		[ReadOnly(true)]
		public TLSSettings TLSSettings
		{
			get
			{
				try
				{
					// Read-only; a new TLSSettings wrapper is built per read.
					sbx220w.ITLSSettings ret = obj.get_TLSSettings();
					return ret != null ? new TLSSettings(ret) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <summary>
		/// Always false, so the designer writes nothing for this property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Users"]/*' />
		[Browsable(false)]
		[Description("Provides a list of registered users.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("OCSPServer")]

		public UserAccountList Users
		{
			get
			{
				try
				{
					// Each read wraps the inner list in a new UserAccountList, and null stays
					// null.
					sbx220w.GUserAccountList ret = obj.get_Users();
					return ret != null ? new UserAccountList(ret, false, 0) : null;
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
			set
			{
				try
				{
					// The underlying list object is handed over, or null when value is null.
					obj.set_Users(value != null ? (sbx220w.GUserAccountList) value.GetUnderlyingObject() : null);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Active"]/*' />
		[DefaultValue(false)]
		[Category("OCSPServer")]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Indicates whether the server is active and is listening to new connections.")]
		public bool Active
		{
			get
			{
				try
				{
					// Read-only; the value is fetched from the inner server on every access.
					return (bool) (obj.get_Active());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.AuthBasic"]/*' />
		[Description("Enables or disables basic authentication.")]
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("OCSPServer")]
		public bool AuthBasic
		{
			get
			{
				try
				{
					// Forwarded unchanged; the constructor's default false matches the
					// DefaultValue attribute.
					return (bool) (obj.get_AuthBasic());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_AuthBasic((bool) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.AuthDigest"]/*' />
		[Description("Enables or disables digest authentication.")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("OCSPServer")]
		public bool AuthDigest
		{
			get
			{
				try
				{
					// Forwarded unchanged; the constructor's default false matches the
					// DefaultValue attribute.
					return (bool) (obj.get_AuthDigest());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_AuthDigest((bool) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.AuthDigestExpire"]/*' />
		[Browsable(true)]
		[Category("OCSPServer")]
		[DefaultValue(20)]
		[Description("Specifies digest expiration time for digest authentication.")]
		public int AuthDigestExpire
		{
			get
			{
				try
				{
					// No range check is made here. The constructor's default of 20 matches the
					// DefaultValue attribute.
					return (int) (obj.get_AuthDigestExpire());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_AuthDigestExpire((int) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.AuthRealm"]/*' />
		[Browsable(true)]
		[Description("Specifies authentication realm for digest and NTLM authentication.")]
		[Category("OCSPServer")]
		[DefaultValue("SecureBlackbox")]
		public string AuthRealm
		{
			get
			{
				try
				{
					// The constructor's default matches the DefaultValue attribute on this
					// property.
					return (string) (obj.get_AuthRealm());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_AuthRealm((string) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.BoundPort"]/*' />
		[Description("Indicates the bound listening port.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Category("OCSPServer")]
		public int BoundPort
		{
			get
			{
				try
				{
					// Read-only and fetched on every access; the declared default is 0.
					return (int) (obj.get_BoundPort());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.ClientAuth"]/*' />
		[Description("Enables or disables certificate-based client authentication.")]
		[Browsable(true)]
		[Category("OCSPServer")]
		[DefaultValue(OcspserverClientAuths.ccatNoAuth)]
		public OcspserverClientAuths ClientAuth
		{
			get
			{
				try
				{
					// The enum travels as an int. The getter casts the inner integer to
					// OcspserverClientAuths and the setter casts back, with no check that the
					// value names a member.
					return (OcspserverClientAuths) obj.get_ClientAuth();
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_ClientAuth((int) value);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Endpoint"]/*' />
		[Category("OCSPServer")]
		[Browsable(true)]
		[DefaultValue("/")]
		[Description("The virtual path that the server recognizes as the OCSP serving endpoint.")]
		public string Endpoint
		{
			get
			{
				try
				{
					// Passed through unchanged; the constructor's default "/" matches the
					// DefaultValue attribute.
					return (string) (obj.get_Endpoint());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_Endpoint((string) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

#pragma warning disable 1591

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.ErrorOrigin"]/*' />
		[Category("OCSPServer")]
		[DefaultValue(OcspserverErrorOrigins.eoLocal)]
		[Description("Indicates the endpoint where the error originates from.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public OcspserverErrorOrigins ErrorOrigin
		{
			get
			{
				try
				{
					// Stored as an int in the inner server and converted by plain casts in both
					// directions.
					return (OcspserverErrorOrigins) (obj.get_ErrorOrigin());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_ErrorOrigin((int) value);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.ErrorSeverity"]/*' />
		[Description("The severity of the error that happened.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(OcspserverErrorSeverities.esWarning)]
		[Category("OCSPServer")]
		public OcspserverErrorSeverities ErrorSeverity
		{
			get
			{
				try
				{
					// Stored as an int in the inner server and converted by plain casts in both
					// directions.
					return (OcspserverErrorSeverities) (obj.get_ErrorSeverity());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_ErrorSeverity((int) value);
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.FIPSMode"]/*' />
		[DefaultValue(false)]
		[Description("Reserved.")]
		[Browsable(true)]
		[Category("OCSPServer")]
		public bool FIPSMode
		{
			get
			{
				try
				{
					// Forwarded unchanged; the constructor sets it to false.
					return (bool) (obj.get_FIPSMode());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_FIPSMode((bool) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

#pragma warning restore 1591

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Host"]/*' />
		[Browsable(true)]
		[Description("The host to bind the listening port to.")]
		[Category("OCSPServer")]
		[DefaultValue("")]
		public string Host
		{
			get
			{
				try
				{
					// Passed through as given; the constructor's default is an empty string.
					return (string) (obj.get_Host());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_Host((string) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.Port"]/*' />
		[Browsable(true)]
		[Category("OCSPServer")]
		[Description("Specifies the port number to listen for connections on.")]
		[DefaultValue(80)]
		public int Port
		{
			get
			{
				try
				{
					// No range check is made here; the value goes to the inner server as given,
					// with 80 as the constructor default.
					return (int) (obj.get_Port());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_Port((int) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.PortRangeFrom"]/*' />
		[Description("Specifies the lower limit of the listening port range for incoming connections.")]
		[DefaultValue(0)]
		[Browsable(true)]
		[Category("OCSPServer")]
		public int PortRangeFrom
		{
			get
			{
				try
				{
					// Both port range bounds start at 0 from the constructor and are forwarded
					// without checks.
					return (int) (obj.get_PortRangeFrom());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_PortRangeFrom((int) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.PortRangeTo"]/*' />
		[Description("Specifies the upper limit of the listening port range for incoming connections.")]
		[Category("OCSPServer")]
		[DefaultValue(0)]
		[Browsable(true)]
		public int PortRangeTo
		{
			get
			{
				try
				{
					// Forwarded without comparing it against PortRangeFrom.
					return (int) (obj.get_PortRangeTo());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_PortRangeTo((int) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.UpdatePeriod"]/*' />
		[Description("The server's information update period.")]
		[Browsable(true)]
		[DefaultValue(86400)]
		[Category("OCSPServer")]
		public int UpdatePeriod
		{
			get
			{
				try
				{
					// The constructor's default of 86400 matches the DefaultValue attribute.
					return (int) (obj.get_UpdatePeriod());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_UpdatePeriod((int) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/type[@name="Ocspserver.WebsiteName"]/*' />
		[DefaultValue("SecureBlackbox")]
		[Description("Specifies the web site name to use in the certificate.")]
		[Browsable(true)]
		[Category("OCSPServer")]
		public string WebsiteName
		{
			get
			{
				try
				{
					// Forwarded unchanged; the default is set in the constructor.
					return (string) (obj.get_WebsiteName());
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
			set
			{
				try
				{
					obj.set_WebsiteName((string) (value));
				}
				catch (sbx220w.IPWorksSBlackboxException e)
				{
					throw new SecureBlackboxOcspserverException(e);
				}
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="Config"]/*' />
		public string Config(string configurationString)
		{
			// On the first call from this instance that finds rtk_pass false, the cached key,
			// which may be null, is registered with Utils.SetPrivateKey and rtk_pass becomes true.
			// The same guard opens every method below.
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered by the inner type's static GetNodeID without asking obj. Every
			// other string goes to get_SBConfig.
			if (configurationString == "NodeID")
			{
				return sbx220w.Ocspserver.GetNodeID();
			}
			try
			{
				return obj.get_SBConfig(configurationString);
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="DoAction"]/*' />
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// The action id and parameters pass through unchanged, and the inner result string
				// is returned as is.
				string ret = obj.DoAction(actionID, actionParams);

				return ret;
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="DropClient"]/*' />
		public void DropClient(long connectionId, bool forced)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// Both arguments are forwarded unchanged; how forced is applied is decided by the
				// inner server.
				obj.DropClient((long) (connectionId), (bool) (forced));
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="GetRequestBytes"]/*' />
		public byte[] GetRequestBytes(long connectionId)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// The request body comes back as the inner server's byte array for that
				// connection.
				return (byte[]) (obj.GetRequestBytes((long) (connectionId)));
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="GetRequestHeader"]/*' />
		public string GetRequestHeader(long connectionId, string headerName)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// Both the connection id and the header name are forwarded unchanged.
				return (string) (obj.GetRequestHeader((long) (connectionId), (string) (headerName)));
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="GetRequestString"]/*' />
		public string GetRequestString(long connectionId)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// Returns the inner server's string for the given connection.
				return (string) (obj.GetRequestString((long) (connectionId)));
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="GetRequestUsername"]/*' />
		public string GetRequestUsername(long connectionId)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// Returns the inner server's user name for the given connection.
				return (string) (obj.GetRequestUsername((long) (connectionId)));
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="ImportBadCertificates"]/*' />
		public void ImportBadCertificates()
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// No arguments are taken; the work happens entirely in the inner server.
				obj.ImportBadCertificates();
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="ImportGoodCertificates"]/*' />
		public void ImportGoodCertificates()
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// No arguments are taken; the work happens entirely in the inner server.
				obj.ImportGoodCertificates();
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="ListClients"]/*' />
		public string ListClients()
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// The inner server's result string is returned unchanged.
				string ret = obj.ListClients();

				return ret;
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="PinClient"]/*' />
		public void PinClient(long connectionId)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// The connection id is forwarded unchanged.
				obj.PinClient((long) (connectionId));
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="ProcessGenericRequest"]/*' />
		public byte[] ProcessGenericRequest(byte[] requestBytes, bool basicOnly)
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// The request bytes and the basicOnly flag go to the inner server, and its
				// response bytes are returned.
				return (byte[]) (obj.ProcessGenericRequest(requestBytes, (bool) (basicOnly)));
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="Start"]/*' />
		public void Start()
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// Inner errors surface as SecureBlackboxOcspserverException.
				obj.Start();
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}

		/// <include file='docs.xml' path='docs/method[@name="Stop"]/*' />
		public void Stop()
		{
			if (!rtk_pass)
			{
				sbx220w.Utils.SetPrivateKey(915, typeof(Ocspserver), rtk);
				rtk_pass = true;
			}

			try
			{
				// Inner errors surface as SecureBlackboxOcspserverException, as with Start.
				obj.Stop();
			}
			catch (sbx220w.IPWorksSBlackboxException e)
			{
				throw new SecureBlackboxOcspserverException(e);
			}
		}
	}
}
