/*
 * Wraps an inner TLS client engine object as a designer-friendly component: properties and methods
 * forward to the engine held in obj, and engine errors of type sbx220w.zi are rethrown as public
 * exception types. The engine calls back through the public Fire* methods, which turn each
 * callback into an event. These methods can marshal handlers onto a UI thread through
 * InvokeThrough and copy handler answers back through one-element arrays. The constructor picks a
 * license path, and each public method runs a one-time license step guarded by rtk_pass before its
 * first forwarded call. Dispose releases the license object and then the engine.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Threading;
using System.Drawing.Design;
using System.Windows.Forms;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// DefaultEvent makes OnTLSShutdown the event a designer opens by default, and the
	/// LicenseProvider attribute names the provider type that LicenseManager.Validate consults for
	/// this component.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnTLSShutdown")]
	[System.ComponentModel.LicenseProviderAttribute(typeof(nsoftware.SecureBlackbox.TlsclientExtraValues))]
	public class Tlsclient : System.ComponentModel.Component, sbx220w.QOE, sbx220w.za
	{
		/// <summary>
		/// Inner engine that every property, method and Fire* callback works with; it is created in
		/// the constructor with this component and syncObj, and is cast to sbx220w.zp or
		/// sbx220w.QOT where a member lives on those types.
		/// </summary>
		private sbx220w.QOb obj;
		/// <summary>
		/// Shared with obj at construction and held as a lock by each Fire* method while it waits
		/// for a marshalled handler to finish.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key; set by the constructor or the RuntimeLicense setter, or filled in
		/// by the RuntimeLicense getter when empty.
		/// </summary>
		private String rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate on the plain validation path; it stays null
		/// on the other constructor paths and is disposed by MyDispose.
		/// </summary>
		private License lob;

		/// <summary>
		/// Key passed to LicenseManager.LockContext and UnlockContext, so only code holding this
		/// object can unlock the context while it is swapped.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Checked first by GetHttpContext; when null, GetHttpContextBase is used instead.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Returns null, so GetHttpContext yields null whenever httpCtx is null.
		/// </summary>
		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Any exception is swallowed and reported as null, so the constructor then treats the case
		/// as having no context and falls through to plain validation.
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

		/// <summary>
		/// Chains to the container constructor with no container, which in turn reaches the
		/// two-argument constructor with a null key.
		/// </summary>
		public Tlsclient() : this((IContainer)null)
		{
		}

		/// <summary>
		/// Chains to the two-argument constructor without a container, supplying the key that
		/// selects the explicit-key license branch.
		/// </summary>
		public Tlsclient(String rtk) : this((IContainer)null, rtk)
		{
		}

		/// <summary>
		/// Chains to the two-argument constructor with a null key, so licensing goes through the
		/// context or LicenseManager branches.
		/// </summary>
		public Tlsclient(System.ComponentModel.IContainer container) : this(container, null)
		{
		}

		/// <summary>
		/// Set true by every constructor branch except the web-context and plain LicenseManager
		/// ones; while false, each public operation calls sbx220w.f.L with rtk once and then sets
		/// it.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Runs in this order: register with the container, call sbx220w.c.L, build obj, then take
		/// exactly one license branch. sbx220w.Qyy.H() is checked first, then a non-null key, then
		/// a non-null context at runtime usage, and otherwise plain LicenseManager.Validate.
		/// </summary>
		public Tlsclient(IContainer container, String rtk)
		{
			// Adding to the container makes the container's Dispose also dispose this component.
			if (container != null)
				container.Add(this);
			sbx220w.c.L();
			try
			{
				syncObj = new object();
				// obj receives this component and the same syncObj that the Fire* methods lock on.
				obj = new sbx220w.QOb(this, syncObj);
				((sbx220w.zp)obj).d(false);
			}
			catch (sbx220w.zi) { }
			// When this check succeeds, no key is stored and no LicenseManager call is made.
			if (sbx220w.Qyy.H())
			{
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				// Storing the key lets the RuntimeLicense getter return it without a lookup.
				this.rtk = rtk;
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
				sbx220w.c.A(rtk);
			}
			else if ((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime))
			{
				// The ref lockTaken overload records whether the lock was really acquired, so the
				// outer finally exits the monitor only in that case.
				bool lockTaken = false;
				try
				{
					// Locking typeof(LicenseManager) serializes the swap of the process-wide
					// CurrentContext with other code that takes the same lock.
					Monitor.Enter(typeof(LicenseManager), ref lockTaken);
					// Saved so the process-wide context can be restored after validation.
					LicenseContext old_ctx = LicenseManager.CurrentContext;
					try
					{
						// CurrentContext is swapped before LockContext because the setter cannot
						// be used while the context is locked.
						LicenseManager.CurrentContext = new sbx220w.O();
						LicenseManager.LockContext(licenseManagerLock);
						// The returned License is not kept and any exception is swallowed by the
						// catch below, so on this branch lob stays null and construction never
						// fails on licensing.
						LicenseManager.Validate(typeof(Tlsclient), this);
					}
					catch (Exception) { }
					finally
					{
						// Unlocking must come before restoring, because setting
						// LicenseManager.CurrentContext while it is locked throws
						// InvalidOperationException.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = old_ctx;
					}
				}
				finally
				{
					if (lockTaken) Monitor.Exit(typeof(LicenseManager));
				}
			}
			else
			{
				// LicenseManager.Validate throws LicenseException when no valid license is
				// granted, so on this branch a failed check makes the constructor throw.
				lob = LicenseManager.Validate(typeof(Tlsclient), this);
			}
		}

		/// <summary>
		/// Releases the license first and then the engine; lob is nulled so a second call skips the
		/// license.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		/// <summary>
		/// Getter returns the stored key or looks one up; setter stores a key, or clears it when
		/// given "-".
		/// </summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TLSClient")]
		public String RuntimeLicense
		{
			get
			{
				// A stored non-empty key is returned at once, without a lookup or a call to
				// sbx220w.c.A.
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					int flags = 0;
					// flags is passed by reference and not read afterwards.
					rtk = sbx220w.f.S(859, typeof(Tlsclient), ref flags);
				}
				catch (Exception) {}
				// sbx220w.c.A receives only a non-empty key; when the lookup threw or returned
				// empty, nothing is passed on.
				if (!String.IsNullOrEmpty(rtk))
				{
					sbx220w.c.A(rtk);
				}
				// Callers never get null: a missing key is reported as an empty string.
				return rtk == null ? "" : rtk;
			}
			set
			{
				// "-" is the only way to clear the key, and it passes an empty string on; null or
				// empty values are ignored and leave the current key in place.
				if (value == "-")
				{
					rtk = null;
					sbx220w.c.A("");
				}
				else if (value != null && value.Length > 0)
				{
					rtk = value;
					sbx220w.c.A(rtk);
				}
			}
		}

		/// <summary>
		/// The finally makes base.Dispose run even if MyDispose throws, so the component is still
		/// removed from its container and its Disposed event raised.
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
		/// <summary>
		/// The setter discards any value so designer-assigned text never changes it, and the getter
		/// always returns the same build string.
		/// </summary>
		[EditorAttribute(typeof(AboutTlsclientTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyNameAttribute(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		public string About
		{
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		}

		// add/remove event definitions
		public delegate void OnSupercoreInterceptHandler(object sender, TlsclientSupercoreInterceptEventArgs e);
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept
		{
			// Events use explicit add and remove over private delegate fields, so the Fire*
			// methods can test a field for null and invoke it directly.
			add { supercoreInterceptHandlers = (OnSupercoreInterceptHandler)(Delegate.Combine(supercoreInterceptHandlers, value)); }
			remove { supercoreInterceptHandlers = (OnSupercoreInterceptHandler)(Delegate.Remove(supercoreInterceptHandlers, value)); }
		}
		/// <summary>
		/// Subscribers also receive errors thrown by handlers of the other events, as built in
		/// those Fire* methods.
		/// </summary>
		public delegate void OnErrorHandler(object sender, TlsclientErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError
		{
			add { errorHandlers = (OnErrorHandler)(Delegate.Combine(errorHandlers, value)); }
			remove { errorHandlers = (OnErrorHandler)(Delegate.Remove(errorHandlers, value)); }
		}
		/// <summary>
		/// A handler answers by setting SignedData on its event arguments, which FireExternalSign
		/// copies back to the caller.
		/// </summary>
		public delegate void OnExternalSignHandler(object sender, TlsclientExternalSignEventArgs e);
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign
		{
			add { externalSignHandlers = (OnExternalSignHandler)(Delegate.Combine(externalSignHandlers, value)); }
			remove { externalSignHandlers = (OnExternalSignHandler)(Delegate.Remove(externalSignHandlers, value)); }
		}
		public delegate void OnNotificationHandler(object sender, TlsclientNotificationEventArgs e);
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification
		{
			add { notificationHandlers = (OnNotificationHandler)(Delegate.Combine(notificationHandlers, value)); }
			remove { notificationHandlers = (OnNotificationHandler)(Delegate.Remove(notificationHandlers, value)); }
		}
		public delegate void OnTLSCertNeededHandler(object sender, TlsclientTLSCertNeededEventArgs e);
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded
		{
			add { tlsCertNeededHandlers = (OnTLSCertNeededHandler)(Delegate.Combine(tlsCertNeededHandlers, value)); }
			remove { tlsCertNeededHandlers = (OnTLSCertNeededHandler)(Delegate.Remove(tlsCertNeededHandlers, value)); }
		}
		/// <summary>
		/// A handler decides acceptance by setting Accept, which FireTLSCertValidate copies back to
		/// the caller.
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender, TlsclientTLSCertValidateEventArgs e);
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate
		{
			add { tlsCertValidateHandlers = (OnTLSCertValidateHandler)(Delegate.Combine(tlsCertValidateHandlers, value)); }
			remove { tlsCertValidateHandlers = (OnTLSCertValidateHandler)(Delegate.Remove(tlsCertValidateHandlers, value)); }
		}
		/// <summary>
		/// A handler can set Abort, which FireTLSEstablished copies back to the caller.
		/// </summary>
		public delegate void OnTLSEstablishedHandler(object sender, TlsclientTLSEstablishedEventArgs e);
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished
		{
			add { tlsEstablishedHandlers = (OnTLSEstablishedHandler)(Delegate.Combine(tlsEstablishedHandlers, value)); }
			remove { tlsEstablishedHandlers = (OnTLSEstablishedHandler)(Delegate.Remove(tlsEstablishedHandlers, value)); }
		}
		/// <summary>
		/// A handler can set Abort before the handshake starts; FireTLSHandshake copies it back to
		/// the caller.
		/// </summary>
		public delegate void OnTLSHandshakeHandler(object sender, TlsclientTLSHandshakeEventArgs e);
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake
		{
			add { tlsHandshakeHandlers = (OnTLSHandshakeHandler)(Delegate.Combine(tlsHandshakeHandlers, value)); }
			remove { tlsHandshakeHandlers = (OnTLSHandshakeHandler)(Delegate.Remove(tlsHandshakeHandlers, value)); }
		}
		public delegate void OnTLSPSKHandler(object sender, TlsclientTLSPSKEventArgs e);
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK
		{
			add { tlsPskHandlers = (OnTLSPSKHandler)(Delegate.Combine(tlsPskHandlers, value)); }
			remove { tlsPskHandlers = (OnTLSPSKHandler)(Delegate.Remove(tlsPskHandlers, value)); }
		}
		public delegate void OnTLSShutdownHandler(object sender, TlsclientTLSShutdownEventArgs e);
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown
		{
			add { tlsShutdownHandlers = (OnTLSShutdownHandler)(Delegate.Combine(tlsShutdownHandlers, value)); }
			remove { tlsShutdownHandlers = (OnTLSShutdownHandler)(Delegate.Remove(tlsShutdownHandlers, value)); }
		}

		// The InvokeThrough property
		private System.Windows.Forms.Control invoker;
		/// <summary>
		/// When set and InvokeRequired is true on the calling thread, every Fire* method runs
		/// handlers on this control's thread; when null, handlers run on the calling thread.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Both get and set forward to obj through the sbx220w.zp interface; this class keeps no
		/// copy.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return ((sbx220w.zp)obj).O(); } set { ((sbx220w.zp)obj).a(value); } }

		// firing methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, String id, object sbbObj)
		{
			// Nothing happens when there are no subscribers. Otherwise the handlers run,
			// marshalled through InvokeThrough when a control needs it, and any exception they
			// throw is wrapped and routed to Error handlers and to obj.f.
			if (supercoreInterceptHandlers != null)
			{
				TlsclientSupercoreInterceptEventArgs e = new TlsclientSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							// BeginInvoke posts the handlers to the control's thread, and the
							// caller keeps holding syncObj while it loops on sbx220w.zz.H(syncObj,
							// 10) until the posted call completes.
							IAsyncResult ar = invoker.BeginInvoke(supercoreInterceptHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							// EndInvoke rethrows any exception the handler threw on the UI thread,
							// so it reaches the catch below just as a direct call would.
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						supercoreInterceptHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					// The wrapper carries code -1 and prefixes the handler's message; Error
					// handlers are then called directly on the current thread even when
					// InvokeThrough is set.
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						// This call is outside any try, so an exception from an Error handler here
						// leaves FireSupercoreIntercept before obj.f runs.
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				
			}
		}
		/// <summary>
		/// Unlike the other Fire* methods, a handler exception here is only passed to obj.f and is
		/// not reported again through Error handlers.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description)
		{
			if (errorHandlers != null)
			{
				TlsclientErrorEventArgs e = new TlsclientErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(errorHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						errorHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.f(ex2);
				}
				
			}
		}
		/// <summary>
		/// signedData is an in/out slot: element 0 seeds the event and receives the handler's value
		/// afterwards, so it must have at least one element when handlers exist. With no
		/// subscribers it is left untouched.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(String operationId, String hashAlgorithm, String pars, String data, String[] signedData)
		{
			if (externalSignHandlers != null)
			{
				TlsclientExternalSignEventArgs e = new TlsclientExternalSignEventArgs();
				e.Charset = obj.IP();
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
							IAsyncResult ar = invoker.BeginInvoke(externalSignHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						externalSignHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				// Copied back even when a handler threw, so the caller gets whatever SignedData
				// held at that moment.
				signedData[0] = e._SignedData;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(String eventID, String eventParam)
		{
			if (notificationHandlers != null)
			{
				TlsclientNotificationEventArgs e = new TlsclientNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(notificationHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						notificationHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				
			}
		}
		/// <summary>
		/// Passes the requesting host and CA names to handlers; the event arguments bring nothing
		/// back to the caller here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(String host, String CANames)
		{
			if (tlsCertNeededHandlers != null)
			{
				TlsclientTLSCertNeededEventArgs e = new TlsclientTLSCertNeededEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._CANames = CANames;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(tlsCertNeededHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						tlsCertNeededHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				
			}
		}
		/// <summary>
		/// accept[0] goes in as the default and comes back as the handler's choice. For example,
		/// false on entry and a handler setting Accept to true returns true; with no handler it
		/// stays false.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(String serverHost, String serverIP, bool[] accept)
		{
			if (tlsCertValidateHandlers != null)
			{
				TlsclientTLSCertValidateEventArgs e = new TlsclientTLSCertValidateEventArgs();
				e.Charset = obj.IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(tlsCertValidateHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						tlsCertValidateHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				// Written back after the catch, so a throwing handler's last value of Accept still
				// counts.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		/// abort is an in/out slot like accept in FireTLSCertValidate; connectionId is handed to
		/// the event arguments as the same array reference.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(String host, String version, String ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (tlsEstablishedHandlers != null)
			{
				TlsclientTLSEstablishedEventArgs e = new TlsclientTLSEstablishedEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				e._Abort = abort[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(tlsEstablishedHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						tlsEstablishedHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				// The handler's Abort value is returned even if it threw after setting it.
				abort[0] = e._Abort;
			}
		}
		/// <summary>
		/// Same in/out pattern as FireTLSEstablished, raised with only the host before the
		/// handshake.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(String host, bool[] abort)
		{
			if (tlsHandshakeHandlers != null)
			{
				TlsclientTLSHandshakeEventArgs e = new TlsclientTLSHandshakeEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Abort = abort[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(tlsHandshakeHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						tlsHandshakeHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				abort[0] = e._Abort;
			}
		}
		/// <summary>
		/// Passes the host and hint to handlers; no value is copied back to the caller here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(String host, String hint)
		{
			if (tlsPskHandlers != null)
			{
				TlsclientTLSPSKEventArgs e = new TlsclientTLSPSKEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Hint = hint;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(tlsPskHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						tlsPskHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				
			}
		}
		/// <summary>
		/// Raised with only the host; no value is copied back to the caller here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(String host)
		{
			if (tlsShutdownHandlers != null)
			{
				TlsclientTLSShutdownEventArgs e = new TlsclientTLSShutdownEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(tlsShutdownHandlers, new Object[] { this, e });
							while (!ar.IsCompleted) sbx220w.zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						tlsShutdownHandlers(this, e);
					}
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
					if (errorHandlers != null)
					{
						TlsclientErrorEventArgs err = new TlsclientErrorEventArgs();
						err._ErrorCode = ex2.p();
						err._Description = ex2.W();
						errorHandlers(this, err);
					}
					obj.f(ex2);
				}
				
			}
		}

		// events
		OnSupercoreInterceptHandler supercoreInterceptHandlers;
		/// <summary>
		/// Each field below backs one event and is null while the event has no subscribers, which
		/// is what the Fire* methods test.
		/// </summary>
		OnErrorHandler errorHandlers;
		OnExternalSignHandler externalSignHandlers;
		OnNotificationHandler notificationHandlers;
		OnTLSCertNeededHandler tlsCertNeededHandlers;
		OnTLSCertValidateHandler tlsCertValidateHandlers;
		OnTLSEstablishedHandler tlsEstablishedHandlers;
		OnTLSHandshakeHandler tlsHandshakeHandlers;
		OnTLSPSKHandler tlsPskHandlers;
		OnTLSShutdownHandler tlsShutdownHandlers;


		/// <summary>
		/// The getter wraps the engine list in a new CertificateList on each read; the setter
		/// passes the wrapper's underlying object, or null, to the engine.
		/// </summary>
		[Description("The certificates that must be rejected as trust anchors.")]
		[Category("TLSClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates
		{
		get {
				try
				{
					sbx220w.QnT retval = ((sbx220w.QOT)obj).J();
					return (retval == null) ? null : new CertificateList(retval, false, 0);
				}
				catch(sbx220w.zi e)
				{
					// List properties translate engine errors to SecureBlackboxException, while
					// scalar and settings properties use SecureBlackboxTlsclientException.
					throw new SecureBlackboxException(e);
					}

}
		set {
				try
				{
					obj.QG((value == null) ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TLSClient")]
		[Browsable(false)]
		[Description("The TLS client certificate chain.")]
		public CertificateList ClientChain
		{
		get {
				try
				{
					// Read through the sbx220w.QOT view of obj but written through obj directly.
					sbx220w.QnT retval = ((sbx220w.QOT)obj).p();
					return (retval == null) ? null : new CertificateList(retval, false, 0);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
					}

}
		set {
				try
				{
					obj.Qf((value == null) ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("Returns the details of the underlying network connection.")]
		public ConnectionInfo ConnectionInfo
		{
		
			// Read-only, and each read builds a new ConnectionInfo around the engine object, or
			// returns null when the engine has none.
			get {
				try
				{
					sbx220w.QQr retval = obj.Qy();
					return (retval == null) ? null : new ConnectionInfo(retval);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		}
		/// <summary>
		/// Returning false keeps the designer from writing this read-only property into generated
		/// code; the other ShouldSerialize methods do the same for theirs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() { return false; }

		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TLSClient")]
		[Browsable(true)]
		[Description("Provides access to external signing and DC parameters.")]
		public ExternalCrypto ExternalCrypto
		{
		
			get {
				try
				{
					// Each read builds a fresh wrapper; changes made through it apply to the
					// engine object it wraps.
					sbx220w.QOQ retval = obj.QQ();
					return (retval == null) ? null : new ExternalCrypto(retval);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() { return false; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates
		{
		get {
				try
				{
					sbx220w.QnT retval = ((sbx220w.QOT)obj).K();
					return (retval == null) ? null : new CertificateList(retval, false, 0);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
					}

}
		set {
				try
				{
					obj.QO((value == null) ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Category("TLSClient")]
		[Description("Additional CRLs for chain validation.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs
		{
		get {
				try
				{
					// Same wrap-and-forward pattern as the certificate lists, with CRLList around
					// the engine list.
					sbx220w.Qnv retval = obj.a();
					return (retval == null) ? null : new CRLList(retval, false, 0);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
					}

}
		set {
				try
				{
					obj.Qw((value == null) ? null : (sbx220w.Qnv)value.GetUnderlyingObject());
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Category("TLSClient")]
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public OCSPResponseList KnownOCSPs
		{
		get {
				try
				{
					// Same wrap-and-forward pattern, with OCSPResponseList around the engine list.
					sbx220w.QnH retval = ((sbx220w.QOT)obj).H();
					return (retval == null) ? null : new OCSPResponseList(retval, false, 0);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
					}

}
		set {
				try
				{
					obj.Qr((value == null) ? null : (sbx220w.QnH)value.GetUnderlyingObject());
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("The proxy server settings.")]
		[Browsable(true)]
		[Category("TLSClient")]
		[ReadOnly(true)]
		public ProxySettings Proxy
		{
		
			get {
				try
				{
					// Read-only property; settings change through the returned wrapper rather than
					// by assigning a new ProxySettings.
					sbx220w.Dv retval = obj.b();
					return (retval == null) ? null : new ProxySettings(retval);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() { return false; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("TLSClient")]
		[Description("The TLS server's certificate chain.")]
		[Browsable(false)]
		public CertificateList ServerChain
		{
		
			get {
				try
				{
					sbx220w.QnT retval = obj.E();
					// Passes true as the second CertificateList argument where the other
					// certificate lists pass false; there is no setter.
					return (retval == null) ? null : new CertificateList(retval, true, 0);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
					}

}
		}

		[Category("TLSClient")]
		[Description("Manages network connection settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public SocketSettings SocketSettings
		{
		
			get {
				try
				{
					// Read-only, like Proxy; each read builds a new SocketSettings wrapper.
					sbx220w.Db retval = obj.i();
					return (retval == null) ? null : new SocketSettings(retval);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() { return false; }

		[Category("TLSClient")]
		[Description("Manages TLS layer settings.")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings
		{
		
			get {
				try
				{
					// Read-only, like Proxy; each read builds a new TLSSettings wrapper.
					sbx220w.zQ retval = obj.x();
					return (retval == null) ? null : new TLSSettings(retval);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() { return false; }

		[Category("TLSClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates
		{
		get {
				try
				{
					// Same wrap-and-forward pattern as BlockedCertificates.
					sbx220w.QnT retval = obj.U();
					return (retval == null) ? null : new CertificateList(retval, false, 0);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
					}

}
		set {
				try
				{
					obj.Qn((value == null) ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		[Description("Indicates whether the connection is active.")]
		[Category("TLSClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[ReadOnly(true)]
		public bool Connected
		{
			get {
				try
				{
					// Read live from the engine on each access; nothing is cached here.
					return obj.J();
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		}

		[Description("Indicates the endpoint where the error originates from.")]
		[DefaultValue(TlsclientErrorOrigins.eoLocal)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TLSClient")]
		public TlsclientErrorOrigins ErrorOrigin
		{
		get {
				try
				{
					// The engine's integer is cast straight to the enum, so an integer with no
					// named member becomes an unnamed enum value.
					return (TlsclientErrorOrigins) obj.S();
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		set {
				try
				{
					// The enum is passed on as its underlying integer.
					obj.K((int) value);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(TlsclientErrorSeverities.esWarning)]
		[Browsable(false)]
		[Category("TLSClient")]
		[Description("The severity of the error that happened.")]
		public TlsclientErrorSeverities ErrorSeverity
		{
		get {
				try
				{
					// Same direct integer-to-enum cast as ErrorOrigin.
					return (TlsclientErrorSeverities) obj.g();
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		set {
				try
				{
					obj.n((int) value);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
				}
			}
		}

		[Category("TLSClient")]
		[Description("Reserved.")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool FIPSMode
		{
		get {
				try
				{
					// The getter calls obj.d() while the setter goes through the sbx220w.zp view;
					// the constructor sets it to false there.
					return obj.d();
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

}
		set {
				try
				{
					((sbx220w.zp)obj).d(value);
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
				}
			}
		}

		[Browsable(false)]
		[Description("A memory buffer where the incoming data is collected.")]
		[Category("TLSClient")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public byte[] OutputBytes {
		
			get {
				try
				{
					// Returned as the engine gives it; whether the array is shared or a copy is up
					// to obj.K.
					return obj.K();
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

			}
		}

		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A string where the incoming data is collected.")]
		[DefaultValue("")]
		[Category("TLSClient")]
		public String OutputString {
		
			get {
				try
				{
					// Forwarded string result; no conversion or null handling happens here.
					return obj.Y();
				}
				catch(sbx220w.zi e)
				{
					throw new SecureBlackboxTlsclientException(e);
					}

			}
		}

		/// <summary>
		/// Runs the one-time license step first. "NodeID" is answered by sbx220w.r.A() without
		/// reaching the engine, and any other string is forwarded through sbx220w.zp.
		/// </summary>
		public String Config(String configurationString)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			if (configurationString == "NodeID") return sbx220w.r.A();
			try
			{
				return ((sbx220w.zp)obj).S(configurationString);
			}
			catch(sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
			}

		}
		
		/// <summary>
		/// Like every public operation below, it first makes the one-time sbx220w.f.L call when
		/// rtk_pass is false, then forwards and translates engine errors.
		/// </summary>
		public void Connect(String address, int port)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.R(address, port);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// Forwards to obj.H() after the same one-time license step.
		/// </summary>
		public void Disconnect()
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.H();
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// actionID and actionParams are forwarded unchanged and the engine's string result is
		/// returned.
		/// </summary>
		public String DoAction(String actionID, String actionParams)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				{
					return obj.kA(actionID, actionParams);
				}
			}
			catch(sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
			}

		}

		/// <summary>
		/// All three arguments go to the engine unchanged; nothing is returned here.
		/// </summary>
		public void ExportKeyMaterial(String lbl, byte[] context, int len)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.V(lbl, context, len);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
			}

		}

		/// <summary>
		/// size is forwarded unchanged to obj.d; ReceiveData below uses obj.W instead.
		/// </summary>
		public void ReceiveAllData(int size)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.d(size);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// size is forwarded unchanged to obj.W.
		/// </summary>
		public void ReceiveData(int size)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.W(size);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// The buffer reference is handed to the engine as is.
		/// </summary>
		public void SendData(byte[] buffer)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.b(buffer);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// Returns the engine's boolean result without change.
		/// </summary>
		public bool SendKeepAlive()
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.l();
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// The stream is passed through; the engine decides how it is read.
		/// </summary>
		public void SendStream(System.IO.Stream stream)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.t(stream);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// Sends the text through obj.R(String), an overload distinct from the one Connect uses.
		/// </summary>
		public void SendText(String text)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.R(text);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// No arguments; settings come from the properties above, such as TLSSettings.
		/// </summary>
		public void StartTLS()
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.p();
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}
		
		/// <summary>
		/// quiet is forwarded unchanged to the engine.
		/// </summary>
		public void StopTLS(bool quiet)
		{
			if (!rtk_pass)
				{
				sbx220w.f.L(859, typeof(Tlsclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.Y(quiet);
			}
			catch (sbx220w.zi e)
			{
				throw new SecureBlackboxTlsclientException(e);
				}

		}

	}

}
