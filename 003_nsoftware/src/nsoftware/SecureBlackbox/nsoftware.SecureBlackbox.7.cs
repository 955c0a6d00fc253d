using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Web;
using System.Threading;
using System.Collections.Generic;
using System.Security;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using sbx220w;

namespace nsoftware.SecureBlackbox {
	/// <summary>The module for receiving email via POP3 in a secure way.</summary>
	[LicenseProviderAttribute(typeof(Pop3clientExtraValues))][DefaultEvent("OnTLSShutdown")]public class Pop3client: System.ComponentModel.Component, System.IDisposable , Qfw, za {
		#region Protected
		/// <summary>
		/// Created once in the constructor. Every property, method and event charset goes through
		/// this object.
		/// </summary>
		private Qfr obj;

		/// <summary>
		/// Handed to the inner object at construction, and held while an event is marshaled to the
		/// InvokeThrough control.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// This is static, so a value set here applies to every instance's constructor check.
		/// </summary>
		private static object httpCtx = null;

		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// Any exception while looking up the context counts as "no HTTP context", so the
		/// constructor then takes the LicenseManager.Validate path.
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

		#endregion

		#region Public
		public Pop3client() : this(null, null) {}
		public Pop3client(string rtk) : this(null, rtk) {}
		public Pop3client(System.ComponentModel.IContainer container) : this(container, null) {}
		/// <summary>
		/// When true, methods skip their first-call f.L registration. The constructor sets it on
		/// the Qyy.H() and explicit-key paths.
		/// </summary>
		private bool rtk_pass = false;
		public Pop3client(System.ComponentModel.IContainer container, string rtk)
		{
			// With a container, the container owns this instance and disposes it along with
			// itself. Without one, the caller must call Dispose.
			if (container != null)
			{
				container.Add(this);
			}

			// This runs before the inner object exists, and also when the container registration
			// above has already added this instance.
			sbx220w.c.L();

			try
			{
				syncObj = new object();
				obj = new Qfr(this, syncObj);
				((zp)obj).d(false);

				obj.l("");
				obj.H("");
			}
			catch (zi e) {}

			// Exactly one licensing branch runs. If Qyy.H() is true, neither rtk nor
			// LicenseManager is used. A non-null rtk is stored and registered with f.L and c.A
			// before rtk_pass is set.
			if (Qyy.H())
			{
				rtk_pass = true;
			}
			else if (rtk != null)
			{
				this.rtk = rtk;
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
				c.A(rtk);
			}
			else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
			{
				// The lock on typeof(LicenseManager) keeps two instances from swapping
				// CurrentContext at once. Without it, one could restore the other's temporary
				// context.
				lock (typeof(LicenseManager))
				{
					LicenseContext old = LicenseManager.CurrentContext;

					try
					{
						LicenseManager.CurrentContext = new O();

						// While the context is locked, other code cannot replace CurrentContext
						// until the finally block unlocks it.
						LicenseManager.LockContext(licenseManagerLock);

						LicenseManager.Validate(typeof(Pop3client), this);
					}
					catch (Exception e_)
					{
					}
					finally
					{
						// Unlock must come before restoring CurrentContext, because LicenseManager
						// refuses to change the current context while it is locked. Unlock also
						// needs the same licenseManagerLock object that locked it.
						LicenseManager.UnlockContext(licenseManagerLock);

						LicenseManager.CurrentContext = old;
					}
				}
			}
			else
			{
				// LicenseManager.Validate throws a LicenseException when no valid license is
				// found, so a failure here fails the constructor. The returned license is kept in
				// lob and released in MyDispose.
				lob = LicenseManager.Validate(typeof(Pop3client), this);
			}
		}

		private void MyDispose()
		{
			// lob is cleared after disposal, so a later call does not dispose the license twice.
			if (lob != null)
			{
				lob.Dispose();
				lob = null;
			}
			// obj is null only when its constructor threw during this component's construction.
			if (obj != null) obj.Dispose();
		}

		/// <summary>Runtime license key (derived automatically from the development license).</summary>
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("POP3Client")]
		public string RuntimeLicense
		{
			get
			{
				// A non-empty key, whether passed to the constructor or set, is returned as is,
				// without querying f.S.
				if (rtk != null && rtk.Length > 0) return rtk;
				try
				{
					Int32 ___code___ = 0;
					// The ref code value is not read afterwards. Only the returned key matters,
					// and any exception from the lookup leaves rtk as it was.
					rtk = f.S(303, typeof(Pop3client), ref ___code___);
				}
				catch (Exception e_)
				{
				}
				if (!string.IsNullOrEmpty(rtk))
				{
					c.A(rtk);
				}

				// A caller never gets null from this property. An unset key reads as "".
				return rtk == null ? "" : rtk;
			}
			set
			{
				// "-" is the only way to clear the key. It clears rtk and passes "" to c.A. Null
				// and "" are ignored, so neither of them clears a stored key.
				if (value == "-")
				{
					rtk = null;
					c.A("");
				}
				else if (value != null && value.Length > 0)
				{
					rtk = value;
					c.A(rtk);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// base.Dispose runs in finally, so the component is removed from its container even if
			// releasing lob or obj throws.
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

		#region EventSink
		private OnSupercoreInterceptHandler onSupercoreIntercept;

		private OnBeforeAuthHandler onBeforeAuth;

		private OnCommandHandler onCommand;

		private OnCommandReplyHandler onCommandReply;

		private OnCommandReplyDataHandler onCommandReplyData;

		private OnErrorHandler onError;

		private OnExternalSignHandler onExternalSign;

		private OnNotificationHandler onNotification;

		private OnProgressHandler onProgress;

		private OnTLSCertNeededHandler onTLSCertNeeded;

		private OnTLSCertValidateHandler onTLSCertValidate;

		private OnTLSEstablishedHandler onTLSEstablished;

		private OnTLSHandshakeHandler onTLSHandshake;

		private OnTLSPSKHandler onTLSPSK;

		private OnTLSShutdownHandler onTLSShutdown;

		/// <summary>
		/// When null, events run on whatever thread raises them.
		/// </summary>
		private System.Windows.Forms.Control invoker = null;

		[Editor(typeof(AboutPop3clientTypeEditor), typeof(UITypeEditor))]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("SecureBlackbox 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		public string About
		{
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			// The setter ignores its value, so a designer can assign About without error. The
			// getter always returns the fixed string.
			set{ }
		}

		/// <summary>Allows to work with underlying SBB component.</summary>
		///
		/// <remarks>
		/// This event allows working with the underlying SecureBlackbox component directly using its native API.
		/// </remarks>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept
		{
			add
			{ OnSupercoreInterceptHandler a = this.onSupercoreIntercept; OnSupercoreInterceptHandler b; do { b = a; OnSupercoreInterceptHandler n = (OnSupercoreInterceptHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onSupercoreIntercept, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnSupercoreInterceptHandler a = this.onSupercoreIntercept; OnSupercoreInterceptHandler b; do { b = a; OnSupercoreInterceptHandler n = (OnSupercoreInterceptHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onSupercoreIntercept, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj)
		{
			// With no subscriber, no event args are built and nothing is reported.
			if (this.onSupercoreIntercept != null)
			{
				Pop3clientSupercoreInterceptEventArgs e = new Pop3clientSupercoreInterceptEventArgs();
				object syncRoot;

				// Every event args object gets the charset reported by the inner object at the
				// moment it fires.
				e.Charset = this.obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;

				try
				{
					// Only when a control is set and the caller is off that control's thread is
					// the handler marshaled. Control.InvokeRequired returns false when no window
					// handle exists yet, so the handler then runs on the current thread.
					if (invoker != null && invoker.InvokeRequired)
					{
						// syncObj stays held from BeginInvoke until EndInvoke. The loop polls
						// IsCompleted, calling zz.H(syncObj, 10) between checks, until the
						// control's thread has run the handler.
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onSupercoreIntercept, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							// EndInvoke rethrows an exception raised by the handler on the
							// control's thread. That lets the catch below treat marshaled and
							// direct calls the same way.
							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onSupercoreIntercept(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						// An exception thrown by the OnError handler at this point is not caught
						// here and leaves this method.
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>Fires before the authentication starts.</summary>
		///
		/// <remarks>
		/// Fires before the authentication starts.
		/// </remarks>
		[Description("Fires before the authentication starts.")]
		public event OnBeforeAuthHandler OnBeforeAuth
		{
			add
			{ OnBeforeAuthHandler a = this.onBeforeAuth; OnBeforeAuthHandler b; do { b = a; OnBeforeAuthHandler n = (OnBeforeAuthHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onBeforeAuth, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnBeforeAuthHandler a = this.onBeforeAuth; OnBeforeAuthHandler b; do { b = a; OnBeforeAuthHandler n = (OnBeforeAuthHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onBeforeAuth, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeAuth()
		{
			if (this.onBeforeAuth != null)
			{
				Pop3clientBeforeAuthEventArgs e = new Pop3clientBeforeAuthEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onBeforeAuth, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onBeforeAuth(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the BeforeAuth event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>Reports a command sent to the server.</summary>
		///
		/// <remarks>
		/// This event is fired every time a POP3 command is sent to the server.  The value of Cmd will be updated to the command that was sent.
		/// </remarks>
		[Description("Reports a command sent to the server.")]
		public event OnCommandHandler OnCommand
		{
			add
			{ OnCommandHandler a = this.onCommand; OnCommandHandler b; do { b = a; OnCommandHandler n = (OnCommandHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onCommand, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnCommandHandler a = this.onCommand; OnCommandHandler b; do { b = a; OnCommandHandler n = (OnCommandHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onCommand, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommand(string cmd)
		{
			if (this.onCommand != null)
			{
				Pop3clientCommandEventArgs e = new Pop3clientCommandEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Cmd = cmd;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onCommand, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onCommand(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the Command event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>Reports the receipt of a reply to a command.</summary>
		///
		/// <remarks>
		/// This event is fired every time a reply to a POP3 command is received from the server.  The values of Cmd and Reply will be updated to the command and reply, respectively.
		/// </remarks>
		[Description("Reports the receipt of a reply to a command.")]
		public event OnCommandReplyHandler OnCommandReply
		{
			add
			{ OnCommandReplyHandler a = this.onCommandReply; OnCommandReplyHandler b; do { b = a; OnCommandReplyHandler n = (OnCommandReplyHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onCommandReply, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnCommandReplyHandler a = this.onCommandReply; OnCommandReplyHandler b; do { b = a; OnCommandReplyHandler n = (OnCommandReplyHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onCommandReply, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandReply(string cmd, string reply)
		{
			if (this.onCommandReply != null)
			{
				Pop3clientCommandReplyEventArgs e = new Pop3clientCommandReplyEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Cmd = cmd;
				e._Reply = reply;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onCommandReply, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onCommandReply(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the CommandReply event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>Returns the data that accompanies a reply to a command.</summary>
		///
		/// <remarks>
		/// This event is fired for each block of data returned with a reply to a POP3 command.
		/// </remarks>
		[Description("Returns the data that accompanies a reply to a command.")]
		public event OnCommandReplyDataHandler OnCommandReplyData
		{
			add
			{ OnCommandReplyDataHandler a = this.onCommandReplyData; OnCommandReplyDataHandler b; do { b = a; OnCommandReplyDataHandler n = (OnCommandReplyDataHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onCommandReplyData, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnCommandReplyDataHandler a = this.onCommandReplyData; OnCommandReplyDataHandler b; do { b = a; OnCommandReplyDataHandler n = (OnCommandReplyDataHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onCommandReplyData, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandReplyData(string cmd, string data)
		{
			if (this.onCommandReplyData != null)
			{
				Pop3clientCommandReplyDataEventArgs e = new Pop3clientCommandReplyDataEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Cmd = cmd;
				e._Data = data;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onCommandReplyData, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onCommandReplyData(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the CommandReplyData event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>Provides information about errors during POP3 operations.</summary>
		///
		/// <remarks>
		/// The component fires this event to communicate information about errors during the processing of POP3 operations.
		/// </remarks>
		[Description("Provides information about errors during POP3 operations.")]
		public event OnErrorHandler OnError
		{
			add
			{ OnErrorHandler a = this.onError; OnErrorHandler b; do { b = a; OnErrorHandler n = (OnErrorHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onError, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnErrorHandler a = this.onError; OnErrorHandler b; do { b = a; OnErrorHandler n = (OnErrorHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onError, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (this.onError != null)
			{
				Pop3clientErrorEventArgs e = new Pop3clientErrorEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onError, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onError(this, e);
					}
				}
				catch (Exception ___e)
				{
					// This is the one event whose handler exceptions are not routed back to
					// OnError, which would re-enter this method. They go only to obj.f.
					zi _te = new zi(___e, -1, "An unhandled error occurred in the Error event handler: " + ___e.Message);
					obj.f(_te);
				}
			}
		}

		/// <summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		///
		/// <remarks>
		/// This event is fired when signing requires access to a private key held by a remote party or an external security provider.
		///
		/// The handler returns the produced signature by setting the SignedData parameter.
		/// </remarks>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign
		{
			add
			{ OnExternalSignHandler a = this.onExternalSign; OnExternalSignHandler b; do { b = a; OnExternalSignHandler n = (OnExternalSignHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onExternalSign, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnExternalSignHandler a = this.onExternalSign; OnExternalSignHandler b; do { b = a; OnExternalSignHandler n = (OnExternalSignHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onExternalSign, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (this.onExternalSign != null)
			{
				Pop3clientExternalSignEventArgs e = new Pop3clientExternalSignEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				// signedData is an in/out cell and must have at least one element. Its value is
				// copied in before the handler runs.
				e._SignedData = signedData[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onExternalSign, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onExternalSign(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the ExternalSign event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
				// The handler's SignedData is copied back even when the handler threw. With no
				// subscriber, signedData[0] is left unchanged.
				signedData[0] = e._SignedData;
			}
		}

		/// <summary>This event notifies the application about an underlying control flow event.</summary>
		///
		/// <remarks>
		/// This event notifies the application about an underlying control flow event.
		/// </remarks>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification
		{
			add
			{ OnNotificationHandler a = this.onNotification; OnNotificationHandler b; do { b = a; OnNotificationHandler n = (OnNotificationHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onNotification, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnNotificationHandler a = this.onNotification; OnNotificationHandler b; do { b = a; OnNotificationHandler n = (OnNotificationHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onNotification, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam)
		{
			if (this.onNotification != null)
			{
				Pop3clientNotificationEventArgs e = new Pop3clientNotificationEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onNotification, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onNotification(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the Notification event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>Reports the progress of the data transfer operation.</summary>
		///
		/// <remarks>
		/// When transferring a message, such as during a call to ReceiveMessage or ReceiveBytes, this event will be fired intermittently to report the progress of the transfer (in bytes).
		///
		/// The handler may set Cancel to True to cancel the current operation.
		/// </remarks>
		[Description("Reports the progress of the data transfer operation.")]
		public event OnProgressHandler OnProgress
		{
			add
			{ OnProgressHandler a = this.onProgress; OnProgressHandler b; do { b = a; OnProgressHandler n = (OnProgressHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onProgress, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnProgressHandler a = this.onProgress; OnProgressHandler b; do { b = a; OnProgressHandler n = (OnProgressHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onProgress, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(System.Int64 total, System.Int64 current, bool[] cancel)
		{
			if (this.onProgress != null)
			{
				Pop3clientProgressEventArgs e = new Pop3clientProgressEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Total = total;
				e._Current = current;
				// cancel works the same way: element 0 goes in, and the handler's Cancel comes
				// back out.
				e._Cancel = cancel[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onProgress, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onProgress(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the Progress event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
				// The written-back value is what the caller sees. It is kept even after a handler
				// exception, so a handler that sets Cancel = true and then throws still cancels.
				cancel[0] = e._Cancel;
			}
		}

		/// <summary>Fires when a remote TLS party requests a client certificate.</summary>
		///
		/// <remarks>
		/// This event is fired when some remote SSL/TLS party requests a client certificate, and allows the software to attach an appropriate certificate from a database or another source.
		/// </remarks>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded
		{
			add
			{ OnTLSCertNeededHandler a = this.onTLSCertNeeded; OnTLSCertNeededHandler b; do { b = a; OnTLSCertNeededHandler n = (OnTLSCertNeededHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onTLSCertNeeded, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnTLSCertNeededHandler a = this.onTLSCertNeeded; OnTLSCertNeededHandler b; do { b = a; OnTLSCertNeededHandler n = (OnTLSCertNeededHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onTLSCertNeeded, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames)
		{
			if (this.onTLSCertNeeded != null)
			{
				Pop3clientTLSCertNeededEventArgs e = new Pop3clientTLSCertNeededEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Host = host;
				e._CANames = CANames;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onTLSCertNeeded, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onTLSCertNeeded(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		///
		/// <remarks>
		/// This event is fired when the components receives the server certificate during the TLS handshake. The event allows verifying the server identity against its hostname and also lets the user override any certificate validation error.
		/// </remarks>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate
		{
			add
			{ OnTLSCertValidateHandler a = this.onTLSCertValidate; OnTLSCertValidateHandler b; do { b = a; OnTLSCertValidateHandler n = (OnTLSCertValidateHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onTLSCertValidate, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnTLSCertValidateHandler a = this.onTLSCertValidate; OnTLSCertValidateHandler b; do { b = a; OnTLSCertValidateHandler n = (OnTLSCertValidateHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onTLSCertValidate, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept)
		{
			if (this.onTLSCertValidate != null)
			{
				Pop3clientTLSCertValidateEventArgs e = new Pop3clientTLSCertValidateEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				// Element 0 seeds Accept, so a handler that leaves Accept untouched keeps the
				// caller's prior decision.
				e._Accept = accept[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onTLSCertValidate, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onTLSCertValidate(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
				// With no subscriber this line is skipped, and accept[0] keeps whatever the caller
				// passed in.
				accept[0] = e._Accept;
			}
		}

		/// <summary>Fires when a TLS handshake with Host successfully completes.</summary>
		///
		/// <remarks>
		/// This event is fired when or if the TLS handshake completes successfully.
		/// </remarks>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished
		{
			add
			{ OnTLSEstablishedHandler a = this.onTLSEstablished; OnTLSEstablishedHandler b; do { b = a; OnTLSEstablishedHandler n = (OnTLSEstablishedHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onTLSEstablished, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnTLSEstablishedHandler a = this.onTLSEstablished; OnTLSEstablishedHandler b; do { b = a; OnTLSEstablishedHandler n = (OnTLSEstablishedHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onTLSEstablished, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort)
		{
			if (this.onTLSEstablished != null)
			{
				Pop3clientTLSEstablishedEventArgs e = new Pop3clientTLSEstablishedEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				// abort is an in/out cell with at least one element. The handler's Abort is copied
				// back after the call.
				e._Abort = abort[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onTLSEstablished, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onTLSEstablished(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		///
		/// <remarks>
		/// This event is fired before a new TLS connection is initialized, and allows you to override the security parameters of each session.
		/// </remarks>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake
		{
			add
			{ OnTLSHandshakeHandler a = this.onTLSHandshake; OnTLSHandshakeHandler b; do { b = a; OnTLSHandshakeHandler n = (OnTLSHandshakeHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onTLSHandshake, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnTLSHandshakeHandler a = this.onTLSHandshake; OnTLSHandshakeHandler b; do { b = a; OnTLSHandshakeHandler n = (OnTLSHandshakeHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onTLSHandshake, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort)
		{
			if (this.onTLSHandshake != null)
			{
				Pop3clientTLSHandshakeEventArgs e = new Pop3clientTLSHandshakeEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Host = host;
				// The same in/out rule as FireTLSEstablished applies. abort[0] goes in, and the
				// handler's value is returned through it.
				e._Abort = abort[0];

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onTLSHandshake, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onTLSHandshake(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
				abort[0] = e._Abort;
			}
		}

		/// <summary>Notifies the application about the PSK key exchange.</summary>
		///
		/// <remarks>
		/// This event is fired when the remote party requests a PSK key to proceed with the TLS handshake.
		/// </remarks>
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK
		{
			add
			{ OnTLSPSKHandler a = this.onTLSPSK; OnTLSPSKHandler b; do { b = a; OnTLSPSKHandler n = (OnTLSPSKHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onTLSPSK, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnTLSPSKHandler a = this.onTLSPSK; OnTLSPSKHandler b; do { b = a; OnTLSPSKHandler n = (OnTLSPSKHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onTLSPSK, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint)
		{
			if (this.onTLSPSK != null)
			{
				Pop3clientTLSPSKEventArgs e = new Pop3clientTLSPSKEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Host = host;
				e._Hint = hint;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onTLSPSK, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onTLSPSK(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the TLSPSK event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>Reports the graceful closure of a TLS connection.</summary>
		///
		/// <remarks>
		/// This event is fired when the remote party reports the shutdown of a TLS connection. The client should ready itself for the termination of the connection.
		/// </remarks>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown
		{
			add
			{ OnTLSShutdownHandler a = this.onTLSShutdown; OnTLSShutdownHandler b; do { b = a; OnTLSShutdownHandler n = (OnTLSShutdownHandler)Delegate.Combine(b, value); a = Interlocked.CompareExchange(ref this.onTLSShutdown, n, b); } while (!ReferenceEquals(a, b)); }
			remove
			{ OnTLSShutdownHandler a = this.onTLSShutdown; OnTLSShutdownHandler b; do { b = a; OnTLSShutdownHandler n = (OnTLSShutdownHandler)Delegate.Remove(b, value); a = Interlocked.CompareExchange(ref this.onTLSShutdown, n, b); } while (!ReferenceEquals(a, b)); }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host)
		{
			if (this.onTLSShutdown != null)
			{
				Pop3clientTLSShutdownEventArgs e = new Pop3clientTLSShutdownEventArgs();
				object syncRoot;

				e.Charset = this.obj.IP();
				e._Host = host;

				try
				{
					if (invoker != null && invoker.InvokeRequired)
					{
						lock (syncRoot = syncObj)
						{
							IAsyncResult ar = invoker.BeginInvoke(this.onTLSShutdown, new object[]{this, e});

							while (!ar.IsCompleted)
							{
								zz.H(syncObj, 10);
							}

							invoker.EndInvoke(ar);
						}
					}
					else
					{
						this.onTLSShutdown(this, e);
					}
				}
				catch (Exception ___e)
				{
					zi _te = new zi(___e, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ___e.Message);

					if (this.onError != null)
					{
						Pop3clientErrorEventArgs _te_e = new Pop3clientErrorEventArgs();
						_te_e._ErrorCode = _te.p();
						_te_e._Description = _te.W();
						this.onError(this, _te_e);
					}

					obj.f(_te);
				}
			}
		}

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		///
		/// <remarks>
		/// Makes all event calls get delivered through the specified control.
		/// </remarks>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public System.Windows.Forms.Control InvokeThrough
		{
			// Changing this takes effect for the next event fired. An event already marshaled is
			// not affected.
			get {return this.invoker;}
			set {this.invoker = value;}
		}

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		///
		/// <remarks>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </remarks>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// Reads and writes go straight to the inner object. This component keeps no copy.
			get {return ((zp)obj).O();}
			set {((zp)obj).a(value);}
		}
		#endregion

		#region Configuration
		// Properties
		/// <summary>The certificates that must be rejected as trust anchors.</summary>
		[Description("The certificates that must be rejected as trust anchors.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Category("POP3Client")]
		public CertificateList BlockedCertificates
		{
			get
			{
				try
				{
					// Each read wraps the inner list in a new CertificateList. If the inner object
					// has no list, the result is null.
					QnT o = obj.J();
					return o != null ? new CertificateList(o, false, 0) : null;
				}
				catch (zi e)
				{
					// List properties raise SecureBlackboxException. The scalar and settings
					// properties below raise SecureBlackboxPop3clientException.
					throw new SecureBlackboxException((zi)e);
				}
			}
			set
			{
				try
				{
					// Assigning null passes null through to the inner object. Otherwise the
					// wrapper's underlying list is handed over, not a copy made here.
					obj.QG(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch (zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>The TLS client certificate chain.</summary>
		[Description("The TLS client certificate chain.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("POP3Client")]
		public CertificateList ClientChain
		{
			get
			{
				try
				{
					// The QOT cast picks the member on that interface. Reads and writes of this
					// chain use different members of obj.
					QnT o = ((QOT)obj).p();
					return o != null ? new CertificateList(o, false, 0) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxException((zi)e);
				}
			}
			set
			{
				try
				{
					obj.Qf(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch (zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Returns the details of the underlying network connection.</summary>
		[Description("Returns the details of the underlying network connection.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP3Client")]
		[ReadOnly(true)]
		public ConnectionInfo ConnectionInfo
		{
			get
			{
				try
				{
					QQr o = obj.Qy();
					return o != null ? new ConnectionInfo(o) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo()
		{
			// Returning false keeps the Windows Forms designer from writing this property into
			// generated code.
			return false;
		}

		/// <summary>Provides access to external signing and DC parameters.</summary>
		[Description("Provides access to external signing and DC parameters.")]
		[Category("POP3Client")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		public ExternalCrypto ExternalCrypto
		{
			get
			{
				try
				{
					QOQ o = obj.QQ();
					return o != null ? new ExternalCrypto(o) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto()
		{
			return false;
		}

		/// <summary>Additional certificates for chain validation.</summary>
		[Description("Additional certificates for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("POP3Client")]
		[Browsable(false)]
		public CertificateList KnownCertificates
		{
			get
			{
				try
				{
					QnT o = ((QOT)obj).K();
					return o != null ? new CertificateList(o, false, 0) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxException((zi)e);
				}
			}
			set
			{
				try
				{
					obj.QO(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch (zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Additional CRLs for chain validation.</summary>
		[Description("Additional CRLs for chain validation.")]
		[Category("POP3Client")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs
		{
			get
			{
				try
				{
					Qnv o = obj.a();
					return o != null ? new CRLList(o, false, 0) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxException((zi)e);
				}
			}
			set
			{
				try
				{
					obj.Qw(value != null ? (Qnv)value.GetUnderlyingObject() : null);
				}
				catch (zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Additional OCSP responses for chain validation.</summary>
		[Description("Additional OCSP responses for chain validation.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("POP3Client")]
		[Browsable(false)]
		public OCSPResponseList KnownOCSPs
		{
			get
			{
				try
				{
					QnH o = ((QOT)obj).H();
					return o != null ? new OCSPResponseList(o, false, 0) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxException((zi)e);
				}
			}
			set
			{
				try
				{
					obj.Qr(value != null ? (QnH)value.GetUnderlyingObject() : null);
				}
				catch (zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Contains an e-mail message downloaded with ReceiveMessage call.</summary>
		[Description("Contains an e-mail message downloaded with ReceiveMessage call.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Browsable(false)]
		[Category("POP3Client")]
		public MailMessage Message
		{
			get
			{
				try
				{
					// This reflects the last successful ReceiveMessage. Each read builds a new
					// wrapper around the inner message.
					QwD o = obj.E();
					return o != null ? new MailMessage(o) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMessage()
		{
			return false;
		}

		/// <summary>Populates a list of messages available on the server.</summary>
		///
		/// <remarks>
		/// This property contains a list of messages available on the server after a call to ListMessages.
		/// </remarks>
		[Description("Populates a list of messages available on the server.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP3Client")]
		public POP3MessageInfoList Messages
		{
			get
			{
				try
				{
					QfG o = obj.V();
					// Unlike the settable lists, Messages and ServerChain construct their wrapper
					// with true, and they have no setter. The list is refilled by ListMessages.
					return o != null ? new POP3MessageInfoList(o, true, 0) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxException((zi)e);
				}
			}
		}

		/// <summary>The proxy server settings.</summary>
		[Description("The proxy server settings.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		[Browsable(true)]
		[Category("POP3Client")]
		public ProxySettings Proxy
		{
			get
			{
				try
				{
					// Proxy, SocketSettings and TLSSettings are edited through the returned
					// object. They are read-only here, so they cannot be replaced wholesale.
					Dv o = ((QOT)obj).b();
					return o != null ? new ProxySettings(o) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
			return false;
		}

		/// <summary>The TLS server's certificate chain.</summary>
		[Description("The TLS server's certificate chain.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("POP3Client")]
		[Browsable(false)]
		public CertificateList ServerChain
		{
			get
			{
				try
				{
					QnT o = ((QOT)obj).E();
					// ServerChain is filled by the inner object during the TLS handshake and is
					// read-only here.
					return o != null ? new CertificateList(o, true, 0) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxException((zi)e);
				}
			}
		}

		/// <summary>Encapsulates information about the server.</summary>
		[Description("Encapsulates information about the server.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[ReadOnly(true)]
		[Category("POP3Client")]
		public POP3ServerInfo ServerInfo
		{
			get
			{
				try
				{
					QfQ o = obj.Q();
					return o != null ? new POP3ServerInfo(o) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeServerInfo()
		{
			return false;
		}

		/// <summary>Manages network connection settings.</summary>
		[Description("Manages network connection settings.")]
		[Category("POP3Client")]
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SocketSettings SocketSettings
		{
			get
			{
				try
				{
					Db o = obj.i();
					return o != null ? new SocketSettings(o) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings()
		{
			return false;
		}

		/// <summary>Manages TLS layer settings.</summary>
		[Description("Manages TLS layer settings.")]
		[Category("POP3Client")]
		[Browsable(true)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TLSSettings TLSSettings
		{
			get
			{
				try
				{
					zQ o = ((QOT)obj).x();
					return o != null ? new TLSSettings(o) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings()
		{
			return false;
		}

		/// <summary>A list of trusted certificates for chain validation.</summary>
		[Description("A list of trusted certificates for chain validation.")]
		[Category("POP3Client")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public CertificateList TrustedCertificates
		{
			get
			{
				try
				{
					QnT o = obj.U();
					return o != null ? new CertificateList(o, false, 0) : null;
				}
				catch (zi e)
				{
					throw new SecureBlackboxException((zi)e);
				}
			}
			set
			{
				try
				{
					obj.Qn(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch (zi e)
				{
					throw new SecureBlackboxException(e);
				}
			}
		}

		/// <summary>Reserved.</summary>
		[DefaultValue(false)]
		[Browsable(true)]
		[Description("Reserved.")]
		[Category("POP3Client")]
		public Boolean FIPSMode
		{
			get
			{
				try
				{
					return obj.d();
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
			set
			{
				try
				{
					((zp)obj).d(value);
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		/// <summary>A password to authenticate to the POP3 server.</summary>
		///
		/// <remarks>
		/// The password to be used for authentication to the POP3 server in the form of plain text, e.g. "mysecret".
		/// </remarks>
		[DefaultValue("")]
		[Browsable(true)]
		[Description("A password to authenticate to the POP3 server.")]
		[Category("POP3Client")]
		public System.String Password
		{
			get
			{
				try
				{
					return obj.O();
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
			set
			{
				try
				{
					// The value is passed through unchanged, including null. The constructor
					// starts it as "".
					obj.l(value);
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		/// <summary>A username to authenticate to the POP3 server.</summary>
		///
		/// <remarks>
		/// The username to be used for authentication to the POP3 server, e.g. "user".
		/// </remarks>
		[Description("A username to authenticate to the POP3 server.")]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("POP3Client")]
		public System.String Username
		{
			get
			{
				try
				{
					return obj.pN();
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
			set
			{
				try
				{
					// The value is passed through unchanged. The constructor starts it as "".
					obj.H(value);
				}
				catch (zi e)
				{
					throw new SecureBlackboxPop3clientException((zi)e);
				}
			}
		}

		// Methods
		/// <summary>Sets or retrieves a configuration setting.</summary>
		public String Config(String configurationString)
		{
			// On the first call on an instance that did not set rtk_pass in the constructor, f.L
			// runs with the current rtk (which may be null). The flag then makes later calls skip
			// it. Every public method below begins with the same step.
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}

			// "NodeID" is answered by r.A() and never reaches the inner object. All other keys are
			// forwarded unchanged.
			if (configurationString == "NodeID") { return r.A(); }

			try
			{
				return ((zp)obj).S(configurationString);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Establishes a network connection over which POP3 will be performed.</summary>
		public void Connect(System.String address, System.Int32 port)
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				// Address and port are not checked here. Any rejection comes from the inner object
				// as SecureBlackboxPop3clientException.
				obj.V(address, port);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Marks the specified message for deletion.</summary>
		///
		/// <remarks>
		/// Marks the specified message for deletion. The message will be deleted only after a call to Disconnect method.
		/// </remarks>
		public void DeleteMessage(System.Int32 index)
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				// Per this method's summary, the message is only marked here. Removal happens at
				// Disconnect, and Undelete can revert it before then.
				obj.d(index);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Closes a POP3 connection.</summary>
		///
		/// <remarks>
		/// This method closes a POP3 network connection.
		/// </remarks>
		public void Disconnect()
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.K();
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}

		}

		/// <summary>Performs the action ActionID with the parameters ActionParams and returns its result.</summary>
		public String DoAction(String actionID, String actionParams)
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				return obj.kA(actionID, actionParams);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Populates a list of messages available on the server.</summary>
		///
		/// <remarks>
		/// This method queries the server for a list of messages awaiting download and populates the list with their Id's and sizes.
		/// </remarks>
		public void ListMessages()
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				// This refreshes the Messages property. Indexes passed to the Receive and Delete
				// methods refer to this list.
				obj.x();
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}

		}

		/// <summary>Pings the server.</summary>
		public void Ping()
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.b();
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Downloads the specified message as a byte array.</summary>
		public byte[] ReceiveBytes(System.Int32 index)
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				// The whole message is returned in memory. For large messages, prefer ReceiveFile
				// or ReceiveStream.
				return obj.O(index);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Downloads the specified message to a local file.</summary>
		///
		/// <remarks>
		/// The message with the index specified by the Index parameter will be downloaded from the server and stored in a local file specified by the Filename parameter.
		/// </remarks>
		public void ReceiveFile(System.Int32 index, System.String filename)
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.H(index, filename);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Downloads and parses the message on the server in the specified position.</summary>
		///
		/// <remarks>
		/// This method downloads the message at the specified index and populates the Message property with the parsed contents of the messages, including headers, body, attachments, etc.
		/// </remarks>
		public void ReceiveMessage(System.Int32 index)
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.R(index);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Downloads the specified message to a stream.</summary>
		public void ReceiveStream(System.Int32 index, System.IO.Stream stream)
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				// The stream belongs to the caller. This wrapper neither opens nor closes it.
				obj.J(index, stream);
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}

		/// <summary>Reverts the mailbox to its state before the previous operation.</summary>
		public void Undelete()
		{
			if (!rtk_pass)
			{
				f.L(303, typeof(Pop3client), rtk);
				rtk_pass = true;
			}
			try
			{
				obj.H();
			}
			catch (zi e)
			{
				throw new SecureBlackboxPop3clientException((zi)e);
			}
		}
		#endregion

		/// <summary>
		/// This is shared by all instances, because LockContext and UnlockContext must be given the
		/// same object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		/// <summary>
		/// Set only by the plain Validate path in the constructor, and released in MyDispose.
		/// </summary>
		System.ComponentModel.License lob;

		/// <summary>
		/// Null until a key is given to the constructor, set through RuntimeLicense, or found by
		/// the RuntimeLicense getter.
		/// </summary>
		private String rtk;

		#region Events Declarations

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnSupercoreInterceptHandler(object sender, Pop3clientSupercoreInterceptEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnBeforeAuthHandler(object sender, Pop3clientBeforeAuthEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnCommandHandler(object sender, Pop3clientCommandEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnCommandReplyHandler(object sender, Pop3clientCommandReplyEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnCommandReplyDataHandler(object sender, Pop3clientCommandReplyDataEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnErrorHandler(object sender, Pop3clientErrorEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnExternalSignHandler(object sender, Pop3clientExternalSignEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnNotificationHandler(object sender, Pop3clientNotificationEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnProgressHandler(object sender, Pop3clientProgressEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnTLSCertNeededHandler(object sender, Pop3clientTLSCertNeededEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnTLSCertValidateHandler(object sender, Pop3clientTLSCertValidateEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnTLSEstablishedHandler(object sender, Pop3clientTLSEstablishedEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnTLSHandshakeHandler(object sender, Pop3clientTLSHandshakeEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnTLSPSKHandler(object sender, Pop3clientTLSPSKEventArgs e);

		/// <summary>The event data types.</summary>
		///
		/// <remarks>Please refer to the definitions of the respective event arguments for more information.</remarks>
		public delegate void OnTLSShutdownHandler(object sender, Pop3clientTLSShutdownEventArgs e);
		#endregion
	}
}
