/*
 * Wraps an inner object, held in obj, as a designer-friendly component that sends HTTP requests
 * and exposes their settings and results. The constructor creates the inner object with syncObj as
 * a lock the two share, then settles licensing by one of four paths. Each request method runs a
 * one-time license call, guarded by rtk_pass, before forwarding to obj. The inner object calls
 * back into the public Fire methods, which build event arguments and run the handler inline or
 * through the InvokeThrough control. They report handler failures to OnError and obj, and copy
 * writable fields back through one-element arrays.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// The designer wires OnTLSShutdown when the component is double-clicked, and
	/// LicenseManager.Validate in the constructor consults the provider type named by the attribute
	/// below.
	/// </summary>
	[DefaultEvent("OnTLSShutdown")]
	[System.ComponentModel.LicenseProvider(typeof(nsoftware.SecureBlackbox.RestclientExtraValues))]
	public class Restclient : System.ComponentModel.Component , sbx220w.QGz, sbx220w.Es, sbx220w.EH, sbx220w.za
	{
		/// <summary>
		/// Does all the real work; created once in the constructor and disposed in MyDispose.
		/// Properties and methods forward to it, some through casts to its other types.
		/// </summary>
		private sbx220w.Qwy obj;
		/// <summary>
		/// Lock shared with the inner object from construction; the Fire methods hold it while
		/// waiting for a handler marshalled to the UI thread.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext. Only the holder of this key can
		/// unlock the temporary context the constructor installs. It is static, so every instance
		/// uses the same key.
		/// </summary>
		static private readonly object licenseManagerLock = new object();

		/// <summary>
		/// Runtime license key. It comes from the constructor argument or the RuntimeLicense
		/// setter, or the getter fetches it lazily; null means no key is known yet.
		/// </summary>
		private string rtk = null;
		/// <summary>
		/// License granted on the plain LicenseManager.Validate path, kept only so MyDispose can
		/// dispose it.
		/// </summary>
		private System.ComponentModel.License lob;
		
		/// <summary>
		/// Nothing in this class assigns it, so GetHttpContext falls through to GetHttpContextBase.
		/// </summary>
		static private object httpCtx = null;

		/// <summary>
		/// Returns null here, so with httpCtx also null, GetHttpContext yields null and the
		/// constructor's web-context branch is not taken.
		/// </summary>
		static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Returns the cached context or the base lookup. Any exception from the lookup is
		/// swallowed and reported as null, which the constructor treats as no context.
		/// </summary>
		static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase ();
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// No container and no runtime key, so licensing falls to the LicenseManager paths unless
		/// the static check passes.
		/// </summary>
		public Restclient() : this(null, null)
		{
		}

		/// <summary>
		/// Takes a runtime key directly; a non-null key selects the key path and skips
		/// LicenseManager entirely.
		/// </summary>
		public Restclient(string rtk) : this(null, rtk)
		{
		}

		/// <summary>
		/// Designer constructor; registering with the container makes it dispose this component
		/// with the rest.
		/// </summary>
		public Restclient(System.ComponentModel.IContainer container) : this(container, null)
		{
		}
		/// <summary>
		/// Becomes true once a license step has run. The public methods test it before their
		/// one-time call, so the call runs per instance until it completes without throwing.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// Every other constructor chains here. The inner object is built and configured before
		/// licensing, so the licensing branches run even if that setup failed.
		/// </summary>
		public Restclient(System.ComponentModel.IContainer container, string rtk)
		{
			// Added before anything else, so the container owns disposal of this instance from the
			// start.
			if (container != null) container.Add(this);
			
			sbx220w.c.L();
			
			// Setup exceptions of the inner type caught below are swallowed, and construction
			// carries on to the licensing step.
			try
			{
				syncObj = new object();
				// The inner object receives this component, so it can call the Fire methods back,
				// and syncObj as the lock both sides use.
				obj = new sbx220w.Qwy(this, syncObj);


				((sbx220w.zp)obj).d(false);

				// Same setter KeepAlivePolicy uses, given 0. The next two are the setters behind
				// UseDigestAuth and UseNTLMAuth, given false to match their DefaultValue
				// attributes. The cast call just above is FIPSMode's setter, also given false.
				obj.d(0);
				obj.J(false);
				obj.U(false);
			}
			catch (sbx220w.zi)
			{}


			// Four licensing paths, tried in order: a static check that needs no key, an explicit
			// key, a temporary license context when a web context exists at runtime, and plain
			// LicenseManager.Validate. Only the first two set rtk_pass here; the other two leave
			// it false, so the first request method runs the one-time call.
			if (sbx220w.Qyy.H())
			{
				// Marks licensing done, so request methods skip their one-time call.
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				// Stored so RuntimeLicense returns it and later license calls receive it.
				this.rtk = rtk;
				// The same call request methods make when rtk_pass is false, made here at once
				// with the given key.
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
				sbx220w.c.A(rtk);
			}
			else if (GetHttpContext () != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// Locks the LicenseManager type object while the process-wide CurrentContext is
				// swapped, so two constructors on this path cannot interleave their swaps. Other
				// code that locks the same object waits as well.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					// Saved so the finally block can restore the process-wide context whatever
					// Validate does.
					System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try
					{
						// Installs a custom license context for the length of one Validate call.
						System.ComponentModel.LicenseManager.CurrentContext = new sbx220w.O ();
						// While locked, LicenseManager refuses to let other code replace
						// CurrentContext until this key unlocks it.
						System.ComponentModel.LicenseManager.LockContext (licenseManagerLock);
						// Both the result and any failure are discarded, because the catch below
						// is empty. On this path a LicenseException does not stop construction,
						// and lob stays null.
						System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Restclient), this);
					} catch (Exception)
					{
					}
					finally
					{
						// Unlock has to come before restoring, because LicenseManager rejects
						// setting CurrentContext while a context lock is held.
						System.ComponentModel.LicenseManager.UnlockContext (licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else
			{
				// Used at design time, or at runtime without a web context. Validate throws
				// LicenseException when no license is granted, and that exception leaves the
				// constructor. On success the license is held until disposal.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.SecureBlackbox.Restclient), this);
			}
		}

		/// <summary>
		/// Releases the held license first, then the inner object. lob is cleared, so a second call
		/// does not dispose the license again.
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

		/// <summary>
		/// The getter returns the cached key, or fetches one, passes a non-empty result to the
		/// static key holder, and returns "" instead of null. The setter treats "-" as a request to
		/// clear and ignores null or empty values.
		/// </summary>
		[Browsable(false), Description("Runtime license key (derived automatically from the development license)."),  DefaultValue(""), Category("RESTClient"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get
			{
				// A cached non-empty key returns at once without another lookup.
				if (rtk != null && rtk.Length > 0)
					return rtk;

				try 
				{
					// pos is required as a ref argument by the lookup; its value afterwards is not
					// used.
					int pos = 0;
					// Lookup failures are swallowed and leave rtk unchanged, so the getter then
					// returns "" for a null key.
					rtk = sbx220w.f.S(677, typeof(nsoftware.SecureBlackbox.Restclient), ref pos);
				}
				catch (Exception)
				{}
				
				// Only a non-empty fetched key is passed on, so a failed lookup does not overwrite
				// a key set elsewhere.
				if(!String.IsNullOrEmpty(rtk))
				{
					sbx220w.c.A(rtk);
				}
				
				// Example: no key stored and the lookup throws, so the result is "" and not null.
				return rtk == null ? "" : rtk;
			}
			set
			{
				// "-" is a sentinel and is never stored: it clears rtk and passes an empty string
				// on. Example: setting null or "" matches neither branch and changes nothing.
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
		/// MyDispose runs first. The finally block makes sure Component's own disposal (leaving its
		/// container, raising Disposed) still runs if releasing the inner object throws.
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
		/// The setter discards every value, so designer serialization can assign the default
		/// without effect. The getter always returns a fixed build string, which differs from
		/// DefaultValue.
		/// </summary>
		[Editor(typeof(nsoftware.SecureBlackbox.AboutRestclientTypeEditor), typeof(UITypeEditor)), ParenthesizePropertyName(true), DefaultValue("SecureBlackbox 2022 - www.nsoftware.example"), Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			get
			{
				return "SecureBlackbox 2022 [Build 8874]";
			}
			set
			{
			}
		}


		#region Events

		/// <summary>
		/// Each event has its own delegate and argument class; the matching Fire method below is
		/// the only code here that raises it.
		/// </summary>
		public delegate void OnSupercoreInterceptHandler(object sender, RestclientSupercoreInterceptEventArgs e);
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		public delegate void OnCookieHandler(object sender, RestclientCookieEventArgs e);
		[Description("Fired to report a received cookie.")]
		public event OnCookieHandler OnCookie;

		public delegate void OnDocumentBeginHandler(object sender, RestclientDocumentBeginEventArgs e);
		[Description("Marks the start of the incoming HTML document or file.")]
		public event OnDocumentBeginHandler OnDocumentBegin;

		public delegate void OnDocumentEndHandler(object sender, RestclientDocumentEndEventArgs e);
		[Description("Marks the successful receipt of the incoming HTML document or file.")]
		public event OnDocumentEndHandler OnDocumentEnd;

		public delegate void OnDynamicDataNeededHandler(object sender, RestclientDynamicDataNeededEventArgs e);
		[Description("Requests a portion of data to be uploaded from the application.")]
		public event OnDynamicDataNeededHandler OnDynamicDataNeeded;

		/// <summary>
		/// Raised by FireError, and also by every other Fire method when that method's handler
		/// throws.
		/// </summary>
		public delegate void OnErrorHandler(object sender, RestclientErrorEventArgs e);
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// FireExternalSign copies the args' SignedData back into the caller's array after the
		/// handler returns.
		/// </summary>
		public delegate void OnExternalSignHandler(object sender, RestclientExternalSignEventArgs e);
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		public delegate void OnHeadersPreparedHandler(object sender, RestclientHeadersPreparedEventArgs e);
		[Description("Fires when the request headers have been formed and are about to be sent to the server.")]
		public event OnHeadersPreparedHandler OnHeadersPrepared;

		public delegate void OnHeadersReceivedHandler(object sender, RestclientHeadersReceivedEventArgs e);
		[Description("Fires when the HTTP response headers have just been received from the server.")]
		public event OnHeadersReceivedHandler OnHeadersReceived;

		public delegate void OnNotificationHandler(object sender, RestclientNotificationEventArgs e);
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		public delegate void OnProgressHandler(object sender, RestclientProgressEventArgs e);
		[Description("Fires periodically during the data transfer.")]
		public event OnProgressHandler OnProgress;

		public delegate void OnRedirectionHandler(object sender, RestclientRedirectionEventArgs e);
		[Description("Fires when the server suggests a redirect.")]
		public event OnRedirectionHandler OnRedirection;

		public delegate void OnTLSCertNeededHandler(object sender, RestclientTLSCertNeededEventArgs e);
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;

		/// <summary>
		/// FireTLSCertValidate returns the handler's Accept choice to the inner object through an
		/// array slot.
		/// </summary>
		public delegate void OnTLSCertValidateHandler(object sender, RestclientTLSCertValidateEventArgs e);
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		public delegate void OnTLSEstablishedHandler(object sender, RestclientTLSEstablishedEventArgs e);
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		public delegate void OnTLSHandshakeHandler(object sender, RestclientTLSHandshakeEventArgs e);
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		public delegate void OnTLSPSKHandler(object sender, RestclientTLSPSKEventArgs e);
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;

		public delegate void OnTLSShutdownHandler(object sender, RestclientTLSShutdownEventArgs e);
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;
		#endregion

		#region Other properties

		/// <summary>
		/// When set, and an event fires on a thread other than the control's, every Fire method
		/// marshals the handler through BeginInvoke and waits for it. Otherwise handlers run on the
		/// calling thread.
		/// </summary>
		[Browsable(true), DefaultValue(null), Description("If set to a valid Control, all event calls are synchronized through it.")]
		public Control InvokeThrough
		{
			get
			{
				return invoker;
			}
			set
			{
				invoker = value;
			}
		}

		/// <summary>
		/// Null by default, so all events run inline.
		/// </summary>
		private Control invoker = null;

		/// <summary>
		/// Both get and set go to the inner object through a cast. This class does not compare the
		/// value with syncObj.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot
		{
			get
			{
				return ((sbx220w.zp)obj).O();
			}
			set
			{
				((sbx220w.zp)obj).a(value);
			}
		}
		#endregion

#region FireEvent methods
		/// <summary>
		/// Called by the inner object; does nothing when no handler is attached. Every Fire method
		/// has this shape: build args with the inner charset, run the handler inline or through
		/// InvokeThrough, and on an exception wrap it with code -1. The wrapped error is reported
		/// to OnError and handed to obj, not rethrown.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) 
		{
			if (OnSupercoreIntercept != null)
			{
				RestclientSupercoreInterceptEventArgs e = new RestclientSupercoreInterceptEventArgs();
				// Each args instance gets the inner object's charset before its other fields are
				// set.
				e.Charset = obj.IP();
				e._opId = opId; e._id = id; e._obj = sbbObj;

				try
				{
					// InvokeRequired is true only when the control's handle belongs to another
					// thread, so calls already on the UI thread take the direct branch.
					if (invoker != null && invoker.InvokeRequired)
					{
						// syncObj stays held for the whole marshalled call. The loop polls
						// IsCompleted, calling a helper with syncObj and 10 on each pass, until
						// the UI thread has run the handler.
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							// EndInvoke rethrows any exception the handler raised on the UI
							// thread, so it reaches the same catch as a direct call.
							invoker.EndInvoke(ar);
						}
					}
					else
						OnSupercoreIntercept(this, e);
				}
				catch (Exception ex)
				{
					// The wrapper takes the original exception, code -1, and a message naming the
					// event; OnError then reads the code and text back from the wrapper.
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);

					// OnError is called directly here, not through InvokeThrough. An exception
					// thrown by OnError itself leaves this catch and the Fire method.
					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					// The wrapped error goes to the inner object and is not rethrown to this
					// method's caller.
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// Same pattern as FireSupercoreIntercept; the cookie text goes into the args unchanged,
		/// and nothing is copied back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCookie(string cookieText) 
		{
			if (OnCookie != null)
			{
				RestclientCookieEventArgs e = new RestclientCookieEventArgs();
				e.Charset = obj.IP();
				e._CookieText = cookieText;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnCookie, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnCookie(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the Cookie event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// The args carry only the charset; nothing is read back after the handler.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentBegin() 
		{
			if (OnDocumentBegin != null)
			{
				RestclientDocumentBeginEventArgs e = new RestclientDocumentBeginEventArgs();
				e.Charset = obj.IP();
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnDocumentBegin, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnDocumentBegin(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the DocumentBegin event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// Mirrors FireDocumentBegin: charset only and no copy-back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDocumentEnd() 
		{
			if (OnDocumentEnd != null)
			{
				RestclientDocumentEndEventArgs e = new RestclientDocumentEndEventArgs();
				e.Charset = obj.IP();
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnDocumentEnd, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnDocumentEnd(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the DocumentEnd event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// bytesNeeded is passed in, but nothing is copied back from the args afterwards. In this
		/// class the DynamicData setter is the member that hands upload bytes to the inner object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDynamicDataNeeded(int bytesNeeded) 
		{
			if (OnDynamicDataNeeded != null)
			{
				RestclientDynamicDataNeededEventArgs e = new RestclientDynamicDataNeededEventArgs();
				e.Charset = obj.IP();
				e._BytesNeeded = bytesNeeded;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnDynamicDataNeeded, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnDynamicDataNeeded(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the DynamicDataNeeded event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// Raises OnError for errors the inner object reports. If the OnError handler throws, the
		/// failure is wrapped and passed to obj without calling OnError again, so a failing error
		/// handler cannot recurse.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) 
		{
			if (OnError != null)
			{
				RestclientErrorEventArgs e = new RestclientErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode; e._Description = description;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnError(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// signedData works as a one-element in/out slot: element 0 seeds the args and then
		/// receives the handler's value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) 
		{
			if (OnExternalSign != null)
			{
				RestclientExternalSignEventArgs e = new RestclientExternalSignEventArgs();
				e.Charset = obj.IP();
				// Reads signedData[0], so a null or empty array throws here, before any handler
				// runs.
				e._OperationId = operationId; e._HashAlgorithm = hashAlgorithm; e._Pars = pars; e._Data = data; e._SignedData = signedData[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnExternalSign(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
				// The copy-back runs after the try/catch, so even when the handler threw, whatever
				// it had set in SignedData is returned.
				signedData[0] = (string)e._SignedData;
			}
		}

		/// <summary>
		/// Charset-only args with no copy-back; same dispatch and error path as the others.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersPrepared() 
		{
			if (OnHeadersPrepared != null)
			{
				RestclientHeadersPreparedEventArgs e = new RestclientHeadersPreparedEventArgs();
				e.Charset = obj.IP();
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnHeadersPrepared, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnHeadersPrepared(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the HeadersPrepared event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// Charset-only args with no copy-back, like FireHeadersPrepared.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeadersReceived() 
		{
			if (OnHeadersReceived != null)
			{
				RestclientHeadersReceivedEventArgs e = new RestclientHeadersReceivedEventArgs();
				e.Charset = obj.IP();
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnHeadersReceived, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnHeadersReceived(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the HeadersReceived event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// Both strings go to the handler as given; nothing is read back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) 
		{
			if (OnNotification != null)
			{
				RestclientNotificationEventArgs e = new RestclientNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID; e._EventParam = eventParam;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnNotification(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the Notification event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// cancel[0] seeds the args' Cancel flag and receives the handler's choice. Example: total
		/// 1000, current 250, cancel[0] false; a handler that sets Cancel true leaves cancel[0]
		/// true for the inner object.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) 
		{
			if (OnProgress != null)
			{
				RestclientProgressEventArgs e = new RestclientProgressEventArgs();
				e.Charset = obj.IP();
				e._Total = total; e._Current = current; e._Cancel = cancel[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnProgress, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnProgress(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the Progress event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
				// Runs even if the handler threw, so the flag reflects whatever the handler had
				// set before failing.
				cancel[0] = (bool)e._Cancel;
			}
		}

		/// <summary>
		/// Two in/out slots: newURL[0] and allowRedirection[0] both seed the args. Both are
		/// overwritten from the args after the handler, so a handler may change the target URL or
		/// refuse the redirect.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirection(string oldURL, string[] newURL, bool[] allowRedirection) 
		{
			if (OnRedirection != null)
			{
				RestclientRedirectionEventArgs e = new RestclientRedirectionEventArgs();
				e.Charset = obj.IP();
				e._OldURL = oldURL; e._NewURL = newURL[0]; e._AllowRedirection = allowRedirection[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnRedirection, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnRedirection(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the Redirection event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
				// Both slots are written back after the try/catch, whether or not the handler
				// threw.
				newURL[0] = (string)e._NewURL;
				allowRedirection[0] = (bool)e._AllowRedirection;
			}
		}

		/// <summary>
		/// The args carry only the host and CA names; no certificate is copied back by this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) 
		{
			if (OnTLSCertNeeded != null)
			{
				RestclientTLSCertNeededEventArgs e = new RestclientTLSCertNeededEventArgs();
				e.Charset = obj.IP();
				e._Host = host; e._CANames = CANames;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnTLSCertNeeded(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// accept[0] goes in and the handler's Accept comes back. With no handler attached the
		/// method returns at once, and accept[0] keeps the caller's value.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) 
		{
			if (OnTLSCertValidate != null)
			{
				RestclientTLSCertValidateEventArgs e = new RestclientTLSCertValidateEventArgs();
				e.Charset = obj.IP();
				e._ServerHost = serverHost; e._ServerIP = serverIP; e._Accept = accept[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnTLSCertValidate(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
				// Written back after the try/catch, so a handler that throws still leaves its last
				// Accept value here.
				accept[0] = (bool)e._Accept;
			}
		}

		/// <summary>
		/// connectionId is passed on as the same array reference; abort[0] is in/out like the other
		/// flag slots.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) 
		{
			if (OnTLSEstablished != null)
			{
				RestclientTLSEstablishedEventArgs e = new RestclientTLSEstablishedEventArgs();
				e.Charset = obj.IP();
				e._Host = host; e._Version = version; e._Ciphersuite = ciphersuite; e._ConnectionId = connectionId; e._Abort = abort[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnTLSEstablished(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
				abort[0] = (bool)e._Abort;
			}
		}

		/// <summary>
		/// abort[0] seeds the args and receives the handler's choice before the handshake goes on.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) 
		{
			if (OnTLSHandshake != null)
			{
				RestclientTLSHandshakeEventArgs e = new RestclientTLSHandshakeEventArgs();
				e.Charset = obj.IP();
				e._Host = host; e._Abort = abort[0];
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnTLSHandshake(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
				abort[0] = (bool)e._Abort;
			}
		}

		/// <summary>
		/// Host and hint go to the handler; nothing is copied back by this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint) 
		{
			if (OnTLSPSK != null)
			{
				RestclientTLSPSKEventArgs e = new RestclientTLSPSKEventArgs();
				e.Charset = obj.IP();
				e._Host = host; e._Hint = hint;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnTLSPSK, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnTLSPSK(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}

		/// <summary>
		/// The last Fire method; the host is passed through and nothing is read back.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) 
		{
			if (OnTLSShutdown != null)
			{
				RestclientTLSShutdownEventArgs e = new RestclientTLSShutdownEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock(syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new object[] {this, e});
							while (!ar.IsCompleted)
								sbx220w.zz.H(syncObj, 10);

							invoker.EndInvoke(ar);
						}
					}
					else
						OnTLSShutdown(this, e);
				}
				catch (Exception ex)
				{
					sbx220w.zi ex2 = new sbx220w.zi(ex, -1, 
              "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);

					if (OnError != null)
					{
					  RestclientErrorEventArgs voe = new RestclientErrorEventArgs();
					  voe._ErrorCode = ex2.p();
					  voe._Description = ex2.W();
						OnError(this, voe);
					}
					obj.f(ex2);
				}
			}
		}
#endregion

		/// <summary>
		/// Each get wraps the inner list in a new CertificateList, passing false and 0. The set
		/// unwraps through GetUnderlyingObject, and null passes null. Caught inner exceptions
		/// become SecureBlackboxException.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("The certificates that must be rejected as trust anchors.")]
		public CertificateList BlockedCertificates
		{
			get 
			{
				try
				{
					sbx220w.QnT ret619 = ((sbx220w.QOT)obj).J();
					return ret619 == null ? null : new nsoftware.SecureBlackbox.CertificateList(ret619, false, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.QG(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Same wrap and unwrap scheme as BlockedCertificates, reached without a cast.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("The TLS client certificate chain.")]
		public CertificateList ClientChain
		{
			get 
			{
				try
				{
					sbx220w.QnT ret644 = obj.p();
					return ret644 == null ? null : new nsoftware.SecureBlackbox.CertificateList(ret644, false, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.Qf(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only. A new wrapper is built on each read, and inner errors become the
		/// component-specific exception type, unlike the list properties.
		/// </summary>
		[ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Returns the details of the underlying network connection.")]
		[ Browsable( false ) ]
		public ConnectionInfo ConnectionInfo
		{
			get 
			{
				try
				{
					sbx220w.QQr ret665 = obj.Qy();
					return ret665 == null ? null : new nsoftware.SecureBlackbox.ConnectionInfo(ret665);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}
		/// <summary>
		/// Returning false tells designer serialization never to write this property.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo()
		{
			return false;
		}

		/// <summary>
		/// No setter; a new wrapper over the inner object's value is returned on each read.
		/// </summary>
		[ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("Provides access to external signing and DC parameters.")]
		[ Browsable( true ) ]
		public ExternalCrypto ExternalCrypto
		{
			get 
			{
				try
				{
					sbx220w.QOQ ret690 = obj.QQ();
					return ret690 == null ? null : new nsoftware.SecureBlackbox.ExternalCrypto(ret690);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}
		/// <summary>
		/// Excluded from designer serialization, like ConnectionInfo.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}

		/// <summary>
		/// Same wrap and unwrap scheme as BlockedCertificates.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("Additional certificates for chain validation.")]
		public CertificateList KnownCertificates
		{
			get 
			{
				try
				{
					sbx220w.QnT ret701 = obj.K();
					return ret701 == null ? null : new nsoftware.SecureBlackbox.CertificateList(ret701, false, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.QO(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Uses CRLList in place of CertificateList, with the same false and 0 arguments and the
		/// same null handling.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("Additional CRLs for chain validation.")]
		public CRLList KnownCRLs
		{
			get 
			{
				try
				{
					sbx220w.Qnv ret732 = obj.a();
					return ret732 == null ? null : new nsoftware.SecureBlackbox.CRLList(ret732, false, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.Qw(value == null ? null : (sbx220w.Qnv)value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Reached through a cast for the get but not for the set; both sides pass null through.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("Additional OCSP responses for chain validation.")]
		public OCSPResponseList KnownOCSPs
		{
			get 
			{
				try
				{
					sbx220w.QnH ret763 = ((sbx220w.QOT)obj).H();
					return ret763 == null ? null : new nsoftware.SecureBlackbox.OCSPResponseList(ret763, false, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.Qr(value == null ? null : (sbx220w.QnH)value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// No setter, so callers change proxy options through the returned wrapper object.
		/// </summary>
		[ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("The proxy server settings.")]
		[ Browsable( true ) ]
		public ProxySettings Proxy
		{
			get 
			{
				try
				{
					sbx220w.Dv ret796 = obj.b();
					return ret796 == null ? null : new nsoftware.SecureBlackbox.ProxySettings(ret796);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return false;
		}

		/// <summary>
		/// No setter; headers are edited through the returned list, which is built with false as
		/// its second argument.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("RESTClient"), Description("Contains HTTP request headers.")]
		public StringNameValuePairList RequestHeaders
		{
			get 
			{
				try
				{
					sbx220w.Qyi ret815 = obj.d();
					return ret815 == null ? null : new nsoftware.SecureBlackbox.StringNameValuePairList(ret815, false, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// The setter unwraps with Unwrap, not GetUnderlyingObject, and passes null as null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Provides access to common HTTP request properties.")]
		[ Browsable( false ) ]
		public HTTPRequestParameters RequestParameters
		{
			get 
			{
				try
				{
					sbx220w.ET ret826 = obj.yT();
					return ret826 == null ? null : new nsoftware.SecureBlackbox.HTTPRequestParameters(ret826);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
			set
			{
				try
				{
					obj.K(value == null ? null : (sbx220w.ET)value.Unwrap());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Unlike the other ShouldSerialize methods, this one reports true whenever the getter
		/// yields a wrapper. Because it calls the getter, inner errors can surface here.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRequestParameters()
		{
			return RequestParameters != null;
		}

		/// <summary>
		/// Built with true as the second argument, as ServerChain is, unlike the request-side lists
		/// that pass false.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("RESTClient"), Description("Contains the HTTP server's response headers.")]
		public StringNameValuePairList ResponseHeaders
		{
			get 
			{
				try
				{
					sbx220w.Qyi ret841 = obj.g();
					return ret841 == null ? null : new nsoftware.SecureBlackbox.StringNameValuePairList(ret841, true, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only wrapper over the response parameters, excluded from serialization below.
		/// </summary>
		[ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Contains the HTTP server's response parameters.")]
		[ Browsable( false ) ]
		public HTTPResponseParameters ResponseParameters
		{
			get 
			{
				try
				{
					sbx220w.Ev ret846 = obj.yy();
					return ret846 == null ? null : new nsoftware.SecureBlackbox.HTTPResponseParameters(ret846);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeResponseParameters()
		{
			return false;
		}

		/// <summary>
		/// Read-only; wrapped with true, like ResponseHeaders.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Category("RESTClient"), Description("The TLS server's certificate chain.")]
		public CertificateList ServerChain
		{
			get 
			{
				try
				{
					sbx220w.QnT ret863 = obj.E();
					return ret863 == null ? null : new nsoftware.SecureBlackbox.CertificateList(ret863, true, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// No setter; a fresh wrapper on every read.
		/// </summary>
		[ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("Manages network connection settings.")]
		[ Browsable( true ) ]
		public SocketSettings SocketSettings
		{
			get 
			{
				try
				{
					sbx220w.Db ret880 = obj.i();
					return ret880 == null ? null : new nsoftware.SecureBlackbox.SocketSettings(ret880);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		/// <summary>
		/// No setter; a fresh wrapper on every read, and excluded from serialization.
		/// </summary>
		[ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("Manages TLS layer settings.")]
		[ Browsable( true ) ]
		public TLSSettings TLSSettings
		{
			get 
			{
				try
				{
					sbx220w.zQ ret903 = obj.x();
					return ret903 == null ? null : new nsoftware.SecureBlackbox.TLSSettings(ret903);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <summary>
		/// Same wrap and unwrap scheme as BlockedCertificates.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Category("RESTClient"), Description("A list of trusted certificates for chain validation.")]
		public CertificateList TrustedCertificates
		{
			get 
			{
				try
				{
					sbx220w.QnT ret914 = obj.U();
					return ret914 == null ? null : new nsoftware.SecureBlackbox.CertificateList(ret914, false, 0);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
			set
			{
				try
				{
					obj.Qn(value == null ? null : (sbx220w.QnT)value.GetUnderlyingObject());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxException(ex);
				}
			}
		}

		/// <summary>
		/// Passed through both ways with no checks in this layer; caught inner exceptions become
		/// the component exception type.
		/// </summary>
		[Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Specifies a custom request verb.")]
		public string CustomRequest
		{
			get
			{
				try
				{
					return obj.M();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
			set
			{
				try
				{
					obj.Y(value);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// The setter clones the array, so later changes to the caller's array do not reach the
		/// inner object. The getter returns whatever the inner object gives, with no clone.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Takes a piece of data to be sent to the server within a dynamic POST or PUT request.")]
		public byte[] DynamicData
		{
			get
			{
				try
				{
					return obj.f();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
			set
			{
				try
				{
					obj.O(value == null ? (byte[])null : (byte[])value.Clone());
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Reached through a cast to another inner type; the constructor calls this setter with
		/// false.
		/// </summary>
		[DefaultValue(false), Browsable(true), Category("RESTClient"), Description("Reserved.")]
		public bool FIPSMode
		{
			get
			{
				try
				{
					return ((sbx220w.zp)obj).d();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
			set
			{
				try
				{
					((sbx220w.zp)obj).d(value);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Stored as an int. The getter casts back, so an int with no matching member would come
		/// back as an unnamed enum value.
		/// </summary>
		[DefaultValue(RestclientKeepAlivePolicies.ckapStandardDefined), Description("Defines the keep-alive handling policy."), Category("RESTClient"), Browsable(true)]
		public RestclientKeepAlivePolicies KeepAlivePolicy
		{
			get
			{
				try
				{
					return (RestclientKeepAlivePolicies)obj.yM();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
			set
			{
				try
				{
					obj.d((int)value);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only byte form of the response content; the array comes straight from the inner
		/// object.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Contains the response content."), ReadOnly(true)]
		public byte[] OutputBytes
		{
			get
			{
				try
				{
					return obj.Q();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only string form of the response content.
		/// </summary>
		[ReadOnly(true), Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Contains the response content.")]
		public string OutputString
		{
			get
			{
				try
				{
					return obj.l();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only; comes from the inner object on each read.
		/// </summary>
		[ReadOnly(true), Browsable(false), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Category("RESTClient"), Description("Contains the Reason Phrase element of the server's response.")]
		public string ReasonPhrase
		{
			get
			{
				try
				{
					return obj.J();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Read-only; the DefaultValue of 0 applies to the designer only.
		/// </summary>
		[DefaultValue(0), Category("RESTClient"), Description("Contains the Status Code element of the server's response."), Browsable(false), ReadOnly(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int StatusCode
		{
			get
			{
				try
				{
					return obj.H();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// The constructor sets this false through the same setter.
		/// </summary>
		[DefaultValue(false), Description("Enables or disables the HTTP Digest authentication."), Browsable(true), Category("RESTClient")]
		public bool UseDigestAuth
		{
			get
			{
				try
				{
					return obj.W();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
			set
			{
				try
				{
					obj.J(value);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// The constructor sets this false through the same setter.
		/// </summary>
		[DefaultValue(false), Description("Enables or disables NTLM authentication."), Browsable(true), Category("RESTClient")]
		public bool UseNTLMAuth
		{
			get
			{
				try
				{
					return obj.R();
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
			set
			{
				try
				{
					obj.U(value);
				}
				catch (sbx220w.zi ex)
				{
					throw new SecureBlackboxRestclientException(ex);
				}
			}
		}

		/// <summary>
		/// Every public method begins with this guard. If rtk_pass is false, the one-time call runs
		/// with the current rtk, which may be null, and rtk_pass is set. If that call throws,
		/// rtk_pass stays false and the call repeats next time.
		/// </summary>
		public string Config(string configurationString)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			// "NodeID" is answered by a static helper and never reaches the inner object. The
			// match is exact and case-sensitive.
			if (configurationString == "NodeID")
				return sbx220w.r.A();
			
			try
			{
				return ((sbx220w.zp)obj).S(configurationString);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Returns nothing; caught inner exceptions become SecureBlackboxRestclientException, as in
		/// every method below.
		/// </summary>
		public void Delete(string url)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.U(url);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Passes both strings through and returns the inner object's reply unchanged.
		/// </summary>
		public string DoAction(string actionID, string actionParams)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.kA(actionID, actionParams);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Returns nothing; the response is read from the component's properties afterwards.
		/// </summary>
		public void Get(string url)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.d(url);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Unlike Get, this returns the bytes the inner call produces.
		/// </summary>
		public byte[] GetBytes(string url)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.x(url);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Both strings are forwarded; this layer does not check the path.
		/// </summary>
		public void GetFile(string url, string filename)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.M(url, filename);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// The stream is handed over as it is; this layer neither positions nor closes it.
		/// </summary>
		public void GetStream(string url, Stream outputStream)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.V(url, outputStream);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Same guard and forwarding as Get.
		/// </summary>
		public void Head(string url)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.C(url);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Same guard and forwarding as Get.
		/// </summary>
		public void Options(string url)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.J(url);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Sends a string body; the other Post methods differ only in how the body is given.
		/// </summary>
		public void Post(string url, string content)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.d(url, content);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// The array is passed without cloning, unlike the DynamicData setter.
		/// </summary>
		public void PostBytes(string url, byte[] contentBytes)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.g(url, contentBytes);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Forwards URL and file name.
		/// </summary>
		public void PostFile(string url, string filename)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.yT(url, filename);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Same arguments as Post, forwarded to a different inner call.
		/// </summary>
		public void PostJSON(string url, string content)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.R(url, content);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Like GetStream, the stream passes through unopened and unclosed.
		/// </summary>
		public void PostStream(string url, Stream inputStream)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.yy(url, inputStream);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// All five strings are forwarded in order; no field encoding happens in this layer.
		/// </summary>
		public void PostWebForm(string url, string fields, string fileField, string fileName, string contentType)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.y(url, fields, fileField, fileName, contentType);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Same arguments as Post, forwarded to a different inner call.
		/// </summary>
		public void PostXML(string url, string content)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.Y(url, content);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// Put counterpart of Post, with the same guard and error mapping.
		/// </summary>
		public void Put(string url, string content)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.H(url, content);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// The array is passed without cloning.
		/// </summary>
		public void PutBytes(string url, byte[] contentBytes)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.J(url, contentBytes);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// The only request method that reaches its inner call through a cast to another type.
		/// </summary>
		public void PutFile(string url, string filename)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				((sbx220w.Em)obj).R(url, filename);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// String body, forwarded like Put.
		/// </summary>
		public void PutJSON(string url, string content)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.V(url, content);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// The stream passes through unopened and unclosed.
		/// </summary>
		public void PutStream(string url, Stream inputStream)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.W(url, inputStream);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// String body, forwarded like Put.
		/// </summary>
		public void PutXML(string url, string content)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.J(url, content);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
		/// <summary>
		/// The last request method; same guard, forwarding and exception mapping as the others.
		/// </summary>
		public void Trace(string url)
		{
			if (!rtk_pass)
			{
				sbx220w.f.L(677, typeof(nsoftware.SecureBlackbox.Restclient), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.b(url);
			}
			catch (sbx220w.zi ex)
			{
				throw new SecureBlackboxRestclientException(ex);
			}
		}
	}
}
